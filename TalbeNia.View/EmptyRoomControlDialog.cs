/*
 * Shows a dialog that lists indoor units with checkboxes and sends one control packet per checked
 * unit. Each packet either switches the feature off or switches it on with a packed mode,
 * fan-speed and set-temperature value. The list is filled at construction from the device service
 * and kept current through two subscriptions: DeviceAdded adds rows for new indoor units, and each
 * unit's EntityUpdated rewrites the matching cell. Rows are matched by address and cells by column
 * Name, which holds the data entity ID. Apply validates the inputs through CheckWriteCondition
 * before sending, and closing the form removes the subscriptions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

using TalbeNia.Communicator.NASA;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace TalbeNia.View
{
    public class EmptyRoomControlDialog : Form
    {
        /// <summary>
        /// Set once in Initialize from the configured temperature unit; it picks both the allowed
        /// set-temperature range in CheckWriteCondition and whether SendApplyWork converts the
        /// typed value from Fahrenheit before packing it.
        /// </summary>
        private bool _isCelsius;
        private ListView _uiDeviceListView;
        private Button _uiCloseButton;
        public Button _uiApplyButton;
        private RadioButton _uiRadioUsed;
        private RadioButton _uiRadioUnused;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private ComboBox _uiOperationComboBox;
        private Label _uiOperationLabel;
        private GroupBox groupBox3;
        private ComboBox _uiFanSpeedComboBox;
        private GroupBox groupBox4;
        private TextBox _uiTempTextBox;
        private Label _uiSetTempLabel;
        private Label _uiEmptyRoomControlLabel;
        private Label _uiFanSpeedLabel;
        private CheckBox _checkBox_SelectAll;
        /// <summary>
        /// Every indoor unit this dialog has subscribed to, keyed by Address.Key; OnFormClosed
        /// walks it to unsubscribe, and DeviceUnitService_DeviceAdded uses it to skip units already
        /// known.
        /// </summary>
        Dictionary<int, DeviceUnit> _foundIndoorUnits = new Dictionary<int, DeviceUnit>();

        private bool _deviceUnitUpdateWhenAdd = true; // 디바이스가 발견되자 마자 uilistview에 추가할껀지 이니면 전체 검색을 마치고 추가할건지를 나타내는 변수
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent has to run first because Initialize writes to the controls it
        /// creates.
        /// </summary>
        public EmptyRoomControlDialog()
        {
            InitializeComponent();
            Initialize();
        }

        void Initialize()
        {
            // Columns must exist before any row is built, because UpdateListViewItem creates one
            // subitem per named column; with no columns a row would get no cells to fill.
            SetupIndoorListView();

            List<DeviceUnit> devices = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.Indoor);
            foreach (DeviceUnit device in devices)
            {
                // Dictionary.Add throws ArgumentException if two found units share the same Key.
                _foundIndoorUnits.Add(device.Address.Key, device);
                device.EntityUpdated += new EventHandler<DataEntityEventArgs>(DeviceEntityUpdated);
                UpdateListViewItem(device, "", 0);
            }
            // Subscribed after the initial units are listed, so units reported from now on go
            // through DeviceUnitService_DeviceAdded and its duplicate check.
            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);

            if (ServiceManager.ConfigService.CurrentMetric.Temperature == MeasureType.temperatureC)
                _isCelsius = true;
            else
                _isCelsius = false;

            //language Setting
			Text = LocalText.GetInstance().GetAppText("EmptyRoomControl");
			_uiEmptyRoomControlLabel.Text = LocalText.GetInstance().GetDomainText("EmptyRoomControl_EmptyRoomControlLabel");
			_uiApplyButton.Text = LocalText.GetInstance().GetAppText("MenuGraph_YAxis_Apply");
			_uiOperationLabel.Text = LocalText.GetInstance().GetDomainText("Idiom_OpMode");
			_uiFanSpeedLabel.Text = LocalText.GetInstance().GetDomainText("Indoor_FanSpeed");
			_uiSetTempLabel.Text = LocalText.GetInstance().GetDomainText("Indoor_SetTemp");
			_uiCloseButton.Text = LocalText.GetInstance().GetAppText("Idiom_Close");
			_uiRadioUsed.Text = LocalText.GetInstance().GetDomainText("EmptyRoomControl_Used");
			_uiRadioUnused.Text = LocalText.GetInstance().GetDomainText("EmptyRoomControl_Unused");

			// The item order fixes SelectedIndex: 0 Auto, 1 Cool, 2 Dry, 3 Fan, 4 Heat.
			// SendApplyWork sends that index as the mode, and CheckWriteCondition treats index 4
			// as Heat, so reordering these breaks both.
			_uiOperationComboBox.Items.AddRange(new object[] {
			LocalText.GetInstance().GetDomainText("Idiom_OpAuto"),
            LocalText.GetInstance().GetDomainText("Idiom_OpCool"),
			LocalText.GetInstance().GetDomainText("Idiom_OpDry"),
			LocalText.GetInstance().GetDomainText("Idiom_OpFan"),
			LocalText.GetInstance().GetDomainText("Idiom_OpHeat")});

			// Index order here (Auto, Low, Mid, High) is what SendApplyWork turns into 0, 256, 512
			// and 768.
			_uiFanSpeedComboBox.Items.AddRange(new object[] {
            LocalText.GetInstance().GetDomainText("Idiom_FanAuto"),
            LocalText.GetInstance().GetDomainText("Idiom_FanLow"),
            LocalText.GetInstance().GetDomainText("Idiom_FanMid"),
            LocalText.GetInstance().GetDomainText("Idiom_FanHigh")});

            Icon = TalbeNia.View.Properties.Resources.IndoorOptionIcon;
		}

        void DeviceEntityUpdated(object sender, DataEntityEventArgs e)
        {
            // Rows are found by their displayed address text rather than by Tag, so this
            // formatting must produce exactly the same text as the one in UpdateListViewItem.
            DeviceUnit device = sender as DeviceUnit;
            foreach (ListViewItem item in _uiDeviceListView.Items)
            {
                String addressText = device.Address.ToString();
                String setAddressHex = addressText.Substring(addressText.LastIndexOf(".") + 1, 2);
                String channelHex = addressText.Substring(addressText.IndexOf(".") + 1, 2);
                // Keeps the first three characters, then the two hex digits after the first dot
                // and the two after the last dot, each rewritten as two-digit decimal; hex 0A
                // becomes 10 and 1F becomes 31.
                addressText = addressText.Substring(0, 3) + ConvertToDecimal(channelHex) + "." + ConvertToDecimal(setAddressHex);
                
                if (item.Text == addressText)
                {
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                    {
                        // Subitem names are the column protocol IDs set in SetupIndoorListView, so
                        // only a cell whose column names this entity's ID is changed.
                        if (subItem.Name == e.DataEntity.ID)
                        {
                            subItem.Text = e.DataEntity.TextValue;
                        }
                    }
                }
            }
        }
        
        // 리스트 뷰 업데이트
        void UpdateListViewItem(DeviceUnit device, String message, int progress)
        {
            ListViewItem targetItem = null;
            
            //listview에 이미 추가된 item을 찾는 부분
            foreach (ListViewItem item in _uiDeviceListView.Items)
            {
                // Existing rows are matched by the NAddress stored in Tag, so a unit reported
                // again refreshes its row instead of adding a second one.
                if ((item.Tag as NAddress).Key == device.Address.Key)
                {
                    targetItem = item;
                }
            }

            //Listview에 item이 추가되지 않았을떄 추가해줌
            if (targetItem == null)
            {
                targetItem = new ListViewItem();
                String addressText = device.Address.ToString();
                String setAddressHex = addressText.Substring(addressText.LastIndexOf(".") + 1, 2);
                String channelHex = addressText.Substring(addressText.IndexOf(".") + 1, 2);
                addressText = addressText.Substring(0, 3) + ConvertToDecimal(channelHex) + "." + ConvertToDecimal(setAddressHex);  
                targetItem.Text = addressText;
                
                targetItem.Tag = device.Address;

                foreach (ColumnHeader c in _uiDeviceListView.Columns)
                {
                    // The address column has an empty Name and is shown as the item's own Text, so
                    // it gets no subitem.
                    if (c.Name != "")
                    {
                        ListViewItem.ListViewSubItem subitem = new ListViewItem.ListViewSubItem();
                        subitem.Name = c.Name;
                        targetItem.SubItems.Add(subitem);
                    }
                }

                _uiDeviceListView.Items.Add(targetItem);
            }

            //Listview에 item의 내용을 리스트에 추가해주는 부분
            foreach (ListViewItem.ListViewSubItem subItem in targetItem.SubItems)
            {
                // Cells whose ID the unit does not yet have stay blank until DeviceEntityUpdated
                // fills them.
                if (device.DataEntities.ContainsKey(subItem.Name))
                {
                    subItem.Text = device.DataEntities[subItem.Name].TextValue;
                }
            }
            
            _uiDeviceListView.Refresh();
        }

        String ConvertToDecimal(String addr)
        {
            // Parses two hex digits and pads to two decimal digits: "05" gives "05", "1F" gives
            // "31". Non-hex input makes Int32.Parse throw FormatException.
            return Int32.Parse(addr, NumberStyles.HexNumber).ToString("D2");
        }

        void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            // Only indoor units are listed, and a unit already in _foundIndoorUnits is ignored so
            // it is not subscribed twice.
            if (e.Device.Address.Class == NAddress.AddressClass.Indoor)
            {
                if (_foundIndoorUnits.ContainsKey(e.Device.Address.Key) == false)
                {
                    _foundIndoorUnits.Add(e.Device.Address.Key, e.Device);

                    e.Device.EntityUpdated += new EventHandler<DataEntityEventArgs>(DeviceEntityUpdated);
                    if (_deviceUnitUpdateWhenAdd)
                    {
                        UpdateListViewItem(e.Device, "", 0);
                    }
                }
            }
        }

        public void SetupIndoorListView()
        {
            // Only rows are cleared; the column headers below are appended to whatever columns
            // exist.
            _uiDeviceListView.Items.Clear();

            // The first argument becomes the column Name and is the data entity ID used to fill
            // that column; the empty one marks the address column.
            IndoorListViewCreateInsertColumnHeader("", LocalText.GetInstance().GetDomainText("Idiom_Address"), 80);
            IndoorListViewCreateInsertColumnHeader("ENUM_IN_EMPTY_ROOM_CONTROL_USED", LocalText.GetInstance().GetDomainText("EmptyRoomControl_EmptyRoomControlLabel"), 110);
            IndoorListViewCreateInsertColumnHeader("Enum_in_Empty_Room_Operation_Mode", LocalText.GetInstance().GetDomainText("Idiom_OpMode"), 90);
            IndoorListViewCreateInsertColumnHeader("Enum_in_Empty_Room_Fan_Mode", LocalText.GetInstance().GetDomainText("Indoor_FanSpeed"), 90);
            IndoorListViewCreateInsertColumnHeader("VAR_in_Empty_Room_Set_Temp", LocalText.GetInstance().GetDomainText("Indoor_SetTemp"), 90);
        }

        private void IndoorListViewCreateInsertColumnHeader(String protocolID, String title, Int32 width)
        {
            ColumnHeader column = new ColumnHeader();
            column.TextAlign = HorizontalAlignment.Center;
            column.Name = protocolID;
            column.Text = title;
            column.Width = width;
            _uiDeviceListView.Columns.Add(column);
        }

        public void ShowWarningMessageBox(String title, String contents)
        {
            MessageBox.Show(contents, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        
        bool HasSelectedIndoor()
        {
            // True as soon as any row is checked; the loop still visits every row.
            bool bselected = false;
            foreach (ListViewItem item in _uiDeviceListView.Items)
            {
                if (item.Checked)
                {
                    bselected = true;
                }
            }
            return bselected;
        }

        private void _uiApplyButton_Click(object sender, EventArgs e)
        {
            // Validation runs once for the whole selection, so every checked unit receives the
            // same settings.
            if (!CheckWriteCondition()) return;

            foreach (ListViewItem item in _uiDeviceListView.Items)
            {
                if (!item.Checked) continue;
                // Each unit is sent separately, so a failure shows its own message and the loop
                // continues with the next checked unit.
                SendApplyWork((NAddress)item.Tag);
            }
        }
        
        void SendApplyWork(NAddress nAddress)
        {
        	Int32 uiOperationMode = 0;
        	Int32 uiFanSpeed = 0;
            Int32 iFinalSettingData_temp;
            Int32 iFinalSettingData;
        	double uiSetTemp;
            NPacket packet = null;
            NPacket disablePacket = null;
            CrpResult ret = null;
            CrpResult disableResult = null;

            if (!_uiRadioUsed.Checked)
            {
                // Unused sends just this message with value 0; the enabled branch sends the same
                // ID with 1.
                disablePacket = NPacket.Create(nAddress, NPacketType.OperationControl, NDataType.SingleVariable, 0x40BD, 0);
                
                disableResult = ServiceManager.CommunicationService.NSend(disablePacket);
                if (disableResult.State != CrpState.Success)
                {
                    MessageBox.Show("Command Failed");
                    return;
                }
            }
            else
            {
                // SelectedIndex is -1 only when nothing is chosen, which CheckWriteCondition
                // rejects when Used is checked, so the mode normally equals the combo index.
                switch (_uiOperationComboBox.SelectedIndex)
                {
                    case 0: uiOperationMode = 0;
                        break;
                    case 1: uiOperationMode = 1;
                        break;
                    case 2: uiOperationMode = 2;
                        break;
                    case 3: uiOperationMode = 3;
                        break;
                    case 4: uiOperationMode = 4;
                        break;
                }
                // The fan choice goes into bits 8 and up: index times 256.
                switch (_uiFanSpeedComboBox.SelectedIndex)
                {
                    case 0: uiFanSpeed = 0;
                        break;
                    case 1: uiFanSpeed = 256;
                        break;
                    case 2: uiFanSpeed = 512;
                        break;
                    case 3: uiFanSpeed = 768;
                        break;
                }

                // The KeyPress handler admits only digits, so the text is normally a whole number
                // of at most three digits.
                uiSetTemp = Convert.ToDouble(_uiTempTextBox.Text);
                if (!_isCelsius)
                {
                    double setTempCelsius = Metric.Convert(MeasureType.temperatureF, MeasureType.temperatureC, uiSetTemp);
                    // Whatever Celsius value Metric.Convert returns is scaled by ten, rounded by
                    // Convert.ToInt32 to the nearest integer (ties to even) and shifted into the
                    // upper 16 bits.
                    iFinalSettingData_temp = Convert.ToInt32(setTempCelsius * 10) << 16;
                }
                else
                {
                    iFinalSettingData_temp = Convert.ToInt32(uiSetTemp * 10) << 16;
                }

                // Mode, fan and temperature occupy separate bit ranges, so adding them packs them.
                // Example: Cool (1), Mid (512), 24 °C gives 240 << 16 = 15728640, total 15729153.
                iFinalSettingData = uiOperationMode + uiFanSpeed + iFinalSettingData_temp;

                packet = NPacket.Create(nAddress, NPacketType.OperationControl, NDataType.SingleVariable, 0x4418, iFinalSettingData);
                // Inserting at index 0 puts the value-1 message ahead of the settings, so one
                // packet carries both.
                packet.MessageSetList.Insert(0, new NMessageSet(0x40BD, 1));

                ret = ServiceManager.CommunicationService.NSend(packet);
                if (ret.State != CrpState.Success)
                {
                    MessageBox.Show("Command Failed");
                }
            }
        }

        bool CheckWriteCondition()
        {
            if (!HasSelectedIndoor())
            {
                ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("DlgIndoorOption_MsgSelectIndoorUnit"));
                return false;
            }

            if (this._uiRadioUsed.Checked)
            {
                // Both combos are DropDownList, so empty Text means no item has been chosen.
                if (this._uiOperationComboBox.Text == "")
                {
                    ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_Operation_Warning"));
                    return false;
                }
                if (this._uiFanSpeedComboBox.Text == "")
                {
                    ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_Fanspeed_Warning"));
                    return false;
                }
                if (this._uiTempTextBox.Text == "")
                {
                    ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_SetTemp_Warning"));
                    return false;
                }
                double setTemp = Convert.ToDouble(this._uiTempTextBox.Text);
                // Heat allows a lower minimum: 16–30 °C or 61–86 °F, against 18–30 °C or 65–86 °F
                // for the other modes. Example: 17 °C passes for Heat but fails for Cool.
                if (_isCelsius)  //Celsius
                {
                    if (_uiOperationComboBox.SelectedIndex == 4) // Heat
                    {
                        if (16 > setTemp || 30 < setTemp)
                        {
                            ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_SetTemp_C"));
                            return false;
                        }
                    }
                    else
                    {
                        if (18 > setTemp || 30 < setTemp)
                        {
                            ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_SetTemp_C"));
                            return false;
                        }
                    }
                }
                else
                {
                    if (_uiOperationComboBox.SelectedIndex == 4)  // Heat 
                    {
                        if (61 > setTemp || 86 < setTemp)
                        {
                            ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_SetTemp_F"));
                            return false;
                        }
                    }
                    else                                        // Cool, Fan, Dry, Auto
                    {
                        if (65 > setTemp || 86 < setTemp)
                        {
                            ShowWarningMessageBox(LocalText.GetInstance().GetAppText("Idiom_Warning"), LocalText.GetInstance().GetAppText("EmptyRoomControl_SetTemp_F"));
                            return false;
                        }
                    }
                }
            }
            // When Unused is checked, only the selection is checked, since that path sends no
            // settings.
            return true;
        }

        private void _uiCloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void _checkBox_SelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (_checkBox_SelectAll.Checked == true)
            {
                foreach (ListViewItem item in this._uiDeviceListView.Items)
                {
                    item.Checked = true;
                }
            }
            else
            {
                foreach (ListViewItem item in this._uiDeviceListView.Items)
                {
                    item.Checked = false;
                }
            }
        }

        private void _uiTempTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBoxBase txt = sender as TextBox;

            // Backspace is always allowed; any other key is dropped unless it is a digit and the
            // text has fewer than three characters.
            if (e.KeyChar != Convert.ToChar(Keys.Back))
            {
                if (char.IsDigit(e.KeyChar) == false || txt.Text.Length >= 3)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Both radio handlers fire when the choice flips, so the three settings groups follow
        /// whichever button is now checked.
        /// </summary>
        private void _uiRadioUnused_CheckedChanged(object sender, EventArgs e)
        {
            this.groupBox2.Enabled = false;
            this.groupBox3.Enabled = false;
            this.groupBox4.Enabled = false;
        }

        private void _uiRadioUsed_CheckedChanged(object sender, EventArgs e)
        {
            this.groupBox2.Enabled = true;
            this.groupBox3.Enabled = true;
            this.groupBox4.Enabled = true;
        }

        /// <summary>
        /// Once closed, the dialog stops listening for new units and for their values.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal; leaving them attached would keep service events calling into a
            // closed form.
            ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
            foreach (DeviceUnit device in _foundIndoorUnits.Values)
                device.EntityUpdated -= new EventHandler<DataEntityEventArgs>(DeviceEntityUpdated);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Releases the designer component container, then the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires their events. The Used radio starts checked, so the
        /// settings groups start enabled, and the list sorts rows by their address text.
        /// </summary>
        private void InitializeComponent()
        {
            this._uiDeviceListView = new ListView();
            this._uiCloseButton = new Button();
            this._uiApplyButton = new Button();
            this._uiRadioUsed = new RadioButton();
            this._uiRadioUnused = new RadioButton();
            this.groupBox1 = new GroupBox();
            this._uiEmptyRoomControlLabel = new Label();
            this.groupBox2 = new GroupBox();
            this._uiOperationComboBox = new ComboBox();
            this._uiOperationLabel = new Label();
            this.groupBox3 = new GroupBox();
            this._uiFanSpeedComboBox = new ComboBox();
            this._uiFanSpeedLabel = new Label();
            this.groupBox4 = new GroupBox();
            this._uiTempTextBox = new TextBox();
            this._uiSetTempLabel = new Label();
            this._checkBox_SelectAll = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiDeviceListView
            // 
            this._uiDeviceListView.AutoArrange = false;
            this._uiDeviceListView.CheckBoxes = true;
            this._uiDeviceListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this._uiDeviceListView.Location = new Point(12, 40);
            this._uiDeviceListView.Name = "_uiDeviceListView";
            this._uiDeviceListView.Size = new Size(447, 208);
            this._uiDeviceListView.Sorting = SortOrder.Ascending;
            this._uiDeviceListView.TabIndex = 8;
            this._uiDeviceListView.UseCompatibleStateImageBehavior = false;
            this._uiDeviceListView.View = System.Windows.Forms.View.Details;
            // 
            // _uiCloseButton
            // 
            this._uiCloseButton.Location = new Point(344, 563);
            this._uiCloseButton.Name = "_uiCloseButton";
            this._uiCloseButton.Size = new Size(115, 40);
            this._uiCloseButton.TabIndex = 6;
            this._uiCloseButton.Text = "Close";
            this._uiCloseButton.UseVisualStyleBackColor = true;
            this._uiCloseButton.Click += new EventHandler(this._uiCloseButton_Click);
            // 
            // _uiApplyButton
            // 
            this._uiApplyButton.Location = new Point(201, 563);
            this._uiApplyButton.Name = "_uiApplyButton";
            this._uiApplyButton.Size = new Size(115, 40);
            this._uiApplyButton.TabIndex = 5;
            this._uiApplyButton.Text = "Apply";
            this._uiApplyButton.UseVisualStyleBackColor = true;
            this._uiApplyButton.Click += new EventHandler(this._uiApplyButton_Click);
            // 
            // _uiRadioUsed
            // 
            this._uiRadioUsed.AutoSize = true;
            this._uiRadioUsed.Checked = true;
            this._uiRadioUsed.Location = new Point(198, 25);
            this._uiRadioUsed.Name = "_uiRadioUsed";
            this._uiRadioUsed.Size = new Size(62, 16);
            this._uiRadioUsed.TabIndex = 1;
            this._uiRadioUsed.TabStop = true;
            this._uiRadioUsed.Tag = "1";
            this._uiRadioUsed.Text = "Enable";
            this._uiRadioUsed.UseVisualStyleBackColor = true;
            this._uiRadioUsed.CheckedChanged += new EventHandler(this._uiRadioUsed_CheckedChanged);
            // 
            // _uiRadioUnused
            // 
            this._uiRadioUnused.AutoSize = true;
            this._uiRadioUnused.Location = new Point(307, 25);
            this._uiRadioUnused.Name = "_uiRadioUnused";
            this._uiRadioUnused.Size = new Size(65, 16);
            this._uiRadioUnused.TabIndex = 42;
            this._uiRadioUnused.Tag = "0";
            this._uiRadioUnused.Text = "Disable";
            this._uiRadioUnused.UseVisualStyleBackColor = true;
            this._uiRadioUnused.CheckedChanged += new EventHandler(this._uiRadioUnused_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._uiEmptyRoomControlLabel);
            this.groupBox1.Controls.Add(this._uiRadioUnused);
            this.groupBox1.Controls.Add(this._uiRadioUsed);
            this.groupBox1.Location = new Point(16, 272);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(434, 54);
            this.groupBox1.TabIndex = 43;
            this.groupBox1.TabStop = false;
            // 
            // _uiEmptyRoomControlLabel
            // 
            this._uiEmptyRoomControlLabel.AutoSize = true;
            this._uiEmptyRoomControlLabel.Location = new Point(22, 25);
            this._uiEmptyRoomControlLabel.Name = "_uiEmptyRoomControlLabel";
            this._uiEmptyRoomControlLabel.Size = new Size(109, 12);
            this._uiEmptyRoomControlLabel.TabIndex = 43;
            this._uiEmptyRoomControlLabel.Text = "공실제어 사용 설정";
            this._uiEmptyRoomControlLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._uiOperationComboBox);
            this.groupBox2.Controls.Add(this._uiOperationLabel);
            this.groupBox2.Location = new Point(16, 344);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(434, 54);
            this.groupBox2.TabIndex = 44;
            this.groupBox2.TabStop = false;
            // 
            // _uiOperationComboBox
            // 
            this._uiOperationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._uiOperationComboBox.Font = new Font("Arial Narrow", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this._uiOperationComboBox.FormattingEnabled = true;
            this._uiOperationComboBox.Location = new Point(189, 16);
            this._uiOperationComboBox.Name = "_uiOperationComboBox";
            this._uiOperationComboBox.Size = new Size(189, 28);
            this._uiOperationComboBox.TabIndex = 2;
            // 
            // _uiOperationLabel
            // 
            this._uiOperationLabel.AutoSize = true;
            this._uiOperationLabel.Location = new Point(22, 26);
            this._uiOperationLabel.Name = "_uiOperationLabel";
            this._uiOperationLabel.Size = new Size(57, 12);
            this._uiOperationLabel.TabIndex = 0;
            this._uiOperationLabel.Text = "운전 모드";
            this._uiOperationLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._uiFanSpeedComboBox);
            this.groupBox3.Controls.Add(this._uiFanSpeedLabel);
            this.groupBox3.Location = new Point(16, 414);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(434, 54);
            this.groupBox3.TabIndex = 44;
            this.groupBox3.TabStop = false;
            // 
            // _uiFanSpeedComboBox
            // 
            this._uiFanSpeedComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._uiFanSpeedComboBox.Font = new Font("Arial Narrow", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this._uiFanSpeedComboBox.FormattingEnabled = true;
            this._uiFanSpeedComboBox.Location = new Point(189, 16);
            this._uiFanSpeedComboBox.Name = "_uiFanSpeedComboBox";
            this._uiFanSpeedComboBox.Size = new Size(189, 28);
            this._uiFanSpeedComboBox.TabIndex = 3;
            // 
            // _uiFanSpeedLabel
            // 
            this._uiFanSpeedLabel.AutoSize = true;
            this._uiFanSpeedLabel.Location = new Point(22, 26);
            this._uiFanSpeedLabel.Name = "_uiFanSpeedLabel";
            this._uiFanSpeedLabel.Size = new Size(57, 12);
            this._uiFanSpeedLabel.TabIndex = 0;
            this._uiFanSpeedLabel.Text = "풍량 설정";
            this._uiFanSpeedLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this._uiTempTextBox);
            this.groupBox4.Controls.Add(this._uiSetTempLabel);
            this.groupBox4.Location = new Point(16, 485);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(434, 54);
            this.groupBox4.TabIndex = 44;
            this.groupBox4.TabStop = false;
            // 
            // _uiTempTextBox
            // 
            this._uiTempTextBox.Font = new Font("Gulim", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(129)));
            this._uiTempTextBox.Location = new Point(189, 16);
            this._uiTempTextBox.Name = "_uiTempTextBox";
            this._uiTempTextBox.Size = new Size(189, 29);
            this._uiTempTextBox.TabIndex = 4;
            this._uiTempTextBox.TextAlign = HorizontalAlignment.Center;
            this._uiTempTextBox.KeyPress += new KeyPressEventHandler(this._uiTempTextBox_KeyPress);
            // 
            // _uiSetTempLabel
            // 
            this._uiSetTempLabel.AutoSize = true;
            this._uiSetTempLabel.Location = new Point(24, 27);
            this._uiSetTempLabel.Name = "_uiSetTempLabel";
            this._uiSetTempLabel.Size = new Size(57, 12);
            this._uiSetTempLabel.TabIndex = 0;
            this._uiSetTempLabel.Text = "설정 온도";
            this._uiSetTempLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // _checkBox_SelectAll
            // 
            this._checkBox_SelectAll.AutoSize = true;
            this._checkBox_SelectAll.Location = new Point(16, 15);
            this._checkBox_SelectAll.Name = "_checkBox_SelectAll";
            this._checkBox_SelectAll.Size = new Size(77, 16);
            this._checkBox_SelectAll.TabIndex = 7;
            this._checkBox_SelectAll.Text = "Select All";
            this._checkBox_SelectAll.UseVisualStyleBackColor = true;
            this._checkBox_SelectAll.CheckedChanged += new EventHandler(this._checkBox_SelectAll_CheckedChanged);
            // 
            // EmptyRoomControlDialog
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(477, 616);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._checkBox_SelectAll);
            this.Controls.Add(this._uiCloseButton);
            this.Controls.Add(this._uiApplyButton);
            this.Controls.Add(this._uiDeviceListView);
            this.Name = "EmptyRoomControlDialog";
            this.Text = "Unoccupied-Room Control";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
