/*
 * Shows a small fixed-size dialog for stepping a command value up or down. The constructor builds
 * the controls in code and shows the DataEntity's current value, as a number or, when the command
 * info has EnumItems, as the item text for that number. The arrow buttons change CurrentValue by
 * Step within the command's Min and Max, or move to the neighbouring enum key if there is one. OK
 * only raises OKClicked and does not close the dialog; Cancel sets DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Shared.Gadget;

namespace TalbeNia.Shared
{
    public class UserCommandDialog : Form
    {
        #region Components

        Button _uiOKButton;
        Button _uiCancelButton;
        Button _uiUpButton;
        Button _uiDownButton;
        Label _uiValueText;
        Label _uiDescrptionLabel;
        Label _uiErrorMessage;

        #endregion

        /// <summary>
        /// 外部系統可以透過此註冊Event控制OK Button的事件
        /// </summary>
        public event EventHandler OKClicked;

        public string Description
        {
            get { return _uiDescrptionLabel.Text; }
            set { _uiDescrptionLabel.Text = value; }
        }
        /// <summary>
        /// Setting any text also shows the error label, and nothing in this class hides it again.
        /// </summary>
        public string ErrorMessage
        {
            set
            {
                _uiErrorMessage.Visible = true;
                _uiErrorMessage.Text = value;
            }
        }

        /// <summary>
        /// 完全不使用Designer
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

            _uiUpButton = new Button();
            _uiDownButton = new Button();
            _uiValueText = new Label();
            _uiDescrptionLabel = new Label();
            _uiErrorMessage = new Label();
            
            this.SuspendLayout();

            this._uiOKButton.Location = new System.Drawing.Point(85, 127);
            this._uiOKButton.Name = "_uiOKButton";
            this._uiOKButton.Size = new System.Drawing.Size(75, 23);
            this._uiOKButton.TabIndex = 0;
            this._uiOKButton.Text = "OK";
            this._uiOKButton.UseVisualStyleBackColor = true;
            this._uiOKButton.Click += new EventHandler(_uiOKButton_Click);
            
            this._uiCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._uiCancelButton.Location = new System.Drawing.Point(175, 127);
            this._uiCancelButton.Name = "_uiCancelButton";
            this._uiCancelButton.Size = new System.Drawing.Size(75, 23);
            this._uiCancelButton.TabIndex = 1;
            this._uiCancelButton.Text = "Cancel";
            this._uiCancelButton.UseVisualStyleBackColor = true;

            this._uiUpButton.Location = new System.Drawing.Point(175, 52);
            this._uiUpButton.Name = "_uiUpButton";
            this._uiUpButton.Size = new System.Drawing.Size(75, 25);
            this._uiUpButton.TabIndex = 2;
            this._uiUpButton.Text = "△";
            this._uiUpButton.UseVisualStyleBackColor = true;
            this._uiUpButton.Click += new EventHandler(_uiUpButton_Click);

            this._uiDownButton.Location = new System.Drawing.Point(175, 81);
            this._uiDownButton.Name = "_uiDownButton";
            this._uiDownButton.Size = new System.Drawing.Size(75, 25);
            this._uiDownButton.TabIndex = 3;
            this._uiDownButton.Text = "▽";
            this._uiDownButton.UseVisualStyleBackColor = true;
            this._uiDownButton.Click += new EventHandler(_uiDownButton_Click);

            this._uiValueText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiValueText.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiValueText.Location = new System.Drawing.Point(12, 68);
            this._uiValueText.Name = "_uiValueText";
            this._uiValueText.Size = new System.Drawing.Size(148, 23);
            this._uiValueText.TabIndex = 4;
            this._uiValueText.Text = "23°C";
            this._uiValueText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this._uiDescrptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this._uiDescrptionLabel.Location = new System.Drawing.Point(12, 13);
            this._uiDescrptionLabel.Name = "_uiDescrptionLabel";
            this._uiDescrptionLabel.Size = new System.Drawing.Size(238, 23);
            this._uiDescrptionLabel.TabIndex = 5;

            this._uiErrorMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this._uiErrorMessage.Location = new System.Drawing.Point(12, 157);
            this._uiErrorMessage.Name = "_uiErrorMessage";
            this._uiErrorMessage.Size = new System.Drawing.Size(238, 23);
            this._uiErrorMessage.TabIndex = 6;

            //
            // UserCommandDialog
            // 
            this.AcceptButton = this._uiOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._uiCancelButton;
            this.ClientSize = new System.Drawing.Size(268, 189);
            this.Controls.Add(this._uiErrorMessage);
            this.Controls.Add(this._uiDescrptionLabel);
            this.Controls.Add(this._uiValueText);
            this.Controls.Add(this._uiDownButton);
            this.Controls.Add(this._uiUpButton);
            this.Controls.Add(this._uiCancelButton);
            this.Controls.Add(this._uiOKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserCommandDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "User Command";
            this.ResumeLayout(false);

        }

        #region Variables

        public double MinValue = double.MinValue;
        public double MaxValue = double.MaxValue;
        /// <summary>
        /// The value being edited; the constructor replaces NaN with the entity's value.
        /// </summary>
        public double CurrentValue = double.NaN;

        UserCommandInfo _commandInfo;
        string unitString = "";

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because the value label is filled next. With
        /// EnumItems, the numeric value is truncated to an int key, so 2.0 shows EnumItems[2].
        /// </summary>
        public UserCommandDialog(UserCommandInfo commandInfo, DataEntity dataEntity)
        {
            InitializeComponent();

            _commandInfo = commandInfo;

            if (commandInfo.EnumItems != null)
            {
                _uiValueText.Text = commandInfo.EnumItems[(int)dataEntity.NumericValue];
            }
            else
            {
                _uiValueText.Text = dataEntity.NumericValue.ToString();
            }
            this.CurrentValue = dataEntity.NumericValue;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Only raises OKClicked; no DialogResult is set here.
        /// </summary>
        void _uiOKButton_Click(object sender, EventArgs e)
        {
            if (OKClicked != null)
            {
                OKClicked(this, new EventArgs());
            }
        }

        /// <summary>
        /// In numeric mode the value steps up only while the result stays at or below Max; for
        /// example, 23 with Step 0.5 and Max 24 goes to 23.5, then 24, then stops. In enum mode it
        /// moves to the next integer key only if EnumItems contains it, so a gap in the keys blocks
        /// it.
        /// </summary>
        void _uiUpButton_Click(object sender, EventArgs e)
        {
            if (_commandInfo.EnumItems == null)
            {
                if ((CurrentValue + _commandInfo.Step) <= _commandInfo.Max)
                {
                    CurrentValue += _commandInfo.Step;
                    _uiValueText.Text = CurrentValue.ToString() + unitString;
                }
            }
            else
            {
                if (_commandInfo.EnumItems.ContainsKey((int)CurrentValue + 1))
                {
                    CurrentValue++;
                    _uiValueText.Text = _commandInfo.EnumItems[(int)CurrentValue];
                }
            }
        }

        /// <summary>
        /// Mirrors the up handler: numeric mode checks Min, and enum mode checks for the previous
        /// key.
        /// </summary>
        void _uiDownButton_Click(object sender, EventArgs e)
        {
            if (_commandInfo.EnumItems == null)
            {
                if ((CurrentValue - _commandInfo.Step) >= _commandInfo.Min)
                {
                    CurrentValue -= _commandInfo.Step;
                    _uiValueText.Text = CurrentValue.ToString() + unitString;
                }
            }
            else
            {
                if (_commandInfo.EnumItems.ContainsKey((int)CurrentValue - 1))
                {
                    CurrentValue--;
                    _uiValueText.Text = _commandInfo.EnumItems[(int)CurrentValue];
                }
            }
        }

        #endregion
    }
}
