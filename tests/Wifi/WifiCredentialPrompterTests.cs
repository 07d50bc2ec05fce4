/*
 * Runs the WifiCredentialPrompter program in this process, either through its entry point or by
 * building XtraForm1 directly, and checks the controls, found by name, and what is printed to the
 * captured console. Pump runs the message loop until a condition holds. ShowDialogAndDo drives a
 * modal dialog that must close itself. One test starts the program as a separate mono process with
 * a stub explorer on PATH.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WifiCredentialPrompter;
using WifiCredentialPrompter.Properties;
using Xunit;

namespace Tests.Wifi
{
    // Application.Exit closes every open form, so these run alone.
    [CollectionDefinition("Wifi", DisableParallelization = true)]
    public class WifiCollection { }

    [Collection("Wifi")]
    public class WifiCredentialPrompterTests : IDisposable
    {
        /// <summary>
        /// Six dash-separated pairs; the argument test shows a three-pair BSSID being refused.
        /// </summary>
        const string Bssid = "00-11-22-33-44-55";
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public WifiCredentialPrompterTests()
        {
            // Console.Out is shared by the whole process; the Synchronized wrapper keeps writes
            // from other threads from interleaving in the StringWriter, and Dispose restores the
            // saved writer.
            Console.SetOut(TextWriter.Synchronized(output));
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        string Main(params string[] args)
        {
            // Cleared first so the returned text holds only this run, since the argument test
            // calls Main five times in one instance.
            output.GetStringBuilder().Clear();
            // The entry point is static, so the target is null, and its single string[] parameter
            // needs the array wrapped in an object[].
            typeof(XtraForm1).Assembly.EntryPoint.Invoke(null, new object[] { args });
            return output.ToString();
        }

        static bool Pump(Func<bool> done)
        {
            // Polls every 20 ms for at most 15 s, letting DoEvents run the form's pending
            // messages, timers and BeginInvoke calls on this thread; the result is done() checked
            // once more, so false means a timeout.
            for (DateTime end = DateTime.Now.AddSeconds(15); !done() && DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            return done();
        }

        // Shows the dialog as Program does and runs the action in it; the dialog must close itself.
        static void ShowDialogAndDo(XtraForm1 form, Action action)
        {
            // If the action hasn't closed the dialog after 10 s the guard does, so ShowDialog
            // returns and the test fails on its assertions instead of hanging.
            System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 10000 };
            guard.Tick += (s, e) => { guard.Stop(); form.Close(); };
            // Both start only from Shown, and BeginInvoke queues the action onto the dialog's own
            // modal loop, so it runs after ShowDialog has taken over this thread.
            form.Shown += (s, e) => { guard.Start(); form.BeginInvoke(action); };
            form.ShowDialog();
            guard.Stop();
        }

        [Fact]
        public void ArgumentErrorsPrintTheirMessageAndStop()
        {
            // Two arguments give the usage text; interface index 2, a short BSSID and a mask of 0,
            // whether written 0x0 or 00, each stop the program with its own message.
            Assert.Contains("Usage: WifiCredentialPrompter", Main("0", "HomeNet"));
            Assert.Contains("1st arg: Invalid interface index 2", Main("2", "HomeNet", Bssid));
            Assert.Contains("3rd arg: Invalid bssid 00-11-22", Main("0", "HomeNet", "00-11-22"));
            Assert.Contains("Got invalid mask 0 ... ABORT", Main("0", "HomeNet", Bssid, "0x0"));
            Assert.Contains("Got invalid mask 0 ... ABORT", Main("0", "HomeNet", Bssid, "00"));
        }

        [Theory]
        [InlineData(0xFFFFFFFFUL, 0xFFFFFFFFUL, "WPA2-Personal", "WPA2PSK")]
        [InlineData(0x0EUL, 0x0AUL, "WPA3-Personal", "WPA3SAE")]
        [InlineData(0x02UL, 0x100UL, "WPA-Personal", "WPAPSK")]
        public void MasksChooseTheSecurityTheProfileUses(ulong mask, ulong choice, string security, string authentication)
        {
            // Each row's mask and choice pick the text of the security button and the
            // authentication element of the profile printed on Join; for example, all bits set in
            // both gives WPA2-Personal and WPA2PSK.
            using (XtraForm1 form = new XtraForm1(0, "Elsewhere", Bssid, mask, choice))
            {
                form.Show();
                Assert.Equal(security, form.Controls["dropDownButton_security"].Text);
                form.Controls["textEdit_securitykey"].Text = "key";
                ((Button)form.Controls["button1"]).PerformClick();
                Assert.Contains("<authentication>" + authentication + "</authentication>", output.ToString());
            }
        }

        [Fact]
        public void WrongPasscodeShowsIncorrectThenRightPasscodeConnects()
        {
            using (XtraForm1 form = new XtraForm1(0, "HomeNet", Bssid, 0xFFFFFFFF, 0xFFFFFFFF))
            {
                form.Show();
                Control key = form.Controls["textEdit_securitykey"], failure = form.Controls["labelControl_failure_status"];
                Button join = (Button)form.Controls["button1"];
                // The handler records whether the status label is ever changed off the thread that
                // made the form, and the test ends by asserting it never was.
                int formThread = Thread.CurrentThread.ManagedThreadId;
                bool changedElsewhere = false;
                form.Controls["labelControl_status"].TextChanged += (s, e) => changedElsewhere |= Thread.CurrentThread.ManagedThreadId != formThread;
                key.Text = "wrong";
                join.PerformClick();
                // Join stays disabled while the attempt runs and comes back once the failure label
                // shows PasskeyIsIncorrect.
                Assert.False(join.Enabled);
                Assert.True(Pump(() => failure.Visible));
                Assert.Equal(Resources.PasskeyIsIncorrect, failure.Text);
                Assert.True(join.Enabled);

                key.Text = "correct horse";
                join.PerformClick();
                Assert.True(Pump(() => form.Controls["labelControl_status"].Text == Resources.ConnectComplete));
                Assert.False(changedElsewhere);
            } // disposing stops the status loop before it ends the process
        }

        [Fact]
        public void HiddenSsidJoinsTheTypedSsidAsNonBroadcast()
        {
            // An empty SSID makes the form ask for one, and the typed name goes into the profile
            // with nonBroadcast true.
            using (XtraForm1 form = new XtraForm1(0, "", Bssid, 0xFFFFFFFF, 0xFFFFFFFF))
            {
                form.Show();
                Assert.True(form.Controls["textEdit_new_ssid"].Visible);
                form.Controls["textEdit_new_ssid"].Text = "HomeNet";
                form.Controls["textEdit_securitykey"].Text = "correct horse";
                ((Button)form.Controls["button1"]).PerformClick();
                Assert.Contains("<name>HomeNet</name></SSID><nonBroadcast>true</nonBroadcast>", output.ToString());
                Assert.Contains("status connected", output.ToString());
            }
        }

        [Theory]
        [InlineData(0x40UL, 0xFFFFFFFFUL, "EnterpriseSecurityUnsupported")]
        [InlineData(0x03UL, 0x01UL, "WEPUnsupported")]
        public void UnsupportedSecurityNoticeClosesOnOk(ulong mask, ulong choice, string notice)
        {
            XtraForm1 form = new XtraForm1(0, "Corp", Bssid, mask, choice);
            // The notice is built before the form is shown: the resource text for the unsupported
            // security, a blank line, then the network name.
            Assert.Equal(Resources.ResourceManager.GetString(notice) + "\n\nCorp", form.Controls["labelControl_networkname"].Text);
            Button ok = (Button)form.Controls["button1"];
            Assert.Equal(Resources.Ok, ok.Text);
            ShowDialogAndDo(form, () =>
            {
                // No key is asked for; the Ok button must close and dispose the dialog and send
                // the cancel for interface 0.
                Assert.False(form.Controls["textEdit_securitykey"].Visible);
                ok.PerformClick();
            });
            Assert.True(form.IsDisposed);
            Assert.Contains("[IntelConnect] WFCP_Cancel on interface 0", output.ToString());
        }

        [Theory]
        [InlineData("button2")]
        [InlineData("button_x")]
        [InlineData("Esc")]
        public void CancelXAndEscSendTheCancel(string how)
        {
            XtraForm1 form = new XtraForm1(1, "HomeNet", Bssid, 0xFFFFFFFF, 0xFFFFFFFF);
            ShowDialogAndDo(form, () =>
            {
                // Esc is delivered by calling the protected ProcessDialogKey through reflection,
                // as if the key reached the dialog; the other cases click the cancel or close
                // button by its name.
                if (how == "Esc")
                    typeof(XtraForm1).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Keys.Escape });
                else
                    ((Button)form.Controls[how]).PerformClick();
            });
            Assert.True(form.IsDisposed);
            Assert.Contains("[IntelConnect] WFCP_Cancel on interface 1", output.ToString());
        }

        [Fact]
        public void NoSupportedSecurityOpensAvailableNetworksAndClosesItself()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, explorer = dir;
            while (!File.Exists(Path.Combine(explorer, "stubs/explorer/explorer.exe")))
                explorer = Path.GetDirectoryName(explorer);
            // Run as its own mono process, since this path is expected to end the program by
            // itself after opening the available-networks page.
            ProcessStartInfo start = new ProcessStartInfo("mono", "WifiCredentialPrompter.exe 0 Cafe " + Bssid + " 100")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = dir,
            };
            // The stub directory goes in front of PATH, joined with the Unix ':' separator, so the
            // program's explorer call reaches the stub, whose output line the test looks for.
            start.EnvironmentVariables["PATH"] = Path.Combine(explorer, "stubs/explorer") + ":" + start.EnvironmentVariables["PATH"];
            using (Process program = Process.Start(start))
            {
                bool exited = program.WaitForExit(30000);
                if (!exited)
                    program.Kill();
                string text = program.StandardOutput.ReadToEnd();
                Assert.True(exited);
                Assert.Contains("explorer: open ms-availablenetworks:", text);
                Assert.Contains("_delayAutoKill decremented to zero", text);
            }
        }
    }
}
