/*
 * Drives trend recording through the main window's Record menu, as a user would. It then checks
 * the raw-data file and the trend workbook that recording leaves in today's record folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using TalbeNia.Service;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// Trend recording from the main window's Record menu.
    /// </summary>
    [Collection("Program")]
    public class RecordTests
    {
        private ProgramFixture _program;

        public RecordTests(ProgramFixture program)
        {
            _program = program;
        }

        private void ClickRecord(string item)
        {
            // Menu and item are found by their text and clicked on the UI thread; Single throws
            // when a text matches none or several.
            OnUi(() => ((ToolStripMenuItem)_program.MainForm.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                .Single(m => m.Text == "Record").DropDownItems.Cast<ToolStripItem>().Single(m => m.Text == item)).PerformClick());
        }

        [Fact]
        public void RecordingWritesASheetPerUnitAndTakesTheMainOutdoorSerial()
        {
            string serial = OnUi(() => Unit("10.00.00").DataEntities["STR_ad_id_serial_number"].TextValue);
            string folder = Path.Combine(ServiceManager.ConfigService.GetRecordFolderPath(), DateTime.Now.ToString("yyyy-MM-dd"));

            // Clearing today's folder first lets the Single lookups below see only this run's
            // files.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);

            ClickRecord("Start");
            // Set only after Start, because after Stop the service is gone (asserted below).
            OnUi(() => ServiceManager.ExcelRecordService.Interval = 1);
            // The outdoor unit tells its serial now and then; the raw-data file takes it at once.
            Assert.True(WaitUntil(() => OnUi(() => ServiceManager.CommunicationService.getSavedDataInstance.RawDataFileName.Contains(serial)), 20000));
            string rawData = Path.Combine(folder, OnUi(() => ServiceManager.CommunicationService.getSavedDataInstance.RawDataFileName));
            // Six seconds at a one-second interval leave time for the header row plus at least
            // five data rows, which the check on row 5 needs.
            System.Threading.Thread.Sleep(6000);
            ClickRecord("Stop");

            Assert.Null(OnUi(() => ServiceManager.ExcelRecordService));
            Assert.Contains("RCV/", File.ReadLines(rawData).First());
            // The trend file name ends in the outdoor serial; Single also shows there is exactly
            // one such file.
            string trend = Directory.GetFiles(folder, "*" + serial + ".xls").Single();
            using (FileStream stream = File.OpenRead(trend))
            {
                HSSFWorkbook book = new HSSFWorkbook(stream);
                string[] sheets = Enumerable.Range(0, book.NumberOfSheets).Select(i => book.GetSheetName(i)).ToArray();
                // The sorted comparison checks the set of sheets, and the unsorted one checks
                // their order: outdoor first, then the indoor units by address.
                Assert.Equal(new[] { "B1_WIRED_REMOTE 50.00.00", "Indoor 20.00.00", "Indoor 20.00.01", "Outdoor 10.00.00" }, sheets.OrderBy(n => n));
                Assert.Equal(new[] { "Outdoor 10.00.00", "Indoor 20.00.00", "Indoor 20.00.01" }, sheets.Where(n => !n.StartsWith("B1")));
                ISheet indoor = book.GetSheet("Indoor 20.00.00");
                Assert.Equal("Time", indoor.GetRow(0).GetCell(0).StringCellValue);
                // The header row must hold exactly one cell titled Room temperature after the Time
                // column.
                Assert.Equal("Room temperature", Enumerable.Range(1, indoor.GetRow(0).LastCellNum - 1)
                    .Select(c => indoor.GetRow(0).GetCell(c).StringCellValue).Single(t => t == "Room temperature"));
                Assert.True(indoor.LastRowNum >= 5);
                Assert.Equal(CellType.Numeric, indoor.GetRow(5).GetCell(0).CellType);
            }
        }
    }
}
