namespace TalbeNia.View
{
	partial class HWTestView
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HWTestView));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this._uiLouverCombo = new System.Windows.Forms.ComboBox();
			this._uiApplyLouver = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this._uiFanCombo = new System.Windows.Forms.ComboBox();
			this._uiApplyFan = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this._uiDrainCombo = new System.Windows.Forms.ComboBox();
			this._uiApplyDrain = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this._uiVentCombo = new System.Windows.Forms.ComboBox();
			this._uiApplyVent = new System.Windows.Forms.Button();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this._uiSPICombo = new System.Windows.Forms.ComboBox();
			this._uiApplySPI = new System.Windows.Forms.Button();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this._uiEEVText = new System.Windows.Forms.TextBox();
			this._uiApplyEEV = new System.Windows.Forms.Button();
			this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
			this.Close = new System.Windows.Forms.Button();
			this._uiDeviceListCombo = new System.Windows.Forms.ComboBox();
			this._uiOutdoorDeviceList = new System.Windows.Forms.ComboBox();
			this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this._uiOutdoorEEVText = new System.Windows.Forms.TextBox();
			this._uiApplyOutdoorEEV = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this._uiLouverCombo);
			this.groupBox1.Controls.Add(this._uiApplyLouver);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// _uiLouverCombo
			// 
			this._uiLouverCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiLouverCombo.FormattingEnabled = true;
			this._uiLouverCombo.Items.AddRange(new object[] {
			resources.GetString("_uiLouverCombo.Items"),
			resources.GetString("_uiLouverCombo.Items1"),
			resources.GetString("_uiLouverCombo.Items2"),
			resources.GetString("_uiLouverCombo.Items3")});
			resources.ApplyResources(this._uiLouverCombo, "_uiLouverCombo");
			this._uiLouverCombo.Name = "_uiLouverCombo";
			// 
			// _uiApplyLouver
			// 
			resources.ApplyResources(this._uiApplyLouver, "_uiApplyLouver");
			this._uiApplyLouver.Name = "_uiApplyLouver";
			this._uiApplyLouver.UseVisualStyleBackColor = true;
			this._uiApplyLouver.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this._uiFanCombo);
			this.groupBox2.Controls.Add(this._uiApplyFan);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// _uiFanCombo
			// 
			this._uiFanCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiFanCombo.FormattingEnabled = true;
			this._uiFanCombo.Items.AddRange(new object[] {
			resources.GetString("_uiFanCombo.Items"),
			resources.GetString("_uiFanCombo.Items1"),
			resources.GetString("_uiFanCombo.Items2"),
			resources.GetString("_uiFanCombo.Items3"),
			resources.GetString("_uiFanCombo.Items4"),
			resources.GetString("_uiFanCombo.Items5")});
			resources.ApplyResources(this._uiFanCombo, "_uiFanCombo");
			this._uiFanCombo.Name = "_uiFanCombo";
			// 
			// _uiApplyFan
			// 
			resources.ApplyResources(this._uiApplyFan, "_uiApplyFan");
			this._uiApplyFan.Name = "_uiApplyFan";
			this._uiApplyFan.UseVisualStyleBackColor = true;
			this._uiApplyFan.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this._uiDrainCombo);
			this.groupBox3.Controls.Add(this._uiApplyDrain);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// _uiDrainCombo
			// 
			this._uiDrainCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiDrainCombo.FormattingEnabled = true;
			this._uiDrainCombo.Items.AddRange(new object[] {
			resources.GetString("_uiDrainCombo.Items"),
			resources.GetString("_uiDrainCombo.Items1"),
			resources.GetString("_uiDrainCombo.Items2"),
			resources.GetString("_uiDrainCombo.Items3"),
			resources.GetString("_uiDrainCombo.Items4"),
			resources.GetString("_uiDrainCombo.Items5")});
			resources.ApplyResources(this._uiDrainCombo, "_uiDrainCombo");
			this._uiDrainCombo.Name = "_uiDrainCombo";
			// 
			// _uiApplyDrain
			// 
			resources.ApplyResources(this._uiApplyDrain, "_uiApplyDrain");
			this._uiApplyDrain.Name = "_uiApplyDrain";
			this._uiApplyDrain.UseVisualStyleBackColor = true;
			this._uiApplyDrain.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this._uiVentCombo);
			this.groupBox4.Controls.Add(this._uiApplyVent);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// _uiVentCombo
			// 
			this._uiVentCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiVentCombo.FormattingEnabled = true;
			this._uiVentCombo.Items.AddRange(new object[] {
			resources.GetString("_uiVentCombo.Items"),
			resources.GetString("_uiVentCombo.Items1"),
			resources.GetString("_uiVentCombo.Items2"),
			resources.GetString("_uiVentCombo.Items3"),
			resources.GetString("_uiVentCombo.Items4"),
			resources.GetString("_uiVentCombo.Items5")});
			resources.ApplyResources(this._uiVentCombo, "_uiVentCombo");
			this._uiVentCombo.Name = "_uiVentCombo";
			// 
			// _uiApplyVent
			// 
			resources.ApplyResources(this._uiApplyVent, "_uiApplyVent");
			this._uiApplyVent.Name = "_uiApplyVent";
			this._uiApplyVent.UseVisualStyleBackColor = true;
			this._uiApplyVent.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this._uiSPICombo);
			this.groupBox5.Controls.Add(this._uiApplySPI);
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// _uiSPICombo
			// 
			this._uiSPICombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiSPICombo.FormattingEnabled = true;
			this._uiSPICombo.Items.AddRange(new object[] {
			resources.GetString("_uiSPICombo.Items"),
			resources.GetString("_uiSPICombo.Items1"),
			resources.GetString("_uiSPICombo.Items2"),
			resources.GetString("_uiSPICombo.Items3"),
			resources.GetString("_uiSPICombo.Items4"),
			resources.GetString("_uiSPICombo.Items5")});
			resources.ApplyResources(this._uiSPICombo, "_uiSPICombo");
			this._uiSPICombo.Name = "_uiSPICombo";
			// 
			// _uiApplySPI
			// 
			resources.ApplyResources(this._uiApplySPI, "_uiApplySPI");
			this._uiApplySPI.Name = "_uiApplySPI";
			this._uiApplySPI.UseVisualStyleBackColor = true;
			this._uiApplySPI.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this._uiEEVText);
			this.groupBox6.Controls.Add(this._uiApplyEEV);
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// _uiEEVText
			// 
			resources.ApplyResources(this._uiEEVText, "_uiEEVText");
			this._uiEEVText.Name = "_uiEEVText";
			// 
			// _uiApplyEEV
			// 
			resources.ApplyResources(this._uiApplyEEV, "_uiApplyEEV");
			this._uiApplyEEV.Name = "_uiApplyEEV";
			this._uiApplyEEV.UseVisualStyleBackColor = true;
			this._uiApplyEEV.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// ultraLabel1
			// 
			resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
			this.ultraLabel1.Name = "ultraLabel1";
			// 
			// Close
			// 
			resources.ApplyResources(this.Close, "Close");
			this.Close.Name = "Close";
			this.Close.UseVisualStyleBackColor = true;
			this.Close.Click += new System.EventHandler(this._uiButtonCancel_Click);
			// 
			// _uiDeviceListCombo
			// 
			this._uiDeviceListCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiDeviceListCombo.FormattingEnabled = true;
			resources.ApplyResources(this._uiDeviceListCombo, "_uiDeviceListCombo");
			this._uiDeviceListCombo.Name = "_uiDeviceListCombo";
			// 
			// _uiOutdoorDeviceList
			// 
			this._uiOutdoorDeviceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._uiOutdoorDeviceList.FormattingEnabled = true;
			resources.ApplyResources(this._uiOutdoorDeviceList, "_uiOutdoorDeviceList");
			this._uiOutdoorDeviceList.Name = "_uiOutdoorDeviceList";
			// 
			// ultraLabel2
			// 
			resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
			this.ultraLabel2.Name = "ultraLabel2";
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this._uiOutdoorEEVText);
			this.groupBox7.Controls.Add(this._uiApplyOutdoorEEV);
			resources.ApplyResources(this.groupBox7, "groupBox7");
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.TabStop = false;
			// 
			// _uiOutdoorEEVText
			// 
			resources.ApplyResources(this._uiOutdoorEEVText, "_uiOutdoorEEVText");
			this._uiOutdoorEEVText.Name = "_uiOutdoorEEVText";
			// 
			// _uiApplyOutdoorEEV
			// 
			resources.ApplyResources(this._uiApplyOutdoorEEV, "_uiApplyOutdoorEEV");
			this._uiApplyOutdoorEEV.Name = "_uiApplyOutdoorEEV";
			this._uiApplyOutdoorEEV.UseVisualStyleBackColor = true;
			this._uiApplyOutdoorEEV.MouseClick += new System.Windows.Forms.MouseEventHandler(this._uiApplyButton_MouseClick);
			// 
			// HWTestView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.groupBox7);
			this.Controls.Add(this._uiOutdoorDeviceList);
			this.Controls.Add(this.ultraLabel2);
			this.Controls.Add(this._uiDeviceListCombo);
			this.Controls.Add(this.Close);
			this.Controls.Add(this.ultraLabel1);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HWTestView";
			this.Load += new System.EventHandler(this.HWTestView_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.groupBox7.ResumeLayout(false);
			this.groupBox7.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button _uiApplyLouver;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button _uiApplyFan;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button _uiApplyDrain;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Button _uiApplyVent;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Button _uiApplySPI;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Button _uiApplyEEV;
		private Infragistics.Win.Misc.UltraLabel ultraLabel1;
		private System.Windows.Forms.Button Close;
		private System.Windows.Forms.ComboBox _uiDeviceListCombo;
		private System.Windows.Forms.ComboBox _uiLouverCombo;
		private System.Windows.Forms.ComboBox _uiFanCombo;
		private System.Windows.Forms.ComboBox _uiDrainCombo;
		private System.Windows.Forms.ComboBox _uiVentCombo;
		private System.Windows.Forms.ComboBox _uiSPICombo;
		private System.Windows.Forms.ComboBox _uiOutdoorDeviceList;
		private Infragistics.Win.Misc.UltraLabel ultraLabel2;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Button _uiApplyOutdoorEEV;
		private System.Windows.Forms.TextBox _uiEEVText;
		private System.Windows.Forms.TextBox _uiOutdoorEEVText;
	}
}
