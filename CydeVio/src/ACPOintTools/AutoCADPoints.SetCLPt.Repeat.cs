/*
 * Runs an interactive command that reads two picked point blocks, their insertion points and ELEV
 * attribute values, and derives a slope between them along an in-memory two-vertex polyline. A
 * loop then takes offset picks. Each pick is projected onto that segment, and the projected point
 * gets an elevation from the first block's elevation and the slope. The offset point gets that
 * elevation adjusted by a grade percentage or a Z delta. Each pick places two blocks through
 * AddBlock, offset point first, each taking the next value of a shared counter. Method, grade,
 * delta and descriptions carry over between picks as prompt defaults.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Text;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// The command works on whichever drawing is active when it runs. All of its state lives in
        /// locals, so any defaults typed during one run start over at the next run.
        /// </summary>
        [CommandMethod("SetCLPt")]
        public static void SetCLPt()
        {
            // Document, database and editor are taken once here and used for every prompt, for the
            // transaction and for the graphics queue below.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Indices 0, 1 and 2 are read, so the returned array must hold at least three entries.
            // Entry 0 is passed as the first AddBlock argument for every placed point, entry 1
            // seeds the offset description and entry 2 seeds the grade text.
            string[] pointSettings = GetPointSettings();
            string pointNameCL1 = pointSettings[0];
            // Each of these strings is the bracketed default in its prompt. A non-empty entry
            // overwrites it and pressing Enter reuses it, so the latest value carries over to
            // every later pick within this run.
            string descCL = "CL";
            string descCLOffset = pointSettings[1];
            string gradeToCenterline = pointSettings[2];
            string zDeltaCL = "0.00";
            // The method starts as D, so pressing Enter at the first method prompt takes the Z
            // delta path.
            string methodCL = "D";

            // The counter is incremented just before each AddBlock call, so placed numbers start
            // one above the value returned here. For example, a return of 100 numbers the first
            // offset point 101 and its segment point 102, and the next pick gives 103 and 104.
            int nxtPts = GetNextPtnum();

            // The transaction opens the two picked blocks for read. It stays open across the whole
            // pick loop and is committed once after it.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                #region SetCLPt
                // Only block references can be picked here, as the cast below expects. The
                // first pick's position and elevation become the base values for every later
                // elevation.
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a point: ");
                peo1.SetRejectMessage("\nSelect a block reference.");
                peo1.AddAllowedClass(typeof(BlockReference), true);
                PromptEntityResult per1 = ed.GetEntity(peo1);
                // If this prompt is cancelled, nothing else runs and the transaction is committed
                // straight away.
                if (per1.Status == PromptStatus.OK)
                {
                    // Opened for read only; its position and one attribute are read and the block
                    // itself is left unchanged.
                    BlockReference br1Ent = (BlockReference)tr.GetObject(per1.ObjectId, OpenMode.ForRead);

                    //Get Position of pt1 in drawing plane
                    double xPosCL1 = br1Ent.Position.X;
                    // X and Y are kept apart because the polyline below takes two-dimensional
                    // vertices.
                    double yPosCL1 = br1Ent.Position.Y;
                    // Position is the insertion point in world coordinates, including its Z, and
                    // feeds the distance between the two picks.
                    Point3d ptCL1 = br1Ent.Position;

                    //pull elevation from our attribute data bc this is the val we are basing our centerline elev calc's on
                    string elevCL1 = GetAttribute(tr, br1Ent, "ELEV");
                    double elevCLVal1 = Convert.ToDouble(elevCL1);

                    //Get Position of pt2
                    PromptEntityOptions peoCL2 = new PromptEntityOptions("\nSelect next point: ");
                    peoCL2.SetRejectMessage("\nSelect a block reference.");
                    peoCL2.AddAllowedClass(typeof(BlockReference), true);
                    PromptEntityResult perCL2 = ed.GetEntity(peoCL2);
                    // Cancelling the second pick skips the loop, so no points are placed.
                    if (perCL2.Status == PromptStatus.OK)
                    {
                        // The second block supplies only the far end of the segment and the
                        // elevation used for the slope; neither is used anywhere else.
                        BlockReference brCL2Ent = (BlockReference)tr.GetObject(perCL2.ObjectId, OpenMode.ForRead);

                        //Get Position of pt2 in drawing plane
                        double xPosCL2 = brCL2Ent.Position.X;
                        double yPosCL2 = brCL2Ent.Position.Y;
                        Point3d ptCL2 = brCL2Ent.Position;

                        //pull elevation from our attribute data bc this is the val we are basing our line elev calc's on
                        string elevCL2 = GetAttribute(tr, brCL2Ent, "ELEV");
                        // Parsed under the same rule as the first elevation.
                        double elevCL2Val = Convert.ToDouble(elevCL2);

                        //calc slope(again, assumes a linear road feature), and add a vertex at each pt pick
                        double distanceBetPts = ptCL1.DistanceTo(ptCL2);
                        // Slope is elevation change per unit of distance between the two insertion
                        // points. For example, elevations 100.00 and 101.00 at points 50 units
                        // apart give (101 - 100) / 50 = 0.02. The distance is three-dimensional,
                        // so differing block Z values add to it. The two picks must be at
                        // different positions; with a zero distance the double division yields
                        // Infinity or NaN rather than throwing.
                        double slope = (elevCL2Val - elevCLVal1) / distanceBetPts;
                        // The polyline is never added to the database; it only serves as geometry
                        // for the closest-point queries in the loop. It is built from X and Y
                        // alone, so it lies flat.
                        Polyline pline = new Polyline(2);
                        // The three zeros give the vertex no bulge and no width, so the segment
                        // between the two picks is straight.
                        pline.AddVertexAt(0, new Point2d(xPosCL1, yPosCL1), 0, 0, 0);
                        pline.AddVertexAt(1, new Point2d(xPosCL2, yPosCL2), 0, 0, 0);

                        //now run loop to add as many offset points as user wants before closing PtPicker
                        PromptPointResult pPtRes;
                        // Each pass handles one offset pick and places two points. The loop ends
                        // when the point prompt returns any status but OK, such as after Escape or
                        // an empty Enter, or when a later prompt on the pass is cancelled.
                        do
                        {
                            PromptPointOptions ppr = new PromptPointOptions("\nPick an offset point location: ");
                            // GetPoint returns coordinates in the current UCS while block
                            // positions are in world coordinates, so the geometry lines up only
                            // while the UCS is the world system.
                            pPtRes = ed.GetPoint(ppr);
                            if (pPtRes.Status == PromptStatus.OK)
                            {
                                // The pick itself becomes the offset point's location, unchanged.
                                Point3d ptCLOffset = pPtRes.Value;
                                // Passing false keeps the segment from being extended. A pick
                                // beyond either end therefore projects onto the nearer end vertex,
                                // not onto the line's continuation.
                                Point3d pt3dOnCurve = pline.GetClosestPointTo(pPtRes.Value, false);
                                // This is the distance along the segment from the first pick to
                                // the projected point.
                                double distBtnPicksOffset = pline.GetDistAtPoint(pt3dOnCurve);
                                // The projected point's elevation is the first block's elevation
                                // plus this distance times the slope, rounded to two
                                // decimals. With elevation 100.00, slope 0.02 and a pick projecting
                                // 10 units along the segment, it is 100 + 10 * 0.02 = 100.20. This value is
                                // the elevation of the segment point placed for this pick and the
                                // base for the offset point's elevation.
                                double elevFromClOffset = Math.Round(elevCLVal1 + (distBtnPicksOffset * slope), 2);

                                //now determine if elev is calculated by delta or grade
                                PromptStringOptions pStringOpts = new PromptStringOptions("\n Select D to calculate pick pt elev by delta or G to calculate by grade<" + methodCL + ">: ");
                                // A cancelled prompt ends the loop; otherwise only the returned
                                // text is tested below. Empty text means the bracketed default is
                                // kept.
                                PromptResult gradeOrDelta = ed.GetString(pStringOpts);
                                if (gradeOrDelta.Status != PromptStatus.OK) break;
                                if (gradeOrDelta.StringResult != "")
                                {
                                    // The raw entry is stored and only its upper-case copy is
                                    // compared, so g and d work too. An entry other than G or D
                                    // matches neither branch and places nothing for this pick. It
                                    // still stays as the default, so Enter at later method prompts
                                    // also places nothing until G or D is typed.
                                    methodCL = gradeOrDelta.StringResult;
                                    string gradeOrDeltaResult = methodCL.ToUpper();
                                    // Grade path: the offset point's elevation rises or falls from
                                    // the segment point's elevation by a percentage of the offset
                                    // distance.
                                    if (gradeOrDeltaResult == "G")
                                    {
                                        //get grade from user
                                        PromptStringOptions pse1 = new PromptStringOptions("\nGrade from CL to offset point<" + gradeToCenterline + "%>: ");
                                        PromptResult gradeRes = ed.GetString(pse1);
                                        if (gradeRes.Status != PromptStatus.OK) break;
                                        if (gradeRes.StringResult != "")
                                        {
                                            // A reply that is not a number ends this pick and does
                                            // not become the default; a number is the default for
                                            // later picks.
                                            if (!double.TryParse(gradeRes.StringResult, out _)) continue;
                                            gradeToCenterline = gradeRes.StringResult;
                                            double gradeToPtDouble = Convert.ToDouble(gradeToCenterline);
                                            // Distance from the pick to its projected point on
                                            // the segment.
                                            double distBetPtandCL = Common.Functions.RtnDistance(pt3dOnCurve, pPtRes.Value);
                                            // Grade is a percentage, hence the 0.01 factor.
                                            // Continuing the example, a pick 10 units off the
                                            // segment at a 2 percent grade gives 100.20 + 10 *
                                            // (2 * 0.01) = 100.40, and at -2 gives 100.00.
                                            double calcdElev = Math.Round(elevFromClOffset + (distBetPtandCL * (gradeToPtDouble * 0.01)), 2);

                                            // The offset point takes the first of this pick's two
                                            // numbers.
                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            // With spaces allowed, the space bar does not end the
                                            // entry, so descriptions may contain spaces; only
                                            // Enter finishes it.
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            // A typed description replaces the default for later
                                            // offset points. The branch below this one places the
                                            // same two points with the previous description kept.
                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // Arguments are settings entry 0, the picked
                                                // location, the point number, the grade elevation
                                                // and the description. The location keeps the Z and
                                                // coordinate system that GetPoint returned.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                // Queues a graphics update for the drawing after
                                                // each placement.
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                // The segment point takes the next number, one above
                                                // the offset point.
                                                nxtPts++;
                                                // The segment point's description starts as CL and,
                                                // like the offset description, keeps the last typed
                                                // value.
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // The segment point is placed at the projected
                                                    // location with the rounded slope elevation, not
                                                    // with the grade result.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    // Enter keeps the current segment description and
                                                    // places the same point as the branch above.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // Enter at the offset description places the offset
                                                // point with the description already held; the
                                                // segment point then follows exactly as above.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                // The counter still advances, so the pair keeps
                                                // consecutive numbers whichever description branch
                                                // runs.
                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }


                                        else if (gradeRes.StringResult == "")
                                        {

                                            // Enter at the grade prompt reuses the held grade text
                                            // and parses it again. Until a grade is typed that
                                            // text is settings entry 2, so it too must be a bare
                                            // number.
                                            double gradetoPtDouble = Convert.ToDouble(gradeToCenterline);
                                            double distBetPtandCL = Common.Functions.RtnDistance(pt3dOnCurve, pPtRes.Value);
                                            // Same rounded grade calculation as for a typed grade.
                                            double calcdElev = Math.Round(elevFromClOffset + (distBetPtandCL * (gradetoPtDouble * 0.01)), 2);

                                            // Numbering, descriptions and placement below repeat
                                            // the typed-grade case step for step.
                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // The offset point is placed with the grade
                                                // elevation and the newly typed description.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // The segment point again gets the slope elevation,
                                                    // so only the offset point reflects the grade.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // Enter keeps the offset description; the numbers
                                                // still advance by one for each of the two points.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // A typed segment description carries over to every
                                                    // later segment point in this run.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    #region Setup for delta method
                                    else if (gradeOrDeltaResult == "D")
                                    {
                                        //get zDelta from user
                                        PromptStringOptions pseDelta = new PromptStringOptions("\nZ delta<" + zDeltaCL + ">: ");
                                        // Delta path: the offset point's elevation is the segment
                                        // point's elevation plus a fixed height difference,
                                        // whatever the offset distance.
                                        PromptResult zDeltaRes = ed.GetString(pseDelta);
                                        if (zDeltaRes.Status != PromptStatus.OK) break;
                                        if (zDeltaRes.StringResult != "")
                                        {
                                            // A typed number is kept as text, so it becomes the
                                            // bracketed default for later picks; other text ends
                                            // this pick.
                                            if (!double.TryParse(zDeltaRes.StringResult, out _)) continue;
                                            zDeltaCL = zDeltaRes.StringResult;
                                            // The entry must parse as a number under the current
                                            // culture; a negative value lowers the offset point.
                                            double zDeltaDouble = Convert.ToDouble(zDeltaCL);
                                            // Unlike the grade result, this sum is not rounded
                                            // again. With 100.20 and a delta of -0.15 it gives
                                            // about 100.05, within ordinary double precision.
                                            double calcdElev = elevFromClOffset + zDeltaDouble;

                                            // Numbering and descriptions follow the grade path's
                                            // pattern: offset point first, segment point second.
                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // The offset point gets the delta elevation, while
                                                // the segment point placed below still gets the
                                                // slope elevation.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Placed at the projected location, one number above
                                                    // the offset point.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // Enter at the description keeps the held offset
                                                // description.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // A typed segment description becomes the new
                                                    // default before the point is placed.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (zDeltaRes.StringResult == "")
                                        {
                                            // Enter at the delta prompt reuses the held delta. On
                                            // a first pick that is the 0.00 default, so the offset
                                            // point then sits at the segment point's elevation.
                                            double zDeltaDouble = Convert.ToDouble(zDeltaCL);
                                            // Same unrounded sum as for a typed delta.
                                            double calcdElev = elevFromClOffset + zDeltaDouble;

                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // Offset point placed with the reused delta and the
                                                // newly typed description.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Segment point placed with the slope elevation, as
                                                    // on every path.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // Both descriptions may be kept by pressing Enter
                                                // twice, so a whole pick can be placed using only
                                                // defaults.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else if (gradeOrDelta.StringResult == "")
                                {
                                    // Enter at the method prompt reuses the held method. The
                                    // branches below repeat the typed-method branches, so a change
                                    // to any calculation has to be made in both halves.
                                    string gradeOrDeltaResult = methodCL.ToUpper();
                                    // The comparison again uses an upper-case copy, so a stored
                                    // lower-case g or d still matches.
                                    if (gradeOrDeltaResult == "G")
                                    {
                                        //get grade from user
                                        PromptStringOptions pse1 = new PromptStringOptions("\nGrade to offset point<" + gradeToCenterline + "%>: ");
                                        // Same grade prompt as in the first half, worded slightly
                                        // differently but feeding the same calculation.
                                        PromptResult gradeRes = ed.GetString(pse1);
                                        if (gradeRes.Status != PromptStatus.OK) break;
                                        if (gradeRes.StringResult != "")
                                        {
                                            // A typed grade is checked and stored as the new
                                            // default, exactly as in the first half.
                                            if (!double.TryParse(gradeRes.StringResult, out _)) continue;
                                            gradeToCenterline = gradeRes.StringResult;
                                            double gradeToPtDouble = Convert.ToDouble(gradeToCenterline);
                                            double distBetPtandCL = Common.Functions.RtnDistance(pt3dOnCurve, pPtRes.Value);
                                            // Same formula: segment elevation plus offset distance
                                            // times grade percent times 0.01, rounded to two
                                            // places.
                                            double calcdElev = Math.Round(elevFromClOffset + (distBetPtandCL * (gradeToPtDouble * 0.01)), 2);

                                            // The offset point takes the first of the two numbers
                                            // for this pick.
                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // Offset point first; the segment point follows with
                                                // the next number.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Segment point placed with the slope elevation and
                                                    // the typed description.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // With the description left empty, the held offset
                                                // description is used.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // The typed segment description is kept for later
                                                    // picks.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }


                                        else if (gradeRes.StringResult == "")
                                        {
                                            // Enter at the grade prompt parses the held grade text
                                            // again.
                                            double gradetoPtDouble = Convert.ToDouble(gradeToCenterline);
                                            double distBetPtandCL = Common.Functions.RtnDistance(pt3dOnCurve, pPtRes.Value);
                                            // Identical rounded result to the typed-grade case for
                                            // the same grade text.
                                            double calcdElev = Math.Round(elevFromClOffset + (distBetPtandCL * (gradetoPtDouble * 0.01)), 2);

                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // Offset point placed with the reused grade's
                                                // elevation.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Segment point placed at the projected location.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // All defaults kept: held grade and held offset
                                                // description.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Typed segment description stored, then the point
                                                    // is placed.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    #region Setup for delta method
                                    else if (gradeOrDeltaResult == "D")
                                    {
                                        //get zDelta from user
                                        PromptStringOptions pseDelta = new PromptStringOptions("\nZ delta<" + zDeltaCL + ">: ");
                                        // D path when the method was kept; the prompt shows the
                                        // held delta.
                                        PromptResult zDeltaRes = ed.GetString(pseDelta);
                                        if (zDeltaRes.Status != PromptStatus.OK) break;
                                        if (zDeltaRes.StringResult != "")
                                        {
                                            // A typed delta that is a number becomes the new
                                            // default for later picks.
                                            if (!double.TryParse(zDeltaRes.StringResult, out _)) continue;
                                            zDeltaCL = zDeltaRes.StringResult;
                                            double zDeltaDouble = Convert.ToDouble(zDeltaCL);
                                            // Unrounded sum, as in the first half.
                                            double calcdElev = elevFromClOffset + zDeltaDouble;

                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // Offset point placed with the delta elevation.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Segment point placed with the slope elevation and
                                                    // the next number.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // Enter keeps the held offset description.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Typed segment description stored before placing.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (zDeltaRes.StringResult == "")
                                        {
                                            // Enter keeps the held delta and parses it again.
                                            double zDeltaDouble = Convert.ToDouble(zDeltaCL);
                                            // Same unrounded sum; a held delta of 0.00 leaves the
                                            // offset point at the segment elevation.
                                            double calcdElev = elevFromClOffset + zDeltaDouble;

                                            nxtPts++;
                                            PromptStringOptions pso1Desc1 = new PromptStringOptions("\n Enter DESC<" + descCLOffset + ">: ");
                                            pso1Desc1.AllowSpaces = true;
                                            PromptResult getsBlockDesc = doc.Editor.GetString(pso1Desc1);
                                            if (getsBlockDesc.Status != PromptStatus.OK) break;

                                            if (getsBlockDesc.StringResult != "")
                                            {
                                                descCLOffset = getsBlockDesc.StringResult;
                                                // Offset point placed with the typed description.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Segment point placed one number above.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (getsBlockDesc.StringResult == "")
                                            {
                                                // Every default kept: held method, delta and both
                                                // descriptions.
                                                AddBlock(pointNameCL1, ptCLOffset, nxtPts, calcdElev, descCLOffset);
                                                db.TransactionManager.QueueForGraphicsFlush();

                                                nxtPts++;
                                                PromptStringOptions pso1DescCL = new PromptStringOptions("\n Enter DESC of CL point<" + descCL + ">: ");
                                                pso1DescCL.AllowSpaces = true;
                                                PromptResult getsBlockDescCL = doc.Editor.GetString(pso1DescCL);
                                                if (getsBlockDescCL.Status != PromptStatus.OK) break;
                                                if (getsBlockDescCL.StringResult != "")
                                                {
                                                    descCL = getsBlockDescCL.StringResult;
                                                    // Typed segment description stored before placing.
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (getsBlockDescCL.StringResult == "")
                                                {
                                                    AddBlock(pointNameCL1, pt3dOnCurve, nxtPts, elevFromClOffset, descCL);
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        while (pPtRes.Status == PromptStatus.OK);
                        pline.Dispose();



                    }

                }
                // The commit runs on every path that gets here, including a cancelled first or
                // second pick. The two picked blocks were only opened for read in this
                // transaction.
                tr.Commit();
            }


            #endregion
        }
    }
}
