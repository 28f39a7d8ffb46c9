/*
 * Places pairs of point blocks against a straight line whose ends and end elevations come from two
 * existing blocks picked at the start. GetPointSettings and GetNextPtnum are called once, before
 * any prompt, and GetAttribute reads the ELEV text of the two end blocks. Inside the loop each
 * location yields a CL spot on the segment, with an elevation interpolated from the first block,
 * and an offset elevation found from it by a percent grade or a fixed Z delta. AddBlock is then
 * called for the offset spot and after it for the CL spot. The prompt defaults and the id counter
 * are locals carried from pass to pass, and every block is added under one transaction that is
 * committed only after the loop ends.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using aftool = Autodesk.AutoCAD;
using afAp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;
using System.Text;



namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        
        /// <summary>
        /// AutoCAD command SETCLPT. The user picks two point blocks that carry an ELEV attribute,
        /// then any number of offset locations. For each location the command places two point
        /// blocks, one at the picked spot and one at the nearest spot on the line between the two
        /// blocks. The loop runs until a point pick returns anything other than OK.
        /// </summary>
        [CommandMethod("SetCLPt")]
        public static void SetCLPt()
        {
            

            //Code to set CL and Offset points.
            //grab insertion points of dtm points and calc grade between them.
            //place cl point on the line closest to the picked location.  ID is next in PTID sequence.
            aftool.ApplicationServices.Document doc = aftool.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The database gives the transaction manager, which is used for the single transaction
            // below and for the graphics flush queued after every AddBlock call.
            aftool.DatabaseServices.Database db = doc.Database;
            // Every prompt in the command goes to this document's editor. Several description
            // prompts reach it again through doc.Editor, the same document's editor, rather than
            // through this local.
            aftool.EditorInput.Editor ed = doc.Editor;

            // GetPointSettings must return at least three entries: index 0 is the block name, 1 is
            // the default description, 2 is the default grade in percent. A shorter array throws
            // IndexOutOfRangeException before any prompt appears.
            string[] pointValues = GetPointSettings();
            // blockName is passed unchanged to every AddBlock call, so offset points and CL points
            // alike use the block named by the first settings entry.
            string blockName = pointValues[0];
            // These defaults are the starting values shown in angle brackets. Each one is
            // overwritten whenever the user types a value, so the next offset point offers the
            // last typed value as its default.
            string clPtCode = "CL";
            // desc is shared by the offset description prompts of all four mode paths. A
            // description typed while using grade mode is therefore offered as the default under
            // delta mode too, and the reverse.
            string desc = pointValues[1];
            // The elevation mode starts at delta ("D"). It is remembered across loop passes, so
            // pressing Enter at the mode prompt repeats the last mode chosen.
            string altCode = "D";
            string cDelta = "0.00";
            string grade = pointValues[2];
            // id holds the last number used. It is incremented before each AddBlock, so the first
            // block placed gets GetNextPtnum() + 1, and every offset/CL pair uses two numbers in a
            // row. Example: if GetNextPtnum returns 100, the first offset point is 101 and its CL
            // point is 102.
            int id = GetNextPtnum();


            // One transaction wraps the whole interactive session. It is committed only at the
            // end, after every pick has finished.
            using (aftool.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The first pick fixes vertex 0 of the line and the elevation that every CL
                // elevation is measured from. The second pick fixes the far end, so the order of
                // the two picks sets the direction of the grade.
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a point: ");
                // SetRejectMessage has to be called before AddAllowedClass. The AutoCAD API raises
                // an error if a class filter is added while no reject message is set.
                peo.SetRejectMessage("\nSelect a block reference.");
                // The true argument asks for an exact class match, so types derived from
                // BlockReference, such as tables, are refused at this prompt along with every
                // other entity.
                peo.AddAllowedClass(typeof(BlockReference), true);
                // If this pick is cancelled, control skips the whole body and goes straight to the
                // commit with nothing placed.
                PromptEntityResult per = ed.GetEntity(peo);
                
                if (per.Status == PromptStatus.OK)
                {
                    // Both picks accept block references only, so the direct cast holds.
                    BlockReference br = (BlockReference)tr.GetObject(per.ObjectId, OpenMode.ForRead);
                    // Only the X and Y of each block position feed the line and the distances. The
                    // Z of the insertion point plays no part, and elevations come only from the
                    // ELEV attribute text.
                    Double x0 = br.Position.X;
                    Double y0 = br.Position.Y;
                    Point3d position0 = br.Position;
                    // The attribute is read through the open transaction, so the block and
                    // whatever GetAttribute opens stay under the same transaction as the blocks
                    // added later.
                    string E0 = GetAttribute(tr, br, "ELEV");
                    double dElev0 = Convert.ToDouble(E0);

                    PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect next point: ");
                    peo1.SetRejectMessage("\nSelect a block reference.");
                    peo1.AddAllowedClass(typeof(BlockReference), true);
                    // A cancel at this second pick also falls through to the commit. The first
                    // block was only opened for read, so the drawing is left unchanged.
                    PromptEntityResult per1 = ed.GetEntity(peo1);

                    if (per1.Status == PromptStatus.OK)
                    {
                        // Opened for read only, like the first block. The command reads its
                        // position and attribute and never writes to it.
                        BlockReference br1 = (BlockReference)tr.GetObject(per1.ObjectId, OpenMode.ForRead);
                        Double x1 = br1.Position.X;
                        Double y1 = br1.Position.Y;
                        Point3d position1 = br1.Position;
                        // The second ELEV value is read and converted the same way. Non-numeric
                        // text there throws before the offset loop begins, so nothing is placed.
                        string E1 = GetAttribute(tr, br1, "ELEV");
                        // dElev1 - dElev0 is positive when the second block is higher, so
                        // fullGrade climbs from the first pick toward the second and is negative
                        // for a line that falls.
                        double dElev1 = Convert.ToDouble(E1);

                        // Plan distance only, from X and Y. Example: positions (0,0,5) and
                        // (30,40,9) give 50, and their Z values are ignored.
                        double dist = new Point2d(position0.X, position0.Y).GetDistanceTo(new Point2d(position1.X, position1.Y));
                        // Grade along the line as a rise-over-run ratio, not a percent. Example:
                        // elevations 100.00 and 101.00 that are 50 units apart give 0.02. If both
                        // picks are the same block, or two blocks at one position, dist is 0 and
                        // fullGrade becomes infinity or NaN.
                        double fullGrade = (dElev1 - dElev0) / dist;

                        //now create poly and start pick prompt.
                        //Take location of click on line and calculate ClPt, then calculate pick pt elevation from cl.
                        Polyline pLine = new Polyline(2);
                        // The polyline is built in memory only and never added to the database. It
                        // is used only to find the closest point on the line between the two
                        // picked positions.
                        pLine.AddVertexAt(0, new Point2d(x0, y0), 0, 0, 0);
                        // Vertex 0 is the first pick and vertex 1 is the second, so the distance
                        // along the segment from vertex 0 is the same quantity that the CL
                        // elevation uses. A bulge of zero and widths of zero make one straight,
                        // thin segment.
                        pLine.AddVertexAt(1, new Point2d(x1, y1), 0, 0, 0);

                        // Declared outside the loop because the do-while condition reads the
                        // status of the most recent point prompt after each pass.
                        PromptPointResult ppr;

                            // A continue anywhere inside this loop, even from inside the switch,
                            // jumps to the while test. ppr.Status is still OK there, so the next
                            // offset location is requested and the command does not end.
                            do
                            {
                                // A new options object is built for each pass. It sets no keywords
                                // and no base point, so no rubber band is drawn from an earlier
                                // pick.
                                PromptPointOptions ppo = new PromptPointOptions("\nPick an offset point location: ");
                                // This is the only prompt whose result decides when the command
                                // ends. Any status other than OK here skips the body and fails the
                                // while test.
                                ppr = ed.GetPoint(ppo);

                                // Only a real point reaches the body. The other statuses are left
                                // for the loop condition.
                                if (ppr.Status == PromptStatus.OK)
                                {

                                    // The offset block goes at the pick as returned, Z included,
                                    // while its elevation value is computed separately. Clamping
                                    // example, using ends at 100.00 and 101.00 that are 50 apart:
                                    // a pick past the second end maps to that end, giving 100 + 50
                                    // × 0.02 = 101.00. A pick before the first end gives 100.00.
                                    // Rounding happens once for the CL, so the offset elevation
                                    // builds on the rounded CL value.
                                    Point3d hitPoint = ppr.Value;
                                    // With extend set to false, the closest point is clamped to
                                    // the segment. A pick beyond either end maps to that end point
                                    // rather than to a point on the extended line.
                                    Point3d clPoint = pLine.GetClosestPointTo(ppr.Value, false);
                                    // offsetDist is computed but not used below. Each branch
                                    // measures its own distance again.
                                    double offsetDist = hitPoint.DistanceTo(clPoint);
                                    // The CL elevation is interpolated linearly by plan distance
                                    // from the first point, then rounded to 2 decimals. Example:
                                    // with dElev0 = 100.00 and fullGrade = 0.02, a CL point 12.5
                                    // units along gives 100.25.
                                    double clElev = Math.Round(dElev0 + (new Point2d(x0, y0).GetDistanceTo(new Point2d(clPoint.X, clPoint.Y)) * fullGrade), 2);

                                    // An empty reply keeps the mode shown in brackets. Any text
                                    // other than G or D (in any case) matches no case in the
                                    // switch, so nothing is placed for that pick and the loop asks
                                    // for the next location. Esc at this or any later prompt of the
                                    // pick also ends the pick there, placing nothing more.
                                    PromptStringOptions optionRes = new PromptStringOptions("\n Select D to calculate pick pt elev by delta or G to calculate by grade" + "<" + altCode + ">" + ": ");
                                    // Only the mode is read here. The grade or delta value is
                                    // asked for inside the branch chosen below.
                                    PromptResult prs = ed.GetString(optionRes);
                                    // When this prompt is cancelled, altCode keeps its previous
                                    // value, and the pass ends before any number is taken from id.
                                    if (prs.Status != PromptStatus.OK) continue;
                                    
                                    // Enter gives an empty string and goes to the second switch
                                    // further down, which reuses altCode. Any typed text comes
                                    // here and is stored before it is checked.
                                    if (prs.StringResult != string.Empty)
                                    {
                                        // The raw reply is stored, so the default shown in later
                                        // prompts shows the user's own casing.
                                        altCode = prs.StringResult;

                                        // Only an exact single letter matches. A reply such as
                                        // "grade" becomes GRADE and hits no case, yet it has
                                        // already been stored in altCode, so pressing Enter at
                                        // later mode prompts repeats that result until G or D is
                                        // typed.
                                        string finalCode = altCode.ToUpper();

                                        // The G and D branches below differ only in how pickElev
                                        // is worked out. Each branch then asks for the offset
                                        // description and the CL description in the same order. A
                                        // change to the placement steps must be repeated in every
                                        // copy.
                                        switch (finalCode)
                                        {
                                            // Typed G: the reply at the grade prompt decides
                                            // whether the stored grade changes. After that, the
                                            // grade path runs the same as it does when G comes
                                            // from Enter.
                                            case "G":
                                                
                                                // The grade is entered in percent and multiplied by
                                                // 0.01 below. A negative value puts the offset point
                                                // below the CL.
                                                PromptStringOptions optionRes2 = new PromptStringOptions("\nGrade from CL to offset point" + "<" + grade + "%>: ");
                                                PromptResult prs2 = ed.GetString(optionRes2);
                                                // Cancelling the grade prompt keeps the previous
                                                // grade and goes on to the next location, with
                                                // nothing placed and no number used.
                                                if (prs2.Status != PromptStatus.OK) continue;
                                                //collecting data
                                                 if (prs2.StringResult != string.Empty)
                                                {
                                                    if (!double.TryParse(prs2.StringResult, out _)) continue;
                                                    grade = prs2.StringResult;
                                                    // A reply that is not numeric ends this pick just
                                                    // above and does not become the default.
                                                    double convertGrade = Convert.ToDouble(grade);
                                                    // dist2cl is the value Common.Functions.RtnDistance
                                                    // returns for the CL point and the pick. When it is
                                                    // 0, pickElev equals clElev whatever the grade.
                                                    double dist2cl = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    // The offset elevation is the CL elevation plus the
                                                    // plan offset distance times the grade, rounded to 2
                                                    // decimals. Example: CL 100.25, offset 6.00, grade
                                                    // -2 gives 100.25 + 6 × -0.02 = 100.13.
                                                    double pickElev = Math.Round(clElev + (dist2cl * (convertGrade * .01)), 2);

                                                    //Database commands
                                                    id += 1;
                                                    // id has already been raised above this prompt, so
                                                    // cancelling here leaves that number unused.
                                                    // Example: number 101 is taken, Esc is pressed, and
                                                    // the next offset point gets 102.
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + "<" + desc + ">: ");
                                                    // AllowSpaces lets a description contain spaces.
                                                    // Without it, the space bar would end the input the
                                                    // way Enter does.
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    // A typed reply and an empty reply differ only in
                                                    // whether desc is replaced first. Both then place
                                                    // the offset block with desc and go on to the CL
                                                    // prompt.
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        // The typed description becomes the default for the
                                                        // next offset prompt on every path, grade or delta.
                                                        desc = optionsR.StringResult;
                                                        // The offset point is always placed before the CL
                                                        // point. Because of this order, the offset point
                                                        // always gets the lower of the pair's two numbers.
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        // The flush is queued so each block shows up during
                                                        // the still-open transaction, while the user keeps
                                                        // picking.
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do cl point
                                                        id += 1;
                                                        // The CL number is taken before this prompt too. If
                                                        // this prompt is cancelled after the offset block is
                                                        // placed, the offset point is left without its CL
                                                        // partner and the number goes unused.
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        // Both branches place the CL block. The only
                                                        // difference is whether the typed text first
                                                        // replaces the remembered CL description.
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            // The CL block gets clElev, the interpolated and
                                                            // rounded elevation on the line, not pickElev. Its
                                                            // position is the clamped closest point, not the
                                                            // pick.
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        // Enter at the description prompt keeps desc as
                                                        // shown in brackets, and the offset block is placed
                                                        // with that text.
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        // Same CL prompt as on the typed-description path.
                                                        // It offers the last CL description used on any
                                                        // path.
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            // Enter at the CL prompt reuses clPtCode, which
                                                            // stays "CL" until the user types another
                                                            // description.
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (prs2.StringResult == string.Empty)
                                                {

                                                    // Enter at the grade prompt reuses the stored grade
                                                    // text without a TryParse check. That text is either
                                                    // the settings value or a reply that already passed
                                                    // TryParse.
                                                    double convertGrade = Convert.ToDouble(grade);
                                                    double dist2cl = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    // Same formula as for a typed grade. Example: CL
                                                    // 100.25, distance 10, stored grade 2 gives 100.25 +
                                                    // 10 × 0.02 = 100.45.
                                                    double pickElev = Math.Round(clElev + (dist2cl * (convertGrade * .01)), 2);

                                                    //Database commands
                                                    id += 1;
                                                    // The default offered is the last offset description
                                                    // from any earlier pass, or the settings default on
                                                    // the first pass.
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        // The offset block for typed G with the stored grade
                                                        // and a typed description. Its number is the one
                                                        // taken just before the description prompt.
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL point
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        // As on the other paths, a cancel here comes after
                                                        // the offset block was added, so that block stays in
                                                        // the transaction and is committed at the end.
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        // Stored grade and kept description. This is the
                                                        // offset block placed when Enter is pressed at both
                                                        // the grade prompt and the description prompt after
                                                        // a typed G.
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                // break leaves only the switch. The loop then
                                                // reaches the while test and asks for the next
                                                // location.
                                                break;
                                            // Typed D: the offset elevation comes from a fixed
                                            // delta instead of from the distance between the pick
                                            // and the line.
                                            case "D":

                                                
                                                // The Z delta is added straight to the CL elevation,
                                                // with no distance factor. Example: CL 100.25 with
                                                // delta -0.15 gives 100.10.
                                                PromptStringOptions optionRes1 = new PromptStringOptions("\nZ delta" + "<" + cDelta + ">: ");
                                                PromptResult prs1 = ed.GetString(optionRes1);
                                                // Cancelling the delta prompt keeps cDelta and goes
                                                // on to the next location, with nothing placed.
                                                if (prs1.Status != PromptStatus.OK) continue;
                                                //collecting data
                                                if (prs1.StringResult != string.Empty)
                                                {
                                                    // A non-numeric delta is rejected before it is
                                                    // stored, so it never becomes the default. The pass
                                                    // places nothing and takes no number.
                                                    if (!double.TryParse(prs1.StringResult, out _)) continue;
                                                    cDelta = prs1.StringResult;
                                                    // The typed delta is stored as the user typed it, so
                                                    // later prompts show it in that form, for example
                                                    // "-0.150" and not "-0.15".
                                                    double convertDelta = Convert.ToDouble(cDelta);
                                                    // This distance is computed but not used in delta
                                                    // mode.
                                                    double dist2cl1 = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    // Unlike grade mode, this result is not rounded. It
                                                    // carries whatever precision the typed delta has.
                                                    double pickElev1 = clElev + convertDelta;

                                                    //Database commands
                                                    id += 1;
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + "<" + desc + ">: ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        // The offset block gets the unrounded delta
                                                        // elevation. Example: clElev 100.25 and delta 0.125
                                                        // give 100.375, not 100.38.
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            // In delta mode the CL block still gets the rounded,
                                                            // interpolated clElev. Only the offset elevation
                                                            // depends on the mode.
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        // Typed delta and kept description. The offset
                                                        // number is the one taken before the description
                                                        // prompt.
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (prs1.StringResult == string.Empty)
                                                {

                                                    // Enter reuses cDelta, which starts as "0.00". With
                                                    // that default the offset point gets the same
                                                    // elevation as its CL point.
                                                    double convertDelta = Convert.ToDouble(cDelta);
                                                    double dist2cl1 = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    double pickElev1 = clElev + convertDelta;

                                                    //Database commands
                                                    id += 1;
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + "<" + desc + ">: ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    // A cancel here ends the pass after id has been
                                                    // raised, even though no block was placed.
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        // With Enter pressed at both the delta and the
                                                        // description prompts, this places the offset block
                                                        // with the stored delta and the stored description.
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                // This is the end of the switch for a typed mode. It
                                                // has no default case, so any other text skips both
                                                // cases and the pass ends after the mode prompt.
                                                break;

                                        }


                                       
                                    }
                                    else if (prs.StringResult == string.Empty)
                                    {
                                        // Enter at the mode prompt: altCode holds the last typed
                                        // mode, or "D" on the first pass, and is not changed here.
                                        string finalCode = altCode.ToUpper();

                                        // The mode taken from Enter reaches its G and D handling
                                        // through this second switch. Apart from the wording of
                                        // the grade prompt and one description prompt, its cases
                                        // run the same steps as the switch above.
                                        switch (finalCode)
                                        {
                                            
                                            // Remembered G: grade is asked for again with the
                                            // stored value as its default.
                                            case "G":

                                                // This is the grade prompt used when the mode came
                                                // from Enter (the remembered altCode). The wording
                                                // differs from the prompt used when the mode is
                                                // typed, but the math is the same.
                                                PromptStringOptions optionsGrade = new PromptStringOptions("\nGrade to offset point" + "<" + grade + "%>: ");
                                                PromptResult prsGrade = ed.GetString(optionsGrade);
                                                // A cancel keeps the stored grade and ends the pass
                                                // with nothing placed.
                                                if (prsGrade.Status != PromptStatus.OK) continue;
                                                //collecting data
                                                if (prsGrade.StringResult != string.Empty)
                                                {
                                                    // Same check as for a typed mode: text that does not
                                                    // parse ends the pass and leaves the stored grade
                                                    // unchanged.
                                                    if (!double.TryParse(prsGrade.StringResult, out _)) continue;
                                                    grade = prsGrade.StringResult;
                                                    double convertGrade = Convert.ToDouble(grade);
                                                    double dist2cl = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    // Example with a falling grade: CL 98.40, distance
                                                    // 12.5, grade -4 gives 98.40 + 12.5 × -0.04 = 97.90.
                                                    double pickElev = Math.Round(clElev + (dist2cl * (convertGrade * .01)), 2);

                                                    //Database commands
                                                    id += 1;
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + "<" + desc + ">: ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        // The offset block comes before the CL block here
                                                        // too, so within each pair the offset point has the
                                                        // lower number.
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (prsGrade.StringResult == string.Empty)
                                                {

                                                    // With Enter pressed at every prompt, the pass
                                                    // reuses the last mode, grade, offset description
                                                    // and CL description, so repeating a pattern needs
                                                    // only the location pick and a few Enters.
                                                    double convertGrade = Convert.ToDouble(grade);
                                                    double dist2cl = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    double pickElev = Math.Round(clElev + (dist2cl * (convertGrade * .01)), 2);

                                                    //Database commands
                                                    id += 1;
                                                    // This prompt writes the default description without
                                                    // angle brackets. The other description prompts wrap
                                                    // it in brackets.
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + desc + ": ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    // Cancelling this prompt ends the pass with the
                                                    // offset number already taken.
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        AddBlock(blockName, hitPoint, id, pickElev, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                // break leaves only this switch, and the pass ends
                                                // at the while test.
                                                break;

                                            // Remembered D: the delta prompt shows the stored
                                            // cDelta as its default.
                                            case "D":

                                                PromptStringOptions optionRes11 = new PromptStringOptions("\nZ delta" + "<" + cDelta + ">: ");
                                                PromptResult prs11 = ed.GetString(optionRes11);
                                                // A cancel keeps cDelta and ends the pass.
                                                if (prs11.Status != PromptStatus.OK) continue;
                                                //collecting data
                                                if (prs11.StringResult != string.Empty)
                                                {
                                                    // Text that does not parse ends the pass and leaves
                                                    // the stored delta unchanged.
                                                    if (!double.TryParse(prs11.StringResult, out _)) continue;
                                                    cDelta = prs11.StringResult;
                                                    double convertDelta = Convert.ToDouble(cDelta);
                                                    double dist2cl1 = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    // Not rounded, unlike grade mode. Example: clElev
                                                    // 100.25 and delta -0.333 give 99.917.
                                                    double pickElev1 = clElev + convertDelta;

                                                    //Database commands
                                                    id += 1;
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + "<" + desc + ">: ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        // The offset block at the pick, with the delta-based
                                                        // elevation and the typed description.
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (prs11.StringResult == string.Empty)
                                                {

                                                    // The stored delta text always parsed when it was
                                                    // stored, or is the starting "0.00", so this
                                                    // conversion matches what was accepted.
                                                    double convertDelta = Convert.ToDouble(cDelta);
                                                    double dist2cl1 = Common.Functions.RtnDistance(clPoint, ppr.Value);
                                                    // Example: clElev 100.25 with the stored delta 0.50
                                                    // gives 100.75.
                                                    double pickElev1 = clElev + convertDelta;

                                                    //Database commands
                                                    id += 1;
                                                    PromptStringOptions optionsDesc = new PromptStringOptions("\n Enter DESC" + "<" + desc + ">: ");
                                                    optionsDesc.AllowSpaces = true;
                                                    PromptResult optionsR = doc.Editor.GetString(optionsDesc);
                                                    if (optionsR.Status != PromptStatus.OK) continue;
                                                    if (optionsR.StringResult != string.Empty)

                                                    {
                                                        desc = optionsR.StringResult;
                                                        // The offset block comes before the CL block here as
                                                        // well, and its number comes from the increment
                                                        // above the description prompt.
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc2 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc2.AllowSpaces = true;
                                                        PromptResult optionsR2 = doc.Editor.GetString(optionsDesc2);
                                                        if (optionsR2.Status != PromptStatus.OK) continue;
                                                        if (optionsR2.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR2.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR2.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (optionsR.StringResult == string.Empty)
                                                    {
                                                        // Delta, description and CL description can all come
                                                        // from Enter, which makes this the fastest way to
                                                        // repeat a delta pattern along the line.
                                                        AddBlock(blockName, hitPoint, id, pickElev1, desc);
                                                        db.TransactionManager.QueueForGraphicsFlush();
                                                        //Do CL
                                                        id += 1;
                                                        PromptStringOptions optionsDesc3 = new PromptStringOptions("\n Enter DESC of CL point" + "<" + clPtCode + ">: ");
                                                        optionsDesc3.AllowSpaces = true;
                                                        PromptResult optionsR3 = doc.Editor.GetString(optionsDesc3);
                                                        if (optionsR3.Status != PromptStatus.OK) continue;
                                                        if (optionsR3.StringResult != string.Empty)

                                                        {
                                                            clPtCode = optionsR3.StringResult;
                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (optionsR3.StringResult == string.Empty)
                                                        {

                                                            AddBlock(blockName, clPoint, id, clElev, clPtCode);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                // End of the remembered-mode switch. It also has no
                                                // default case, so a stored mode other than G or D
                                                // places nothing on each pass.
                                                break;

                                        }

                                    }
                                }



                            } while (ppr.Status == PromptStatus.OK);
                            // Reached only when the loop ends through the while test. An exception
                            // inside the loop leaves before this line, and the polyline was never
                            // added to the database, so the transaction does not own it.
                            pLine.Dispose();
                        
                    }


                }
                // Reached only after the first pick is finished, whether it succeeded or not. A
                // cancel at the second pick or at the offset-point prompt still commits any blocks
                // placed so far. An exception anywhere ends the command with no commit.
                tr.Commit();
            }
        }

        
    }
}
