// Stand-in for System.Management (WMI client): instances got by path, written back, deleted and
// their methods invoked; classes listing their instances; "SELECT * FROM Class [WHERE Prop = value
// [AND ...]] [ORDER BY Prop]" queries. All read from and write to the state file (StateFile.cs).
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
            StateFile.Change(doc => Write(Find(Namespace(doc, NamespacePath)), properties));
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
        public ManagementClass(string path) : this(null, new ManagementPath(path), null)
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, path, options)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return ManagementObjectSearcher.Select(NamespacePath, ClassName, null, null);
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

        public string QueryString { get; set; }
    }

    public class SelectQuery : ObjectQuery
    {
        // Either a whole query or the name of a class.
        public SelectQuery(string queryOrClassName)
            : base(queryOrClassName.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase) ? queryOrClassName : "SELECT * FROM " + queryOrClassName)
        {
        }

        public SelectQuery(string className, string condition) : base("SELECT * FROM " + className + " WHERE " + condition)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex query = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?(?:\s+ORDER\s+BY\s+(\w+))?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex condition = new Regex(@"^\s*(\w+)\s*=\s*(?:'((?:[^'\\]|\\.)*)'|(\S+))\s*$");
        private readonly string scope;
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString) : this(ManagementObject.DefaultNamespace, queryString)
        {
        }

        public ManagementObjectSearcher(ObjectQuery query) : this(query.QueryString)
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
            return Select(scope, m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null, m.Groups[3].Success ? m.Groups[3].Value : null);
        }

        internal static ManagementObjectCollection Select(string namespacePath, string className, string where, string orderBy)
        {
            XElement ns = ManagementBaseObject.Namespace(StateFile.Load(), namespacePath);
            IEnumerable<ManagementObject> found = ManagementBaseObject.Instances(ns, className).Select(e => new ManagementObject(namespacePath, ns, e)).ToList();
            if (where != null)
            {
                foreach (string part in Regex.Split(where, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match c = condition.Match(part);
                    if (!c.Success)
                    {
                        throw new ManagementException("Invalid query: " + where);
                    }
                    string value = c.Groups[2].Success ? Regex.Replace(c.Groups[2].Value, @"\\(.)", "$1") : c.Groups[3].Value;
                    found = found.Where(o => StateFile.Eq(PropertyData.Text(o[c.Groups[1].Value]), value));
                }
            }
            if (orderBy != null)
            {
                found = found.OrderBy(o => o[orderBy]);
            }
            return new ManagementObjectCollection(found.ToList());
        }

        public void Dispose()
        {
        }
    }
}
