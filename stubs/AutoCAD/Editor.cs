// Stand-in for the CAD host's command-line editor: every prompt is answered by the next line of
// the runner's script (see StandIn.Host), and messages are printed to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StandIn;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class Keyword
    {
        internal Keyword(string global, string local) { GlobalName = global; LocalName = local; DisplayName = local; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> items = new List<Keyword>();
        public void Add(string globalName) => Add(globalName, globalName);
        public void Add(string globalName, string localName) => items.Add(new Keyword(globalName, localName));
        public void Add(string globalName, string localName, string displayName) => items.Add(new Keyword(globalName, localName) { DisplayName = displayName });
        /// <summary>
        /// The visible and enabled arguments are ignored in this stub and the keyword keeps its
        /// defaults of true, unlike AutoCAD, which applies them to the new keyword.
        /// </summary>
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) => Add(globalName, localName, displayName);
        public void Clear() => items.Clear();
        public int Count => items.Count;
        public string Default { get; set; }
        public string GetDisplayString(bool showNoDefault) => "[" + string.Join("/", items.Select(k => k.DisplayName)) + "]";
        /// <summary>Matches a typed word by its start, as the host does.</summary>
        internal Keyword Match(string text) =>
            items.FirstOrDefault(k => string.Equals(k.LocalName, text, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, text, StringComparison.OrdinalIgnoreCase))
            ?? items.FirstOrDefault(k => text.Length > 0 && k.LocalName.StartsWith(text, StringComparison.OrdinalIgnoreCase));
        public IEnumerator<Keyword> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool IsReadOnly => false;
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            Keywords.Clear();
            foreach (var k in globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) Keywords.Add(k);
        }
    }

    public abstract class PromptEditorOptions : PromptOptions { protected PromptEditorOptions(string m) : base(m) { } }

    public class PromptPointOptions : PromptEditorOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public PromptPointOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool LimitsChecked { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptCornerOptions : PromptPointOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
    }

    public abstract class PromptNumericalOptions : PromptEditorOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
        public bool AllowArbitraryInput { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public PromptDoubleOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        private double defaultValue;
        public double DefaultValue { get => defaultValue; set { defaultValue = value; UseDefaultValue = true; } }
    }

    public class PromptDistanceOptions : PromptDoubleOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool Only2d { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public class PromptAngleOptions : PromptDoubleOptions
    {
        public PromptAngleOptions(string message) : base(message) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public class PromptIntegerOptions : PromptNumericalOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public PromptIntegerOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        private int defaultValue;
        public int DefaultValue { get => defaultValue; set { defaultValue = value; UseDefaultValue = true; } }
        /// <summary>
        /// This stub never checks an answer against LowerLimit or UpperLimit, because GetInteger
        /// accepts any whole number; AutoCAD rejects a value outside these limits and prompts
        /// again.
        /// </summary>
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }

    public class PromptStringOptions : PromptEditorOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        private string defaultValue;
        public string DefaultValue { get => defaultValue; set { defaultValue = value; UseDefaultValue = true; } }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptEditorOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptEntityOptions : PromptEditorOptions
    {
        internal readonly List<(Type type, bool exact)> Allowed = new List<(Type, bool)>();
        internal string RejectMessage = "";
        public PromptEntityOptions(string message) : base(message) { }
        public PromptEntityOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((type, exactMatch));
        public void RemoveAllowedClass(Type type) => Allowed.RemoveAll(a => a.type == type);
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool RejectObjectsFromNonCurrentSpace { get; set; }
        public bool AllowSubSelections { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }
    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value, string text = "") : base(status, text) { Value = value; }
        public Point3d Value { get; }
    }
    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value, string text = "") : base(status, text) { Value = value; }
        public double Value { get; }
    }
    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value, string text = "") : base(status, text) { Value = value; }
        public int Value { get; }
    }
    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked, string text = "") : base(status, text) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable, IDisposable
    {
        private readonly List<ObjectId> ids;
        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToList(); }
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);
        public int Count => ids.Count;
        public SelectedObject this[int index] => new SelectedObject(ids[index]);
        public ObjectId[] GetObjectIds() => ids.ToArray();
        public IEnumerator<SelectedObject> GetEnumerator() => ids.Select(i => new SelectedObject(i)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values) { Values = values; }
        internal TypedValue[] Values { get; }
        public TypedValue[] GetFilter() => Values;
    }

    public class Editor
    {
        private readonly Document document;
        private ObjectId[] implied = new ObjectId[0];
        internal Editor(Document document) { this.document = document; }
        public Document Document => document;
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        /// <summary>
        /// Fixed at true in this stub, whereas AutoCAD reports false while a command is still
        /// running in the editor.
        /// </summary>
        public bool IsQuiescent => true;

        public void WriteMessage(string message) => Host.Print(message);
        public void WriteMessage(string format, params object[] args) => Host.Print(args == null || args.Length == 0 ? format : string.Format(format, args));
        /// <summary>Temporary vectors drawn since the last regen (they are not part of the drawing).</summary>
        public List<(Point3d From, Point3d To, int Color)> Vectors { get; } = new List<(Point3d, Point3d, int)>();
        public void Regen() => Vectors.Clear();
        private ViewTableRecord view = new ViewTableRecord { Height = 100, Width = 100 };
        public ViewTableRecord GetCurrentView() => view;
        public void SetCurrentView(ViewTableRecord value) { view = value; }
        /// <summary>Set when the screen is updated: the user's next mouse or key event waits for it.</summary>
        internal static bool Updated = true;
        public void UpdateScreen() => Updated = true;
        public void DrawVector(Point3d from, Point3d to, int color, bool highlighted) => Vectors.Add((from, to, color));
        /// <summary>The view shows one drawing unit per pixel, the drawing's origin at the screen's lower left.</summary>
        public Point3d PointToWorld(System.Windows.Point pt) => new Point3d(pt.X, ScreenHeight - pt.Y, 0);
        internal static System.Drawing.Point ScreenOf(Point3d pt) => new System.Drawing.Point((int)Math.Round(pt.X), ScreenHeight - (int)Math.Round(pt.Y));
        private static int ScreenHeight => System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
        /// <summary>
        /// Empty body in this stub, so nothing is drawn and Vectors does not record these vectors,
        /// whereas AutoCAD draws the vectors held in the result buffer.
        /// </summary>
        public void DrawVectors(ResultBuffer rb, Matrix3d transform) { }
        /// <summary>
        /// Empty body in this stub, whereas AutoCAD updates the tiled viewports from the database's
        /// view settings.
        /// </summary>
        public void UpdateTiledViewportsFromDatabase() { }
        /// <summary>
        /// Empty body in this stub, so the current space stays as it is, whereas AutoCAD switches
        /// from paper space into model space.
        /// </summary>
        public void SwitchToModelSpace() { }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static bool TryNumber(string s, out double d) => double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d);
        internal static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++) if (!TryNumber(parts[i], out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }
        private static string Text(PromptOptions o) => o.Message ?? "";

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var line = Host.Answer(Text(options));
                if (line == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (line == "") return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                if (TryPoint(line, out var p)) return new PromptPointResult(PromptStatus.OK, p);
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, k.GlobalName);
                if (options.AllowArbitraryInput) return new PromptPointResult(PromptStatus.Keyword, Point3d.Origin, line);
                Host.Print("Invalid point.\n");
            }
        }
        public PromptPointResult GetCorner(string message, Point3d basePoint) => GetPoint(new PromptCornerOptions(message, basePoint));
        public PromptPointResult GetCorner(PromptCornerOptions options) => GetPoint(options);

        private PromptDoubleResult GetNumber(PromptNumericalOptions options, double? defaultValue, bool integer)
        {
            while (true)
            {
                var line = Host.Answer(Text(options));
                if (line == null) return new PromptDoubleResult(PromptStatus.Cancel, 0);
                if (line == "")
                {
                    if (defaultValue.HasValue) return new PromptDoubleResult(PromptStatus.OK, defaultValue.Value);
                    return new PromptDoubleResult(PromptStatus.None, 0);
                }
                if (TryNumber(line, out var d) && (!integer || d == Math.Floor(d)))
                {
                    if (!options.AllowNegative && d < 0) { Host.Print("Value must be positive.\n"); continue; }
                    if (!options.AllowZero && d == 0) { Host.Print("Value must be nonzero.\n"); continue; }
                    return new PromptDoubleResult(PromptStatus.OK, d);
                }
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptDoubleResult(PromptStatus.Keyword, 0, k.GlobalName);
                if (options.AllowArbitraryInput) return new PromptDoubleResult(PromptStatus.Keyword, 0, line);
                Host.Print(integer ? "Requires an integer value.\n" : "Requires numeric value.\n");
            }
        }
        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions o) => GetNumber(o, o.UseDefaultValue ? o.DefaultValue : (double?)null, false);
        public PromptDoubleResult GetDistance(string message) => GetDouble(new PromptDistanceOptions(message));
        public PromptDoubleResult GetDistance(PromptDistanceOptions o) => GetDouble(o);
        public PromptDoubleResult GetAngle(string message) => GetAngle(new PromptAngleOptions(message));
        public PromptDoubleResult GetAngle(PromptAngleOptions o)
        {
            var r = GetDouble(o);
            return r.Status == PromptStatus.OK ? new PromptDoubleResult(PromptStatus.OK, r.Value * Math.PI / 180) : r;
        }
        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));
        public PromptIntegerResult GetInteger(PromptIntegerOptions o)
        {
            var r = GetNumber(o, o.UseDefaultValue ? o.DefaultValue : (double?)null, true);
            return new PromptIntegerResult(r.Status, (int)r.Value, r.StringResult);
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            var line = Host.Answer(Text(options));
            if (line == null) return new PromptResult(PromptStatus.Cancel, "");
            if (line == "" && options.UseDefaultValue) line = options.DefaultValue ?? "";
            if (!options.AllowSpaces && line.Contains(" ")) line = line.Substring(0, line.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var o = new PromptKeywordOptions(message);
            foreach (var k in globalKeywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var line = Host.Answer(Text(options));
                if (line == null) return new PromptResult(PromptStatus.Cancel, "");
                if (line == "")
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default)) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, "");
                    Host.Print("Invalid option keyword.\n");
                    continue;
                }
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptResult(PromptStatus.OK, k.GlobalName);
                if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, line);
                Host.Print("Invalid option keyword.\n");
            }
        }

        private DBObject Lookup(string handle)
        {
            if (!long.TryParse(handle, NumberStyles.HexNumber, Inv, out var h)) return null;
            return document.Database.TryGetObjectId(new Handle(h), out var id) && !id.IsErased ? id.Target : null;
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var line = Host.Answer(Text(options));
                if (line == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, Point3d.Origin);
                if (line == "") return new PromptEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, ObjectId.Null, Point3d.Origin);
                var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                var obj = Lookup(parts[0]) as Entity;
                if (obj == null)
                {
                    var k = options.Keywords.Match(line);
                    if (k != null) return new PromptEntityResult(PromptStatus.Keyword, ObjectId.Null, Point3d.Origin, k.GlobalName);
                    Host.Print("Nothing selected.\n");
                    continue;
                }
                if (options.Allowed.Count > 0 && !options.Allowed.Any(a => a.exact ? obj.GetType() == a.type : a.type.IsInstanceOfType(obj)))
                {
                    Host.Print(options.RejectMessage + "\n");
                    continue;
                }
                Point3d picked = parts.Length > 1 && TryPoint(parts[1], out var p) ? p : PickPoint(obj);
                return new PromptEntityResult(PromptStatus.OK, obj.ObjectId, picked);
            }
        }
        internal static Point3d PickPoint(Entity e)
        {
            switch (e)
            {
                case Curve c: return c.StartPoint;
                case BlockReference b: return b.Position;
                case DBText t: return t.Position;
                case MText m: return m.Location;
                case DBPoint d: return d.Position;
            }
            try { return e.GeometricExtents.MinPoint; } catch { return Point3d.Origin; }
        }

        private IEnumerable<Entity> SpaceEntities =>
            ((BlockTableRecord)document.Database.CurrentSpaceId.Target).Entities.Where(e => !e.IsErased);

        private PromptSelectionResult Result(IEnumerable<Entity> entities, SelectionFilter filter)
        {
            var ids = entities.Where(e => filter == null || Filters.Match(e, filter.Values)).Select(e => e.ObjectId).Distinct().ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        /// <summary>The answer is ALL (everything in the current space) or a list of handles.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var line = Host.Answer(options.MessageForAdding ?? "Select objects:");
            if (line == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            if (line.Trim().Equals("ALL", StringComparison.OrdinalIgnoreCase)) return Result(SpaceEntities, filter);
            var picked = line.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Lookup).OfType<Entity>().ToList();
            if (options.SingleOnly) picked = picked.Take(1).ToList();
            return Result(picked, filter);
        }
        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter) =>
            Result(document.Database.AllObjects.OfType<Entity>().Where(e => !e.IsErased && e.OwnerId.Target is BlockTableRecord b && b.IsLayout), filter);
        public PromptSelectionResult SelectImplied() =>
            implied.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(implied));
        public void SetImpliedSelection(ObjectId[] ids) => implied = ids ?? new ObjectId[0];
        public void SetImpliedSelection(SelectionSet set) => implied = set?.GetObjectIds() ?? new ObjectId[0];

        private static bool Inside(Extents3d e, Point3d a, Point3d b) =>
            e.MinPoint.X >= Math.Min(a.X, b.X) && e.MaxPoint.X <= Math.Max(a.X, b.X) && e.MinPoint.Y >= Math.Min(a.Y, b.Y) && e.MaxPoint.Y <= Math.Max(a.Y, b.Y);
        private static bool Touches(Extents3d e, Point3d a, Point3d b) =>
            e.MaxPoint.X >= Math.Min(a.X, b.X) && e.MinPoint.X <= Math.Max(a.X, b.X) && e.MaxPoint.Y >= Math.Min(a.Y, b.Y) && e.MinPoint.Y <= Math.Max(a.Y, b.Y);
        private static bool Extents(Entity e, out Extents3d ext)
        {
            try { ext = e.GeometricExtents; return true; } catch { ext = default(Extents3d); return false; }
        }
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2) => SelectWindow(pt1, pt2, null);
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) =>
            Result(SpaceEntities.Where(e => Extents(e, out var x) && Inside(x, pt1, pt2)), filter);
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) =>
            Result(SpaceEntities.Where(e => Extents(e, out var x) && Touches(x, pt1, pt2)), filter);
    }

    /// <summary>Selection filters by DXF group: 0 type, 2 block name, 8 layer, 62 colour, -4 and/or/not groups.</summary>
    internal static class Filters
    {
        internal static string DxfName(DBObject o)
        {
            switch (o)
            {
                case Line _: return "LINE";
                case Circle _: return "CIRCLE";
                case DBPoint _: return "POINT";
                case Polyline _: return "LWPOLYLINE";
                case Polyline3d _: return "POLYLINE";
                case BlockReference _: return "INSERT";
                case AttributeDefinition _: return "ATTDEF";
                case AttributeReference _: return "ATTRIB";
                case DBText _: return "TEXT";
                case MText _: return "MTEXT";
                case Autodesk.Civil.DatabaseServices.CogoPoint _: return "AECC_COGO_POINT";
                case Autodesk.Civil.DatabaseServices.Alignment _: return "AECC_ALIGNMENT";
                case Autodesk.Civil.DatabaseServices.Pipe _: return "AECC_PIPE";
                case Autodesk.Civil.DatabaseServices.Structure _: return "AECC_STRUCTURE";
            }
            return o.GetType().Name.ToUpperInvariant();
        }
        internal static bool Wild(string pattern, string value)
        {
            foreach (var p in Regex.Split(pattern, "(?<!`),"))
            {
                bool not = p.StartsWith("~");
                var rx = "^" + Regex.Replace(not ? p.Substring(1) : p, "`.|.", c => c.Value.Length > 1 ? Regex.Escape(c.Value.Substring(1)) : c.Value == "*" ? ".*" : c.Value == "?" ? "." : Regex.Escape(c.Value), RegexOptions.Singleline) + "$";
                if (Regex.IsMatch(value ?? "", rx, RegexOptions.IgnoreCase) != not) return true;
            }
            return false;
        }
        private static bool One(Entity e, TypedValue v)
        {
            switch (v.TypeCode)
            {
                case 0: return Wild(v.Value.ToString(), DxfName(e));
                case 8: return Wild(v.Value.ToString(), e.Layer);
                case 2: return e is BlockReference b && Wild(v.Value.ToString(), b.Name);
                case 62: return e.ColorIndex == Convert.ToInt32(v.Value);
                // Unlike an AutoCAD selection filter, this stub lets group 67 (model or paper
                // space) and group 410 (layout name) pass every entity, and it does the same for
                // any group code not handled above.
                case 67: return true;
                case 410: return true;
            }
            return true;
        }
        internal static bool Match(Entity e, TypedValue[] values)
        {
            int i = 0;
            return Group(e, values, ref i, "and");
        }
        private static bool Group(Entity e, TypedValue[] values, ref int i, string op)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var v = values[i++];
                if (v.TypeCode == -4)
                {
                    var s = v.Value.ToString().Trim().ToLowerInvariant();
                    if (s.StartsWith("<")) results.Add(Group(e, values, ref i, s.Substring(1)));
                    else break;
                }
                else results.Add(One(e, v));
            }
            switch (op)
            {
                case "or": return results.Any(r => r);
                case "not": return !results.All(r => r);
                case "xor": return results.Count(r => r) == 1;
                default: return results.All(r => r);
            }
        }
    }
}
