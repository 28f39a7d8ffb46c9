/*
 * Places numbered elevation point blocks along polylines and reports the grade between existing
 * point blocks, all driven by command-line prompts. The two placement commands read a base block's
 * ELEV attribute and measure the distance along the chosen polyline from that base to each target.
 * Each new elevation is the base plus or minus the grade percent times that distance. Block name,
 * default description and default grade text come from GetPointSettings, and numbering comes from
 * GetNextPtnum. The last grade and description entered carry forward as defaults for later points
 * in the same command. The two report commands read ELEV from two picked blocks and show the
 * elevation change, distance and grade in a message box, measured either in a straight line or
 * along a polyline.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

using System.Windows.Forms;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Places one or more point blocks on a 3D polyline. After the polyline and base block are
        /// picked, the user keeps picking target points, and the loop ends on the first pick that
        /// is not OK. If the very first target pick is not OK, the command switches to entering
        /// distances from the base instead. Each placed block gets the next number, an elevation
        /// from the base ELEV, the grade and the along-polyline distance, and a description.
        /// </summary>
        [CommandMethod("AddPtDistGradePoly3D")]
        public static void AddPtDistGradePoly3D()
        {
            //Get current documant.
            Document adoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database adb = adoc.Database;
            Editor ed = adoc.Editor;

            // pset[0] is passed to AddBlock as the block to insert, pset[1] is the starting
            // default description and pset[2] the starting default grade text. Any non-empty
            // answer later overwrites the matching default, and the new value is then shown in the
            // next prompt.
            string[] pset = GetPointSettings();
            string PntBlock = pset[0];
            string desc = pset[1];
            string gridesc = pset[2];

            // newpnt is incremented before every AddBlock, so the first block placed gets the
            // returned number plus one and the next gets plus two. A pick that places nothing uses
            // up no number.
            int newpnt = GetNextPtnum();

            // All entity reads, including the base block's ELEV attribute on every pass, happen
            // inside this one transaction, which stays open across all the interactive prompts
            // below.
            using (Transaction trans = adb.TransactionManager.StartTransaction())
            {
                //Select a 3d polyline
                PromptEntityOptions Polyline3dOptions = new PromptEntityOptions("Pick a 3D Polyline: ");
                PromptEntityResult Alignment = ed.GetEntity(Polyline3dOptions);
                if (Alignment.Status == PromptStatus.OK)
                {
                    // The pick must be a Polyline3d: the as cast yields null for any other entity
                    // type, and the first distance lookup then fails.
                    Polyline3d pl3d = trans.GetObject(Alignment.ObjectId, OpenMode.ForRead) as Polyline3d;

                    //Select a block
                    PromptEntityOptions basepoint = new PromptEntityOptions("Pick a BASE point block: ");
                    // This pick must be a block reference carrying an ELEV attribute, and it
                    // serves as the base for every point placed in this run.
                    PromptEntityResult bp = ed.GetEntity(basepoint);
                    if (bp.Status == PromptStatus.OK)
                    {
                        BlockReference bref = trans.GetObject(bp.ObjectId, OpenMode.ForWrite) as BlockReference;
                        // The base block's insertion point is used directly as a point on the
                        // polyline, so it must lie on the curve for GetDistAtPoint to measure it.
                        Point3d bpoint = bref.Position;

                        PromptPointOptions bnext = new PromptPointOptions("");
                        bnext.Message = "\nPick a target pick point along polyline: ";
                        // The result of this first pick chooses the mode: OK enters the pick-point
                        // loop, and any other status, such as from pressing Enter or Esc, falls
                        // through to the distance-entry loop.
                        PromptPointResult pnext = ed.GetPoint(bnext);
                        if (pnext.Status == PromptStatus.OK)
                        {
                            do
                            {
                                Point3d pnt = pnext.Value;

                                // Both positions are converted to distances from the polyline
                                // start, so the spacing is measured along the curve rather than in
                                // a straight line.
                                double bpdist = pl3d.GetDistAtPoint(bpoint);
                                double pntdist = pl3d.GetDistAtPoint(pnt);

                                // The target lies further along than the base, so the grade is
                                // applied upward. Example: base ELEV 100.00, grade 2, base at 10
                                // and target at 35 along the polyline give tdist = 25 and a new
                                // elevation of 100 + 0.02 × 25 = 100.50. If both distances are
                                // equal, neither branch runs and nothing is placed for that pick.
                                if (pntdist > bpdist)
                                {
                                    double tdist = pntdist - bpdist;

                                    PromptStringOptions grade = new PromptStringOptions("");
                                    grade.Message = "\nGrade<" + gridesc + "%>: ";
                                    PromptResult pr = ed.GetString(grade);
                                    // A non-empty answer replaces gridesc, so it becomes the
                                    // default shown in every later grade prompt of this command.
                                    // An empty answer (Enter) takes the branch below, which reuses
                                    // the current gridesc.
                                    if (pr.StringResult != string.Empty)
                                    {
                                        gridesc = pr.StringResult;

                                        double gval = Convert.ToDouble(gridesc);

                                        newpnt = newpnt + 1;

                                        // The base elevation is read again from the block's ELEV
                                        // attribute text on every pass, so the attribute must hold
                                        // a number. Each new point is graded from the same base,
                                        // not from the previous new point.
                                        string elev = GetAttribute(trans, bref, "ELEV");
                                        double basept = Convert.ToDouble(elev);
                                        double gelev = basept + (gval * 0.01) * tdist;
                                        // Math.Round with two decimals uses the default
                                        // midpoint-to-even rule. Only this rounded value reaches
                                        // AddBlock.
                                        double nelevgr = Math.Round(gelev, 2);

                                        PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        desp.AllowSpaces = true;
                                        PromptResult psd1 = adoc.Editor.GetString(desp);
                                        // An empty description keeps the current desc, while a
                                        // non-empty one replaces it and becomes the default for
                                        // later points. Either way exactly one block is added at
                                        // the picked point.
                                        if (psd1.StringResult != string.Empty)
                                        {
                                            desc = psd1.StringResult;
                                            AddBlock(PntBlock, pnt, newpnt, nelevgr, desc);
                                        }
                                        else if (psd1.StringResult == string.Empty)
                                        {
                                            AddBlock(PntBlock, pnt, newpnt, nelevgr, desc);
                                        }
                                    }
                                    else if (pr.StringResult == string.Empty)
                                    {
                                        // Same calculation as the branch above, using the grade
                                        // carried over from the settings or from an earlier
                                        // answer.
                                        double gval = Convert.ToDouble(gridesc);

                                        newpnt = newpnt + 1;

                                        string elev = GetAttribute(trans, bref, "ELEV");
                                        double basept = Convert.ToDouble(elev);
                                        double gelev = basept + (gval * 0.01) * tdist;
                                        double nelevtr = Math.Round(gelev, 2);

                                        PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        desp.AllowSpaces = true;
                                        PromptResult psd1 = adoc.Editor.GetString(desp);
                                        if (psd1.StringResult != string.Empty)
                                        {
                                            desc = psd1.StringResult;
                                            AddBlock(PntBlock, pnt, newpnt, nelevtr, desc);
                                        }
                                        else if (psd1.StringResult == string.Empty)
                                        {
                                            AddBlock(PntBlock, pnt, newpnt, nelevtr, desc);
                                        }
                                    }

                                }

                                else if (bpdist > pntdist)
                                {
                                    // The target lies before the base along the polyline, so the
                                    // grade is applied downward. Example: base ELEV 100.00, grade
                                    // 2, base at 35 and target at 10 give tdist = 25 and an
                                    // elevation of 100 − 0.02 × 25 = 99.50. A negative grade
                                    // reverses both directions.
                                    double tdist = bpdist - pntdist;

                                    PromptStringOptions grade = new PromptStringOptions("");
                                    grade.Message = "\nGrade<" + gridesc + "%>: ";
                                    PromptResult pr = ed.GetString(grade);
                                    if (pr.StringResult != string.Empty)
                                    {
                                        gridesc = pr.StringResult;

                                        double gval = Convert.ToDouble(gridesc);
                                        string elev = GetAttribute(trans, bref, "ELEV");
                                        double basept = Convert.ToDouble(elev);
                                        double gelev = basept - (gval * 0.01) * tdist;
                                        double nelevgr = Math.Round(gelev, 2);

                                        // Here the number is incremented after the elevation is
                                        // worked out rather than before; the result is the same
                                        // because nothing in between reads newpnt.
                                        newpnt = newpnt + 1;
                                        PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        desp.AllowSpaces = true;
                                        PromptResult psd1 = adoc.Editor.GetString(desp);
                                        if (psd1.StringResult != string.Empty)
                                        {
                                            desc = psd1.StringResult;
                                            AddBlock(PntBlock, pnt, newpnt, nelevgr, desc);
                                        }
                                        else if (psd1.StringResult == string.Empty)
                                        {
                                            AddBlock(PntBlock, pnt, newpnt, nelevgr, desc);
                                        }
                                    }
                                    else if (pr.StringResult == string.Empty)
                                    {
                                        double gval = Convert.ToDouble(gridesc);
                                        string elev = GetAttribute(trans, bref, "ELEV");
                                        double basept = Convert.ToDouble(elev);
                                        double gelev = basept - (gval * 0.01) * tdist;
                                        double nelevtr = Math.Round(gelev, 2);

                                        newpnt = newpnt + 1;

                                        PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        desp.AllowSpaces = true;
                                        PromptResult psd1 = adoc.Editor.GetString(desp);
                                        if (psd1.StringResult != string.Empty)
                                        {
                                            desc = psd1.StringResult;
                                            AddBlock(PntBlock, pnt, newpnt, nelevtr, desc);
                                        }
                                        else if (psd1.StringResult == string.Empty)
                                        {
                                            AddBlock(PntBlock, pnt, newpnt, nelevtr, desc);
                                        }
                                    }
                                }

                                // Prompts for the next target. The loop continues while picks
                                // return OK, keeping the same base block, grade default and
                                // description default.
                                pnext = ed.GetPoint(bnext);
                            }
                            while (pnext.Status == PromptStatus.OK);
                        }
                        else if (pnext.Status != PromptStatus.OK)
                        {
                            // Distance mode is entered only when the first target pick did not
                            // return OK. Each entered value is measured along the polyline from
                            // the base block.
                            PromptDoubleOptions deloption = new PromptDoubleOptions("");
                            deloption.Message = "\nDistance from basepoint: ";
                            PromptDoubleResult delres;

                            do
                            {
                                // The loop repeats while the distance prompt returns OK.
                                delres = ed.GetDouble(deloption);
                                if (delres.Status != PromptStatus.OK)
                                    break;
                                double del = delres.Value;
                                double bpdist = pl3d.GetDistAtPoint(bpoint);
                                // The signed entry is added to the base's position along the
                                // curve. For a base at 10, an entry of 25 places the point at 35
                                // and an entry of −5 places it at 5. The sum must stay within the
                                // polyline's length for GetPointAtDist.
                                double newdist = bpdist + del;
                                Point3d nextpt = pl3d.GetPointAtDist(newdist);

                                PromptStringOptions grade = new PromptStringOptions("");
                                grade.Message = "\nGrade<" + gridesc + "%>: ";
                                PromptResult pr = ed.GetString(grade);
                                if (pr.StringResult != string.Empty)
                                {
                                    gridesc = pr.StringResult;

                                    double gval = Convert.ToDouble(gridesc);
                                    string elev = GetAttribute(trans, bref, "ELEV");
                                    double basept = Convert.ToDouble(elev);
                                    // Unlike pick mode, the signed entry del goes straight into
                                    // the formula, so a negative distance with a positive grade
                                    // lowers the elevation. Example: base 100.00, grade 2 and del
                                    // −25 give 100 − 0.5 = 99.50.
                                    double gelev = basept + (gval * 0.01) * del;
                                    double nelevgr = Math.Round(gelev, 2);

                                    newpnt = newpnt + 1;
                                    PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                    desp.AllowSpaces = true;
                                    PromptResult psd1 = adoc.Editor.GetString(desp);
                                    if (psd1.StringResult != string.Empty)
                                    {
                                        desc = psd1.StringResult;
                                        AddBlock(PntBlock, nextpt, newpnt, nelevgr, desc);
                                    }
                                    else if (psd1.StringResult == string.Empty)
                                    {
                                        AddBlock(PntBlock, nextpt, newpnt, nelevgr, desc);
                                    }
                                }
                                else if (pr.StringResult == string.Empty)
                                {
                                    double gval = Convert.ToDouble(gridesc);
                                    string elev = GetAttribute(trans, bref, "ELEV");
                                    double basept = Convert.ToDouble(elev);
                                    double gelev = basept + (gval * 0.01) * del;
                                    double nelevtr = Math.Round(gelev, 2);

                                    newpnt = newpnt + 1;
                                    PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                    desp.AllowSpaces = true;
                                    PromptResult psd1 = adoc.Editor.GetString(desp);
                                    if (psd1.StringResult != string.Empty)
                                    {
                                        desc = psd1.StringResult;
                                        AddBlock(PntBlock, nextpt, newpnt, nelevtr, desc);
                                    }
                                    else if (psd1.StringResult == string.Empty)
                                    {
                                        AddBlock(PntBlock, nextpt, newpnt, nelevtr, desc);
                                    }
                                }
                            }
                            while (delres.Status == PromptStatus.OK);
                        }
                    }
                }
                // Commit runs after every normal path through the prompts, including when a pick
                // was cancelled early; an exception thrown above skips it.
                trans.Commit();
            }

        }

        /// <summary>
        /// Does the same as AddPtDistGradePoly3D for a lightweight Polyline, but places only one
        /// point per run: either one target pick or, if that pick is not OK, one distance entry.
        /// The base block and the picked point are looked up on the polyline by plan X and Y.
        /// </summary>
        [CommandMethod("AddPtDistGradePoly2D")]
        public static void AddPtDistGradePoly2D()
        {
            //Get current documant.
            Document adoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database adb = adoc.Database;
            Editor ed = adoc.Editor;

            // Settings and numbering work as in the 3D command; with a single point per run, the
            // new block gets the returned number plus one.
            string[] pset = GetPointSettings();
            string PntBlock = pset[0];
            string desc = pset[1];
            string gridesc = pset[2];

            int newpnt = GetNextPtnum();

            using (Transaction trans = adb.TransactionManager.StartTransaction())
            {
                //Select polyline
                PromptEntityOptions Polyline3dOptions = new PromptEntityOptions("Pick a polyline: ");
                PromptEntityResult Alignment = ed.GetEntity(Polyline3dOptions);
                if (Alignment.Status == PromptStatus.OK)
                {
                    // The pick must be a Polyline; the as cast yields null for a 3D polyline or
                    // any other entity.
                    Polyline plover = trans.GetObject(Alignment.ObjectId, OpenMode.ForRead) as Polyline;

                    //Select a block
                    PromptEntityOptions basepoint = new PromptEntityOptions("Pick a BASE point block: ");
                    PromptEntityResult bp = ed.GetEntity(basepoint);
                    if (bp.Status == PromptStatus.OK)
                    {
                        BlockReference bref = trans.GetObject(bp.ObjectId, OpenMode.ForWrite) as BlockReference;
                        double bX = bref.Position.X;
                        double bY = bref.Position.Y;
                        Point2d bpoint = new Point2d(bX, bY);

                        PromptPointOptions bnext = new PromptPointOptions("");
                        bnext.Message = "\nPick a target location of new point along polyline: ";
                        PromptPointResult pnext = ed.GetPoint(bnext);
                        if (pnext.Status == PromptStatus.OK)
                        {
                            double nX = pnext.Value.X; ;
                            double nY = pnext.Value.Y;
                            Point2d npnt = new Point2d(nX, nY);

                            // Z is replaced with 0 for both lookups, so only the plan X and Y of
                            // the base block and the picked point are used to find their distances
                            // along the polyline.
                            double bpdist = plover.GetDistAtPoint(new Point3d(bX , bY, 0d));

                            double pntdist = plover.GetDistAtPoint(new Point3d(nX, nY, 0d)); ;

                            // The target lies past the base, so the elevation rises by grade
                            // percent × tdist; equal distances place nothing. Example: base
                            // 100.00, grade 1.5 and tdist 40 give 100 + 0.015 × 40 = 100.60.
                            if (pntdist > bpdist)
                            {
                                double tdist = pntdist - bpdist;

                                PromptStringOptions grade = new PromptStringOptions("");
                                grade.Message = "\nGrade<" + gridesc + "%>: ";
                                PromptResult pr = ed.GetString(grade);
                                if (pr.StringResult != string.Empty)
                                {
                                    gridesc = pr.StringResult;

                                    double gval = Convert.ToDouble(gridesc);

                                    string elev = GetAttribute(trans, bref, "ELEV");
                                    double basept = Convert.ToDouble(elev);
                                    double gelev = basept + (gval * 0.01) * tdist;
                                    double nelevgr = Math.Round(gelev, 2);

                                    newpnt = newpnt + 1;
                                    PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                    desp.AllowSpaces = true;
                                    PromptResult psd1 = adoc.Editor.GetString(desp);
                                    if (psd1.StringResult != string.Empty)
                                    {
                                        desc = psd1.StringResult;
                                        // The block is placed at the picked point exactly as
                                        // returned, Z included; only the distance lookup uses Z =
                                        // 0.
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevgr, desc);
                                    }
                                    else if (psd1.StringResult == string.Empty)
                                    {
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevgr, desc);
                                    }
                                }
                                else if (pr.StringResult == string.Empty)
                                {
                                    double gval = Convert.ToDouble(gridesc);

                                    string elev = GetAttribute(trans, bref, "ELEV");
                                    double basept = Convert.ToDouble(elev);
                                    double gelev = basept + (gval * 0.01) * tdist;
                                    double nelevtr = Math.Round(gelev, 2);

                                    newpnt = newpnt + 1;
                                    PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                    desp.AllowSpaces = true;
                                    PromptResult psd1 = adoc.Editor.GetString(desp);
                                    if (psd1.StringResult != string.Empty)
                                    {
                                        desc = psd1.StringResult;
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevtr, desc);
                                    }
                                    else if (psd1.StringResult == string.Empty)
                                    {
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevtr, desc);
                                    }
                                }
                            }
                            else if (bpdist > pntdist)
                            {
                                // The target lies before the base, so the elevation falls by grade
                                // percent × tdist. Example: base 100.00, grade 1.5 and tdist 40
                                // give 99.40.
                                double tdist = bpdist - pntdist;

                                PromptStringOptions grade = new PromptStringOptions("");
                                grade.Message = "\nGrade<" + gridesc + "%>: ";
                                PromptResult pr = ed.GetString(grade);
                                if (pr.StringResult != string.Empty)
                                {
                                    gridesc = pr.StringResult;

                                    double gval = Convert.ToDouble(gridesc);
                                    
                                    string elev = GetAttribute(trans, bref, "ELEV");
                                    double basept = Convert.ToDouble(elev);
                                    double gelev = basept - (gval * 0.01) * tdist;
                                    double nelevgr = Math.Round(gelev, 2);

                                    newpnt = newpnt + 1;
                                    PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                    desp.AllowSpaces = true;
                                    PromptResult psd1 = adoc.Editor.GetString(desp);
                                    if (psd1.StringResult != string.Empty)
                                    {
                                        desc = psd1.StringResult;
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevgr, desc);
                                    }
                                    else if (psd1.StringResult == string.Empty)
                                    {
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevgr, desc);
                                    }
                                }
                                else if (pr.StringResult == string.Empty)
                                {
                                    double gval = Convert.ToDouble(gridesc);
                                    string elev = GetAttribute(trans, bref, "ELEV");
                                    double basept = Convert.ToDouble(elev);
                                    double gelev = basept - (gval * 0.01) * tdist;
                                    double nelevtr = Math.Round(gelev, 2);

                                    newpnt = newpnt + 1;
                                    PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                    desp.AllowSpaces = true;
                                    PromptResult psd1 = adoc.Editor.GetString(desp);
                                    if (psd1.StringResult != string.Empty)
                                    {
                                        desc = psd1.StringResult;
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevtr, desc);
                                    }
                                    else if (psd1.StringResult == string.Empty)
                                    {
                                        AddBlock(PntBlock, pnext.Value, newpnt, nelevtr, desc);
                                    }
                                }
                            }
                        }
                        else if (pnext.Status != PromptStatus.OK)
                        {
                            // Distance mode runs once: one distance, one grade and one description
                            // produce a single block.
                            PromptDoubleOptions deloption = new PromptDoubleOptions("");
                            deloption.Message = "\n Distance of new point from basepoint: ";
                            PromptDoubleResult delres = ed.GetDouble(deloption);
                            if (delres.Status != PromptStatus.OK)
                                return;
                            double del = delres.Value;
                            double bpdist = plover.GetDistAtPoint(new Point3d(bX, bY, 0d));
                            // As in the 3D command, the signed entry is added to the base's
                            // position along the polyline and used unchanged in the grade formula.
                            // A negative entry therefore places the point behind the base and,
                            // with a positive grade, lowers it.
                            double newdist = bpdist + del;
                            // The new block is inserted at the point GetPointAtDist returns, not
                            // at a picked location, and the result must stay within the polyline's
                            // length.
                            Point3d nextpt = plover.GetPointAtDist(newdist);
                            double nextX = nextpt.X;
                            double nextY = nextpt.Y;
                            PromptStringOptions grade = new PromptStringOptions("");
                            grade.Message = "\nGrade<" + gridesc + "%>: ";
                            PromptResult pr = ed.GetString(grade);
                            if (pr.StringResult != string.Empty)
                            {
                                gridesc = pr.StringResult;

                                double gval = Convert.ToDouble(gridesc);
                                string elev = GetAttribute(trans, bref, "ELEV");
                                double basept = Convert.ToDouble(elev);
                                double gelev = basept + (gval * 0.01) * del;
                                double nelevgr = Math.Round(gelev, 2);

                                newpnt = newpnt + 1;
                                PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                desp.AllowSpaces = true;
                                PromptResult psd1 = adoc.Editor.GetString(desp);
                                if (psd1.StringResult != string.Empty)
                                {
                                    desc = psd1.StringResult;
                                    AddBlock(PntBlock, nextpt, newpnt, nelevgr, desc);
                                }
                                else if (psd1.StringResult == string.Empty)
                                {
                                    AddBlock(PntBlock, nextpt, newpnt, nelevgr, desc);
                                }
                            }
                            else if (pr.StringResult == string.Empty)
                            {
                                double gval = Convert.ToDouble(gridesc);
                                string elev = GetAttribute(trans, bref, "ELEV");
                                double basept = Convert.ToDouble(elev);
                                double gelev = basept + (gval * 0.01) * del;
                                double nelevtr = Math.Round(gelev, 2);

                                newpnt = newpnt + 1;
                                PromptStringOptions desp = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                desp.AllowSpaces = true;
                                PromptResult psd1 = adoc.Editor.GetString(desp);
                                if (psd1.StringResult != string.Empty)
                                {
                                    desc = psd1.StringResult;
                                    AddBlock(PntBlock, nextpt, newpnt, nelevtr, desc);
                                }
                                else if (psd1.StringResult == string.Empty)
                                {
                                    AddBlock(PntBlock, nextpt, newpnt, nelevtr, desc);
                                }
                            }
                        }
                    }
                }
                trans.Commit();
            }

        }

        /// <summary>
        /// Reports the elevation difference, straight-line distance and grade between two picked
        /// point blocks, without changing the drawing.
        /// </summary>
        [CommandMethod("InfoBetween2Pts")]
        public static void InfoBetween2Pts()
        {
            //Get current documant.
            Document adoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database adb = adoc.Database;
            Editor ed = adoc.Editor;

            try
            {
                using (Transaction trans = adb.TransactionManager.StartTransaction())
                {
                    //Get first point block
                    PromptEntityOptions p1options = new PromptEntityOptions("Select a point: ");
                    PromptEntityResult p1res = ed.GetEntity(p1options);
                    if (p1res.Status == PromptStatus.OK)
                    {
                        BlockReference p1bref = trans.GetObject(p1res.ObjectId, OpenMode.ForWrite) as BlockReference;

                        //getelev of pt1
                        string elev = GetAttribute(trans, p1bref, "ELEV");
                        // ELEV must parse as a number. The unrounded value is used for the
                        // arithmetic, and the three-decimal elev1 only for display.
                        double ballproelev = Convert.ToDouble(elev);
                        double elev1 = Math.Round(ballproelev, 3);

                        //getXY of pt1
                        Point3d p1pnt = p1bref.Position;

                        //Get second point block
                        PromptEntityOptions p2options = new PromptEntityOptions("Select next point: ");
                        PromptEntityResult p2res = ed.GetEntity(p2options);
                        if (p2res.Status == PromptStatus.OK)
                        {
                            BlockReference p2bref = trans.GetObject(p2res.ObjectId, OpenMode.ForWrite) as BlockReference;
                            //get ELEV of point block 2
                            string sp2elev = GetAttribute(trans, p2bref, "ELEV");
                            double p2ballproelev = Convert.ToDouble(sp2elev);
                            double elev2 = Math.Round(p2ballproelev, 3);

                            //get XY of point block2
                            Point3d p2pnt = p2bref.Position;

                            // DistanceTo is the full 3D distance between the insertion points, so
                            // a difference in block Z adds to it, and the grade is change over
                            // that 3D length.
                            double dist2p = p1pnt.DistanceTo(p2pnt);
                            double dist2pr = Math.Round(dist2p, 3);

                            // The sign follows pick order (second minus first), so picking the
                            // higher point second gives a positive delta and grade.
                            double elevdiff = p2ballproelev - ballproelev;
                            double elevdiffr = Math.Round(elevdiff, 3);

                            // Example: ELEV 100.000 and 100.500 with points 25 apart give delta
                            // 0.5 and grade 0.5 / 25 × 100 = 2. Two picks at the same position
                            // make the divisor 0, and the double division yields NaN, or infinity
                            // when the elevations differ, which is then displayed.
                            double grade2d = (elevdiff / dist2p) * 100;
                            double grade2dr = Math.Round(grade2d, 3);

                            // After the message, the transaction is disposed without Commit, which
                            // aborts it; the blocks here are only read.
                            MessageBox.Show($"Pt1 ELEV = {elev1}\n Pt2 ELEV = {elev2}\n delta = {elevdiffr}\n distance = {dist2pr}\n grade = {grade2dr}", "Info");
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }

        }

        /// <summary>
        /// Reports the elevation difference, the distance along a chosen polyline and the grade
        /// between two point blocks. The blocks are picked first, then the polyline, and the
        /// along-curve positions use only the blocks' plan X and Y.
        /// </summary>
        [CommandMethod("InfoBetween2PtsPoly")]
        public static void InfoBetween2PtsPoly()
        {
            //Get current documant.
            Document adoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database adb = adoc.Database;
            Editor ed = adoc.Editor;

            try
            {
                using (Transaction trans = adb.TransactionManager.StartTransaction())
                {
                    //get first block
                    PromptEntityOptions basepoint = new PromptEntityOptions("Select a point on the polyline: ");
                    PromptEntityResult bp = ed.GetEntity(basepoint);
                    if (bp.Status == PromptStatus.OK)
                    {
                        BlockReference bp0bref = trans.GetObject(bp.ObjectId, OpenMode.ForWrite) as BlockReference;

                        string elevp0 = GetAttribute(trans, bp0bref, "ELEV");
                        // Both ELEV attributes must parse as numbers; the rounded copies are for
                        // the message only.
                        double p0ballelev = Convert.ToDouble(elevp0);
                        double p0elevr = Math.Round(p0ballelev, 3);

                        double p0_Xpnt = bp0bref.Position.X;
                        double p0_Ypnt = bp0bref.Position.Y;

                        //Get second point block
                        PromptEntityOptions p1base = new PromptEntityOptions("Select next point on the polyline: ");
                        PromptEntityResult p1res = ed.GetEntity(p1base);
                        if (p1res.Status == PromptStatus.OK)
                        {
                            BlockReference p1bref = trans.GetObject(p1res.ObjectId, OpenMode.ForWrite) as BlockReference;

                            //getelev of pt1
                            string elevp1 = GetAttribute(trans, p1bref, "ELEV");
                            double p1ballproelev = Convert.ToDouble(elevp1);
                            double p1elevr = Math.Round(p1ballproelev, 3);

                            double p1_Xpnt = p1bref.Position.X;
                            double p1_Ypnt = p1bref.Position.Y;

                            //get polyline
                            PromptEntityOptions polyopt = new PromptEntityOptions("Select a polyline: ");
                            PromptEntityResult prop = ed.GetEntity(polyopt);
                            if (prop.Status == PromptStatus.OK)
                            {
                                Polyline plover = trans.GetObject(prop.ObjectId, OpenMode.ForRead) as Polyline;
                                // Each block's plan position, with Z set to 0, is converted to a
                                // distance from the polyline start, so both blocks must sit on the
                                // polyline in plan.
                                double pl_dist0 = plover.GetDistAtPoint(new Point3d(p0_Xpnt, p0_Ypnt, 0d));
                                double pl_dist0r = Math.Round(pl_dist0, 3);

                                double pl_dist1 = plover.GetDistAtPoint(new Point3d(p1_Xpnt, p1_Ypnt, 0d));
                                double pl_dist1r = Math.Round(pl_dist1, 3);

                                // The distance is signed: positive when the second block lies
                                // further along the polyline than the first. Example: first at 10
                                // with ELEV 100.000 and second at 35 with ELEV 100.500 give
                                // distance 25, delta 0.5 and grade 2. Picked the other way round,
                                // they give distance −25, delta −0.5 and the same grade of 2.
                                double dist2pontsonpoly = pl_dist1 - pl_dist0;
                                double dist2pontsonpolyr = Math.Round(dist2pontsonpoly, 3);

                                double elevdiff = p1ballproelev - p0ballelev;
                                double elevdiffr = Math.Round(elevdiff, 3);

                                // The grade is delta over the along-curve distance times 100. Two
                                // blocks at equal positions along the polyline make the divisor 0
                                // and produce NaN or infinity.
                                double grade2d = (elevdiff / dist2pontsonpoly) * 100;
                                double grade2dr = Math.Round(grade2d, 3);

                                // Shown values are rounded to three decimals with the default
                                // midpoint-to-even rule, and the transaction is then disposed
                                // without Commit.
                                MessageBox.Show($"Pt1 ELEV {p0elevr}\n Pt2 ELEV = {p1elevr}\n delta = {elevdiffr}\n distance between points on polyline = {dist2pontsonpolyr}\n grade = {grade2dr}", "Info");
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }
    }
}
