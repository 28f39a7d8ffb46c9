/*
 * Provides four AutoCAD commands that create numbered survey point block references, each carrying
 * a point number, an elevation and a description typed by the user. Two commands walk the vertices
 * of a lightweight or 3D polyline and drop a point on each one. The other two read the ELEV
 * attribute of two picked point blocks and derive a constant grade from them. They then place any
 * number of picked points with linearly interpolated elevations, measured either as straight-line
 * distance or as distance along a chosen polyline. Every command takes its block name and starting
 * description from GetPointSettings, numbers points from GetNextPtnum, and hands each placement to
 * AddBlock.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Places one point at every vertex of a lightweight polyline, all at the polyline's single
        /// elevation, asking for a description at each vertex.
        /// </summary>
        [CommandMethod("AddPtAtVertex2DPolyline")]
        public static void AddPtAtVertex2DPolyline()
        {
            // Brings in the POINT block from Support\POINT.dwg before any prompt, so the symbol
            // is available when AddBlock is called.
            ImportWBlock("C:\\Users\\Sam\\OneDrive\\Development\\Fennetia Add-Ons\\Velnodex\\Symbols\\POINT.dwg", "POINT");

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEditor = acDoc.Editor;
            Database acCurDb = acDoc.Database;

            // The polyline is picked before the settings and the next number are read, so those
            // two calls run even if the user cancels here.
            PromptEntityResult polyResult = acEditor.GetEntity("Select a polyline");

            // settings[0] is passed to AddBlock as the block name, and settings[1] seeds the
            // default description shown in the first DESC prompt.
            string[] settings = GetPointSettings();
            string blockName = settings[0];
            string atValue1 = settings[1];
            // The counter is incremented before each use, so the first vertex gets one more than
            // this value. For example, a return of 57 numbers the vertices 58, 59, 60 and so on.
            int nextnum = GetNextPtnum();

            // Only a completed pick continues; Esc or a failed pick ends the command without
            // placing anything.
            if (polyResult.Status == PromptStatus.OK)
            {
                Transaction acTran = acCurDb.TransactionManager.StartTransaction();

                using (acTran)
                {

                    DBObject acObj = acTran.GetObject(polyResult.ObjectId, OpenMode.ForRead);
                    // The as cast yields null for anything that is not a lightweight Polyline (a
                    // 3D polyline, a line, a block), and then no points are placed although the
                    // empty transaction still commits.
                    Polyline acPoly = acObj as Polyline;

                    if (acPoly != null)
                    {
                        int nvertices = acPoly.NumberOfVertices;

                        // Vertices are visited in index order, so point numbers rise in the
                        // polyline's drawing direction. A closed polyline is not given an extra
                        // point at its start.
                        for (int i = 0; i < nvertices; i++)
                        {
                            Point2d pt2d = acPoly.GetPoint2dAt(i);
                            double x = pt2d.X;
                            double y = pt2d.Y;
                            // A lightweight polyline stores one elevation for all its vertices, so
                            // every point from this command gets the same Z, used both in the
                            // position and as the elevation value.
                            double z = acPoly.Elevation;

                            nextnum++;

                            #region Get DESC from user.

                            // The current default is shown in angle brackets. Whatever the user
                            // types replaces it for this and all later prompts in the same
                            // command.
                            PromptStringOptions attOptions = new PromptStringOptions("\n Enter DESC<" + atValue1 + ">: ");
                            attOptions.AllowSpaces = true;
                            PromptResult attResult = acDoc.Editor.GetString(attOptions);
                            if (attResult.Status != PromptStatus.OK) break;

                            // A non-empty answer becomes the new default. For example, with
                            // default TREE, typing FENCE labels this point FENCE, the next prompt
                            // shows <FENCE>, and pressing Enter there reuses FENCE.
                            if (attResult.StringResult != String.Empty)
                            {
                                atValue1 = attResult.StringResult;
                                AddBlock(blockName, new Point3d(x, y, z), nextnum, z, atValue1);
                                // Queues a redraw so each new point appears on screen while the
                                // next DESC prompt is waiting.
                                acCurDb.TransactionManager.QueueForGraphicsFlush();
                            }
                            else if (attResult.StringResult == String.Empty)
                            {
                                AddBlock(blockName, new Point3d(x, y, z), nextnum, z, atValue1);
                                acCurDb.TransactionManager.QueueForGraphicsFlush();
                            }
                            #endregion
                        }
                    }

                    // Commits after all vertices are processed, so the whole command runs inside
                    // one outer transaction.
                    acTran.Commit();
                }
              
            }

        }

        /// <summary>
        /// Places one point at every vertex of a 3D polyline, taking each point's elevation from
        /// that vertex's own Z value.
        /// </summary>
        [CommandMethod("AddPtAtVertex3DPolyline")]
        public static void AddPtAtVertex3DPolyine()
        {
            // Loads the POINT block definition from Support\POINT.dwg before any prompt.
            ImportWBlock("C:\\Users\\Robin\\OneDrive\\Development\\Fennetia Add-Ons\\Velnodex\\Symbols\\POINT.dwg", "POINT");

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEditor = acDoc.Editor;
            Database acCurDb = acDoc.Database;

            // Here the settings are read before the entity prompt, unlike the 2D command, but no
            // number is reserved up front.
            string[] settings = GetPointSettings();
            string blockName = settings[0];
            string atValue1 = settings[1];

            PromptEntityResult polyResult = acEditor.GetEntity("Select a polyline");

            if (polyResult.Status == PromptStatus.OK)
            {
                Transaction acTran = acCurDb.TransactionManager.StartTransaction();

                using (acTran)
                {

                    DBObject acObj = acTran.GetObject(polyResult.ObjectId, OpenMode.ForWrite);
                    // A null result, for any entity that is not a Polyline3d, skips the loop and
                    // only commits the transaction.
                    Polyline3d acPoly = acObj as Polyline3d;

                    if (acPoly != null)
                    {
                        // Enumerating a Polyline3d yields the ObjectIds of its vertex sub-entities
                        // in order, and each must be opened through the transaction to read its
                        // Position.
                        foreach (ObjectId objId in acPoly)
                        {
                            PolylineVertex3d vertex = (PolylineVertex3d)acTran.GetObject(objId, OpenMode.ForWrite);
                            Point3d pt3d = vertex.Position;
                            double x = pt3d.X;
                            double y = pt3d.Y;
                            // Z goes to AddBlock both inside the position and as the separate
                            // elevation argument.
                            double z = pt3d.Z;

                            #region Get DESC from user.

                            PromptStringOptions attOptions = new PromptStringOptions("\n Enter DESC<" + atValue1 + ">: ");
                            attOptions.AllowSpaces = true;
                            PromptResult attResult = acDoc.Editor.GetString(attOptions);
                            if (attResult.Status != PromptStatus.OK) break;

                            if (attResult.StringResult != String.Empty)
                            {
                                atValue1 = attResult.StringResult;
                                // The number is fetched afresh for each vertex instead of being
                                // counted locally, as the other commands do.
                                int nextnum = GetNextPtnum() + 1;
                                AddBlock(blockName, pt3d, nextnum, z, atValue1);
                                acCurDb.TransactionManager.QueueForGraphicsFlush();
                            }
                            else if (attResult.StringResult == String.Empty)
                            {
                                int nextnum = GetNextPtnum() + 1;
                                AddBlock(blockName, pt3d, nextnum, z, atValue1);
                              
                                // Flushes graphics after each vertex so points show up while the
                                // user answers the following prompts.
                                acCurDb.TransactionManager.QueueForGraphicsFlush();

                            }

                            #endregion
                        }
                    }
                    // One commit covers every point placed during the vertex walk.
                    acTran.Commit();
                }
            }
        }

        /// <summary>
        /// Interpolates elevations between two existing point blocks by straight-line distance. It
        /// then lets the user pick target locations one after another until the picking prompt is
        /// ended.
        /// </summary>
        [CommandMethod("InterpolatePtBetween2Pts")]
        public static void InterpolatePtBetween2Pts()
        {
           
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEditor = acDoc.Editor;

            // Prompt the user to select the two block references

            PromptEntityResult result;


            string[] settings = GetPointSettings();
            string blockName = settings[0];
            string atValue1 = settings[1];
            // The counter is bumped before each placement, so new points are numbered from one
            // above this value.
            int nextnum = GetNextPtnum();

            using (Transaction transaction = acCurDb.TransactionManager.StartTransaction())
            {
                // Prompt the user to select the first block reference
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect first point: ");
                result = acEditor.GetEntity(peo1);

                if (result.Status == PromptStatus.OK)
                {
                    // A direct cast throws InvalidCastException if the picked entity is not a
                    // block reference, and this command has no catch to handle it.
                    BlockReference refPt1 = (BlockReference)transaction.GetObject(result.ObjectId, OpenMode.ForRead);
                    Point3d center1 = refPt1.Position;
                    string elevationAtPt1 = GetAttribute(transaction, refPt1, "ELEV");
                    double elevation1 = Convert.ToDouble(elevationAtPt1);

                    // Prompt the user to select the second block reference
                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect second point: ");
                    PromptEntityResult result2 = acEditor.GetEntity(peo2);

                    if (result2.Status == PromptStatus.OK)
                    {

                        BlockReference refPt2 = (BlockReference)transaction.GetObject(result2.ObjectId, OpenMode.ForRead);
                        Point3d center2 = refPt2.Position;
                        string elevationAtPt2 = GetAttribute(transaction, refPt2, "ELEV");
                        double elevation2 = Convert.ToDouble(elevationAtPt2);
                        // Calculate distance
                        double distanceBetweenpt1andpt2 = new Point2d(center1.X, center1.Y).GetDistanceTo(new Point2d(center2.X, center2.Y));
                        // Grade per unit of distance. For example, elevations 100.00 and 102.00
                        // with positions 40 units apart give Advance = 2 / 40 = 0.05.
                        double Advance = (elevation2 - elevation1) / distanceBetweenpt1andpt2;

                        PromptPointResult ptRes = null;
                        // Each pass asks for one target; the loop repeats while GetPoint returns
                        // OK, so Esc or Enter ends the series.
                        do
                        {
                            // This transaction is started while the outer one is open, so it is
                            // nested: its commit becomes permanent only when the outer transaction
                            // commits.
                            using (Transaction transaction3 = acCurDb.TransactionManager.StartTransaction())
                            {
                                PromptPointOptions pto = new PromptPointOptions("");
                                pto.Message = "\nSelect the target location of new point:";

                                //Display message in command line and wait for user to pick the location
                                ptRes = acDoc.Editor.GetPoint(pto);

                                if (ptRes.Status == PromptStatus.OK)
                                {
                                    Point3d targetLocation = ptRes.Value;

                                    // Get distance between first point and target
                                    double distanceToTargetPoint = new Point2d(targetLocation.X, targetLocation.Y).GetDistanceTo(new Point2d(center1.X, center1.Y));
                                    // The elevation is rounded to two decimals. Continuing the
                                    // example, a target 10 units from the first point gets 100.00
                                    // + 10 × 0.05 = 100.50.
                                    double targetElevation = Math.Round(elevation1 + distanceToTargetPoint * Advance, 2);

                                    nextnum++;

                                    #region Get DESC from user.

                                    PromptStringOptions attOptions = new PromptStringOptions("\n Enter DESC<" + atValue1 + ">: ");
                                    attOptions.AllowSpaces = true;
                                    PromptResult attResult = acDoc.Editor.GetString(attOptions);

                                    if (attResult.StringResult != String.Empty)
                                    {
                                        atValue1 = attResult.StringResult;
                                        AddBlock(blockName, targetLocation, nextnum, targetElevation, atValue1);
                                        // The per-point transaction is committed only after a
                                        // point has been placed. When GetPoint is not OK it is
                                        // simply disposed.
                                        transaction3.Commit();
                                    }
                                    else if (attResult.StringResult == String.Empty)
                                    {
                                        AddBlock(blockName, targetLocation, nextnum, targetElevation, atValue1);
                                        transaction3.Commit();
                                    }
                                    #endregion
                                }
                            }

                            // Runs after every iteration, including the final cancelled pick, so
                            // the last placed point is drawn.
                            acCurDb.TransactionManager.QueueForGraphicsFlush();
                        } while (ptRes.Status == PromptStatus.OK);
                    }
                }

                // This commit finalises everything the nested per-point transactions committed
                // into it.
                transaction.Commit();
            }
        }
        /// <summary>
        /// Interpolates elevations along a lightweight polyline. Distance is measured as path
        /// length from the polyline's start rather than straight-line, so points around bends
        /// follow the grade of the path.
        /// </summary>
        [CommandMethod("InterpolatePtBetween2PtsPoly")]
        public static void InterpolatePtBetween2PtsPoly()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEditor = acDoc.Editor;

            // Prompt the user to select the two block references

            PromptEntityResult result;

            string[] settings = GetPointSettings();
            string blockName = settings[0];
            string atValue1 = settings[1];
            int nextnum = GetNextPtnum();

            using (Transaction transaction = acCurDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a polyline:");
                result = acEditor.GetEntity(peo1);

                if (result.Status == PromptStatus.OK)
                {
                    // This cast is outside the try below, so picking anything other than a
                    // lightweight Polyline throws out of the command.
                    Polyline acrPoly = (Polyline)transaction.GetObject(result.ObjectId, OpenMode.ForRead);

                    // Prompt the user to select the first block reference
                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect first point on polyline: ");
                    result = acEditor.GetEntity(peo2);

                    if (result.Status == PromptStatus.OK)
                    {
                        BlockReference referencePt1 = (BlockReference)transaction.GetObject(result.ObjectId, OpenMode.ForRead);
                        double xPt1 = referencePt1.Position.X;
                        double yPt1 = referencePt1.Position.Y;

                        string ReferenceElevation = GetAttribute(transaction, referencePt1, "ELEV");
                        // The first reference's elevation comes from its ELEV attribute and must
                        // be numeric text.
                        double elevationOfReference1 = Convert.ToDouble(ReferenceElevation);


                        // Prompt the user to select the second block reference
                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect second point on polyline: ");
                        PromptEntityResult result2 = acEditor.GetEntity(peo3);

                        if (result2.Status == PromptStatus.OK)
                        {
                            BlockReference referencePt2 = (BlockReference)transaction.GetObject(result2.ObjectId, OpenMode.ForRead);
                            double xPt2 = referencePt2.Position.X;
                            double yPt2 = referencePt2.Position.Y;

                            string ReferenceElevation2 = GetAttribute(transaction, referencePt2, "ELEV");
                            double elevationOfReference2 = Convert.ToDouble(ReferenceElevation2);

                            // Z is set to the polyline's elevation so that only the plan position
                            // of each block is matched against the polyline. GetDistAtPoint returns the length
                            // along the curve from its start to that point.
                            double refDistance1 = acrPoly.GetDistAtPoint(new Point3d(xPt1, yPt1, acrPoly.Elevation));
                            double refDistance2 = acrPoly.GetDistAtPoint(new Point3d(xPt2, yPt2, acrPoly.Elevation));

                            // The branches order the two references by distance along the
                            // polyline, so the grade is always computed from the nearer reference
                            // toward the farther one. If both sit at the same distance, neither
                            // branch runs and the command ends without asking for targets.
                            if (refDistance2 > refDistance1)
                            {
                                double distanceBetweenpt1andpt2 = refDistance2 - refDistance1;
                                // For example, references at 30 and 70 units along the path with
                                // elevations 10.00 and 14.00 give Advance = 4 / 40 = 0.1 per unit.
                                double Advance = (elevationOfReference2 - elevationOfReference1) / distanceBetweenpt1andpt2;

                                // Any exception inside the picking loop, such as one from
                                // GetDistAtPoint, is written to the command line and ends the
                                // series of picks.
                                try
                                {
                                    PromptPointResult ptRes = null;
                                    do
                                    {
                                        using (Transaction transaction3 = acCurDb.TransactionManager.StartTransaction())
                                        {
                                            PromptPointOptions pto = new PromptPointOptions("");
                                            pto.Message = "\nSelect the center point of block along the polyline:";

                                            //Display message in command line and wait for user to pick the location
                                            ptRes = acDoc.Editor.GetPoint(pto);

                                            if (ptRes.Status == PromptStatus.OK)
                                            {
                                                Point3d targetLocation = ptRes.Value;

                                                // Numbers advance before the description prompt, so
                                                // each picked location consumes one number.
                                                nextnum++;

                                                #region Get DESC from user.

                                                PromptStringOptions attOptions = new PromptStringOptions("\n Enter DESC<" + atValue1 + ">: ");
                                                attOptions.AllowSpaces = true;
                                                PromptResult attResult = acDoc.Editor.GetString(attOptions);

                                                if (attResult.StringResult != String.Empty)
                                                {
                                                    atValue1 = attResult.StringResult;

                                                    // Get distance between first point and target
                                                    double distanceToTargetPoint = acrPoly.GetDistAtPoint(new Point3d(targetLocation.X, targetLocation.Y, acrPoly.Elevation));

                                                    double distanceFromStart = distanceToTargetPoint - refDistance1;

                                                    // With the example values, a pick 50 units along
                                                    // gets 10.00 + (50 − 30) × 0.1 = 12.00. A pick
                                                    // before the first reference gives a negative
                                                    // offset, so its elevation is extrapolated below
                                                    // 10.00.
                                                    double targetElevation = Math.Round(elevationOfReference1 + (distanceFromStart * Advance), 2);

                                                    AddBlock(blockName, targetLocation, nextnum, targetElevation, atValue1);
                                                    acCurDb.TransactionManager.QueueForGraphicsFlush();
                                                    // Graphics are flushed before the commit so each
                                                    // point is visible while the next location is
                                                    // requested.
                                                    transaction3.Commit();
                                                }
                                                else if (attResult.StringResult == String.Empty)
                                                {
                                                    // Get distance between first point and target
                                                    double distanceToTargetPoint = acrPoly.GetDistAtPoint(new Point3d(targetLocation.X, targetLocation.Y, acrPoly.Elevation));

                                                    // This is the same computation as the non-empty
                                                    // branch; only the description differs, here being
                                                    // the unchanged previous default.
                                                    double distanceFromStart = distanceToTargetPoint - refDistance1;

                                                    double targetElevation = Math.Round(elevationOfReference1 + (distanceFromStart * Advance), 2);

                                                    AddBlock(blockName, targetLocation, nextnum, targetElevation, atValue1);
                                                    acCurDb.TransactionManager.QueueForGraphicsFlush();
                                                    transaction3.Commit();
                                                }
                                                #endregion
                                            }
                                        }

                                    } while (ptRes.Status == PromptStatus.OK);
                                }
                                catch (System.Exception ex)
                                {
                                    acEditor.WriteMessage(ex.ToString());
                                }

                            }
                            else if (refDistance1 > refDistance2)
                            {
                                double distanceBetweenpt1andpt2 = refDistance1 - refDistance2;
                                // Here the second reference is nearer the polyline's start, so the
                                // grade runs from it. For example, reference 1 at 70 units (14.00)
                                // and reference 2 at 30 units (10.00) give Advance = 4 / 40 = 0.1.
                                double Advance = (elevationOfReference1 - elevationOfReference2) / distanceBetweenpt1andpt2;

                                try
                                {
                                    PromptPointResult ptRes = null;
                                    do
                                    {
                                        using (Transaction transaction3 = acCurDb.TransactionManager.StartTransaction())
                                        {
                                            PromptPointOptions pto = new PromptPointOptions("");
                                            pto.Message = "\nSelect the center point of block along the polyline:";

                                            //Display message in command line and wait for user to pick the location
                                            ptRes = acDoc.Editor.GetPoint(pto);

                                            if (ptRes.Status == PromptStatus.OK)
                                            {
                                                Point3d targetLocation = ptRes.Value;

                                                nextnum++;

                                                #region Get DESC from user.

                                                PromptStringOptions attOptions = new PromptStringOptions("\n Enter DESC<" + atValue1 + ">: ");
                                                attOptions.AllowSpaces = true;
                                                PromptResult attResult = acDoc.Editor.GetString(attOptions);

                                                if (attResult.StringResult != String.Empty)
                                                {
                                                    atValue1 = attResult.StringResult;

                                                    // Get distance between second point and target
                                                    double distanceToTargetPoint = acrPoly.GetDistAtPoint(new Point3d(targetLocation.X, targetLocation.Y, acrPoly.Elevation));

                                                    // The offset is measured from the second reference,
                                                    // the one nearer the start. With the example, a pick
                                                    // 50 units along gives 10.00 + 20 × 0.1 = 12.00.
                                                    double distanceFromStart = distanceToTargetPoint - refDistance2;

                                                    double targetElevation = Math.Round(elevationOfReference2 + (distanceFromStart * Advance), 2);

                                                    AddBlock(blockName, targetLocation, nextnum, targetElevation, atValue1);
                                                    acCurDb.TransactionManager.QueueForGraphicsFlush();
                                                    transaction3.Commit();
                                                }
                                                else if (attResult.StringResult == String.Empty)
                                                {
                                                    // Get distance between second point and target
                                                    double distanceToTargetPoint = acrPoly.GetDistAtPoint(new Point3d(targetLocation.X, targetLocation.Y, acrPoly.Elevation));

                                                    double distanceFromStart = distanceToTargetPoint - refDistance2;

                                                    double targetElevation = Math.Round(elevationOfReference2 + (distanceFromStart * Advance), 2);

                                                    AddBlock(blockName, targetLocation, nextnum, targetElevation, atValue1);
                                                    acCurDb.TransactionManager.QueueForGraphicsFlush();
                                                    transaction3.Commit();
                                                }
                                                #endregion
                                            }
                                        }

                                    } while (ptRes.Status == PromptStatus.OK);
                                }
                                catch (System.Exception ex)
                                {
                                    // The full exception text, including the stack trace, goes to
                                    // the command line, and the loop stops.
                                    acEditor.WriteMessage(ex.ToString());
                                }
                            }
                        }
                    }
                }

                // This commit makes the points committed by the nested per-point transactions
                // permanent.
                transaction.Commit();
            }

        }
    }
}
