/*
 * Lets the user pick a device class, check devices of that class in a list, choose a .hex file,
 * and hand the checked addresses to the shared firmware update service. The list is filled from
 * the device unit service whenever the type combo changes. It also grows as that service reports
 * new devices (for the first three types) or as the user types an address, and it is keyed by each
 * address's Key so an address appears once. Starting an update disables the inputs, including
 * Close. Progress events then write per-device messages and move the bar, and re-enable the inputs
 * at 100 percent or on the two failure texts. While Close is disabled, the form refuses to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.Service;

namespace TalbeNia.View
{
    /// <summary>
    /// In its constructor the form subscribes to two events on services held by ServiceManager, and
    /// it removes both handlers in OnFormClosed, so each instance keeps receiving them until it is
    /// closed.
    /// </summary>
    public class DeviceUpdateView : Form
    {
        private System.Windows.Forms.Button _uiFileSelectButton;
        private System.Windows.Forms.OpenFileDialog _uiOpenFileDialog;
        private System.Windows.Forms.TextBox _uiFilePath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar _uiProgressBar;
        private System.Windows.Forms.Label _uiMessageLabel;
        private System.Windows.Forms.Button _uiStartButton;
        private System.Windows.Forms.Button _uiCloseButton;
        private System.Windows.Forms.TextBox _uiFixedUpdateAddress;
        private System.Windows.Forms.Label _uiFixedUpdateLabel;
        private System.Windows.Forms.Label _uiFixedUpdateLabelDesc;
        private System.Windows.Forms.Button _uiAddDeviceButton;
        /// <summary>
        /// For each row, Key is the address Key text, Value is the address as shown with the last
        /// two parts in decimal, and Tag is the NAddress itself. _uiStartButton_Click reads the Tag
        /// and UpdateList finds rows by Key.
        /// </summary>
        private Infragistics.Win.UltraWinListView.UltraListView _uiDeviceListView;
        private System.Windows.Forms.ComboBox _uiDeviceTypeCombo;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private System.Windows.Forms.Button _uiSelectAllButton;
        private System.ComponentModel.IContainer components = null;

        public DeviceUpdateView()
        {
            InitializeComponent();
            // Localized texts overwrite the design-time captions set in InitializeComponent, so
            // this must run after it.
            Text = LocalText.GetInstance().GetDomainText("DeviceUpdateFirmware");
            _uiFixedUpdateLabel.Text = LocalText.GetInstance().GetDomainText("DeviceUpdateFirmware");
            _uiFixedUpdateLabelDesc.Text = LocalText.GetInstance().GetDomainText("DeviceUpdateAddressFormat");
            label2.Text = LocalText.GetInstance().GetDomainText("UARTMSGFilePath");
            _uiStartButton.Text = LocalText.GetInstance().GetDomainText("UARTMSGFileStart");
            _uiCloseButton.Text = LocalText.GetInstance().GetDomainText("UARTMSGClose");
            ultraLabel1.Text = LocalText.GetInstance().GetDomainText("DeviceUpdateSelectType");
            _uiSelectAllButton.Text = LocalText.GetInstance().GetDomainText("RemoteCntrlSelectAll");
            _uiAddDeviceButton.Text = LocalText.GetInstance().GetDomainText("DeviceUpdateAddDevice");

            // Handlers are added here and removed in OnFormClosed; without the removal, the
            // services would keep calling into a closed form.
            ServiceManager.DeviceUpdateService.ProgressChanged += new ProgressChangedEventHandler(DeviceUpdateService_ProgressChanged);
            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
        }

        private void _uiFilePath_TextChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Close raises FormClosing, which cancels the close while an update is running.
        /// </summary>
        private void _uiCloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ListView에 항목 추가
        /// </summary>
        /// <param name="thisDevice"></param>
        /// <param name="isFromUser"></param>
        /// <param name="isChecked"></param>
        public void AddListViewItem(DeviceUnit thisDevice, bool isFromUser, bool isChecked)
        {
            Infragistics.Win.UltraWinListView.UltraListViewItem addItem = new Infragistics.Win.UltraWinListView.UltraListViewItem();

            // The address text is read as three two-character parts, as in 10.0A.1F. The first
            // three characters are kept as they are, and the parts after the first and after the
            // last dot are turned from hex into two-digit decimal, giving 10.10.31. Text of
            // another shape gives other parts or makes Substring or int.Parse throw.
            String _strAddr = thisDevice.Address.ToString();
            String setAddressHex = _strAddr.Substring(_strAddr.LastIndexOf(".") + 1, 2);
            String channelHex = _strAddr.Substring(_strAddr.IndexOf(".") + 1, 2);
            _strAddr = _strAddr.Substring(0, 3) + ConvertToDecimal(channelHex) + "." + ConvertToDecimal(setAddressHex);
            addItem.Value = _strAddr;
            addItem.Key = thisDevice.Address.Key.ToString();
            addItem.Tag = thisDevice.Address;
            
            
            // Duplicates are found by Key, not by the shown text. A duplicate is never added again
            // and keeps its current check state, and only an add made by the user gets a warning.
            if (this._uiDeviceListView.Items.Exists(addItem.Key))
            {
                //동일한 주소가 추가되 사용자로부터 추가된경우만 
                if (isFromUser == true)
                {
                    MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGDeviceAdded"), "Warning", MessageBoxButtons.OK);
                }
            }
            else
            {
                if (isChecked == true)
                {
                    addItem.CheckState = System.Windows.Forms.CheckState.Checked;
                }
                this._uiDeviceListView.Items.Add(addItem);
            }
        }

        private String ConvertToDecimal(String addr)
        {
            // Parses hex and pads to at least two decimal digits: 05 gives 05, 0A gives 10, FF
            // gives 255. Non-hex text throws FormatException.
            return int.Parse(addr, System.Globalization.NumberStyles.HexNumber).ToString("D2");
        }

        /// <summary>
        /// Hex File 선택
        /// </summary>
        private void _uiFileSelectButton_Click(object sender, EventArgs e)
        {
            // The path box changes only when the user confirms the dialog; cancelling keeps the
            // earlier path.
            if (this._uiOpenFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            this._uiFilePath.Text = this._uiOpenFileDialog.FileName;
        }

        /// <summary>
        /// Firmware Update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _uiStartButton_Click(object sender, EventArgs e)
        {
            // Holds the last checked address so that each later checked one can be compared
            // against its Class.
            NAddress addClass = null;
            List<DeviceUpdateItemInfo> updateItemInfo = new List<DeviceUpdateItemInfo>();
            // Find Checked List

            foreach (Infragistics.Win.UltraWinListView.UltraListViewItem _thisItem in _uiDeviceListView.Items)
            {
                if (_thisItem.CheckState == System.Windows.Forms.CheckState.Checked)
                {
                    NAddress thisAdd = _thisItem.Tag as NAddress;
                    // All checked devices must share one address Class. The first mismatch shows a
                    // warning and returns before any control is disabled or anything is sent.
                    if (addClass != null && addClass.Class != thisAdd.Class)
                    {
                        MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGMultipleAdded"), "Warning", MessageBoxButtons.OK);
                        return;
                    }
                    addClass = thisAdd;
                    DeviceUpdateItemInfo _thisItemInfo = new DeviceUpdateItemInfo();
                    _thisItemInfo.Address = thisAdd;
                    _thisItemInfo.Status = DeviceUpdateItemInfo.DownloadStatus.Processing;
                    updateItemInfo.Add(_thisItemInfo);
                }
            }

            // Checks run in this order: class mix, then nothing checked, then a missing file. Each
            // one returns with all controls still enabled.
            if (updateItemInfo.Count == 0)
            {
                MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGNoUpdate"), "Error", MessageBoxButtons.OK);
                return;
            }
            if (!System.IO.File.Exists(_uiFilePath.Text))
            {
                MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGDevicePathNotFound"), "Error", MessageBoxButtons.OK);
                return;
            }
            
            // Inputs stay disabled for the whole run; DeviceUpdateService_ProgressChanged is what
            // enables them again.
            _uiStartButton.Enabled = false;
            _uiFileSelectButton.Enabled = false;
            _uiAddDeviceButton.Enabled = false;
            _uiFixedUpdateAddress.Enabled = false;
            _uiFilePath.Enabled = false;
            _uiDeviceListView.Enabled = false;
            _uiSelectAllButton.Enabled = false;
            _uiDeviceTypeCombo.Enabled = false;


            for (int i = 0, end = updateItemInfo.Count; i < end; i++)
            {
                // Outdoor units with SetAddress 0 are moved to the end of the array handed to the
                // service, in their order. The entry that moves up into slot i is looked at next,
                // and the moved ones at the end are not looked at again.
                if (updateItemInfo[i].Address.Class == NAddress.AddressClass.Outdoor && updateItemInfo[i].Address.SetAddress == 0)
                {
                    DeviceUpdateItemInfo tempInfo = updateItemInfo[i];
                    updateItemInfo.RemoveAt(i);
                    updateItemInfo.Add(tempInfo);
                    i--;
                    end--;
                }
            }

            // Close is disabled last, just before the call. DeviceUpdateView_FormClosing treats a
            // disabled Close button as an update in progress and refuses to close.
            _uiCloseButton.Enabled = false;
            // The reordered list is passed as a new array; progress for it comes back through the
            // ProgressChanged handler.
            ServiceManager.DeviceUpdateService.Update(updateItemInfo.ToArray(), _uiFilePath.Text);
        }

        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            // Only the first three combo entries (Indoor, Outdoor, MCU) take devices reported
            // here. While any other type is selected, this handler adds nothing.
            if ((_uiDeviceTypeCombo.SelectedIndex == 0 && e.Device.Address.Class == NAddress.AddressClass.Indoor) ||
                (_uiDeviceTypeCombo.SelectedIndex == 1 && e.Device.Address.Class == NAddress.AddressClass.Outdoor) ||
                (_uiDeviceTypeCombo.SelectedIndex == 2 && e.Device.Address.Class == NAddress.AddressClass.MCU)
                )
            {
                AddListViewItem(e.Device, false, false);
            }
        }

        /// <summary>
        /// Device Update View 가 Load 될 때.
        /// Indoor가 Show 할수 있게
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceUpdateView_Load(object sender, EventArgs e)
        {
            _uiMessageLabel.Text = "";
            // Moving the index from none to 0 raises _uiDeviceTypeCombo_SelectedIndexChanged,
            // which fills the list with indoor units.
            _uiDeviceTypeCombo.SelectedIndex = 0;
            // Builds a read request to the all-broadcast address, which NSendAsync sends without
            // this method awaiting any result.
            NPacket packet = NPacket.Create(
                NAddress.AllBroadCast,
                NPacketType.Read,
                NDataType.OBJECT,
                EEPROMWriteService.AddressMainMessage,
                0);
            ServiceManager.CommunicationService.NSendAsync(packet);
        }


        /// <summary>
        /// 주소 추가. 수동 Firmware Update를 위한 주소~
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _uiAddDeviceButton_Click(object sender, EventArgs e)
        {
            // An empty box gets a fixed English message, while the other errors here use localized
            // text.
            if (this._uiFixedUpdateAddress.Text == "")
            {
                MessageBox.Show("Enter Address and Then Click Add!! ", "Error", MessageBoxButtons.OK);
            }
            else
            {            
                // A null from Parse means the text could not be read. It is reported both in a
                // message box and in the message label.
                NAddress adr = NAddress.Parse(this._uiFixedUpdateAddress.Text, false);
                if (adr == null)
                {
                    MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGInvalidAddress"), "Error", MessageBoxButtons.OK);
                    _uiMessageLabel.Text = LocalText.GetInstance().GetDomainText("MSGFormatMismatch");
                }
                else
                {
                    // Each pair uses the non-short-circuit &, which on bools gives the same result
                    // as &&. The address is refused when its Class differs from the selected combo
                    // entry. With no entry selected (index -1), no pair is true and the address
                    // passes.
                    if ((_uiDeviceTypeCombo.SelectedIndex == 0 & adr.Class != NAddress.AddressClass.Indoor) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 1 & adr.Class != NAddress.AddressClass.Outdoor) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 2 & adr.Class != NAddress.AddressClass.MCU) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 3 & adr.Class != NAddress.AddressClass.OnoffController) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 4 & adr.Class != NAddress.AddressClass.PIM) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 5 & adr.Class != NAddress.AddressClass.SIM) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 6 & adr.Class != NAddress.AddressClass.Peak) ||
                        (_uiDeviceTypeCombo.SelectedIndex == 7 & adr.Class != NAddress.AddressClass.PowerDivider)
                        )
                    {
                        MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGNotSelectedType"), "Error", MessageBoxButtons.OK);
                        _uiMessageLabel.Text = LocalText.GetInstance().GetDomainText("MSGNotSelectedType");
                    }
                    else
                    {
                        // A typed address is wrapped in a new DeviceUnit and added already
                        // checked, with the duplicate warning turned on.
                        DeviceUnit thisDevice = new DeviceUnit(adr);
                        AddListViewItem(thisDevice, true, true);
                    }                  
                   
                }
                
            }

        }

        /// <summary>
        /// Firmware Update ProgressBar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceUpdateService_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState carries either a status text for the label or the device array for per-row
            // messages. ProgressPercentage is then read as a code: -1 for a halt or failure
            // outcome, -2 to hide the bar, and any other value as a percentage.
            if (e.UserState is String)
            {
                _uiMessageLabel.Text = (String)e.UserState;
            }
            else if (e.UserState is DeviceUpdateItemInfo[])
            {
                DeviceUpdateItemInfo[] updatedDevices = (DeviceUpdateItemInfo[])e.UserState;

                UpdateList(updatedDevices);
            }
            if (e.ProgressPercentage == -1)
            {
                // The halt-success text leaves every input disabled. The two failure texts hide
                // the bar and enable everything again, including Close.
                if (e.UserState.Equals("Network Halt Successful"))
                {
                }
                else if (e.UserState.Equals("Network packet found. Network halt failed") || e.UserState.Equals("Fail to download."))
                {
                    _uiProgressBar.Visible = false;
                    _uiCloseButton.Enabled = true;
                    _uiStartButton.Enabled = true;
                    _uiFileSelectButton.Enabled = true;
                    _uiAddDeviceButton.Enabled = true;
                    _uiFixedUpdateAddress.Enabled = true;
                    _uiFilePath.Enabled = true;
                    _uiDeviceListView.Enabled = true;
                    _uiDeviceTypeCombo.Enabled = true;
                    _uiSelectAllButton.Enabled = true;
                    this.Enabled = true;
                }
            }
            else if (e.ProgressPercentage == -2)
            {
                _uiProgressBar.Visible = false;
            }
            else
            {
                // The value goes straight into the bar, whose range is left at the default 0 to
                // 100. Reaching 100 is the only place besides the failure texts that enables the
                // inputs and Close again.
                if (e.UserState.Equals("Network Halt Successful"))
                {
                }
                else
                {
                    _uiProgressBar.Visible = true;
                    _uiProgressBar.Value = e.ProgressPercentage;

                    if (_uiProgressBar.Value == 100)
                    {
                        _uiCloseButton.Enabled = true;
                        _uiStartButton.Enabled = true;
                        _uiFileSelectButton.Enabled = true;
                        _uiAddDeviceButton.Enabled = true;
                        _uiFixedUpdateAddress.Enabled = true;
                        _uiFilePath.Enabled = true;
                        _uiDeviceListView.Enabled = true;
                        _uiDeviceTypeCombo.Enabled = true;
                        _uiSelectAllButton.Enabled = true;
                        this.Enabled = true;
                    }

                }
            }


        }

        /// <summary>
        /// Matches each entry to its row by the address Key set in AddListViewItem and writes its
        /// Message into the Message sub-item column created in InitializeComponent.
        /// </summary>
        private void UpdateList(DeviceUpdateItemInfo[] deviceInfo)
        {
            foreach (DeviceUpdateItemInfo _thisInfo in deviceInfo)
            {
                // Any exception for one entry is caught and ignored, so the remaining entries are
                // still written.
                try
                {
                    int _thisIndex = this._uiDeviceListView.Items.IndexOf(_thisInfo.Address.Key.ToString());
                    Infragistics.Win.UltraWinListView.UltraListViewItem thisItem = this._uiDeviceListView.Items[_thisIndex];
                    thisItem.SubItems["Message"].Value = _thisInfo.Message;
    
                }
                catch
                {
                }         
            }
            _uiDeviceListView.Refresh();
        }

        private void _uiSelectAllButton_Click(object sender, EventArgs e)
        {
            foreach (Infragistics.Win.UltraWinListView.UltraListViewItem _thisItem in _uiDeviceListView.Items)
            {
                // Checks every row currently in the list; rows can be unchecked again one by one
                // afterwards.
                _thisItem.CheckState = System.Windows.Forms.CheckState.Checked;
            }
        }

        private void _uiDeviceTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list is rebuilt on every type change, so typed addresses and check marks are
            // dropped.
            _uiDeviceListView.Items.Clear();
            List<DeviceUnit> targetList=null;
            switch (this._uiDeviceTypeCombo.SelectedIndex)
            {
                // Case numbers follow the combo item order set in InitializeComponent. The same
                // mapping appears in _uiAddDeviceButton_Click and, for the first three, in
                // DeviceUnitService_DeviceAdded.
                case 0:     // Indoor "IndoorUnit"         
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.Indoor);
                    break;
                case 1:     // OutdoorUnit
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.Outdoor);
                    break;
                case 2:     // MCU
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.MCU);
                    break;
                case 3:     // Onoff "OnoffController"               
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.OnoffController);
                    break;
                case 4:     // PIM
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.PIM);
                    break;
                case 5:     // SIM
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.SIM);
                    break;
                case 6:     //Peak               
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.Peak);
                    break;
                case 7:     // PowerDivider
                    targetList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.PowerDivider);
                    break;
                
            }

            foreach (DeviceUnit thisDevice in targetList)
            {
                AddListViewItem(thisDevice, false, false);
            }
        }

        private void DeviceUpdateView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This also covers the title-bar close box, which stays usable while the Close button
            // is disabled.
            if (_uiCloseButton.Enabled == false)
            {
                MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGDeviceUpdating"), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Once closed, the dialog stops listening to the shared services.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // their target and method match.
            ServiceManager.DeviceUpdateService.ProgressChanged -= new ProgressChangedEventHandler(DeviceUpdateService_ProgressChanged);
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The combo item order fixes the index-to-class mapping used by the handlers, and the
        /// sub-item column key Message is the one UpdateList writes to.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn ultraListViewSubItemColumn1 = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("Message");
            this._uiFileSelectButton = new System.Windows.Forms.Button();
            this._uiOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._uiFilePath = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._uiProgressBar = new System.Windows.Forms.ProgressBar();
            this._uiMessageLabel = new System.Windows.Forms.Label();
            this._uiStartButton = new System.Windows.Forms.Button();
            this._uiCloseButton = new System.Windows.Forms.Button();
            this._uiFixedUpdateAddress = new System.Windows.Forms.TextBox();
            this._uiFixedUpdateLabel = new System.Windows.Forms.Label();
            this._uiFixedUpdateLabelDesc = new System.Windows.Forms.Label();
            this._uiAddDeviceButton = new System.Windows.Forms.Button();
            this._uiDeviceListView = new Infragistics.Win.UltraWinListView.UltraListView();
            this._uiDeviceTypeCombo = new System.Windows.Forms.ComboBox();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this._uiSelectAllButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._uiDeviceListView)).BeginInit();
            this.SuspendLayout();
            // 
            // _uiFileSelectButton
            // 
            this._uiFileSelectButton.Location = new System.Drawing.Point(572, 434);
            this._uiFileSelectButton.Name = "_uiFileSelectButton";
            this._uiFileSelectButton.Size = new System.Drawing.Size(52, 21);
            this._uiFileSelectButton.TabIndex = 1;
            this._uiFileSelectButton.Text = "...";
            this._uiFileSelectButton.UseVisualStyleBackColor = true;
            this._uiFileSelectButton.Click += new System.EventHandler(this._uiFileSelectButton_Click);
            // 
            // _uiOpenFileDialog
            // 
            this._uiOpenFileDialog.FileName = "펌웨어 파일";
            this._uiOpenFileDialog.Filter = "HEX File|*.hex";
            // 
            // _uiFilePath
            // 
            this._uiFilePath.Location = new System.Drawing.Point(183, 436);
            this._uiFilePath.Name = "_uiFilePath";
            this._uiFilePath.Size = new System.Drawing.Size(381, 21);
            this._uiFilePath.TabIndex = 2;
            this._uiFilePath.TextChanged += new System.EventHandler(this._uiFilePath_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(49, 438);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(109, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "업데이트 파일 경로";
            // 
            // _uiProgressBar
            // 
            this._uiProgressBar.Location = new System.Drawing.Point(52, 508);
            this._uiProgressBar.Name = "_uiProgressBar";
            this._uiProgressBar.Size = new System.Drawing.Size(572, 21);
            this._uiProgressBar.Step = 1;
            this._uiProgressBar.TabIndex = 5;
            this._uiProgressBar.Visible = false;
            // 
            // _uiMessageLabel
            // 
            this._uiMessageLabel.AutoSize = true;
            this._uiMessageLabel.Location = new System.Drawing.Point(50, 475);
            this._uiMessageLabel.Name = "_uiMessageLabel";
            this._uiMessageLabel.Size = new System.Drawing.Size(100, 12);
            this._uiMessageLabel.TabIndex = 7;
            this._uiMessageLabel.Text = "[Message Area]";
            // 
            // _uiStartButton
            // 
            this._uiStartButton.Location = new System.Drawing.Point(471, 461);
            this._uiStartButton.Name = "_uiStartButton";
            this._uiStartButton.Size = new System.Drawing.Size(153, 42);
            this._uiStartButton.TabIndex = 8;
            this._uiStartButton.Text = "시작";
            this._uiStartButton.UseVisualStyleBackColor = true;
            this._uiStartButton.Click += new System.EventHandler(this._uiStartButton_Click);
            // 
            // _uiCloseButton
            // 
            this._uiCloseButton.Location = new System.Drawing.Point(471, 564);
            this._uiCloseButton.Name = "_uiCloseButton";
            this._uiCloseButton.Size = new System.Drawing.Size(153, 42);
            this._uiCloseButton.TabIndex = 10;
            this._uiCloseButton.Text = "닫기";
            this._uiCloseButton.UseVisualStyleBackColor = true;
            this._uiCloseButton.Click += new System.EventHandler(this._uiCloseButton_Click);
            // 
            // _uiFixedUpdateAddress
            // 
            this._uiFixedUpdateAddress.Location = new System.Drawing.Point(183, 342);
            this._uiFixedUpdateAddress.Name = "_uiFixedUpdateAddress";
            this._uiFixedUpdateAddress.Size = new System.Drawing.Size(97, 21);
            this._uiFixedUpdateAddress.TabIndex = 12;
            // 
            // _uiFixedUpdateLabel
            // 
            this._uiFixedUpdateLabel.AutoSize = true;
            this._uiFixedUpdateLabel.Location = new System.Drawing.Point(36, 345);
            this._uiFixedUpdateLabel.Name = "_uiFixedUpdateLabel";
            this._uiFixedUpdateLabel.Size = new System.Drawing.Size(85, 12);
            this._uiFixedUpdateLabel.TabIndex = 13;
            this._uiFixedUpdateLabel.Text = "수동 입력 주소";
            // 
            // _uiFixedUpdateLabelDesc
            // 
            this._uiFixedUpdateLabelDesc.AutoSize = true;
            this._uiFixedUpdateLabelDesc.Location = new System.Drawing.Point(285, 345);
            this._uiFixedUpdateLabelDesc.Name = "_uiFixedUpdateLabelDesc";
            this._uiFixedUpdateLabelDesc.Size = new System.Drawing.Size(117, 12);
            this._uiFixedUpdateLabelDesc.TabIndex = 14;
            this._uiFixedUpdateLabelDesc.Text = "00.00.00 형태로 입력";
            // 
            // _uiAddDeviceButton
            // 
            this._uiAddDeviceButton.Location = new System.Drawing.Point(471, 332);
            this._uiAddDeviceButton.Name = "_uiAddDeviceButton";
            this._uiAddDeviceButton.Size = new System.Drawing.Size(153, 37);
            this._uiAddDeviceButton.TabIndex = 16;
            this._uiAddDeviceButton.Text = "Add Device Address";
            this._uiAddDeviceButton.UseVisualStyleBackColor = true;
            this._uiAddDeviceButton.Click += new System.EventHandler(this._uiAddDeviceButton_Click);
            // 
            // _uiDeviceListView
            // 
            this._uiDeviceListView.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
            this._uiDeviceListView.Location = new System.Drawing.Point(33, 57);
            this._uiDeviceListView.MainColumn.Sorting = Infragistics.Win.UltraWinListView.Sorting.Ascending;
            this._uiDeviceListView.MainColumn.Text = "Address";
            this._uiDeviceListView.MainColumn.Width = 100;
            this._uiDeviceListView.Name = "_uiDeviceListView";
            this._uiDeviceListView.Size = new System.Drawing.Size(584, 218);
            ultraListViewSubItemColumn1.Key = "Message";
            ultraListViewSubItemColumn1.Text = "Message";
            ultraListViewSubItemColumn1.Width = 500;
            this._uiDeviceListView.SubItemColumns.AddRange(new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn[] {
            ultraListViewSubItemColumn1});
            this._uiDeviceListView.TabIndex = 17;
            this._uiDeviceListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this._uiDeviceListView.ViewSettingsDetails.AllowColumnMoving = false;
            this._uiDeviceListView.ViewSettingsDetails.AllowColumnSorting = false;
            this._uiDeviceListView.ViewSettingsDetails.CheckBoxStyle = Infragistics.Win.UltraWinListView.CheckBoxStyle.CheckBox;
            this._uiDeviceListView.ViewSettingsDetails.ColumnAutoSizeMode = Infragistics.Win.UltraWinListView.ColumnAutoSizeMode.Header;
            this._uiDeviceListView.ViewSettingsDetails.ColumnHeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            this._uiDeviceListView.ViewSettingsDetails.ColumnsShowSortIndicators = false;
            // 
            // _uiDeviceTypeCombo
            // 
            this._uiDeviceTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._uiDeviceTypeCombo.FormattingEnabled = true;
            this._uiDeviceTypeCombo.Items.AddRange(new object[] {
            "Indoor Unit",
            "Outdoor Unit",
            "MCU",
            "OnOff Controller",
            "PIM",
            "SIM",
            "Peak",
            "Power Divider"});
            this._uiDeviceTypeCombo.Location = new System.Drawing.Point(247, 33);
            this._uiDeviceTypeCombo.Name = "_uiDeviceTypeCombo";
            this._uiDeviceTypeCombo.Size = new System.Drawing.Size(213, 20);
            this._uiDeviceTypeCombo.TabIndex = 37;
            this._uiDeviceTypeCombo.SelectedIndexChanged += new System.EventHandler(this._uiDeviceTypeCombo_SelectedIndexChanged);
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ultraLabel1.Location = new System.Drawing.Point(33, 36);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(218, 16);
            this.ultraLabel1.TabIndex = 36;
            this.ultraLabel1.Text = "Selected Device Type";
            // 
            // _uiSelectAllButton
            // 
            this._uiSelectAllButton.Location = new System.Drawing.Point(530, 31);
            this._uiSelectAllButton.Name = "_uiSelectAllButton";
            this._uiSelectAllButton.Size = new System.Drawing.Size(87, 21);
            this._uiSelectAllButton.TabIndex = 38;
            this._uiSelectAllButton.Text = "Select All";
            this._uiSelectAllButton.UseVisualStyleBackColor = true;
            this._uiSelectAllButton.Click += new System.EventHandler(this._uiSelectAllButton_Click);
            // 
            // DeviceUpdateView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(668, 620);
            this.Controls.Add(this._uiSelectAllButton);
            this.Controls.Add(this._uiDeviceTypeCombo);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this._uiDeviceListView);
            this.Controls.Add(this._uiAddDeviceButton);
            this.Controls.Add(this._uiFixedUpdateLabelDesc);
            this.Controls.Add(this._uiFixedUpdateLabel);
            this.Controls.Add(this._uiFixedUpdateAddress);
            this.Controls.Add(this._uiCloseButton);
            this.Controls.Add(this._uiStartButton);
            this.Controls.Add(this._uiMessageLabel);
            this.Controls.Add(this._uiProgressBar);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._uiFilePath);
            this.Controls.Add(this._uiFileSelectButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceUpdateView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Device Firmware Update";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceUpdateView_FormClosing);
            this.Load += new System.EventHandler(this.DeviceUpdateView_Load);
            ((System.ComponentModel.ISupportInitialize)(this._uiDeviceListView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
