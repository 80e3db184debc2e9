using System.Data;

namespace TalbeNia.Shared
{
    /// <summary>
    /// The tables of the outdoor-unit abnormal (EEPROM) history: one outdoor table per outdoor unit
    /// and one indoor table per indoor unit, a row per history page.
    /// </summary>
    public class EepromHistoryDataSet : DataSet
    {
        /// <summary>
        /// 58 text columns: the 5 common fields of a page, then the 53 fields of one outdoor unit,
        /// in the order ErrorHistoryBackup writes them.
        /// </summary>
        public class EepromOutdoorDataTable : DataTable
        {
            private static readonly string[] ColumnNames = new string[]
            {
                "Time", "SumOfIndoorCapa", "ErrorCode", "ErrorUnit", "CoolHeat",
                "OpMode", "Capacity", "HP", "Comp", "OutdoorFan",
                "TargetFrequency1", "OrderFrequency1", "CurrentFrequency1",
                "TargetFrequency2", "OrderFrequency2", "CurrentFrequency2",
                "TargetFrequency3", "OrderFrequency3", "CurrentFrequency3",
                "HighPressure", "LowPressure",
                "Discharge1", "Discharge2", "Discharge3",
                "Top1", "Top2", "Top3",
                "Comp1Current", "Comp2Current", "Comp3Current",
                "IPM1", "IPM2", "IPM3",
                "OutdoorTemp", "CondOut", "Liquidp", "Suction", "EVIIn", "EVIOut",
                "MainEEV", "EVIEEV", "HREEV", "Refri",
                "Comp1", "Comp2", "Comp1CCH", "Comp2CCH",
                "HotgasValve", "Hotgas2Valve", "OutEEVValve", "MainCoolValve", "FourWayValve",
                "EVIValve", "ARVValve", "EVISol1Valve", "EVISol2Valve",
                "TestRunFinish", "Suction2"
            };

            public EepromOutdoorDataTable()
                : base("EepromOutdoor")
            {
                foreach (string name in ColumnNames)
                {
                    Columns.Add(name, typeof(string));
                }
            }
        }

        /// <summary>
        /// The time of the page and the four fields of one indoor unit.
        /// </summary>
        public class EepromIndoorDataTable : DataTable
        {
            public EepromIndoorDataTable()
                : base("EepromIndoor")
            {
                Columns.Add("Time", typeof(int));
                Columns.Add("IndoorTemp", typeof(int));
                Columns.Add("EvaIn", typeof(int));
                Columns.Add("EvaOut", typeof(int));
                Columns.Add("IndoorEEV", typeof(int));
            }

            public void AddEepromIndoorRow(int time, int indoorTemp, int evaIn, int evaOut, int indoorEEV)
            {
                Rows.Add(time, indoorTemp, evaIn, evaOut, indoorEEV);
            }
        }
    }
}
