/*
 * Wraps one port's approval form together with its tray menu entry. The constructor builds the
 * form for a Port, fills it once, and creates a menu item labelled with the one-based port number.
 * Clicking that item passes an approve command for the port to the caller's checker, and the form
 * is shown only if the checker returns true. The other members forward device and approval queries
 * to the form's port. Two of them decide, from a changed depth, whether the form should be brought
 * forward.
 */
using System;
using System.Windows.Forms;
using Thunderbolt.Model;

namespace Thunderbolt
{
    public class UIPort
    {
        /// <summary>
        /// Receives a command line and returns false to stop the menu action.
        /// </summary>
        public delegate bool BasicsChecker(string commandLine);
        private const string COMMANDLINE_APPROVE_TOASTED = "APPROVE_TOASTED";

        public ToolStripMenuItem DevicesMenuItem
        {
            get;
            private set;
        }

        private frmApproveDevices approvalForm
        {
            get;
            set;
        }

        private BasicsChecker appChecker;

        /// <summary>
        /// Leaves approvalForm and DevicesMenuItem null. Only ContainsDevice and GetDevice check
        /// approvalForm for null.
        /// </summary>
        public UIPort()
        {
        }

        public UIPort(Port p, BasicsChecker func)
        {
            approvalForm = new frmApproveDevices(p);
            approvalForm.UpdateUI();
            // PortNum is zero-based here, so port 0 is labelled "Port 1".
            DevicesMenuItem = new ToolStripMenuItem(String.Format("Port {0}", p.PortNum + 1));
            DevicesMenuItem.Click += new System.EventHandler(this.DevicesToolStripMenuItem_Click);
            appChecker = func;


            // The shield icon is added only when the user is not an administrator and device
            // management requires admin rights.
            if (!LowLevelUtils.IsAdmin() && DataStore.Me.deviceManagementRequiresAdmin)
            {
                LowLevelUtils.SetUacShield(DevicesMenuItem);
            }
        }

        public bool IsApprovalRelevant
        {
            get
            {
                return approvalForm.port.IsDevicesApprovalRelevant;
            }
        }

        public bool IsApprovalNeeded
        {
            get
            {
                return (approvalForm.port.IsDevicesApprovalNeeded);
            }
        }

        public frmApproveDevices DevicesApprovalForm
        {
            get
            {
                return approvalForm;
            }
        }

        public bool IsDevicesFormRelevant
        {
            get
            {
                // Unlike IsApprovalRelevant, this checks the port for null before reading it.
                return (approvalForm.port != null && approvalForm.port.IsDevicesApprovalRelevant);
            }
        }

        public bool ContainsDevice(string UUID)
        {
            return (approvalForm != null && approvalForm.port != null && approvalForm.port.ContainsDevice(UUID));
        }

        public Device GetDevice(string UUID)
        {
            if (approvalForm!=null && approvalForm.port!=null)
            {
                return approvalForm.port.GetDevice(UUID);
            }
            return null;
        }

        public void SetNotifier(frmConnectedDevices.OtherFormsUpdater func)
        {
            approvalForm.setNotifier(func);
        }

        public void DevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // For PortNum 2 the checker receives "APPROVE_TOASTED 2". This is the raw zero-based
            // number, not the "Port 3" label.
            if (!appChecker(COMMANDLINE_APPROVE_TOASTED + " " + approvalForm.port.PortNum.ToString()))
            {
                return;
            }
            ShowDeviceApprovalForm();
        }

        public void UpdateDevicesUI(Port newPort, ref bool Closed)
        {
            approvalForm.UpdateUI(newPort, ref Closed);
        }

        public UInt32 PortNum
        {
            get
            {
                return approvalForm.port.PortNum;
            }
        }

        public void ShowDeviceApprovalForm()
        {
            approvalForm.Show();
            // Setting TopMost to true and then back to false lifts the form above other windows
            // once, without pinning it there.
            approvalForm.TopMost = true;
            approvalForm.Activate();
            approvalForm.BringToFront();
            approvalForm.TopMost = false;
        }

        /// <summary>
        /// Returns true when approval is needed from the changed depth or when the form is already
        /// visible. Otherwise it logs and returns false.
        /// </summary>
        public bool NeedToShowForm(int changedDepth)
        {
            if (approvalForm.port.IsApprovalNeededFromDepth(changedDepth) || approvalForm.Visible)
            {
                return true;
            }
            else
            {
                Logger.Instance.WriteLog("no need to show a form");
                return false;
            }
        }

        /// <summary>
        /// Differs from NeedToShowForm by testing IsClosed rather than Visible, so a form that has
        /// not been closed is shown again.
        /// </summary>
        public void ShowApprovalFormIfNeeded(int changedDepth)
        {
            if (!approvalForm.IsClosed || approvalForm.port.IsApprovalNeededFromDepth(changedDepth))
            {
                Logger.Instance.WriteLog("showing devices approval");
                ShowDeviceApprovalForm();
            }
        }
    }
}
