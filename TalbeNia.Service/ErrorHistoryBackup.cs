/*
 * Converts lists of byte pages into three outputs: a tab-separated spreadsheet file, a raw text
 * log of received frames, and decoded or averaged tables. A page begins with an 8-byte common
 * block, then either one 44-byte outdoor block (for one special-cased project key) or four of
 * them. After those come 64 four-byte indoor blocks and, in the four-outdoor layout, 16 three-byte
 * MCU blocks, 488 bytes in all. Byte fields use 0xFF, and byte pairs 0xFF 0xFF, to mean no value.
 * Initialize must run first because it opens both writers and writes their headers.
 * SaveEEPROMToExcel closes both writers when it ends, so Initialize has to run again before any
 * further writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;

using TalbeNia.Shared;
using TalbeNia.Shared.DataObject;
using EepromOutdoorDataTable = TalbeNia.Shared.EepromHistoryDataSet.EepromOutdoorDataTable;
using EepromIndoorDataTable = TalbeNia.Shared.EepromHistoryDataSet.EepromIndoorDataTable;

using C1.C1Excel;
using TalbeNia.Shared.IO;

namespace TalbeNia.Service
{
    /// <summary>
    /// Keeps two writers open between calls. Each Create method opens a file only when its field is
    /// null, and the close methods set the fields back to null. The fields must be null again
    /// before a later Initialize can open new files.
    /// </summary>
    public class ErrorHistoryBackup
    {
        /// <summary>
        /// Writer for the spreadsheet file. The file has an xls extension but receives plain
        /// tab-separated text in Encoding.Default. The field is null before Initialize and after
        /// CloseExcelFile.
        /// </summary>
        private StreamWriter _excelWriter;
        /// <summary>
        /// Writer for the raw text log, opened with StreamWriter's default encoding. It is null
        /// before Initialize and after either close method, and SaveRawdataToTxt needs it open.
        /// </summary>
        private StreamWriter _rawdataWriter;
        /// <summary>
        /// Set by SetModelType from the project key. A key that matches no case leaves the previous
        /// value, which on a new instance is the enum's default.
        /// </summary>
        private OutdoorModelType _modelType;
        /// <summary>
        /// Project key read once in Initialize and written into both file headers and
        /// GenerateFileName. The layout branches in SetDVMsInfoExcel and SaveEEPROMToExcel read
        /// ServiceManager.CurrentProject.Key again instead of using this copy.
        /// </summary>
        private string _modelKey;
        /// <summary>
        /// Protocol version from the config service, written into both file headers.
        /// </summary>
        private string _version;
        /// <summary>
        /// Folder that holds both output files, set in Initialize.
        /// </summary>
        private string _savePath;

        /// <summary>
        /// Full path of the spreadsheet file opened by the latest Initialize; it is null until
        /// then. It stays set after SaveEEPROMToExcel closes the file, so callers can still locate
        /// the saved spreadsheet.
        /// </summary>
        public string fullPath;

        private List<EepromOutdoorDataTable> eepromOutTables = new List<EepromOutdoorDataTable>();

        /// <summary>
        /// 에러 발생 당시의 데이타를 백업한다..
        /// </summary>
        public ErrorHistoryBackup()
        {
            // Both writers start as null, the state that CreateExcelFile and CreateRawDataFile
            // require before they open a file.
            _excelWriter = null;
            _rawdataWriter = null;
        }

        public void Initialize()
        {
            // Initialize works in this order: read key, version and folder; set the model type;
            // open the spreadsheet writer; open the raw writer; write the raw header; write the
            // spreadsheet header. The return values of the Create calls are not checked. If a
            // writer is still open from an earlier Initialize, its header is appended to that
            // older file instead.
            _modelKey = ServiceManager.CurrentProject.Key;
            _version = ServiceManager.ConfigService.Version;
            _savePath = IOPath.GenerateErrorHistoryDirectory(ServiceManager.ConfigService.GetRecordFolderPath(), ServiceManager.CurrentProject.RegionalName);

            // Unknown keys leave _modelType unchanged; see SetModelType.
            SetModelType(_modelKey);

            // The path joins the folder and a name from IOPath.GenerateFileName with a backslash.
            // The same call with "txt" instead of "xls" names the raw log in the same folder.
            fullPath = (_savePath + "\\" + IOPath.GenerateFileName(ServiceManager.CurrentProject.RegionalName, "xls", "EEPROM", true));
            CreateExcelFile(fullPath);


            CreateRawDataFile(_savePath + "\\" + IOPath.GenerateFileName(ServiceManager.CurrentProject.RegionalName, "txt", "EEPROM", true));
            // The raw header is written before the spreadsheet header. SetBaseInfoToRawData
            // swallows its own exceptions and SetBaseInfoToExcel does not, so only a spreadsheet
            // header failure reaches the caller of Initialize.
            SetBaseInfoToRawData();

            SetBaseInfoToExcel();
        }

        /// <summary>
        /// EEPROM 엑셀파일을 생성한다.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>성공여부</returns>
        public bool CreateExcelFile(string filePath)
        {
            // Returns true only when a new file was opened. A second call while the writer is open
            // leaves the earlier writer and file in place and returns false.
            if (_excelWriter == null)
            {
                // Opened in append mode: if a file already exists at this path, the new header and
                // rows follow its old content instead of replacing it.
                _excelWriter = new StreamWriter(filePath, true, System.Text.Encoding.Default);
                return true;
            }
            else
            {
                // The refusal goes only to the debug output, so the false return is the only
                // signal the caller gets.
                System.Diagnostics.Debug.WriteLine("EEPROM 엑셀파일을 생성할 수 없습니다.");
                return false;
            }
        }

        /// <summary>
        /// EEPROM RawData파일을 생성한다.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>성공여부</returns>
        public bool CreateRawDataFile(string filePath)
        {
            // Same rule as CreateExcelFile: it opens a file only when the field is null and
            // otherwise returns false without touching the open writer.
            if (_rawdataWriter == null)
            {
                // Append mode with StreamWriter's default encoding; an existing log at this path
                // keeps its earlier lines.
                _rawdataWriter = new StreamWriter(filePath, true);
                return true;
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("EEPROM RawData파일을 생성할 수 없습니다.");
                return false;
            }
        }

        /// <summary>
        ///  EEPROM 엑셀파일을 닫는다.(Rawdata 파일도 같이 닫힌다.)
        /// </summary>
        public void CloseExcelFile()
        {
            // Closes the spreadsheet writer and the raw writer together, but only when the
            // spreadsheet writer is open. The fields are reset to null only after both Close calls
            // return. An exception from either call is caught and ignored, which leaves the fields
            // non-null, and then both Create methods refuse to open new files.
            try
            {
                if (_excelWriter != null)
                {
                    _excelWriter.Close();
                    _rawdataWriter.Close();

                    _excelWriter = null;
                    _rawdataWriter = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        ///  EEPROM RawData파일을 닫는다.
        /// </summary>
        public void CloseRawDataFile()
        {
            // Closes only the raw log and leaves the spreadsheet writer as it is. An exception
            // from Close is swallowed, and the field then keeps its reference.
            try
            {
                if (_rawdataWriter != null)
                {
                    _rawdataWriter.Close();

                    _rawdataWriter = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// EEPROM RawData 파일에 Rawdata 파일 기본 정보를 저장한다.
        /// </summary>
        public void SetBaseInfoToRawData()
        {
            // Writes three key=value lines and a blank line, then flushes so the header is on disk
            // before any received frames. Every exception is swallowed here, including the
            // NullReferenceException when the raw writer was never opened. In that case the log
            // simply lacks its header.
            try
            {
                // {0,4:D4} pads the year to four digits and {1,2:D2} pads month and day to two, so
                // month 3 and day 7 become "03" and "07".
                string dateStamp = string.Format(@"{0,4:D4}-{1,2:D2}-{2,2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                _rawdataWriter.WriteLine("ProtocolVersion=" + _version);
                _rawdataWriter.WriteLine("ModelName=" + _modelKey);
                _rawdataWriter.WriteLine("StartDateStamp=" + dateStamp);
                _rawdataWriter.WriteLine("");
                _rawdataWriter.Flush();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// EEPROM 엑셀 파일에 기본 정보를 저장한다.
        /// </summary>
        private void SetBaseInfoToExcel()
        {
            // Title lines are written without a try block, so an I/O error or an unopened writer
            // throws to the caller of Initialize. This differs from the raw header, which swallows
            // errors.
            _excelWriter.WriteLine("[Quavilor Electronics System Airconditioner Cycle Information]");
            _excelWriter.WriteLine("Model: " + _modelKey);
            _excelWriter.WriteLine("ProtocolVersion: " + _version);

            // The save time uses a 24-hour clock with dots between hour, minute and second.
            _excelWriter.WriteLine("Save Time: " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss"));

            _excelWriter.WriteLine("[Addional Information]");
            // Two bare carriage returns end the info block before the two column header rows from
            // SetDVMsInfoExcel.
            _excelWriter.Write("\r\r");

            _excelWriter.Flush();
            SetDVMsInfoExcel();
        }

        /// <summary>
        /// Writes two header rows that must line up with the data rows of SaveEEPROMToExcel: a
        /// group row that labels each block, and a name row that labels each column. Both methods
        /// test the same project key to choose a layout, so changing one branch without the other
        /// shifts every heading against its data. Nothing is written when the spreadsheet writer is
        /// null.
        /// </summary>
        private void SetDVMsInfoExcel()
        {
            if (ServiceManager.CurrentProject.Key == "DVM S Eco 789HP")
            {
                int i;
                if (_excelWriter != null)
                {
                    // Five tabs skip the five common columns, Time through Cool/Heat, so the
                    // [OutUnit1] label sits above the first outdoor column.
                    _excelWriter.Write("\t\t\t\t\t");
                    _excelWriter.Write("[OutUnit1]");
                    // 53 tabs are the width of one outdoor block, the same as the 53 names below
                    // and the 53 cells WriteOutdoorData writes. This makes the next label start
                    // above the first indoor column.
                    for (i = 0; i < 53; i++)
                    {
                        _excelWriter.Write("\t");
                    }

                    // Each indoor label plus four tabs spans the four cells WriteIndoorData
                    // writes. The 64 units take 256 columns.
                    for (i = 1; i <= 64; i++)
                    {
                        _excelWriter.Write("[I/U" + i.ToString() + "]");
                        for (int j = 0; j < 4; j++)
                            _excelWriter.Write("\t");
                    }

                    // The group row ends with a line feed here, while the name row and every data
                    // row end with a bare carriage return.
                    _excelWriter.Write("\n");

                    // Name row for the one-outdoor layout: 5 common names, 53 outdoor names and 64
                    // × 4 indoor names, 314 columns. This is the same count the first branch of
                    // SaveEEPROMToExcel writes per page.
                    _excelWriter.Write("Time" + "\t");
                    _excelWriter.Write("Sum of Indoor Capa" + "\t");
                    _excelWriter.Write("Error Code" + "\t");
                    _excelWriter.Write("Error Unit" + "\t");
                    _excelWriter.Write("Cool/Heat" + "\t");
                    // The operation-mode heading comes from LocalText, so it follows the current
                    // language; every other heading is a fixed English string.
                    _excelWriter.Write(LocalText.GetInstance().GetDomainText("Idiom_OpMode") + "\t");
                    _excelWriter.Write("Capacity" + "\t");
                    _excelWriter.Write("HP" + "\t");
                    _excelWriter.Write("Comp" + "\t");
                    _excelWriter.Write("Outdoor Fan" + "\t");
                    _excelWriter.Write("Target Frequency1" + "\t");
                    _excelWriter.Write("Order Frequency1" + "\t");
                    _excelWriter.Write("Current Frequency1" + "\t");
                    _excelWriter.Write("Target Frequency2" + "\t");
                    _excelWriter.Write("Order Frequency2" + "\t");
                    _excelWriter.Write("Current Frequency2" + "\t");
                    _excelWriter.Write("Target Frequency3" + "\t");
                    _excelWriter.Write("Order Frequency3" + "\t");
                    _excelWriter.Write("Current Frequency3" + "\t");
                    _excelWriter.Write("High Pressure" + "\t");
                    _excelWriter.Write("Low Pressure" + "\t");
                    _excelWriter.Write("Discharge1" + "\t");
                    _excelWriter.Write("Discharge2" + "\t");
                    _excelWriter.Write("Discharge3" + "\t");
                    _excelWriter.Write("Top1" + "\t");
                    _excelWriter.Write("Top2" + "\t");
                    _excelWriter.Write("Top3" + "\t");
                    _excelWriter.Write("Comp1 Current" + "\t");
                    _excelWriter.Write("Comp2 Current" + "\t");
                    _excelWriter.Write("Comp3 Current" + "\t");
                    _excelWriter.Write("IPM1" + "\t");
                    _excelWriter.Write("IPM2" + "\t");
                    _excelWriter.Write("IPM3" + "\t");
                    _excelWriter.Write("Outdoor Temp." + "\t");
                    _excelWriter.Write("CondOut" + "\t");
                    _excelWriter.Write("Liquidp" + "\t");
                    _excelWriter.Write("Suction" + "\t");
                    _excelWriter.Write("EVI IN" + "\t");
                    _excelWriter.Write("EVI OUT" + "\t");
                    _excelWriter.Write("Main EEV" + "\t");
                    _excelWriter.Write("EVI EEV" + "\t");
                    _excelWriter.Write("HR EEV" + "\t");
                    _excelWriter.Write("Refri" + "\t");
                    _excelWriter.Write("Comp1" + "\t");
                    _excelWriter.Write("Comp2" + "\t");
                    _excelWriter.Write("Comp1 CCH" + "\t");
                    _excelWriter.Write("Comp2 CCH" + "\t");
                    _excelWriter.Write("Hotgas Valve" + "\t");
                    _excelWriter.Write("Hotgas2 Valve" + "\t");
                    _excelWriter.Write("OutEEV Valve" + "\t");
                    _excelWriter.Write("MainCool Valve" + "\t");
                    _excelWriter.Write("4Way Valve" + "\t");
                    _excelWriter.Write("EVI Valve" + "\t");
                    _excelWriter.Write("ARV Valve" + "\t");
                    _excelWriter.Write("EVI Sol1 Valve" + "\t");
                    _excelWriter.Write("EVI Sol2 Valve" + "\t");
                    _excelWriter.Write("TestRun Finish" + "\t");
                    _excelWriter.Write("Suction2" + "\t");

                    // 실내기 테스트런 데이터
                    for (i = 1; i <= 64; i++)
                    {
                        _excelWriter.Write("Indoor Temp" + "\t");
                        _excelWriter.Write("EVA In" + "\t");
                        _excelWriter.Write("EVA Out" + "\t");
                        _excelWriter.Write("Indoor EEV " + "\t");
                    }

                    _excelWriter.Write("\r");
                    _excelWriter.Flush();
                }
            }
            else
            {
                // Four-outdoor layout: 5 common columns, four 53-column outdoor groups, 64 indoor
                // groups of 4 and 16 MCU groups of 3. That makes 5 + 212 + 256 + 48 = 521 columns.
                int i;
                if (_excelWriter != null)
                {
                    _excelWriter.Write("\t\t\t\t\t");
                    _excelWriter.Write("[OutUnit1]");
                    for (i = 0; i < 53; i++)
                    {
                        _excelWriter.Write("\t");
                    }

                    // Each further outdoor label follows the previous group's 53 tabs, so the
                    // labels land at columns 6, 59, 112 and 165.
                    _excelWriter.Write("[OutUnit2]");
                    for (i = 0; i < 53; i++)
                    {
                        _excelWriter.Write("\t");
                    }

                    _excelWriter.Write("[OutUnit3]");
                    for (i = 0; i < 53; i++)
                    {
                        _excelWriter.Write("\t");
                    }

                    _excelWriter.Write("[OutUnit4]");
                    for (i = 0; i < 53; i++)
                    {
                        _excelWriter.Write("\t");
                    }

                    for (i = 1; i <= 64; i++)
                    {
                        _excelWriter.Write("[I/U" + i.ToString() + "]");
                        for (int j = 0; j < 4; j++)
                            _excelWriter.Write("\t");
                    }

                    // Each MCU label plus three tabs spans the three cells WriteMCUData writes,
                    // after all 64 indoor groups.
                    for (i = 1; i <= 16; i++)
                    {
                        _excelWriter.Write("[MCU" + i.ToString() + "]");
                        for (int j = 0; j < 3; j++)
                            _excelWriter.Write("\t");
                    }

                    _excelWriter.Write("\n");

                    _excelWriter.Write("Time" + "\t");
                    _excelWriter.Write("Sum of Indoor Capa" + "\t");
                    _excelWriter.Write("Error Code" + "\t");
                    _excelWriter.Write("Error Unit" + "\t");
                    _excelWriter.Write("Cool/Heat" + "\t");
                    // The same 53 outdoor names repeat once per outdoor unit, in the byte order
                    // WriteOutdoorData decodes.
                    for (i = 0; i < 4; i++)
                    {
                        _excelWriter.Write(LocalText.GetInstance().GetDomainText("Idiom_OpMode") + "\t");
                        _excelWriter.Write("Capacity" + "\t");
                        _excelWriter.Write("HP" + "\t");
                        _excelWriter.Write("Comp" + "\t");
                        _excelWriter.Write("Outdoor Fan" + "\t");
                        _excelWriter.Write("Target Frequency1" + "\t");
                        _excelWriter.Write("Order Frequency1" + "\t");
                        _excelWriter.Write("Current Frequency1" + "\t");
                        _excelWriter.Write("Target Frequency2" + "\t");
                        _excelWriter.Write("Order Frequency2" + "\t");
                        _excelWriter.Write("Current Frequency2" + "\t");
                        _excelWriter.Write("Target Frequency3" + "\t");
                        _excelWriter.Write("Order Frequency3" + "\t");
                        _excelWriter.Write("Current Frequency3" + "\t");
                        _excelWriter.Write("High Pressure" + "\t");
                        _excelWriter.Write("Low Pressure" + "\t");
                        _excelWriter.Write("Discharge1" + "\t");
                        _excelWriter.Write("Discharge2" + "\t");
                        _excelWriter.Write("Discharge3" + "\t");
                        _excelWriter.Write("Top1" + "\t");
                        _excelWriter.Write("Top2" + "\t");
                        _excelWriter.Write("Top3" + "\t");
                        _excelWriter.Write("Comp1 Current" + "\t");
                        _excelWriter.Write("Comp2 Current" + "\t");
                        _excelWriter.Write("Comp3 Current" + "\t");
                        _excelWriter.Write("IPM1" + "\t");
                        _excelWriter.Write("IPM2" + "\t");
                        _excelWriter.Write("IPM3" + "\t");
                        _excelWriter.Write("Outdoor Temp." + "\t");
                        _excelWriter.Write("CondOut" + "\t");
                        _excelWriter.Write("Liquidp" + "\t");
                        _excelWriter.Write("Suction" + "\t");
                        _excelWriter.Write("EVI IN" + "\t");
                        _excelWriter.Write("EVI OUT" + "\t");
                        _excelWriter.Write("Main EEV" + "\t");
                        _excelWriter.Write("EVI EEV" + "\t");
                        _excelWriter.Write("HR EEV" + "\t");
                        _excelWriter.Write("Refri" + "\t");
                        _excelWriter.Write("Comp1" + "\t");
                        _excelWriter.Write("Comp2" + "\t");
                        _excelWriter.Write("Comp1 CCH" + "\t");
                        _excelWriter.Write("Comp2 CCH" + "\t");
                        _excelWriter.Write("Hotgas Valve" + "\t");
                        _excelWriter.Write("Hotgas2 Valve" + "\t");
                        _excelWriter.Write("OutEEV Valve" + "\t");
                        _excelWriter.Write("MainCool Valve" + "\t");
                        _excelWriter.Write("4Way Valve" + "\t");
                        _excelWriter.Write("EVI Valve" + "\t");
                        _excelWriter.Write("ARV Valve" + "\t");
                        _excelWriter.Write("EVI Sol1 Valve" + "\t");
                        _excelWriter.Write("EVI Sol2 Valve" + "\t");
                        _excelWriter.Write("TestRun Finish" + "\t");
                        _excelWriter.Write("Suction2" + "\t");
                    }

                    // 실내기 테스트런 데이터
                    for (i = 1; i <= 64; i++)
                    {
                        _excelWriter.Write("Indoor Temp" + "\t");
                        _excelWriter.Write("EVA In" + "\t");
                        _excelWriter.Write("EVA Out" + "\t");
                        _excelWriter.Write("Indoor EEV " + "\t");
                    }

                    // Supercool 테스트런 데이터
                    for (i = 1; i <= 16; i++)
                    {
                        _excelWriter.Write("Supercool In" + "\t");
                        _excelWriter.Write("Supercool Out" + "\t");
                        _excelWriter.Write("Supercool EEV" + "\t");
                    }

                    _excelWriter.Write("\r");
                    _excelWriter.Flush();
                }
            }
        }

        /// <summary>
        /// Decodes the 8-byte common block at the start of the page into five strings. These
        /// strings lead every row built by ExtractOutdoorTables and ExtractIndoorTables. The
        /// decoding mirrors WriteCommonData with two differences: the first value has no "Sec"
        /// suffix, and a 0x0000 pair becomes "Ref" instead of 0. The block is always read from byte
        /// 0, and pairs count as absent only when both bytes are 0xFF.
        /// </summary>
        private string[] ExtractCommonData(byte[] thisPage)
        {
            string[] commonData = new string[5];

            int _number;
            // 갭 접점 횟수 (Fix 값)
            if (thisPage[0] == 0xFF && thisPage[1] == 0xFF)
            {
                commonData[0] = "-";
            }
            else if (thisPage[0] == 0x00 && thisPage[1] == 0x00)
            {
                commonData[0] = "Ref";
            }
            else
            {
                // Pairs are little-endian: bytes 0x2C, 0x01 give 44 + 1 × 256 = 300.
                _number = thisPage[0] + thisPage[1] * 256;
                commonData[0] = _number.ToString();
            }

            // Sum-of-IndoorCapa
            if (thisPage[2] == 0xFF && thisPage[3] == 0xFF)
            {
                commonData[1] = "-";
            }
            else
            {
                _number = thisPage[2] + thisPage[3] * 256;
                commonData[1] = _number.ToString();
            }

            // Error Code
            if (thisPage[4] == 0xFF && thisPage[5] == 0xFF)
            {
                commonData[2] = "-";
            }
            else
            {
                _number = thisPage[4] + thisPage[5] * 256;
                commonData[2] = _number.ToString();
            }

            //에러 유닛
            if (thisPage[6] == 0xFF)
            {
                commonData[3] = "-";
            }
            else
            {

                // Any byte other than 0xFF is written as its unsigned value, 0 to 254.
                commonData[3] = thisPage[6].ToString();
            }

            //냉방 난방
            string coolHeat;
            // Only codes 0x00, 0x01, 0x02, 0x21 and 0x22 have names; any other byte, 0xFF
            // included, becomes "-".
            switch (thisPage[7])
            {
                case 0x00:
                    coolHeat = "Stop";
                    break;
                case 0x01:
                    coolHeat = "Cool";
                    break;
                case 0x02:
                    coolHeat = "Heat";
                    break;
                case 0x21:
                    coolHeat = "MainCool";
                    break;
                case 0x22:
                    coolHeat = "MainHeat";
                    break;
                default:
                    coolHeat = "-";
                    break;
            }
            commonData[4] = coolHeat;
            return commonData;
        }

        /// <summary>
        /// EEPROM Data를 엑셀 파일에 저장하다
        /// </summary>
        /// <param name="dataList"> Eeprom Test Run Data</param>
        public void SaveEEPROMToExcel(List<byte[]> dataList)
        {
            // Writes each page as one data row. The offset steps through the page block by block,
            // and each step must equal the width its writer reads, because the writers use fixed
            // indexes and ignore count. With the special-cased key a page needs 8 + 44 + 256 = 308
            // bytes, otherwise 8 + 176 + 256 + 48 = 488. A shorter page throws
            // IndexOutOfRangeException part way through its row. An empty list writes no rows but
            // still closes the files.
            if (ServiceManager.CurrentProject.Key == "DVM S Eco 789HP")
            {
                foreach (byte[] thisPage in dataList)
                {
                    int offset = 0;

                    WriteCommonData(thisPage, offset, 8);
                    offset += 8;

                    WriteOutdoorData(thisPage, offset, 44);
                    offset += 44;

                    // In this layout the indoor blocks start at byte 52, right after the single
                    // outdoor block, and end at byte 307.
                    for (int i = 0; i < 64; i++)
                    {
                        WriteIndoorData(thisPage, offset, 4);
                        offset += 4;
                    }
                    _excelWriter.Write("\r");
                }
            }
            else
            {
                foreach (byte[] thisPage in dataList)
                {
                    int offset = 0;

                    WriteCommonData(thisPage, offset, 8);
                    offset += 8;

                    // The four outdoor blocks sit at 8, 52, 96 and 140 and end at 184, the offset
                    // ExtractIndoorTables starts from.
                    for (int i = 0; i < 4; i++)
                    {
                        WriteOutdoorData(thisPage, offset, 44);
                        offset += 44;
                    }

                    for (int i = 0; i < 64; i++)
                    {
                        WriteIndoorData(thisPage, offset, 4);
                        offset += 4;
                    }
                    // MCU blocks follow the indoor ones from byte 440 and fill bytes 440 to 487.
                    for (int i = 0; i < 16; i++)
                    {
                        WriteMCUData(thisPage, offset, 3);
                        offset += 3;
                    }
                    _excelWriter.Write("\r");
                }
            }
            _excelWriter.Flush();
            // Closes both writers, the raw log included. SaveRawdataToTxt and further saves then
            // need a new Initialize.
            CloseExcelFile();
        }

        /// <summary>
        /// Writes three columns for an MCU block. The first two bytes are signed, and the third is
        /// scaled by 10. 0xFF means no value and is written as "-". The count argument is not read.
        /// </summary>
        private void WriteMCUData(byte[] thisPage, int offset, int count)
        {
            int _number;
            if (thisPage[offset] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset];
                // Bytes above 127 are read as two's complement: 0xF6 (246) becomes 246 − 256 =
                // −10. 0xFF never reaches this step because it is written as "-".
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }


            if (thisPage[offset + 1] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 1];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 2] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                // The third byte times 10: 35 becomes 350, and the largest value, 254, gives 2540.
                _excelWriter.Write((thisPage[offset + 2] * 10).ToString() + "\t");
            }
        }

        /// <summary>
        /// Writes the four cells of one indoor block. Bytes 0 to 2 are signed and byte 3 is
        /// multiplied by 10; a 0xFF in any byte is written as "-". The count argument is not read,
        /// and the caller advances the offset by 4. ExtractIndoorTables reads the same four bytes
        /// but keeps byte 3 unscaled.
        /// </summary>
        private void WriteIndoorData(byte[] thisPage, int offset, int count)
        {
            int _number;
            if (thisPage[offset] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                // Signed conversion: 0x80 to 0xFE map to −128 to −2, and 0 to 127 stay as they
                // are.
                _number = thisPage[offset];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }


            if (thisPage[offset + 1] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }

            else
            {
                _number = thisPage[offset + 1];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }


            if (thisPage[offset + 2] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 2];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 3] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                // Byte 3 times 10: for example 25 becomes 250.
                _excelWriter.Write((thisPage[offset + 3] * 10).ToString() + "\t");
            }
        }

        /// <summary>
        /// Writes the 53 columns of one outdoor block, in the same order as the header loop. Bytes
        /// 14–17 are two 16-bit values shown in tenths. Bytes 30–35 and 43 are signed. Bytes 36–37
        /// are scaled by 10. Bytes 40–42 are bit flags giving 14 On/Off columns. The count argument is
        /// not read.
        /// </summary>
        private void WriteOutdoorData(byte[] thisPage, int offset, int count)
        {
            int _number;

            string operationMode;
            // Byte 0 maps codes 0x00 to 0x16 to names, and any other byte, 0xFF included, becomes
            // "-". The same table is repeated in WriteTestRunOutdoorData, so a new code has to be
            // added in both places to keep the spreadsheet and the tables in step.
            switch (thisPage[offset])
            {
                case 0x00:
                    operationMode = "Stop";
                    break;
                case 0x01:
                    operationMode = "Safety";
                    break;
                case 0x02:
                    operationMode = "Normal";
                    break;
                case 0x03:
                    operationMode = "Balance";
                    break;
                case 0x04:
                    operationMode = "Recovery";
                    break;
                case 0x05:
                    operationMode = "Deice";
                    break;
                case 0x06:
                    operationMode = "CompDown";
                    break;
                case 0x07:
                    operationMode = "Prohibit";
                    break;
                case 0x08:
                    operationMode = "Line Jig";
                    break;
                case 0x09:
                    operationMode = "PCB Jig";
                    break;
                case 0x0A:
                    operationMode = "Test";
                    break;
                case 0x0B:
                    operationMode = "Charge";
                    break;
                case 0x0C:
                    operationMode = "PumpDown";
                    break;
                case 0x0D:
                    operationMode = "PumpOut";
                    break;
                case 0x0E:
                    operationMode = "Vaccum";
                    break;
                case 0x0F:
                    operationMode = "CaloyJig";
                    break;
                case 0x10:
                    operationMode = "PumpDownStop";
                    break;
                case 0x11:
                    operationMode = "Sub Stop";
                    break;
                case 0x12:
                    operationMode = "CheckPipe";
                    break;
                case 0x13:
                    operationMode = "CheckRef";
                    break;
                case 0x14:
                    operationMode = "FTP Jig";
                    break;
                case 0x15:
                    operationMode = "NonStopHeatCoolChange";
                    break;
                case 0x16:
                    operationMode = "AutoInspect";
                    break;
                default:
                    operationMode = "-";
                    break;

            }
            _excelWriter.Write(operationMode + "\t");

            // Bytes 1 to 13 are written as unsigned values 0 to 254, and 0xFF is written as "-".
            if (thisPage[offset + 1] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 1].ToString() + "\t");
            }

            if (thisPage[offset + 2] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 2].ToString() + "\t");
            }

            if (thisPage[offset + 3] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 3].ToString() + "\t");
            }

            if (thisPage[offset + 4] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 4].ToString() + "\t");
            }

            if (thisPage[offset + 5] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 5].ToString() + "\t");
            }

            if (thisPage[offset + 6] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 6].ToString() + "\t");
            }

            if (thisPage[offset + 7] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 7].ToString() + "\t");
            }

            if (thisPage[offset + 8] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 8].ToString() + "\t");
            }

            if (thisPage[offset + 9] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 9].ToString() + "\t");
            }

            if (thisPage[offset + 10] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 10].ToString() + "\t");
            }

            if (thisPage[offset + 11] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 11].ToString() + "\t");
            }

            if (thisPage[offset + 12] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 12].ToString() + "\t");
            }

            if (thisPage[offset + 13] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 13].ToString() + "\t");
            }

            // The pair is absent only when both bytes are 0xFF. Otherwise it is shown in tenths:
            // 0x2C, 0x01 is 300 and is written as 30, and 305 as 30.5. The double is formatted
            // with the current culture, so the decimal separator can vary.
            if (thisPage[offset + 14] == 0xFF && thisPage[offset + 15] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 14] + thisPage[offset + 15] * 256;
                _excelWriter.Write((_number / 10.0).ToString() + "\t");
            }

            if (thisPage[offset + 16] == 0xFF && thisPage[offset + 17] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 16] + thisPage[offset + 17] * 256;
                _excelWriter.Write((_number / 10.0).ToString() + "\t");
            }

            // Bytes 18 to 29 are unsigned, like bytes 1 to 13.
            if (thisPage[offset + 18] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 18].ToString() + "\t");
            }

            if (thisPage[offset + 19] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 19].ToString() + "\t");
            }

            if (thisPage[offset + 20] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 20].ToString() + "\t");
            }

            if (thisPage[offset + 21] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 21].ToString() + "\t");
            }

            if (thisPage[offset + 22] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 22].ToString() + "\t");
            }

            if (thisPage[offset + 23] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 23].ToString() + "\t");
            }

            if (thisPage[offset + 24] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 24].ToString() + "\t");
            }

            if (thisPage[offset + 25] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 25].ToString() + "\t");
            }

            if (thisPage[offset + 26] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 26].ToString() + "\t");
            }

            if (thisPage[offset + 27] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 27].ToString() + "\t");
            }

            if (thisPage[offset + 28] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 28].ToString() + "\t");
            }

            if (thisPage[offset + 29] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 29].ToString() + "\t");
            }

            // Bytes 30 to 35 are signed. Because 0xFF is caught first as no value, the cells range
            // from −128 to 127 except −1.
            if (thisPage[offset + 30] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 30];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 31] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 31];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 32] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 32];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }
            if (thisPage[offset + 33] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 33];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 34] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 34];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 35] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 35];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }

            // Bytes 36 and 37 are multiplied by 10: 12 becomes 120.
            if (thisPage[offset + 36] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 36] * 10;
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 37] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 37] * 10;
                _excelWriter.Write(_number.ToString() + "\t");
            }

            // Bytes 38 and 39 are unsigned, with 0xFF as "-".
            if (thisPage[offset + 38] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 38];
                _excelWriter.Write(_number.ToString() + "\t");
            }

            if (thisPage[offset + 39] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 39];
                _excelWriter.Write(_number.ToString() + "\t");
            }

            // Flag cells test single bits and have no no-value case, so a 0xFF byte shows all its
            // columns as On. Byte 40 uses bits 0x02, 0x04, 0x20 and 0x40. For 0x22 its four cells
            // read On, Off, On, Off.
            if ((thisPage[offset + 40] & 0x02) == 0x02)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 40] & 0x04) == 0x04)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 40] & 0x20) == 0x20)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 40] & 0x40) == 0x40)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            // Byte 41 gives five columns, for bits 0x01, 0x02, 0x04, 0x08 and 0x10 in that order.
            if ((thisPage[offset + 41] & 0x01) == 0x01)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 41] & 0x02) == 0x02)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 41] & 0x04) == 0x04)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 41] & 0x08) == 0x08)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 41] & 0x10) == 0x10)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            // Byte 42 gives five columns, for bits 0x01, 0x04, 0x08, 0x10 and 0x80; bits 0x02,
            // 0x20 and 0x40 are not shown.
            if ((thisPage[offset + 42] & 0x01) == 0x01)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 42] & 0x04) == 0x04)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 42] & 0x08) == 0x08)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 42] & 0x10) == 0x10)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            if ((thisPage[offset + 42] & 0x80) == 0x80)
            {
                _excelWriter.Write("On" + "\t");
            }
            else
            {
                _excelWriter.Write("Off" + "\t");
            }

            // Byte 43, the last cell of the block, is signed like bytes 30 to 35.
            if (thisPage[offset + 43] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 43];
                if (_number > 127)
                {
                    _number -= 256;
                }
                _excelWriter.Write(_number.ToString() + "\t");
            }
        }

        /// <summary>
        /// Writes the five common cells that start every data row, reading bytes offset to offset +
        /// 7. The first pair gets a "Sec" suffix, so 0x2C, 0x01 becomes "300Sec". Unlike
        /// ExtractCommonData there is no "Ref" case, so 0x0000 is written as "0Sec". The count
        /// argument is not read.
        /// </summary>
        private void WriteCommonData(byte[] thisPage, int offset, int count)
        {
            int _number;

            // 갭 접점 횟수 (Fix 값)
            if (thisPage[offset] == 0xFF && thisPage[offset + 1] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset] + thisPage[offset + 1] * 256;
                _excelWriter.Write(_number.ToString() + "Sec\t");
            }

            // Sum-of-IndoorCapa
            if (thisPage[offset + 2] == 0xFF && thisPage[offset + 3] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 2] + thisPage[offset + 3] * 256;
                // Sum of indoor capacity, as a little-endian pair; both bytes 0xFF give "-".
                _excelWriter.Write(_number.ToString() + "\t");
            }

            // Error Code
            if (thisPage[offset + 4] == 0xFF && thisPage[offset + 5] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _number = thisPage[offset + 4] + thisPage[offset + 5] * 256;
                // Error code, built from its two bytes the same way as the pairs above.
                _excelWriter.Write(_number.ToString() + "\t");
            }

            //에러 유닛
            if (thisPage[offset + 6] == 0xFF)
            {
                _excelWriter.Write("-\t");
            }
            else
            {
                _excelWriter.Write(thisPage[offset + 6].ToString() + "\t");
            }

            //냉방 난방
            string coolHeat;
            // Same five named codes as ExtractCommonData; every other byte is written as "-".
            switch (thisPage[offset + 7])
            {
                case 0x00:
                    coolHeat = "Stop";
                    break;
                case 0x01:
                    coolHeat = "Cool";
                    break;
                case 0x02:
                    coolHeat = "Heat";
                    break;
                case 0x21:
                    coolHeat = "MainCool";
                    break;
                case 0x22:
                    coolHeat = "MainHeat";
                    break;
                default:
                    coolHeat = "-";
                    break;
            }
            _excelWriter.Write(coolHeat + "\t");
        }

        /// <summary>
        /// Appends one line per received frame and flushes after each, so every line reaches the
        /// file before the next frame arrives. The line is "RCV/", the event time to hundredths of
        /// a second, "/", a tab, then the bytes as formatted by ByteUtility.ToString with a space
        /// separator. The raw writer must be open: after SaveEEPROMToExcel or either close method
        /// the field is null and this call throws.
        /// </summary>
        public void SaveRawdataToTxt(BytesReceiveEventArgs e)
        {
            // In a custom DateTime format the colons are the culture's time separator, so the
            // stamp can differ between machines.
            string timeStamp = string.Format(@"RCV/" + e.TimeStamp.ToString("HH:mm:ss.ff") + @"/" + "\t");
            string data = ByteUtility.ToString(e.Data, e.Data.Length, " ");

            _rawdataWriter.WriteLine(timeStamp + data);
            _rawdataWriter.Flush();

        }

        /// <summary>
        /// Builds key_EEPROM_yyyyMMdd_HHmmss and appends extension with no separator, so the
        /// argument has to include its dot, such as ".txt".
        /// </summary>
        private string GenerateFileName(string extension)
        {
            string year = DateTime.Now.Year.ToString();
            string month = string.Format("{0,2:D2}", DateTime.Now.Month);
            string day = string.Format("{0,2:D2}", DateTime.Now.Day);
            string date = year + month + day;

            // Each part is padded to two digits, so 9:05:03 gives "090503" on a 24-hour clock.
            string hour = string.Format("{0,2:D2}{1,2:D2}{2,2:D2}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            return string.Format(_modelKey + "_EEPROM_" + date + "_" + hour + extension);
        }

        /// <summary>
        /// 모델타입을 모델명으로부터 구한다
        /// </summary>
        /// <param name="modelName"></param>
        private void SetModelType(string modelName)
        {
            // Maps project keys to OutdoorModelType by exact, case-sensitive match. Two different
            // keys reach DVMPLUS4. A key with no case, such as the special-cased key that selects
            // the one-outdoor layout, leaves _modelType unchanged.
            switch (modelName)
            {
                case "DVM Geo":
                    _modelType = OutdoorModelType.DVM_Geo;
                    break;
                case "Mini DVM(Inverter 3HP)":
                    _modelType = OutdoorModelType.MiniDVM_INVERTER3HP;
                    break;
                case "Mini DVM(Inverter 4,5,6HP)":
                    _modelType = OutdoorModelType.MiniDVM_INVERTER456HP;
                    break;
                case "Mini DVM(Digital)":
                    _modelType = OutdoorModelType.MiniDVM_DIGITAL;
                    break;
                case "DVM Slim(10HP)":
                    _modelType = OutdoorModelType.SlimDVM_INVERTER10HP;
                    break;
                case "DVM Slim(5,6,8HP)":
                    _modelType = OutdoorModelType.SlimDVM_INVERTER568HP;
                    break;
                case "DVM Water(20HP)":
                    _modelType = OutdoorModelType.WaterDVM_INVERTER10HP;
                    break;
                case "DVM Water(6,8,10HP)":
                    _modelType = OutdoorModelType.WaterDVM_INVERTER678HP;
                    break;
                case "DVM+":
                    _modelType = OutdoorModelType.DVMPLUS;
                    break;
                case "DVM+2":
                    _modelType = OutdoorModelType.DVMPLUS2;
                    break;
                case "DVM+3 High Ambient":
                    _modelType = OutdoorModelType.DVMPLUS3_HighAmbient;
                    break;
                case "DVM+3":
                    _modelType = OutdoorModelType.DVMPLUS3;
                    break;
                case "DVM+4 Up":
                    _modelType = OutdoorModelType.DVMPLUS4;
                    break;
                case "DVM+4":
                    _modelType = OutdoorModelType.DVMPLUS4;
                    break;
                case "DVM":
                    _modelType = OutdoorModelType.DVM;
                    break;
                case "EHS":
                    _modelType = OutdoorModelType.EHS;
                    break;
                case "FJM+":
                    _modelType = OutdoorModelType.FJM_PLUS;
                    break;
                case "FJM":
                    _modelType = OutdoorModelType.FJM;
                    break;
                case "GHP-R410A-E":
                    _modelType = OutdoorModelType.GHP_R410A_E;
                    break;
                case "GHP D Series":
                    _modelType = OutdoorModelType.GHP_D_Series;
                    break;
                case "Home DVM(2.5,3.5HP)":
                    _modelType = OutdoorModelType.Home_DVM_INVERTER2;
                    break;
                case "Home DVM(5HP)":
                    _modelType = OutdoorModelType.Home_DVM_INVERTER;
                    break;
                case "DVM HR":
                    _modelType = OutdoorModelType.DVMHR;
                    break;
                case "DVM+2 HR":
                    _modelType = OutdoorModelType.DVMPLUS2HR;
                    break;
                case "RAC Inverter 485":
                    _modelType = OutdoorModelType.RAC_INV_485;
                    break;
                case "RAC Inverter AC":
                    _modelType = OutdoorModelType.RAC_INV_AC;
                    break;
                case "CAC Inverter(2011)":
                    _modelType = OutdoorModelType.CAC_INV_VALUE_2011;
                    break;
                case "CAC Inverter":
                    _modelType = OutdoorModelType.CAC_INV;
                    break;
                case "CAC(Non-Inverter)":
                    _modelType = OutdoorModelType.CAC_NON_INV;
                    break;
                case "Super FJM(3HP)":
                    _modelType = OutdoorModelType.SUPER_FJM_3HP;
                    break;
                case "Super FJM(4,5,6HP)":
                    _modelType = OutdoorModelType.SUPER_FJM_456HP;
                    break;
                case "DVM S":
                    _modelType = OutdoorModelType.DVM_S;
                    break;
            }
        }



        /// <summary>
        /// Returns four tables, one per outdoor block, and adds one row per page to each; an empty
        /// list gives four empty tables. It always reads the four-outdoor layout at offsets 8, 52,
        /// 96 and 140, so every page needs at least 184 bytes. The common values are decoded once
        /// per page and shared by all four rows.
        /// </summary>
        public List<EepromOutdoorDataTable> ExtractOutdoorTables(List<byte[]> eepromData)
        {
            List<EepromOutdoorDataTable> outDataTables = new List<EepromOutdoorDataTable>();

            outDataTables.Add(new EepromOutdoorDataTable());
            outDataTables.Add(new EepromOutdoorDataTable());
            outDataTables.Add(new EepromOutdoorDataTable());
            outDataTables.Add(new EepromOutdoorDataTable());

            foreach (byte[] thisPage in eepromData)
            {
                int offset = 8;

                string[] commonData = ExtractCommonData(thisPage);
                // Outdoor block i goes to table i, so table 0 holds the block at 8 and table 3 the
                // block at 140.
                for (int i = 0; i < 4; i++)
                {
                    WriteTestRunOutdoorData(outDataTables[i], commonData, thisPage, offset);
                    offset += 44;
                }
            }

            return outDataTables;
        }

        /// <summary>
        /// Returns 64 tables, one per indoor unit, each gaining one row per page. Unit n is read at
        /// 184 + 4n, its place in the four-outdoor layout. Unit 63 therefore ends at byte 439, and
        /// each page needs at least 440 bytes.
        /// </summary>
        public List<EepromIndoorDataTable> ExtractIndoorTables(List<byte[]> eepromData)
        {
            List<EepromIndoorDataTable> tables = new List<EepromIndoorDataTable>();
            for (int i = 0; i < 64; i++)
            {
                tables.Add(new EepromIndoorDataTable());
            }

            foreach (byte[] thisPage in eepromData)
            {
                int offset = 184;

                string[] commonData = ExtractCommonData(thisPage);
                for (int i = 0; i < 64; i++)
                {
                    WriteTestRunIndoorData(tables[i], commonData, thisPage, offset);
                    offset += 4;
                }
            }

            return tables;
        }

        /// <summary>
        /// Builds one 58-value row and adds it to the table: the five common values, then 53
        /// outdoor values in WriteOutdoorData's column order. The array is first filled with every
        /// raw byte as an unsigned number, and decoded values then replace the cells whose fields
        /// are present. A 0xFF field therefore keeps "255" where the spreadsheet shows "-", and
        /// bytes 1 to 13 stay raw.
        /// </summary>
        private void WriteTestRunOutdoorData(EepromOutdoorDataTable eepromOutdoorDataTable, string[] commonData, byte[] thisPage, int offset)
        {
            int _number;
            string[] datas = new string[53];

            // Each column takes its own raw byte: from datas[16] on the column is two behind its
            // byte (the two 16-bit values take one column each), and datas[52] is byte 43.
            for (int i = 0; i < 53; i++)
            {
                // For example, i = 20 takes byte 22, and i = 45 takes byte 43 before the flag
                // decoding below replaces it.
                datas[i] = thisPage[offset + (i < 16 ? i : i < 38 ? i + 2 : 43)].ToString();
            }
            string operationMode;
            switch (thisPage[offset])
            {
                case 0x00:
                    operationMode = "Stop";
                    break;
                case 0x01:
                    operationMode = "Safety";
                    break;
                case 0x02:
                    operationMode = "Normal";
                    break;
                case 0x03:
                    operationMode = "Balance";
                    break;
                case 0x04:
                    operationMode = "Recovery";
                    break;
                case 0x05:
                    operationMode = "Deice";
                    break;
                case 0x06:
                    operationMode = "CompDown";
                    break;
                case 0x07:
                    operationMode = "Prohibit";
                    break;
                case 0x08:
                    operationMode = "Line Jig";
                    break;
                case 0x09:
                    operationMode = "PCB Jig";
                    break;
                case 0x0A:
                    operationMode = "Test";
                    break;
                case 0x0B:
                    operationMode = "Charge";
                    break;
                case 0x0C:
                    operationMode = "PumpDown";
                    break;
                case 0x0D:
                    operationMode = "PumpOut";
                    break;
                case 0x0E:
                    operationMode = "Vaccum";
                    break;
                case 0x0F:
                    operationMode = "CaloyJig";
                    break;
                case 0x10:
                    operationMode = "PumpDownStop";
                    break;
                case 0x11:
                    operationMode = "Sub Stop";
                    break;
                case 0x12:
                    operationMode = "CheckPipe";
                    break;
                case 0x13:
                    operationMode = "CheckRef";
                    break;
                case 0x14:
                    operationMode = "FTP Jig";
                    break;
                case 0x15:
                    operationMode = "NonStopHeatCoolChange";
                    break;
                case 0x16:
                    operationMode = "AutoInspect";
                    break;
                default:
                    operationMode = "-";
                    break;

            }

            // The mode name replaces the numeric code the loop put in the first cell; unknown
            // codes become "-".
            datas[0] = operationMode;

            // When both bytes are 0xFF, the two cells keep the raw "255" from the loop. Otherwise
            // the pair is shown in tenths, so 305 becomes "30.5".
            if (thisPage[offset + 14] != 0xFF || thisPage[offset + 15] != 0xFF)
            {
                _number = thisPage[offset + 14] + thisPage[offset + 15] * 256;
                datas[14] = (_number / 10.0).ToString();
            }

            if (thisPage[offset + 16] != 0xFF || thisPage[offset + 17] != 0xFF)
            {
                _number = thisPage[offset + 16] + thisPage[offset + 17] * 256;
                datas[15] = (_number / 10.0).ToString();
            }

            // From here each cell sits two places below its byte, so datas[16] holds byte 18.
            if (thisPage[offset + 18] != 0xFF)
            {

                datas[16] = thisPage[offset + 18].ToString();
            }

            if (thisPage[offset + 19] != 0xFF)
            {

                datas[17] = thisPage[offset + 19].ToString();
            }

            if (thisPage[offset + 20] != 0xFF)
            {

                datas[18] = thisPage[offset + 20].ToString();
            }

            if (thisPage[offset + 21] != 0xFF)
            {

                datas[19] = thisPage[offset + 21].ToString();
            }

            if (thisPage[offset + 22] != 0xFF)
            {

                datas[20] = thisPage[offset + 22].ToString();
            }

            if (thisPage[offset + 23] != 0xFF)
            {

                datas[21] = thisPage[offset + 23].ToString();
            }

            if (thisPage[offset + 24] != 0xFF)
            {

                datas[22] = thisPage[offset + 24].ToString();
            }
            if (thisPage[offset + 25] != 0xFF)
            {

                datas[23] = thisPage[offset + 25].ToString();
            }
            if (thisPage[offset + 26] != 0xFF)
            {

                datas[24] = thisPage[offset + 26].ToString();
            }

            if (thisPage[offset + 27] != 0xFF)
            {

                datas[25] = thisPage[offset + 27].ToString();
            }

            if (thisPage[offset + 28] != 0xFF)
            {

                datas[26] = thisPage[offset + 28].ToString();
            }

            if (thisPage[offset + 29] != 0xFF)
            {

                datas[27] = thisPage[offset + 29].ToString();
            }

            // Signed fields: 0xFE becomes −2, and 0xFF keeps the raw "255".
            if (thisPage[offset + 30] != 0xFF)
            {

                _number = thisPage[offset + 30];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[28] = _number.ToString();
            }

            if (thisPage[offset + 31] != 0xFF)
            {

                _number = thisPage[offset + 31];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[29] = _number.ToString();
            }

            if (thisPage[offset + 32] != 0xFF)
            {

                _number = thisPage[offset + 32];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[30] = _number.ToString();
            }
            if (thisPage[offset + 33] != 0xFF)
            {

                _number = thisPage[offset + 33];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[31] = _number.ToString();
            }

            if (thisPage[offset + 34] != 0xFF)
            {

                _number = thisPage[offset + 34];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[32] = _number.ToString();
            }

            if (thisPage[offset + 35] != 0xFF)
            {

                _number = thisPage[offset + 35];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[33] = _number.ToString();
            }

            // Times 10 as in WriteOutdoorData. A 0xFF byte keeps "255", not 2550.
            if (thisPage[offset + 36] != 0xFF)
            {

                datas[34] = (thisPage[offset + 36] * 10).ToString();
            }

            if (thisPage[offset + 37] != 0xFF)
            {

                datas[35] = (thisPage[offset + 37] * 10).ToString();
            }

            // Bytes 38 and 39 are unsigned and go to datas[36] and datas[37].
            if (thisPage[offset + 38] != 0xFF)
            {

                datas[36] = thisPage[offset + 38].ToString();
            }

            if (thisPage[offset + 39] != 0xFF)
            {

                datas[37] = thisPage[offset + 39].ToString();
            }

            // Flag cells datas[38] to datas[51] always get On or Off and replace the raw bytes the
            // loop put there. The bits match WriteOutdoorData.
            if ((thisPage[offset + 40] & 0x02) == 0x02)
            {
                datas[38] = "On";
            }
            else
            {
                datas[38] = "Off";
            }

            if ((thisPage[offset + 40] & 0x04) == 0x04)
            {
                datas[39] = "On";
            }
            else
            {
                datas[39] = "Off";
            }

            if ((thisPage[offset + 40] & 0x20) == 0x20)
            {
                datas[40] = "On";
            }
            else
            {
                datas[40] = "Off";
            }

            if ((thisPage[offset + 40] & 0x40) == 0x40)
            {
                datas[41] = "On";
            }
            else
            {
                datas[41] = "Off";
            }

            if ((thisPage[offset + 41] & 0x01) == 0x01)
            {
                datas[42] = "On";
            }
            else
            {
                datas[42] = "Off";
            }

            if ((thisPage[offset + 41] & 0x02) == 0x02)
            {
                datas[43] = "On";
            }
            else
            {
                datas[43] = "Off";
            }
            if ((thisPage[offset + 41] & 0x04) == 0x04)
            {
                datas[44] = "On";
            }
            else
            {
                datas[44] = "Off";
            }

            if ((thisPage[offset + 41] & 0x08) == 0x08)
            {
                datas[45] = "On";
            }
            else
            {
                datas[45] = "Off";
            }

            if ((thisPage[offset + 41] & 0x10) == 0x10)
            {
                datas[46] = "On";
            }
            else
            {
                datas[46] = "Off";
            }

            if ((thisPage[offset + 42] & 0x01) == 0x01)
            {
                datas[47] = "On";
            }
            else
            {
                datas[47] = "Off";
            }

            if ((thisPage[offset + 42] & 0x04) == 0x04)
            {
                datas[48] = "On";
            }
            else
            {
                datas[48] = "Off";
            }

            if ((thisPage[offset + 42] & 0x08) == 0x08)
            {
                datas[49] = "On";
            }
            else
            {
                datas[49] = "Off";
            }

            if ((thisPage[offset + 42] & 0x10) == 0x10)
            {
                datas[50] = "On";
            }
            else
            {
                datas[50] = "Off";
            }

            if ((thisPage[offset + 42] & 0x80) == 0x80)
            {
                datas[51] = "On";
            }
            else
            {
                datas[51] = "Off";
            }


            // Byte 43 is signed and goes to the last cell, datas[52].
            if (thisPage[offset + 43] != 0xFF)
            {
                _number = thisPage[offset + 43];
                if (_number > 127)
                {
                    _number -= 256;
                }
                datas[52] = _number.ToString();
            }
            // Common values go first, and Rows.Add matches values to columns by position, so this
            // order must match the table's column order.
            List<string> toAdd = new List<string>();

            toAdd.AddRange(commonData);
            toAdd.AddRange(datas);

            eepromOutdoorDataTable.Rows.Add(toAdd.ToArray());
        }

        /// <summary>
        /// Adds one row of five integers: the first common value, then the indoor block's four
        /// bytes. The first three bytes are signed. The fourth is kept as 0 to 255, with no scaling
        /// by 10. None of the four has a 0xFF check, so a 0xFF byte becomes −1 or 255 here, where
        /// WriteIndoorData writes "-".
        /// </summary>
        private void WriteTestRunIndoorData(EepromIndoorDataTable thisTable, string[] commonData, byte[] thisPage, int offset)
        {
            int[] intData = new int[5];
            try
            {
                // int.Parse throws on "-" and "Ref", the texts ExtractCommonData gives for an
                // absent or zero pair. The exception is caught and the value stays 0.
                intData[0] = int.Parse(commonData[0]);
            }
            catch
            {
                Debug.WriteLine("ERROR NOT STRING : " + commonData[0]);
            }
            // Example: bytes 0x14, 0xF6, 0x7F give 20, −10 and 127.
            for (int i = 0; i < 3; i++)
            {
                intData[i + 1] = thisPage[offset + i];
                if (intData[i + 1] > 127)
                {
                    intData[i + 1] -= 256;
                }
            }

            intData[4] = thisPage[offset + 3];
            thisTable.AddEepromIndoorRow(intData[0], intData[1], intData[2], intData[3], intData[4]);
        }

        /// <summary>
        /// Builds one 488-byte reference page from a list of pages. Index 5 must exist, so at least
        /// six pages are needed or an index exception is thrown. Each page must hold at least 184
        /// bytes. For each byte field, pages holding 0xFF are left out of the average; if every
        /// page holds 0xFF there, the field stays 0xFF (no value).
        /// </summary>
        public byte[] CalculateRefAvgEepromData(List<byte[]> _eepromData)
        {
            // Every byte of the result is set below. Bytes 0 to 7 and some outdoor fields are
            // copied from page 5, the other outdoor fields are averaged over all pages, and bytes
            // 184 to 487 are 0.
            byte[] result = new byte[488];

            // Starts at the first outdoor block, right after the 8-byte common block.
            int offset = 8;
            int _sum14 = 0;
            int _sum16 = 0;
            int _sum43 = 0;
            int _absent14 = 0;
            int _absent16 = 0;
            int _absent43 = 0;
            int _avg14 = 0;
            int _avg16 = 0;


            // 냉동기 실행 후경과 시간은 EEPROM 5페이지 Fix값 입력
            result[0] = _eepromData[5][0];
            result[1] = _eepromData[5][1];
            // The whole common block, bytes 0 to 7, comes from page 5 unchanged. The loop starts
            // at 2 because bytes 0 and 1 are copied just above.
            for (int i = 2; i < 8; i++)
            {
                result[i] = _eepromData[5][i];
            }


            // Runs four times, for the blocks at 8, 52, 96 and 140. The sums and counts are reset
            // at the top of each pass so one block's totals do not carry into the next.
            while (offset < 184)
            {
                _sum14 = 0;
                _sum16 = 0;
                _sum43 = 0;
                _absent14 = 0;
                _absent16 = 0;
                _absent43 = 0;

                // Block bytes 0 to 4 (the mode code and bytes 1 to 4) are copied from page 5, not
                // averaged.
                result[offset] = _eepromData[5][offset];
                result[offset + 1] = _eepromData[5][offset + 1];
                result[offset + 2] = _eepromData[5][offset + 2];
                result[offset + 3] = _eepromData[5][offset + 3];
                result[offset + 4] = _eepromData[5][offset + 4];


                // Bytes 5 to 13 are averaged as unsigned values with truncating integer division.
                // Pages holding 10, 11 and 0xFF give 21 / 2 = 10.
                for (int i = 5; i < 14; i++)
                {
                    int sum = 0, absentCount = 0, avg_value;
                    for (int j = 0; j < _eepromData.Count; j++)
                    {
                        if (_eepromData[j][offset + i] != 0xFF)
                        {
                            sum += _eepromData[j][offset + i];
                        }
                        else
                        {
                            absentCount++;
                        }

                    }
                    avg_value = _eepromData.Count == absentCount ? 0xFF : sum / (_eepromData.Count - absentCount);
                    result[offset + i] = (byte)avg_value;
                }

                // 16-bit pairs: pages holding 300 and 311 plus one 0xFF pair give 611 / 2 = 305.
                // That is stored low byte first as 0x31, 0x01. If every pair is absent, 0xFFFF is
                // stored as 0xFF, 0xFF.
                for (int k = 0; k < _eepromData.Count; k++)
                {
                    // As in the Excel writer, a pair is left out only when both bytes are 0xFF.
                    if (_eepromData[k][offset + 14] != 0xFF || _eepromData[k][offset + 15] != 0xFF)
                    {
                        _sum14 += _eepromData[k][offset + 14] + _eepromData[k][offset + 15] * 256;
                    }
                    else
                    {
                        _absent14++;
                    }
                }

                _avg14 = _eepromData.Count == _absent14 ? 0xFFFF : _sum14 / (_eepromData.Count - _absent14);
                result[offset + 14] = (byte)(_avg14 & 0xFF);
                result[offset + 15] = (byte)(_avg14 >> 8);

                // Second pair, averaged the same way as the first.
                for (int k = 0; k < _eepromData.Count; k++)
                {
                    if (_eepromData[k][offset + 16] != 0xFF || _eepromData[k][offset + 17] != 0xFF)
                    {
                        _sum16 += _eepromData[k][offset + 16] + _eepromData[k][offset + 17] * 256;
                    }
                    else
                    {
                        _absent16++;
                    }
                }

                _avg16 = _eepromData.Count == _absent16 ? 0xFFFF : _sum16 / (_eepromData.Count - _absent16);
                result[offset + 16] = (byte)(_avg16 & 0xFF);
                result[offset + 17] = (byte)(_avg16 >> 8);

                // Fields that are signed elsewhere (offsets 30–35 and 43) are averaged as signed
                // bytes, and the average is stored back in two's complement.
                for (int i = 18; i < 40; i++)
                {
                    int sum = 0, absentCount = 0, avg_value;
                    for (int j = 0; j < _eepromData.Count; j++)
                    {
                        if (_eepromData[j][offset + i] != 0xFF)
                        {
                            // Example: 0xFE (−2) and 0xFB (−5) sum to −7. −7 / 2 truncates toward
                            // zero to −3, and the cast stores 0xFD.
                            sum += i >= 30 && i <= 35 ? (sbyte)_eepromData[j][offset + i] : (int)_eepromData[j][offset + i];
                        }
                        else
                        {
                            absentCount++;
                        }

                    }
                    avg_value = _eepromData.Count == absentCount ? 0xFF : sum / (_eepromData.Count - absentCount);
                    result[offset + i] = (byte)avg_value;
                }
                // Flag bytes are copied from page 5, because averaging bit fields would mix
                // unrelated bits.
                result[offset + 40] = _eepromData[5][offset + 40];
                result[offset + 41] = _eepromData[5][offset + 41];
                result[offset + 42] = _eepromData[5][offset + 42];


                // Byte 43 is averaged as a signed byte, the same way as bytes 30 to 35.
                for (int k = 0; k < _eepromData.Count; k++)
                {
                    if (_eepromData[k][offset + 43] != 0xFF)
                    {
                        _sum43 += (sbyte)_eepromData[k][offset + 43];
                    }
                    else
                    {
                        _absent43++;
                    }
                }
                result[offset + 43] = (byte)(_eepromData.Count == _absent43 ? 0xFF : _sum43 / (_eepromData.Count - _absent43));
                offset += 44;
            }

            // The indoor and MCU areas, bytes 184 to 487, hold 0, so the result carries no indoor
            // or MCU values.
            for (int i = 184; i < 488; i++)
            {
                result[i] = 0;
            }


            return result;
        }
    }
}
