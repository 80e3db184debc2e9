/*
 * Shows a small dialog that asks OutdoorEepromHistoryService for error-cycle EEPROM history when
 * Start is clicked and shows the service's progress messages in a label. A ProgressChanged
 * percentage of -1 closes the form, and any other percentage replaces the label text with the
 * event's UserState.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.Service;
using TalbeNia.Service.EEPROM;
using TalbeNia.View;

namespace TalbeNia.View
{
	public partial class OutdoorEepromHistoryView : Form
	{

		private OutdoorEepromHistoryService _service = new OutdoorEepromHistoryService();

		public OutdoorEepromHistoryView()
		{
            this.InitializeComponent();
            this._service.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(this._service_ProgressChanged);
		}

        private void _service_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {  
            if (e.ProgressPercentage == -1)
            {
                this.Close();
            }
            else
            {
                // The as cast yields null for a UserState that is not a string.
                this._messageLabel.Text = e.UserState as string;
            }
             
        }

        private void OutdoorEepromHistoryView_Load(object sender, EventArgs e)
        {
           
         }

       
		private void _uiAbnormalHistoryButton_Click(object sender, EventArgs e)
		{
            _service.RequestAdbormalDataHistory(EepromHistoryOperation.ErrorCycle); 
        }

    }
}
