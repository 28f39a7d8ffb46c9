// Stand-in for the Civil 3D pipe networks: networks, pipes and structures held in model space like
// other entities, and a parts catalog (parts lists > part families > part sizes) kept in the named
// objects dictionary under "AECC_PARTS_LISTS". A pipe's StartPoint/EndPoint are the centre line at
// its ends (invert = centre Z - InnerHeight / 2); a structure's sump lies RimToSumpHeight below its
// rim. Pipes flow by slope (downhill). Connections are the pipes' start and end structure handles.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Newtonsoft.Json.Linq;

namespace Autodesk.Civil.ApplicationServices
{
    public partial class CivilDocument
    {
        public ObjectIdCollection GetPipeNetworkIds() =>
            new ObjectIdCollection(Live<Network>().Select(n => n.ObjectId).ToArray());
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public enum DomainType { Pipe, Structure }
    public enum PartType { Pipe, PipeStructure, StructJunction, Circular, ECC, LongDrop, Undefined }
    public enum FlowDirectionType { Bidirectional, StartToEnd, EndToStart }
    public enum PartContextType { PipeInnerDiameter, PipeInnerWidth, PipeInnerHeight, PipeWallThickness, StructDiameter, StructHeight, Material }

    /// <summary>A pipe network: its parts are the pipes and structures whose NetworkId is this one.</summary>
    public class Network : Entity
    {
        public ObjectId PartsListId { get; set; }
        [NotSaved]
        public string PartsListName => PartsListId.IsNull ? "" : ((PartsList)PartsListId.GetObject(OpenMode.ForRead)).Name;
        public string PipePlanLayerName { get; set; } = "0";
        public string StructurePlanLayerName { get; set; } = "0";
        internal IEnumerable<T> Parts<T>() where T : Part =>
            Database == null ? Enumerable.Empty<T>() : ((BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(Database).GetObject(OpenMode.ForRead))
                .Entities.OfType<T>().Where(p => !p.IsErased && p.NetworkId == ObjectId);
        public ObjectIdCollection GetPipeIds() => new ObjectIdCollection(Parts<Pipe>().Select(p => p.ObjectId).ToArray());
        public ObjectIdCollection GetStructureIds() => new ObjectIdCollection(Parts<Structure>().Select(p => p.ObjectId).ToArray());
        internal override List<Point3d> Path => Parts<Structure>().Select(s => s.Position).DefaultIfEmpty(Point3d.Origin).ToList();
    }

    /// <summary>A network part: its family and size come from the network's parts list.</summary>
    public abstract class Part : Entity
    {
        public ObjectId NetworkId { get; set; }
        public ObjectId PartFamilyId { get; set; }
        public string PartSizeName { get; set; } = "";
        public string Material { get; set; } = "";
        public ObjectId RefAlignmentId { get; set; }
        public ObjectId RefSurfaceId { get; set; }
        public ObjectId StyleId { get; set; }
        /// <summary>True for a part of a data-referenced network (it can't be edited).</summary>
        public bool IsReferenceObject { get; set; }
        [NotSaved]
        public string NetworkName => NetworkId.IsNull ? "" : ((Network)NetworkId.GetObject(OpenMode.ForRead)).Name;
        [NotSaved]
        public string PartFamilyName => PartFamilyId.IsNull ? null : ((PartFamily)PartFamilyId.GetObject(OpenMode.ForRead)).Name;
        [NotSaved]
        public DomainType Domain => this is Pipe ? DomainType.Pipe : DomainType.Structure;
        public string PartDescription => PartFamilyName + " " + PartSizeName;
        [NotSaved]
        public string RefAlignmentName => RefAlignmentId.IsNull ? "" : ((Alignment)RefAlignmentId.GetObject(OpenMode.ForRead)).Name;
        [NotSaved]
        public string StyleName => StyleId.IsNull ? "" : ((Styles.StyleBase)StyleId.GetObject(OpenMode.ForRead)).Name;

        /// <summary>Takes the family and the size's dimensions from the catalog.</summary>
        public void SwapPartFamilyAndSize(ObjectId partFamilyId, ObjectId partSizeId)
        {
            var family = partFamilyId.GetObject(OpenMode.ForRead) as PartFamily ?? throw new ArgumentException("Not a part family");
            var size = partSizeId.GetObject(OpenMode.ForRead) as PartSize ?? throw new ArgumentException("Not a part size");
            if (family.Domain != Domain || size.OwnerId != partFamilyId) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, "The size is not of that family, or the family is not for this part");
            PartFamilyId = partFamilyId;
            PartSizeName = size.Name;
            if (!string.IsNullOrEmpty(size.Material)) Material = size.Material;
            TakeSize(size);
        }
        internal abstract void TakeSize(PartSize size);

        [NotSaved]
        public string RefSurfaceName => RefSurfaceId.IsNull ? "" : ((Surface)RefSurfaceId.GetObject(OpenMode.ForRead)).Name;
        /// <summary>The part's COM object, read by late binding.</summary>
        [NotSaved]
        public object AcadObject => new PartComObject(this);
        /// <summary>The profile views that draw this part: those of its profile view parts.</summary>
        public ObjectIdCollection GetProfileViewsDisplayingMe() => new ObjectIdCollection(Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(Database)
            .Live<ProfileViewPart>().Where(p => p.ModelPartId == ObjectId).Select(p => p.ProfileViewId).Distinct().ToArray());
        /// <summary>Draws the part in a profile view: a profile view part in model space.</summary>
        public void AddToProfileView(ObjectId profileViewId)
        {
            if (!(profileViewId.GetObject(OpenMode.ForRead) is ProfileView)) throw new ArgumentException("Not a profile view");
            Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(Database).ModelSpace
                .AppendEntity(new ProfileViewPart { Name = Name, ModelPartId = ObjectId, ProfileViewId = profileViewId });
        }
    }

    /// <summary>A part's or family's COM object as late binding sees it: a part's PartFamily is its family's.</summary>
    public class PartComObject
    {
        internal readonly DBObject Object;
        internal PartComObject(DBObject o) { Object = o; }
        public PartComObject PartFamily => new PartComObject(((Part)Object).PartFamilyId.GetObject(OpenMode.ForRead));
    }

    /// <summary>A straight pipe between its two centre-line end points.</summary>
    public class Pipe : Part
    {
        public new Point3d StartPoint { get; set; }
        public new Point3d EndPoint { get; set; }
        public ObjectId StartStructureId { get; set; }
        public ObjectId EndStructureId { get; set; }
        public double InnerDiameterOrWidth { get; set; }
        public double InnerHeight { get; set; }
        public double WallThickness { get; set; }
        public double HydraulicGradeLineDown { get; set; }
        public double HydraulicGradeLineUp { get; set; }
        public double OuterDiameter => InnerHeight + 2 * WallThickness;
        internal override List<Point3d> Path => new List<Point3d> { StartPoint, EndPoint };
        public double Length2D => new Point2d(StartPoint.X, StartPoint.Y).GetDistanceTo(new Point2d(EndPoint.X, EndPoint.Y));
        public double Length3D => StartPoint.DistanceTo(EndPoint);
        public double Length2DCenterToCenter => StartStructureId.IsNull || EndStructureId.IsNull ? Length2D
            : new Point2d(Start.Position.X, Start.Position.Y).GetDistanceTo(new Point2d(End.Position.X, End.Position.Y));
        /// <summary>Rise over run from start to end, as an absolute value (as the host gives it).</summary>
        public double Slope => Length2D == 0 ? 0 : Math.Abs(EndPoint.Z - StartPoint.Z) / Length2D;
        /// <summary>Straight pipes have no radius.</summary>
        public double Radius => 0;
        public double Bearing => Math.Atan2(EndPoint.Y - StartPoint.Y, EndPoint.X - StartPoint.X);
        public FlowDirectionType FlowDirection => EndPoint.Z > StartPoint.Z ? FlowDirectionType.EndToStart : FlowDirectionType.StartToEnd;
        public double StartInvert => StartPoint.Z - InnerHeight / 2;
        public double EndInvert => EndPoint.Z - InnerHeight / 2;
        private Structure Start => (Structure)StartStructureId.GetObject(OpenMode.ForRead);
        private Structure End => (Structure)EndStructureId.GetObject(OpenMode.ForRead);

        public Point3d GetClosestPointTo(Point3d point) => GetClosestPointTo(point, false);
        /// <summary>The centre-line point above or below a plan point on the pipe.</summary>
        public bool GetProject2dPointVertically(Point2d point, ref Point3d result)
        {
            double len = Length2D;
            if (len == 0) return false;
            var a = new Point2d(StartPoint.X, StartPoint.Y);
            var dir = a.GetVectorTo(new Point2d(EndPoint.X, EndPoint.Y)) * (1 / len);
            double t = a.GetVectorTo(point).DotProduct(dir);
            if (t < -1e-6 || t > len + 1e-6) return false;
            result = StartPoint + (EndPoint - StartPoint) * (t / len);
            return true;
        }
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
        internal override void TakeSize(PartSize size)
        {
            InnerDiameterOrWidth = size.InnerWidth;
            InnerHeight = size.InnerHeight;
            WallThickness = size.WallThickness;
        }
    }

    /// <summary>A structure at a plan position, with rim and sump elevations.</summary>
    public class Structure : Part
    {
        public Point3d Position { get; set; }
        [NotSaved]
        public Point3d Location => Position;
        public double RimElevation { get; set; }
        public double RimToSumpHeight { get; set; }
        public double DiameterOrWidth { get; set; }
        public double FloorThickness { get; set; }
        public double WallThickness { get; set; }
        public PartType PartType { get; set; } = PartType.StructJunction;
        public double SumpElevation => RimElevation - RimToSumpHeight;
        public double Height => RimToSumpHeight;
        /// <summary>Depth of the sump below the lowest connected pipe's invert.</summary>
        [NotSaved]
        public double SumpDepth
        {
            get => LowestInvert() is double low ? low - SumpElevation : 0;
            set { if (LowestInvert() is double low) RimToSumpHeight = RimElevation - (low - value); }
        }
        internal override List<Point3d> Path => new List<Point3d> { Position };

        private List<Pipe> Connected =>
            NetworkId.IsNull ? new List<Pipe>() : ((Network)NetworkId.GetObject(OpenMode.ForRead)).Parts<Pipe>()
                .Where(p => p.StartStructureId == ObjectId || p.EndStructureId == ObjectId).ToList();
        /// <summary>The invert of a connected pipe at this structure.</summary>
        internal double InvertOf(Pipe p) => p.StartStructureId == ObjectId ? p.StartInvert : p.EndInvert;
        private double? LowestInvert() { var c = Connected; return c.Count == 0 ? (double?)null : c.Min(InvertOf); }

        public int ConnectedPipesCount => Connected.Count;
        public ObjectId get_ConnectedPipe(int index) => Connected[index].ObjectId;
        public string[] GetConnectedPipeNames() => Connected.Select(p => p.Name).ToArray();
        public bool IsConnectedPipeFlowingIn(int index)
        {
            var p = Connected[index];
            return p.EndStructureId == ObjectId ? p.FlowDirection == FlowDirectionType.StartToEnd : p.FlowDirection == FlowDirectionType.EndToStart;
        }
        public bool IsConnectedPipeFlowingOut(int index) => !IsConnectedPipeFlowingIn(index);

        [NotSaved]
        public double Station => Along(true);
        [NotSaved]
        public double Offset => Along(false);
        private double Along(bool station)
        {
            if (RefAlignmentId.IsNull) return 0;
            double s = 0, o = 0;
            ((Alignment)RefAlignmentId.GetObject(OpenMode.ForRead)).StationOffset(Position.X, Position.Y, ref s, ref o);
            return station ? s : o;
        }
        public override void TransformBy(Matrix3d m) { Position = Position.TransformBy(m); }
        internal override void TakeSize(PartSize size)
        {
            DiameterOrWidth = size.InnerWidth;
            WallThickness = size.WallThickness;
            if (size.FloorThickness > 0) FloorThickness = size.FloorThickness;
        }
    }

    /// <summary>A pipe or structure as drawn in a profile view: it stands for its model part.</summary>
    public class ProfileViewPart : Entity
    {
        public ObjectId ModelPartId { get; set; }
        /// <summary>The profile view it is drawn in.</summary>
        public ObjectId ProfileViewId { get; set; }
        internal override List<Point3d> Path => new List<Point3d> { Point3d.Origin };
    }

    /// <summary>The pipes and structures drawn in a profile view: the profile view parts that name it.</summary>
    public partial class ProfileView
    {
        private IEnumerable<ProfileViewPart> Parts<T>() where T : Part =>
            Autodesk.Civil.ApplicationServices.CivilDocument.GetCivilDocument(Database).Live<ProfileViewPart>().Where(p => p.ProfileViewId == ObjectId && p.ModelPartId.Target is T);
        public ProfileViewPipeOverrideCollection PipeOverrides =>
            new ProfileViewPipeOverrideCollection(Parts<Pipe>().Select(p => new ProfileViewPipeOverride { PipeId = p.ObjectId }));
        public ProfileViewStructureOverrideCollection StructureOverrides =>
            new ProfileViewStructureOverrideCollection(Parts<Structure>().Select(p => new ProfileViewStructureOverride { StructId = p.ObjectId }));
    }
    public class ProfileViewPipeOverride { public ObjectId PipeId { get; internal set; } }
    public class ProfileViewStructureOverride { public ObjectId StructId { get; internal set; } }
    public class ProfileViewPipeOverrideCollection : List<ProfileViewPipeOverride>
    {
        internal ProfileViewPipeOverrideCollection(IEnumerable<ProfileViewPipeOverride> items) : base(items) { }
    }
    public class ProfileViewStructureOverrideCollection : List<ProfileViewStructureOverride>
    {
        internal ProfileViewStructureOverrideCollection(IEnumerable<ProfileViewStructureOverride> items) : base(items) { }
    }

    /// <summary>A parcel (only its type is named, in selection filters).</summary>
    public class Parcel : Feature
    {
        internal override List<Point3d> Path => new List<Point3d> { Point3d.Origin };
    }

    /// <summary>A named parts list: pipe and structure families, each with its sizes.</summary>
    public class PartsList : DBObject, IHasSavedData
    {
        internal readonly List<PartFamily> Families = new List<PartFamily>();
        public string Name { get; set; } = "";
        public int Count => Families.Count;
        public ObjectId this[int index] => Families[index].ObjectId;
        public ObjectId this[string name] => Families.First(f => f.Name == name).ObjectId;
        public ObjectIdCollection GetPartFamilyIdsByDomain(DomainType domain) =>
            new ObjectIdCollection(Families.Where(f => !f.IsErased && f.Domain == domain).Select(f => f.ObjectId).ToArray());
        internal override IEnumerable<DBObject> Children => Families;
        internal override void RemoveChild(DBObject child) => Families.Remove((PartFamily)child);
        void IHasSavedData.Save(JObject j) { }
        void IHasSavedData.Load(JObject j, List<Action<Database>> links) { }
        void IHasSavedData.AddChild(DBObject child) => Families.Add((PartFamily)child);

        /// <summary>The drawing's parts lists, in the named objects dictionary.</summary>
        internal static IEnumerable<PartsList> All(Database db)
        {
            var root = (DBDictionary)db.NamedObjectsDictionaryId.GetObject(OpenMode.ForRead);
            if (!root.Contains("AECC_PARTS_LISTS")) return Enumerable.Empty<PartsList>();
            return ((DBDictionary)root.GetAt("AECC_PARTS_LISTS").GetObject(OpenMode.ForRead)).Select(e => e.Value.GetObject(OpenMode.ForRead)).OfType<PartsList>();
        }
    }

    public class PartFamily : DBObject, IHasSavedData
    {
        internal readonly List<PartSize> Sizes = new List<PartSize>();
        public string Name { get; set; } = "";
        public DomainType Domain { get; set; }
        public int PartSizeCount => Sizes.Count;
        public ObjectId this[int index] => Sizes[index].ObjectId;
        internal override IEnumerable<DBObject> Children => Sizes;
        internal override void RemoveChild(DBObject child) => Sizes.Remove((PartSize)child);
        void IHasSavedData.Save(JObject j) { }
        void IHasSavedData.Load(JObject j, List<Action<Database>> links) { }
        void IHasSavedData.AddChild(DBObject child) => Sizes.Add((PartSize)child);
        public override string ToString() => Name;
    }

    /// <summary>One catalog size: inner width (diameter) and height, wall and floor thickness (drawing units).</summary>
    public class PartSize : DBObject
    {
        public string Name { get; set; } = "";
        public double InnerWidth { get; set; }
        public double InnerHeight { get; set; }
        public double WallThickness { get; set; }
        public double FloorThickness { get; set; }
        public string Material { get; set; } = "";
        public PartDataRecord SizeDataRecord => new PartDataRecord(this);
        public override string ToString() => Name;
    }

    public class PartDataRecord
    {
        private readonly PartSize size;
        internal PartDataRecord(PartSize size) { this.size = size; }
        /// <summary>Lengths in the catalog's unit, millimetres (the sizes hold drawing units, metres).</summary>
        public PartDataField GetDataFieldBy(PartContextType context)
        {
            switch (context)
            {
                case PartContextType.PipeInnerDiameter:
                case PartContextType.PipeInnerWidth:
                case PartContextType.StructDiameter: return new PartDataField(size.InnerWidth * 1000);
                case PartContextType.PipeInnerHeight: return new PartDataField(size.InnerHeight * 1000);
                case PartContextType.PipeWallThickness: return new PartDataField(size.WallThickness * 1000);
                case PartContextType.Material: return new PartDataField(size.Material);
            }
            return null;
        }
    }

    public class PartDataField
    {
        internal PartDataField(object value) { Value = value; }
        public object Value { get; }
    }
}
