using System;
using System.Globalization;
using System.Windows.Forms;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace TalbeNia.View
{
    /// <summary>
    /// Asks for a new address for RawDataView, 0 to 255. Built with the indoor page's list, it
    /// takes and returns decimal text and refuses an address that another row of that list
    /// already holds; built without a list (the RMC page), it takes hex and returns the address as
    /// upper-case hex, the way RawDataView shows RMC addresses.
    /// </summary>
    public class IndoorAddressInputDialog : Form
    {
        #region Components

        Button _uiOKButton;
        Button _uiCancelButton;
        TextBox _uiAddressText;

        #endregion

        /// <summary>
        /// No designer file: the controls are built in InitializeComponent below.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            _uiOKButton = new Button();
            _uiCancelButton = new Button();
            _uiAddressText = new TextBox();

            this.SuspendLayout();

            this._uiAddressText.Location = new System.Drawing.Point(12, 12);
            this._uiAddressText.Name = "_uiAddressText";
            this._uiAddressText.Size = new System.Drawing.Size(156, 20);
            this._uiAddressText.TabIndex = 0;

            this._uiOKButton.Location = new System.Drawing.Point(12, 44);
            this._uiOKButton.Name = "_uiOKButton";
            this._uiOKButton.Size = new System.Drawing.Size(75, 23);
            this._uiOKButton.TabIndex = 1;
            this._uiOKButton.Text = "OK";
            this._uiOKButton.UseVisualStyleBackColor = true;
            this._uiOKButton.Click += new EventHandler(_uiOKButton_Click);

            this._uiCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._uiCancelButton.Location = new System.Drawing.Point(93, 44);
            this._uiCancelButton.Name = "_uiCancelButton";
            this._uiCancelButton.Size = new System.Drawing.Size(75, 23);
            this._uiCancelButton.TabIndex = 2;
            this._uiCancelButton.Text = "Cancel";
            this._uiCancelButton.UseVisualStyleBackColor = true;

            //
            // IndoorAddressInputDialog
            // 
            this.AcceptButton = this._uiOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._uiCancelButton;
            this.ClientSize = new System.Drawing.Size(180, 79);
            this.Controls.Add(this._uiCancelButton);
            this.Controls.Add(this._uiOKButton);
            this.Controls.Add(this._uiAddressText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IndoorAddressInputDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = LocalText.GetInstance().GetDomainText("Idiom_Address");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Variables

        /// <summary>
        /// The indoor page's list; null for the RMC page.
        /// </summary>
        ListView _addressList;
        string _setAddress;

        #endregion

        /// <summary>
        /// The accepted address: decimal text for the indoor page, upper-case hex for the RMC
        /// page. Null until OK accepts one.
        /// </summary>
        public string SetAddress
        {
            get { return _setAddress; }
        }

        #region Constructor

        public IndoorAddressInputDialog()
        {
            InitializeComponent();
        }

        public IndoorAddressInputDialog(ListView addressList)
            : this()
        {
            _addressList = addressList;
        }

        #endregion

        #region Event Handler

        void _uiOKButton_Click(object sender, EventArgs e)
        {
            byte address;
            if (!byte.TryParse(_uiAddressText.Text.Trim(), _addressList == null ? NumberStyles.AllowHexSpecifier : NumberStyles.Integer, CultureInfo.InvariantCulture, out address))
            {
                MessageBox.Show(LocalText.GetInstance().GetDomainText("MSGInvalidAddress"), "Error", MessageBoxButtons.OK);
                return;
            }

            if (_addressList == null)
            {
                // Same form as RawDataView's RMC cells, e.g. "1a" becomes "1A".
                _setAddress = address.ToString("x").ToUpper();
            }
            else
            {
                // A row holds its current address in its Tag and, once edited, its new address in
                // sub-item 1. The selected row is the one being changed.
                foreach (ListViewItem item in _addressList.Items)
                {
                    if (item.Selected)
                    {
                        continue;
                    }
                    if (((NAddress)item.Tag).SetAddress == address
                        || (null != item.SubItems[1].Tag && int.Parse(item.SubItems[1].Text) == address))
                    {
                        MessageBox.Show("The address is already used by another indoor unit.", "Error", MessageBoxButtons.OK);
                        return;
                    }
                }
                _setAddress = address.ToString();
            }

            this.DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
