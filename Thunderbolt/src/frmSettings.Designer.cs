namespace Thunderbolt
{
    partial class frmSettings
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblNVMVerValue = new System.Windows.Forms.Label();
            this.lblNVMVer = new System.Windows.Forms.Label();
            this.lblAppVerVal = new System.Windows.Forms.Label();
            this.lblAppVer = new System.Windows.Forms.Label();
            this.lblSecurityLevelValue = new System.Windows.Forms.Label();
            this.lblSecurityLevel = new System.Windows.Forms.Label();
            this.lblSWVersionVal = new System.Windows.Forms.Label();
            this.lblFWVersionValue = new System.Windows.Forms.Label();
            this.lblSWVer = new System.Windows.Forms.Label();
            this.lblFWVer = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblFirstDepthExplained = new System.Windows.Forms.Label();
            this.chbxOverrideFirstDepth = new System.Windows.Forms.CheckBox();
            this.lblNonCertWarning = new System.Windows.Forms.Label();
            this.rbtnAllowNonCertified = new System.Windows.Forms.RadioButton();
            this.rtbnCertifiedOnly = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
            this.groupBox1.Controls.Add(this.lblNVMVerValue);
            this.groupBox1.Controls.Add(this.lblNVMVer);
            this.groupBox1.Controls.Add(this.lblAppVerVal);
            this.groupBox1.Controls.Add(this.lblAppVer);
            this.groupBox1.Controls.Add(this.lblSecurityLevelValue);
            this.groupBox1.Controls.Add(this.lblSecurityLevel);
            this.groupBox1.Controls.Add(this.lblSWVersionVal);
            this.groupBox1.Controls.Add(this.lblFWVersionValue);
            this.groupBox1.Controls.Add(this.lblSWVer);
            this.groupBox1.Controls.Add(this.lblFWVer);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lblNVMVerValue
            // 
            resources.ApplyResources(this.lblNVMVerValue, "lblNVMVerValue");
            this.lblNVMVerValue.Name = "lblNVMVerValue";
            // 
            // lblNVMVer
            // 
            resources.ApplyResources(this.lblNVMVer, "lblNVMVer");
            this.lblNVMVer.Name = "lblNVMVer";
            // 
            // lblAppVerVal
            // 
            resources.ApplyResources(this.lblAppVerVal, "lblAppVerVal");
            this.lblAppVerVal.Name = "lblAppVerVal";
            // 
            // lblAppVer
            // 
            resources.ApplyResources(this.lblAppVer, "lblAppVer");
            this.lblAppVer.Name = "lblAppVer";
            // 
            // lblSecurityLevelValue
            // 
            resources.ApplyResources(this.lblSecurityLevelValue, "lblSecurityLevelValue");
            this.lblSecurityLevelValue.Name = "lblSecurityLevelValue";
            // 
            // lblSecurityLevel
            // 
            resources.ApplyResources(this.lblSecurityLevel, "lblSecurityLevel");
            this.lblSecurityLevel.Name = "lblSecurityLevel";
            // 
            // lblSWVersionVal
            // 
            resources.ApplyResources(this.lblSWVersionVal, "lblSWVersionVal");
            this.lblSWVersionVal.Name = "lblSWVersionVal";
            // 
            // lblFWVersionValue
            // 
            resources.ApplyResources(this.lblFWVersionValue, "lblFWVersionValue");
            this.lblFWVersionValue.Name = "lblFWVersionValue";
            // 
            // lblSWVer
            // 
            resources.ApplyResources(this.lblSWVer, "lblSWVer");
            this.lblSWVer.Name = "lblSWVer";
            // 
            // lblFWVer
            // 
            resources.ApplyResources(this.lblFWVer, "lblFWVer");
            this.lblFWVer.Name = "lblFWVer";
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
            this.groupBox2.Controls.Add(this.lblFirstDepthExplained);
            this.groupBox2.Controls.Add(this.chbxOverrideFirstDepth);
            this.groupBox2.Controls.Add(this.lblNonCertWarning);
            this.groupBox2.Controls.Add(this.rbtnAllowNonCertified);
            this.groupBox2.Controls.Add(this.rtbnCertifiedOnly);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // lblFirstDepthExplained
            // 
            resources.ApplyResources(this.lblFirstDepthExplained, "lblFirstDepthExplained");
            this.lblFirstDepthExplained.Name = "lblFirstDepthExplained";
            // 
            // chbxOverrideFirstDepth
            // 
            resources.ApplyResources(this.chbxOverrideFirstDepth, "chbxOverrideFirstDepth");
            this.chbxOverrideFirstDepth.Name = "chbxOverrideFirstDepth";
            this.chbxOverrideFirstDepth.UseVisualStyleBackColor = true;
            // 
            // lblNonCertWarning
            // 
            resources.ApplyResources(this.lblNonCertWarning, "lblNonCertWarning");
            this.lblNonCertWarning.Name = "lblNonCertWarning";
            // 
            // rbtnAllowNonCertified
            // 
            resources.ApplyResources(this.rbtnAllowNonCertified, "rbtnAllowNonCertified");
            this.rbtnAllowNonCertified.Name = "rbtnAllowNonCertified";
            this.rbtnAllowNonCertified.TabStop = true;
            this.rbtnAllowNonCertified.UseVisualStyleBackColor = true;
            // 
            // rtbnCertifiedOnly
            // 
            resources.ApplyResources(this.rtbnCertifiedOnly, "rtbnCertifiedOnly");
            this.rtbnCertifiedOnly.Name = "rtbnCertifiedOnly";
            this.rtbnCertifiedOnly.TabStop = true;
            this.rtbnCertifiedOnly.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmSettings
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblSWVer;
        private System.Windows.Forms.Label lblFWVer;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rtbnCertifiedOnly;
        private System.Windows.Forms.Label lblFirstDepthExplained;
        private System.Windows.Forms.CheckBox chbxOverrideFirstDepth;
        private System.Windows.Forms.Label lblNonCertWarning;
        private System.Windows.Forms.RadioButton rbtnAllowNonCertified;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblSWVersionVal;
        private System.Windows.Forms.Label lblFWVersionValue;
        private System.Windows.Forms.Label lblAppVerVal;
        private System.Windows.Forms.Label lblAppVer;
        private System.Windows.Forms.Label lblSecurityLevelValue;
        private System.Windows.Forms.Label lblSecurityLevel;
        private System.Windows.Forms.Label lblNVMVerValue;
        private System.Windows.Forms.Label lblNVMVer;
    }
}
