using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Encrypted display rule files are not decoded; the shipped rule files are plain XML.
    /// </summary>
    public static class CryptoAES
    {
        public static byte[] Decrypt(byte[] buffer, string key)
        {
            throw new NotSupportedException("Encrypted display rule files are not supported; use a plain XML rule file.");
        }
    }
}
