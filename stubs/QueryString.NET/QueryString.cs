// Stand-in for QueryString.NET (Microsoft.QueryStringDotNET.QueryString), which no registry serves:
// an ordered list of name/value pairs written as "name=value&name2=value2" (escaped) and read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.QueryStringDotNET
{
    public class QueryString : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            pairs.Add(new KeyValuePair<string, string>(name, value));
        }

        public string this[string name]
        {
            get
            {
                foreach (var pair in pairs)
                    if (pair.Key == name)
                        return pair.Value;
                throw new KeyNotFoundException(name);
            }
        }

        public static QueryString Parse(string queryString)
        {
            var result = new QueryString();
            foreach (var part in queryString.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                    result.Add(Uri.UnescapeDataString(part), null);
                else
                    result.Add(Uri.UnescapeDataString(part.Substring(0, eq)), Uri.UnescapeDataString(part.Substring(eq + 1)));
            }
            return result;
        }

        public override string ToString()
        {
            return string.Join("&", pairs.Select(pair => pair.Value == null
                ? Uri.EscapeDataString(pair.Key)
                : Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
