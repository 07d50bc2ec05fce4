// Stand-in for System.Management (WMI client): instances got by path, written back, deleted and
// their methods invoked; classes listing their instances; "SELECT * FROM Class" queries. All read
// from and write to the state file (StateFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ServiceStandIn;

namespace System.Management
{
    public class ManagementObject : ManagementBaseObject
    {
        internal const string DefaultNamespace = @"root\cimv2";
        private readonly string keyValue;

        public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : base(path.NamespacePath.Length > 0 ? path.NamespacePath : scope?.NamespacePath ?? DefaultNamespace, path.ClassName, null)
        {
            keyValue = path.KeyValue;
        }

        internal ManagementObject(string namespacePath, XElement ns, XElement instance)
            : base(namespacePath, instance.Name.LocalName, Read(ns, instance))
        {
        }

        internal override void Load()
        {
            if (properties == null)
            {
                Get();
            }
        }

        public void Get()
        {
            XElement ns = Namespace(StateFile.Load(), NamespacePath);
            properties = Read(ns, Find(ns));
        }

        public ManagementPath Put()
        {
            Load();
            // An instance missing from the state makes Find throw, so Put only updates here;
            // System.Management by default creates such an instance.
            StateFile.Change(doc => Write(Find(Namespace(doc, NamespacePath)), properties));
            // The class path is returned here, whereas System.Management returns the written
            // instance's path with its key.
            return ClassPath;
        }

        public void Delete()
        {
            StateFile.Change(doc =>
            {
                XElement instance = Find(Namespace(doc, NamespacePath));
                (instance.PreviousNode as XText)?.Remove();
                instance.Remove();
            });
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return ThunderboltService.InParameters(ClassName, methodName);
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return ThunderboltService.Invoke(this, methodName, inParameters);
        }

        // This object's instance in the state: the one whose key property has this object's key value.
        internal XElement Find(XElement ns)
        {
            string key = (string)ClassDef(ns, ClassName)?.Attribute("Key");
            string value = key == null ? null : properties != null ? PropertyData.Text(properties[key].Value) : keyValue;
            XElement instance = Instances(ns, ClassName).FirstOrDefault(e => value == null || StateFile.Eq((string)e.Attribute(key), value));
            if (instance == null)
            {
                throw new ManagementException("Not found: " + ClassName + " " + value);
            }
            return instance;
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, path, options)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return ManagementObjectSearcher.Select(NamespacePath, ClassName);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string query) : base(query)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// Only a bare SELECT * FROM Class passes; a WHERE clause or a property list is refused as
        /// invalid here, though WQL allows both.
        /// </summary>
        private static readonly Regex query = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
        private readonly string scope;
        private readonly string queryString;

        public ManagementObjectSearcher(ObjectQuery query) : this(ManagementObject.DefaultNamespace, query.QueryString)
        {
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.scope = scope;
            this.queryString = queryString;
        }

        public EnumerationOptions Options { get; } = new EnumerationOptions();

        public ManagementObjectCollection Get()
        {
            Match m = query.Match(queryString);
            if (!m.Success)
            {
                throw new ManagementException("Invalid query: " + queryString);
            }
            return Select(scope, m.Groups[1].Value);
        }

        internal static ManagementObjectCollection Select(string namespacePath, string className)
        {
            XElement ns = ManagementBaseObject.Namespace(StateFile.Load(), namespacePath);
            return new ManagementObjectCollection(ManagementBaseObject.Instances(ns, className).Select(e => new ManagementObject(namespacePath, ns, e)).ToList());
        }

        public void Dispose()
        {
        }
    }
}
