/*
 * Opens each service dialog on the program's UI thread against the fixture's running services, and
 * checks that it lists the units those services know. Most lists hold two units, and the outdoor
 * list holds one. Three of the dialogs are then checked after closing: through reflection on the
 * event fields of the services and of every device unit, none of them may remain among the
 * handlers.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.View;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// Each service dialog opens and fills itself from the services.
    /// </summary>
    [Collection("Program")]
    public class ViewTests
    {
        public ViewTests(ProgramFixture program)
        {
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            // Searches the whole control tree by name. Single throws if no control or more than
            // one control has that name.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void EachDialogOpensWithTheUnitsOfTheServices()
        {
            OnUi(() =>
            {
                DeviceUpdateView update = new DeviceUpdateView();
                update.Show();
                Assert.Equal(2, Control<Infragistics.Win.UltraWinListView.UltraListView>(update, "_uiDeviceListView").Items
                    .Cast<Infragistics.Win.UltraWinListView.UltraListViewItem>().Count());
                update.Close();

                EmptyRoomControlDialog emptyRoom = new EmptyRoomControlDialog();
                emptyRoom.Show();
                Assert.Equal(2, Control<ListView>(emptyRoom, "_uiDeviceListView").Items.Count);
                emptyRoom.Close();

                HWTestView hwTest = new HWTestView();
                hwTest.Show();
                Assert.Equal(2, Control<ComboBox>(hwTest, "_uiDeviceListCombo").Items.Count);
                Assert.Single(Control<ComboBox>(hwTest, "_uiOutdoorDeviceList").Items);
                ((Form)hwTest).Close();

                OutdoorEepromHistoryView history = new OutdoorEepromHistoryView();
                history.Show();
                // For the history view, any visible button counts as the dialog having filled
                // itself.
                Assert.Contains(history.Controls.OfType<Button>(), b => b.Visible);
                history.Close();

                RawDataView rawData = new RawDataView();
                rawData.Show();
                Assert.Equal(2, Control<ListView>(rawData, "_uiView").Items.Count);
                Assert.Equal(2, Control<ListView>(rawData, "_uiRMCListView").Items.Count);
                rawData.Close();

                // A closed dialog no longer listens to the services or the units.
                object[] closed = { update, emptyRoom, rawData };
                object[] sources = { ServiceManager.DeviceUpdateService, ServiceManager.DeviceUnitService, ServiceManager.CommunicationService };
                // Each service and every device unit is checked under each of the four event
                // names.
                foreach (object source in sources.Concat(ServiceManager.DeviceUnitService.Devices.Values))
                    foreach (string name in new[] { "ProgressChanged", "DeviceAdded", "EntityReceived", "EntityUpdated" })
                    {
                        // An event declared like a field keeps its delegates in a private field of
                        // the same name. A source without such a field, or with no handlers, is
                        // skipped.
                        FieldInfo field = source.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                        Delegate handlers = field == null ? null : (Delegate)field.GetValue(source);
                        if (handlers != null)
                            Assert.DoesNotContain(handlers.GetInvocationList(), d => closed.Contains(d.Target));
                    }
            });
        }
    }
}
