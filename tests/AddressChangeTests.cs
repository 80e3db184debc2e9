using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Service.EEPROM;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.View;
using Xunit;
using static TalbeNia.Tests.ProgramFixture;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The program against a bus whose unit 20.00.01 does not ack address writes; its own bus, so
    /// the addresses changed here do not reach the shared program.
    /// </summary>
    public class AddressChangeFixture : ProgramFixture
    {
        public AddressChangeFixture() : base("--no-ack-address 20.00.01")
        {
        }
    }

    [CollectionDefinition("AddressChange")]
    public class AddressChangeCollection : ICollectionFixture<AddressChangeFixture>
    {
    }

    /// <summary>
    /// Changing unit addresses: EEPROMWriteService and the address view against the bus stand-in.
    /// </summary>
    [Collection("AddressChange")]
    public class AddressChangeTests
    {
        [Fact]
        public void ChangedUnitIsFoundAgainAtItsNewAddress()
        {
            ManualResetEvent finished = new ManualResetEvent(false);
            EventHandler onFinished = (sender, e) => finished.Set();
            OnUi(() =>
            {
                ServiceManager.EEPROMWriteService.AddressChangeFinished += onFinished;
                ServiceManager.EEPROMWriteService.PushTask(new AddressChangeTask(NAddress.Parse("20.00.00"), 5));
            });
            bool done = finished.WaitOne(15000);
            OnUi(() => { ServiceManager.EEPROMWriteService.AddressChangeFinished -= onFinished; });
            Assert.True(done, "AddressChangeFinished not raised");

            OnUi(() => ServiceManager.ReInitialize());
            Assert.True(WaitUntil(() => OnUi(() => Unit("20.00.05") != null), 15000), "unit not found at 20.00.05");
            Assert.True(DiscoveryEnds(), "discovery did not end");
        }

        /// <summary>
        /// A ReInitialize's discovery ends with the tracking-state read; waiting for it keeps its
        /// requests from reaching the program that a later fixture starts.
        /// </summary>
        private static bool DiscoveryEnds()
        {
            return WaitUntil(() => OnUi(() => ServiceManager.DeviceUnitService.Devices.Values.Any(u => u.DataEntities.ContainsKey("ENUM_NM_network_tracking_state"))), 15000);
        }

        [Fact]
        public void UnackedWriteIsResentOnResendAndDroppedOnCancel()
        {
            int asked = 0;
            ManualResetEvent finished = new ManualResetEvent(false);
            EventHandler onFinished = (sender, e) => finished.Set();
            AddressChangeTask task = new AddressChangeTask(NAddress.Parse("20.00.01"), 7);
            task.NotifyMessageSending += (sender, e) =>
            {
                asked++;
                e.UserChoice = asked == 1 ? UserChoiceInException.RESEND : UserChoiceInException.CANCEL;
            };
            OnUi(() =>
            {
                ServiceManager.EEPROMWriteService.AddressChangeFinished += onFinished;
                ServiceManager.EEPROMWriteService.PushTask(task);
            });
            bool done = finished.WaitOne(40000);
            OnUi(() => { ServiceManager.EEPROMWriteService.AddressChangeFinished -= onFinished; });

            Assert.True(done, "AddressChangeFinished not raised");
            Assert.Equal(2, OnUi(() => asked));
        }

        /// <summary>
        /// OK on the RMC page with no row edited closes the view, and the closed view does not
        /// act on a later address change (no second reset and ReInitialize).
        /// </summary>
        [Fact]
        public void RmcOkWithNothingEditedClosesTheViewForGood()
        {
            RawDataView view = OnUi(() =>
            {
                RawDataView form = new RawDataView();
                form.Show();
                ((TabControl)form.Controls.Find("_uiTabControl", true)[0]).SelectedIndex = 1;
                ((Button)form.Controls.Find("_uiButtonRMCOK", true)[0]).PerformClick();
                return form;
            });
            bool closed = OnUi(() => view.IsDisposed || !view.Visible);
            if (!closed)
                OnUi(() => view.Close());
            Assert.True(closed, "view still open");
            Assert.False(view.IsAddrChanged);

            int reinitialized = 0;
            ManualResetEvent finished = new ManualResetEvent(false);
            EventHandler onFinished = (sender, e) => finished.Set();
            EventHandler<ServiceStateEventArgs> onState = (sender, e) =>
            {
                if (e.State == ServiceState.Ready)
                    reinitialized++;
            };
            OnUi(() =>
            {
                ServiceManager.ServiceStateChanged += onState;
                ServiceManager.EEPROMWriteService.AddressChangeFinished += onFinished;
                // The outdoor unit keeps its address 0: a write that is acked and changes nothing.
                ServiceManager.EEPROMWriteService.PushTask(new AddressChangeTask(NAddress.Parse("10.00.00"), 0));
            });
            bool done = finished.WaitOne(15000);
            OnUi(() =>
            {
                ServiceManager.ServiceStateChanged -= onState;
                ServiceManager.EEPROMWriteService.AddressChangeFinished -= onFinished;
            });

            Assert.True(done, "AddressChangeFinished not raised");
            Assert.Equal(0, OnUi(() => reinitialized));

            // OK pressed twice with a row edited (the unit that acks keeps its RMC address): the
            // view ends the change once.
            Func<DeviceUnit, bool> acking = u => u.Address.ToString() != "20.00.01" && u.DataEntities.ContainsKey("LVAR_ad_address_rmc");
            Assert.True(WaitUntil(() => OnUi(() => ServiceManager.DeviceUnitService.Devices.Values.Any(acking)), 15000));
            view = OnUi(() =>
            {
                RawDataView form = new RawDataView();
                form.Show();
                ((TabControl)form.Controls.Find("_uiTabControl", true)[0]).SelectedIndex = 1;
                string address = ServiceManager.DeviceUnitService.Devices.Values.First(acking).Address.ToString();
                ListViewItem row = ((ListView)form.Controls.Find("_uiRMCListView", true)[0]).Items.Cast<ListViewItem>().Single(i => i.Tag.ToString() == address);
                row.SubItems[2].Tag = row.SubItems[1].Text;
                row.SubItems[2].Text = row.SubItems[1].Text;
                ServiceManager.ServiceStateChanged += onState;
                Button ok = (Button)form.Controls.Find("_uiButtonRMCOK", true)[0];
                ok.PerformClick();
                ok.PerformClick();
                return form;
            });
            Assert.True(WaitUntil(() => OnUi(() => reinitialized) > 0, 15000), "address change not finished");
            Assert.True(DiscoveryEnds(), "discovery did not end");
            OnUi(() => ServiceManager.ServiceStateChanged -= onState);
            Assert.Equal(1, OnUi(() => reinitialized));
        }
    }
}
