/*
 * Checks the program's service calls and event watching against a fresh copy of the sample service
 * state whose path THUNDERBOLT_STATE names. Tests change the service's status or state by plain
 * text edits to that file, then call the program and check what it reads, returns or writes back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Thunderbolt;
using Xunit;

namespace Tests.WmiCalls
{
    // The service state file's path is one environment variable for the whole process.
    [CollectionDefinition("Service state", DisableParallelization = true)]
    public class ServiceStateCollection { }

    // Each test gets its own copy of the sample state: a chain of two devices on port 1, the second
    // awaiting approval, and one ACL entry.
    [Collection("Service state")]
    public class WmiTests : IDisposable
    {
        /// <summary>
        /// UUID of a device in the sample state that has no ACL entry, as the last test checks.
        /// </summary>
        const string Disk = "c7010000-0070-5c18-a3e5-5a0d2b7c8e11";
        readonly string state = Path.GetTempFileName();

        public WmiTests()
        {
            // Overwrite is needed because GetTempFileName has already created an empty file at
            // that path.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceState.xml"), state, true);
            Environment.SetEnvironmentVariable("THUNDERBOLT_STATE", state);
        }

        public void Dispose()
        {
            File.Delete(state);
        }

        void Edit(string oldText, string newText)
        {
            // Replaces every occurrence in the raw text; when the old text is absent the file is
            // rewritten unchanged.
            File.WriteAllText(state, File.ReadAllText(state).Replace(oldText, newText));
        }

        [Fact]
        public void InstabilityAskedForByTheServiceReachesItsHandler()
        {
            int instable = 0;
            // Only the third handler counts; Interlocked is used because the handler may run on a
            // watcher thread.
            Wmi.StartWMIEventsWatchers(() => { }, () => { }, () => Interlocked.Increment(ref instable));
            // Gives the watchers a second to start before the file changes.
            Thread.Sleep(1000);

            // Adds an instability event as the first child of Events.
            Edit("<Events>", "<Events><TbtInstableTopology InstabilityCause=\"1\" />");

            // Polls for at most 50 × 100 ms, five seconds in all, stopping as soon as the handler
            // has run.
            for (int i = 0; i < 50 && instable == 0; i++)
                Thread.Sleep(100);
            Assert.NotEqual(0, instable);
        }

        [Fact]
        public void AStoppedServiceIsStartedBeforeSettingsAreWrittenAndAnUninstalledOneIsNotFound()
        {
            // Looked up by name through reflection and its static methods invoked with no
            // arguments; Type.EmptyTypes picks the parameterless overloads.
            Type serviceUtils = typeof(Wmi).Assembly.GetType("Thunderbolt.ServiceUtils");
            Edit("Status=\"Running\"", "Status=\"Stopped\"");

            Assert.False((bool)serviceUtils.GetMethod("IsServiceRunning", Type.EmptyTypes).Invoke(null, null));
            Assert.True((bool)serviceUtils.GetMethod("CheckAndStartService").Invoke(null, null));
            Assert.Contains("Status=\"Running\"", File.ReadAllText(state));

            Assert.True((bool)serviceUtils.GetMethod("IsServiceExists", Type.EmptyTypes).Invoke(null, null));
            // Renaming the Service element leaves the state with no installed service.
            Edit("<Service ", "<Uninstalled ");
            Assert.False((bool)serviceUtils.GetMethod("IsServiceExists", Type.EmptyTypes).Invoke(null, null));
        }

        [Fact]
        public void WhileTheServiceIsStoppedNothingIsRead()
        {
            Edit("Status=\"Running\"", "Status=\"Stopped\"");

            DataStore.Me.UpdatePorts();

            Assert.All(DataStore.Me.GetPorts(), port => Assert.Empty(port.Devices));
            Assert.Null(Wmi.GetSettings());
            Assert.False(DataStore.Me.InApprovalMode);
        }

        [Fact]
        public void CallsForADeviceOrEntryThatIsGoneFail()
        {
            Assert.True(Wmi.SetUserNotified(Disk, 1));
            // "gone" matches no device or entry in the state, so each call on it returns false.
            Assert.False(Wmi.SetUserDecision("gone", ThunderBoltConnectionMode.ConnectOnce));
            Assert.False(Wmi.SetUserNotified("gone", 1));
            Assert.False(Wmi.DeleteACLEntry(Disk));
        }
    }
}
