// Stand-in for the Civil 3D surface analysis API: a surface's general properties (its lowest and
// highest elevation) and the elevation analysis bands set on it; a TIN volume surface is the
// comparison surface's elevation less the base surface's.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    public class GeneralSurfaceProperties
    {
        internal GeneralSurfaceProperties(IEnumerable<double> elevations)
        {
            var z = elevations.ToList();
            MinimumElevation = z.Count > 0 ? z.Min() : 0;
            MaximumElevation = z.Count > 0 ? z.Max() : 0;
        }
        public double MinimumElevation { get; }
        public double MaximumElevation { get; }
    }

    public class SurfaceAnalysisElevationData
    {
        public SurfaceAnalysisElevationData(double minimumElevation, double maximumElevation, Color scheme)
        {
            MinimumElevation = minimumElevation; MaximumElevation = maximumElevation; Scheme = scheme;
        }
        public double MinimumElevation { get; set; }
        public double MaximumElevation { get; set; }
        public Color Scheme { get; set; }
    }

    public class SurfaceAnalysis
    {
        private SurfaceAnalysisElevationData[] elevationData = new SurfaceAnalysisElevationData[0];
        public SurfaceAnalysisElevationData[] GetElevationData() => elevationData.ToArray();
        public void SetElevationData(SurfaceAnalysisElevationData[] data) => elevationData = data.ToArray();
    }

    public abstract partial class Surface
    {
        public SurfaceAnalysis Analysis { get; } = new SurfaceAnalysis();
        /// <summary>The lowest and highest elevation of the surface's vertices.</summary>
        public GeneralSurfaceProperties GetGeneralProperties() => new GeneralSurfaceProperties(Path.Select(p => p.Z));
    }

    /// <summary>The difference of two surfaces where both are defined.</summary>
    public class TinVolumeSurface : Surface
    {
        public ObjectId BaseSurfaceId { get; set; }
        public ObjectId ComparisonSurfaceId { get; set; }
        private Surface Base => (Surface)BaseSurfaceId.Target;
        private Surface Comparison => (Surface)ComparisonSurfaceId.Target;
        internal override List<Point3d> Path =>
            Base.Path.Concat(Comparison.Path).Where(p => TryElevation(p.X, p.Y, out _)).Select(p => { TryElevation(p.X, p.Y, out double z); return new Point3d(p.X, p.Y, z); }).ToList();
        internal override bool TryElevation(double x, double y, out double elevation)
        {
            elevation = 0;
            if (!Base.TryElevation(x, y, out double b) || !Comparison.TryElevation(x, y, out double c)) return false;
            elevation = c - b;
            return true;
        }
        internal override IEnumerable<double> Crossings(Point3d a, Point3d b) => Base.Crossings(a, b).Concat(Comparison.Crossings(a, b));
    }
}
