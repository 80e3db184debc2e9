namespace TalbeNia.Communicator.NASA
{
    /// <summary>
    /// The option code text of a unit's 10-byte option structure.
    /// </summary>
    public static class IndoorOptionCode
    {
        /// <summary>
        /// "1" followed by the two upper-case hex digits of each byte, e.g. bytes 02 1A ... give
        /// "1021A..."; empty for a structure that is not 10 bytes long.
        /// </summary>
        public static string ToString(byte[] structure)
        {
            if (structure.Length != 10)
                return string.Empty;

            string outputCode = "1";
            for (int i = 0; i <= 9; i++)
            {
                int highNibble = structure[i] >> 4;
                int lowNibble = structure[i] & 0x0F;
                outputCode += highNibble.ToString("X");
                outputCode += lowNibble.ToString("X");
            }
            return outputCode;
        }
    }
}
