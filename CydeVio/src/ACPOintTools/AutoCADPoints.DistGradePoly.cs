/*
 * Provides four AutoCAD commands that work with point blocks carrying an ELEV attribute. The two
 * placement commands read name, description and grade defaults from GetPointSettings and a
 * starting number from GetNextPtnum. They measure the along-curve distance from a picked base
 * block to a target, derive an elevation from the base ELEV and a percent grade, and pass each
 * result to AddBlock. The 3D command keeps placing points until a prompt ends; the 2D command
 * places at most one. The two info commands report elevation difference, distance and grade
 * between two picked blocks, either directly or along a polyline, in a message box.
 */
using System;
using System.Linq;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using Ap = Autodesk.AutoCAD.ApplicationServices.Application;
using Ge = Autodesk.AutoCAD.Geometry;
using Ed = Autodesk.AutoCAD.EditorInput;
using Wf = System.Windows.Forms;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Places graded points along a Polyline3d. After the polyline and base block are picked,
        /// an OK point pick starts a loop that places one block per pick. Declining that first pick
        /// switches to a loop that takes typed distances instead. Grade and description answers
        /// carry forward as the defaults for later prompts, and ptnum rises by one for each placed
        /// block.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddPtDistGradePoly3D")]
        public static void AddPtDistGradePoly3D()
        {
            //variables
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The editor, database and transaction all come from the active document, so the
            // command acts on whichever drawing has focus when it is run.
            Ed.Editor ed = doc.Editor;
            AcDb.Database db = doc.Database;
            string[] acpointsettings = GetPointSettings();
            string point_name = acpointsettings[0];
            string point_desc = acpointsettings[1];
            String point_grade = acpointsettings[2];
            int ptnum;
            // ptnum is incremented before every AddBlock call, so the first block placed by this
            // command gets GetNextPtnum() + 1, the next gets + 2, and so on.
            ptnum = GetNextPtnum();
            
            // The polyline and base-block reads and every GetAttribute call share this one
            // transaction, which is committed when control reaches the end of the using block,
            // whether or not anything was placed.
            using (AcDb.Transaction tr = db.TransactionManager.StartTransaction())
            {
                //Prompt user to select polyline
                Ed.PromptEntityOptions peo = new Ed.PromptEntityOptions("Pick a 3D Polyline: ");
                // Only the prompt status is checked here; the cast below throws
                // InvalidCastException if the picked entity is not a Polyline3d.
                Ed.PromptEntityResult per = ed.GetEntity(peo);

                // A cancelled polyline pick skips every later prompt and goes straight to the
                // commit.
                if (per.Status == Ed.PromptStatus.OK)
                {
                    AcDb.Polyline3d calline3d = (AcDb.Polyline3d)tr.GetObject(per.ObjectId, AcDb.OpenMode.ForRead);
                    //Prompt user to select BASE block
                    Ed.PromptEntityOptions peo_base = new Ed.PromptEntityOptions("Pick a BASE point block: ");
                    // The base block supplies both the start of the along-curve measurement (its
                    // position) and the starting elevation (its ELEV attribute).
                    Ed.PromptEntityResult per_base = ed.GetEntity(peo_base);
                    // The next line's cast requires a BlockReference; any other entity throws
                    // InvalidCastException.
                    if (per_base.Status == Ed.PromptStatus.OK)
                    {
                        // test for block
                        AcDb.BlockReference blkref_base = (AcDb.BlockReference)tr.GetObject(per_base.ObjectId, AcDb.OpenMode.ForWrite);
                        // The insertion point is used with its Z, so it is measured against the 3D
                        // curve directly. The block's ELEV attribute, not this Z, supplies the
                        // elevation used in the grade formula.
                        Ge.Point3d basePoint = blkref_base.Position;
                        // The same options object is reused for every later pick in the loop, so
                        // the prompt text set next stays unchanged for all of them.
                        Ed.PromptPointOptions ppo_newPoint = new Ed.PromptPointOptions("");
                        ppo_newPoint.Message = "\nPick a target pick point along polyline: ";
                        // An OK result selects pick mode. Any other status, such as a cancel,
                        // falls to the typed-distance branch further down.
                        Ed.PromptPointResult ppr_newPoint = ed.GetPoint(ppo_newPoint);

                        if (ppr_newPoint.Status == Ed.PromptStatus.OK)
                        {

                            // Each pass handles the current pick and requests the next one at the
                            // bottom. The first non-OK pick ends the loop, and the command then
                            // moves on to the commit.
                            do
                            {
                                // convert user response to Point3d object
                                Ge.Point3d targetPoint = ppr_newPoint.Value;
                                // get distance of basePoint on the line
                                double distPoint = calline3d.GetDistAtPoint(basePoint);
                                // get distance of targetPoint on the line
                                double distTarget = calline3d.GetDistAtPoint(targetPoint);
                                // do a check for which value is greater (1 or 2nd)
                                // if targetPoint is ahead/greater in value than the basePoint value then
                                // add the distance from basePoint to targetPoint


                                if (distTarget > distPoint)
                                {
                                    // Target ahead of the base along the curve: the gap is
                                    // positive and the grade is added. For example, 2% over 50
                                    // units from ELEV 100 gives 100 + 2 * 0.01 * 50 = 101. If both
                                    // distances are equal, neither this branch nor the one below
                                    // runs, and no block is placed for that pick.
                                    double distInc = distTarget - distPoint;
                                    Ed.PromptStringOptions pso_grade = new Ed.PromptStringOptions("");
                                    // The current grade is shown as the default inside the angle
                                    // brackets.
                                    pso_grade.Message = $"\nGrade<{point_grade}%>: ";
                                    // An empty answer keeps the current point_grade; a non-empty
                                    // one replaces it, so a typed grade becomes the default shown
                                    // in every later Grade prompt of this run.
                                    Ed.PromptResult psr_grade = ed.GetString(pso_grade);
                                    if (psr_grade.StringResult != string.Empty)
                                    {
                                        point_grade = psr_grade.StringResult;

                                        //using grade from prompt
                                        double fgrade = Convert.ToDouble(point_grade);
                                        // In this forward branch the number advances before the
                                        // elevation is computed; the value handed to AddBlock is
                                        // the same either way.
                                        ptnum++;
                                        // The base ELEV is read again for every point, so each new
                                        // elevation is computed from the base block and never from
                                        // the previously placed point.
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        // The grade is a percent, so it is scaled by 0.01 before
                                        // being multiplied by the along-curve gap.
                                        double newELEV = thisPointELEV + fgrade * 0.01 * distInc;
                                        // Rounding to two places uses Math.Round's default to-even
                                        // rule, so a value exactly halfway between two hundredths
                                        // goes to the even digit.
                                        double round_newELEV = Math.Round(newELEV, 2);

                                        // The description default shown is whatever the last
                                        // non-empty answer set, or the settings value if none was
                                        // given yet.
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        // AllowSpaces lets the description contain spaces. A
                                        // non-empty answer also becomes the default for later
                                        // prompts in this run.
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            // AddBlock receives the picked point as the position
                                            // and the computed elevation as a separate value, so
                                            // the pick's own Z is passed along unchanged.
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {

                                            // An empty answer reuses point_desc without changing
                                            // it.
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                    }
                                    // Runs when the grade answer was empty. It repeats the forward
                                    // calculation with the grade kept from the settings or from an
                                    // earlier answer in this run.
                                    if (psr_grade.StringResult == string.Empty)
                                    {
                                        //using grade from settings file
                                        double fgrade = Convert.ToDouble(point_grade);
                                        // Counts this point the same way as the typed-grade branch
                                        // above.
                                        ptnum++;
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        double newELEV = thisPointELEV + fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);

                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {

                                            // An empty description reuses the current point_desc.
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                    }
                                }
                                else if (distPoint > distTarget)
                                {
                                    // Target behind the base: the gap is taken as a positive
                                    // length and the grade is subtracted. For example, 2% over 50
                                    // units back from ELEV 100 gives 99. A positive grade
                                    // therefore always rises in the direction of increasing
                                    // distance along the curve.
                                    double distInc = distPoint - distTarget;
                                    Ed.PromptStringOptions pso_grade = new Ed.PromptStringOptions("");
                                    pso_grade.Message = $"\nGrade<{point_grade}%>: ";
                                    // The grade prompt and its carry-forward rule match the
                                    // forward branch.
                                    Ed.PromptResult psr_grade = ed.GetString(pso_grade);
                                    if (psr_grade.StringResult != string.Empty)
                                    {
                                        // Stored before conversion, as in the forward branch, so
                                        // it becomes the default for the next pick.
                                        point_grade = psr_grade.StringResult;
                                        double fgrade = Convert.ToDouble(point_grade);
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        double newELEV = thisPointELEV - fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);
                                        // Here ptnum advances after the elevation is computed,
                                        // unlike the forward branch; the number passed to AddBlock
                                        // is the same.
                                        ptnum++;
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {
                                            // An empty description keeps the current point_desc.
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                    }
                                    else if (psr_grade.StringResult == string.Empty)
                                    {
                                        // Uses the carried-forward grade, converted again from its
                                        // string form.
                                        double fgrade = Convert.ToDouble(point_grade);
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        // Subtraction gives the downhill result for a target
                                        // behind the base, for example 100 - 1.5 * 0.01 * 40 =
                                        // 99.4.
                                        double newELEV = thisPointELEV - fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);
                                        ptnum++;
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {
                                            // An empty description keeps the current point_desc.
                                            AddBlock(point_name, targetPoint, ptnum, round_newELEV, point_desc);
                                        }
                                    }
                                }
                                // The next target is requested with the same options object. Its
                                // result decides whether the do-while runs again.
                                ppr_newPoint = ed.GetPoint(ppo_newPoint);
                            } while (ppr_newPoint.Status == Ed.PromptStatus.OK);

                        }

                        //user enters distance along polyline
                        else if (ppr_newPoint.Status != Ed.PromptStatus.OK)
                        {
                            // Typed-distance mode is entered when the first point pick did not
                            // return OK. Each typed value is a signed offset along the curve,
                            // measured from the base block's position.
                            Ed.PromptDoubleOptions pdo_base_polyline = new Ed.PromptDoubleOptions("");
                            // The prompt text is set once, and the same options object is reused
                            // on every pass of the loop below.
                            pdo_base_polyline.Message = "\nDistance from basepoint: ";
                            
                            Ed.PromptDoubleResult pdr_base_polyline;
                            do
                            {
                                // A non-OK answer, such as Esc, leaves the loop through break
                                // before anything is computed; the while test repeats the same
                                // check.
                                pdr_base_polyline = ed.GetDouble(pdo_base_polyline);
                                if (pdr_base_polyline.Status != Ed.PromptStatus.OK)
                                    break;
                                // The offset can be negative, which places the point before the
                                // base on the curve.
                                double distPoint = pdr_base_polyline.Value;
                                
                                //get distance at base point
                                double distAtPoint = calline3d.GetDistAtPoint(basePoint);
                                // The target is found by adding the offset to the base's own
                                // distance along the curve. With the base at 120, an offset of 30
                                // asks GetPointAtDist for 150, and -30 asks for 90. The sum is
                                // passed on without being limited to the curve's length.
                                double totalDist = distAtPoint + distPoint;
                                // get Point3d value of newPoint
                                Ge.Point3d newPoint = calline3d.GetPointAtDist(totalDist);
                                //get grade of user wants to create new point
                                Ed.PromptStringOptions pso_grade = new Ed.PromptStringOptions("");
                                // As in pick mode, the default shown is the current point_grade.
                                pso_grade.Message = $"\nGrade<{point_grade}%>: ";
                                Ed.PromptResult psr_grade = ed.GetString(pso_grade);

                                // A non-empty answer replaces point_grade, so later typed
                                // distances use it as their default too.
                                if (psr_grade.StringResult != string.Empty)
                                {
                                    
                                    //update current grade for the following points.
                                    
                                    point_grade = psr_grade.StringResult;
                                    //convert input grade to double
                                    double fgrade = Convert.ToDouble(point_grade);
                                    //get ELEV attribute of blockRef
                                    String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                    double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                    // Unlike pick mode, the signed offset goes straight into the
                                    // formula. ELEV 100 with 2% and an offset of -50 gives 100 + 2
                                    // * 0.01 * -50 = 99, which matches the behind-the-base rule of
                                    // pick mode.
                                    double newELEV = thisPointELEV + fgrade * 0.01 * distPoint;
                                    double round_newELEV = Math.Round(newELEV, 2);

                                    // One number is consumed for each distance that reaches
                                    // AddBlock.
                                    ptnum++;
                                    Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                    pso.AllowSpaces = true;
                                    Ed.PromptResult pr = doc.Editor.GetString(pso);
                                    //use description from prompt
                                    if (pr.StringResult != string.Empty)
                                    {
                                        point_desc = pr.StringResult;
                                        // The block is placed at the point computed on the curve,
                                        // so its position carries the curve's Z at that distance.
                                        AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                    }
                                    //use description from point setting file
                                    else if (pr.StringResult == string.Empty)
                                    {
                                        
                                        // An empty description keeps the current point_desc.
                                        AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                    }
                                }

                                //use grade from settings file
                                else if (psr_grade.StringResult == string.Empty)
                                {
                                    //convert input grade to double
                                    double fgrade = Convert.ToDouble(point_grade);
                                    //get ELEV attribute of blockRef
                                    String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                    double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                    // Same elevation rule, using the kept grade with the signed
                                    // offset.
                                    double newELEV = thisPointELEV + fgrade * 0.01 * distPoint;
                                    double round_newELEV = Math.Round(newELEV, 2);

                                    // Numbering matches the typed-grade branch.
                                    ptnum++;
                                    Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                    pso.AllowSpaces = true;
                                    Ed.PromptResult pr = doc.Editor.GetString(pso);
                                    //use description from prompt
                                    if (pr.StringResult != string.Empty)
                                    {
                                        point_desc = pr.StringResult;
                                        AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                    }
                                    //use description from point setting file
                                    else if (pr.StringResult == string.Empty)
                                    {
                                       // An empty description keeps the current point_desc.
                                       AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                    }
                                }
                            }
                            while (pdr_base_polyline.Status == Ed.PromptStatus.OK);
                        }
                    }
                }
                //required to save changes in drawing if you modify an object
                tr.Commit();
            }
        }

        /// <summary>
        /// This is the 2D counterpart for a lightweight polyline. Block positions are set to the
        /// polyline's elevation before measuring along the line. It places one point per command, either by pick
        /// or by a typed distance.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddPtDistGradePoly2D")]
        public static void AddPtDistGradePoly2D()
        {
            //variables
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Ed.Editor ed = doc.Editor;
            AcDb.Database db = doc.Database;
            // Settings, defaults and starting number are read exactly as in the 3D command, with
            // the same three-entry requirement and the same numbering before each AddBlock.
            string[] acpointsettings = GetPointSettings();
            string point_name = acpointsettings[0];
            string point_desc = acpointsettings[1];
            String point_grade = acpointsettings[2];
            int ptnum;
            ptnum = GetNextPtnum();

            // Every read and GetAttribute call in this command shares this transaction; it is
            // committed at the end unless the typed-distance prompt is declined.
            using (AcDb.Transaction tr = db.TransactionManager.StartTransaction())
            {
                //Prompt user to select polyline
                Ed.PromptEntityOptions peo = new Ed.PromptEntityOptions("Pick a polyline: ");
                // Only the status is checked; the cast below throws InvalidCastException for
                // anything other than a lightweight Polyline, including a Polyline3d.
                Ed.PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == Ed.PromptStatus.OK)
                {
                    AcDb.Polyline calline2d = (AcDb.Polyline)tr.GetObject(per.ObjectId, AcDb.OpenMode.ForRead);
                    //Prompt user to select BASE block
                    Ed.PromptEntityOptions peo_base = new Ed.PromptEntityOptions("Pick a BASE point block: ");
                    Ed.PromptEntityResult per_base = ed.GetEntity(peo_base);
                    // A cancelled base pick skips straight to the commit without placing anything.
                    if (per_base.Status == Ed.PromptStatus.OK)
                    {
                        // test for block
                        AcDb.BlockReference blkref_base = (AcDb.BlockReference)tr.GetObject(per_base.ObjectId, AcDb.OpenMode.ForWrite);
                        // get base points x and y from using the first pick point but ignoring the z value
                        double basePointX = blkref_base.Position.X;
                        // Only X and Y are kept. They are later combined with the polyline's
                        // Elevation so the lookup point sits in the polyline's plane.
                        double basePointY = blkref_base.Position.Y;
                        //create a 2d point from the basepoint wothout Z
                        Ge.Point2d basePoint = new Ge.Point2d(basePointX, basePointY);
                        Ed.PromptPointOptions ppo_newPoint = new Ed.PromptPointOptions("");
                        ppo_newPoint.Message = "\nPick a target location of new point along polyline: ";
                        // An OK result selects pick mode, which places one block. Any other status
                        // goes to the typed-distance branch, which also places at most one.
                        Ed.PromptPointResult ppr_newPoint = ed.GetPoint(ppo_newPoint);

                        if (ppr_newPoint.Status == Ed.PromptStatus.OK)
                        {

                            {
                                // convert user response to Point3d object
                                double newPointX = ppr_newPoint.Value.X; // Point3d
                                // Only X and Y of the pick are kept for measuring, matching the
                                // way the base point is handled.
                                double newPointY = ppr_newPoint.Value.Y; // Point3d

                                Ge.Point2d newPoint = new Ge.Point2d(newPointX, newPointY);

                                // get distance of basePoint on the line (base point without Z value)
                                double distPoint = calline2d.GetDistAtPoint(new Ge.Point3d(basePointX, basePointY, calline2d.Elevation));
                                // get distance of new point (without Z value)
                                double distTarget = calline2d.GetDistAtPoint(new Ge.Point3d(newPointX, newPointY, calline2d.Elevation));
                                // do a check for which value is greater (1 or 2nd)
                                // if newPoint is ahead/greater in value than the basePoint value then
                                // add the distance from basePoint to newPoint


                                if (distTarget > distPoint)
                                {
                                    // Same forward rule as the 3D command: a positive gap with the
                                    // grade added. If both distances are equal, neither branch
                                    // runs and the command commits without placing a point.
                                    double distInc = distTarget - distPoint;
                                    Ed.PromptStringOptions pso_grade = new Ed.PromptStringOptions("");
                                    pso_grade.Message = $"\nGrade<{point_grade}%>: ";
                                    Ed.PromptResult psr_grade = ed.GetString(pso_grade);
                                    // A typed grade replaces point_grade. Because this command
                                    // places only one point, the new value is used just for this
                                    // calculation.
                                    if (psr_grade.StringResult != string.Empty)
                                    {
                                        point_grade = psr_grade.StringResult;

                                        //using grade from prompt
                                        double fgrade = Convert.ToDouble(point_grade);
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        double newELEV = thisPointELEV + fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);
                                        // The number is taken only after the elevation is known,
                                        // and it is the only increment in this command.
                                        ptnum++;
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            // The block is placed at the raw picked point, Z
                                            // included, not at the flattened point used for
                                            // measuring.
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {

                                            // An empty description keeps the settings description.
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                    }
                                    else if (psr_grade.StringResult == string.Empty)
                                    {
                                        //using grade from settings file
                                        double fgrade = Convert.ToDouble(point_grade);
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        double newELEV = thisPointELEV + fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);
                                        // Same single increment as the typed-grade branch.
                                        ptnum++;
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {

                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }

                                    }

                                }
                                else if (distPoint > distTarget)
                                {
                                    // Target behind the base: the positive gap is subtracted after
                                    // scaling by the grade, as in the 3D command.
                                    double distInc = distPoint - distTarget;
                                    Ed.PromptStringOptions pso_grade = new Ed.PromptStringOptions("");
                                    // The default shown is the settings grade, since nothing in
                                    // this command has changed it yet.
                                    pso_grade.Message = $"\nGrade<{point_grade}%>: ";
                                    Ed.PromptResult psr_grade = ed.GetString(pso_grade);
                                    // A non-empty answer replaces point_grade and is converted on
                                    // the next lines.
                                    if (psr_grade.StringResult != string.Empty)
                                    {
                                        point_grade = psr_grade.StringResult;
                                        double fgrade = Convert.ToDouble(point_grade);
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        double newELEV = thisPointELEV - fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);
                                        ptnum++;
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            // Placed at the raw pick point, as in the forward
                                            // branch.
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                    }
                                    else if (psr_grade.StringResult == string.Empty)
                                    {
                                        // Uses the settings grade because the answer was empty.
                                        double fgrade = Convert.ToDouble(point_grade);
                                        String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                        double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                        double newELEV = thisPointELEV - fgrade * 0.01 * distInc;
                                        double round_newELEV = Math.Round(newELEV, 2);
                                        // Numbered after the elevation, like every other branch in
                                        // this command.
                                        ptnum++;
                                        Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                        pso.AllowSpaces = true;
                                        Ed.PromptResult pr = doc.Editor.GetString(pso);
                                        //use description from prompt
                                        if (pr.StringResult != string.Empty)
                                        {
                                            point_desc = pr.StringResult;
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                        //use description from point setting file
                                        else if (pr.StringResult == string.Empty)
                                        {
                                            AddBlock(point_name, ppr_newPoint.Value, ptnum, round_newELEV, point_desc);
                                        }
                                    }

                                }

                            }

                            //user enters distance along polyline
                        }
                        else if (ppr_newPoint.Status != Ed.PromptStatus.OK)
                        {
                            // Entered when the target pick did not return OK. Only one distance is
                            // read in this mode.
                            Ed.PromptDoubleOptions pdo_base_polyline = new Ed.PromptDoubleOptions("");
                            pdo_base_polyline.Message = "\n Distance of new point from basepoint: ";
                            Ed.PromptDoubleResult pdr_base_polyline;
                            // A non-OK answer returns from inside the using block. Dispose then
                            // runs without Commit, so the transaction is aborted instead of
                            // committed.
                            pdr_base_polyline = ed.GetDouble(pdo_base_polyline);
                            if (pdr_base_polyline.Status != Ed.PromptStatus.OK)
                                return;
                            // A signed offset from the base along the polyline; a negative value
                            // moves toward the start of the polyline.
                            double distPoint = pdr_base_polyline.Value;
                            //get distance at base point
                            double distAtPoint = calline2d.GetDistAtPoint(new Ge.Point3d(basePointX, basePointY, calline2d.Elevation));
                            // With the base at 120 along the polyline, an offset of 30 asks for
                            // the point at 150, and -30 asks for the point at 90.
                            double totalDist = distAtPoint + distPoint;
                            // get Point3d value of newPoint
                            Ge.Point3d newPoint = calline2d.GetPointAtDist(totalDist);
                            double newPointX = newPoint.X;
                            double newPointY = newPoint.Y;
                            //get grade of user wants to create new point
                            Ed.PromptStringOptions pso_grade = new Ed.PromptStringOptions("");
                            // The grade default comes from the settings because this is the first
                            // and only point.
                            pso_grade.Message = $"\nGrade<{point_grade}%>: ";
                            Ed.PromptResult psr_grade = ed.GetString(pso_grade);

                            // A non-empty answer overrides the settings grade for this point.
                            if (psr_grade.StringResult != string.Empty)
                            {
                                //update current grade for this point.

                                point_grade = psr_grade.StringResult;
                                //convert input grade to double
                                double fgrade = Convert.ToDouble(point_grade);
                                //get ELEV attribute of blockRef
                                String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                // The signed offset is used directly, so a negative distance with
                                // a positive grade lowers the elevation: 100 + 2 * 0.01 * -25 =
                                // 99.5.
                                double newELEV = thisPointELEV + fgrade * 0.01 * distPoint;
                                double round_newELEV = Math.Round(newELEV, 2);

                                // The single increment for this command.
                                ptnum++;
                                Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                pso.AllowSpaces = true;
                                Ed.PromptResult pr = doc.Editor.GetString(pso);
                                //use description from prompt
                                if (pr.StringResult != string.Empty)
                                {
                                    point_desc = pr.StringResult;
                                    // The position is the point returned by GetPointAtDist, so it
                                    // lies on the polyline at its elevation.
                                    AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                }
                                //use description from point setting file
                                else if (pr.StringResult == string.Empty)
                                {

                                    // An empty description keeps the settings description.
                                    AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                }
                            }

                            //use grade from settings file
                            else if (psr_grade.StringResult == string.Empty)
                            {
                                //convert input grade to double
                                double fgrade = Convert.ToDouble(point_grade);
                                //get ELEV attribute of blockRef
                                String input_thisPointELEV = GetAttribute(tr, blkref_base, "ELEV");
                                double thisPointELEV = Convert.ToDouble(input_thisPointELEV);
                                // Same formula with the settings grade.
                                double newELEV = thisPointELEV + fgrade * 0.01 * distPoint;
                                double round_newELEV = Math.Round(newELEV, 2);

                                ptnum++;
                                Ed.PromptStringOptions pso = new Ed.PromptStringOptions($"\n Enter DESC<{point_desc}>: ");
                                pso.AllowSpaces = true;
                                Ed.PromptResult pr = doc.Editor.GetString(pso);
                                //use description from prompt
                                if (pr.StringResult != string.Empty)
                                {
                                    point_desc = pr.StringResult;
                                    // A typed description is used for this block.
                                    AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                }
                                //use description from point setting file
                                else if (pr.StringResult == string.Empty)
                                {
                                    AddBlock(point_name, newPoint, ptnum, round_newELEV, point_desc);
                                }
                            }
                        }
                    }
                }
                //required to save changes in drawing if you modify an object
                tr.Commit();
            }
        }

        /// <summary>
        /// Reports the ELEV values of two picked point blocks, their difference, the 3D distance
        /// between their insertion points and the grade over their plan distance, all rounded to
        /// three places. Nothing in the drawing is modified, and the transaction is disposed
        /// without Commit.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("InfoBetween2Pts")]
        public static void InfoBetween2Pts()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AcDb.Database db = doc.Database;
            Ed.Editor ed = doc.Editor;
            try
            {
                // The transaction is used only to read the blocks and their attributes.
                using (AcDb.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    //select first pad to base calculations off of
                    Ed.PromptEntityOptions peo = new Ed.PromptEntityOptions("Select a point: ");
                    // Either a cancelled first or second pick ends the command without a message.
                    Ed.PromptEntityResult per = ed.GetEntity(peo);

                    if (per.Status == Ed.PromptStatus.OK)
                    {
                        // make sure it is a block
                        AcDb.BlockReference blkRef = (AcDb.BlockReference)tr.GetObject(per.ObjectId, AcDb.OpenMode.ForWrite);
                        string input_blkRefELEV = GetAttribute(tr, blkRef, "ELEV");
                        double dbl_blkRefELEV = Convert.ToDouble(input_blkRefELEV);
                        // Rounding is for display only; the unrounded values are used in the
                        // difference and the grade.
                        double round_blkRefELEV = Math.Round(dbl_blkRefELEV, 3);
                        Ge.Point3d point1 = blkRef.Position;
                        //select second point to complete calculations
                        Ed.PromptEntityOptions peo2 = new Ed.PromptEntityOptions("Select next point: ");
                        // The second block is the end point, so the sign of the difference and of
                        // the grade is second minus first.
                        Ed.PromptEntityResult per2 = ed.GetEntity(peo2);

                        if (per2.Status == Ed.PromptStatus.OK)
                        {
                            //check for block
                            AcDb.BlockReference blkRef2 = (AcDb.BlockReference)tr.GetObject(per2.ObjectId, AcDb.OpenMode.ForWrite);
                            string input_blkRef2ELEV = GetAttribute(tr, blkRef2, "ELEV");
                            double dbl_blkRef2ELEV = Convert.ToDouble(input_blkRef2ELEV);
                            // Display-only rounding, as for the first block.
                            double round_blkRef2ELEV = Math.Round(dbl_blkRef2ELEV, 3);
                            Ge.Point3d point2 = blkRef2.Position;
                            //calculate distance
                            double distance = point1.DistanceTo(point2);
                            // The reported distance is 3D and includes any Z difference between
                            // the insertion points. The grade below divides by the plan distance
                            // instead, so the two differ when the blocks sit at different Z.
                            double round_distance = Math.Round(distance, 3);
                            //calculate elevation change between the two points
                            double pads_Elev = dbl_blkRef2ELEV - dbl_blkRefELEV;
                            // A positive delta means the second block is higher.
                            double round_padELev = Math.Round(pads_Elev, 3);
                            // The grade is over the plan distance. For example, ELEV 100.00 and
                            // 101.50 75 apart in plan give 1.5 / 75 * 100 = 2%. Two blocks at the
                            // same position give a zero distance, and double division then yields
                            // Infinity or NaN instead of throwing.
                            double grade = (pads_Elev / new Ge.Point2d(point1.X, point1.Y).GetDistanceTo(new Ge.Point2d(point2.X, point2.Y))) * 100;
                            double round_grade = Math.Round(grade, 3);
                            // Everything shown is rounded to three places; a grade that came out
                            // as Infinity or NaN is shown as is.
                            Wf.MessageBox.Show($"Pt1 ELEV = {round_blkRefELEV}\n Pt2 ELEV = {round_blkRef2ELEV}\n delta = {round_padELev}\n distance = {round_distance}\n grade = {round_grade}", "Info");
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // The rethrow keeps the original exception and stack trace, so the catch has no
                // effect on what reaches AutoCAD.
                throw;
            }
        }

        /// <summary>
        /// Measures two point blocks along a lightweight polyline. Both insertion points are moved
        /// to the polyline's Elevation and located by distance along it, and the grade is the ELEV
        /// difference over the signed gap along the curve. The polyline is picked after the two
        /// blocks.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("InfoBetween2PtsPoly")]
        public static void InfoBetween2PtsPoly()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AcDb.Database db = doc.Database;
            Ed.Editor ed = doc.Editor;
            try
            {
                // Used only for reads; the transaction is disposed without Commit, so nothing is
                // written.
                using (AcDb.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    //get point 1 blockref
                    Ed.PromptEntityOptions peo = new Ed.PromptEntityOptions("Select a point on the polyline: ");
                    // Both blocks must be picked, and the polyline after them. A non-OK status at
                    // any step ends the command without a message.
                    Ed.PromptEntityResult per = ed.GetEntity(peo);
                    //check for block
                    if (per.Status == Ed.PromptStatus.OK)
                    {
                        AcDb.BlockReference blkRef = (AcDb.BlockReference)tr.GetObject(per.ObjectId, AcDb.OpenMode.ForWrite);
                        //get ELEV attrib of blkref from point1
                        string input_blkRefELEV = GetAttribute(tr, blkRef, "ELEV");
                        double dbl_blkRefELEV = Convert.ToDouble(input_blkRefELEV);
                        double round_blkRefELEV = Math.Round(dbl_blkRefELEV, 3);
                        // Only X and Y are kept. They are paired with the polyline's Elevation
                        // below so the lookup point lies in the polyline's plane.
                        double basePointX = blkRef.Position.X;
                        double basePointY = blkRef.Position.Y;
                        //get blkref 2
                        Ed.PromptEntityOptions peo2 = new Ed.PromptEntityOptions("Select next point on the polyline: ");
                        // The second block's ELEV and position are read the same way as the first
                        // block's.
                        Ed.PromptEntityResult per2 = ed.GetEntity(peo2);
                        //check for block
                        if (per2.Status == Ed.PromptStatus.OK)
                        {
                            AcDb.BlockReference blkRef2 = (AcDb.BlockReference)tr.GetObject(per2.ObjectId, AcDb.OpenMode.ForWrite);
                            string input_blkRef2ELEV = GetAttribute(tr, blkRef2, "ELEV");
                            double dbl_blkRef2ELEV = Convert.ToDouble(input_blkRef2ELEV);
                            double round_blkRef2ELEV = Math.Round(dbl_blkRef2ELEV, 3);
                            double newPointX = blkRef2.Position.X;
                            double newPointY = blkRef2.Position.Y;

                            //select polyline
                            Ed.PromptEntityOptions peo_base_polyline = new Ed.PromptEntityOptions("Select a polyline: ");
                            // The cast below requires a lightweight Polyline; any other entity
                            // throws InvalidCastException.
                            Ed.PromptEntityResult per_base_polyline = ed.GetEntity(peo_base_polyline);

                            if (per_base_polyline.Status == Ed.PromptStatus.OK)
                            {
                                AcDb.Polyline calline3d = (AcDb.Polyline)tr.GetObject(per_base_polyline.ObjectId, AcDb.OpenMode.ForRead);

                                // get distance of basePoint on the line
                                double distPoint = calline3d.GetDistAtPoint(new Ge.Point3d(basePointX, basePointY, calline3d.Elevation));
                                // The rounded along-curve distances are computed but never shown;
                                // the message uses only their difference.
                                double round_distPoint = Math.Round(distPoint, 3);
                                // get distance of newPoint on the line
                                double distTarget = calline3d.GetDistAtPoint(new Ge.Point3d(newPointX, newPointY, calline3d.Elevation));
                                double round_distTarget = Math.Round(distTarget, 3);
                                // distInc keeps its sign. If the second block lies earlier on the
                                // curve, the gap is negative, and the reported distance is
                                // negative too.
                                double distInc = (distTarget - distPoint);
                                double round_distInc = Math.Round(distInc, 3);
                                // Second minus first, so the elevation difference and the signed
                                // gap together set the grade's sign.
                                double pads_Elev = dbl_blkRef2ELEV - dbl_blkRefELEV;
                                double round_padELev = Math.Round(pads_Elev, 3);
                                // ELEV 100 to 101.5 with the second block 75 units further along
                                // gives 1.5 / 75 * 100 = 2; with the second block 75 units back it
                                // gives -2. Equal distances along the curve make distInc zero, and
                                // double division then yields Infinity or NaN.
                                double grade = (pads_Elev / distInc) * 100;
                                double round_grade = Math.Round(grade, 3);
                                // All values in the message are rounded to three places.
                                string message_3dpoly = $"Pt1 ELEV {round_blkRefELEV}\n Pt2 ELEV = {round_blkRef2ELEV}\n delta = {round_padELev}\n distance between points on polyline = {round_distInc}\n grade = {round_grade}";
                                Wf.MessageBox.Show(message_3dpoly, "Info");
                            }
                        }
                    }
                }

            }
            catch (System.Exception)
            {
                // Rethrows unchanged, so the exception reaches AutoCAD as though there were no
                // handler.
                throw;

            }
        }
    }
}
