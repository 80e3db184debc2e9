namespace TalbeNia.Shared.Utility
{
    public static class StringExtension
    {
        /// <summary>
        /// True when the whole text is a whole number, such as "3" or "-12"; callers convert it
        /// with Convert.ToInt32 afterwards.
        /// </summary>
        public static bool IsNumber(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            int start = text[0] == '-' ? 1 : 0;
            if (start == text.Length)
                return false;

            for (int i = start; i < text.Length; i++)
            {
                if (text[i] < '0' || text[i] > '9')
                    return false;
            }
            return true;
        }
    }
}
