/*
 * Three Civil 3D commands share one pattern. Each reads the point settings and opens a transaction
 * on the active drawing. It then asks the user for COGO points and numbers and works out an
 * elevation as base elevation plus grade percent times a distance, passing the result to AddCOGOPt
 * with the style name from the settings. AddCOGOPtDistGrade runs in a loop. It measures straight
 * from a base point to a picked point and draws a line between them, labelled with distance and
 * grade. AddCOGOPtDistGradeAlignment measures the distance along a picked alignment instead,
 * either to a picked point or for a typed distance from the base. InfoBetween2COGOPts changes
 * nothing and only reports elevations, height difference, distance and grade for two picked points
 * in a message box.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;

using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        //Add COGO point by distance and grade from a selected point
        /// <summary>
        /// Point dist grade - lets user make a COGO pt at a picked location, with its elevation taken from a selected base COGO point at a specified %. If they do not specify the %, a point setting (set elsewhere) is used as the % for the point. A line labelled with distance and grade is drawn between the two points.
        /// </summary>
        [CommandMethod("AddCOGOPtDistGrade")]
        public static void AddCOGOPtDistGrade()
        {

            // The editor and database both come from the document that is active when the command
            // starts. All prompts and model space edits below go through them.
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civildoc = CivilApplication.ActiveDocument;


            //create strings for the three preferences

            string[] pSS = GetPointSettings();
            string PointStyleName = pSS[0];
            string PointDescription = pSS[1];
            string PointGrade = pSS[2];


            // Create a Transaction to work with the DWG
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                // Any exception inside is written to the command line and ends the command.
                // Examples are an InvalidCastException when the picked entity is not a CogoPoint,
                // or a FormatException from a non-numeric grade. The catch still commits, so lines
                // and labels from every earlier round are kept.
                try
                {
                    // Declared outside the loop because the while condition reads its status. Each
                    // round begins with a new base point pick, and cancelling or pressing Enter at
                    // that prompt ends the loop.
                    PromptEntityResult acSSPrObj;
                    // Requests the first user selection and assigns the resulting SelectionSet to a variable
                    do
                    {

                        PromptEntityOptions peo = new PromptEntityOptions("\nSelect COGO point: ");

                        // PromptEntityOptions here accepts any entity type. Only the CogoPoint
                        // cast below limits the pick to COGO points.
                        acSSPrObj = editor.GetEntity(peo);


                        // Only a successful pick runs a round. Any other status drops straight to
                        // the loop test, which then exits.
                        if (acSSPrObj.Status == PromptStatus.OK)
                        {
                            //declare base point
                            CogoPoint cogoPoint = (CogoPoint)tr.GetObject(acSSPrObj.ObjectId, OpenMode.ForWrite);
                            // The base elevation is the one value of the picked point used in the
                            // grade maths. Its plan location feeds the distance and the start of the
                            // drawn line.
                            double cnbElev = cogoPoint.Elevation;
                            double cnbX = cogoPoint.Location.X;
                            double cnbY = cogoPoint.Location.Y;
                            Point2d cnbLocation = new Point2d(cnbX, cnbY);
                            Point3d cnbLocation3d = cogoPoint.Location;


                            // user input grade

                            PromptStringOptions gradeIn = new PromptStringOptions("\nGrade<" + PointGrade + "%>: ");

                            // The prompt shows the current default grade in angle brackets.
                            // PointGrade lives outside the loop, so a grade typed in one round
                            // becomes the default shown in the next round.
                            PromptResult gradeInResult = editor.GetString(gradeIn);

                            if (gradeInResult.Status == PromptStatus.OK)
                            {
                                // A non-empty answer replaces the stored grade. Pressing Enter
                                // goes to the else branch, which does the same work with the
                                // stored grade. Apart from that first assignment the two branches
                                // run the same steps.
                                if (gradeInResult.StringResult != string.Empty)
                                {
                                    PointGrade = gradeInResult.StringResult;

                                    // Grade is a percentage, so 2 means 2 units of rise per 100
                                    // units of run. A negative value gives a new point lower than
                                    // the base.
                                    double gradeInDou = Convert.ToDouble(PointGrade);

                                    //pick target pick point
                                    PromptPointResult dirPt;
                                    PromptPointOptions dirPtOpt = new PromptPointOptions("")
                                    {
                                        Message = "\nSelect the center point of new COGO point:"
                                    };
                                    // The picked point becomes both the new COGO point's location
                                    // and the end of the labelled line.
                                    dirPt = editor.GetPoint(dirPtOpt);
                                    if (dirPt.Status != PromptStatus.OK) continue;

                                    Point3d cnbIncrement = dirPt.Value;
                                    // The run is the plan distance from the base point to the pick.
                                    double distHypot = cnbLocation.GetDistanceTo(new Point2d(cnbIncrement.X, cnbIncrement.Y));
                                    // Elevation equals base plus grade divided by 100 times
                                    // distance. Example: base 100.00, grade 2 and distance 15.0
                                    // give 100 + 0.02 × 15 = 100.30. Grade -2 gives 99.70.
                                    double addDist = cnbElev + ((gradeInDou) * 0.01 * distHypot);
                                    // The elevation is rounded to two decimals before being handed
                                    // on. Math.Round without a mode rounds exact halves to the
                                    // even digit.
                                    double roundAddDist = Math.Round(addDist, 2);

                                    // user input descriotion of point
                                    PromptStringOptions descrIn = new PromptStringOptions("\nDESC<" + PointDescription + ">: ");

                                    // This description prompt does not set AllowSpaces, so a space
                                    // ends input just as Enter does. Descriptions containing
                                    // spaces therefore cannot be typed here. An entered
                                    // description becomes the default for later rounds, because
                                    // PointDescription also sits outside the loop.
                                    PromptResult descriResult = editor.GetString(descrIn);
                                    if (descriResult.Status != PromptStatus.OK) continue;

                                    // Both description branches call AddCOGOPt and draw the same
                                    // line and label. They differ only in whether PointDescription
                                    // is replaced first.
                                    if (descriResult.StringResult != string.Empty)
                                    {
                                        PointDescription = descriResult.StringResult;



                                        // AddCOGOPt receives the picked location, the description,
                                        // the rounded elevation and the style name from the
                                        // settings.
                                        AddCOGOPt(cnbIncrement, PointDescription, roundAddDist, PointStyleName); //calls add pt function


                                        //add line between them
                                        BlockTable acBlkTbl;
                                        // The line is appended inside this command's transaction,
                                        // so it only becomes permanent when tr.Commit runs after
                                        // the loop ends.
                                        acBlkTbl = dwg.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                                        BlockTableRecord acBlkTblRec;
                                        // Model space is opened for write so entities can be
                                        // appended to it. The block table itself is only read to
                                        // find model space.
                                        acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                                        //acline attributes
                                        Line acLine = new Line(cnbLocation3d, cnbIncrement);
                                        // SetDatabaseDefaults gives the line the drawing's current
                                        // layer, colour, linetype and other entity defaults.
                                        acLine.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(acLine);
                                        // AddNewlyCreatedDBObject must follow AppendEntity so the
                                        // transaction tracks the new line and keeps it on commit.
                                        tr.AddNewlyCreatedDBObject(acLine, true);
                                        //add dist/grade text along line
                                        String addDistText = String.Format("Dist = {0}m \nGrade = {1}%", Math.Round(distHypot, 2), gradeInDou);
                                        // The label anchors at the line's midpoint, half its
                                        // length from the base point. It has two rows: the
                                        // distance rounded to two places, and the grade as parsed.
                                        // For the example above that is "Dist = 15m" and "Grade =
                                        // 2%".
                                        Point3d pointTextPos = acLine.GetPointAtDist(acLine.Length / 2);
                                        // create the text object
                                        using (MText acMtext = new MText())
                                        {
                                            // Contents, insertion point and rotation are the only
                                            // MText properties set here.
                                            acMtext.Contents = addDistText;
                                            acMtext.Location = pointTextPos;
                                            // Line.Angle is the line's direction in the XY plane
                                            // in radians, so the text runs along the line. A line
                                            // picked towards the left has an angle near 180
                                            // degrees, which turns the text upside down.
                                            acMtext.Rotation = acLine.Angle;
                                            acBlkTblRec.AppendEntity(acMtext); // append it, of course
                                            tr.AddNewlyCreatedDBObject(acMtext, true);
                                        }
                                    }
                                    else if (descriResult.StringResult == string.Empty)
                                    {
                                        // With an empty description, the settings default or the
                                        // last description typed in an earlier round is kept.
                                        AddCOGOPt(cnbIncrement, PointDescription, roundAddDist, PointStyleName); //calls add pt function


                                        //add line between them
                                        BlockTable acBlkTbl;
                                        acBlkTbl = dwg.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                                        BlockTableRecord acBlkTblRec;
                                        acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                                        //acline attributes
                                        Line acLine = new Line(cnbLocation3d, cnbIncrement);
                                        acLine.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(acLine);
                                        tr.AddNewlyCreatedDBObject(acLine, true);
                                        //add dist/grade text along line
                                        String addDistText = String.Format("Dist = {0}m \nGrade = {1}%", Math.Round(distHypot, 2), gradeInDou);
                                        Point3d pointTextPos = acLine.GetPointAtDist(acLine.Length / 2);
                                        // create the text object
                                        using (MText acMtext = new MText())
                                        {
                                            acMtext.Contents = addDistText;
                                            acMtext.Location = pointTextPos;
                                            acMtext.Rotation = acLine.Angle;
                                            acBlkTblRec.AppendEntity(acMtext); // append it, of course
                                            tr.AddNewlyCreatedDBObject(acMtext, true);
                                        }
                                    }
                                }
                                else if (gradeInResult.StringResult == string.Empty)
                                {
                                    // Enter at the grade prompt parses the stored grade string
                                    // instead. In the first round that is the settings value. In
                                    // later rounds it is the last grade typed.
                                    double gradeInDou = Convert.ToDouble(PointGrade);

                                    //pick target pick point
                                    PromptPointResult dirPt;
                                    PromptPointOptions dirPtOpt = new PromptPointOptions("")
                                    {
                                        Message = "\nSelect the center point of new COGO point:"
                                    };
                                    dirPt = editor.GetPoint(dirPtOpt);
                                    if (dirPt.Status != PromptStatus.OK) continue;

                                    Point3d cnbIncrement = dirPt.Value;
                                    double distHypot = cnbLocation.GetDistanceTo(new Point2d(cnbIncrement.X, cnbIncrement.Y));
                                    // Same elevation rule as the typed-grade branch: base + grade
                                    // × 0.01 × plan distance, rounded to two places.
                                    double addDist = cnbElev + ((gradeInDou) * 0.01 * distHypot);
                                    double roundAddDist = Math.Round(addDist, 2);

                                    // user input descriotion of point
                                    PromptStringOptions descrIn = new PromptStringOptions("\nDESC<" + PointDescription + ">: ");

                                    PromptResult descriResult = editor.GetString(descrIn);
                                    if (descriResult.Status != PromptStatus.OK) continue;

                                    // An empty answer keeps the stored description. A non-empty
                                    // one replaces it for this and later rounds.
                                    if (descriResult.StringResult != string.Empty)
                                    {
                                        PointDescription = descriResult.StringResult;



                                        // Same point placement, line and midpoint label as in the
                                        // typed-grade branch.
                                        AddCOGOPt(cnbIncrement, PointDescription, roundAddDist, PointStyleName); //calls add pt function


                                        //add line between them
                                        BlockTable acBlkTbl;
                                        acBlkTbl = dwg.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                                        BlockTableRecord acBlkTblRec;
                                        acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                                        //acline attributes
                                        Line acLine = new Line(cnbLocation3d, cnbIncrement);
                                        acLine.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(acLine);
                                        tr.AddNewlyCreatedDBObject(acLine, true);
                                        //add dist/grade text along line
                                        String addDistText = String.Format("Dist = {0}m \nGrade = {1}%", Math.Round(distHypot, 2), gradeInDou);
                                        Point3d pointTextPos = acLine.GetPointAtDist(acLine.Length / 2);
                                        // create the text object
                                        using (MText acMtext = new MText())
                                        {
                                            acMtext.Contents = addDistText;
                                            acMtext.Location = pointTextPos;
                                            acMtext.Rotation = acLine.Angle;
                                            acBlkTblRec.AppendEntity(acMtext); // append it, of course
                                            tr.AddNewlyCreatedDBObject(acMtext, true);
                                        }
                                    }
                                    else if (descriResult.StringResult == string.Empty)
                                    {
                                        // The stored description and stored grade are both used
                                        // unchanged in this case.
                                        AddCOGOPt(cnbIncrement, PointDescription, roundAddDist, PointStyleName); //calls add pt function


                                        //add line between them
                                        BlockTable acBlkTbl;
                                        acBlkTbl = dwg.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                                        BlockTableRecord acBlkTblRec;
                                        acBlkTblRec = acBlkTbl[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                                        //acline attributes
                                        Line acLine = new Line(cnbLocation3d, cnbIncrement);
                                        acLine.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(acLine);
                                        tr.AddNewlyCreatedDBObject(acLine, true);
                                        //add dist/grade text along line
                                        String addDistText = String.Format("Dist = {0}m \nGrade = {1}%", Math.Round(distHypot, 2), gradeInDou);
                                        Point3d pointTextPos = acLine.GetPointAtDist(acLine.Length / 2);
                                        // create the text object
                                        using (MText acMtext = new MText())
                                        {
                                            acMtext.Contents = addDistText;
                                            acMtext.Location = pointTextPos;
                                            acMtext.Rotation = acLine.Angle;
                                            acBlkTblRec.AppendEntity(acMtext); // append it, of course
                                            tr.AddNewlyCreatedDBObject(acMtext, true);
                                        }
                                    }

                                }
                            }
                        }
                    } while (acSSPrObj.Status == PromptStatus.OK);
                    // Reached once the base point prompt returns anything but OK. Every point's
                    // line and label from all rounds are committed together here.
                    tr.Commit();
                }
                catch (System.Exception ex)
                {
                    // The full exception text, stack trace included, goes to the command line, and
                    // the earlier rounds are committed.
                    editor.WriteMessage(ex.ToString());
                    tr.Commit();
                }
            }
        }//end method


        //Add COGO points to grading design
        //Supply grade, DESC, and dist for each point
        /// <summary>
        /// Point dist grade alignment - allows user to create a cogo point on a selected alignment, either at a picked target point or at a defined distance along the alignment from a base COGO point, using a grade percentage from the base point's elevation.
        /// </summary>
        [CommandMethod("AddCOGOPtDistGradeAlignment")]
        public static void AddCOGOPtDistGradeAlignment()
        {
            // A failed cast or parse is caught and written to the command line, and the using
            // block disposes the transaction uncommitted.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database dwg = doc.Database;
            Editor editor = doc.Editor;

            //3 preferences

            string[] pSS = GetPointSettings();
            // The same three settings as the first command. This command places a single point, so
            // a typed grade or description only lasts for that one point.
            string PointStyleName = pSS[0];
            string PointDescription = pSS[1];
            string PointGrade = pSS[2];

            // Create a Transaction to work with the DWG
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                try
                {
                //select alignment
                PromptEntityOptions enOpt = new PromptEntityOptions("Pick an Alignment: ");

                // Cancelling the alignment pick skips everything below. The transaction is then
                // committed with no changes made.
                PromptEntityResult enSel = editor.GetEntity(enOpt);

                if (enSel.Status == PromptStatus.OK)
                {
                    // The cast to Alignment throws InvalidCastException if another entity type is
                    // picked. The catch below reports it.
                    Alignment selAlignment = (Alignment)tr.GetObject(enSel.ObjectId, OpenMode.ForRead);
                    //select point1 and get elevation
                    PromptEntityOptions enOp1 = new PromptEntityOptions("Pick a BASE point COGO point: ");

                    PromptEntityResult enSe1 = editor.GetEntity(enOp1);
                    if (enSe1.Status == PromptStatus.OK)
                    {
                        // Only the base point's X, Y and elevation are read below.
                        CogoPoint cogoPoint = (CogoPoint)tr.GetObject(enSe1.ObjectId, OpenMode.ForWrite);
                        double cnbX = cogoPoint.Location.X;
                        double cnbY = cogoPoint.Location.Y;
                        Point2d cogoLocation = new Point2d(cnbX, cnbY);

                        //pick target pick point
                        PromptPointResult targPt;
                        PromptPointOptions targPtOpt = new PromptPointOptions("")
                        {
                            Message = "\nPick a target pick point along alignment: "
                        };
                        // The status of this pick selects the mode. If a point is picked, the run
                        // is the difference in distance along the alignment between base and
                        // target. If the prompt returns anything else, such as Enter or Esc, the
                        // user instead types a distance along the alignment from the base point.
                        targPt = editor.GetPoint(targPtOpt);
                        if (targPt.Status == PromptStatus.OK)
                        {
                            //here we are calcing the elevation from base point to target pick point

                            //get target pickpoints
                            double pkX = targPt.Value.X;
                            double pkY = targPt.Value.Y;
                            Point2d pkLocation = new Point2d(pkX, pkY);


                            //get current alignment stationing of start cogo point,see if higher or lower than target stationing, if so go the opposite direction dist th target 
                            //ends up being a different precise station so as to calc the value if above or below the starting point
                            double distAlongThis = selAlignment.GetDistAtPoint(selAlignment.GetClosestPointTo(new Point3d(cnbX, cnbY, 0), false));
                            double distAlongTemp = selAlignment.GetDistAtPoint(new Point3d(pkX, pkY, 0));

                            // A target further along than the base gets base + grade × run. A
                            // target before the base gets base − grade × run. As a result, a
                            // positive grade always rises in the direction of increasing distance.
                            // Equal distances match neither branch, so no point is made.
                            if (distAlongTemp > distAlongThis)
                            {
                                // Example: base at 120.0 along and target at 145.0 give a run of
                                // 25.0. With a base elevation of 50.00 and grade 2, the new point
                                // gets 50.00 + 0.5 = 50.50.
                                double distAlongTarget = distAlongTemp - distAlongThis;
                                //user input grade

                                PromptStringOptions grade1 = new PromptStringOptions("")
                                {
                                    Message = "\nGrade<" + PointGrade + "%>: "
                                };
                                PromptResult grade1Result = editor.GetString(grade1);
                                if (grade1Result.Status != PromptStatus.OK) return;

                                // An empty answer keeps the settings grade. Any other text
                                // replaces it and must parse as a number.
                                if (grade1Result.StringResult != string.Empty)
                                {
                                    PointGrade = grade1Result.StringResult;

                                    // Text that is not a number throws FormatException here, which
                                    // the catch below reports, ending the command.
                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    double cnbElev = cogoPoint.Elevation;
                                    // hypotDist holds the new elevation computed from the run
                                    // along the alignment, not a distance.
                                    double hypotDist = cnbElev + ((gradeInDou) * 0.01 * distAlongTarget);
                                    double roundHypotDist = Math.Round(hypotDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    // AllowSpaces lets the description contain spaces, so only
                                    // Enter ends the input.
                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        // The point goes at the picked location itself, not onto
                                        // the alignment. Only its elevation depends on the
                                        // alignment.
                                        AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        // An empty description keeps the settings default.
                                        AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);


                                    }
                                }
                                else if (grade1Result.StringResult == string.Empty)
                                {
                                    // Enter at the grade prompt parses the settings grade string.
                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    double cnbElev = cogoPoint.Elevation;
                                    double hypotDist = cnbElev + ((gradeInDou) * 0.01 * distAlongTarget);
                                    double roundHypotDist = Math.Round(hypotDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);

                                    }
                                }
                            }
                            else if (distAlongTemp < distAlongThis)
                            {
                                // Example: base at 120.0 along and target at 95.0 give a run of
                                // 25.0. With a base elevation of 50.00 and grade 2, the new point
                                // gets 50.00 − 0.5 = 49.50.
                                double distAlongTarget = distAlongThis - distAlongTemp;

                                // user input grade

                                PromptStringOptions grade2 = new PromptStringOptions("")
                                {
                                    Message = "\nGrade<" + PointGrade + "%>: "
                                };
                                PromptResult grade2Result = editor.GetString(grade2);
                                if (grade2Result.Status != PromptStatus.OK) return;

                                if (grade2Result.StringResult != string.Empty)
                                {
                                    PointGrade = grade2Result.StringResult;
                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    double cnbElev = cogoPoint.Elevation;
                                    // Subtracting here keeps the grade's sign tied to increasing
                                    // distance along the alignment.
                                    double hypotDist = cnbElev - (gradeInDou * 0.01 * distAlongTarget);
                                    double roundHypotDist = Math.Round(hypotDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        // As in the forward case, the point sits at the picked
                                        // location with the computed elevation.
                                        AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);

                                    }
                                }
                                else if (grade2Result.StringResult == string.Empty)
                                {
                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    // The same backward calculation as the typed-grade branch,
                                    // written as one expression.
                                    double roundHypotDist = Math.Round(cogoPoint.Elevation - (gradeInDou * 0.01 * distAlongTarget), 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");
                                    desir1.AllowSpaces = true;
                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;
                                    // The description is only replaced when text was given.
                                    // AddCOGOPt runs in either case.
                                    if (desirResult.StringResult != string.Empty)
                                        PointDescription = desirResult.StringResult;
                                    AddCOGOPt(targPt.Value, PointDescription, roundHypotDist, PointStyleName);
                                }
                            }
                        }
                        else if (targPt.Status != PromptStatus.OK)
                        {
                            string distance = "5.0";

                            //user input distance

                            PromptStringOptions dist1 = new PromptStringOptions("")
                            {
                                Message = "\n Distance from basepoint<" + distance + ">: "
                            };
                            PromptResult dist1Result = editor.GetString(dist1);

                            // Typed text replaces the fallback distance. An empty answer goes to
                            // the else branch, which runs the same steps with 5.0.
                            if (dist1Result.StringResult != string.Empty)
                            {
                                distance = dist1Result.StringResult;
                                // The typed distance is signed. A negative value walks back toward
                                // the alignment start, and the elevation below uses the same
                                // signed value, so a positive grade then falls.
                                double userDistance = Convert.ToDouble(distance);
                                double distAlongThis = selAlignment.GetDistAtPoint(selAlignment.GetClosestPointTo(new Point3d(cnbX, cnbY, 0), false));
                                // Example: a base at 120.0 along with distance 5.0 targets 125.0.
                                // GetPointAtDist then returns that position on the alignment.
                                // Unlike the picked mode, the new point lies on the alignment
                                // itself.
                                double distAlongTarget = distAlongThis + userDistance;

                                //grab x and y coor on alignment for new distance
                                Point3d pointAtStation = selAlignment.GetPointAtDist(distAlongTarget);
                                double target_x = pointAtStation.X;
                                double target_y = pointAtStation.Y;

                                //user input grade

                                PromptStringOptions grade1 = new PromptStringOptions("")
                                {
                                    Message = "\nGrade<" + PointGrade + "%>: "
                                };


                                PromptResult grade1Result = editor.GetString(grade1);
                                if (grade1Result.Status != PromptStatus.OK) return;

                                // An empty grade answer keeps the settings grade. Otherwise the
                                // typed text is parsed.
                                if (grade1Result.StringResult != string.Empty)
                                {
                                    PointGrade = grade1Result.StringResult;

                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    double cnbElev = cogoPoint.Elevation;
                                    // Elevation uses the typed distance directly. Example: base
                                    // 50.00, distance 5.0 and grade 2 give 50.10. Distance -5.0
                                    // gives 49.90.
                                    double addDist = cnbElev + (gradeInDou * 0.01 * userDistance);
                                    double roundAddDist = Math.Round(addDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        // The point is placed at the computed alignment position
                                        // rather than at a picked location.
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        // An empty description keeps the settings default.
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                }

                                else if (grade1Result.StringResult == string.Empty)
                                {
                                    // Enter at the grade prompt parses the settings grade string.
                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    double cnbElev = cogoPoint.Elevation;
                                    double addDist = cnbElev + (gradeInDou * 0.01 * userDistance);
                                    double roundAddDist = Math.Round(addDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                }
                            }
                            else if (dist1Result.StringResult == string.Empty)
                            {
                                // Enter at the distance prompt parses the 5.0 fallback. The rest
                                // repeats the typed-distance branch.
                                double userDistance = Convert.ToDouble(distance);
                                double distAlongThis = selAlignment.GetDistAtPoint(selAlignment.GetClosestPointTo(new Point3d(cnbX, cnbY, 0), false));
                                // Example: a base at 120.0 along gives a target at 125.0 with the
                                // fallback distance.
                                double distAlongTarget = distAlongThis + userDistance;

                                //grab x and y coor on alignment for new distance
                                Point3d pointAtStation = selAlignment.GetPointAtDist(distAlongTarget);
                                double target_x = pointAtStation.X;
                                double target_y = pointAtStation.Y;

                                //user input grade

                                PromptStringOptions grade1 = new PromptStringOptions("")
                                {
                                    Message = "\nGrade<" + PointGrade + "%>: "
                                };
                                PromptResult grade1Result = editor.GetString(grade1);
                                if (grade1Result.Status != PromptStatus.OK) return;

                                if (grade1Result.StringResult != string.Empty)
                                {
                                    PointGrade = grade1Result.StringResult;

                                    double gradeInDou = Convert.ToDouble(PointGrade);
                                    double cnbElev = cogoPoint.Elevation;
                                    double addDist = cnbElev + (gradeInDou * 0.01 * userDistance);
                                    // Example: base 50.00 with grade 2 over the fallback 5.0 gives
                                    // 50.10.
                                    double roundAddDist = Math.Round(addDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        // The description is replaced only because text was
                                        // entered. Both branches place the point at the alignment
                                        // position.
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                }

                                else if (grade1Result.StringResult == string.Empty)
                                {
                                    double cnbElev = cogoPoint.Elevation;
                                    // Here the settings grade is parsed inline. The result is the
                                    // same as in the branch above.
                                    double addDist = cnbElev + (Convert.ToDouble(PointGrade) * 0.01 * userDistance);
                                    double roundAddDist = Math.Round(addDist, 2);

                                    // user input description
                                    PromptStringOptions desir1 = new PromptStringOptions("\n Enter DESC<" + PointDescription + ">: ");

                                    desir1.AllowSpaces = true;

                                    PromptResult desirResult = doc.Editor.GetString(desir1);
                                    if (desirResult.Status != PromptStatus.OK) return;

                                    if (desirResult.StringResult != string.Empty)
                                    {
                                        PointDescription = desirResult.StringResult;

                                        // Same placement as the other branches: alignment
                                        // position, computed elevation, style from the settings.
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                    else if (desirResult.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(pointAtStation, PointDescription, roundAddDist, PointStyleName);

                                    }
                                }
                            }
                        }
                    }
                }
                //commit changes
                tr.Commit();
                }
                catch (System.Exception ex)
                {
                    editor.WriteMessage(ex.ToString());
                }
            }


        }//end method

        /// <summary>
        /// Info between2 cogo pts - two sequentially selected points will provide a message with the elevations of both points, the height difference between them, the distance between them and the grade.
        /// </summary>
        [CommandMethod("InfoBetween2COGOPts")]
        public static void InfoBetween2COGOPts()
        {
            // Reads two points and reports on them without changing the drawing. The transaction
            // is only used to open the points and is never committed.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database dwg = doc.Database;
            Editor editor = doc.Editor;
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                PromptEntityOptions enOpt = new PromptEntityOptions("Select a COGO point: ");
                // Cancelling either pick ends the command without a message.
                PromptEntityResult enSel = editor.GetEntity(enOpt);
                if (enSel.Status == PromptStatus.OK)
                {
                    // A non-COGO entity makes this cast throw InvalidCastException, which nothing
                    // here catches.
                    CogoPoint cogoPoint = (CogoPoint)tr.GetObject(enSel.ObjectId, OpenMode.ForWrite);

                    double elev1 = cogoPoint.Elevation;
                    // Elevations are rounded to three places for display only. The delta and grade
                    // below use the unrounded values.
                    double elev11 = Math.Round(elev1, 3);

                    Point3d pos1 = cogoPoint.Location;

                    //2nd

                    PromptEntityOptions enOpt1 = new PromptEntityOptions("Select next COGO point: ");
                    // The second pick follows the same rules as the first.
                    PromptEntityResult enSel1 = editor.GetEntity(enOpt1);
                    if (enSel1.Status == PromptStatus.OK)
                    {

                        CogoPoint cogoPoint1 = (CogoPoint)tr.GetObject(enSel1.ObjectId, OpenMode.ForWrite);

                        double elev2 = cogoPoint1.Elevation;
                        double elev22 = Math.Round(elev2, 3);

                        Point3d pos2 = cogoPoint1.Location;
                        // DistanceTo on the two Location values is a 3D measure, so any difference
                        // in their Z adds to it.
                        double distCalc = pos1.DistanceTo(pos2);
                        double distCalc1 = Math.Round(distCalc, 3);

                        // The first point's elevation is subtracted from the second's. A positive
                        // delta and grade mean the second point is higher.
                        double elevDiff = elev2 - elev1;
                        double elevDiff1 = Math.Round(elevDiff, 3);
                        // Grade in percent from unrounded values. Example: elevations 10.000 and
                        // 10.500 with points 25.000 apart give delta 0.5 and grade 0.5 / 25 × 100
                        // = 2. Picking the same point twice gives distance 0. The double division
                        // then yields NaN, or Infinity if the elevations differ, rather than
                        // throwing.
                        double slope = elevDiff / new Point2d(pos1.X, pos1.Y).GetDistanceTo(new Point2d(pos2.X, pos2.Y)) * 100;
                        double slope1 = Math.Round(slope, 3);


                        // Results appear in a modal Windows Forms message box titled Info. Each
                        // value after the first starts a new line with a leading space.
                        System.Windows.Forms.MessageBox.Show(String.Format("Pt1 ELEV = {0}\n Pt2 ELEV = {1}\n delta = {2}\n distance = {3}\n grade = {4}",
                    elev11, elev22, elevDiff1, distCalc1, slope1), "Info");
                    }
                }
            }
        }
    }
}
