// Stand-in for System.ServiceProcess (service control manager client): the services are the
// <Service Name=".." DisplayName=".." Status=".."/> elements of the state file (StateFile.cs).
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ServiceStandIn;

namespace System.ServiceProcess
{
    /// <summary>
    /// Only Stopped and Running exist here, unlike the real enum with its pending and paused
    /// states, so any other Status text in the file fails to parse.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
    }

    public class ServiceController : System.ComponentModel.Component
    {
        private readonly string name;

        // Like the real one, the constructor does not look the service up; Status and Start do.
        public ServiceController(string name)
        {
            this.name = name;
        }

        public string DisplayName
        {
            get { return (string)Find(StateFile.Load()).Attribute("DisplayName"); }
        }

        public ServiceControllerStatus Status
        {
            // The file is read on every get, whereas the real ServiceController keeps the last
            // status it fetched until Refresh.
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)Find(StateFile.Load()).Attribute("Status")); }
        }

        public static ServiceController[] GetServices()
        {
            return StateFile.Load().Root.Elements("Service").Select(s => new ServiceController((string)s.Attribute("Name"))).ToArray();
        }

        public void Start()
        {
            StateFile.Change(doc =>
            {
                XElement service = Find(doc);
                if (StateFile.IsRunning(service))
                {
                    throw new InvalidOperationException("Service " + name + " has already been started.");
                }
                service.SetAttributeValue("Status", ServiceControllerStatus.Running);
            });
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                }
                Thread.Sleep(100);
            }
        }

        private XElement Find(XDocument doc)
        {
            XElement service = StateFile.Service(doc, name);
            if (service == null)
            {
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            }
            return service;
        }
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }
}
