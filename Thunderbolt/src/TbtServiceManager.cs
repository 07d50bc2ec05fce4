/*
 * Queries and starts the Windows service named by SERVICE_NAME through ServiceController. Every
 * query first goes through IsServiceExists, which shows an error screen when the service is
 * absent. So asking whether the service is running or loading, on a machine without it, also shows
 * that error and returns false.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    class TbtServiceManager
    {
        private string SERVICE_NAME = "ThunderboltService";

        /// <summary>
        /// Returns null when the service is absent or the lookup throws. Callers treat null as
        /// neither running nor loading.
        /// </summary>
        private ServiceController GetServiceController()
        {
            try
            {
                if (IsServiceExists())
                {
                    return new ServiceController(SERVICE_NAME);
                }
            }
            catch
            {
            }
            return null;
        }

        public bool IsServiceExists()
        {
            var services = ServiceController.GetServices();
            if (services.FirstOrDefault(s => s.ServiceName == SERVICE_NAME) == null)
            {
                ScreenManager.Instance.ShowError(string.Format(StringTable.ERROR_NO_SERVICE, SERVICE_NAME),
                                 StringTable.ERROR_CRITICAL_OPERATION_FAILURE_TITLE);
                return false;
            }
            return true;
        }
        public bool IsServiceRunning()
        {
            var svc = GetServiceController();
            return svc != null && svc.Status == ServiceControllerStatus.Running;
        }

        public bool IsServiceLoading()
        {
            var svc = GetServiceController();
            return svc != null && svc.Status == ServiceControllerStatus.StartPending;
        }

        /// <summary>
        /// Returns true at once if the service is already running. Without the service or without
        /// admin rights, it returns false without trying. Otherwise it starts the service and waits
        /// up to one second (TicksPerSecond ticks) for Running. A timeout or a start failure throws
        /// and is reported on an error screen.
        /// </summary>
        public bool StartService()
        {
            var svc = GetServiceController();

            if (svc != null && svc.Status == ServiceControllerStatus.Running)
                return true;

            if (svc == null || !TbtAdminManager.IsAdmin())
            {
                return false;
            }
            try
            {
                const long TIMEOUT = TimeSpan.TicksPerSecond;
                svc.Start();
                svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromTicks(TIMEOUT));
                Thread.Sleep(100); /* in Win8.1 64-bit sometimes the Status is shown as Running, but the service is not up yet */
                return svc.Status == ServiceControllerStatus.Running;
            }
            catch
            {
                ScreenManager.Instance.ShowError(string.Format(StringTable.ERROR_CANT_START_SERVICE, SERVICE_NAME),
                                 StringTable.ERROR_GENERIC_OPERATION_FAILURE_TITLE);
                return false;
            }
        }
    }
}
