// Stand-in for the CAD host's drawing database: objects with handles, owners, symbol tables and
// transactions, held in memory. A drawing file is the stand-in's own JSON (see DrawingFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }
    public enum FileOpenMode { OpenForReadAndReadShare, OpenForReadAndWriteNoShare, OpenForReadAndAllShare, OpenTryForReadShare }
    public enum DwgVersion { Current, Newest, AC1024, AC1027, AC1032 }
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Target == null;
        public bool IsValid => Target != null && Target.Database != null;
        public bool IsErased => Target == null || Target.IsErased;
        public bool IsEffectivelyErased => IsErased;
        public Handle Handle => Target?.Handle ?? default(Handle);
        public Database Database => Target?.Database;
        public RXClass ObjectClass => Target == null ? null : RXClass.Of(Target.GetType());
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        /// <summary>
        /// Returns the object itself for any open mode and without any transaction. AutoCAD needs
        /// an active transaction for this call and limits an object opened for read to reading.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (Target == null || Target.Database == null || (Target.IsErased && !openErased))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasErased);
            return Target;
        }
        public DBObject Open(OpenMode mode) => GetObject(mode);
        public static bool operator ==(ObjectId a, ObjectId b) => ReferenceEquals(a.Target, b.Target);
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => Target == null ? 0 : Target.GetHashCode();
        public int CompareTo(ObjectId other) => Handle.Value.CompareTo(other.Handle.Value);
        public override string ToString() => "(" + Handle + ")";
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    public class Drawable : RXObject { }

    public abstract class DBObject : Drawable
    {
        public Database Database { get; internal set; }
        public Handle Handle { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId Id => ObjectId;
        /// <summary>The object behind a COM object of the stand-in's (Part.AcadObject and what it hands out).</summary>
        public static ObjectId FromAcadObject(object acadObject) => ((Autodesk.Civil.DatabaseServices.PartComObject)acadObject).Object.ObjectId;
        public Handle OwnerHandle { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; private set; }
        /// <summary>
        /// Always true here, whatever mode was asked for. In AutoCAD it is true only for an object
        /// opened for write.
        /// </summary>
        public bool IsWriteEnabled => true;
        public bool IsReadEnabled => true;
        public bool IsNewObject => false;
        public ResultBuffer XData { get; set; }
        public ObjectId ExtensionDictionary { get; internal set; }
        public ResultBuffer GetXDataForApplication(string appName) => XData == null ? null : XData.ForApplication(appName);
        /// <summary>
        /// Both do nothing in this stub, which keeps no open mode to change.
        /// </summary>
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        public void Erase() => Erase(true);
        public void Erase(bool erasing) { IsErased = erasing; }
        public override void Dispose() { }
        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            var dict = new DBDictionary();
            Database.AddObject(dict, this);
            ExtensionDictionary = dict.ObjectId;
        }
        /// <summary>Objects this one owns, saved inside it in the drawing file.</summary>
        internal virtual IEnumerable<DBObject> Children => Enumerable.Empty<DBObject>();
        internal virtual void RemoveChild(DBObject child) { }
        public virtual DBObject Clone() => (DBObject)MemberwiseClone();
    }

    public class Database : DisposableWrapper
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;

        public Database() : this(true, false) { }
        /// <summary>
        /// noDocument is ignored here.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefaults();
        }

        internal void BuildDefaults()
        {
            if (BlockTableId.IsNull) BlockTableId = AddObject(new BlockTable(), null);
            if (LayerTableId.IsNull) LayerTableId = AddObject(new LayerTable(), null);
            if (TextStyleTableId.IsNull) TextStyleTableId = AddObject(new TextStyleTable(), null);
            if (RegAppTableId.IsNull) RegAppTableId = AddObject(new RegAppTable(), null);
            if (LinetypeTableId.IsNull) LinetypeTableId = AddObject(new LinetypeTable(), null);
            if (NamedObjectsDictionaryId.IsNull) NamedObjectsDictionaryId = AddObject(new DBDictionary(), null);
            var bt = (BlockTable)BlockTableId.Target;
            foreach (var name in new[] { BlockTableRecord.ModelSpace, BlockTableRecord.PaperSpace })
                if (!bt.Has(name)) bt.Add(new BlockTableRecord { Name = name });
            var lt = (LayerTable)LayerTableId.Target;
            if (!lt.Has("0")) lt.Add(new LayerTableRecord { Name = "0" });
            var ts = (TextStyleTable)TextStyleTableId.Target;
            if (!ts.Has("Standard")) ts.Add(new TextStyleTableRecord { Name = "Standard" });
            var lts = (LinetypeTable)LinetypeTableId.Target;
            foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" })
                if (!lts.Has(name)) lts.Add(new LinetypeTableRecord { Name = name });
            if (Clayer.IsNull) Clayer = lt["0"];
            if (Textstyle.IsNull) Textstyle = ts["Standard"];
        }

        /// <summary>Gives the object a handle and an owner.</summary>
        internal ObjectId AddObject(DBObject obj, DBObject owner)
        {
            if (obj.Database == this) return obj.ObjectId;
            if (obj.Handle.Value == 0 || objects.ContainsKey(obj.Handle.Value)) obj.Handle = new Handle(nextHandle++);
            else nextHandle = Math.Max(nextHandle, obj.Handle.Value + 1);
            obj.Database = this;
            objects[obj.Handle.Value] = obj;
            if (owner != null) { obj.OwnerId = owner.ObjectId; obj.OwnerHandle = owner.Handle; }
            foreach (var child in obj.Children.ToList()) AddObject(child, obj);
            return obj.ObjectId;
        }

        /// <summary>Takes the object out of the drawing, as an aborted transaction does.</summary>
        internal void RemoveObject(DBObject obj)
        {
            if (obj.Database != this) return;
            foreach (var child in obj.Children.ToList()) RemoveObject(child);
            if (!obj.OwnerId.IsNull) obj.OwnerId.Target.RemoveChild(obj);
            objects.Remove(obj.Handle.Value);
            obj.Database = null;
        }

        internal IEnumerable<DBObject> AllObjects => objects.Values;
        internal void ReserveHandles(long max) => nextHandle = Math.Max(nextHandle, max + 1);

        /// <summary>
        /// createIfNotFound is ignored here, so an unknown handle always throws UnknownHandle.
        /// AutoCAD can create an id when that flag is true.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int reserved)
        {
            if (objects.TryGetValue(handle.Value, out var obj)) return obj.ObjectId;
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.UnknownHandle);
        }
        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = objects.TryGetValue(handle.Value, out var obj) ? obj.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; internal set; }
        public ObjectId LayerTableId { get; internal set; }
        public ObjectId TextStyleTableId { get; internal set; }
        public ObjectId RegAppTableId { get; internal set; }
        public ObjectId LinetypeTableId { get; internal set; }
        public ObjectId NamedObjectsDictionaryId { get; internal set; }
        /// <summary>The table styles: the named objects dictionary's entry "ACAD_TABLESTYLE".</summary>
        public ObjectId TableStyleDictionaryId
        {
            get
            {
                var nod = (DBDictionary)NamedObjectsDictionaryId.Target;
                return nod.Contains("ACAD_TABLESTYLE") ? nod.GetAt("ACAD_TABLESTYLE") : nod.SetAt("ACAD_TABLESTYLE", new DBDictionary());
            }
        }
        /// <summary>The current table style: "Standard" when the drawing has it, else none.</summary>
        public ObjectId Tablestyle
        {
            get { var d = (DBDictionary)TableStyleDictionaryId.Target; return d.Contains("Standard") ? d.GetAt("Standard") : ObjectId.Null; }
        }
        /// <summary>
        /// Always model space in this stub. In AutoCAD it is the space that is active, which is
        /// paper space when a layout is current.
        /// </summary>
        public ObjectId CurrentSpaceId => ((BlockTable)BlockTableId.Target)[BlockTableRecord.ModelSpace];
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public Color Cecolor { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int Pdmode { get; set; }
        public double Pdsize { get; set; }
        public UnitsValue Insunits { get; set; }
        public string Filename { get; internal set; } = "";
        public string OriginalFileName => Filename;

        /// <summary>
        /// The open mode, code page flag and password are ignored. The file is read through
        /// DrawingFile in the stub's own format, not as DWG.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            if (!System.IO.File.Exists(fileName)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + fileName);
            DrawingFile.Load(this, fileName);
            Filename = fileName;
        }
        public void ReadDwgFile(string fileName, System.IO.FileShare share, bool allowCPConversion, string password) =>
            ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, allowCPConversion, password);
        public void CloseInput(bool closeFile) { }
        /// <summary>
        /// The version argument is ignored, and the drawing is written in the stub's own format
        /// through DrawingFile.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version) { DrawingFile.Save(this, fileName); Filename = fileName; }
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security) => SaveAs(fileName, version);

        /// <summary>Copies the model space of another drawing into a new block of this one.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            var bt = (BlockTable)BlockTableId.Target;
            var source = (BlockTableRecord)((BlockTable)dataBase.BlockTableId.Target)[BlockTableRecord.ModelSpace].Target;
            var btr = new BlockTableRecord { Name = blockName };
            foreach (var id in source) btr.AppendCopy(id.Target);
            return bt.Add(btr);
        }
    }

    public class TransactionManager
    {
        private readonly Database db;
        internal readonly List<Transaction> Open = new List<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }
        public Transaction TopTransaction => Open.LastOrDefault();
        public int NumberOfActiveTransactions => Open.Count;
        public Transaction StartTransaction() => Push(new Transaction(db));
        public OpenCloseTransaction StartOpenCloseTransaction() => (OpenCloseTransaction)Push(new OpenCloseTransaction(db));
        private Transaction Push(Transaction t) { Open.Add(t); return t; }
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);
        /// <summary>
        /// When no transaction is open, this does nothing here.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        /// <summary>
        /// These graphics calls do nothing in this stub.
        /// </summary>
        public void QueueForGraphicsFlush() { }
        public void EnableGraphicsFlush(bool enable) { }
        public void FlushGraphics() { }
    }

    /// <summary>Commit keeps what was added; Abort, or Dispose without Commit, takes it out again.</summary>
    public class Transaction : DisposableWrapper
    {
        private readonly Database db;
        internal readonly List<DBObject> Added = new List<DBObject>();
        private bool ended;
        internal Transaction(Database db) { this.db = db; }
        public TransactionManager TransactionManager => db.TransactionManager;
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);
        /// <summary>
        /// forceOpenOnLockedLayer is ignored here.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => id.GetObject(mode, openErased);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { if (add) Added.Add(obj); }
        public virtual void Commit()
        {
            if (ended) throw new InvalidOperationException("Transaction already ended");
            End();
            var parent = db.TransactionManager.TopTransaction;
            if (parent != null) parent.Added.AddRange(Added);
        }
        /// <summary>
        /// Only objects that went through AddNewlyCreatedDBObject are taken out, and changes to
        /// objects that already existed stay. An AutoCAD abort rolls back every change made within
        /// the transaction.
        /// </summary>
        public virtual void Abort()
        {
            if (ended) return;
            End();
            for (int i = Added.Count - 1; i >= 0; i--)
                if (Added[i].Database == db) db.RemoveObject(Added[i]);
        }
        private void End() { ended = true; db.TransactionManager.Open.Remove(this); }
        public override void Dispose() { if (!ended) Abort(); base.Dispose(); }
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database db) : base(db) { }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase
        {
            get => working ?? Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
        [ThreadStatic] private static Database working;
        public static HostServices Current { get; } = new HostServices();
    }

    public class HostServices
    {
        /// <summary>
        /// Only tests the path as given. AutoCAD also searches its support paths for the file.
        /// </summary>
        public string FindFile(string fileName, Database database, FindFileHint hint) =>
            System.IO.File.Exists(fileName) ? fileName : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound);
    }
    public enum FindFileHint { Default, FontFile, CompiledShapeFile, TrueTypeFontFile }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => ((BlockTable)db.BlockTableId.Target)[BlockTableRecord.ModelSpace];
        public static ObjectId GetBlockPaperSpaceId(Database db) => ((BlockTable)db.BlockTableId.Target)[BlockTableRecord.PaperSpace];
        public static bool IsBlockModelSpaceName(string name) => string.Equals(name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase);
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny("<>/\\\":;?*,=`".ToCharArray()) >= 0 || (!allowVerticalBar && name.Contains("|")))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidSymbolTableName);
        }
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<SymbolTableRecord> Records = new List<SymbolTableRecord>();
        private SymbolTableRecord Find(string name) =>
            Records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => Records.Any(r => r.ObjectId == id);
        public ObjectId this[string name] => Find(name)?.ObjectId ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName);
            Records.Add(record);
            return Database.AddObject(record, this);
        }
        public IEnumerator<ObjectId> GetEnumerator() => Records.Where(r => !r.IsErased).Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> Children => Records;
        internal override void RemoveChild(DBObject child) => Records.Remove((SymbolTableRecord)child);
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class RegAppTableRecord : SymbolTableRecord { }
    /// <summary>A view: only its window is kept (display only).</summary>
    public class ViewTableRecord : SymbolTableRecord
    {
        public Autodesk.AutoCAD.Geometry.Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }
    public class LinetypeTableRecord : SymbolTableRecord { }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "txt";
        public double TextSize { get; set; }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsOff { get; set; }
        public bool IsHidden { get; set; }
        public bool IsPlottable { get; set; } = true;
        public string Description { get; set; }
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<Entity> Entities = new List<Entity>();
        public Autodesk.AutoCAD.Geometry.Point3d Origin { get; set; }
        public string Comments { get; set; } = "";
        public bool IsLayout => Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*") && !IsLayout;
        /// <summary>
        /// These three are fixed at false here for every block. In AutoCAD they report whether the
        /// block comes from an external reference, is dependent, or is dynamic.
        /// </summary>
        public bool IsFromExternalReference => false;
        public bool IsDependent => false;
        public bool IsDynamicBlock => false;
        public bool HasAttributeDefinitions => Entities.Any(e => e is AttributeDefinition && !e.IsErased);
        public ObjectId AppendEntity(Entity entity)
        {
            Entities.Add(entity);
            if (Database == null) return ObjectId.Null;
            return Database.AddObject(entity, this);
        }
        internal void AppendCopy(DBObject source)
        {
            var copy = DrawingFile.Copy(source);
            AppendEntity((Entity)copy);
        }
        /// <summary>
        /// directOnly and forceValidity are ignored here. The result is every non-erased block
        /// reference in the database that points at this record.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
            new ObjectIdCollection(Database.AllObjects.OfType<BlockReference>().Where(b => !b.IsErased && b.BlockTableRecord == ObjectId).Select(b => b.ObjectId).ToArray());
        public IEnumerator<ObjectId> GetEnumerator() => Entities.Where(e => !e.IsErased).Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> Children => Entities;
        internal override void RemoveChild(DBObject child) => Entities.Remove((Entity)child);
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal readonly List<KeyValuePair<string, DBObject>> Entries = new List<KeyValuePair<string, DBObject>>();
        public bool Contains(string key) => Entries.Any(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased);
        public ObjectId GetAt(string key) =>
            Entries.Where(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased).Select(e => e.Value.ObjectId).DefaultIfEmpty(ObjectId.Null).First() is var id && !id.IsNull
                ? id : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
        public ObjectId SetAt(string key, DBObject value)
        {
            Entries.RemoveAll(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            Entries.Add(new KeyValuePair<string, DBObject>(key, value));
            return Database.AddObject(value, this);
        }
        public void Remove(string key) => Entries.RemoveAll(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
        public ObjectId this[string key] => GetAt(key);
        public int Count => Entries.Count;
        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            Entries.Where(e => !e.Value.IsErased).Select(e => new DBDictionaryEntry(e.Key, e.Value.ObjectId)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override IEnumerable<DBObject> Children => Entries.Select(e => e.Value);
        internal override void RemoveChild(DBObject child) => Entries.RemoveAll(e => e.Value == child);
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
        public ObjectId m_value => Value;
    }

    public class Xrecord : DBObject
    {
        private ResultBuffer data;
        /// <summary>Kept as the drawing keeps it: a handle (code 1005) reads back as its hex string.</summary>
        public ResultBuffer Data
        {
            get => data;
            set => data = value == null ? null : new ResultBuffer(value.AsArray().Select(v => v.Value is Handle h ? new TypedValue(v.TypeCode, h.ToString()) : v).ToArray());
        }
    }

    public enum FlowDirection { NotSet = 0, TopToBottom = 1, BottomToTop = 2 }
    [Flags]
    public enum RowType { Unknown = 0, DataRow = 1, TitleRow = 2, HeaderRow = 4 }
    public enum CellAlignment { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    /// <summary>A table style: its settings are kept; text style and alignment per row kind or cell style.</summary>
    public class TableStyle : DBObject
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public FlowDirection FlowDirection { get; set; } = FlowDirection.TopToBottom;
        public double VerticalCellMargin { get; set; }
        public double HorizontalCellMargin { get; set; }
        public int BitFlags { get; set; }
        private readonly Dictionary<string, ObjectId> textStyles = new Dictionary<string, ObjectId>();
        private readonly Dictionary<int, CellAlignment> alignments = new Dictionary<int, CellAlignment>();
        public void SetTextStyle(ObjectId textStyleId, string cellStyle) => textStyles[cellStyle] = textStyleId;
        public void SetAlignment(CellAlignment alignment, int rowTypes) => alignments[rowTypes] = alignment;
        public void SetTextStyle(ObjectId textStyleId, int rowTypes) => textStyles[((RowType)rowTypes).ToString()] = textStyleId;
    }

    public enum LineWeight { ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3, LineWeight000 = 0, LineWeight025 = 25, LineWeight050 = 50 }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>Present so that the namespace exists; the code uses no type from it.</summary>
    public abstract class Filter : DBObject { }
}
