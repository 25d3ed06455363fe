// Stands in for the Parse SDK's ParseObject and ParseQuery<T>: rows of a class on the in-memory server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        internal readonly string ClassName;
        internal string ObjectId;
        internal Dictionary<string, object> Fields = new Dictionary<string, object>();

        public ParseObject(string className) { ClassName = className; }

        public object this[string key]
        {
            get
            {
                lock (ParseServer.Lock)
                {
                    object value;
                    if (!Fields.TryGetValue(key, out value)) throw new KeyNotFoundException("no field " + key);
                    return value;
                }
            }
            set { lock (ParseServer.Lock) Fields[key] = value; }
        }

        public bool ContainsKey(string key) { lock (ParseServer.Lock) return Fields.ContainsKey(key); }

        public void Remove(string key) { lock (ParseServer.Lock) Fields.Remove(key); }

        // Numbers come out in the asked type (a double 0.5 as float, a long 3 as int).
        public T Get<T>(string key)
        {
            object value = this[key];
            if (value is T) return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        // Inserts the row the first time, then updates it; the server keeps a copy of the fields.
        public virtual Task SaveAsync()
        {
            // The save runs at once, so the task is already complete or faulted when it is
            // returned; the real SDK sends the fields to the server in the background.
            return ParseServer.Run(() =>
            {
                if (ObjectId == null) ObjectId = ParseServer.NewId();
                ParseServer.Class(ClassName)[ObjectId] = new Dictionary<string, object>(Fields);
            });
        }

        public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        readonly string m_className;
        readonly List<Func<Dictionary<string, object>, bool>> m_filters;
        readonly string m_orderBy;

        internal ParseQuery(string className) : this(className, new List<Func<Dictionary<string, object>, bool>>(), null) { }

        ParseQuery(string className, List<Func<Dictionary<string, object>, bool>> filters, string orderBy)
        {
            m_className = className; m_filters = filters; m_orderBy = orderBy;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            // Values match by their invariant text, so 3, 3.0 and "3" all match one another here,
            // unlike the real SDK, whose server compares typed values.
            string wanted = Text(value);
            return Where(row => row.ContainsKey(key) && Text(row[key]) == wanted);
        }

        public ParseQuery<T> WhereContainedIn(string key, IEnumerable<object> values)
        {
            var wanted = new HashSet<string>(values.Select(Text));
            return Where(row => row.ContainsKey(key) && wanted.Contains(Text(row[key])));
        }

        public ParseQuery<T> OrderBy(string key) { return new ParseQuery<T>(m_className, m_filters, key); }

        public Task<IEnumerable<T>> FindAsync() { return ParseServer.Run<IEnumerable<T>>(Find); }

        public Task<T> FirstAsync()
        {
            return ParseServer.Run(() =>
            {
                List<T> found = Find();
                // No match throws InvalidOperationException here; the real SDK's FirstAsync fails
                // with a ParseException instead.
                if (found.Count == 0) throw new InvalidOperationException("no " + m_className + " row matches the query");
                return found[0];
            });
        }

        ParseQuery<T> Where(Func<Dictionary<string, object>, bool> filter)
        {
            return new ParseQuery<T>(m_className, new List<Func<Dictionary<string, object>, bool>>(m_filters) { filter }, m_orderBy);
        }

        List<T> Find()
        {
            var rows = ParseServer.Class(m_className).Where(row => m_filters.All(f => f(row.Value)));
            if (m_orderBy != null)
                rows = rows.OrderBy(row => row.Value.ContainsKey(m_orderBy) ? row.Value[m_orderBy] : null, Comparer<object>.Create(Compare));
            return rows.Select(row => (T)new ParseObject(m_className) { ObjectId = row.Key, Fields = new Dictionary<string, object>(row.Value) }).ToList();
        }

        static string Text(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }

        // Missing values first, numbers by value, anything else by its text.
        static int Compare(object a, object b)
        {
            if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            if (a is IConvertible && b is IConvertible && !(a is string) && !(b is string))
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            return string.CompareOrdinal(Text(a), Text(b));
        }
    }
}
