/*
 * Places pairs of numbered point blocks off a centreline polyline. The centreline elevation comes
 * from a straight grade between two existing point blocks. The command reads its style, offset
 * description and cross slope defaults and gets a starting number. It then asks for the polyline
 * and two point blocks, whose ELEV attribute values and distances along the polyline set that
 * grade. Each later pick is projected onto the polyline for its centreline elevation, and the
 * offset elevation adds either a percent grade over the projection distance or a fixed height
 * difference. Mode, slope, delta and both descriptions carry over between picks as prompt
 * defaults, and one transaction spans the whole command.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;


namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Runs as the SetCLPtPoly command. The work is a chain of nested prompts: a polyline, two
        /// point blocks on it, then a loop of picks that each place an offset block and a
        /// centreline block. Declining any selection before the loop falls through to the commit
        /// with nothing placed. The two outer branches differ only in which reference block lies
        /// nearer the polyline start. For a given pick both derive the same grade and the same
        /// elevations, and every leaf below repeats one pattern: compute the offset elevation,
        /// number and place the offset block, then number and place the centreline block.
        /// </summary>
        [CommandMethod("SetCLPtPoly")]
        public static void SetCLPtPoly()
        {
            // The active document supplies the database for the transaction and the editor for
            // every prompt, so the command acts on whichever drawing has focus when it starts.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Only the first three entries of the settings array are read. Index 0 is the style
            // passed to every AddBlock call, index 1 becomes the first offset description default,
            // and index 2 is the first cross slope default as text. An array with fewer than three
            // entries makes these reads throw IndexOutOfRangeException before any prompt appears.
            string[] PointParameters = GetPointSettings();
            string PointStyle = PointParameters[0];
            // Centreline description default. It starts as CL and is replaced whenever a non-empty
            // centreline description is typed, so a later Enter reuses the last typed text.
            string DescCL = "CL";
            string DescOS = PointParameters[1];
            // Mode default shown in the D/G prompt. Because it starts at D, a first Enter computes
            // the offset elevation from a height difference rather than from a grade.
            string PointType = "D";
            // Height difference default, kept as text so it can be echoed in the prompt. With
            // 0.00, a first Enter in delta mode gives the offset point the same elevation as its
            // centreline point.
            string OffsetHT = "0.00";
            string CrossSlope = PointParameters[2];
            // Running point number, incremented just before each block is placed. If GetNextPtnum
            // returns 100, the first offset point is numbered 101 and its centreline point 102,
            // and the next pick continues at 103 and 104.
            int PointNumAdd = GetNextPtnum();
            // All entity reads happen through this transaction and open objects for read only,
            // while the blocks themselves are placed by AddBlock. Commit runs once, after the
            // nested prompts finish. An exception from a cast or a number parse leaves the using
            // block before Commit, and disposing the transaction without committing aborts it.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                
                // The centreline is picked first because every later distance is measured along
                // it. Any status other than OK, such as Esc, skips straight to the commit.
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a polyline: ");
                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    // The cast expects a lightweight Polyline. Picking a line, an arc, a
                    // Polyline2d or a Polyline3d throws InvalidCastException here.
                    Polyline polyline = (Polyline)transaction.GetObject(per.ObjectId, OpenMode.ForRead);

                    // The first reference point must be a block reference that carries an ELEV
                    // attribute and sits on the polyline, because its position is measured along
                    // the polyline below.
                    PromptEntityOptions peo_pt1 = new PromptEntityOptions("\nSelect a point on polyline: ");
                    PromptEntityResult per_pt1 = ed.GetEntity(peo_pt1);

                    if (per_pt1.Status == PromptStatus.OK)
                    {

                        // A selection that is not a block reference throws InvalidCastException on
                        // this cast.
                        BlockReference br = (BlockReference)transaction.GetObject(per_pt1.ObjectId, OpenMode.ForRead);

                        // Only the plan coordinates are kept. The block's Z is dropped so that the
                        // distance lookup below works from a point at zero elevation.
                        double pt1_x = br.Position.X;
                        double pt1_y = br.Position.Y;

                        string pt1_z = GetAttribute(transaction, br, "ELEV");
                        double Starting_z = Convert.ToDouble(pt1_z);

                        // The second reference block may lie on either side of the first along the
                        // polyline; the comparison of distances below decides which one the
                        // interpolation starts from.
                        PromptEntityOptions peo_pt2 = new PromptEntityOptions("\nSelect next point on polyline: ");
                        PromptEntityResult per_pt2 = ed.GetEntity(peo_pt2);

                        if (per_pt2.Status == PromptStatus.OK)
                        {
                            // Same cast as for the first block, with the same InvalidCastException
                            // for a non-block selection.
                            BlockReference br2 = (BlockReference)transaction.GetObject(per_pt2.ObjectId, OpenMode.ForRead);

                            double pt2_x = br2.Position.X;
                            double pt2_y = br2.Position.Y;
                            // As with the first block, the ELEV text must parse as a number or the
                            // command stops with FormatException before any point is placed.
                            string pt2_z = GetAttribute(transaction, br2, "ELEV");
                            double Ending_z = Convert.ToDouble(pt2_z);

                            // Both positions become distances from the polyline start, which turns
                            // the two reference blocks into stations. These two numbers choose the
                            // branch and are the base for every interpolation in the loop.
                            double pt1_distance = polyline.GetDistAtPoint(new Point3d(pt1_x, pt1_y, 0));
                            double pt2_distance = polyline.GetDistAtPoint(new Point3d(pt2_x, pt2_y, 0));
                            // Second block farther along the polyline. When both distances are
                            // equal, neither this branch nor the next runs. No slope is derived
                            // and no division by zero happens, and the command goes straight to
                            // the commit.
                            if (pt2_distance > pt1_distance)
                            {
                                // Positive here by the branch condition, so the division below is
                                // well defined.
                                double Distance_btw_pts = pt2_distance - pt1_distance;
                                // Grade as elevation change per unit of polyline length. For
                                // example, a first block at distance 20 with ELEV 100.00 and a
                                // second at distance 70 with ELEV 101.00 give 1.00 / 50 = 0.02.
                                double Z_slope = (Ending_z - Starting_z) / Distance_btw_pts;

                                PromptPointOptions pointOptions;
                                PromptPointResult pointResult;
                                // Each pass handles one pick and places two blocks. The test at
                                // the bottom repeats the loop while GetPoint returns OK, so Enter
                                // or Esc at the pick prompt ends the session and leads to the
                                // commit. Esc at a later prompt of a pass ends only that pass.
                                do
                                {
                                    pointOptions = new PromptPointOptions("\nPick an offset point location: ");
                                    pointResult = ed.GetPoint(pointOptions);



                                    // Only an OK pick does any work. For any other result the body
                                    // is skipped and the while test then ends the loop.
                                    if (pointResult.Status == PromptStatus.OK)
                                    {
                                        // The raw pick is where the offset block is placed, and
                                        // its distance to the projected point drives the grade
                                        // calculation.
                                        Point3d userpt = pointResult.Value;
                                        // Passing false keeps the projection on the polyline
                                        // itself, so a pick beyond either end lands on that
                                        // endpoint rather than on an extension of the end segment.
                                        Point3d ClosestPoint = polyline.GetClosestPointTo(pointResult.Value, false);

                                        // Station of the projected point, measured from the
                                        // polyline start like the two reference stations, so the
                                        // subtraction below compares like with like.
                                        double pointDistance = polyline.GetDistAtPoint(ClosestPoint);
                                        // Signed distance from the first reference block; it is
                                        // negative when the pick projects before that block.
                                        double deltaDistance = pointDistance - pt1_distance;

                                        // Linear interpolation from the first block, rounded to
                                        // two decimals. With the sample grade, a projected point
                                        // at distance 45 gives 100.00 + 25 × 0.02 = 100.50. The
                                        // station is not limited to the span between the blocks,
                                        // so a point at distance 10 gives 100.00 − 10 × 0.02 =
                                        // 99.80 by extending the same grade.
                                        double ElevPt = Math.Round(Starting_z + (deltaDistance * Z_slope), 2);


                                        // The mode prompt shows the last stored mode in angle
                                        // brackets. Enter keeps it, and any typed text replaces
                                        // it.
                                        PromptStringOptions psodeltag = new PromptStringOptions("\n Select D to calculate pick pt elev by delta or G to calculate by grade<" + PointType + ">: ");
                                        PromptResult psrtypgd = ed.GetString(psodeltag);
                                        if (psrtypgd.Status != PromptStatus.OK) continue;
                                        // Typed text is stored as entered, so the default later
                                        // echoes it in the same case. The comparisons below use an
                                        // upper-cased copy, so g and d also work. Text other than
                                        // G or D matches neither branch: this pick places nothing,
                                        // and that text stays the default for later Enter presses.
                                        if (psrtypgd.StringResult != string.Empty)
                                        {
                                            PointType = psrtypgd.StringResult;
                                            string typptgd = PointType.ToUpper();
                                            // Grade mode, reached by typing G. The offset
                                            // elevation follows a percent slope from the
                                            // centreline point out to the pick.
                                            if (typptgd == "G")
                                            {
                                                // Enter keeps the last slope, and any other text
                                                // becomes the new slope default for this and later
                                                // picks.
                                                PromptStringOptions psop = new PromptStringOptions("\nGrade from polyline to offset point<" + CrossSlope + "%>: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // The typed slope is stored before use, so the next
                                                    // prompt in this loop shows it as the default.
                                                    CrossSlope = psr.StringResult;
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    // Distance between the projected point and the pick.
                                                    // It is never negative, so the side of the polyline
                                                    // the pick is on does not change the sign of the
                                                    // result; only the slope's sign does.
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // The slope percent times 0.01 gives the rise per
                                                    // unit length, which is applied over that distance
                                                    // and rounded to two decimals. For example, ElevPt
                                                    // 100.50, a distance of 12 and a slope of −2 give
                                                    // 100.50 + 12 × −0.02 = 100.26. A slope of +2 would
                                                    // give 100.74 on either side of the polyline.
                                                    double elevptdelta = Math.Round(ElevPt + (ptdst * (slppct * 0.01)), 2);

                                                    // Numbering step for the offset block. It happens
                                                    // before any description prompt, so the number is
                                                    // the same whether the description is typed or left
                                                    // at its default.
                                                    PointNumAdd++;
                                                    // Offset description prompt. AllowSpaces lets the
                                                    // description contain spaces; without it, the space
                                                    // bar would end the entry the way Enter does.
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    // A typed description replaces the offset default
                                                    // for later picks. An empty reply goes to the branch
                                                    // that reuses the stored one.
                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // The offset block gets the raw pick position, the
                                                        // number just taken and the graded elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        // Queues a graphics update so the new block shows in
                                                        // the drawing while the command is still waiting at
                                                        // the next prompt.
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Second number of the pair, which the centreline
                                                        // block uses.
                                                        PointNumAdd++;

                                                        // Centreline description prompt. Its default is the
                                                        // last typed centreline description, starting as CL.
                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        // A typed centreline description becomes the default
                                                        // for every later centreline point in this session.
                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // The centreline block sits on the polyline at the
                                                            // projected point and carries the interpolated
                                                            // elevation, which the slope entry never changes.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Enter reuses DescCL as it stands, so this block
                                                            // gets the same description as the previous
                                                            // centreline point.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // Enter kept the offset description, so the stored
                                                        // DescOS, from the settings or an earlier pick,
                                                        // labels this block.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number still advances, so the pair keeps
                                                        // consecutive numbers whichever description branch
                                                        // ran.
                                                        PointNumAdd++;

                                                        // The centreline prompt and its two outcomes here
                                                        // mirror the ones after a typed offset description;
                                                        // only the source of the offset description differs.
                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // A typed centreline description is stored and used
                                                            // for this block.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // The stored centreline description is placed
                                                            // unchanged at the projected point.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {


                                                    // Enter at the slope prompt reuses the stored cross
                                                    // slope text, which is parsed again here. The
                                                    // settings value therefore has to be numeric text
                                                    // for the first pick that relies on it.
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Same formula as for a typed slope. With ElevPt
                                                    // 99.80, a distance of 5 and a stored slope of 2 the
                                                    // result is 99.80 + 5 × 0.02 = 99.90.
                                                    double elevptdelta = Math.Round(ElevPt + (ptdst * (slppct * 0.01)), 2);

                                                    // Offset number first, then the offset description
                                                    // prompt, in the same order as the typed-slope path.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    // From here the description handling for the offset
                                                    // and centreline blocks matches the typed-slope path
                                                    // exactly; only the slope source differed.
                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // The offset block is placed at the pick with the
                                                        // elevation graded from the stored slope.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number advances for the centreline block of
                                                        // this pair.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // The centreline block keeps the interpolated
                                                            // elevation regardless of slope.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // Both defaults are in use here: the stored slope
                                                        // and the stored offset description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number advances for the centreline half of the
                                                        // pair.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // A typed centreline description replaces the
                                                            // default and labels this block.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description, projected position
                                                            // and interpolated elevation.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                            else if (typptgd == "D")
                                            {
                                                // Delta mode, reached by typing D. The offset
                                                // elevation is the centreline elevation plus a fixed
                                                // height difference entered as text.
                                                PromptStringOptions psop = new PromptStringOptions("\nZ delta<" + OffsetHT + ">: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                // A typed delta replaces the stored one. An empty
                                                // reply goes to the branch that reuses it.
                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    OffsetHT = psr.StringResult;
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Unlike grade mode, this sum is not rounded. ElevPt
                                                    // 100.50 with a delta of 0.125 gives 100.625, and a
                                                    // delta of −0.15 gives 100.35. The pick's distance
                                                    // from the polyline plays no part.
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number taken before its description is
                                                    // asked for.
                                                    PointNumAdd++;
                                                    // Offset description prompt, with spaces allowed and
                                                    // the last offset description as its default.
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // The offset block receives the delta elevation
                                                        // rather than a graded one.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number advances for the matching centreline
                                                        // block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // The centreline block at the projected point keeps
                                                            // the interpolated elevation whatever delta was
                                                            // entered.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Enter keeps the last centreline description for
                                                            // this block.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // The stored offset description labels the
                                                        // delta-elevation block.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number advances so the centreline block
                                                        // follows the offset block directly.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // A typed centreline description is stored and used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // The default centreline description is placed with
                                                            // the interpolated elevation.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Enter reuses the stored delta. It starts as 0.00,
                                                    // so the offset point matches the centreline
                                                    // elevation until a delta is typed.
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // With the starting 0.00 delta and ElevPt 100.50,
                                                    // the offset block also gets 100.50.
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number for this pick, taken before its
                                                    // description prompt.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    // A typed offset description replaces the stored
                                                    // default.
                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // The offset block is placed at the raw pick with
                                                        // the delta elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Next number of the pair, for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Centreline block with the newly typed description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Centreline block with the stored description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Both the delta and the offset description come
                                                        // from earlier entries here.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The pair stays consecutively numbered.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // A typed centreline description becomes the new
                                                            // default.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // The stored centreline description is reused for
                                                            // this block.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                        else if (psrtypgd.StringResult == string.Empty)
                                        {
                                            // Enter at the mode prompt keeps the stored PointType,
                                            // which is upper-cased again for the comparison. A
                                            // stored value that is neither G nor D places nothing
                                            // for this pick.
                                            string typptgd = PointType.ToUpper();
                                            if (typptgd == "G")
                                            {
                                                // Slope prompt reached when Enter kept grade mode;
                                                // it behaves like the one on the typed-mode path.
                                                PromptStringOptions psop = new PromptStringOptions("\nGrade from polyline to pickpoint<" + CrossSlope + "%>: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // A typed slope becomes the stored default for later
                                                    // picks.
                                                    CrossSlope = psr.StringResult;
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Grade applied over the projection distance and
                                                    // rounded to two decimals, as on the typed-mode
                                                    // path.
                                                    double elevptdelta = Math.Round((ElevPt + (ptdst * (slppct * 0.01))), 2);

                                                    // Offset number taken ahead of the description
                                                    // prompt.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // Offset block at the raw pick with the graded
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number advances for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Centreline block with a newly typed description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Centreline block with the stored description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // The stored offset description is used because
                                                        // Enter was pressed.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // The number advances for the centreline block of
                                                        // this pair.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // A typed centreline description is stored and
                                                            // placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Default centreline description placed at the
                                                            // projected point.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Mode, slope and offset description can all come
                                                    // from defaults on this path; only the pick itself
                                                    // is new.
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Same rounding to two decimals as every other
                                                    // graded elevation.
                                                    double elevptdelta = Math.Round((ElevPt + (ptdst * (slppct * 0.01))), 2);

                                                    // Offset number, taken before its description
                                                    // prompt.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // Offset block with a typed description and the
                                                        // stored slope.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows directly.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Typed centreline description placed at the
                                                            // projected point.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed at the
                                                            // projected point.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // All defaults: stored mode, slope and offset
                                                        // description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description used again.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                            else if (typptgd == "D")
                                            {
                                                // Delta prompt reached when Enter kept delta mode.
                                                PromptStringOptions psop = new PromptStringOptions("\nZ delta<" + OffsetHT + ">: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // A typed delta is stored for later picks, then
                                                    // parsed.
                                                    OffsetHT = psr.StringResult;
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // The unrounded sum of the centreline elevation and
                                                    // the delta, as on the typed-mode delta path.
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number first.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // Offset block with the typed description and delta
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Centreline block with a typed description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Centreline block with the stored description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Stored offset description with the delta
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline point.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Stored mode and stored delta; the offset elevation
                                                    // is ElevPt plus the last delta, or exactly ElevPt
                                                    // while the delta is still 0.00.
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number for this pick.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // Offset block with a typed description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Centreline block with a typed description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Centreline block with the stored description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Everything from defaults except the pick position.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                while (pointResult.Status == PromptStatus.OK);
                            }

                            else if (pt1_distance > pt2_distance)
                            {
                                // Positive by the branch condition, so the division below is well
                                // defined.
                                double Distance_btw_pts = pt1_distance - pt2_distance;
                                // Elevation change per unit length from the second block toward
                                // the first. A first block at distance 70 with ELEV 101.00 and a
                                // second at 20 with ELEV 100.00 give 1.00 / 50 = 0.02, the same
                                // grade the other branch finds when the blocks are picked in the
                                // opposite order.
                                double Z_slope = (Starting_z - Ending_z) / Distance_btw_pts;

                                PromptPointOptions pointOptions;
                                PromptPointResult pointResult;
                                // Same pick loop as the other branch: two blocks per pick, ending
                                // when GetPoint is not OK.
                                do
                                {
                                    pointOptions = new PromptPointOptions("\nPick an offset point: ");
                                    pointResult = ed.GetPoint(pointOptions);

                                    // A non-OK result skips the body, and the while test then ends
                                    // the loop.
                                    if (pointResult.Status == PromptStatus.OK)
                                    {
                                        Point3d userpt = pointResult.Value;
                                        // The projection stays on the polyline, and picks beyond
                                        // an end snap to that endpoint.
                                        Point3d ClosestPoint = polyline.GetClosestPointTo(pointResult.Value, false);

                                        // The projected point is flattened to zero elevation
                                        // before the lookup, matching how the reference block
                                        // positions were flattened.
                                        double pointDistance = polyline.GetDistAtPoint(new Point3d(ClosestPoint.X, ClosestPoint.Y, 0));
                                        // Measured from the second block's station; negative when
                                        // the pick projects before it.
                                        double deltaDistance = pointDistance - pt2_distance;
                                        // With the sample numbers, a projected point at distance
                                        // 45 gives 100.00 + 25 × 0.02 = 100.50, matching the other
                                        // branch. Stations outside the span extend the same grade,
                                        // and the result is rounded to two decimals.
                                        double ElevPt = Math.Round(Ending_z + (deltaDistance * Z_slope), 2);

                                        // Mode prompt with the stored mode as its default, handled
                                        // as in the other branch.
                                        PromptStringOptions psodeltag = new PromptStringOptions("\n Select D to calculate pick pt elev by delta or G to calculate by grade<" + PointType + ">: ");
                                        PromptResult psrtypgd = ed.GetString(psodeltag);
                                        if (psrtypgd.Status != PromptStatus.OK) continue;
                                        // Typed text is stored as entered and compared
                                        // upper-cased. Text other than G or D places nothing and
                                        // stays the default.
                                        if (psrtypgd.StringResult != string.Empty)
                                        {
                                            PointType = psrtypgd.StringResult;
                                            string typptgd = PointType.ToUpper();
                                            // Grade mode reached by typing the mode.
                                            if (typptgd == "G")
                                            {
                                                PromptStringOptions psop = new PromptStringOptions("\nGrade from polyline to offset point<" + CrossSlope + "%>: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // A typed slope is stored as the new default.
                                                    CrossSlope = psr.StringResult;
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Percent slope times 0.01 over the projection
                                                    // distance, rounded to two decimals. For example,
                                                    // 100.50 with a distance of 8 and a slope of −2.5
                                                    // gives 100.30.
                                                    double elevptdelta = Math.Round(ElevPt + (ptdst * (slppct * 0.01)), 2);

                                                    // Offset number taken before its description prompt.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // Offset block at the raw pick with the graded
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Centreline block with a typed description and the
                                                            // interpolated elevation.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Centreline block with the stored description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // Stored offset description labels the graded block.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Enter at the slope prompt reuses the stored slope
                                                    // text, parsed here.
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    double elevptdelta = Math.Round(ElevPt + (ptdst * (slppct * 0.01)), 2);

                                                    // Offset number first.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // Offset block with a typed description and the
                                                        // stored slope.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // Stored slope and stored offset description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                            else if (typptgd == "D")
                                            {
                                                // Delta mode reached by typing the mode in this
                                                // branch.
                                                PromptStringOptions psop = new PromptStringOptions("\nZ delta<" + OffsetHT + ">: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // A typed delta is stored and then parsed;
                                                    // non-numeric text ends this pick just above.
                                                    OffsetHT = psr.StringResult;
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Unrounded sum, as in the other branch's delta
                                                    // paths.
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number first.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // Offset block with the delta elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Centreline block with a typed description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Centreline block with the stored description.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Stored offset description with the delta
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline point.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Stored delta reused; 0.00 until a delta is typed.
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number for this pick.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // Offset block with a typed description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Defaults for the delta and the offset description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description reused.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                        else if (psrtypgd.StringResult == string.Empty)
                                        {
                                            // Enter kept the stored mode, which is compared
                                            // upper-cased.
                                            string typptgd = PointType.ToUpper();
                                            if (typptgd == "G")
                                            {
                                                // Slope prompt when Enter kept grade mode in this
                                                // branch.
                                                PromptStringOptions psop = new PromptStringOptions("\nGrade from polyline to  offset point<" + CrossSlope + "%>: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // A typed slope becomes the stored default.
                                                    CrossSlope = psr.StringResult;
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Grade over the projection distance, rounded to two
                                                    // decimals.
                                                    double elevptdelta = Math.Round((ElevPt + (ptdst * (slppct * 0.01))), 2);

                                                    // Offset number taken before its description.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // Offset block with a typed description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // Stored offset description with the graded
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Stored mode and stored slope, both reused after
                                                    // Enter.
                                                    double slppct = Convert.ToDouble(CrossSlope);
                                                    double ptdst = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    double elevptdelta = Math.Round((ElevPt + (ptdst * (slppct * 0.01))), 2);

                                                    // Offset number first.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sl = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sl.AllowSpaces = true;
                                                    PromptResult psros_sl = doc.Editor.GetString(psoos_sl);
                                                    if (psros_sl.Status != PromptStatus.OK) continue;

                                                    if (psros_sl.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sl.StringResult;
                                                        // Offset block with a typed description and the
                                                        // stored slope.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        // This prompt edits the centreline description and
                                                        // shows its current default.
                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // The typed text becomes the centreline default and
                                                            // labels this block.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sl.StringResult == string.Empty)
                                                    {
                                                        // All defaults except the pick position.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevptdelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                            else if (typptgd == "D")
                                            {
                                                // Delta prompt when Enter kept delta mode in this
                                                // branch.
                                                PromptStringOptions psop = new PromptStringOptions("\nZ delta<" + OffsetHT + ">: ");
                                                PromptResult psr = ed.GetString(psop);
                                                if (psr.Status != PromptStatus.OK) continue;

                                                if (psr.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(psr.StringResult, out _)) continue;
                                                    // A typed delta is stored, then parsed.
                                                    OffsetHT = psr.StringResult;
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    // Centreline elevation plus the delta, not rounded.
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number first.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // Offset block with a typed description and the
                                                        // delta elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Stored offset description with the delta
                                                        // elevation.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description used.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                                else if (psr.StringResult == string.Empty)
                                                {
                                                    // Stored mode and stored delta; with the starting
                                                    // 0.00 the two blocks share an elevation.
                                                    double offsetd = Convert.ToDouble(OffsetHT);
                                                    double pointdstd = Common.Functions.RtnDistance(ClosestPoint, pointResult.Value);
                                                    double elevpddelta = ElevPt + offsetd;

                                                    // Offset number for this pick.
                                                    PointNumAdd++;
                                                    PromptStringOptions psoos_sd = new PromptStringOptions("\n Enter DESC<" + DescOS + ">: ");
                                                    psoos_sd.AllowSpaces = true;
                                                    PromptResult psros_sd = doc.Editor.GetString(psoos_sd);
                                                    if (psros_sd.Status != PromptStatus.OK) continue;

                                                    if (psros_sd.StringResult != string.Empty)
                                                    {
                                                        DescOS = psros_sd.StringResult;
                                                        // Offset block with a typed description.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Centreline number follows.
                                                        PointNumAdd++;

                                                        PromptStringOptions psocl_sl = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sl.AllowSpaces = true;
                                                        PromptResult psrcl_sl = doc.Editor.GetString(psocl_sl);
                                                        if (psrcl_sl.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sl.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sl.StringResult;
                                                            // Typed centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sl.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (psros_sd.StringResult == string.Empty)
                                                    {
                                                        // Only the pick is new here; every other value comes
                                                        // from earlier entries.
                                                        AddBlock(PointStyle, userpt, PointNumAdd, elevpddelta, DescOS);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        // Number advanced for the centreline block of the
                                                        // last leaf.
                                                        PointNumAdd++;


                                                        PromptStringOptions psocl_sll = new PromptStringOptions("\n Enter DESC of CL point<" + DescCL + ">: ");
                                                        psocl_sll.AllowSpaces = true;
                                                        PromptResult psrcl_sll = doc.Editor.GetString(psocl_sll);
                                                        if (psrcl_sll.Status != PromptStatus.OK) continue;

                                                        if (psrcl_sll.StringResult != string.Empty)
                                                        {
                                                            DescCL = psrcl_sll.StringResult;
                                                            // Typed centreline description stored and placed.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (psrcl_sll.StringResult == string.Empty)
                                                        {
                                                            // Stored centreline description placed at the
                                                            // projected point.
                                                            AddBlock(PointStyle, ClosestPoint, PointNumAdd, ElevPt, DescCL);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                while (pointResult.Status == PromptStatus.OK);
                            }
                        }
                    }
                }
                
                // Reached when the pick loop ends, when a selection is declined, or when the two
                // stations are equal. It is never reached after an exception inside the block.
                transaction.Commit();
            }
        }
    }
}
