using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// The settings file: the port to open (a serial port name, or host:port of a
    /// serial-to-network bridge), the record folder, the Excel record interval in seconds, the
    /// temperature unit (C or F), the protocol version, and the project's key and regional name.
    /// </summary>
    public class ConfigService
    {
        private XmlDocument _settings = new XmlDocument();

        public string Port;
        public Metric CurrentMetric = new Metric();

        public ConfigService(string settingsPath)
        {
            using (FileStream stream = File.OpenRead(settingsPath))
                _settings.Load(stream);
            Port = GetSetting("Port");
            if (GetSetting("TemperatureUnit") == "F")
                CurrentMetric.Temperature = MeasureType.temperatureF;
        }

        public string Version { get { return GetSetting("Version"); } }
        public string ProjectKey { get { return GetSetting("ProjectKey"); } }
        public string RegionalName { get { return GetSetting("RegionalName"); } }

        /// <summary>
        /// A relative record folder is taken from the program's folder.
        /// </summary>
        public string GetRecordFolderPath()
        {
            return Path.Combine(Application.StartupPath, GetSetting("RecordFolder"));
        }

        public double GetExcelRecordInterval()
        {
            return double.Parse(GetSetting("ExcelRecordInterval"), CultureInfo.InvariantCulture);
        }

        private string GetSetting(string name)
        {
            XmlNode node = _settings.DocumentElement.SelectSingleNode(name);
            return node == null ? "" : node.InnerText.Trim();
        }
    }
}
