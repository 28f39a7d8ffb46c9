/*
 * Places survey points along and beside a sloped line defined by two picked COGO points. The two
 * picks give a segment in plan and a slope from their elevations. Each later pick is projected
 * onto that segment, the elevation there is interpolated from the first point, and a point at the
 * projection is passed to AddCOGOPt. The user then chooses delta or percent grade, and a second
 * point at the raw pick is passed to AddCOGOPt too, with an elevation derived from the line
 * elevation. The method, both descriptions, the grade and the Z delta carry over as local defaults
 * from pick to pick, and one transaction spans the whole run.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Microsoft.VisualBasic;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Colors;
using System.Windows.Forms;
using AcadDb3 = Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    //--------------------------------------------------------------------
    {

        /// <summary>
        /// The CommandMethod attribute registers this static method under the command name
        /// SetCLCOGOPt. It takes no arguments and gets every input through editor prompts.
        /// </summary>
        [CommandMethod("SetCLCOGOPt")]
        public static void SetCLCOGOPt()

        {
            // MdiActiveDocument is read once, and every later prompt and database access in this
            // run goes through this document.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            // db supplies the transaction manager. The transaction below spans both COGO point
            // picks and the whole picking loop.
            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;
            // Index 0 is used as pickDesc for every point created. Index 1 seeds both description
            // defaults, and index 2 seeds the grade default.
            string[] myArray;
            // The array must hold at least three entries because indexes 0, 1 and 2 are read next.
            // A shorter array throws IndexOutOfRangeException before any prompt appears.
            myArray = GetPointSettings();
            string cogoDesc = myArray[1];
            // cogoDesc holds the default for the point on the line and strCDesc the default for
            // the offset point. They start equal but are updated independently.
            string strCDesc = myArray[1];
            string pickDesc = myArray[0];
            // These defaults live outside the loop. Each accepted entry replaces them, so the next
            // pick offers the last value typed.
            string calcType = "d";
            string strGrade = myArray[2];
            // This is the starting Z delta offered until the user enters another.
            string strZrise = "0.00";
            //---Get CogoPoint

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The first pick is the base end. Its elevation Z1 is where every interpolation
                // starts, and its XY becomes vertex 0 of the segment.
                PromptEntityOptions eO = new PromptEntityOptions("\nSelect a COGO point: ");
                eO.SetRejectMessage("\nSelected object is not a COGO point.");
                // The true argument asks for an exact class match, so only CogoPoint itself is
                // accepted. SetRejectMessage comes first because AddAllowedClass throws when no
                // reject message has been set.
                eO.AddAllowedClass(typeof(CogoPoint), true);
                PromptEntityResult eR = ed.GetEntity(eO);
                // Leaving here disposes the transaction without committing, so nothing is written
                // to the drawing.
                if (eR.Status != PromptStatus.OK)
                    return;
                // The prompt accepts only COGO points, so the cast always succeeds.
                CogoPoint cPt = (CogoPoint)tr.GetObject(eR.ObjectId, OpenMode.ForRead);
                // Only plan X and Y come from Location. They form the segment's first vertex and
                // the origin of every distance measured along it.
                double X1 = cPt.Location.X;
                double Y1 = cPt.Location.Y;
                // Elevation comes from the COGO point's Elevation property, not from Location.Z.
                double Z1 = cPt.Elevation;


                // The second prompt repeats the same filter. Nothing prevents picking the first
                // point again, and the two ends then share X and Y.
                PromptEntityOptions eO1 = new PromptEntityOptions("\nSelect a COGO point: ");
                eO1.SetRejectMessage("\nSelected object is not a COGO point.");
                eO1.AddAllowedClass(typeof(CogoPoint), true);
                PromptEntityResult eR1 = ed.GetEntity(eO1);
                // Cancelling here also returns before AddCOGOPt has been called in this run.
                if (eR1.Status != PromptStatus.OK)
                    return;
                // The direct cast relies on the same class filter as the first prompt.
                CogoPoint cPt1 = (CogoPoint)tr.GetObject(eR1.ObjectId, OpenMode.ForRead);
                // X2 and Y2 become vertex 1, the far end of the segment that every later pick is
                // projected onto.
                double X2 = cPt1.Location.X;
                double Y2 = cPt1.Location.Y;
                // Z2 is used only to derive the slope. At the far end the interpolation reaches Z1
                // + XYdist * slope, which equals Z2 before rounding.
                double Z2 = cPt1.Elevation;

                // GetDistanceTo on Point2d ignores elevation, so ends at (0,0) and (30,40) give
                // 50. If both ends share X and Y, this is 0. The division below then gives an
                // infinity or NaN rather than an exception, because it is floating-point, and that
                // value reaches every line elevation.
                double XYdist = new Point2d(X1, Y1).GetDistanceTo(new Point2d(X2, Y2));
                // Rise per unit of plan distance from the first point toward the second. For
                // example, Z1 = 100.00, Z2 = 102.00 and XYdist = 50 give 0.04.
                double bearing = (Z2 - Z1) / XYdist;

                // The two-vertex polyline is never added to the database. It only serves as
                // geometry for finding the closest point on the line between the two picks.
                Polyline acPoly = new Polyline(2);
                // Vertex 0 is the first pick and vertex 1 the second, each with zero bulge and
                // zero start and end width, so the polyline is a single straight segment.
                acPoly.AddVertexAt(0, new Point2d(X1, Y1), 0, 0, 0);
                acPoly.AddVertexAt(1, new Point2d(X2, Y2), 0, 0, 0);
                // pPtRes is declared outside the do block because the while condition reads it
                // after each pass.
                PromptPointResult pPtRes;

                //-------------User Prompt loop start
                //-------------------------------------------------------------------user inpuy loop start
                do 
                {
                    // A fresh options object with no keywords and no default is built on each
                    // pass.
                    PromptPointOptions pPtOpts = new PromptPointOptions("\nPick an offset COGO point location: ");

                    pPtRes = ed.GetPoint(pPtOpts);
                    // Any status other than OK, as from Escape, skips the body. The while test
                    // then fails and control reaches endPicks, where the transaction is still
                    // committed.
                    if (pPtRes.Status == PromptStatus.OK)

                    {
                        // allPXoff and allPYoff keep the raw pick, which is where the offset point
                        // is placed. The line point goes to the projection instead.
                        double allPXoff = pPtRes.Value.X;
                        double allPYoff = pPtRes.Value.Y;
                        // With extend set to false, the result is clamped to the segment. A pick
                        // beyond either end lands on that end point, not on the extended line.
                        Point3d ictPoff = acPoly.GetClosestPointTo(pPtRes.Value, false);
                        // With the segment from (0,0) to (30,40), a pick at (20,10) projects to
                        // (12,16). That projection lies 20 from the first point, and the pick
                        // itself lies 10 from the projection in plan.
                        double icPXoff = ictPoff.X;
                        // A pick past the far end, such as (60,80), clamps to (30,40). The
                        // distance is then 50 and the line elevation reaches Z2, here 102.00.
                        double icPYoff = ictPoff.Y;
                        // The distance is measured in plan from the first selected point, so the
                        // interpolation always runs from Z1. The order of the two selections sets
                        // which end is the base.
                        double alli2Cdist = new Point2d(X1, Y1).GetDistanceTo(new Point2d(icPXoff, icPYoff));
                        // Interpolated line elevation, rounded to two decimals. With the numbers
                        // above, a projection 20 from the first point gives 100.00 + 20 * 0.04 =
                        // 100.80.
                        double alli2CZ = Math.Round(Z1 + (alli2Cdist * bearing), 2);

                        // The line description default is shown in angle brackets. AllowSpaces
                        // lets a description contain spaces; without it, a space would end the
                        // input like Enter.
                        PromptStringOptions pPtStrOpts = new PromptStringOptions("\n Enter DESC<" + cogoDesc + ">: ");
                        pPtStrOpts.AllowSpaces = true;
                        // ed was read from acDoc.Editor at the start, so this call and the ed
                        // calls reach the same document's editor.
                        PromptResult strText = acDoc.Editor.GetString(pPtStrOpts);
                        // Escape here jumps straight to endPicks before anything is added for this
                        // pick, so the run ends with only the points of earlier picks.
                        if (strText.Status != PromptStatus.OK) goto endPicks;
                        // An empty reply keeps the previous description. In both branches the line
                        // point is created before the method prompt, so it exists even if no
                        // offset point follows.
                        if (strText.StringResult != string.Empty)
                        { cogoDesc = strText.StringResult;
                            // The line point uses the projected XY with the interpolated elevation
                            // passed separately.
                            AddCOGOPt(ictPoff, cogoDesc, alli2CZ, pickDesc);

                            // Queuing a graphics flush lets the new point appear while the
                            // transaction is still open and the next prompt waits.
                            tr.TransactionManager.QueueForGraphicsFlush();

                            // An empty reply reuses the previous method, which starts as "d".
                            PromptStringOptions pPtcalcTyOpts = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + calcType + ">: ");
                            // The method is asked only after the line point has been passed on.
                            // Whether the reply is typed or empty chooses between the two switch
                            // blocks below, which hold the same cases.
                            var calcType2 = ed.GetString(pPtcalcTyOpts);
                            // Cancelling here ends the run with this pick's line point already
                            // passed to AddCOGOPt but no offset point.
                            if (calcType2.Status != PromptStatus.OK) goto endPicks;
                            // The typed text is stored in calcType before it is tested. So even a
                            // reply that matches neither case becomes the default shown, and
                            // reused, on the next pick.
                            if (calcType2.StringResult != string.Empty)

                            {
                                // calcType keeps the raw reply, so the next method prompt shows it
                                // in its original case, while the switch tests an uppercase copy.
                                calcType = calcType2.StringResult;
                                // The comparison is case-insensitive. Any reply other than g or d
                                // matches no case, so this pick gets only the line point.
                                var controls3 = calcType.ToUpper();
                                // Each case derives iCUZ in its own way and then asks for the
                                // offset description. In every path that is not cancelled, the
                                // offset point is passed to AddCOGOPt exactly once.
                                switch (controls3)
                                {
                                    // "G" is reached by either g or G, since the reply was
                                    // uppercased.
                                    case "G":
                                        // The grade default is shown followed by a percent sign,
                                        // and the reply is read as a percent, not as a ratio.
                                        PromptStringOptions strGrdTextOpt = new PromptStringOptions("\nGrade to pickpoint<" + strGrade + "%>: ");

                                        var strGrdText = ed.GetString(strGrdTextOpt);
                                        // Escape at the grade prompt ends the run. This pick keeps
                                        // its line point and gets no offset point.
                                        if (strGrdText.Status != PromptStatus.OK) goto endPicks;
                                        if (strGrdText.StringResult != string.Empty)
                                        {
                                            double newGrade;
                                            if (!double.TryParse(strGrdText.StringResult, out newGrade)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            // The grade is stored only after it parses, so a
                                            // rejected entry never becomes the default.
                                            strGrade = strGrdText.StringResult;

                                            // A negative grade lowers the offset point below the
                                            // line. For example, -1.5 becomes -0.015, and 10 units
                                            // of plan distance then take 100.80 down to 100.65.
                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            // This is the plan distance from the point on the line
                                            // to the raw pick, whatever their Z values.
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // The grade is entered in percent. For example, 100.80
                                            // + 10 * 2 * 0.01 gives 101.00, rounded to two decimals.
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            // This second DESC prompt belongs to the offset point
                                            // and shows strCDesc, not cogoDesc, as its default.
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            // Cancelling this prompt ends the run without the
                                            // offset point for the current pick.
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            // Both branches pass the same position and elevation.
                                            // They differ only in whether strCDesc is first
                                            // replaced by the typed text.
                                            if (pPtDscRes.StringResult != string.Empty)
                                            { strCDesc = pPtDscRes.StringResult;
                                                // The offset point keeps the raw pick's X and Y,
                                                // with the computed elevation in both Z and the
                                                // elevation argument.
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strGrdText.StringResult == string.Empty)
                                        {
                                            // An empty reply keeps the last grade string. Parsing
                                            // it again gives the same value as on the previous
                                            // pick.
                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            // This is the same distance and elevation step as the
                                            // typed-grade branch, but with the grade stored from
                                            // an earlier pick or from settings.
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // Math.Round with a digit count and no mode rounds a
                                            // midpoint to the even neighbour. A result exactly
                                            // halfway between two hundredths therefore goes to the
                                            // one ending in an even digit.
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            { strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }

                                        }
                                        // break leaves the switch. Control then passes out of the
                                        // branches to the while test, which is still true, so the
                                        // next offset location is asked for.
                                        break;
                                    // "D" is reached by d or D. It adds a fixed rise to the line
                                    // elevation instead of a grade times a distance.
                                    case "D":

                                        // The delta default shows the last accepted Z delta
                                        // exactly as it was typed.
                                        PromptStringOptions strZrTextOpt = new PromptStringOptions("\nZ delta<" + strZrise + ">: ");

                                        var strZrText = ed.GetString(strZrTextOpt);
                                        // Escape here ends the run, again after the line point and
                                        // before the offset point.
                                        if (strZrText.Status != PromptStatus.OK) goto endPicks;
                                        if (strZrText.StringResult != string.Empty)
                                        {
                                            double newZrise;
                                            // As with the grade, newZrise only confirms that the
                                            // text parses. The value used is read again from
                                            // strZrise.
                                            if (!double.TryParse(strZrText.StringResult, out newZrise)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            strZrise = strZrText.StringResult;

                                            // In delta mode the entered value is added directly to
                                            // the line elevation.
                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // Unlike the grade result, this sum is not rounded.
                                            // For example, 100.80 + 0.50 gives 100.80 + 0.5 =
                                            // 101.30 up to floating-point error.
                                            double iCUZ = alli2CZ + zRise;
                                            // From here the delta path matches the grade path: the
                                            // offset description prompt, then the offset point at
                                            // the raw pick with iCUZ as both Z and elevation.
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            { strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strZrText.StringResult == string.Empty)
                                        {
                                            // An empty reply reuses the stored delta, which starts
                                            // as "0.00". That places the offset point at the line
                                            // elevation.
                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // alli2CZ is already rounded to two decimals, so a
                                            // delta with two decimals keeps the sum near two
                                            // decimals. A delta such as 0.125 passes its third
                                            // decimal through, giving 100.925 from 100.80.
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                                tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);

                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        // break returns to the while test. pPtRes still holds this
                                        // pass's accepted pick, so the loop continues.
                                        break;
                                }
                        }
                            else if (calcType2.StringResult == string.Empty)
                            {
                                // With an empty method reply nothing is reassigned. A stored value
                                // that matched neither case on an earlier pick therefore matches
                                // none again, and this pick ends after its line point.
                                var controls3 = calcType.ToUpper();
                                switch (controls3)
                                {
                                    // The G and D cases below follow the same sequences as in the
                                    // typed-method block above; only the way into them differs.
                                    // Any change to an elevation formula must be made in each of
                                    // these blocks.
                                    case "G":
                                        PromptStringOptions strGrdTextOpt = new PromptStringOptions("\nGrade to pickpoint<" + strGrade + "%>: ");

                                        var strGrdText = ed.GetString(strGrdTextOpt);
                                        if (strGrdText.Status != PromptStatus.OK) goto endPicks;
                                        if (strGrdText.StringResult != string.Empty)
                                        {
                                            double newGrade;
                                            if (!double.TryParse(strGrdText.StringResult, out newGrade)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            // A new grade typed here is kept even though the
                                            // method itself was reused.
                                            strGrade = strGrdText.StringResult;

                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strGrdText.StringResult == string.Empty)
                                        {
                                            // The stored grade string is parsed again. It is
                                            // either the settings value or a text that passed
                                            // TryParse on an earlier pick.
                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        break;
                                    // With the method reused as d, the delta prompt still offers
                                    // the last delta and accepts a new one.
                                    case "D":

                                        PromptStringOptions strZrTextOpt = new PromptStringOptions("\nZ delta<" + strZrise + ">: ");

                                        var strZrText = ed.GetString(strZrTextOpt);
                                        if (strZrText.Status != PromptStatus.OK) goto endPicks;
                                        if (strZrText.StringResult != string.Empty)
                                        {
                                            double newZrise;
                                            if (!double.TryParse(strZrText.StringResult, out newZrise)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            strZrise = strZrText.StringResult;

                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // The delta is added as is, so a negative value places
                                            // the offset point below the line: -0.25 from 100.80
                                            // gives 100.55.
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strZrText.StringResult == string.Empty)
                                        {
                                            // The stored delta is either the starting literal or a
                                            // text that passed TryParse on an earlier pick.
                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        // break ends this pick, and the loop then asks for the
                                        // next offset location.
                                        break;
                                }
                            }
                        
                        }
                        else if (strText.StringResult == string.Empty)
                        { AddCOGOPt(ictPoff, cogoDesc, alli2CZ, pickDesc);
                        tr.TransactionManager.QueueForGraphicsFlush();

                            // The method prompt and both switch blocks that follow repeat the
                            // typed-description branch step for step; only cogoDesc is left as it
                            // was.
                            PromptStringOptions pPtcalcTyOpts = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + calcType + ">: ");
                            var calcType2 = ed.GetString(pPtcalcTyOpts);
                            // Cancelling ends the run after this pick's line point, as in the
                            // other branch.
                            if (calcType2.Status != PromptStatus.OK) goto endPicks;
                            // A typed method replaces the stored one for later picks.
                            if (calcType2.StringResult != string.Empty)

                            {
                                // As in the first branch, the typed method replaces calcType
                                // before the switch reads it.
                                calcType = calcType2.StringResult;
                                var controls3 = calcType.ToUpper();
                                // The cases below match those of the first branch, so the offset
                                // point follows the same G and D rules.
                                switch (controls3)
                                {
                                    case "G":
                                        PromptStringOptions strGrdTextOpt = new PromptStringOptions("\nGrade to pickpoint<" + strGrade + "%>: ");

                                        var strGrdText = ed.GetString(strGrdTextOpt);
                                        if (strGrdText.Status != PromptStatus.OK) goto endPicks;
                                        if (strGrdText.StringResult != string.Empty)
                                        {
                                            double newGrade;
                                            // A grade that fails to parse jumps to endPicks with
                                            // the line point of this pick already passed on.
                                            if (!double.TryParse(strGrdText.StringResult, out newGrade)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            strGrade = strGrdText.StringResult;

                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // At a 0 percent grade iCUZ equals the line elevation,
                                            // so the offset point sits level with the line point.
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strGrdText.StringResult == string.Empty)
                                        {
                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        break;
                                    case "D":

                                        PromptStringOptions strZrTextOpt = new PromptStringOptions("\nZ delta<" + strZrise + ">: ");

                                        var strZrText = ed.GetString(strZrTextOpt);
                                        if (strZrText.Status != PromptStatus.OK) goto endPicks;
                                        if (strZrText.StringResult != string.Empty)
                                        {
                                            double newZrise;
                                            if (!double.TryParse(strZrText.StringResult, out newZrise)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            strZrise = strZrText.StringResult;

                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // The offset elevation in delta mode does not depend
                                            // on i2Cdist. However far the pick lies from the line,
                                            // it gets the same rise.
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strZrText.StringResult == string.Empty)
                                        {
                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                    {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        break;
                                }
                            }
                            else if (calcType2.StringResult == string.Empty)
                            {
                                // Both the method and the line description fall back to their
                                // previous values here.
                                var controls3 = calcType.ToUpper();
                                // The switch still asks for a grade or delta on every pick.
                                // Pressing Enter at every prompt therefore places a line point and
                                // an offset point with all the previous values.
                                switch (controls3)
                                {
                                    case "G":
                                        PromptStringOptions strGrdTextOpt = new PromptStringOptions("\nGrade to pickpoint<" + strGrade + "%>: ");

                                        var strGrdText = ed.GetString(strGrdTextOpt);
                                        if (strGrdText.Status != PromptStatus.OK) goto endPicks;
                                        if (strGrdText.StringResult != string.Empty)
                                        {
                                            double newGrade;
                                            if (!double.TryParse(strGrdText.StringResult, out newGrade)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            // As in every grade case, strGrade changes only after
                                            // TryParse accepts the text.
                                            strGrade = strGrdText.StringResult;

                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // In grade mode the offset elevation grows with plan
                                            // distance from the line. At 2 percent, picks 5 and 15
                                            // units away give +0.10 and +0.30 over the line
                                            // elevation.
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strGrdText.StringResult == string.Empty)
                                        {
                                            double allGrade = System.Convert.ToDouble(strGrade) * 0.01;
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = Math.Round(alli2CZ + i2Cdist * allGrade, 2);
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        break;
                                    case "D":

                                        PromptStringOptions strZrTextOpt = new PromptStringOptions("\nZ delta<" + strZrise + ">: ");

                                        var strZrText = ed.GetString(strZrTextOpt);
                                        if (strZrText.Status != PromptStatus.OK) goto endPicks;
                                        if (strZrText.StringResult != string.Empty)
                                        {
                                            double newZrise;
                                            if (!double.TryParse(strZrText.StringResult, out newZrise)) { ed.WriteMessage("\nValue is not a number."); goto endPicks; }
                                            strZrise = strZrText.StringResult;

                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        else if (strZrText.StringResult == string.Empty)
                                        {
                                            double zRise = System.Convert.ToDouble(strZrise);
                                            double i2Cdist = Common.Functions.RtnDistance(ictPoff, pPtRes.Value);
                                            // In delta mode each offset point gets the same rise
                                            // over its own line elevation, whatever its distance
                                            // from the line.
                                            double iCUZ = alli2CZ + zRise;
                                            PromptStringOptions pPtDscOpt = new PromptStringOptions("\n Enter DESC<" + strCDesc + ">: ");
                                            pPtDscOpt.AllowSpaces = true;
                                            PromptResult pPtDscRes = acDoc.Editor.GetString(pPtDscOpt);
                                            if (pPtDscRes.Status != PromptStatus.OK) goto endPicks;
                                            if (pPtDscRes.StringResult != string.Empty)
                                            {
                                                strCDesc = pPtDscRes.StringResult;
                                                AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pPtDscRes.StringResult == string.Empty)
                                            { AddCOGOPt(new Point3d(allPXoff, allPYoff, iCUZ), strCDesc, iCUZ, pickDesc);
                                            tr.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                        // This break is the last in the method chain; after it,
                                        // control reaches the while test.
                                        break;
                                }
                            }
                        
                        }

                    }
                }
                while (pPtRes.Status == PromptStatus.OK);
            // Every goto in the loop lands here, as does the normal exit when the pick prompt
            // returns a status other than OK. The polyline is disposed here because it was never
            // added to the database, so the transaction does not own it.
            endPicks:
                acPoly.Dispose();

            // Committing once at the end means that an exception before this line discards every
            // point created in this run of the command; Escape or a grade or Z delta that is not a
            // number ends the picking and still reaches it.
            tr.Commit();
            }
        }
    }
}
