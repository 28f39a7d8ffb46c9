/*
 * Adds a COGO point where two straight grade lines cross along an alignment's profile. It reads a
 * default point style, description and two grades from GetPointSettings. It then asks in turn for
 * an alignment, two COGO points, a grade in, a grade out and a description, and stops quietly when
 * an entity or grade prompt does not come back OK. Each picked point becomes a pair of distance
 * from the first point and elevation, each grade is drawn as a long line through its point, and
 * FindLineIntersection gives where the lines meet. That distance then sets both the plan location
 * and the new elevation passed to AddCOGOPt, all inside one transaction that is committed at the
 * end.
 */
using System;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;


using Microsoft.Win32;






using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;







namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// The attribute registers this method under the command name, so typing
        /// AddCOGOPtHLLineAlignment at the command line runs it.
        /// </summary>
        [CommandMethod("AddCOGOPtHLLineAlignment")]
        public static void AddCOGOPtHLLineAlignment()
        {
            // The command works on whichever drawing is active when it starts, and every prompt
            // and object read below goes through this document's editor and database.
            Autodesk.AutoCAD.ApplicationServices.Document doc =
               Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;



            Editor ed = doc.Editor;
            Database acCurDb = doc.Database;
            // The settings array is read by position: 0 is the point style, 1 the description, 2
            // the grade in and 3 the grade out, all strings shown as defaults in the prompts. It
            // must hold at least four entries, or indexing throws.
            string[] setVals = GetPointSettings();
            string pointStyle = setVals[0];
            string desc = setVals[1];
            string g1 = setVals[2];
            string g2 = setVals[3];
            // One transaction wraps every object read. It is committed even when the user cancels
            // partway. An exception, or a grade in that is not a number, leaves it disposed without
            // Commit, which aborts it.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions alignSelection = new PromptEntityOptions("\nSelect alignment: ");
                alignSelection.SetRejectMessage("\nSelect an alignment.");
                alignSelection.AddAllowedClass(typeof(Alignment), true);
                PromptEntityResult entrySelection = ed.GetEntity(alignSelection);
                // Any status other than OK, such as pressing Escape, skips every remaining step
                // and falls through to the commit.
                if (entrySelection.Status == PromptStatus.OK)
                {
                    Alignment acAlign = (Alignment)acTrans.GetObject(entrySelection.ObjectId, OpenMode.ForRead);
                    //select 1st COGO point
                    PromptEntityOptions pt1 = new PromptEntityOptions("\nSelect 1st COGO point: ");
                    pt1.SetRejectMessage("\nSelect a COGO point.");
                    pt1.AddAllowedClass(typeof(CogoPoint), true);
                    PromptEntityResult entryPt1 = ed.GetEntity(pt1);
                    if (entryPt1.Status == PromptStatus.OK)
                    {
                        CogoPoint cop1 = (CogoPoint)acTrans.GetObject(entryPt1.ObjectId, OpenMode.ForRead);
                        Autodesk.AutoCAD.Geometry.Point3d hlp1 = cop1.Location;
                        // This is the distance along the alignment to the first point's closest position
                        // on it. Together with alDist2 it places the two points on the profile.
                        double alDist1 = acAlign.GetDistAtPoint(acAlign.GetClosestPointTo(hlp1, false));
                        double grid1 = cop1.Elevation;
                        // The first point is the origin of the profile frame, so its distance
                        // coordinate is zero and every later distance is measured from it.
                        double ydist1 = 0;

                        //select 2nd COGO point
                        PromptEntityOptions pt2 = new PromptEntityOptions("\nSelect 2nd COGO point: ");
                        pt2.SetRejectMessage("\nSelect a COGO point.");
                        pt2.AddAllowedClass(typeof(CogoPoint), true);
                        PromptEntityResult entryPt2 = ed.GetEntity(pt2);
                        if (entryPt2.Status == PromptStatus.OK)
                        {
                            // get distance and elevation from alignment to cogo points
                            CogoPoint cop2 = (CogoPoint)acTrans.GetObject(entryPt2.ObjectId, OpenMode.ForRead);
                            Point3d hlp2 = cop2.Location;
                            double alDist2 = acAlign.GetDistAtPoint(acAlign.GetClosestPointTo(hlp2, false));
                            double grid2 = cop2.Elevation;

                            // This is the run from the first point to the second along the
                            // alignment. For example, alDist1 120 and alDist2 170 give 50. It is
                            // negative if the second point lies before the first.
                            double ydiff = alDist2 - alDist1;

                            // create hl line coordinates from Est & Elev
                            double hlarb1Y = ydist1;
                            // In this frame the names ending in Y hold distances and those ending
                            // in X hold elevations, so the first point becomes (Y 0, X grid1).
                            double hlarb1X = grid1;

                            // Y value for second arb is set to different value to pass validation
                            double hlarb2Y = hlarb1Y + 99999999;

                            // It is declared here but assigned separately in each branch below,
                            // once the typed or default text is known.
                            double grade1;

                            // The stored grade is shown in angle brackets, and pressing Enter with
                            // nothing typed keeps it.
                            PromptStringOptions getGrade1 = new PromptStringOptions("\nGrade in<" + g1 + "%>:");
                            PromptResult Grade1 = ed.GetString(getGrade1);
                            if (Grade1.Status == PromptStatus.OK)
                            {
                                // Four near-identical branches follow, one for each mix of typed
                                // or default grade in and grade out. A change to the geometry has
                                // to be made in all four.
                                if (Grade1.StringResult != String.Empty)
                                {
                                    // if user input a value, set that as the new value
                                    // otherwise use last used grade value
                                    g1 = Grade1.StringResult;
                                    if (!double.TryParse(g1, out grade1))
                                    {
                                        ed.WriteMessage("\nGrade in must be a number.");
                                        return;
                                    }

                                    double grade2;
                                    PromptStringOptions getGrade2 = new PromptStringOptions("\nGrade out<" + g2 + "%>:");
                                    PromptResult Grade2 = ed.GetString(getGrade2);
                                    if (Grade2.Status == PromptStatus.OK)
                                    {
                                        if (Grade2.StringResult != String.Empty)
                                        {
                                            // if user input a value, set that as the new value
                                            // otherwise use last used grade value
                                            g2 = Grade2.StringResult;
                                            // The grade out is parsed the same way and is also a
                                            // percent.
                                            if (!double.TryParse(g2, out grade2))
                                            {
                                                ed.WriteMessage("\nGrade out must be a number.");
                                                return;
                                            }

                                            // create coordinate for second arbitrary point for hl line
                                            double hlarb2X = hlarb1X + hlarb2Y * (grade1 / 100);

                                            // The second point sits at (Y ydiff, X grid2), which
                                            // is its run from point 1 and its own elevation.
                                            double hlarb3Y = ydiff;
                                            double hlarb3X = grid2;

                                            // The outgoing line is extended backwards from the
                                            // second point, toward and past the first point, by
                                            // the same large run.
                                            double hlarb4Y = hlarb3Y - 99999999;

                                            // create coordinate for fourth arbitrary point for hl line
                                            double hlarb4X = hlarb3X + 99999999 * (grade2 / 100);

                                            // The arguments go as four (Y, X) pairs, two per line,
                                            // and the result is used as a distance from point 1.
                                            // For example, grid1 = grid2 = 100, grade1 = grade2 =
                                            // 2 and ydiff 50 give 100 + 0.02Y = 100 − 0.02(Y −
                                            // 50), so the lines meet at Y = 25.
                                            double StationVert = FindLineIntersection(hlarb1Y, hlarb1X, hlarb2Y, hlarb2X, hlarb3Y, hlarb3X, hlarb4Y, hlarb4X);

                                            // The raw result, including -1, is echoed to the
                                            // command line with no leading newline.
                                            ed.WriteMessage(StationVert.ToString());

                                            // Only -1 is treated as no crossing. Any other value,
                                            // even one outside the span between the two points, is
                                            // looked up on the alignment and gets a point.
                                            if (StationVert != -1)
                                            {
                                                // find point on alignment at found station
                                                Autodesk.AutoCAD.Geometry.Point3d pl = acAlign.GetPointAtDist(alDist1 + StationVert);

                                                // calcaulte new elevation
                                                double ele = grid1 + ((grade1 / 100) * StationVert);
                                                // The elevation follows the incoming line: point 1's
                                                // elevation plus grade1 percent of the distance,
                                                // rounded to two decimals. In the example above, 100
                                                // + 0.02 × 25 = 100.50.
                                                double elefin = Math.Round(ele, 2);

                                                // The description prompt shows the current default.
                                                PromptStringOptions getDesc = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                // Esc at this prompt places no point.
                                                PromptResult returnValDesc = ed.GetString(getDesc);
                                                // A typed description replaces the default for this
                                                // point, while an empty reply keeps setVals[1]. Both
                                                // branches pass the same location, elevation and
                                                // style to AddCOGOPt.
                                                if (returnValDesc.Status == PromptStatus.OK && returnValDesc.StringResult != String.Empty)
                                                {
                                                    // if user input a value, set that as the new value
                                                    // otherwise use last used desc value
                                                    desc = returnValDesc.StringResult;

                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                                else if (returnValDesc.Status == PromptStatus.OK)
                                                {
                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                            }
                                            else if (StationVert == -1)
                                            {
                                                // This message follows the echoed -1 on the same
                                                // line. No point is added, and the transaction still
                                                // commits.
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                        else if (Grade2.StringResult == String.Empty)
                                        {
                                            // if user didn't input any value, use
                                            // last used grade value
                                            grade2 = Convert.ToDouble(g2);

                                            // create coordinate for second arbitrary point for hl line
                                            double hlarb2X = hlarb1X + hlarb2Y * (grade1 / 100);

                                            double hlarb3Y = ydiff;
                                            double hlarb3X = grid2;

                                            double hlarb4Y = hlarb3Y - 99999999;

                                            // create coordinate for fourth arbitrary point for hl line
                                            double hlarb4X = hlarb3X + 99999999 * (grade2 / 100);

                                            // This is the same intersection as in the typed grade
                                            // out branch, with grade2 taken from the stored g2.
                                            double StationVert = FindLineIntersection(hlarb1Y, hlarb1X, hlarb2Y, hlarb2X, hlarb3Y, hlarb3X, hlarb4Y, hlarb4X);

                                            ed.WriteMessage(StationVert.ToString());

                                            // The -1 check, the elevation formula and the
                                            // description handling repeat the first branch
                                            // unchanged.
                                            if (StationVert != -1)
                                            {
                                                // find point on alignment at found station
                                                Autodesk.AutoCAD.Geometry.Point3d pl = acAlign.GetPointAtDist(alDist1 + StationVert);

                                                // calcaulte new elevation
                                                double ele = grid1 + ((grade1 / 100) * StationVert);
                                                double elefin = Math.Round(ele, 2);

                                                PromptStringOptions getDesc = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult returnValDesc = ed.GetString(getDesc);
                                                if (returnValDesc.Status == PromptStatus.OK && returnValDesc.StringResult != String.Empty)
                                                {
                                                    // if user input a value, set that as the new value
                                                    // otherwise use last used desc value
                                                    desc = returnValDesc.StringResult;

                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                                else if (returnValDesc.Status == PromptStatus.OK)
                                                {

                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                            }
                                            else if (StationVert == -1)
                                            {
                                                // As in the other branches, a -1 result ends the
                                                // command with only this message.
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }

                                    }
                                }
                                else if (Grade1.StringResult == String.Empty)
                                {
                                    // if user didn't input any value, use
                                    // last used grade value
                                    grade1 = Convert.ToDouble(g1);

                                    // From here grade1 comes from the stored g1, and the grade out
                                    // handling below mirrors the branch above.
                                    double grade2;
                                    PromptStringOptions getGrade2 = new PromptStringOptions("\nGrade out<" + g2 + "%>:");
                                    PromptResult Grade2 = ed.GetString(getGrade2);
                                    if (Grade2.Status == PromptStatus.OK)
                                    {
                                        if (Grade2.StringResult != String.Empty)
                                        {
                                            // if user input a value, set that as the new value
                                            // otherwise use last used grade value
                                            g2 = Grade2.StringResult;
                                            // A typed grade out replaces g2 before parsing, so the
                                            // prompt text and the parsed value agree.
                                            if (!double.TryParse(g2, out grade2))
                                            {
                                                ed.WriteMessage("\nGrade out must be a number.");
                                                return;
                                            }

                                            // create coordinate for second arbitrary point for hl line
                                            double hlarb2X = hlarb1X + hlarb2Y * (grade1 / 100);

                                            double hlarb3Y = ydiff;
                                            double hlarb3X = grid2;

                                            double hlarb4Y = hlarb3Y - 99999999;

                                            // create coordinate for fourth arbitrary point for hl line
                                            double hlarb4X = hlarb3X + 99999999 * (grade2 / 100);

                                            // The lines are built exactly as in the other
                                            // branches, so the same worked numbers apply.
                                            double StationVert = FindLineIntersection(hlarb1Y, hlarb1X, hlarb2Y, hlarb2X, hlarb3Y, hlarb3X, hlarb4Y, hlarb4X);

                                            ed.WriteMessage(StationVert.ToString());

                                            if (StationVert != -1)
                                            {
                                                // find point on alignment at found station
                                                Autodesk.AutoCAD.Geometry.Point3d pl = acAlign.GetPointAtDist(alDist1 + StationVert);

                                                // calcaulte new elevation
                                                double ele = grid1 + ((grade1 / 100) * StationVert);
                                                double elefin = Math.Round(ele, 2);

                                                PromptStringOptions getDesc = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult returnValDesc = ed.GetString(getDesc);
                                                if (returnValDesc.Status == PromptStatus.OK && returnValDesc.StringResult != String.Empty)
                                                {
                                                    // if user input a value, set that as the new value
                                                    // otherwise use last used desc value
                                                    desc = returnValDesc.StringResult;

                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                                else if (returnValDesc.Status == PromptStatus.OK)
                                                {
                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                            }
                                            else if (StationVert == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                        else if (Grade2.StringResult == String.Empty)
                                        {
                                            // if user didn't input any value, use
                                            // last used grade value
                                            grade2 = Convert.ToDouble(g2);

                                            // create coordinate for second arbitrary point for hl line
                                            double hlarb2X = hlarb1X + hlarb2Y * (grade1 / 100);

                                            double hlarb3Y = ydiff;
                                            double hlarb3X = grid2;

                                            double hlarb4Y = hlarb3Y - 99999999;

                                            // create coordinate for fourth arbitrary point for hl line
                                            double hlarb4X = hlarb3X + 99999999 * (grade2 / 100);

                                            // Reaching here means all four inputs came from
                                            // defaults except the picked alignment and points.
                                            double StationVert = FindLineIntersection(hlarb1Y, hlarb1X, hlarb2Y, hlarb2X, hlarb3Y, hlarb3X, hlarb4Y, hlarb4X);

                                            ed.WriteMessage(StationVert.ToString());

                                            if (StationVert != -1)
                                            {
                                                // find point on alignment at found station
                                                Autodesk.AutoCAD.Geometry.Point3d pl = acAlign.GetPointAtDist(alDist1 + StationVert);

                                                // calcaulte new elevation
                                                double ele = grid1 + ((grade1 / 100) * StationVert);
                                                // The result is rounded to two decimals before it is
                                                // handed to AddCOGOPt, as in every branch.
                                                double elefin = Math.Round(ele, 2);

                                                PromptStringOptions getDesc = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult returnValDesc = ed.GetString(getDesc);
                                                if (returnValDesc.Status == PromptStatus.OK && returnValDesc.StringResult != String.Empty)
                                                {
                                                    // if user input a value, set that as the new value
                                                    // otherwise use last used desc value
                                                    desc = returnValDesc.StringResult;

                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                                else if (returnValDesc.Status == PromptStatus.OK)
                                                {

                                                    // add new point
                                                    AddCOGOPt(pl, desc, elefin, pointStyle);
                                                }
                                            }
                                            else if (StationVert == -1)
                                            {
                                                // No point is created on this path either.
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                // This line is reached on every path that does not throw, so cancelling at any
                // prompt still ends in a commit.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// This is a plain holder pairing a station and elevation with X and Y values, and it has
        /// no logic. Because it is nested in the partial class, outside code refers to it as
        /// AutoCADPoints.StationPointXY.
        /// </summary>
        public class StationPointXY
        {
            public double station { get; set; }
            public double elev { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
        }
    }
}
