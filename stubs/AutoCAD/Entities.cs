// Stand-in for the CAD host's entities: plain data with real geometry (lengths, points at a
// distance, closest points, offsets, extents, transforms).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class NotSavedAttribute : System.Attribute { }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidExtents);
            var e = new Extents3d(list[0], list[0]);
            foreach (var p in list) e.AddPoint(p);
            return e;
        }
    }

    public class DBObjectCollection : List<DBObject>
    {
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        [NotSaved]
        public ObjectId LayerId
        {
            get { var db = Database ?? HostApplicationServices.WorkingDatabase; var lt = (LayerTable)db.LayerTableId.Target; return lt.Has(Layer) ? lt[Layer] : ObjectId.Null; }
            set => Layer = ((LayerTableRecord)value.Target).Name;
        }
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        [NotSaved]
        public int ColorIndex { get => Color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public string Linetype { get; set; } = "ByLayer";
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public bool Visible { get; set; } = true;
        public ObjectId BlockId => OwnerId;
        public string BlockName => OwnerId.IsNull ? "" : ((BlockTableRecord)OwnerId.Target).Name;
        public void SetDatabaseDefaults() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);
        public void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            Layer = ((LayerTableRecord)db.Clayer.Target).Name;
            Color = db.Cecolor;
        }
        internal virtual IEnumerable<Point3d> ExtentPoints => Enumerable.Empty<Point3d>();
        public virtual Extents3d GeometricExtents => Extents3d.Of(ExtentPoints);
        public Extents3d? Bounds => ExtentPoints.Any() ? GeometricExtents : (Extents3d?)null;
        public virtual void TransformBy(Matrix3d m) { }
        public Entity GetTransformedCopy(Matrix3d m) { var e = (Entity)DrawingFile.Copy(this); e.TransformBy(m); return e; }
        /// <summary>
        /// Highlight and Unhighlight do nothing in this stub, while AutoCAD shows or clears the
        /// highlight of the entity on screen.
        /// </summary>
        public void Highlight() { }
        public void Unhighlight() { }
        /// <summary>
        /// No entity in this stub overrides Explode, so it throws eNotApplicable even for polylines
        /// and block references, which AutoCAD breaks into their parts.
        /// </summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
    }

    public class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        internal override IEnumerable<Point3d> ExtentPoints => new[] { Position };
        public override void TransformBy(Matrix3d m) => Position = Position.TransformBy(m);
    }

    public enum Intersect { OnBothOperands, ExtendThis, ExtendArgument, ExtendBoth }

    /// <summary>A curve is walked as a chain of straight pieces in 3D; parameters count vertices.</summary>
    public abstract class Curve : Entity
    {
        internal abstract List<Point3d> Path { get; }
        public virtual bool Closed { get; set; }
        public Point3d StartPoint => Path[0];
        public Point3d EndPoint => Path[Path.Count - 1];
        public virtual double StartParam => 0;
        /// <summary>
        /// Parameters here count vertices, so a circle ends at 360. In AutoCAD, a line's parameter
        /// runs from 0 to its length, and a circle's or arc's parameter is the angle in radians.
        /// </summary>
        public virtual double EndParam => Path.Count - 1;
        internal double PathLength { get { var p = Path; double l = 0; for (int i = 1; i < p.Count; i++) l += p[i - 1].DistanceTo(p[i]); return l; } }
        internal override IEnumerable<Point3d> ExtentPoints => Path;
        private const double Tol = 1e-6;

        public virtual Point3d GetPointAtParameter(double param)
        {
            var p = Path;
            if (param < -Tol || param > p.Count - 1 + Tol) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            int i = Math.Min((int)Math.Floor(Math.Max(param, 0)), p.Count - 2);
            if (i < 0) return p[0];
            return p[i] + (p[i + 1] - p[i]) * (param - i);
        }
        public virtual double GetParameterAtPoint(Point3d point)
        {
            var p = Path;
            for (int i = 0; i + 1 < p.Count; i++)
            {
                var seg = p[i + 1] - p[i];
                double len = seg.Length;
                if (len == 0) continue;
                double t = (point - p[i]).DotProduct(seg) / (len * len);
                if (t < -Tol / len || t > 1 + Tol / len) continue;
                t = Math.Max(0, Math.Min(1, t));
                if ((p[i] + seg * t).DistanceTo(point) <= Tol * Math.Max(1, len)) return i + t;
            }
            if (p.Count == 1 && p[0].DistanceTo(point) <= Tol) return 0;
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: point is not on the curve");
        }
        public virtual double GetDistanceAtParameter(double param)
        {
            var p = Path;
            double d = 0;
            int i = 0;
            for (; i + 1 < p.Count && i + 1 <= param; i++) d += p[i].DistanceTo(p[i + 1]);
            if (i + 1 < p.Count) d += p[i].DistanceTo(p[i + 1]) * (param - i);
            return d;
        }
        public virtual double GetParameterAtDistance(double dist)
        {
            var p = Path;
            if (dist < -Tol || dist > PathLength + Tol) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            double d = 0;
            for (int i = 0; i + 1 < p.Count; i++)
            {
                double len = p[i].DistanceTo(p[i + 1]);
                if (d + len >= dist || i + 2 == p.Count) return len == 0 ? i : i + Math.Min(1, (dist - d) / len);
                d += len;
            }
            return 0;
        }
        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));
        public Point3d GetPointAtDist(double dist) => GetPointAtParameter(GetParameterAtDistance(dist));
        /// <summary>
        /// Returns the whole vector of the piece the parameter falls on, so its length is that
        /// piece's length. AutoCAD gives the derivative against its own parameter, which is a unit
        /// vector for a line.
        /// </summary>
        public Vector3d GetFirstDerivative(double param)
        {
            var p = Path;
            int i = Math.Max(0, Math.Min((int)Math.Floor(param), p.Count - 2));
            if (param == Math.Floor(param) && param >= p.Count - 1) i = p.Count - 2;
            return p[i + 1] - p[i];
        }
        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));

        public Point3d GetClosestPointTo(Point3d point, bool extend) => Closest(point, extend, false);
        /// <summary>
        /// The direction is ignored and the search always projects onto the XY plane, while AutoCAD
        /// projects along the given direction.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d point, Vector3d direction, bool extend) => Closest(point, extend, true);
        private Point3d Closest(Point3d point, bool extend, bool plan)
        {
            var p = Path;
            if (p.Count == 1) return p[0];
            Point3d best = p[0];
            double bestD = double.MaxValue;
            for (int i = 0; i + 1 < p.Count; i++)
            {
                var a = p[i]; var seg = p[i + 1] - a;
                var s2 = plan ? new Vector3d(seg.X, seg.Y, 0) : seg;
                var v = plan ? new Vector3d(point.X - a.X, point.Y - a.Y, 0) : point - a;
                double len2 = s2.DotProduct(s2);
                double t = len2 == 0 ? 0 : v.DotProduct(s2) / len2;
                double lo = extend && i == 0 && !Closed ? double.NegativeInfinity : 0;
                double hi = extend && i + 2 == p.Count && !Closed ? double.PositiveInfinity : 1;
                t = Math.Max(lo, Math.Min(hi, t));
                var c = a + seg * t;
                double d = plan ? Math.Sqrt((c.X - point.X) * (c.X - point.X) + (c.Y - point.Y) * (c.Y - point.Y)) : c.DistanceTo(point);
                if (d < bestD) { bestD = d; best = c; }
            }
            return best;
        }

        /// <summary>Plan offset: positive to the right of the direction of travel, mitred corners.</summary>
        public virtual DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            // Every curve but Line offsets to a Polyline of straight pieces here. AutoCAD offsets
            // a circle or arc to a circle or arc, and keeps a polyline's bulges.
            var pts = OffsetPath(Path, offsetDist, Closed);
            var pl = new Polyline();
            pl.SetPropertiesFrom(this);
            for (int i = 0; i < pts.Count; i++) pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, 0, 0);
            pl.Elevation = Path.Count > 0 ? Path[0].Z : 0;
            pl.Closed = Closed;
            return new DBObjectCollection { pl };
        }
        internal static List<Point3d> OffsetPath(List<Point3d> p, double d, bool closed)
        {
            var pts = p.Where((q, i) => i == 0 || q.DistanceTo(p[i - 1]) > 1e-12).ToList();
            if (closed && pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-12) pts.RemoveAt(pts.Count - 1);
            int n = pts.Count;
            Vector3d Right(int i) { var s = pts[(i + 1) % n] - pts[i]; var r = new Vector3d(s.Y, -s.X, 0); return r.GetNormal(); }
            var result = new List<Point3d>();
            for (int i = 0; i < n; i++)
            {
                bool first = i == 0 && !closed, last = i == n - 1 && !closed;
                Vector3d shift;
                if (first) shift = Right(0) * d;
                else if (last) shift = Right(n - 2) * d;
                else
                {
                    var a = Right((i - 1 + n) % n); var b = Right(i);
                    var bis = (a + b).GetNormal();
                    double cos = bis.DotProduct(a);
                    shift = bis * (d / (Math.Abs(cos) < 1e-9 ? 1 : cos));
                }
                result.Add(new Point3d(pts[i].X + shift.X, pts[i].Y + shift.Y, pts[i].Z));
            }
            return result;
        }

        /// <summary>
        /// Only curve against curve gives points here, found in plan over straight pieces, so
        /// circles and arcs meet as their polygons; the markers are ignored. AutoCAD intersects the
        /// true geometry of other entities too.
        /// </summary>
        public void IntersectWith(Entity entity, Intersect option, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            var other = entity as Curve;
            if (other == null) return;
            bool extThis = option == Intersect.ExtendThis || option == Intersect.ExtendBoth;
            bool extOther = option == Intersect.ExtendArgument || option == Intersect.ExtendBoth;
            var a = Path; var b = other.Path;
            for (int i = 0; i + 1 < a.Count; i++)
                for (int j = 0; j + 1 < b.Count; j++)
                {
                    var p = a[i]; var r = a[i + 1] - p; var q = b[j]; var s = b[j + 1] - q;
                    double den = r.X * s.Y - r.Y * s.X;
                    if (Math.Abs(den) < 1e-12) continue;
                    double t = ((q.X - p.X) * s.Y - (q.Y - p.Y) * s.X) / den;
                    double u = ((q.X - p.X) * r.Y - (q.Y - p.Y) * r.X) / den;
                    bool tIn = t >= -1e-9 && t <= 1 + 1e-9 || extThis && (t < 0 && i == 0 || t > 1 && i + 2 == a.Count);
                    bool uIn = u >= -1e-9 && u <= 1 + 1e-9 || extOther && (u < 0 && j == 0 || u > 1 && j + 2 == b.Count);
                    if (!tIn || !uIn) continue;
                    var pt = p + r * t;
                    if (!points.Any(x => x.DistanceTo(pt) < 1e-9)) points.Add(pt);
                }
        }
        internal void SetPropertiesFrom(Entity e) { Layer = e.Layer; Color = e.Color; Linetype = e.Linetype; }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        private Point3d start, end;
        public new Point3d StartPoint { get => start; set => start = value; }
        public new Point3d EndPoint { get => end; set => end = value; }
        internal override List<Point3d> Path => new List<Point3d> { start, end };
        public Vector3d Delta => end - start;
        public double Length => start.DistanceTo(end);
        /// <summary>Plan angle from start to end, 0 to 2π.</summary>
        public double Angle => new Vector2d(end.X - start.X, end.Y - start.Y).Angle;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public override void TransformBy(Matrix3d m) { start = start.TransformBy(m); end = end.TransformBy(m); }
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var p = OffsetPath(Path, offsetDist, false);
            var l = new Line(p[0], p[1]);
            l.SetPropertiesFrom(this);
            return new DBObjectCollection { l };
        }
    }

    /// <summary>A table: a grid of cell texts with column widths and row heights, at Position.</summary>
    public class Table : Entity, IHasSavedData
    {
        private string[,] texts = new string[0, 0];
        private double[] widths = new double[0], heights = new double[0];
        public ObjectId TableStyle { get; set; }
        public Point3d Position { get; set; }
        public void SetSize(int rows, int columns)
        {
            texts = new string[rows, columns];
            widths = Enumerable.Repeat(1.0, columns).ToArray();
            heights = Enumerable.Repeat(1.0, rows).ToArray();
        }
        [NotSaved] public CellRange Cells => new CellRange(this);
        [NotSaved] public Sizes Columns => new Sizes(widths);
        [NotSaved] public Sizes Rows => new Sizes(heights);
        /// <summary>
        /// This is empty here; AutoCAD holds back the table's regeneration until it is released.
        /// </summary>
        public void SuppressRegenerateTable(bool suppress) { }
        public void SetRowHeight(double height) { for (int i = 0; i < heights.Length; i++) heights[i] = height; }
        public void SetColumnWidth(double width) { for (int i = 0; i < widths.Length; i++) widths[i] = width; }
        /// <summary>Merged ranges (kept in memory): the top left cell holds the text.</summary>
        internal readonly List<global::Autodesk.AutoCAD.DatabaseServices.CellRange> Merged = new List<global::Autodesk.AutoCAD.DatabaseServices.CellRange>();
        private readonly Dictionary<(int, int), CellAlignment> alignments = new Dictionary<(int, int), CellAlignment>();
        private readonly Dictionary<(int, int), double> textHeights = new Dictionary<(int, int), double>();
        private double textHeight = 0.18;
        public void MergeCells(global::Autodesk.AutoCAD.DatabaseServices.CellRange range) => Merged.Add(range);
        /// <summary>
        /// Does nothing in this stub, while AutoCAD recomputes the table's layout; here sizes
        /// change only through SetSize and the setters.
        /// </summary>
        public void GenerateLayout() { }
        internal override IEnumerable<Point3d> ExtentPoints => new[] { Position, Position + new Vector3d(widths.Sum(), -heights.Sum(), 0) };
        public override void TransformBy(Matrix3d m)
        {
            Position = Position.TransformBy(m);
            double scale = Vector3d.XAxis.TransformBy(m).Length;
            widths = widths.Select(w => w * scale).ToArray(); heights = heights.Select(h => h * scale).ToArray(); textHeight *= scale;
            foreach (var k in textHeights.Keys.ToList()) textHeights[k] *= scale;
        }

        public class CellRange
        {
            private readonly Table table;
            internal CellRange(Table table) { this.table = table; }
            public Cell this[int row, int column] => new Cell(table, row, column);
            public bool IsMergeAllEnabled { get; set; }
            public double TextHeight { get => table.textHeight; set => table.textHeight = value; }
        }
        public class Cell
        {
            private readonly Table table; private readonly int row, column;
            internal Cell(Table table, int row, int column) { this.table = table; this.row = row; this.column = column; }
            public string TextString { get => table.texts[row, column] ?? ""; set => table.texts[row, column] = value; }
            public CellAlignment Alignment { get => table.alignments.TryGetValue((row, column), out var a) ? a : CellAlignment.TopLeft; set => table.alignments[(row, column)] = value; }
            public double TextHeight { get => table.textHeights.TryGetValue((row, column), out var h) ? h : table.textHeight; set => table.textHeights[(row, column)] = value; }
        }
        /// <summary>The widths of the columns or the heights of the rows.</summary>
        public class Sizes
        {
            private readonly double[] values;
            internal Sizes(double[] values) { this.values = values; }
            public Size this[int index] => new Size(values, index);
            public int Count => values.Length;
        }
        public class Size
        {
            private readonly double[] values; private readonly int index;
            internal Size(double[] values, int index) { this.values = values; this.index = index; }
            public double Width { get => values[index]; set => values[index] = value; }
            public double Height { get => values[index]; set => values[index] = value; }
        }

        void IHasSavedData.Save(JObject j)
        {
            j["cells"] = new JArray(Enumerable.Range(0, texts.GetLength(0)).Select(r => new JArray(Enumerable.Range(0, texts.GetLength(1)).Select(c => texts[r, c] ?? ""))));
            j["widths"] = new JArray(widths); j["heights"] = new JArray(heights);
        }
        void IHasSavedData.Load(JObject j, List<Action<Database>> links)
        {
            var rows = (JArray)j["cells"] ?? new JArray();
            SetSize(rows.Count, rows.Count == 0 ? 0 : ((JArray)rows[0]).Count);
            for (int r = 0; r < rows.Count; r++) for (int c = 0; c < rows[r].Count(); c++) texts[r, c] = (string)rows[r][c];
            if (j["widths"] != null) widths = j["widths"].Select(v => (double)v).ToArray();
            if (j["heights"] != null) heights = j["heights"].Select(v => (double)v).ToArray();
        }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    /// <summary>A rectangle of a table's cells, from its top left to its bottom right cell.</summary>
    public class CellRange
    {
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) =>
            new CellRange { TopRow = topRow, LeftColumn = leftColumn, BottomRow = bottomRow, RightColumn = rightColumn };
        public int TopRow { get; private set; }
        public int LeftColumn { get; private set; }
        public int BottomRow { get; private set; }
        public int RightColumn { get; private set; }
    }

    /// <summary>A table cell as the code names it outside the table.</summary>
    public class Cell
    {
        private readonly Table.Cell cell;
        private Cell(Table.Cell cell) { this.cell = cell; }
        public static implicit operator Cell(Table.Cell cell) => new Cell(cell);
        public string TextString { get => cell.TextString; set => cell.TextString = value; }
        public CellAlignment Alignment { get => cell.Alignment; set => cell.Alignment = value; }
        public double TextHeight { get => cell.TextHeight; set => cell.TextHeight = value; }
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Circumference => 2 * Math.PI * Radius;
        public double Diameter => 2 * Radius;
        public override bool Closed { get => true; set { } }
        /// <summary>Walked as a fine polygon (one piece per degree).</summary>
        internal override List<Point3d> Path =>
            Enumerable.Range(0, 361).Select(i => new Point3d(Center.X + Radius * Math.Cos(i * Math.PI / 180), Center.Y + Radius * Math.Sin(i * Math.PI / 180), Center.Z)).ToList();
        public override Extents3d GeometricExtents => new Extents3d(new Point3d(Center.X - Radius, Center.Y - Radius, Center.Z), new Point3d(Center.X + Radius, Center.Y + Radius, Center.Z));
        public override void TransformBy(Matrix3d m) { var r = Center + Vector3d.XAxis * Radius; Center = Center.TransformBy(m); Radius = Center.DistanceTo(r.TransformBy(m)); }
        public double Area => Math.PI * Radius * Radius;
    }

    /// <summary>An arc counter-clockwise from StartAngle to EndAngle (radians), walked one piece per degree.</summary>
    public class Arc : Curve
    {
        public Arc() { }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        private double Sweep { get { double s = EndAngle - StartAngle; while (s <= 0) s += 2 * Math.PI; return s; } }
        public double Length => Radius * Sweep;
        internal override List<Point3d> Path
        {
            get
            {
                int n = Math.Max(1, (int)Math.Ceiling(Sweep * 180 / Math.PI));
                return Enumerable.Range(0, n + 1).Select(i => StartAngle + Sweep * i / n)
                    .Select(a => new Point3d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a), Center.Z)).ToList();
            }
        }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    public class Polyline : Curve
    {
        internal class Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        internal readonly List<Vertex> Vertices = new List<Vertex>();
        public Polyline() { }
        public Polyline(int vertices) { }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double ConstantWidth { get; set; }
        public bool Plinegen { get; set; }
        public override bool Closed { get; set; }
        public int NumberOfVertices => Vertices.Count;
        /// <summary>
        /// Length and Area use the vertices alone, so bulges count as straight pieces. AutoCAD
        /// includes the arc segments.
        /// </summary>
        public double Length => PathLength;
        public double Area
        {
            get => Math.Abs(SignedArea(Vertices.Select(v => v.Point).ToList()));
        }
        /// <summary>Plan area of a closed ring (shoelace), positive when counter-clockwise.</summary>
        internal static double SignedArea(IList<Point2d> p) =>
            Enumerable.Range(0, p.Count).Sum(i => p[i].X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * p[i].Y) / 2;
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            Vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        public void RemoveVertexAt(int index) => Vertices.RemoveAt(index);
        public Point2d GetPoint2dAt(int index) => Vertices[index].Point;
        public Point3d GetPoint3dAt(int index) => new Point3d(Vertices[index].Point.X, Vertices[index].Point.Y, Elevation);
        public void SetPointAt(int index, Point2d pt) => Vertices[index].Point = pt;
        public double GetBulgeAt(int index) => Vertices[index].Bulge;
        public void SetBulgeAt(int index, double bulge) => Vertices[index].Bulge = bulge;
        public LineSegment3d GetLineSegmentAt(int index) => new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % Vertices.Count));
        public CircularArc2d GetArcSegment2dAt(int index) => new CircularArc2d(GetPoint2dAt(index), GetPoint2dAt((index + 1) % Vertices.Count), GetBulgeAt(index));
        /// <summary>The segment from vertex index to the next (the first again, if closed).</summary>
        public SegmentType GetSegmentType(int index)
        {
            if (index < 0 || index >= Vertices.Count) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            if (index == Vertices.Count - 1 && !Closed) return Vertices.Count == 1 ? SegmentType.Point : SegmentType.Empty;
            var next = Vertices[(index + 1) % Vertices.Count].Point;
            if (Vertices[index].Point.GetDistanceTo(next) < 1e-10) return SegmentType.Coincident;
            return Vertices[index].Bulge == 0 ? SegmentType.Line : SegmentType.Arc;
        }
        /// <summary>The arc of a bulged segment, at the polyline's elevation.</summary>
        public CircularArc3d GetArcSegmentAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            var arc = GetArcSegment2dAt(index);
            return new CircularArc3d(new Point3d(arc.Center.X, arc.Center.Y, Elevation), arc.Radius);
        }
        internal override List<Point3d> Path
        {
            get
            {
                var p = Vertices.Select((v, i) => GetPoint3dAt(i)).ToList();
                if (Closed && p.Count > 1) p.Add(p[0]);
                return p;
            }
        }
        public override void TransformBy(Matrix3d m)
        {
            foreach (var v in Vertices) { var p = new Point3d(v.Point.X, v.Point.Y, Elevation).TransformBy(m); v.Point = new Point2d(p.X, p.Y); }
            Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }
    }

    public enum Poly3dType { SimplePoly, QuadSplinePoly, CubicSplinePoly }

    public class Polyline3d : Curve, IEnumerable
    {
        internal readonly List<PolylineVertex3d> Vertices = new List<PolylineVertex3d>();
        public Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            foreach (var p in vertices) Vertices.Add(new PolylineVertex3d(p));
            Closed = closed;
        }
        public override bool Closed { get; set; }
        public double Length => PathLength;
        public ObjectId AppendVertex(PolylineVertex3d vertex)
        {
            Vertices.Add(vertex);
            return Database == null ? ObjectId.Null : Database.AddObject(vertex, this);
        }
        internal override List<Point3d> Path
        {
            get
            {
                var p = Vertices.Where(v => !v.IsErased).Select(v => v.Position).ToList();
                if (Closed && p.Count > 1) p.Add(p[0]);
                return p;
            }
        }
        public IEnumerator GetEnumerator() => Vertices.Where(v => !v.IsErased).Select(v => (object)v.ObjectId).ToList().GetEnumerator();
        internal override IEnumerable<DBObject> Children => Vertices;
        internal override void RemoveChild(DBObject child) => Vertices.Remove((PolylineVertex3d)child);
        public override void TransformBy(Matrix3d m) { foreach (var v in Vertices) v.Position = v.Position.TransformBy(m); }
    }

    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
    }

    public enum TextHorizontalMode { TextLeft, TextCenter, TextRight, TextAlign, TextMid, TextFit }
    public enum TextVerticalMode { TextBase, TextBottom, TextVerticalMid, TextTop, TextVertMid = TextVerticalMid }
    public enum AttachmentPoint { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public string TextString { get; set; } = "";
        public double Height { get; set; } = 0.2;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public ObjectId TextStyleId { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        // Left-baseline text is placed by Position alone; AlignmentPoint is not used for it.
        public bool IsDefaultAlignment => HorizontalMode == TextHorizontalMode.TextLeft && VerticalMode == TextVerticalMode.TextBase;
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BottomLeft;
        /// <summary>
        /// Does nothing here. AutoCAD recomputes Position from AlignmentPoint for text that is not
        /// left-baseline, so here Position keeps whatever was set.
        /// </summary>
        public void AdjustAlignment(Database db) { }
        /// <summary>
        /// Extents are estimated from the height and the character count, while AutoCAD measures
        /// the drawn glyphs of the font.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints =>
            new[] { Position, Position + new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0) * Height * WidthFactor * 0.8 * Math.Max(1, TextString.Length) + new Vector3d(-Math.Sin(Rotation), Math.Cos(Rotation), 0) * Height };
        public override void TransformBy(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m);
            Rotation = new Vector2d(dir.X, dir.Y).Angle;
        }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public bool Verifiable { get; set; }
        public bool Preset { get; set; }
        public bool LockPositionInBlock { get; set; }
    }

    public class AttributeReference : DBText
    {
        public AttributeReference() { }
        public AttributeReference(Point3d position, string text, string tag, ObjectId style) { Position = position; TextString = text; Tag = tag; TextStyleId = style; }
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        /// <summary>
        /// Always false here, while AutoCAD reports whether the attribute comes from a constant
        /// definition.
        /// </summary>
        public bool IsConstant => false;
        /// <summary>Copies the definition's text and places it through the block transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            Tag = definition.Tag; TextString = definition.TextString; Height = definition.Height; WidthFactor = definition.WidthFactor;
            Layer = definition.Layer; Color = definition.Color; Invisible = definition.Invisible; TextStyleId = definition.TextStyleId;
            HorizontalMode = definition.HorizontalMode; VerticalMode = definition.VerticalMode; Justify = definition.Justify;
            Position = definition.Position; AlignmentPoint = definition.AlignmentPoint; Rotation = definition.Rotation;
            TransformBy(blockTransform);
            Height = definition.Height * new Vector3d(0, 1, 0).TransformBy(blockTransform).Length;
        }
        /// <summary>
        /// This overload is empty in the stub, while AutoCAD sets the attribute up from its
        /// definition and the transform.
        /// </summary>
        public void SetAttributeFromBlock(Matrix3d blockTransform) { }
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        private List<AttributeReference> Live => owner.Attributes.Where(a => !a.IsErased).ToList();
        public int Count => Live.Count;
        public ObjectId this[int index] => Live[index].ObjectId;
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            owner.Attributes.Add(attribute);
            return owner.Database == null ? ObjectId.Null : owner.Database.AddObject(attribute, owner);
        }
        public IEnumerator GetEnumerator() => Live.Select(a => (object)a.ObjectId).ToList().GetEnumerator();
    }

    public struct Scale3d
    {
        public Scale3d(double s) : this(s, s, s) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class BlockReference : Entity
    {
        internal readonly List<AttributeReference> Attributes = new List<AttributeReference>();
        public BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId BlockTableRecord { get; set; }
        /// <summary>
        /// IsDynamicBlock is always false here, and this simply returns BlockTableRecord, so
        /// dynamic block properties are never met.
        /// </summary>
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public bool IsDynamicBlock => false;
        public string Name => BlockTableRecord.IsNull ? "" : ((BlockTableRecord)BlockTableRecord.Target).Name;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        /// <summary>
        /// When the three scale factors differ, no scaling is applied at all, while AutoCAD's block
        /// transform uses each factor.
        /// </summary>
        public Matrix3d BlockTransform =>
            Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.Rotation(Rotation, Normal, Point3d.Origin)
            * new Func<Matrix3d>(() => ScaleFactors.X == ScaleFactors.Y && ScaleFactors.Y == ScaleFactors.Z ? Matrix3d.Scaling(ScaleFactors.X, Point3d.Origin) : Matrix3d.Identity)();
        internal override IEnumerable<Point3d> ExtentPoints
        {
            get
            {
                var btr = BlockTableRecord.Target as BlockTableRecord;
                var pts = new List<Point3d> { Position };
                if (btr != null)
                    foreach (var e in btr.Entities.Where(x => !(x is AttributeDefinition)))
                        pts.AddRange(e.ExtentPoints.Select(p => p.TransformBy(BlockTransform)));
                return pts;
            }
        }
        /// <summary>
        /// ScaleFactors and Normal stay as they are, while AutoCAD folds a scaling transform into
        /// the reference's scale factors.
        /// </summary>
        public override void TransformBy(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            Position = Position.TransformBy(m);
            Rotation = new Vector2d(dir.X, dir.Y).Angle;
            foreach (var a in Attributes) a.TransformBy(m);
        }
        internal override IEnumerable<DBObject> Children => Attributes;
        internal override void RemoveChild(DBObject child) => Attributes.Remove((AttributeReference)child);
    }

    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }
    public enum HatchPatternType { UserDefined, PreDefined, CustomDefined }

    /// <summary>
    /// A hatch: its pattern and its boundary loops, each the outline of the curves given to
    /// AppendLoop, copied when appended; the area is the sum of the loops' areas.
    /// </summary>
    public class Hatch : Entity, IHasSavedData
    {
        private readonly List<List<Point3d>> loops = new List<List<Point3d>>();
        public HatchPatternType PatternType { get; set; }
        public string PatternName { get; set; } = "";
        public int NumberOfLoops => loops.Count;
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds) =>
            loops.Add(dbObjIds.SelectMany(id => ((Curve)id.Target).Path).ToList());
        public void SetHatchPattern(HatchPatternType patternType, string patternName) { PatternType = patternType; PatternName = patternName; }
        /// <summary>
        /// Empty here, while AutoCAD computes the pattern lines of the hatch.
        /// </summary>
        public void EvaluateHatch(bool underestimateNumberOfLines) { }
        /// <summary>
        /// Adds the absolute area of every loop, so an inner island loop adds to the total.
        /// AutoCAD's hatch area leaves islands out.
        /// </summary>
        public double Area => loops.Sum(l => Math.Abs(Polyline.SignedArea(l.Select(p => new Point2d(p.X, p.Y)).ToList())));
        internal override IEnumerable<Point3d> ExtentPoints => loops.SelectMany(l => l);
        public override void TransformBy(Matrix3d m) { foreach (var l in loops) for (int i = 0; i < l.Count; i++) l[i] = l[i].TransformBy(m); }
        void IHasSavedData.Save(JObject j) => j["loops"] = new JArray(loops.Select(l => new JArray(l.Select(p => new JArray(p.X, p.Y, p.Z)))));
        void IHasSavedData.Load(JObject j, List<Action<Database>> links)
        {
            foreach (var l in j["loops"] ?? new JArray()) loops.Add(l.Select(p => new Point3d((double)p[0], (double)p[1], (double)p[2])).ToList());
        }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public string Text => Contents;
        public double TextHeight { get; set; } = 0.2;
        public double Height { get; set; }
        public double Width { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        /// <summary>
        /// A rough estimate from text height and content length; AutoCAD measures the laid-out
        /// text.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints => new[] { Location, Location + new Vector3d(Math.Max(Width, TextHeight * Contents.Length * 0.8), -TextHeight, 0) };
        public override void TransformBy(Matrix3d m) => Location = Location.TransformBy(m);
    }

    public enum DxfCode
    {
        Invalid = -9999, Start = 0, Text = 1, BlockName = 2, AttributeTag = 2, LayerName = 8, XCoordinate = 10, Real = 40,
        Int16 = 70, Int32 = 90, Operator = -4, ExtendedDataRegAppName = 1001, ExtendedDataAsciiString = 1000,
        ExtendedDataHandle = 1005, ExtendedDataReal = 1040, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071,
        ExtendedDataXCoordinate = 1010, ExtendedDataControlString = 1002, Handle = 5, Color = 62, ExtendedDataDist = 1041,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values);
        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>The part of an xdata buffer that belongs to one registered application.</summary>
        internal ResultBuffer ForApplication(string app)
        {
            var result = new ResultBuffer();
            bool inside = false;
            foreach (var v in values)
            {
                if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName) inside = string.Equals(v.Value as string, app, StringComparison.OrdinalIgnoreCase);
                if (inside) result.Add(v);
            }
            return result.values.Count == 0 ? null : result;
        }
    }

    public class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        private readonly List<TypedValue> values;
        private int index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { this.values = values; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }
}
