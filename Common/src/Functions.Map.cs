// Shared functions for the Map 3D tools (asset and shapefile export), written for the members that
// CydeVio's Map3DTools call on Common.Functions and the first commit lacked.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace Common
{
    public partial class Functions
    {
        /// <summary>The runtime type of an asset's object type name ("Polygon" is a Polyline, "Point" a DBPoint), or null.</summary>
        public static Type GetAutoCADTypeFromString(string type)
        {
            switch (type)
            {
                case "Polyline": case "Polygon": return typeof(Polyline);
                case "Line": return typeof(Line);
                case "Circle": return typeof(Circle);
                case "Arc": return typeof(Arc);
                case "3D Polyline": return typeof(Polyline3d);
                case "BlockReference": return typeof(BlockReference);
                case "Point": return typeof(DBPoint);
                case "Pipe": return typeof(Pipe);
                case "Structure": return typeof(Structure);
                case "Alignment": return typeof(Alignment);
                case "CogoPoint": return typeof(CogoPoint);
                default: return null;
            }
        }

        /// <summary>The COGO points of the group, opened for read.</summary>
        public static List<Entity> GetPointsfromPointGroup(PointGroup group)
        {
            var numbers = new HashSet<uint>(group.GetPointNumbers());
            return OpenAll<CogoPoint>(CivilApplication.ActiveDocument.CogoPoints.Cast<ObjectId>())
                .Where(p => numbers.Contains(p.PointNumber)).Cast<Entity>().ToList();
        }

        /// <summary>
        /// Points along the alignment every interval (and at its end), at the elevation of its
        /// first profile (0 where it has none or the station is beyond the profile).
        /// </summary>
        public static List<Point3d> ConvertAlignmentTo3DPoints(Alignment alignment, double interval)
        {
            var profile = OpenAll<Profile>(alignment.GetProfileIds().Cast<ObjectId>()).FirstOrDefault();
            var stations = new List<double>();
            for (double s = alignment.StartingStation; s < alignment.EndingStation - 1e-9; s += interval) stations.Add(s);
            stations.Add(alignment.EndingStation);
            var points = new List<Point3d>();
            foreach (var station in stations)
            {
                double x = 0, y = 0, z = 0;
                alignment.PointLocation(station, 0, ref x, ref y);
                if (profile != null && station >= profile.StartingStation && station <= profile.EndingStation) z = profile.ElevationAt(station);
                points.Add(new Point3d(x, y, z));
            }
            return points;
        }

        /// <summary>The centre of each structure: its location (the insertion point).</summary>
        public static List<Point3d> GetStructureCenterPoint(List<Structure> structures) =>
            structures.Select(s => s.Location).ToList();
    }
}
