/*
 * Three Civil 3D commands on the AutoCADPoints class that create or inspect COGO points from a
 * grade. AddCOGOPtDistGrade loops: it picks a base COGO point, asks for a grade and a target
 * point, and sets the new elevation from the plan distance. It then hands the point to AddCOGOPt
 * and draws a labelled line from base to target. AddCOGOPtDistGradeAlignment runs once and
 * measures distance along a picked alignment, either up to a picked point or by a typed distance
 * from the base. InfoBetween2COGOPts only reads two points and shows their elevation difference,
 * distance and grade. Both creating commands take their layer, default description and default
 * grade from GetPointSettings, and a typed grade or description becomes the prompt default for the
 * rest of that command run.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{

   public partial class AutoCADPoints
    {
        #region Commands
        /// <summary>
        /// Each pass of the loop picks a base point, takes a grade and a target, creates one COGO
        /// point and draws one line and one label. The loop ends only when the base-point pick
        /// returns a status other than OK. A cancelled grade prompt matches neither inner branch,
        /// so that pass creates nothing and the loop asks for a base point again.
        /// </summary>
        [CommandMethod("AddCOGOPtDistGrade")]
        public static void AddCOGOPtDistGrade()
        {
            Editor acDocEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            // Index 0 is read as the layer, 1 as the default description and 2 as the default
            // grade text, so the array needs at least three entries. The three locals below are
            // reassigned by later prompts, so new defaults last only until this command returns.
            string[] pointSettings = GetPointSettings();
            string pointLayer = pointSettings[0];
            string pointComment = pointSettings[1];
            string strGrade = pointSettings[2];

            // A single transaction spans every pass of the loop, so all lines and labels from all
            // passes are committed together when the loop ends or an exception is caught.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                try
                {
                    PromptEntityResult per;
                    do
                    {

                        // The prompt is built again on each pass; the loop condition tests the
                        // status of this pick, so cancelling here is the normal way out of the
                        // command.
                        PromptEntityOptions peo = new PromptEntityOptions("\nSelect COGO point: ");
                        per = acDocEditor.GetEntity(peo);

                        if (per.Status == PromptStatus.OK)
                        {
                            // The cast throws InvalidCastException if the picked entity is not a
                            // COGO point; the catch below then reports it and commits what the
                            // earlier passes drew.
                            CogoPoint cogoEnt = (CogoPoint)acTrans.GetObject(per.ObjectId, OpenMode.ForWrite);
                            // The base elevation and plan position are read once per pass and
                            // drive both the elevation calculation and the start of the drawn
                            // line.
                            double originPtEl = cogoEnt.Elevation;
                            double originPtX = cogoEnt.Location.X;
                            double originPtY = cogoEnt.Location.Y;
                            Point2d originPt = new Point2d(originPtX, originPtY);
                            Point3d origPtLc = cogoEnt.Location;

                            // The value in angle brackets is the current default: the settings
                            // grade on the first pass, then the last grade typed.
                            PromptStringOptions strGO = new PromptStringOptions("\nGrade<" + strGrade + "%>: ");
                            PromptResult strGR = acDocEditor.GetString(strGO);

                            if (strGR.Status == PromptStatus.OK)
                            {
                                // Any non-empty reply replaces the default, while pressing Enter
                                // gives an empty string and takes the branch further down, which
                                // repeats these steps using the stored default.
                                if (strGR.StringResult != string.Empty)
                                {
                                    strGrade = (string)strGR.StringResult;
                                    double Grade = System.Convert.ToDouble(strGrade);

                                    PromptPointOptions PPo = new PromptPointOptions("") { Message = "\nSelect the center point of new COGO point:" };
                                    PromptPointResult PPr = acDocEditor.GetPoint(PPo);
                                    // In a do-while, continue jumps to the loop condition;
                                    // per.Status is still OK, so the command asks for a new base
                                    // point and nothing is drawn for this pass.
                                    if (PPr.Status != PromptStatus.OK) continue;

                                    Point3d PPrPt = PPr.Value;

                                    // GetDistanceTo is the plan distance between the stored point
                                    // location and the picked point, with elevation left out.
                                    double dist = originPt.GetDistanceTo(new Point2d(PPrPt.X, PPrPt.Y));

                                    // The grade is a percentage, so it is scaled by 0.01 before
                                    // being multiplied by the plan distance. Example: base 100.00,
                                    // grade 2, distance 25 gives 100 + 0.02 × 25 = 100.50. A
                                    // positive grade always raises the new point, whichever
                                    // direction the target lies.
                                    double NewElevation = originPtEl + (Grade * .01 * dist);
                                    // Math.Round with a digit count rounds midpoints to the even
                                    // digit by default, and the rounded value is what the new
                                    // point receives.
                                    double NewElevationRound = Math.Round(NewElevation, 2);

                                    // AllowSpaces is left at its default here, unlike the
                                    // alignment command, so a space ends the description entry.
                                    PromptStringOptions strDO = new PromptStringOptions("\nDESC<" + pointComment + ">: ");
                                    PromptResult DR = acDocEditor.GetString(strDO);
                                    // A cancelled description prompt skips creation for this pass,
                                    // but a grade typed earlier in the pass has already become the
                                    // new default.
                                    if (DR.Status != PromptStatus.OK) continue;

                                    if (DR.StringResult != string.Empty)
                                    {
                                        // The typed description becomes the default shown on the
                                        // next pass.
                                        pointComment = (string)DR.StringResult;

                                        // The new point is created at the picked position with the
                                        // computed, rounded elevation and the settings layer.
                                        AddCOGOPt(PPrPt, pointComment, NewElevationRound, pointLayer);

                                        // Model space is opened for write through the same
                                        // transaction on each pass so the new line and label can
                                        // be appended to it.
                                        BlockTable acBlkTblRef = acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

                                        BlockTableRecord acBlkTblRecRef =
                                            acBlkTblRef[BlockTableRecord.ModelSpace].
                                            GetObject(OpenMode.ForWrite) as BlockTableRecord;

                                        // The line joins the two Point3d values, so its Z values
                                        // come from the stored point location and the picked
                                        // point, unlike dist, which ignores Z.
                                        Line acLine = new Line(origPtLc, PPrPt);
                                        // SetDatabaseDefaults gives the line the database's
                                        // current layer, colour, linetype and similar properties,
                                        // not the point layer from the settings.
                                        acLine.SetDatabaseDefaults();

                                        // The entity is appended to model space first and then
                                        // registered with the transaction so the commit writes it.
                                        acBlkTblRecRef.AppendEntity(acLine);
                                        acTrans.AddNewlyCreatedDBObject(acLine, true);

                                        // The distance is rounded to two places and the grade is
                                        // printed as the parsed number. For example, 25.004 and 2
                                        // give "Dist = 25m" and "Grade = 2%" on separate lines.
                                        string lineText = string.Format("Dist = {0}m \nGrade = {1}%", Math.Round(dist,2), Grade);

                                        // Half the line's length along the line gives its
                                        // midpoint, where the label is placed.
                                        Point3d acCentralPointText = acLine.GetPointAtDist(acLine.Length / 2);

                                        using (MText txtSegAlign = new MText())
                                        {
                                            txtSegAlign.Contents = lineText;
                                            txtSegAlign.Location = acCentralPointText;
                                            // Line.Angle and MText.Rotation are both in radians,
                                            // so the label runs parallel to the line.
                                            txtSegAlign.Rotation = acLine.Angle;
                                            acBlkTblRecRef.AppendEntity(txtSegAlign);
                                            acTrans.AddNewlyCreatedDBObject(txtSegAlign, true);
                                        }
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        // An empty description keeps the current default, and the
                                        // point, line and label are built exactly as in the branch
                                        // above.
                                        AddCOGOPt(PPrPt, pointComment, NewElevationRound, pointLayer);

                                        BlockTable acBlkTblRef = acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

                                        BlockTableRecord acBlkTblRecRef =
                                            acBlkTblRef[BlockTableRecord.ModelSpace].
                                            GetObject(OpenMode.ForWrite) as BlockTableRecord;

                                        Line acLine = new Line(origPtLc, PPrPt);
                                        acLine.SetDatabaseDefaults();

                                        acBlkTblRecRef.AppendEntity(acLine);
                                        acTrans.AddNewlyCreatedDBObject(acLine, true);

                                        string lineText = string.Format("Dist = {0}m \nGrade = {1}%", Math.Round(dist, 2), Grade);

                                        Point3d acCentralPointText = acLine.GetPointAtDist(acLine.Length / 2);

                                        using (MText txtSegAlign = new MText())
                                        {
                                            txtSegAlign.Contents = lineText;
                                            txtSegAlign.Location = acCentralPointText;
                                            txtSegAlign.Rotation = acLine.Angle;
                                            acBlkTblRecRef.AppendEntity(txtSegAlign);
                                            acTrans.AddNewlyCreatedDBObject(txtSegAlign, true);
                                        }
                                    }
                                }
                                else if (strGR.StringResult == string.Empty)
                                {
                                    // Pressing Enter at the grade prompt reuses strGrade
                                    // unchanged. This is the settings value on the first pass, so
                                    // a non-numeric default makes the conversion throw as well.
                                    double Grade = System.Convert.ToDouble(strGrade);

                                    PromptPointOptions PPo = new PromptPointOptions("") { Message = "\nSelect the center point of new COGO point:" };
                                    PromptPointResult PPr = acDocEditor.GetPoint(PPo);
                                    // Same rule as the other point prompt: a cancel here sends the
                                    // loop back to picking a base point.
                                    if (PPr.Status != PromptStatus.OK) continue;

                                    Point3d PPrPt = PPr.Value;

                                    double dist = originPt.GetDistanceTo(new Point2d(PPrPt.X, PPrPt.Y));

                                    // Same elevation formula as above, using the default grade;
                                    // for example, base 50.00, default grade 1.5 and distance 40
                                    // give 50.60.
                                    double NewElevation = originPtEl + (Grade * .01 * dist);
                                    double NewElevationRound = Math.Round(NewElevation, 2);

                                    PromptStringOptions strDO = new PromptStringOptions("\nDESC<" + pointComment + ">: ");
                                    PromptResult DR = acDocEditor.GetString(strDO);
                                    // A cancelled description leaves this pass without a point,
                                    // line or label.
                                    if (DR.Status != PromptStatus.OK) continue;

                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;

                                        // The typed description is stored as the new default
                                        // before the point is created, matching the branch that
                                        // had a typed grade.
                                        AddCOGOPt(PPrPt, pointComment, NewElevationRound, pointLayer);

                                        BlockTable acBlkTblRef = acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

                                        BlockTableRecord acBlkTblRecRef =
                                            acBlkTblRef[BlockTableRecord.ModelSpace].
                                            GetObject(OpenMode.ForWrite) as BlockTableRecord;

                                        Line acLine = new Line(origPtLc, PPrPt);
                                        acLine.SetDatabaseDefaults();

                                        acBlkTblRecRef.AppendEntity(acLine);
                                        acTrans.AddNewlyCreatedDBObject(acLine, true);

                                        string lineText = string.Format("Dist = {0}m \nGrade = {1}%", Math.Round(dist, 2), Grade);

                                        Point3d acCentralPointText = acLine.GetPointAtDist(acLine.Length / 2);

                                        using (MText txtSegAlign = new MText())
                                        {
                                            txtSegAlign.Contents = lineText;
                                            txtSegAlign.Location = acCentralPointText;
                                            txtSegAlign.Rotation = acLine.Angle;
                                            acBlkTblRecRef.AppendEntity(txtSegAlign);
                                            acTrans.AddNewlyCreatedDBObject(txtSegAlign, true);
                                        }
                                    }
                                    else if (DR.StringResult == string.Empty) 
                                    {
                                        // With both the grade and the description defaulted, the
                                        // pass uses only stored values and the computed elevation.
                                        AddCOGOPt(PPrPt, pointComment, NewElevationRound, pointLayer);

                                        BlockTable acBlkTblRef = acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

                                        BlockTableRecord acBlkTblRecRef =
                                            acBlkTblRef[BlockTableRecord.ModelSpace].
                                            GetObject(OpenMode.ForWrite) as BlockTableRecord;

                                        Line acLine = new Line(origPtLc, PPrPt);
                                        acLine.SetDatabaseDefaults();

                                        acBlkTblRecRef.AppendEntity(acLine);
                                        acTrans.AddNewlyCreatedDBObject(acLine, true);

                                        string lineText = string.Format("Dist = {0}m \nGrade = {1}%", Math.Round(dist,2), Grade);

                                        // The midpoint is recomputed from this pass's line, so
                                        // each label sits on its own segment.
                                        Point3d acCentralPointText = acLine.GetPointAtDist(acLine.Length / 2);

                                        using (MText txtSegAlign = new MText())
                                        {
                                            txtSegAlign.Contents = lineText;
                                            txtSegAlign.Location = acCentralPointText;
                                            txtSegAlign.Rotation = acLine.Angle;
                                            acBlkTblRecRef.AppendEntity(txtSegAlign);
                                            acTrans.AddNewlyCreatedDBObject(txtSegAlign, true);
                                        }
                                    }
                                }
                            }
                        }

                    } while (per.Status == PromptStatus.OK);

                    // Reached when the loop ends without an exception. After an exception the
                    // catch commits instead.
                    acTrans.Commit();

                }
                catch (System.Exception e)
                {
                    // Prints the whole exception, with its stack trace, to the command line, and
                    // keeps what the earlier passes drew.
                    acDocEditor.WriteMessage(e.ToString());
                    acTrans.Commit();
                }
            }
        }


        /// <summary>
        /// Runs once without a loop. The user picks an alignment and a base COGO point, then either
        /// picks a target point or fails that pick and types a distance along the alignment. The
        /// elevation change is the grade applied to the distance measured along the alignment, not
        /// the straight-line distance between the points.
        /// </summary>
        [CommandMethod("AddCOGOPtDistGradeAlignment")]
        public static void AddCOGOPtDistGradeAlignment()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEditor = acDoc.Editor;
            // The same three settings are read as in the first command, and typed values replace
            // them only for this run.
            string[] pointSettings = GetPointSettings();
            string pointLayer = pointSettings[0];
            string pointComment = pointSettings[1];
            string strGrade = pointSettings[2];
         

            // A failed cast or number conversion is caught and reported below, and the
            // transaction is disposed without a commit.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                try
                {
                // Picking anything other than an alignment makes the cast below throw, and the
                // catch reports it.
                PromptEntityOptions peo = new PromptEntityOptions("Pick an Alignment: ");
                PromptEntityResult per = acDocEditor.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    Alignment Align = (Alignment)acTrans.GetObject(per.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions peo2 = new PromptEntityOptions("Pick a BASE point COGO point: ");
                    PromptEntityResult per2 = acDocEditor.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        // The base point supplies the plan position used to find its place on the
                        // alignment, and later its elevation.
                        CogoPoint cogoEnt = (CogoPoint)acTrans.GetObject(per2.ObjectId, OpenMode.ForWrite);
                        double originPtX = cogoEnt.Location.X;
                        double originPtY = cogoEnt.Location.Y;
                        Point2d originPt = new Point2d(originPtX, originPtY);

                        // Whether this pick succeeds decides the mode: a picked target below, or
                        // the typed-distance path further down.
                        PromptPointOptions ppo = new PromptPointOptions("") { Message = "\nPick a target pick point along alignment: " };

                        PromptPointResult ppr = acDocEditor.GetPoint(ppo);

                        if (ppr.Status == PromptStatus.OK)
                        {
                            double pickPointX = ppr.Value.X;
                            double pickPointY = ppr.Value.Y;

                            Point2d pickPoint = new Point2d(pickPointX, pickPointY);

                            // GetClosestPointTo with extend set to false projects the base point
                            // onto the alignment itself, and GetDistAtPoint turns that into the
                            // distance from the alignment's start. Z is set to 0 for the lookup.
                            double cogoDist = Align.GetDistAtPoint(Align.GetClosestPointTo(new Point3d(originPtX, originPtY, 0), false)); //station of origin cogopt

                            // Unlike the base point, the picked point is passed as picked, with Z
                            // set to 0 and no projection onto the alignment.
                            double pickDist = Align.GetDistAtPoint(new Point3d(pickPointX, pickPointY, 0)); //station of pickpoint

                            // The sign of the elevation change follows the direction along the
                            // alignment: a target further along than the base rises by the grade,
                            // and one nearer the start falls by it. If both distances are equal,
                            // neither branch runs and no point is created.
                            if (pickDist > cogoDist)
                            {
                                // For example, a base at 120 and a target at 150 give a distance
                                // of 30.
                                double distFromStart = pickDist - cogoDist;

                                
                                PromptStringOptions strGO = new PromptStringOptions("") { Message = "\nGrade<" + strGrade + "%>: " };
                                PromptResult strGR = acDocEditor.GetString(strGO);
                                
                                // Returning inside the using block disposes the transaction
                                // without a commit; no point has been created on this path yet.
                                if (strGR.Status != PromptStatus.OK) return;
                                if (strGR.StringResult != string.Empty)
                                {
                                    strGrade = (string)strGR.StringResult;
                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    // Continuing the example, base elevation 100.00 and grade 2
                                    // give 100 + 0.02 × 30 = 100.60.
                                    double nElevation = oElevation + (strGradeDouble * .01 * distFromStart);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    // AllowSpaces lets the description contain spaces; without it
                                    // the first space would end the entry.
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    // A cancel here returns before any point is created.
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        // The point is created at the raw picked location, not at
                                        // the matching position on the alignment.
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        // An empty reply keeps the settings description, or the
                                        // one typed earlier in this run.
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                                else if (strGR.StringResult == string.Empty)
                                {
                                    // Enter at the grade prompt uses the default grade text, which
                                    // is converted the same way and throws if it is not numeric.
                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    double nElevation = oElevation + (strGradeDouble * .01 * distFromStart);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                            }
                            else if (cogoDist > pickDist)
                            {
                                // The subtraction is ordered so the distance stays positive, and
                                // the downward direction is applied by the minus sign in the
                                // elevation formula.
                                double distFromStart = cogoDist - pickDist;

                                PromptStringOptions strGO = new PromptStringOptions("") { Message = "\nGrade<" + strGrade + "%>: " };
                                PromptResult strGR = acDocEditor.GetString(strGO);
                                if (strGR.Status != PromptStatus.OK) return;
                                
                                if (strGR.StringResult != string.Empty)
                                {

                                    strGrade = (string)strGR.StringResult;
                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    // The grade is subtracted because the target lies nearer the
                                    // alignment's start. For example, base 100.00 at 120, target
                                    // at 90 and grade 2 give 100 − 0.02 × 30 = 99.40.
                                    double nElevation = oElevation - (strGradeDouble * .01 * distFromStart);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                                else if (strGR.StringResult == string.Empty)
                                {
                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    // Same falling formula with the default grade.
                                    double nElevation = oElevation - (strGradeDouble * .01 * distFromStart);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(ppr.Value, pointComment, roundedElevation, pointLayer);
                                    }
                                }

                            }
                        }
                        else if (ppr.Status != PromptStatus.OK)
                        {
                            // This path is reached when the target pick ends with any status other
                            // than OK. Instead of a pick, it places the target at a typed distance
                            // along the alignment from the base, defaulting to 5.0.
                            string stringDist = "5.0";
                            PromptStringOptions distGO = new PromptStringOptions("") { Message = "\n Distance from basepoint<" + stringDist + ">: " };
                            // The branch below is chosen from the reply's text alone; its status
                            // is not tested here.
                            PromptResult distGR = acDocEditor.GetString(distGO);

                            if (distGR.StringResult != string.Empty)
                            {
                                stringDist = (string)distGR.StringResult;

                                // The typed distance is converted using the current culture, and
                                // text that is not a number throws into the catch.
                                double originDist = System.Convert.ToDouble(stringDist);

                                // The base is projected onto the alignment in the same way as in
                                // the picked-target path.
                                double cogoDist = Align.GetDistAtPoint(Align.GetClosestPointTo(new Point3d(originPtX, originPtY, 0), false)); //station of origin cogopt

                                // Positive distances move toward the alignment's end and negative
                                // ones toward its start. For example, a base at 120 and a distance
                                // of 5 give 125.
                                double pickDist2 = cogoDist + originDist;

                                // GetPointAtDist returns the position on the alignment at that
                                // distance. A distance beyond either end of the alignment makes it
                                // throw, and the catch reports it.
                                Point3d pickPoint = Align.GetPointAtDist(pickDist2);

                                double pickPointX = pickPoint.X;
                                double pickPointY = pickPoint.Y;

                                PromptStringOptions strGO = new PromptStringOptions("") { Message = "\nGrade<" + strGrade + "%>: " };
                                PromptResult strGR = acDocEditor.GetString(strGO);
                                if (strGR.Status != PromptStatus.OK) return;

                                if (strGR.StringResult != string.Empty)
                                {

                                    strGrade = (string)strGR.StringResult;
                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    // Unlike the picked-target path, there is a single formula
                                    // here, so the sign of the typed distance sets the direction.
                                    // With base 100.00, grade 2 and distance 5 the result is
                                    // 100.10, while −5 gives 99.90.
                                    double nElevation = oElevation + (strGradeDouble * .01 * originDist);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        // Here the point is placed on the alignment itself, at the
                                        // computed position.
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                                else if (strGR.StringResult == string.Empty)
                                {

                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    double nElevation = oElevation + (strGradeDouble * .01 * originDist);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        // Both the grade and the description come from defaults,
                                        // so this is the path where a typed distance is the only
                                        // new input.
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                            }
                            else if (distGR.StringResult == string.Empty) //default to 5m
                            {
                                // stringDist still holds its default text here, so the conversion
                                // yields the default distance.
                                double originDist = System.Convert.ToDouble(stringDist);

                                double cogoDist = Align.GetDistAtPoint(Align.GetClosestPointTo(new Point3d(originPtX, originPtY, 0), false)); //station of origin cogopt

                                double pickDist2 = cogoDist + originDist;

                                // The default distance is measured forward from the base's
                                // position on the alignment, in the same way as a typed one.
                                Point3d pickPoint = Align.GetPointAtDist(pickDist2);

                                double pickPointX = pickPoint.X;
                                double pickPointY = pickPoint.Y;

                                PromptStringOptions strGO = new PromptStringOptions("") { Message = "\nGrade<" + strGrade + "%>: " };
                                PromptResult strGR = acDocEditor.GetString(strGO);
                                if (strGR.Status != PromptStatus.OK) return;

                                if (strGR.StringResult != string.Empty)
                                {

                                    strGrade = (string)strGR.StringResult;
                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    // The same one-formula rule applies: with the 5.0 default,
                                    // base 100.00 and grade 2, the elevation is 100.10.
                                    double nElevation = oElevation + (strGradeDouble * .01 * originDist);
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                                else if (strGR.StringResult == string.Empty)
                                {

                                    double strGradeDouble = System.Convert.ToDouble(strGrade);

                                    double oElevation = cogoEnt.Elevation;
                                    double nElevation = oElevation + (strGradeDouble * .01 * originDist);
                                    // The rounded elevation is the same whichever default it came
                                    // from; it depends only on the base elevation, the grade and
                                    // the distance.
                                    double roundedElevation = Math.Round(nElevation, 2);
                                    PromptStringOptions DO = new PromptStringOptions("\n Enter DESC<" + pointComment + ">: ") { AllowSpaces = true };
                                    PromptResult DR = acDoc.Editor.GetString(DO);
                                    if (DR.Status != PromptStatus.OK) return;
                                    if (DR.StringResult != string.Empty)
                                    {
                                        pointComment = (string)DR.StringResult;
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                    else if (DR.StringResult == string.Empty)
                                    {
                                        // This is the last place a point is created; every path
                                        // that reaches the end of the try block falls through to
                                        // the commit below.
                                        AddCOGOPt(pickPoint, pointComment, roundedElevation, pointLayer);
                                    }
                                }
                            }
                        }
                    }
                }
                // The commit runs only when no prompt returned early and nothing threw; a return
                // or an exception leaves the transaction to be disposed without a commit.
                acTrans.Commit();
                }
                catch (System.Exception e)
                {
                    // Unlike the first command, the catch does not commit, so nothing done through
                    // acTrans in this run is kept.
                    acDocEditor.WriteMessage(e.ToString());
                }
            }
        }

        /// <summary>
        /// Reads two COGO points and shows their rounded elevations, elevation difference, distance
        /// and grade in a dialog; nothing is changed in the drawing. The command has no try/catch,
        /// so picking an entity that is not a COGO point makes a cast throw out of the command.
        /// </summary>
        [CommandMethod("InfoBetween2COGOPts")]
        public static void InfoBetween2COGOPts()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEditor = acDoc.Editor;
            // The transaction is only used to open the two points for reading and is never
            // committed, so disposing it ends it without saving any change.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("Select a COGO point: ");
                PromptEntityResult per = acDocEditor.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    CogoPoint cogoEnt = (CogoPoint)acTrans.GetObject(per.ObjectId, OpenMode.ForWrite);
                    double origElevationPrec = cogoEnt.Elevation;
                    // Only the displayed value is rounded, to three places; the calculations below
                    // use the unrounded elevations.
                    double origElevationRound = Math.Round(origElevationPrec, 3);
                    Point3d origLoc = cogoEnt.Location;

                    PromptEntityOptions peo2 = new PromptEntityOptions("Select next COGO point: ");
                    PromptEntityResult per2 = acDocEditor.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        CogoPoint cogoEnt2 = (CogoPoint)acTrans.GetObject(per2.ObjectId, OpenMode.ForWrite);
                        double elevationPrec = cogoEnt2.Elevation;
                        double elevationRound = Math.Round(elevationPrec, 3);
                        Point3d nextLoc = cogoEnt2.Location;

                        // DistanceTo measures between the two Point3d locations including their Z
                        // values, whereas the first command's distance leaves elevation out.
                        double dist = origLoc.DistanceTo(nextLoc);
                        double distRound = Math.Round(dist, 3);

                        // The difference is positive when the second point picked is higher, so
                        // the order of the picks sets the sign of the grade.
                        double delta = elevationPrec - origElevationPrec;
                        double deltaRound = Math.Round(delta, 3);

                        // Rise over distance as a percentage. For example, delta 0.5 over a
                        // distance of 25 gives 2. If both picks give the same location, the
                        // distance is zero and double division yields NaN or infinity rather than
                        // throwing.
                        double gradePrec = (delta / dist) * 100;
                        double gradeRound = Math.Round(gradePrec, 3);

                        // All five values are shown rounded to three places in a modal Windows
                        // Forms dialog, which blocks until it is closed.
                        MessageBox.Show(string.Format("Pt1 ELEV = {0}\n Pt2 ELEV = {1}\n delta = {2}\n distance = {3}\n grade = {4}", origElevationRound, elevationRound, deltaRound, distRound, gradeRound), "Info");
                    }

                }
            }
        }
        #endregion
    }
}
