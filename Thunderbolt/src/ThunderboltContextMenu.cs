/*
 * Builds and owns the tray icons and their right-click menu, and turns menu clicks into calls on
 * ScreenManager.Instance. AddNotifyIcon creates the main icon with the menu, plus a second, hidden
 * icon that opens warnings on click; the Show and Remove methods toggle their visibility.
 * CreateContextMenu assigns the approve, networking and approved-devices items to fields, so
 * AddNotifyIcon must run before UpdateApprovalDevicesSubmenu, EnableP2P or EnableACL, which
 * rebuild or enable those items from DataStore.Me. An Application Exit handler disposes the menu
 * and hides both icons.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Shell;
using Thunderbolt.GUI;
using Thunderbolt.Model;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    internal class ThunderboltContextMenu
    {
        /// <summary>
        /// Main tray icon; it stays null until AddNotifyIcon runs, which is why the Show and Remove
        /// methods check it.
        /// </summary>
        public NotifyIcon NotifyIcon;
        ContextMenuStrip contextMenu;
        /// <summary>
        /// Second tray icon with no menu, kept hidden until ShowDisabledIcon; a single click opens
        /// the open-warnings view.
        /// </summary>
        public NotifyIcon DisabledIcon;

        /// <summary>
        /// Parent of the per-port approval submenu, which UpdateApprovalDevicesSubmenu rebuilds.
        /// </summary>
        private ToolStripMenuItem tsmiEPApprove;
        private ToolStripMenuItem tsmiP2PApprove;
        private ToolStripMenuItem tsmiACL;
        public void AddNotifyIcon()
        {
            NotifyIcon = new NotifyIcon();
            NotifyIcon.Icon = Images.Thunderbolt;
            NotifyIcon.ContextMenuStrip = CreateContextMenu();
            NotifyIcon.BalloonTipTitle = StringTable.TRAY_ICON_TEXT;
            NotifyIcon.BalloonTipText = StringTable.TRAY_ICON_TEXT;
            NotifyIcon.Text = StringTable.TRAY_ICON_TEXT;
            NotifyIcon.Visible = true;
            // The balloon timeout is in milliseconds, so 3000 asks for three seconds.
            NotifyIcon.ShowBalloonTip(3000);

            NotifyIcon.DoubleClick += notifyIcon_DoubleClick;

            DisabledIcon = new NotifyIcon();
            DisabledIcon.Icon = Images.Thunderbolt;
            DisabledIcon.BalloonTipTitle = StringTable.TRAY_ICON_TEXT;
            DisabledIcon.BalloonTipText = StringTable.TRAY_ICON_TEXT;
            DisabledIcon.Text = StringTable.TRAY_ICON_TEXT;
            DisabledIcon.ShowBalloonTip(3000);
            // Visible is set to false after the balloon call, so this icon starts hidden and only
            // the main icon is shown.
            DisabledIcon.Visible = false;

            DisabledIcon.Click += DisabledIconClick;
        }
        void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ScreenManager.Instance.ShowViewAttachedDevices(null);
        }

        public void RemoveNotifyIcon()
        {
            if (NotifyIcon != null)
                NotifyIcon.Visible = false;
        }

        public void RemoveDisabledIcon()
        {
            if (DisabledIcon != null)
                DisabledIcon.Visible = false;
        }

        public void ShowNotifyIcon()
        {
            if (NotifyIcon != null)
                NotifyIcon.Visible = true;
        }

        public void ShowDisabledIcon()
        {
            if (DisabledIcon != null)
                DisabledIcon.Visible = true;
        }

        private void DisabledIconClick(object sender, EventArgs e)
        {
                ScreenManager.Instance.ShowOpenWarnings();
        }

        public void UpdateApprovalDevicesSubmenu()
        {
            // The submenu is cleared and disabled first, then enabled again only if at least one
            // port adds an entry, so entries for old ports never remain.
            tsmiEPApprove.DropDownItems.Clear();
            tsmiEPApprove.Enabled = false;
            // With two or more controllers the label carries the controller ID and the port
            // number; with one controller it carries only the port number.
            bool hasMultipleControllers = (DataStore.Me.Controllers.Count > 1);
            foreach (Port port in DataStore.Me.GetAllPorts())
            {
                if (port.Devices.Count > 0 && port.IsDevicesApprovalRelevant)
                {
                    // The first approvable device goes into the item's Tag, and
                    // OnApproveAttachedDevices uses its Port to open the approval view.
                    port.ApprovableDevices.MoveCurrentToFirst();
                    Device device = (Device)port.ApprovableDevices.CurrentItem;
                    ToolStripMenuItem tsmi = new ToolStripMenuItem();
                    if (hasMultipleControllers)
                    {
                        tsmi.Text = string.Format(StringTable.MENU_CONTROLLER_PORT, port.Controller.DisplayID, port.DisplayPortNumber);
                    }
                    else
                    {
                        tsmi.Text = string.Format(StringTable.MENU_PORT, port.DisplayPortNumber);
                    }
                    // Ports whose IsEpApprovalNeeded is true get a bold label; the style is OR-ed
                    // onto the current one, so existing styles are kept.
                    System.Drawing.FontStyle fs = port.IsEpApprovalNeeded ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
                    tsmi.Font = new Font(tsmi.Font, tsmi.Font.Style | fs);
                    tsmi.Tag = device;
                    tsmi.Click += OnApproveAttachedDevices;
                    // A UAC shield is added only when the user is not an admin and device
                    // management requires admin; the networking, approved-devices and settings
                    // items use the same test.
                    if (!TbtAdminManager.IsAdmin() && DataStore.Me.DeviceManagementRequiresAdmin)
                    {
                        LowLevelUtils.SetUacShield(tsmi);
                    }
                    tsmiEPApprove.DropDownItems.Add(tsmi);
                    tsmiEPApprove.Enabled = true;
                }
            }
        }

        public void EnableP2P()
        {
            bool isEnabled = false;
            // Enabled only when a controller outside SL0 exists and at least one P2P device is
            // enumerated; the loop stops at the first device.
            if (DataStore.Me.HasNonSL0Controllers)
            {
                foreach (Device device in DataStore.Me.P2PDevices)
                {
                    isEnabled = true;
                    break;
                }
            }
            tsmiP2PApprove.Enabled = isEnabled;
        }

        public void EnableACL()
        {
            // Disabled whenever DataStore.Me reports the controllers as being in SL0.
            tsmiACL.Enabled = !DataStore.Me.ControllersInSL0;
        }

        private ContextMenuStrip CreateContextMenu()
        {
            contextMenu = new ContextMenuStrip();

            ToolStripMenuItem viewItem = null;
            try
            {
                viewItem = new ToolStripMenuItem();
                viewItem.Click += OnViewAttachedDevices;
                viewItem.Text = StringTable.MENU_VIEW_ATTACHED_DEVICES ;
                contextMenu.Items.Add(viewItem);
                // Once the menu holds the item, the local is set to null so the finally block does
                // not dispose it. The item is disposed only if an exception occurs before
                // Items.Add completes. The settings and exit items use the same pattern.
                viewItem = null;
            }
            finally
            {
                if (viewItem != null)
                    viewItem.Dispose();
            }

            contextMenu.Items.Add(new ToolStripSeparator());

            // This item has no Click handler; its entries come from UpdateApprovalDevicesSubmenu.
            tsmiEPApprove = new ToolStripMenuItem();
            tsmiEPApprove.Text = StringTable.MENU_APPROVE_ATTACHED_DEVICES;
            contextMenu.Items.Add(tsmiEPApprove);

            tsmiP2PApprove = new ToolStripMenuItem();
            tsmiP2PApprove.Click += OnViewP2pDevices;
            tsmiP2PApprove.Text = StringTable.MENU_NETWORKING ;
            if (!TbtAdminManager.IsAdmin() && DataStore.Me.DeviceManagementRequiresAdmin)
            {
                LowLevelUtils.SetUacShield(tsmiP2PApprove);
            }
            contextMenu.Items.Add(tsmiP2PApprove);

            tsmiACL = new ToolStripMenuItem();
            tsmiACL.Click += OnManageApprovedDevices;
            tsmiACL.Text = StringTable.MENU_MANAGE_APPROVED_DEVICES;
            if (!TbtAdminManager.IsAdmin() && DataStore.Me.DeviceManagementRequiresAdmin)
            {
                LowLevelUtils.SetUacShield(tsmiACL);
            }
            contextMenu.Items.Add(tsmiACL);

            contextMenu.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem settingsItem = null;
            try
            {
                settingsItem = new ToolStripMenuItem();
                settingsItem.Click += OnViewSettings;
                settingsItem.Text = StringTable.MENU_SETTINGS ;
                if (!TbtAdminManager.IsAdmin() && DataStore.Me.DeviceManagementRequiresAdmin)
                {
                    LowLevelUtils.SetUacShield(settingsItem);
                }
                contextMenu.Items.Add(settingsItem);
                settingsItem = null;
            }
            finally
            {
                if (settingsItem != null)
                    settingsItem.Dispose();
            }

            ToolStripMenuItem detailsItem = new ToolStripMenuItem();
            detailsItem.Click += OnDetails;
            detailsItem.Text = StringTable.MENU_ABOUT;
            contextMenu.Items.Add(detailsItem);

            ToolStripMenuItem exitItem = null;
            try
            {
                exitItem = new ToolStripMenuItem();
                exitItem.Click += OnExit;
                exitItem.Text = StringTable.MENU_EXIT ;
                contextMenu.Items.Add(exitItem);
                exitItem = null;
            }
            finally
            {
                if (exitItem != null)
                    exitItem.Dispose();
            }

            // When the user does shutdown, make sure to release the menu
            System.Windows.Application.Current.Exit += (sender, args) =>
            {
                // IsDisposed guards against a second dispose; both icons are then hidden through
                // the Remove methods, which check for null.
                if (contextMenu != null && !contextMenu.IsDisposed)
                {
                    contextMenu.Dispose();
                }
                RemoveNotifyIcon();
                RemoveDisabledIcon();
            };

            return contextMenu;
        }

        private void OnViewAttachedDevices(object sender, EventArgs e)
        {
            // Show attached devices
            ScreenManager.Instance.ShowViewAttachedDevices(null);
        }

        private void OnApproveAttachedDevices(Object sender, EventArgs e)
        {
            // The only shown subscription is in UpdateApprovalDevicesSubmenu, so the sender is one
            // of those items and its Tag holds a Device.
            Device device = (Device)((ToolStripMenuItem)sender).Tag;
            EtwLogger.Log.Gui("Show ApproveAttachedDevices", "Menu Click");
            ScreenManager.Instance.showApproveAttachedEPDevices(device.Port);
        }

        private void OnViewP2pDevices(object sender, EventArgs e)
        {
            ScreenManager.Instance.showViewP2pDevices(null);
        }

        private void OnManageApprovedDevices(object sender, EventArgs e)
        {
            EtwLogger.Log.Gui("Show ManageApprovedDevices", "Menu Click");
            ScreenManager.Instance.showManageApprovedDevices();
        }

        private void OnViewSettings(object sender, EventArgs e)
        {
            ScreenManager.Instance.showViewSettingsWindow();
        }

        private void OnDetails(object sender, EventArgs e)
        {
            EtwLogger.Log.Gui("Show Details", "Menu Click");
            // The About item opens the controllers settings window rather than a separate dialog.
            ScreenManager.Instance.showSettingsControllersWindow();
        }

        private void OnExit(object sender, EventArgs e)
        {
            // Shutdown raises Application Exit, which runs the cleanup handler registered in
            // CreateContextMenu.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
