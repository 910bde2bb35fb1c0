/*
 * Computes a 32-bit checksum of a file by adding each byte as an unsigned value, wrapping modulo
 * 2^32 under default unchecked arithmetic. The sum is returned as four bytes in the machine's byte
 * order, so bytes 1, 2 and 3 sum to 6.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NORRILIA.Tools
{
    public class Crc32
    {
        public IEnumerable<byte> CheckSum(string file)
        {
            byte[] result = new byte[4096];

            uint checksum = 0;
            using (FileStream fs = File.OpenRead(file))
            {
                int size = 0;
                // Each pass adds the bytes from the previous read before reading again; the first
                // pass adds nothing because size is 0, and a read returning 0 ends the loop.
                do
                {
                    // Add data to check sum.
                    for (int i = 0; i < size; i++)
                    {
                        checksum += result[i];
                    }

                    // Proceed file reading.
                    size = fs.Read(result, 0, result.Length);
                }
                while (size > 0);
            }

            // BitConverter uses platform endianness, so on little-endian machines the low byte
            // comes first.
            return (BitConverter.GetBytes(checksum));
        }
    }
}
