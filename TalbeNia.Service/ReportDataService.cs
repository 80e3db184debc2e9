/*
 * Collects report and test-run data for a system of indoor and outdoor units and keeps it in two
 * data sets loaded from XML templates, plus one key/value store per outdoor unit. The constructor
 * loads and localizes both templates and then subscribes to device-added and entity-received
 * events. A device-added event creates table rows and, for outdoor units, a store keyed by set
 * address. Each received entity is routed into the site, outdoor, indoor and test-run tables and
 * into its outdoor store. FillTestRunResultDataTable, GetCompCapacity and
 * CheckAllReportDataReceived later read those stores. SheetCompare orders sheet names of the form
 * "Type Address".
 */
#region using

using System;
using System.IO;
using System.Collections.Generic;

using C1.C1Excel;
using System.Data;
using System.IO.Ports;
using System.Windows.Forms;

using Communicator.Service;

using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.Shared.Gadget;
using TalbeNia.Shared.Utility;

using Style = C1.C1Excel.XLStyle;

#endregion

namespace TalbeNia.Service
{
    public class ReportDataService
    {

        /// <summary>
        /// One entry per outdoor unit added through DeviceUnitService_DeviceAdded, matched by set
        /// address; GetOutdoor returns the first match, so a repeated address is served by its
        /// earliest entry.
        /// </summary>
        private List<ReportOutdoorData> _reportOutdoorDataList;
        /// <summary>
        /// Option values read by GetOptionData, which returns "-" for a missing key, and written by
        /// SetOptionData.
        /// </summary>
        private Dictionary<string, string> _reportOptionData;


        private bool _receivedAllReportData;
        private bool _isCurAutoCheckMode;

        private byte[] refAvgEepromData;


        /// <summary>
        /// Holds the array reference exactly as assigned; the getter hands back that same array.
        /// </summary>
        public byte[] RefAvgResult
        {
            get
            {
                return refAvgEepromData;
            }
            set
            {
                refAvgEepromData = value;
            }
        }

        /// <summary>
        /// Keys that every outdoor store must hold before CheckAllReportDataReceived reports true;
        /// they are compared with the stored keys after any "AutoCheck_" prefix has been removed.
        /// </summary>
        private string[] ReportDataProtocolList = new string[]
                                                      {
                                                          "RunComp1",
                                                          "RunComp2",
                                                          "RunComp3",
                                                          "SvcValve",
                                                          "IndoorSensor",
                                                          "LowPressure",
                                                          "HighPressure",
                                                          "CurrentComp1",
                                                          "CurrentComp2",
                                                          "CurrentComp3",
                                                          "OilGasValve",
                                                          "LiquidValve",
                                                          "PwmValve",
                                                          "Dsh",
                                                          "4wayValve",
                                                          "MainEev",
                                                          "EviEev",
                                                          "HotGasValve",
                                                          "Serial1",
                                                          "Serial2",
                                                          "Serial3",
                                                          "Serial4",
                                                          "Serial5",
                                                          "Serial6",
                                                          "Serial7",
                                                          "Serial8",
                                                          "Serial9",
                                                          "Serial10",
                                                          "Serial11",
                                                          "Serial12",
                                                          "Serial13",
                                                          "Serial14",
                                                          "Serial15",
                                                          "DipSwitch_K5",
                                                          "DipSwitch_K6",
                                                          "DipSwitch_K7",	
                                                          "DipSwitch_K8",	
                                                          "DipSwitch_K9",	
                                                          "DipSwitch_K10",	
                                                          "DipSwitch_K11",	
                                                          "DipSwitch_K12",	
                                                          "DipSwitch_K13",
                                                          "DipSwitch_K14",	
                                                          "DipSwitch_K15",	
                                                          "DipSwitch_K16",	
                                                          "DipSwitch_K17",	
                                                          "DipSwitch_K18",	
                                                          "DipSwitch_K19",	
                                                          "DipSwitch_K20",	
                                                          "DipSwitch_K21",	
                                                          "DipSwitch_K22",	
                                                          "DipSwitch_K23",
                                                          "DipSwitch_K24",	
  													};
        
        /// <summary>
        /// Stays "N/A" until setRefrigerantResult is called.
        /// </summary>
        private string refrigerantvalue = "N/A";


        /// <summary>
        /// The order of steps matters. The collections and _dataSet must exist before Initialize
        /// and ReadXml, and AssignReservedWord must run after both templates are loaded because it
        /// walks their rows. The event subscriptions come last, so no entity or device arrives
        /// before the tables are ready.
        /// </summary>
        public ReportDataService()
        {
            _reportOutdoorDataList = new List<ReportOutdoorData>();
            _reportOptionData = new Dictionary<string, string>();

            _dataSet = new ReportDataSet();


            // Clears the empty collections just created, so the option store is empty when
            // AssignReservedWord reads it.
            Initialize();

            _receivedAllReportData = false;
            _isCurAutoCheckMode = false;

            // Relative template paths under the application startup folder; a missing file makes
            // ReadXml throw and the constructor fails.
            _dataSet.ReadXml(Application.StartupPath + @"\Projects\RuleScript\ReportDataSetTemplate.xml");
            _testRunResultDataSet = new TestRunResultDataSet();
            _testRunResultDataSet.ReadXml(Application.StartupPath + @"\Projects\RuleScript\TestRunResultDataSetTemplate.xml");

            AssignReservedWord();
            InitializeDataTable();

            ServiceManager.DisplayService.DataEntityUpdated += new EventHandler<DataEntityEventArgs>(DisplayService_DataEntityUpdated);
            ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);

            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
        }

        /// <summary>
        /// Called for every received entity. The four table updates each filter by sender class and
        /// ID themselves.
        /// </summary>
        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            UpdateSiteInfoTable(e);
            UpdateOutdoorInfoTable(e);
            UpdateIndoorInfoTable(e);
            UpdateTestRunResultDataTable(e);

            // The lookup uses only the set address, so the class check on the next line keeps
            // indoor senders with the same set address out of the outdoor stores. The stored key
            // has "AutoCheck_" removed, and a later value for the same key replaces the earlier
            // one.
            ReportOutdoorData reportOutdoor = GetOutdoor(e.DataEntity.NSenderAddress.SetAddress);
            if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Outdoor && reportOutdoor != null)
                reportOutdoor.ReportData[ExtractProtocolID(e.DataEntity.ID)] = e.DataEntity.TextValue;
        }

        public void Initialize()
        {
            _reportOutdoorDataList.Clear();
            _reportOptionData.Clear();
        }


        public void GenerateBissCSVFile(string filePath)
        {

        }

        private void Write_A_Fields(StreamWriter csvWriter)
        {

        }


        private void DisplayService_DataEntityUpdated(object sender, DataEntityEventArgs e)
        {

        }

                public void InitializeDataTable()
        {
        }

        /// <summary>
        /// Swaps each localization key in the site-info and test-run templates for its text. Site
        /// rows whose ProtocolID contains "#" are registered with ReservedWordService and seeded
        /// from the option store; at construction that store is empty, so these rows start as "-".
        /// </summary>
        private void AssignReservedWord()
        {
            foreach (ReportDataSet.SiteInfoTableRow row in _dataSet.SiteInfoTable)
            {
                row.CategoryStringKey = LocalText.GetInstance().GetAppText(row.CategoryStringKey);
                row.ItemStringKey = LocalText.GetInstance().GetAppText(row.ItemStringKey);

                if(row.ProtocolID != string.Empty && row.ProtocolID.Contains("#"))
                {
                    ServiceManager.ReservedWordService.RegisterEntity(row.ProtocolID);
                    row.Value = GetOptionData(row.ProtocolID);
                }
            }

            foreach (TestRunResultDataSet.TestRunResultTableRow row in _testRunResultDataSet.TestRunResultTable)
            {
                row.InspectFactor = LocalText.GetInstance().GetAppText(row.InspectFactor);
            }


        }

        /// <summary>
        /// A row whose ProtocolID equals the entity ID takes its text value. The "#CurrentDate" row
        /// is refreshed with today's short date on every received entity, so it shows the date of
        /// the latest arrival.
        /// </summary>
        private void UpdateSiteInfoTable(DataEntityEventArgs e)
        {
            foreach (ReportDataSet.SiteInfoTableRow row in _dataSet.SiteInfoTable)
            {
                if (row.ProtocolID == e.DataEntity.ID)
                {
                    row.Value = e.DataEntity.TextValue;
                }
                else if(row.ProtocolID == "#CurrentDate")
                {
                    row.Value = DateTime.Now.ToShortDateString();
                }
            }
        }

        /// <summary>
        /// Only set addresses 0 to 3 have a column (_0 to _3). Outdoor entities from any other set
        /// address leave the table unchanged.
        /// </summary>
        private void UpdateTestRunResultDataTable(DataEntityEventArgs e)
        {
            if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Outdoor)
            {
                foreach (TestRunResultDataSet.TestRunResultTableRow row in _testRunResultDataSet.TestRunResultTable)
                {
                    if (e.DataEntity.ID == row.ProtocolID)
                    {
                        switch (e.DataEntity.NSenderAddress.SetAddress)
                        {
                            case 0:
                                row._0 = e.DataEntity.TextValue;
                                break;
                            case 1:
                                row._1 = e.DataEntity.TextValue;
                                break;
                            case 2:
                                row._2 = e.DataEntity.TextValue;
                                break;
                            case 3:
                                row._3 = e.DataEntity.TextValue;
                                break;
                        }

                    }

                }
            }
        }
        

        /// <summary>
        /// Rows are matched through their AddressNumber, which DeviceUnitService_DeviceAdded stored
        /// as the raw address string, parsed back here so its Key can be compared. Serial number
        /// and position need an exact ID match; the two micom versions accept any ID that contains
        /// the given text.
        /// </summary>
        private void UpdateOutdoorInfoTable(DataEntityEventArgs e)
        {
            if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Outdoor)
            {
                foreach (ReportDataSet.OutdoorInfoTableRow row in _dataSet.OutdoorInfoTable)
                {
                    NAddress addr = NAddress.Parse(row["AddressNumber"] as string);

                    if (e.DataEntity.NSenderAddress.Key == addr.Key)
                    {

                        if (e.DataEntity.ID == "STR_ad_id_serial_number")
                        {
                            row["SerialNumber"] = e.DataEntity.TextValue;
                        }
                        else if (e.DataEntity.ID == "STR_ad_info_equip_position")
                        {
                            row["Location"] = e.DataEntity.TextValue;
                        }
                        else if (e.DataEntity.ID.Contains("STR_ad_dbcode_micom_main"))
                        {
                            row["MainMicomVersion"] = e.DataEntity.TextValue;
                        }
                        else if (e.DataEntity.ID.Contains("SubMicomInfo"))
                        {
                            row["SubMicomVersion"] = e.DataEntity.TextValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indoor rows store their address in the decimal form built by ConvertToDecimal. The
        /// sender address is converted the same way before it is compared with the parsed row
        /// address, so both sides use the same notation.
        /// </summary>
        private void UpdateIndoorInfoTable(DataEntityEventArgs e)
        {
            if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Indoor)
            {
                foreach (ReportDataSet.IndoorInfoTableRow row in _dataSet.IndoorInfoTable)
                {
                    NAddress addr = NAddress.Parse(row["Address"] as string);
                    if (ConvertToDecimal(e.DataEntity.NSenderAddress.ToString()) == addr.ToString())
                    {
                        if (e.DataEntity.ID == "STR_ad_id_serial_number")
                        {
                            row["SerialNumber"] = e.DataEntity.TextValue;
                        }
                        else if (e.DataEntity.ID == "VAR_in_model_information")
                        {
                            row["Model"] = e.DataEntity.TextValue;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Columns with numeric names are outdoor set addresses. For an address that has a store,
        /// each row takes the stored value for its ProtocolID with "AutoCheck_" removed, or "-"
        /// when the store lacks it; for an address without a store, the whole column is blanked
        /// with "".
        /// </summary>
        public void FillTestRunResultDataTable()
        {
            foreach (DataColumn column in _testRunResultDataSet.TestRunResultTable.Columns)
            {
                if (column.ColumnName.IsNumber())
                {
                    int outdoorAddr = Convert.ToInt32(column.ColumnName);
                    if (ExistOutdoor(outdoorAddr))
                    {
                        foreach (DataRow testRunResultRow in _testRunResultDataSet.TestRunResultTable.Rows)
                        {
                            string protocolID = ExtractProtocolID(testRunResultRow["ProtocolID"].ToString());

                            //Get outdoor data
                            testRunResultRow[column.ColumnName] = GetOutdoorData(Convert.ToInt32(column.ColumnName), protocolID);
                        }
                    }
                    else
                    {
                        foreach (DataRow testRunResultRow in _testRunResultDataSet.TestRunResultTable.Rows)
                        {
                            testRunResultRow[column.ColumnName] = "";
                        }
                    }
                }
            }

           
        }

        /// <summary>
        /// Reports false when no outdoor unit exists. Otherwise it reports true only if every
        /// outdoor store holds every key in ReportDataProtocolList. The flag is saved and the event
        /// is raised on every call, whether or not the result changed.
        /// </summary>
        public void CheckAllReportDataReceived()
        {
            bool isAllReceived = true;
            if (_reportOutdoorDataList.Count > 0)
            {
                foreach (var reportOutdoor in _reportOutdoorDataList)
                {
                    foreach (string protocol in ReportDataProtocolList)
                    {
                        if (!reportOutdoor.ReportData.ContainsKey(protocol))
                        {
                            isAllReceived = false;
                        }
                    }
                }
            }
            else
            {
                isAllReceived = false;
            }

            _receivedAllReportData = isAllReceived;

            if(AllReportDataReceived != null)
            {
                AllReportDataReceived(this, new BoolEventArgs(_receivedAllReportData));
            }
        }

        /// <summary>
        /// Returns the input unchanged when it lacks "AutoCheck_". Otherwise it drops the first ten
        /// characters (the length of "AutoCheck_"), which removes the prefix when the ID starts
        /// with it: "AutoCheck_807" becomes "807".
        /// </summary>
        private string ExtractProtocolID(string protocolID)
        {
            string key = "AutoCheck_";
            string str = protocolID;

            if (str.Contains(key))
            {
                int idx = str.IndexOf(key);
                idx = key.Length;
                protocolID = str.Substring(idx);
            }

            return protocolID;
        }

        /// <summary>
        /// Returns "-" when no outdoor store has this set address; otherwise the store answers for
        /// the key.
        /// </summary>
        public string GetOutdoorData(int outdoorAddr, string key)
        {
            ReportOutdoorData reportOutdoor = new ReportOutdoorData();
            reportOutdoor = GetOutdoor(outdoorAddr);

            if (reportOutdoor != null)
            {
                return reportOutdoor.GetReportData(key);
            }

            return "-";

        }

        public string GetOptionData(string key)
        {
            if (_reportOptionData.ContainsKey(key))
            {
                return _reportOptionData[key];
            }

            return "-";
        }

        /// <summary>
        /// Inserts the value or overwrites an existing one, so a repeated key never throws.
        /// </summary>
        public void SetOptionData(string key, string value)
        {
            if (_reportOptionData.ContainsKey(key))
            {
                _reportOptionData[key] = value;
            }
            else
            {
                _reportOptionData.Add(key, value);
            }
        }

        public bool ExistOutdoor(int addr)
        {
            for (int idx = 0; idx < _reportOutdoorDataList.Count; idx++)
            {
                if (_reportOutdoorDataList[idx].OutdoorAddr == addr)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads key "807" from the outdoor store of each numeric column and returns the largest
        /// value. Missing, "-" or non-numeric text counts as 0, so the result is 0 when no column
        /// yields a number. Example: columns 0 and 1 holding "10" and "12" give 12.
        /// </summary>
        public int GetCompCapacity()
        {
            int maxCompCapacity = 0;
            foreach (DataColumn column in _testRunResultDataSet.TestRunResultTable.Columns)
            {
                if (column.ColumnName.IsNumber())
                {
                    int compCapacity = 0;
                    string capacityText = GetOutdoorData(Convert.ToInt32(column.ColumnName), "807");
                    if (capacityText.IsNumber())
                    {
                        compCapacity = Convert.ToInt32(capacityText);
                    }

                    if (compCapacity > maxCompCapacity)
                    {
                        maxCompCapacity = compCapacity;
                    }

                }
            }

            return maxCompCapacity;
        }


        private ReportOutdoorData GetOutdoor(int addr)
        {
            for (int idx = 0; idx < _reportOutdoorDataList.Count; idx++)
            {
                if (_reportOutdoorDataList[idx].OutdoorAddr == addr)
                {
                    return _reportOutdoorDataList[idx];
                }
            }
            return null;
        }

        /// <summary>
        /// Expects at least three dot-separated parts, with the second and third in hex; fewer
        /// parts or non-hex text makes it throw. The first part is kept as is, and the other two
        /// become two-digit decimals: "20.00.1A" becomes "20.00.26".
        /// </summary>
        private string ConvertToDecimal(string hexAddr)
        {
            string[] parts = hexAddr.Split('.');
            string decAddr = parts[0];
            decAddr = decAddr + "." + int.Parse(parts[1], System.Globalization.NumberStyles.HexNumber).ToString("D2");
            decAddr = decAddr + "." + int.Parse(parts[2], System.Globalization.NumberStyles.HexNumber).ToString("D2");

            return decAddr;
        }

        /// <summary>
        /// Indoor units get a row keyed by their decimal address. Outdoor units get a row labelled
        /// from the zero-based set address (set address 0 gives "Unit 1") plus a new outdoor store.
        /// Each call adds rows without checking for duplicates. The event is then passed on to this
        /// service's own subscribers.
        /// </summary>
        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {

            switch (e.Device.Address.Class)
            {
                case NAddress.AddressClass.Indoor:
                    //add indoor table row
                    _dataSet.IndoorInfoTable.AddIndoorInfoTableRow
                        (ConvertToDecimal(e.Device.Address.ToString()), string.Empty, string.Empty);
                    break;

                case NAddress.AddressClass.Outdoor:
                    // add outdoor table row
                    string unit = "Unit " + (e.Device.Address.SetAddress + 1);
                    ReportDataSet.OutdoorInfoTableRow row = _dataSet.OutdoorInfoTable.AddOutdoorInfoTableRow
                        (unit,
                        ServiceManager.CurrentProject.RegionalName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    // Stored as the raw address string so UpdateOutdoorInfoTable can parse it and
                    // compare keys.
                    row["AddressNumber"] = e.Device.Address.ToString();
                    ReportOutdoorData reportOutdoor = new ReportOutdoorData();
                    reportOutdoor.OutdoorAddr = e.Device.Address.SetAddress;
                    _reportOutdoorDataList.Add(reportOutdoor);
                    break;
            }

            if(DeviceAdded != null)
            {
                DeviceAdded(this, e);
            }
        }

        /// <summary>
        /// Clears the same collections as Initialize; the rows already in both data sets are kept.
        /// </summary>
        internal void Close()
        {
            _reportOutdoorDataList.Clear();
            _reportOptionData.Clear();
        }


        #region Property

        public event EventHandler TestRunResultDataTableUpdated;
        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        public event EventHandler<BoolEventArgs> AllReportDataReceived;

        public ReportDataSet ReportDataSet
        {
            get { return _dataSet; }
        }

        public TestRunResultDataSet TestRunResultDataSet
        {
            get { return _testRunResultDataSet; }
        }

        public bool ReceivedAllReportData
        {
            get { return _receivedAllReportData; }
        }

        public bool IsCurAutoCheckMode
        {
            get { return _isCurAutoCheckMode; }
        }

        public int TotalOutdoor
        {
            get { return _reportOutdoorDataList.Count; }
        }

        public List<ReportOutdoorData> ReportOutdoorData
        {
            get { return _reportOutdoorDataList; }
        }

        #endregion

        private ReportDataSet _dataSet;
        private TestRunResultDataSet _testRunResultDataSet;

       public string getRefrigerantResult()
       {
           return refrigerantvalue;
       }

       public void setRefrigerantResult(string result)
       {
           refrigerantvalue = result;
       }

    }

    // Sheet name Comparer
    class SheetCompare : IComparer<string>
    {
        /// <summary>
        /// Names with the same type are ordered by the text after the first space, compared as
        /// strings, so "Outdoor 10" sorts before "Outdoor 2". For different types the result comes
        /// from the switch on x's type: Outdoor goes first, Indoor goes after Outdoor and before
        /// everything else, and MCU goes last.
        /// </summary>
        public int Compare(string x, string y)
        {
            string xType = GetType(x);
            string yType = GetType(y);

            if (string.Compare(xType, yType) == 0)
            {
                string xValue = GetAddress(x);
                string yValue = GetAddress(y);

                return string.Compare(xValue, yValue);
            }
            else
            {
                switch (xType)
                {
                    case "Outdoor":
                        return -1;
                    case "Indoor":
                        if (yType == "Outdoor")
                        { 
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    case "MCU":
                        return 1;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// The text before the first space; a name without a space gives index -1, and Substring
        /// throws.
        /// </summary>
        private string GetType(string name)
        {
            int idx = name.IndexOf(" ");
            return name.Substring(0, idx);
        }

        /// <summary>
        /// Everything after the first space, e.g. "Indoor 20.00.26" gives "20.00.26".
        /// </summary>
        private string GetAddress(string name)
        {
            int idx = name.IndexOf(" ");
            return name.Substring(idx + 1, name.Length - idx - 1);
        }
    }
}
