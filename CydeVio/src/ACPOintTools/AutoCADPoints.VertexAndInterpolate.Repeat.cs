/*
 * Four AutoCAD commands that place point blocks. Two put one block on each vertex of a selected 2D
 * or 3D polyline, and two put blocks at picked locations whose elevation is interpolated on a
 * straight grade between two existing point blocks. Each command reads a block name and a default
 * description from GetPointSettings, numbers new points from GetNextPtnum, and passes the
 * position, number, elevation and description to AddBlock. In every description prompt, an empty
 * reply keeps the current default and a non-empty reply replaces it for later points. The
 * interpolation commands read the two known elevations from the ELEV attribute of the picked
 * blocks and keep asking for targets until the point prompt is cancelled.
 */
using System;
using System.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Newtonsoft.Json;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using static CydeVio.Storage;
using static CydeVio.General;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Places one point block on each vertex of a lightweight polyline, in vertex order, with a
        /// description prompt at every vertex. Numbers run consecutively from one past the value
        /// GetNextPtnum returns once at the start: if it returns 100, a three-vertex polyline gets
        /// 101, 102 and 103.
        /// </summary>
        [CommandMethod("AddPtAtVertex2DPolyline")]
        public static void AddPtAtVertex2DPolyline()
        {
            // Called with a drawing file and the name POINT before any prompt, so it runs even
            // when the selection is later cancelled.
            ImportWBlock(@"C:\Users\Alex\OneDrive\Development\Fennetia Add-Ons\Velnodex\Symbols\POINT.dwg", "POINT");
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            PromptEntityResult res = ed.GetEntity("Select a polyline");
            // Index 0 is used as the block name and index 1 as the starting default description.
            // Both are read even when the selection prompt was cancelled, since the status check
            // comes after.
            string[] gbResponse = GetPointSettings();
            string gBlockName = gbResponse[0], gDesc = gbResponse[1];
            int pNum;
            pNum = GetNextPtnum();

            if (res.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DBObject obj = tr.GetObject(res.ObjectId, OpenMode.ForRead);
                    // A selected object that is not a lightweight Polyline gives null here, and
                    // the transaction is committed with nothing placed.
                    Polyline pLine = obj as Polyline;
                    if (pLine != null)
                    {
                        int nVertices = pLine.NumberOfVertices;
                        for (int i = 0; i < nVertices; i++)
                        {
                            Point2d position = pLine.GetPoint2dAt(i);
                            // Lightweight polyline vertices carry only X and Y, so every point
                            // takes the polyline's single Elevation both as its Z and as its
                            // elevation value.
                            double _x = position.X, _y = position.Y, _z = pLine.Elevation;
                            // Incremented before placement, so the first vertex never reuses the
                            // number GetNextPtnum returned.
                            pNum++;

                            PromptStringOptions getstringOptions = new PromptStringOptions("\n Enter DESC<" + gDesc + ">: ");
                            getstringOptions.AllowSpaces = true;
                            PromptResult getstringPoint = doc.Editor.GetString(getstringOptions);
                            // Cancelling at any vertex stops the loop there, and the transaction
                            // below is still committed.
                            if (getstringPoint.Status != PromptStatus.OK)
                            {
                                break;
                            }

                            // Both branches call AddBlock identically. They differ only in whether
                            // gDesc is replaced first.
                            if (getstringPoint.StringResult != string.Empty)
                            {
                                gDesc = getstringPoint.StringResult;
                                AddBlock(gBlockName, new Point3d(_x, _y, _z), pNum, _z, gDesc);
                                // Queues a redraw so each point can show on screen while the next
                                // vertex prompt waits.
                                db.TransactionManager.QueueForGraphicsFlush();
                            }
                            else if (getstringPoint.StringResult == string.Empty)
                            {
                                AddBlock(gBlockName, new Point3d(_x, _y, _z), pNum, _z, gDesc);
                                db.TransactionManager.QueueForGraphicsFlush();
                            }
                        }
                    }
                    // Committed whether the loop finished, stopped on a cancelled prompt, or the
                    // object was not a Polyline.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Same vertex-by-vertex placement for a 3D polyline, but each vertex supplies its own Z.
        /// GetNextPtnum is called again for every point placed instead of a local counter being
        /// incremented.
        /// </summary>
        [CommandMethod("AddPtAtVertex3DPolyline")]
        public static void AddPtAtVertex3DPolyine()
        {
            ImportWBlock(@"C:\Users\Sam\OneDrive\Development\Fennetia Add-Ons\Velnodex\Symbols\POINT.dwg", "POINT");
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            string[] gbResponse = GetPointSettings();
            string gBlockName = gbResponse[0], gDesc = gbResponse[1];

            PromptEntityResult res = ed.GetEntity("Select a polyline");

            if (res.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    DBObject obj = tr.GetObject(res.ObjectId, OpenMode.ForWrite);
                    Polyline3d pLine = obj as Polyline3d;
                    if (pLine != null)
                    {
                        // Enumerating a Polyline3d yields the ObjectIds of its vertices in order.
                        // Each vertex is opened through the same transaction to read its position.
                        foreach (ObjectId vertId in pLine)
                        {
                            PolylineVertex3d vert = (PolylineVertex3d)tr.GetObject(vertId, OpenMode.ForWrite);
                            Point3d position = vert.Position;
                            // The vertex's own Z is passed both inside the position and as the
                            // separate elevation argument.
                            double _z = position.Z;
                            PromptStringOptions getstringOptions = new PromptStringOptions("\n Enter DESC<" + gDesc + ">: ");
                            getstringOptions.AllowSpaces = true;
                            PromptResult getstringPoint = doc.Editor.GetString(getstringOptions);
                            if (getstringPoint.Status != PromptStatus.OK)
                            {
                                break;
                            }

                            if (getstringPoint.StringResult != string.Empty)
                            {
                                gDesc = getstringPoint.StringResult;
                                // Fetched only after the description reply is accepted, so a
                                // cancelled prompt requests no number.
                                int pNum = GetNextPtnum();
                                AddBlock(gBlockName, position, pNum, _z, gDesc);
                                db.TransactionManager.QueueForGraphicsFlush();
                            }
                            else if (getstringPoint.StringResult == string.Empty)
                            {
                                int pNum = GetNextPtnum();
                                AddBlock(gBlockName, position, pNum, _z, gDesc);
                                db.TransactionManager.QueueForGraphicsFlush();
                            }
                        }
                    }
                    tr.Commit();
                }
            }

        }

        /// <summary>
        /// Places points whose elevation follows a straight grade between two existing point
        /// blocks. The grade is the elevation change over the 3D distance between the two insertion
        /// positions: ELEV 10 and 12 at 50 units apart give 0.04, and a target picked 20 units from
        /// the first block gets 10 + 20 × 0.04 = 10.8.
        /// </summary>
        [CommandMethod("InterpolatePtBetween2Pts")]
        public static void InterpolatePtBetween2Pts()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            PromptEntityResult pres;

            string[] gbResponse = GetPointSettings();
            string gBlockName = gbResponse[0], gDesc = gbResponse[1];
            int pNum;
            pNum = GetNextPtnum();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions getEnt1 = new PromptEntityOptions("\nSelect first point: ");
                pres = ed.GetEntity(getEnt1);
                if (pres.Status == PromptStatus.OK)
                {
                    // The cast throws InvalidCastException if the picked entity is not a block
                    // reference.
                    BlockReference br1 = (BlockReference)tr.GetObject(pres.ObjectId, OpenMode.ForRead);
                    Point3d ptRes1 = br1.Position;
                    string _Elev1 = GetAttribute(tr, br1, "ELEV");
                    double z1 = Convert.ToDouble(_Elev1);

                    PromptEntityOptions getEnt2 = new PromptEntityOptions("\nSelect second point: ");
                    PromptEntityResult pres2 = ed.GetEntity(getEnt2);
                    if (pres2.Status == PromptStatus.OK)
                    {
                        BlockReference br = (BlockReference)tr.GetObject(pres2.ObjectId, OpenMode.ForRead);
                        Point3d ptRes2 = br.Position;
                        string _Elev2 = GetAttribute(tr, br, "ELEV");
                        double z2 = Convert.ToDouble(_Elev2);
                        double dist12 = ptRes1.DistanceTo(ptRes2);
                        double slope = (z2 - z1) / dist12;

                        PromptPointResult ptRes3;
                        do
                        {
                            // Each target gets its own nested transaction, committed right after
                            // its block is added. The outer transaction stays open for the two
                            // source blocks until the loop ends.
                            using (Transaction tr2 = db.TransactionManager.StartTransaction())
                            {
                                //Create block
                                PromptPointOptions ptOptions3 = new PromptPointOptions("");
                                ptOptions3.Message = "\nSelect the target location of new point:";
                                ptRes3 = doc.Editor.GetPoint(ptOptions3);
                                if (ptRes3.Status != PromptStatus.OK)
                                {
                                    // Leaves the do loop directly, so tr2 is disposed without a
                                    // commit and the while condition is not reached.
                                    break;
                                }

                                Point3d locPt = ptRes3.Value;
                                // The distance is unsigned and measured from the first block only.
                                // A target on the side away from the second block therefore gets
                                // the same elevation as one the same distance toward it, and
                                // targets beyond the second block extend the grade.
                                double dist13 = ptRes1.DistanceTo(locPt);
                                // Rounded to two decimals using Math.Round's default round-to-even
                                // rule at exact midpoints, so 10.8372 becomes 10.84.
                                double zLoc = Math.Round(z1 + dist13 * slope, 2);
                                // Incremented only after a target point is accepted, so cancelling
                                // the point prompt uses up no number.
                                pNum++;
                                PromptStringOptions getstringOptions = new PromptStringOptions("\n Enter DESC<" + gDesc + ">: ");
                                getstringOptions.AllowSpaces = true;
                                // Only the text of this reply is tested, not its status, to choose
                                // between keeping and replacing gDesc.
                                PromptResult getstringPoint = doc.Editor.GetString(getstringOptions);
                                if (getstringPoint.StringResult != string.Empty)
                                {
                                    gDesc = getstringPoint.StringResult;
                                    AddBlock(gBlockName, locPt, pNum, zLoc, gDesc);
                                    tr2.Commit();

                                }
                                else if (getstringPoint.StringResult == string.Empty)
                                {
                                    AddBlock(gBlockName, locPt, pNum, zLoc, gDesc);
                                    tr2.Commit();
                                }
                            }
                            // Runs after tr2 is disposed, once for each accepted target.
                            db.TransactionManager.QueueForGraphicsFlush();
                        } while (ptRes3.Status == PromptStatus.OK);
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Same interpolation, but distances are measured along a selected lightweight polyline
        /// instead of in a straight line, so elevations follow the grade around bends. With the
        /// first block 30 units along at ELEV 100 and the second at 80 units with ELEV 105, the
        /// grade is 5 / 50 = 0.1, and a target 50 units along gets 100 + 20 × 0.1 = 102.
        /// </summary>
        [CommandMethod("InterpolatePtBetween2PtsPoly")]
        public static void InterpolatePtBetween2PtsPoly()
        {
            // Get the current document and database
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            PromptEntityResult pres;

            //Getting some block attributes
            string[] gbResponse = GetPointSettings();
            string gBlockName = gbResponse[0], gDesc = gbResponse[1];
            int pNum;
            pNum = GetNextPtnum();

            // Started outside a using block. The finally clause below disposes it, so an exception
            // that escapes before the commit leaves the transaction uncommitted.
            Transaction tr = db.TransactionManager.StartTransaction();

            try
            {
                //Getting Polyline
                PromptEntityOptions getPoly = new PromptEntityOptions("\nSelect a polyline:");
                pres = ed.GetEntity(getPoly);

                if (pres.Status == PromptStatus.OK)
                {
                    // Throws InvalidCastException, passing through the finally below, if the
                    // selection is not a lightweight polyline.
                    Polyline pLine = (Polyline)tr.GetObject(pres.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions getEnt1 = new PromptEntityOptions("\nSelect first point on polyline: ");
                    PromptEntityResult pres2 = ed.GetEntity(getEnt1);

                    if (pres2.Status == PromptStatus.OK)
                    {
                        BlockReference br1 = (BlockReference)tr.GetObject(pres2.ObjectId, OpenMode.ForRead);

                        double x1Loc = br1.Position.X;
                        double y1Loc = br1.Position.Y;
                        string _Elev1 = GetAttribute(tr, br1, "ELEV");
                        double Z1 = Convert.ToDouble(_Elev1);

                        PromptEntityOptions getEnt2 = new PromptEntityOptions("\nSelect second point on polyline: ");
                        PromptEntityResult pres3 = ed.GetEntity(getEnt2);

                        if (pres3.Status == PromptStatus.OK)
                        {
                            BlockReference br2 = (BlockReference)tr.GetObject(pres3.ObjectId, OpenMode.ForRead);

                            double x2Loc = br2.Position.X;
                            double y2Loc = br2.Position.Y;
                            string _Elev2 = GetAttribute(tr, br2, "ELEV");
                            double Z2 = Convert.ToDouble(_Elev2);

                            // Positions are set to the polyline's elevation before measuring.
                            // GetDistAtPoint gives the distance from the polyline start, and the
                            // point must lie on the polyline.
                            double D1 = pLine.GetDistAtPoint(new Point3d(x1Loc, y1Loc, pLine.Elevation));
                            double D2 = pLine.GetDistAtPoint(new Point3d(x2Loc, y2Loc, pLine.Elevation));

                            // Whichever block lies nearer the polyline start becomes the anchor,
                            // so ctrD is measured forward from it. Equal distances match neither
                            // branch, and no targets are requested.
                            if (D2 > D1)
                            {
                                double D = D2 - D1;
                                // Positive when elevation rises in the polyline's direction,
                                // negative when it falls.
                                double Slope = (Z2 - Z1) / D;

                                try
                                {
                                    PromptPointResult ptRes4;
                                    do
                                    {
                                        using (Transaction tr2 = db.TransactionManager.StartTransaction())
                                        {
                                            //Create block

                                            PromptPointOptions ptOptions4 = new PromptPointOptions("");
                                            ptOptions4.Message = "\nSelect the center point of block along the polyline:";
                                            ptRes4 = doc.Editor.GetPoint(ptOptions4);
                                            if (ptRes4.Status != PromptStatus.OK)
                                            {
                                                break;
                                            }

                                            Point3d locPt = ptRes4.Value;
                                            pNum += 1;

                                            PromptStringOptions getstringOptions = new PromptStringOptions("\n Enter DESC<" + gDesc + ">: ");
                                            getstringOptions.AllowSpaces = true;
                                            PromptResult getstringPoint = doc.Editor.GetString(getstringOptions);

                                            if (getstringPoint.StringResult != string.Empty)
                                            {
                                                gDesc = getstringPoint.StringResult;
                                                // The picked point is flattened to the polyline's
                                                // elevation, as the two source blocks were, before
                                                // its distance along the polyline is taken.
                                                double DL = pLine.GetDistAtPoint(new Point3d(locPt.X, locPt.Y, pLine.Elevation));
                                                // A target before the anchor gives a negative ctrD,
                                                // and one past the other block exceeds D, so both
                                                // extrapolate along the same grade.
                                                double ctrD = DL - D1;
                                                double zLoc = Math.Round(Z1 + ctrD * Slope, 2);
                                                AddBlock(gBlockName, locPt, pNum, zLoc, gDesc);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                tr2.Commit();
                                            }
                                            else if (getstringPoint.StringResult == string.Empty)
                                            {
                                                double DL = pLine.GetDistAtPoint(new Point3d(locPt.X, locPt.Y, pLine.Elevation));
                                                double ctrD = DL - D1;
                                                double zLoc = Math.Round(Z1 + ctrD * Slope, 2);
                                                AddBlock(gBlockName, locPt, pNum, zLoc, gDesc);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                tr2.Commit();
                                            }
                                        }
                                    } while (ptRes4.Status == PromptStatus.OK);
                                }
                                catch (System.Exception ex)
                                {
                                    // Any failure inside the placement loop is written to the
                                    // command line and ends placement. The outer transaction below
                                    // is still committed.
                                    ed.WriteMessage(ex.ToString());
                                }
                            }
                            else if (D1 > D2)
                            {
                                // Mirror of the branch above, with the second block as anchor. D1
                                // = 80 and D2 = 30 with ELEV 100 and 105 give slope (100 − 105) /
                                // 50 = −0.1, and a target 50 units along gets 105 + 20 × −0.1 =
                                // 103, the same line the other pick order produces.
                                double D = D1 - D2;
                                double slope = (Z1 - Z2) / D;

                                try
                                {
                                    PromptPointResult ptRes4;
                                    do
                                    {
                                        using (Transaction tr2 = db.TransactionManager.StartTransaction())
                                        {

                                            //Create block
                                            PromptPointOptions ptOptions4 = new PromptPointOptions("");
                                            ptOptions4.Message = "\nSelect the center point of block along the polyline:";
                                            ptRes4 = doc.Editor.GetPoint(ptOptions4);
                                            if (ptRes4.Status != PromptStatus.OK)
                                            {
                                                break;
                                            }

                                            Point3d locPt = ptRes4.Value;
                                            pNum += 1;
                                            PromptStringOptions getstringOptions = new PromptStringOptions("\n Enter DESC<" + gDesc + ">: ");
                                            getstringOptions.AllowSpaces = true;
                                            PromptResult getstringPoint = doc.Editor.GetString(getstringOptions);

                                            if (getstringPoint.StringResult != string.Empty)
                                            {
                                                gDesc = getstringPoint.StringResult;
                                                double DL4 = pLine.GetDistAtPoint(new Point3d(locPt.X, locPt.Y, pLine.Elevation));
                                                double ctrD = DL4 - D2;
                                                double zLoc = Math.Round(Z2 + ctrD * slope, 2);
                                                AddBlock(gBlockName, locPt, pNum, zLoc, gDesc);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                tr2.Commit();
                                            }
                                            else if (getstringPoint.StringResult == string.Empty)
                                            {
                                                double DL4 = pLine.GetDistAtPoint(new Point3d(locPt.X, locPt.Y, pLine.Elevation));
                                                double ctrD = DL4 - D2;
                                                double zLoc = Math.Round(Z2 + ctrD * slope, 2);
                                                AddBlock(gBlockName, locPt, pNum, zLoc, gDesc);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                tr2.Commit();
                                            }
                                        }
                                    } while (ptRes4.Status == PromptStatus.OK);
                                }
                                catch (System.Exception ex)
                                {
                                    ed.WriteMessage(ex.ToString());
                                }
                            }
                        }
                    }

                }
                // Reached after a cancelled selection or a caught loop failure as well, so the
                // outer transaction is committed on every path that does not throw past the inner
                // catch blocks.
                tr.Commit();
            }
            finally
            {
                if (tr != null)
                {
                    // Disposing after Commit only releases the transaction. Disposing without a
                    // commit, after an uncaught exception, aborts its changes.
                    tr.Dispose();
                }
            }
        }
    }
}
