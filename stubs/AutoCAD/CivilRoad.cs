// Stand-in for the Civil 3D road-design API: alignments made from polylines and feature lines,
// profiles (layout PVIs, or sampled from a surface), profile views (station/elevation <-> XY),
// feature lines, TIN surfaces (Delaunay triangles of their points) and point groups. All are
// model-space entities saved in the drawing; profiles are straight grades between their PVIs,
// with a symmetric parabola at an inner PVI that has a curve length.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Newtonsoft.Json.Linq;

namespace Autodesk.Civil
{
    public enum FeatureLinePointType { PIPoint, ElevationPoint, AllPoints }
}

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        public ObjectIdCollection GetSurfaceIds() => new ObjectIdCollection(Live<Surface>().Select(s => s.ObjectId).ToArray());
        public PointGroupCollection PointGroups => new PointGroupCollection(Database);
        internal ObjectId Append(Autodesk.AutoCAD.DatabaseServices.Entity entity, string layer)
        {
            entity.SetDatabaseDefaults(Database);
            if (!string.IsNullOrEmpty(layer)) entity.Layer = layer;
            var id = ModelSpace.AppendEntity(entity);
            Database.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(entity, true);
            return id;
        }
        internal T Named<T>(IEnumerable<ObjectId> styles, string name) where T : StyleBase =>
            styles.Select(id => (T)id.GetObject(OpenMode.ForRead)).FirstOrDefault(s => s.Name == name);
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    using Autodesk.Civil;

    internal static class Json
    {
        internal static JArray Points(IEnumerable<Point3d> pts) => new JArray(pts.Select(p => new JArray(p.X, p.Y, p.Z)));
        internal static IEnumerable<Point3d> Points(JToken t) => (t ?? new JArray()).Select(v => new Point3d((double)v[0], (double)v[1], v.Count() > 2 ? (double)v[2] : 0));
    }

    public partial class CogoPoint
    {
        public double MarkerRotation { get; set; }
        public double LabelRotation { get; set; }
        public ObjectId StyleId { get; set; }
        public ObjectId LabelStyleId { get; set; }
    }

    public enum StationTypes { Major, Minor, GeometryPoint, All, Equation }
    public enum ElevationRangeType { Automatic, UserSpecified }

    public class PolylineOptions
    {
        public ObjectId PlineId { get; set; }
        public bool AddCurvesBetweenTangents { get; set; }
        public bool EraseExistingEntities { get; set; }
    }

    public class Station
    {
        internal Station(double raw, StationTypes type) { RawStation = raw; StationType = type; }
        public double RawStation { get; }
        public StationTypes StationType { get; }
    }

    public partial class Alignment
    {
        public ObjectId StyleId { get; set; }
        /// <summary>Major station increment of the alignment's labels (the template's 100).</summary>
        public double StationIndexIncrement => 100;

        /// <summary>
        /// labelSetName is never used here, and neither Create overload passes siteName on, so no
        /// label set is applied and no site is involved. Civil 3D applies the named label set to
        /// the new alignment and places it in the named site.
        /// </summary>
        private static ObjectId New(CivilDocument document, string name, string layer, string styleName, string labelSetName, IEnumerable<Point2d> plan)
        {
            if (string.IsNullOrEmpty(name) || document.Live<Alignment>().Any(a => a.Name == name))
                throw new ArgumentException("An alignment named '" + name + "' already exists or the name is empty");
            var style = document.Named<AlignmentStyle>(document.Styles.AlignmentStyles, styleName)
                ?? throw new ArgumentException("No alignment style named " + styleName);
            var alignment = new Alignment { Name = name, StyleId = style.ObjectId };
            alignment.vertices.AddRange(plan);
            return document.Append(alignment, layer);
        }
        /// <summary>An empty alignment; its geometry comes from Entities.AddFixedLine/AddFixedCurve.</summary>
        public static ObjectId Create(CivilDocument document, string alignmentName, string siteName, string layerName, string styleName, string labelSetName) =>
            New(document, alignmentName, layerName, styleName, labelSetName, Enumerable.Empty<Point2d>());
        /// <summary>An alignment through the vertices of a polyline, which is erased if asked.</summary>
        public static ObjectId Create(CivilDocument document, PolylineOptions options, string alignmentName, string siteName, string layerName, string styleName, string labelSetName)
        {
            // AddCurvesBetweenTangents is ignored, so the alignment only joins the polyline's
            // vertices with straight segments. Civil 3D inserts curves between the tangents when
            // that option is set.
            var curve = (Curve)options.PlineId.GetObject(OpenMode.ForRead);
            var id = New(document, alignmentName, layerName, styleName, labelSetName, curve.Path.Select(p => new Point2d(p.X, p.Y)));
            if (options.EraseExistingEntities) curve.Erase();
            return id;
        }

        public ObjectIdCollection GetProfileIds() => new ObjectIdCollection(CivilDocument.GetCivilDocument(Database).Live<Profile>().Where(p => p.AlignmentId == ObjectId).Select(p => p.ObjectId).ToArray());
        public ObjectIdCollection GetProfileViewIds() => new ObjectIdCollection(CivilDocument.GetCivilDocument(Database).Live<ProfileView>().Where(p => p.AlignmentId == ObjectId).Select(p => p.ObjectId).ToArray());

        /// <summary>No station equations are kept, so Equation gives none.</summary>
        public Station[] GetStationSet(StationTypes type, double increment)
        {
            // A Minor request matches neither branch below and returns an empty array, whereas
            // Civil 3D returns the alignment's minor stations.
            var list = new List<Station>();
            if (type == StationTypes.GeometryPoint || type == StationTypes.All)
            {
                double s = StartingStation;
                for (int i = 0; i < vertices.Count; i++) { if (i > 0) s += vertices[i - 1].GetDistanceTo(vertices[i]); list.Add(new Station(s, StationTypes.GeometryPoint)); }
            }
            if ((type == StationTypes.Major || type == StationTypes.All) && increment > 0)
                for (double s = Math.Ceiling(StartingStation / increment) * increment; s <= EndingStation + 1e-9; s += increment) list.Add(new Station(s, StationTypes.Major));
            return list.OrderBy(s => s.RawStation).ToArray();
        }
        /// <summary>A new polyline through the alignment's vertices, in the current space.</summary>
        public ObjectId GetPolyline()
        {
            var pl = new Polyline();
            foreach (var v in vertices) pl.AddVertexAt(pl.NumberOfVertices, v, 0, 0, 0);
            pl.SetPropertiesFrom(this);
            var space = (BlockTableRecord)Database.CurrentSpaceId.GetObject(OpenMode.ForWrite);
            var id = space.AppendEntity(pl);
            Database.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(pl, true);
            return id;
        }
        internal void AddVertices(IEnumerable<Point2d> pts)
        {
            foreach (var p in pts)
                if (vertices.Count == 0 || vertices[vertices.Count - 1].GetDistanceTo(p) > 1e-9) vertices.Add(p);
        }
    }

    public partial class AlignmentEntityCollection
    {
        internal Alignment Owner;
        private void Rebuild()
        {
            items.Clear();
            var fresh = new AlignmentEntityCollection(Owner.Path.Select(p => new Point2d(p.X, p.Y)).ToList(), Owner.StartingStation);
            foreach (AlignmentEntity e in fresh) items.Add(e);
        }
        public AlignmentLine AddFixedLine(Point3d start, Point3d end)
        {
            Owner.AddVertices(new[] { new Point2d(start.X, start.Y), new Point2d(end.X, end.Y) });
            Rebuild();
            return (AlignmentLine)items[items.Count - 1];
        }
        /// <summary>The arc from start to end is kept as 16 chords (tangents are all the stand-in draws).</summary>
        public void AddFixedCurve(Point3d start, Point3d end, double radius, bool isClockwise)
        {
            var a = new Point2d(start.X, start.Y); var b = new Point2d(end.X, end.Y);
            double half = a.GetDistanceTo(b) / 2;
            radius = Math.Max(Math.Abs(radius), half);
            var mid = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            var chord = a.GetVectorTo(b) * (1 / (2 * half));
            var left = new Vector2d(-chord.Y, chord.X);
            // the centre lies to the right of the chord for a clockwise (minor) arc
            var centre = mid + left * (isClockwise ? -1 : 1) * Math.Sqrt(radius * radius - half * half);
            double a0 = Math.Atan2(a.Y - centre.Y, a.X - centre.X), a1 = Math.Atan2(b.Y - centre.Y, b.X - centre.X);
            double sweep = a1 - a0;
            if (isClockwise && sweep > 0) sweep -= 2 * Math.PI;
            if (!isClockwise && sweep < 0) sweep += 2 * Math.PI;
            var pts = Enumerable.Range(0, 17).Select(i => centre + new Vector2d(Math.Cos(a0 + sweep * i / 16), Math.Sin(a0 + sweep * i / 16)) * radius).ToList();
            pts[0] = a; pts[16] = b;
            Owner.AddVertices(pts);
            Rebuild();
        }
    }

    public enum ProfileType { EG, FG, File, CurbReturnProfile }

    public class ProfilePVI
    {
        internal ProfilePVI(double station, double elevation) { Station = station; Elevation = elevation; }
        public double Station { get; }
        public double Elevation { get; }
        /// <summary>The station without station equations (the stand-in has none).</summary>
        public double RawStation => Station;
        /// <summary>The length of the vertical curve at this PVI, 0 for none.</summary>
        internal double CurveLength;
        internal ProfilePVICollection Owner;
        /// <summary>The symmetric parabola at this PVI, null without one (the first and last PVIs have none).</summary>
        public ProfileEntity VerticalCurve => Owner.CurveAt(this);
    }

    public enum ProfileEntityType { None = 256, Tangent = 257, Circular = 258, ParabolaSymmetric = 259, ParabolaAsymmetric = 260 }

    /// <summary>One piece of a profile between two stations.</summary>
    public abstract class ProfileEntity
    {
        public abstract ProfileEntityType EntityType { get; }
        public double StartStation { get; internal set; }
        public double EndStation { get; internal set; }
        public double StartElevation { get; internal set; }
        public double EndElevation { get; internal set; }
        public double Length => EndStation - StartStation;
    }
    /// <summary>A straight grade between two PVIs.</summary>
    public class ProfileTangent : ProfileEntity
    {
        public override ProfileEntityType EntityType => ProfileEntityType.Tangent;
        public double Grade => Length == 0 ? 0 : (EndElevation - StartElevation) / Length;
    }
    /// <summary>The vertical curves' types (the stand-in makes symmetric parabolas only).</summary>
    public abstract class ProfileCurve : ProfileEntity
    {
        public double K { get; internal set; }
        public double HighLowPointStation { get; internal set; }
        public double HighLowPointElevation { get; internal set; }
        internal double GradeIn, GradeOut;
        internal double ElevationAt(double station)
        {
            double d = station - StartStation;
            return StartElevation + GradeIn * d + (GradeOut - GradeIn) / (2 * Length) * d * d;
        }
    }
    public class ProfileCircular : ProfileCurve { public override ProfileEntityType EntityType => ProfileEntityType.Circular; }
    public class ProfileParabolaSymmetric : ProfileCurve { public override ProfileEntityType EntityType => ProfileEntityType.ParabolaSymmetric; }
    public class ProfileParabolaAsymmetric : ProfileCurve { public override ProfileEntityType EntityType => ProfileEntityType.ParabolaAsymmetric; }
    public class ProfileEntityCollection : List<ProfileEntity>
    {
        internal ProfileEntityCollection(IEnumerable<ProfileEntity> items) : base(items) { }
    }

    /// <summary>The profile's PVIs, kept in station order.</summary>
    public class ProfilePVICollection : IEnumerable<ProfilePVI>
    {
        internal readonly List<ProfilePVI> Items = new List<ProfilePVI>();
        public int Count => Items.Count;
        public ProfilePVI this[int index] => Items[index];
        public ProfilePVI AddPVI(double station, double elevation)
        {
            if (Items.Any(p => Math.Abs(p.Station - station) < 1e-8)) throw new ArgumentException("A PVI already exists at station " + station);
            var pvi = new ProfilePVI(station, elevation) { Owner = this };
            Items.Add(pvi);
            Items.Sort((x, y) => x.Station.CompareTo(y.Station));
            return pvi;
        }
        public IEnumerator<ProfilePVI> GetEnumerator() => Items.ToList().GetEnumerator();
        /// <summary>The parabola at an inner PVI with a curve length, from the grades in and out.</summary>
        internal ProfileParabolaSymmetric CurveAt(ProfilePVI pvi)
        {
            int i = Items.IndexOf(pvi);
            if (pvi.CurveLength <= 0 || i <= 0 || i >= Items.Count - 1) return null;
            ProfilePVI a = Items[i - 1], b = Items[i + 1];
            double g1 = (pvi.Elevation - a.Elevation) / (pvi.Station - a.Station), g2 = (b.Elevation - pvi.Elevation) / (b.Station - pvi.Station), l = pvi.CurveLength;
            var c = new ProfileParabolaSymmetric { StartStation = pvi.Station - l / 2, EndStation = pvi.Station + l / 2, StartElevation = pvi.Elevation - g1 * l / 2, GradeIn = g1, GradeOut = g2 };
            c.EndElevation = c.ElevationAt(c.EndStation);
            c.K = g1 == g2 ? 0 : l / Math.Abs(100 * (g2 - g1));
            // where the grade is 0, else the nearer end
            c.HighLowPointStation = c.StartStation + (g1 == g2 ? 0 : Math.Max(0, Math.Min(l, -g1 * l / (g2 - g1))));
            c.HighLowPointElevation = c.ElevationAt(c.HighLowPointStation);
            return c;
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A profile of an alignment: straight grades between its PVIs, a parabola at a PVI with a curve length.</summary>
    public class Profile : Entity, IHasSavedData
    {
        public ObjectId AlignmentId { get; set; }
        public ObjectId StyleId { get; set; }
        public ProfileType ProfileType { get; set; }
        public ProfilePVICollection PVIs { get; } = new ProfilePVICollection();
        public double StartingStation => PVIs.Count == 0 ? 0 : PVIs[0].Station;
        public double EndingStation => PVIs.Count == 0 ? 0 : PVIs[PVIs.Count - 1].Station;
        public double Length => EndingStation - StartingStation;
        /// <summary>The tangents between consecutive PVIs and the vertical curves, in station order.</summary>
        public ProfileEntityCollection Entities
        {
            get
            {
                var list = new List<ProfileEntity>();
                var p = PVIs.Items;
                for (int i = 1; i < p.Count; i++)
                {
                    var c = (ProfileCurve)p[i].VerticalCurve;
                    var previous = list.LastOrDefault();
                    double s = previous?.EndStation ?? p[0].Station, z = previous?.EndElevation ?? p[0].Elevation;
                    list.Add(new ProfileTangent { StartStation = s, StartElevation = z, EndStation = c?.StartStation ?? p[i].Station, EndElevation = c?.StartElevation ?? p[i].Elevation });
                    if (c != null) list.Add(c);
                }
                return new ProfileEntityCollection(list);
            }
        }
        /// <summary>Drawn nowhere in plan: its path is (station, elevation) per PVI.</summary>
        internal override List<Point3d> Path => PVIs.Select(p => new Point3d(p.Station, p.Elevation, 0)).ToList();

        public double ElevationAt(double station)
        {
            var p = PVIs.Items;
            if (p.Count == 0 || station < p[0].Station - 1e-6 || station > p[p.Count - 1].Station + 1e-6)
                throw new ArgumentException("Station " + station + " is outside profile " + Name);
            var curve = p.Select(v => (ProfileCurve)v.VerticalCurve).FirstOrDefault(c => c != null && station > c.StartStation && station < c.EndStation);
            if (curve != null) return curve.ElevationAt(station);
            for (int i = 0; i + 1 < p.Count; i++)
                if (station <= p[i + 1].Station)
                    return p[i].Elevation + (p[i + 1].Elevation - p[i].Elevation) * Math.Max(0, station - p[i].Station) / (p[i + 1].Station - p[i].Station);
            return p[p.Count - 1].Elevation;
        }

        private static Profile New(string name, CivilDocument document, string alignmentName, string layer, string styleName, ProfileType type, out Alignment alignment)
        {
            alignment = document.Live<Alignment>().FirstOrDefault(a => a.Name == alignmentName) ?? throw new ArgumentException("No alignment named " + alignmentName);
            var alignmentId = alignment.ObjectId;
            if (string.IsNullOrEmpty(name) || document.Live<Profile>().Any(p => p.AlignmentId == alignmentId && p.Name == name))
                throw new ArgumentException("A profile named '" + name + "' already exists or the name is empty");
            var style = document.Named<ProfileStyle>(document.Styles.ProfileStyles, styleName) ?? throw new ArgumentException("No profile style named " + styleName);
            return new Profile { Name = name, AlignmentId = alignmentId, StyleId = style.ObjectId, ProfileType = type };
        }
        /// <summary>An empty layout (FG) profile; its PVIs are added afterwards.</summary>
        public static ObjectId CreateByLayout(string profileName, CivilDocument document, string alignmentName, string layerName, string styleName, string labelSetName)
        {
            // labelSetName is ignored, so the layout profile gets no labels, unlike Civil 3D,
            // which applies the named profile label set.
            var profile = New(profileName, document, alignmentName, layerName, styleName, ProfileType.FG, out _);
            return document.Append(profile, layerName);
        }
        /// <summary>
        /// An existing-ground profile: a PVI wherever the alignment meets a vertex or a triangle
        /// edge of the surface, with the surface's elevation there; none off the surface.
        /// </summary>
        public static ObjectId CreateFromSurface(string profileName, CivilDocument document, string alignmentName, string surfaceName, string layerName, string styleName, string labelSetName)
        {
            var profile = New(profileName, document, alignmentName, layerName, styleName, ProfileType.EG, out var alignment);
            var surface = document.Live<Surface>().FirstOrDefault(s => s.Name == surfaceName) ?? throw new ArgumentException("No surface named " + surfaceName);
            var path = alignment.Path;
            var stations = new SortedSet<double>();
            double along = alignment.StartingStation;
            for (int i = 0; i + 1 < path.Count; i++)
            {
                var a = path[i]; var b = path[i + 1]; double len = a.DistanceTo(b);
                stations.Add(along); stations.Add(along + len);
                foreach (var t in surface.Crossings(a, b)) stations.Add(along + t * len);
                along += len;
            }
            foreach (var s in stations)
            {
                double x = 0, y = 0;
                alignment.PointLocation(s, 0, ref x, ref y);
                if (surface.TryElevation(x, y, out double z) && (profile.PVIs.Count == 0 || s - profile.EndingStation > 1e-6)) profile.PVIs.AddPVI(s, z);
            }
            return document.Append(profile, layerName);
        }

        void IHasSavedData.Save(JObject j) => j["pvis"] = new JArray(PVIs.Select(p => p.CurveLength > 0 ? new JArray(p.Station, p.Elevation, p.CurveLength) : new JArray(p.Station, p.Elevation)));
        void IHasSavedData.Load(JObject j, List<Action<Database>> links) { foreach (var v in j["pvis"] ?? new JArray()) PVIs.AddPVI((double)v[0], (double)v[1]).CurveLength = v.Count() > 2 ? (double)v[2] : 0; }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    /// <summary>The bands under a profile view: only the band set it was given is kept.</summary>
    public class ProfileViewBandSet
    {
        private readonly ProfileView view;
        internal ProfileViewBandSet(ProfileView view) { this.view = view; }
        public void ImportBandSetStyle(ObjectId bandSetStyleId) => view.BandSetStyleId = bandSetStyleId;
    }

    /// <summary>
    /// A profile view: a graph with its lower left corner (StationStart, ElevationMin) at Location,
    /// one drawing unit per station unit across and VerticalExaggeration units per elevation unit up.
    /// </summary>
    public partial class ProfileView : Entity, IHasSavedData
    {
        private double elevationMin, elevationMax = 10;
        public ObjectId AlignmentId { get; set; }
        public ObjectId StyleId { get; set; }
        public ObjectId BandSetStyleId { get; set; }
        public Point3d Location { get; set; }
        public double StationStart { get; set; }
        public double StationEnd { get; set; }
        public ElevationRangeType ElevationRangeMode { get; set; }
        /// <summary>Kept only while the range is user specified (the automatic range stays otherwise).</summary>
        [NotSaved]
        public double ElevationMin { get => elevationMin; set { if (ElevationRangeMode == ElevationRangeType.UserSpecified) elevationMin = value; } }
        [NotSaved]
        public double ElevationMax { get => elevationMax; set { if (ElevationRangeMode == ElevationRangeType.UserSpecified) elevationMax = value; } }
        public double VerticalExaggeration { get; set; } = 10;
        [NotSaved]
        public string StyleName
        {
            get => StyleId.IsNull ? "" : ((ProfileViewStyle)StyleId.GetObject(OpenMode.ForRead)).Name;
            set => StyleId = CivilDocument.GetCivilDocument(Database).Named<ProfileViewStyle>(CivilDocument.GetCivilDocument(Database).Styles.ProfileViewStyles, value)?.ObjectId
                ?? throw new ArgumentException("No profile view style named " + value);
        }
        public ProfileViewBandSet Bands => new ProfileViewBandSet(this);
        internal override List<Point3d> Path
        {
            get
            {
                double w = StationEnd - StationStart, h = (ElevationMax - ElevationMin) * VerticalExaggeration;
                return new List<Point3d> { Location, Location + new Vector3d(w, 0, 0), Location + new Vector3d(w, h, 0), Location + new Vector3d(0, h, 0), Location };
            }
        }
        public override void TransformBy(Matrix3d m) => Location = Location.TransformBy(m);

        /// <summary>A view of the whole alignment, its elevations spanning those of the alignment's profiles.</summary>
        public static ObjectId Create(ObjectId alignmentId, Point3d insertionPoint)
        {
            var alignment = (Alignment)alignmentId.GetObject(OpenMode.ForRead);
            var document = CivilDocument.GetCivilDocument(alignment.Database);
            var elevations = alignment.GetProfileIds().Select(id => (Profile)id.GetObject(OpenMode.ForRead)).SelectMany(p => p.PVIs.Select(v => v.Elevation)).ToList();
            var view = new ProfileView
            {
                Name = alignment.Name + " PV",
                AlignmentId = alignmentId,
                StyleId = document.Styles.ProfileViewStyles[0],
                Location = insertionPoint,
                StationStart = alignment.StartingStation,
                StationEnd = alignment.EndingStation,
                elevationMin = elevations.Count == 0 ? 0 : Math.Floor(elevations.Min()),
                elevationMax = elevations.Count == 0 ? 10 : Math.Ceiling(elevations.Max()),
            };
            return document.Append(view, alignment.Layer);
        }
        public bool FindXYAtStationAndElevation(double station, double elevation, ref double x, ref double y)
        {
            x = Location.X + (station - StationStart);
            y = Location.Y + (elevation - ElevationMin) * VerticalExaggeration;
            return true;
        }
        public bool FindStationAndElevationAtXY(double x, double y, ref double station, ref double elevation)
        {
            station = StationStart + (x - Location.X);
            elevation = ElevationMin + (y - Location.Y) / VerticalExaggeration;
            return true;
        }
        void IHasSavedData.Save(JObject j) { j["ElevationMin"] = elevationMin; j["ElevationMax"] = elevationMax; }
        void IHasSavedData.Load(JObject j, List<Action<Database>> links)
        {
            if (j["ElevationMin"] != null) elevationMin = (double)j["ElevationMin"];
            if (j["ElevationMax"] != null) elevationMax = (double)j["ElevationMax"];
        }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    /// <summary>A feature line: PI points and elevation points along one 3D path.</summary>
    public class FeatureLine : Entity, IHasSavedData
    {
        private readonly List<Point3d> piPoints = new List<Point3d>();
        private readonly List<Point3d> elevationPoints = new List<Point3d>();
        public ObjectId StyleId { get; set; }
        internal override List<Point3d> Path => piPoints.ToList();
        public double Length2D => piPoints.Zip(piPoints.Skip(1), (a, b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y))).Sum();

        /// <summary>A feature line whose PI points are the vertices of the given curve, on its layer.</summary>
        public static ObjectId Create(string featureLineName, ObjectId entityId)
        {
            var curve = (Curve)entityId.GetObject(OpenMode.ForRead);
            var document = CivilDocument.GetCivilDocument(curve.Database);
            var line = new FeatureLine { Name = featureLineName, StyleId = document.Styles.FeatureLineStyles[0] };
            foreach (var p in curve.Path)
                if (line.piPoints.Count == 0 || line.piPoints[line.piPoints.Count - 1].DistanceTo(p) > 1e-9) line.piPoints.Add(p);
            return document.Append(line, curve.Layer);
        }
        /// <summary>The points of a kind in order along the line (AllPoints: both kinds).</summary>
        public Point3dCollection GetPoints(FeatureLinePointType type)
        {
            var pts = type == FeatureLinePointType.PIPoint ? piPoints
                : type == FeatureLinePointType.ElevationPoint ? elevationPoints
                : piPoints.Concat(elevationPoints).OrderBy(p => GetDistAtPoint(Closest(p))).ToList();
            var result = new Point3dCollection();
            result.AddRange(pts);
            return result;
        }
        private Point3d Closest(Point3d p) => GetClosestPointTo(p, Vector3d.ZAxis, false);
        /// <summary>Every segment is straight here.</summary>
        public double GetCurveRadius(int index) => 0;
        public override void TransformBy(Matrix3d m)
        {
            for (int i = 0; i < piPoints.Count; i++) piPoints[i] = piPoints[i].TransformBy(m);
            for (int i = 0; i < elevationPoints.Count; i++) elevationPoints[i] = elevationPoints[i].TransformBy(m);
        }
        void IHasSavedData.Save(JObject j) { j["points"] = Json.Points(piPoints); j["elevationPoints"] = Json.Points(elevationPoints); }
        void IHasSavedData.Load(JObject j, List<Action<Database>> links) { piPoints.AddRange(Json.Points(j["points"])); elevationPoints.AddRange(Json.Points(j["elevationPoints"])); }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    /// <summary>A station/offset label of an alignment at a plan point.</summary>
    public class StationOffsetLabel : Entity
    {
        public ObjectId FeatureId { get; set; }
        public ObjectId StyleId { get; set; }
        public ObjectId MarkerStyleId { get; set; }
        public Point2d Location { get; set; }
        public bool AnchorAtXY { get; set; } = true;
        internal override List<Point3d> Path => new List<Point3d> { new Point3d(Location.X, Location.Y, 0) };

        /// <summary>As the host, it takes only a station offset label style: a label set style is refused.</summary>
        public static ObjectId Create(ObjectId alignmentId, ObjectId labelStyleId, ObjectId markerStyleId, Point2d location)
        {
            var alignment = (Alignment)alignmentId.GetObject(OpenMode.ForRead);
            var style = labelStyleId.IsNull ? null : labelStyleId.GetObject(OpenMode.ForRead);
            if (!(style is LabelStyle)) throw new ArgumentException("labelStyleId is not an alignment station offset label style");
            var document = CivilDocument.GetCivilDocument(alignment.Database);
            return document.Append(new StationOffsetLabel { FeatureId = alignmentId, StyleId = labelStyleId, MarkerStyleId = markerStyleId, Location = location }, alignment.Layer);
        }
    }

    public class GeneralSurfaceProperties
    {
        public double MinimumElevation { get; internal set; }
        public double MaximumElevation { get; internal set; }
    }

    /// <summary>Volumes between a volume surface's two surfaces: Fill where the comparison lies above the base.</summary>
    public class VolumeSurfaceProperties
    {
        public double Cut { get; internal set; }
        public double Fill { get; internal set; }
        public double Net => Fill - Cut;
    }

    public abstract partial class Surface : Entity
    {
        public ObjectId StyleId { get; set; }
        [NotSaved]
        public string StyleName
        {
            get => StyleId.IsNull ? "" : ((SurfaceStyle)StyleId.GetObject(OpenMode.ForRead)).Name;
            set => StyleId = CivilDocument.GetCivilDocument(Database).Named<SurfaceStyle>(CivilDocument.GetCivilDocument(Database).Styles.SurfaceStyles, value)?.ObjectId
                ?? throw new ArgumentException("No surface style named " + value);
        }
        public GeneralSurfaceProperties GetGeneralProperties() => new GeneralSurfaceProperties { MinimumElevation = Path.Count == 0 ? 0 : Path.Min(p => p.Z), MaximumElevation = Path.Count == 0 ? 0 : Path.Max(p => p.Z) };
        /// <summary>Nothing is cached between queries except a TIN's triangles, which its Rebuild refreshes.</summary>
        public virtual void Rebuild() { }
        internal abstract bool TryElevation(double x, double y, out double elevation);
        /// <summary>Where the plan segment a-b crosses the surface's triangle edges, as fractions of it.</summary>
        internal abstract IEnumerable<double> Crossings(Point3d a, Point3d b);
        public double FindElevationAtXY(double x, double y) =>
            TryElevation(x, y, out double z) ? z : throw new PointNotOnEntityException("The point is outside surface " + Name);
    }

    /// <summary>A TIN surface: the Delaunay triangulation of its points, elevations interpolated in each triangle.</summary>
    public partial class TinSurface : Surface, IHasSavedData
    {
        private readonly List<Point3d> points = new List<Point3d>();
        private readonly List<Point3d> breaklinePoints = new List<Point3d>();
        private List<Point3d[]> triangles;
        internal override List<Point3d> Path => points.Concat(breaklinePoints).ToList();
        internal List<Point3d[]> Triangles => triangles ?? (triangles = Path.Count < 3 ? new List<Point3d[]>() : Triangulate(Path));
        public Extents3d? Bounds => Path.Count == 0 ? (Extents3d?)null : Extents3d.Of(Path);
        public SurfaceDefinitionBreaklines BreaklinesDefinition => new SurfaceDefinitionBreaklines(this);
        internal readonly List<ObjectId> Breaklines = new List<ObjectId>();

        /// <summary>An empty TIN surface in model space, with the first surface style.</summary>
        public static ObjectId Create(Database database, string surfaceName)
        {
            var document = CivilDocument.GetCivilDocument(database);
            return document.Append(new TinSurface { Name = surfaceName, StyleId = document.Styles.SurfaceStyles[0] }, null);
        }
        /// <summary>Takes the breaklines' vertices as they are now (another surface gives none).</summary>
        public override void Rebuild()
        {
            breaklinePoints.Clear();
            foreach (var id in Breaklines)
                if (!id.IsErased && id.GetObject(OpenMode.ForRead) is Curve c && !(c is Surface)) breaklinePoints.AddRange(c.Path);
            triangles = null;
        }

        private static List<Point3d[]> Triangulate(List<Point3d> pts)
        {
            var byXY = new Dictionary<(double, double), double>();
            foreach (var p in pts) byXY[(p.X, p.Y)] = p.Z;
            var builder = new NetTopologySuite.Triangulate.DelaunayTriangulationBuilder();
            builder.SetSites(byXY.Keys.Select(k => new NetTopologySuite.Geometries.Coordinate(k.Item1, k.Item2)).ToArray());
            var result = new List<Point3d[]>();
            var tris = builder.GetTriangles(new NetTopologySuite.Geometries.GeometryFactory());
            for (int i = 0; i < tris.NumGeometries; i++)
                result.Add(tris.GetGeometryN(i).Coordinates.Take(3).Select(c => new Point3d(c.X, c.Y, byXY[(c.X, c.Y)])).ToArray());
            return result;
        }
        internal override bool TryElevation(double x, double y, out double elevation)
        {
            foreach (var t in Triangles)
            {
                double d = (t[1].Y - t[2].Y) * (t[0].X - t[2].X) + (t[2].X - t[1].X) * (t[0].Y - t[2].Y);
                if (Math.Abs(d) < 1e-12) continue;
                double l0 = ((t[1].Y - t[2].Y) * (x - t[2].X) + (t[2].X - t[1].X) * (y - t[2].Y)) / d;
                double l1 = ((t[2].Y - t[0].Y) * (x - t[2].X) + (t[0].X - t[2].X) * (y - t[2].Y)) / d;
                double l2 = 1 - l0 - l1;
                if (l0 < -1e-9 || l1 < -1e-9 || l2 < -1e-9) continue;
                elevation = l0 * t[0].Z + l1 * t[1].Z + l2 * t[2].Z;
                return true;
            }
            elevation = 0;
            return false;
        }
        internal override IEnumerable<double> Crossings(Point3d a, Point3d b)
        {
            foreach (var t in Triangles)
                for (int k = 0; k < 3; k++)
                {
                    var p = t[k]; var q = t[(k + 1) % 3];
                    double rx = b.X - a.X, ry = b.Y - a.Y, sx = q.X - p.X, sy = q.Y - p.Y;
                    double den = rx * sy - ry * sx;
                    if (Math.Abs(den) < 1e-12) continue;
                    double u = ((p.X - a.X) * sy - (p.Y - a.Y) * sx) / den, v = ((p.X - a.X) * ry - (p.Y - a.Y) * rx) / den;
                    if (u >= 0 && u <= 1 && v >= 0 && v <= 1) yield return u;
                }
        }
        public override void TransformBy(Matrix3d m) { for (int i = 0; i < points.Count; i++) points[i] = points[i].TransformBy(m); triangles = null; }
        void IHasSavedData.Save(JObject j) => j["points"] = Json.Points(points);
        void IHasSavedData.Load(JObject j, List<Action<Database>> links) => points.AddRange(Json.Points(j["points"]));
        void IHasSavedData.AddChild(DBObject child) { }
    }

    public class SurfaceDefinitionBreaklines
    {
        private readonly TinSurface surface;
        internal SurfaceDefinitionBreaklines(TinSurface surface) { this.surface = surface; }
        public void AddStandardBreaklines(ObjectIdCollection entities, double maximumDistance, double weedingDistance, double weedingAngle, double maximumMidOrdinateDistance)
        {
            surface.Breaklines.AddRange(entities.Cast<ObjectId>());
            surface.Rebuild();
        }
        /// <summary>A breakline given by its vertices: they join the surface's data (inside any data clip boundary).</summary>
        public void AddStandardBreaklines(Point3dCollection points, double maximumDistance, double weedingDistance, double weedingAngle, double maximumMidOrdinateDistance) =>
            surface.AddData(points);
    }

    /// <summary>
    /// A TIN volume surface: the difference between a comparison and a base TIN, both read live.
    /// Bounded volumes are exact: each base triangle is cut by each comparison triangle and by the
    /// (convex) boundary, and the linear difference is integrated over each piece.
    /// </summary>
    public class TinVolumeSurface : Surface
    {
        public ObjectId BaseSurfaceId { get; set; }
        public ObjectId ComparisonSurfaceId { get; set; }
        internal override List<Point3d> Path => new List<Point3d>();

        public static ObjectId Create(string surfaceName, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId)
        {
            var document = CivilDocument.GetCivilDocument(baseSurfaceId.Database);
            return document.Append(new TinVolumeSurface { Name = surfaceName, StyleId = document.Styles.SurfaceStyles[0], BaseSurfaceId = baseSurfaceId, ComparisonSurfaceId = comparisonSurfaceId }, null);
        }
        private TinSurface Base => (TinSurface)BaseSurfaceId.GetObject(OpenMode.ForRead);
        private TinSurface Comparison => (TinSurface)ComparisonSurfaceId.GetObject(OpenMode.ForRead);
        internal override bool TryElevation(double x, double y, out double elevation)
        {
            elevation = 0;
            if (!Base.TryElevation(x, y, out double b) || !Comparison.TryElevation(x, y, out double c)) return false;
            elevation = c - b;
            return true;
        }
        internal override IEnumerable<double> Crossings(Point3d a, Point3d b) => Enumerable.Empty<double>();

        public VolumeSurfaceProperties GetBoundedVolumes(Point3dCollection polygon)
        {
            var boundary = polygon.Cast<Point3d>().Select(p => new Point2d(p.X, p.Y)).ToList();
            if (boundary.Count > 1 && boundary[0].GetDistanceTo(boundary[boundary.Count - 1]) < 1e-9) boundary.RemoveAt(boundary.Count - 1);
            boundary = Ccw(boundary);
            double cut = 0, fill = 0;
            foreach (var bt in Base.Triangles)
                foreach (var ct in Comparison.Triangles)
                {
                    var piece = Clip(Clip(Ccw(bt.Select(p => new Point2d(p.X, p.Y)).ToList()), ct), boundary);
                    if (piece.Count < 3) continue;
                    Func<Point2d, double> d = p => PlaneZ(ct, p) - PlaneZ(bt, p);
                    fill += Integral(ClipBy(piece, d), d);
                    cut -= Integral(ClipBy(piece, p => -d(p)), d);
                }
            return new VolumeSurfaceProperties { Cut = cut, Fill = fill };
        }

        private static double PlaneZ(Point3d[] t, Point2d p)
        {
            double det = (t[1].Y - t[2].Y) * (t[0].X - t[2].X) + (t[2].X - t[1].X) * (t[0].Y - t[2].Y);
            double l0 = ((t[1].Y - t[2].Y) * (p.X - t[2].X) + (t[2].X - t[1].X) * (p.Y - t[2].Y)) / det;
            double l1 = ((t[2].Y - t[0].Y) * (p.X - t[2].X) + (t[0].X - t[2].X) * (p.Y - t[2].Y)) / det;
            return l0 * t[0].Z + l1 * t[1].Z + (1 - l0 - l1) * t[2].Z;
        }
        private static double Area(List<Point2d> p) => Polyline.SignedArea(p);
        private static List<Point2d> Ccw(List<Point2d> p) { if (Area(p) < 0) p.Reverse(); return p; }
        private static List<Point2d> Clip(List<Point2d> poly, Point3d[] t) => Clip(poly, Ccw(t.Select(p => new Point2d(p.X, p.Y)).ToList()));
        /// <summary>The part of poly inside the convex counter-clockwise polygon clip.</summary>
        private static List<Point2d> Clip(List<Point2d> poly, List<Point2d> clip)
        {
            for (int i = 0; i < clip.Count && poly.Count > 0; i++)
            {
                Point2d a = clip[i], b = clip[(i + 1) % clip.Count];
                poly = ClipBy(poly, p => (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X));
            }
            return poly;
        }
        /// <summary>The part of poly where the linear function f is not negative.</summary>
        private static List<Point2d> ClipBy(List<Point2d> poly, Func<Point2d, double> f)
        {
            var result = new List<Point2d>();
            for (int i = 0; i < poly.Count; i++)
            {
                Point2d p = poly[i], q = poly[(i + 1) % poly.Count];
                double fp = f(p), fq = f(q);
                if (fp >= 0) result.Add(p);
                if (fp >= 0 != fq >= 0) { double t = fp / (fp - fq); result.Add(new Point2d(p.X + (q.X - p.X) * t, p.Y + (q.Y - p.Y) * t)); }
            }
            return result;
        }
        /// <summary>A linear function over a polygon: its area times the value at its centroid.</summary>
        private static double Integral(List<Point2d> p, Func<Point2d, double> f)
        {
            if (p.Count < 3) return 0;
            double a = Area(p);
            if (Math.Abs(a) < 1e-12) return 0;
            double cx = 0, cy = 0;
            for (int i = 0; i < p.Count; i++)
            {
                var u = p[i]; var v = p[(i + 1) % p.Count]; double k = u.X * v.Y - v.X * u.Y;
                cx += (u.X + v.X) * k; cy += (u.Y + v.Y) * k;
            }
            return a * f(new Point2d(cx / (6 * a), cy / (6 * a)));
        }
    }

    /// <summary>A named point group.</summary>
    public class PointGroup : DBObject
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        /// <summary>The group's query: the point numbers it includes, as "1-3,7" ("*" for all).</summary>
        public string IncludeNumbers { get; set; } = "";
        public uint[] GetPointNumbers() =>
            CivilDocument.GetCivilDocument(Database).Live<CogoPoint>().Select(p => p.PointNumber)
                .Where(n => IncludeNumbers.Split(',').Select(r => r.Trim().Split('-')).Any(r => r[0] == "*" ||
                    (uint.TryParse(r[0], out var lo) && n >= lo && n <= (r.Length > 1 && uint.TryParse(r[1], out var hi) ? hi : lo))))
                .OrderBy(n => n).ToArray();
    }

    /// <summary>The drawing's point groups, kept under the named objects dictionary entry "AECC_POINT_GROUPS".</summary>
    public class PointGroupCollection : IEnumerable<ObjectId>
    {
        private readonly Database db;
        internal PointGroupCollection(Database db) { this.db = db; }
        public IEnumerator<ObjectId> GetEnumerator()
        {
            var root = (DBDictionary)db.NamedObjectsDictionaryId.GetObject(OpenMode.ForRead);
            var ids = root.Contains("AECC_POINT_GROUPS") ? ((DBDictionary)root.GetAt("AECC_POINT_GROUPS").GetObject(OpenMode.ForRead)).Select(e => e.Value).ToList() : new List<ObjectId>();
            return ids.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
