// Stand-in for the closed core library (BelbeDor): the storage under it. A library is a set of
// rows (table, id, named text fields) kept in memory and written to one XML file on each change.
// Every Library opened on the same file in a process shares one Store, so sessions see each
// other's changes and locks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace BelbeDor
{
    internal class Row
    {
        public Row(string table, int id)
        {
            Table = table;
            Id = id;
            Fields = new Dictionary<string, string>();
        }

        public string Table { get; private set; }
        public int Id { get; set; }
        public Dictionary<string, string> Fields { get; private set; }

        public string this[string name]
        {
            get { string value; return Fields.TryGetValue(name, out value) ? value : null; }
            set { if (value == null) Fields.Remove(name); else Fields[name] = value; }
        }

        public T Get<T>(string name)
        {
            string text = this[name];
            return text == null ? default(T) : (T)Store.FromText(text, typeof(T));
        }

        public void Set(string name, object value)
        {
            this[name] = Store.ToText(value);
        }

        /// <summary>
        /// Sets every public writable property of the target that has a field in this row.
        /// </summary>
        public void ReadInto(object target)
        {
            foreach (PropertyInfo property in Store.StoredProperties(target.GetType()))
            {
                string text = this[property.Name];
                if (text != null)
                {
                    property.SetValue(target, Store.FromText(text, property.PropertyType), null);
                }
            }
        }

        /// <summary>
        /// Writes every public readable and writable property of simple type into this row.
        /// </summary>
        public void WriteFrom(object source)
        {
            foreach (PropertyInfo property in Store.StoredProperties(source.GetType()))
            {
                Set(property.Name, property.GetValue(source, null));
            }
        }
    }

    internal class LockEntry
    {
        public int SessionID;
        public string UserName;
        public bool IsWriteLock;
    }

    internal class Store
    {
        private static readonly Dictionary<string, Store> _stores = new Dictionary<string, Store>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, SortedDictionary<int, Row>> _tables = new Dictionary<string, SortedDictionary<int, Row>>();

        private Store(string path)
        {
            Path = path;
            Locks = new Dictionary<int, LockEntry>();
        }

        public string Path { get; private set; }
        public string Version { get; set; }
        public int NextId { get; set; }
        public int NextSessionId { get; set; }
        public Dictionary<int, LockEntry> Locks { get; private set; }

        private DateTime _writeTime;

        public static Store Open(string path)
        {
            string fullPath = System.IO.Path.GetFullPath(path);
            lock (_stores)
            {
                Store store;
                if (!_stores.TryGetValue(fullPath, out store) || store._writeTime != System.IO.File.GetLastWriteTimeUtc(fullPath))
                {
                    store = new Store(fullPath);
                    store.Load();
                    _stores[fullPath] = store;
                }
                return store;
            }
        }

        private void Load()
        {
            // Text may hold control characters (the markers of embedded topics and files), which the
            // file keeps as character references.
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(Path, new XmlReaderSettings { CheckCharacters = false }))
            {
                doc.Load(reader);
            }
            _writeTime = System.IO.File.GetLastWriteTimeUtc(Path);
            XmlElement root = doc.DocumentElement;
            if (root.Name != "BelbeDorLibrary")
            {
                throw new InvalidDataException(string.Format("\"{0}\" is not a library file.", Path));
            }
            Version = root.GetAttribute("Version");
            NextId = int.Parse(root.GetAttribute("NextId"), CultureInfo.InvariantCulture);
            foreach (XmlElement rowElement in root.SelectNodes("Row"))
            {
                var row = new Row(rowElement.GetAttribute("Table"), int.Parse(rowElement.GetAttribute("Id"), CultureInfo.InvariantCulture));
                foreach (XmlElement field in rowElement.SelectNodes("Field"))
                {
                    row.Fields[field.GetAttribute("Name")] = field.InnerText;
                }
                Table(row.Table)[row.Id] = row;
            }
        }

        public void Save()
        {
            lock (this)
            {
                var settings = new XmlWriterSettings { Indent = true, CheckCharacters = false };
                string temporary = Path + ".saving";
                using (XmlWriter writer = XmlWriter.Create(temporary, settings))
                {
                    writer.WriteStartElement("BelbeDorLibrary");
                    writer.WriteAttributeString("Version", Version);
                    writer.WriteAttributeString("NextId", NextId.ToString(CultureInfo.InvariantCulture));
                    foreach (var table in _tables)
                    {
                        foreach (Row row in table.Value.Values)
                        {
                            writer.WriteStartElement("Row");
                            writer.WriteAttributeString("Table", row.Table);
                            writer.WriteAttributeString("Id", row.Id.ToString(CultureInfo.InvariantCulture));
                            foreach (var field in row.Fields)
                            {
                                writer.WriteStartElement("Field");
                                writer.WriteAttributeString("Name", field.Key);
                                writer.WriteString(field.Value);
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
                System.IO.File.Copy(temporary, Path, true);
                System.IO.File.Delete(temporary);
                _writeTime = System.IO.File.GetLastWriteTimeUtc(Path);
            }
        }

        private SortedDictionary<int, Row> Table(string table)
        {
            SortedDictionary<int, Row> rows;
            if (!_tables.TryGetValue(table, out rows))
            {
                rows = new SortedDictionary<int, Row>();
                _tables[table] = rows;
            }
            return rows;
        }

        public Row Get(string table, int id)
        {
            Row row;
            return Table(table).TryGetValue(id, out row) ? row : null;
        }

        public IEnumerable<Row> Rows(string table)
        {
            return Table(table).Values.ToList();
        }

        /// <summary>
        /// Stores the row, giving it a new id first when it has none, and writes the file.
        /// </summary>
        public Row Put(Row row)
        {
            lock (this)
            {
                if (row.Id == 0)
                {
                    row.Id = NewId();
                }
                NextId = Math.Max(NextId, row.Id);
                Table(row.Table)[row.Id] = row;
            }
            Save();
            return row;
        }

        public bool Delete(string table, int id)
        {
            bool removed;
            lock (this)
            {
                removed = Table(table).Remove(id);
            }
            if (removed)
            {
                Save();
            }
            return removed;
        }

        public int NewId()
        {
            lock (this)
            {
                return ++NextId;
            }
        }

        public static IEnumerable<PropertyInfo> StoredProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null && IsSimple(p.PropertyType));
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal)
                || type == typeof(byte[]) || type == typeof(List<int>) || type == typeof(System.Drawing.Color);
        }

        public static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            if (value is List<int>)
            {
                return string.Join(",", (List<int>)value);
            }
            if (value is System.Drawing.Color)
            {
                return ((System.Drawing.Color)value).ToArgb().ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object FromText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(text);
            }
            if (type == typeof(List<int>))
            {
                return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToList();
            }
            if (type == typeof(System.Drawing.Color))
            {
                return System.Drawing.Color.FromArgb(int.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Base of the stand-in's stored classes: one row of a table, read and written through the
    /// public properties of the class.
    /// </summary>
    public abstract class StoredItem
    {
        internal StoredItem(Library library)
        {
            Library = library;
        }

        public Library Library { get; private set; }

        internal abstract string TableName { get; }

        internal abstract int Id { get; set; }

        internal Store Store { get { return Library.Store; } }

        /// <summary>
        /// Loads the row with the id, replacing every field; false, with the item left as it is,
        /// when there is none.
        /// </summary>
        internal bool LoadRow(int id)
        {
            Row row = Store.Get(TableName, id);
            if (row == null)
            {
                return false;
            }
            // A load replaces every field: one that the row does not hold is emptied.
            foreach (PropertyInfo property in Store.StoredProperties(GetType()).Where(p => row[p.Name] == null))
            {
                Type type = property.PropertyType;
                property.SetValue(this, type == typeof(List<int>) ? new List<int>() : type.IsValueType ? Activator.CreateInstance(type) : null, null);
            }
            row.ReadInto(this);
            Id = row.Id;
            OnLoaded(row);
            return true;
        }

        internal Row SaveRow()
        {
            Row row = (Id == 0 ? null : Store.Get(TableName, Id)) ?? new Row(TableName, Id);
            row.WriteFrom(this);
            OnSaving(row);
            Store.Put(row);
            Id = row.Id;
            return row;
        }

        internal bool DeleteRow()
        {
            return Store.Delete(TableName, Id);
        }

        internal virtual void OnLoaded(Row row)
        {
        }

        internal virtual void OnSaving(Row row)
        {
        }

        internal static List<T> LoadAll<T>(Library library, Func<T> create, Func<Row, bool> where = null) where T : StoredItem
        {
            var items = new List<T>();
            T probe = create();
            foreach (Row row in library.Store.Rows(probe.TableName))
            {
                if (where == null || where(row))
                {
                    T item = create();
                    item.LoadRow(row.Id);
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
