// Stand-in for the Civil 3D TIN surface definition: surfaces made by name and style, data added
// from point files, breaklines (by their vertices) and pasted surfaces, data clip boundaries, and
// the bounded volume result type. A surface's data is its points; nothing is cached but triangles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;

namespace Autodesk.Civil
{
    public enum SurfaceBoundaryType { Outer = 0, Hide = 1, Show = 2, DataClip = 3 }
}

namespace Autodesk.Civil.DatabaseServices
{
    public abstract partial class Surface
    {
        /// <summary>The stand-in's surfaces hold their data already: a snapshot changes nothing.</summary>
        public void CreateSnapshot() { }
    }

    public partial class TinSurface
    {
        /// <summary>Data clip boundaries: data added after one lies only inside it.</summary>
        internal readonly List<List<Point2d>> DataClips = new List<List<Point2d>>();

        /// <summary>An empty TIN surface in the active drawing's model space, with the given style.</summary>
        public static ObjectId Create(string surfaceName, ObjectId styleId)
        {
            var db = HostApplicationServices.WorkingDatabase;
            var document = CivilDocument.GetCivilDocument(db);
            return document.Append(new TinSurface { Name = surfaceName, StyleId = styleId.IsNull ? document.Styles.SurfaceStyles[0] : styleId }, null);
        }
        public SurfaceDefinitionBoundaries BoundariesDefinition => new SurfaceDefinitionBoundaries(this);
        public SurfaceDefinitionPointFiles PointFilesDefinition => new SurfaceDefinitionPointFiles(this);

        internal void AddData(IEnumerable<Point3d> data)
        {
            points.AddRange(data.Where(p => DataClips.All(c => Inside(c, p))));
            triangles = null;
        }
        private static bool Inside(List<Point2d> ring, Point3d p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                if ((ring[i].Y > p.Y) != (ring[j].Y > p.Y) && p.X < (ring[j].X - ring[i].X) * (p.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X)
                    inside = !inside;
            return inside;
        }

        /// <summary>Adds another surface's data: a TIN's points, or a volume surface's differences at both surfaces' points.</summary>
        public void PasteSurface(ObjectId surfaceId)
        {
            var source = surfaceId.GetObject(OpenMode.ForRead);
            if (source is TinSurface tin) { AddData(tin.Path); return; }
            var volume = (TinVolumeSurface)source;
            var both = ((TinSurface)volume.BaseSurfaceId.GetObject(OpenMode.ForRead)).Path.Concat(((TinSurface)volume.ComparisonSurfaceId.GetObject(OpenMode.ForRead)).Path);
            var pasted = new List<Point3d>();
            foreach (var p in both)
                if (volume.TryElevation(p.X, p.Y, out double d)) pasted.Add(new Point3d(p.X, p.Y, d));
            AddData(pasted);
        }
    }

    public class SurfaceDefinitionBoundaries
    {
        private readonly TinSurface surface;
        internal SurfaceDefinitionBoundaries(TinSurface surface) { this.surface = surface; }
        /// <summary>Only data clip boundaries are kept (the code adds no other kind).</summary>
        public void AddBoundaries(Point3dCollection points, double midOrdinateDistance, SurfaceBoundaryType type, bool useNonDestructiveBreakline)
        {
            if (type != SurfaceBoundaryType.DataClip) throw new NotSupportedException("The stand-in keeps data clip boundaries only");
            surface.DataClips.Add(points.Select(p => new Point2d(p.X, p.Y)).ToList());
        }
    }

    public class SurfaceDefinitionPointFiles
    {
        private readonly TinSurface surface;
        internal SurfaceDefinitionPointFiles(TinSurface surface) { this.surface = surface; }
        /// <summary>Reads each line's easting, northing and elevation in the format's column order.</summary>
        public void AddPointFile(string fileName, PointFileFormat format)
        {
            var data = new List<Point3d>();
            foreach (var line in File.ReadAllLines(fileName))
            {
                var f = line.Split(new[] { format.Delimiter }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 4) continue;
                double v(char c) => double.Parse(f[format.Columns.IndexOf(c)], CultureInfo.InvariantCulture);
                data.Add(new Point3d(v('E'), v('N'), v('Z')));
            }
            surface.AddData(data);
        }
    }

    /// <summary>A point file format: its columns (P point, N northing, E easting, Z elevation) and delimiter.</summary>
    public class PointFileFormat
    {
        internal PointFileFormat(string columns, char delimiter) { Columns = columns; Delimiter = delimiter; }
        public string Name => Columns + (Delimiter == ' ' ? " (space delimited)" : " (comma delimited)");
        internal string Columns { get; }
        internal char Delimiter { get; }
    }

    public class PointFileFormatCollection
    {
        private readonly List<PointFileFormat> formats = new List<PointFileFormat>
        {
            new PointFileFormat("PENZ", ' '), new PointFileFormat("PNEZ", ' '), new PointFileFormat("PENZ", ','), new PointFileFormat("PNEZ", ','),
        };
        public static PointFileFormatCollection GetPointFileFormats(Database database) => new PointFileFormatCollection();
        public PointFileFormat this[string name] => formats.FirstOrDefault(f => f.Name == name) ?? throw new ArgumentException("No point file format named " + name);
    }

    /// <summary>The bounded volumes of a volume surface, as the host returns them.</summary>
    public class SurfaceVolumeInfo
    {
        public double Cut { get; private set; }
        public double Fill { get; private set; }
        public double Net => Fill - Cut;
        public static implicit operator SurfaceVolumeInfo(VolumeSurfaceProperties p) => new SurfaceVolumeInfo { Cut = p.Cut, Fill = p.Fill };
    }
}
