using System;
using System.Collections.Generic;

namespace TalbeNia.Service
{
    /// <summary>
    /// The report values of one outdoor unit, keyed by item name (for example "Dsh" for the
    /// "AutoCheck_Dsh" result). OutdoorAddr is the unit's set address.
    /// </summary>
    public class ReportOutdoorData
    {
        private int _outdoorAddr;
        private Dictionary<string, string> _reportData = new Dictionary<string, string>();

        public int OutdoorAddr
        {
            get { return _outdoorAddr; }
            set { _outdoorAddr = value; }
        }

        public Dictionary<string, string> ReportData
        {
            get { return _reportData; }
        }

        /// <summary>
        /// Returns "-" for a key the unit has not reported.
        /// </summary>
        public string GetReportData(string key)
        {
            if (_reportData.ContainsKey(key))
            {
                return _reportData[key];
            }

            return "-";
        }
    }
}
