// Stand-in for the Civil 3D API: a Civil document per drawing, COGO points and alignments, held
// in model space like other entities and saved in the drawing file. Alignments are chains of
// straight tangents; stations and offsets are measured along them in plan.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Newtonsoft.Json.Linq;
using AcEntity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace Autodesk.Civil
{
    /// <summary>Thrown when a station or a point lies beyond the ends of an alignment.</summary>
    public class PointNotOnEntityException : ArgumentException
    {
        public PointNotOnEntityException(string message) : base(message) { }
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument =>
            CivilDocument.GetCivilDocument(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database ?? HostApplicationServices.WorkingDatabase);
    }

    /// <summary>The Civil side of one drawing: its COGO points and alignments live in model space.</summary>
    public partial class CivilDocument
    {
        private static readonly ConditionalWeakTable<Database, CivilDocument> documents = new ConditionalWeakTable<Database, CivilDocument>();
        internal readonly Database Database;
        private CivilDocument(Database db) { Database = db; CogoPoints = new Autodesk.Civil.DatabaseServices.CogoPointCollection(this); }
        public static CivilDocument GetCivilDocument(Database db) => db == null ? null : documents.GetValue(db, d => new CivilDocument(d));
        public Autodesk.Civil.DatabaseServices.CogoPointCollection CogoPoints { get; }
        internal BlockTableRecord ModelSpace => (BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(Database).GetObject(OpenMode.ForRead);
        internal IEnumerable<T> Live<T>() where T : AcEntity => ModelSpace.Entities.OfType<T>().Where(e => !e.IsErased);
        public ObjectIdCollection GetAlignmentIds() =>
            new ObjectIdCollection(Live<Autodesk.Civil.DatabaseServices.Alignment>().Select(a => a.ObjectId).ToArray());
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>Civil entities are curves of the host (as in the real class tree).</summary>
    public abstract class Entity : Curve
    {
        public string Name { get; set; }
        public string Description { get; set; } = "";
        [NotSaved]
        public override bool Closed { get => false; set { } }
    }

    public abstract class Feature : Entity { }

    /// <summary>The drawing's COGO points: those in model space, in the order they were added.</summary>
    public class CogoPointCollection : IEnumerable<ObjectId>
    {
        private readonly CivilDocument document;
        internal CogoPointCollection(CivilDocument document) { this.document = document; }
        private IEnumerable<CogoPoint> Points => document.Live<CogoPoint>();
        public int Count => Points.Count();
        /// <summary>Numbers the point one past the highest number in use; joins the open transaction, if any.</summary>
        public ObjectId Add(Point3d location, string description, bool useNextPointNumSetting)
        {
            uint next = Points.Select(p => p.PointNumber).DefaultIfEmpty(0u).Max() + 1;
            var point = new CogoPoint { Easting = location.X, Northing = location.Y, Elevation = location.Z, RawDescription = description ?? "", PointNumber = next };
            point.SetDatabaseDefaults(document.Database);
            var id = document.ModelSpace.AppendEntity(point);
            document.Database.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(point, true);
            return id;
        }
        public IEnumerator<ObjectId> GetEnumerator() => Points.Select(p => p.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A COGO point: number, name, description and a 3D location (no grid scale: grid = local).</summary>
    public partial class CogoPoint : Entity, IHasSavedData
    {
        public uint PointNumber { get; set; }
        public string PointName { get; set; } = "";
        public string RawDescription { get; set; } = "";
        /// <summary>No description keys here, so the full description is the raw one.</summary>
        public string FullDescription => RawDescription;
        public double Easting { get; set; }
        public double Northing { get; set; }
        public double Elevation { get; set; }
        public double GridEasting => Easting;
        public double GridNorthing => Northing;
        public Point3d Location => new Point3d(Easting, Northing, Elevation);
        internal override List<Point3d> Path => new List<Point3d> { Location };
        public override void TransformBy(Matrix3d m)
        {
            var p = Location.TransformBy(m);
            Easting = p.X; Northing = p.Y; Elevation = p.Z;
        }
        void IHasSavedData.Save(JObject j) => j["PointNumber"] = PointNumber;
        void IHasSavedData.Load(JObject j, List<Action<Database>> links) { if (j["PointNumber"] != null) PointNumber = (uint)j["PointNumber"]; }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    /// <summary>
    /// A horizontal alignment made of straight tangents through its vertices (in plan, Z = 0).
    /// Station = StartingStation + distance along; offset is positive to the right.
    /// </summary>
    public partial class Alignment : Feature, IHasSavedData
    {
        private readonly List<Point2d> vertices = new List<Point2d>();
        private AlignmentEntityCollection entities;
        public double StartingStation { get; private set; }
        public double EndingStation => StartingStation + Length;
        public double Length => PathLength;
        internal override List<Point3d> Path => vertices.Select(v => new Point3d(v.X, v.Y, 0)).ToList();
        /// <summary>A point is on the alignment when it is on it in plan, whatever its elevation.</summary>
        public override double GetParameterAtPoint(Point3d point) => base.GetParameterAtPoint(new Point3d(point.X, point.Y, 0));
        public AlignmentEntityCollection Entities => entities ?? (entities = new AlignmentEntityCollection(vertices, StartingStation) { Owner = this });

        public void StationOffset(double easting, double northing, ref double station, ref double offset) =>
            StationOffset(easting, northing, 1e-6, ref station, ref offset);
        public void StationOffset(double easting, double northing, double tolerance, ref double station, ref double offset)
        {
            var p = new Point2d(easting, northing);
            double best = double.MaxValue, along = 0, beyond = 0;
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                var a = vertices[i]; var seg = a.GetVectorTo(vertices[i + 1]); double len = seg.Length;
                if (len == 0) continue;
                var dir = seg.GetNormal();
                var v = a.GetVectorTo(p);
                double t = v.DotProduct(dir), tc = Math.Max(0, Math.Min(len, t));
                double d = (a + dir * tc).GetDistanceTo(p);
                if (d < best - 1e-12)
                {
                    best = d;
                    station = StartingStation + along + tc;
                    offset = dir.X * v.Y - dir.Y * v.X > 0 ? -d : d;
                    beyond = i == 0 && t < 0 ? -t : i + 2 == vertices.Count && t > len ? t - len : 0;
                }
                along += len;
            }
            if (best == double.MaxValue || beyond > tolerance) throw new PointNotOnEntityException("The point is beyond the ends of alignment " + Name);
        }

        public void PointLocation(double station, double offset, ref double easting, ref double northing) =>
            PointLocation(station, offset, 1e-6, ref easting, ref northing);
        public void PointLocation(double station, double offset, double tolerance, ref double easting, ref double northing)
        {
            double dist = station - StartingStation;
            if (dist < -tolerance || dist > Length + tolerance) throw new PointNotOnEntityException("Station " + station + " is beyond the ends of alignment " + Name);
            dist = Math.Max(0, Math.Min(Length, dist));
            double along = 0;
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                double len = vertices[i].GetDistanceTo(vertices[i + 1]);
                if (len == 0) continue;
                if (along + len >= dist || i + 2 == vertices.Count)
                {
                    var dir = vertices[i].GetVectorTo(vertices[i + 1]).GetNormal();
                    var p = vertices[i] + dir * (dist - along) + new Vector2d(dir.Y, -dir.X) * offset;
                    easting = p.X; northing = p.Y;
                    return;
                }
                along += len;
            }
            easting = vertices[0].X; northing = vertices[0].Y;
        }

        public override void TransformBy(Matrix3d m)
        {
            for (int i = 0; i < vertices.Count; i++) { var p = new Point3d(vertices[i].X, vertices[i].Y, 0).TransformBy(m); vertices[i] = new Point2d(p.X, p.Y); }
            entities = null;
        }
        void IHasSavedData.Save(JObject j)
        {
            j["StartingStation"] = StartingStation;
            j["vertices"] = new JArray(vertices.Select(v => new JArray(v.X, v.Y)));
        }
        void IHasSavedData.Load(JObject j, List<Action<Database>> links)
        {
            if (j["StartingStation"] != null) StartingStation = (double)j["StartingStation"];
            foreach (var v in j["vertices"] ?? new JArray()) vertices.Add(new Point2d((double)v[0], (double)v[1]));
        }
        void IHasSavedData.AddChild(DBObject child) { }
    }

    /// <summary>The alignment's tangents, one entity (with one sub-entity) per straight piece.</summary>
    public partial class AlignmentEntityCollection : IEnumerable
    {
        private readonly List<AlignmentEntity> items = new List<AlignmentEntity>();
        internal AlignmentEntityCollection(List<Point2d> vertices, double startingStation)
        {
            double station = startingStation;
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                var line = new AlignmentLine(items.Count + 1, station, vertices[i], vertices[i + 1]);
                items.Add(line);
                station = line.EndStation;
            }
        }
        public AlignmentEntity EntityAtId(int id) => items.First(e => e.EntityId == id);
        public int LastEntity => items.Count == 0 ? 0 : items[items.Count - 1].EntityId;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class AlignmentEntity
    {
        internal readonly List<AlignmentSubEntity> SubEntities = new List<AlignmentSubEntity>();
        public int EntityId { get; internal set; }
        public int SubEntityCount => SubEntities.Count;
        public AlignmentSubEntity this[int index] => SubEntities[index];
    }

    public class AlignmentLine : AlignmentEntity
    {
        internal AlignmentLine(int id, double startStation, Point2d start, Point2d end)
        {
            EntityId = id;
            StartStation = startStation;
            EndStation = startStation + start.GetDistanceTo(end);
            SubEntities.Add(new AlignmentSubEntityLine(start, end));
        }
        public double StartStation { get; }
        public double EndStation { get; }
    }

    public abstract class AlignmentSubEntity
    {
        public Point2d StartPoint { get; protected set; }
        public Point2d EndPoint { get; protected set; }
    }

    public class AlignmentSubEntityLine : AlignmentSubEntity
    {
        internal AlignmentSubEntityLine(Point2d start, Point2d end) { StartPoint = start; EndPoint = end; }
    }
}
