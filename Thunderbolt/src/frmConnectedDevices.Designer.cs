namespace Thunderbolt
{
    partial class frmConnectedDevices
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConnectedDevices));
            this.lblHeading = new System.Windows.Forms.Label();
            this.grpInfoBox = new System.Windows.Forms.GroupBox();
            this.llblValue_3 = new System.Windows.Forms.LinkLabel();
            this.lblWarningErrorLower = new System.Windows.Forms.Label();
            this.picWarningErrorLower = new System.Windows.Forms.PictureBox();
            this.lblValue_0 = new System.Windows.Forms.Label();
            this.lblValue_1 = new System.Windows.Forms.Label();
            this.lblValue_2 = new System.Windows.Forms.Label();
            this.lblValue_3 = new System.Windows.Forms.Label();
            this.lblValue_4 = new System.Windows.Forms.Label();
            this.lblValue_5 = new System.Windows.Forms.Label();
            this.lblValue_6 = new System.Windows.Forms.Label();
            this.lblInfo_4 = new System.Windows.Forms.Label();
            this.lblInfo_5 = new System.Windows.Forms.Label();
            this.lblInfo_6 = new System.Windows.Forms.Label();
            this.lblInfo_2 = new System.Windows.Forms.Label();
            this.lblInfo_3 = new System.Windows.Forms.Label();
            this.lblInfo_1 = new System.Windows.Forms.Label();
            this.lblInfo_0 = new System.Windows.Forms.Label();
            this.treeConnectedDevices = new System.Windows.Forms.TreeView();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewConnectedDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.devicesWaitingForApprovalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.managerPeersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageApprovedDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.launchSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grpInfoBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picWarningErrorLower)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblHeading
            // 
            resources.ApplyResources(this.lblHeading, "lblHeading");
            this.lblHeading.Name = "lblHeading";
            // 
            // grpInfoBox
            // 
            this.grpInfoBox.Controls.Add(this.llblValue_3);
            this.grpInfoBox.Controls.Add(this.lblWarningErrorLower);
            this.grpInfoBox.Controls.Add(this.picWarningErrorLower);
            this.grpInfoBox.Controls.Add(this.lblValue_0);
            this.grpInfoBox.Controls.Add(this.lblValue_1);
            this.grpInfoBox.Controls.Add(this.lblValue_2);
            this.grpInfoBox.Controls.Add(this.lblValue_3);
            this.grpInfoBox.Controls.Add(this.lblValue_4);
            this.grpInfoBox.Controls.Add(this.lblValue_5);
            this.grpInfoBox.Controls.Add(this.lblValue_6);
            this.grpInfoBox.Controls.Add(this.lblInfo_4);
            this.grpInfoBox.Controls.Add(this.lblInfo_5);
            this.grpInfoBox.Controls.Add(this.lblInfo_6);
            this.grpInfoBox.Controls.Add(this.lblInfo_2);
            this.grpInfoBox.Controls.Add(this.lblInfo_3);
            this.grpInfoBox.Controls.Add(this.lblInfo_1);
            this.grpInfoBox.Controls.Add(this.lblInfo_0);
            resources.ApplyResources(this.grpInfoBox, "grpInfoBox");
            this.grpInfoBox.Name = "grpInfoBox";
            this.grpInfoBox.TabStop = false;
            // 
            // llblValue_3
            // 
            resources.ApplyResources(this.llblValue_3, "llblValue_3");
            this.llblValue_3.Name = "llblValue_3";
            this.llblValue_3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblValue_3_LinkClicked);
            // 
            // lblWarningErrorLower
            // 
            resources.ApplyResources(this.lblWarningErrorLower, "lblWarningErrorLower");
            this.lblWarningErrorLower.Name = "lblWarningErrorLower";
            // 
            // picWarningErrorLower
            // 
            resources.ApplyResources(this.picWarningErrorLower, "picWarningErrorLower");
            this.picWarningErrorLower.Name = "picWarningErrorLower";
            this.picWarningErrorLower.TabStop = false;
            // 
            // lblValue_0
            // 
            resources.ApplyResources(this.lblValue_0, "lblValue_0");
            this.lblValue_0.Name = "lblValue_0";
            // 
            // lblValue_1
            // 
            resources.ApplyResources(this.lblValue_1, "lblValue_1");
            this.lblValue_1.Name = "lblValue_1";
            // 
            // lblValue_2
            // 
            resources.ApplyResources(this.lblValue_2, "lblValue_2");
            this.lblValue_2.Name = "lblValue_2";
            // 
            // lblValue_3
            // 
            resources.ApplyResources(this.lblValue_3, "lblValue_3");
            this.lblValue_3.Name = "lblValue_3";
            // 
            // lblValue_4
            // 
            resources.ApplyResources(this.lblValue_4, "lblValue_4");
            this.lblValue_4.Name = "lblValue_4";
            // 
            // lblValue_5
            // 
            resources.ApplyResources(this.lblValue_5, "lblValue_5");
            this.lblValue_5.Name = "lblValue_5";
            // 
            // lblValue_6
            // 
            resources.ApplyResources(this.lblValue_6, "lblValue_6");
            this.lblValue_6.Name = "lblValue_6";
            // 
            // lblInfo_4
            // 
            resources.ApplyResources(this.lblInfo_4, "lblInfo_4");
            this.lblInfo_4.Name = "lblInfo_4";
            // 
            // lblInfo_5
            // 
            resources.ApplyResources(this.lblInfo_5, "lblInfo_5");
            this.lblInfo_5.Name = "lblInfo_5";
            // 
            // lblInfo_6
            // 
            resources.ApplyResources(this.lblInfo_6, "lblInfo_6");
            this.lblInfo_6.Name = "lblInfo_6";
            // 
            // lblInfo_2
            // 
            resources.ApplyResources(this.lblInfo_2, "lblInfo_2");
            this.lblInfo_2.Name = "lblInfo_2";
            // 
            // lblInfo_3
            // 
            resources.ApplyResources(this.lblInfo_3, "lblInfo_3");
            this.lblInfo_3.Name = "lblInfo_3";
            // 
            // lblInfo_1
            // 
            resources.ApplyResources(this.lblInfo_1, "lblInfo_1");
            this.lblInfo_1.Name = "lblInfo_1";
            // 
            // lblInfo_0
            // 
            resources.ApplyResources(this.lblInfo_0, "lblInfo_0");
            this.lblInfo_0.Name = "lblInfo_0";
            // 
            // treeConnectedDevices
            // 
            resources.ApplyResources(this.treeConnectedDevices, "treeConnectedDevices");
            this.treeConnectedDevices.ImageList = this.images;
            this.treeConnectedDevices.Name = "treeConnectedDevices";
            this.treeConnectedDevices.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeConnectedDevices_AfterSelect);
            // 
            // images
            // 
            this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
            this.images.TransparentColor = System.Drawing.Color.Transparent;
            this.images.Images.SetKeyName(0, "tb_lgo_rgb_3000.png");
            this.images.Images.SetKeyName(1, "20080825 - info 16px.ico");
            this.images.Images.SetKeyName(2, "scs_log_error.ico");
            this.images.Images.SetKeyName(3, "icon_computer.png");
            // 
            // notifyIcon
            // 
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Click += new System.EventHandler(this.viewConnectedDevicesToolStripMenuItem_Click);
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.viewConnectedDevicesToolStripMenuItem_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewConnectedDevicesToolStripMenuItem,
            this.toolStripSeparator2,
            this.devicesWaitingForApprovalToolStripMenuItem,
            this.managerPeersToolStripMenuItem,
            this.manageApprovedDevicesToolStripMenuItem,
            this.toolStripSeparator1,
            this.launchSettingsMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // viewConnectedDevicesToolStripMenuItem
            // 
            this.viewConnectedDevicesToolStripMenuItem.Name = "viewConnectedDevicesToolStripMenuItem";
            resources.ApplyResources(this.viewConnectedDevicesToolStripMenuItem, "viewConnectedDevicesToolStripMenuItem");
            this.viewConnectedDevicesToolStripMenuItem.Click += new System.EventHandler(this.viewConnectedDevicesToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // devicesWaitingForApprovalToolStripMenuItem
            // 
            this.devicesWaitingForApprovalToolStripMenuItem.Name = "devicesWaitingForApprovalToolStripMenuItem";
            resources.ApplyResources(this.devicesWaitingForApprovalToolStripMenuItem, "devicesWaitingForApprovalToolStripMenuItem");
            // 
            // managerPeersToolStripMenuItem
            // 
            this.managerPeersToolStripMenuItem.Name = "managerPeersToolStripMenuItem";
            resources.ApplyResources(this.managerPeersToolStripMenuItem, "managerPeersToolStripMenuItem");
            this.managerPeersToolStripMenuItem.Click += new System.EventHandler(this.managerPeersToolStripMenuItem_Click);
            // 
            // manageApprovedDevicesToolStripMenuItem
            // 
            this.manageApprovedDevicesToolStripMenuItem.Name = "manageApprovedDevicesToolStripMenuItem";
            resources.ApplyResources(this.manageApprovedDevicesToolStripMenuItem, "manageApprovedDevicesToolStripMenuItem");
            this.manageApprovedDevicesToolStripMenuItem.Click += new System.EventHandler(this.manageApprovedDevicesToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // launchSettingsMenuItem
            // 
            this.launchSettingsMenuItem.Name = "launchSettingsMenuItem";
            resources.ApplyResources(this.launchSettingsMenuItem, "launchSettingsMenuItem");
            this.launchSettingsMenuItem.Click += new System.EventHandler(this.launchSettingsMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click_1);
            // 
            // frmConnectedDevices
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblHeading);
            this.Controls.Add(this.grpInfoBox);
            this.Controls.Add(this.treeConnectedDevices);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConnectedDevices";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConnectedDevices_formClosing);
            this.Load += new System.EventHandler(this.frmConnectedDevices_Load);
            this.grpInfoBox.ResumeLayout(false);
            this.grpInfoBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picWarningErrorLower)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblHeading;
        private System.Windows.Forms.GroupBox grpInfoBox;
        private System.Windows.Forms.Label lblValue_0;
        private System.Windows.Forms.Label lblValue_1;
        private System.Windows.Forms.Label lblValue_2;
        private System.Windows.Forms.Label lblValue_3;
        private System.Windows.Forms.Label lblValue_4;
        private System.Windows.Forms.Label lblValue_5;
        private System.Windows.Forms.Label lblValue_6;
        private System.Windows.Forms.Label lblInfo_4;
        private System.Windows.Forms.Label lblInfo_5;
        private System.Windows.Forms.Label lblInfo_6;
        private System.Windows.Forms.Label lblInfo_2;
        private System.Windows.Forms.Label lblInfo_3;
        private System.Windows.Forms.Label lblInfo_1;
        private System.Windows.Forms.Label lblInfo_0;
        private System.Windows.Forms.TreeView treeConnectedDevices;
        private System.Windows.Forms.ImageList images;
        private System.Windows.Forms.Label lblWarningErrorLower;
        private System.Windows.Forms.PictureBox picWarningErrorLower;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem viewConnectedDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem devicesWaitingForApprovalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manageApprovedDevicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem launchSettingsMenuItem;
        private System.Windows.Forms.LinkLabel llblValue_3;
        private System.Windows.Forms.ToolStripMenuItem managerPeersToolStripMenuItem;

    }
}
