/*
 * Shows the devices on one Thunderbolt port in seven fixed slots (label, icon, combo box and the
 * chain picture before it), lets the user choose a connection mode for each, and sends the choices
 * through Wmi. The constructor builds its own Port, and UpdateUI fills slots from it.
 * UpdateUI(Port, ref bool) compares a newer snapshot, removes slots from the first changed
 * position and adds the new devices back. Each combo change checks the device's errors and
 * warnings, and later combos are enabled or disabled to match. Pressing OK writes the decisions
 * under TBTLocks.InARefreshLock, and closing only hides the form. The slots, port.Devices keyed by
 * chain index, the pending-decision index and the open message box are state shared by all of
 * these.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using Thunderbolt.Model;

namespace Thunderbolt
{
    /// <summary>
    /// The designer fields and InitializeComponent are in this same class, so each slot control is
    /// both a field and a child in Controls that GetControls finds by name.
    /// </summary>
    public class frmApproveDevices : Form
    {
        /// <summary>
        /// Number of slots (indexes 0 to 6). ResizeFormToFitDevicesInChain uses it to work out how
        /// many empty slots to take out of the form height.
        /// </summary>
        private const int MAX_THUNDERBOLT_DEVICES_IN_CHAIN = 7;
        /// <summary>
        /// Height added or removed for one device row when a slot is shown or hidden after the
        /// handle exists.
        /// </summary>
        private const int HEIGHT_OF_DEVICE_CONTROL_SPACE = 53;
        /// <summary>
        /// The bottom row takes less space, so the first empty slot removed in
        /// ResizeFormToFitDevicesInChain subtracts this value instead of a full row.
        /// </summary>
        private const int HEIGHT_OF_LAST_DEVICE_CONTROL_SPACE = 21;
        private const int MAX_HOST_PORTS = 2;
        /// <summary>
        /// Names longer than this are cut to 40 characters and passed through the ELLIPSIS format
        /// string. A 43-character name is kept as it is.
        /// </summary>
        private const int MAX_LENGHT_DEVICE_NAME = 43;
        /// <summary>
        /// A prefix plus the chain index gives a control name, such as the prefix followed by 3 for
        /// slot 3. GetControls and the combo handler depend on the designer names following this
        /// pattern.
        /// </summary>
        private const string PREFIX_DEVICE_LABEL = "lblTbtDev_";
        private const string PREFIX_DEVICE_COMBOBOX = "cboTbtDev_";
        private const string PREFIX_DEVICE_PICTUREBOX = "picTbtDev_";
        /// <summary>
        /// picChain_k sits between slot k and slot k+1, so slot n is paired with picChain_(n-1),
        /// and only picChain_0 to picChain_5 exist.
        /// </summary>
        private const string PREFIX_TBT_CHAIN_PICTURE = "picChain_";
        /// <summary>
        /// Sentinel used in two ways: no device is waiting for a decision, and no chain position is
        /// tied to the open warning.
        /// </summary>
        private const int NO_USER_DECISION_REQUIRED = -1;

        /// <summary>
        /// Form height read in the constructor after InitializeComponent.
        /// ResizeFormToFitDevicesInChain uses it as the baseline before it removes empty rows.
        /// </summary>
        private int nStartingFormHeight;
        /// <summary>
        /// Not null only while ShowMessageBox is waiting on its modal dialog. Chain updates can
        /// then close it through CloseMessageBox.
        /// </summary>
        private frmMessageBox MessageBoxEx;
        public Port port{ get; private set;}
        /// <summary>
        /// Makes the Height changes in add, remove and resize take turns. Each wait has a
        /// one-second timeout.
        /// </summary>
        private Mutex mResizeMutex = new Mutex();        
        /// <summary>
        /// Chain index of the first device seen in DontConnect mode when its slot was filled.
        /// cmdOK_Click reads it to decide which confirmation to ask for.
        /// </summary>
        private int nUserDecisionRequiredInit = NO_USER_DECISION_REQUIRED;
        /// <summary>
        /// True only for warnings shown through the chain-position overload or from cmdOK_Click.
        /// When set, device changes are allowed to close the open box.
        /// </summary>
        private bool MessageBoxExCloseOnChange;
        /// <summary>
        /// Chain position whose combo opened the current warning. UpdateUI closes that box when the
        /// first changed position is at or before it.
        /// </summary>
        private int posOfMessage = NO_USER_DECISION_REQUIRED;

        public int UserDecisionRequiredInit 
        {
            get
            {
                return nUserDecisionRequiredInit;
            }
            set
            {
                nUserDecisionRequiredInit = value;
            }
        }

        /// <summary>
        /// Example: a 50-character name keeps its first 40 characters, which are then formatted
        /// with ELLIPSIS. Any name of 43 characters or fewer is left alone.
        /// </summary>
        private void DeviceNameFormat(ref string name)
        {
            if (name.Length > MAX_LENGHT_DEVICE_NAME)
            {
                StringBuilder s = new StringBuilder();
                s.Append(name);
                // Setting StringBuilder.Length to a smaller value cuts the content to that many
                // characters.
                s.Length = 40;             
                name = String.Format(Resources.StringTable.ELLIPSIS, s.ToString());
            }
        }

        /// <summary>
        /// A Yes/No warning that chain changes never close.
        /// </summary>
        private DialogResult MessageBoxWarning(string text, string UID)
        {
            return ShowMessageBox(text, 0, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, false);
        }

        /// <summary>
        /// Stores chainPos before showing the dialog so that UpdateUI can tell whether a change in
        /// the chain affects this question. cmdOK_Click passes the sentinel, so its warnings are
        /// closed only by AddThunderboltDevice or by the chain emptying.
        /// </summary>
        private DialogResult MessageBoxWarning(string text, int chainPos)
        {
            posOfMessage = chainPos;
            return ShowMessageBox(text, 0, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, true);
        }

        private void MessageBoxError(string text, string UID)
        {
            ShowMessageBox(text, 0, MessageBoxButtons.OK, MessageBoxIcon.Error, false);
        }
       
        /// <summary>
        /// h goes to frmMessageBox unchanged. The non-certified error passes 30 here, and the other
        /// callers pass 0.
        /// </summary>
        private void MessageBoxError(string text, int h, string UID)
        {
            ShowMessageBox(text, h, MessageBoxButtons.OK, MessageBoxIcon.Error, false);
        }

        /// <summary>
        /// Blocks until the dialog ends, either by the user or by CloseMessageBox from a chain
        /// update. mResult is read before the box is disposed. MessageBoxEx is then set to null so
        /// other methods see that no box is open.
        /// </summary>
        public DialogResult ShowMessageBox(string text, int h, MessageBoxButtons buttons, MessageBoxIcon icon, bool close)
        {
            MessageBoxExCloseOnChange = close;
            MessageBoxEx = new frmMessageBox(text, this.Text, h, buttons, icon);
            MessageBoxEx.ShowDialog();
            DialogResult dlgResult = MessageBoxEx.mResult;

            if (MessageBoxEx != null)
            {
                MessageBoxEx.Dispose();
                MessageBoxEx = null;
                System.GC.Collect();
            }
            return dlgResult;
        }

        /// <summary>
        /// The window title shows the port number counted from 1 (PortNum + 1). IsClosed stays true
        /// until the Load handler runs.
        /// </summary>
        public frmApproveDevices(Port p)
        {
            InitializeComponent();
            IsClosed = true;
            port = new Port(p);
            
            Text = string.Format(Resources.StringTable.INFO_NEW_DEVICES_ATTACHED_TITLE, port.PortNum + 1);

            nStartingFormHeight = this.Height;
        }      

        /// <summary>
        /// Fills a slot for each approvable device and drops the rest from port.Devices. Keys are
        /// collected first and removed after the loop because a dictionary can't change while it is
        /// being enumerated.
        /// </summary>
        public void UpdateUI()
        {
            List<uint> toRemove = new List<uint>();
            foreach (KeyValuePair<uint, Device> dev in port.Devices)
            {
                if (dev.Value.ApprovableDevice)
                {
                    AddThunderboltDevice(dev.Value, (int)dev.Key);
                }
                else
                    toRemove.Add(dev.Key);
            }
            foreach (uint i in toRemove)
                port.Devices.Remove(i);
        }

        /// <summary>
        /// True from construction until Load, and again each time the close handler hides the form.
        /// </summary>
        public bool IsClosed { get; set; }
        /// <summary>
        /// Raised from OnFormClosing with null sender and null arguments.
        /// </summary>
        public event EventHandler OnApprovedFormClosing;
        /// <summary>
        /// Called with this form when the user closes it without pressing OK.
        /// </summary>
        private frmConnectedDevices.OtherFormsUpdater ChangeNotifier;
        public void setNotifier(frmConnectedDevices.OtherFormsUpdater func)
        {
            ChangeNotifier = func;
        }
        /// <summary>
        /// Merges a newer port snapshot into the shown chain and sets Closed to true when the form
        /// was hidden. Example: shown keys 0 to 3 and a new snapshot that differs from index 2 on.
        /// Slots 3 and 2 are removed, then keys 2 up to the new maximum are added, stopping at the
        /// first device that isn't approvable.
        /// </summary>
        public void UpdateUI(Port newPort, ref bool Closed)
        {
            // When no device in the snapshot is free of errors, nothing is left to approve, so the
            // whole chain is cleared and the form is hidden.
            if (newPort.Devices.Count(d => d.Value.Errors == 0) < 1)
            {
                Closed = true;
                if (MessageBoxExCloseOnChange && MessageBoxEx != null)
                {
                    MessageBoxEx.CloseMessageBox(null);
                }
                Hide();
                // -1 when empty so the clearing loop doesn't run. It clears from the highest key
                // down so that each slot is hidden in turn.
                int maxDevInChain = port.Devices.Count > 0 ? (int)port.Devices.Keys.Max() : -1;
                for (int i = maxDevInChain; i >= 0; i--)
                {
                    RemoveThunderboltDevice(i);
                    port.Devices.Remove((uint)i);
                }
            }
            else
            { 
                Closed = false;
                int firstNotEqual;
                if (!port.ComparePorts(newPort, true, out firstNotEqual))
                {
                    if (port.Devices.Count > 0)
                    {
                        uint maxExistingDevInChain = port.Devices.Keys.Max();
                        // Removes from the top down to the first changed index. It stops at a
                        // device that has errors, and that device and everything below it stay
                        // shown.
                        for (int i = (int)maxExistingDevInChain; i >= firstNotEqual; i--)
                        {
                            if (port.Devices.ContainsKey((uint)i) && port.Devices[(uint)i].Errors != 0)
                            {
                                break;
                            }
                            RemoveThunderboltDevice(i);
                            port.Devices.Remove((uint)i);
                        }
                        // Closes a warning opened for a position at or after the first difference,
                        // because that answer no longer matches the chain.
                        if (firstNotEqual != NO_USER_DECISION_REQUIRED && posOfMessage != NO_USER_DECISION_REQUIRED && firstNotEqual <= posOfMessage && MessageBoxExCloseOnChange && MessageBoxEx != null)
                        {
                            MessageBoxEx.CloseMessageBox(null);
                        }
                    }
                    // Expects newPort to contain every key from firstNotEqual up to its maximum.
                    // Dictionary.Add needs each key to be missing from port.Devices, and the
                    // removal loop above clears keys from the top down.
                    for (int i = firstNotEqual; i <= newPort.Devices.Keys.Max(); i++)
                    {
                        if (!newPort.Devices[(uint)i].ApprovableDevice)
                        {
                            break;
                        }
                        port.Devices.Add((uint)i, newPort.Devices[(uint)i]);

                        AddThunderboltDevice(port.Devices[(uint)i], i);
                    }
                }
            }
        }

        /* 
         * Removes Thunderbolt device from form at given index
         */
        public void RemoveThunderboltDevice(int nIndex)
        {
            // Names of dynamic controls are build using fixed strings and device chain index
            Label tempDevLblName=null;
            PictureBox tempDevPicIcon=null, tempChainIcon=null;
            ComboBox tempDevCboValue=null;

            // Index 0 has no chain picture, so that reference stays null. The label, icon and
            // combo must all exist or nothing is changed.
            GetControls(nIndex, ref tempDevLblName, ref tempDevCboValue, ref tempDevPicIcon, ref tempChainIcon);

            if (tempDevPicIcon == null || tempDevLblName == null || tempDevCboValue == null)
            {
                return;
            }
            // A pending decision at or after the removed slot no longer holds. UpdateDeviceIcon
            // records it again when a slot is filled.
            if (UserDecisionRequiredInit >= nIndex)
            {
                UserDecisionRequiredInit = NO_USER_DECISION_REQUIRED;
            }

            tempDevPicIcon.Image = null;
            toolTip1.SetToolTip(tempDevPicIcon, string.Empty);
            tempDevLblName.Hide();
            tempDevPicIcon.Hide();
            tempDevCboValue.Hide();

            // A combo with two items had its "do not connect" item removed. It is put back at the
            // top so the next device shown in this slot starts from the full three-item list.
            if (tempDevCboValue.Items.Count == 2)
            {
                tempDevCboValue.Items.Insert(0, Resources.StringTable.DECISION_DO_NOT_CONNECT);
            }
            if (tempChainIcon != null)
            {
                tempChainIcon.Hide();
            }

            // Before the handle exists, Height isn't adjusted here. ResizeFormToFitDevicesInChain
            // in Load sets it from the device count instead.
            if (IsHandleCreated)
            {
                // Resize Form to fit with remouving device from chain
                mResizeMutex.WaitOne(1000);
                this.Height = this.Height - HEIGHT_OF_DEVICE_CONTROL_SPACE;
                mResizeMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Scans this.Controls once for the slot's names. A reference is written only when its
        /// control is found, so callers pass variables that start as null.
        /// </summary>
        private void GetControls( int nIndex, ref Label tempDevLblName, ref ComboBox tempDevCboValue, ref PictureBox tempDevPicIcon, ref PictureBox tempChainIcon)
        {
            // Names of dynamic controls are build using fixed strings and device chain index
            string DeviceLabelName = PREFIX_DEVICE_LABEL + nIndex.ToString();
            string DeviceComboBoxName = PREFIX_DEVICE_COMBOBOX + nIndex.ToString();
            string DevicePictureBoxName = PREFIX_DEVICE_PICTUREBOX + nIndex.ToString();
            string DeviceChainPictureName = "";
            if (nIndex > 0)
            {
                // Slot n uses the chain picture one index lower.
                DeviceChainPictureName = PREFIX_TBT_CHAIN_PICTURE + (nIndex - 1).ToString();
            }

            foreach (Control c in this.Controls)
            {
                if (c.Name.Equals(DeviceLabelName))
                    tempDevLblName = (Label)c;
                else if (c.Name.Equals(DeviceComboBoxName))
                    tempDevCboValue = (ComboBox)c;
                else if (c.Name.Equals(DevicePictureBoxName))
                    tempDevPicIcon = (PictureBox)c;
                else if (c.Name.Equals(DeviceChainPictureName))
                    tempChainIcon = (PictureBox)c;
            }
        }

        /* 
         * Adds new Thunderbolt device label and combo box to form.
         * Labels and combo boxes are ordered acording to device position in chain. 
         */
        public void AddThunderboltDevice(Device newDevice, int nIndex)
        {
            // The chain is changing, so any warning that may close on change is closed before the
            // slot is filled.
            if (MessageBoxExCloseOnChange && MessageBoxEx != null)
            {
                MessageBoxEx.CloseMessageBox(null);
            }
            // Names of dynamic controls are build using fixed strings and device chain index
            Label tempDevLblName = null;
            PictureBox tempDevPicIcon = null, tempChainIcon = null;
            ComboBox tempDevCboValue = null;

            GetControls(nIndex, ref tempDevLblName, ref tempDevCboValue, ref tempDevPicIcon,ref tempChainIcon);

            // The icon and label must both exist, and a missing combo also leaves the slot hidden
            // and the height unchanged.
            if (tempDevPicIcon != null && tempDevLblName != null)
            {
                if (tempDevCboValue == null)
                    return;

                // Runs before UpdateComboValue because errors found here force ConnectionMode and
                // ConnectionModeDefault to DontConnect, and the combo must show that value.
                UpdateDeviceIcon(newDevice, nIndex, tempDevPicIcon);
                tempDevPicIcon.Show();

                UpdateDeviceNameLabel(newDevice, tempDevLblName);
                tempDevLblName.Show();

                UpdateComboValue(newDevice, tempDevCboValue);               
                // A combo is disabled when the previous slot is disabled or is set to "do not
                // connect", meaning index 0 with three items. Slot 0 keeps its current Enabled
                // state.
                if (nIndex > 0)
                {
                    string DeviceComboBoxName = PREFIX_DEVICE_COMBOBOX + (nIndex - 1).ToString();
                    foreach (Control c in this.Controls)
                    {
                        if (c.Name.Equals(DeviceComboBoxName))
                        {
                            if (c.Enabled == false)
                                tempDevCboValue.Enabled = false;
                            else if (((ComboBox)c).SelectedIndex == 0 && ((ComboBox)c).Items.Count == 3)
                                tempDevCboValue.Enabled = false;
                            else
                                tempDevCboValue.Enabled = true;
                        }
                    }
                }

                tempDevCboValue.Show();                

                if (tempChainIcon != null)
                {
                    tempChainIcon.Show();
                }

                // Each slot shown after the handle exists adds one row of height, which matches
                // the row that RemoveThunderboltDevice subtracts.
                if (IsHandleCreated)
                {
                    // Resize Form to fit with new device in chain
                    mResizeMutex.WaitOne(1000);
                    this.Height = this.Height + HEIGHT_OF_DEVICE_CONTROL_SPACE;
                    mResizeMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Turns a combo position into a mode. When the saved default isn't DontConnect, the "do
        /// not connect" item was removed and later positions moved up by one. Example: position 0
        /// then maps to enum value 1. Otherwise positions map directly to enum values.
        /// </summary>
        private ThunderBoltConnectionMode GetSelectedConnectionMode(int index, Device d)
        {
            if (d.ConnectionModeDefault != ThunderBoltConnectionMode.DontConnect)
                index++;
            return (ThunderBoltConnectionMode)index;
        }

        /* 
         * Update the device icon depends on device state 
        */
        private void UpdateDeviceIcon(Device newDevice, int nIndex, PictureBox tempDevPicIcon)
        {
            // Records only the first DontConnect device. The check runs before the error checks
            // below, so a device forced to DontConnect there isn't recorded unless it already had
            // that mode.
            if (UserDecisionRequiredInit.Equals(NO_USER_DECISION_REQUIRED) && newDevice.ConnectionMode == ThunderBoltConnectionMode.DontConnect)
            {
                UserDecisionRequiredInit = nIndex;
            }
            string strTooltip = String.Empty;
            // Peer-to-peer devices get image 2 and return at once: no error handling and no
            // tooltip.
            if (newDevice.Type.Equals(DeviceType.P2P))
            {
                tempDevPicIcon.Image = imageList1.Images[2];
                return;
            }
            // Errors are checked in this order: first-depth error, non-certified error, then
            // security-level error. An error forces both the current and the default mode to
            // DontConnect, so the combo keeps its "do not connect" item and that item is selected.
            if (newDevice.FirstDepthError)
            {
                newDevice.ConnectionMode = ThunderBoltConnectionMode.DontConnect;
                newDevice.ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;

                strTooltip = Resources.StringTable.ERROR_GPU_DEVICE_NOT_AT_FIRST_POS_ICON_STRING;
            }
            else if (newDevice.NonCertError)
            {
                newDevice.ConnectionMode = ThunderBoltConnectionMode.DontConnect;
                newDevice.ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;

                strTooltip = Resources.StringTable.ERROR_NON_CERTIFIED_DEVICE_ICON_STRING;
            }
            else if (newDevice.NonSL2DeviceError)
            {
                newDevice.ConnectionMode = ThunderBoltConnectionMode.DontConnect;
                newDevice.ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;
                strTooltip = Resources.StringTable.ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL;
            }
            else if (newDevice.NonCertifiedWarning)
            {
                strTooltip = Resources.StringTable.WARNING_NON_CERTIFIED_DEVICE_ICON_STRING;
            }
            else if (newDevice.FirstDepthWarning)
            {

                strTooltip = Resources.StringTable.WARNING_NOT_FIRST_DEPTH_ICON_STRING;
            }
            // Image 1 is used for errors and image 0 for warnings. With neither, the image stays
            // null, as RemoveThunderboltDevice left it.
            if (newDevice.FirstDepthError || newDevice.NonCertError || newDevice.NonSL2DeviceError)
                tempDevPicIcon.Image = imageList1.Images[1];
            else if (newDevice.FirstDepthWarning || newDevice.NonCertifiedWarning)
                tempDevPicIcon.Image = imageList1.Images[0];

            // RemoveThunderboltDevice clears the tooltip, so an empty string here leaves the slot
            // with no tooltip.
            if (!string.IsNullOrEmpty(strTooltip))
            {
                toolTip1.SetToolTip(tempDevPicIcon, strTooltip);
            }
        }

        /* 
         * Update the wanted label with the specific device label and adjust text to fit device title in chain
        */
        private void UpdateDeviceNameLabel(Device newDevice, Label tempDevLblName)
        {
            // The name is cut to fit before it goes into the slot label.
            string deviceName = newDevice.DeviceStringDesc;
            DeviceNameFormat(ref deviceName);
            tempDevLblName.Text = deviceName;
        }

        /* 
         * Update the wanted combobox with the saved value
         * DON'T CONNECT cannot be selected as initial value
        */
        private static void UpdateComboValue(Device newDevice, ComboBox tempDevCboValue)
        {
            // When the mode is past the end of the current items, the first item is selected. When
            // the default is saved and not DontConnect, and the combo still has one item per enum
            // value, the "do not connect" item is removed and the selection moves back one.
            // Example: a mode and default of 2 with three items removes item 0 and selects 1.
            if (newDevice.ConnectionMode < (ThunderBoltConnectionMode)tempDevCboValue.Items.Count)
            {
                if (newDevice.ConnectionModeDefault != ThunderBoltConnectionMode.DontConnect && tempDevCboValue.Items.Count == Enum.GetValues(typeof(ThunderBoltConnectionMode)).Length)
                {
                    tempDevCboValue.Items.RemoveAt(0);
                    tempDevCboValue.SelectedIndex = ((int)newDevice.ConnectionMode) - 1;
                }
                else
                    tempDevCboValue.SelectedIndex = ((int)newDevice.ConnectionMode);
            }
            else
            {
                tempDevCboValue.SelectedIndex = 0;
            }
        }

        /* 
         * Event that called when form is loaded
         * Alignes form to port and removes spaces from gui if chain small ( chain is number of devices in port )
         * Sets form default values
        */
        private void frmApproveDevices_Load(object sender, EventArgs e)
        {
            // Align window in the middle of the screen
            Location = new Point((Screen.PrimaryScreen.WorkingArea.Width / 2) - (Width / 2), (Screen.PrimaryScreen.WorkingArea.Height / 2) - (Height / 2));
            Location = new Point(Location.X + (((int)port.PortNum * 250) - 125), Location.Y + ((int)port.PortNum * 45));
            // Align window with devices chain in port
            ResizeFormToFitDevicesInChain();

            //Transparet chain picture box
            Bitmap tbtChain = Thunderbolt.Properties.Resources.tbt_chain;
            // White is made transparent on the one shared bitmap, which all six chain pictures
            // then show.
            tbtChain.MakeTransparent(Color.White);
            picChain_0.Image = tbtChain;
            picChain_1.Image = tbtChain;
            picChain_2.Image = tbtChain;
            picChain_3.Image = tbtChain;
            picChain_4.Image = tbtChain;
            picChain_5.Image = tbtChain;
            // The form counts as open only after layout and images are set.
            IsClosed = false;
        }

        /// <summary>
        /// Starts from the designer height and takes out the empty slots. Devices with errors count
        /// as empty. Example: 3 devices, none with errors: 4 empty slots, so 21 + 3 × 53 = 180
        /// pixels are removed. With 7 devices nothing is removed.
        /// </summary>
        private void ResizeFormToFitDevicesInChain()
        {
            mResizeMutex.WaitOne(1000);
            // Add size to contain all devices in chain 
            this.Height = nStartingFormHeight;
            int toResize = 0;
            // Decrease from number of desired devices in chain
            // the number of CONNECTED DEVICES.
            // to get the number of devices that are not in the chain.
            int errorsCount = port.Devices.Count(d => d.Value.Errors != 0);//count only errorts
            int decrease = MAX_THUNDERBOLT_DEVICES_IN_CHAIN- port.Devices.Count + errorsCount;
            if (decrease > 0)
            {
                // First decrease height of last device control
                toResize += HEIGHT_OF_LAST_DEVICE_CONTROL_SPACE;
                decrease--;

                // Decrease height for all other controls.
                toResize += decrease * HEIGHT_OF_DEVICE_CONTROL_SPACE;

                this.Height = this.Height - toResize; // Remouve devices
            }
            mResizeMutex.ReleaseMutex();
        }

        /// <summary>
        /// The slot index comes from the text after the last underscore in the combo name. A name
        /// that doesn't parse gives -1, which is then ignored.
        /// </summary>
        private void DeviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {          
            ComboBox cmbSender = (ComboBox)sender;
            string strIndex = "";
            if (cmbSender.SelectedIndex == -1)
            {
                return;
            }           

            strIndex = cmbSender.Name.Substring(cmbSender.Name.LastIndexOf("_") + 1);

            int i;
            if (!int.TryParse(strIndex, out i))
                i = -1;

            // Uses port.Devices.Count as the bound, so it expects chain keys to run from 0 with no
            // gaps.
            if (i < port.Devices.Count && i >= 0)
            {
                Device dev = port.Devices[(uint)i];
                bool userDeclined = false;
                // Checks only happen when a device moves away from DontConnect. Setting
                // SelectedIndex back to 0 raises this handler again, and that second call just
                // stores the mode for position 0.
                if(dev.ConnectionMode == ThunderBoltConnectionMode.DontConnect && cmbSender.SelectedIndex != 0)
                {
                    if (dev.FirstDepthError)
                    {
                        MessageBoxError(Resources.StringTable.ERROR_GPU_DEVICE_ICON_STRING, dev.UUID);
                        cmbSender.SelectedIndex = 0;
                    }
                    else if (dev.NonSL2DeviceError)
                    {
                        MessageBoxError(Resources.StringTable.ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL, dev.UUID);
                        cmbSender.SelectedIndex = 0;
                    }
                    else
                    {
                        if (dev.NonCertError)
                        {
                            MessageBoxError(Resources.StringTable.ERROR_FIRMWARE_DOESNT_ALLOW_NON_CERT_DEVICES, 30, dev.UUID);
                            cmbSender.SelectedIndex = 0;
                        }
                        else if (dev.NonCertifiedWarning)
                        {
                            // The chosen mode is stored before the warning is shown, so the device
                            // already holds it while the box is open. A "No" answer sets it back
                            // and marks the choice as declined, so the first-depth warning is
                            // skipped.
                            dev.ConnectionMode = GetSelectedConnectionMode(cmbSender.SelectedIndex, dev);
                            if (MessageBoxWarning(Resources.StringTable.WARNING_NON_CERT_DEVICE_CONNECTION, i) != DialogResult.Yes)
                            {
                                cmbSender.SelectedIndex = 0;
                                dev.ConnectionMode = GetSelectedConnectionMode(cmbSender.SelectedIndex, dev);
                                userDeclined = true;
                            }
                        }
                        if (!userDeclined && dev.FirstDepthWarning)
                        {
                            dev.ConnectionMode = GetSelectedConnectionMode(cmbSender.SelectedIndex, dev);
                            if (MessageBoxWarning(Resources.StringTable.WARNING_NOT_FIRST_DEPTH_DEVICE_CONNECTION, i) != DialogResult.Yes)
                            {
                                cmbSender.SelectedIndex = 0;
                                dev.ConnectionMode = GetSelectedConnectionMode(cmbSender.SelectedIndex, dev);
                                userDeclined = true;
                            }
                        }
                    }
                }

                // After an error the combo is already back at 0, so this stores the mode for that
                // position.
                if (!userDeclined)
                    dev.ConnectionMode = GetSelectedConnectionMode(cmbSender.SelectedIndex, dev); 
                
                // Check if this is last connected device in chain of this port
                for (int j = i + 1; j < port.Devices.Count; j++)
                {
                    string devComboBoxName = PREFIX_DEVICE_COMBOBOX + j.ToString();
                    foreach (Control c in this.Controls)
                    {
                        if (c.Name.Equals(devComboBoxName))
                        {
                            ComboBox nextCboDevice = (ComboBox)c;

                            if (cmbSender.SelectedIndex.Equals(0) && dev.ConnectionModeDefault == ThunderBoltConnectionMode.DontConnect)
                            {
                                nextCboDevice.Enabled = false;
                                break;
                            }
                            nextCboDevice.Enabled = true;
                            Device d = port.Devices[(uint)j];
                            if (nextCboDevice.SelectedIndex.Equals(0) && (d.ConnectionModeDefault == ThunderBoltConnectionMode.DontConnect))
                                return;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds InARefreshLock while the decisions are sent. Returning early at any point leaves
        /// the form open with nothing sent.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            Logger.Instance.WriteLog("cmdOK_Click: attempt lock");
            lock (TBTLocks.InARefreshLock)
            {
                Logger.Instance.WriteLog("cmdOK_Click: InARefreshLock - lock");
                if (!ServiceUtils.CheckAndStartService())
                    return;
                // With a pending device still at DontConnect, the user confirms that nothing is
                // approved. Otherwise the confirmation is asked only if some device without errors
                // is left at DontConnect.
                if (UserDecisionRequiredInit != NO_USER_DECISION_REQUIRED)//There's a device to decide 
                {
                    bool notAllApproved = false;
                    Device dev = port.Devices[(uint)UserDecisionRequiredInit];
                    if (dev.ConnectionMode == ThunderBoltConnectionMode.DontConnect)//No device is approved
                    {
                        if (MessageBoxWarning(Resources.StringTable.WARNING_NO_ANY_DEVICE_APPROVED, NO_USER_DECISION_REQUIRED) != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (port.Devices.Values.Any(dev1 => dev1.ConnectionMode.Equals(ThunderBoltConnectionMode.DontConnect) && (dev1.Errors == 0)))
                        {
                            notAllApproved = true;
                        }
                        if (notAllApproved)
                        {
                            if (MessageBoxWarning(Resources.StringTable.WARNING_NOT_ALL_DEVICES_APPROVED, NO_USER_DECISION_REQUIRED) != DialogResult.Yes)
                            {
                                return;
                            }
                        }
                    }

                    // The service is checked again because the confirmations above can stay open
                    // for any length of time.
                    if (!ServiceUtils.CheckAndStartService())
                        return;
                }
                int i = 0;
                // i is the enumeration position, used as the slot index. Once a device is saved as
                // connected, its combo loses the "do not connect" item, which is what
                // UpdateComboValue and GetSelectedConnectionMode expect. The loop stops after the
                // first DontConnect device, so devices after it get no decision.
                foreach (Device dev in port.Devices.Values)
                {
                    Wmi.SetUserDecision(dev.UUID, dev.ConnectionMode);

                    //If the default used to be "don't approve", means the device wasn't saved before, so now we need to remove "don't approve" from the list since its not optional anymore
                    ThunderBoltConnectionMode prevDefault = dev.ConnectionModeDefault;

                    // Update connection mode default to connection mode
                    dev.ConnectionModeDefault = dev.ConnectionMode;
                    if (prevDefault == ThunderBoltConnectionMode.DontConnect && dev.ConnectionModeDefault != ThunderBoltConnectionMode.DontConnect)
                    {
                        Label trash = null;
                        PictureBox trash1 = null, tempChainIcon = null;
                        ComboBox tempComboBoxDeviceValue = null;
                        GetControls(i, ref trash, ref tempComboBoxDeviceValue, ref trash1, ref tempChainIcon);
                        tempComboBoxDeviceValue.Items.RemoveAt(0);
                    }
                    i++;
                    if (dev.ConnectionMode == ThunderBoltConnectionMode.DontConnect)//This is the last device we can leave in the port
                        break;
                }
            }
            // Tells OnFormClosing that the decisions were already sent, so no "notified" state is
            // written.
            UserOKed = true;
            Logger.Instance.WriteLog("cmdOK_Click: InARefreshLock - release");
            Close();
        }
        private bool UserOKed = false;
        /// <summary>
        /// Form.Close reports UserClosing, so this handles both the close button and cmdOK_Click.
        /// Closing is always cancelled and the form is hidden, so it stays alive and can be shown
        /// again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            switch (e.CloseReason)
            {
                case CloseReason.UserClosing:
                    {
                        // Without OK, each device is marked as notified under the same lock, and
                        // the notifier is then called.
                        if (!UserOKed)
                        {
                            Logger.Instance.WriteLog("OnFormClosing: attempt lock");
                            lock (TBTLocks.InARefreshLock)
                            {
                                Logger.Instance.WriteLog("OnFormClosing: InARefreshLock - lock");
                                Logger.Instance.WriteLog("set user notified will set as notified x devices  " + port.Devices.Count);
                                foreach (Device dev in port.Devices.Values)
                                {
                                    Wmi.SetUserNotified(dev.UUID, (int)UserNotified.ErrorAndToast);
                                }
                            }
                            if (ChangeNotifier != null )
                                ChangeNotifier(this);
                            Logger.Instance.WriteLog("OnFormClosing: InARefreshLock - release");
                        }
                        int i = 0;
                        // The loop body runs at most once: it cancels the close and raises
                        // OnApprovedFormClosing if anyone is subscribed.
                        while (i < 2)
                        {
                            e.Cancel = true;
                            EventHandler handler = OnApprovedFormClosing;
                            if (handler == null)
                            {
                                break;
                            }
                            handler(null, null);
                            break;
                        }
                        UserOKed = false;
                        IsClosed = true;
                        Hide();
                    }
                    break;
            }
        }

        /// <summary>
        /// The resize mutex is closed along with the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                mResizeMutex.Close();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Designer slot controls: seven labels, icons and combos (0 to 6) and six chain pictures
        /// (0 to 5). Their names follow the prefixes used by GetControls.
        /// </summary>
        private System.Windows.Forms.Label lblHeading1;
        private System.Windows.Forms.Label lblHeading2;
        private System.Windows.Forms.Label lblNote2;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.PictureBox picChain_4;
        private System.Windows.Forms.PictureBox picChain_3;
        private System.Windows.Forms.PictureBox picChain_2;
        private System.Windows.Forms.PictureBox picChain_1;
        private System.Windows.Forms.PictureBox picChain_0;
        private System.Windows.Forms.PictureBox picTbtDev_2;
        private System.Windows.Forms.ComboBox cboTbtDev_5;
        private System.Windows.Forms.ComboBox cboTbtDev_4;
        private System.Windows.Forms.ComboBox cboTbtDev_2;
        private System.Windows.Forms.ComboBox cboTbtDev_3;
        private System.Windows.Forms.ComboBox cboTbtDev_1;
        private System.Windows.Forms.ComboBox cboTbtDev_0;
        private System.Windows.Forms.Label lblTbtDev_5;
        private System.Windows.Forms.Label lblTbtDev_4;
        private System.Windows.Forms.Label lblTbtDev_3;
        private System.Windows.Forms.Label lblTbtDev_2;
        private System.Windows.Forms.Label lblTbtDev_1;
        private System.Windows.Forms.Label lblTbtDev_0;
        private System.Windows.Forms.PictureBox picTbtDev_1;
        private System.Windows.Forms.PictureBox picTbtDev_0;
        private System.Windows.Forms.PictureBox picTbtDev_3;
        private System.Windows.Forms.PictureBox picTbtDev_4;
        private System.Windows.Forms.PictureBox picTbtDev_5;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ComboBox cboTbtDev_6;
        private System.Windows.Forms.PictureBox picTbtDev_6;
        private System.Windows.Forms.PictureBox picChain_5;
        private System.Windows.Forms.Label lblTbtDev_6;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Designer layout. Each combo gets three items from resources and the shared
        /// SelectedIndexChanged handler. imageList1 holds the three images UpdateDeviceIcon picks
        /// by index.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmApproveDevices));
            this.lblHeading1 = new System.Windows.Forms.Label();
            this.lblHeading2 = new System.Windows.Forms.Label();
            this.lblNote2 = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.picChain_4 = new System.Windows.Forms.PictureBox();
            this.picChain_3 = new System.Windows.Forms.PictureBox();
            this.picChain_2 = new System.Windows.Forms.PictureBox();
            this.picChain_1 = new System.Windows.Forms.PictureBox();
            this.picChain_0 = new System.Windows.Forms.PictureBox();
            this.picTbtDev_2 = new System.Windows.Forms.PictureBox();
            this.cboTbtDev_5 = new System.Windows.Forms.ComboBox();
            this.cboTbtDev_4 = new System.Windows.Forms.ComboBox();
            this.cboTbtDev_2 = new System.Windows.Forms.ComboBox();
            this.cboTbtDev_3 = new System.Windows.Forms.ComboBox();
            this.cboTbtDev_1 = new System.Windows.Forms.ComboBox();
            this.cboTbtDev_0 = new System.Windows.Forms.ComboBox();
            this.lblTbtDev_5 = new System.Windows.Forms.Label();
            this.lblTbtDev_4 = new System.Windows.Forms.Label();
            this.lblTbtDev_3 = new System.Windows.Forms.Label();
            this.lblTbtDev_2 = new System.Windows.Forms.Label();
            this.lblTbtDev_1 = new System.Windows.Forms.Label();
            this.lblTbtDev_0 = new System.Windows.Forms.Label();
            this.picTbtDev_1 = new System.Windows.Forms.PictureBox();
            this.picTbtDev_0 = new System.Windows.Forms.PictureBox();
            this.picTbtDev_3 = new System.Windows.Forms.PictureBox();
            this.picTbtDev_4 = new System.Windows.Forms.PictureBox();
            this.picTbtDev_5 = new System.Windows.Forms.PictureBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.picChain_5 = new System.Windows.Forms.PictureBox();
            this.picTbtDev_6 = new System.Windows.Forms.PictureBox();
            this.cboTbtDev_6 = new System.Windows.Forms.ComboBox();
            this.lblTbtDev_6 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picChain_4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_6)).BeginInit();
            this.SuspendLayout();
            // 
            // lblHeading1
            // 
            resources.ApplyResources(this.lblHeading1, "lblHeading1");
            this.lblHeading1.Name = "lblHeading1";
            // 
            // lblHeading2
            // 
            resources.ApplyResources(this.lblHeading2, "lblHeading2");
            this.lblHeading2.Name = "lblHeading2";
            // 
            // lblNote2
            // 
            resources.ApplyResources(this.lblNote2, "lblNote2");
            this.lblNote2.Name = "lblNote2";
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // picChain_4
            // 
            resources.ApplyResources(this.picChain_4, "picChain_4");
            this.picChain_4.Name = "picChain_4";
            this.picChain_4.TabStop = false;
            // 
            // picChain_3
            // 
            resources.ApplyResources(this.picChain_3, "picChain_3");
            this.picChain_3.Name = "picChain_3";
            this.picChain_3.TabStop = false;
            // 
            // picChain_2
            // 
            resources.ApplyResources(this.picChain_2, "picChain_2");
            this.picChain_2.Name = "picChain_2";
            this.picChain_2.TabStop = false;
            // 
            // picChain_1
            // 
            resources.ApplyResources(this.picChain_1, "picChain_1");
            this.picChain_1.Name = "picChain_1";
            this.picChain_1.TabStop = false;
            // 
            // picChain_0
            // 
            this.picChain_0.Image = global::Thunderbolt.Properties.Resources.tbt_chain;
            resources.ApplyResources(this.picChain_0, "picChain_0");
            this.picChain_0.Name = "picChain_0";
            this.picChain_0.TabStop = false;
            // 
            // picTbtDev_2
            // 
            resources.ApplyResources(this.picTbtDev_2, "picTbtDev_2");
            this.picTbtDev_2.Name = "picTbtDev_2";
            this.picTbtDev_2.TabStop = false;
            // 
            // cboTbtDev_5
            // 
            this.cboTbtDev_5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_5.FormattingEnabled = true;
            this.cboTbtDev_5.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_5.Items"),
            resources.GetString("cboTbtDev_5.Items1"),
            resources.GetString("cboTbtDev_5.Items2")});
            resources.ApplyResources(this.cboTbtDev_5, "cboTbtDev_5");
            this.cboTbtDev_5.Name = "cboTbtDev_5";
            this.cboTbtDev_5.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // cboTbtDev_4
            // 
            this.cboTbtDev_4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_4.FormattingEnabled = true;
            this.cboTbtDev_4.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_4.Items"),
            resources.GetString("cboTbtDev_4.Items1"),
            resources.GetString("cboTbtDev_4.Items2")});
            resources.ApplyResources(this.cboTbtDev_4, "cboTbtDev_4");
            this.cboTbtDev_4.Name = "cboTbtDev_4";
            this.cboTbtDev_4.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // cboTbtDev_2
            // 
            this.cboTbtDev_2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_2.FormattingEnabled = true;
            this.cboTbtDev_2.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_2.Items"),
            resources.GetString("cboTbtDev_2.Items1"),
            resources.GetString("cboTbtDev_2.Items2")});
            resources.ApplyResources(this.cboTbtDev_2, "cboTbtDev_2");
            this.cboTbtDev_2.Name = "cboTbtDev_2";
            this.cboTbtDev_2.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // cboTbtDev_3
            // 
            this.cboTbtDev_3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_3.FormattingEnabled = true;
            this.cboTbtDev_3.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_3.Items"),
            resources.GetString("cboTbtDev_3.Items1"),
            resources.GetString("cboTbtDev_3.Items2")});
            resources.ApplyResources(this.cboTbtDev_3, "cboTbtDev_3");
            this.cboTbtDev_3.Name = "cboTbtDev_3";
            this.cboTbtDev_3.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // cboTbtDev_1
            // 
            this.cboTbtDev_1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_1.FormattingEnabled = true;
            this.cboTbtDev_1.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_1.Items"),
            resources.GetString("cboTbtDev_1.Items1"),
            resources.GetString("cboTbtDev_1.Items2")});
            resources.ApplyResources(this.cboTbtDev_1, "cboTbtDev_1");
            this.cboTbtDev_1.Name = "cboTbtDev_1";
            this.cboTbtDev_1.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // cboTbtDev_0
            // 
            this.cboTbtDev_0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_0.FormattingEnabled = true;
            this.cboTbtDev_0.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_0.Items"),
            resources.GetString("cboTbtDev_0.Items1"),
            resources.GetString("cboTbtDev_0.Items2")});
            resources.ApplyResources(this.cboTbtDev_0, "cboTbtDev_0");
            this.cboTbtDev_0.Name = "cboTbtDev_0";
            this.cboTbtDev_0.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // lblTbtDev_5
            // 
            resources.ApplyResources(this.lblTbtDev_5, "lblTbtDev_5");
            this.lblTbtDev_5.Name = "lblTbtDev_5";
            // 
            // lblTbtDev_4
            // 
            resources.ApplyResources(this.lblTbtDev_4, "lblTbtDev_4");
            this.lblTbtDev_4.Name = "lblTbtDev_4";
            // 
            // lblTbtDev_3
            // 
            resources.ApplyResources(this.lblTbtDev_3, "lblTbtDev_3");
            this.lblTbtDev_3.Name = "lblTbtDev_3";
            // 
            // lblTbtDev_2
            // 
            resources.ApplyResources(this.lblTbtDev_2, "lblTbtDev_2");
            this.lblTbtDev_2.Name = "lblTbtDev_2";
            // 
            // lblTbtDev_1
            // 
            resources.ApplyResources(this.lblTbtDev_1, "lblTbtDev_1");
            this.lblTbtDev_1.Name = "lblTbtDev_1";
            // 
            // lblTbtDev_0
            // 
            resources.ApplyResources(this.lblTbtDev_0, "lblTbtDev_0");
            this.lblTbtDev_0.Name = "lblTbtDev_0";
            // 
            // picTbtDev_1
            // 
            resources.ApplyResources(this.picTbtDev_1, "picTbtDev_1");
            this.picTbtDev_1.Name = "picTbtDev_1";
            this.picTbtDev_1.TabStop = false;
            // 
            // picTbtDev_0
            // 
            resources.ApplyResources(this.picTbtDev_0, "picTbtDev_0");
            this.picTbtDev_0.Name = "picTbtDev_0";
            this.picTbtDev_0.TabStop = false;
            // 
            // picTbtDev_3
            // 
            resources.ApplyResources(this.picTbtDev_3, "picTbtDev_3");
            this.picTbtDev_3.Name = "picTbtDev_3";
            this.picTbtDev_3.TabStop = false;
            // 
            // picTbtDev_4
            // 
            resources.ApplyResources(this.picTbtDev_4, "picTbtDev_4");
            this.picTbtDev_4.Name = "picTbtDev_4";
            this.picTbtDev_4.TabStop = false;
            // 
            // picTbtDev_5
            // 
            resources.ApplyResources(this.picTbtDev_5, "picTbtDev_5");
            this.picTbtDev_5.Name = "picTbtDev_5";
            this.picTbtDev_5.TabStop = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "20080825 - info 16px.ico");
            this.imageList1.Images.SetKeyName(1, "scs_log_error.ico");
            this.imageList1.Images.SetKeyName(2, "icon_computer.png");
            // 
            // picChain_5
            // 
            resources.ApplyResources(this.picChain_5, "picChain_5");
            this.picChain_5.Name = "picChain_5";
            this.picChain_5.TabStop = false;
            // 
            // picTbtDev_6
            // 
            resources.ApplyResources(this.picTbtDev_6, "picTbtDev_6");
            this.picTbtDev_6.Name = "picTbtDev_6";
            this.picTbtDev_6.TabStop = false;
            // 
            // cboTbtDev_6
            // 
            this.cboTbtDev_6.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTbtDev_6.FormattingEnabled = true;
            this.cboTbtDev_6.Items.AddRange(new object[] {
            resources.GetString("cboTbtDev_6.Items"),
            resources.GetString("cboTbtDev_6.Items1"),
            resources.GetString("cboTbtDev_6.Items2")});
            resources.ApplyResources(this.cboTbtDev_6, "cboTbtDev_6");
            this.cboTbtDev_6.Name = "cboTbtDev_6";
            this.cboTbtDev_6.SelectedIndexChanged += new System.EventHandler(this.DeviceComboBox_SelectedIndexChanged);
            // 
            // lblTbtDev_6
            // 
            resources.ApplyResources(this.lblTbtDev_6, "lblTbtDev_6");
            this.lblTbtDev_6.Name = "lblTbtDev_6";
            // 
            // frmApproveDevices
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTbtDev_6);
            this.Controls.Add(this.cboTbtDev_6);
            this.Controls.Add(this.picTbtDev_6);
            this.Controls.Add(this.picChain_5);
            this.Controls.Add(this.picTbtDev_3);
            this.Controls.Add(this.picTbtDev_4);
            this.Controls.Add(this.picTbtDev_5);
            this.Controls.Add(this.picTbtDev_0);
            this.Controls.Add(this.picTbtDev_1);
            this.Controls.Add(this.picChain_4);
            this.Controls.Add(this.picChain_3);
            this.Controls.Add(this.picChain_2);
            this.Controls.Add(this.picChain_1);
            this.Controls.Add(this.picChain_0);
            this.Controls.Add(this.picTbtDev_2);
            this.Controls.Add(this.cboTbtDev_5);
            this.Controls.Add(this.cboTbtDev_4);
            this.Controls.Add(this.cboTbtDev_2);
            this.Controls.Add(this.cboTbtDev_3);
            this.Controls.Add(this.cboTbtDev_1);
            this.Controls.Add(this.cboTbtDev_0);
            this.Controls.Add(this.lblTbtDev_5);
            this.Controls.Add(this.lblTbtDev_4);
            this.Controls.Add(this.lblTbtDev_3);
            this.Controls.Add(this.lblTbtDev_2);
            this.Controls.Add(this.lblTbtDev_1);
            this.Controls.Add(this.lblTbtDev_0);
            this.Controls.Add(this.lblNote2);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblHeading2);
            this.Controls.Add(this.lblHeading1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmApproveDevices";
            this.Load += new System.EventHandler(this.frmApproveDevices_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picChain_4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picChain_5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTbtDev_6)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
