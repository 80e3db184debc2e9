using System.Text;

namespace TalbeNia.Shared
{
    public static class ByteUtility
    {
        /// <summary>
        /// The first length bytes as upper-case hex pairs, separated by a space.
        /// </summary>
        public static string ToString(byte[] bytes, int length)
        {
            return ToString(bytes, length, " ");
        }

        public static string ToString(byte[] bytes, int length, string separator)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                if (i > 0)
                    builder.Append(separator);
                builder.Append(bytes[i].ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
