/*
 * Two Civil 3D commands place pairs of COGO points at elevations interpolated on a grade between
 * two reference COGO points. SetOffsetCOGOPt measures the grade in plan along the straight line
 * between the references. SetOffsetCOGOPtAlignment measures it by station on a picked alignment.
 * Each pass of a command's loop asks for a location and adds a main point there at the
 * interpolated elevation. It then adds a second point square to the reference direction, at the
 * entered offset and raised or lowered by the entered ZDelta. The last description, offset
 * description, offset and ZDelta carry over between passes as prompt defaults, and all points are
 * added inside one transaction that is committed when the loop ends.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CydeVio;
using CydeVio.Strings;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {

        /// <summary>
        /// Registers the SetOffsetCOGOPt command. The method takes no arguments: everything it
        /// needs comes from prompts in the active drawing.
        /// </summary>
        [CommandMethod("SetOffsetCOGOPt")]
        public static void SetOffsetCOGOPt()
        {
            // The active document supplies both the database that receives the points and the
            // editor for every prompt; later calls through doc.Editor reach the same editor as ed.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // db starts the single transaction and queues a graphics flush after each added point.
            Database db = doc.Database;
            // ed handles the two entity picks and the error message, while the point and string
            // prompts in the loop go through doc.Editor.
            Editor ed = doc.Editor;



            // The first entry is handed to every AddCOGOPt call unchanged; the second seeds both
            // the main and the offset descriptions.
            string[] values = GetPointSettings();

            // GetPointSettings must return at least two entries, or indexing here throws before
            // any prompt is shown.
            string selEntity = values[0];
            // desc is the main point's description. The DESC prompt shows it as its default, and
            // each non-empty answer replaces it.
            string desc = values[1];
            // Both descriptions start from the same setting but are remembered separately from
            // then on, so the main and offset points can keep different codes across picks.
            string descOne = values[1];



            // Offset and ZDelta are kept as text so the last answer can be shown as the prompt
            // default and reused when the user presses Enter.
            string offset = "0.00";
            string deltaZ = "0.00";

            // All points from every pass are added while this one transaction is open, and it is
            // committed once when the command ends.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //Get Input
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a COGO point: ");
                // The reject message is set before the allowed class is added, because AutoCAD
                // requires a reject message to exist before AddAllowedClass is called.
                peo.SetRejectMessage("\nObject must be a COGO point.");
                // With exactMatch true, only objects of the CogoPoint class itself pass. Any other
                // pick shows the reject message and the prompt asks again.
                peo.AddAllowedClass(typeof(CogoPoint), true);


                // The first reference point is the origin of the measuring line: picks are
                // measured in plan from its position, and the grade starts at its elevation.
                PromptEntityResult per = ed.GetEntity(peo);

                // Cancelling any of the reference picks skips the loop but still reaches the
                // commit.
                if (per.Status == PromptStatus.OK)
                {
                    // Opened for read only, since just its location and elevation are read. The
                    // object belongs to tr and is valid while tr is open.
                    CogoPoint myCPoint = (CogoPoint)tr.GetObject(per.ObjectId, OpenMode.ForRead);

                    // Only X and Y of this location are used; the Z it carries is not read
                    // anywhere in this method.
                    Point3d sP = myCPoint.Location;
                    // The grade starts from this Elevation property, not from Location.Z.
                    double sZ = myCPoint.Elevation;

                    //Get reference for slope distance


                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a COGO point: ");
                    // A second, separate set of options with the same filter, so this pick also
                    // accepts only COGO points.
                    peo2.SetRejectMessage("\nObject must be a COGO point.");
                    peo2.AddAllowedClass(typeof(CogoPoint), true);


                    // The second reference fixes the direction of the measuring line and the
                    // elevation at its far end. The prompt does not stop the first point from
                    // being picked again.
                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        // Also opened for read only; nothing in this command writes to either
                        // reference point.
                        CogoPoint myCPoint2 = (CogoPoint)tr.GetObject(per2.ObjectId, OpenMode.ForRead);

                        Point3d sP2 = myCPoint2.Location;
                        // This elevation minus the first one is the rise used for the grade.
                        double sZ2 = myCPoint2.Elevation;

                        // Horizontal distance only, since Point2d drops Z: references at (0,0) and
                        // (30,40) give 50.0. If both references share one plan position this is 0,
                        // and the double division below then gives an infinite or NaN grade rather
                        // than an exception.
                        double direct = new Point2d(sP.X, sP.Y).GetDistanceTo(new Point2d(sP2.X, sP2.Y));
                        // Grade between the two picked points as rise over horizontal run. Worked
                        // example: elevations 100.00 and 102.00 at 50.0 apart give 2.00 / 50.0 =
                        // 0.04.
                        double slope = (sZ2 - sZ) / direct;

                        // An offset or ZDelta that is not a number ends the loop here instead of
                        // leaving the using block, so the points already added are committed.
                        try
                        {
                        // Declared outside the loop because the do-while condition reads it after
                        // each pass.
                        PromptPointResult pPtRes;

                        // Each pass places one point on the grade plus one offset point; the loop
                        // repeats until the point pick is not OK.
                        do
                        {
                            //Get Input
                            // Set Point Chosen
                            PromptPointOptions pPtOpts = new PromptPointOptions("");


                            // Replaces the empty text given to the constructor. The location asked
                            // for is the main point's, and it may be anywhere in plan.
                            pPtOpts.Message = "\nSelect the center point of COGO point:";

                            // Returns the picked location. Any status other than OK, such as
                            // pressing Esc, ends the loop just below.
                            pPtRes = doc.Editor.GetPoint(pPtOpts);

                            if (pPtRes.Status != PromptStatus.OK)
                            {
                                // Leaving here skips the remaining prompts; points already added
                                // in earlier passes are still committed below.
                                break;
                            }

                            // The picked X and Y place the main point. The picked Z is not used,
                            // because the elevation passed on is newZ.
                            Point3d basepoint = pPtRes.Value;

                            // The pick is measured in plan along the line from the first point
                            // toward the second, so a pick on the far side of the first point
                            // extrapolates the grade backwards.
                            double baseDist = new Vector3d(basepoint.X - sP.X, basepoint.Y - sP.Y, 0).DotProduct(new Vector3d(sP2.X - sP.X, sP2.Y - sP.Y, 0).GetNormal());
                            // Worked example: with a grade of 0.04, a pick 20.0 from the first
                            // point gets 100.00 + 20.0 * 0.04 = 100.80, rounded to two decimals.
                            double newZ = Math.Round(sZ + (baseDist * slope), 2);

                            // The current desc appears between the angle brackets as the default
                            // that an empty answer keeps.
                            PromptStringOptions pStrOptsDesc = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");

                            //Allow for Zero Chain Codes
                            pStrOptsDesc.AllowSpaces = true;


                            // With AllowSpaces true, a space becomes part of the answer and only
                            // Enter finishes it. The Offset and ZDelta prompts below do not set
                            // it, so there a space ends the entry just as Enter does.
                            PromptResult pStrResDesc = doc.Editor.GetString(pStrOptsDesc);

                            // Cancelling the description ends the loop before anything is added
                            // for this pick.
                            if (pStrResDesc.Status != PromptStatus.OK)
                            {
                                break;
                            }

                            // An empty answer keeps the previous description, so pressing Enter
                            // reuses the code shown in the prompt.
                            if (pStrResDesc.StringResult != string.Empty)
                            {
                                // desc is overwritten before the point is added. The new text both
                                // labels this point and becomes the default shown on the next
                                // pass.
                                desc = pStrResDesc.StringResult;

                                // The main point is added before any offset prompt, so cancelling
                                // a later prompt in this pass still leaves this point in the
                                // drawing with its rounded grade elevation newZ.
                                AddCOGOPt(basepoint, desc, newZ, selEntity);

                                // Queues a redraw so each point appears while the command is still
                                // prompting, before the transaction is committed.
                                db.TransactionManager.QueueForGraphicsFlush();

                                // The prompt shows the last stored offset text; for example, it
                                // reads Offset<2.5> after 2.5 was entered on an earlier pass.
                                PromptStringOptions pStrOptsOffset = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                PromptResult pStrResOffset = doc.Editor.GetString(pStrOptsOffset);
                                // Cancelling the offset leaves this pass's main point in place but
                                // adds no offset point.
                                if (pStrResOffset.Status != PromptStatus.OK)
                                    break;

                                // An empty answer reuses the last offset, which stays in effect
                                // for later passes.
                                if (pStrResOffset.StringResult != string.Empty)
                                {
                                    offset = pStrResOffset.StringResult;
                                    // The parsed offset is the signed distance handed to
                                    // PolarPoints. It is shared by both ZDelta branches under this
                                    // offset branch.
                                    double setOffset = Convert.ToDouble(offset);

                                    // On the first pass the ZDelta prompt shows "0.00"; later it
                                    // shows the last ZDelta entered.
                                    PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                    PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                    // Cancelling here also ends the loop and leaves the main point
                                    // without its offset partner.
                                    if (pStrResDeltaZ.Status != PromptStatus.OK)
                                        break;

                                    // An empty answer reuses the last ZDelta, which is parsed
                                    // again from its stored text.
                                    if (pStrResDeltaZ.StringResult != string.Empty)
                                    {
                                        // The new ZDelta replaces the stored one, so later passes
                                        // where Enter is pressed reuse this value.
                                        deltaZ = pStrResDeltaZ.StringResult;
                                        // A negative answer such as -0.15 lowers the offset point
                                        // below the grade elevation, and a positive one raises it.
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        // The direction comes from the two reference points, not
                                        // the picked point, so every offset in this command shares
                                        // one direction.
                                        double angle = GetAngle(sP, sP2);
                                        // real_rot is the value D2R returns for the angle GetAngle
                                        // gives between the two references. It depends only on sP
                                        // and sP2, so it comes out the same on every pass.
                                        double real_rot = D2R(angle);
                                        // Adding 90 degrees in radians (about 1.5708) turns the
                                        // line between the two reference points a quarter turn, so
                                        // the offset point sits square to that line; a negative
                                        // offset places it on the other side.
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        // The offset point takes the interpolated elevation plus
                                        // the entered change, e.g. 100.80 + (-0.15) = 100.65.
                                        double realZ = newZ + setDeltaZ;

                                        // With the default offset of 0.00 the second point lands
                                        // on the picked point itself.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        // The prompt shows descOne rather than desc, so the offset
                                        // point's default is its own last code.
                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        // Cancelling this last prompt ends the loop with the main
                                        // point added and the offset point not added.
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        // An empty answer keeps the remembered offset description;
                                        // in either case the offset point is added.
                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            // descOne is replaced first, so the new text labels
                                            // this offset point and is shown as the default on
                                            // later passes.
                                            descOne = pStrResDesc1.StringResult;

                                            // The offset point is placed at newPoint with realZ,
                                            // the grade elevation plus ZDelta, and the same
                                            // selEntity as the main point.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            // Flushed like the main point, so the offset point
                                            // shows before the next location prompt.
                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            // Same call as in the branch above. Both branches add
                                            // the offset point and differ only in whether descOne
                                            // was changed first.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pStrResDeltaZ.StringResult == string.Empty)
                                    {
                                        // Path: new offset, empty ZDelta. deltaZ keeps its earlier
                                        // text and is parsed again, so on the first pass realZ
                                        // equals newZ.
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        // From here this branch repeats the offset-point steps of
                                        // the branch above, using the reused ZDelta instead of a
                                        // new one.
                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        double realZ = newZ + setDeltaZ;

                                        // setOffset here is the value parsed at the top of this
                                        // offset branch, the same one the new-ZDelta path uses.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        // The offset description prompt behaves the same in each
                                        // of the four offset and ZDelta paths, with descOne as its
                                        // default.
                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            descOne = pStrResDesc1.StringResult;

                                            // For example, with newZ 100.80 and a reused ZDelta of
                                            // 0.25, this adds the offset point at 101.05.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            // The empty answer keeps descOne, so repeated Enter
                                            // presses give every offset point the same code.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                                else if (pStrResOffset.StringResult == string.Empty)
                                {
                                    // Reusing the stored text means the default "0.00" parses to
                                    // zero until the user enters an offset.
                                    double setOffset = Convert.ToDouble(offset);

                                    // Path: empty offset. The same ZDelta prompt and offset-point
                                    // steps follow as in the new-offset path, now with the reused
                                    // setOffset.
                                    PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                    PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                    if (pStrResDeltaZ.Status != PromptStatus.OK)
                                        break;

                                    if (pStrResDeltaZ.StringResult != string.Empty)
                                    {
                                        // The new ZDelta is stored even though the offset was
                                        // reused, so the two values are remembered independently
                                        // of each other.
                                        deltaZ = pStrResDeltaZ.StringResult;
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        // realZ uses the new ZDelta; for example, newZ 100.80 with
                                        // ZDelta 0.5 gives 101.30.
                                        double realZ = newZ + setDeltaZ;

                                        // setOffset is the stored offset text parsed again, so the
                                        // distance is whatever was last entered, or zero before
                                        // any offset was entered.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            descOne = pStrResDesc1.StringResult;

                                            // Adds the offset point with the fresh ZDelta, the
                                            // reused offset and the newly typed description.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pStrResDeltaZ.StringResult == string.Empty)
                                    {
                                        // Path: empty offset and empty ZDelta. Both stored texts
                                        // are reused, so pressing Enter at both prompts repeats
                                        // the last offset and rise at the new location.
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        double realZ = newZ + setDeltaZ;

                                        // With both defaults still "0.00" on a first pass, realZ
                                        // equals newZ, so this second point gets the main point's
                                        // elevation.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            descOne = pStrResDesc1.StringResult;

                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            // On a pass where Enter is pressed at every prompt,
                                            // this is the call that adds the second point.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                            }
                            else if (pStrResDesc.StringResult == string.Empty)
                            {
                                // The remembered description is used as is when the answer is
                                // empty.
                                AddCOGOPt(basepoint, desc, newZ, selEntity);

                                // Path: empty description. The main point was just added with the
                                // stored desc and is flushed here, before the offset prompt.
                                db.TransactionManager.QueueForGraphicsFlush();

                                // From this offset prompt down, the steps match the path where a
                                // new description was entered; only whether desc changed differs.
                                PromptStringOptions pStrOptsOffset = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                PromptResult pStrResOffset = doc.Editor.GetString(pStrOptsOffset);
                                if (pStrResOffset.Status != PromptStatus.OK)
                                    break;

                                if (pStrResOffset.StringResult != string.Empty)
                                {
                                    offset = pStrResOffset.StringResult;
                                    double setOffset = Convert.ToDouble(offset);

                                    PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                    PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                    if (pStrResDeltaZ.Status != PromptStatus.OK)
                                        break;

                                    if (pStrResDeltaZ.StringResult != string.Empty)
                                    {
                                        // New ZDelta under a reused description: deltaZ is stored
                                        // and parsed just as in the other description path.
                                        deltaZ = pStrResDeltaZ.StringResult;
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        double realZ = newZ + setDeltaZ;

                                        // The offset point's position depends only on the picked
                                        // point, real_rot and setOffset, not on which description
                                        // path was taken.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            // The offset point gets the new descOne, while the
                                            // main point of this pass kept the old desc.
                                            descOne = pStrResDesc1.StringResult;

                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pStrResDeltaZ.StringResult == string.Empty)
                                    {
                                        // Path: empty description, new offset, empty ZDelta. Only
                                        // the offset changes this pass.
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        double realZ = newZ + setDeltaZ;

                                        // Uses the offset just entered with the earlier ZDelta.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            // descOne is updated even though desc was not, since
                                            // the two are stored separately.
                                            descOne = pStrResDesc1.StringResult;

                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }
                                else if (pStrResOffset.StringResult == string.Empty)
                                {
                                    // Path: empty description and empty offset. The stored offset
                                    // text is parsed again here.
                                    double setOffset = Convert.ToDouble(offset);

                                    PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                    PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                    if (pStrResDeltaZ.Status != PromptStatus.OK)
                                        break;

                                    if (pStrResDeltaZ.StringResult != string.Empty)
                                    {
                                        // A new ZDelta can be entered while both the description
                                        // and the offset are reused.
                                        deltaZ = pStrResDeltaZ.StringResult;
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        double realZ = newZ + setDeltaZ;

                                        // The new ZDelta changes only realZ; the offset point's
                                        // plan position stays tied to the reused offset.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            // Adds the offset point under the new offset
                                            // description while the main point kept the old one.
                                            descOne = pStrResDesc1.StringResult;

                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                    else if (pStrResDeltaZ.StringResult == string.Empty)
                                    {
                                        // Path: description, offset and ZDelta all empty. The pass
                                        // reuses desc, offset and deltaZ, and only the offset
                                        // description prompt remains.
                                        double setDeltaZ = Convert.ToDouble(deltaZ);

                                        double angle = GetAngle(sP, sP2);
                                        double real_rot = D2R(angle);
                                        double offset_rot = real_rot + (90 * (Math.PI / 180));
                                        double realZ = newZ + setDeltaZ;

                                        // With every stored value reused, this point differs from
                                        // the one placed on the previous pass only through the new
                                        // basepoint and its newZ.
                                        Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                        PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                        //Allow for Zero Chain Codes
                                        pStrOptsDesc1.AllowSpaces = true;


                                        PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                        if (pStrResDesc1.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResDesc1.StringResult != string.Empty)
                                        {
                                            // A code typed here still becomes the default for the
                                            // offset description on later passes.
                                            descOne = pStrResDesc1.StringResult;

                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();

                                        }
                                        else if (pStrResDesc1.StringResult == string.Empty)
                                        {
                                            // When Enter is pressed at all prompts, this is the
                                            // only place the second point is added, with every
                                            // value carried over.
                                            AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }
                                }

                            }

                        } while (pPtRes.Status == PromptStatus.OK);
                        }
                        catch (System.FormatException)
                        {
                            ed.WriteMessage("\nValue is not a number.");
                        }
                    }
                }

                //Save Data
                tr.Commit();
            }
        }

        /// <summary>
        /// Registers SetOffsetCOGOPtAlignment. It follows the same prompt sequence as
        /// SetOffsetCOGOPt but takes the grade from stations and the offset direction from the
        /// alignment's local direction.
        /// </summary>
        [CommandMethod("SetOffsetCOGOPtAlignment")]
        public static void SetOffsetCOGOPtAlignment()
        {
            // As in the first command, the active document supplies the database and the editor
            // for every prompt.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Reads the same two settings as SetOffsetCOGOPt, and its result must have at least
            // two entries.
            string[] values = GetPointSettings();

            // selEntity is passed as the last argument of each AddCOGOPt call below and is not
            // read otherwise.
            string selEntity = values[0];
            // desc seeds the main point's DESC prompt and is replaced by any non-empty answer.
            string desc = values[1];
            // Both descriptions start from the same setting but are remembered separately from
            // then on.
            string descOne = values[1];

            // Offset and ZDelta start as "0.00" and keep the last non-empty answer across passes,
            // shown as the prompt default.
            string offset = "0.00";
            string deltaZ = "0.00";


            // All points from every pass are added while this one transaction is open, and it is
            // committed once when the command ends, even after an error is caught.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //Get Input
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect an alignment:");


                // This prompt sets no allowed class, so the pick itself accepts any entity.
                PromptEntityResult per = ed.GetEntity(peo);

                // Cancelling the alignment pick skips everything else and goes straight to the
                // commit, with nothing added.
                if (per.Status == PromptStatus.OK)
                {
                    // The cast expects an alignment; picking any other entity type throws here,
                    // outside the try below.
                    Alignment myAlign = (Alignment)tr.GetObject(per.ObjectId, OpenMode.ForRead);

                    // This pick and the next accept only COGO points; their stations on the
                    // alignment define the grade.
                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                    peo2.SetRejectMessage("\nObject must be a COGO point.");
                    // The reject message is set before the allowed class, as AutoCAD requires.
                    peo2.AddAllowedClass(typeof(CogoPoint), true);


                    // The first point's station is where the grade starts, and its elevation is
                    // the grade's base value.
                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        // These reference points are read for location and elevation only; both
                        // are measured as stations on the chosen alignment.
                        CogoPoint myCPoint = (CogoPoint)tr.GetObject(per2.ObjectId, OpenMode.ForRead);

                        double sX = myCPoint.Location.X;
                        double sY = myCPoint.Location.Y;
                        // The grade starts from the Elevation property, not from Location.Z.
                        double sZ = myCPoint.Elevation;

                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                        peo3.SetRejectMessage("\nObject must be a COGO point.");
                        peo3.AddAllowedClass(typeof(CogoPoint), true);


                        // The second point sets the other end of the grade. Picking the same point
                        // again gives a station difference of zero.
                        PromptEntityResult per3 = ed.GetEntity(peo3);

                        // Cancelling the second point pick also goes straight to the commit with
                        // nothing added.
                        if (per3.Status == PromptStatus.OK)
                        {
                            CogoPoint myCPoint2 = (CogoPoint)tr.GetObject(per3.ObjectId, OpenMode.ForRead);

                            double sX2 = myCPoint2.Location.X;
                            double sY2 = myCPoint2.Location.Y;
                            // This elevation minus sZ is the rise spread over the station
                            // difference.
                            double sZ2 = myCPoint2.Elevation;

                            //Get reference for slope distance
                            double sP = myAlign.GetDistAtPoint(myCPoint.Location);
                            // GetDistAtPoint gives the station of a location on the alignment, so
                            // the reference points need to lie on it.
                            double sP2 = myAlign.GetDistAtPoint(myCPoint2.Location);
                            // Stations along the alignment are signed, so the grade follows the
                            // alignment's direction rather than straight-line distance between the
                            // two points.
                            double direct = sP2 - sP;
                            // Worked example: stations 100.0 and 150.0 with elevations 50.00 and
                            // 51.00 give a grade of 1.00 / 50.0 = 0.02 per unit of station.
                            double slope = (sZ2 - sZ) / direct;
                            // Only the point-placing loop is guarded; errors while picking the
                            // alignment or reference points are not caught here.
                            try
                            {
                                // Declared outside the loop because the do-while condition reads
                                // it after each pass.
                                PromptPointResult pPtRes;

                                // Each pass places one point on the grade plus one offset point;
                                // the loop repeats until the point pick is not OK.
                                do
                                {
                                    //Get Input
                                    // Set Point Chosen
                                    PromptPointOptions pPtOpts = new PromptPointOptions("");


                                    // Replaces the empty constructor text. The point may be picked
                                    // anywhere; only its closest point on the alignment sets the
                                    // station.
                                    pPtOpts.Message = "\nSelect the center point of COGO point along the alignment:";

                                    // Any status other than OK, such as Esc, ends the loop with
                                    // all points from earlier passes kept for the commit.
                                    pPtRes = doc.Editor.GetPoint(pPtOpts);

                                    if (pPtRes.Status != PromptStatus.OK)
                                    {
                                        break;
                                    }

                                    // The main point is placed at this picked location even when
                                    // it lies off the alignment.
                                    Point3d basepoint = pPtRes.Value;

                                    // The picked point's station drives its elevation, so its
                                    // distance off the alignment does not change the result.
                                    double cP = myAlign.GetDistAtPoint(myAlign.GetClosestPointTo(basepoint, false));

                                    // This offset is signed, so a pick at a station before the
                                    // first point extrapolates the grade backwards instead of
                                    // mirroring it.
                                    double baseDist = cP - sP;
                                    // Worked example: a pick at station 120.0 gives 50.00 + 20.0 *
                                    // 0.02 = 50.40, rounded to two decimals.
                                    double newZ = Math.Round(sZ + (baseDist * slope), 2);

                                    // Worked example of backward extrapolation with the stations
                                    // above: a pick at station 90.0 gives baseDist -10.0 and 50.00
                                    // - 0.20 = 49.80. With extend false in GetClosestPointTo, a
                                    // pick past either end is measured at that end's station.
                                    PromptStringOptions pStrOptsDesc = new PromptStringOptions("\n Enter DESC<" + desc + ">: ");

                                    //Allow for Zero Chain Codes
                                    pStrOptsDesc.AllowSpaces = true;


                                    // AllowSpaces lets the description contain spaces, so only
                                    // Enter finishes it.
                                    PromptResult pStrResDesc = doc.Editor.GetString(pStrOptsDesc);
                                    // Cancelling here ends the loop before anything is added for
                                    // this pick.
                                    if (pStrResDesc.Status != PromptStatus.OK)
                                        break;

                                    // An empty answer keeps the previous description, so pressing
                                    // Enter reuses the code shown in the prompt.
                                    if (pStrResDesc.StringResult != string.Empty)
                                    {
                                        // The new text labels this point and becomes the default
                                        // shown on later passes.
                                        desc = pStrResDesc.StringResult;

                                        // The main point is added before the direction and offset
                                        // prompts, so cancelling any of them still leaves it in
                                        // the drawing.
                                        AddCOGOPt(basepoint, desc, newZ, selEntity);

                                        // Queues a redraw so each point appears while the command
                                        // is still prompting, before the transaction is committed.
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        // A point 0.1 further along the alignment sets the local
                                        // direction at the picked station, so on curves the offset
                                        // follows the alignment's direction at that station rather
                                        // than the chord between the two reference points.
                                        double newP = Math.Min(cP + 0.1, myAlign.GetDistanceAtParameter(myAlign.EndParam));
                                        // Near the end of the alignment the step stops at its
                                        // length. The direction runs between the alignment points
                                        // 0.1 apart that end there, also for a pick off the
                                        // alignment or at its very end.
                                        Point3d myNewpoint = myAlign.GetPointAtDist(newP);

                                        // GetAngle runs from the point 0.1 behind to the point
                                        // ahead, so the direction follows increasing stations at
                                        // the pick.
                                        double angle = GetAngle(myAlign.GetPointAtDist(newP - 0.1), myNewpoint);

                                        // Computed before the offset prompt, because it depends on
                                        // this pass's station; all four offset and ZDelta branches
                                        // below share it.
                                        double real_rot = D2R(angle);

                                        // Shows the last stored offset text as the default, "0.00"
                                        // on the first pass.
                                        PromptStringOptions pStrOptsOffset = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                        PromptResult pStrResOffset = doc.Editor.GetString(pStrOptsOffset);
                                        // Cancelling the offset leaves the main point but adds no
                                        // offset point for this pick.
                                        if (pStrResOffset.Status != PromptStatus.OK)
                                            break;

                                        // An empty answer reuses the last offset, which stays in
                                        // effect for later passes.
                                        if (pStrResOffset.StringResult != string.Empty)
                                        {
                                            offset = pStrResOffset.StringResult;
                                            // Parsed with the current culture's number format; the
                                            // result is the signed distance passed to PolarPoints.
                                            double setOffset = Convert.ToDouble(offset);

                                            // The ZDelta prompt shows the last stored text as its
                                            // default.
                                            PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                            PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                            // Cancelling here also ends the loop with the main
                                            // point kept and no offset point.
                                            if (pStrResDeltaZ.Status != PromptStatus.OK)
                                                break;

                                            // An empty answer reuses the last ZDelta, which is
                                            // parsed again from its stored text.
                                            if (pStrResDeltaZ.StringResult != string.Empty)
                                            {
                                                // The new ZDelta replaces the stored one for later
                                                // passes where Enter is pressed.
                                                deltaZ = pStrResDeltaZ.StringResult;
                                                // A negative value such as -0.30 lowers the offset
                                                // point below the station's elevation.
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                // Adding 90 degrees in radians (about 1.5708) turns
                                                // the direction a quarter turn, so the offset point
                                                // lies square to the alignment at the picked
                                                // station.
                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                // The offset point takes the station's elevation
                                                // plus the entered change, e.g. 50.40 + 0.25 =
                                                // 50.65.
                                                double realZ = newZ + setDeltaZ;

                                                // With the default offset of 0.00 the second point
                                                // lands on the picked point itself.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                // The offset description defaults to descOne, which
                                                // is kept apart from desc.
                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                // Cancelling this last prompt ends the loop after
                                                // the main point but before the offset point.
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                // An empty answer keeps the remembered offset
                                                // description; in either case the offset point is
                                                // added.
                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    // descOne is replaced first, so the new code labels
                                                    // this offset point and becomes its later default.
                                                    descOne = pStrResDesc1.StringResult;

                                                    // The offset point gets realZ and the same selEntity
                                                    // as the main point.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    // Both branches add the offset point; they differ
                                                    // only in whether descOne changed.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (pStrResDeltaZ.StringResult == string.Empty)
                                            {
                                                // Path: new offset, empty ZDelta. The stored deltaZ
                                                // text is parsed again, so on the first pass realZ
                                                // equals newZ.
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                // setOffset comes from the offset parsed at the top
                                                // of this branch, shared with the new-ZDelta path.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                // The offset description prompt works the same in
                                                // all four offset and ZDelta paths.
                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    // For example, with newZ 49.80 and a reused ZDelta
                                                    // of 0.25, this adds the offset point at 50.05.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (pStrResOffset.StringResult == string.Empty)
                                        {
                                            // Reusing the stored text means the default "0.00"
                                            // parses to zero until the user enters an offset.
                                            double setOffset = Convert.ToDouble(offset);

                                            // Path: empty offset. The same ZDelta prompt and
                                            // offset-point steps follow, now with the reused
                                            // offset.
                                            PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                            PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                            if (pStrResDeltaZ.Status != PromptStatus.OK)
                                                break;

                                            if (pStrResDeltaZ.StringResult != string.Empty)
                                            {
                                                // A new ZDelta is stored even though the offset was
                                                // reused, so each value is remembered on its own.
                                                deltaZ = pStrResDeltaZ.StringResult;
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                // The point's plan position uses this pass's
                                                // real_rot, so on a curved alignment it turns with
                                                // the alignment from one pass to the next.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    // Keeps descOne and adds the offset point with the
                                                    // reused offset and the new ZDelta.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (pStrResDeltaZ.StringResult == string.Empty)
                                            {
                                                // Path: empty offset and empty ZDelta. Both stored
                                                // values apply to this pick's station.
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                // On a first pass with both defaults, realZ equals
                                                // newZ, so the second point gets the main point's
                                                // elevation.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    // Adds the offset point with the last offset and
                                                    // rise but a newly typed code.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    else if (pStrResDesc.StringResult == string.Empty)
                                    {
                                        // The remembered description is used as is when the answer
                                        // is empty.
                                        AddCOGOPt(basepoint, desc, newZ, selEntity);

                                        // Path: empty description. The main point goes in with the
                                        // stored desc and is flushed before the offset prompts.
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        // Same local direction as in the other branch: a point 0.1
                                        // further along the alignment defines the line the offset
                                        // turns from.
                                        double newP = Math.Min(cP + 0.1, myAlign.GetDistanceAtParameter(myAlign.EndParam));
                                        // newP is capped at the alignment's length, so this lookup
                                        // stays within its stations.
                                        Point3d myNewpoint = myAlign.GetPointAtDist(newP);

                                        // The same local direction as in the other description
                                        // branch, taken from this pass's station.
                                        double angle = GetAngle(myAlign.GetPointAtDist(newP - 0.1), myNewpoint);

                                        // Must be computed again in this branch because the one in
                                        // the other branch is out of scope here.
                                        double real_rot = D2R(angle);

                                        // From here the offset and ZDelta steps match the branch
                                        // where a new description was entered.
                                        PromptStringOptions pStrOptsOffset = new PromptStringOptions("\nOffset<" + offset + ">: ");
                                        PromptResult pStrResOffset = doc.Editor.GetString(pStrOptsOffset);
                                        if (pStrResOffset.Status != PromptStatus.OK)
                                            break;

                                        if (pStrResOffset.StringResult != string.Empty)
                                        {
                                            // The new offset is stored before parsing, as in the
                                            // other description path.
                                            offset = pStrResOffset.StringResult;
                                            double setOffset = Convert.ToDouble(offset);

                                            PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                            PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                            if (pStrResDeltaZ.Status != PromptStatus.OK)
                                                break;

                                            if (pStrResDeltaZ.StringResult != string.Empty)
                                            {
                                                // New ZDelta under a reused description, stored and
                                                // parsed the same way.
                                                deltaZ = pStrResDeltaZ.StringResult;
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    // The offset point takes the new descOne while the
                                                    // main point kept the old desc.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (pStrResDeltaZ.StringResult == string.Empty)
                                            {
                                                // Path: empty description, new offset, empty ZDelta.
                                                // Only the offset changes on this pass.
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                // Uses the offset just entered with the earlier
                                                // ZDelta.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (pStrResOffset.StringResult == string.Empty)
                                        {
                                            // Path: empty description and empty offset. The stored
                                            // offset text is parsed again.
                                            double setOffset = Convert.ToDouble(offset);

                                            PromptStringOptions pStrOptsDeltaZ = new PromptStringOptions("\nZDelta<" + deltaZ + ">: ");
                                            PromptResult pStrResDeltaZ = doc.Editor.GetString(pStrOptsDeltaZ);
                                            if (pStrResDeltaZ.Status != PromptStatus.OK)
                                                break;

                                            if (pStrResDeltaZ.StringResult != string.Empty)
                                            {
                                                // A new ZDelta can be entered while the description
                                                // and offset are reused.
                                                deltaZ = pStrResDeltaZ.StringResult;
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                // Only realZ reflects the new ZDelta; the plan
                                                // position uses the reused offset.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (pStrResDeltaZ.StringResult == string.Empty)
                                            {
                                                // Path: description, offset and ZDelta all empty.
                                                // Only the offset description prompt remains before
                                                // the second point is added.
                                                double setDeltaZ = Convert.ToDouble(deltaZ);

                                                double offset_rot = real_rot + (90 * (Math.PI / 180));
                                                double realZ = newZ + setDeltaZ;

                                                // With every value reused, the offset point differs
                                                // from the last one only through the new basepoint,
                                                // its station elevation and the local direction
                                                // there.
                                                Point3d newPoint = PolarPoints(basepoint, offset_rot, setOffset);

                                                PromptStringOptions pStrOptsDesc1 = new PromptStringOptions("\n Enter DESC<" + descOne + ">: ");

                                                //Allow for Zero Chain Codes
                                                pStrOptsDesc1.AllowSpaces = true;


                                                PromptResult pStrResDesc1 = doc.Editor.GetString(pStrOptsDesc1);
                                                if (pStrResDesc1.Status != PromptStatus.OK)
                                                    break;

                                                if (pStrResDesc1.StringResult != string.Empty)
                                                {
                                                    descOne = pStrResDesc1.StringResult;

                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();

                                                }
                                                else if (pStrResDesc1.StringResult == string.Empty)
                                                {
                                                    // When Enter is pressed at every prompt, this call
                                                    // adds the second point with all values carried
                                                    // over.
                                                    AddCOGOPt(newPoint, descOne, realZ, selEntity);

                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }

                                } while (pPtRes.Status == PromptStatus.OK);
                            }

                            catch (System.Exception ex)
                            {
                                // Convert.ToString of an exception gives its ToString text: type,
                                // message and stack trace, with no leading newline. Any exception
                                // from the loop ends up here, not only a bad number, and the
                                // commit below still keeps the points added before it.
                                ed.WriteMessage(Convert.ToString(ex));
                            }

                        }
                    }
                }

                //Save Data
                tr.Commit();
            }
        }
    }
}
