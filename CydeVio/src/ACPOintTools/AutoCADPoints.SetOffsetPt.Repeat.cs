/*
 * Two editor commands place numbered point blocks whose levels are interpolated along a grade, and
 * each pick also places a second block set off to the side. SetOffsetPt takes the grade from the
 * ELEV attributes of two picked blocks and the straight distance between them. SetOffsetPtPoly
 * takes the grade from the same attributes but measures distance as chainage along a picked
 * polyline, and turns each offset to follow the polyline at the pick. Both commands loop over
 * point picks until the point prompt is ended. In each pass they insert a centre block through
 * AddBlock, then ask for an offset, a height difference and a description for the offset block.
 * Any text typed in one pass becomes the default shown in the next pass, and the point number goes
 * up by one before each insert.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace ACPOintTools
{
    /// <summary>
    /// Both command methods are static and keep everything they carry between picks in locals, so
    /// the two commands share no state, and neither do two runs of the same command.
    /// </summary>
    public class AutoCADPoints
    {

        [CommandMethod("SetOffsetPt")]
        public static void SetOffsetPt()
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Element 0 names the block to insert and element 1 is the starting description.
            // description (centre shots) and desc (offset shots) both start from element 1 but
            // then change independently as the user types new text for each kind of shot.
            string[] array = GetPointSettings();
            string blkName = array[0];
            string description = array[1];//centre shot default description
            string desc = array[1];//offset shot default description
            // These defaults are kept as text so they can be echoed inside the prompts. A
            // non-empty answer replaces them and is offered again in every later pass of the loop.
            string offset = "0.00";
            string zdelta = "0.00";

            // ptnum is incremented before every AddBlock, so the first block of this run gets
            // GetNextPtnum() + 1, and each pass uses two numbers. For example, a start value of
            // 100 gives 101 to the first centre block and 102 to its offset block.
            int ptnum = GetNextPtnum();

            // Start a transaction
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //Select the base point
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a point: ");
                // First reference block: its insertion point and ELEV value anchor the grade, and
                // every interpolated level is measured from here.
                PromptEntityResult per1 = ed.GetEntity(peo1);
                if (per1.Status == PromptStatus.OK)
                {
                    //Base single block insert
                    BlockReference br1 = (BlockReference)trans.GetObject(per1.ObjectId, OpenMode.ForRead);
                    Point3d bpt1 = br1.Position;
                    string elev = GetAttribute(trans, br1, "ELEV");
                    double elev1 = System.Convert.ToDouble(elev);

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect next point: ");
                    // Second reference block: together with the first it fixes both the slope and
                    // the reference direction used for every offset in this run.
                    PromptEntityResult per2 = ed.GetEntity(peo2);
                    if (per2.Status == PromptStatus.OK)
                    {
                        //top single block insert;
                        BlockReference br2 = (BlockReference)trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d bpt2 = br2.Position;
                        string elev2 = GetAttribute(trans, br2, "ELEV");
                        double elev3 = System.Convert.ToDouble(elev2);
                        // DistanceTo is the 3D distance between the two insertion points, so any
                        // difference in their Z values also counts toward the run used for the
                        // slope.
                        double dist = bpt1.DistanceTo(bpt2);
                        // Slope is rise per unit of that distance. For example, ELEV 10.00 and
                        // 11.00 with the blocks 50 units apart give 0.02.
                        double slope = (elev3 - elev1) / dist;

                        PromptPointResult ppr;
                        try
                        {
                        do
                        {
                            // Get the center point input.
                            PromptPointOptions ppo = new PromptPointOptions("");
                            ppo.Message = "\nSelect the center point of block:";
                            ppr = doc.Editor.GetPoint(ppo);
                            // Ending the point prompt with Enter or Escape leaves the loop here,
                            // so this is the normal way the command finishes. The while test at
                            // the bottom checks the same status.
                            if (ppr.Status != PromptStatus.OK) break;
                            Point3d cp = ppr.Value;

                            // The distance from the first reference is negative for a pick behind
                            // the first block, so the grade is extended backwards.
                            double distance = bpt1.DistanceTo(cp);
                            // A negative dot product means the pick lies more than a right angle
                            // away from the direction of the second block. A pick off to the side
                            // is still measured by its full straight distance from bpt1, not by
                            // its projection onto the line.
                            if ((cp - bpt1).DotProduct(bpt2 - bpt1) < 0) distance = -distance;
                            // Example with slope 0.02 and the first block at ELEV 10.00: a pick 25
                            // units ahead gives 10.50, and a pick 10 units behind gives 9.80. The
                            // result is rounded to two decimals.
                            double inverlevel = Math.Round(elev1 + distance * slope, 2);

                            // First of the two increments in this pass; this number goes to the
                            // centre block.
                            ptnum++;

                            PromptStringOptions pStropts = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                            // AllowSpaces lets a description contain spaces; without it, a space
                            // would end the input the same way Enter does.
                            pStropts.AllowSpaces = true;
                            PromptResult pStrRes = doc.Editor.GetString(pStropts);

                            // An empty answer (Enter alone) keeps the previous centre description.
                            // Both arms insert the centre block at the picked point with the
                            // interpolated level, but only this arm stores the new text for later
                            // passes.
                            if (pStrRes.StringResult != String.Empty)
                            {
                                description = pStrRes.StringResult;
                                AddBlock(blkName, cp, ptnum, inverlevel, description);
                                // Queues the new block for redraw so it appears while the command
                                // is still prompting for the offset.
                                db.TransactionManager.QueueForGraphicsFlush();

                                //point bearing 
                                PromptStringOptions offsetres = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                // This prompt does not set AllowSpaces, so a space ends the offset
                                // entry just like Enter.
                                PromptResult offsetResult = ed.GetString(offsetres);

                                // An empty offset answer reuses the last offset text, which is
                                // 0.00 on the first pass; a typed value becomes the next default.
                                // The four nested arms below compute the same offset block and
                                // differ only in which remembered defaults they update.
                                if (offsetResult.StringResult != String.Empty)
                                {
                                    offset = offsetResult.StringResult;
                                    // The offset is parsed again on every pass from the remembered
                                    // text, so text that is not a number throws here and ends the
                                    // loop through the catch below.
                                    double offsettodec = System.Convert.ToDouble(offset);

                                    PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                    PromptResult zdeltaResult = ed.GetString(zdeltares);

                                    if (zdeltaResult.StringResult != String.Empty)
                                    {
                                        zdelta = zdeltaResult.StringResult;
                                        double zdeltatodec = System.Convert.ToDouble(zdelta);

                                        // The reference direction is fixed for the whole run. In
                                        // every branch it is taken from the first selected block
                                        // toward the second, never from the pick, so all offsets
                                        // are measured across that one line.
                                        double bering = GetAngle(bpt1, bpt2);
                                        double bering2 = D2R(bering);
                                        // Adding π/2 to the D2R result turns the direction a
                                        // quarter turn, so PolarPoints sets the offset point off
                                        // to the side of the reference line rather than along it.
                                        double bering3 = bering2 + Math.PI / 2;
                                        // The offset block's level is the rounded centre level
                                        // plus the height difference, and it is not rounded again.
                                        // For example, 10.50 with a ZDelta of -0.15 gives 10.35.
                                        double elevationpoiOffset = inverlevel + zdeltatodec;

                                        Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                        // Second increment of the pass; the offset block takes the
                                        // number right after its centre block.
                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts1.AllowSpaces = true;
                                        PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                        // As with the centre shot, an empty answer keeps desc. The
                                        // offset shot keeps its own remembered description,
                                        // separate from the one used for centre shots.
                                        if (pStrRes1.StringResult != String.Empty)
                                        {
                                            desc = pStrRes1.StringResult;
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes1.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (zdeltaResult.StringResult == String.Empty)
                                    {
                                        // Enter on the ZDelta prompt reuses the last height
                                        // difference text, which is 0.00 until the user types a
                                        // value.
                                        double zdeltatodec1 = System.Convert.ToDouble(zdelta);
                                        double bering4 = GetAngle(bpt1, bpt2);
                                        double bering5 = D2R(bering4);
                                        double bering6 = bering5 + Math.PI / 2;
                                        double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                        // Same reference direction and distance as the arm above;
                                        // only the ZDelta default was left unchanged.
                                        Point3d pntOffset1 = PolarPoints(cp, bering6, offsettodec);

                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts2.AllowSpaces = true;
                                        PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);


                                        if (pStrRes2.StringResult != String.Empty)
                                        {
                                            desc = pStrRes2.StringResult;
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes2.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }

                                    }

                                }
                                else if (offsetResult.StringResult == String.Empty)
                                {
                                    // With an empty offset answer, the remembered offset text is
                                    // parsed again; on the first pass it is still 0.00.
                                    double offsettodec = System.Convert.ToDouble(offset);

                                    PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                    PromptResult zdeltaResult = ed.GetString(zdeltares);

                                    if (zdeltaResult.StringResult != String.Empty)
                                    {
                                        // A typed ZDelta here is remembered even though the offset
                                        // was left at its default, so the two defaults update
                                        // independently of each other.
                                        zdelta = zdeltaResult.StringResult;
                                        double zdeltatodec = System.Convert.ToDouble(zdelta);

                                        double bering = GetAngle(bpt1, bpt2);
                                        double bering2 = D2R(bering);
                                        double bering3 = bering2 + Math.PI / 2;
                                        double elevationpoiOffset = inverlevel + zdeltatodec;

                                        Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                        // Still two numbers per pass in this arm: one for the
                                        // centre block and this one for the offset block.
                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts1.AllowSpaces = true;
                                        PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                        if (pStrRes1.StringResult != String.Empty)
                                        {
                                            desc = pStrRes1.StringResult;
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes1.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (zdeltaResult.StringResult == String.Empty)
                                    {
                                        // Both defaults reused: the offset block takes the same
                                        // offset and height difference as in the previous pass.
                                        double zdeltatodec1 = System.Convert.ToDouble(zdelta);
                                        double bering4 = GetAngle(bpt1, bpt2);
                                        double bering5 = D2R(bering4);
                                        double bering6 = bering5 + Math.PI / 2;
                                        double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                        Point3d pntOffset1 = PolarPoints(cp, bering6, offsettodec);

                                        // Every one of the nested arms increments exactly once
                                        // before its offset insert, so numbering stays the same
                                        // whichever answers are left empty.
                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts2.AllowSpaces = true;
                                        PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);


                                        if (pStrRes2.StringResult != String.Empty)
                                        {
                                            desc = pStrRes2.StringResult;
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes2.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }

                                    }
                                }

                            }
                            else if (pStrRes.StringResult == String.Empty)//no description
                            {
                                // With no description typed, the centre block takes the remembered
                                // description, which on the first pass is element 1 of the
                                // settings.
                                AddBlock(blkName, cp, ptnum, inverlevel, description);
                                db.TransactionManager.QueueForGraphicsFlush();

                                //point bearing 
                                PromptStringOptions offsetres = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                PromptResult offsetResult = ed.GetString(offsetres);

                                if (offsetResult.StringResult != String.Empty)
                                {
                                    // This arm and the next mirror the described-centre branch
                                    // above. The only difference was whether the centre
                                    // description changed, and that has already been settled by
                                    // this point.
                                    offset = offsetResult.StringResult;
                                    double offsettodec = System.Convert.ToDouble(offset);

                                    PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                    PromptResult zdeltaResult = ed.GetString(zdeltares);

                                    if (zdeltaResult.StringResult != String.Empty)
                                    {
                                        // A new ZDelta typed here becomes the default for both the
                                        // described and the undescribed centre branches in later
                                        // passes, because they share the same local.
                                        zdelta = zdeltaResult.StringResult;
                                        double zdeltatodec = System.Convert.ToDouble(zdelta);

                                        double bering = GetAngle(bpt1, bpt2);
                                        double bering2 = D2R(bering);
                                        double bering3 = bering2 + Math.PI / 2;
                                        // Level for the offset block is the interpolated centre
                                        // level plus the typed height difference.
                                        double elevationpoiOffset = inverlevel + zdeltatodec;

                                        Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts1.AllowSpaces = true;
                                        PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                        if (pStrRes1.StringResult != String.Empty)
                                        {
                                            desc = pStrRes1.StringResult;
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes1.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (zdeltaResult.StringResult == String.Empty)
                                    {
                                        // Reuses the last ZDelta text; parsing it again cannot
                                        // fail unless earlier text that failed to parse was
                                        // stored, and storing such text would already have ended
                                        // the loop.
                                        double zdeltatodec1 = System.Convert.ToDouble(zdelta);
                                        double bering4 = GetAngle(bpt1, bpt2);
                                        double bering5 = D2R(bering4);
                                        double bering6 = bering5 + Math.PI / 2;
                                        double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                        Point3d pntOffset1 = PolarPoints(cp, bering6, offsettodec);

                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts2.AllowSpaces = true;
                                        PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);


                                        // Only a non-empty answer replaces desc; both arms then
                                        // insert the offset block with the same position, number
                                        // and level.
                                        if (pStrRes2.StringResult != String.Empty)
                                        {
                                            desc = pStrRes2.StringResult;
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes2.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }

                                    }

                                }
                                else if (offsetResult.StringResult == String.Empty)
                                {
                                    // Empty answers to both the centre description and the offset:
                                    // the pass reuses the remembered centre description and offset
                                    // text.
                                    double offsettodec = System.Convert.ToDouble(offset);

                                    PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                    PromptResult zdeltaResult = ed.GetString(zdeltares);

                                    if (zdeltaResult.StringResult != String.Empty)
                                    {
                                        zdelta = zdeltaResult.StringResult;
                                        double zdeltatodec = System.Convert.ToDouble(zdelta);

                                        // Reference direction again comes from the two selected
                                        // blocks, independent of where the pick lies.
                                        double bering = GetAngle(bpt1, bpt2);
                                        double bering2 = D2R(bering);
                                        double bering3 = bering2 + Math.PI / 2;
                                        double elevationpoiOffset = inverlevel + zdeltatodec;

                                        Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts1.AllowSpaces = true;
                                        PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                        if (pStrRes1.StringResult != String.Empty)
                                        {
                                            desc = pStrRes1.StringResult;
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes1.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (zdeltaResult.StringResult == String.Empty)
                                    {
                                        // All answers empty except possibly the last description:
                                        // the offset block repeats the previous offset and height
                                        // difference at the new pick.
                                        double zdeltatodec1 = System.Convert.ToDouble(zdelta);
                                        double bering4 = GetAngle(bpt1, bpt2);
                                        double bering5 = D2R(bering4);
                                        double bering6 = bering5 + Math.PI / 2;
                                        double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                        Point3d pntOffset1 = PolarPoints(cp, bering6, offsettodec);

                                        ptnum++;

                                        //Prompt for description
                                        PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                        pStropts2.AllowSpaces = true;
                                        PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);


                                        // The description typed here is remembered for the next
                                        // offset shot only; it does not change the centre
                                        // description.
                                        if (pStrRes2.StringResult != String.Empty)
                                        {
                                            desc = pStrRes2.StringResult;
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrRes2.StringResult == String.Empty)
                                        {
                                            AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }

                                    }
                                }
                            }


                        } while (ppr.Status == PromptStatus.OK);
                        }
                        catch (System.Exception e)
                        {
                            // Writes the exception text, which includes its type and stack trace,
                            // to the command line. The picking loop does not resume after this.
                            ed.WriteMessage(Convert.ToString(e));
                        }
                    }
                }
                // Commit runs even when a selection was cancelled or the loop ended with an
                // exception. The two reference blocks are only opened for read through this
                // transaction.
                trans.Commit();
            }

        }

        /// <summary>
        /// Registers SetOffsetPtPoly, which works like SetOffsetPt but interpolates by chainage
        /// along a selected polyline and turns each offset to the polyline's direction at the pick.
        /// The first pick must be a lightweight Polyline and the next two must be block references
        /// with a numeric ELEV attribute. These casts and conversions run outside the try block.
        /// </summary>
        [CommandMethod("SetOffsetPtPoly")]
        public static void SetOffsetPtPoly()
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Same defaults as SetOffsetPt: a block name, one starting description shared by
            // centre and offset shots, offset and height difference text of 0.00, and a number
            // counter advanced before each insert.
            string[] array = GetPointSettings();
            string blkName = array[0];
            string description = array[1];//centre shot default description
            string desc = array[1];//offset shot default description
            string offset = "0.00";
            string zdelta = "0.00";

            int ptnum = GetNextPtnum();

            // Start a transaction
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //Select the polyline
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a polyline:");
                PromptEntityResult per1 = ed.GetEntity(peo1);
                if (per1.Status == PromptStatus.OK)
                {
                    // The polyline is only read: its chainage and its local direction drive both
                    // the levels and the offset directions.
                    Polyline pl = (Polyline)trans.GetObject(per1.ObjectId, OpenMode.ForRead);//select the polyline and assign it to variable pl

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a point on polyline: ");
                    PromptEntityResult per2 = ed.GetEntity(peo2);
                    if (per2.Status == PromptStatus.OK)
                    {
                        //Base single block insert
                        BlockReference br1 = (BlockReference)trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        // Only X and Y of the block are kept; the Z is dropped, so the chainage
                        // lookup below uses a point at elevation 0 in plan.
                        double x1 = br1.Position.X;
                        double y1 = br1.Position.Y;
                        string elev = GetAttribute(trans, br1, "ELEV");
                        double elev1 = System.Convert.ToDouble(elev);

                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect a point on polyline: ");
                        PromptEntityResult per3 = ed.GetEntity(peo3);
                        if (per3.Status == PromptStatus.OK)
                        {
                            //top single block insert;
                            BlockReference br2 = (BlockReference)trans.GetObject(per3.ObjectId, OpenMode.ForRead);
                            // Second reference block; it may lie before or after the first one
                            // along the polyline.
                            double x2 = br2.Position.X;
                            double y2 = br2.Position.Y;
                            string elev2 = GetAttribute(trans, br2, "ELEV");
                            double elev3 = System.Convert.ToDouble(elev2);

                            // GetDistAtPoint gives the chainage of each block from the polyline's
                            // start, so the block positions are expected to lie on the polyline in
                            // plan.
                            double dist = pl.GetDistAtPoint(new Point3d(x1, y1, 0));
                            double dist2 = pl.GetDistAtPoint(new Point3d(x2, y2, 0));
                            // diff is signed. If the second block comes before the first along the
                            // polyline it is negative, and the slope keeps the sign that matches
                            // the two elevations.
                            double diff = dist2 - dist;
                            // Example: the first block at chainage 100 with ELEV 20.00 and the
                            // second at chainage 160 with ELEV 23.00 give a slope of 0.05.
                            double slope = (elev3 - elev1) / diff;

                            // As in SetOffsetPt, a failure in any pass prints the exception and
                            // ends the loop, and the commit below still runs.
                            try
                            {
                                PromptPointResult ppr;
                                do
                                {
                                    // Get the center point input.
                                    PromptPointOptions ppo = new PromptPointOptions("");
                                    ppo.Message = "\nSelect the center point of block along the polyline:";
                                    ppr = doc.Editor.GetPoint(ppo);
                                    // Ending the point prompt is the normal way out of the loop.
                                    if (ppr.Status != PromptStatus.OK) break;
                                    Point3d cp = ppr.Value;

                                    // The picked point is passed with its own Z, unlike the
                                    // reference blocks, and it is expected to lie on the polyline
                                    // for a chainage to be found.
                                    double ds = pl.GetDistAtPoint(cp);//3D distance along polyline
                                    double newdis = ds - dist;
                                    // newdis is the chainage measured from the first block,
                                    // negative before it. With the slope above, a pick at chainage
                                    // 130 gives 21.50 and a pick at chainage 80 gives 19.00.
                                    double inverlevel = Math.Round(elev1 + newdis * slope, 2);

                                    ptnum++;

                                    PromptStringOptions pStropts = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                    pStropts.AllowSpaces = true;
                                    PromptResult pStrRes = doc.Editor.GetString(pStropts);

                                    // An empty answer keeps the previous centre description; only
                                    // this arm stores newly typed text.
                                    if (pStrRes.StringResult != String.Empty)
                                    {
                                        description = pStrRes.StringResult;
                                        AddBlock(blkName, cp, ptnum, inverlevel, description);
                                        db.TransactionManager.QueueForGraphicsFlush();


                                        double plBear = ds + 0.1;//this will locate a point further on the polyline to determine the bearing
                                        // Near the polyline's end a point 0.1 units back is used
                                        // instead, and the direction is taken from it toward the pick.
                                        Point3d plPt = plBear <= pl.Length ? pl.GetPointAtDist(plBear) : pl.GetPointAtDist(ds - 0.1);//now getting the point 

                                        // Both arms measure from the earlier chainage toward the
                                        // later one, so the direction always follows the
                                        // polyline's forward sense. For example, on a 50-unit
                                        // polyline a pick at 49.95 uses the point at 49.85 and
                                        // takes the angle from there to the pick.
                                        double bering = plBear <= pl.Length ? GetAngle(cp, plPt) : GetAngle(plPt, cp);
                                        // Worked out once per pick, before the offset prompts, so
                                        // every branch below reuses the same local direction.
                                        double bering2 = D2R(bering);

                                        //point bearing 
                                        PromptStringOptions offsetres = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                        PromptResult offsetResult = ed.GetString(offsetres);

                                        // As in SetOffsetPt, empty answers reuse the remembered
                                        // offset and ZDelta text, and the nested arms differ only
                                        // in which defaults they update.
                                        if (offsetResult.StringResult != String.Empty)
                                        {
                                            offset = offsetResult.StringResult;
                                            double offsettodec = System.Convert.ToDouble(offset);

                                            PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                            PromptResult zdeltaResult = ed.GetString(zdeltares);

                                            if (zdeltaResult.StringResult != String.Empty)
                                            {
                                                zdelta = zdeltaResult.StringResult;
                                                double zdeltatodec = System.Convert.ToDouble(zdelta);

                                                // The quarter turn from the local direction sets the
                                                // offset point off to the side of the polyline at
                                                // the pick, so offsets follow bends instead of one
                                                // fixed line.
                                                double bering3 = bering2 + Math.PI / 2;
                                                // Offset level equals the rounded centre level plus
                                                // the height difference, with no further rounding.
                                                double elevationpoiOffset = inverlevel + zdeltatodec;

                                                Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                                // Second number of the pass, one past the centre
                                                // block's number.
                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts1.AllowSpaces = true;
                                                PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                                if (pStrRes1.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes1.StringResult;
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pStrRes1.StringResult == String.Empty)
                                                {
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (zdeltaResult.StringResult == String.Empty)
                                            {
                                                // ZDelta left empty: the remembered height
                                                // difference is parsed again.
                                                double zdeltatodec1 = System.Convert.ToDouble(zdelta);

                                                double bering4 = bering2 + Math.PI / 2;
                                                double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                                // Same side direction as the arm above, since
                                                // bering2 depends only on the pick and the polyline.
                                                Point3d pntOffset1 = PolarPoints(cp, bering4, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts2.AllowSpaces = true;
                                                PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);


                                                if (pStrRes2.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes2.StringResult;
                                                    AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pStrRes2.StringResult == String.Empty)
                                                {
                                                    AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }

                                        }
                                        else if (offsetResult.StringResult == String.Empty)
                                        {
                                            // Offset left empty: the remembered offset text, 0.00
                                            // on the first pass, is parsed again.
                                            double offsettodec = System.Convert.ToDouble(offset);

                                            PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                            PromptResult zdeltaResult = ed.GetString(zdeltares);

                                            if (zdeltaResult.StringResult != String.Empty)
                                            {
                                                // The typed height difference becomes the default
                                                // for every later pass, whichever centre-description
                                                // branch that pass takes.
                                                zdelta = zdeltaResult.StringResult;
                                                double zdeltatodec = System.Convert.ToDouble(zdelta);

                                                double bering3 = bering2 + Math.PI / 2;
                                                double elevationpoiOffset = inverlevel + zdeltatodec;

                                                Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts1.AllowSpaces = true;
                                                PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                                if (pStrRes1.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes1.StringResult;
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pStrRes1.StringResult == String.Empty)
                                                {
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (zdeltaResult.StringResult == String.Empty)
                                            {
                                                // Both the offset and the height difference repeat
                                                // the previous pass's values at this new pick.
                                                double zdeltatodec1 = System.Convert.ToDouble(zdelta);

                                                double bering4 = bering2 + Math.PI / 2;
                                                double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                                Point3d pntOffset1 = PolarPoints(cp, bering4, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts2.AllowSpaces = true;
                                                PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);

                                                // Has the same outcome as the paired branches
                                                // elsewhere: only a non-empty answer replaces desc,
                                                // and the offset block is inserted either way.
                                                if (pStrRes2.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes2.StringResult;
                                                }
                                                AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }

                                    }
                                    else if (pStrRes.StringResult == String.Empty)
                                    {
                                        // With no centre description typed, the remembered
                                        // description is used; the bearing is then computed from
                                        // the pick exactly as in the described branch.
                                        AddBlock(blkName, cp, ptnum, inverlevel, description);
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        double plBear = ds + 0.1;//this will locate a point further on the polyline to determine the bearing
                                        Point3d plPt = plBear <= pl.Length ? pl.GetPointAtDist(plBear) : pl.GetPointAtDist(ds - 0.1);//now getting the point 

                                        // The side at the end of the polyline is handled as above:
                                        // beyond the last 0.1 units, the direction is taken from
                                        // the point behind toward the pick.
                                        double bering = plBear <= pl.Length ? GetAngle(cp, plPt) : GetAngle(plPt, cp);
                                        double bering2 = D2R(bering);

                                        //point bearing 
                                        PromptStringOptions offsetres = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                        PromptResult offsetResult = ed.GetString(offsetres);

                                        if (offsetResult.StringResult != String.Empty)
                                        {
                                            // A typed offset becomes the default for both
                                            // centre-description branches in later passes.
                                            offset = offsetResult.StringResult;
                                            double offsettodec = System.Convert.ToDouble(offset);

                                            PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                            PromptResult zdeltaResult = ed.GetString(zdeltares);

                                            if (zdeltaResult.StringResult != String.Empty)
                                            {
                                                zdelta = zdeltaResult.StringResult;
                                                double zdeltatodec = System.Convert.ToDouble(zdelta);

                                                double bering3 = bering2 + Math.PI / 2;
                                                // The offset level uses the same rounded centre
                                                // level that the centre block received.
                                                double elevationpoiOffset = inverlevel + zdeltatodec;

                                                Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts1.AllowSpaces = true;
                                                PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                                if (pStrRes1.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes1.StringResult;
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pStrRes1.StringResult == String.Empty)
                                                {
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (zdeltaResult.StringResult == String.Empty)
                                            {
                                                // Remembered height difference reused; text that
                                                // cannot be parsed would have ended the loop in an
                                                // earlier pass.
                                                double zdeltatodec1 = System.Convert.ToDouble(zdelta);

                                                double bering4 = bering2 + Math.PI / 2;
                                                double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                                Point3d pntOffset1 = PolarPoints(cp, bering4, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts2.AllowSpaces = true;
                                                PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);


                                                // Only a non-empty answer updates the offset
                                                // description default; both arms insert the same
                                                // block.
                                                if (pStrRes2.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes2.StringResult;
                                                    AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pStrRes2.StringResult == String.Empty)
                                                {
                                                    AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }
                                        }
                                        else if (offsetResult.StringResult == String.Empty)
                                        {
                                            // Empty answers to both the centre description and the
                                            // offset: the remembered texts are reused.
                                            double offsettodec = System.Convert.ToDouble(offset);

                                            PromptStringOptions zdeltares = new PromptStringOptions("\nZDelta<" + zdelta + ">: ");
                                            PromptResult zdeltaResult = ed.GetString(zdeltares);

                                            if (zdeltaResult.StringResult != String.Empty)
                                            {
                                                zdelta = zdeltaResult.StringResult;
                                                double zdeltatodec = System.Convert.ToDouble(zdelta);

                                                double bering3 = bering2 + Math.PI / 2;
                                                double elevationpoiOffset = inverlevel + zdeltatodec;

                                                // Offset point placed off to the side of the
                                                // polyline's direction at this pick.
                                                Point3d pntOffset = PolarPoints(cp, bering3, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts1 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts1.AllowSpaces = true;
                                                PromptResult pStrRes1 = doc.Editor.GetString(pStropts1);

                                                if (pStrRes1.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes1.StringResult;
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pStrRes1.StringResult == String.Empty)
                                                {
                                                    AddBlock(blkName, pntOffset, ptnum, elevationpoiOffset, desc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (zdeltaResult.StringResult == String.Empty)
                                            {
                                                // Every answer left at its default: the offset block
                                                // repeats the previous offset and height difference
                                                // at the new pick.
                                                double zdeltatodec1 = System.Convert.ToDouble(zdelta);

                                                double bering4 = bering2 + Math.PI / 2;
                                                double elevationpoiOffset1 = inverlevel + zdeltatodec1;

                                                Point3d pntOffset1 = PolarPoints(cp, bering4, offsettodec);

                                                ptnum++;

                                                //Prompt for description
                                                PromptStringOptions pStropts2 = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                pStropts2.AllowSpaces = true;
                                                PromptResult pStrRes2 = doc.Editor.GetString(pStropts2);

                                                // Same behaviour as the single-insert form above:
                                                // only a typed answer replaces desc before the
                                                // insert.
                                                if (pStrRes2.StringResult != String.Empty)
                                                {
                                                    desc = pStrRes2.StringResult;
                                                }
                                                AddBlock(blkName, pntOffset1, ptnum, elevationpoiOffset1, desc);
                                                db.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                    }


                                } while (ppr.Status == PromptStatus.OK);
                            }
                            catch (System.Exception e)
                            {
                                // Prints the exception and ends the picking loop, as in
                                // SetOffsetPt.
                                ed.WriteMessage(Convert.ToString(e));
                            }
                        }
                    }
                }
                // Commits whichever path led here, including a cancelled polyline or block
                // selection.
                trans.Commit();
            }

        }

    }

}
