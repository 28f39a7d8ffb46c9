/*
 * Two interactive commands place COGO points at elevations interpolated, or extrapolated, from two
 * picked COGO points. The first command measures plan distance from the first point along the line
 * toward the second. The second measures station distance along a picked alignment. Each command
 * reads point settings once and opens one transaction, then loops: pick a location, compute its
 * elevation from a fixed gradient, add a main point, then add a companion point a chosen offset
 * square to the line with its own Z delta and description. Answers typed in one pass become the
 * bracketed defaults for the next, and the loop ends when a point pick or any other prompt returns
 * a status other than OK.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using System;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Registers the command that interpolates along the straight line between two COGO points.
        /// Every path through the nested branches asks the same prompts in the same order: main
        /// description, offset, Z delta, companion description. The branches differ only in whether
        /// a typed answer replaces the remembered default before it is used, so a change to the
        /// geometry has to be made in all eight copies.
        /// </summary>
        [CommandMethod("SetOffsetCOGOPt")]
        public static void SetOffsetCOGOPt()
        {
            // Works on the drawing that is active when the command starts; db and ed are taken
            // once and reused for every prompt and graphics flush inside the loop.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            // Get Point Settings
            string[] getVals = GetPointSettings();
            // Index 0 is passed as the style argument to every AddCOGOPt call below, and index 1
            // seeds both description defaults.
            string sPointStyle = getVals[0];
            string sPointDesc = getVals[1];
            // The companion points keep a separate remembered description, seeded from the same
            // value. Typing a new main description therefore does not change the default offered
            // for the companion, and the reverse is also true.
            string sPointDesc2 = getVals[1];
            string sPointOffset = "0.00";
            string sPointZOffset = "0.00";

            // One transaction spans the whole command, including the picking loop, and here it
            // only opens the two picked points for reading. It is committed at the end whether the
            // loop finished, a selection was cancelled or a typed value was not a number. If any
            // other exception escapes, the using block disposes the transaction without committing it.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.EditorInput.PromptEntityOptions StartPtOpion = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a COGO point: ");
                StartPtOpion.SetRejectMessage("\nObject must be a COGO point.");
                StartPtOpion.AddAllowedClass(typeof(CogoPoint), true);
                // Any status other than OK, such as Esc or an empty pick, skips everything below
                // and goes straight to the commit, so nothing is placed.
                Autodesk.AutoCAD.EditorInput.PromptEntityResult StartPtResult = ed.GetEntity(StartPtOpion);

                if (StartPtResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    // The prompt accepts only COGO points, so the as cast always succeeds.
                    CogoPoint StartCOGOPt = tr.GetObject(StartPtResult.ObjectId, OpenMode.ForRead) as CogoPoint;
                    Point3d StartPt = StartCOGOPt.Location;
                    // Elevation is the only height the interpolation uses. Location is kept as a
                    // whole Point3d because every later distance is measured from it.
                    double StartPtE = StartCOGOPt.Elevation;

                    Autodesk.AutoCAD.EditorInput.PromptEntityOptions EndPtOpion = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a COGO point: ");
                    EndPtOpion.SetRejectMessage("\nObject must be a COGO point.");
                    EndPtOpion.AddAllowedClass(typeof(CogoPoint), true);
                    Autodesk.AutoCAD.EditorInput.PromptEntityResult EndPtResult = ed.GetEntity(EndPtOpion);

                    if (EndPtResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        // The same cast rule applies to the second point. Picking the same COGO
                        // point twice makes the distance below zero.
                        CogoPoint EndCOGOPt = tr.GetObject(EndPtResult.ObjectId, OpenMode.ForRead) as CogoPoint;
                        Point3d EndPt = EndCOGOPt.Location;
                        double EndPtE = EndCOGOPt.Elevation;

                        double FullSDist = new Point2d(StartPt.X, StartPt.Y).GetDistanceTo(new Point2d(EndPt.X, EndPt.Y));
                        double E1DiffE = (EndPtE - StartPtE);
                        // Gradient is rise per unit of that distance. For example, a start at
                        // 100.00 and an end 50 units away at 102.00 give E1DiffE = 2 and Gradient
                        // = 0.04. When FullSDist is 0, double division gives infinity or NaN
                        // instead of throwing, and every elevation derived from it is infinite or
                        // NaN as well.
                        double Gradient = E1DiffE / FullSDist;

                        // Declared outside the loop because the do-while condition reads it after
                        // each pass.
                        // A typed offset or Z delta that is not a number ends the loop here
                        // instead of leaving the using block, so the points already added are
                        // still committed.
                        try
                        {
                        Autodesk.AutoCAD.EditorInput.PromptPointResult OnPt;
                        // Each pass adds one main point and one companion point. The two selected
                        // COGO points and the gradient stay the same for every pass.
                        do
                        {
                            Autodesk.AutoCAD.EditorInput.PromptPointOptions PtOn = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("");
                            PtOn.Message = "\nSelect the center point of COGO point:";
                            OnPt = doc.Editor.GetPoint(PtOn);
                            // Leaving on any non-OK status, such as Esc or Enter with no point,
                            // ends the command, as does Esc at any later prompt. The while
                            // condition at the bottom therefore only ever sees OK.
                            if (OnPt.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                break;
                            // The picked location is both the main point's position and the base
                            // for the companion. Its distance is measured in plan along the line
                            // from the first COGO point toward the second, so a pick behind the
                            // start gives a negative distance and extrapolates the grade backwards.
                            Point3d OffsetPt = OnPt.Value;

                            // Get the elevation to add
                            double SDist = new Vector3d(OffsetPt.X - StartPt.X, OffsetPt.Y - StartPt.Y, 0).DotProduct(new Vector3d(EndPt.X - StartPt.X, EndPt.Y - StartPt.Y, 0).GetNormal());
                            // Elevation is the start elevation plus distance times gradient,
                            // rounded to two decimals with Math.Round's default midpoint-to-even
                            // rule. With the example above, a pick 20 units from the start gives
                            // 100 + 20 × 0.04 = 100.80. A pick 60 units away extrapolates past the
                            // end point to 102.40.
                            double NewPtE = Math.Round(StartPtE + (SDist * Gradient), 2);


                            // The prompt echoes the remembered description in angle brackets.
                            // AllowSpaces lets the answer contain spaces instead of ending at the
                            // first one.
                            Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc + ">: ");
                            pDescO3Ins.AllowSpaces = true;
                            Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res = doc.Editor.GetString(pDescO3Ins);
                            if (pDescO3Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                break;
                            // Escape here or at any later prompt ends the command; points
                            // already added are committed. An empty answer keeps
                            // the remembered description. Both branches then add the point with
                            // identical arguments; the non-empty branch first stores the new text
                            // so later passes offer it.
                            if (pDescO3Res.StringResult != string.Empty)
                            {
                                // Overwriting sPointDesc here is what carries the new description
                                // into the next pass and into the bracketed default.
                                sPointDesc = pDescO3Res.StringResult;

                                // Add the point
                                AddCOGOPt(OffsetPt, sPointDesc, NewPtE, sPointStyle);

                                // Update graphics
                                db.TransactionManager.QueueForGraphicsFlush();

                                // Offset
                                Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nOffset<" + sPointOffset + ">: ");
                                // AllowSpaces is not set on the offset prompt, so a space ends the
                                // input the same way Enter does.
                                Autodesk.AutoCAD.EditorInput.PromptResult pDistRes = ed.GetString(pDist1);
                                if (pDistRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                    break;

                                // A typed offset replaces the default for this pass and all later
                                // passes. An empty answer falls through to the else branch, which
                                // parses the remembered text instead.
                                if (pDistRes.StringResult != string.Empty)
                                {
                                    sPointOffset = pDistRes.StringResult;
                                    double PointOffset = Convert.ToDouble(sPointOffset);

                                    // Offset Z
                                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                    // The Z delta is added to the interpolated elevation of this
                                    // pass, not to either COGO point. The companion therefore
                                    // follows the same grade, shifted up or down by a constant
                                    // amount.
                                    Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                    if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        break;

                                    if (pDist1Res.StringResult != string.Empty)
                                    {
                                        sPointZOffset = pDist1Res.StringResult;
                                        // Parsed with the same culture rules as the offset. Text
                                        // such as "-0.15" is accepted, and a negative value puts
                                        // the companion below the main point.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);

                                        // The direction comes from the two selected COGO points,
                                        // not from the picked location. Every companion in this
                                        // command is therefore offset square to the same
                                        // start-to-end line.
                                        double Angle = GetAngle(StartPt, EndPt);
                                        // The result is treated as radians, because a quarter turn
                                        // of Math.PI / 2 is added to it on the next line.
                                        double RAng = D2R(Angle);
                                        // Turning the line direction a quarter turn gives a
                                        // direction square to the start-to-end line, so the
                                        // companion sits beside the line rather than along it.
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        // For example, an interpolated 100.80 with a Z delta of
                                        // -0.15 gives a companion elevation of 100.65. This sum is
                                        // not rounded again, so a Z delta with more than two
                                        // decimals carries through.
                                        double PointZElevation = NewPtE + PointZOffset;
                                        // The companion position is built from the picked
                                        // location, the quarter-turned angle and the offset
                                        // distance parsed above.
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        // As for the main point, both branches add the companion
                                        // with identical arguments. The first branch only
                                        // remembers the new description for later passes.
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // The companion uses the same style as the main point.
                                            // Its elevation is the interpolated value plus the Z
                                            // delta, not a value interpolated at the companion's
                                            // own position.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // With an empty answer, the companion takes the
                                            // description typed in an earlier pass, or the initial
                                            // setting if none was typed.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }


                                    }
                                    else if (pDist1Res.StringResult == string.Empty)
                                    {
                                        // Reached when Enter was pressed at the Z delta prompt.
                                        // The remembered text is parsed instead: "0.00" on the
                                        // first pass, or the last Z delta typed.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);
                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        // Same construction as in the typed-Z branch; only the
                                        // source of PointZOffset differs.
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // This copy runs when an offset was typed but the Z
                                            // delta was defaulted and a companion description was
                                            // typed.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Offset typed, Z delta and companion description both
                                            // defaulted.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }


                                }
                                else if (pDistRes.StringResult == string.Empty)
                                {
                                    // Enter at the offset prompt reuses the last offset typed in
                                    // this run of the command, or 0 if none was typed yet.
                                    double PointOffset = Convert.ToDouble(sPointOffset);

                                    // Offset Z
                                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                    Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                    if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        break;

                                    if (pDist1Res.StringResult != string.Empty)
                                    {
                                        sPointZOffset = pDist1Res.StringResult;
                                        // A Z delta typed here becomes the default even though the
                                        // offset was defaulted; the two defaults are remembered
                                        // independently.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);

                                        // The perpendicular angle is recomputed on each pass even
                                        // though StartPt and EndPt never change inside the loop,
                                        // so it is the same for every companion.
                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // Offset defaulted, Z delta typed, companion
                                            // description typed.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Offset defaulted, Z delta typed, companion
                                            // description defaulted.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }


                                    }
                                    else if (pDist1Res.StringResult == string.Empty)
                                    {
                                        // Both offset and Z delta come from the remembered
                                        // defaults here. Pressing Enter through every prompt
                                        // repeats the previous pass's companion settings at the
                                        // new location.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);
                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        // With every answer defaulted, only the picked location
                                        // and its interpolated elevation differ from the previous
                                        // pass's companion.
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // Offset and Z delta defaulted, companion description
                                            // typed.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Every prompt in this pass was answered with Enter
                                            // except the point pick.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }


                                }


                            }
                            else if (pDescO3Res.StringResult == string.Empty)
                            {
                                // With an empty main description, the point uses the remembered
                                // sPointDesc, which is the initial setting until a description has
                                // been typed.
                                AddCOGOPt(OffsetPt, sPointDesc, NewPtE, sPointStyle);

                                // Update graphics
                                db.TransactionManager.QueueForGraphicsFlush();

                                // Offset
                                Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nOffset<" + sPointOffset + ">: ");
                                // From here down, the prompt tree repeats the one under the
                                // typed-description branch. Only the main description was
                                // defaulted.
                                Autodesk.AutoCAD.EditorInput.PromptResult pDistRes = ed.GetString(pDist1);
                                if (pDistRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                    break;

                                if (pDistRes.StringResult != string.Empty)
                                {
                                    sPointOffset = pDistRes.StringResult;
                                    // A typed offset is stored before parsing; a value that
                                    // fails to parse ends the command.
                                    double PointOffset = Convert.ToDouble(sPointOffset);

                                    // Offset Z
                                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                    Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                    if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        break;

                                    if (pDist1Res.StringResult != string.Empty)
                                    {
                                        sPointZOffset = pDist1Res.StringResult;
                                        // Typed Z delta after a defaulted main description and a
                                        // typed offset.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);

                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        // The companion is placed from OffsetPt, the same location
                                        // the main point was given, so the offset is measured from
                                        // the main point.
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // Defaulted main description, typed offset, typed Z
                                            // delta, typed companion description.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Defaulted main description, typed offset and Z
                                            // delta, defaulted companion description.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }


                                    }
                                    else if (pDist1Res.StringResult == string.Empty)
                                    {
                                        // Defaulted main description and Z delta, typed offset.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);
                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // Defaulted main description and Z delta, typed
                                            // offset, typed companion description.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Defaulted main description, Z delta and companion
                                            // description, typed offset.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }


                                }
                                else if (pDistRes.StringResult == string.Empty)
                                {
                                    // Defaulted main description and offset; the remembered offset
                                    // text is parsed.
                                    double PointOffset = Convert.ToDouble(sPointOffset);

                                    // Offset Z
                                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                    Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                    if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        break;

                                    if (pDist1Res.StringResult != string.Empty)
                                    {
                                        sPointZOffset = pDist1Res.StringResult;
                                        // Defaulted main description and offset, typed Z delta.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);

                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // Defaulted main description and offset, typed Z
                                            // delta, typed companion description.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Defaulted main description, offset and companion
                                            // description, typed Z delta.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }


                                    }
                                    else if (pDist1Res.StringResult == string.Empty)
                                    {
                                        // Every answer defaulted: main description, offset and Z
                                        // delta all come from earlier passes or the initial
                                        // values.
                                        double PointZOffset = Convert.ToDouble(sPointZOffset);
                                        double Angle = GetAngle(StartPt, EndPt);
                                        double RAng = D2R(Angle);
                                        double ROffsetAngle = RAng + (Math.PI / 2);
                                        double PointZElevation = NewPtE + PointZOffset;
                                        Point3d PointO3 = PolarPoints(OffsetPt, ROffsetAngle, PointOffset);

                                        // Get the description for this new point
                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDescO3Ins1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                        pDescO3Ins1.AllowSpaces = true;
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDescO3Res1 = doc.Editor.GetString(pDescO3Ins1);
                                        if (pDescO3Res1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;
                                        if (pDescO3Res1.StringResult != string.Empty)
                                        {
                                            sPointDesc2 = pDescO3Res1.StringResult;
                                            // Only the companion description was typed in this
                                            // pass.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pDescO3Res1.StringResult == string.Empty)
                                        {
                                            // Every answer after the point pick was defaulted, so
                                            // the main and companion points repeat the previous
                                            // pass's descriptions and offsets at the new location.
                                            AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                            // Update graphics
                                            db.TransactionManager.QueueForGraphicsFlush();
                                        }
                                    }


                                }


                            }
                        } while (OnPt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK);
                        }
                        catch (System.FormatException)
                        {
                            ed.WriteMessage("\nValue is not a number.");
                        }
                    }
                }

                // Reached after the loop ends or after any selection was cancelled. It closes the
                // transaction that held the two COGO points open for reading.
                tr.Commit();
            }
        }

        /// <summary>
        /// Registers the alignment command. The gradient comes from the stations of two COGO points
        /// along a picked alignment, and distance is measured as station difference rather than
        /// straight distance. Each companion is offset square to the alignment's local direction at
        /// the picked station, so companions follow curves instead of one fixed line.
        /// </summary>
        [CommandMethod("SetOffsetCOGOPtAlignment")]
        public static void SetOffsetCOGOPtAlignment()
        {
            // Works on the active drawing; db and ed are taken once and reused through the loop.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // Get Point Settings

            string[] getVals = GetPointSettings();
            string sPointStyle = getVals[0];
            string sPointDesc = getVals[1];
            // The companion again keeps its own description default, seeded from the same setting
            // as the main point.
            string sPointDesc2 = getVals[1];
            // Offset and Z delta defaults start as "0.00" text and are echoed in the prompts.
            string sPointOffset = "0.00";
            string sPointZOffset = "0.00";

            // One transaction spans the alignment and COGO point selections and the whole loop. It
            // is committed after the catch block as well as after a normal exit.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.EditorInput.PromptEntityOptions AlignOpion = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect an alignment:");
                Autodesk.AutoCAD.EditorInput.PromptEntityResult AlignResult = ed.GetEntity(AlignOpion);
                // A status other than OK goes straight to the commit with nothing placed.
                if (AlignResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    ObjectId AlignID = AlignResult.ObjectId;
                    // The as cast gives null for an entity that is not an Alignment. The first
                    // call on Align is outside the try block, so the resulting exception is not
                    // caught here.
                    Alignment Align = tr.GetObject(AlignID, OpenMode.ForRead) as Alignment;

                    // Get First COGO Point along the alignment
                    Autodesk.AutoCAD.EditorInput.PromptEntityOptions StartPtOpion = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a COGO point on alignment: ");
                    StartPtOpion.SetRejectMessage("\nObject must be a COGO point.");
                    StartPtOpion.AddAllowedClass(typeof(CogoPoint), true);
                    Autodesk.AutoCAD.EditorInput.PromptEntityResult StartPtResult = ed.GetEntity(StartPtOpion);

                    // Cancelling either COGO point selection skips the loop and ends the command.
                    if (StartPtResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        CogoPoint StartCOGOPt = tr.GetObject(StartPtResult.ObjectId, OpenMode.ForRead) as CogoPoint;
                        double StartPtX = StartCOGOPt.Location.X;
                        double StartPtY = StartCOGOPt.Location.Y;
                        // As in the straight-line command, only the Elevation property supplies
                        // height. The station is taken from Location below.
                        double StartPtE = StartCOGOPt.Elevation;

                        // Get Second COGO Point along the alignment

                        Autodesk.AutoCAD.EditorInput.PromptEntityOptions EndPtOpion = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a COGO point on alignment: ");
                        EndPtOpion.SetRejectMessage("\nObject must be a COGO point.");
                        EndPtOpion.AddAllowedClass(typeof(CogoPoint), true);
                        Autodesk.AutoCAD.EditorInput.PromptEntityResult EndPtResult = ed.GetEntity(EndPtOpion);

                        if (EndPtResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            CogoPoint EndCOGOPt = tr.GetObject(EndPtResult.ObjectId, OpenMode.ForRead) as CogoPoint;
                            double EndPtX = EndCOGOPt.Location.X;
                            double EndPtY = EndCOGOPt.Location.Y;
                            // The two elevations define the grade. Their order decides its sign,
                            // together with the order of the stations.
                            double EndPtE = EndCOGOPt.Elevation;

                            // Get Distance along the alignment

                            double sDist1 = Align.GetDistAtPoint(StartCOGOPt.Location);
                            double sDist2 = Align.GetDistAtPoint(EndCOGOPt.Location);

                            // Calculate the Distance between the station distances
                            double FullSDist = sDist2 - sDist1;
                            // FullSDist is negative when the second point has the lower station.
                            // The gradient's sign flips with it, so computed elevations still
                            // match both COGO points.
                            double E1DiffE = EndPtE - StartPtE;
                            // For example, stations 120 and 220 with elevations 50.00 and 53.00
                            // give FullSDist 100 and Gradient 0.03. Equal stations make FullSDist
                            // 0, and the division gives infinity or NaN instead of throwing.
                            double Gradient = E1DiffE / FullSDist;
                            
                            // The try block covers only the picking loop. Any exception inside it,
                            // such as unparsable offset text or a failing alignment call, is
                            // written to the command line and ends the loop, after which control
                            // still reaches the commit.
                            try
                            {
                                // Declared outside the loop because the while condition reads it
                                // after each pass.
                                Autodesk.AutoCAD.EditorInput.PromptPointResult PtOnRes;
                                do
                                {
                                    Autodesk.AutoCAD.EditorInput.PromptPointOptions PtOn = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("");
                                    PtOn.Message = "\nSelect the center point of COGO point along the alignment:";
                                    PtOnRes = doc.Editor.GetPoint(PtOn);
                                    // A non-OK pick ends the command, so the while condition below
                                    // only ever sees OK.
                                    if (PtOnRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        break;
                                    // The picked location is used as-is for the main point's
                                    // position, even if it does not lie exactly on the alignment;
                                    // its station is that of the closest point on the alignment.
                                    Point3d OnPt = PtOnRes.Value;

                                    // Get Station Distance
                                    double StationDist = Align.GetDistAtPoint(Align.GetClosestPointTo(OnPt, false));

                                    // Station offset from the first COGO point, signed. With the
                                    // example stations, a pick at station 170 gives 50 and an
                                    // elevation of 51.50. A pick at 250 extrapolates to 53.90, and
                                    // one at 100 gives -20 and 49.40.
                                    double StaDist = StationDist - sDist1;
                                    // Rounded to two decimals with the default midpoint-to-even
                                    // rule. Only the main elevation is rounded; the companion adds
                                    // its Z delta to this rounded value.
                                    double NewPtE = Math.Round(StartPtE + (StaDist * Gradient), 2);

                                    // Prompt echoes the remembered main description; AllowSpaces
                                    // keeps spaces in the answer.
                                    Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc + ">: ");
                                    AlignPtDesc.AllowSpaces = true;
                                    Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes = doc.Editor.GetString(AlignPtDesc);
                                    if (AlignPtRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                        break;

                                    // Escape here or at any later prompt ends the loop; points
                                    // already added are committed. An empty answer keeps the
                                    // default. Both branches place the main point identically, and
                                    // the non-empty one first stores the new text for later
                                    // passes.
                                    if (AlignPtRes.StringResult != string.Empty)
                                    {
                                        sPointDesc = AlignPtRes.StringResult;
                                        // Main point at the picked location and interpolated
                                        // elevation, added before any offset prompt, so the offset
                                        // answers affect only the companion.
                                        AddCOGOPt(OnPt, sPointDesc, NewPtE, sPointStyle);

                                        // Update graphics
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        // The alignment is sampled 0.1 beyond the picked station
                                        // to get a direction. This happens once per pass, before
                                        // the offset prompts, so every branch below uses the same
                                        // angle.
                                        // Near the alignment's end the step stops at its length.
                                        double SPlus10 = Math.Min(StationDist + 0.1, Align.Length);
                                        Point3d Dir_Pt = Align.GetPointAtDist(SPlus10);
                                        // The angle runs between the alignment points 0.1 apart
                                        // that end there, which approximates the direction of
                                        // travel at the picked station, also for a pick off the
                                        // alignment or at its very end.
                                        double PointAngle = GetAngle(Align.GetPointAtDist(SPlus10 - 0.1), Dir_Pt);
                                        // The result is treated as radians, since a quarter turn
                                        // of Math.PI / 2 is added to it below.
                                        double RAng = D2R(PointAngle);

                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nOffset<" + sPointOffset + ">: ");
                                        // The offset prompt does not allow spaces, so a space ends
                                        // the input like Enter.
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDistRes = ed.GetString(pDist1);
                                        if (pDistRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;

                                        // A typed offset replaces the default; an empty answer
                                        // falls to the else branch, which parses the remembered
                                        // text.
                                        if (pDistRes.StringResult != string.Empty)
                                        {
                                            sPointOffset = pDistRes.StringResult;
                                            // Text that does not parse as a number throws here;
                                            // the catch block prints it and the command stops
                                            // prompting.
                                            double PointOffset = Convert.ToDouble(sPointOffset);

                                            // Offset Z                                           
                                            Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                            // The Z delta shifts only the companion's elevation
                                            // relative to the interpolated main elevation.
                                            Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                            if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                break;

                                            if (pDist1Res.StringResult != string.Empty)
                                            {
                                                sPointZOffset = pDist1Res.StringResult;
                                                // A typed Z delta becomes the default for later
                                                // passes whichever branch reaches it.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);

                                                // A quarter turn from the local direction puts the
                                                // companion square to the alignment at this station.
                                                // On a curve, each pass therefore gets its own
                                                // offset direction.
                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                // For example, 51.50 with a Z delta of 0.25 gives a
                                                // companion at 51.75.
                                                double PointZElevation = NewPtE + PointZOffset;
                                                // The companion is built from the picked location,
                                                // not from the alignment point at the same station.
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                // Companion description prompt; only a non-empty
                                                // answer replaces its remembered default.
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    // Remembering the companion description here carries
                                                    // it into the next pass.
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Offset typed, Z delta typed, companion description
                                                    // typed.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Offset and Z delta typed, companion description
                                                    // defaulted.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }
                                            else if (pDist1Res.StringResult == string.Empty)
                                            {
                                                // The Z delta was defaulted, so the remembered text
                                                // is parsed: "0.00" on the first pass.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);
                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                // Same placement rule as the typed-Z branch; only
                                                // PointZOffset's source differs.
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Offset typed, Z delta defaulted, companion
                                                    // description typed.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Offset typed, Z delta and companion description
                                                    // defaulted.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }


                                        }
                                        else if (pDistRes.StringResult == string.Empty)
                                        {
                                            // Enter at the offset prompt reuses the last offset
                                            // typed in this run of the command, or 0.
                                            double PointOffset = Convert.ToDouble(sPointOffset);

                                            // Offset Z                                           
                                            Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                            Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                            if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                break;

                                            if (pDist1Res.StringResult != string.Empty)
                                            {
                                                sPointZOffset = pDist1Res.StringResult;
                                                // Offset defaulted, Z delta typed and stored as the
                                                // new default.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);

                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                // The companion again sits square to the local
                                                // direction computed before the prompts.
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Offset defaulted, Z delta typed, companion
                                                    // description typed.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Offset defaulted, Z delta typed, companion
                                                    // description defaulted.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }
                                            else if (pDist1Res.StringResult == string.Empty)
                                            {
                                                // Offset and Z delta both defaulted; accepting every
                                                // prompt repeats the previous pass's companion
                                                // settings at the new station.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);
                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Offset and Z delta defaulted, companion
                                                    // description typed.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Offset, Z delta and companion description all
                                                    // defaulted.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }


                                        }


                                    }
                                    else if (AlignPtRes.StringResult == string.Empty)
                                    {
                                        
                                        // With an empty main description, the point takes the
                                        // remembered sPointDesc, which is the initial setting
                                        // until one is typed. The prompts below repeat the tree
                                        // under the typed-description branch.
                                        AddCOGOPt(OnPt, sPointDesc, NewPtE, sPointStyle);

                                        // Update graphics
                                        db.TransactionManager.QueueForGraphicsFlush();

                                        // The direction is sampled the same way as in the
                                        // typed-description branch: 0.1 beyond the picked station.
                                        double SPlus10 = Math.Min(StationDist + 0.1, Align.Length);
                                        Point3d Dir_Pt = Align.GetPointAtDist(SPlus10);
                                        double PointAngle = GetAngle(Align.GetPointAtDist(SPlus10 - 0.1), Dir_Pt);
                                        double RAng = D2R(PointAngle);

                                        Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nOffset<" + sPointOffset + ">: ");
                                        // Same offset prompt and default rules as above.
                                        Autodesk.AutoCAD.EditorInput.PromptResult pDistRes = ed.GetString(pDist1);
                                        if (pDistRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                            break;

                                        if (pDistRes.StringResult != string.Empty)
                                        {
                                            sPointOffset = pDistRes.StringResult;
                                            // A typed offset is stored before parsing; a parse
                                            // failure is caught below and ends the loop.
                                            double PointOffset = Convert.ToDouble(sPointOffset);

                                            // Offset Z                                           
                                            Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                            Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                            if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                break;

                                            if (pDist1Res.StringResult != string.Empty)
                                            {
                                                sPointZOffset = pDist1Res.StringResult;
                                                // Defaulted main description, typed offset, typed Z
                                                // delta.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);

                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                // Companion placed from the picked location along
                                                // the quarter-turned local direction.
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Defaulted main description; offset, Z delta and
                                                    // companion description typed.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Defaulted main and companion descriptions, typed
                                                    // offset and Z delta.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }
                                            else if (pDist1Res.StringResult == string.Empty)
                                            {
                                                // Defaulted main description and Z delta, typed
                                                // offset.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);
                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Defaulted main description and Z delta, typed
                                                    // offset and companion description.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Defaulted main description, Z delta and companion
                                                    // description, typed offset.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }


                                        }
                                        else if (pDistRes.StringResult == string.Empty)
                                        {
                                            // Defaulted main description and offset; the
                                            // remembered offset text is parsed again on each pass.
                                            double PointOffset = Convert.ToDouble(sPointOffset);

                                            // Offset Z                                           
                                            Autodesk.AutoCAD.EditorInput.PromptStringOptions pDist2 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nZDelta<" + sPointZOffset + ">: ");
                                            Autodesk.AutoCAD.EditorInput.PromptResult pDist1Res = ed.GetString(pDist2);
                                            if (pDist1Res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                break;

                                            if (pDist1Res.StringResult != string.Empty)
                                            {
                                                sPointZOffset = pDist1Res.StringResult;
                                                // Defaulted main description and offset, typed Z
                                                // delta.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);

                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Defaulted main description and offset, typed Z
                                                    // delta and companion description.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Defaulted main description, offset and companion
                                                    // description, typed Z delta.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }
                                            else if (pDist1Res.StringResult == string.Empty)
                                            {
                                                // Every answer after the point pick defaulted; the
                                                // companion repeats the previous pass's offset and Z
                                                // delta at the new station.
                                                double PointZOffset = Convert.ToDouble(sPointZOffset);
                                                double ROffsetAngle = RAng + (Math.PI / 2);
                                                double PointZElevation = NewPtE + PointZOffset;
                                                Point3d PointO3 = PolarPoints(OnPt, ROffsetAngle, PointOffset);

                                                Autodesk.AutoCAD.EditorInput.PromptStringOptions AlignPtDesc1 = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\n Enter DESC<" + sPointDesc2 + ">: ");
                                                AlignPtDesc1.AllowSpaces = true;
                                                Autodesk.AutoCAD.EditorInput.PromptResult AlignPtRes1 = doc.Editor.GetString(AlignPtDesc1);
                                                if (AlignPtRes1.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                                    break;

                                                // Create point to the right or left
                                                if (AlignPtRes1.StringResult != string.Empty)
                                                {
                                                    sPointDesc2 = AlignPtRes1.StringResult;

                                                    // Only the companion description was typed in this
                                                    // pass.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (AlignPtRes1.StringResult == string.Empty)
                                                {
                                                    // Enter at every prompt after the pick: both points
                                                    // reuse the remembered descriptions, offset and Z
                                                    // delta.
                                                    AddCOGOPt(PointO3, sPointDesc2, PointZElevation, sPointStyle);

                                                    // Update graphics
                                                    db.TransactionManager.QueueForGraphicsFlush();
                                                }

                                            }


                                        }


                                    }


                                } while (PtOnRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK);


                            }
                            catch (System.Exception ex)
                            {
                                // Exception.ToString writes the type, message and stack trace to
                                // the command line. Control then leaves the catch and reaches the
                                // commit below.
                                ed.WriteMessage(Convert.ToString(ex));
                            }

                        }

                    }
                }

                // Reached after a normal loop exit, a cancelled selection or a caught exception.
                // An exception thrown outside the try block skips it, and the using block disposes
                // the transaction uncommitted.
                tr.Commit();
            }
        }
    }
}
