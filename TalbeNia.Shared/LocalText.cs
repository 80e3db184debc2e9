using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TalbeNia.Shared
{
    /// <summary>
    /// The program's texts, read once from the English string table.
    /// </summary>
    public class LocalText
    {
        private static LocalText _instance;

        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        private LocalText()
        {
            // Without the file every key comes back as itself.
            string fileName = Application.StartupPath + @"\Projects\Strings\English.xml";
            if (!File.Exists(fileName))
                return;

            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            foreach (XmlElement element in document.SelectNodes("/LocalText/Text"))
            {
                _texts[element.GetAttribute("Key")] = element.InnerText;
            }
        }

        public static LocalText GetInstance()
        {
            if (_instance == null)
                _instance = new LocalText();
            return _instance;
        }

        /// <summary>
        /// A key the table lacks comes back as itself.
        /// </summary>
        public string GetAppText(string key)
        {
            string text;
            if (key != null && _texts.TryGetValue(key, out text))
                return text;
            return key;
        }

        public string GetDomainText(string key)
        {
            return GetAppText(key);
        }
    }
}
