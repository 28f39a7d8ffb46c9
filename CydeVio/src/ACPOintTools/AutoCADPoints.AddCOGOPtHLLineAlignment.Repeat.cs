/*
 * Adds a COGO point where two grade lines cross along an alignment. The user picks an alignment
 * and two COGO points, and each point is placed on one station axis by its distance along the
 * alignment, together with its elevation. A grade-in line runs forward from the first point and a
 * grade-out line runs back from the second, and their crossing gives the new point's station and
 * elevation. Defaults for station, description and both grades come from GetPointSettings, and
 * each prompt shows its default in angle brackets. The four combinations of typed or empty grade
 * answers repeat the same computation in separate branches, so a change to one must be made in all
 * four.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using LANDpoint_Points_And_Misc_Draw;
using System;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Alignment = Autodesk.Civil.DatabaseServices.Alignment;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using File = System.IO.File;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using System.IO;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Registered on a static method, so AutoCAD needs no instance of AutoCADPoints to run it.
        /// A cancelled or rejected prompt skips the nested blocks below it and reaches the commit
        /// without adding a point.
        /// </summary>
        [CommandMethod("AddCOGOPtHLLineAlignment")]
        public static void AddCOGOPtHLLineAlignment()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var db = doc.Database;

            // The array must hold at least four entries, because indices 0 to 3 are read below as
            // station, description, grade in and grade out.
            var pointSetting = GetPointSettings();

            string station = pointSetting[0];//values from settings
            string description = pointSetting[1];//values from settings
            string grade_in = pointSetting[2];//values from settings
            string grade_out = pointSetting[3];//values from settings

            // One transaction spans every prompt, and through it the alignment and both COGO
            // points are opened only for read.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //select a alignment
                var opOpt = new PromptEntityOptions("\nSelect alignment: ");
                // AutoCAD requires the reject message to be set before AddAllowedClass is called,
                // and throws otherwise.
                opOpt.SetRejectMessage("\nSelect an alignment.");
                // The true flag asks for an exact class match, so the as cast below receives an
                // Alignment rather than null.
                opOpt.AddAllowedClass(typeof(Alignment), true);
                var per = ed.GetEntity(opOpt);
                if (per.Status == PromptStatus.OK)
                {
                    var align = tr.GetObject(per.ObjectId, OpenMode.ForRead) as Alignment;
                    //select COGO point 1
                    var gvaOpt = new PromptEntityOptions("\nSelect 1st COGO point: ");
                    gvaOpt.SetRejectMessage("\nSelect a COGO point.");
                    gvaOpt.AddAllowedClass(typeof(CogoPoint), true);
                    var gva = ed.GetEntity(gvaOpt);
                    if (gva.Status == PromptStatus.OK)
                    {
                        var ptA = tr.GetObject(gva.ObjectId, OpenMode.ForRead) as CogoPoint;
                        Point3d posA = ptA.Location;
                        // GetDistAtPoint gives the length along the alignment from its start to
                        // this location, and that length serves as point A's station.
                        double stationA = align.GetDistAtPoint(posA);
                        // Point A's elevation becomes the starting height of the grade-in line.
                        double elevationA = ptA.Elevation;
                        // Point A sits at x = 0 of the local frame in which both grade lines are
                        // built, and stations are measured from it.
                        double offsetA = 0;
                        //select COGO point 2
                        var gvbOpt = new PromptEntityOptions("\nSelect 2nd COGO point: ");
                        gvbOpt.SetRejectMessage("\nSelect a COGO point.");
                        gvbOpt.AddAllowedClass(typeof(CogoPoint), true);
                        var gvb = ed.GetEntity(gvbOpt);
                        if (gvb.Status == PromptStatus.OK)
                        {
                            var ptB = tr.GetObject(gvb.ObjectId, OpenMode.ForRead) as CogoPoint;
                            Point3d posB = ptB.Location;
                            // Point B's station is found the same way, so both points share one
                            // station axis.
                            double stationB = align.GetDistAtPoint(posB);
                            double elevationB = ptB.Elevation;

                            // This is the run from A to B along the alignment. If B lies before A
                            // the value is negative, and B's line still starts at x equal to this
                            // value.
                            double length = stationB - stationA;
                            // Each grade line is extended by this length from its start point, so
                            // that the two segments reach each other for ordinary grades and
                            // spacings.
                            double distoff = 99999999;
                            // The value shown in angle brackets is the one an empty answer keeps.
                            PromptStringOptions strIn = new PromptStringOptions("\nGrade in<" + grade_in + "%>:");
                            PromptResult pStrIn = ed.GetString(strIn);
                            if (pStrIn.Status == PromptStatus.OK)
                            {
                                if (pStrIn.StringResult != string.Empty)
                                {
                                    grade_in = pStrIn.StringResult;
                                    double df;
                                    // A typed grade in that is not a number ends the command here,
                                    // before any point is made. Leaving the using block then
                                    // disposes the transaction without Commit.
                                    if (!double.TryParse(grade_in, out df))
                                    {
                                        ed.WriteMessage("\nGrade in must be a number.");
                                        return;
                                    }
                                    PromptStringOptions strOut = new PromptStringOptions("\nGrade out<" + grade_out + "%>:");
                                    PromptResult pStrOut = ed.GetString(strOut);
                                    if (pStrOut.Status == PromptStatus.OK)
                                    {
                                        if (pStrOut.StringResult != string.Empty)
                                        {
                                            grade_out = pStrOut.StringResult;
                                            double df2 = Convert.ToDouble(grade_out);
                                            // Line one starts at A (x = 0) and rises df percent of
                                            // distoff. Line two starts at B (x = length) and,
                                            // running back toward A, rises df2 percent of distoff.
                                            // For example, take A at elevation 50 and B 100 units
                                            // on at 51, with grades of 2 and 1. Then y = 50 +
                                            // 0.02x and y = 52 - 0.01x, which cross at x = 66.667.
                                            double results = FindLineIntersection(
                                                offsetA, elevationA,
                                                ((offsetA + distoff) * 1), (elevationA + (distoff * (df / 100)) * 1),
                                                length * 1, elevationB * 1, (length - distoff) * 1, (elevationB + (distoff * (df2 / 100))) * 1);
                                            // The raw result is echoed to the command line before
                                            // it is checked, with no leading newline.
                                            ed.WriteMessage(results.ToString());

                                            // A result of -1 is taken to mean that the lines do
                                            // not cross. Any other value is used as the x of the
                                            // crossing, that is, its distance past A.
                                            if (results != -1)
                                            {
                                                // Adding the result to A's station maps the crossing
                                                // back onto the alignment. In the example, 100 +
                                                // 66.667 gives station 166.667 when A is at station
                                                // 100.
                                                Point3d posC = align.GetPointAtDist(stationA + results);
                                                // The elevation follows the grade-in line from A. In
                                                // the example, 50 + 0.02 × 66.667 = 51.333, which
                                                // the next line rounds to 51.33.
                                                var CElev = elevationA + (df / 100) * results;
                                                var CElev_r = Math.Round(CElev, 2);
                                                //add COGO point to document 
                                                var opt_desc = new PromptStringOptions(
                                                "\nDESC<" + description + ">:");
                                                // A cancelled prompt adds no point. An
                                                // empty answer keeps the settings description.
                                                var result_desc = ed.GetString(opt_desc);
                                                // The typed text overwrites the local default only
                                                // for this run. Nothing here writes it back to the
                                                // settings.
                                                if (result_desc.Status == PromptStatus.OK && result_desc.StringResult != string.Empty)//entered value
                                                {
                                                    description = result_desc.StringResult;
                                                    // The settings' station value is passed unchanged as
                                                    // the fourth argument, together with the plan
                                                    // position and the rounded elevation.
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                } else if (result_desc.Status == PromptStatus.OK && result_desc.StringResult == string.Empty)//default value
                                                {
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                }
                                            }
                                            else if (results == -1)
                                            {
                                                // Printed when the lines do not cross. No point is
                                                // added on this path.
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                        else if (pStrOut.StringResult == string.Empty)
                                        {
                                            // An empty grade-out answer keeps the settings value,
                                            // which is converted here from text. The rest of this
                                            // branch repeats the one above.
                                            double df2 = Convert.ToDouble(grade_out);
                                            double results = FindLineIntersection(
                                                offsetA, elevationA,
                                                ((offsetA + distoff) * 1), (elevationA + (distoff * (df / 100)) * 1),
                                                length * 1, elevationB * 1, (length - distoff) * 1, (elevationB + (distoff * (df2 / 100))) * 1);
                                            ed.WriteMessage(results.ToString());

                                            if (results != -1)
                                            {
                                                Point3d posC = align.GetPointAtDist(stationA + results);
                                                var CElev = elevationA + (df / 100) * results;
                                                var CElev_r = Math.Round(CElev, 2);
                                                //add COGO point to document 
                                                var opt_desc = new PromptStringOptions(
                                                "\nDESC<" + description + ">:");
                                                var result_desc = ed.GetString(opt_desc);
                                                // The same description handling as in the first
                                                // branch: a typed value replaces the default, and an
                                                // empty one keeps it.
                                                if (result_desc.Status == PromptStatus.OK && result_desc.StringResult != string.Empty)//entered value
                                                {
                                                    description = result_desc.StringResult;
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                } else if (result_desc.Status == PromptStatus.OK && result_desc.StringResult == string.Empty)//default value
                                                {
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                }
                                            }
                                            else if (results == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                    }
                                }
                                else if (pStrIn.StringResult == string.Empty)
                                {
                                    var df = Convert.ToDouble(grade_in);
                                    PromptStringOptions strOut = new PromptStringOptions("\nGrade out<" + grade_out + "%>:");
                                    PromptResult pStrOut = ed.GetString(strOut);
                                    if (pStrOut.Status == PromptStatus.OK)
                                    {
                                        if (pStrOut.StringResult != string.Empty)
                                        {
                                            grade_out = pStrOut.StringResult;
                                            // A typed grade out is used with the settings grade
                                            // in. The intersection call and the point creation
                                            // match the branches above.
                                            double df2 = Convert.ToDouble(grade_out);
                                            double results = FindLineIntersection(
                                                offsetA, elevationA,
                                                ((offsetA + distoff) * 1), (elevationA + (distoff * (df / 100)) * 1),
                                                length * 1, elevationB * 1, (length - distoff) * 1, (elevationB + (distoff * (df2 / 100))) * 1);
                                            ed.WriteMessage(results.ToString());

                                            if (results != -1)
                                            {
                                                Point3d posC = align.GetPointAtDist(stationA + results);
                                                var CElev = elevationA + (df / 100) * results;
                                                var CElev_r = Math.Round(CElev, 2);
                                                //add COGO point to document 
                                                var opt_desc = new PromptStringOptions(
                                                "\nDESC<" + description + ">:");
                                                var result_desc = ed.GetString(opt_desc);
                                                // A typed description replaces the default before
                                                // the point is added.
                                                if (result_desc.Status == PromptStatus.OK && result_desc.StringResult != string.Empty)//entered value
                                                {
                                                    description = result_desc.StringResult;
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                } else if (result_desc.Status == PromptStatus.OK && result_desc.StringResult == string.Empty)//default value
                                                {
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                }
                                            }

                                            else if (results == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                        else if (pStrOut.StringResult == string.Empty)
                                        {
                                            // In this branch both grades come from the settings.
                                            // The result therefore depends only on the two picked
                                            // points and the stored defaults.
                                            var df2 = Convert.ToDouble(grade_out);
                                            double results = FindLineIntersection(
                                                offsetA, elevationA,
                                                ((offsetA + distoff) * 1), (elevationA + (distoff * (df / 100)) * 1),
                                                length * 1, elevationB * 1, (length - distoff) * 1, (elevationB + (distoff * (df2 / 100))) * 1);
                                            ed.WriteMessage(results.ToString());

                                            if (results != -1)
                                            {
                                                // This maps the crossing onto the alignment in the
                                                // same way as the other three branches.
                                                Point3d posC = align.GetPointAtDist(stationA + results);
                                                var CElev = elevationA + (df / 100) * results;
                                                var CElev_r = Math.Round(CElev, 2);
                                                //add COGO point to document 
                                                var opt_desc = new PromptStringOptions(
                                                "\nDESC<" + description + ">:");
                                                var result_desc = ed.GetString(opt_desc);
                                                // A cancelled description prompt matches neither
                                                // condition, so no point is added.
                                                if (result_desc.Status == PromptStatus.OK && result_desc.StringResult != string.Empty)//entered value
                                                {
                                                    description = result_desc.StringResult;
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                } else if (result_desc.Status == PromptStatus.OK && result_desc.StringResult == string.Empty)//default value
                                                {
                                                    AddCOGOPt(posC, description, CElev_r, station);
                                                }
                                            }
                                            else if (results == -1)
                                            {
                                                // This is the same message as in the other branches,
                                                // and again no point is added.
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached after every prompt outcome except the early return for a non-numeric
                // grade in.
                tr.Commit();
            }
        }
        /// <summary>
        /// Holds a station, an elevation and plan X and Y coordinates as settable properties.
        /// Because it is nested in AutoCADPoints, outside code refers to it as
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
