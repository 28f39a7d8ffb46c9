/*
 * Highlights entities, zooms the active editor view to the combined extents of a set of entities,
 * and draws temporary line segments through a list of points. The highlight and zoom methods each
 * open entities for read in their own transaction on the active document. The zoom first strips
 * null or erased ids with qacSSet, then collects every entity's corner coordinates and sorts them
 * per axis to find the overall bounds. The qPoint overload of DrawVecrtos converts its points and
 * hands them to the Point3dCollection overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using static WelveTra.qNGeom;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public static class qacVisual 
{
    #region HighLight Objects
    //highlight object
    public static void qF_HighlightObjects(ObjectIdCollection operLsObjId)
    {
        Document doc = AcadApp.DocumentManager.MdiActiveDocument;
        Editor ed = doc.Editor;
        var tran = doc.TransactionManager.StartTransaction();
        using (tran)
        {
            // Every id must open as an Entity, or the cast throws; highlighting changes only the
            // display, so the commit just closes the transaction.
            foreach (ObjectId entId in operLsObjId)
            {
                var ent = (Entity)tran.GetObject(entId, OpenMode.ForRead);  //Open it for read
                ent.Highlight();  //highlight the openned ent

            }
            tran.Commit();
        }
    }
    public static void qF_HighlightObject(ObjectId objID)
    {
        Document doc = AcadApp.DocumentManager.MdiActiveDocument;
        Editor ed = doc.Editor;

        var tran = doc.TransactionManager.StartTransaction();
        using (tran)
        {
            var ent = (Entity)tran.GetObject(objID, OpenMode.ForRead);  //Open it as ForRead
            ent.Highlight();  //highlight the openned ent
            tran.Commit();

        }
    }

    /// <summary>
    /// The collection is passed by ref, so the caller's collection loses its null or erased ids as
    /// well.
    /// </summary>
    public static void GetZoomToObjColl(ref ObjectIdCollection objColl)
    {
        Document acDoc = AcadApp.DocumentManager.MdiActiveDocument;
        Database acCurDb = acDoc.Database;
        qacSSet.RemoveNullOrErasedObj(ref objColl);
        // If no ids remain, the current view is left unchanged.
        if (objColl.Count > 0)
        {
            Editor ed = acDoc.Editor;

            // Despite the names, these lists hold both the minimum and the maximum corner
            // coordinates of each entity.
            List<double> lsMinX = new List<double>();
            List<double> lsMinY = new List<double>();
            List<double> lsMinZ = new List<double>();

            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in objColl)
                {
                    Entity objEnt = (Entity)acTrans.GetObject(objId, OpenMode.ForRead);
                    lsMinX.Add(objEnt.GeometricExtents.MinPoint.X);
                    lsMinY.Add(objEnt.GeometricExtents.MinPoint.Y);
                    lsMinZ.Add(objEnt.GeometricExtents.MinPoint.Z);
                    lsMinX.Add(objEnt.GeometricExtents.MaxPoint.X);
                    lsMinY.Add(objEnt.GeometricExtents.MaxPoint.Y);
                    lsMinZ.Add(objEnt.GeometricExtents.MaxPoint.Z);
                }
            }
            // After sorting, index 0 holds the overall minimum and Last() the overall maximum. For
            // boxes (0,0)-(2,1) and (5,3)-(6,4), X becomes 0,2,5,6 and Y becomes 0,1,3,4, so the
            // bounds are (0,0) and (6,4).
            lsMinX.Sort();
            lsMinY.Sort();
            lsMinZ.Sort();

            List<Point3d> pts = new List<Point3d>();
            pts.Add(new Point3d(lsMinX[0], lsMinY[0], lsMinZ[0]));
            pts.Add(new Point3d(lsMinX.Last(), lsMinY.Last(), lsMinZ.Last()));
            Point2d clkpt = new Point2d(pts[0].X, pts[0].Y);
            Point2d hoverpt = new Point2d(pts[1].X, pts[1].Y);

            ViewTableRecord acView = new ViewTableRecord();
            // For that example the view is centered at (3,2) with height 4 and width 6; the Z
            // bounds are not used for the view.
            acView.CenterPoint = clkpt + (hoverpt - clkpt) / 2;
            acView.Height = hoverpt.Y - clkpt.Y;
            acView.Width = hoverpt.X - clkpt.X;
            ed.SetCurrentView(acView); //set current view in editor.
        }
    }

    #endregion

     public static void DrawVecrtos(Point3dCollection ptColl, bool closed, int color, bool highlighted)
        {
            // With fewer than two points, nothing is drawn.
            if (ptColl.Count > 1)
            {
                Document acDoc = AcadApp.DocumentManager.MdiActiveDocument;
                Database acDB = HostApplicationServices.WorkingDatabase;
                Editor acEd = AcadApp.DocumentManager.MdiActiveDocument.Editor;

                // Closing adds the first point to the caller's collection, and it stays there
                // after the call.
                if (closed)
                    ptColl.Add(ptColl[0]);
                for (int i = 0; i < ptColl.Count - 1; i++)
                {
                    // Each consecutive pair of points becomes one temporary editor vector.
                    acEd.DrawVector(ptColl[i], ptColl[i + 1], color, highlighted);
                }            
            }
        }

    public static void DrawVecrtos(List<qPoint> lsQpts, bool closed, int color, bool highlighted)
    {
        // Each qPoint is converted through qacMisc.PT2PT before drawing.
        Point3dCollection contour = new Point3dCollection();
        foreach (qPoint qpt in lsQpts)
        {
            contour.Add(qacMisc.PT2PT(qpt));
        }
        DrawVecrtos(contour, closed, color, highlighted);
    }


}
