/*
 * Computes an axis-aligned bounding box of a point collection and returns it as a qVector from the
 * minimum corner to the maximum corner. The Point2d overload does the same with Z fixed at 0. Each
 * axis is handled on its own, so the corners need not be points of the input.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using WelveTra;
using static WelveTra.qNGeom;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;

namespace Q_AutoCADEditor2013
{
    public static class qacBB
    {
        public static qVector GetBBfromPtColl(Point3dCollection ptColl)
        {

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            qPoint bbPt = new qPoint();
            Database db = acDoc.Database;

            List<double> xValues = new List<double>();
            List<double> yValues = new List<double>();
            List<double> zValues = new List<double>();
            // Each coordinate is added twice. The duplicates do not change which values end up
            // first and last after sorting.
            foreach (Point3d pt in ptColl)
            {
                xValues.Add(pt.X);
                yValues.Add(pt.Y);
                zValues.Add(pt.Z);

                xValues.Add(pt.X);
                yValues.Add(pt.Y);
                zValues.Add(pt.Z);
            }
            xValues.Sort();
            yValues.Sort();
            zValues.Sort();

            // After sorting, index 0 holds the smallest value and Last() the largest on each axis.
            // For example, points (1,5,2) and (3,0,4) give (1,0,2) and (3,5,4). An empty
            // collection makes the index throw.
            qPoint minPt = new qPoint(xValues[0], yValues[0], zValues[0]);
            qPoint maxPt = new qPoint(xValues.Last(), yValues.Last(), zValues.Last());

            return new qVector(minPt, maxPt);
        }
        public static qVector GetBBfromPtColl(Point2dCollection ptColl)
        {

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            qPoint bbPt = new qPoint();
            Database db = acDoc.Database;

            List<double> xValues = new List<double>();
            List<double> yValues = new List<double>();
            foreach (Point2d pt in ptColl)
            {
                xValues.Add(pt.X);
                yValues.Add(pt.Y);

                xValues.Add(pt.X);
                yValues.Add(pt.Y);
            }
            xValues.Sort();
            yValues.Sort();

            // Same rule as the 3D overload, with both corners placed on Z = 0.
            qPoint minPt = new qPoint(xValues[0], yValues[0],0);
            qPoint maxPt = new qPoint(xValues.Last(), yValues.Last(),0);

            return new qVector(minPt, maxPt);
        }
    }
}
