/*
 * Opens the unoccupied-room dialog and the H/W test view on the UI thread, sets their private
 * controls by reflection, and calls their private Apply and Cancel handlers directly. It then
 * reads back what the units report through ServiceManager. Control and Click reach private
 * instance members by name. Refresh sends a read for one message number so the unit's answer
 * updates its DeviceUnit, and Value waits for an entity and returns it as an int. Because every
 * test shares one running program, each test puts back what it changes: temperature unit, unit
 * values and open dialogs.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalbeNia.Communicator.NASA;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.View;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The unoccupied-room control and H/W test dialogs: their Apply handlers against the bus
    /// stand-in, whose units keep what they are sent.
    /// </summary>
    [Collection("Program")]
    public class ServiceDialogTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static T Control<T>(Form dialog, string name)
        {
            // Fails with an exception when no private instance field has this name or its type
            // does not match T.
            return (T)dialog.GetType().GetField(name, Private).GetValue(dialog);
        }

        static void Click(Form dialog, string handler, object sender)
        {
            MethodInfo method = dialog.GetType().GetMethod(handler, Private);
            // The second argument is picked from the handler's own signature: null where it takes
            // MouseEventArgs, EventArgs.Empty otherwise.
            method.Invoke(dialog, new object[] { sender, method.GetParameters()[1].ParameterType == typeof(MouseEventArgs) ? null : EventArgs.Empty });
        }

        /// <summary>Reads the message from the unit; its answer reaches the unit's DeviceUnit.</summary>
        static void Refresh(string address, ushort number)
        {
            // Only sending must succeed; the reply comes later, so callers wait on the entity
            // afterwards.
            Assert.Equal(CrpState.Success, ServiceManager.CommunicationService.NSend(
                NPacket.Create(NAddress.Parse(address), NPacketType.Normal, NDataType.Read, number, 0)).State);
        }

        static int Value(string address, string id)
        {
            Assert.True(WaitForEntity(address, id, d => true, 5000));
            // The cast to int truncates any fraction of NumericValue.
            return (int)OnUi(() => Unit(address).DataEntities[id].NumericValue);
        }

        static string[] Row(EmptyRoomControlDialog dialog, string address)
        {
            // Rows are matched by the text of their Tag, the unit address; SubItems[0] is the
            // item's own text, so skipping it leaves the column values in order.
            ListViewItem row = Control<ListView>(dialog, "_uiDeviceListView").Items.Cast<ListViewItem>()
                .Single(i => i.Tag.ToString() == address);
            return row.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void UnoccupiedRoomApplyInFahrenheitSetsTheCheckedUnitThenDisablesIt()
        {
            // Put back to Celsius in finally, whatever the setting was before.
            ServiceManager.ConfigService.CurrentMetric.Temperature = MeasureType.temperatureF;
            EmptyRoomControlDialog dialog = null;
            try
            {
                dialog = OnUi(() =>
                {
                    EmptyRoomControlDialog d = new EmptyRoomControlDialog();
                    d.Show();
                    Control<ListView>(d, "_uiDeviceListView").Items.Cast<ListViewItem>().Single(i => i.Tag.ToString() == "20.00.00").Checked = true;
                    Control<ComboBox>(d, "_uiOperationComboBox").SelectedIndex = 4; // Heat
                    Control<ComboBox>(d, "_uiFanSpeedComboBox").SelectedIndex = 3;  // High
                    // Typed in Fahrenheit: (72 - 32) × 5 / 9 = 22.2 °C, which the unit then
                    // reports.
                    Control<TextBox>(d, "_uiTempTextBox").Text = "72";              // 22.2 °C
                    Click(d, "_uiApplyButton_Click", d._uiApplyButton);
                    return d;
                });
                // Each setting arrives as its own entity, so each one is awaited separately.
                Assert.True(WaitForEntity("20.00.00", "ENUM_IN_EMPTY_ROOM_CONTROL_USED", d => d.NumericValue == 1, 5000));
                Assert.True(WaitForEntity("20.00.00", "Enum_in_Empty_Room_Operation_Mode", d => d.TextValue == "Heat", 5000));
                Assert.True(WaitForEntity("20.00.00", "Enum_in_Empty_Room_Fan_Mode", d => d.TextValue == "High", 5000));
                Assert.True(WaitForEntity("20.00.00", "VAR_in_Empty_Room_Set_Temp", d => d.TextValue == "22.2", 5000));
                Assert.True(WaitUntil(() => OnUi(() => Row(dialog, "20.00.00").SequenceEqual(new[] { "Used", "Heat", "High", "22.2" })), 5000));

                // Disabled: only 0x40BD = 0 goes out; the unit keeps its mode, fan and temperature.
                OnUi(() =>
                {
                    // Selecting Unused and applying again is the disabling step.
                    Control<RadioButton>(dialog, "_uiRadioUnused").Checked = true;
                    Click(dialog, "_uiApplyButton_Click", dialog._uiApplyButton);
                });
                Assert.True(WaitUntil(() => OnUi(() => Row(dialog, "20.00.00").SequenceEqual(new[] { "Unused", "Heat", "High", "22.2" })), 5000));
            }
            finally
            {
                // Restored even when an assertion fails, so later tests see Celsius.
                ServiceManager.ConfigService.CurrentMetric.Temperature = MeasureType.temperatureC;
                // As after ShowDialog in the program: the closed dialog is hidden, not disposed.
                if (dialog != null)
                    OnUi(() => dialog.Hide());
            }
        }

        [Fact]
        public void UnoccupiedRoomTemperatureOutOfRangeWarnsAndSendsNothing()
        {
            int acks = 0;
            EventHandler<NPacketReceivedEventArgs> countAcks = (s, e) =>
            {
                // Only Acks whose source is 20.00.01 count, so acks from other units cannot hide a
                // write.
                if (e.Packet.Sa.ToString() == "20.00.01" && e.Packet.Command.DataType == NDataType.Ack)
                    acks++;
            };
            EmptyRoomControlDialog dialog = OnUi(() =>
            {
                EmptyRoomControlDialog d = new EmptyRoomControlDialog();
                d.Show();
                Control<ListView>(d, "_uiDeviceListView").Items.Cast<ListViewItem>().Single(i => i.Tag.ToString() == "20.00.01").Checked = true;
                // 17 is one degree below the Cool range, so Apply must refuse it.
                Control<ComboBox>(d, "_uiOperationComboBox").SelectedIndex = 1; // Cool: 18-30 °C
                Control<ComboBox>(d, "_uiFanSpeedComboBox").SelectedIndex = 0;
                Control<TextBox>(d, "_uiTempTextBox").Text = "17";
                // Subscribed on the UI thread together with the dialog setup and removed in
                // finally.
                ServiceManager.CommunicationService.NasaPacketReceived += countAcks;
                return d;
            });
            try
            {
                // BeginInvoke queues the handler instead of running it through OnUi, because the
                // handler shows a modal warning that blocks until closed, and Invoke would wait on
                // it forever.
                IAsyncResult apply = dialog.BeginInvoke((Action)(() => Click(dialog, "_uiApplyButton_Click", dialog._uiApplyButton)));
                Form box = null;
                // The box is found among the open forms by its title Warning and captured inside
                // the condition.
                Assert.True(WaitUntil(() => (box = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Warning"))) != null, 5000));
                // The shown text is read from the box's private field msgbox_text.
                Assert.Equal("Set temperature range: 18-30 °C (Heat 16-30 °C).", OnUi(() => (string)box.GetType().GetField("msgbox_text", Private).GetValue(box)));
                OnUi(() => box.Close());
                // EndInvoke waits until the handler returns after the box closes, and rethrows any
                // exception from it.
                dialog.EndInvoke(apply);
                // An empty Invoke lets work already queued to the UI thread run before the count
                // is read.
                OnUi(() => { });
                Assert.Equal(0, acks);
            }
            finally
            {
                OnUi(() =>
                {
                    // Unsubscribed so the counter does not outlive this test.
                    ServiceManager.CommunicationService.NasaPacketReceived -= countAcks;
                    dialog.Hide();
                });
            }
        }

        [Fact]
        public void HWTestSendsEachSettingToItsUnitAndCloseEndsTestMode()
        {
            // The values the units hold now, put back before Close.
            Refresh("10.00.00", 0x42F0);
            // Saved in order: louver, fan, outdoor EEV; restored before Cancel.
            int[] before = { Value("20.00.01", "ENUM_in_louver_hl_swing"), Value("20.00.01", "ENUM_in_fan_mode"), Value("10.00.00", "VAR_out_eev_initial_pos") };
            HWTestView view = OnUi(() =>
            {
                HWTestView v = new HWTestView();
                v.Show();
                return v;
            });
            // Reading 0x40F0 makes each unit report ENUM_in_hw_info: 4 while the view is open, 0
            // after Cancel.
            Refresh("20.00.01", 0x40F0);
            Refresh("10.00.00", 0x40F0);
            Assert.True(WaitForEntity("20.00.01", "ENUM_in_hw_info", d => d.NumericValue == 4, 5000));
            Assert.True(WaitForEntity("10.00.00", "ENUM_in_hw_info", d => d.NumericValue == 4, 5000));

            // Louver and fan items stand in the order of their values 0..3.
            Action<object, object, int> apply = (louver, fan, eev) => OnUi(() =>
            {
                // SelectedItem takes the item object itself, here its text.
                Control<ComboBox>(view, "_uiLouverCombo").SelectedItem = louver;
                Click(view, "_uiApplyButton_MouseClick", Control<Button>(view, "_uiApplyLouver"));
                Control<ComboBox>(view, "_uiFanCombo").SelectedItem = fan;
                Click(view, "_uiApplyButton_MouseClick", Control<Button>(view, "_uiApplyFan"));
                Control<TextBox>(view, "_uiOutdoorEEVText").Text = eev.ToString();
                Click(view, "_uiApplyButton_MouseClick", Control<Button>(view, "_uiApplyOutdoorEEV"));
            });
            OnUi(() =>
            {
                ComboBox indoor = Control<ComboBox>(view, "_uiDeviceListCombo");
                ComboBox outdoor = Control<ComboBox>(view, "_uiOutdoorDeviceList");
                // The indoor list holds both indoor units and the outdoor list only 10.00.00;
                // 20.00.01 is selected so the louver and fan go to it.
                Assert.Equal(new[] { "20.00.00", "20.00.01" }, indoor.Items.Cast<DeviceUnit>().Select(u => u.Address.ToString()).OrderBy(a => a));
                Assert.Equal(new[] { "10.00.00" }, outdoor.Items.Cast<DeviceUnit>().Select(u => u.Address.ToString()));
                indoor.SelectedItem = indoor.Items.Cast<DeviceUnit>().Single(u => u.Address.ToString() == "20.00.01");
            });
            // "Left & Right" and "Mid" are both third in their lists, so each unit expects value
            // 2; 350 goes to the outdoor EEV.
            apply("Left & Right", "Mid", 350);
            Assert.True(WaitForEntity("20.00.01", "ENUM_in_louver_hl_swing", d => d.NumericValue == 2, 5000));
            Assert.True(WaitForEntity("20.00.01", "ENUM_in_fan_mode", d => d.NumericValue == 2, 5000));
            // Read again so the outdoor unit reports the position that was written.
            Refresh("10.00.00", 0x42F0);
            Assert.True(WaitForEntity("10.00.00", "VAR_out_eev_initial_pos", d => d.NumericValue == 350, 5000));

            // An empty EEV box is no value: nothing is sent and the unit keeps its position.
            OnUi(() =>
            {
                // Both the indoor and outdoor EEV boxes are cleared and applied.
                Control<TextBox>(view, "_uiEEVText").Text = "";
                Click(view, "_uiApplyButton_MouseClick", Control<Button>(view, "_uiApplyEEV"));
                Control<TextBox>(view, "_uiOutdoorEEVText").Text = "";
                Click(view, "_uiApplyButton_MouseClick", Control<Button>(view, "_uiApplyOutdoorEEV"));
            });
            Refresh("10.00.00", 0x42F0);
            // Still 350 from the earlier write.
            Assert.Equal(350, Value("10.00.00", "VAR_out_eev_initial_pos"));

            // Because items stand in value order, the item at each saved value restores that
            // value; the EEV box takes the saved number.
            apply(OnUi(() => Control<ComboBox>(view, "_uiLouverCombo").Items[before[0]]), OnUi(() => Control<ComboBox>(view, "_uiFanCombo").Items[before[1]]), before[2]);
            // The Cancel handler is called with a null sender, as its signature allows.
            OnUi(() => Click(view, "_uiButtonCancel_Click", null));
            Refresh("20.00.01", 0x40F0);
            Refresh("10.00.00", 0x40F0);
            // Both units are back to 0, out of test mode.
            Assert.True(WaitForEntity("20.00.01", "ENUM_in_hw_info", d => d.NumericValue == 0, 5000));
            Assert.True(WaitForEntity("10.00.00", "ENUM_in_hw_info", d => d.NumericValue == 0, 5000));
            // Cancel leaves the view hidden rather than shown.
            Assert.False(OnUi(() => view.Visible));
        }
    }
}
