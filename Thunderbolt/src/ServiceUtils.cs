/*
 * Checks, starts and reports on the background service through ServiceController. Every query
 * catches all exceptions and turns them into false, so callers see a single boolean, and the
 * parameterless overloads use SERVICE_NAME. CheckAndStartService is called before settings are
 * written. It starts the service only when it is not running, shows an error dialog on failure,
 * and pauses briefly on success.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Thunderbolt
{
    class ServiceUtils
    {
        private const string SERVICE_NAME = "Thunderbolt(TM) Service";
        /// <summary>
        /// A TimeSpan tick is 100 ns, so 10,000,000 ticks make one second, which serves as the
        /// start timeout.
        /// </summary>
        private const long TICKS_IN_SECOND = 10000000;

        public static bool IsServiceExists()
        {
            return ServiceUtils.IsServiceExists(SERVICE_NAME);
        }
        /// <summary>
        /// Returns false when the service is not installed: reading its status throws then.
        /// </summary>
        public static bool IsServiceExists(string serviceName)
        {
            try
            {
                using (ServiceController service = ServiceUtils.GetServiceController(serviceName))
                {
                    ServiceControllerStatus status = service.Status;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsServiceRunning()
        {
            return ServiceUtils.IsServiceRunning(SERVICE_NAME);
        }
        public static bool IsServiceRunning(string serviceName)
        {
            try
            {
                using (ServiceController service = ServiceUtils.GetServiceController(serviceName))
                {
                    return (service.Status == ServiceControllerStatus.Running);
                }
            }
            catch 
            {
                return false;
            }
        }

        public static bool StartService()
        {
            return ServiceUtils.StartService(SERVICE_NAME);
        }
        public static bool StartService(string serviceName)
        {
            try
            {
                using (ServiceController serviceCont = ServiceUtils.GetServiceController(serviceName))
                {
                    serviceCont.Start();
                    // WaitForStatus throws after one second if the service has not reached Running.
                    // The catch below turns that into false, so a slow start counts as failure.
                    serviceCont.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(TICKS_IN_SECOND));
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static ServiceController GetServiceController(string serviceName)
        {
            return new ServiceController(serviceName);
        }

        public static bool CheckIfServiceExists()
        {
            return ServiceUtils.CheckIfServiceExists(SERVICE_NAME);
        }
        /// <summary>
        /// This overload matches on DisplayName, unlike the others, which pass the name straight to
        /// the ServiceController constructor.
        /// </summary>
        public static bool CheckIfServiceExists(string serviceName)
        {
            try
            {
                ServiceController foundService = ServiceController.GetServices().FirstOrDefault(s => s.DisplayName == serviceName);

                // The error dialog is shown here both for a missing service and for any exception,
                // so callers need not show their own.
                if (foundService == null)
                {
                    ServiceUtils.ShowErrorRegardingNoService();
                }

                return (foundService != null);
            }
            catch
            {
                ServiceUtils.ShowErrorRegardingNoService();
                return false;
            }
        }

        private static void ShowErrorRegardingNoService()
        {
            frmMessageBox form = new frmMessageBox(String.Format(Resources.StringTable.ERROR_NO_SERVICE, SERVICE_NAME), Resources.StringTable.ERROR_CRITICAL_OPERATION_FAILURE_TITLE, 0, MessageBoxButtons.OK, MessageBoxIcon.Error);
            form.ShowMessageBox();
        }

        public static bool CheckAndStartService()
        {
            // Start is attempted only when the service is not running, because
            // ServiceController.Start throws on an already running service. For example, a running
            // service skips straight to the 300 ms pause and returns true. A stopped service that
            // fails to reach Running within one second shows the error and returns false.
            if (!ServiceUtils.IsServiceRunning())
            {
                if (!ServiceUtils.StartService())
                {
                    ServiceUtils.ShowErrorRegardingServiceDown();
                    return false;
                }
            }
            System.Threading.Thread.Sleep(300); //To prevent a possible race condition; harmless otherwise.
            return true;
        }

        public static void ShowErrorRegardingServiceDown()
        {
            frmMessageBox form = new frmMessageBox(String.Format(Resources.StringTable.ERROR_CANT_START_SERVICE, SERVICE_NAME), Resources.StringTable.ERROR_GENERIC_OPERATION_FAILURE_TITLE, 0, MessageBoxButtons.OK, MessageBoxIcon.Error);
            form.ShowMessageBox();
        }
    }
}
