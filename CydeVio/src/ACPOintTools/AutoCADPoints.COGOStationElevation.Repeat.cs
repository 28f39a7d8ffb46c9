/*
 * Defines four AutoCAD commands that move Civil 3D COGO points between the drawing and CSV files
 * and create new points by linear interpolation. The import command turns each CSV row into a
 * location and an elevation and hands them to AddCOGOPt2. The export command pairs each selected
 * point with its closest position on a picked alignment, hands the point's number, coordinates,
 * elevation and raw description to addRecord, then passes the finished file to sortStaElevCSV. The
 * two interpolation commands read two picked points, derive a grade, then loop on elevation
 * prompts, placing at most one point per pass inside its own nested transaction. The station
 * command places points at a fixed spacing along the straight line between two points. Every
 * command that creates points reads GetPointSettings first, and the prompting commands remember
 * the last elevation and description typed so that Enter reuses them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
    /// <summary>
    /// Holds only static command handlers. AutoCAD calls each one when its registered command name
    /// is typed, always against the active document, so nothing carries over between runs.
    /// </summary>
    public class AutoCADPoints
    {
        /// <summary>
        /// Registers the import handler under this command name; the blank line before the method
        /// does not detach the attribute from it.
        /// </summary>
        [CommandMethod("ImportStaElevCOGOCSV")]

        public static void ImportStaElevCOGOCSV()
        {
            // Index 0 of the settings array is passed as the last argument to every AddCOGOPt2
            // call below, so the array must have at least one element or this throws.
            string[] pointSettings = GetPointSettings();
            string descFormat = pointSettings[0];
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Uses AutoCAD's own file dialog. The "csv;" argument limits the listed extensions,
            // and AllowFreeformSelection lets a path be typed as well as picked.
            Autodesk.AutoCAD.Windows.OpenFileDialog dlg = new Autodesk.AutoCAD.Windows.OpenFileDialog(
                    "Select PSOXY CSV file to Import",
                    null,
                    "csv;",
                    "CSVFileToLink",
                    Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.AllowFreeformSelection
                );

            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            // Cancelling or closing the dialog ends the command before any file is opened or any
            // point is created.
            if (result != System.Windows.Forms.DialogResult.OK) return;

            ed.WriteMessage("\nFile selected was \"{0}\".", dlg.Filename);

            // The parser is disposed at the end of the using block, so the file is closed even
            // when a row fails to convert and the exception leaves the loop.
            using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new TextFieldParser(dlg.Filename))
            {

                // Lines starting with # are skipped as comments, and quoted fields may contain
                // commas, so a quoted description such as "EDGE, LEFT" stays a single field.
                parser.CommentTokens = new string[] { "#" };
                parser.SetDelimiters(new string[] { "," });
                parser.HasFieldsEnclosedInQuotes = true;

                //Skip the first line
                parser.ReadLine();

                // Every remaining data row becomes one point. A row with fewer than six fields
                // throws IndexOutOfRangeException at the field reads and stops the import, while
                // points created from earlier rows stay in place.
                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    // Columns are positional: 0 station, 1 description, 2 elevation, 3 offset, 4
                    // X, 5 Y. The header row is never used to find them.
                    string recSta = fields[0];
                    string recDesc = fields[1];
                    string recElev = fields[2];
                    string recOffset = fields[3];
                    string recX = fields[4];
                    string recY = fields[5];

                    double recYval = Convert.ToDouble(recY);
                    double recXval = Convert.ToDouble(recX);
                    double recElevval = Convert.ToDouble(recElev);


                    Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;
                    // The point is placed at the CSV X and Y with the elevation as Z. The station
                    // text from column 0, not the description column, is passed as the text
                    // argument.
                    AddCOGOPt2(new Point3d(recXval, recYval, recElevval), recSta, recElevval, descFormat);
                }
            }
        }

        [CommandMethod("ExportStaElevCOGOCSV")]
        public static void ExportStaElevCOGOCSV()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Any exception from the selections, casts or record writing is caught at the bottom
            // and printed. A failure therefore ends the command without a crash, and any records
            // already passed to addRecord are kept.
            try
            {
                // The transaction only reads the alignment and the points. It ends without Commit,
                // so disposing it aborts and nothing in the drawing is changed here.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult Sel_Result = ed.SelectImplied();
                    // The GetSelection result replaces the SelectImplied one, so the user is
                    // always prompted to select, and only an OK result leads on.
                    Sel_Result = ed.GetSelection();

                    if (Sel_Result.Status == PromptStatus.OK)
                    {
                        SelectionSet SS = Sel_Result.Value;

                        // The count covers every selected object, not only COGO points.
                        Application.ShowAlertDialog("Number of objects selected: " + SS.Count.ToString());

                        //Prompt for alignment 

                        PromptEntityOptions Align_pl = new PromptEntityOptions("\nSelect Polyline: ");

                        // The picked entity must be a Civil 3D alignment. The cast throws
                        // InvalidCastException for anything else, and the exception is reported by
                        // the catch below.
                        PromptEntityResult PlineSel = ed.GetEntity(Align_pl);
                        Alignment align;
                        align = (Alignment)trans.GetObject(PlineSel.ObjectId, OpenMode.ForRead);

                        System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                        // The filter lists only .csv files, and the dialog appends that extension
                        // when the typed name has none.
                        saveFileDialog1.Filter = "*.csv Files|*.csv";

                        //If the user hits save, write the station elevation items into the CSV file.
                        if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The header goes to addRecord before any point record, so it precedes
                            // them in the file.
                            string header = "PTNUM,STATION,ELEV,OFFSET,X,Y";
                            string recordDir = saveFileDialog1.FileName;
                            addRecord(header, recordDir);

                            // Every selected object is cast to CogoPoint. A line or a piece of
                            // text in the selection throws at the cast, which stops the export
                            // after the records already written.
                            foreach (ObjectId ObjId in SS.GetObjectIds())
                            {
                                CogoPoint pt;
                                pt = (CogoPoint)trans.GetObject(ObjId, OpenMode.ForWrite);
                                double X = pt.Location.X;
                                double Y = pt.Location.Y;

                                double Elev = pt.Elevation;
                                uint ptNumber = pt.PointNumber;

                                Point3d pt3d = pt.Location;

                                // Passing true extends the alignment when searching, so a point
                                // beyond either end gets its closest position on the extension
                                // rather than at the end point.
                                Point3d pt_1 = align.GetClosestPointTo(pt3d, true);

                                // Offset is the plan distance from the point to its closest
                                // alignment position.
                                double Offset = pt_1.DistanceTo(new Point3d(X, Y, pt_1.Z));
                                // Exact floating-point equality picks the branch. On the
                                // alignment, the distance along it is measured at the point
                                // itself; off it, the distance is measured at the closest
                                // position. Both branches then write the same columns.
                                if (Offset == 0)
                                {
                                    double sta = align.GetDistAtPoint(pt3d);

                                    addRecord(ptNumber.ToString(), sta, Elev.ToString(), Offset, X, Y, recordDir);
                                }
                                else
                                {
                                    double sta = align.GetDistAtPoint(pt_1);

                                    addRecord(ptNumber.ToString(), sta, Elev.ToString(), Offset, X, Y, recordDir);
                                }
                            }
                            using (System.IO.StreamWriter file = new System.IO.StreamWriter(recordDir, true))
                            {
                                file.Close();
                            }

                            // The sorted copy's name inserts -Sorted before the extension, so
                            // pts.csv gives pts-Sorted.csv. Replace is case-sensitive and replaces
                            // every occurrence, so a name ending in .CSV is left unchanged and the
                            // sorted path equals the input path.
                            string recordDirSorted = recordDir.Replace(".csv", "-Sorted.csv");

                            // Sorting runs only after every record has been passed to addRecord.
                            // It reads recordDir as input and names recordDirSorted as output.
                            sortStaElevCSV(recordDir, recordDirSorted);


                        }


                    }

                }
            }

            catch (System.Exception ex)
            {
                // The full exception text, including the stack trace, is written to the command
                // line.
                ed.WriteMessage(ex.ToString());
            }

        }


        /// <summary>
        /// Registers the command that interpolates points along the straight line between two COGO
        /// points.
        /// </summary>
        [CommandMethod("InterpElevCOGOPt")]

        public static void InterpElevCOGOPt()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // descFormat (index 0) and descAppend (index 1) come from the same settings array.
            // descAppend is the starting default for the description prompt and is overwritten by
            // each non-empty reply, so later prompts offer the last description typed.
            string[] pointSettings = GetPointSettings();
            string descFormat = pointSettings[0];
            string descAppend = pointSettings[1];
            // newElev holds the text of the last elevation entered and starts at 0.00; pressing
            // Enter at the elevation prompt reuses it.
            string newElev = "0.00";


            // The outer transaction spans both picks and the whole prompting loop. It is committed
            // at the end even when a pick is cancelled.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions entity1 = new PromptEntityOptions("\nSelect a COGO point: ");

                PromptEntityResult entResult = ed.GetEntity(entity1);
                if (entResult.Status == PromptStatus.OK)
                {
                    // A picked entity that is not a COGO point makes this cast throw; nothing here
                    // catches it, so the command ends.
                    CogoPoint pt1 = (CogoPoint)trans.GetObject(entResult.ObjectId, OpenMode.ForRead);
                    Point3d c1 = pt1.Location;
                    double c1x = c1.X;
                    double c1y = c1.Y;
                    // Only X and Y are kept for the construction line below; the elevation is read
                    // separately.
                    Point2d c1p = new Point2d(c1x, c1y);
                    double Elev1 = pt1.Elevation;

                    PromptEntityOptions entity2 = new PromptEntityOptions("\nSelect a COGO point: ");

                    PromptEntityResult entResult2 = ed.GetEntity(entity2);
                    if (entResult2.Status == PromptStatus.OK)
                    {
                        CogoPoint pt2 = (CogoPoint)trans.GetObject(entResult2.ObjectId, OpenMode.ForRead);
                        Point3d c2 = pt2.Location;
                        double c2x = c2.X;
                        double c2y = c2.Y;
                        Point2d c2p = new Point2d(c2x, c2y);
                        double Elev2 = pt2.Elevation;

                        // length is the distance between the two point locations, and dzdx is the
                        // elevation change per unit of it. For example, elevations 100 and 102
                        // with length 50 give dzdx 0.04.
                        double length = c1.DistanceTo(c2);

                        // Picking the same point twice gives 0 / 0, but the two elevations are
                        // then equal, so every entry falls to the not-between message and dzdx is
                        // never used as a divisor.
                        double dzdx = (Elev2 - Elev1) / length;

                        PromptResult addElev;

                        // Each pass asks for one elevation and makes at most one point. The loop
                        // repeats while the elevation prompt returns OK, so Enter keeps it going
                        // with the remembered value.
                        do
                        {

                            // A fresh nested transaction is started and committed on every pass,
                            // including passes that create no point.
                            using (Transaction trans2 = db.TransactionManager.StartTransaction())
                            {
                                PromptStringOptions interpElev = new PromptStringOptions("\nELEV for interpolated COGO point<" + newElev + ">: ");

                                addElev = ed.GetString(interpElev);

                                // Typed text is stored and then parsed before the status check, so
                                // non-numeric text ends the command with a message.
                                if (addElev.StringResult != string.Empty)
                                {
                                    newElev = addElev.StringResult;
                                    double newElevVal;
                                    if (!double.TryParse(newElev, out newElevVal)) { ed.WriteMessage("\nValue is not a number."); break; }

                                    if (addElev.Status == PromptStatus.OK)
                                    {
                                        // Rising grade: the entry must lie between Elev1 and Elev2
                                        // inclusive. ratio is the distance from the first point at
                                        // which the grade reaches the entry. With 100 to 102 over
                                        // 50, an entry of 101 gives (101 - 100) / 0.04 = 25, the
                                        // midpoint.
                                        if (Elev2 > Elev1 && newElevVal >= Elev1 && Elev2 >= newElevVal)
                                        {
                                            double ratio = (newElevVal - Elev1) / dzdx;

                                            // The two-vertex polyline from the first point to the
                                            // second exists only in memory and is never added to
                                            // the drawing; GetPointAtDist walks along it to find
                                            // the new location.
                                            Polyline l1 = new Polyline();
                                            l1.AddVertexAt(0, c1p, 0.0, 0, 0);
                                            l1.AddVertexAt(1, c2p, 0.0, 0, 0);

                                            Point3d newPt = l1.GetPointAtDist(ratio);

                                            // The description prompt offers the remembered text.
                                            // Enter keeps it, and any typed text replaces it for
                                            // this point and later ones.
                                            PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                            PromptResult resultString = ed.GetString(desc);

                                            if (resultString.Status == PromptStatus.OK && resultString.StringResult != string.Empty)
                                            {
                                                descAppend = resultString.StringResult;
                                                // The new point gets the interpolated location, the
                                                // chosen description, the entered elevation and the
                                                // format from the settings.
                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                            else if (resultString.Status == PromptStatus.OK)
                                            {
                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                        }

                                        else if (Elev1 > Elev2 && newElevVal >= Elev2 && Elev1 >= newElevVal)
                                        {
                                            double ratio = (newElevVal - Elev1) / dzdx;

                                            Polyline l1 = new Polyline();
                                            l1.AddVertexAt(0, c1p, 0.0, 0, 0);
                                            l1.AddVertexAt(1, c2p, 0.0, 0, 0);

                                            Point3d newPt = l1.GetPointAtDist(ratio);

                                            PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                            PromptResult resultString = ed.GetString(desc);

                                            if (resultString.StringResult != string.Empty)
                                            {
                                                descAppend = resultString.StringResult;
                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                            else if (resultString.StringResult == string.Empty)
                                            {

                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                        }

                                        else
                                        {
                                            // Equal elevations at both points also land here,
                                            // because neither grade branch accepts them.
                                            ed.WriteMessage("\nElevation was not between points.");
                                        }
                                    }
                                }

                                else if (addElev.StringResult == string.Empty)
                                {
                                    // On the first pass the remembered text is 0.00, so Enter
                                    // alone creates a point only if 0 lies within the two
                                    // elevations.
                                    double newElevVal = Convert.ToDouble(newElev);

                                    if (addElev.Status == PromptStatus.OK)
                                    {
                                        if (Elev2 > Elev1 && newElevVal >= Elev1 && Elev2 >= newElevVal)
                                        {
                                            double ratio = (newElevVal - Elev1) / dzdx;

                                            Polyline l1 = new Polyline();
                                            l1.AddVertexAt(0, c1p, 0.0, 0, 0);
                                            l1.AddVertexAt(1, c2p, 0.0, 0, 0);

                                            // With inclusive bounds, entering Elev1 gives distance
                                            // 0 and entering Elev2 gives the full line length, so
                                            // the endpoints themselves can be reproduced.
                                            Point3d newPt = l1.GetPointAtDist(ratio);


                                            PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                            PromptResult resultString = ed.GetString(desc);

                                            if (resultString.StringResult != string.Empty)
                                            {
                                                descAppend = resultString.StringResult;
                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                            else if (resultString.StringResult == string.Empty)
                                            {

                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                        }

                                        else if (Elev1 > Elev2 && newElevVal >= Elev2 && Elev1 >= newElevVal)
                                        {
                                            // For a falling grade the inclusive bounds likewise
                                            // map Elev1 to distance 0 and Elev2 to the full
                                            // length.
                                            double ratio = (newElevVal - Elev1) / dzdx;

                                            Polyline l1 = new Polyline();
                                            l1.AddVertexAt(0, c1p, 0.0, 0, 0);
                                            l1.AddVertexAt(1, c2p, 0.0, 0, 0);

                                            Point3d newPt = l1.GetPointAtDist(ratio);


                                            PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                            PromptResult resultString = ed.GetString(desc);

                                            if (resultString.StringResult != string.Empty)
                                            {
                                                descAppend = resultString.StringResult;
                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);

                                            }
                                            else if (resultString.StringResult == string.Empty)
                                            {

                                                AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nElevation was not between points.");
                                        }

                                    }

                                }
                                // Commit runs whether or not a point was made, closing the nested
                                // transaction before the next prompt.
                                trans2.Commit();
                            }

                            // Queues a redraw so the points made in this pass appear while the
                            // loop is still prompting.
                            db.TransactionManager.QueueForGraphicsFlush();


                        } while (addElev.Status == PromptStatus.OK);


                    }

                }
                // Runs even when either pick was cancelled, in which case the command ends with no
                // points created.
                trans.Commit();
            }


        }

        /// <summary>
        /// Registers the command that interpolates points along an alignment between two COGO
        /// points.
        /// </summary>
        [CommandMethod("InterpElevAlignmentCOGOPt")]

        public static void InterpElevAlignmentCOGOPt()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            string[] pointSettings = GetPointSettings();
            string descFormat = pointSettings[0];
            string descAppend = pointSettings[1];
            string newElev = "0.00";


            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions entity1 = new PromptEntityOptions("\nSelect a COGO point: ");

                PromptEntityResult entResult = ed.GetEntity(entity1);
                if (entResult.Status == PromptStatus.OK)
                {
                    CogoPoint pt1 = (CogoPoint)trans.GetObject(entResult.ObjectId, OpenMode.ForRead);
                    Point3d c1 = pt1.Location;
                    double Elev1 = pt1.Elevation;

                    PromptEntityOptions entity2 = new PromptEntityOptions("\nSelect a COGO point: ");

                    PromptEntityResult entResult2 = ed.GetEntity(entity2);
                    if (entResult2.Status == PromptStatus.OK)
                    {
                        CogoPoint pt2 = (CogoPoint)trans.GetObject(entResult2.ObjectId, OpenMode.ForRead);
                        Point3d c2 = pt2.Location;
                        double Elev2 = pt2.Elevation;

                        PromptEntityOptions promptEntityOptions1 = new PromptEntityOptions("\nSelect an alignment: ");
                        PromptEntityResult entityResult = ed.GetEntity(promptEntityOptions1);
                        if (entityResult.Status == PromptStatus.OK)
                        {
                            // A pick that is not an alignment throws at this cast, and nothing
                            // here catches it.
                            Alignment align = (Alignment)trans.GetObject(entityResult.ObjectId, OpenMode.ForRead);
                            // Stations are distances along the alignment from its start to each
                            // point's closest position on it. Which station is larger decides the
                            // direction in which new points are placed.
                            double sta1 = align.GetDistAtPoint(align.GetClosestPointTo(c1, false));
                            double sta2 = align.GetDistAtPoint(align.GetClosestPointTo(c2, false));

                            // First point earlier on the alignment: length is the station
                            // difference, so the grade follows the alignment's curves rather than
                            // the straight chord. With sta1 20, sta2 70, Elev1 100 and Elev2 105,
                            // dzdx is 0.1. Equal stations match neither branch, so no prompt
                            // appears and the command ends.
                            if (sta2 > sta1)
                            {

                                double length = sta2 - sta1;

                                double dzdx = (Elev2 - Elev1) / length;

                                PromptResult addElev;

                                do
                                {
                                    using (Transaction trans2 = db.TransactionManager.StartTransaction())
                                    {
                                        // The prompt shows the remembered elevation text as its
                                        // default, starting at 0.00.
                                        PromptStringOptions interpElev = new PromptStringOptions("\nELEV of interpolated point<" + newElev + ">: ");

                                        addElev = ed.GetString(interpElev);

                                        // Typed text is stored and parsed before the status is
                                        // checked, so a non-numeric entry ends the command with a
                                        // message.
                                        if (addElev.StringResult != string.Empty)
                                        {
                                            newElev = addElev.StringResult;
                                            double newElevVal;
                                            if (!double.TryParse(newElev, out newElevVal)) { ed.WriteMessage("\nValue is not a number."); break; }

                                            if (addElev.Status == PromptStatus.OK)
                                            {
                                                // Rising grade with inclusive bounds: in the
                                                // example, an entry of 102 gives ratio (102 - 100) /
                                                // 0.1 = 20, and the point is placed at station 20 +
                                                // 20 = 40.
                                                if (Elev2 > Elev1 && newElevVal >= Elev1 && Elev2 >= newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    // GetPointAtDist measures from the alignment's
                                                    // start, so the ratio is added to the first point's
                                                    // station.
                                                    Point3d newPt = align.GetPointAtDist(sta1 + ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {

                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else if (Elev1 > Elev2 && newElevVal > Elev2 && Elev1 > newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    Point3d newPt = align.GetPointAtDist(sta1 + ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {

                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else
                                                {
                                                    ed.WriteMessage("\nElevation not between points.");
                                                }
                                            }
                                            // The commit sits inside the entry branch, so every
                                            // pass that reaches it closes its nested transaction.
                                            trans2.Commit();
                                        }

                                        else if (addElev.StringResult == string.Empty)
                                        {
                                            // Enter alone parses the remembered elevation text
                                            // again, and the same tests decide whether another
                                            // point is placed at the same station.
                                            double newElevVal = Convert.ToDouble(newElev);

                                            if (addElev.Status == PromptStatus.OK)
                                            {
                                                if (Elev2 > Elev1 && newElevVal >= Elev1 && Elev2 >= newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    Point3d newPt = align.GetPointAtDist(sta1 + ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {

                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else if (Elev1 > Elev2 && newElevVal > Elev2 && Elev1 > newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    Point3d newPt = align.GetPointAtDist(sta1 + ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }
                                                else
                                                {
                                                    ed.WriteMessage("\nElevation not between points.");
                                                }

                                            }
                                            trans2.Commit();
                                        }

                                    }

                                    // Queues a redraw after each pass so new points show while
                                    // prompting continues.
                                    db.TransactionManager.QueueForGraphicsFlush();


                                } while (addElev.Status == PromptStatus.OK);

                            }

                            else if (sta1 > sta2)
                            {

                                double length = sta1 - sta2;

                                double dzdx = (Elev2 - Elev1) / length;

                                PromptResult addElev;

                                do
                                {
                                    using (Transaction trans2 = db.TransactionManager.StartTransaction())
                                    {
                                        PromptStringOptions interpElev = new PromptStringOptions("\nELEV of interpolated point<" + newElev + ">: ");

                                        addElev = ed.GetString(interpElev);

                                        if (addElev.StringResult != string.Empty)
                                        {
                                            newElev = addElev.StringResult;
                                            double newElevVal;
                                            if (!double.TryParse(newElev, out newElevVal)) { ed.WriteMessage("\nValue is not a number."); break; }

                                            if (addElev.Status == PromptStatus.OK)
                                            {
                                                if (Elev2 > Elev1 && newElevVal >= Elev1 && Elev2 >= newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    // In that example an entry of 102 gives ratio 20,
                                                    // and the point goes to station 70 - 20 = 50,
                                                    // between the two points.
                                                    Point3d newPt = align.GetPointAtDist(sta1 - ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {

                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else if (Elev1 > Elev2 && newElevVal > Elev2 && Elev1 > newElevVal)
                                                {
                                                    // Strict bounds apply here too for a falling grade.
                                                    // The negative dzdx again yields a positive ratio,
                                                    // which is subtracted from sta1.
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    Point3d newPt = align.GetPointAtDist(sta1 - ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        // Stores the typed description so it becomes the
                                                        // default for the next prompt, then creates the
                                                        // point with it.
                                                        descAppend = resultString.StringResult;AddCOGOPt(newPt, descAppend, newElevVal, descFormat);

                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {

                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else
                                                {
                                                    ed.WriteMessage("\nElevation not between points.");
                                                }
                                            }
                                            trans2.Commit();
                                        }

                                        else if (addElev.StringResult == string.Empty)
                                        {
                                            // Enter alone parses the remembered elevation again
                                            // and, if it passes the tests, places another point at
                                            // the same station.
                                            double newElevVal = Convert.ToDouble(newElev);

                                            if (addElev.Status == PromptStatus.OK)
                                            {
                                                if (Elev2 > Elev1 && newElevVal >= Elev1 && Elev2 >= newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    Point3d newPt = align.GetPointAtDist(sta1 - ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else if (Elev1 > Elev2 && newElevVal > Elev2 && Elev1 > newElevVal)
                                                {
                                                    double ratio = (newElevVal - Elev1) / dzdx;

                                                    Point3d newPt = align.GetPointAtDist(sta1 - ratio);

                                                    PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                                    PromptResult resultString = ed.GetString(desc);

                                                    if (resultString.StringResult != string.Empty)
                                                    {
                                                        descAppend = resultString.StringResult;
                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                    else if (resultString.StringResult == string.Empty)
                                                    {

                                                        AddCOGOPt(newPt, descAppend, newElevVal, descFormat);
                                                    }
                                                }

                                                else
                                                {
                                                    ed.WriteMessage("\nElevation not between points.");
                                                }

                                            }
                                            trans2.Commit();
                                        }

                                    }

                                    // Queues a redraw after each pass so the new point shows
                                    // before the next elevation prompt.
                                    db.TransactionManager.QueueForGraphicsFlush();

                                } while (addElev.Status == PromptStatus.OK);
                            }
                        }

                    }

                }
                // Runs even when a pick was cancelled or the two stations were equal.
                trans.Commit();
            }

        }

        /// <summary>
        /// Registers the command that places points at a fixed spacing along a straight line
        /// between two points.
        /// </summary>
        [CommandMethod("AddStatCOGOPts")]
        public static void AddStatCOGOPts()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            string[] pointSettings = GetPointSettings();
            string descFormat = pointSettings[0];
            string descAppend = pointSettings[1];

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The picks are start and then end: distances are measured from the start point,
                // and elevations run from Elev1 toward Elev2.
                PromptEntityOptions entity1 = new PromptEntityOptions("\nSelect a start COGO point:");
                PromptEntityResult entResult = ed.GetEntity(entity1);
                if (entResult.Status == PromptStatus.OK)
                {
                    CogoPoint pt1 = (CogoPoint)trans.GetObject(entResult.ObjectId, OpenMode.ForRead);
                    Point3d c1 = pt1.Location;
                    double Elev1 = pt1.Elevation;

                    PromptEntityOptions entity2 = new PromptEntityOptions("\nSelect an end COGO point:");
                    PromptEntityResult entResult2 = ed.GetEntity(entity2);
                    if (entResult2.Status == PromptStatus.OK)
                    {
                        CogoPoint pt2 = (CogoPoint)trans.GetObject(entResult2.ObjectId, OpenMode.ForRead);
                        Point3d c2 = pt2.Location;
                        double Elev2 = pt2.Elevation;

                        double length = c1.DistanceTo(c2);

                        // dzdx is the grade per unit length; Elev1 100 and Elev2 101 over length
                        // 60 give about 0.016667.
                        double dzdx = (Elev2 - Elev1) / length;

                        // The in-memory two-vertex polyline gives the plan position at each
                        // distance from the start point.
                        Polyline l1 = new Polyline();
                        l1.AddVertexAt(0, new Point2d(c1.X, c1.Y), 0.0, 0, 0);
                        l1.AddVertexAt(1, new Point2d(c2.X, c2.Y), 0.0, 0, 0);


                        PromptDoubleOptions pDoubOptions = new PromptDoubleOptions("\nStation increment:");
                        pDoubOptions.AllowZero = false;
                        PromptDoubleResult pDoubResult = ed.GetDouble(pDoubOptions);

                        if (pDoubResult.Status == PromptStatus.OK)
                        {
                            double increment = pDoubResult.Value;
                            // numberIncrement is a fractional count of steps: 60 / 20 = 3 and 50 /
                            // 20 = 2.5.
                            double numberIncrement = length / increment;

                            // i runs while it does not exceed that count. A count of 3 yields
                            // stations 20, 40 and 60, the last landing on the end point, while 2.5
                            // yields only 20 and 40. An increment longer than the line gives a
                            // count below 1 and creates no points.
                            for (int i = 1; i <= numberIncrement; i++)
                            {
                                double sta = increment * i;

                                Point3d newPt = l1.GetPointAtDist(sta);

                                // The elevation follows the straight grade from Elev1 and is
                                // rounded to two decimals; station 20 in the example gives
                                // 100.3333..., stored as 100.33.
                                double newElev = (dzdx * sta) + Elev1;
                                double newElevRound = Math.Round(newElev, 2);


                                // A description is asked for at every new point. Enter keeps the
                                // remembered one, and typed text replaces it for the rest of the
                                // run.
                                PromptStringOptions desc = new PromptStringOptions("\nDESC<" + descAppend + ">: ");
                                PromptResult resultString = ed.GetString(desc);

                                if (resultString.StringResult != string.Empty)
                                {
                                    descAppend = resultString.StringResult;

                                    AddCOGOPt(newPt, descAppend, newElevRound, descFormat);

                                    // The redraw is queued after each point so the point appears
                                    // before the next description prompt.
                                    db.TransactionManager.QueueForGraphicsFlush();
                                }
                                else if (resultString.StringResult == string.Empty)
                                {
                                    AddCOGOPt(newPt, descAppend, newElevRound, descFormat);

                                    db.TransactionManager.QueueForGraphicsFlush();
                                }

                            }
                        }

                    }

                }
                // Runs even when a pick or the increment prompt was cancelled, in which case no
                // points were created.
                trans.Commit();
            }

        }

    }
}
