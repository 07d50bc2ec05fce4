// Stand-in for the Thunderbolt service's own logic behind WMI: the Device methods UserDecision and
// SetUserNotified, and the events it raises: TbtTopologyChange when its instances change (by a
// method or by an edit of the state file), TbtServiceDown when its service stops, and each event the
// state file asks for in a namespace's <Events> element (e.g. <TbtInstableTopology
// InstabilityCause="1" />), which is taken out of the file once raised.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Xml.Linq;

namespace ServiceStandIn
{
    /// <summary>
    /// Invoke finds the method in the methods table by class and method name, rejects a missing
    /// value or a UserDecision above AlwaysConnect, then writes the value onto the target Device
    /// within one StateFile.Change; AlwaysConnect also copies the device's UUID, Vendor, Model and
    /// ComputerName into an AclEntry, replacing one with the same UUID or adding one after the last
    /// entry, or after the device if there is none. Events compares two loaded documents namespace
    /// by namespace, and afterwards a second Change deletes each raised request from the file,
    /// matched by its exact text.
    /// </summary>
    internal static class ThunderboltService
    {
        private const string TopologyChange = "TbtTopologyChange";
        private const string ServiceDown = "TbtServiceDown";
        // ThunderBoltConnectionMode values passed to UserDecision.
        private const uint DontConnect = 0;
        private const uint AlwaysConnect = 2;
        private static readonly string[] aclFields = { "UUID", "Vendor", "Model", "ComputerName" };

        // Class, method, its one in-parameter and that parameter's CIM type.
        private static readonly string[][] methods =
        {
            new[] { "Device", "UserDecision", "UserDecision", "uint32" },
            new[] { "Device", "SetUserNotified", "UserNotifiedBitmap", "uint32" },
        };

        private static string[] Method(string className, string methodName)
        {
            string[] m = methods.FirstOrDefault(x => StateFile.Eq(x[0], className) && StateFile.Eq(x[1], methodName));
            if (m == null)
            {
                throw new ManagementException("Method not found: " + className + "." + methodName);
            }
            return m;
        }

        private static ManagementBaseObject Parameters(string name, string type, object value)
        {
            var props = new PropertyDataCollection();
            props.Add(new PropertyData(name, type, value));
            return new ManagementBaseObject(string.Empty, "__PARAMETERS", props);
        }

        internal static ManagementBaseObject InParameters(string className, string methodName)
        {
            string[] m = Method(className, methodName);
            return Parameters(m[2], m[3], null);
        }

        internal static ManagementBaseObject Invoke(ManagementObject target, string methodName, ManagementBaseObject inParameters)
        {
            string[] m = Method(target.ClassName, methodName);
            object value = inParameters[m[2]];
            if (value == null || (m[1] == "UserDecision" && (uint)value > AlwaysConnect))
            {
                throw new ManagementException("Invalid parameter: " + m[2]);
            }
            StateFile.Change(doc =>
            {
                XElement ns = ManagementBaseObject.Namespace(doc, target.NamespacePath);
                XElement device = target.Find(ns);
                if (m[1] == "SetUserNotified")
                {
                    device.SetAttributeValue("UserNotified", value);
                    return;
                }
                device.SetAttributeValue("DeviceState", value);
                device.SetAttributeValue("IsTunneled", (uint)value != DontConnect ? "true" : "false");
                if ((uint)value == AlwaysConnect)
                {
                    var entry = new XElement("AclEntry", device.Attributes().Where(a => aclFields.Contains(a.Name.LocalName)).Select(a => new XAttribute(a)));
                    List<XElement> acl = ManagementBaseObject.Instances(ns, "AclEntry").ToList();
                    XElement old = acl.FirstOrDefault(e => StateFile.Eq((string)e.Attribute("UUID"), (string)device.Attribute("UUID")));
                    if (old != null)
                    {
                        old.ReplaceWith(entry);
                    }
                    else
                    {
                        XElement last = acl.LastOrDefault() ?? device;
                        last.AddAfterSelf(new XText(last.PreviousNode is XText t ? t.Value : "\n"), entry);
                    }
                }
            });
            return Parameters("ReturnValue", "uint32", 0u);
        }

        // Raises what the change from one content of the state file to the next means.
        internal static void Events(XDocument before, XDocument now)
        {
            var raised = new List<string>();
            foreach (XElement ns in now.Root.Elements("Namespace"))
            {
                string path = (string)ns.Attribute("Path");
                XElement old = before.Root.Elements("Namespace").FirstOrDefault(n => StateFile.Eq((string)n.Attribute("Path"), path));
                string service = (string)ns.Attribute("Service");
                bool wasUp = service == null || StateFile.IsRunning(StateFile.Service(before, service));
                if (service != null && !StateFile.IsRunning(StateFile.Service(now, service)))
                {
                    if (wasUp)
                    {
                        ManagementEventWatcher.Raise(new ManagementBaseObject(path, ServiceDown, new PropertyDataCollection()));
                    }
                    continue;
                }
                if (old != null && Instances(old) != Instances(ns))
                {
                    ManagementEventWatcher.Raise(new ManagementBaseObject(path, TopologyChange, new PropertyDataCollection()));
                }
                foreach (XElement e in ns.Elements("Events").Elements())
                {
                    ManagementEventWatcher.Raise(new ManagementBaseObject(path, e.Name.LocalName, ManagementBaseObject.Read(ns, e)));
                    raised.Add(e.ToString());
                }
            }
            if (raised.Count > 0)
            {
                StateFile.Change(doc =>
                {
                    foreach (string e in raised)
                    {
                        XElement request = doc.Root.Elements("Namespace").Elements("Events").Elements().FirstOrDefault(x => x.ToString() == e);
                        (request?.PreviousNode as XText)?.Remove();
                        request?.Remove();
                    }
                });
            }
        }

        private static string Instances(XElement ns)
        {
            return string.Concat(ns.Elements().Where(e => e.Name != "Class" && e.Name != "Events"));
        }
    }
}
