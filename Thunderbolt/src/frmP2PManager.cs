/*
 * Peer computer window: one tab per P2P device found on the ports, each with the three connection
 * modes in ThunderBoltConnectionMode order. OK makes sure the service runs, sends the checked mode
 * of every tab through Wmi.SetUserDecision and calls the notifier; closing without OK marks the
 * peers as notified. UpdateUI keeps the tabs in step with the ports and SetTab selects a peer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    public partial class frmP2PManager : Form
    {
        private frmConnectedDevices.OtherFormsUpdater ChangeNotifier;
        private bool UserOKed = false;

        public frmP2PManager()
        {
            InitializeComponent();
        }

        public void setNotifier(frmConnectedDevices.OtherFormsUpdater func)
        {
            ChangeNotifier = func;
        }

        /// <summary>
        /// Adds a tab for each new peer and removes the tabs of peers that left; a tab that stays
        /// keeps the mode the user checked on it.
        /// </summary>
        public void UpdateUI()
        {
            List<string> peers = new List<string>();
            foreach (Port port in DataStore.Me.GetPorts())
            {
                if (port.P2PDevice == null)
                    continue;
                peers.Add(port.P2PDevice.UUID);
                if (!tabPeers.TabPages.ContainsKey(port.P2PDevice.UUID))
                    AddPeerTab(port.P2PDevice);
            }
            foreach (TabPage page in tabPeers.TabPages.Cast<TabPage>().ToList())
            {
                if (!peers.Contains(page.Name))
                    tabPeers.TabPages.Remove(page);
            }
        }

        public void SetTab(string uuid)
        {
            if (tabPeers.TabPages.ContainsKey(uuid))
                tabPeers.SelectedTab = tabPeers.TabPages[uuid];
        }

        /* 
         * The radio buttons are added in ThunderBoltConnectionMode order, so a button's index in
         * the tab is its mode.
         */
        private void AddPeerTab(Device peer)
        {
            TabPage page = new TabPage(peer.DeviceStringDesc);
            page.Name = peer.UUID;
            string[] modes = { StringTable.DECISION_DO_NOT_CONNECT, StringTable.DECISION_CONNECT_ONCE, StringTable.DECISION_ALWAYS_CONNECT };
            for (int i = 0; i < modes.Length; i++)
            {
                RadioButton rbtnMode = new RadioButton();
                rbtnMode.Text = modes[i];
                rbtnMode.AutoSize = true;
                rbtnMode.Location = new Point(16, 16 + 26 * i);
                rbtnMode.Checked = ((int)peer.ConnectionMode == i);
                page.Controls.Add(rbtnMode);
            }
            tabPeers.TabPages.Add(page);
        }

        private ThunderBoltConnectionMode GetSelectedConnectionMode(TabPage page)
        {
            foreach (RadioButton rbtnMode in page.Controls)
            {
                if (rbtnMode.Checked)
                    return (ThunderBoltConnectionMode)page.Controls.IndexOf(rbtnMode);
            }
            return ThunderBoltConnectionMode.DontConnect;
        }

        private void frmP2PManager_Load(object sender, EventArgs e)
        {
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - Height / 2);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!ServiceUtils.CheckAndStartService())
                return;
            foreach (TabPage page in tabPeers.TabPages)
            {
                Wmi.SetUserDecision(page.Name, GetSelectedConnectionMode(page));
            }
            UserOKed = true;
            if (ChangeNotifier != null)
                ChangeNotifier(this);
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!UserOKed && e.CloseReason == CloseReason.UserClosing)
            {
                foreach (TabPage page in tabPeers.TabPages)
                {
                    Wmi.SetUserNotified(page.Name, (int)UserNotified.ErrorAndToast);
                }
                if (ChangeNotifier != null)
                    ChangeNotifier(this);
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            frmConnectedDevices.P2PManagerIsDown();
        }
    }
}
