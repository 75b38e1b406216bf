// Stand-in for the phone's System.Data.Linq (LINQ to SQL on SQL CE): each [Table]'s rows kept as JSON in an isolated-store file, queried through LINQ to Objects.
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;

namespace System.Data.Linq
{
    public class DataContext : IDisposable
    {
        internal sealed class TableData
        {
            public int Next { get; set; } = 1;
            public List<Dictionary<string, JsonElement>> Rows { get; set; } = new List<Dictionary<string, JsonElement>>();
        }

        internal interface ITable
        {
            string Name { get; }
            bool Apply(Dictionary<string, TableData> db);
        }

        private static readonly object FileLock = new object();
        internal readonly object Sync = new object();
        private readonly string file;
        private readonly List<ITable> tables = new List<ITable>();

        public DataContext(string connectionString)
        {
            string source = connectionString.Substring(connectionString.IndexOf('=') + 1).Split(';')[0].Trim();
            file = source.StartsWith("isostore:", StringComparison.OrdinalIgnoreCase) ? source.Substring(9).TrimStart('/') : source;
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Table<>))
                {
                    ITable table = (ITable)Activator.CreateInstance(field.FieldType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null);
                    tables.Add(table);
                    field.SetValue(this, table);
                }
            }
        }

        public bool DatabaseExists()
        {
            lock (FileLock)
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    return store.FileExists(file);
        }

        // Another context may have made the file since this one looked; its rows are kept.
        public void CreateDatabase()
        {
            lock (FileLock)
            {
                // Returning here raises nothing, whereas LINQ to SQL's CreateDatabase fails with
                // an error when the database already exists.
                if (DatabaseExists()) return;
                Write(tables.ToDictionary(t => t.Name, t => new TableData()));
            }
        }

        public void SubmitChanges()
        {
            lock (Sync)
                lock (FileLock)
                {
                    Dictionary<string, TableData> db = Read();
                    bool changed = false;
                    foreach (ITable table in tables) changed |= table.Apply(db);
                    if (changed) Write(db);
                }
        }

        /// <summary>
        /// Empty here, so the context keeps working after Dispose; the LINQ to SQL DataContext
        /// releases its connection on Dispose and throws ObjectDisposedException when used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
        }

        internal List<Dictionary<string, JsonElement>> ReadRows(string table)
        {
            lock (FileLock)
                return Read().TryGetValue(table, out TableData data) ? data.Rows : new List<Dictionary<string, JsonElement>>();
        }

        private Dictionary<string, TableData> Read()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(file)) return new Dictionary<string, TableData>();
                using (Stream stream = store.OpenFile(file, FileMode.Open, FileAccess.Read))
                    return JsonSerializer.Deserialize<Dictionary<string, TableData>>(stream);
            }
        }

        private void Write(Dictionary<string, TableData> db)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Written aside and then moved in, so a process ended mid-write leaves no half file.
                using (Stream stream = store.OpenFile(file + ".tmp", FileMode.Create, FileAccess.Write))
                    JsonSerializer.Serialize(stream, db);
                if (store.FileExists(file)) store.DeleteFile(file);
                store.MoveFile(file + ".tmp", file);
            }
        }
    }

    // Rows come back as this context's own objects, one per primary key; SubmitChanges writes the columns changed since they were read.
    public sealed class Table<T> : IQueryable<T>, DataContext.ITable where T : class
    {
        private static readonly string Name = typeof(T).Name;
        /// <summary>
        /// Members marked IsVersion are left out, so no version is stored or compared. LINQ to SQL
        /// checks such a column on update and throws ChangeConflictException when the row changed
        /// after it was read.
        /// </summary>
        private static readonly MemberInfo[] Columns = typeof(T).GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.GetCustomAttribute<ColumnAttribute>() is ColumnAttribute c && !c.IsVersion).ToArray();
        private static readonly int KeyIndex = Array.FindIndex(Columns, m => m.GetCustomAttribute<ColumnAttribute>().IsPrimaryKey);
        private static readonly MemberInfo Generated = Columns.FirstOrDefault(m => m.GetCustomAttribute<ColumnAttribute>().IsDbGenerated);

        private readonly DataContext context;
        private readonly Dictionary<string, (T Entity, string[] Values)> loaded = new Dictionary<string, (T, string[])>();
        private readonly List<T> inserts = new List<T>();
        private readonly List<T> deletes = new List<T>();
        private readonly EnumerableQuery<T> query;

        internal Table(DataContext context)
        {
            this.context = context;
            query = new EnumerableQuery<T>(Rows());
        }

        string DataContext.ITable.Name => Name;
        public Type ElementType => typeof(T);
        public Expression Expression => ((IQueryable)query).Expression;
        public IQueryProvider Provider => query;

        public void InsertOnSubmit(T entity)
        {
            lock (context.Sync) inserts.Add(entity);
        }

        public void DeleteAllOnSubmit(IEnumerable<T> entities)
        {
            List<T> list = entities.ToList();
            lock (context.Sync) deletes.AddRange(list);
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> result = new List<T>();
            lock (context.Sync)
            {
                foreach (Dictionary<string, JsonElement> row in context.ReadRows(Name))
                {
                    string key = row[Columns[KeyIndex].Name].GetRawText();
                    if (!loaded.TryGetValue(key, out var entry))
                    {
                        T entity = (T)Activator.CreateInstance(typeof(T), true);
                        string[] values = new string[Columns.Length];
                        for (int i = 0; i < Columns.Length; i++)
                        {
                            values[i] = row[Columns[i].Name].GetRawText();
                            Set(Columns[i], entity, JsonSerializer.Deserialize(values[i], TypeOf(Columns[i])));
                        }
                        loaded[key] = entry = (entity, values);
                    }
                    result.Add(entry.Entity);
                }
            }
            return result.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // Not IQueryable, so LINQ to Objects runs the queries on it.
        private IEnumerable<T> Rows()
        {
            foreach (T entity in this) yield return entity;
        }

        bool DataContext.ITable.Apply(Dictionary<string, DataContext.TableData> db)
        {
            if (!db.TryGetValue(Name, out DataContext.TableData data)) db[Name] = data = new DataContext.TableData();
            bool changed = inserts.Count + deletes.Count > 0;
            foreach (T entity in inserts)
            {
                if (Generated != null) Set(Generated, entity, Convert.ChangeType(data.Next++, TypeOf(Generated)));
                Dictionary<string, JsonElement> row = new Dictionary<string, JsonElement>();
                string[] values = new string[Columns.Length];
                for (int i = 0; i < Columns.Length; i++)
                {
                    row[Columns[i].Name] = Value(i, entity);
                    values[i] = row[Columns[i].Name].GetRawText();
                }
                data.Rows.Add(row);
                loaded[values[KeyIndex]] = (entity, values);
            }
            inserts.Clear();
            foreach (T entity in deletes)
            {
                string key = Value(KeyIndex, entity).GetRawText();
                data.Rows.RemoveAll(r => r[Columns[KeyIndex].Name].GetRawText() == key);
                loaded.Remove(key);
            }
            deletes.Clear();
            foreach (var pair in loaded)
            {
                Dictionary<string, JsonElement> row = null;
                for (int i = 0; i < Columns.Length; i++)
                {
                    JsonElement value = Value(i, pair.Value.Entity);
                    if (value.GetRawText() == pair.Value.Values[i]) continue;
                    changed = true;
                    pair.Value.Values[i] = value.GetRawText();
                    row = row ?? data.Rows.Find(r => r[Columns[KeyIndex].Name].GetRawText() == pair.Key);
                    // A changed row that is no longer in the file is skipped without error,
                    // whereas LINQ to SQL throws ChangeConflictException when an update finds no
                    // row.
                    if (row != null) row[Columns[i].Name] = value;
                }
            }
            return changed;
        }

        private static JsonElement Value(int column, T entity)
        {
            MemberInfo m = Columns[column];
            object value = m is PropertyInfo p ? p.GetValue(entity) : ((FieldInfo)m).GetValue(entity);
            return JsonSerializer.SerializeToElement(value, TypeOf(m));
        }

        private static void Set(MemberInfo m, T entity, object value)
        {
            if (m is PropertyInfo p) p.SetValue(entity, value);
            else ((FieldInfo)m).SetValue(entity, value);
        }

        private static Type TypeOf(MemberInfo m)
        {
            return m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
        }
    }

    public sealed class Binary
    {
        private readonly byte[] bytes;

        public Binary(byte[] value)
        {
            bytes = (byte[])value.Clone();
        }

        public byte[] ToArray()
        {
            return (byte[])bytes.Clone();
        }
    }
}
