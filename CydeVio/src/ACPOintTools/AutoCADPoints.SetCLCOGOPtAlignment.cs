/*
 * Implements the SetCLCOGOPtAlignment command. The user picks an alignment and two COGO points on
 * it, and their elevations define a straight grade by station. Each clicked location then gives a
 * point on the alignment at the interpolated elevation, which is passed to AddCOGOPt. A second
 * point at the raw click position can follow, raised either by a grade times its offset from the
 * alignment or by a fixed Z delta. Defaults start from GetPointSettings, and the descriptions,
 * mode, grade and delta typed during the session are kept in locals and shown again in angle
 * brackets. One transaction spans the session and is committed when picking ends.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        // Command for setting COGO points along an alignment
        // This command prompts the user to select an alignment and two COGO points on it.
        // It calculates the elevation at each user-picked point by interpolating between the two COGO points along the alignment.
        // The command also provides options to create a second point at the pick point, adjusted by a grade or delta value.
        // Each resulting COGO point is created with the specified description and elevation.

        [CommandMethod("SetCLCOGOPtAlignment")]
        public static void SetCLCOGOPtAlignment()
        {
            // Everything below works on the drawing that is active when the command starts. Its
            // database supplies the transaction, and its editor runs every prompt, so all picks
            // and created points belong to that one drawing.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The settings array is read by fixed index, so it must hold at least three entries:
            // point number, description and grade default. A shorter array makes the indexing
            // throw before the first prompt appears.
            string[] settings = GetPointSettings();
            string pointNumber = settings[0];
            string pointDesc = settings[1];
            // The two description variables start from the same setting but change independently.
            // pointDesc is the default for the point on the alignment, and pointDescUpdated is the
            // default for the offset point. Each one changes only when its own prompt receives
            // text.
            string pointDescUpdated = settings[1];
            // This holds the mode, which is remembered across clicks. It starts as d, so pressing
            // Enter at the very first mode prompt takes the Z delta path.
            string zdelta = "d";
            string gradez = settings[2];
            // The delta is kept as text with a default of zero. Pressing Enter at the first delta
            // prompt therefore places the offset point at exactly the interpolated elevation.
            string zdelta2 = "0.00";

            // One transaction spans the selection and the whole picking loop, so the alignment and
            // both COGO points opened through it stay readable for every click. A cancelled prompt
            // only skips ahead to the commit. Only an exception other than a value that is not a
            // number leaves the using block without committing, and the transaction is then
            // disposed.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect an alignment: ");
                peo.SetRejectMessage("\nEntity must be an alignment.");
                peo.AddAllowedClass(typeof(Alignment), false);
                // The prompt is filtered to alignments, so any other entity is rejected and the
                // prompt repeats.
                PromptEntityResult per = ed.GetEntity(peo);
                // Any status other than OK, such as Escape, skips all further prompts and goes
                // straight to the commit with nothing created.
                if (per.Status == PromptStatus.OK)
                {
                    // The filtered prompt only accepts an Alignment, so the explicit cast
                    // succeeds. Opening it ForRead is enough, because the alignment is only asked
                    // for stations and closest points.
                    Alignment alignment = (Alignment)trans.GetObject(per.ObjectId, OpenMode.ForRead);

                    // Prompt the user to select a COGO point on the alignment
                    PromptEntityOptions pegoFrom = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                    pegoFrom.SetRejectMessage("\nEntity must be a COGO point.");
                    pegoFrom.AddAllowedClass(typeof(CogoPoint), false);
                    // The first COGO point picked becomes the from point (x1, y1, Z1). The
                    // interpolated elevation does not depend on which of the two points is picked
                    // first, because the station comparison below handles either order.
                    PromptEntityResult perFrom = ed.GetEntity(pegoFrom);
                    if (perFrom.Status == PromptStatus.OK)
                    {
                        // Get the selected COGO point
                        CogoPoint cogoPointFrom = (CogoPoint)trans.GetObject(perFrom.ObjectId, OpenMode.ForRead);
                        // Only the plan position is used to find the station. The point's own
                        // Elevation supplies Z1 separately, so the Z of Location plays no part.
                        double x1 = cogoPointFrom.Location.X;
                        double y1 = cogoPointFrom.Location.Y;
                        double Z1 = cogoPointFrom.Elevation;
                        // Prompt the user to select another COGO point on the alignment
                        PromptEntityOptions pegoTo = new PromptEntityOptions("\nSelect a COGO point on alignment: ");
                        pegoTo.SetRejectMessage("\nEntity must be a COGO point.");
                        pegoTo.AddAllowedClass(typeof(CogoPoint), false);
                        // This uses the same prompt text as the first pick and supplies x2, y2 and
                        // Z2.
                        PromptEntityResult perTo = ed.GetEntity(pegoTo);
                        if (perTo.Status == PromptStatus.OK)
                        {
                            // Get the selected COGO point
                            CogoPoint cogoPointTo = (CogoPoint)trans.GetObject(perTo.ObjectId, OpenMode.ForRead);
                            double x2 = cogoPointTo.Location.X;
                            double y2 = cogoPointTo.Location.Y;
                            // Z1 and Z2 are the only elevations the interpolation uses. Every
                            // later elevation is derived from these two values and the stations.
                            double Z2 = cogoPointTo.Elevation;
                            // Both stations are measured along the alignment from its start, with
                            // Z forced to 0 so that only plan position counts. The two COGO points
                            // are expected to lie on the alignment, as the prompts ask, because
                            // their XY goes to GetDistAtPoint unchanged.
                            double distanceto_cogoAlonCrv = alignment.GetDistAtPoint(new Point3d(x2, y2, 0));
                            double distancefrom_cogoAlonCrv = alignment.GetDistAtPoint(new Point3d(x1, y1, 0));
                            // The branch is chosen by which point has the larger station. When
                            // both stations are equal neither branch runs: no slope is computed,
                            // so there is no division by zero, and the command commits without
                            // asking for picks.
                            if (distanceto_cogoAlonCrv > distancefrom_cogoAlonCrv)
                            {
                                // This distance is positive here, because the to point lies
                                // further along the alignment than the from point.
                                double distBtweenCogo = distanceto_cogoAlonCrv - distancefrom_cogoAlonCrv;
                                // This is the rise per unit of station from the from point to the
                                // to point. For example, a from point at station 100 with Z1 50.00
                                // and a to point at station 200 with Z2 52.00 give a distance of
                                // 100 and a slope of 0.02.
                                double slope_BtweenCogo = ((Z2 - Z1) / distBtweenCogo);

                                // Repeat the process until the user cancels
                                PromptPointResult pprPnt;
                                // The loop runs once per click and ends when a point prompt
                                // returns anything other than OK. The description, mode, grade and
                                // delta variables are declared before the loop, so values typed on
                                // one click become the defaults for the next.
                                do
                                {
                                    PromptPointOptions ppoPnt = new PromptPointOptions("\nPick a pick point: ");
                                    pprPnt = ed.GetPoint(ppoPnt);

                                    // A non-OK result skips the body, and the do-while condition
                                    // then ends the loop.
                                    if (pprPnt.Status == PromptStatus.OK)
                                    {
                                        // Get the pick point
                                        double pick_pntX = pprPnt.Value.X;
                                        // The raw click position is kept apart from the alignment
                                        // point because the optional second point is placed at the
                                        // click itself, not on the alignment.
                                        double pick_pntY = pprPnt.Value.Y;
                                        // Get the closest point on the alignment to the pick point
                                        Autodesk.AutoCAD.Geometry.Point3d pick_pt = alignment.GetClosestPointTo(pprPnt.Value, false);
                                        // GetClosestPointTo with extend set to false keeps the
                                        // result on the alignment, so a click beyond either end
                                        // snaps to that end. Inside the alignment, picks outside
                                        // the two COGO points extend the slope straight on. With
                                        // the numbers above, a pick projecting to station 250
                                        // gives 50.00 + 150 × 0.02 = 53.00, and one at station 60
                                        // gives 50.00 − 40 × 0.02 = 49.20, both rounded to two
                                        // places.
                                        double pick_ptX = pick_pt.X;
                                        double pick_ptY = pick_pt.Y;
                                        // Calculate the distance along the alignment to the closest point
                                        double distancefrom_cogoPoint = alignment.GetDistAtPoint(
                                        new Point3d(pick_pt.X, pick_pt.Y, 0));
                                        // Calculate the distance along the alignment from the first COGO point
                                        double distbtwn_pickFrom = distancefrom_cogoPoint - distancefrom_cogoAlonCrv;
                                        // Calculate the new elevation based on the slope
                                        double elevation_pick = Math.Round(Z1 + distbtwn_pickFrom * slope_BtweenCogo,
                                        2);
                                        // This asks for the description of the point on the
                                        // alignment and shows the current pointDesc in brackets.
                                        // The brackets are only prompt text: pressing Enter
                                        // returns an empty string, which the test below treats as
                                        // keeping the default.
                                        PromptStringOptions pPrompt2 =
                                            new PromptStringOptions("\n Enter DESC<" + pointDesc + ">: ");
                                        // Without AllowSpaces the space bar would end the input,
                                        // so a description of several words could not be typed.
                                        pPrompt2.AllowSpaces = true;
                                        // Only StringResult is tested below, not the prompt
                                        // status, so the branch depends only on whether any text
                                        // came back.
                                        PromptResult pResult = doc.Editor.GetString(pPrompt2);
                                        // Typed text replaces pointDesc, which stays the default
                                        // for later clicks until new text is entered.
                                        if (pResult.StringResult != string.Empty)
                                        {
                                            pointDesc = pResult.StringResult;
                                            // The point on the alignment gets the closest point's
                                            // XY with Z set to the rounded elevation, which is
                                            // also passed as the separate elevation argument.
                                            // pointNumber is the same settings value on every
                                            // call, because nothing in the loop changes it. For
                                            // example, with the earlier numbers, a pick projecting
                                            // to station 150 gives 51.00.
                                            AddCOGOPt(new Point3d(pick_ptX, pick_ptY, elevation_pick), pointDesc,
                                            elevation_pick, pointNumber);
                                            // Refresh the display
                                            db.TransactionManager.QueueForGraphicsFlush();
                                            // This chooses how the optional second point's
                                            // elevation is found: d adds a fixed delta, and g adds
                                            // the grade times the offset from the alignment. The
                                            // choice from the previous click is shown as the
                                            // default.
                                            PromptStringOptions pPrompt3 =
                                                new PromptStringOptions(
                                                    "\n Select d to calculate pick pt elev by delta or g to calculate by grade<" +
                                                    zdelta + ">: ");
                                            PromptResult pResult3 = ed.GetString(pPrompt3);
                                            // Typed text is stored in zdelta before it is checked.
                                            // Text other than g or d therefore creates no second
                                            // point for this click and also becomes the default.
                                            // Pressing Enter on later clicks repeats that outcome
                                            // until g or d is typed again.
                                            if (pResult3.StringResult != string.Empty)
                                            {
                                                zdelta = pResult3.StringResult;
                                                // ToUpper makes the check case-insensitive, so g and
                                                // G lead to the same path.
                                                string zdeltaU1 = zdelta.ToUpper();
                                                // Only the single letters g and d, after
                                                // upper-casing, lead anywhere. A word such as grade
                                                // becomes GRADE and matches neither branch.
                                                if (zdeltaU1 == "G")
                                                {
                                                    // This is the grade prompt. Its default is the
                                                    // remembered gradez text, a percent that is later
                                                    // applied to the offset distance.
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    // Typed text replaces the remembered grade. An empty
                                                    // reply goes to the branch below that reuses gradez
                                                    // as it stands.
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        gradez = pResult4.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        // This is the plan distance between the click
                                                        // and its closest point on the alignment, so it is
                                                        // never negative. The side of the alignment that was
                                                        // clicked never changes the sign of the adjustment;
                                                        // only the grade's sign does. A click exactly on the
                                                        // alignment gives 0, and the offset point then gets
                                                        // the same elevation.
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // The offset elevation is the alignment elevation
                                                        // plus distance times grade, rounded to two places.
                                                        // For example, elevation_pick 51.00, a click 8.5
                                                        // units from the alignment and a grade value of
                                                        // -0.02 give 51.00 − 0.17 = 50.83.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        // This is the description for the offset point. Its
                                                        // default is pointDescUpdated, which is kept apart
                                                        // from the alignment point's description, so the two
                                                        // kinds of point can carry different descriptions
                                                        // across clicks.
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        // Both outcomes pass the same position and
                                                        // elevation. They differ only in whether
                                                        // pointDescUpdated is replaced first.
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            // The offset point uses the raw click XY, not the
                                                            // alignment point, with both Z and the elevation
                                                            // argument set to pick_elev.
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            // Enter keeps the remembered pointDescUpdated, which
                                                            // is the description from the settings until text is
                                                            // typed at one of the offset prompts.
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter at the grade prompt reuses gradez. On the
                                                        // first grade prompt of the session that is the
                                                        // settings grade; later it is the last grade typed.
                                                        // The same parsing rule applies, so a non-numeric
                                                        // setting throws here.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        // The offset is measured the same way as when a
                                                        // grade is typed: it is never negative and does not
                                                        // depend on which side was clicked.
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 49.80, a remembered
                                                        // grade of 0.015 and an offset of 12 give 49.80 +
                                                        // 0.18 = 49.98.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        // After a default grade the offset description
                                                        // prompt is the same as after a typed grade, so the
                                                        // only difference in this path is where the grade
                                                        // value comes from.
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        // Typed text replaces pointDescUpdated, and Enter
                                                        // leaves it as it is. Either way exactly one offset
                                                        // point is passed on.
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU1 == "D")
                                                {
                                                    // This is the Z delta prompt. Its default is the
                                                    // last delta typed, starting at 0.00.
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    // Typed text becomes the remembered delta. Empty
                                                    // input goes to the branch that reuses zdelta2.
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        zdelta2 = pResult4.StringResult;
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // The delta is added directly, and unlike the grade
                                                        // path the sum is not rounded. For example,
                                                        // elevation_pick 51.00 and a delta of -0.35 give
                                                        // 50.65, whatever the click's distance from the
                                                        // alignment.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        // The default here is pointDescUpdated, which the
                                                        // grade path shares, so a description typed after a
                                                        // grade also becomes the default after a delta.
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        // Typed text replaces pointDescUpdated for all later
                                                        // offset points. Enter keeps it.
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            // The offset point is placed at the click XY with
                                                            // the delta elevation as both Z and elevation
                                                            // argument.
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            // This queues a graphics flush so the new point can
                                                            // be drawn while the loop keeps prompting.
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter at the delta prompt reuses zdelta2. That is
                                                        // 0.00 until a delta is typed, which places the
                                                        // offset point at exactly the alignment elevation.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 52.40 with a
                                                        // remembered delta of 0.25 gives 52.65.
                                                        double pick_elev = elevation_pick + delta_get;
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }
                                            else if (pResult3.StringResult == string.Empty)
                                            {

                                                // Enter at the mode prompt reuses zdelta, which is d
                                                // on the first click of the session. The G and D
                                                // blocks below mirror those used when the mode is
                                                // typed. The same handling is written out for every
                                                // combination of typed and default replies, in both
                                                // station-order branches, so a change to an
                                                // elevation formula or a description rule has to be
                                                // made in each copy.
                                                string zdeltaU2 = zdelta.ToUpper();
                                                // With the remembered mode g, the grade is asked for
                                                // again, with gradez as the default.
                                                if (zdeltaU2 == "G")
                                                {
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    // Both replies to this grade prompt lead to an
                                                    // offset point. Only where the number comes from
                                                    // differs.
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        // Typing a grade here also updates gradez, so it
                                                        // becomes the default for the next grade prompt
                                                        // whichever mode reply led there.
                                                        gradez = pResult6.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 50.50, grade 0.03 and
                                                        // an offset of 5 give 50.50 + 0.15 = 50.65.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        // Text typed here replaces pointDescUpdated, which
                                                        // the other three offset paths also use as their
                                                        // default.
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the grade come from earlier
                                                        // replies or the settings here. Only the click
                                                        // position and the description are new.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 51.20, grade -0.01 and
                                                        // an offset of 20 give 51.20 − 0.20 = 51.00.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU2 == "D")
                                                {
                                                    // With the remembered mode d, the delta is asked for
                                                    // again, with zdelta2 as the default.
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        // The typed delta is remembered for the next delta
                                                        // prompt, whichever mode reply leads there.
                                                        zdelta2 = pResult6.StringResult;

                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // This sum is not rounded. For example, 49.75 with a
                                                        // delta of -0.5 gives 49.25.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            // The delta path queues a flush after each offset
                                                            // point, so the point can show before the next click
                                                            // prompt.
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the delta are defaults here. On
                                                        // a first click with no typed values this gives an
                                                        // offset point at elevation_pick + 0.00.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // Without rounding, extra decimals pass through. For
                                                        // example, 51.25 with a delta of 0.125 gives 51.375.
                                                        double pick_elev = (elevation_pick + delta_get);
                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                        else if (pResult.StringResult == string.Empty)
                                        {
                                            // When Enter is pressed at the first description,
                                            // pointDesc is kept and the alignment point is still
                                            // passed on. The code then continues into the same
                                            // mode prompts as when text is typed.
                                            AddCOGOPt(new Point3d(pick_ptX, pick_ptY, elevation_pick), pointDesc,
                                            elevation_pick, pointNumber);
                                            // The flush comes before the mode prompt, so the
                                            // alignment point can be drawn while the user decides
                                            // on a second point.
                                            db.TransactionManager.QueueForGraphicsFlush();
                                            // The mode prompt here behaves like the one reached
                                            // after a typed description: the remembered zdelta is
                                            // the default, and any typed reply replaces it.
                                            PromptStringOptions pPrompt3 =
                                                new PromptStringOptions(
                                                    "\n Select d to calculate pick pt elev by delta or g to calculate by grade<" +
                                                    zdelta + ">: ");
                                            PromptResult pResult3 = ed.GetString(pPrompt3);
                                            if (pResult3.StringResult != string.Empty)
                                            {
                                                // As in the typed-description case, the reply is
                                                // stored before it is tested, so an unrecognised
                                                // letter is kept as the next default.
                                                zdelta = pResult3.StringResult;
                                                string zdeltaU1 = zdelta.ToUpper();
                                                // Choosing g leads to the grade prompt, and choosing
                                                // d leads to the delta prompt. Nothing else produces
                                                // an offset point for this click.
                                                if (zdeltaU1 == "G")
                                                {
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        // The typed grade is remembered in gradez for all
                                                        // later grade prompts in this session.
                                                        gradez = pResult4.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 50.40, grade 0.025 and
                                                        // an offset of 4 give 50.40 + 0.10 = 50.50.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter at the grade prompt reuses gradez, which
                                                        // starts as the settings grade.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // Rounding happens after the addition. For example,
                                                        // 51.60 with grade 0.02 and an offset of 7.3 gives a
                                                        // raw 51.746, which is stored as 51.75.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU1 == "D")
                                                {
                                                    // This is the delta prompt, reached after the
                                                    // default description and a typed d.
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        zdelta2 = pResult4.StringResult;
                                                        // An unreadable delta throws here, and the command
                                                        // ends; the points already placed are committed.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 50.00 with a delta of
                                                        // 1.5 gives 51.50, left unrounded.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter reuses the remembered delta text, initially
                                                        // 0.00.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, 52.10 with a remembered delta of
                                                        // -0.05 gives 52.05.
                                                        double pick_elev = elevation_pick + delta_get;
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }
                                            else if (pResult3.StringResult == string.Empty)
                                            {

                                                // Enter at both the description and the mode prompts
                                                // takes every default except the click itself.
                                                string zdeltaU2 = zdelta.ToUpper();
                                                if (zdeltaU2 == "G")
                                                {
                                                    // The grade prompt shows the remembered gradez,
                                                    // which may come from the settings or from any
                                                    // earlier click.
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        gradez = pResult6.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 50.20, grade 0.05 and
                                                        // an offset of 3 give 50.20 + 0.15 = 50.35.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // All defaults are taken here: the mode, the grade
                                                        // and possibly the description come from earlier
                                                        // replies.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // When the click lies on the alignment the offset is
                                                        // 0. For example, 51.30 with grade 0.01 stays 51.30,
                                                        // giving a second point at the same elevation and
                                                        // plan position as the alignment point.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU2 == "D")
                                                {
                                                    // This is the delta prompt, reached through default
                                                    // replies at both the description and mode prompts.
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        zdelta2 = pResult6.StringResult;

                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 50.60 with a typed
                                                        // delta of 0.2 gives 50.80.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // Every reply on this path is a default, so the same
                                                        // click repeated gives the same two elevations.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // Without rounding, a remembered delta of 0.0625
                                                        // added to 51.00 stores 51.0625.
                                                        double pick_elev = (elevation_pick + delta_get);
                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            // This is the last step of the per-click work.
                                                            // Control returns to the do-while test, and since
                                                            // the point status is still OK, the next location is
                                                            // requested.
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                } while (pprPnt.Status == PromptStatus.OK);

                            }
                            else if (distanceto_cogoAlonCrv < distancefrom_cogoAlonCrv)
                            {
                                // This branch is reached when the first COGO point picked lies
                                // further along the alignment. The distance is again positive, now
                                // measured from the to point.
                                double distBtweenCogo = distancefrom_cogoAlonCrv - distanceto_cogoAlonCrv;
                                // The slope still runs from the point with the lower station to
                                // the one with the higher station. For example, a to point at
                                // station 300 with Z2 48.00 and a from point at station 400 with
                                // Z1 47.00 give a slope of -0.01.
                                double slope_BtweenCogo = ((Z1 - Z2) / distBtweenCogo);

                                // Repeat the process until the user cancels
                                PromptPointResult pprPnt;
                                // This loop has the same structure as in the other branch: it
                                // prompts once per click and stops on the first non-OK point
                                // result.
                                do
                                {
                                    PromptPointOptions ppoPnt = new PromptPointOptions("\nPick a pick point: ");
                                    // Each pass creates a new options object. The defaults shown
                                    // in the later prompts come from the variables declared before
                                    // the loop.
                                    pprPnt = ed.GetPoint(ppoPnt);

                                    // Any non-OK result leaves the body untouched, and the loop
                                    // ends.
                                    if (pprPnt.Status == PromptStatus.OK)
                                    {
                                        // Get the pick point
                                        double pick_pntX = pprPnt.Value.X;
                                        // The raw click XY is kept for the optional offset point.
                                        double pick_pntY = pprPnt.Value.Y;
                                        // Get the closest point on the alignment to the pick point
                                        Autodesk.AutoCAD.Geometry.Point3d pick_pt = alignment.GetClosestPointTo(pprPnt.Value, false);
                                        // The closest point is clamped to the alignment. The
                                        // elevation computed next is rounded with Math.Round to
                                        // two digits, which rounds exact halves to the even digit,
                                        // so a raw 47.125 becomes 47.12.
                                        double pick_ptX = pick_pt.X;
                                        // The elevation is anchored at the to point, the one with
                                        // the smaller station, so it lies on the same straight
                                        // grade as in the other branch. With the numbers above, a
                                        // pick at station 350 gives 48.00 + 50 × −0.01 = 47.50,
                                        // one at station 420 gives 46.80, and one at station 280
                                        // gives 48.20.
                                        double pick_ptY = pick_pt.Y;
                                        // Calculate the distance along the alignment to the closest point
                                        double distancefrom_cogoPoint = alignment.GetDistAtPoint(
                                        new Point3d(pick_pt.X, pick_pt.Y, 0));
                                        // Calculate the distance along the alignment from the second COGO point
                                        double distbtwn_pickFrom = distancefrom_cogoPoint - distanceto_cogoAlonCrv;
                                        // Calculate the new elevation based on the slope
                                        double elevation_pick = Math.Round(Z2 + distbtwn_pickFrom * slope_BtweenCogo,
                                        2);
                                        // This is the description prompt for the alignment point
                                        // in this branch, with the same default handling as in the
                                        // other branch.
                                        PromptStringOptions pPrompt2 =
                                            new PromptStringOptions("\n Enter DESC<" + pointDesc + ">: ");
                                        pPrompt2.AllowSpaces = true;
                                        PromptResult pResult = doc.Editor.GetString(pPrompt2);
                                        // A typed reply replaces pointDesc, and Enter keeps it.
                                        // Either way one alignment point is passed on.
                                        if (pResult.StringResult != string.Empty)
                                        {
                                            pointDesc = pResult.StringResult;
                                            // In this branch the closest point itself is passed as
                                            // the location, so its Z is whatever GetClosestPointTo
                                            // returned. The interpolated elevation reaches
                                            // AddCOGOPt only through the separate elevation
                                            // argument.
                                            AddCOGOPt(pick_pt, pointDesc,
                                            elevation_pick, pointNumber);
                                            // Refresh the display
                                            db.TransactionManager.QueueForGraphicsFlush();
                                            // From here on the mode, grade, delta and offset
                                            // description handling follows the same rules as in
                                            // the other branch.
                                            PromptStringOptions pPrompt3 =
                                                new PromptStringOptions(
                                                    "\n Select d to calculate pick pt elev by delta or g to calculate by grade<" +
                                                    zdelta + ">: ");
                                            PromptResult pResult3 = ed.GetString(pPrompt3);
                                            // A typed mode replaces zdelta even if it is neither g
                                            // nor d. In that case no offset point follows for this
                                            // click.
                                            if (pResult3.StringResult != string.Empty)
                                            {
                                                zdelta = pResult3.StringResult;
                                                string zdeltaU1 = zdelta.ToUpper();
                                                // The upper-cased reply G selects the grade path.
                                                if (zdeltaU1 == "G")
                                                {
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        // The typed grade becomes the default for every
                                                        // later grade prompt in the session.
                                                        gradez = pResult4.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        // The offset is the plan distance from the click to
                                                        // its clamped point on the alignment. It is never
                                                        // negative, so only the grade sets the direction.
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.50, grade 0.02 and
                                                        // an offset of 6 give 47.50 + 0.12 = 47.62.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            // The typed description becomes the shared default
                                                            // for all offset points, whether placed by grade or
                                                            // by delta.
                                                            pointDescUpdated = pResult5.StringResult;
                                                            // The offset point goes at the click XY, not at the
                                                            // clamped alignment point.
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            // In this branch the grade path also queues a
                                                            // graphics flush after each offset point.
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter reuses gradez, which is the settings grade
                                                        // until a grade is typed.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.80, grade -0.03 and
                                                        // an offset of 4 give 47.80 − 0.12 = 47.68.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU1 == "D")
                                                {
                                                    // This is the delta prompt, with the remembered
                                                    // zdelta2 as its default.
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        zdelta2 = pResult4.StringResult;
                                                        // An unreadable delta throws here, and the command
                                                        // ends.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.20 with a delta of
                                                        // 0.3 gives 47.50, unrounded.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter reuses the remembered delta, which is 0.00
                                                        // until one is typed.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, 46.90 with a remembered delta of -0.1
                                                        // gives 46.80.
                                                        double pick_elev = elevation_pick + delta_get;
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }
                                            else if (pResult3.StringResult == string.Empty)
                                            {

                                                // Enter at the mode prompt reuses zdelta from the
                                                // previous click, or d on the first click.
                                                string zdeltaU2 = zdelta.ToUpper();
                                                if (zdeltaU2 == "G")
                                                {
                                                    // The grade prompt is reached through the remembered
                                                    // mode g.
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        // The typed grade replaces gradez before it is
                                                        // parsed.
                                                        gradez = pResult6.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.40, grade 0.04 and
                                                        // an offset of 2.5 give 47.40 + 0.10 = 47.50.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // Both the mode and the grade are defaults on this
                                                        // path.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.00, grade -0.02 and
                                                        // an offset of 15 give 47.00 − 0.30 = 46.70.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU2 == "D")
                                                {
                                                    // The delta prompt is reached through the remembered
                                                    // mode d.
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        zdelta2 = pResult6.StringResult;

                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 48.10 with a delta of
                                                        // 0.5 gives 48.60.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // Every reply on this path except the click is a
                                                        // default.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // Without rounding, 47.35 with a delta of 0.015
                                                        // gives 47.365.
                                                        double pick_elev = (elevation_pick + delta_get);
                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                        else if (pResult.StringResult == string.Empty)
                                        {
                                            // Enter at the description keeps pointDesc. As
                                            // elsewhere in this branch, the clamped point is
                                            // passed unchanged as the location, with the elevation
                                            // as a separate argument.
                                            AddCOGOPt(pick_pt, pointDesc,
                                            elevation_pick, pointNumber);
                                            // The flush comes before the mode prompt, so the
                                            // alignment point can show first.
                                            db.TransactionManager.QueueForGraphicsFlush();
                                            // The mode prompt after a default description behaves
                                            // exactly like the one after a typed description.
                                            PromptStringOptions pPrompt3 =
                                                new PromptStringOptions(
                                                    "\n Select d to calculate pick pt elev by delta or g to calculate by grade<" +
                                                    zdelta + ">: ");
                                            PromptResult pResult3 = ed.GetString(pPrompt3);
                                            if (pResult3.StringResult != string.Empty)
                                            {
                                                zdelta = pResult3.StringResult;
                                                string zdeltaU1 = zdelta.ToUpper();
                                                // Only a reply that upper-cases to G reaches the
                                                // grade prompt.
                                                if (zdeltaU1 == "G")
                                                {
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        // The typed grade is remembered for later clicks.
                                                        gradez = pResult4.StringResult;
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.75, grade 0.01 and
                                                        // an offset of 9 give 47.75 + 0.09 = 47.84.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter reuses the remembered gradez.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 46.95, grade 0.02 and
                                                        // an offset of 2.5 give 46.95 + 0.05 = 47.00.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU1 == "D")
                                                {
                                                    PromptStringOptions pPrompt4 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult4 = ed.GetString(pPrompt4);
                                                    if (pResult4.StringResult != string.Empty)
                                                    {
                                                        // The typed delta is remembered for later delta
                                                        // prompts.
                                                        zdelta2 = pResult4.StringResult;
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.60 with a delta of
                                                        // -0.25 gives 47.35.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }

                                                    }
                                                    else if (pResult4.StringResult == string.Empty)
                                                    {
                                                        // Enter reuses zdelta2, which starts as 0.00.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // With the starting delta, 48.00 stays 48.00, so the
                                                        // offset point differs from the alignment point only
                                                        // in plan position.
                                                        double pick_elev = elevation_pick + delta_get;
                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }
                                            else if (pResult3.StringResult == string.Empty)
                                            {

                                                // The remembered mode decides the path when Enter is
                                                // pressed here.
                                                string zdeltaU2 = zdelta.ToUpper();
                                                if (zdeltaU2 == "G")
                                                {
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nGrade from alignment to pickpoint<" + gradez + "%>: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        gradez = pResult6.StringResult;
                                                        // The typed grade replaces gradez, and an unparsable
                                                        // value throws during conversion.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.10, grade 0.03 and
                                                        // an offset of 10 give 47.10 + 0.30 = 47.40.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // The remembered grade is reused, starting from the
                                                        // settings value.
                                                        double grade_get = Convert.ToDouble(gradez) * 0.01;
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 47.90, grade 0.005 and
                                                        // an offset of 20 give 47.90 + 0.10 = 48.00.
                                                        double pick_elev = Math.Round(
                                                            elevation_pick + (distance2cogopt1 *
                                                                              grade_get), 2);

                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                                else if (zdeltaU2 == "D")
                                                {
                                                    PromptStringOptions pPrompt6 =
                                                        new PromptStringOptions(
                                                            "\nZ delta<" + zdelta2 + ">: ");
                                                    PromptResult pResult6 = ed.GetString(pPrompt6);
                                                    if (pResult6.StringResult != string.Empty)
                                                    {
                                                        zdelta2 = pResult6.StringResult;

                                                        // The typed delta replaces zdelta2 and is parsed
                                                        // immediately.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // For example, elevation_pick 46.50 with a delta of
                                                        // 1.25 gives 47.75.
                                                        double pick_elev = elevation_pick + delta_get;

                                                        PromptStringOptions pPrompt5 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt5.AllowSpaces = true;
                                                        PromptResult pResult5 = doc.Editor.GetString(pPrompt5);
                                                        if (pResult5.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult5.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult5.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                    else if (pResult6.StringResult == string.Empty)
                                                    {
                                                        // All defaults are taken on this path, mirroring the
                                                        // equivalent path in the other branch.
                                                        double delta_get = Convert.ToDouble(zdelta2);
                                                        double distance2cogopt1 = Common.Functions.RtnDistance(pick_pt, pprPnt.Value);
                                                        // Without rounding, 47.05 with a delta of 0.125
                                                        // gives 47.175.
                                                        double pick_elev = (elevation_pick + delta_get);
                                                        PromptStringOptions pPrompt7 =
                                                            new PromptStringOptions("\n Enter DESC<" +
                                                                                    pointDescUpdated +
                                                                                    ">: ");
                                                        pPrompt7.AllowSpaces = true;
                                                        PromptResult pResult7 = doc.Editor.GetString(pPrompt7);
                                                        if (pResult7.StringResult != string.Empty)
                                                        {
                                                            pointDescUpdated = pResult7.StringResult;
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            db.TransactionManager.QueueForGraphicsFlush();

                                                        }
                                                        else if (pResult7.StringResult == string.Empty)
                                                        {
                                                            AddCOGOPt(
                                                                new Point3d(pick_pntX, pick_pntY, pick_elev),
                                                                pointDescUpdated,
                                                                pick_elev, pointNumber);
                                                            // After this flush the loop re-tests the point
                                                            // status and asks for the next location.
                                                            db.TransactionManager.QueueForGraphicsFlush();
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                } while (pprPnt.Status == PromptStatus.OK);
                            }

                        }
                    }
                }
                }
                catch (System.FormatException)
                {
                    ed.WriteMessage("\nValue is not a number.");
                }
                // This method opens objects through this transaction only for reading. The commit
                // ends it on every path that did not throw, including an early cancellation where
                // nothing was created, and after a value that is not a number, keeping the points
                // already placed.
                trans.Commit();
            }
        }
    }
}
