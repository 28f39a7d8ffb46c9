/*
 * Places numbered elevation point blocks by linear interpolation between two reference blocks
 * whose ELEV attribute holds a number. SetOffsetPt takes its slope from the straight plan distance
 * between the two blocks. SetOffsetPtPoly takes it from the signed distance between them measured
 * along a chosen polyline. Both then loop: each picked point gets an elevation rounded to two
 * decimals and a block, then a second block moved sideways by a remembered offset and raised by a
 * remembered height change. Point numbers start from GetNextPtnum and rise by one per inserted
 * block. Descriptions, offset and height change persist between picks, so an empty answer repeats
 * the last value.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {

        /// <summary>
        /// Registered as the SetOffsetPt command. It reads two reference blocks and derives one
        /// slope and one line direction from them. It then repeats point picking until the point
        /// prompt returns anything but OK, and every pick inserts a main block and an offset block.
        /// Here offsetDesc is the default for main blocks and description is the default for offset
        /// blocks. Exceptions inside the picking loop are caught and printed, and the transaction is
        /// still committed afterward.
        /// </summary>
        [CommandMethod("SetOffsetPt")]
        public static void SetOffsetPt()
        {
            // Works on whichever drawing is active when the command starts; db and ed both come
            // from that document, so all picks and inserts go to the same drawing.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Load point settings to get block name and description
            string[] settings = GetPointSettings();
            // settings must hold at least two entries: index 0 is the block name passed to every
            // AddBlock call, and index 1 seeds both description defaults.
            string PointBlockName = settings[0]; // Block name
            // description and offsetDesc start equal but change independently as the user types
            // new text, one for offset blocks and one for main blocks.
            string description = settings[1];
            string offsetDesc = settings[1];
            // offsetZdelta holds the sideways offset distance as text, despite its name. It is
            // shown as the Offset prompt default and parsed again when the answer is empty, so
            // until a value is typed the offset is 0.00.
            string offsetZdelta = "0.00";
            // offsetZdelta2 holds the height change added to the offset block's elevation. It is
            // kept as text for the ZDelta prompt default and persists across picks, starting at
            // 0.00.
            string offsetZdelta2 = "0.00";
            // pointnum is incremented before each insert, so the first block placed gets
            // GetNextPtnum() + 1. Every pick in this command consumes two numbers, one for the
            // main block and one for the offset block.
            int pointnum = GetNextPtnum();

            // In this method the transaction only opens the picked reference blocks for read. It
            // is committed at the end whether or not the picks succeed.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Select a point block
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a point: ");
                // Any non-OK status, such as a cancel, skips straight to Commit and ends the
                // command without placing anything.
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    // The cast assumes the picked entity is a block reference.
                    BlockReference br = (BlockReference)tr.GetObject(per.ObjectId, OpenMode.ForRead);
                    Point3d pt = br.Position;

                    // Read elevation from the block's attribute
                    string attElev = GetAttribute(tr, br, "ELEV");
                    double elevation = Convert.ToDouble(attElev);

                    // Select the next point block
                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect next point: ");
                    PromptEntityResult per2 = ed.GetEntity(peo2);
                    if (per2.Status == PromptStatus.OK)
                    {
                        // The second reference fixes both the slope and the offset direction for
                        // every pick in the loop.
                        BlockReference br2 = (BlockReference)tr.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d pt2 = br2.Position;

                        // Read elevation from the block's attribute
                        string attElev2 = GetAttribute(tr, br2, "ELEV");
                        // The rise is elevation2 minus elevation, so the pick order decides the
                        // slope's sign.
                        double elevation2 = Convert.ToDouble(attElev2);

                        // calculate the distance between point 1 and point2
                        var disBtw2pts = new Point2d(pt.X, pt.Y).GetDistanceTo(new Point2d(pt2.X, pt2.Y));

                        // calculate rise/run
                        var rise = elevation2 - elevation;
                        var run = disBtw2pts;
                        // This is the slope per drawing unit. With ELEV 100.00 and 101.00 fifty
                        // units apart, a rise of 1.00 over a run of 50 gives 0.02. If both blocks
                        // share a position the run is zero, and the double division yields
                        // infinity or NaN rather than throwing.
                        var riseOverRun = rise / run; // slope

                        PromptPointResult ppr;
                        try
                        {
                        // The loop ends only through the break below: the while condition is
                        // checked only after an OK point, so it is always true there.
                        do
                        {
                            PromptPointOptions ppo = new PromptPointOptions("");
                            ppo.Message = "\nSelect the center point of block:";

                            ppr = doc.Editor.GetPoint(ppo);
                            // Ending the point prompt with any non-OK result, such as a cancel,
                            // leaves the loop; blocks from earlier picks are already inserted.
                            if (ppr.Status != PromptStatus.OK) break;

                            //Declare a point variable named 'newPt' 
                            Point3d newPt = ppr.Value;

                            // calculate the distance between the new point and pt
                            var disBtwNewPtnPt = new Point2d(pt.X, pt.Y).GetDistanceTo(new Point2d(newPt.X, newPt.Y));
                            if ((newPt.X - pt.X) * (pt2.X - pt.X) + (newPt.Y - pt.Y) * (pt2.Y - pt.Y) < 0) disBtwNewPtnPt = -disBtwNewPtnPt;
                            // The distance is measured straight from the first reference, not
                            // projected onto the pt→pt2 line, and is negative for a pick behind
                            // pt, so the grade is extended backwards. With slope 0.02, a pick 20
                            // units from pt at 100.00 gives 100.40.
                            double newElev = elevation + disBtwNewPtnPt * riseOverRun;
                            // The value is rounded to two decimals before use, and the offset
                            // block's elevation is built from this rounded value, not from
                            // newElev.
                            double newElevRound = Math.Round(newElev, 2);

                            // update the point number
                            pointnum++;

                            // Get user input DESC
                            PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                            // AllowSpaces lets a description contain spaces; without it, a space
                            // would end the input like Enter.
                            pso.AllowSpaces = true;
                            PromptResult pr = doc.Editor.GetString(pso);

                            // A non-empty answer replaces offsetDesc for this and later main
                            // blocks; an empty one keeps the current offsetDesc, which starts as
                            // settings[1]. Both branches then run the same Offset and ZDelta
                            // sequence and differ only in that assignment and in local names.
                            if (pr.StringResult != string.Empty)
                            {
                                offsetDesc = pr.StringResult;

                                // Insert the block at the new point
                                AddBlock(PointBlockName, newPt, pointnum, newElevRound, offsetDesc);
                                // Queues a graphics flush so the block just added is drawn before
                                // the next prompt appears.
                                db.TransactionManager.QueueForGraphicsFlush();

                                // Get user input Offset
                                PromptStringOptions pso1 = new PromptStringOptions("\nOffset<" + offsetZdelta + ">: ");
                                // Typed text becomes the remembered offset. An empty answer goes
                                // to the else branch, which parses the previous value instead.
                                PromptResult pr1 = ed.GetString(pso1);

                                if (pr1.StringResult != string.Empty)
                                {
                                    offsetZdelta = pr1.StringResult;
                                    // The offset is parsed on every pick. A non-numeric answer
                                    // throws here, after the main block for this pick has already
                                    // been added.
                                    double offsetRight = Convert.ToDouble(offsetZdelta);

                                    PromptStringOptions pso2 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                    PromptResult pr2 = ed.GetString(pso2);

                                    // Same pattern for the height change: a typed value replaces
                                    // offsetZdelta2, and an empty answer goes to the branch that
                                    // reuses it.
                                    if (pr2.StringResult != string.Empty)
                                    {
                                       
                                        offsetZdelta2 = pr2.StringResult;
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        // The offset direction comes only from the two reference
                                        // blocks. Every offset in this command is therefore taken
                                        // from the same line direction, wherever newPt lies.
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        // Adding π/2 turns the pt→pt2 direction a quarter turn, so
                                        // PolarPoints steps across that line rather than along it.
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        // The offset block's elevation is the rounded main
                                        // elevation plus the height change; for example 100.40 +
                                        // (-0.15) = 100.25. The sum is not rounded again.
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetRight);
                                        // This is the second number of the pick: if the main block
                                        // got n, the offset block gets n + 1.
                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso3 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso3.AllowSpaces = true;
                                        PromptResult pr3 = doc.Editor.GetString(pso3);

                                        // Offset blocks use description, not offsetDesc. A
                                        // non-empty answer replaces it for later offset blocks,
                                        // and an empty answer inserts with the current value.
                                        if (pr3.StringResult != string.Empty)
                                        {
                                            
                                            description = pr3.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr3.StringResult == string.Empty)
                                        {

                                            
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pr2.StringResult == string.Empty)
                                    {

                                        // Empty ZDelta answer: the remembered offsetZdelta2 is
                                        // parsed instead, still 0.00 if no height change was ever
                                        // typed. The rest repeats the branch above.
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetRight);

                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso3 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso3.AllowSpaces = true;
                                        PromptResult pr3 = doc.Editor.GetString(pso3);

                                        if (pr3.StringResult != string.Empty)
                                        {

                                            description = pr3.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr3.StringResult == string.Empty)
                                        {



                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                                else if (pr1.StringResult == string.Empty)
                                {

                                    // Empty Offset answer: the kept offsetZdelta text is parsed
                                    // again. offsetLeft and offsetRight are only local names and
                                    // feed PolarPoints in the same way.
                                    double offsetLeft = Convert.ToDouble(offsetZdelta);

                                    PromptStringOptions pso3 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                    PromptResult pr3 = ed.GetString(pso3);

                                    // A typed height change is stored and applied to an offset
                                    // taken from the kept distance.
                                    if (pr3.StringResult != string.Empty)
                                    {

                                        offsetZdelta2 = pr3.StringResult;
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);
                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso4.AllowSpaces = true;
                                        PromptResult pr4 = doc.Editor.GetString(pso4);

                                        if (pr4.StringResult != string.Empty)
                                        {

                                            description = pr4.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr4.StringResult == string.Empty)
                                        {



                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pr3.StringResult == string.Empty)
                                    {

                                        // Both answers are empty, so offset and height change are
                                        // the values kept from earlier picks, or 0.00 and 0.00 on
                                        // the first pick.
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);

                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso4.AllowSpaces = true;
                                        PromptResult pr4 = doc.Editor.GetString(pso4);

                                        if (pr4.StringResult != string.Empty)
                                        {

                                            description = pr4.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr4.StringResult == string.Empty)
                                        {



                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                            }
                            else if (pr.StringResult == string.Empty)
                            {

                                
                                // Insert the block at the new point
                                AddBlock(PointBlockName, newPt, pointnum, newElevRound, offsetDesc);
                                db.TransactionManager.QueueForGraphicsFlush();

                               
                                // Empty DESC answer: the main block was inserted with the
                                // unchanged offsetDesc. From here the Offset and ZDelta prompts
                                // repeat the same four combinations as the typed-description
                                // branch.
                                PromptStringOptions pso1 = new PromptStringOptions("\nOffset<" + offsetZdelta + ">: ");
                                PromptResult pr1 = ed.GetString(pso1);

                                if (pr1.StringResult != string.Empty)
                                {

                                    offsetZdelta = pr1.StringResult;
                                    // Same parse as in the typed-description branch; the local is
                                    // named offsetLeft here but is used the same way.
                                    double offsetLeft = Convert.ToDouble(offsetZdelta);

                                    PromptStringOptions pso2 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                    PromptResult pr2 = ed.GetString(pso2);

                                    if (pr2.StringResult != string.Empty)
                                    {
                                        
                                        offsetZdelta2 = pr2.StringResult;
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);

                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso3 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso3.AllowSpaces = true;
                                        PromptResult pr3 = doc.Editor.GetString(pso3);

                                        if (pr3.StringResult != string.Empty)
                                        {
                                            
                                            description = pr3.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr3.StringResult == string.Empty)
                                        {

                                            
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pr2.StringResult == string.Empty)
                                    {

                                        // Empty ZDelta answer: offsetZdelta2 is reused for the
                                        // height change.
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);

                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso3 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso3.AllowSpaces = true;
                                        PromptResult pr3 = doc.Editor.GetString(pso3);

                                        if (pr3.StringResult != string.Empty)
                                        {
                                            
                                            description = pr3.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr3.StringResult == string.Empty)
                                        {



                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                                else if (pr1.StringResult == string.Empty)
                                {

                                    // Empty Offset answer: the kept offset text is parsed again
                                    // for this pick.
                                    double offsetRight = Convert.ToDouble(offsetZdelta);

                                    PromptStringOptions pso3 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                    PromptResult pr3 = ed.GetString(pso3);

                                    if (pr3.StringResult != string.Empty)
                                    {

                                        offsetZdelta2 = pr3.StringResult;
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetRight);
                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso4.AllowSpaces = true;
                                        PromptResult pr4 = doc.Editor.GetString(pso4);

                                        if (pr4.StringResult != string.Empty)
                                        {

                                            description = pr4.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr4.StringResult == string.Empty)
                                        {



                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pr3.StringResult == string.Empty)
                                    {

                                        // Both answers are empty again. If nothing was ever typed,
                                        // the offset block is placed with an offset of 0.00 and a
                                        // height change of 0.00.
                                        double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                        double angle = GetAngle(pt, pt2);
                                        double angleRadian = D2R(angle);
                                        double angleRadian90 = angleRadian + (Math.PI / 2);
                                        double newElevROund = newElevRound + (offsetZdelta2Double);
                                        Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetRight);

                                        pointnum++;
                                        // Get user input DESC
                                        PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                        pso4.AllowSpaces = true;
                                        PromptResult pr4 = doc.Editor.GetString(pso4);

                                        if (pr4.StringResult != string.Empty)
                                        {

                                            description = pr4.StringResult;
                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pr4.StringResult == string.Empty)
                                        {



                                            // Insert the block at the offsetPoint
                                            AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, description);
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                            }

                        }
                        while (ppr.Status == PromptStatus.OK);
                        }
                        catch (System.Exception ex)
                        {
                            ed.WriteMessage(Convert.ToString(ex));
                        }
                    }
                }
                // Reached after the loop's break or after a failed reference pick; commits the
                // transaction the reference blocks were opened in.
                tr.Commit();
            }
        }

        /// <summary>
        /// Registered as the SetOffsetPtPoly command. It follows the same flow as SetOffsetPt, but
        /// slope and elevations are measured as signed distances along a selected polyline. The
        /// offset direction follows the polyline at each pick instead of one fixed line. Here
        /// description is the default for main blocks and offsetDesc for offset blocks. Exceptions
        /// inside the picking loop are caught and printed, and the transaction is still committed
        /// afterward.
        /// </summary>
        [CommandMethod("SetOffsetPtPoly")]
        public static void SetOffsetPtPoly()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Load point settings to get block name and description
            string[] settings = GetPointSettings();
            // Same settings layout as SetOffsetPt: the block name is at index 0, and index 1 is
            // the default for both description variables.
            string PointBlockName = settings[0]; // Block name
            string description = settings[1];
            string offsetDesc = settings[1];
            string offsetZdelta = "0.00";
            string offsetZdelta2 = "0.00";
            // As in SetOffsetPt, the first inserted block takes GetNextPtnum() + 1.
            int pointnum = GetNextPtnum();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Select a polyline
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a polyline:");
                // A non-OK status ends the command with only tr.Commit run.
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status == PromptStatus.OK)
                {
                    // The cast requires a lightweight Polyline entity; any other type throws here,
                    // outside the try below.
                    Polyline pline = (Polyline)tr.GetObject(per.ObjectId, OpenMode.ForRead);

                    // Select a point block along the polyline
                    PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a point on polyline: ");
                    PromptEntityResult per1 = ed.GetEntity(peo1);
                    if (per1.Status == PromptStatus.OK)
                    {
                        BlockReference br1 = (BlockReference)tr.GetObject(per1.ObjectId, OpenMode.ForRead);
                        // Only X and Y are kept; the polyline lookup below sets Z to the
                        // polyline's elevation.
                        var X1 = br1.Position.X;
                        var Y1 = br1.Position.Y;

                        // Read elevation from the block's attribute
                        string attElev1 = GetAttribute(tr, br1, "ELEV");
                        double elevation1 = Convert.ToDouble(attElev1);

                        // Select another point block along the polyline
                        PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a point on polyline: ");
                        PromptEntityResult per2 = ed.GetEntity(peo2);
                        if (per2.Status == PromptStatus.OK)
                        {
                            BlockReference br2 = (BlockReference)tr.GetObject(per2.ObjectId, OpenMode.ForRead);
                            var X2 = br2.Position.X;
                            var Y2 = br2.Position.Y;

                            // Read elevation from the block's attribute
                            string attElev2 = GetAttribute(tr, br2, "ELEV");
                            // The second reference's elevation pairs with its distance along the
                            // polyline to fix the slope.
                            double elevation2 = Convert.ToDouble(attElev2);

                            // calculate the distance along the polyline
                            var dist1 = pline.GetDistAtPoint(new Point3d(X1, Y1, pline.Elevation));
                            // Both lookups measure from the polyline's start and expect the plan
                            // position to lie on the polyline, so the reference blocks must sit on
                            // it. These calls are outside the try, so an exception from them is
                            // not caught.
                            var dist2 = pline.GetDistAtPoint(new Point3d(X2, Y2, pline.Elevation));

                            // calculate the change in elevation and distance along the polyline
                            var las = dist2 - dist1;
                            var rise = elevation2 - elevation1;
                            var run = las;
                            // las is signed, so the slope's sign depends on pick order and matches
                            // the signed newRun below. With dist1 10, dist2 60 and ELEV 50.00 to
                            // 51.00, a rise of 1.00 over 50 gives 0.02. Equal distances give a
                            // zero run and an infinite or NaN slope.
                            var riseOverRun = rise / run; // slope

                            // The try covers the whole picking loop. Any exception, such as an
                            // unparsable answer or a pick off the polyline, ends the loop and is
                            // printed, and tr.Commit still runs afterward.
                            try
                            {
                                PromptPointResult ppr;
                                // The loop ends through the break on a non-OK point result, or
                                // through an exception caught below.
                                do
                                {
                                    PromptPointOptions ppo = new PromptPointOptions("");
                                    ppo.Message = "\nSelect the center point of block along the polyline:";

                                    ppr = doc.Editor.GetPoint(ppo);
                                    if (ppr.Status != PromptStatus.OK) break;

                                    //Declare a point variable named 'newPt' 
                                    Point3d newPt = ppr.Value;

                                    // calculate the distance between for new point along the polyline
                                    var newDist1 = pline.GetDistAtPoint(new Point3d(newPt.X, newPt.Y, pline.Elevation));
                                    // newDist1 comes from the picked point in plan, so the pick
                                    // must land on the polyline. newRun is signed, so a pick
                                    // before br1 extrapolates backward from elevation1. In the
                                    // example, a pick at distance 35 gives a newRun of 25 and a
                                    // newElev of 50.50.
                                    var newRun = newDist1 - dist1;
                                    double newElev = elevation1 + (newRun * riseOverRun);
                                    // The value is rounded to two decimals, and the offset block
                                    // adds its height change to this rounded value.
                                    double newElevRound = Math.Round(newElev, 2);

                                    // update the point number
                                    pointnum++;

                                    // Get user input DESC
                                    PromptStringOptions pso = new PromptStringOptions("\n Enter DESC<" + description + ">: ");
                                    pso.AllowSpaces = true;
                                    PromptResult pr = doc.Editor.GetString(pso);

                                    // Main blocks here use description. A non-empty answer
                                    // replaces it for later picks, and an empty one reuses it.
                                    // Both branches then repeat the same direction and offset
                                    // sequence.
                                    if (pr.StringResult != string.Empty)
                                    {
                                        description = pr.StringResult;

                                        // Insert the block at the new point
                                        AddBlock(PointBlockName, newPt, pointnum, newElevRound, description);
                                        // Queues a graphics flush so the main block shows before
                                        // the Offset prompt.
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        // calculate the direction of the polyline at the new point

                                        double offsetNewDist1 = newDist1 + 0.10;
                                        // The heading is estimated from the chord to a point 0.10
                                        // units further along the polyline, which follows the
                                        // local direction at the pick even on bends. Within 0.10
                                        // of the polyline's end a point 0.10 back is used instead,
                                        // and the chord runs from it toward the pick.
                                        Point3d pointUsedForAngle = offsetNewDist1 <= pline.Length ? pline.GetPointAtDist(offsetNewDist1) : pline.GetPointAtDist(newDist1 - 0.10);
                                        double angle = offsetNewDist1 <= pline.Length ? GetAngle(newPt, pointUsedForAngle) : GetAngle(pointUsedForAngle, newPt);
                                        // angleRadian is computed once per pick and used by
                                        // whichever Offset/ZDelta branch runs next.
                                        double angleRadian = D2R(angle);

                                        // Get user input Offset
                                        PromptStringOptions pso1 = new PromptStringOptions("\nOffset<" + offsetZdelta + ">: ");
                                        PromptResult pr1 = ed.GetString(pso1);

                                        // A typed offset replaces offsetZdelta; an empty answer
                                        // goes to the branch that parses the kept value.
                                        if (pr1.StringResult != string.Empty)
                                        {
                                            offsetZdelta = pr1.StringResult;
                                            double offsetLeft = Convert.ToDouble(offsetZdelta);

                                            PromptStringOptions pso2 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                            PromptResult pr2 = ed.GetString(pso2);

                                            // A typed height change replaces offsetZdelta2; an
                                            // empty answer reuses it.
                                            if (pr2.StringResult != string.Empty)
                                            {

                                                offsetZdelta2 = pr2.StringResult;
                                                double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                                // A quarter turn from the local polyline heading, so
                                                // the offset block lands across the polyline at
                                                // newPt.
                                                double angleRadian90 = angleRadian + (Math.PI / 2);
                                                // The offset elevation is the rounded main elevation
                                                // plus the height change, for example 50.50 + 0.30 =
                                                // 50.80, with no further rounding.
                                                double newElevROund = newElevRound + (offsetZdelta2Double);
                                                Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);
                                                // The offset block takes the number after the main
                                                // block's.
                                                pointnum++;
                                                // Get user input DESC
                                                PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                                                pso4.AllowSpaces = true;
                                                PromptResult pr4 = doc.Editor.GetString(pso4);

                                                // Offset blocks here use offsetDesc, which starts as
                                                // settings[1]. A typed value replaces it for later
                                                // offset blocks, and an empty answer keeps it.
                                                if (pr4.StringResult != string.Empty)
                                                {

                                                    offsetDesc = pr4.StringResult;
                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pr4.StringResult == string.Empty)
                                                {

                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (pr2.StringResult == string.Empty)
                                            {

                                                // Empty ZDelta answer: the remembered offsetZdelta2
                                                // is parsed instead.
                                                double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                                double angleRadian90 = angleRadian + (Math.PI / 2);
                                                double newElevROund = newElevRound + (offsetZdelta2Double);
                                                Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);

                                                pointnum++;
                                                // Get user input DESC
                                                PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                                                pso4.AllowSpaces = true;
                                                PromptResult pr4 = doc.Editor.GetString(pso4);

                                                if (pr4.StringResult != string.Empty)
                                                {

                                                    offsetDesc = pr4.StringResult;
                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pr4.StringResult == string.Empty)
                                                {

                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (pr1.StringResult == string.Empty)
                                        {

                                            // Empty Offset answer: the kept offset text is parsed
                                            // again. offsetRight and offsetLeft are local names
                                            // only and are used the same way.
                                            double offsetRight = Convert.ToDouble(offsetZdelta);

                                            PromptStringOptions pso3 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                            PromptResult pr3 = ed.GetString(pso3);

                                            // A typed height change is stored, then the offset
                                            // block is built as in the branches above.
                                            // Enter keeps the last ZDelta.
                                            {

                                                if (pr3.StringResult != string.Empty) offsetZdelta2 = pr3.StringResult;
                                                double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                                double angleRadian90 = angleRadian + (Math.PI / 2);
                                                double newElevROund = newElevRound + (offsetZdelta2Double);
                                                Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetRight);
                                                pointnum++;
                                                // Get user input DESC
                                                PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                                                pso4.AllowSpaces = true;
                                                PromptResult pr4 = doc.Editor.GetString(pso4);

                                                if (pr4.StringResult != string.Empty)
                                                {

                                                    offsetDesc = pr4.StringResult;
                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pr4.StringResult == string.Empty)
                                                {

                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    else if (pr.StringResult == string.Empty)
                                    {
                                        // Insert the block at the new point
                                        AddBlock(PointBlockName, newPt, pointnum, newElevRound, description);
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        // calculate the direction of the polyline at the new point

                                        double offsetNewDist1 = newDist1 + 0.10;
                                        // Empty DESC answer: the main block above kept the
                                        // unchanged description. The same 0.10 lookahead follows,
                                        // stepping back instead near the polyline's end.
                                        Point3d pointUsedForAngle = offsetNewDist1 <= pline.Length ? pline.GetPointAtDist(offsetNewDist1) : pline.GetPointAtDist(newDist1 - 0.10);
                                        double angle = offsetNewDist1 <= pline.Length ? GetAngle(newPt, pointUsedForAngle) : GetAngle(pointUsedForAngle, newPt);
                                        double angleRadian = D2R(angle);

                                        // Get user input Offset
                                        PromptStringOptions pso1 = new PromptStringOptions("\nOffset<" + offsetZdelta + ">: ");
                                        PromptResult pr1 = ed.GetString(pso1);

                                        if (pr1.StringResult != string.Empty)
                                        {
                                            offsetZdelta = pr1.StringResult;
                                            // Parsed from the newly typed offset text, as in the
                                            // typed-description branch.
                                            double offsetLeft = Convert.ToDouble(offsetZdelta);

                                            PromptStringOptions pso2 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                            PromptResult pr2 = ed.GetString(pso2);

                                            if (pr2.StringResult != string.Empty)
                                            {

                                                offsetZdelta2 = pr2.StringResult;
                                                double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                                double angleRadian90 = angleRadian + (Math.PI / 2);
                                                double newElevROund = newElevRound + (offsetZdelta2Double);
                                                Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);
                                                pointnum++;
                                                // Get user input DESC
                                                PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                                                pso4.AllowSpaces = true;
                                                PromptResult pr4 = doc.Editor.GetString(pso4);

                                                if (pr4.StringResult != string.Empty)
                                                {

                                                    offsetDesc = pr4.StringResult;
                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pr4.StringResult == string.Empty)
                                                {

                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (pr2.StringResult == string.Empty)
                                            {

                                                // Empty ZDelta answer: offsetZdelta2 is reused for
                                                // the height change.
                                                double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                                double angleRadian90 = angleRadian + (Math.PI / 2);
                                                double newElevROund = newElevRound + (offsetZdelta2Double);
                                                Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetLeft);

                                                pointnum++;
                                                // Get user input DESC
                                                PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                                                pso4.AllowSpaces = true;
                                                PromptResult pr4 = doc.Editor.GetString(pso4);

                                                if (pr4.StringResult != string.Empty)
                                                {

                                                    offsetDesc = pr4.StringResult;
                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pr4.StringResult == string.Empty)
                                                {

                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (pr1.StringResult == string.Empty)
                                        {

                                            // Empty Offset answer: the kept offset text is parsed
                                            // again for this pick.
                                            double offsetRight = Convert.ToDouble(offsetZdelta);

                                            PromptStringOptions pso3 = new PromptStringOptions("\nZDelta<" + offsetZdelta2 + ">: ");
                                            PromptResult pr3 = ed.GetString(pso3);

                                            // Enter keeps the last ZDelta.
                                            {

                                                if (pr3.StringResult != string.Empty) offsetZdelta2 = pr3.StringResult;
                                                double offsetZdelta2Double = Convert.ToDouble(offsetZdelta2);
                                                double angleRadian90 = angleRadian + (Math.PI / 2);
                                                double newElevROund = newElevRound + (offsetZdelta2Double);
                                                // The offset block is placed at the kept distance
                                                // across the local polyline heading.
                                                Point3d offsetPoint = PolarPoints(newPt, angleRadian90, offsetRight);
                                                pointnum++;
                                                // Get user input DESC
                                                PromptStringOptions pso4 = new PromptStringOptions("\n Enter DESC<" + offsetDesc + ">: ");
                                                pso4.AllowSpaces = true;
                                                PromptResult pr4 = doc.Editor.GetString(pso4);

                                                if (pr4.StringResult != string.Empty)
                                                {

                                                    offsetDesc = pr4.StringResult;
                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (pr4.StringResult == string.Empty)
                                                {

                                                    // Insert the block at the offsetPoint
                                                    AddBlock(PointBlockName, offsetPoint, pointnum, newElevROund, offsetDesc);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                }
                                while (ppr.Status == PromptStatus.OK);

                            }
                            catch (System.Exception ex)
                            {
                                // Writes the exception's full text, including its stack trace, to
                                // the command line. The loop is already over when this runs.
                                ed.WriteMessage(Convert.ToString(ex));
                            }
                        }

                    }

                }
                // Runs after a normal exit, a caught exception or a failed selection; an exception
                // thrown outside the try skips it.
                tr.Commit();
            }

        }

    }
}
