/*
 * Runs the program's approval, peer, ACL-management and settings windows against a copy of the
 * sample service state that each test edits in memory and saves to a temporary file named by
 * THUNDERBOLT_STATE. The constructor trims the sample down to a dock and a disk, and each test
 * adds or changes devices and then calls Save before opening a window, because the program reads
 * only the saved file. Windows are opened directly or through the main window's command words,
 * modal boxes are answered by a timer, and results are checked by reloading the file from disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Thunderbolt;
using Thunderbolt.Resources;
using Xunit;

namespace Tests.WinFormsForms
{
    // The service state file is named by a process-wide environment variable, so these run alone.
    [CollectionDefinition("WinFormsForms", DisableParallelization = true)]
    public class WinFormsFormsCollection { }

    [Collection("WinFormsForms")]
    public class FormsTests : IDisposable
    {
        /// <summary>
        /// Fixed UUIDs that each device and ACL entry is added under and later looked up by.
        /// </summary>
        const string Dock = "d3010000-0000-0000-0000-000000000001";
        const string Disk = "c7010000-0000-0000-0000-000000000002";
        const string Peer = "e1010000-0000-0000-0000-000000000003";
        const string Lab = "e1010000-0000-0000-0000-000000000004";
        /// <summary>
        /// GetTempFileName already creates the file, so the path exists before the first Save
        /// overwrites it.
        /// </summary>
        readonly string path = Path.GetTempFileName();
        /// <summary>
        /// Loaded fresh for each test instance, so one test's edits never reach another; changes
        /// stay in memory until Save.
        /// </summary>
        readonly XDocument state = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceState.xml"));

        /// <summary>
        /// Single throws if the Thunderbolt namespace is missing or appears twice in the sample.
        /// </summary>
        XElement Tbt { get { return state.Root.Elements("Namespace").Single(n => (string)n.Attribute("Path") == "root\\Intel\\Thunderbolt"); } }

        // The sample state with its devices and ACL replaced by the dock (approved) and the disk
        // (waiting for approval) on port 1.
        public FormsTests()
        {
            // Set before any state is read, so every later read in the test goes to this test's
            // own file.
            Environment.SetEnvironmentVariable("THUNDERBOLT_STATE", path);
            // Clears the sample's devices and ACL entries so only the ones added below exist.
            Tbt.Elements().Where(e => e.Name == "Device" || e.Name == "AclEntry").Remove();
            Tbt.Element("TbtControllerDetails").SetAttributeValue("FWVersion", "9.10");
            Tbt.Element("TbtControllerDetails").SetAttributeValue("DriverVersion", "9.10.1");
            // Depth 0 and mode 2 give PositionInChain 1, DeviceState 2 and IsTunneled true; the
            // dock is already notified.
            AddDevice(Dock, 0, 2, 1, "Contoso", "Dock D1", "");
            // Depth 1 and mode 0 give PositionInChain 2, DeviceState 0 and IsTunneled false, with
            // UserNotified 0.
            AddDevice(Disk, 1, 0, 0, "Fabrikam", "SSD 1TB", "");
            AddAcl(Dock, "Contoso", "Dock D1", "");
        }

        /// <summary>
        /// Depth is zero-based and stored one higher as PositionInChain; a non-empty computer name
        /// makes DeviceType 1 instead of 0; IsTunneled is true for any non-zero mode.
        /// </summary>
        void AddDevice(string uuid, int depth, int mode, int notified, string vendor, string model, string computer, int port = 0)
        {
            // Each element is inserted directly before Events, so devices appear in the file in
            // the order they were added.
            Tbt.Element("Events").AddBeforeSelf(new XElement("Device", new XAttribute("UUID", uuid), new XAttribute("ControllerId", ""),
                new XAttribute("PortNum", port), new XAttribute("PositionInChain", depth + 1), new XAttribute("DeviceType", computer == "" ? 0 : 1),
                new XAttribute("DeviceState", mode), new XAttribute("DevicePower", 0), new XAttribute("IsTunneled", mode != 0), new XAttribute("Errors", 0),
                new XAttribute("Warnings", 0), new XAttribute("UserNotified", notified), new XAttribute("Vendor", vendor), new XAttribute("Model", model),
                new XAttribute("ComputerName", computer)));
        }

        void AddAcl(string uuid, string vendor, string model, string computer)
        {
            // Inserted before Events in the same way as devices.
            Tbt.Element("Events").AddBeforeSelf(new XElement("AclEntry", new XAttribute("UUID", uuid), new XAttribute("Vendor", vendor),
                new XAttribute("Model", model), new XAttribute("ComputerName", computer)));
        }

        public void Dispose()
        {
            Wmi.StartWMIEventsWatchers(null, null, null);
            // Copied with ToList first, because disposing a form removes it from OpenForms while
            // the loop would still be walking it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            File.Delete(path);
        }

        // Writes the state as changed by the test and reads the ports from it as the program does.
        void Save()
        {
            // Writes the whole in-memory document, including every edit made since the last save.
            state.Save(path);
            DataStore.Me.UpdatePorts();
        }

        string Read(string element, string uuid, string attribute)
        {
            // Reloads from disk each time, so it sees what the program wrote rather than the
            // test's in-memory copy; returns null when no element has that UUID or the attribute
            // is absent.
            XElement e = XDocument.Load(path).Descendants(element).FirstOrDefault(x => (string)x.Attribute("UUID") == uuid);
            return e == null ? null : (string)e.Attribute(attribute);
        }

        void SetDevice(string uuid, string attribute, object value)
        {
            // Changes only the in-memory copy; Save must follow before the program sees it.
            Tbt.Elements("Device").Single(d => (string)d.Attribute("UUID") == uuid).SetAttributeValue(attribute, value);
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; Single throws when the name matches no control or
            // several.
            return (T)form.Controls.Find(name, true).Single();
        }

        // Runs the action, answers the modal box it opens with the button named by answer and
        // returns the box's text (null when no box opened).
        static string Answer(Action action, string answer)
        {
            string text = null;
            // A Windows Forms timer ticks on the UI thread, so it keeps firing while the action's
            // modal box runs its own message loop.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The last modal form is taken as the box the action opened.
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (box == null)
                    return;
                // Stopped before clicking so a later tick cannot try to answer a second box.
                timer.Stop();
                RichTextBox body = box.Controls.Find("richTextBox1", true).OfType<RichTextBox>().FirstOrDefault();
                // Boxes with a rich text body report that text; others report their caption.
                text = body != null ? body.Text : box.Text;
                // Ampersands are stripped so mnemonic captions such as "&Yes" match "Yes"; First
                // throws if no visible button has that text.
                Descendants(box).OfType<Button>().First(b => b.Visible && b.Text.Replace("&", "") == answer).PerformClick();
            };
            timer.Start();
            action();
            // When the action opened no box the timer never found one, and text stays null.
            timer.Stop();
            return text;
        }

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            // Depth-first: each control is followed by all of its own children, so buttons inside
            // panels are found.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));
        }

        // Lets a refresh of the main window (run on a thread, then posted to the windows) go through.
        static void Settle()
        {
            // Always pumps messages for the full two seconds, sleeping 20 ms between passes.
            for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
        }

        // Starts the main window with a command word, as the program does, and returns the window
        // that opened once the main window's first refresh (which rebuilds it) has gone through.
        static T Start<T>(params string[] args) where T : Form
        {
            new frmConnectedDevices(args).Show();
            Settle();
            // Single throws unless exactly one visible window of that type is open.
            return Application.OpenForms.OfType<T>().Single(f => f.Visible);
        }

        frmApproveDevices ShowApproval(uint port)
        {
            // The command callback reports success for every command without running anything.
            UIPort ui = new UIPort(DataStore.Me.GetPort(port), cmd => true);
            ui.ShowDeviceApprovalForm();
            return ui.DevicesApprovalForm;
        }

        [Fact]
        public void ApprovalOkWritesEachDecisionAndAlwaysConnectAddsToTheAcl()
        {
            Save();
            frmApproveDevices form = ShowApproval(0);
            ComboBox dock = Find<ComboBox>(form, "cboTbtDev_0"), disk = Find<ComboBox>(form, "cboTbtDev_1");
            // The already approved dock is offered only the two connect choices.
            Assert.Equal(new[] { StringTable.DECISION_CONNECT_ONCE, StringTable.DECISION_ALWAYS_CONNECT }, dock.Items.Cast<string>());
            Assert.Equal(StringTable.DECISION_ALWAYS_CONNECT, dock.SelectedItem);
            Assert.Equal(StringTable.DECISION_DO_NOT_CONNECT, disk.SelectedItem);
            Assert.Equal("Fabrikam, SSD 1TB", Find<Label>(form, "lblTbtDev_1").Text);

            // Index 2 on the disk's list leads to DeviceState 2 and a new ACL entry, as the
            // asserts below check.
            disk.SelectedIndex = 2;
            // Null means no confirmation box opened, since every device now has a connect
            // decision.
            Assert.Null(Answer(() => Find<Button>(form, "cmdOK").PerformClick(), "Yes"));

            Assert.Equal("2", Read("Device", Disk, "DeviceState"));
            Assert.Equal("SSD 1TB", Read("AclEntry", Disk, "Model"));
            Assert.Equal("2", Read("Device", Dock, "DeviceState"));
            Assert.False(form.Visible);
        }

        [Fact]
        public void ApprovingNoneOrNotAllAsksFirstAndNoKeepsTheWindow()
        {
            // With the dock also at DeviceState 0, no device starts out approved.
            SetDevice(Dock, "DeviceState", 0);
            Save();
            frmApproveDevices form = ShowApproval(0);
            Button ok = Find<Button>(form, "cmdOK");
            // Answering No leaves the window open and writes nothing to the file.
            Assert.Equal(StringTable.WARNING_NO_ANY_DEVICE_APPROVED, Answer(ok.PerformClick, "No"));
            Assert.True(form.Visible);
            Assert.Equal("0", Read("Device", Dock, "DeviceState"));

            // Approving only the dock while the disk stays undecided brings the not-all-approved
            // warning instead.
            Find<ComboBox>(form, "cboTbtDev_0").SelectedIndex = 1;
            Assert.Equal(StringTable.WARNING_NOT_ALL_DEVICES_APPROVED, Answer(ok.PerformClick, "Yes"));
            // The dock's choice at index 1 is written as DeviceState 1 and the undecided disk
            // stays at 0.
            Assert.Equal("1", Read("Device", Dock, "DeviceState"));
            Assert.Equal("0", Read("Device", Disk, "DeviceState"));
            Assert.False(form.Visible);
        }

        [Fact]
        public void ChoosingAWarnedDeviceAsksAndNoResetsItsChoice()
        {
            // A Warnings value of 1 brings the non-certified warning, and 2 the not-first-depth
            // warning.
            SetDevice(Disk, "Warnings", 1);
            Save();
            frmApproveDevices form = ShowApproval(0);
            ComboBox disk = Find<ComboBox>(form, "cboTbtDev_1");
            Assert.Equal(StringTable.WARNING_NON_CERT_DEVICE_CONNECTION, Answer(() => disk.SelectedIndex = 1, "No"));
            // Answering No puts the choice back to the first entry.
            Assert.Equal(0, disk.SelectedIndex);

            SetDevice(Disk, "Warnings", 2);
            Save();
            // A new window is opened so it is built from the newly saved Warnings value.
            form = ShowApproval(0);
            disk = Find<ComboBox>(form, "cboTbtDev_1");
            Assert.Equal(StringTable.WARNING_NOT_FIRST_DEPTH_DEVICE_CONNECTION, Answer(() => disk.SelectedIndex = 1, "Yes"));
            Assert.Equal(1, disk.SelectedIndex);
        }

        [Fact]
        public void ClosingApprovalWithoutOkMarksTheDevicesNotified()
        {
            Save();
            ShowApproval(0).Close();
            // Closing marks the disk notified but leaves its DeviceState unchanged.
            Assert.Equal("1", Read("Device", Disk, "UserNotified"));
            Assert.Equal("0", Read("Device", Disk, "DeviceState"));
        }

        [Fact]
        public void ApprovalWindowClosesWhenNothingIsLeftToApproveAndStaysClosed()
        {
            Save();
            UIPort ui = new UIPort(DataStore.Me.GetPort(0), cmd => true);
            bool closed = false;
            Tbt.Elements("Device").Remove();
            Save();
            // The flag is passed by reference and set when the port has nothing left to approve.
            ui.UpdateDevicesUI(DataStore.Me.GetPort(0), ref closed);
            Assert.True(closed);

            // A device that reports an error leaves nothing to approve either.
            AddDevice(Disk, 0, 0, 0, "Fabrikam", "SSD 1TB", "");
            // The disk is waiting for approval (DeviceState 0) but also reports an error.
            SetDevice(Disk, "Errors", 1);
            Save();
            closed = false;
            ui.UpdateDevicesUI(DataStore.Me.GetPort(0), ref closed);
            Assert.True(closed);
        }

        [Fact]
        public void PeerWindowOkWritesTheChosenModeAndCancelMarksNotified()
        {
            // PEER for a peer that has gone by the time the elevated instance starts: nothing opens.
            Save();
            Exception error = null;
            // Exceptions raised on the UI thread are caught here so the test can assert that none
            // occurred.
            System.Threading.ThreadExceptionEventHandler onError = (s, e) => error = e.Exception;
            Application.ThreadException += onError;
            new frmConnectedDevices(new[] { "PEER", Peer }).Show();
            Application.ThreadException -= onError;
            Assert.Null(error);
            Assert.Empty(Application.OpenForms.OfType<frmP2PManager>());

            // The peer sits on port 1 at PositionInChain 3 and is not yet notified; the lab
            // computer is on port 0 and already notified.
            AddDevice(Peer, 2, 0, 0, "", "", "OFFICE-PC", 1);
            AddDevice(Lab, 2, 0, 1, "", "", "LAB-PC");
            Save();
            frmP2PManager form = new frmP2PManager();
            form.UpdateUI();
            form.Show();
            // Both peers get a tab, with the lab computer first.
            Assert.Equal(new[] { "LAB-PC", "OFFICE-PC" }, Find<TabControl>(form, "tabPeers").TabPages.Cast<TabPage>().Select(t => t.Text));
            Find<Button>(form, "btnCancel").PerformClick();
            Assert.Equal("1", Read("Device", Peer, "UserNotified"));
            Assert.Equal("0", Read("Device", Peer, "DeviceState"));

            // PEER <uuid>, as the elevated instance is started: the window opens on that peer.
            form = Start<frmP2PManager>("PEER", Peer);
            TabPage page = Find<TabControl>(form, "tabPeers").SelectedTab;
            Assert.Equal(Peer, page.Name);
            ((RadioButton)page.Controls[2]).Checked = true;
            Find<Button>(form, "btnOK").PerformClick();
            Assert.Equal("2", Read("Device", Peer, "DeviceState"));
            Assert.Equal("OFFICE-PC", Read("AclEntry", Peer, "ComputerName"));
            // Only the selected peer is changed; the lab computer keeps DeviceState 0.
            Assert.Equal("0", Read("Device", Lab, "DeviceState"));
        }

        [Fact]
        public void ManageListsDevicesOrComputersAndRemovesAfterConfirmation()
        {
            AddAcl(Disk, "Fabrikam", "SSD 1TB", "");
            AddAcl(Peer, "", "", "OFFICE-PC");
            Save();
            frmManageACL form = Start<frmManageACL>("MANAGE");
            DataGridView grid = Find<DataGridView>(form, "dataACL");
            // Column 1 holds the model for devices and the computer name for peers; the rows are
            // sorted because their order is not checked.
            Assert.Equal(new[] { "Dock D1", "SSD 1TB" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).OrderBy(s => s));
            Find<RadioButton>(form, "rbtnP2P").Checked = true;
            Assert.Equal("OFFICE-PC", grid.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);
            Find<RadioButton>(form, "rbtnDevices").Checked = true;

            // The disk is selected before each click: the main window rebuilds the grid after each answer.
            Action removeDisk = () =>
            {
                grid.ClearSelection();
                // Column 3 holds the entry's UUID.
                grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[3].Value == Disk).Selected = true;
                Find<Button>(form, "cmdRemoveSelectedDevices").PerformClick();
            };
            Answer(removeDisk, "No");
            Assert.NotNull(Read("AclEntry", Disk, "UUID"));
            // Waits out the grid rebuild after No before the rows are selected again.
            Settle();
            Answer(removeDisk, "Yes");
            Assert.Null(Read("AclEntry", Disk, "UUID"));
            Assert.NotNull(Read("AclEntry", Dock, "UUID"));

            // Removing all in the Devices view deletes the dock's entry but keeps the peer's.
            Answer(Find<Button>(form, "cmdRemoveAllDevices").PerformClick, "Yes");
            Assert.Null(Read("AclEntry", Dock, "UUID"));
            Assert.Equal("OFFICE-PC", Read("AclEntry", Peer, "ComputerName"));
        }

        [Fact]
        public void SettingsShowTheControllerAndOkSavesThePolicy()
        {
            Save();
            frmSettings form = Start<frmSettings>("SETTINGS");
            // The version labels show the values the constructor set on the controller details.
            Assert.Equal("9.10", Find<Label>(form, "lblFWVersionValue").Text);
            Assert.Equal("9.10.1", Find<Label>(form, "lblSWVersionVal").Text);
            // The sample state starts with non-certified devices allowed.
            Assert.True(Find<RadioButton>(form, "rbtnAllowNonCertified").Checked);
            Find<RadioButton>(form, "rtbnCertifiedOnly").Checked = true;
            Find<CheckBox>(form, "chbxOverrideFirstDepth").Checked = true;
            Find<Button>(form, "btnOK").PerformClick();
            // Read back from the saved file, so the values are what the settings window wrote.
            XElement settings = XDocument.Load(path).Descendants("TbtSettings").Single();
            Assert.Equal("true", (string)settings.Attribute("CertifiedOnly"));
            Assert.Equal("true", (string)settings.Attribute("OverrideFirstDepth"));
        }
    }
}
