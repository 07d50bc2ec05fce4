namespace Thunderbolt
{
    partial class frmManageACL
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmManageACL));
            this.lblFilterHeading = new System.Windows.Forms.Label();
            this.cmdRemoveSelectedDevices = new System.Windows.Forms.Button();
            this.cmdRemoveAllDevices = new System.Windows.Forms.Button();
            this.rbtnDevices = new System.Windows.Forms.RadioButton();
            this.rbtnP2P = new System.Windows.Forms.RadioButton();
            this.dataACL = new Thunderbolt.CustomDataGrid();
            this.clmVendor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clmName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chbxConnected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.strUUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataACL)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFilterHeading
            // 
            resources.ApplyResources(this.lblFilterHeading, "lblFilterHeading");
            this.lblFilterHeading.Name = "lblFilterHeading";
            // 
            // cmdRemoveSelectedDevices
            // 
            resources.ApplyResources(this.cmdRemoveSelectedDevices, "cmdRemoveSelectedDevices");
            this.cmdRemoveSelectedDevices.Name = "cmdRemoveSelectedDevices";
            this.cmdRemoveSelectedDevices.UseVisualStyleBackColor = true;
            this.cmdRemoveSelectedDevices.Click += new System.EventHandler(this.cmdRemoveSelectedDevices_Click);
            // 
            // cmdRemoveAllDevices
            // 
            resources.ApplyResources(this.cmdRemoveAllDevices, "cmdRemoveAllDevices");
            this.cmdRemoveAllDevices.Name = "cmdRemoveAllDevices";
            this.cmdRemoveAllDevices.UseVisualStyleBackColor = true;
            this.cmdRemoveAllDevices.Click += new System.EventHandler(this.cmdRemoveAllDevices_Click);
            // 
            // rbtnDevices
            // 
            resources.ApplyResources(this.rbtnDevices, "rbtnDevices");
            this.rbtnDevices.Checked = true;
            this.rbtnDevices.Name = "rbtnDevices";
            this.rbtnDevices.TabStop = true;
            this.rbtnDevices.UseVisualStyleBackColor = true;
            this.rbtnDevices.CheckedChanged += new System.EventHandler(this.rbtnDevices_CheckedChanged);
            // 
            // rbtnP2P
            // 
            resources.ApplyResources(this.rbtnP2P, "rbtnP2P");
            this.rbtnP2P.Name = "rbtnP2P";
            this.rbtnP2P.UseVisualStyleBackColor = true;
            this.rbtnP2P.CheckedChanged += new System.EventHandler(this.rbtnP2P_CheckedChanged);
            // 
            // dataACL
            // 
            this.dataACL.AllowUserToAddRows = false;
            this.dataACL.AllowUserToDeleteRows = false;
            this.dataACL.AllowUserToResizeRows = false;
            this.dataACL.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataACL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataACL.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clmVendor,
            this.clmName,
            this.chbxConnected,
            this.strUUID});
            resources.ApplyResources(this.dataACL, "dataACL");
            this.dataACL.Name = "dataACL";
            this.dataACL.ReadOnly = true;
            this.dataACL.RowHeadersVisible = false;
            this.dataACL.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataACL.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataACL.ShowCellErrors = false;
            this.dataACL.ShowCellToolTips = false;
            this.dataACL.ShowEditingIcon = false;
            this.dataACL.ShowRowErrors = false;
            // 
            // clmVendor
            // 
            this.clmVendor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.clmVendor, "clmVendor");
            this.clmVendor.Name = "clmVendor";
            this.clmVendor.ReadOnly = true;
            // 
            // clmName
            // 
            this.clmName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.clmName, "clmName");
            this.clmName.Name = "clmName";
            this.clmName.ReadOnly = true;
            // 
            // chbxConnected
            // 
            this.chbxConnected.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.chbxConnected, "chbxConnected");
            this.chbxConnected.Name = "chbxConnected";
            this.chbxConnected.ReadOnly = true;
            this.chbxConnected.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // strUUID
            // 
            resources.ApplyResources(this.strUUID, "strUUID");
            this.strUUID.Name = "strUUID";
            this.strUUID.ReadOnly = true;
            // 
            // frmManageACL
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbtnP2P);
            this.Controls.Add(this.rbtnDevices);
            this.Controls.Add(this.cmdRemoveAllDevices);
            this.Controls.Add(this.cmdRemoveSelectedDevices);
            this.Controls.Add(this.dataACL);
            this.Controls.Add(this.lblFilterHeading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmManageACL";
            this.Load += new System.EventHandler(this.frmManageACL_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataACL)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblFilterHeading;
        private CustomDataGrid dataACL;
        private System.Windows.Forms.Button cmdRemoveSelectedDevices;
        private System.Windows.Forms.Button cmdRemoveAllDevices;
        private System.Windows.Forms.RadioButton rbtnDevices;
        private System.Windows.Forms.RadioButton rbtnP2P;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmVendor;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn chbxConnected;
        private System.Windows.Forms.DataGridViewTextBoxColumn strUUID;
    }
}
