// The stand-in's drawing file: JSON that holds the database's objects as a tree of owners and
// owned objects, each with its type, handle and saved properties (see the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class DrawingFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        private static IEnumerable<PropertyInfo> Saved(Type t) =>
            t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
             .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && !System.Attribute.IsDefined(p, typeof(NotSavedAttribute), true))
             .Where(p => p.PropertyType.IsEnum || new[] { typeof(string), typeof(double), typeof(int), typeof(short), typeof(bool), typeof(Point3d), typeof(Point2d), typeof(Vector3d), typeof(Scale3d), typeof(Color), typeof(ObjectId) }.Contains(p.PropertyType))
             .GroupBy(p => p.Name).Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First());
        private static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        public static void Save(Database db, string path)
        {
            var root = new JObject
            {
                ["header"] = new JObject
                {
                    ["Clayer"] = db.Clayer.IsNull ? "0" : ((LayerTableRecord)db.Clayer.Target).Name,
                    ["Pdmode"] = db.Pdmode,
                    ["Pdsize"] = db.Pdsize,
                    ["Insunits"] = db.Insunits.ToString(),
                },
                ["objects"] = new JArray(new[] { db.LayerTableId, db.TextStyleTableId, db.LinetypeTableId, db.RegAppTableId, db.BlockTableId, db.NamedObjectsDictionaryId }
                    .Where(id => !id.IsNull).Select(id => Write(id.Target, true))),
            };
            File.WriteAllText(path, root.ToString(Formatting.Indented));
        }

        private static JObject Write(DBObject o, bool handles)
        {
            var j = new JObject { ["type"] = o.GetType().Name };
            if (handles && o.Handle.Value != 0) j["handle"] = o.Handle.ToString();
            foreach (var p in Saved(o.GetType()))
            {
                var v = p.GetValue(o);
                if (v != null) j[p.Name] = ToToken(v);
            }
            if (o.XData != null) j["xdata"] = Values(o.XData);
            if (o is Xrecord x && x.Data != null) j["data"] = Values(x.Data);
            if (o is Polyline pl) j["vertices"] = new JArray(pl.Vertices.Select(v => new JArray(v.Point.X, v.Point.Y, v.Bulge, v.StartWidth, v.EndWidth)));
            if (o is IHasSavedData sd) sd.Save(j);
            var children = new JArray();
            foreach (var c in o.Children.Where(c => !c.IsErased))
            {
                var cj = Write(c, handles);
                if (o is DBDictionary d) cj["key"] = d.Entries.First(e => e.Value == c).Key;
                children.Add(cj);
            }
            if (children.Count > 0) j["children"] = children;
            if (!o.ExtensionDictionary.IsNull) j["extensionDictionary"] = Write(o.ExtensionDictionary.Target, handles);
            return j;
        }

        private static JArray Values(ResultBuffer rb) => new JArray(rb.AsArray().Select(v => new JArray(v.TypeCode, v.Value is Point3d p ? ToToken(p) : v.Value is Handle h ? h.ToString() : JToken.FromObject(v.Value ?? ""))));
        private static ResultBuffer Buffer(JToken t) =>
            new ResultBuffer(t.Select(v => new TypedValue((int)v[0], v[1] is JArray a ? (object)new Point3d(a.Select(x => (double)x).ToArray())
                : v[1].Type == JTokenType.Integer ? (object)Convert.ToInt32((long)v[1]) : v[1].Type == JTokenType.Float ? (object)(double)v[1] : (string)v[1])).ToArray());

        private static JToken ToToken(object v)
        {
            switch (v)
            {
                case Point3d p: return new JArray(p.X, p.Y, p.Z);
                case Point2d p: return new JArray(p.X, p.Y);
                case Vector3d p: return new JArray(p.X, p.Y, p.Z);
                case Scale3d p: return new JArray(p.X, p.Y, p.Z);
                case ObjectId id: return id.IsNull ? JValue.CreateNull() : (JToken)id.Handle.ToString();
                case Color c: return c.IsByLayer ? "ByLayer" : c.IsByBlock ? "ByBlock" : c.ColorMethod == ColorMethod.ByColor ? $"{c.Red},{c.Green},{c.Blue}" : c.ColorIndex.ToString(Inv);
                case Enum e: return e.ToString();
            }
            return JToken.FromObject(v);
        }

        private static object FromToken(Type t, JToken j)
        {
            if (t == typeof(Point3d)) return new Point3d(j.Select(x => (double)x).ToArray());
            if (t == typeof(Point2d)) return new Point2d((double)j[0], (double)j[1]);
            if (t == typeof(Vector3d)) return new Vector3d((double)j[0], (double)j[1], j.Count() > 2 ? (double)j[2] : 0);
            if (t == typeof(Scale3d)) return new Scale3d((double)j[0], (double)j[1], (double)j[2]);
            if (t == typeof(Color))
            {
                var s = (string)j;
                if (s.Equals("ByLayer", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByLayer, 256);
                if (s.Equals("ByBlock", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByBlock, 0);
                var rgb = s.Split(',');
                return rgb.Length == 3 ? Color.FromRgb(byte.Parse(rgb[0]), byte.Parse(rgb[1]), byte.Parse(rgb[2])) : Color.FromColorIndex(ColorMethod.ByAci, short.Parse(s, Inv));
            }
            if (t.IsEnum) return Enum.Parse(t, (string)j, true);
            return j.ToObject(t);
        }

        private static Type TypeNamed(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var t)) return t;
                t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .FirstOrDefault(x => x.Name == name && typeof(DBObject).IsAssignableFrom(x) && !x.IsAbstract)
                    ?? throw new InvalidDataException("Unknown object type in drawing: " + name);
                return types[name] = t;
            }
        }

        private class Reader
        {
            internal readonly List<Action<Database>> Links = new List<Action<Database>>();
            internal long MaxHandle;

            internal DBObject Read(JObject j)
            {
                var o = (DBObject)Activator.CreateInstance(TypeNamed((string)j["type"]), true);
                if (j["handle"] != null)
                {
                    o.Handle = new Handle(long.Parse((string)j["handle"], NumberStyles.HexNumber, Inv));
                    MaxHandle = Math.Max(MaxHandle, o.Handle.Value);
                }
                foreach (var p in Saved(o.GetType()))
                {
                    var v = j[p.Name];
                    if (v == null || v.Type == JTokenType.Null) continue;
                    if (p.PropertyType == typeof(ObjectId))
                    {
                        var text = (string)v;
                        Links.Add(db => p.SetValue(o, Resolve(db, text)));
                    }
                    else p.SetValue(o, FromToken(p.PropertyType, v));
                }
                if (j["xdata"] != null) o.XData = Buffer(j["xdata"]);
                if (o is Xrecord x && j["data"] != null) x.Data = Buffer(j["data"]);
                if (o is Polyline pl && j["vertices"] != null)
                    foreach (var v in j["vertices"])
                        pl.AddVertexAt(pl.NumberOfVertices, new Point2d((double)v[0], (double)v[1]), v.Count() > 2 ? (double)v[2] : 0, v.Count() > 3 ? (double)v[3] : 0, v.Count() > 4 ? (double)v[4] : 0);
                if (o is IHasSavedData sd) sd.Load(j, this.Links);
                foreach (JObject c in j["children"] ?? new JArray())
                {
                    var child = Read(c);
                    switch (o)
                    {
                        case SymbolTable t: t.Records.Add((SymbolTableRecord)child); break;
                        case BlockTableRecord b: b.Entities.Add((Entity)child); break;
                        case BlockReference r: r.Attributes.Add((AttributeReference)child); break;
                        case Polyline3d p3: p3.Vertices.Add((PolylineVertex3d)child); break;
                        case DBDictionary d: d.Entries.Add(new KeyValuePair<string, DBObject>((string)c["key"], child)); break;
                        default: if (o is IHasSavedData h) h.AddChild(child); break;
                    }
                }
                if (j["extensionDictionary"] is JObject ext)
                {
                    var dict = Read(ext);
                    Links.Add(db => { db.AddObject(dict, o); o.ExtensionDictionary = dict.ObjectId; });
                }
                return o;
            }
        }

        /// <summary>A reference is a handle, or else the name of a block, layer or text style.</summary>
        private static ObjectId Resolve(Database db, string text)
        {
            if (long.TryParse(text, NumberStyles.HexNumber, Inv, out var h) && db.TryGetObjectId(new Handle(h), out var id)) return id;
            foreach (var table in new[] { db.BlockTableId, db.LayerTableId, db.TextStyleTableId })
                if (((SymbolTable)table.Target).Has(text)) return ((SymbolTable)table.Target)[text];
            throw new InvalidDataException("Unknown handle in drawing: " + text);
        }

        internal static void Load(Database db, string path)
        {
            var root = JObject.Parse(File.ReadAllText(path));
            var reader = new Reader();
            var tops = (root["objects"] ?? new JArray()).Select(j => reader.Read((JObject)j)).ToList();
            db.ReserveHandles(reader.MaxHandle);
            foreach (var o in tops)
            {
                var id = db.AddObject(o, null);
                switch (o)
                {
                    case BlockTable _: db.BlockTableId = id; break;
                    case LayerTable _: db.LayerTableId = id; break;
                    case TextStyleTable _: db.TextStyleTableId = id; break;
                    case RegAppTable _: db.RegAppTableId = id; break;
                    case LinetypeTable _: db.LinetypeTableId = id; break;
                    case DBDictionary _: db.NamedObjectsDictionaryId = id; break;
                }
            }
            db.BuildDefaults();
            foreach (var link in reader.Links) link(db);
            var header = root["header"] as JObject;
            if (header?["Clayer"] != null && ((LayerTable)db.LayerTableId.Target).Has((string)header["Clayer"])) db.Clayer = ((LayerTable)db.LayerTableId.Target)[(string)header["Clayer"]];
            if (header?["Pdmode"] != null) db.Pdmode = (int)header["Pdmode"];
            if (header?["Pdsize"] != null) db.Pdsize = (double)header["Pdsize"];
            if (header?["Insunits"] != null) db.Insunits = (UnitsValue)Enum.Parse(typeof(UnitsValue), (string)header["Insunits"], true);
        }

        /// <summary>A copy of an object and what it owns, outside any database.</summary>
        internal static DBObject Copy(DBObject source)
        {
            var reader = new Reader();
            var copy = reader.Read(Write(source, false));
            var db = source.Database;
            foreach (var p in Saved(source.GetType()).Where(p => p.PropertyType == typeof(ObjectId))) p.SetValue(copy, p.GetValue(source));
            return copy;
        }
    }

    /// <summary>An object whose data the generic property list does not cover.</summary>
    internal interface IHasSavedData
    {
        void Save(JObject j);
        void Load(JObject j, List<Action<Database>> links);
        void AddChild(DBObject child);
    }
}
