using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TalbeNia.Shared.IO
{
    /// <summary>
    /// Converts an Intel HEX firmware file into a flat binary image.
    /// </summary>
    public static class HexToBin
    {
        /// <summary>
        /// The HEX file to convert; after Hex2BinIntel it holds the path of the binary.
        /// </summary>
        public static string downloadFile;

        /// <summary>
        /// Reads the records of downloadFile (00 data, 01 end of file, 02 extended segment address,
        /// 04 extended linear address; other types carry no data and are skipped) and writes the
        /// bytes from address 0 up to the highest data byte to the same path with the extension
        /// .bin. Addresses no record fills are 0xFF. A record whose checksum does not match throws.
        /// </summary>
        public static void Hex2BinIntel()
        {
            List<KeyValuePair<long, byte[]>> records = new List<KeyValuePair<long, byte[]>>();
            long baseAddress = 0;
            long endAddress = 0;
            int lineNumber = 0;

            foreach (string rawLine in File.ReadAllLines(downloadFile))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0)
                    continue;
                if (line[0] != ':' || line.Length < 11 || (line.Length - 1) % 2 != 0)
                    throw new FormatException("Not an Intel HEX record at line " + lineNumber);

                byte[] record = new byte[(line.Length - 1) / 2];
                int sum = 0;
                for (int i = 0; i < record.Length; i++)
                {
                    record[i] = byte.Parse(line.Substring(1 + i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    sum += record[i];
                }

                int length = record[0];
                if (record.Length != length + 5)
                    throw new FormatException("Wrong record length at line " + lineNumber);
                if ((sum & 0xFF) != 0)
                    throw new FormatException("Checksum error at line " + lineNumber);

                int offset = (record[1] << 8) | record[2];
                int type = record[3];

                if (type == 0x00)
                {
                    byte[] data = new byte[length];
                    Array.Copy(record, 4, data, 0, length);
                    long address = baseAddress + offset;
                    records.Add(new KeyValuePair<long, byte[]>(address, data));
                    if (address + length > endAddress)
                        endAddress = address + length;
                }
                else if (type == 0x01)
                {
                    break;
                }
                else if (type == 0x02)
                {
                    baseAddress = ((record[4] << 8) | record[5]) << 4;
                }
                else if (type == 0x04)
                {
                    baseAddress = (long)((record[4] << 8) | record[5]) << 16;
                }
            }

            byte[] image = new byte[endAddress];
            for (long i = 0; i < image.Length; i++)
            {
                image[i] = 0xFF;
            }
            foreach (KeyValuePair<long, byte[]> record in records)
            {
                Array.Copy(record.Value, 0, image, record.Key, record.Value.Length);
            }

            string binFile = Path.ChangeExtension(downloadFile, ".bin");
            File.WriteAllBytes(binFile, image);
            downloadFile = binFile;
        }
    }
}
