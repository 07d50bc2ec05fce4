using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.CSharp;
using Thunderbolt;
using Thunderbolt.Resources;
using Xunit;

namespace Tests.WinForms
{
    // The main window keeps static state and the service state file is one per process.
    [CollectionDefinition("Thunderbolt", DisableParallelization = true)]
    public class ThunderboltCollection { }

    [Collection("Thunderbolt")]
    public class ThunderboltTests : IDisposable
    {
        /// <summary>
        /// The build output directory, holding the sample ServiceState.xml and the Thunderbolt.exe
        /// that the tests copy or start.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        // The sample state of the service stand-in with these devices instead of its own.
        static string WriteState(bool service, params XElement[] devices)
        {
            // The devices replace those of the last Namespace and go in front of its Events
            // element; with service false the first Service element is removed. Every call writes
            // a new temp file, so no two tests share one.
            XDocument doc = XDocument.Load(Path.Combine(Bin, "ServiceState.xml"));
            XElement ns = doc.Root.Elements("Namespace").Last();
            ns.Elements("Device").Remove();
            ns.Element("Events").AddBeforeSelf(devices);
            if (!service)
                doc.Root.Element("Service").Remove();
            string path = Path.Combine(Path.GetTempPath(), "tbt-state-" + Guid.NewGuid() + ".xml");
            doc.Save(path);
            return path;
        }

        // A main window made here would stay in this process (and refuse Application.Exit): its events and forms end with its test.
        public void Dispose()
        {
            Wmi.StartWMIEventsWatchers(null, null, null);
            // Copied to a list first, because disposing a form removes it from OpenForms while it
            // is being enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
        }

        static XElement Dev(string uuid, uint port, uint pos, string model, int state = 2, int errors = 0, int warnings = 0, int notified = 1, int type = 0)
        {
            // Type 0 gets vendor Contoso and the model; any other type has no vendor or model and
            // takes the name as ComputerName, so Dev("P", 1, 2, "Laptop", type: 1) shows as Laptop
            // alone. IsTunneled is true for every state but 0.
            return new XElement("Device", new XAttribute("UUID", uuid), new XAttribute("ControllerId", "C0"), new XAttribute("PortNum", port),
                new XAttribute("PositionInChain", pos), new XAttribute("DeviceType", type), new XAttribute("DeviceState", state),
                new XAttribute("DevicePower", 1), new XAttribute("IsTunneled", state != 0 ? "true" : "false"), new XAttribute("IsExternalGpu", "false"),
                new XAttribute("BootApproved", "false"), new XAttribute("Errors", errors), new XAttribute("Warnings", warnings),
                new XAttribute("UserNotified", notified), new XAttribute("Vendor", type == 0 ? "Contoso" : ""),
                new XAttribute("Model", type == 0 ? model : ""), new XAttribute("ComputerName", type == 0 ? "" : model));
        }

        static void EditState(string path, Action<XElement> change)
        {
            XDocument doc = XDocument.Load(path);
            change(doc.Root.Elements("Namespace").Last());
            doc.Save(path);
        }

        static T Field<T>(object form, string name)
        {
            // A wrong name makes GetField return null, so the GetValue call throws.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static bool Pump(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            return done();
        }

        // The device chain under a port node: the names from the first device down to the last.
        static string Chain(TreeView tree, int port)
        {
            List<string> names = new List<string>();
            // Port nodes are numbered from 1, so devices with PortNum 0 appear under Chain(tree,
            // 1), as the tests below show.
            TreeNode port1 = tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == string.Format(StringTable.TREE_TBT_PORT_NAME, port));
            // Only the first child is followed at each level, so this reads one chain; a port with
            // no devices gives an empty string and a missing port gives null.
            for (TreeNode node = port1; node != null && node.Nodes.Count > 0; node = node.Nodes[0])
                names.Add(node.Nodes[0].Text);
            return port1 == null ? null : string.Join(" > ", names);
        }

        static frmConnectedDevices StartMainWindow(string state)
        {
            Environment.SetEnvironmentVariable("THUNDERBOLT_STATE", state);
            frmConnectedDevices form = new frmConnectedDevices(new[] { "CONNECTED" });
            form.Show();
            return form;
        }

        [Fact]
        public void MainWindowShowsEachPortsChainAndTheDetailsOfTheSelectedNode()
        {
            // Two ports: Dock then Disk on PortNum 0, and the rejected GPU then the P2P Laptop on
            // PortNum 1.
            frmConnectedDevices form = StartMainWindow(WriteState(true, Dev("A", 0, 1, "Dock"), Dev("B", 0, 2, "Disk", warnings: 1),
                Dev("G", 1, 1, "GPU", state: 0, errors: 2), Dev("P", 1, 2, "Laptop", type: 1)));
            TreeView tree = Field<TreeView>(form, "treeConnectedDevices");
            // The tree fills after Show, so the test pumps until the second port's chain is
            // complete; if it never is, the message lists both chains.
            Assert.True(Pump(() => Chain(tree, 2) == "Contoso, GPU > Laptop"), "tree: " + Chain(tree, 1) + " / " + Chain(tree, 2));
            Assert.Equal("Contoso, Dock > Contoso, Disk", Chain(tree, 1));

            // Port 1's node, then Dock, then its child Disk: the detail labels describe Disk,
            // whose one warning gives the non-certified warning text.
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
            Assert.Equal("Contoso, Disk", Field<Label>(form, "lblValue_0").Text);
            Assert.Equal("Contoso", Field<Label>(form, "lblValue_1").Text);
            Assert.Equal("Disk", Field<Label>(form, "lblValue_2").Text);
            Assert.Equal(StringTable.STATUS_CONNECTED, Field<LinkLabel>(form, "llblValue_3").Text);
            Assert.Equal(StringTable.POWER_MODE_BUS_NORMAL, Field<Label>(form, "lblValue_4").Text);
            Assert.Equal(StringTable.WARNING_NON_CERTIFIED_DEVICE_ICON_STRING, Field<Label>(form, "lblWarningErrorLower").Text);

            // The GPU on port 2, with state 0 and errors 2, shows as rejected with the chain error
            // text and image 2.
            tree.SelectedNode = tree.Nodes[1].Nodes[0];
            Assert.Equal(StringTable.STATUS_REJECTED, Field<LinkLabel>(form, "llblValue_3").Text);
            Assert.Equal(StringTable.ERROR_CHAIN_DEVICE_ERROR, Field<Label>(form, "lblWarningErrorLower").Text);
            Assert.Equal(2, tree.Nodes[1].Nodes[0].ImageIndex);
            Assert.True(Field<NotifyIcon>(form, "notifyIcon").Visible);
        }

        [Fact]
        public void TreeFollowsTheStateAndAnErrorIsShownOnceThenMarkedNotified()
        {
            string state = WriteState(true, Dev("A", 0, 1, "Dock"));
            frmConnectedDevices form = StartMainWindow(state);
            TreeView tree = Field<TreeView>(form, "treeConnectedDevices");
            Assert.True(Pump(() => Chain(tree, 1) == "Contoso, Dock"));
            // The stand-in takes a newly named state file as its baseline within one look at it.
            Thread.Sleep(500);

            // The error box is answered as soon as it is up.
            string shownError = null;
            // Timer ticks still arrive while the modal box runs its own loop, so this closes the
            // box as soon as it is visible and keeps its text for the check below.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += delegate
            {
                frmMessageBox box = Application.OpenForms.OfType<frmMessageBox>().FirstOrDefault(f => f.Visible);
                if (box == null)
                    return;
                shownError = Field<RichTextBox>(box, "richTextBox1").Text;
                Field<Button>(box, "button1").PerformClick();
            };
            answer.Start();
            // Adds a second device on port 0 with state 0, an error and UserNotified 0, which the
            // window is expected to report once.
            EditState(state, ns => ns.Element("Device").AddAfterSelf(Dev("N", 0, 2, "Cam", state: 0, errors: 1, notified: 0)));
            Assert.True(Pump(() => Chain(tree, 1) == "Contoso, Dock > Contoso, Cam" && shownError != null), "tree: " + Chain(tree, 1));
            answer.Stop();
            Assert.Equal(StringTable.ERROR_CHAIN_DEVICE_ERROR_NO_CERT, shownError);
            // After the box is answered, the device is expected to be marked as notified in the
            // state file itself.
            Assert.True(Pump(() => XDocument.Load(state).Descendants("Device").Any(d => (string)d.Attribute("UUID") == "N" && (string)d.Attribute("UserNotified") == "1")));

            EditState(state, ns => ns.Elements("Device").Last().Remove());
            Assert.True(Pump(() => Chain(tree, 1) == "Contoso, Dock"), "tree: " + Chain(tree, 1));
        }

        // Runs Program.Main in its own process, as the program exits the process itself; a relaunch of
        // the program starts the helper again, with the program's arguments and the same output. The
        // helper prints its process id and arguments, answers every dialog (printing its caption and
        // text), prints "shown" when the main window is up and then, when asked, clicks Exit in the
        // tray menu.
        const string Helper = @"
using System; using System.Diagnostics; using System.Linq; using System.Reflection; using System.Windows.Forms;
static class Helper {
    [STAThread] static void Main(string[] a) {
        Console.WriteLine(""started: "" + Process.GetCurrentProcess().Id + "" "" + string.Join("" "", a));
        Assembly program = Assembly.LoadFrom(Environment.GetEnvironmentVariable(""TEST_PROGRAM""));
        string action = Environment.GetEnvironmentVariable(""TEST_ACTION"");
        Timer timer = new Timer { Interval = 200 };
        bool shown = false;
        timer.Tick += delegate {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList()) {
                if (f.GetType().Name != ""frmConnectedDevices"") {
                    FieldInfo text = f.GetType().GetField(""msgbox_text"", BindingFlags.NonPublic | BindingFlags.Instance);
                    Console.WriteLine(""dialog: "" + f.Text + "": "" + (text == null ? """" : text.GetValue(f)));
                    f.Close();
                } else if (!shown) {
                    shown = true;
                    Console.WriteLine(""shown"");
                    if (action == ""exit"")
                        ((ToolStripItem)f.GetType().GetField(""exitToolStripMenuItem"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).PerformClick();
                }
            }
        };
        timer.Start();
        program.EntryPoint.Invoke(null, new object[] { a });
    }
}";

        // asUser: as the user nobody, who is no administrator, from a copy of the program that user can read.
        static Process StartProgram(string state, string action, bool asUser, params string[] args)
        {
            string dir = Bin;
            if (asUser)
            {
                // A fresh temp directory with copies of the program files, the state file and the
                // X authority file, all made readable and writable by everyone so that nobody can
                // run the program, update its state and reach the display.
                dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tbt-user-" + Guid.NewGuid())).FullName;
                foreach (string file in Directory.GetFiles(Bin).Where(f => new[] { ".exe", ".dll", ".config" }.Contains(Path.GetExtension(f))))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                File.Copy(state, Path.Combine(dir, "state.xml"));
                state = Path.Combine(dir, "state.xml");
                File.Copy(Environment.GetEnvironmentVariable("XAUTHORITY"), Path.Combine(dir, "Xauthority"));
                Process.Start("chmod", "-R a+rwX " + dir).WaitForExit();
            }
            // The helper is compiled on every call, next to the Thunderbolt.exe it will load; any
            // compile error fails the test.
            string exe = Path.Combine(dir, "ThunderboltTestHelper.exe");
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll" }, exe) { GenerateExecutable = true };
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options, Helper);
            Assert.Empty(built.Errors);
            string command = string.Join(" ", new[] { exe }.Concat(args).Select(s => "\"" + s + "\""));
            // runuser is used only when the tests run as root; otherwise the program runs as the
            // current user, from the copy when asUser is set.
            ProcessStartInfo start = asUser && Environment.UserName == "root"
                ? new ProcessStartInfo("runuser", "-u nobody -- env HOME=" + dir + " XAUTHORITY=" + dir + "/Xauthority mono " + command)
                : new ProcessStartInfo("mono", command);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // The state file, the program the helper loads and the helper's action all reach the
            // child as environment variables.
            start.EnvironmentVariables["THUNDERBOLT_STATE"] = state;
            start.EnvironmentVariables["TEST_PROGRAM"] = Path.Combine(dir, "Thunderbolt.exe");
            start.EnvironmentVariables["TEST_ACTION"] = action;
            return Process.Start(start);
        }

        // The next line of the program's output that starts so, within 30 s.
        static string WaitFor(Process program, string start)
        {
            string seen = "";
            for (DateTime end = DateTime.Now.AddSeconds(30); ;)
            {
                // Each read gets only the time left, and zero once the deadline has passed, so a
                // late line fails the test with the lines seen so far; so does the end of output,
                // where ReadLineAsync gives null.
                Task<string> line = program.StandardOutput.ReadLineAsync();
                Assert.True(line.Wait(end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero) && line.Result != null, "no line: " + start + seen);
                seen += "\n" + line.Result;
                if (line.Result.StartsWith(start))
                    return line.Result;
            }
        }

        // Ends the instance that the program started itself ("started: <pid> ..."), once its line is read.
        static void Kill(string started)
        {
            // A line like "started: 4321 RUN_YOURSELF_2" splits on spaces, and its second part is
            // the process id.
            Process.GetProcessById(int.Parse(started.Split(' ')[1])).Kill();
        }

        static string Finish(Process program)
        {
            // The program must exit within 30 s with code 0; only then is the rest of its output
            // read and returned.
            Assert.True(program.WaitForExit(30000), "the program did not exit");
            Assert.Equal(0, program.ExitCode);
            return program.StandardOutput.ReadToEnd();
        }

        [Fact]
        public void WithoutTheServiceTheProgramSaysSoAndExits()
        {
            // With the Service element removed, the program is expected to report the missing
            // service in a dialog and exit before the main window appears.
            string output = Finish(StartProgram(WriteState(false), "none", false));
            Assert.Contains(string.Format(StringTable.ERROR_NO_SERVICE, "Thunderbolt(TM) Service"), output);
            Assert.DoesNotContain("shown", output);
        }

        [Fact]
        public void TheProgramExitsWhenTheServiceGoesDown()
        {
            string state = WriteState(true, Dev("A", 0, 1, "Dock"));
            Process program = StartProgram(state, "none", false, "CONNECTED");
            WaitFor(program, "shown");
            XDocument doc = XDocument.Load(state);
            doc.Root.Element("Service").SetAttributeValue("Status", "Stopped");
            doc.Save(state);
            Finish(program);
        }

        [Fact]
        public void ExitInTheTrayMenuEndsTheProgram()
        {
            // With action exit, the helper clicks Exit once the window is up, so "shown" must be
            // the last thing printed.
            Assert.EndsWith("shown", Finish(StartProgram(WriteState(true, Dev("A", 0, 1, "Dock")), "exit", false, "CONNECTED")).Trim());
        }

        [Fact]
        public void IfServiceStartsTheTrayInstanceOnlyWhileTheServiceRuns()
        {
            string state = WriteState(true, Dev("A", 0, 1, "Dock"));
            Process program = StartProgram(state, "none", false, "IF_SERVICE");
            // The first started line is the helper itself, and the second is the tray instance the
            // program launched with RUN_YOURSELF_2; that one is killed so the first can be
            // awaited.
            WaitFor(program, "started: ");
            string tray = WaitFor(program, "started: ");
            Assert.EndsWith(" RUN_YOURSELF_2", tray);
            Kill(tray);
            Finish(program);

            // With the service stopped, IF_SERVICE launches no tray instance, so exactly one
            // started line appears.
            XDocument doc = XDocument.Load(state);
            doc.Root.Element("Service").SetAttributeValue("Status", "Stopped");
            doc.Save(state);
            Assert.Single(Finish(StartProgram(state, "none", false, "IF_SERVICE")).Split('\n'), line => line.StartsWith("started: "));
        }

        // Without administrator rights, a device waiting for approval is toasted; the toast answered
        // "activated" starts the program again with APPROVE_TOASTED, elevated on Windows (here the
        // test starts that instance as an administrator), and that opens the approval window.
        [Fact]
        public void ActivatedNewDeviceToastStartsTheApprovalWindow()
        {
            string state = WriteState(true, Dev("A", 0, 1, "Dock"), Dev("B", 0, 2, "Disk", state: 0, notified: 0));
            // With no arguments and as a non-administrator, the first instance is expected to
            // toast device B, which waits with state 0 and UserNotified 0, and then to relaunch
            // itself.
            Process program = StartProgram(state, "none", true);
            WaitFor(program, "started: ");
            string elevated = WaitFor(program, "started: ");
            Assert.EndsWith(" APPROVE_TOASTED", elevated);
            Kill(elevated);
            Finish(program);

            // Seeing the dialog with the new-devices title for one device is enough, and the
            // process is then killed.
            program = StartProgram(state, "none", false, "APPROVE_TOASTED");
            WaitFor(program, "dialog: " + string.Format(StringTable.INFO_NEW_DEVICES_ATTACHED_TITLE, 1));
            program.Kill();
        }
    }

    public class PortAndDeviceRulesTests
    {
        static Device D(string uuid, ThunderBoltConnectionMode mode = ThunderBoltConnectionMode.AlwaysConnect, DeviceError errors = 0,
                        UserNotified notified = UserNotified.ErrorAndToast, DeviceType type = DeviceType.EP)
        {
            return new Device { UUID = uuid, ConnectionMode = mode, Tunneled = mode != ThunderBoltConnectionMode.DontConnect, Errors = errors, UserNotified = notified, Type = type };
        }

        static Port P(params Device[] chain)
        {
            Port port = new Port(0);
            for (int i = 0; i < chain.Length; i++)
                port.Devices.Add((uint)i, chain[i]);
            return port;
        }

        [Fact]
        public void ComparePortsGivesTheFirstDepthThatDiffers()
        {
            Port port = P(D("1"), D("2"));
            int depth;
            // An equal copy compares true with depth -1; against null, a port with devices differs
            // at depth 0, while an empty port counts as equal.
            Assert.True(port.ComparePorts(new Port(port), false, out depth));
            Assert.Equal(-1, depth);
            Assert.False(port.ComparePorts(null, true, out depth));
            Assert.Equal(0, depth);
            Assert.True(new Port(1).ComparePorts(null, true, out depth));
            // The depth is the first chain position that differs: a different second device gives
            // 1, and an extra third device gives 2.
            Assert.False(port.ComparePorts(P(D("1"), D("3")), true, out depth));
            Assert.Equal(1, depth);
            Assert.False(port.ComparePorts(P(D("1"), D("2"), D("3")), false, out depth));
            Assert.Equal(2, depth);
            // A changed connection counts for the tree only, a notification for approval only.
            Port approved = P(D("1"), D("2", ThunderBoltConnectionMode.ConnectOnce));
            Assert.False(port.ComparePorts(approved, false, out depth));
            Assert.Equal(1, depth);
            Assert.True(port.ComparePorts(approved, true, out depth));
            Port notified = P(D("1", notified: UserNotified.NotNotified), D("2"));
            Assert.True(port.ComparePorts(notified, false, out depth));
            Assert.False(port.ComparePorts(notified, true, out depth));
            Assert.Equal(0, depth);
        }

        [Fact]
        public void ApprovalIsNeededForDevicesWithoutErrorThatAreNotConnectedAndNotNotified()
        {
            // Both wait unconnected and not notified, but only failed carries an error (NonCert).
            Device waiting = D("2", ThunderBoltConnectionMode.DontConnect, notified: UserNotified.NotNotified);
            Device failed = D("3", ThunderBoltConnectionMode.DontConnect, DeviceError.NonCert, UserNotified.NotNotified);
            Port port = P(D("1"), waiting, failed);
            Assert.True(port.IsDevicesApprovalRelevant && port.IsDevicesApprovalNeeded);
            // From depth 1 the waiting device still counts; from depth 2 only the failed one is
            // left, and its error keeps it out, though it gives the error text shown.
            Assert.True(port.IsApprovalNeededFromDepth(1));
            Assert.False(port.IsApprovalNeededFromDepth(2));
            Assert.Equal(StringTable.ERROR_CHAIN_DEVICE_ERROR_NO_CERT, port.ErrorToDisplay);

            // Once both are marked notified, approval stays relevant but is no longer needed, and
            // there is no error to show.
            waiting.UserNotified = failed.UserNotified = UserNotified.ErrorAndToast;
            Assert.True(port.IsDevicesApprovalRelevant);
            Assert.False(port.IsDevicesApprovalNeeded || port.IsApprovalNeededFromDepth(0));
            Assert.Equal("", port.ErrorToDisplay);

            Assert.False(port.IsComputersApprovalRelevant || port.IsP2PDeviceApprovalNeeded);
            // A waiting, unnotified P2P device makes computer approval needed without affecting
            // device approval, and GetDevice finds it as well as the chain devices.
            port.P2PDevice = D("9", ThunderBoltConnectionMode.DontConnect, notified: UserNotified.NotNotified, type: DeviceType.P2P);
            Assert.True(port.IsComputersApprovalRelevant && port.IsP2PDeviceApprovalNeeded);
            Assert.False(port.IsDevicesApprovalNeeded);
            Assert.Same(port.P2PDevice, port.GetDevice("9"));
            Assert.True(port.ContainsDevice("3") && !port.ContainsDevice("4"));
        }

        [Fact]
        public void DeviceFlagsComeFromTheErrorAndWarningBits()
        {
            // NotFirst and NonSL2Device are set as errors and NonCert as a warning: the matching
            // flags are true, while the NonCert error and first-depth warning flags are false.
            Device device = new Device { Errors = DeviceError.NotFirst | DeviceError.NonSL2Device, Warnings = Warning.NonCert, VendorName = "V", ModelName = "M" };
            Assert.True(device.FirstDepthError && device.NonSL2DeviceError && device.NonCertifiedWarning && device.HasErrorUserNotNotified);
            Assert.False(device.NonCertError || device.FirstDepthWarning || device.IsApprovalRelevant);
            Assert.True(device.ApprovableDevice);
            // BehindSWReject makes a device not approvable; BehindUserRejected does not.
            Assert.False(new Device { Errors = DeviceError.BehindSWReject }.ApprovableDevice);
            Assert.True(new Device { Errors = DeviceError.BehindUserRejected }.ApprovableDevice);
            // The description is vendor and model joined by a comma, the model alone when there is
            // no vendor, and the computer name for a P2P device.
            Assert.Equal("V, M", device.DeviceStringDesc);
            Assert.Equal("M", new Device { ModelName = "M" }.DeviceStringDesc);
            Assert.Equal("PC", new Device { Type = DeviceType.P2P, VendorName = "V", ComputerName = "PC" }.DeviceStringDesc);
        }
    }
}
