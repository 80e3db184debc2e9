/*
 * Checks the services as the running program joins them: display, communication and report data
 * are read back and compared with what each unit's own data entities hold. Each test first waits,
 * with a timeout, for the readings it depends on, because units answer only after startup. Only
 * then does it inspect service state, inside OnUi, so that those reads run on the UI thread. A
 * wait that runs out returns false, which fails the Assert.True around it rather than throwing.
 */
using System.Data;
using System.Linq;
using TalbeNia.Communicator.NASA;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using TalbeNia.Shared.NASA;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The services as the program joins them, against the bus stand-in.
    /// </summary>
    [Collection("Program")]
    public class ServiceTests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit starts the shared program for the collection. No
        /// reference is kept, because the tests reach the program through the static helpers.
        /// </summary>
        public ServiceTests(ProgramFixture program)
        {
        }

        private static GadgetEntity Shown(string address, string id)
        {
            // The display service is keyed by the parsed address's numeric key plus the protocol
            // ID, so "20.00.00" with "VAR_in_temp_room_f" finds that unit's room temperature
            // gadget entity.
            return ServiceManager.DisplayService.GetGadgetEntity(new DisplayKEY(NAddress.Parse(address).Key, id));
        }

        [Fact]
        public void UnitsAreRegisteredWithTheirStartupReads_AndTheirValuesCountsAndSumsAreShown()
        {
            // Every one of the three units must report a nonempty serial. The address is passed as
            // the failure message, so the unit that stalled is named.
            foreach (string address in new[] { "10.00.00", "20.00.00", "20.00.01" })
                Assert.True(WaitForEntity(address, "STR_ad_id_serial_number", e => e.TextValue.Length > 0, 10000), address);
            Assert.True(WaitForEntity("50.00.00", "STR_ad_dbcode_micom_main", e => e.TextValue.StartsWith("DB"), 10000));
            // A predicate of true waits only for the entity to exist; these reads are needed by
            // later checks, not for their values.
            Assert.True(WaitForEntity("20.00.01", "STR_ad_option_basic", e => true, 10000));
            Assert.True(WaitForEntity("10.00.00", "BoptID_CompCut", e => true, 10000));
            Assert.True(WaitForEntity("10.00.00", "SubMicomInfo", e => e.TextValue.StartsWith("DB"), 10000));

            // The image gadget's total is bound to 20.00.00: it catches up with the whole sum once
            // that unit tells its option code again.
            GadgetEntity overlay = null;
            // Single throws unless exactly one image gadget exists across all gadget frames. Its
            // summed-capacity entity bound to 20.00.00 is fetched through the out variable, which
            // the poll below reads.
            OnUi(() => ServiceManager.DisplayService.Frames.OfType<GadgetFrame>().SelectMany(f => f.ChildGadgets).OfType<ImageGadget>().Single()
                .GetValueEntity(new DisplayKEY(NAddress.Parse("20.00.00").Key, "#SUM_VAR_in_capacity_cool_absolute"), out overlay));
            // Polls for up to 20 seconds because every comparison must hold at once: the shown
            // room temperature and serial match the unit's entities, and the display counts 2
            // indoor units and 1 outdoor unit. Both the frame's sum and the overlay must also
            // equal the two indoor capacities added, e.g. 4 plus 2.5 gives 6.5. Equals compares
            // boxed values, so each shown Value must be a double of that exact amount.
            Assert.True(WaitUntil(() => OnUi(() =>
            {
                DataEntity room = Unit("20.00.00").DataEntities["VAR_in_temp_room_f"];
                double capacity = Unit("20.00.00").DataEntities["VAR_in_capacity_cool_absolute"].NumericValue
                    + Unit("20.00.01").DataEntities["VAR_in_capacity_cool_absolute"].NumericValue;
                return Equals(Shown("20.00.00", "VAR_in_temp_room_f").Value, room.NumericValue)
                    && Shown("20.00.00", "STR_ad_id_serial_number").ToString() == Unit("20.00.00").DataEntities["STR_ad_id_serial_number"].TextValue
                    && Equals(Shown("10.00.00", "#IndoorUnit").Value, 2.0)
                    && Equals(Shown("10.00.00", "#OutdoorUnit").Value, 1.0)
                    && Equals(Shown("20.00.00", "#SUM_VAR_in_capacity_cool_absolute").Value, capacity)
                    && Equals(overlay.Value, capacity);
            }), 20000));
        }

        [Fact]
        public void FsvCommandReadsTheEhsUnitOnly()
        {
            // The cast throws if the first frame is not a GadgetFrame. The menu command is raised
            // directly, as a click on that item would raise it.
            OnUi(() => ((GadgetFrame)ServiceManager.DisplayService.Frames[0]).OnMenuItemClicked("UpdateAllHtFsv"));

            // Waits for a numeric FSV reading on 20.00.01, then an enum one, and then for the
            // display to show the first one as a double.
            Assert.True(WaitForEntity("20.00.01", "VAR_IN_FSV_16974", e => !double.IsNaN(e.NumericValue), 10000));
            Assert.True(WaitForEntity("20.00.01", "ENUM_IN_FSV_16564", e => true, 5000));
            Assert.True(WaitUntil(() => OnUi(() => Shown("20.00.01", "VAR_IN_FSV_16974").Value is double), 5000));
            // 20.00.00 must not have received the FSV entity, so the command read 20.00.01 alone.
            Assert.False(OnUi(() => Unit("20.00.00").DataEntities.ContainsKey("VAR_IN_FSV_16974")));
        }

        [Fact]
        public void SendToASilentAddressTimesOut()
        {
            NPacket packet = NPacket.Create(NAddress.Parse("20.00.09"), NPacketType.Request, NDataType.DataRead, 0x4203, 0);
            // Nothing answers at 20.00.09, so the send must end in the Timeout state. The short
            // timeout keeps the test quick.
            packet.TimeOut = 300;
            Assert.Equal(CrpState.Timeout, ServiceManager.CommunicationService.NSend(packet).State);
        }

        [Fact]
        public void ReportTablesTakeSerialsAndTheOutdoorUnitsAutoCheckResults()
        {
            // Waits for the auto-check and serial entries that the report tables are filled from.
            Assert.True(WaitForEntity("10.00.00", "AutoCheck_SvcValve", e => true, 10000));
            Assert.True(WaitForEntity("20.00.01", "STR_ad_id_serial_number", e => true, 10000));
            // The last report item the outdoor unit tells with its auto-inspect results.
            Assert.True(WaitForEntity("10.00.00", "DipSwitch_K24", e => true, 10000));
            OnUi(() =>
            {
                ReportDataService report = ServiceManager.ReportDataService;
                bool? allReceived = null;
                // The flag stays null, and fails Assert.True, unless CheckAllReportDataReceived
                // raises the event before the handler is removed on the next lines.
                System.EventHandler<BoolEventArgs> received = (sender, e) => allReceived = e.Value;
                report.AllReportDataReceived += received;
                report.CheckAllReportDataReceived();
                report.AllReportDataReceived -= received;
                Assert.True(allReceived);
                Assert.Equal(Unit("10.00.00").DataEntities["807"].NumericValue, report.GetCompCapacity());
                // Exactly one outdoor row is expected, and some indoor row must carry 20.00.01's
                // serial.
                ReportDataSet.OutdoorInfoTableRow outdoor = report.ReportDataSet.OutdoorInfoTable.Cast<ReportDataSet.OutdoorInfoTableRow>().Single();
                Assert.Equal(Unit("10.00.00").DataEntities["STR_ad_id_serial_number"].TextValue, outdoor["SerialNumber"]);
                Assert.Contains(report.ReportDataSet.IndoorInfoTable.Cast<DataRow>(),
                    row => (string)row["SerialNumber"] == Unit("20.00.01").DataEntities["STR_ad_id_serial_number"].TextValue);

                ReportDataSet.SiteInfoTableRow[] site = report.ReportDataSet.SiteInfoTable.Cast<ReportDataSet.SiteInfoTableRow>().ToArray();
                Assert.Equal("Site", site[0].CategoryStringKey);
                // The date row uses the current culture's short date format, and the indoor count
                // is kept as the text "2".
                Assert.Equal(System.DateTime.Now.ToShortDateString(), site.Single(r => r.ProtocolID == "#CurrentDate").Value);
                Assert.Equal("2", site.Single(r => r.ProtocolID == "#IndoorUnit").Value);

                string svcValve = Unit("10.00.00").DataEntities["AutoCheck_SvcValve"].TextValue;
                TestRunResultDataSet.TestRunResultTableRow svcValveRow = report.TestRunResultDataSet.TestRunResultTable
                    .Cast<TestRunResultDataSet.TestRunResultTableRow>().Single(r => r.ProtocolID == "AutoCheck_SvcValve");
                // Column _0 holds the result for set address 0, which is the outdoor unit's own
                // text.
                Assert.Equal(svcValve, svcValveRow._0);

                // Set address 1 has no outdoor unit: its column is emptied, and the report data
                // says "-" for it.
                svcValveRow._1 = "stale";
                // Refilling must rewrite column 0 from the unit and overwrite the planted "stale"
                // in column 1.
                report.FillTestRunResultDataTable();
                Assert.Equal(svcValve, svcValveRow._0);
                Assert.Equal("", svcValveRow._1);
                Assert.Equal("-", report.GetOutdoorData(1, "SvcValve"));
            });
        }
    }
}
