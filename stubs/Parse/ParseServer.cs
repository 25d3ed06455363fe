// Stands in for the Parse backend the game talks to: an in-memory server of users and class rows,
// starting from the score rows in stubs/Parse/server.json. All state is guarded by Lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
    static class ParseServer
    {
        internal static readonly object Lock = new object();
        internal static readonly Dictionary<string, Dictionary<string, object>> Users =
            new Dictionary<string, Dictionary<string, object>>(); // fbid -> saved user fields
        static Dictionary<string, Dictionary<string, Dictionary<string, object>>> s_classes; // class -> id -> fields
        static int s_lastId;

        internal static string NewId() { return "o" + (++s_lastId); }

        internal static Dictionary<string, Dictionary<string, object>> Class(string name)
        {
            if (s_classes == null) Load();
            Dictionary<string, Dictionary<string, object>> rows;
            if (!s_classes.TryGetValue(name, out rows)) s_classes[name] = rows = new Dictionary<string, Dictionary<string, object>>();
            return rows;
        }

        static void Load()
        {
            s_classes = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
            string path = Path.Combine(AppContext.BaseDirectory, "stubs", "Parse", "server.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                foreach (JsonProperty cls in doc.RootElement.EnumerateObject())
                    foreach (JsonElement row in cls.Value.EnumerateArray())
                    {
                        var fields = new Dictionary<string, object>();
                        foreach (JsonProperty p in row.EnumerateObject())
                            fields[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetDouble() : (object)p.Value.GetString();
                        Class(cls.Name)[NewId()] = fields;
                    }
        }

        // Runs the work under the lock and hands back a completed (or faulted) task.
        internal static Task<T> Run<T>(Func<T> work)
        {
            lock (Lock)
            {
                try { return Task.FromResult(work()); }
                catch (Exception e) { return Task.FromException<T>(e); }
            }
        }

        internal static Task Run(Action work) { return Run(() => { work(); return true; }); }
    }
}
