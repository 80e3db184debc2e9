namespace TalbeNia.View
{
    partial class RawDataView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button _uiButtonOK;
        private System.Windows.Forms.Button _uiButtonCancel;
        private System.Windows.Forms.TabControl _uiTabControl;
        private System.Windows.Forms.TabPage _uiPageIndoorAddress;
        private System.Windows.Forms.ListView _uiView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.TabPage _uiPageRMCAddress;
        private System.Windows.Forms.ListView _uiRMCListView;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button _uiButtonRMCCancel;
        private System.Windows.Forms.Button _uiButtonRMCOK;
        private System.Windows.Forms.ColumnHeader columnHeader5;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._uiButtonOK = new System.Windows.Forms.Button();
            this._uiButtonCancel = new System.Windows.Forms.Button();
            this._uiTabControl = new System.Windows.Forms.TabControl();
            this._uiPageIndoorAddress = new System.Windows.Forms.TabPage();
            this._uiView = new System.Windows.Forms.ListView();
            this._uiView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this._uiPageRMCAddress = new System.Windows.Forms.TabPage();
            this._uiButtonRMCCancel = new System.Windows.Forms.Button();
            this._uiButtonRMCOK = new System.Windows.Forms.Button();
            this._uiRMCListView = new System.Windows.Forms.ListView();
            this._uiRMCListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this._uiTabControl.SuspendLayout();
            this._uiPageIndoorAddress.SuspendLayout();
            this._uiPageRMCAddress.SuspendLayout();
            this.SuspendLayout();
            // 
            // _uiButtonOK
            // 
            this._uiButtonOK.Location = new System.Drawing.Point(209, 319);
            this._uiButtonOK.Name = "_uiButtonOK";
            this._uiButtonOK.Size = new System.Drawing.Size(87, 21);
            this._uiButtonOK.TabIndex = 1;
            this._uiButtonOK.Text = "OK";
            this._uiButtonOK.UseVisualStyleBackColor = true;
            this._uiButtonOK.Click += new System.EventHandler(this._uiButtonOK_Click);
            // 
            // _uiButtonCancel
            // 
            this._uiButtonCancel.Location = new System.Drawing.Point(320, 319);
            this._uiButtonCancel.Name = "_uiButtonCancel";
            this._uiButtonCancel.Size = new System.Drawing.Size(87, 21);
            this._uiButtonCancel.TabIndex = 2;
            this._uiButtonCancel.Text = "Cancel";
            this._uiButtonCancel.UseVisualStyleBackColor = true;
            this._uiButtonCancel.Click += new System.EventHandler(this._uiButtonCancel_Click);
            // 
            // _uiTabControl
            // 
            this._uiTabControl.Controls.Add(this._uiPageIndoorAddress);
            this._uiTabControl.Controls.Add(this._uiPageRMCAddress);
            this._uiTabControl.Location = new System.Drawing.Point(0, 0);
            this._uiTabControl.Name = "_uiTabControl";
            this._uiTabControl.SelectedIndex = 0;
            this._uiTabControl.Size = new System.Drawing.Size(426, 385);
            this._uiTabControl.TabIndex = 3;
            // 
            // _uiPageIndoorAddress
            // 
            this._uiPageIndoorAddress.Controls.Add(this._uiView);
            this._uiPageIndoorAddress.Controls.Add(this._uiButtonCancel);
            this._uiPageIndoorAddress.Controls.Add(this._uiButtonOK);
            this._uiPageIndoorAddress.Location = new System.Drawing.Point(4, 22);
            this._uiPageIndoorAddress.Name = "_uiPageIndoorAddress";
            this._uiPageIndoorAddress.Padding = new System.Windows.Forms.Padding(3);
            this._uiPageIndoorAddress.Size = new System.Drawing.Size(418, 359);
            this._uiPageIndoorAddress.TabIndex = 0;
            this._uiPageIndoorAddress.Text = "IndoorUnit Address";
            this._uiPageIndoorAddress.UseVisualStyleBackColor = true;
            // 
            // _uiView
            // 
            this._uiView.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this._uiView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this._uiView.FullRowSelect = true;
            this._uiView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._uiView.Location = new System.Drawing.Point(3, 3);
            this._uiView.MultiSelect = false;
            this._uiView.Name = "_uiView";
            this._uiView.Size = new System.Drawing.Size(409, 299);
            this._uiView.TabIndex = 4;
            this._uiView.UseCompatibleStateImageBehavior = false;
            this._uiView.View = System.Windows.Forms.View.Details;
            this._uiView.ItemActivate += new System.EventHandler(this._uiView_ItemActivate);
            //
            // columnHeader1
            //
            this.columnHeader1.Text = "Current Indoor Unit Address";
            this.columnHeader1.Width = 141;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Changed Indoor Unit Address";
            this.columnHeader2.Width = 166;
            // 
            // _uiPageRMCAddress
            // 
            this._uiPageRMCAddress.Controls.Add(this._uiButtonRMCCancel);
            this._uiPageRMCAddress.Controls.Add(this._uiButtonRMCOK);
            this._uiPageRMCAddress.Controls.Add(this._uiRMCListView);
            this._uiPageRMCAddress.Location = new System.Drawing.Point(4, 22);
            this._uiPageRMCAddress.Name = "_uiPageRMCAddress";
            this._uiPageRMCAddress.Padding = new System.Windows.Forms.Padding(3);
            this._uiPageRMCAddress.Size = new System.Drawing.Size(418, 359);
            this._uiPageRMCAddress.TabIndex = 1;
            this._uiPageRMCAddress.Text = "RMC Address";
            this._uiPageRMCAddress.UseVisualStyleBackColor = true;
            // 
            // _uiButtonRMCCancel
            // 
            this._uiButtonRMCCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._uiButtonRMCCancel.Location = new System.Drawing.Point(294, 318);
            this._uiButtonRMCCancel.Name = "_uiButtonRMCCancel";
            this._uiButtonRMCCancel.Size = new System.Drawing.Size(87, 21);
            this._uiButtonRMCCancel.TabIndex = 7;
            this._uiButtonRMCCancel.Text = "Cancel";
            this._uiButtonRMCCancel.UseVisualStyleBackColor = true;
            this._uiButtonRMCCancel.Click += new System.EventHandler(this._uiButtonRMCCancel_Click);
            // 
            // _uiButtonRMCOK
            // 
            this._uiButtonRMCOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._uiButtonRMCOK.Location = new System.Drawing.Point(164, 318);
            this._uiButtonRMCOK.Name = "_uiButtonRMCOK";
            this._uiButtonRMCOK.Size = new System.Drawing.Size(87, 21);
            this._uiButtonRMCOK.TabIndex = 6;
            this._uiButtonRMCOK.Text = "OK";
            this._uiButtonRMCOK.UseVisualStyleBackColor = true;
            this._uiButtonRMCOK.Click += new System.EventHandler(this._uiButtonRMCOK_Click);
            // 
            // _uiRMCListView
            // 
            this._uiRMCListView.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this._uiRMCListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5,
            this.columnHeader3,
            this.columnHeader4});
            this._uiRMCListView.FullRowSelect = true;
            this._uiRMCListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._uiRMCListView.Location = new System.Drawing.Point(0, 3);
            this._uiRMCListView.MultiSelect = false;
            this._uiRMCListView.Name = "_uiRMCListView";
            this._uiRMCListView.Size = new System.Drawing.Size(409, 299);
            this._uiRMCListView.TabIndex = 5;
            this._uiRMCListView.UseCompatibleStateImageBehavior = false;
            this._uiRMCListView.View = System.Windows.Forms.View.Details;
            this._uiRMCListView.ItemActivate += new System.EventHandler(this.listViewRMC_ItemActivate);
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Indoor Unit Address";
            this.columnHeader5.Width = 108;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Current RMC Address";
            this.columnHeader3.Width = 141;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Changed RMC Address";
            this.columnHeader4.Width = 148;
            // 
            // RawDataView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(426, 387);
            this.Controls.Add(this._uiTabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RawDataView";
            this.RightToLeftLayout = true;
            this.Text = "Address & Name Configuration";
            this._uiTabControl.ResumeLayout(false);
            this._uiPageIndoorAddress.ResumeLayout(false);
            this._uiPageRMCAddress.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
