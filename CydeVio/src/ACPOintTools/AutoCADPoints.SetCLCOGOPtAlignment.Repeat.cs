/*
 * Adds a Civil 3D command that hands COGO points to AddCOGOPt at elevations interpolated along an
 * alignment from two surveyed COGO points. After the user picks the alignment and the two points,
 * their stations give a constant slope anchored at the lower station. Each later pick is snapped
 * to the alignment, stationed and given the elevation on that slope. A centreline point goes at
 * the snap, and a second point can go at the picked spot, set from the centreline elevation by a
 * percent grade over distance or by a fixed delta. Typed replies persist as defaults across picks,
 * and all work runs in one transaction committed at the end.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using Autodesk.Civil.DatabaseServices;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Picks an alignment and two COGO points on it, then loops over picked points. Each pick
        /// places one point on the alignment at the interpolated elevation. In g or d mode it also
        /// places a second point at the picked spot, offset from that elevation. Replies left empty
        /// reuse the previous answer for the rest of the command.
        /// </summary>
        [CommandMethod("SetCLCOGOPtAlignment")]
        public static void SetCLCOGOPtAlignment()
        {
            // The command acts on whichever drawing is active when it starts. Its database and
            // editor are fetched here once, and every prompt, transaction and graphics flush below
            // goes through these two references.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Editor editor = doc.Editor;

            //Default Values
            string[] PntSettingsFile = GetPointSettings();
            // Passed unchanged as the last argument to every AddCOGOPt call. No prompt alters it.
            string strCOGOPointDescription = PntSettingsFile[0];
            // GetPointSettings must return at least three entries, because indexes 0, 1 and 2 are
            // read here before the transaction opens. A shorter array throws
            // IndexOutOfRangeException, and no handler in this method catches it.
            string strDescription1 = PntSettingsFile[1];
            // Starts from the same settings entry as strDescription1, but the two are kept apart.
            // A description typed for the centreline point does not become the default for the
            // pick point, and the reverse holds too.
            string strDescription2 = PntSettingsFile[1];
            // Delta mode is the default until the user types another choice.
            string Grade = "d";
            // Kept as text so the grade prompt can show it as its default. It is parsed only when
            // a second point is calculated.
            string Grade1 = PntSettingsFile[2];
            // With this starting value, accepting the default offset on the first pick puts the
            // pick point at the centreline elevation.
            string deltaZ = "0.00";

            // One transaction spans the whole interactive session. The alignment and both COGO
            // points are opened through it once and stay in use for every pick in the loop until
            // the commit at the end.
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                // The only handler below catches FormatException. Any other exception leaves the
                // using block without reaching Commit, and disposing a transaction that was never
                // committed aborts it.
                try
                {
                // No entity type filter is set on this prompt. The cast to Alignment after a
                // successful pick assumes the picked entity is an alignment; any other entity
                // raises InvalidCastException, which the FormatException handler does not catch.
                PromptEntityOptions alignmentselect = new PromptEntityOptions("\nSelect an alignment: ");
                // The ObjectId of this result is read only when the status is OK, so a cancelled
                // selection never reaches the cast.
                PromptEntityResult alignmentobj = editor.GetEntity(alignmentselect);

                // Cancelling this or either COGO point selection skips straight to the commit with
                // nothing placed.
                if (alignmentobj.Status == PromptStatus.OK)
                {
                    // Opened for read only; the alignment is used for station lookups and
                    // snapping.
                    Alignment alignment = (Alignment)tr.GetObject(alignmentobj.ObjectId, OpenMode.ForRead);
                    //** Grab the first COGO point and find distance from start of alignment

                    PromptEntityOptions firstpnt = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                    // Like the alignment prompt, this one has no type filter, so the CogoPoint
                    // cast below assumes the right kind of entity was picked.
                    PromptEntityResult firstpntgrab = editor.GetEntity(firstpnt);
                    if (firstpntgrab.Status == PromptStatus.OK)
                    {
                        // Only the location's X and Y and the Elevation are read, and they are
                        // copied into locals at once. Every later pick reuses these numbers rather
                        // than reading the point again.
                        CogoPoint cogopoint = (CogoPoint)tr.GetObject(firstpntgrab.ObjectId, OpenMode.ForRead);
                        double firstpntX = cogopoint.Location.X;
                        double firstpntY = cogopoint.Location.Y;
                        // The elevation is read from the COGO point's Elevation property, separate
                        // from the plan coordinates used for the station lookup.
                        double firstpntZ = cogopoint.Elevation;

                        //** Grab the second COGO point and find distance from start of alignment 

                        PromptEntityOptions secondpnt = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                        // Worded the same as the first prompt. The order of the two picks does not
                        // change the slope or the elevations, because the stations are compared
                        // below and the lower one becomes the anchor.
                        PromptEntityResult secondpntgrab = editor.GetEntity(secondpnt);
                        if (secondpntgrab.Status == PromptStatus.OK)
                        {
                            CogoPoint cogopoint2 = (CogoPoint)tr.GetObject(secondpntgrab.ObjectId, OpenMode.ForRead);
                            double secondpntX = cogopoint2.Location.X;
                            double secondpntY = cogopoint2.Location.Y;
                            double secondpntZ = cogopoint2.Elevation;


                            //** Determine if first or second cogo point is first on alignmnet.



                            double firststation = alignment.GetDistAtPoint(new Point3d(firstpntX, firstpntY, 0));
                            // Both lookups pass Z as 0, so the station depends only on plan
                            // position and a point's elevation cannot move it. Example: a point at
                            // X 1000, Y 2000 with elevation 54.00 is looked up as (1000, 2000, 0).
                            double secondstation = alignment.GetDistAtPoint(new Point3d(secondpntX, secondpntY, 0));

                            // The two stations are compared so that interpolation always starts
                            // from the point with the lower station, and each branch anchors the
                            // slope there. If both stations are equal, neither branch matches.
                            // That happens when both survey points sit at the same place along the
                            // alignment, or the same point is picked twice. No points are placed,
                            // the command goes on to the commit, and the slope is never divided by
                            // a zero distance.
                            if (secondstation > firststation)
                            {
                                // Positive in this branch because of the enclosing test. A falling
                                // profile shows up as a negative slope, not a negative distance:
                                // stations 100.00 and 300.00 with elevations 54.00 then 50.00 give
                                // 200.00 and (50.00 - 54.00) / 200.00 = -0.02.
                                double alignmentDistance = secondstation - firststation;
                                // This is rise over run between the two survey points, kept as a
                                // ratio rather than a percent. Example: first point at station
                                // 100.00 with elevation 50.00, second at station 300.00 with
                                // elevation 54.00, gives (54.00 - 50.00) / 200.00 = 0.02.
                                double percentchange = (secondpntZ - firstpntZ) / alignmentDistance;
                                // ** Pick a point
                                PromptPointResult promptPoints;
                                // Repeats until the point prompt returns anything other than OK,
                                // so Esc or an empty Enter ends the picking. Descriptions, mode,
                                // grade and offset typed on one pick carry over as defaults to the
                                // next.
                                do
                                {
                                    // Each pass asks, in order, for the pick point, the centreline
                                    // description, the mode, then the grade or delta and the
                                    // pick-point description. The last two prompts are skipped
                                    // only when the mode is neither g nor d.
                                    PromptPointOptions pickAPoint = new PromptPointOptions("\nPick a pick point: ");
                                    // Assigned to the variable declared before the loop, so the
                                    // while condition can test the result of this very prompt once
                                    // the body has run.
                                    promptPoints = editor.GetPoint(pickAPoint);
                                    // On the exit pass the whole body is skipped, so no
                                    // description, mode or value prompt follows a cancelled or
                                    // empty point prompt.
                                    if (promptPoints.Status == PromptStatus.OK)
                                    {
                                        // The picked X and Y are kept for the second point. The
                                        // snap point supplies the position of the centreline
                                        // point.
                                        double promptpointsX = promptPoints.Value.X;
                                        double promptpointsY = promptPoints.Value.Y;

                                        // **  Determine if pick point is perpendicular to alignment, if not snap to it


                                        Point3d alignmentSnapPoint = alignment.GetClosestPointTo(promptPoints.Value, false);
                                        // GetClosestPointTo is called with extension off, so a
                                        // pick beyond either end of the alignment snaps to that
                                        // end rather than to a projection past it.
                                        double alignmentSnapPointX = alignmentSnapPoint.X;
                                        // The snap's station drives the elevation. Example of
                                        // extension past the survey points: with the first point
                                        // at station 100.00, elevation 50.00 and slope 0.02, a
                                        // snap at station 350.00 gives 50.00 + 250.00 * 0.02 =
                                        // 55.00.
                                        double alignmentSnapPointY = alignmentSnapPoint.Y;
                                        // Flattened the same way as the survey points, so this
                                        // station is measured on the same basis as firststation
                                        // and secondstation and the three can be subtracted.
                                        double alignmentSnapPoint2d = alignment.GetDistAtPoint(new Point3d(alignmentSnapPoint.X, alignmentSnapPoint.Y, 0));
                                        // Signed distance from the first survey point along the
                                        // alignment. It is negative when the snap falls before
                                        // that point.
                                        double distAlongAlignment = alignmentSnapPoint2d - firststation;
                                        // Linear interpolation from the lower-station survey
                                        // point, rounded to two decimals. With the numbers above,
                                        // a pick that snaps to station 250.00 gives 50.00 + 150.00
                                        // * 0.02 = 53.00. A snap before the first station gives a
                                        // negative distance, and a snap past the second gives one
                                        // longer than the span. Either way the same line is
                                        // extended past the survey points, not clamped to their
                                        // elevations.
                                        double PointDistanceFromAlignment = Math.Round((firstpntZ + distAlongAlignment * percentchange), 2);


                                        // Set point description
                                        PromptStringOptions descOptions = new PromptStringOptions("\n Enter DESC<" + strDescription1 + ">: ");
                                        // Lets a description contain spaces. Without it, the space
                                        // bar ends the input the same way Enter does.
                                        descOptions.AllowSpaces = true;
                                        // doc.Editor is the same property the editor local was
                                        // read from, and both names are used for prompts in this
                                        // method.
                                        PromptResult promptResult = doc.Editor.GetString(descOptions);

                                        // An empty reply keeps the current description. A typed
                                        // reply replaces it and becomes the default offered on
                                        // every later pick, since strDescription1 lives outside
                                        // the loop. Every combination of typed and empty replies
                                        // below has its own copy of the elevation calculation and
                                        // the AddCOGOPt call, sixteen in this direction. Any
                                        // change to a formula or to the point arguments has to be
                                        // repeated in each copy and in the mirrored direction.
                                        if (promptResult.StringResult != string.Empty)
                                        {
                                            // Path: centreline description typed. It is stored
                                            // before the point is placed, so this pick's point and
                                            // the default shown on the next pick both use the new
                                            // text.
                                            strDescription1 = promptResult.StringResult;
                                            // Built from the snap point's X and Y with the
                                            // interpolated elevation as Z, so the point sits on
                                            // the alignment at the graded elevation.
                                            AddCOGOPt(new Point3d(alignmentSnapPointX, alignmentSnapPointY, PointDistanceFromAlignment), strDescription1, PointDistanceFromAlignment, strCOGOPointDescription);
                                            // Queued so the centreline point is redrawn while the
                                            // transaction stays open and the next prompts are
                                            // showing.
                                            database.TransactionManager.QueueForGraphicsFlush();
                                            //Grade options
                                            PromptStringOptions gOptions = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + Grade + ">: ");
                                            // Asked only after the centreline point has been
                                            // handed to AddCOGOPt, so the reply here shapes only
                                            // the second point of this pick and the mode default
                                            // for later picks.
                                            PromptResult promptResult1 = editor.GetString(gOptions);

                                            // An empty reply reuses the last mode, which starts as
                                            // "d". Any other reply is stored as the new default
                                            // before it is checked. A reply that is neither g nor
                                            // d in either case places no second point and is still
                                            // offered again on the next pick.
                                            if (promptResult1.StringResult != string.Empty)
                                            {
                                                Grade = promptResult1.StringResult;
                                                // Upper-casing makes the mode check accept g, G, d
                                                // and D alike.
                                                string gradepick = Grade.ToUpper();
                                                // Path: description typed, mode typed as g. The
                                                // grade is added to the centreline elevation, so its
                                                // sign sets the direction: a grade of -3 over a
                                                // distance of 10.00 from 60.00 gives 60.00 + 10.00 *
                                                // -0.03 = 59.70.
                                                if (gradepick == "G")
                                                {
                                                    // An empty reply reuses Grade1, which starts from
                                                    // the third settings entry. That entry must parse as
                                                    // a number whenever grade mode is used without
                                                    // typing a value.
                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult2 = editor.GetString(gOptions1);

                                                    // Path: description typed, g typed, grade typed.
                                                    // Grade1 is shared by every grade path, so the value
                                                    // typed here becomes the grade default wherever the
                                                    // next pick leads.
                                                    if (promptResult2.StringResult != string.Empty)
                                                    {

                                                        // Stored before parsing so the typed grade becomes
                                                        // the default for later picks.
                                                        Grade1 = promptResult2.StringResult;
                                                        // Percent to ratio: a typed 2.5 becomes 0.025. The
                                                        // decimal separator is read with the current
                                                        // culture, so the number must be typed the way the
                                                        // system setting expects.
                                                        double gradeforz = Convert.ToDouble(Grade1) * 0.01;
                                                        // The run is the plan distance between the picked
                                                        // point and the snap point. It is never negative, so
                                                        // the sign of the grade alone decides whether the
                                                        // pick point ends up above or below the centreline
                                                        // elevation.
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // The grade is entered in percent. Example:
                                                        // centreline elevation 53.00, distance 5.00 and
                                                        // grade 2 give 53.00 + 5.00 * 0.02 = 53.10, rounded
                                                        // to two decimals.
                                                        double pointzwgrade = Math.Round(PointDistanceFromAlignment + Zdistance * gradeforz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        // Asked only after the pick point's elevation is
                                                        // worked out, so a grade that fails to parse ends
                                                        // the command before this description is requested.
                                                        PromptResult promptResult3 = doc.Editor.GetString(descOptions1);

                                                        // strDescription2 is shared by both modes, so text
                                                        // typed here is the default at the next pick-point
                                                        // prompt whether that pick uses grade or delta.
                                                        if (promptResult3.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult3.StringResult;
                                                            // Placed at the picked X and Y rather than the snap
                                                            // point, so the second point sits where the user
                                                            // clicked, at the graded elevation.
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);

                                                        }
                                                        else if (promptResult3.StringResult == string.Empty)
                                                        {
                                                            // An empty reply places the point with the kept
                                                            // strDescription2.
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);
                                                        }
                                                    }
                                                    else if (promptResult2.StringResult == string.Empty)
                                                    {
                                                        // Same calculation as the typed-grade case, using
                                                        // the kept Grade1.
                                                        double gradeforzz = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description typed, g typed, grade left
                                                        // empty. Example with a kept grade of 1.5,
                                                        // centreline 45.00 and distance 12.00: 45.00 + 12.00
                                                        // * 0.015 = 45.18.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // Math.Round with two digits and no MidpointRounding
                                                        // argument rounds an exact midpoint to the even
                                                        // neighbour.
                                                        double pointzwgradee = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult4 = doc.Editor.GetString(descOptions1);
                                                        // Both replies lead to the same point and elevation;
                                                        // they differ only in whether strDescription2 is
                                                        // replaced first.
                                                        if (promptResult4.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult4.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);

                                                        }

                                                        else if (promptResult4.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);
                                                        }
                                                    }

                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // An empty reply reuses the kept deltaZ, shown in
                                                    // the prompt exactly as last typed.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    // The reply may be negative. A leading minus sign is
                                                    // what puts the pick point below the centreline
                                                    // elevation in this mode, since the offset is added
                                                    // as typed.
                                                    PromptResult promptResult5 = editor.GetString(dOptions);

                                                    // Path: description typed, d typed, delta typed.
                                                    // Example: centreline 48.20 and a typed 0.30 give
                                                    // 48.50, and "0.30" is kept as the default text for
                                                    // the next delta prompt.
                                                    if (promptResult5.StringResult != string.Empty)
                                                    {

                                                        // Kept as text so the next prompt can show exactly
                                                        // what was typed.
                                                        deltaZ = promptResult5.StringResult;
                                                        // Parsed with the current culture, like the grade.
                                                        // Text that is not a number throws FormatException
                                                        // after the centreline point has already been passed
                                                        // to AddCOGOPt.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // Delta mode adds the entered offset to the
                                                        // centreline elevation whatever the distance from
                                                        // the centreline, and the sum is not rounded.
                                                        // Example: 53.00 with an offset of -0.15 gives
                                                        // 52.85.
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult6 = doc.Editor.GetString(descOptions1);

                                                        // Either description reply gives the same elevation,
                                                        // and both are followed by a queued flush so the
                                                        // pick point shows before the next point prompt.
                                                        if (promptResult6.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult6.StringResult;
                                                            // Placed at the picked X and Y, with the delta
                                                            // elevation as both the Z of the position and the
                                                            // third argument, the same arrangement as grade
                                                            // mode.
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            // Queued so the pick point shows before the next
                                                            // point prompt.
                                                            database.TransactionManager.QueueForGraphicsFlush();


                                                        }

                                                        else if (promptResult6.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (promptResult5.StringResult == string.Empty)
                                                    {
                                                        // Same offset calculation as the typed-offset case,
                                                        // using the kept deltaZ.
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        // Path: description typed, d typed, delta left
                                                        // empty. The kept deltaZ is parsed again on every
                                                        // pick; a kept -0.50 with centreline 60.00 gives
                                                        // 59.50.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointztdelta = PointDistanceFromAlignment + deltazz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult7 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult7.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult7.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointztdelta), strDescription2, pointztdelta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (promptResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointztdelta), strDescription2, pointztdelta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }




                                                }
                                            }

                                            else if (promptResult1.StringResult == string.Empty)
                                            {


                                                // An empty mode reply applies the previously chosen
                                                // mode again and leaves Grade unchanged.
                                                string gradepick = Grade.ToUpper();

                                                // Path: description typed, mode left empty, kept
                                                // mode g. On the first pick the kept mode is "d", so
                                                // this branch is reached only after g or G was typed
                                                // on an earlier pick.
                                                if (gradepick == "G")
                                                {

                                                    // The default shown is Grade1 as left by the last
                                                    // pick that typed a grade, or the settings entry if
                                                    // none has.
                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult8 = editor.GetString(gOptions1);

                                                    // Path: description typed, mode kept as g, grade
                                                    // typed. Example: centreline 50.50, distance 3.00
                                                    // and a typed 4 give 50.50 + 3.00 * 0.04 = 50.62.
                                                    if (promptResult8.StringResult != string.Empty)
                                                    {
                                                        // A typed grade replaces the kept one even though
                                                        // the mode itself was left at its default.
                                                        Grade1 = promptResult8.StringResult;
                                                        double gradeforzzzf = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzssgz = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzzzf, 2);
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult9 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult9.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult9.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzssgz), strDescription2, pointzssgz, strCOGOPointDescription);

                                                        }
                                                        else if (promptResult9.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzssgz), strDescription2, pointzssgz, strCOGOPointDescription);
                                                        }
                                                    }







                                                    else if (promptResult8.StringResult == string.Empty)
                                                    {
                                                        // Neither mode nor grade was typed, so both come
                                                        // from the values kept from earlier picks or the
                                                        // settings.
                                                        double gradeforzzzz = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description typed, mode kept as g, grade
                                                        // kept. Example with a kept grade of 0.5, centreline
                                                        // 40.00 and distance 8.00: 40.00 + 8.00 * 0.005 =
                                                        // 40.04.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzswgzz = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzzzz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult10 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult10.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult10.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzswgzz), strDescription2, pointzswgzz, strCOGOPointDescription);

                                                        }

                                                        else if (promptResult10.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzswgzz), strDescription2, pointzswgzz, strCOGOPointDescription);
                                                        }
                                                    }


                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description typed, mode kept as d. This is
                                                    // where an empty mode reply leads on the first pick,
                                                    // since Grade starts as "d".
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult11 = editor.GetString(dOptions);

                                                    // Path: description typed, mode kept as d, delta
                                                    // typed. Example: centreline 51.00 and a typed 1.25
                                                    // give 52.25.
                                                    if (promptResult11.StringResult != string.Empty)
                                                    {
                                                        // A typed offset replaces the kept one while the
                                                        // mode stays at its default.
                                                        deltaZ = promptResult11.StringResult;
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdzdz = PointDistanceFromAlignment + deltaz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult12 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult12.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult12.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdzdz), strDescription2, pointdzdz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult12.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdzdz), strDescription2, pointdzdz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                    else if (promptResult11.StringResult == string.Empty)
                                                    {
                                                        // Neither mode nor offset was typed. The pick point
                                                        // uses the kept deltaZ, which is "0.00" until the
                                                        // user enters another value.
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // Path: description typed, mode and delta both kept.
                                                        // On a first pick where only the description is
                                                        // typed, this is the branch taken and the parsed
                                                        // offset is 0.
                                                        double pointdssdz = PointDistanceFromAlignment + deltazz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult13 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult13.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult13.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdssdz), strDescription2, pointdssdz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult13.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdssdz), strDescription2, pointdssdz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                }

                                            }



                                        }
                                        else if (promptResult.StringResult == string.Empty)
                                        {
                                            // An empty description places the centreline point
                                            // with the kept strDescription1. The rest of this path
                                            // follows the typed-description path above.
                                            AddCOGOPt(new Point3d(alignmentSnapPointX, alignmentSnapPointY, PointDistanceFromAlignment), strDescription1, PointDistanceFromAlignment, strCOGOPointDescription);
                                            database.TransactionManager.QueueForGraphicsFlush();
                                            //Grade options
                                            PromptStringOptions gOptions = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + Grade + ">: ");
                                            // From here on this path matches the typed-description
                                            // path, except that strDescription1 was not changed,
                                            // so the next pick offers the same centreline default
                                            // again.
                                            PromptResult promptResult14 = editor.GetString(gOptions);

                                            if (promptResult14.StringResult != string.Empty)
                                            {
                                                // Stored as the new default before the check, the
                                                // same as when the description was typed.
                                                Grade = promptResult14.StringResult;
                                                string gradepick = Grade.ToUpper();
                                                // Path: description kept, mode typed as g. Example:
                                                // centreline 52.00, distance 6.00 and grade -2.5
                                                // give 52.00 + 6.00 * -0.025 = 51.85.
                                                if (gradepick == "G")
                                                {
                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult15 = editor.GetString(gOptions1);

                                                    // Path: description kept, g typed, grade typed.
                                                    if (promptResult15.StringResult != string.Empty)
                                                    {

                                                        // If parsing throws, the command ends and this
                                                        // stored text is never offered again, because Grade1
                                                        // is local to this call and each run starts from the
                                                        // settings entry.
                                                        Grade1 = promptResult15.StringResult;
                                                        // Parsed with the current culture. Non-numeric text
                                                        // throws FormatException after the centreline point
                                                        // for this pick has been passed to AddCOGOPt.
                                                        double gradeforz = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgrade = Math.Round(PointDistanceFromAlignment + Zdistance * gradeforz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult16 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult16.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult16.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);

                                                        }
                                                        else if (promptResult16.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);
                                                        }
                                                    }








                                                    else if (promptResult15.StringResult == string.Empty)
                                                    {
                                                        // Falls back to the kept Grade1 from earlier picks
                                                        // or from the settings entry.
                                                        double gradeforzz = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description kept, g typed, grade kept.
                                                        // Example: a kept grade of 10, centreline 55.10 and
                                                        // distance 2.00 give 55.10 + 2.00 * 0.10 = 55.30.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgradee = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult17 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult17.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult17.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);

                                                        }

                                                        else if (promptResult17.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);
                                                        }
                                                    }

                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description kept, mode typed as d. The delta
                                                    // default shown is whatever deltaZ was left at by
                                                    // the last pick that typed one.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult18 = editor.GetString(dOptions);

                                                    // Path: description kept, d typed, delta typed.
                                                    // Example: centreline 47.30 and a typed -0.10 give
                                                    // 47.20.
                                                    if (promptResult18.StringResult != string.Empty)
                                                    {

                                                        deltaZ = promptResult18.StringResult;
                                                        // Parsed with the current culture. Non-numeric text
                                                        // throws FormatException.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult19 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult19.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult19.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();


                                                        }

                                                        else if (promptResult19.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (promptResult18.StringResult == string.Empty)
                                                    {
                                                        // Falls back to the kept deltaZ.
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        // Path: description kept, d typed, delta kept.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdtdta = PointDistanceFromAlignment + deltazz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult20 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult20.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult20.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdtdta), strDescription2, pointdtdta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (promptResult20.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdtdta), strDescription2, pointdtdta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }




                                                }
                                            }

                                            else if (promptResult14.StringResult == string.Empty)
                                            {


                                                // The previous mode applies again. If that mode was
                                                // neither g nor d, no second point is placed.
                                                string gradepick = Grade.ToUpper();

                                                // Path: description kept, mode kept as g.
                                                if (gradepick == "G")
                                                {

                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult21 = editor.GetString(gOptions1);

                                                    // Path: description kept, mode kept as g, grade
                                                    // typed. Example: centreline 48.20, distance 7.50
                                                    // and grade 2 give 48.20 + 7.50 * 0.02 = 48.35.
                                                    if (promptResult21.StringResult != string.Empty)
                                                    {
                                                        Grade1 = promptResult21.StringResult;
                                                        // Same grade formula as every other copy: centreline
                                                        // elevation plus plan distance times grade, rounded to
                                                        // two decimals.
                                                        double gradeforzzzzz = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgzsxrgz = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzzzzz, 2);
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult22 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult22.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult22.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgzsxrgz), strDescription2, pointzwgzsxrgz, strCOGOPointDescription);

                                                        }
                                                        else if (promptResult22.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgzsxrgz), strDescription2, pointzwgzsxrgz, strCOGOPointDescription);
                                                        }
                                                    }







                                                    else if (promptResult21.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the grade come from earlier
                                                        // replies or the settings entry.
                                                        double gradeforzzzzz = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description, mode and grade all kept. Once g
                                                        // and a grade have been typed on an earlier pick,
                                                        // empty replies at every prompt lead here, so
                                                        // repeated picks need only the point and Enter at
                                                        // each prompt.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgzxgzxgzx = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzzzzz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult23 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult23.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult23.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgzxgzxgzx), strDescription2, pointzwgzxgzxgzx, strCOGOPointDescription);

                                                        }

                                                        else if (promptResult23.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgzxgzxgzx), strDescription2, pointzwgzxgzxgzx, strCOGOPointDescription);
                                                        }
                                                    }


                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description kept, mode kept as d. On the
                                                    // first pick, empty replies at the description and
                                                    // mode prompts lead here.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult24 = editor.GetString(dOptions);

                                                    // Path: description kept, mode kept as d, delta
                                                    // typed.
                                                    if (promptResult24.StringResult != string.Empty)
                                                    {
                                                        deltaZ = promptResult24.StringResult;
                                                        // Same offset formula as every other copy:
                                                        // centreline elevation plus offset, not rounded.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult25 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult25.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult25.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult25.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                    else if (promptResult24.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the offset come from earlier
                                                        // replies or the starting "0.00".
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // Path: every reply left empty. With the starting
                                                        // values the pick point lands at the picked spot
                                                        // with the centreline elevation, paired with the
                                                        // centreline point at the snap.
                                                        double pointdeltazfdf = PointDistanceFromAlignment + deltazz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult26 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult26.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult26.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltazfdf), strDescription2, pointdeltazfdf, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult26.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltazfdf), strDescription2, pointdeltazfdf, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                }

                                            }
                                        }
                                    }
                                } while (promptPoints.Status == PromptStatus.OK);





                            }

                            else if (firststation > secondstation)
                            {
                                // This mirrors the branch above with the two survey points
                                // swapped, so the slope again runs from the lower station upward.
                                // Example: second point at station 100.00 with elevation 50.00,
                                // first at station 300.00 with elevation 54.00, gives (54.00 -
                                // 50.00) / 200.00 = 0.02, the same slope as before.
                                double alignmentDistance = firststation - secondstation;
                                // Falling profile in this direction: second point at station
                                // 100.00 with elevation 54.00 and first at 300.00 with elevation
                                // 50.00 give (50.00 - 54.00) / 200.00 = -0.02.
                                double percentchange = (firstpntZ - secondpntZ) / alignmentDistance;
                                // ** Pick a point
                                PromptPointResult promptPoints;
                                // This loop has its own promptPoints variable scoped to this
                                // branch, and it also ends on the first point prompt that does not
                                // return OK.
                                do
                                {
                                    PromptPointOptions pickAPoint = new PromptPointOptions("\nPick a pick point: ");
                                    promptPoints = editor.GetPoint(pickAPoint);
                                    // Any status other than OK ends the loop below without placing
                                    // anything for this prompt.
                                    if (promptPoints.Status == PromptStatus.OK)
                                    {
                                        double promptpointsX = promptPoints.Value.X;
                                        double promptpointsY = promptPoints.Value.Y;

                                        // **  Determine if pick point is perpendicular to alignment, if not snap to it

                                        Point3d alignmentSnapPoint = alignment.GetClosestPointTo(promptPoints.Value, false);
                                        double alignmentSnapPointX = alignmentSnapPoint.X;
                                        double alignmentSnapPointY = alignmentSnapPoint.Y;
                                        // Example of a snap before the anchor: with the second
                                        // point at station 100.00, elevation 54.00 and slope
                                        // -0.02, a snap at station 80.00 gives a distance of
                                        // -20.00 and 54.00 + (-20.00) * (-0.02) = 54.40.
                                        double alignmentSnapPoint2d = alignment.GetDistAtPoint(new Point3d(alignmentSnapPoint.X, alignmentSnapPoint.Y, 0));
                                        // Measured from secondstation because the second survey
                                        // point has the lower station in this branch. The result
                                        // is negative for snaps that fall before it.
                                        double distAlongAlignment = alignmentSnapPoint2d - secondstation;
                                        // Anchored on secondpntZ for the same reason. With the
                                        // numbers above, a snap at station 250.00 gives 50.00 +
                                        // 150.00 * 0.02 = 53.00, matching the other direction.
                                        double PointDistanceFromAlignment = Math.Round((secondpntZ + distAlongAlignment * percentchange), 2);


                                        // Set point description
                                        PromptStringOptions descOptions = new PromptStringOptions("\n Enter DESC<" + strDescription1 + ">: ");
                                        descOptions.AllowSpaces = true;
                                        PromptResult promptResult = doc.Editor.GetString(descOptions);

                                        // Same description rule as the other direction: an empty
                                        // reply keeps strDescription1, and a typed one becomes the
                                        // new default.
                                        if (promptResult.StringResult != string.Empty)
                                        {
                                            // Path in this direction: centreline description
                                            // typed.
                                            strDescription1 = promptResult.StringResult;
                                            // Here the snap point is passed as GetClosestPointTo
                                            // returned it, so its own Z comes from the alignment
                                            // geometry. The interpolated elevation is carried only
                                            // by the third argument.
                                            AddCOGOPt(alignmentSnapPoint, strDescription1, PointDistanceFromAlignment, strCOGOPointDescription);
                                            // In this direction every pick-point call is also
                                            // followed by a queued flush, so both points of a pick
                                            // are queued for redraw before the next point prompt.
                                            database.TransactionManager.QueueForGraphicsFlush();
                                            //Grade options
                                            PromptStringOptions gOptions = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + Grade + ">: ");
                                            // The mode prompt shows Grade as left by the last pick
                                            // that typed a mode, or "d" on the first pick.
                                            PromptResult promptResult27 = editor.GetString(gOptions);

                                            if (promptResult27.StringResult != string.Empty)
                                            {
                                                // Stored as the new default before the check, so a
                                                // reply other than g or d places no second point and
                                                // is offered again next time.
                                                Grade = promptResult27.StringResult;
                                                string gradepick = Grade.ToUpper();
                                                // Path: description typed, mode typed as g.
                                                if (gradepick == "G")
                                                {
                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult28 = editor.GetString(gOptions1);

                                                    // Path: description typed, g typed, grade typed.
                                                    if (promptResult28.StringResult != string.Empty)
                                                    {

                                                        Grade1 = promptResult28.StringResult;
                                                        // Parsed with the current culture. Non-numeric text
                                                        // throws FormatException after the centreline point
                                                        // has been passed to AddCOGOPt.
                                                        double gradeforz = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // Same grade formula as the other direction.
                                                        // Example: 53.00 + 5.00 * 0.02 = 53.10, rounded to
                                                        // two decimals.
                                                        double pointzwgrade = Math.Round(PointDistanceFromAlignment + Zdistance * gradeforz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult29 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult29.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult29.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);
                                                            // Queued so the pick point shows before the next
                                                            // point prompt.
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (promptResult29.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }







                                                    else if (promptResult28.StringResult == string.Empty)
                                                    {
                                                        // Falls back to the kept Grade1.
                                                        double gradeforzz = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description typed, g typed, grade kept. With
                                                        // the falling slope above, a snap at station 250.00
                                                        // gives 54.00 + 150.00 * -0.02 = 51.00 at the
                                                        // centreline, and a kept grade of 2 over 5.00 lifts
                                                        // the pick point to 51.10.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgradee = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult30 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult30.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult30.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult30.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }



                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description typed, mode typed as d.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult31 = editor.GetString(dOptions);

                                                    // Path: description typed, d typed, delta typed.
                                                    if (promptResult31.StringResult != string.Empty)
                                                    {

                                                        deltaZ = promptResult31.StringResult;
                                                        // Parsed with the current culture. Non-numeric text
                                                        // throws FormatException.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        // Centreline elevation plus offset, not rounded.
                                                        // Example: 53.00 + (-0.15) = 52.85.
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult32 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult32.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult32.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();


                                                        }

                                                        else if (promptResult32.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (promptResult31.StringResult == string.Empty)
                                                    {
                                                        // Falls back to the kept deltaZ.
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        // Path: description typed, d typed, delta kept.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointztdelta = PointDistanceFromAlignment + deltazz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult33 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult33.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult33.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointztdelta), strDescription2, pointztdelta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (promptResult33.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointztdelta), strDescription2, pointztdelta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }




                                                }
                                            }

                                            else if (promptResult27.StringResult == string.Empty)
                                            {


                                                // The previous mode applies again without changing
                                                // Grade.
                                                string gradepick = Grade.ToUpper();

                                                // Path: description typed, mode kept as g.
                                                if (gradepick == "G")
                                                {

                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult34 = editor.GetString(gOptions1);

                                                    if (promptResult34.StringResult != string.Empty)
                                                    {
                                                        Grade1 = promptResult34.StringResult;
                                                        // A typed grade replaces the kept one while the mode
                                                        // stays at its default.
                                                        double gradeforzzzzzff = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgzgf = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzzzzzff, 2);
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult35 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult35.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult35.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgzgf), strDescription2, pointzwgzgf, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (promptResult35.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgzgf), strDescription2, pointzwgzgf, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }







                                                    else if (promptResult34.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the grade come from earlier
                                                        // replies or the settings entry.
                                                        double gradeforzzzzzf = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description typed, mode and grade both kept.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointwgzgfz = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzzzzzf, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult36 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult36.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult36.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointwgzgfz), strDescription2, pointwgzgfz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult36.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointwgzgfz), strDescription2, pointwgzgfz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }


                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description typed, mode kept as d.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult37 = editor.GetString(dOptions);

                                                    if (promptResult37.StringResult != string.Empty)
                                                    {
                                                        deltaZ = promptResult37.StringResult;
                                                        // A typed offset replaces the kept one while the
                                                        // mode stays at its default.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult38 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult38.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult38.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult38.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                    else if (promptResult37.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the offset come from earlier
                                                        // replies or the starting "0.00".
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        // Path: description typed, mode and delta both kept.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointtzwgzrgzr = PointDistanceFromAlignment + deltazz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult39 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult39.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult39.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointtzwgzrgzr), strDescription2, pointtzwgzrgzr, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();

                                                        }

                                                        else if (promptResult39.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointtzwgzrgzr), strDescription2, pointtzwgzrgzr, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                }

                                            }
                                        }
                                        else if (promptResult.StringResult == string.Empty)
                                        {
                                            // An empty description places the centreline point
                                            // with the kept strDescription1. As in the
                                            // typed-description path, the snap point is passed
                                            // with the alignment's own Z.
                                            AddCOGOPt(alignmentSnapPoint, strDescription1, PointDistanceFromAlignment, strCOGOPointDescription);
                                            database.TransactionManager.QueueForGraphicsFlush();
                                            //Grade options
                                            PromptStringOptions gOptions = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + Grade + ">: ");
                                            // Past the centreline point this path matches the
                                            // typed-description path; only strDescription1 stays
                                            // as it was.
                                            PromptResult promptResult40 = editor.GetString(gOptions);

                                            if (promptResult40.StringResult != string.Empty)
                                            {
                                                // Stored as the new default before the check, the
                                                // same as when the description was typed.
                                                Grade = promptResult40.StringResult;
                                                string gradepick = Grade.ToUpper();
                                                // Path: description kept, mode typed as g.
                                                if (gradepick == "G")
                                                {
                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult41 = editor.GetString(gOptions1);

                                                    // Path: description kept, g typed, grade typed.
                                                    if (promptResult41.StringResult != string.Empty)
                                                    {
                                                        Grade1 = promptResult41.StringResult;
                                                        // Parsed with the current culture. Non-numeric text
                                                        // throws FormatException.
                                                        double gradeforz = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgrade = Math.Round(PointDistanceFromAlignment + Zdistance * gradeforz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult42 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult42.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult42.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult42.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgrade), strDescription2, pointzwgrade, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (promptResult41.StringResult == string.Empty)
                                                    {
                                                        // Falls back to the kept Grade1.
                                                        double gradeforzz = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: description kept, g typed, grade kept.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzwgradee = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzz, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult43 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult43.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult43.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult43.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzwgradee), strDescription2, pointzwgradee, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description kept, mode typed as d.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult44 = editor.GetString(dOptions);

                                                    // Path: description kept, d typed, delta typed.
                                                    if (promptResult44.StringResult != string.Empty)
                                                    {
                                                        deltaZ = promptResult44.StringResult;
                                                        // Parsed with the current culture. Non-numeric text
                                                        // throws FormatException.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult45 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult45.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult45.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult45.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (promptResult44.StringResult == string.Empty)
                                                    {
                                                        // Falls back to the kept deltaZ.
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        // Path: description kept, d typed, delta kept.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointztdelta = PointDistanceFromAlignment + deltazz;
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult46 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult46.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult46.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointztdelta), strDescription2, pointztdelta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult46.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointztdelta), strDescription2, pointztdelta, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }

                                            else if (promptResult40.StringResult == string.Empty)
                                            {
                                                // The previous mode applies again. If it was neither
                                                // g nor d, only the centreline point is placed for
                                                // this pick.
                                                string gradepick = Grade.ToUpper();

                                                // Path: description and mode kept, mode g.
                                                if (gradepick == "G")
                                                {
                                                    PromptStringOptions gOptions1 = new PromptStringOptions("\nGrade from alignment to pickpoint<" + Grade1 + "%>: ");
                                                    PromptResult promptResult47 = editor.GetString(gOptions1);

                                                    // Path: description and mode kept, mode g, grade
                                                    // typed.
                                                    if (promptResult47.StringResult != string.Empty)
                                                    {
                                                        Grade1 = promptResult47.StringResult;
                                                        // A typed grade replaces the kept one while the mode
                                                        // stays at its default.
                                                        double gradeforzg = Convert.ToDouble(Grade1) * 0.01;
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzgrade = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzg, 2);
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult48 = doc.Editor.GetString(descOptions1);

                                                        if (promptResult48.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult48.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzgrade), strDescription2, pointzgrade, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult48.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzgrade), strDescription2, pointzgrade, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (promptResult47.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the grade come from earlier
                                                        // replies or the settings entry.
                                                        double gradeforzgg = Convert.ToDouble(Grade1) * 0.01;
                                                        // Path: every reply but the point left empty, with
                                                        // kept mode g. Repeated Enter presses lead here once
                                                        // g and a grade have been typed on an earlier pick.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointzgradee = Math.Round(PointDistanceFromAlignment + Zdistancee * gradeforzgg, 2);
                                                        // Set point description
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult49 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult49.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult49.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzgradee), strDescription2, pointzgradee, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult49.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointzgradee), strDescription2, pointzgradee, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }

                                                else if (gradepick == "D")
                                                {
                                                    // Path: description and mode kept, mode d.
                                                    PromptStringOptions dOptions = new PromptStringOptions("\nZ delta<" + deltaZ + ">: ");
                                                    PromptResult promptResult50 = editor.GetString(dOptions);

                                                    if (promptResult50.StringResult != string.Empty)
                                                    {
                                                        deltaZ = promptResult50.StringResult;
                                                        // A typed offset replaces the kept one while the
                                                        // mode stays at its default.
                                                        double deltaz = Convert.ToDouble(deltaZ);
                                                        double Zdistance = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdeltaz = PointDistanceFromAlignment + deltaz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult51 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult51.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult51.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult51.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltaz), strDescription2, pointdeltaz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }

                                                    else if (promptResult50.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the offset come from earlier
                                                        // replies or the starting "0.00".
                                                        double deltazz = Convert.ToDouble(deltaZ);
                                                        // Path: every reply left empty in this direction.
                                                        // With the starting values, a snap at station 250.00
                                                        // on the falling slope above gives both points the
                                                        // elevation 51.00.
                                                        double Zdistancee = Common.Functions.RtnDistance(alignmentSnapPoint, promptPoints.Value);
                                                        double pointdeltazz = PointDistanceFromAlignment + deltazz;
                                                        PromptStringOptions descOptions1 = new PromptStringOptions("\n Enter DESC<" + strDescription2 + ">: ");
                                                        descOptions1.AllowSpaces = true;
                                                        PromptResult promptResult52 = doc.Editor.GetString(descOptions1);
                                                        if (promptResult52.StringResult != string.Empty)
                                                        {
                                                            strDescription2 = promptResult52.StringResult;
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltazz), strDescription2, pointdeltazz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (promptResult52.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(new Point3d(promptpointsX, promptpointsY, pointdeltazz), strDescription2, pointdeltazz, strCOGOPointDescription);
                                                            database.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                } while (promptPoints.Status == PromptStatus.OK);


                            }

                        }
                    }

                }
                }
                catch (System.FormatException)
                {
                    // The handler sits outside the pick loop, so one number that fails to parse
                    // ends all picking instead of asking again. Execution then falls through to
                    // the commit.
                    editor.WriteMessage("\nValue is not a number.");
                }
                // Reached on every path, including cancelled selections, equal stations and a grade
                // or offset that is not a number. The transaction is therefore committed rather
                // than discarded, keeping the points already placed.
                tr.Commit();

            }

        }



    }



}
