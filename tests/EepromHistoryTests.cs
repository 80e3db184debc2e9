using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared.IO;
using TalbeNia.View;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;
using EepromIndoorDataTable = TalbeNia.Shared.EepromHistoryDataSet.EepromIndoorDataTable;
using EepromOutdoorDataTable = TalbeNia.Shared.EepromHistoryDataSet.EepromOutdoorDataTable;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The outdoor unit's stored history (0x860B) of each operation, from the stand-in's pages.
    /// </summary>
    [Collection("Program")]
    public class EepromHistoryTests
    {
        public EepromHistoryTests(ProgramFixture program)
        {
        }

        /// <summary>
        /// Every operation opens history files named to the second, and only the abnormal history
        /// closes them: a request starts in a second of its own so it does not meet the files
        /// another test's request left open.
        /// </summary>
        private static void StartInANewSecond()
        {
            long second = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            while (DateTime.Now.Ticks / TimeSpan.TicksPerSecond == second)
                Thread.Sleep(20);
        }

        /// <summary>Requests the operation on the UI thread and returns what ProgressChanged(-1) carried.</summary>
        private static object RequestUntilFinished(EepromHistoryOperation operation)
        {
            object finished = null;
            OutdoorEepromHistoryService service = OnUi(() => new OutdoorEepromHistoryService());
            service.ProgressChanged += (sender, e) =>
            {
                if (e.ProgressPercentage == -1)
                    finished = e.UserState;
            };
            StartInANewSecond();
            OnUi(() => service.RequestAdbormalDataHistory(operation));
            Assert.True(WaitUntil(() => finished != null, 30000), operation + " did not finish");
            return finished;
        }

        [Fact]
        public void AbnormalHistoryWritesBothFilesAndTheProgramGoesOn()
        {
            string folder = OnUi(() => IOPath.GenerateErrorHistoryDirectory(ServiceManager.ConfigService.GetRecordFolderPath(),
                ServiceManager.CurrentProject.RegionalName));
            string[] before = Directory.GetFiles(folder);
            StartInANewSecond();
            OutdoorEepromHistoryView view = OnUi(() =>
            {
                OutdoorEepromHistoryView form = new OutdoorEepromHistoryView();
                form.Show();
                form.Controls.OfType<Button>().Single(b => b.Text == "Start").PerformClick();
                return form;
            });

            // The header block, the label rows, then one row per page, each starting with its time.
            string xls = null;
            Func<string, string[]> pageRows = path => ReadShared(path).Split('\r', '\n')
                .Where(row => System.Text.RegularExpressions.Regex.IsMatch(row, "^[0-9]+Sec\t")).ToArray();
            Assert.True(WaitUntil(() =>
            {
                xls = Directory.GetFiles(folder, "*.xls").Except(before).SingleOrDefault();
                return xls != null && pageRows(xls).Length == 30;
            }, 30000), "no complete .xls");
            DateTime written = DateTime.Now;
            string text = ReadShared(xls);
            Assert.Contains("Model: Default", text);
            Assert.Contains("[OutUnit4]", text);
            string[] page = pageRows(xls)[0].Split('\t');
            Assert.Equal(5 + 4 * 53 + 64 * 4 + 16 * 3 + 1, page.Length);
            // The outdoor unit's recorded values: running, high pressure in kgf/cm2; no second unit.
            Assert.Equal("Normal", page[5]);
            Assert.InRange(double.Parse(page[19], System.Globalization.CultureInfo.InvariantCulture), 15.0, 30.0);
            Assert.Equal("-", page[5 + 53]);
            string[] raw = ReadShared(Path.ChangeExtension(xls, "txt")).Replace("\r", "").Split('\n');
            Assert.StartsWith("ProtocolVersion=2\nModelName=Default\nStartDateStamp=", string.Join("\n", raw));
            // Then a line per frame received during the history, every fragment of 0x860B from the
            // outdoor unit ([0, op, page, last page, fragment, last fragment]) the last one's included.
            string[] frames = raw.Skip(4).Where(line => line.Length > 0).ToArray();
            Assert.All(frames, line => Assert.Matches("^RCV/[0-9:.]+/\t32( [0-9A-F]{2})+$", line));
            List<string[]> fragments = frames.Select(line => line.Split('\t')[1].Split(' '))
                .Where(b => b.Length >= 24 && string.Join(".", b, 3, 3) == "10.00.00" && b[13] + b[14] == "860B").ToList();
            Assert.Equal(30 * 13, fragments.Count);
            Assert.Contains(fragments, b => b[17] == b[18] && b[19] == b[20]);

            // Handing the .xls to the desktop throws under Mono after both files are written:
            // the outdoor unit's values still come in.
            Assert.True(WaitForEntity("10.00.00", "VAR_out_sensor_airout", e => e.TimeStamp > written, 10000));
            OnUi(() => view.Close());
        }

        [Fact]
        public void TestRunCycleGivesOneOutdoorTablePerOutdoorUnit()
        {
            List<EepromOutdoorDataTable> tables = (List<EepromOutdoorDataTable>)RequestUntilFinished(EepromHistoryOperation.TestRunCycle);

            EepromOutdoorDataTable table = Assert.Single(tables);
            Assert.Equal(60, table.Rows.Count);
            Assert.All(table.Rows.Cast<System.Data.DataRow>(), row => Assert.Equal("28", row["Capacity"]));

            // A field with no value (0xFF) shows its own byte, whatever its neighbours hold.
            byte[] page = Page();
            page[8 + 16] = 0x2C;
            page[8 + 17] = 0x01;
            System.Data.DataRow first = new ErrorHistoryBackup().ExtractOutdoorTables(new List<byte[]> { page })[0].Rows[0];
            Assert.Equal("30", first["LowPressure"]);
            Assert.Equal("255", first["Discharge1"]);
            Assert.Equal("255", first["Suction2"]);
        }

        [Fact]
        public void RefrigerantCycleGivesAllTablesAndLeavesTheReferenceAverage()
        {
            byte[] previous = OnUi(() => ServiceManager.ReportDataService.RefAvgResult);
            ArrayList outIn = (ArrayList)RequestUntilFinished(EepromHistoryOperation.RefrigerantCycle);

            List<EepromOutdoorDataTable> outdoor = (List<EepromOutdoorDataTable>)outIn[0];
            List<EepromIndoorDataTable> indoor = (List<EepromIndoorDataTable>)outIn[1];
            Assert.Equal(4, outdoor.Count);
            Assert.All(outdoor, table => Assert.Equal(6, table.Rows.Count));
            Assert.Equal(64, indoor.Count);
            Assert.Equal(6, indoor[1].Rows.Count);
            byte[] average = OnUi(() => ServiceManager.ReportDataService.RefAvgResult);
            Assert.Equal(488, average.Length);
            // The first outdoor block's capacity (copied from the last page) and high pressure
            // (averaged, tenths of kgf/cm2 little-endian) as the unit recorded them.
            Assert.Equal(28, average[8 + 1]);
            Assert.InRange(average[8 + 14] + average[8 + 15] * 256, 150, 300);
            // The blocks with no outdoor unit hold 0xFF on every page and keep it.
            Assert.Equal(0xFF, average[52 + 18]);
            OnUi(() => ServiceManager.ReportDataService.RefAvgResult = previous);

            // Six pages of one unit: the third current frequency (byte 13) 40 and 50, the outdoor
            // temperature (byte 30, signed) -2 and 4 in turn.
            List<byte[]> pages = Enumerable.Range(0, 6).Select(p =>
            {
                byte[] page = Page();
                page[8 + 13] = (byte)(p % 2 == 0 ? 40 : 50);
                page[8 + 30] = (byte)(p % 2 == 0 ? 0xFE : 4);
                return page;
            }).ToList();
            byte[] reference = new ErrorHistoryBackup().CalculateRefAvgEepromData(pages);
            Assert.Equal(45, reference[8 + 13]);
            Assert.Equal(1, reference[8 + 30]);
        }

        /// <summary>A page with no value in any field.</summary>
        private static byte[] Page()
        {
            return Enumerable.Repeat((byte)0xFF, 488).ToArray();
        }

        private static string ReadShared(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.Default, false))
                return reader.ReadToEnd();
        }
    }
}
