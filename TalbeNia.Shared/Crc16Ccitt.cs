/*
 * Computes a 16-bit CRC bit by bit over a byte array, starting from the chosen initial value. An
 * empty array returns that initial value unchanged.
 */
namespace TalbeNia.Shared
{
    public enum InitialCrcValue : ushort
    {
        Zeros = 0
    }

    /// <summary>
    /// CRC-16 with the CCITT polynomial 0x1021, most significant bit first.
    /// </summary>
    public class Crc16Ccitt
    {
        private const ushort Polynomial = 0x1021;
        private readonly ushort _initialValue;

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            _initialValue = (ushort)initialValue;
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = _initialValue;
            foreach (byte b in bytes)
            {
                // For example, byte 0x01 from 0 gives crc 0x0100. Seven shifts reach 0x8000, and
                // the eighth shift drops that bit and XORs in 0x1021, giving 0x1021.
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Polynomial) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
