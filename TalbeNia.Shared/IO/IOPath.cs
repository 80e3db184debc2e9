using System;
using System.IO;

namespace TalbeNia.Shared.IO
{
    public static class IOPath
    {
        /// <summary>
        /// The folder for the abnormal (EEPROM) history files of a model: "ErrorHistory\modelName"
        /// under the record folder. It is created when missing, because the files are opened in
        /// it right away.
        /// </summary>
        public static string GenerateErrorHistoryDirectory(string recordFolder, string modelName)
        {
            string directory = recordFolder + "\\ErrorHistory\\" + modelName;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }

        /// <summary>
        /// "name_kind_yyyyMMdd_HHmmss.extension", or "name_kind_HHmmss.extension" when withDate is
        /// false (the trend files go into a folder named after the date).
        /// </summary>
        public static string GenerateFileName(string name, string extension, string kind, bool withDate)
        {
            DateTime now = DateTime.Now;
            string timeStamp = withDate ? now.ToString("yyyyMMdd_HHmmss") : now.ToString("HHmmss");

            return name + "_" + kind + "_" + timeStamp + "." + extension;
        }
    }
}
