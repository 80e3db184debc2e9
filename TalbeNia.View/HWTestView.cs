/*
 * Builds a hardware test dialog that sends setting packets to a chosen indoor or outdoor device
 * through the communication service. The constructor sets localized captions and sorts the devices
 * known to the device unit service into an indoor list and an outdoor list. Load broadcasts an
 * HWInfo request with value 4 and preselects the first entry in each list. All seven apply buttons
 * share one MouseClick handler, which tells them apart by reference, builds at most one packet
 * from the matching input and sends it only if one was built. Closing broadcasts the same HWInfo
 * request with value 0 before the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.Service.EEPROM;



namespace TalbeNia.View
{
    public partial class HWTestView : Form
    {
        /// <summary>
        /// Keyed by each indoor unit's address key as found in the constructor; Dictionary.Add
        /// throws if two devices report the same key, which would abort construction of the form.
        /// </summary>
        private Dictionary<int, SelectedIndoor> _foundIndoorUnits = new Dictionary<int, SelectedIndoor>();

        public HWTestView()
        {
            // Must come before the caption assignments below, because InitializeComponent creates
            // those controls and its ApplyResources calls set their Text from resources, which
            // would overwrite any caption set earlier.
            InitializeComponent();

            this.ultraLabel1.Text = LocalText.GetInstance().GetDomainText("HWTestViewSelectedIndoor");
            this.groupBox1.Text   = LocalText.GetInstance().GetDomainText("HWTestViewSwing");
            this.groupBox2.Text   = LocalText.GetInstance().GetDomainText("HWTestViewFanTest");
            this.groupBox3.Text   = LocalText.GetInstance().GetDomainText("HWTestViewDrainPump");
            this.groupBox4.Text   = LocalText.GetInstance().GetDomainText("HWTestViewVentilation");
            this.groupBox5.Text   = LocalText.GetInstance().GetDomainText("HWTestViewSPITest");
            this.groupBox6.Text   = LocalText.GetInstance().GetDomainText("HWTestViewEEVTest");
            // Uses the same caption key as groupBox6, so both EEV groups show an identical title.
            this.groupBox7.Text   = LocalText.GetInstance().GetDomainText("HWTestViewEEVTest");
            this.ultraLabel2.Text = LocalText.GetInstance().GetDomainText("HWTestViewSelectedOutdoor");

            Close.Text                   = LocalText.GetInstance().GetDomainText("UARTMSGClose");
            this._uiApplyOutdoorEEV.Text = LocalText.GetInstance().GetDomainText("HWTestViewApply");
            this._uiApplyLouver.Text     = LocalText.GetInstance().GetDomainText("HWTestViewApply");
            this._uiApplyFan.Text        = LocalText.GetInstance().GetDomainText("HWTestViewApply");
            this._uiApplyEEV.Text        = LocalText.GetInstance().GetDomainText("HWTestViewApply");
            this._uiApplyDrain.Text      = LocalText.GetInstance().GetDomainText("HWTestViewApply");
            this._uiApplyVent.Text       = LocalText.GetInstance().GetDomainText("HWTestViewApply");
            this._uiApplySPI.Text        = LocalText.GetInstance().GetDomainText("HWTestViewApply");

            // The two device lists are filled only here, so they reflect the devices known when
            // the form is created; devices of any class other than Indoor or Outdoor are skipped.
            foreach (DeviceUnit deviceUnit in ServiceManager.DeviceUnitService.Devices.Values)
            {
                // Device가 Indoor라면 Combobox에 추가
                if (deviceUnit.Address.Class == NAddress.AddressClass.Indoor)
                {
                    _foundIndoorUnits.Add(deviceUnit.Address.Key, new SelectedIndoor(deviceUnit.Address));

                    AddIndoorComboItem(deviceUnit);
                }
                else if (deviceUnit.Address.Class == NAddress.AddressClass.Outdoor)
                { 
                    // The DeviceUnit object itself is the combo item, so SelectedItem can be cast
                    // straight back to DeviceUnit when an apply button is clicked.
                    _uiOutdoorDeviceList.Items.Add(deviceUnit);
                }
            }
        }

        /// <summary>
        /// Adds the device object itself rather than a label, which the apply handler relies on
        /// when it casts SelectedItem back to DeviceUnit.
        /// </summary>
        private void AddIndoorComboItem(DeviceUnit device)
        {
            _uiDeviceListCombo.Items.Add(device);
        }

        private void task_NotifyMessageSending(object sender, NotifyMessageEventArgs e)
        {
            DialogResult result = MessageBox.Show(e.UserMessage, LocalText.GetInstance().GetAppText("Idiom_Information"), MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                e.UserChoice = UserChoiceInException.Yes;
            }
            else
            {
                e.UserChoice = UserChoiceInException.No;
            }
        }

        /// <summary>
        /// Wired to the Close button's Click event. It broadcasts a Request for the HWInfo instance
        /// with value 0, the counterpart of the value 4 request sent on Load, and then closes the
        /// form. The call is base.Close() because the Button field named Close hides Form.Close
        /// inside this class.
        /// </summary>
        private void _uiButtonCancel_Click(object sender, EventArgs e)
        {
            NPacket packet = NPacket.Create(NAddress.SetBoradCast, NPacketType.Setting, NDataType.Request, (ushort)NAddress.InstansNumber.HWInfo, 0);

            ServiceManager.CommunicationService.NSend(packet);

            base.Close();            
        }

        private int ExtractControlLevel(int data)
        {
            return data & 0xFF;
        }

        private int ExtractSettingLevel(int data)
        {
            return (data & 0xFF00) >> 8;
        }

        private int ExtractValue(int data)
        {
            return (int)((data & 0xFFFF0000) >> 16);
        }

        /// <summary>
        /// The sender is compared by reference against each apply button to pick the branch.
        /// Because the indoor selection is checked first, nothing is sent while the indoor list is
        /// empty or unselected, and this holds even for the outdoor EEV button.
        /// </summary>
        private void _uiApplyButton_MouseClick(object sender, MouseEventArgs e)
        {
            Button currentSelectedButton = sender as Button;

            DeviceUnit selectedDeviceUnit = this._uiDeviceListCombo.SelectedItem as DeviceUnit;

            if (selectedDeviceUnit == null)
            {
                return;
            }

            NPacket packet= null;

            

            // Matches the combo's displayed text against literal strings. The items come from the
            // resource file, so a localized item whose text differs from these literals matches no
            // case and leaves packet null. For example, "Left & Right" sends message 16401 with
            // value 2 to the selected indoor address.
            if (currentSelectedButton == this._uiApplyLouver)
            {                 
                switch (this._uiLouverCombo.Text)
                {
                    case "Swing Off":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 0);
                        break;
                    case "Up & Down":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 1);
                        break;
                    case "Left & Right":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 2);
                        break;
                    case "All Direction":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 3);
                        break;
                } 
            }
            else if (currentSelectedButton == this._uiApplyFan)
            {
                // Auto, Low, Mid and High map to values 0 through 3, and Off maps to 254. All are
                // sent as message 16390 to the selected indoor address.
                switch (this._uiFanCombo.Text)
                {
                    case "Auto":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16390, 0);
                        break;
                    case "Low":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16390, 1);
                        break;
                    case "Mid":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16390, 2);
                        break;
                    case "High":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16390, 3);
                        break;
                    case "Turbo":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16390, 3);
                        break;
                    case "Off":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16390, 254);
                        break;
                }   
            }
            else if (currentSelectedButton == this._uiApplyDrain)
            {                 
                switch (this._uiLouverCombo.Text)
                {
                    case "Swing Off":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 0);
                        break;
                    case "Up & Down":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 1);
                        break;
                    case "Left & Right":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 2);
                        break;
                    case "All Direction":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 3);
                        break;
                   } 
            }
            else if (currentSelectedButton == this._uiApplyVent)
            {                
                switch (this._uiLouverCombo.Text)
                {
                    case "Swing Off":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 0);
                        break;
                    case "Up & Down":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 1);
                        break;
                    case "Left & Right":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 2);
                        break;
                    case "All Direction":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 3);
                        break;
                } 
            }
            else if (currentSelectedButton == this._uiApplySPI)
            {  
                switch (this._uiLouverCombo.Text)
                {
                    case "Swing Off":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 0);
                        break;
                    case "Up & Down":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 1);
                        break;
                    case "Left & Right":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 2);
                        break;
                    case "All Direction":
                       packet = NPacket.Create(selectedDeviceUnit.Address, NPacketType.Setting, NDataType.Enum, 16401, 3);
                        break;
                } 
            }
            else if (currentSelectedButton == this._uiApplyEEV)
            {
                // Empty or non-numeric text is not a value. This branch assigns no packet.
                int eevValue;
                int.TryParse(this._uiEEVText.Text, out eevValue);
                
            }
            else if (currentSelectedButton == this._uiApplyOutdoorEEV)
            {
                // The outdoor EEV button takes its target from the outdoor list rather than the
                // indoor selection, and it returns without sending if no outdoor unit is selected.
                DeviceUnit  outdoorUnit = this._uiOutdoorDeviceList.SelectedItem as DeviceUnit;

                if (outdoorUnit == null)
                {
                    return;
                }
                // Empty, non-numeric or out-of-range text is not a value, and nothing is sent.
                int eevValue;
                // For example, text "350" parses to 350 and is sent as the value. An empty or
                // non-numeric entry returns before a packet is built.
                if (!int.TryParse(this._uiOutdoorEEVText.Text, out eevValue))
                {
                    return;
                }
                // Targets the HWInfoEXVInitialPosLSTHI instance at the selected outdoor unit's
                // address and carries the parsed integer unchanged.
                packet= NPacket.Create(outdoorUnit.Address, NPacketType.Setting, NDataType.Enum, (UInt16)NAddress.InstansNumber.HWInfoEXVInitialPosLSTHI, eevValue);

            }

         // Only a branch that built a packet leads to a send; combo text that matches no case
         // leaves packet null.
         if(packet !=null)
            ServiceManager.CommunicationService.NSend(packet);
        }

        /// <summary>
        /// Runs when the form loads and broadcasts an HWInfo Request with value 4. It then selects
        /// index 0 in each list, but only when the list has items, because setting SelectedIndex to
        /// 0 on an empty combo throws ArgumentOutOfRangeException.
        /// </summary>
        private void HWTestView_Load(object sender, EventArgs e)
        {
            NPacket packet = NPacket.Create(NAddress.SetBoradCast, NPacketType.Setting, NDataType.Request, (ushort)NAddress.InstansNumber.HWInfo, 4);

            ServiceManager.CommunicationService.NSend(packet);

            if(this._uiDeviceListCombo.Items.Count>0)
            this._uiDeviceListCombo.SelectedIndex = 0;

            if (this._uiOutdoorDeviceList.Items.Count > 0)
            {
                this._uiOutdoorDeviceList.SelectedIndex = 0;
            }

        }

    }
}
