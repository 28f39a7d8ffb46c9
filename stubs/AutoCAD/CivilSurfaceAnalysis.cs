// Stand-in for the Civil 3D surface analysis API: the elevation analysis bands set on a surface.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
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
    }
}
