// Stand-in for the Map 3D object data API (Autodesk.Gis.Map.*): object data tables with their
// field definitions, and records attached to entities. The tables live in the drawing, under
// MAP_OD_TABLES in the named objects dictionary (an ObjectDataTable each, saved in the drawing file
// with its fields and its records, a record naming its entity by handle). Changes are kept at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map.Constants;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Project;
using Autodesk.Gis.Map.Utilities;
using Newtonsoft.Json.Linq;

namespace Autodesk.Gis.Map.Constants
{
    public enum DataType { UnknownType = 0, Integer = 1, Real = 2, Character = 3, Point = 4 }
    public enum OpenMode { OpenForRead = 0, OpenForWrite = 1 }
}

namespace Autodesk.Gis.Map.Utilities
{
    /// <summary>One value of a record, of its field's type.</summary>
    public class MapValue
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        internal MapValue(DataType type, object value) { Type = type; Value = value; }
        internal DataType Type { get; private set; }
        internal object Value { get; private set; }
        public string StrValue => Value is double d ? d.ToString(Inv) : Value is int i ? i.ToString(Inv) : Value?.ToString() ?? "";

        /// <summary>Keeps the field's type when the value converts to it; else it becomes text.</summary>
        public MapValue Assign(object value)
        {
            var text = Convert.ToString(value, Inv);
            if (Type == DataType.Integer && int.TryParse(text, NumberStyles.Integer, Inv, out var i)) Value = i;
            else if (Type == DataType.Real && double.TryParse(text, NumberStyles.Float, Inv, out var d)) Value = d;
            else { Type = DataType.Character; Value = text; }
            return this;
        }

        internal static MapValue Default(DataType type) =>
            new MapValue(type, type == DataType.Integer ? 0 : type == DataType.Real ? 0.0 : (object)"");
        internal MapValue Copy() => new MapValue(Type, Value);
        internal JToken ToToken() => Value == null ? "" : JToken.FromObject(Value);
        internal static MapValue FromToken(DataType type, JToken t) =>
            Default(type).Assign(t.Type == JTokenType.Float ? ((double)t).ToString(Inv) : (string)t);
    }
}

namespace Autodesk.Gis.Map.ObjectData
{
    public class FieldDefinition
    {
        internal FieldDefinition(string name, string description, DataType type) { Name = name; Description = description; Type = type; }
        public string Name { get; }
        public string Description { get; }
        public DataType Type { get; }
    }

    public class FieldDefinitions
    {
        internal readonly List<FieldDefinition> Items = new List<FieldDefinition>();
        /// <summary>The table these belong to (null while not yet a table's): its records get the new field too.</summary>
        internal ObjectDataTable Owner;
        public int Count => Items.Count;
        public FieldDefinition this[int index] => Items[index];
        public FieldDefinition Add(string name, string description, DataType type, int index)
        {
            var def = new FieldDefinition(name, description, type);
            index = Math.Max(0, Math.Min(index, Items.Count));
            Items.Insert(index, def);
            if (Owner != null) foreach (var row in Owner.Rows) row.Record.Values.Insert(index, MapValue.Default(type));
            return def;
        }
        public int GetColumnIndex(string name) => Items.FindIndex(f => f.Name == name);
    }

    public class Record : IDisposable
    {
        internal readonly List<MapValue> Values = new List<MapValue>();
        public static Record Create() => new Record();
        public string TableName { get; internal set; } = "";
        public int Count => Values.Count;
        public MapValue this[int index] => Values[index];
        public void Dispose() { }
    }

    /// <summary>The records found for an object; RemoveRecord removes the one the enumeration stands on.</summary>
    public class Records : IDisposable, IEnumerable<Record>
    {
        private readonly List<ObjectDataTable.Row> rows;
        private ObjectDataTable.Row current;
        internal Records(IEnumerable<ObjectDataTable.Row> rows) { this.rows = rows.ToList(); }
        public int Count => rows.Count;
        public IEnumerator<Record> GetEnumerator()
        {
            foreach (var row in rows) { current = row; yield return row.Record; }
            current = null;
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void RemoveRecord()
        {
            if (current == null) throw new InvalidOperationException("No current record.");
            current.Table.Rows.Remove(current);
        }
        public void Dispose() { }
    }

    public class Table
    {
        internal readonly ObjectDataTable Data;
        internal Table(ObjectDataTable data) { Data = data; }
        public string Name => Data.TableName;
        /// <summary>A copy of the table's fields, as the host hands out: adding to it leaves the table as it is.</summary>
        public FieldDefinitions FieldDefinitions
        {
            get { var copy = new FieldDefinitions(); copy.Items.AddRange(Data.Fields.Items); return copy; }
        }
        /// <summary>Adds the field to the table's layout at the index; the table's records get its default value.</summary>
        public void AddColumn(FieldDefinition field, int index) => Data.Fields.Add(field.Name, field.Description, field.Type, index);

        /// <summary>Sizes the record to the table's fields, each holding its type's default.</summary>
        public void InitRecord(Record record)
        {
            record.Values.Clear();
            record.Values.AddRange(Data.Fields.Items.Select(f => MapValue.Default(f.Type)));
            record.TableName = Name;
        }

        public void AddRecord(Record record, ObjectId id)
        {
            if (id.IsNull) throw new ArgumentException("No object to attach the record to.");
            if (record.Count != Data.Fields.Count) throw new ArgumentException("The record does not fit table " + Name + ".");
            var copy = new Record { TableName = Name };
            copy.Values.AddRange(record.Values.Select(v => v.Copy()));
            Data.Rows.Add(new ObjectDataTable.Row { Table = Data, Owner = id, Record = copy });
        }
        public void AddRecord(Record record, DBObject obj) => AddRecord(record, obj.ObjectId);

        public Records GetObjectTableRecords(uint startRecord, ObjectId id, Constants.OpenMode mode, bool readOnly) =>
            new Records(Data.Rows.Where(r => r.Owner == id).Skip((int)startRecord));
    }

    public class Tables
    {
        private const string Key = "MAP_OD_TABLES";
        private readonly Database db;
        internal Tables(Database db) { this.db = db; }

        /// <summary>The dictionary of tables in the named objects dictionary (made when first needed).</summary>
        private DBDictionary Folder(bool create)
        {
            var nod = (DBDictionary)db.NamedObjectsDictionaryId.Target;
            if (nod.Contains(Key)) return (DBDictionary)nod.GetAt(Key).Target;
            if (!create) return null;
            var folder = new DBDictionary();
            nod.SetAt(Key, folder);
            return folder;
        }

        private IEnumerable<ObjectDataTable> All =>
            Folder(false)?.Entries.Where(e => !e.Value.IsErased).Select(e => e.Value).OfType<ObjectDataTable>() ?? Enumerable.Empty<ObjectDataTable>();

        public bool IsTableDefined(string name) => All.Any(t => string.Equals(t.TableName, name, StringComparison.OrdinalIgnoreCase));

        public Table this[string name] =>
            new Table(All.FirstOrDefault(t => string.Equals(t.TableName, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Object data table " + name + " is not defined."));

        public void Add(string name, FieldDefinitions definitions, string description, bool xdRecords)
        {
            if (string.IsNullOrEmpty(name) || IsTableDefined(name)) throw new ArgumentException("Table " + name + " exists or has no name.");
            var table = new ObjectDataTable { TableName = name, Description = description };
            table.Fields.Items.AddRange(definitions.Items);
            Folder(true).SetAt(name, table);
        }

        public StringCollection GetTableNames()
        {
            var names = new StringCollection();
            names.AddRange(All.Select(t => t.TableName).ToArray());
            return names;
        }

        /// <summary>The records of every table attached to the object.</summary>
        public Records GetObjectRecords(uint startRecord, ObjectId id, Constants.OpenMode mode, bool readOnly) =>
            new Records(All.SelectMany(t => t.Rows).Where(r => r.Owner == id).Skip((int)startRecord));
    }

    /// <summary>A table as the drawing holds it: "fields" as [name, description, type], "records" as [handle, values...].</summary>
    internal class ObjectDataTable : DBObject, IHasSavedData
    {
        internal class Row { internal ObjectDataTable Table; internal ObjectId Owner; internal Record Record; }

        public string TableName { get; set; } = "";
        public string Description { get; set; } = "";
        internal readonly FieldDefinitions Fields = new FieldDefinitions();
        internal readonly List<Row> Rows = new List<Row>();
        public ObjectDataTable() { Fields.Owner = this; }

        public void Save(JObject j)
        {
            j["fields"] = new JArray(Fields.Items.Select(f => new JArray(f.Name, f.Description, f.Type.ToString())));
            j["records"] = new JArray(Rows.Where(r => !r.Owner.IsErased)
                .Select(r => new JArray(new JToken[] { r.Owner.Handle.ToString() }.Concat(r.Record.Values.Select(v => v.ToToken())))));
        }

        public void Load(JObject j, List<Action<Database>> links)
        {
            foreach (var f in j["fields"] ?? new JArray())
                Fields.Items.Add(new FieldDefinition((string)f[0], (string)f[1] ?? "", (DataType)Enum.Parse(typeof(DataType), (string)f[2] ?? "Character", true)));
            foreach (JArray r in j["records"] ?? new JArray())
            {
                var record = new Record { TableName = TableName };
                for (int i = 0; i < Fields.Count; i++)
                    record.Values.Add(i + 1 < r.Count ? MapValue.FromToken(Fields[i].Type, r[i + 1]) : MapValue.Default(Fields[i].Type));
                var handle = (string)r[0];
                links.Add(db =>
                {
                    if (db.TryGetObjectId(new Handle(long.Parse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture)), out var id))
                        Rows.Add(new Row { Table = this, Owner = id, Record = record });
                });
            }
        }

        public void AddChild(DBObject child) { }
    }
}

namespace Autodesk.Gis.Map.Project
{
    public class ProjectModel
    {
        internal ProjectModel(Database db) { ODTables = new Tables(db); }
        public Tables ODTables { get; }
        public MapUtility MapUtility { get; } = new MapUtility();
    }

    public class MapUtility
    {
        public FieldDefinitions NewODFieldDefinitions() => new FieldDefinitions();
    }
}

namespace Autodesk.Gis.Map
{
    public static class HostMapApplicationServices
    {
        public static MapApplication Application { get; } = new MapApplication();
    }

    public class MapApplication
    {
        /// <summary>The project of the active drawing.</summary>
        public ProjectModel ActiveProject => new ProjectModel(HostApplicationServices.WorkingDatabase);
    }
}
