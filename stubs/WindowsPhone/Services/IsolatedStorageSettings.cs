// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: the app's key/value settings, kept with their types in an isolated-store file; Save persists them.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly Lazy<IsolatedStorageSettings> application = new Lazy<IsolatedStorageSettings>(() => new IsolatedStorageSettings());
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return;
                using (Stream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(stream))
                        values[pair.Key] = pair.Value[0] == null ? null : JsonSerializer.Deserialize(pair.Value[1], Type.GetType(pair.Value[0]));
            }
        }

        public static IsolatedStorageSettings ApplicationSettings => application.Value;

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            lock (values) values.Add(key, value);
        }

        /// <summary>
        /// Only explicit calls save; the phone also saves on exit.
        /// </summary>
        public void Save()
        {
            lock (values)
            {
                // Each value is stored as JSON with its type's name, so only what System.Text.Json
                // writes (public properties, by default) comes back; the phone uses data-contract
                // serialization.
                var data = values.ToDictionary(p => p.Key, p => p.Value == null ? new string[2]
                    : new[] { p.Value.GetType().AssemblyQualifiedName, JsonSerializer.Serialize(p.Value, p.Value.GetType()) });
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (Stream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                    JsonSerializer.Serialize(stream, data);
            }
        }
    }
}
