/*
 * Builds and parses FPGA order strings. Format appends the numeric target, the order name, the
 * numeric source, and then the optional address and data, ending with the platform newline.
 * Analyze reads a one-digit target, a four-character order name and a one-digit source from fixed
 * positions, and converts the rest from index 6 with StringTools.ASCIITOHex.
 */
using System;
using System.Text;
using NORRILIA.Enums.Hardware.FPGA;
using NORRILIA.Enums.RemoteOrders;

namespace NORRILIA.Tools
{
	internal class FpgaFormatter
	{
		private const string NewLine = "0D0A";

		/// <summary>
		/// Casts write the enum numbers, while the order is appended through its ToString, which
		/// gives the enum name.
		/// </summary>
		static string Format(EFpgaTarget target, RemoteOrders order, EFpgaTarget source, string addr, string data)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append((int)target);
			sb.Append(order);
			sb.Append((int)source);

			// A null or blank address or data is left out entirely, so nothing marks its absence.
			if (!string.IsNullOrWhiteSpace(addr)) 
			{ sb.Append(addr); }

			if (!string.IsNullOrWhiteSpace(data)) 
			{ sb.Append(data); }
			
			sb.Append(Environment.NewLine);
			
			return (sb.ToString());
		}

		public static void Analyze(string toAnalyze)
		{
			if (string.IsNullOrWhiteSpace(toAnalyze)) { return; }
			// Six characters are the minimum for target, order and source; shorter input returns
			// without parsing.
			if (toAnalyze.Length < 6) { return; }
			
			string data = string.Empty;
			// int.Parse throws FormatException if the first character is not a digit.
			int target = int.Parse(toAnalyze.Substring(0, 1));
			string szOrder = toAnalyze.Substring(1, 4);
			// Enum.Parse throws ArgumentException when the four characters match no RemoteOrders
			// name or number.
			RemoteOrders order = (RemoteOrders)Enum.Parse(typeof(RemoteOrders), szOrder);
			int source = int.Parse(toAnalyze.Substring(5, 1));

			// For a string of six characters the remainder is empty.
			data = StringTools.ASCIITOHex(toAnalyze.Substring(6));
		}
	}
}
