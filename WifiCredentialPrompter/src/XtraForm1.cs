/*
 * Shows a borderless Wi-Fi credential dialog for a single network. It builds a WLAN profile XML
 * from the typed passcode and the selected security type, then asks SmartConnect to connect
 * through one entry of its APS collection. The constructor turns the security and choice bit masks
 * into a selected scheme and picks one of three layouts: an enterprise-unsupported notice, a
 * WEP-unsupported notice, or the passcode form, which also starts a background polling thread.
 * That thread checks once per second for duplicate processes, a pending auto-exit countdown and,
 * after a connect request, the service's status and BSSID, marshalling UI changes onto the form's
 * thread with Invoke. The cancel, completion and auto-exit paths all end in TerminateApplication.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.Utils.Menu;
using DevExpress.Utils;
using System.Diagnostics;
using System.Threading;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Security;
using System.Drawing;
using IntelConnectApi;

namespace WifiCredentialPrompter
{
    public class XtraForm1 : XtraForm
    {
        #region Variables Declaration

        /// <summary>
        /// Static, so one SmartConnect instance is shared by every XtraForm1 and by the static
        /// Strobe callback passed into the factory; Dispose calls Bye on this shared instance.
        /// </summary>
        internal static IntelConnectApi.IIntelConnect SmartConnect =
            IntelConnectApi.IntelConnectFactory.CreateIntelConnect(ART.Art.Make(),
                ART.Art.Make(),
                Strobe
            );
        #region security mask constants


        /// <summary>
        /// Each security mask below is one bit, and bit i lines up with securitySchemes[i] in the
        /// constructor, so 0x01 is WEP, 0x02 WPA-Personal, 0x04 WPA2-Personal and 0x08
        /// WPA3-Personal.
        /// </summary>
        internal static readonly UInt64 SECURITY_MASK__WEP_PERSONAL = 0x01;
        internal static readonly UInt64 SECURITY_MASK__WPA_PERSONAL = 0x02;
        internal static readonly UInt64 SECURITY_MASK__WPA2_PERSONAL = 0x04;
        internal static readonly UInt64 SECURITY_MASK__WPA3_PERSONAL = 0x08;
        internal static readonly UInt64 SECURITY_MASK__WEP_ENTERPRISE = 0x10;
        internal static readonly UInt64 SECURITY_MASK__WPA_ENTERPRISE = 0x20;
        internal static readonly UInt64 SECURITY_MASK__WPA2_ENTERPRISE = 0x40;
        internal static readonly UInt64 SECURITY_MASK__WPA3_ENTERPRISE = 0x80;
        /// <summary>
        /// Union of the four enterprise bits (0x10 | 0x20 | 0x40 | 0x80); any of them set makes the
        /// constructor show the enterprise-unsupported layout.
        /// </summary>
        internal static readonly UInt64 SECURITY_MASK__ALL_ENTERPRISE = 0xF0;
        /// <summary>
        /// Upper bound the constructor clamps _interfaceIndex to before it is used to index
        /// SmartConnect.APS.
        /// </summary>
        internal static readonly Int32 MAX_SUPPORTED_INTERFACE_INDEX = 1;
        #endregion
        int _interfaceIndex = -1;
        String _ssid = "";
        String _bssid = "";
        /// <summary>
        /// Default offer when the caller passes 0xFFFFFFFF: 0x0C is WPA2-Personal (0x04) plus
        /// WPA3-Personal (0x08), so the menu gets those two schemes.
        /// </summary>
        UInt64 _securityMask = 0x0C;
        /// <summary>
        /// Default selected scheme bit, 0x04, meaning WPA2-Personal unless choiceMask supplies
        /// another bit.
        /// </summary>
        UInt64 _defaultMask = 0x04;
        /// <summary>
        /// Order matters: index i maps to mask bit (1 &lt;&lt; i), and the strings must match the
        /// case labels in Connect_Click_internal's switch exactly, or the profile falls through to
        /// the WPA2-Personal default.
        /// </summary>
        string[] securitySchemes = new string[] { "WEP", "WPA-Personal", "WPA2-Personal", "WPA3-Personal" };
        bool _IsEnterpriseSecurity = false;
        bool _IsWEP = false;
        /// <summary>
        /// Number of polling iterations left before the refresh thread exits the application; 0
        /// means no automatic exit. With one-second sleeps, 8 gives roughly eight seconds.
        /// </summary>
        int _delayAutoKill = 0;
        /// <summary>
        /// Non-zero once Center has run, so later Activated events do not move the window again.
        /// </summary>
        int center_counter = 0;
        bool ESCPressed = false;
        /// <summary>
        /// Last value applied by DisableControlsForConnectionInProgress, letting repeated calls
        /// with the same value return early.
        /// </summary>
        bool _currentDisableMode = false;
        /// <summary>
        /// Loop condition for RefreshThreadFunc; clearing it ends the loop after the current
        /// iteration.
        /// </summary>
        bool m_RefreshThreadRun = true;
        Thread m_StateRefreshThread = null;
        /// <summary>
        /// Counts consecutive polls that report "error"; the failure message appears only once it
        /// passes 2, that is on the third such poll in a row.
        /// </summary>
        int consecErrorCounter = 0;
        /// <summary>
        /// Set by ProcessCmdKey when the user types after an error was shown; together with
        /// ErrorWasDisplayedAtleastOnce it stops the refresh thread from redrawing the same error.
        /// </summary>
        bool _securityKey_was_cleared = false;
        bool ErrorWasDisplayedAtleastOnce = false;
        /// <summary>
        /// Written by the UI thread in Connect_Click_internal and read and cleared by the refresh
        /// thread; while true the thread polls connect status.
        /// </summary>
        bool _ConnectInProgress = false;
        /// <summary>
        /// Start of the current connect request; the refresh thread reports failure if a different
        /// network is still connected more than 10 seconds after this.
        /// </summary>
        DateTime _ConnectInProgressStartTime = DateTime.Now;
        #endregion

        #region Constructor

        /// <summary>
        /// securityMask and choiceMask use 0xFFFFFFFF as the "keep default" value; choiceMask also
        /// treats 0 that way. All field setup here must finish before InitializeComponent, because
        /// the menu and layout code after it reads _securityMask, _defaultMask and _ssid.
        /// </summary>
        public XtraForm1(int interfaceIndex, String ssid, String bssid, UInt64 securityMask, UInt64 choiceMask)
        {
            _interfaceIndex = interfaceIndex;
            // Only values above the maximum are clamped; the result indexes SmartConnect.APS in
            // every service call.
            if (_interfaceIndex > MAX_SUPPORTED_INTERFACE_INDEX)
            {
                _interfaceIndex = MAX_SUPPORTED_INTERFACE_INDEX;
            }
            _ssid = ssid;
            _bssid = bssid;
            if (securityMask == 0xFFFFFFFF)
            {
                // default value --> no update
            }
            else
            {
                _securityMask = securityMask;
            }
            // Computed after the mask is settled, so a caller mask such as 0x40 (WPA2 enterprise)
            // yields true while the default 0x0C yields false.
            _IsEnterpriseSecurity = (_securityMask & SECURITY_MASK__ALL_ENTERPRISE) != 0;

            if (choiceMask == 0xFFFFFFFF)
            {
                // default value --> no update
            }
            else if (choiceMask == 0)
            {
                // unset --> no update
            }
            else
            {
                // Scans bits 31 down to 0 and keeps the highest set bit as the default choice. For
                // example, choiceMask 0x06 passes over 0x80000000 through 0x08 and stops at 0x04,
                // giving WPA2-Personal. Bits above 31 are never tested, so a mask with only those
                // bits leaves _defaultMask unchanged.
                uint limit = 0x80000000;
                for (int i = 31; i >= 0; i--)
                {
                    if ((limit & choiceMask) != 0)
                    {
                        _defaultMask = limit;
                        break;
                    }
                    limit = limit >> 1;
                }

            }

            InitializeComponent();
            labelControl_status.Visible = false;
            this.Activated += new EventHandler(Form_Activated);

            // Builds the scheme menu from the low bits of _securityMask. firstDDItem ends up as
            // the last scheme added, or WPA3-Personal if none is added. defDDItem is the scheme
            // whose bit matches _defaultMask, whether or not that scheme is offered.
            DXPopupMenu menu = new DXPopupMenu();
            String defDDItem = "";
            String firstDDItem = securitySchemes[3];
            int count = securitySchemes.Length;
            // Guards the 32-bit shift in the loop below; with four schemes the loop runs four
            // times.
            if (count > 32) count = 32;
            uint iter = 0x01;
            for (int i = 0; i < count; i++)
            {
                if ((iter & _securityMask) != 0)
                {
                    menu.Items.Add(new DXMenuItem(securitySchemes[i], OnDropDownItemClick_Security));
                    firstDDItem = securitySchemes[i];
                }
                if ((iter & _defaultMask) != 0)
                {
                    defDDItem = securitySchemes[i];
                }
                iter = iter << 1;
            }
            // Fallback when _defaultMask's bit has no scheme. For example, securityMask 0x0A with
            // choiceMask 0x10 sets _defaultMask to 0x10, leaves defDDItem empty, and selects
            // WPA3-Personal, the last item added.
            if (defDDItem == "")
            {
                defDDItem = firstDDItem;
            }

            // The dropdown is hidden by InitializeComponent, so this Text is what
            // Connect_Click_internal uses to pick the profile's security type.
            dropDownButton_security.DropDownControl = menu;
            dropDownButton_security.Text = defDDItem;

            // Enterprise layout: a notice plus the SSID, with every input hidden and button1
            // relabelled Ok. button1_Click then only cancels, and the refresh thread is not
            // started on this path.
            if (_IsEnterpriseSecurity == true)
            {
                String language = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;

                string r2_lm = "";
                if (!Properties.Resources.EnterpriseSecurityUnsupported.EndsWith(" "))
                {
                    r2_lm = " ";
                }
                // The separator used between notice and SSID is this blank line.
                r2_lm = "\n\n";

                // Ampersands are doubled so the label shows them literally instead of treating
                // them as access-key markers.
                labelControl_networkname.Text = Properties.Resources.EnterpriseSecurityUnsupported + r2_lm + _ssid.Replace("&", "&&");
                labelControl_networkname.Size = new System.Drawing.Size(400, 120);
                labelControl_networkname.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                labelControl_networkname.Location = new System.Drawing.Point(labelControl_networkname.Location.X, labelControl_networkname.Location.Y + 5);
                // Right-aligns the label when the combined text contains any character IsBiDiChar
                // accepts.
                if (CheckForR2LChars(labelControl_networkname.Text)) labelControl_networkname.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                labelControl_networkname.Font = new System.Drawing.Font(labelControl_networkname.Font.FontFamily, 10.0f, System.Drawing.FontStyle.Bold);
                labelControl_connecttossid.Visible = false;
                labelControl_new_ssid.Visible = false;
                textEdit_new_ssid.Visible = false;
                labelControl_securitykey.Visible = false;
                textEdit_securitykey.Visible = false;
                button1.Text = Properties.Resources.Ok;
                button2.Visible = false;
                checkBox_remember.Visible = false;
                button1.Select();
            }
            else if ("WEP" == dropDownButton_security.Text)
            {
                // Marks WEP mode so button1_Click cancels instead of connecting; the layout below
                // mirrors the enterprise one.
                _IsWEP = true;

                string r2_lm = "";
                if (!Properties.Resources.WEPUnsupported.EndsWith(" "))
                {
                    r2_lm = " ";
                }
                r2_lm = "\n\n";

                labelControl_networkname.Text = Properties.Resources.WEPUnsupported + r2_lm + _ssid.Replace("&", "&&");
                if (CheckForR2LChars(labelControl_networkname.Text)) labelControl_networkname.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                labelControl_networkname.Font = new System.Drawing.Font(labelControl_networkname.Font.FontFamily, 10.0f, System.Drawing.FontStyle.Bold);
                labelControl_networkname.Size = new System.Drawing.Size(400, 120);
                labelControl_networkname.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
                labelControl_networkname.Location = new System.Drawing.Point(labelControl_networkname.Location.X, labelControl_networkname.Location.Y + 5);
                labelControl_networkname.Font = new System.Drawing.Font(labelControl_networkname.Font.FontFamily, 10.0f);
                labelControl_connecttossid.Visible = false;
                labelControl_new_ssid.Visible = false;
                textEdit_new_ssid.Visible = false;
                labelControl_securitykey.Visible = false;
                textEdit_securitykey.Visible = false;
                button1.Text = Properties.Resources.Ok;
                button2.Visible = false;
                checkBox_remember.Visible = false;
                button1.Select();
            }
            else
            {
                // Normal layout. An empty _ssid means the network name must be typed, so the SSID
                // field is shown and the label displays the BSSID. Otherwise the SSID is shown in
                // bold and the passcode row moves up 15 pixels into the space the SSID row would
                // use.
                labelControl_networkname.Text = Properties.Resources.ConnectTo;
                if (_ssid.Length == 0)
                {
                    labelControl_new_ssid.Text = Properties.Resources.SSID;
                    labelControl_new_ssid.Visible = true;
                    textEdit_new_ssid.Visible = true;
                    labelControl_connecttossid.Text = _bssid;
                }
                else
                {
                    labelControl_connecttossid.Text = _ssid.Replace("&", "&&");
                    labelControl_connecttossid.Font = new System.Drawing.Font(labelControl_connecttossid.Font, System.Drawing.FontStyle.Bold);
                    textEdit_securitykey.Location = new System.Drawing.Point(textEdit_securitykey.Location.X, textEdit_securitykey.Location.Y - 15);
                    labelControl_securitykey.Location = new System.Drawing.Point(labelControl_securitykey.Location.X, labelControl_securitykey.Location.Y - 15);
                }
                textEdit_securitykey.Properties.PasswordChar = '*';
                // No scheme bit in _securityMask was among the four known ones. The dialog
                // disables itself on Load, shows a red status message, opens the Windows
                // available-networks view, and arms an eight-iteration auto-exit that the refresh
                // thread counts down.
                if (menu.Items.Count <= 0)
                {
                    this.Load += delegate { this.Enabled = false; }; // a disabled form cannot be shown as a dialog
                    labelControl_status.Text = Properties.Resources.UseAvailableNetworks;
                    labelControl_status.Font = new System.Drawing.Font(labelControl_status.Font, System.Drawing.FontStyle.Bold);
                    labelControl_status.ForeColor = System.Drawing.Color.Red;
                    labelControl_status.Location = new System.Drawing.Point(labelControl_status.Location.X, 100); // MIDDLE
                    labelControl_status.Visible = true;
                    labelControl_status.BringToFront();
                    _delayAutoKill = 8;

                    // Launch Windows connect applet
                    Process.Start("explorer.exe", "ms-availablenetworks:");
                }
                labelControl_securitykey.Text = Properties.Resources.Passcode;
                checkBox_remember.Text = Properties.Resources.Remember;
                button2.Text = Properties.Resources.Cancel;
                button1.Text = Properties.Resources.Join;
                button1.Select();
                // Started only in the normal layout, so the duplicate-instance check, auto-exit
                // countdown and connect polling run only there.
                StartStateRefreshThread();
            }
        }
        #endregion



        #region bidi Support

        /// <summary>
        /// Returns true when the code point equals one of the listed single values or falls in one
        /// of the inclusive ranges; any other value reaches the final return false.
        /// </summary>
        internal static bool IsBiDiChar(int cp)
        {
            switch (cp)
            {
                case 0x05BE:
                case 0x05C0:
                case 0x05C3:
                case 0x061B:
                case 0x061F:
                case 0x06DD:
                case 0x0710:
                case 0x07B1:
                case 0x200F:
                case 0xFB1D:
                case 0xFB3E:
                    break;
                default:
                    if (0x05D0 <= cp && cp <= 0x05EA)
                        break;
                    else if (0x05F0 <= cp && cp <= 0x05F4)
                        break;
                    else if (0x0621 <= cp && cp <= 0x063A)
                        break;
                    else if (0x0640 <= cp && cp <= 0x064A)
                        break;
                    else if (0x066D <= cp && cp <= 0x066F)
                        break;
                    else if (0x0671 <= cp && cp <= 0x06D5)
                        break;
                    else if (0x06E5 <= cp && cp <= 0x06E6)
                        break;
                    else if (0x06FA <= cp && cp <= 0x06FE)
                        break;
                    else if (0x0700 <= cp && cp <= 0x070D)
                        break;
                    else if (0x0712 <= cp && cp <= 0x072C)
                        break;
                    else if (0x0780 <= cp && cp <= 0x07A5)
                        break;
                    else if (0xFB1F <= cp && cp <= 0xFB28)
                        break;
                    else if (0xFB2A <= cp && cp <= 0xFB36)
                        break;
                    else if (0xFB38 <= cp && cp <= 0xFB3C)
                        break;
                    else if (0xFB40 <= cp && cp <= 0xFB41)
                        break;
                    else if (0xFB43 <= cp && cp <= 0xFB44)
                        break;
                    else if (0xFB46 <= cp && cp <= 0xFBB1)
                        break;
                    else if (0xFBD3 <= cp && cp <= 0xFD3D)
                        break;
                    else if (0xFD50 <= cp && cp <= 0xFD8F)
                        break;
                    else if (0xFD92 <= cp && cp <= 0xFDC7)
                        break;
                    else if (0xFDF0 <= cp && cp <= 0xFDFC)
                        break;
                    else if (0xFE70 <= cp && cp <= 0xFE74)
                        break;
                    else if (0xFE76 <= cp && cp <= 0xFEFC)
                        break;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the string by code point rather than by char: ConvertToUtf32 joins a surrogate
        /// pair into one value, and the index advances by 2 past a pair, so every code point is
        /// tested exactly once. Returns on the first match, and an empty string returns false.
        /// </summary>
        internal static bool CheckForR2LChars(String s)
        {
            int x = 0;
            while (x < s.Length)
            {
                int cp = char.ConvertToUtf32(s, x);

                if (IsBiDiChar(cp) == true)
                {
                    return true;
                }

                x += (char.IsSurrogatePair(s, x) ? 2 : 1);
            }
            return false;
        }
        #endregion

        #region Misc Support

        /// <summary>
        /// Passed to the factory when SmartConnect is created; each call stores ART.Art.Make(x) in
        /// SmartConnect.UpdateArt and returns null.
        /// </summary>
        internal static string Strobe(string x)
        {
            SmartConnect.UpdateArt = ART.Art.Make(x);
            return null;
        }

        /// <summary>
        /// Brings the form forward and puts the caret in the first field the user has to fill: the
        /// SSID box when the name must be typed, otherwise the passcode box.
        /// </summary>
        private void FrontFocus()
        {
            if (this.CanFocus)
            {
                this.Focus();
            }
            this.BringToFront();
            if (_ssid.Length == 0)
            {
                textEdit_new_ssid.Select();
                if (textEdit_new_ssid.CanFocus)
                {
                    textEdit_new_ssid.Focus();
                }
            }
            else
            {
                textEdit_securitykey.Select();
                if (textEdit_securitykey.CanFocus)
                {
                    textEdit_securitykey.Focus();
                }
            }
        }

        /// <summary>
        /// Runs once per form because of center_counter, although Activated can fire many times. It
        /// centers over the ICPS process window when its rectangle is usable. For example, a window
        /// spanning 100 to 900 horizontally (width 800) with this form's 566-pixel width gives dx =
        /// 117 and X = 217. Integer division truncates, and a form larger than that window gets a
        /// negative offset.
        /// </summary>
        public void Center()
        {
            if (this.center_counter > 0)
            {
                return;
            }
            this.center_counter++;

            NativeMethods.RECT icps_rect = NativeMethods.GetWindowRectByProcessName("ICPS");
            // without success in getting the ICPS rectangle, just use CenterToScreen as before
            if (icps_rect.Left == 0 || icps_rect.Top == 0 || icps_rect.Right == 0 || icps_rect.Bottom == 0)
            {
                this.CenterToScreen();
                // Moves the centred position to a third of its Y value, so a screen-centred Y of
                // 300 becomes 100.
                this.Location = new System.Drawing.Point(this.Location.X, this.Location.Y / 3);
            }
            else
            {
                int icps_width = icps_rect.Right - icps_rect.Left;
                int icps_height = icps_rect.Bottom - icps_rect.Top;

                int dx = (icps_width - this.Width) / 2;
                int dy = (icps_height - this.Height) / 2;
                // base form location on the ICPS rectangle we get from the operating system
                this.Location = new System.Drawing.Point(icps_rect.Left + dx, icps_rect.Top + dy);
            }
            this.FrontFocus();
        }

        private void Form_Activated(object sender, EventArgs e)
        {
            this.Center();
        }
        /// <summary>
        /// Escape is consumed here and routed to the cancel path, which tells the service and exits
        /// the application, so Escape never reaches the base dialog handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                ESCPressed = true;
                simpleButton_cancel_Click(null, null);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Called from UI handlers and, through Invoke, from the refresh thread; it must run on the
        /// form's thread because it changes controls.
        /// </summary>
        private void DisableControlsForConnectionInProgress(bool disable)
        {
            if (_currentDisableMode == disable)
            {
                return;
            }
            if (disable)
            {
                textEdit_securitykey.Enabled = false;
                button1.Enabled = false;
                button2.Enabled = false;
            }
            else
            {
                textEdit_securitykey.Enabled = true;
                button1.Enabled = true;
                button2.Enabled = true;
            }
            _currentDisableMode = disable;
        }
        private void OnDropDownItemClick_Security(object sender, EventArgs e)
        {
            DXMenuItem item = sender as DXMenuItem;
            if (item != null)
            {
                dropDownButton_security.Text = item.Caption;
            }
        }

        #endregion

        #region State Refresh Thread

        /// <summary>
        /// Clears the loop flag before aborting, so the thread stops even if the abort does not
        /// take effect at once; the field is reset so StartStateRefreshThread could create a new
        /// thread.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, ControlThread = true)]
        private void KillStateRefreshThread()
        {
            m_RefreshThreadRun = false;
            if (m_StateRefreshThread != null)
            {
                m_StateRefreshThread.Abort();
                m_StateRefreshThread = null;
            }
        }

        /// <summary>
        /// Creates the thread only when none exists, so repeated calls just set the run flag. It is
        /// a background thread, so it does not keep the process alive after the UI ends.
        /// </summary>
        private void StartStateRefreshThread()
        {
            try
            {
                m_RefreshThreadRun = true;
                if (m_StateRefreshThread == null)
                {
                    m_StateRefreshThread = new Thread(RefreshThreadFunc);
                    m_StateRefreshThread.IsBackground = true;
                    m_StateRefreshThread.Start();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("StartStateRefreshThread(): EXCEPTION " + ex.Message);
            }
        }
        /// <summary>
        /// Callable from any thread. Off the UI thread it re-enters itself through a blocking
        /// Invoke, so the exit happens on the form's thread.
        /// </summary>
        private void TerminateApplication()
        {
            // The status loop's thread has no message loop of its own: the form's thread ends it.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)TerminateApplication);
                return;
            }
            if (Application.MessageLoop)
            {
                // Close the form, which closes the application.
                Application.Exit();
            }
            else
            {
                // Console application; call Exit.
                Environment.Exit(1);
            }
        }
        /// <summary>
        /// One iteration roughly per second: a single-instance check, the auto-exit countdown and,
        /// while a connect is pending, status polling. Reads of shared fields happen on this
        /// thread, while every control update is marshalled with Invoke.
        /// </summary>
        private void RefreshThreadFunc()
        {
            while (m_RefreshThreadRun)
            {
                Process[] proc_list = Process.GetProcessesByName("WifiCredentialPrompter");
                // Counts processes with this executable name, including the current one, so any
                // instance that sees two or more exits itself.
                if (proc_list.Length > 1)
                {
                    Console.WriteLine("RefreshThreadFunc: Multiple WifiCredentialPrompter instances not allowed, count=" + proc_list.Length.ToString());
                    TerminateApplication();
                }
                // Only a positive value counts down, so the default 0 never triggers an exit; 8
                // reaches zero on the eighth iteration.
                if (_delayAutoKill > 0)
                {
                    _delayAutoKill--;
                    if (_delayAutoKill <= 0)
                    {
                        Console.WriteLine("RefreshThreadFunc: _delayAutoKill decremented to zero!");
                        TerminateApplication();
                    }
                }

                if (_ConnectInProgress == true)
                {
                    // Read off the UI thread, then captured into the delegate, so the label shows
                    // the value read in this iteration.
                    String cur_status = SmartConnect.APS[_interfaceIndex].CurrentConnectStatus;
                    try
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            labelControl_status.Text = Properties.Resources.ConnectStatus + " " + cur_status;
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("RefreshThreadFunc:[invoking status delegate] " + ex.Message);
                    }

                    // The status string is compared exactly; any other value resets the streak, so
                    // three consecutive "error" polls are needed before the failure is shown.
                    if ("error" == cur_status)
                    {
                        consecErrorCounter++;
                        if (consecErrorCounter > 2)
                        {
                            try
                            {
                                if (this != null)
                                {
                                    this.Invoke((MethodInvoker)delegate
                                    {
                                        DisableControlsForConnectionInProgress(false);
                                        // Redraws the error unless it has already been shown and
                                        // then dismissed by a keystroke, so typing a new passcode
                                        // is not interrupted by the same message.
                                        if ((_securityKey_was_cleared == false) || (ErrorWasDisplayedAtleastOnce == false))
                                        {
                                            pictureBox_error_ok.Visible = true;
                                            pictureBox_error_ok.BackgroundImage = Properties.Resources.Warning1_triangle;
                                            labelControl_failure_status.Text = Properties.Resources.PasskeyIsIncorrect;
                                            labelControl_failure_status.Visible = true;
                                            ErrorWasDisplayedAtleastOnce = true;
                                        }
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("RefreshThreadFunc:[invoking candidate delegate][error] " + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        consecErrorCounter = 0;
                    }

                    // Success detection needs a known BSSID; with an empty _bssid the dialog stays
                    // open until it is cancelled or reports an error.
                    if (_bssid.Length > 0)
                    {
                        String cur_bssid = SmartConnect.APS[_interfaceIndex].CurrentNetworkBssid;
                        if (cur_bssid == _bssid)
                        {
                            // Cleared before the UI update and the 2-second pause, so later code
                            // does not keep polling this request.
                            _ConnectInProgress = false;
                            try
                            {
                                if (this != null)
                                {
                                    this.Invoke((MethodInvoker)delegate
                                    {
                                        labelControl_status.Text = Properties.Resources.ConnectComplete;
                                        pictureBox_error_ok.Visible = true;
                                        pictureBox_error_ok.BackgroundImage = Properties.Resources.green_check;
                                        labelControl_failure_status.Text = "";
                                        labelControl_failure_status.Visible = false;
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("RefreshThreadFunc:[invoking candidate delegate] " + ex.Message);
                            }
                            // Keeps the success mark visible for two seconds before the
                            // application exits.
                            Thread.Sleep(2000);
                            Console.WriteLine("RefreshThreadFunc: Done connecting to network " + _ssid + ", terminating...");
                            TerminateApplication();
                        }
                        else
                        {
                            // The service says connected, but to a different BSSID; this counts as
                            // failure only after the 10-second grace period and only once per
                            // request.
                            if ("connected" == cur_status && cur_bssid.Length > 0)
                            {
                                if ((DateTime.Now - _ConnectInProgressStartTime).TotalSeconds > 10 && ErrorWasDisplayedAtleastOnce == false)
                                {
                                    // Still connected to a different network after the connect request: treat this
                                    // as a connection failure, report it and leave the dialog open so the user can retry.
                                    try
                                    {
                                        if (this != null)
                                        {
                                            this.Invoke((MethodInvoker)delegate
                                            {
                                                DisableControlsForConnectionInProgress(false);
                                                pictureBox_error_ok.Visible = true;
                                                pictureBox_error_ok.BackgroundImage = Properties.Resources.Warning1_triangle;
                                                labelControl_failure_status.Text = Properties.Resources.PasskeyIsIncorrect;
                                                labelControl_failure_status.Visible = true;
                                                ErrorWasDisplayedAtleastOnce = true;
                                            });
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("RefreshThreadFunc:[invoking candidate delegate][error] " + ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    consecErrorCounter = 0;
                }
                // Skips the sleep once stopping has been requested, so the loop ends promptly.
                if (m_RefreshThreadRun == true)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Runs for every command key. The first key after an error dismisses the warning and sets
        /// _securityKey_was_cleared. Enter submits through button1 when the active control's text
        /// equals the passcode field's text.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if ((_securityKey_was_cleared == false) && (ErrorWasDisplayedAtleastOnce == true))
            {
                pictureBox_error_ok.Visible = false;
                labelControl_failure_status.Text = "";
                labelControl_failure_status.Visible = false;
                _securityKey_was_cleared = true;
            }
            if ((this.ActiveControl.Text == textEdit_securitykey.Text) &&
                     (keyData == System.Windows.Forms.Keys.Return)
                  )
            {
                button1.PerformClick();
                // Returning true consumes Enter so the base handling does not process it again.
                return true;    // indicate that you handled this keystroke
            }
            // Call the base class
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Event Handlers

        private void simpleButton_connect_Click(object sender, System.EventArgs e)
        {
            Connect_Click_internal(true);
        }

        /// <summary>
        /// Reads the SSID from the dialog's argument or, for a hidden network, from the SSID field,
        /// and does nothing if both are empty. It then builds a WLAN profile for the selected
        /// scheme, sends it with ConnectAP, and on success arms the refresh thread's polling.
        /// </summary>
        private void Connect_Click_internal(bool SetConnectionAuto = true)
        {
            String local_ssid = @_ssid;
            if (local_ssid.Length == 0)
            {
                local_ssid = textEdit_new_ssid.Text;
            }
            if (local_ssid.Length == 0)
            {
                return;
            }
            // Resets the error state for the new attempt so the refresh thread may show a failure
            // again.
            _securityKey_was_cleared = false;
            ErrorWasDisplayedAtleastOnce = false;
            local_ssid.Replace("%", "%%");

            pictureBox_error_ok.Visible = false;
            labelControl_failure_status.Visible = false;
            labelControl_failure_status.Text = "";
            // use hex of the UTF-8 bytes for all embedded SSIDs
            string hex = BitConverter.ToString(Encoding.UTF8.GetBytes(local_ssid));
            hex = hex.Replace("-", "");

            String ssid1SSIDConfigElementValue = local_ssid;
            String ssid2SSIDConfigElementValue = local_ssid;

            String NonBroadcastSSIDConfigElementValue = "";
            // Only a typed SSID (no _ssid from the caller) marks the profile non-broadcast.
            if (_ssid.Length == 0)
            {
                NonBroadcastSSIDConfigElementValue = "<nonBroadcast>true</nonBroadcast>";
            }

            String manualSSIDConfigElementValue = "<connectionMode>manual</connectionMode>";
            String autoSSIDConfigElementValue = "<connectionMode>auto</connectionMode>";

            // The button path uses the default true, so profiles from it request automatic
            // connection.
            String autoManualSSIDConfigElementValue = SetConnectionAuto ? autoSSIDConfigElementValue : manualSSIDConfigElementValue;
            // escape xml special characters as they cause xml parsing errors
            ssid1SSIDConfigElementValue = SecurityElement.Escape(ssid1SSIDConfigElementValue);
            ssid2SSIDConfigElementValue = SecurityElement.Escape(ssid2SSIDConfigElementValue);
            String keyMaterialValue = SecurityElement.Escape(textEdit_securitykey.Text);

            String profileText = "";
            // Each case differs only in authentication, encryption and keyType. Any text that
            // matches no case, including an empty one, builds the WPA2-Personal profile.
            switch (dropDownButton_security.Text)
            {
                case "WEP":
                    profileText = "<?xml version=\"1.0\"?>" +
            "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
            "<name>" + ssid1SSIDConfigElementValue + "</name>" +
            "<SSIDConfig>" +
            "<SSID>" +
            "<hex>" + hex + "</hex>" +
            "<name>" + ssid2SSIDConfigElementValue + "</name>" +
            "</SSID>" +
            NonBroadcastSSIDConfigElementValue +
            "</SSIDConfig>" +
            "<connectionType>ESS</connectionType>" +
            "" + autoManualSSIDConfigElementValue + "" +
            "<MSM>" +
            "<security>" +
                "<authEncryption>" +
                    "<authentication>open</authentication>" +
                    "<encryption>WEP</encryption>" +
                    "<useOneX>false</useOneX>" +
                "</authEncryption>" +
                "<sharedKey>" +
                    "<keyType>networkKey</keyType>" +
                    "<protected>false</protected>" +
                    "<keyMaterial>" + keyMaterialValue + "</keyMaterial>" +
                "</sharedKey>" +
            "</security>" +
            "</MSM>" +
            "</WLANProfile>";
                    break;
                case "WPA-Personal":
                    profileText = "<?xml version=\"1.0\"?>" +
            "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
            "<name>" + ssid1SSIDConfigElementValue + "</name>" +
            "<SSIDConfig>" +
            "<SSID>" +
            "<hex>" + hex + "</hex>" +
            "<name>" + ssid2SSIDConfigElementValue + "</name>" +
            "</SSID>" +
            NonBroadcastSSIDConfigElementValue +
            "</SSIDConfig>" +
            "<connectionType>ESS</connectionType>" +
            "" + autoManualSSIDConfigElementValue + "" +
            "<MSM>" +
            "<security>" +
                "<authEncryption>" +
                    "<authentication>WPAPSK</authentication>" +
                    "<encryption>TKIP</encryption>" +
                    "<useOneX>false</useOneX>" +
                "</authEncryption>" +
                "<sharedKey>" +
                    "<keyType>passPhrase</keyType>" +
                    "<protected>false</protected>" +
                    "<keyMaterial>" + keyMaterialValue + "</keyMaterial>" +
                "</sharedKey>" +
            "</security>" +
            "</MSM>" +
            "</WLANProfile>";
                    break;
                case "WPA3-Personal":
                    profileText = "<?xml version=\"1.0\"?>" +
            "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
            "<name>" + ssid1SSIDConfigElementValue + "</name>" +
            "<SSIDConfig>" +
            "<SSID>" +
            "<hex>" + hex + "</hex>" +
            "<name>" + ssid2SSIDConfigElementValue + "</name>" +
            "</SSID>" +
            NonBroadcastSSIDConfigElementValue +
            "</SSIDConfig>" +
            "<connectionType>ESS</connectionType>" +
            "" + autoManualSSIDConfigElementValue + "" +
            "<MSM>" +
            "<security>" +
                "<authEncryption>" +
                    "<authentication>WPA3SAE</authentication>" +
                    "<encryption>AES</encryption>" +
                    "<useOneX>false</useOneX>" +
                "</authEncryption>" +
                "<sharedKey>" +
                    "<keyType>passPhrase</keyType>" +
                    "<protected>false</protected>" +
                    "<keyMaterial>" + keyMaterialValue + "</keyMaterial>" +
                "</sharedKey>" +
            "</security>" +
            "</MSM>" +
            "</WLANProfile>";
                    break;

                case "WPA2-Personal":
                default:
                    profileText = "<?xml version=\"1.0\"?>" +
            "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
            "<name>" + ssid1SSIDConfigElementValue + "</name>" +
            "<SSIDConfig>" +
            "<SSID>" +
            "<hex>" + hex + "</hex>" +
            "<name>" + ssid2SSIDConfigElementValue + "</name>" +
            "</SSID>" +
            NonBroadcastSSIDConfigElementValue +
            "</SSIDConfig>" +
            "<connectionType>ESS</connectionType>" +
            "" + autoManualSSIDConfigElementValue + "" +
            "<MSM>" +
            "<security>" +
                "<authEncryption>" +
                    "<authentication>WPA2PSK</authentication>" +
                    "<encryption>AES</encryption>" +
                    "<useOneX>false</useOneX>" +
                "</authEncryption>" +
                "<sharedKey>" +
                    "<keyType>passPhrase</keyType>" +
                    "<protected>false</protected>" +
                    "<keyMaterial>" + keyMaterialValue + "</keyMaterial>" +
                "</sharedKey>" +
            "</security>" +
            "</MSM>" +
            "</WLANProfile>";
                    break;
            }

            // UpdateArt is set to a new ART.Art.Make() before each service call in this file, as
            // the cancel handlers also do.
            SmartConnect.UpdateArt = ART.Art.Make();
            // The remember checkbox is passed to the service with the profile; a false return
            // means the request was not accepted, and the controls stay enabled.
            bool b_requested = SmartConnect.APS[_interfaceIndex].ConnectAP(local_ssid, _bssid, profileText, checkBox_remember.Checked);
            if (b_requested == true)
            {
                DisableControlsForConnectionInProgress(true);
                Console.WriteLine("simpleButton_connect_Click: successfully requested connect to: " + local_ssid + ", " + _bssid);
                labelControl_status.Text = Properties.Resources.PleaseWaitForConnection;
                // Set last, after the controls are disabled and the start time is taken, because
                // the refresh thread starts polling and timing as soon as it sees this flag.
                _ConnectInProgress = true;
                _ConnectInProgressStartTime = DateTime.Now;
            }
            else
            {
                Console.WriteLine("simpleButton_connect_Click: FAILED to request connect to: " + local_ssid + ", " + _bssid);
                labelControl_status.Text = Properties.Resources.ServiceCommError;
            }
        }

        /// <summary>
        /// Shared by Escape, button_x, and button1 in the unsupported layouts. Errors from telling
        /// the service are only logged, so the application exits either way.
        /// </summary>
        private void simpleButton_cancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                SmartConnect.UpdateArt = ART.Art.Make();
                SmartConnect.APS[_interfaceIndex].WFCP_Cancel = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("simpleButton_cancel_Click(): EXCEPTION " + ex.Message);
            }
            TerminateApplication();
        }

        #endregion

        // Add back in the custom 'cancel' button
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {

                SmartConnect.UpdateArt = ART.Art.Make();
                SmartConnect.APS[_interfaceIndex].WFCP_Cancel = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("simpleButton_cancel_Click(): EXCEPTION " + ex.Message);
            }
            TerminateApplication();
        }

        /// <summary>
        /// In the enterprise and WEP layouts button1 reads Ok and only exits. Otherwise it
        /// connects, logging any exception so the dialog stays open.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if ((_IsEnterpriseSecurity == true) || (_IsWEP == true))
            {
                simpleButton_cancel_Click(null, null);
                return;
            }
            try
            {
                Connect_Click_internal();
            }
            catch (Exception ex)
            {
                Console.WriteLine("button1_Click(): EXCEPTION " + ex.Message);
            }
        }
        // adding back in the button_x -> Cancel click handler
        private void button_x_Click(object sender, EventArgs e)
        {
            simpleButton_cancel_Click(null, null);
        }

        private void XtraForm1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ends the shared SmartConnect session before stopping the polling thread, then disposes
        /// the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SmartConnect.Bye();
            KillStateRefreshThread();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton simpleButton_connect;
        private DevExpress.XtraEditors.DropDownButton dropDownButton_security;
        private DevExpress.XtraEditors.SimpleButton simpleButton_cancel;
        private DevExpress.XtraEditors.LabelControl labelControl_securitytype;
        private DevExpress.XtraEditors.LabelControl labelControl_networkname;
        private DevExpress.XtraEditors.LabelControl labelControl_securitykey;
        private DevExpress.XtraEditors.TextEdit textEdit_securitykey;
        private DevExpress.XtraEditors.TextEdit textEdit_networkname;
        private DevExpress.XtraEditors.LabelControl labelControl_status;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private DevExpress.XtraEditors.LabelControl labelControl_connecttossid;
        private System.Windows.Forms.CheckBox checkBox_remember;
        private System.Windows.Forms.Button button_x;
        private System.Windows.Forms.PictureBox pictureBox_error_ok;
        private DevExpress.XtraEditors.TextEdit textEdit_new_ssid;
        private DevExpress.XtraEditors.LabelControl labelControl_new_ssid;
        private DevExpress.XtraEditors.LabelControl labelControl_failure_status;

        /// <summary>
        /// Designer layout. simpleButton_connect, simpleButton_cancel, dropDownButton_security,
        /// labelControl_securitytype and textEdit_networkname start hidden, and the constructor
        /// never shows them, so button1, button2 and button_x act as the working buttons. The form
        /// has no border or control box, so button_x is its only close control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XtraForm1));
            this.simpleButton_connect = new DevExpress.XtraEditors.SimpleButton();
            this.dropDownButton_security = new DevExpress.XtraEditors.DropDownButton();
            this.simpleButton_cancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl_securitytype = new DevExpress.XtraEditors.LabelControl();
            this.labelControl_networkname = new DevExpress.XtraEditors.LabelControl();
            this.labelControl_securitykey = new DevExpress.XtraEditors.LabelControl();
            this.textEdit_securitykey = new DevExpress.XtraEditors.TextEdit();
            this.textEdit_networkname = new DevExpress.XtraEditors.TextEdit();
            this.labelControl_status = new DevExpress.XtraEditors.LabelControl();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.labelControl_connecttossid = new DevExpress.XtraEditors.LabelControl();
            this.checkBox_remember = new System.Windows.Forms.CheckBox();
            this.button_x = new System.Windows.Forms.Button();
            this.pictureBox_error_ok = new System.Windows.Forms.PictureBox();
            this.textEdit_new_ssid = new DevExpress.XtraEditors.TextEdit();
            this.labelControl_new_ssid = new DevExpress.XtraEditors.LabelControl();
            this.labelControl_failure_status = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_securitykey.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_networkname.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_error_ok)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_new_ssid.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButton_connect
            // 
            this.simpleButton_connect.Appearance.BackColor = System.Drawing.Color.DodgerBlue;
            this.simpleButton_connect.Appearance.BackColor2 = System.Drawing.Color.RoyalBlue;
            this.simpleButton_connect.Appearance.Options.UseBackColor = true;
            this.simpleButton_connect.Appearance.Options.UseForeColor = true;
            this.simpleButton_connect.AppearanceHovered.Options.UseBackColor = true;
            this.simpleButton_connect.AppearancePressed.Options.UseBackColor = true;
            this.simpleButton_connect.Location = new System.Drawing.Point(711, 110);
            this.simpleButton_connect.Name = "simpleButton_connect";
            this.simpleButton_connect.Size = new System.Drawing.Size(152, 48);
            this.simpleButton_connect.TabIndex = 10;
            this.simpleButton_connect.Text = "Join";
            this.simpleButton_connect.Visible = false;
            this.simpleButton_connect.Click += new System.EventHandler(this.simpleButton_connect_Click);
            // 
            // dropDownButton_security
            // 
            this.dropDownButton_security.Location = new System.Drawing.Point(620, 36);
            this.dropDownButton_security.Name = "dropDownButton_security";
            this.dropDownButton_security.Size = new System.Drawing.Size(145, 28);
            this.dropDownButton_security.TabIndex = 11;
            this.dropDownButton_security.Text = "WPA2-Personal";
            this.dropDownButton_security.Visible = false;
            // 
            // simpleButton_cancel
            // 
            this.simpleButton_cancel.Location = new System.Drawing.Point(700, 70);
            this.simpleButton_cancel.Name = "simpleButton_cancel";
            this.simpleButton_cancel.Size = new System.Drawing.Size(117, 48);
            this.simpleButton_cancel.TabIndex = 2;
            this.simpleButton_cancel.TabStop = false;
            this.simpleButton_cancel.Text = "Cancel";
            this.simpleButton_cancel.Visible = false;
            this.simpleButton_cancel.Click += new System.EventHandler(this.simpleButton_cancel_Click);
            // 
            // labelControl_securitytype
            // 
            this.labelControl_securitytype.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_securitytype.Appearance.Options.UseFont = true;
            this.labelControl_securitytype.AutoEllipsis = true;
            this.labelControl_securitytype.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_securitytype.Location = new System.Drawing.Point(620, 12);
            this.labelControl_securitytype.Name = "labelControl_securitytype";
            this.labelControl_securitytype.Size = new System.Drawing.Size(145, 16);
            this.labelControl_securitytype.TabIndex = 13;
            this.labelControl_securitytype.Text = "Security Type";
            this.labelControl_securitytype.Visible = false;
            // 
            // labelControl_networkname
            // 
            this.labelControl_networkname.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_networkname.Appearance.Options.UseFont = true;
            this.labelControl_networkname.Appearance.Options.UseTextOptions = true;
            this.labelControl_networkname.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.labelControl_networkname.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl_networkname.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControl_networkname.AutoEllipsis = true;
            this.labelControl_networkname.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_networkname.Location = new System.Drawing.Point(29, 22);
            this.labelControl_networkname.Name = "labelControl_networkname";
            this.labelControl_networkname.Size = new System.Drawing.Size(202, 55);
            this.labelControl_networkname.TabIndex = 14;
            this.labelControl_networkname.Text = "Connect to";
            // 
            // labelControl_securitykey
            // 
            this.labelControl_securitykey.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_securitykey.Appearance.Options.UseFont = true;
            this.labelControl_securitykey.AutoEllipsis = true;
            this.labelControl_securitykey.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_securitykey.Location = new System.Drawing.Point(29, 120);
            this.labelControl_securitykey.Name = "labelControl_securitykey";
            this.labelControl_securitykey.Size = new System.Drawing.Size(168, 23);
            this.labelControl_securitykey.TabIndex = 15;
            this.labelControl_securitykey.Text = "Passcode";
            // 
            // textEdit_securitykey
            // 
            this.textEdit_securitykey.Location = new System.Drawing.Point(241, 119);
            this.textEdit_securitykey.Name = "textEdit_securitykey";
            this.textEdit_securitykey.Properties.Appearance.Font = new System.Drawing.Font("IntelOne Display TH Regular", 7.8F);
            this.textEdit_securitykey.Properties.Appearance.Options.UseFont = true;
            this.textEdit_securitykey.Properties.MaxLength = 256;
            this.textEdit_securitykey.Size = new System.Drawing.Size(300, 24);
            this.textEdit_securitykey.TabIndex = 1;
            // 
            // textEdit_networkname
            // 
            this.textEdit_networkname.Location = new System.Drawing.Point(700, 6);
            this.textEdit_networkname.Name = "textEdit_networkname";
            this.textEdit_networkname.Size = new System.Drawing.Size(142, 22);
            this.textEdit_networkname.TabIndex = 7;
            this.textEdit_networkname.Visible = false;
            // 
            // labelControl_status
            // 
            this.labelControl_status.Appearance.BackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.labelControl_status.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_status.Appearance.Options.UseBackColor = true;
            this.labelControl_status.Appearance.Options.UseFont = true;
            this.labelControl_status.Appearance.Options.UseTextOptions = true;
            this.labelControl_status.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControl_status.AutoEllipsis = true;
            this.labelControl_status.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_status.Location = new System.Drawing.Point(241, 250);
            this.labelControl_status.Name = "labelControl_status";
            this.labelControl_status.Size = new System.Drawing.Size(465, 50);
            this.labelControl_status.TabIndex = 8;
            this.labelControl_status.Visible = false;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.FromArgb(64, 117, 249);
            this.button1.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Location = new System.Drawing.Point(381, 201);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(139, 44);
            this.button1.TabIndex = 3;
            this.button1.Text = "Join";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.button2.Location = new System.Drawing.Point(241, 202);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(120, 42);
            this.button2.TabIndex = 4;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // labelControl_connecttossid
            // 
            this.labelControl_connecttossid.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_connecttossid.Appearance.Options.UseFont = true;
            this.labelControl_connecttossid.Appearance.Options.UseTextOptions = true;
            this.labelControl_connecttossid.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.labelControl_connecttossid.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl_connecttossid.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControl_connecttossid.AutoEllipsis = true;
            this.labelControl_connecttossid.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_connecttossid.Location = new System.Drawing.Point(247, 22);
            this.labelControl_connecttossid.Name = "labelControl_connecttossid";
            this.labelControl_connecttossid.Size = new System.Drawing.Size(275, 55);
            this.labelControl_connecttossid.TabIndex = 11;
            this.labelControl_connecttossid.Text = "ssid";
            // 
            // checkBox_remember
            // 
            this.checkBox_remember.AutoSize = true;
            this.checkBox_remember.Font = new System.Drawing.Font("Tahoma", 7.8F);
            this.checkBox_remember.Location = new System.Drawing.Point(242, 158);
            this.checkBox_remember.Name = "checkBox_remember";
            this.checkBox_remember.Size = new System.Drawing.Size(176, 21);
            this.checkBox_remember.TabIndex = 2;
            this.checkBox_remember.Text = "Remember this network";
            this.checkBox_remember.UseVisualStyleBackColor = true;
            // 
            // button_x
            // 
            this.button_x.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_x.BackgroundImage")));
            this.button_x.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button_x.Location = new System.Drawing.Point(543, -1);
            this.button_x.Name = "button_x";
            this.button_x.Size = new System.Drawing.Size(24, 24);
            this.button_x.TabIndex = 5;
            this.button_x.UseVisualStyleBackColor = true;
            this.button_x.Click += new System.EventHandler(this.button_x_Click);
            // 
            // pictureBox_error_ok
            // 
            this.pictureBox_error_ok.BackgroundImage = Properties.Resources.red_x;
            this.pictureBox_error_ok.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox_error_ok.Location = new System.Drawing.Point(30, 203);
            this.pictureBox_error_ok.Name = "pictureBox_error_ok";
            this.pictureBox_error_ok.Size = new System.Drawing.Size(54, 41);
            this.pictureBox_error_ok.TabIndex = 14;
            this.pictureBox_error_ok.TabStop = false;
            this.pictureBox_error_ok.Visible = false;
            // 
            // textEdit_new_ssid
            // 
            this.textEdit_new_ssid.Location = new System.Drawing.Point(241, 83);
            this.textEdit_new_ssid.Name = "textEdit_new_ssid";
            this.textEdit_new_ssid.Properties.Appearance.Font = new System.Drawing.Font("IntelOne Display TH Regular", 7.8F);
            this.textEdit_new_ssid.Properties.Appearance.Options.UseFont = true;
            this.textEdit_new_ssid.Properties.MaxLength = 256;
            this.textEdit_new_ssid.Size = new System.Drawing.Size(300, 24);
            this.textEdit_new_ssid.TabIndex = 0;
            this.textEdit_new_ssid.Visible = false;
            // 
            // labelControl_new_ssid
            // 
            this.labelControl_new_ssid.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_new_ssid.Appearance.Options.UseFont = true;
            this.labelControl_new_ssid.AutoEllipsis = true;
            this.labelControl_new_ssid.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_new_ssid.Location = new System.Drawing.Point(29, 86);
            this.labelControl_new_ssid.Name = "labelControl_new_ssid";
            this.labelControl_new_ssid.Size = new System.Drawing.Size(168, 16);
            this.labelControl_new_ssid.TabIndex = 15;
            this.labelControl_new_ssid.Text = "SSID";
            this.labelControl_new_ssid.Visible = false;
            // 
            // labelControl_failure_status
            // 
            this.labelControl_failure_status.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl_failure_status.Appearance.Options.UseFont = true;
            this.labelControl_failure_status.AutoEllipsis = true;
            this.labelControl_failure_status.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl_failure_status.Location = new System.Drawing.Point(30, 245);
            this.labelControl_failure_status.Name = "labelControl_failure_status";
            this.labelControl_failure_status.Size = new System.Drawing.Size(133, 40);
            this.labelControl_failure_status.TabIndex = 16;
            this.labelControl_failure_status.Visible = false;
            // 
            // XtraForm1
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.ClientSize = new System.Drawing.Size(566, 281);
            this.ControlBox = false;
            this.Controls.Add(this.labelControl_failure_status);
            this.Controls.Add(this.textEdit_new_ssid);
            this.Controls.Add(this.labelControl_new_ssid);
            this.Controls.Add(this.pictureBox_error_ok);
            this.Controls.Add(this.button_x);
            this.Controls.Add(this.checkBox_remember);
            this.Controls.Add(this.labelControl_connecttossid);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.labelControl_status);
            this.Controls.Add(this.textEdit_networkname);
            this.Controls.Add(this.textEdit_securitykey);
            this.Controls.Add(this.labelControl_securitykey);
            this.Controls.Add(this.labelControl_networkname);
            this.Controls.Add(this.labelControl_securitytype);
            this.Controls.Add(this.simpleButton_cancel);
            this.Controls.Add(this.dropDownButton_security);
            this.Controls.Add(this.simpleButton_connect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("XtraForm1.IconOptions.Icon")));
            this.IconOptions.ShowIcon = false;
            this.Name = "XtraForm1";
            this.Text = "Connect to a network";
            this.Load += new System.EventHandler(this.XtraForm1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_securitykey.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_networkname.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_error_ok)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit_new_ssid.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
