/*
 * Defines four commands that read and create COGO points in the active drawing. The first reports
 * two picked points' elevations, their difference, their signed distance along a picked alignment
 * and the rise over that distance in a message box. The second walks every sub-entity of a picked
 * alignment and places a point at each start point, plus the end point of each entity's last
 * sub-entity. For each of those points it prompts for an elevation and a description, offering the
 * previous answer as the default. The last two commands take two picked points and derive an
 * elevation change per unit of straight distance or per unit of station. They then keep placing
 * points at picked locations until a pick is not OK. All three placing commands take their point
 * style and first default description from GetPointSettings and create every point through
 * AddCOGOPt.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DataShortcuts;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Registered under the name in the attribute; users run it by typing that name at the
        /// command line.
        /// </summary>
        [CommandMethod("InfoBetween2COGOPtsAlignment")]
        public static void InfoBetween2COGOPtsAlignment()
        {
            // The database and the editor both come from the document that is active when the
            // command starts, so all prompts and reads stay on that one drawing.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The transaction only opens the picked objects for reading their values; each prompt
            // that does not return OK skips everything nested under it, so the command just ends.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("Select a COGO point: ");
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    // The prompt does not filter entity types, so picking anything other than a
                    // COGO point makes this cast throw InvalidCastException.
                    CogoPoint pt = (CogoPoint)tr.GetObject(per.ObjectId, OpenMode.ForRead);
                    double pTElev = pt.Elevation;
                    // Rounded to three decimals only for the message; the unrounded elevation is
                    // kept for the difference and the grade so rounding is not compounded.
                    double pTElevv = Math.Round(pTElev, 3);
                    // Only X and Y are kept; they are later combined with Z = 0 to build the point
                    // whose distance along the alignment is looked up.
                    double roundPts = (pt.Location.X);
                    double roundPts1 = (pt.Location.Y);

                    PromptEntityOptions per1 = new PromptEntityOptions("Select next COGO point: ");
                    PromptEntityResult per2 = ed.GetEntity(per1);

                    if (per2.Status == PromptStatus.OK)
                    {
                        CogoPoint pt2 = (CogoPoint)tr.GetObject(per2.ObjectId, OpenMode.ForRead);
                        double pt2Elev = pt2.Elevation;
                        double pt2Elevv = Math.Round(pt2Elev, 3);
                        double roundPts2 = (pt2.Location.X);
                        double roundPts3 = (pt2.Location.Y);

                        // The third pick must be an alignment; the cast below throws for any other
                        // entity.
                        PromptEntityOptions peo2 = new PromptEntityOptions("Select an alignment: ");
                        PromptEntityResult per3 = ed.GetEntity(peo2);
                        if (per3.Status == PromptStatus.OK)
                        {
                            Alignment align = (Alignment)tr.GetObject(per3.ObjectId, OpenMode.ForRead);
                            // GetDistAtPoint returns the distance along the alignment at this plan
                            // position; the same lookup for the second point follows.
                            double stations = align.GetDistAtPoint(new Point3d(roundPts, roundPts1, 0));
                            double stat1 = Math.Round(stations, 3);

                            double stations1 = align.GetDistAtPoint(new Point3d(roundPts2, roundPts3, 0));
                            double stat2 = Math.Round(stations1, 3);

                            // The distance is signed: it is positive when the second point lies
                            // farther along the alignment and negative otherwise. Because the
                            // elevation difference is taken in the same order, the sign of grade1
                            // shows the slope in the direction of increasing distance.
                            double length = stations1 - stations;
                            double length1 = Math.Round(length, 3);

                            double delta1 = pt2Elev - pTElev;
                            double delta2 = Math.Round(delta1, 3);

                            // Rise over run on unrounded values: elevations 100 and 102 at
                            // distances 0 and 200 give 2 / 200 = 0.01. If both points yield the
                            // same distance, length is 0 and the double division gives infinity or
                            // NaN rather than throwing.
                            double grade1 = (pt2Elev - pTElev) / length;
                            double grade2 = (grade1 * 100);
                            double grade3 = Math.Round(grade2, 3);

                            // Shows the rounded values in a modal box captioned Info; the command
                            // does not return until the box is dismissed.
                            MessageBox.Show($"Pt1 ELEV {pTElevv}\n Pt2 ELEV = {pt2Elevv}\n delta = {delta2}\n distance between points on polyline = {length1}\n grade = {grade3}", "Info");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registered under the name in the attribute; places points at the vertices of a picked
        /// alignment.
        /// </summary>
        [CommandMethod("AddCOGOPtAtVertexAlignment")]
        public static void AddCOGOPtAtVertexAlignment()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            // This pick accepts any entity; whether it is an alignment is checked later by the as
            // cast, and the settings below are read even when the pick is cancelled.
            PromptEntityResult ptres = ed.GetEntity("Select an alignment");
            // Index 0 is used as the style of every point this command places and index 1 as the
            // first default description, so the array must have at least two elements or indexing
            // throws.
            string[] pointSettings = GetPointSettings();
            string style = pointSettings[0];
            string desc = pointSettings[1];

            // These are the defaults shown in the elevation prompts, and each is replaced by the
            // last answer that is a number. Start-point and end-point elevations keep separate
            // defaults.
            string startElev = "0.00";
            string endElev = "0.00";

            if (ptres.Status == PromptStatus.OK)
            {
                // A single transaction covers the whole walk and is committed once afterwards,
                // even when the entity is not an alignment and nothing was added.
                Transaction tr = db.TransactionManager.StartTransaction();

                using (tr)
                {
                    DBObject obj = tr.GetObject(ptres.ObjectId, OpenMode.ForRead);
                    // as gives null for any other entity type, which skips the walk instead of
                    // throwing.
                    Alignment aln = obj as Alignment;

                    if (aln != null)
                    {
                        // Every sub-entity contributes its start point, and only the last one of
                        // the last entity also contributes its end point, so each vertex gets one
                        // point.
                        foreach (AlignmentEntity aEnt in aln.Entities)
                        {
                            int endCounter = aEnt.SubEntityCount;
                            for (int i = 0; i < endCounter; i++)
                            {
                                AlignmentSubEntity aSubEnt = aEnt[i];
                                Point2d startPt = aSubEnt.StartPoint;
                                PromptStringOptions pr1 = new PromptStringOptions("\nELEV<" + startElev + ">:");
                                PromptResult pr2 = ed.GetString(pr1);
                                if (pr2.Status != PromptStatus.OK)
                                {
                                    tr.Commit();
                                    return;
                                }
                                // A non-empty reply becomes the new default; text that is not a
                                // number ends the command as Esc does. An empty reply goes
                                // to the else branch further down, which parses the stored default
                                // instead. All four combinations of empty and non-empty elevation
                                // and description run the same placement and end-point steps.
                                if (pr2.StringResult != string.Empty)
                                {
                                    double startElv;
                                    if (!double.TryParse(pr2.StringResult, out startElv)) { tr.Commit(); return; }
                                    startElev = pr2.StringResult;
                                    // The description prompt also defaults to the last answer.
                                    // AllowSpaces is not set here, so pressing space ends the
                                    // entry.
                                    PromptStringOptions pr3 = new PromptStringOptions("\nDESC<" + desc + ">");
                                    PromptResult pr4 = ed.GetString(pr3);
                                    if (pr4.Status != PromptStatus.OK)
                                    {
                                        tr.Commit();
                                        return;
                                    }
                                    if (pr4.StringResult != string.Empty)
                                    {
                                        desc = pr4.StringResult;
                                        // The 2D vertex gets the entered elevation as its Z, and
                                        // the same value is also passed separately as the
                                        // elevation argument.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, startElv), desc, startElv, style);

                                        // True only for the last sub-entity of the last entity,
                                        // the only end point that no start point covers.
                                        if (aSubEnt == aEnt[endCounter - 1] && aEnt.EntityId == aln.Entities.LastEntity)
                                        {
                                            Point2d endPt = aSubEnt.EndPoint;
                                            // The end elevation prompt uses its own default
                                            // endElev, not the start elevation just entered.
                                            PromptStringOptions pr5 = new PromptStringOptions("\nELEV<" + endElev + ">:");
                                            PromptResult pr6 = ed.GetString(pr5);
                                            if (pr6.Status != PromptStatus.OK) { tr.Commit(); return; }
                                            if (pr6.StringResult != string.Empty)
                                            {
                                                double endElevation;
                                                if (!double.TryParse(pr6.StringResult, out endElevation)) { tr.Commit(); return; }
                                                endElev = pr6.StringResult;
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    // An empty description reply places the point with
                                                    // desc unchanged from the previous point.
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                            else if (pr6.StringResult == string.Empty)
                                            {
                                                // An empty end elevation reply parses the stored
                                                // endElev, 0.00.
                                                double endElevation = Convert.ToDouble(endElev);
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                        }
                                    }
                                    else if (pr4.StringResult == string.Empty)
                                    {
                                        // This is the same placement with the unchanged
                                        // description; the end-point steps that follow repeat the
                                        // first branch step for step.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, startElv), desc, startElv, style);
                                        if (aSubEnt == aEnt[endCounter - 1] && aEnt.EntityId == aln.Entities.LastEntity)
                                        {
                                            Point2d endPt = aSubEnt.EndPoint;
                                            PromptStringOptions pr5 = new PromptStringOptions("\nELEV<" + endElev + ">:");
                                            PromptResult pr6 = ed.GetString(pr5);
                                            if (pr6.Status != PromptStatus.OK) { tr.Commit(); return; }
                                            if (pr6.StringResult != string.Empty)
                                            {
                                                double endElevation;
                                                if (!double.TryParse(pr6.StringResult, out endElevation)) { tr.Commit(); return; }
                                                endElev = pr6.StringResult;
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                            else if (pr6.StringResult == string.Empty)
                                            {
                                                double endElevation = Convert.ToDouble(endElev);
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (pr2.StringResult == string.Empty) 
                                {
                                    // An empty elevation reply parses the stored default. If the
                                    // first vertex was answered 12.5 and the second left empty,
                                    // the second vertex also gets 12.5; before any answer the
                                    // default is 0.00.
                                    double startElv = Convert.ToDouble(startElev);
                                    PromptStringOptions pr3 = new PromptStringOptions("\nDESC<" + desc + ">");  
                                    PromptResult pr4 = ed.GetString(pr3);
                                    if (pr4.Status != PromptStatus.OK)
                                    {
                                        tr.Commit();
                                        return;
                                    }
                                    if (pr4.StringResult != string.Empty)
                                    {
                                        desc = pr4.StringResult;
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, startElv), desc, startElv, style);
                                        if (aSubEnt == aEnt[endCounter - 1] && aEnt.EntityId == aln.Entities.LastEntity)
                                        {
                                            Point2d endPt = aSubEnt.EndPoint;
                                            PromptStringOptions pr5 = new PromptStringOptions("\nELEV<" + endElev + ">:");
                                            PromptResult pr6 = ed.GetString(pr5);
                                            if (pr6.Status != PromptStatus.OK) { tr.Commit(); return; }
                                            if (pr6.StringResult != string.Empty)
                                            {
                                                double endElevation;
                                                if (!double.TryParse(pr6.StringResult, out endElevation)) { tr.Commit(); return; }
                                                endElev = pr6.StringResult;
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                            else if (pr6.StringResult == string.Empty)
                                            {
                                                double endElevation = Convert.ToDouble(endElev);
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                        } 
                                    }
                                    else if (pr4.StringResult == string.Empty)
                                    {
                                        // Both replies empty: the previous elevation and
                                        // description are reused, followed by the same end-point
                                        // steps.
                                        AddCOGOPt(new Point3d(startPt.X, startPt.Y, startElv), desc, startElv, style);
                                        if (aSubEnt == aEnt[endCounter - 1] && aEnt.EntityId == aln.Entities.LastEntity)
                                        {
                                            Point2d endPt = aSubEnt.EndPoint;
                                            PromptStringOptions pr5 = new PromptStringOptions("\nELEV<" + endElev + ">:");
                                            PromptResult pr6 = ed.GetString(pr5);
                                            if (pr6.Status != PromptStatus.OK) { tr.Commit(); return; }
                                            if (pr6.StringResult != string.Empty)
                                            {
                                                double endElevation;
                                                if (!double.TryParse(pr6.StringResult, out endElevation)) { tr.Commit(); return; }
                                                endElev = pr6.StringResult;
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                            else if (pr6.StringResult == string.Empty)
                                            {
                                                double endElevation = Convert.ToDouble(endElev);
                                                PromptStringOptions pr7 = new PromptStringOptions("\nDESC<" + desc + ">");
                                                PromptResult pr8 = ed.GetString(pr7);
                                                if (pr8.Status != PromptStatus.OK) { tr.Commit(); return; }
                                                if (pr8.StringResult != string.Empty)
                                                {
                                                    desc = pr8.StringResult;
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                                else if (pr8.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(new Point3d(endPt.X, endPt.Y, endElevation), desc, endElevation, style);
                                                }
                                            }
                                        }
                                    }
                                }
                            } 
                        }
                    }
                    // Committed once after all entities, or at a cancelled prompt, whether or not any
                    // point was placed.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Registered under the name in the attribute; places points whose elevation follows the
        /// straight distance from the first of two picked points.
        /// </summary>
        [CommandMethod("InterpolateCOGOPtBetween2COGOPts")]
        public static void InterpolateCOGOPtBetween2COGOPts()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            PromptEntityResult per;
            // Index 0 is the style and index 1 the first default description, as in the vertex
            // command.
            string[] pointSettings = GetPointSettings();
            string style = pointSettings[0];
            string desc = pointSettings[1];
            // The outer transaction opens the two reference points and stays open while the
            // placement loop runs its own nested transactions.
            using (Transaction ts = db.TransactionManager.StartTransaction())
            { 
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a COGO point: ");
                per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    CogoPoint pt = (CogoPoint)ts.GetObject(per.ObjectId, OpenMode.ForRead);
                    Point3d offsetPt = pt.Location;
                    double pt1Elev = pt.Elevation;

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a COGO point: ");
                    PromptEntityResult per2 = ed.GetEntity(peo2);
                    if (per2.Status == PromptStatus.OK)
                    {
                        CogoPoint pt2 = (CogoPoint)ts.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d offsetPt2 = pt2.Location;
                        double pt2Elev = pt2.Elevation;
                        // GetDistanceTo is the straight plan distance between the two point locations, and
                        // elevIncr is the elevation change per unit of that distance. Elevations
                        // 100 and 104 lying 40 apart give 4 / 40 = 0.1. Coincident points make the
                        // distance 0, and the rate becomes infinity or NaN.
                        double dst = new Point2d(offsetPt.X, offsetPt.Y).GetDistanceTo(new Point2d(offsetPt2.X, offsetPt2.Y));
                        double deltaElev = pt2Elev - pt1Elev;
                        double elevIncr = deltaElev / (dst);

                        PromptPointResult ppr;
                        // The loop places one point per pick until a pick or a description is not
                        // OK, and the description default carries over between iterations.
                        do
                        {
                            // Each point gets its own transaction that is committed right after
                            // placement, so points already placed remain when a later pick is
                            // cancelled.
                            using (Transaction ts3 = db.TransactionManager.StartTransaction())
                            {
                                PromptPointOptions ppo2 = new PromptPointOptions("");
                                ppo2.Message = "\nSelect the center point of COGO point:";

                                ppr = doc.Editor.GetPoint(ppo2);
                                // break leaves the loop at once; ts3 is then disposed without
                                // Commit, and nothing had been added in it.
                                if (ppr.Status != PromptStatus.OK)
                                    break;
                                Point3d pt3 = ppr.Value;

                                // Only the distance from the first point counts, not the
                                // direction. At the example rate of 0.1, a pick 10 units away
                                // gives 100 + 10 * 0.1 = 101.00, whether it lies toward the second
                                // point or away from it.
                                double dist2 = new Point2d(offsetPt.X, offsetPt.Y).GetDistanceTo(new Point2d(pt3.X, pt3.Y));
                                double elevations = pt1Elev + dist2 * elevIncr;
                                // Stored elevations are rounded to two decimals, unlike the
                                // three-decimal display in the report command.
                                double elevations2 = Math.Round(elevations, 2);

                                PromptStringOptions pr1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                // Spaces are allowed so a description can contain several words;
                                // pressing Enter with no text returns an empty string and keeps
                                // the current description.
                                pr1.AllowSpaces = true;
                                PromptResult pr2 = doc.Editor.GetString(pr1);
                                if (pr2.Status != PromptStatus.OK)
                                    break;
                                if (pr2.StringResult != string.Empty)
                                {
                                    desc = pr2.StringResult;
                                    AddCOGOPt(pt3, desc, elevations2, style);
                                    ts3.Commit();
                                }
                                else if (pr2.StringResult == string.Empty)
                                {
                                    AddCOGOPt(pt3, desc, elevations2, style);
                                    ts3.Commit();
                                }
                            }
                            // Requests a redraw so each new point shows while the loop waits for
                            // the next pick.
                            db.TransactionManager.QueueForGraphicsFlush();

                        } while (ppr.Status == PromptStatus.OK);
                    }
                    
                }
                // Commits the outer transaction, which only read the two reference points.
                ts.Commit();
            }
        }

        /// <summary>
        /// Registered under the name in the attribute; places points whose elevation follows their
        /// station between two reference points.
        /// </summary>
        [CommandMethod("InterpolateCOGOPtBetween2PtsAlignment")]
        public static void InterpolateCOGOPtBetween2PtsAlignment()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            PromptEntityResult per;
            string[] pointSettings = GetPointSettings();
            string style = pointSettings[0];
            string desc = pointSettings[1];
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect an alignment:");
                per = ed.GetEntity(peo);
                
                if (per.Status == PromptStatus.OK)
                {
                    // A non-alignment pick makes this cast throw InvalidCastException, outside the
                    // try blocks below.
                    Alignment align = (Alignment)ts.GetObject(per.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                    PromptEntityResult per2 = ed.GetEntity(peo1);
                    if (per2.Status == PromptStatus.OK)
                    {
                        CogoPoint pt = (CogoPoint)ts.GetObject(per2.ObjectId, OpenMode.ForRead);
                        double ptX = pt.Location.X;
                        double ptY = pt.Location.Y;
                        double pt1Elev = pt.Elevation;

                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                        PromptEntityResult per3 = ed.GetEntity(peo3);
                        if (per3.Status == PromptStatus.OK)
                        {
                            CogoPoint pt2 = (CogoPoint)ts.GetObject(per3.ObjectId, OpenMode.ForRead);
                            double pt2X = pt2.Location.X;
                            double pt2Y = pt2.Location.Y;
                            double pt2Elev = pt2.Elevation;

                            // Both stations come from the alignment's points closest to the COGO
                            // points, and which point lies farther along decides the branch below.
                            // Equal stations match neither branch, so no point is placed.
                            double station = align.GetDistAtPoint(align.GetClosestPointTo(pt.Location, false));
                            double station1 = align.GetDistAtPoint(align.GetClosestPointTo(pt2.Location, false));

                            // The second point lies farther along, so the rate is the elevation
                            // change per station unit from first to second. A first point at
                            // station 100 with elevation 50 and a second at 300 with 54 give 4 /
                            // 200 = 0.02.
                            if (station1 > station)
                            {
                                double delta = station1 - station;
                                double elevIncr = (pt2Elev - pt1Elev) / (delta);
                                // Any exception inside the loop is written to the command line and
                                // stops placing; the outer transaction is still committed
                                // afterwards.
                                try
                                {
                                    PromptPointResult ppr;
                                    do
                                    {
                                        // Each point gets its own transaction, committed after
                                        // placement, so earlier points survive a later cancel or
                                        // exception.
                                        using (Transaction ts3 = db.TransactionManager.StartTransaction())
                                        {
                                            PromptPointOptions ppo2 = new PromptPointOptions("");
                                            ppo2.Message = "\nSelect the center point of COGO point along the alignment:";

                                            ppr = doc.Editor.GetPoint(ppo2);
                                            // A cancelled or otherwise non-OK pick ends the loop;
                                            // ts3 is disposed without Commit.
                                            if (ppr.Status != PromptStatus.OK)
                                                break;
                                            Point3d pt3 = ppr.Value;

                                            PromptStringOptions pr1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                            pr1.AllowSpaces = true;
                                            PromptResult pr2 = doc.Editor.GetString(pr1);
                                            if (pr2.Status != PromptStatus.OK)
                                                break;
                                            if (pr2.StringResult != string.Empty)
                                            {
                                                desc = pr2.StringResult;
                                                // The elevation follows the picked point's station.
                                                // At the example rate, a pick at station 150 gives
                                                // 50 + (150 - 100) * 0.02 = 51.00. Picks before the
                                                // first station or past the second extrapolate along
                                                // the same slope.
                                                double AlignStation = align.GetDistAtPoint(pt3);
                                                double stIncr = AlignStation - station;
                                                double elevations = Math.Round(pt1Elev + stIncr * elevIncr, 2);
                                                AddCOGOPt(pt3, desc, elevations, style);
                                                // Requests a redraw before committing, so the new
                                                // point shows while the next pick is awaited.
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                ts3.Commit();
                                            }
                                            else if (pr2.StringResult == string.Empty)
                                            {
                                                double AlignStation = align.GetDistAtPoint(pt3);
                                                double stIncr = AlignStation - station;
                                                double elevations = Math.Round(pt1Elev + stIncr * elevIncr, 2);
                                                AddCOGOPt(pt3, desc, elevations, style);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                ts3.Commit();
                                            }
                                        }
                                    } while (ppr.Status == PromptStatus.OK);
                                }
                                catch (System.Exception ex)
                                {
                                    // Writes the full exception text, including the stack trace,
                                    // to the command line.
                                    ed.WriteMessage(ex.ToString());
                                }
                            }
                            else if (station > station1)
                            {
                                // The first point lies farther along, so the rate is taken from
                                // second to first, which gives the same slope per station; offsets
                                // are still measured from the first point's station. A first point
                                // at 300 with 54 and a second at 100 with 50 give 0.02, and a pick
                                // at 150 gives 54 + (150 - 300) * 0.02 = 51.00.
                                double delta1 = station - station1;
                                double elevIncr = (pt1Elev - pt2Elev) / (delta1);
                                try
                                {
                                    PromptPointResult ppr;
                                    do
                                    {
                                        using (Transaction ts3 = db.TransactionManager.StartTransaction())
                                        {
                                            PromptPointOptions ppo2 = new PromptPointOptions("");
                                            ppo2.Message = "\nSelect the center point of COGO point along the alignment:";

                                            ppr = doc.Editor.GetPoint(ppo2);
                                            if (ppr.Status != PromptStatus.OK)
                                                break;
                                            Point3d pt3 = ppr.Value;

                                            PromptStringOptions pr1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                            pr1.AllowSpaces = true;
                                            PromptResult pr2 = doc.Editor.GetString(pr1);
                                            if (pr2.Status != PromptStatus.OK)
                                                break;
                                            if (pr2.StringResult != string.Empty)
                                            {
                                                desc = pr2.StringResult;
                                                double AlignStation = align.GetDistAtPoint(pt3);
                                                // stIncr is negative for picks before the first
                                                // point's station, which lowers the elevation along
                                                // the slope.
                                                double stIncr = AlignStation - station;
                                                double elevations = Math.Round(pt1Elev + stIncr * elevIncr, 2);
                                                AddCOGOPt(pt3, desc, elevations, style);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                ts3.Commit();
                                            }
                                            else if (pr2.StringResult == string.Empty)
                                            {
                                                double AlignStation = align.GetDistAtPoint(pt3);
                                                double stIncr = AlignStation - station;
                                                double elevations = Math.Round(pt1Elev + stIncr * elevIncr, 2);
                                                AddCOGOPt(pt3, desc, elevations, style);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                                ts3.Commit();
                                            }
                                        }
                                    } while (ppr.Status == PromptStatus.OK);
                                }
                                catch (System.Exception ex)
                                {
                                    // Same handling as the other branch: the exception text is
                                    // written out and placing stops.
                                    ed.WriteMessage(ex.ToString());
                                }
                            }
                        }
                    }
                }
                // Commits the outer transaction, which only read the alignment and the two
                // reference points.
                ts.Commit();
            }
        }
    }
}
