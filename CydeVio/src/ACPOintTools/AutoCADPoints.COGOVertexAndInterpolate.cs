/*
 * Commands that read COGO points and alignments, then either report a grade or create new COGO
 * points at computed elevations. One command only reads two points and an alignment and shows
 * station, elevation and percent-grade figures in a message box. Another walks an alignment's
 * sub-entities and asks for an elevation and description at each vertex. Two others fix a straight
 * grade between two existing points, measured in plan or by alignment station, then keep adding
 * points at picked locations until the user stops. The creating commands take their defaults from
 * GetPointSettings and hand every new point to AddCOGOPt; the interpolating ones open one short
 * transaction per created point inside an outer read transaction.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using containers = Autodesk.AutoCAD.DatabaseServices;
using static System.Math;
using static Autodesk.Civil.ApplicationServices.CivilApplication;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Colors;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Reports both elevations, their difference, the station distance and the percent grade
        /// between two picked COGO points along a picked alignment. Stations are signed by pick
        /// order, so picking the higher station first gives a negative distance, and the grade's
        /// sign follows. Nothing is written, so the transaction is only read from and is disposed
        /// without a commit, which discards it.
        /// </summary>
        [CommandMethod("InfoBetween2COGOPtsAlignment")]
        public static void InfoBetween2COGOPtsAlignment()
        {
            // get the document and database
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction tx = db.TransactionManager.StartTransaction())
            {
                // select the first COGO point
                PromptEntityOptions peo1 = new PromptEntityOptions("Select a COGO point: ");
                PromptEntityResult per1 = ed.GetEntity(peo1);
                // Any status but OK, such as Esc, returns before anything is read, and the using
                // block disposes the transaction.
                if (per1.Status != PromptStatus.OK) return;

                // get the first COGO point
                CogoPoint cogoPoint1 = (CogoPoint)tx.GetObject(per1.ObjectId, OpenMode.ForRead);
                // The cast above throws if the picked entity is not a COGO point. The unrounded
                // elevation feeds the grade; the rounded copy is only for the message.
                double pt1Elev = cogoPoint1.Elevation;
                double pt1ElevR = Round(pt1Elev, 3);
                // Only X and Y are kept; the station lookup below rebuilds the point at elevation
                // zero from them.
                double pt1X = cogoPoint1.Location.X;
                double pt1Y = cogoPoint1.Location.Y;

                // select the next COGO point
                PromptEntityOptions peo2 = new PromptEntityOptions("Select next COGO point: ");
                PromptEntityResult per2 = ed.GetEntity(peo2);
                if (per2.Status != PromptStatus.OK) return;

                // get the second COGO point
                CogoPoint cogoPoint2 = (CogoPoint)tx.GetObject(per2.ObjectId, OpenMode.ForRead);
                double pt2Elev = cogoPoint2.Elevation;
                double pt2ElevR = Round(pt2Elev, 3);

                double pt2X = cogoPoint2.Location.X;
                double pt2Y = cogoPoint2.Location.Y;

                // select an alignment

                PromptEntityOptions peo3 = new PromptEntityOptions("Select an alignment: ");
                // GetEntity accepts any entity type here; the cast that follows throws if the pick
                // is not an alignment.
                PromptEntityResult per3 = ed.GetEntity(peo3);
                if (per3.Status != PromptStatus.OK) return;

                // get the alignment
                Alignment alignment = (Alignment)tx.GetObject(per3.ObjectId, OpenMode.ForRead);

                //calculate the distance along the alignment lines
                double stationOnAlignment1 = alignment.GetDistAtPoint(new Point3d(pt1X, pt1Y, 0.0));
                // Both stations come from points at Z zero, so they depend only on plan position;
                // rounding to three decimals is for display alone.
                double stationR1 = Round(stationOnAlignment1, 3);
                double stationOnAlignment2 = alignment.GetDistAtPoint(new Point3d(pt2X, pt2Y, 0.0));
                double stationR2 = Round(stationOnAlignment2, 3);

                // Signed difference in pick order. Example: stations 10.000 and 60.000 give
                // 50.000, and picked the other way round give -50.000.
                double distance = stationOnAlignment2 - stationOnAlignment1;
                double distanceR = Round(distance, 3);

                double deltaElev = (pt2Elev - pt1Elev);
                double deltaElevR = Round(deltaElev, 3);

                // Percent grade from unrounded values: a rise of 1.0 over a distance of 50.0 gives
                // 2.0. When both points share a station the distance is zero, and the double
                // division yields infinity or NaN rather than throwing.
                double grade = (deltaElev / distance) * 100.0;
                double gradeR = Round(grade, 3);

                // The modal Windows Forms box holds the command until it is closed.
                MessageBox.Show($"Pt1 ELEV {pt1ElevR}\n Pt2 ELEV = {pt2ElevR}\n delta = {deltaElevR}\n distance between points on polyline = {distanceR}\n grade = {gradeR}", "Info");



            }
        }
        /// <summary>
        /// Places a COGO point at each vertex of a picked alignment, asking for an elevation and a
        /// description each time. Sub-entity start points are visited in the order of the Entities
        /// collection and each entity's indexer, and the end point of the final sub-entity comes
        /// last. The four nested branches repeat the same steps for each mix of typed or empty
        /// elevation and description, so a change to one branch usually has to be copied into all
        /// four.
        /// </summary>
        [CommandMethod("AddCOGOPtAtVertexAlignment")]
        public static void AddCOGOPtAtVertexAlignment()
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            // The alignment prompt comes before the settings are read; if the pick is not an
            // alignment, the as-cast below gives null and the command only commits an empty
            // transaction.
            PromptEntityResult perAlignment = ed.GetEntity("Select an alignment");
            // Element 0 is passed unchanged as the last argument of every AddCOGOPt call; element
            // 1 is only the first default description, which later typed descriptions replace.
            string[] pointSettings = GetPointSettings();
            string pointCogoDesc = pointSettings[0];
            string pointDesc = pointSettings[1];
            // Elevations are held as the text last accepted and shown as the default in the
            // prompt; the starting "0.00" converts to zero.
            string elev1 = "0.00";
            string elev2 = "0.00";

            if (perAlignment.Status == PromptStatus.OK)
            {

                // Every exit commits this transaction, including Esc at any prompt and invalid
                // elevation text, so it never ends with an abort.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    DBObject alignObj = trans.GetObject(perAlignment.ObjectId, OpenMode.ForRead);
                    Alignment alignment = alignObj as Alignment;
                    // A pick that is not an alignment skips all prompts and goes straight to the
                    // commit.
                    if (alignment != null)
                    {
                        foreach (AlignmentEntity ent in alignment.Entities)
                        {
                            // i is fixed at the entity's last sub-entity index while j runs from 0
                            // up to it, so each sub-entity is visited once, first to last. An
                            // entity with a SubEntityCount of 0 makes i equal -1, and the body
                            // never runs.
                            for (int i = ent.SubEntityCount - 1, j = 0; j <= i; j++)
                            {
                                AlignmentSubEntity subEnt = ent[j];
                                // Point2d has no elevation, so the new point's Z always comes from
                                // the answer to the elevation prompt.
                                Point2d startPt = subEnt.StartPoint;
                                PromptStringOptions pSOpts = new PromptStringOptions("\nELEV<" + elev1 + ">:");
                                PromptResult pRSpointElev1 = ed.GetString(pSOpts);
                                // Esc here stops the whole command; vertices not yet reached get
                                // no point, and points already added are kept by the commit.
                                if (pRSpointElev1.Status != PromptStatus.OK) { trans.Commit(); return; }
                                // An empty answer keeps the previous elevation text, and text that
                                // is not a number ends the command as Esc does. elev1 is declared
                                // outside the loops, so the last typed value becomes the default for
                                // the next vertex, starting from "0.00".
                                if (pRSpointElev1.StringResult != string.Empty)
                                {
                                    double pt1E;
                                    if (!double.TryParse(pRSpointElev1.StringResult, out pt1E)) { trans.Commit(); return; }
                                    elev1 = pRSpointElev1.StringResult;
                                    // The description default is shared by start and end prompts,
                                    // and a typed description replaces it for every vertex that
                                    // follows.
                                    PromptStringOptions pSOptsDesc = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                    PromptResult pRSpointDesc1 = ed.GetString(pSOptsDesc);
                                    if (pRSpointDesc1.Status != PromptStatus.OK) { trans.Commit(); return; }
                                    if (pRSpointDesc1.StringResult != string.Empty)
                                    {
                                        pointDesc = pRSpointDesc1.StringResult;
                                        // AddCOGOPt receives the elevation twice: as the point's Z
                                        // and as a separate argument.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, pt1E), pointDesc, pt1E, pointCogoDesc);
                                        // Only the last sub-entity of the alignment's last entity
                                        // also gets a point at its end vertex. Inner vertices are
                                        // covered by the next sub-entity's or entity's start
                                        // point, so each vertex gets one point.
                                        if (subEnt == ent[i] && ent.EntityId == alignment.Entities.LastEntity)
                                        {
                                            // This end-vertex prompt comes right after the final
                                            // start point is added, so it is the last question of
                                            // the run.
                                            Point2d endPt = subEnt.EndPoint;
                                            PromptStringOptions pSOpts2 = new PromptStringOptions("\nELEV<" + elev2 + ">:");
                                            PromptResult pRSpointElev2 = ed.GetString(pSOpts2);
                                            if (pRSpointElev2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                            // elev2 is separate from elev1, so the end vertex
                                            // has its own default.
                                            if (pRSpointElev2.StringResult != string.Empty)
                                            {
                                                double pt2E;
                                                // Non-numeric end-elevation text stops the command
                                                // after the final start point has already been
                                                // added.
                                                if (!double.TryParse(pRSpointElev2.StringResult, out pt2E)) { trans.Commit(); return; }
                                                elev2 = pRSpointElev2.StringResult;
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    // Same call as for a start vertex, using the end
                                                    // point and the end elevation.
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                            }
                                            else if (pRSpointElev2.StringResult == string.Empty)
                                            {
                                                // elev2 changes only inside these end-vertex blocks,
                                                // so an empty answer takes its current text, "0.00"
                                                // unless a number was accepted here earlier.
                                                double pt2E = Convert.ToDouble(elev2);
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                            }
                                        }
                                    }
                                    else if (pRSpointDesc1.StringResult == string.Empty)
                                    {
                                        // An empty start description keeps the current default;
                                        // the end-vertex step that follows matches the one in the
                                        // typed-description branch.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, pt1E), pointDesc, pt1E, pointCogoDesc);
                                        if (subEnt == ent[i] && ent.EntityId == alignment.Entities.LastEntity)
                                        {
                                            Point2d endPt = subEnt.EndPoint;
                                            PromptStringOptions pSOpts2 = new PromptStringOptions("\nELEV<" + elev2 + ">:");
                                            PromptResult pRSpointElev2 = ed.GetString(pSOpts2);
                                            if (pRSpointElev2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                            if (pRSpointElev2.StringResult != string.Empty)
                                            {
                                                double pt2E;
                                                if (!double.TryParse(pRSpointElev2.StringResult, out pt2E)) { trans.Commit(); return; }
                                                elev2 = pRSpointElev2.StringResult;
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);
                                            }
                                            else if (pRSpointElev2.StringResult == string.Empty)
                                            {
                                                double pt2E = Convert.ToDouble(elev2);
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);
                                            }
                                        }
                                    }
                                }
                                else if (pRSpointElev1.StringResult == string.Empty)
                                {
                                    // An empty start elevation reuses the stored text; because
                                    // that text is "0.00" or has already passed TryParse, this
                                    // conversion does not fail.
                                    double pt1E = Convert.ToDouble(elev1);
                                    PromptStringOptions pSOptsDesc = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                    PromptResult pRSpointDesc1 = ed.GetString(pSOptsDesc);
                                    if (pRSpointDesc1.Status != PromptStatus.OK) { trans.Commit(); return; }
                                    if (pRSpointDesc1.StringResult != string.Empty)
                                    {
                                        pointDesc = pRSpointDesc1.StringResult;
                                        // From here the branch runs as the typed-elevation branch
                                        // does, with pt1E taken from the stored default.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, pt1E), pointDesc, pt1E, pointCogoDesc);
                                        if (subEnt == ent[i] && ent.EntityId == alignment.Entities.LastEntity)
                                        {
                                            Point2d endPt = subEnt.EndPoint;
                                            PromptStringOptions pSOpts2 = new PromptStringOptions("\nELEV<" + elev2 + ">:");
                                            PromptResult pRSpointElev2 = ed.GetString(pSOpts2);
                                            if (pRSpointElev2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                            if (pRSpointElev2.StringResult != string.Empty)
                                            {
                                                double pt2E;
                                                if (!double.TryParse(pRSpointElev2.StringResult, out pt2E)) { trans.Commit(); return; }
                                                elev2 = pRSpointElev2.StringResult;
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                            }
                                            else if (pRSpointElev2.StringResult == string.Empty)
                                            {
                                                double pt2E = Convert.ToDouble(elev2);
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                            }
                                        }
                                    }
                                    else if (pRSpointDesc1.StringResult == string.Empty)
                                    {
                                        // Both answers empty: the point takes the current default
                                        // elevation and description. Example: after typing 101.5
                                        // at one vertex, pressing Enter twice at each of the next
                                        // two vertices places both at 101.5 with the same
                                        // description.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, pt1E), pointDesc, pt1E, pointCogoDesc);
                                        if (subEnt == ent[i] && ent.EntityId == alignment.Entities.LastEntity)
                                        {
                                            Point2d endPt = subEnt.EndPoint;
                                            PromptStringOptions pSOpts2 = new PromptStringOptions("\nELEV<" + elev2 + ">:");
                                            PromptResult pRSpointElev2 = ed.GetString(pSOpts2);
                                            if (pRSpointElev2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                            if (pRSpointElev2.StringResult != string.Empty)
                                            {
                                                double pt2E;
                                                if (!double.TryParse(pRSpointElev2.StringResult, out pt2E)) { trans.Commit(); return; }
                                                elev2 = pRSpointElev2.StringResult;
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);
                                            }
                                            else if (pRSpointElev2.StringResult == string.Empty)
                                            {
                                                // Empty end elevation combined with empty start
                                                // answers: the end point uses elev2's current text
                                                // and the prompt's description default.
                                                double pt2E = Convert.ToDouble(elev2);
                                                PromptStringOptions pSOptsDesc2 = new PromptStringOptions("\nDESC<" + pointDesc + ">");
                                                PromptResult pRSpointDesc2 = ed.GetString(pSOptsDesc2);
                                                if (pRSpointDesc2.Status != PromptStatus.OK) { trans.Commit(); return; }
                                                if (pRSpointDesc2.StringResult != string.Empty)
                                                {
                                                    pointDesc = pRSpointDesc2.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);

                                                }
                                                else if (pRSpointDesc2.StringResult == string.Empty)
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, pt2E), pointDesc, pt2E, pointCogoDesc);
                                            }

                                        }
                                    }
                                }

                            }

                        }

                    }
                    // Save the new object to the database
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// Creates COGO points at picked locations, with elevations interpolated linearly in plan
        /// from two picked COGO points. The grade is fixed once from the two points; each loop pass
        /// then asks for a location and a description and adds one point in its own nested
        /// transaction, so points created before a stop remain committed. A description typed for
        /// one point becomes the default for the next.
        /// </summary>
        [CommandMethod("InterpolateCOGOPtBetween2COGOPts")]
        public static void InterpolateCOGOPtBetween2COGOPts()
        {
            // get the document and database
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityResult per1;
            // Read before any prompt, so the first description prompt already shows the settings'
            // default.
            string[] pointSettings = GetPointSettings();
            string pointCogoDesc = pointSettings[0];
            string pointDesc = pointSettings[1];

            // The outer transaction only reads the two source points; it stays open through the
            // whole pick loop and is committed after it.
            using (Transaction tx = db.TransactionManager.StartTransaction())
            {
                // select the first COGO point
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a COGO point: ");
                per1 = ed.GetEntity(peo1);
                if (per1.Status != PromptStatus.OK) return;

                // get the first COGO point
                CogoPoint cogoPoint1 = (CogoPoint)tx.GetObject(per1.ObjectId, OpenMode.ForRead);
                // Location keeps its Z, but only X and Y enter the distances below; the elevation
                // is read separately.
                Point3d pointLoc1 = cogoPoint1.Location;
                double pt1Elev = cogoPoint1.Elevation;


                // select the next COGO point
                PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a COGO point: ");
                PromptEntityResult per2 = ed.GetEntity(peo2);
                if (per2.Status != PromptStatus.OK) return;

                // get the second COGO point
                CogoPoint cogoPoint2 = (CogoPoint)tx.GetObject(per2.ObjectId, OpenMode.ForRead);
                Point3d pointLoc2 = cogoPoint2.Location;
                double pt2Elev = cogoPoint2.Elevation;

                // Horizontal distance between the two source points, ignoring Z.
                double distance = new Point2d(pointLoc1.X, pointLoc1.Y).GetDistanceTo(new Point2d(pointLoc2.X, pointLoc2.Y));
                // Rise per unit of plan distance, not a percent. Example: elevations 100 and 102
                // lying 50 apart give 0.04. Source points with the same X and Y make the distance
                // zero and the grade infinite or NaN.
                double grade = (pt2Elev - pt1Elev) / distance;

                PromptPointResult ppr;
                do
                {
                    // Each new point gets its own transaction, committed right after AddCOGOPt; a
                    // break leaves it uncommitted, and disposing it discards it.
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        PromptPointOptions ppo = new PromptPointOptions("")
                        {
                            Message = "\nSelect the center point of COGO point:"
                        };
                        ppr = acApp.DocumentManager.MdiActiveDocument.Editor.GetPoint(ppo);
                        // Cancelling or pressing Enter at the point prompt, or cancelling the
                        // description, ends the loop. The outer transaction then commits.
                        if (ppr.Status != PromptStatus.OK) break;
                        Point3d selectedPoint = ppr.Value;
                        // The plan distance is measured from the first point in any direction, with no
                        // sign. A pick on the far side of point 1 from point 2 still rises toward
                        // point 2's elevation, and picks beyond point 2 extrapolate.
                        double distancePoints = new Point2d(pointLoc1.X, pointLoc1.Y).GetDistanceTo(new Point2d(selectedPoint.X, selectedPoint.Y));
                        // With the grade from the example above, a pick 25 from point 1 gives 100
                        // + 25 × 0.04 = 101.00; the value is rounded to two decimals before the
                        // point is created.
                        double elev = Round(pt1Elev + (distancePoints * grade), 2);

                            // AllowSpaces lets a description contain spaces instead of the space
                            // bar ending the entry.
                            PromptStringOptions pSOpts = new PromptStringOptions("\n Enter DESC<" + pointDesc + ">: ")
                                {
                                AllowSpaces = true
                                };
                            PromptResult rPSresult = acApp.DocumentManager.MdiActiveDocument.Editor.GetString(pSOpts);
                            if (rPSresult.Status != PromptStatus.OK) break;
                        // A typed description becomes the default for the next point, and an empty
                        // answer keeps the current one; both paths add the point at the picked
                        // location with the interpolated elevation.
                        if (rPSresult.StringResult != string.Empty)
                        {
                            pointDesc = rPSresult.StringResult;
                            AddCOGOPt(selectedPoint, pointDesc, elev, pointCogoDesc);
                            transaction.Commit();
                        }
                        else if (rPSresult.StringResult == string.Empty)
                        {
                            AddCOGOPt(selectedPoint, pointDesc, elev, pointCogoDesc);
                            transaction.Commit();
                        }
                    }

                    //refresh graphics
                    db.TransactionManager.QueueForGraphicsFlush();

                } while (ppr.Status == PromptStatus.OK);

                // Reached once the pick loop has ended; the outer transaction was only read from.
                tx.Commit();
            }

        }
        /// <summary>
        /// Works like the plan interpolation, but measures along the alignment: two source points
        /// fix a grade per station unit, and each picked location gets the elevation at its own
        /// station. When both source points share a station, neither branch runs and the command
        /// ends without asking for locations.
        /// </summary>
        [CommandMethod("InterpolateCOGOPtBetween2PtsAlignment")]
        public static void InterpolateCOGOPtBetween2PtsAlignment()
        {
            // get the document and database
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityResult per1;
            string[] pointSettings = GetPointSettings();
            string pointCogoDesc = pointSettings[0];
            // The default description is shared by every point created in this run and is updated
            // when one is typed.
            string pointDesc = pointSettings[1];

            using (Transaction tx = db.TransactionManager.StartTransaction())
            {
                // select the first Alignment
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect an alignment:");
                per1 = ed.GetEntity(peo1);
                if (per1.Status != PromptStatus.OK) return;

                // get the first Alignment
                Alignment alignment = (Alignment)tx.GetObject(per1.ObjectId, OpenMode.ForRead);

                // select the second COGO point
                PromptEntityOptions cogoPtSelect = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                PromptEntityResult perCogoPt1 = ed.GetEntity(cogoPtSelect);
                // A status other than OK at either point prompt returns before any point is
                // created.
                if (perCogoPt1.Status != PromptStatus.OK) return;

                // get the second COGO point
                CogoPoint cogoPoint1 = (CogoPoint)tx.GetObject(perCogoPt1.ObjectId, OpenMode.ForRead);
                double cogoPoint1X = cogoPoint1.Location.X;
                double cogoPoint1Y = cogoPoint1.Location.Y;
                // The elevation comes from the COGO point itself, not from the alignment.
                double pt1ElevCogoPt=cogoPoint1.Elevation;

                // select the third COGO point
                PromptEntityOptions cogoPtSelect2 = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                PromptEntityResult perCogoPt2 = ed.GetEntity(cogoPtSelect2);
                if (perCogoPt2.Status != PromptStatus.OK) return;

                // get the third COGO point
                CogoPoint cogoPoint2 = (CogoPoint)tx.GetObject(perCogoPt2.ObjectId, OpenMode.ForRead);
                double cogoPoint2X = cogoPoint2.Location.X;
                double cogoPoint2Y = cogoPoint2.Location.Y;
                double pt2ElevCogoPt = cogoPoint2.Elevation;

                // The stations are taken at the alignment's points closest to the COGO points,
                // so a point's elevation doesn't take it off the alignment.
                double stationOnAlignment1 = alignment.GetDistAtPoint(alignment.GetClosestPointTo(cogoPoint1.Location, false));
                double stationOnAlignment2 = alignment.GetDistAtPoint(alignment.GetClosestPointTo(cogoPoint2.Location, false));

                // The two branches differ only in how distance and grade are written; both give
                // the same slope, and both measure each picked station from point 1. Example:
                // stations 100 and 200 with elevations 50 and 52 give 0.02 per station unit.
                if (stationOnAlignment2 > stationOnAlignment1)
                {
                    double distance = stationOnAlignment2-stationOnAlignment1;
                    // Rise per station unit from point 1 to point 2; it may be negative when point
                    // 2 is lower.
                    double grade = (pt2ElevCogoPt-pt1ElevCogoPt) / distance;
                    // An exception thrown anywhere in the loop is caught below and written to the
                    // command line, which ends the loop; points committed before it stay.
                    try
                    {
                        PromptPointResult ppr;
                        do
                        {
                            // One transaction per created point, as in the plan version.
                            using (Transaction transaction = db.TransactionManager.StartTransaction())
                            {
                                PromptPointOptions ppo = new PromptPointOptions("")
                                {
                                    Message = "\nSelect the center point of COGO point along the alignment:"
                                };
                                ppr = acApp.DocumentManager.MdiActiveDocument.Editor.GetPoint(ppo);
                                // Any status but OK at the location prompt ends the loop without
                                // creating a point.
                                if (ppr.Status != PromptStatus.OK) break;
                                Point3d selectedPoint = ppr.Value;

                                PromptStringOptions pSOpts = new PromptStringOptions("\n Enter DESC<" + pointDesc + ">: ")
                                {
                                    AllowSpaces = true
                                };
                                PromptResult rPSresult = acApp.DocumentManager.MdiActiveDocument.Editor.GetString(pSOpts);
                                if (rPSresult.Status != PromptStatus.OK) break;
                                if (rPSresult.StringResult != string.Empty)
                                {
                                    pointDesc = rPSresult.StringResult;
                                    // The station is taken at the picked point itself, not at its
                                    // closest point on the alignment as it was for the source
                                    // points.
                                    double stationOnAlignmentleader = alignment.GetDistAtPoint(selectedPoint);
                                    // Signed offset from point 1's station, so picks before point
                                    // 1 extrapolate along the same grade. Example: station 150
                                    // with the grade above gives 50 + 50 × 0.02 = 51.00.
                                    double distPointsleader = stationOnAlignmentleader - stationOnAlignment1;
                                    double elevations = Round(pt1ElevCogoPt + (distPointsleader * grade), 2);
                                    AddCOGOPt(selectedPoint, pointDesc, elevations, pointCogoDesc);

                                    //refresh graphics
                                    db.TransactionManager.QueueForGraphicsFlush();
                                    transaction.Commit();
                                }
                                else if (rPSresult.StringResult == string.Empty)
                                {
                                    // Same station and elevation calculation as the branch above,
                                    // with the description left at its current default.
                                    double stationOnAlignmentleader = alignment.GetDistAtPoint(selectedPoint);
                                    double distPointsleader = stationOnAlignmentleader - stationOnAlignment1;
                                    double elevations = Round(pt1ElevCogoPt + (distPointsleader * grade), 2);
                                    AddCOGOPt(selectedPoint, pointDesc, elevations, pointCogoDesc);

                                    //refresh graphics
                                    db.TransactionManager.QueueForGraphicsFlush();
                                    transaction.Commit();
                                }
                            }
                        } while (ppr.Status == PromptStatus.OK);
                    }
                    catch (System.Exception ex)
                    {
                        // Exception.ToString includes the type, the message and the stack trace,
                        // all written to the command line.
                        ed.WriteMessage(ex.ToString());
                    }
                }
                else if (stationOnAlignment1 > stationOnAlignment2)
                {
                    // Here point 1 has the higher station; both the numerator and the denominator
                    // change sign, so the slope matches the other branch. Example: stations 200
                    // and 100 with elevations 52 and 50 give 2 / 100 = 0.02.
                    double distance = stationOnAlignment1-stationOnAlignment2;
                    double grade = (pt1ElevCogoPt - pt2ElevCogoPt) / distance;
                    try
                    {
                        PromptPointResult ppr;
                        do
                        {
                            using (Transaction transaction = db.TransactionManager.StartTransaction())
                            {
                                PromptPointOptions ppo = new PromptPointOptions("")
                                {
                                    Message = "\nSelect the center point of COGO point along the alignment:"
                                };
                                ppr = acApp.DocumentManager.MdiActiveDocument.Editor.GetPoint(ppo);
                                if (ppr.Status != PromptStatus.OK) break;
                                Point3d selectedPoint = ppr.Value;

                                PromptStringOptions pSOpts = new PromptStringOptions("\n Enter DESC<" + pointDesc + ">: ")
                                {
                                    AllowSpaces = true
                                };
                                PromptResult rPSresult = acApp.DocumentManager.MdiActiveDocument.Editor.GetString(pSOpts);
                                if (rPSresult.Status != PromptStatus.OK) break;
                                if (rPSresult.StringResult != string.Empty)
                                {
                                    pointDesc = rPSresult.StringResult;
                                    double stationOnAlignmentleader = alignment.GetDistAtPoint(selectedPoint);
                                    // Still measured from point 1, now the higher station: a pick
                                    // at station 150 gives -50, and 52 + (-50 × 0.02) = 51.00, the
                                    // same as the other branch for the same geometry.
                                    double distPointsleader = stationOnAlignmentleader - stationOnAlignment1;
                                    double elevations = Round(pt1ElevCogoPt + (distPointsleader * grade), 2);
                                    AddCOGOPt(selectedPoint, pointDesc, elevations, pointCogoDesc);

                                    //refresh graphics
                                    db.TransactionManager.QueueForGraphicsFlush();
                                    transaction.Commit();
                                }
                                else if (rPSresult.StringResult == string.Empty)
                                {
                                    double stationOnAlignmentleader = alignment.GetDistAtPoint(selectedPoint);
                                    double distPointsleader = stationOnAlignmentleader - stationOnAlignment1;
                                    // Rounded to two decimals, as in the typed-description path.
                                    double elevations = Round(pt1ElevCogoPt + (distPointsleader * grade), 2);
                                    AddCOGOPt(selectedPoint, pointDesc, elevations, pointCogoDesc);

                                    //refresh graphics
                                    db.TransactionManager.QueueForGraphicsFlush();
                                    transaction.Commit();
                                }
                            }

                        } while (ppr.Status == PromptStatus.OK);
                    }
                    catch (System.Exception ex)
                    {
                        ed.WriteMessage(ex.ToString());
                    }

                }

                // Reached after either loop ends, after an exception is reported, or at once when
                // the two stations are equal; the outer transaction was only read from.
                tx.Commit();
            }
               
        }
    }
}
