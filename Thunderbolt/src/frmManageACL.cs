/*
 * Lists the approved entries returned by DataStore.Me.GetACLEntries in a read-only grid and marks
 * each one connected when its UUID matches a device on any current port. The radio buttons choose
 * between the device view and the computer view, and each change rebuilds the grid through
 * PopulateACL. The two remove buttons pass each row's UUID cell to Wmi.DeleteACLEntry, drop the
 * rows from the grid, and then invoke the callback given to setNotifier. Loading and removal run
 * only when both ServiceUtils checks return true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Thunderbolt.Resources;
using System.Linq;
namespace Thunderbolt
{
    public partial class frmManageACL : Form
    {
        /// <summary>
        /// columns
        /// </summary>
        private const int COLUMN_VENDOR = 0;
        /// <summary>
        /// These indices must follow the order of the designer's Columns.AddRange call: vendor,
        /// name, connected, UUID.
        /// </summary>
        private const int COLUMN_NAME = 1;
        private const int COLUMN_CONNECTED = 2;
        private const int COLUMN_UUID = 3;


        /// <summary>
        /// flags for connection status filter.
        /// </summary>
        private int FILTER_ALL_DEVICES;
        private int FILTER_ONLY_CONNECTED_DEVICES;    

        /// <summary>
        /// Reference for changes notification in other forms.
        /// </summary>
        private frmConnectedDevices.OtherFormsUpdater ChangeNotifier;


        /// <summary>
        /// If either ServiceUtils check returns false, the grid is left empty and both remove
        /// buttons keep their designer state.
        /// </summary>
        public frmManageACL()
        {
            InitializeComponent();
            ChangeNotifier = null;
            if (ServiceUtils.CheckIfServiceExists())
            {
                if (ServiceUtils.CheckAndStartService())
                {
                    DataStore.Me.UpdateACL();
                    refresh();
                    // Sorting the connected column descending puts rows whose box is checked
                    // (true) above the unchecked ones.
                    dataACL.Sort(dataACL.Columns[COLUMN_CONNECTED], ListSortDirection.Descending);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Dispose();
        }
        
        /// <summary>
        /// if any changes happens in devices, it will be called by some other forms.
        /// </summary>
        public void ExternalRefresh()
        {
            refresh();
        }

        private void refresh()
        {
            PopulateACL();
        }

        /// <summary>
        /// The stored callback receives this form after entries are removed, so other forms can
        /// refresh.
        /// </summary>
        public void setNotifier(frmConnectedDevices.OtherFormsUpdater func)
        {
            this.ChangeNotifier = func;
        }

        #region event handlers

        private void frmManageACL_Load(object sender, EventArgs e)
        {
            // Centres the form on the primary screen's working area; for example, a 1920x1040 area
            // and a 600x400 form give the location (660, 320).
            this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
            dataACL.SetVerticalBar();
        }

        /// <summary>
        /// Does nothing when no row is selected. Otherwise, after the user confirms, each selected
        /// row's UUID is deleted and the row is removed, and both buttons are disabled once the
        /// grid is empty.
        /// </summary>
        private void cmdRemoveSelectedDevices_Click(object sender, EventArgs e)
        {
            try
            {
                if (dataACL.SelectedRows.Count == 0)
                {
                    return;
                }

                if (MessageBox.Show(StringTable.WARNING_REMOVE_DEVICE_FROM_ACL, Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    if (ServiceUtils.CheckIfServiceExists() && ServiceUtils.CheckAndStartService())
                    {
                        foreach (DataGridViewRow dvr in dataACL.SelectedRows)
                        {
                            // The UUID column is the only key passed to the deletion call; vendor
                            // and name are for display only.
                            Wmi.DeleteACLEntry(dvr.Cells[COLUMN_UUID].Value.ToString());
                            dataACL.Rows.Remove(dvr);
                        }

                        if (dataACL.RowCount == 0)
                        {
                            cmdRemoveSelectedDevices.Enabled = false;
                            cmdRemoveAllDevices.Enabled = false;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                if (ChangeNotifier != null)
                {
                    ChangeNotifier(this);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops unless the user answers Yes and both service checks pass. It then deletes every
        /// row's UUID first and clears the grid in one step.
        /// </summary>
        private void cmdRemoveAllDevices_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(StringTable.WARNING_REMOVE_ALL_DEVICES_FROM_ACL, Text,
              MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                return;
            }
            if (!ServiceUtils.CheckIfServiceExists() || !ServiceUtils.CheckAndStartService()) { return; }
            try
            {
                foreach (DataGridViewRow dvr in dataACL.Rows)
                {
                    Wmi.DeleteACLEntry(dvr.Cells[COLUMN_UUID].Value.ToString());
                }
                dataACL.Rows.Clear();

                cmdRemoveSelectedDevices.Enabled = false;
                cmdRemoveAllDevices.Enabled = false;

                if (ChangeNotifier != null)
                {
                    ChangeNotifier(this);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Clears and refills the grid from the current ACL entries, so calling it again never
        /// duplicates rows.
        /// </summary>
        private void PopulateACL()
        {
            dataACL.Rows.Clear();
            // The vendor column is shown only in the device view.
            dataACL.Columns[COLUMN_VENDOR].Visible = rbtnDevices.Checked;
            bool connected;
            foreach (ACLEntry aclEntry in DataStore.Me.GetACLEntries())
            {
                connected = false;
                // The device view keeps only entries with IsEP set, and the computer view keeps
                // only entries with IsComputer set.
                if ((rbtnDevices.Checked && !aclEntry.IsEP) ||
                    (rbtnP2P.Checked && !aclEntry.IsComputer))
                {
                    continue;
                }
                //check if this device is connected.
                foreach (Port port in DataStore.Me.GetPorts())
                {
                    // The |= keeps the flag true once any port matches. Because && binds tighter
                    // than ||, this reads as: a matching device on this port, or a non-null P2P
                    // device whose UUID matches. With two ports where only the second matches, the
                    // flag ends as true.
                    connected |= port.Devices.Values.Any(dev => dev.UUID == aclEntry.UUID)|| port.P2PDevice!=null && port.P2PDevice.UUID == (aclEntry.UUID);
                }
                //process && add&show acl entry.
                DataGridViewRow row = new DataGridViewRow();
                DataGridViewTextBoxCell cellVendor = new DataGridViewTextBoxCell();
                DataGridViewTextBoxCell cellName = new DataGridViewTextBoxCell();
                DataGridViewCheckBoxCell cellConnected = new DataGridViewCheckBoxCell();
                DataGridViewTextBoxCell cellUUID = new DataGridViewTextBoxCell();

                
                cellVendor.Value = aclEntry.Vendor;
                // The name column shows Model in the device view and ComputerName in the computer
                // view.
                cellName.Value = rbtnDevices.Checked ? aclEntry.Model : aclEntry.ComputerName;
                cellConnected.Value = connected;
                cellUUID.Value = aclEntry.UUID;
                                
                row.Cells.Add(cellVendor);
                row.Cells.Add(cellName);
                row.Cells.Add(cellConnected);
                row.Cells.Add(cellUUID);

                dataACL.Rows.Add(row);

            }
            // Both remove buttons are enabled only when the filtered grid has at least one row.
            cmdRemoveSelectedDevices.Enabled = (dataACL.RowCount != 0);
            cmdRemoveAllDevices.Enabled = (dataACL.RowCount != 0);
        }

        /// <summary>
        /// Switching views raises CheckedChanged on both radio buttons, so the grid is rebuilt
        /// twice; the clear at the start of PopulateACL keeps the result the same.
        /// </summary>
        private void rbtnP2P_CheckedChanged(object sender, EventArgs e)
        {
            PopulateACL();
        }

        private void rbtnDevices_CheckedChanged(object sender, EventArgs e)
        {
            PopulateACL();
        }

        
    }
}
