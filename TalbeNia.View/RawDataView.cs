/*
 * Shows a two-tab dialog for changing the addresses of indoor units and their RMC addresses. The
 * constructor lists the indoor units the device service already knows. It then subscribes to
 * device and entity events so that units appearing while the dialog is open are added too. Two
 * dictionaries keyed by address key remember which units already have rows. Activating a row opens
 * an input dialog whose value goes into that row's last column. The OK buttons turn each edited
 * row into an AddressChangeTask for the EEPROM write service, and AddressChangeFinished later
 * closes the view and reinitializes the services.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Service.EEPROM;
using TalbeNia.Shared.NASA;
using System.Globalization;

namespace TalbeNia.View
{
    public partial class RawDataView : Form
    {
        /// <summary>
        /// Backs IsAddrChanged; it is set once any OK press queues a task and is never cleared
        /// here.
        /// </summary>
        private bool isAddressChangeRequested = false;
        /// <summary>
        /// True once any task is queued from either tab, and never reset. It decides whether an OK
        /// press closes the view at once or waits for AddressChangeFinished.
        /// </summary>
        private bool msgSent = false;
        /// <summary>
        /// Indoor units already shown on the address tab, keyed by NAddress.Key.
        /// </summary>
        Dictionary<int, SelectedIndoor> _foundIndoorUnits = new Dictionary<int, SelectedIndoor>();
        /// <summary>
        /// Indoor units already shown on the RMC tab; a unit gets a row here only after it has
        /// reported LVAR_ad_address_rmc.
        /// </summary>
        Dictionary<int, SelectedIndoor> _foundIndoorRMCUnits = new Dictionary<int, SelectedIndoor>();

        /// <summary>
        /// Lets the owner learn, after the dialog closes, whether any address change was queued.
        /// </summary>
        public bool IsAddrChanged
        {
            get
            {
                return this.isAddressChangeRequested;
            }

            set
            {
                this.isAddressChangeRequested = value;
            }
        }

        public RawDataView()
        {
            InitializeComponent();
            // Localized captions replace the designer's English defaults; the RMC list has three
            // columns, so indexes 0 to 2 are valid.
            this.Text = LocalText.GetInstance().GetDomainText("MenuAddOn_Tools_AddressChange");
            _uiView.Columns[0].Text = LocalText.GetInstance().GetDomainText("PRSRCurrentIndoorAddress");
            _uiView.Columns[1].Text = LocalText.GetInstance().GetDomainText("PRSRChangedIndoorAddress");
            _uiRMCListView.Columns[0].Text = LocalText.GetInstance().GetDomainText("PRSRCurrentIndoorAddress"); 
            _uiRMCListView.Columns[1].Text = LocalText.GetInstance().GetDomainText("PRSRCurrentRMCAddress");
            _uiRMCListView.Columns[2].Text = LocalText.GetInstance().GetDomainText("PRSRChangedRMCAddress"); 
               
            // Only indoor units get rows. The RMC row also needs the unit to already hold the RMC
            // address entity; otherwise CommunicationService_EntityReceived adds it later.
            foreach (var du in ServiceManager.DeviceUnitService.Devices.Values)
            {
                if (du.Address.Class == NAddress.AddressClass.Indoor)
                {
                    var indoor = new SelectedIndoor(du.Address);
                    _foundIndoorUnits.Add(du.Address.Key, indoor);
                    AddListViewItem(indoor.Addr);

                    if (du.DataEntities.ContainsKey("LVAR_ad_address_rmc"))
                    {
                        var rmcIndoor = new SelectedIndoor(du.Address);
                        _foundIndoorRMCUnits.Add(du.Address.Key, rmcIndoor);
                        AddRMCListViewItem(rmcIndoor.Addr, du.DataEntities["LVAR_ad_address_rmc"].TextValue);
                    }

                }
                AddNameListViewItem(du.Address);
            }

             // Subscribed after the initial fill so that units arriving while the dialog is open
             // are added; OnFormClosed removes both handlers.
             ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
             ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
        }

        private void AddNameListViewItem(NAddress nAddress)
        {
            ListViewItem item = new ListViewItem();
            item.Name = nAddress.ToString();
            item.Text = nAddress.ToString();
            item.Tag = nAddress;
        }


        private void AddListViewItem(NAddress address)
        {
            // Two-digit decimal text, e.g. SetAddress 5 gives "05".
            string addr = String.Format("{0:D2}", address.SetAddress);

            ListViewItem item = new ListViewItem();

            item.Name = addr;
            item.Text = addr;
            item.Tag = address;

            // Adds one placeholder sub-item per column after the first. The "-" text and null Tag
            // mark the row as not yet edited, which _uiButtonOK_Click relies on.
            for (int i = 1; i < _uiView.Columns.Count; i++)
            {
                ListViewItem.ListViewSubItem sub = new ListViewItem.ListViewSubItem();
                sub.Name = _uiView.Columns[i].Name;
                sub.Text = "-";
                item.SubItems.Add(sub);
            }
            _uiView.Items.Add(item);
        }

        private void AddRMCListViewItem(NAddress address, string rmcAddress)
        {
            string addr = String.Format("{0:D2}", address.SetAddress);
            // The entity text is read as decimal and shown as uppercase hex, e.g. "26" becomes
            // "1A"; non-numeric text makes Int32.Parse throw.
            rmcAddress = Int32.Parse(rmcAddress).ToString("x").ToUpper();
            ListViewItem item = new ListViewItem();

            item.Name = addr;
            item.Text = rmcAddress;
            item.Tag = address;

            // Together with sub-item 0, which is the item's own text, this gives three sub-items,
            // one per RMC column.
            for(int i=1;i<3;i++)
            {
                ListViewItem.ListViewSubItem sub = new ListViewItem.ListViewSubItem();
                sub.Name = "-";
                sub.Text = "-";
                item.SubItems.Add(sub);
            }

            // Setting sub-item 0 replaces the item text, so the first column shows the indoor
            // address rather than the RMC value set above.
            item.SubItems[0].Name = addr;
            item.SubItems[0].Text = addr;
            item.SubItems[0].Tag = address;

            item.SubItems[1].Name = addr;
            item.SubItems[1].Text = rmcAddress;
            item.SubItems[1].Tag = address;

            item.SubItems[2].Name = addr;
            item.SubItems[2].Text = "-";
            // This Tag starts non-null, so the RMC OK handler cannot use it to find edited rows
            // and checks for the "-" text instead.
            item.SubItems[2].Tag = rmcAddress;

            _uiRMCListView.Items.Add(item);
        }


        /// <summary>
        /// New indoor units get only an address-tab row here; their RMC row waits for the RMC
        /// address entity in CommunicationService_EntityReceived.
        /// </summary>
        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            if (e.Device.Address.Class == NAddress.AddressClass.Indoor)
            {
                SelectedIndoor addr = new SelectedIndoor(e.Device.Address);
                if (!_foundIndoorUnits.ContainsKey(e.Device.Address.Key))
                {
                    _foundIndoorUnits.Add(e.Device.Address.Key, addr);
                    AddListViewItem(addr.Addr);
                }
            }
            AddNameListViewItem(e.Device.Address);
        }

        /// <summary>
        /// Adds an RMC row the first time an indoor unit reports LVAR_ad_address_rmc. Later reports
        /// from the same unit are ignored, so the current value shown is not refreshed.
        /// </summary>
        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Indoor)
            {
                SelectedIndoor addr = new SelectedIndoor(e.DataEntity.NSenderAddress);

                if (!_foundIndoorRMCUnits.ContainsKey(e.DataEntity.NSenderAddress.Key))
                {
                    if (e.DataEntity.ID.Equals("LVAR_ad_address_rmc"))
                    {
                        _foundIndoorRMCUnits.Add(e.DataEntity.NSenderAddress.Key, addr);
                        AddRMCListViewItem(e.DataEntity.NSenderAddress, e.DataEntity.TextValue);
                    }
                }
            }
        }

        private void DeviceRMCAddressEntityUpdate(object sender, DataEntityEventArgs e)
        {
            if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Indoor)
            {
                if (e.DataEntity.ID.Equals("LVAR_ad_address_rmc"))
                {
                    AddRMCListViewItem(e.DataEntity.NSenderAddress, e.DataEntity.TextValue);
                }
            }
        }

        private void _uiView_ItemActivate(object sender, EventArgs e)
        {
            // MultiSelect is off and activation follows a click on a row, so SelectedItems[0] is
            // the activated row.
            IndoorAddressInputDialog dialog = new IndoorAddressInputDialog(_uiView);
            dialog.StartPosition = FormStartPosition.CenterParent;
            DialogResult dr = dialog.ShowDialog();
            if (DialogResult.OK == dr)
            {

                // A non-null Tag marks the row as edited. The new address is also kept as text,
                // which _uiButtonOK_Click parses as decimal.
                _uiView.SelectedItems[0].SubItems[1].Tag = dialog.SetAddress;
                _uiView.SelectedItems[0].SubItems[1].Text = dialog.SetAddress;

            }
             
        }

        private void listViewRMC_ItemActivate(object sender, EventArgs e)
        {
            IndoorAddressInputDialog dialog = new IndoorAddressInputDialog();
            dialog.StartPosition = FormStartPosition.CenterParent;
            DialogResult dr = dialog.ShowDialog();
            if (DialogResult.OK == dr)
            {
                // The trimmed text is what _uiButtonRMCOK_Click parses as hex, e.g. "1A" gives 26.
                _uiRMCListView.SelectedItems[0].SubItems[2].Tag = dialog.SetAddress;
                _uiRMCListView.SelectedItems[0].SubItems[2].Text = dialog.SetAddress.Trim();

            }
        }

        private void _uiButtonOK_Click(object sender, EventArgs e)
        {
            // Subscribed before any task is pushed, so the finish notification cannot arrive
            // unhandled; removed first, so a second OK does not subscribe it twice.
            ServiceManager.EEPROMWriteService.AddressChangeFinished -= new EventHandler(EEPROMWriteService_AddressChangeFinished);
            ServiceManager.EEPROMWriteService.AddressChangeFinished +=new EventHandler(EEPROMWriteService_AddressChangeFinished);
            
            // Only rows whose Tag was set by _uiView_ItemActivate queue a task; int.Parse throws
            // if the entered text is not a decimal number.
            foreach(ListViewItem item in _uiView.Items)
            {
                if (null != item.SubItems[1].Tag)
                {
                    msgSent = true;
                    NAddress currAddr = (NAddress)item.Tag;
                    AddressChangeTask task = new AddressChangeTask(currAddr, int.Parse(item.SubItems[1].Text));
                    task.IsRMCAddressChangeTask = false;
                    task.NotifyMessageSending += new EventHandler<NotifyMessageEventArgs>(task_NotifyMessageSending);
                    ServiceManager.EEPROMWriteService.PushTask(task);
                    this.IsAddrChanged = true;
                }
            }
            // Stops adding rows once the change has started.
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
            // With nothing queued, no finish event will come, so the handler is removed and the
            // view closes at once. Otherwise it stays open until
            // EEPROMWriteService_AddressChangeFinished.
            if (msgSent == false)
            {
                ServiceManager.EEPROMWriteService.AddressChangeFinished -= new EventHandler(EEPROMWriteService_AddressChangeFinished);
                this.Close();
            }
            
        }

        /// <summary>
        /// Runs once because it unsubscribes itself first. It resets only the first wired remote
        /// whose SetAddress is 0, then closes the view and reinitializes the services.
        /// </summary>
        private void EEPROMWriteService_AddressChangeFinished(object sender, EventArgs e)
        {
            ServiceManager.EEPROMWriteService.AddressChangeFinished -= new EventHandler(EEPROMWriteService_AddressChangeFinished);
            var wiredRc = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.B1_WIRED_REMOTE);
            foreach (var du in wiredRc)
            {
                if (du.Address.Class == NAddress.AddressClass.B1_WIRED_REMOTE)
                {
                    if (du.Address.SetAddress == 0)
                    {
                        ServiceManager.EEPROMWriteService.ResetUnit(du.Address);
                        break;
                    }
                }
            }

            // Any exception from Close is swallowed so that ServiceManager.ReInitialize still
            // runs.
            try
            {
                this.Close();
            }
            catch (Exception)
            {
            }
            ServiceManager.ReInitialize();
        }

        /// <summary>
        /// Asks the user through a Yes/No box; Yes returns RESEND and No returns CANCEL to the task
        /// through the event args.
        /// </summary>
        private void task_NotifyMessageSending(object sender, NotifyMessageEventArgs e)
        {
            DialogResult result = MessageBox.Show(e.UserMessage, LocalText.GetInstance().GetAppText("Idiom_Information"), MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                e.UserChoice = UserChoiceInException.RESEND;
            }
            else
            {
                e.UserChoice = UserChoiceInException.CANCEL;
            }
        }

        private void _uiButtonCancel_Click(object sender, EventArgs e)
        {
            // Only DeviceAdded is removed here; OnFormClosed removes both handlers when the close
            // completes.
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
            this.Close();
        }

        /// <summary>
        /// However the view closes, it stops listening for new units and entities.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
            ServiceManager.CommunicationService.EntityReceived -= new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
            base.OnFormClosed(e);
        }

        private void _uiButtonRMCCancel_Click(object sender, EventArgs e)
        {
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
          ServiceManager.CommunicationService.EntityReceived -= new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
            this.Close();
        }

        /// <summary>
        /// Same flow as _uiButtonOK_Click, except that the entered RMC address is parsed as hex and
        /// the task is marked as an RMC change.
        /// </summary>
        private void _uiButtonRMCOK_Click(object sender, EventArgs e)
        {
            ServiceManager.EEPROMWriteService.AddressChangeFinished -= new EventHandler(EEPROMWriteService_AddressChangeFinished);
            ServiceManager.EEPROMWriteService.AddressChangeFinished += new EventHandler(EEPROMWriteService_AddressChangeFinished);

            foreach (ListViewItem item in _uiRMCListView.Items)
            {
                if (null != item.SubItems[2].Tag)
                {
                    NAddress currAddr = (NAddress)item.Tag;

                    // Rows the technician never edited still show "-" and get no task.
                    if (item.SubItems[2].Text != "-")
                    {
                        msgSent = true;
                        // Hex parse, e.g. "1A" becomes 26; text that is not hex makes int.Parse
                        // throw.
                        AddressChangeTask task = new AddressChangeTask(currAddr, int.Parse(item.SubItems[2].Text, NumberStyles.HexNumber));
                        task.IsRMCAddressChangeTask = true;
                        task.NotifyMessageSending += new EventHandler<NotifyMessageEventArgs>(task_NotifyMessageSending);
                        ServiceManager.EEPROMWriteService.PushTask(task);
                        this.IsAddrChanged = true;
                    }
                }
            }
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
            if (msgSent == false)
            {
                ServiceManager.EEPROMWriteService.AddressChangeFinished -= new EventHandler(EEPROMWriteService_AddressChangeFinished);
                this.Close();
            }
        }

    }
}
