/*
 * Three survey commands measure between points and add points at a grade.
 * GetDistanceBetweenPickPoints measures the plan distance between two picked points, draws a line
 * between them and zooms to extents. GetDistanceBetweenPts reads two point blocks, works out
 * distance and percent grade from their ELEV attributes, and labels the midpoint with MText.
 * AddPtDistGrade repeatedly takes an existing point block, a grade and a new location, computes
 * the new elevation and places a numbered block through AddBlock. It keeps the last grade and
 * description as defaults for the next pass.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        #region "GetDistances"

        /// <summary>
        /// Prompts for two points, reports their 2D distance and direction, then draws a line
        /// between them.
        /// </summary>
        [CommandMethod("GetDistanceBetweenPickPoints")]
        public static void GetDistanceBetweenPickPoints()
        {
            // Get the current document and database
            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Document acDoc =
                 Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            //Test initial convert Point3d to Point2d - method is to calclulate the distance and the angle 


            PromptPointOptions pPtOpts = new PromptPointOptions("\nSelect point: ");
            PromptPointResult pPtRes = acDocEd.GetPoint(pPtOpts);
            // Both prompts must return OK. Cancelling either one ends the command with nothing
            // drawn.
            if (pPtRes.Status == PromptStatus.OK)
            {
                PromptPointOptions pPtOpts2 = new PromptPointOptions("\nSelect next point: ");
                PromptPointResult pPtRes2 = acDocEd.GetPoint(pPtOpts2);
                if (pPtRes2.Status == PromptStatus.OK)
                {
                    Point3d aPointIn = pPtRes.Value;
                    Point3d bPointIn = pPtRes2.Value;

                    double bpX = bPointIn.X;
                    double bpY = bPointIn.Y;
                    double apX = aPointIn.X;
                    double apY = aPointIn.Y;

                    // Dropping Z makes the distance horizontal. Picks at (0,0,0) and (3,4,10) give
                    // 5, not the 3D length.
                    Point2d aPoint = new Point2d(apX, apY);
                    Point2d bPoint = new Point2d(bpX, bpY);

                    double dist = aPoint.GetDistanceTo(bPoint);

                    //new round on distance 
                    double rdist = Math.Round(dist, 2);

                    Vector2d distanceVector = aPoint.GetVectorTo(bPoint);
                    // Vector2d.Angle is the angle from the X axis in radians, from 0 up to 2π. The
                    // value printed as Grade is therefore a direction: for the vector (3,4) it is
                    // about 0.927.
                    double grade = distanceVector.Angle;
                    acDocEd.WriteMessage("\nDistance = {0} \nGrade = {1}", dist, grade);
                    // Open the BlockTable
                    using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                    {
                        BlockTable acBlkTbl;
                        acBlkTbl = Tx.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                        // Open the Block table record for write
                        BlockTableRecord acBlkTblRec;
                        acBlkTblRec = Tx.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                         OpenMode.ForWrite) as BlockTableRecord;

                        // Create a Line object

                        Line acLine = new Line(aPointIn, bPointIn);
                        acLine.SetDatabaseDefaults();

                        // Add the new object to the block table record and the transaction
                        acBlkTblRec.AppendEntity(acLine);
                        // The line keeps the full 3D picked points, so it can slope even though
                        // the printed distance is flat.
                        Tx.AddNewlyCreatedDBObject(acLine, true);
                        // SendStringToExecute queues ZOOM to run after this command returns, so
                        // the zoom happens after the commit below.
                        acDoc.SendStringToExecute("._zoom _all ", true, false, false);
                        // Queues a screen update so the new line is shown.
                        acCurDb.TransactionManager.QueueForGraphicsFlush();

                        // Save the new object to the database
                        Tx.Commit();
                    }
                }

            }
        }

        #endregion

        #region "GetDistanceBetweenBlocks"

        /// <summary>
        /// Measures between two point blocks and labels the midpoint as "&lt;distance&gt;m @
        /// &lt;grade&gt;%".
        /// </summary>
        [CommandMethod("GetDistanceBetweenPts")]
        public static void GetDistanceBetweenPts()
        {
            // Get the current document and database
            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.
                Application.DocumentManager.MdiActiveDocument.Editor;
            Document acDoc =
                 Autodesk.AutoCAD.ApplicationServices.Core.
                 Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            try
            {
                using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
                {
                    PromptEntityOptions peo = new PromptEntityOptions("\nSelect a point: ");
                    PromptEntityResult Per1 = acDocEd.GetEntity(peo);
                    if (Per1.Status == PromptStatus.OK)
                    {
                        // The first pick must be a block reference. Any other entity throws an
                        // InvalidCastException, which the catch below rethrows.
                        BlockReference pBlockRef1 = (BlockReference)Tx.GetObject(Per1.ObjectId, OpenMode.ForRead);

                        PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect next point: ");
                        PromptEntityResult Per2 = acDocEd.GetEntity(peo2);
                        if (Per2.Status == PromptStatus.OK)
                        {
                            BlockReference pBlockRef2 = (BlockReference)Tx.GetObject(Per2.ObjectId, OpenMode.ForRead);

                            Point3d pPoint1 = pBlockRef1.Position;
                            Point3d pPoint2 = pBlockRef2.Position;

                            // DistanceTo is the 3D distance between insertion points, so any Z
                            // difference between the blocks adds to it. The rise comes from the
                            // ELEV attributes instead.
                            double aDistance = pPoint1.DistanceTo(pPoint2);
                            double rDistance = Math.Round(aDistance, 2);
                            double aRun = new Point2d(pPoint1.X, pPoint1.Y).GetDistanceTo(new Point2d(pPoint2.X, pPoint2.Y));

                            var sELEV1 = GetAttribute(Tx, pBlockRef1, "ELEV");
                            var ELEV1 = Convert.ToDouble(sELEV1);

                            var sELEV2 = GetAttribute(Tx, pBlockRef2, "ELEV");
                            var ELEV2 = Convert.ToDouble(sELEV2);

                            var deltaELEV = ELEV2 - ELEV1;

                            // Grade is rise over horizontal distance in percent. ELEV 100.00 and 101.00 over
                            // 20.00 gives 1 / 20 × 100 = 5. Two blocks at the same position give a
                            // zero distance and an infinite or NaN grade.
                            var grade = ((deltaELEV / aRun) * 100);
                            var rGrade = Math.Round(grade, 2);

                            // This line is never added to the drawing. It only supplies the angle
                            // and midpoint for the label.
                            Line aLine = new Line(pPoint1, pPoint2);

                            BlockTable bTable = Tx.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord bTableRecord = Tx.GetObject(bTable[BlockTableRecord.ModelSpace],
                                             OpenMode.ForWrite) as BlockTableRecord;

                            MText mtxt = new MText();
                            mtxt.Contents = string.Format("{0}m @ {1}%", rDistance, rGrade);
                            // Line.Angle is measured in the XY plane from the first block towards
                            // the second, so the label runs along that direction.
                            mtxt.Rotation = aLine.Angle;
                            Point3d movePT = aLine.GetPointAtDist(aLine.Length / 2);
                            mtxt.Location = movePT;
                            aLine.Dispose();
                            bTableRecord.AppendEntity(mtxt);
                            Tx.AddNewlyCreatedDBObject(mtxt, true);

                            Tx.Commit();

                        }
                    }
                }
            }
            catch
            {
                // The catch rethrows the exception unchanged. The uncommitted transaction is
                // disposed on the way out.
                throw;
            }

        }
        #endregion

        #region "Add Point With Coordinated Distance and Grade"

        /// <summary>
        /// Adds new point blocks whose elevation follows a grade from an existing point. Each pass
        /// adds one block, until the user stops picking base points.
        /// </summary>
        [CommandMethod("AddPtDistGrade")]
        public static void AddPtDistGrade()
        {
            // Get the current document and database
            Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Core.
                Application.DocumentManager.MdiActiveDocument.Editor;
            Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Core.
                Application.DocumentManager.MdiActiveDocument.Database;
            Document acDoc =
                 Autodesk.AutoCAD.ApplicationServices.Core.
                 Application.DocumentManager.MdiActiveDocument;
            // GetPointSettings returns the style at index 0, the default description at 1 and the
            // default grade at 2. The grade and description serve as prompt defaults and are
            // replaced by typed input.
            string[] pointSettings = GetPointSettings();
            string ptstyle = pointSettings[0]; // ptstyle
            string incElevDefault = pointSettings[2]; // elePlus 
            string descDefault = pointSettings[1]; // desc

            // GetNextPtnum is read only once. All numbering below counts up from it locally.
            int ptNum = GetNextPtnum();

            

            using (Transaction Tx = acCurDb.TransactionManager.StartTransaction())
            {
                try
                {
                    PromptEntityResult PersultPointRef;
                    do
                    {

                        // The number goes up before each pass, so the first block gets
                        // GetNextPtnum plus one. A pass that adds no block still uses up a number.
                        ptNum++; //increment point numbers with each point that is drawn
                        PromptEntityOptions peo = new PromptEntityOptions("\nSelect a point: ");
                        PersultPointRef = acDocEd.GetEntity(peo);

                        if (PersultPointRef.Status == PromptStatus.OK)
                        {
                            // The selected entity must be a block reference with a numeric ELEV
                            // attribute. Otherwise the exception is written to the command line
                            // and the loop ends without the commit.
                            BlockReference pBlockRef1 = (BlockReference)Tx.GetObject(PersultPointRef.ObjectId, OpenMode.ForWrite);

                            var sELEV = GetAttribute(Tx, pBlockRef1, "ELEV");

                            var dELEV = Convert.ToDouble(sELEV);

                            double spX = pBlockRef1.Position.X;
                            double spY = (pBlockRef1.Position.Y);
                            Point2d aPoint = new Point2d(spX, spY); //for distance calc
                            Point3d pPoint = new Point3d(spX, spY, dELEV);

                            // The prompt shows the current default grade in percent. Pressing
                            // Enter alone returns OK with an empty string, which selects the
                            // default branch below.
                            PromptStringOptions pso1 = new PromptStringOptions("\nGrade<" + incElevDefault + "%>: ");
                            PromptResult pr1 = acDoc.Editor.GetString(pso1);


                            // Any other status, such as Esc, skips this pass with no block added.
                            // The loop then asks for a new base point.
                            if (pr1.Status == PromptStatus.OK)

                            {
                                if (pr1.StringResult == string.Empty)
                                {
                                    double gradeResult1 = Convert.ToDouble(incElevDefault);
                                    PromptPointResult ppRes;
                                    PromptPointOptions ppOpts = new PromptPointOptions("");
                                    ppOpts.Message = "\nSelect location of new point:";
                                    ppRes = acDoc.Editor.GetPoint(ppOpts);
                                    if (ppRes.Status != PromptStatus.OK) break;

                                    Point3d ptStart = ppRes.Value;
                                    double ptX = ptStart.X;
                                    double ptY = (ptStart.Y);
                                    Point2d cPoint = new Point2d(ptX, ptY);

                                    double distance = aPoint.GetDistanceTo(cPoint);

                                    // The grade is a percent applied over horizontal distance.
                                    // Base ELEV 100.00, grade 2 and a location 25.00 away give 100
                                    // + 2 × 0.01 × 25 = 100.50. A negative grade lowers the
                                    // elevation.
                                    double elevResult = dELEV + (gradeResult1 * 0.01 * distance);
                                    double elevRound1 = Math.Round(elevResult, 2); //final elevation

                                    PromptStringOptions pso2 = new PromptStringOptions("\nDESC<" + descDefault + ">: ");
                                    PromptResult pr2 = acDocEd.GetString(pso2);

                                    // Empty input keeps the current description.
                                    if (pr2.StringResult == string.Empty)
                                    {
                                        // The picked location is passed with its own Z, and the
                                        // computed elevation is passed to AddBlock separately with
                                        // the number and description.
                                        AddBlock(ptstyle, ptStart, ptNum, elevRound1, descDefault);
                                    }
                                    else if (pr2.StringResult != string.Empty)
                                    {
                                        descDefault = pr2.StringResult;
                                        AddBlock(ptstyle, ptStart, ptNum, elevRound1, descDefault);
                                    }
                                }
                                else if (pr1.StringResult != string.Empty)
                                {
                                    // A typed grade replaces the default, so later passes offer it
                                    // at the prompt. Non-numeric text throws on the next line and
                                    // ends the command.
                                    incElevDefault = pr1.StringResult;
                                    double gradeResult2 = Convert.ToDouble(incElevDefault);
                                    PromptPointResult ppRes;
                                    PromptPointOptions ppOpts = new PromptPointOptions("");
                                    ppOpts.Message = "\nSelect location of new point:";
                                    ppRes = acDoc.Editor.GetPoint(ppOpts);
                                    if (ppRes.Status != PromptStatus.OK) break;

                                    Point3d ptStart = ppRes.Value;
                                    double ptX = ptStart.X;
                                    double ptY = (ptStart.Y);
                                    Point2d cPoint = new Point2d(ptX, ptY);

                                    double distance = aPoint.GetDistanceTo(cPoint);

                                    double elevResult = dELEV + (gradeResult2 * 0.01 * distance);
                                    double elevRound2 = Math.Round(elevResult, 2); //final elevation

                                    PromptStringOptions pso4 = new PromptStringOptions("\nDESC<" + descDefault + ">: ");
                                    PromptResult pr3 = acDocEd.GetString(pso4);

                                    if (pr3.StringResult == string.Empty)
                                    {
                                        AddBlock(ptstyle, ptStart, ptNum, elevRound2, descDefault);
                                    }
                                    else if (pr3.StringResult != string.Empty)
                                    {
                                        // Typed text is used for this block and becomes the
                                        // default description for later passes.
                                        descDefault = pr3.StringResult;
                                        AddBlock(ptstyle, ptStart, ptNum, elevRound2, descDefault);

                                    }
                                }

                            }

                        }


                        // Asks for a screen update after each pass so new blocks appear while the
                        // loop continues.
                        acCurDb.TransactionManager.QueueForGraphicsFlush();

                    }




                    while (PersultPointRef.Status == PromptStatus.OK);
                    // One commit covers every pass. It is reached only when the entity prompt
                    // returns anything but OK.
                    Tx.Commit();
                }

                catch (System.Exception ex)
                {
                    // An exception ends the loop, and the transaction is disposed without the
                    // commit above.
                    acDocEd.WriteMessage(ex.ToString());
                }
            }
        }
        #endregion


    }



}
