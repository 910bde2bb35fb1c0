using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NORRILIA.Tools
{
	/// <summary>
	/// Compares version strings where B or R splits a base number from a suffix.
	/// </summary>
	public class CVersionComparer
	{
		/// <summary>
		/// A negative result means version1 is newer and a positive one means version2 is newer;
		/// for example "1.2" against "1.3" gives 1.
		/// </summary>
		public static int CompareCouplerDriverVersion(string version1, string version2)
		{
		    int equals = 0;
		    // The capture group keeps the separator, so "1.0B2" splits to {"1.0","B","2"}; a null
		    // input throws.
		    string[] version1Splitted = Regex.Split(version1.ToUpper(), "(B|R)");
		    string[] version2Splitted = Regex.Split(version2.ToUpper(), "(B|R)");

		    if (version1Splitted.Length == 0 && version2Splitted.Length > 0)
		    { equals = 1; } // version2 is greater than version1.
            else if (version1Splitted.Length > 0 && version2Splitted.Length == 0)
		    { equals = -1; } // version1 is greater than version2.
            else if (version1Splitted.Length > 0 && version2Splitted.Length > 0)
		    {
		        // Equal base parts lead to comparing the suffixes; otherwise the dot-separated
		        // base numbers are compared.
		        if (version1Splitted[0] == version2Splitted[0]) // Same type of version (each one possess only one "B" or contains no "B").
		        {
		            if (version1Splitted.Length == 1 && version2Splitted.Length > 1)
		            {
		                if (version2Splitted[1] == "B") // Bugfix.
		                { equals = -1; } // Version1 is greater than version2.
		                else
		                { equals = 1; } // Version2 greater than version1.
		            }
		            else if (version1Splitted.Length > 1 && version2Splitted.Length == 1)
		            {
		                if (version1Splitted[1] == "B") // Bugfix.
		                { equals = 1; } // Version2 greater than version1.
		                else
		                { equals = -1; } // Version1 is greater than version2.
		            }
		            else if (version1Splitted.Length > 1 && version2Splitted.Length > 1)
		            {
						// Both Bugfix version node. We can compare versions as float value.
						float version1BugfixValue = float.Parse(version1Splitted[2].Replace(".", System.Windows.Forms.Application.CurrentCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign);
						// Dots are swapped for the culture's decimal separator so parsing works
						// under cultures that use a comma; a non-numeric suffix throws.
						float version2BugfixValue = float.Parse(version2Splitted[2].Replace(".", System.Windows.Forms.Application.CurrentCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign);
						if (version1Splitted[1] == "B" && version2Splitted[1] == "B")
						{
							if (version1BugfixValue > version2BugfixValue) // Version1 is greater than version2.
							{ equals = -1; }
							else if (version1BugfixValue < version2BugfixValue) // Version2 is greater than version1.
							{ equals = 1; }
						}
						else if (version1Splitted[1] == "B")
						{
							equals = 1; // Version2 is greater than version1.
						}
						else if (version2Splitted[1] == "B")
						{
							equals = -1; // Version1 is greater than version2.
						}
						else
						{
							if (version1BugfixValue > version2BugfixValue) // Version1 is greater than version2.
							{ equals = -1; }
							else if (version1BugfixValue < version2BugfixValue) // Version2 is greater than version1.
							{ equals = 1; }
						}
					}
		        }
		        else
		        {
		            // We can use Math.Min to compare value.
		            string[] version1Values = version1Splitted[0].Split(new char[] { '.' });
		            string[] version2Values = version2Splitted[0].Split(new char[] { '.' });

					for (int i = 0; i < Math.Min(version1Values.Length, version2Values.Length); i++)
					{
						int intValue1, intValue2;
						// A part that is not a number counts as 0, and only the shorter length is
						// compared, so "1.2" and "1.2.5" come out equal.
						int.TryParse(version1Values[i], out intValue1);
						int.TryParse(version2Values[i], out intValue2);

						if (intValue1 != intValue2)
						{
							if (intValue1 > intValue2)
							{
								equals = -1;
								break;
							}
							else if (intValue1 < intValue2)
							{
								equals = 1;
								break;
							}
							break;
						}
					}
		        }
		    }


			// Version1 is greater than version2 if equals < 0
			// Version1 and version2 are similar if equals == 0
			// Version1 is lower than version2 if equals > 0
			return equals;
		}

		/// <summary>
		/// Packs up to four dot parts into bytes, so "1.2" becomes 0x01020000; parts above 255
		/// carry into the next byte.
		/// </summary>
		static bool CheckVersion(string versionMin, string versionToCompare)
		{
			uint minValue = 0;
			uint testValue = 0;
			string[] splittedMin = versionMin.Split(new char[] { '.' });
			string[] splittedTest = versionToCompare.Split(new char[] { '.' });
			for (int i = 0; i < 4; i++)
			{
				minValue <<= 8;
				if (splittedMin.Length > i)
				{
					minValue += uint.Parse(splittedMin[i]);
				}

				testValue <<= 8;
				if (splittedTest.Length > i)
				{
					testValue += uint.Parse(splittedTest[i]);
				}
			}

			return (testValue >= minValue);
		}
	}
}
