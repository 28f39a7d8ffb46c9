using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        // SetCLPtPoly - method used to calulate and place a cl point on a polyline given an offset point in plan view
        [Autodesk.AutoCAD.Runtime.CommandMethod("SetCLPtPoly")]
        public static void SetCLPtPoly()
        {
            // Flow: pick a polyline, then two blocks on it that carry an ELEV attribute, then any
            // number of offset locations. For each location, the elevation at the nearest point on
            // the polyline is interpolated between the two known elevations. The offset elevation
            // is then derived from it by grade or by a fixed rise. Two blocks are placed per
            // location: one at the pick and one on the polyline. All of this runs inside one
            // transaction, which is committed when the command ends.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Editor ed = doc.Editor;

            // load point settings

            string[] arrPointSettings = GetPointSettings();

            // Settings order: index 0 is the block name used for every placed point, 1 is the
            // starting description of offset points, and 2 is the starting grade in percent. The
            // array needs at least three entries.
            string block_name = arrPointSettings[0];
            // This is the starting description for points placed on the polyline. It is replaced
            // by whatever is typed at the CL description prompt and kept for later picks.
            string cl_desc = "CL";
            string desc = arrPointSettings[1];
            // D makes the fixed rise the default method for the first pick.
            string srchdir = "D";
            // The rise is kept as text so it can be shown as the prompt default, and it is parsed
            // each time it is used.
            string rise_fall_z = "0.00";
            string grade = arrPointSettings[2];


            // Each pick uses two numbers, because ptnum is raised before the offset point is
            // placed and again before its CL point. Example: if this returns 100, the first pick
            // places 101 for the offset point and 102 for the CL point, and the next pick starts
            // at 103.
            int ptnum = GetNextPtnum();

            // get starting polyline
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a polyline: ");
                PromptEntityResult per = ed.GetEntity(peo);

                // If the first selection is cancelled, the rest is skipped and the transaction is
                // still committed with nothing placed. The selected entity must be a Polyline,
                // because the cast below throws on any other entity type.
                if (per.Status == PromptStatus.OK)
                {
                    // get start polyline 
                    Polyline apl = (Polyline)tr.GetObject(per.ObjectId, OpenMode.ForRead);

                    // get known point on polyline

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a point on polyline: ");
                    peo2.SetRejectMessage("\nSelect a block reference.");
                    peo2.AddAllowedClass(typeof(BlockReference), true);

                    PromptEntityResult per2 = ed.GetEntity(peo2);


                    // The second and third picks must be block references. Only their insertion
                    // points and ELEV attributes are used, and the insertion point is expected to
                    // lie on the polyline, since its station is read from that point.
                    if (per2.Status == PromptStatus.OK)
                    {
                        // get point geometry
                        BlockReference br = (BlockReference)tr.GetObject(per2.ObjectId, OpenMode.ForRead);

                        // Only plan X and Y are kept, and Z is set to 0 when the station is looked
                        // up. The block's own Z plays no part in the station.
                        double scpt_x = br.Position.X;
                        double scpt_y = br.Position.Y;

                        string sta_elev = GetAttribute(tr, br, "ELEV");

                        // The ELEV text is parsed with the current culture. Text that is not a
                        // number throws FormatException and ends the command.
                        double dblsta_elev = Convert.ToDouble(sta_elev);

                        // get second selection for second elev
                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect next point on polyline: ");
                        peo3.SetRejectMessage("\nSelect a block reference.");
                        peo3.AddAllowedClass(typeof(BlockReference), true);

                        PromptEntityResult per3 = ed.GetEntity(peo3);

                        if (per3.Status == PromptStatus.OK)
                        {
                            BlockReference br2 = (BlockReference)tr.GetObject(per3.ObjectId, OpenMode.ForRead);

                            double ept_x = br2.Position.X;
                            double ept_y = br2.Position.Y;

                            string tar_elev = GetAttribute(tr, br2, "ELEV");
                            double dbltar_elev = Convert.ToDouble(tar_elev);

                            // When both blocks give the same station, neither branch below runs,
                            // so no division by zero happens. The command then ends without
                            // further prompts and nothing is placed.
                            double start_sta = apl.GetDistAtPoint(new Point3d(scpt_x, scpt_y, apl.Elevation));
                            double target_sta = apl.GetDistAtPoint(new Point3d(ept_x, ept_y, apl.Elevation));

                            // if start sta is greater than target sta then reverse direction - elevations need to change

                            if (target_sta > start_sta)
                            {
                                // The grade is taken from the lower station to the higher one, so
                                // it is the elevation change per unit of station in the polyline's
                                // own direction. Example: start at station 100.00 with ELEV 50.00
                                // and target at station 150.00 with ELEV 51.00 give 1.00 / 50.00 =
                                // 0.02.
                                double known_diff = target_sta - start_sta;

                                double undelta_z = dbltar_elev - dblsta_elev;

                                // This is elevation change per unit of station, not a percentage,
                                // and it is multiplied directly by station differences below.
                                double calc_grade = (undelta_z) / known_diff;

                                PromptPointResult ppr;
                                do
                                {
                                    PromptPointOptions ppo = new PromptPointOptions("\nPick an offset point location: ");
                                    ppr = ed.GetPoint(ppo);
                                    // Each pass handles one pick and places two points. The loop
                                    // ends as soon as a pick returns anything other than OK, such
                                    // as Esc; Esc at a later prompt ends only that pass, placing
                                    // nothing more. The method, grade, rise and both descriptions
                                    // entered during a pass become the defaults for the next pass.
                                    // They are locals, so each new run of the command starts again
                                    // from the settings.
                                    if (ppr.Status == PromptStatus.OK)
                                    {
                                        // The picked point is kept as the position of the offset
                                        // block, while the CL block goes on the polyline.
                                        Point3d orig_pt = ppr.Value;

                                        // With extend set to false, the CL point lies on the
                                        // polyline itself, never on its extension past an end. A
                                        // CL point before the start station gives a negative
                                        // station difference, so the elevation is extrapolated
                                        // along the same grade, not clamped. Example: CL at
                                        // station 120.00, start at 100.00 with ELEV 50.00 and a
                                        // grade of 0.02 give 50.00 + 20.00 * 0.02 = 50.40, rounded
                                        // to two places.
                                        Point3d cl_pt = apl.GetClosestPointTo(ppr.Value, false);
                                        // get station
                                        double cl_sta = apl.GetDistAtPoint(cl_pt);

                                        // subtract start station from cl station to get cl delta sta
                                        double ptdelta_sta = cl_sta - start_sta;

                                        // send back calculated elevation
                                        double cl_elev = Math.Round(dblsta_elev + (ptdelta_sta * calc_grade), 2);

                                        PromptStringOptions pso2 = new PromptStringOptions("\n Select D to calculate pick pt elev by delta or G to calculate by grade<" + srchdir + ">: ");

                                        PromptResult pr = ed.GetString(pso2);
                                        if (pr.Status != PromptStatus.OK) continue;

                                        // An empty reply keeps the previous method, so the choice
                                        // carries over between picks. It starts as D on each run
                                        // of the command.
                                        if (pr.StringResult != string.Empty)
                                        {
                                            srchdir = pr.StringResult;
                                        }

                                        // Upper-casing lets d and g match too. Any other reply
                                        // matches neither case, so nothing is placed and no number
                                        // is used for this pick. That reply is then shown as the
                                        // default at the next pick.
                                        string srch_dir = srchdir.ToUpper();
                                        switch (srch_dir)
                                        {
                                            case "G":
                                                {
                                                    // get grade
                                                    string grade_prompt = pr.StringResult != string.Empty ? "\nGrade from polyline to offset point<" : "\nGrade from polyline to pickpoint<";
                                                    // The wording depends only on whether a method was
                                                    // typed at the previous prompt. The default shown is
                                                    // the last grade used, in percent.
                                                    PromptStringOptions pso3 = new PromptStringOptions(grade_prompt + grade + "%>: ");

                                                    PromptResult pr2 = ed.GetString(pso3);
                                                    if (pr2.Status != PromptStatus.OK) continue;

                                                    if (pr2.StringResult != string.Empty)
                                                    {

                                                        if (!double.TryParse(pr2.StringResult, out _)) continue;
                                                        grade = pr2.StringResult;
                                                        // A typed grade becomes the default for later picks.
                                                        // It is parsed with the current culture; text that is
                                                        // not a number ends this pick just above.
                                                        double pt_grade = Convert.ToDouble(grade);


                                                        double ptdelta_orig = Common.Functions.RtnDistance(cl_pt, ppr.Value);
                                                        // The grade is entered in percent, hence the 0.01
                                                        // factor. The distance is the 3D length from the CL
                                                        // point to the picked point, and it is applied to
                                                        // the already rounded CL elevation. Example: CL
                                                        // 50.40, 10.00 away at -2 percent gives 50.40 +
                                                        // 10.00 * -0.02 = 50.20. A negative grade lowers the
                                                        // offset point below the CL point.
                                                        double pt_elev = Math.Round(cl_elev + (ptdelta_orig * (pt_grade * 0.01)), 2);

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        // AllowSpaces lets a description contain spaces.
                                                        // Without it, the space bar would end the entry.
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        // Enter with no text keeps the previous description,
                                                        // which starts as settings index 1. Either way the
                                                        // offset point is placed with the same number,
                                                        // position and elevation.
                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            // The offset point is placed before the CL
                                                            // description is asked for, so it is already in the
                                                            // drawing while the user types.
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            // This queues a redraw so the new block shows while
                                                            // the command keeps prompting.
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            // The CL point takes the number right after its
                                                            // offset point.
                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            // Both outcomes place the CL point at the closest
                                                            // point on the polyline with the interpolated CL
                                                            // elevation. Only the description differs, and an
                                                            // empty reply keeps the previous one, starting with
                                                            // CL.
                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }

                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                    }

                                                    else if (pr2.StringResult == string.Empty)
                                                    {



                                                        // Enter with no grade reuses the current default,
                                                        // which starts as settings index 2.
                                                        double pt_grade = Convert.ToDouble(grade);


                                                        double ptdelta_orig = Common.Functions.RtnDistance(cl_pt, ppr.Value);
                                                        double pt_elev = Math.Round(cl_elev + (ptdelta_orig * (pt_grade * 0.01)), 2);

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }

                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }


                                                    }

                                                    break;
                                                }
                                            case "D":
                                                {
                                                    // get rise or fall
                                                    PromptStringOptions pso4 = new PromptStringOptions("\nZ delta<" + rise_fall_z + ">: ");

                                                    PromptResult pr3 = ed.GetString(pso4);
                                                    if (pr3.Status != PromptStatus.OK) continue;

                                                    if (pr3.StringResult != string.Empty)
                                                    {

                                                        if (!double.TryParse(pr3.StringResult, out _)) continue;
                                                        //set rise_fall to new value
                                                        rise_fall_z = pr3.StringResult;
                                                        // A typed rise becomes the default for later picks.
                                                        // Positive values put the offset point above the CL
                                                        // point and negative values below it. Text that is
                                                        // not a number ends this pick just above.
                                                        double delta_z = Convert.ToDouble(rise_fall_z);

                                                        // The rise is added as entered and the sum is not
                                                        // rounded, unlike the grade case. Example: CL 50.40
                                                        // with a rise of -0.25 gives 50.15. The starting
                                                        // rise of 0.00 gives the CL elevation itself.
                                                        double pt_elev = cl_elev + delta_z;

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                    }
                                                    else if (pr3.StringResult == string.Empty)
                                                    {



                                                        // Enter with no rise reuses the last one, starting
                                                        // at 0.00, which puts the offset point at the CL
                                                        // elevation.
                                                        double delta_z = Convert.ToDouble(rise_fall_z);

                                                        double pt_elev = cl_elev + delta_z;

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }

                                                    }
                                                    break;
                                                }
                                        }



                                    }

                                }


                                while (ppr.Status == PromptStatus.OK);
                            }
                            else if (start_sta > target_sta)
                            {

                                // Here the target has the lower station, so it becomes the anchor.
                                // The grade is still the elevation change per station going
                                // forward, and each CL elevation is measured from the target's
                                // station and ELEV. This gives the same line as the branch above,
                                // only anchored at the other known point. Example: start at 150.00
                                // with 51.00 and target at 100.00 with 50.00 give 1.00 / 50.00 =
                                // 0.02.
                                double known_diff = start_sta - target_sta;
                                double undelta_z = dblsta_elev - dbltar_elev;
                                double calc_grade = (undelta_z) / known_diff;


                                PromptPointResult ppr;
                                do
                                {
                                    PromptPointOptions ppo = new PromptPointOptions("\nPick an offset point: ");
                                    ppr = ed.GetPoint(ppo);

                                    if (ppr.Status == PromptStatus.OK)
                                    {
                                        Point3d orig_pt = ppr.Value;
                                        Point3d cl_pt = apl.GetClosestPointTo(ppr.Value, false);
                                        // The closest point is flattened to Z = 0 before the
                                        // station lookup, the same way the two known blocks were
                                        // located. A pick beyond either known point gives a
                                        // station outside their range, and the elevation is then
                                        // extended along the same grade, not clamped. Example with
                                        // the numbers above: a CL point at station 120.00 gets
                                        // 50.00 + 20.00 * 0.02 = 50.40.
                                        double cl_sta = apl.GetDistAtPoint(new Point3d(cl_pt.X, cl_pt.Y, apl.Elevation));
                                        // subtract start station from cl station to get cl delta sta
                                        double ptdelta_sta = cl_sta - target_sta;
                                        // send back calculated elevation
                                        double cl_elev = Math.Round(dbltar_elev + (ptdelta_sta * calc_grade), 2);


                                        // The method, grade, rise and descriptions share the same
                                        // defaults and prompt order as the branch above. Only the
                                        // anchor of the interpolation differs.
                                        PromptStringOptions pso2 = new PromptStringOptions("\n Select D to calculate pick pt elev by delta or G to calculate by grade<" + srchdir + ">: ");

                                        PromptResult pr = ed.GetString(pso2);
                                        if (pr.Status != PromptStatus.OK) continue;

                                        if (pr.StringResult != string.Empty)
                                        {
                                            srchdir = pr.StringResult;
                                        }

                                        string srch_dir = srchdir.ToUpper();
                                        switch (srch_dir)
                                        {
                                            case "G":
                                                {
                                                    // get grade
                                                    PromptStringOptions pso3 = new PromptStringOptions("\nGrade from polyline to offset point<" + grade + "%>: ");

                                                    // In this branch the grade prompt always uses the
                                                    // offset point wording, whatever was typed at the
                                                    // method prompt.
                                                    PromptResult pr2 = ed.GetString(pso3);
                                                    if (pr2.Status != PromptStatus.OK) continue;

                                                    if (pr2.StringResult != string.Empty)
                                                    {

                                                        if (!double.TryParse(pr2.StringResult, out _)) continue;
                                                        grade = pr2.StringResult;
                                                        double pt_grade = Convert.ToDouble(grade);


                                                        double ptdelta_orig = Common.Functions.RtnDistance(cl_pt, ppr.Value);
                                                        double pt_elev = Math.Round(cl_elev + (ptdelta_orig * (pt_grade * 0.01)), 2);

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }


                                                    }

                                                    else if (pr2.StringResult == string.Empty)
                                                    {


                                                        double pt_grade = Convert.ToDouble(grade);


                                                        double ptdelta_orig = Common.Functions.RtnDistance(cl_pt, ppr.Value);
                                                        double pt_elev = Math.Round(cl_elev + (ptdelta_orig * (pt_grade * 0.01)), 2);

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                    }
                                                    break;
                                                }
                                            case "D":
                                                {
                                                    // get rise or fall
                                                    PromptStringOptions pso4 = new PromptStringOptions("\nZ delta<" + rise_fall_z + ">: ");

                                                    PromptResult pr3 = ed.GetString(pso4);
                                                    if (pr3.Status != PromptStatus.OK) continue;

                                                    if (pr3.StringResult != string.Empty)
                                                    {

                                                        if (!double.TryParse(pr3.StringResult, out _)) continue;
                                                        //set rise_fall to new value
                                                        rise_fall_z = pr3.StringResult;
                                                        double delta_z = Convert.ToDouble(rise_fall_z);

                                                        double pt_elev = cl_elev + delta_z;

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                    }
                                                    else if (pr3.StringResult == string.Empty)
                                                    {



                                                        double delta_z = Convert.ToDouble(rise_fall_z);

                                                        double pt_elev = cl_elev + delta_z;

                                                        ptnum++;

                                                        PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                        pso.AllowSpaces = true;

                                                        PromptResult pr41 = doc.Editor.GetString(pso);
                                                        if (pr41.Status != PromptStatus.OK) continue;

                                                        if (pr41.StringResult != string.Empty)
                                                        {
                                                            desc = pr41.StringResult;
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }
                                                        else if (pr41.StringResult == string.Empty)
                                                        {
                                                            AddBlock(block_name, orig_pt, ptnum, pt_elev, desc);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                            ptnum++;

                                                            PromptStringOptions pso1 = new PromptStringOptions("\n Enter DESC of CL point<" + cl_desc + ">: ");
                                                            pso1.AllowSpaces = true;

                                                            PromptResult pr6 = doc.Editor.GetString(pso1);
                                                            if (pr6.Status != PromptStatus.OK) continue;

                                                            if (pr6.StringResult != string.Empty)
                                                            {
                                                                cl_desc = pr6.StringResult;
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                            else if (pr6.StringResult == string.Empty)
                                                            {
                                                                AddBlock(block_name, cl_pt, ptnum, cl_elev, cl_desc);
                                                                db.TransactionManager.QueueForGraphicsFlush();
                                                            }
                                                        }

                                                    }
                                                    break;
                                                }
                                        }



                                    }

                                }


                                while (ppr.Status == PromptStatus.OK);



                            }






                        }





                    }

                }

                // Save the new object to the database

                tr.Commit();
            }
        }


    }

}
