// Stand-in for System.Management (WMI client): objects, their typed properties, paths and scopes.
// An object's properties come from the state file (see StateFile.cs): a <Class> element declares
// each property's CIM type, an element named after the class holds one instance's values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ServiceStandIn;

namespace System.Management
{
    public class ManagementBaseObject : IDisposable
    {
        internal string NamespacePath;
        internal string ClassName;
        internal PropertyDataCollection properties;

        internal ManagementBaseObject(string namespacePath, string className, PropertyDataCollection properties)
        {
            NamespacePath = namespacePath;
            ClassName = className;
            this.properties = properties;
        }

        public ManagementPath ClassPath
        {
            get { return new ManagementPath(NamespacePath + ":" + ClassName); }
        }

        /// <summary>
        /// Internal here, though public in System.Management; it calls Load first, which fetches a
        /// ManagementObject's properties if they have not been read yet.
        /// </summary>
        internal PropertyDataCollection Properties
        {
            get
            {
                Load();
                return properties;
            }
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set { Properties[propertyName].Value = value; }
        }

        public object GetPropertyValue(string propertyName)
        {
            return this[propertyName];
        }

        internal virtual void Load()
        {
        }

        /// <summary>
        /// Does nothing here; in System.Management it releases the underlying WMI object.
        /// </summary>
        public void Dispose()
        {
        }

        // The <Namespace> element for a path; a namespace served by a service is there only while
        // that service runs.
        internal static XElement Namespace(XDocument doc, string path)
        {
            XElement ns = doc.Root.Elements("Namespace").FirstOrDefault(n => StateFile.Eq((string)n.Attribute("Path"), path));
            if (ns == null)
            {
                throw new ManagementException("Invalid namespace " + path);
            }
            string service = (string)ns.Attribute("Service");
            if (service != null && !StateFile.IsRunning(StateFile.Service(doc, service)))
            {
                throw new ManagementException("Provider load failure: " + service + " is not running");
            }
            return ns;
        }

        internal static XElement ClassDef(XElement ns, string className)
        {
            return ns.Elements("Class").FirstOrDefault(c => StateFile.Eq((string)c.Attribute("Name"), className));
        }

        internal static IEnumerable<XElement> Instances(XElement ns, string className)
        {
            return ns.Elements().Where(e => StateFile.Eq(e.Name.LocalName, className));
        }

        // Declared properties in their declared types (null where the instance has no value), then
        // any other attribute as a string.
        internal static PropertyDataCollection Read(XElement ns, XElement instance)
        {
            var props = new PropertyDataCollection();
            XElement def = ClassDef(ns, instance.Name.LocalName);
            if (def != null)
            {
                foreach (XElement p in def.Elements("Property"))
                {
                    string name = (string)p.Attribute("Name");
                    props.Add(new PropertyData(name, (string)p.Attribute("Type"), (string)instance.Attribute(name)));
                }
            }
            foreach (XAttribute a in instance.Attributes().Where(a => !props.Contains(a.Name.LocalName)))
            {
                props.Add(new PropertyData(a.Name.LocalName, "string", a.Value));
            }
            return props;
        }

        internal static void Write(XElement instance, PropertyDataCollection props)
        {
            foreach (PropertyData p in props)
            {
                instance.SetAttributeValue(p.Name, PropertyData.Text(p.Value));
            }
        }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> list = new List<PropertyData>();

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData p = list.FirstOrDefault(x => StateFile.Eq(x.Name, propertyName));
                if (p == null)
                {
                    throw new ManagementException("Not found: " + propertyName);
                }
                return p;
            }
        }

        internal void Add(PropertyData p)
        {
            list.Add(p);
        }

        internal bool Contains(string propertyName)
        {
            return list.Any(x => StateFile.Eq(x.Name, propertyName));
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class PropertyData
    {
        private readonly string type;
        private object value;

        internal PropertyData(string name, string type, object value)
        {
            Name = name;
            this.type = type;
            Value = value;
        }

        public string Name { get; }

        // A value is held in the property's CIM type, whatever type it was given in.
        public object Value
        {
            get { return value; }
            set
            {
                if (value == null)
                {
                    this.value = null;
                    return;
                }
                switch (type)
                {
                    case "boolean": this.value = Convert.ToBoolean(value, CultureInfo.InvariantCulture); break;
                    case "uint8": this.value = Convert.ToByte(value, CultureInfo.InvariantCulture); break;
                    case "uint32": this.value = Convert.ToUInt32(value, CultureInfo.InvariantCulture); break;
                    // Every other CIM type, uint16 and sint32 among them, is held as a string
                    // here; System.Management gives those values in their own numeric types.
                    default: this.value = Convert.ToString(value, CultureInfo.InvariantCulture); break;
                }
            }
        }

        internal static string Text(object value)
        {
            return value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    // Class.Key='value', optionally after a namespace and a colon.
    public class ManagementPath
    {
        internal readonly string KeyValue;

        public ManagementPath(string path)
        {
            int colon = path.IndexOf(':');
            NamespacePath = colon < 0 ? string.Empty : path.Substring(0, colon);
            string relative = path.Substring(colon + 1);
            int dot = relative.IndexOf('.');
            ClassName = dot < 0 ? relative : relative.Substring(0, dot);
            int eq = relative.IndexOf('=');
            // A single key is read, all text after the first '=' with outer quotes trimmed;
            // System.Management also parses compound keys and a server part.
            if (dot >= 0 && eq > dot)
            {
                KeyValue = relative.Substring(eq + 1).Trim('\'', '"');
            }
        }

        public string NamespacePath { get; }

        public string ClassName { get; }
    }

    public class ManagementScope
    {
        internal readonly string NamespacePath;

        public ManagementScope(string path)
        {
            NamespacePath = path;
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ObjectGetOptions
    {
    }

    public class InvokeMethodOptions
    {
    }

    public class EnumerationOptions
    {
        /// <summary>
        /// Kept but never read by the searcher here; in System.Management it limits how long an
        /// enumeration waits.
        /// </summary>
        public TimeSpan Timeout { get; set; }
    }
}
