/*
 * Provides AutoCAD commands that move survey points between drawings and CSV files and create new
 * points by linear elevation interpolation between two picked point blocks. Imported and
 * interpolated points are handed to AddBlock together with a layer taken from element 0 of
 * GetPointSettings. The interpolation commands number their new points upward from GetNextPtnum
 * and offer the description from element 1 of the settings as the default. Export measures each
 * selected block reference against a picked polyline, writes station, offset and elevation rows,
 * and then passes the file to sortStaElevCSV. InterpElevPt and InterpElevPolyPt repeat an
 * elevation prompt inside a short transaction per pass, flushing graphics so each point shows
 * before the next prompt.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Shows the PointSetup form modally, with no owner window and without persisting its size
        /// and position. Any exception from creating or showing the form brings up a "No previous
        /// settings saved." box and is then rethrown, so the command still ends with that
        /// exception.
        /// </summary>
        [CommandMethod("PointSetup")]

        public void PointSetup()
        {
            try
            {
                VELNODEX.MySoftware.PointSetup PtSetup = new VELNODEX.MySoftware.PointSetup();
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, PtSetup, false);
            }
            catch
            {
                {
                    String Message = "No previous settings saved.";
                    String caption = "Message";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    DialogResult result;

                    // Displays the MessageBox.

                    result = MessageBox.Show(Message, caption, buttons);
                    // A bare throw keeps the original exception and its stack trace instead of
                    // swallowing it after the message box.
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads a comma-separated file of points and passes one point per data row to AddBlock, on
        /// the layer held in element 0 of GetPointSettings.
        /// </summary>
        [CommandMethod("ImportStaElevCSV")]
        public static void ImportStaElevCSV()
        {

            String[] PointSettings = GetPointSettings();
            string PtLayer = PointSettings[0];

            // The POINT block is imported from a fixed drawing path before the file dialog opens,
            // so this runs even when the user then cancels.
            ImportWBlock(@"C:\Users\jdoe\OneDrive\Corporate\Development\Fennetia Add-Ons\Velnodex\Symbols\POINT.dwg", @"POINT");


            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;


            Autodesk.AutoCAD.Windows.OpenFileDialog fd = new Autodesk.AutoCAD.Windows.OpenFileDialog("Select PSOXY CSV file to Import", null, "csv;",
            "CSVFileToLink", Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);


            DialogResult dr = fd.ShowDialog();
            // Cancelling the dialog skips everything below, so no rows are read and nothing is
            // added.
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                //Get filename
                ed.WriteMessage("\nFile selected was \"{0}\".", fd.Filename);
                using (TextFieldParser parser = new TextFieldParser(fd.Filename))
                {
                    // Lines starting with '#' are skipped as comments, fields are split on commas,
                    // and quoted fields may contain commas.
                    parser.CommentTokens = new string[] { "#" };
                    parser.SetDelimiters(new string[] { "," });
                    parser.HasFieldsEnclosedInQuotes = true;
                    // The first line is consumed without parsing and treated as a header row, so a
                    // file whose first line is data loses that point.
                    parser.ReadLine();
                    while (!parser.EndOfData)
                    {
                        // Each row needs at least six fields; a shorter row makes the indexing
                        // throw. Nothing here catches it, so the command stops, and the earlier
                        // rows have already been passed to AddBlock.
                        string[] fields = parser.ReadFields();
                        string ptnum = fields[0];
                        string desc = fields[1];
                        string dist = fields[2];
                        string azim = fields[3];
                        string ew = fields[4];
                        string ns = fields[5];
                        double PointEast = System.Convert.ToDouble(ew);
                        double PointNorth = System.Convert.ToDouble(ns);
                        double PointElev = System.Convert.ToDouble(dist);

                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Database db = doc.Database;

                        // The point number goes through as the raw text of the first field, not as
                        // an integer.
                        AddBlock(PtLayer, new Point3d(PointEast, PointNorth, PointElev), ptnum, PointElev);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one CSV row per selected block reference, giving its station and offset against a
        /// picked polyline, then has a sorted copy written. Any exception inside the try ends the
        /// export, for example a picked entity that is not a polyline or a selected object that is
        /// not a block reference. The catch prints it to the command line, and the rows already
        /// written stay in the file.
        /// </summary>
        [CommandMethod("ExportStaElevCSV")]
        public static void ExportStaElevCSV()
        {

            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            try
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
                {

                    PromptSelectionResult psr = ed.SelectImplied();            // Try for pre-selection
                    psr = ed.GetSelection();                                   // Otherwise get from user

                    //If Selection = good
                    if (psr.Status == PromptStatus.OK)
                    {
                        SelectionSet ss = psr.Value;
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Number of objects selected: " + ss.Count.ToString());

                        //before adding anything to csv, prompt for a baseline polyline
                        PromptEntityOptions peo = new PromptEntityOptions("\nSelect Polyline: ");
                        PromptEntityResult per = ed.GetEntity(peo);

                        Polyline Pt = (Polyline)trans.GetObject(per.ObjectId, OpenMode.ForRead);

                        //specify file output to csv
                        System.Windows.Forms.SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                        saveFileDialog1.Filter = "*.csv Files|*.csv";
                        // Cancelling the save dialog ends the command without touching any file.
                        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                        {
                            //add Headers to CSV file
                            string Header = "PTNUM,STATION,ELEV,OFFSET,X,Y";
                            string filename = saveFileDialog1.FileName;
                            // Deleting first ensures that no earlier file of that name remains
                            // before addRecord writes the header. File.Delete does nothing when
                            // the file does not exist.
                            System.IO.File.Delete(filename);
                            addRecord(Header, filename);

                            foreach (ObjectId objid in ss.GetObjectIds())
                            {

                                // Every selected object is cast to a block reference, so a line or
                                // a piece of text in the selection throws and stops the loop
                                // partway.
                                BlockReference bref = (BlockReference)trans.GetObject(objid, OpenMode.ForWrite);
                                double PointEast = bref.Position.X;
                                double PointNorth = bref.Position.Y;
                                // The ELEV and PTNUM attribute strings go into the file as
                                // GetAttribute returns them, without any numeric parsing.
                                string AttStr = GetAttribute(trans, bref, "ELEV");
                                string AttStr2 = GetAttribute(trans, bref, "PTNUM");
                                Point3d selBrefPt = bref.Position;

                                // Passing false keeps the closest point on the polyline itself, so
                                // a point beyond either end is measured to that end.
                                Point3d closestPt = Pt.GetClosestPointTo(selBrefPt, false);
                                // The offset is the plan distance from the block to its closest
                                // polyline point, ignoring Z. It is never negative, so it does not
                                // show which side of the line the point is on. Example: polyline
                                // (0,0)-(100,0) and a block at (30,5) give closest point (30,0),
                                // offset 5 and station 30.
                                double dist = new Point2d(closestPt.X, closestPt.Y).GetDistanceTo(new Point2d(PointEast, PointNorth));

                                // An exact zero means the block sits on the polyline in plan. Its
                                // position is then dropped to the polyline's elevation so that
                                // GetDistAtPoint receives a point on the curve even when the
                                // block's Z differs.
                                if (dist == 0.0)
                                {
                                    double distEnd = Pt.GetDistAtPoint(new Point3d(PointEast, PointNorth, Pt.Elevation));
                                    addRecord(AttStr2, distEnd, AttStr, dist, PointEast, PointNorth, filename);
                                }
                                else
                                {
                                    // Otherwise the station is taken at the closest point, which
                                    // lies on the curve by construction.
                                    double distBrPt = Pt.GetDistAtPoint(closestPt);
                                    // addRecord gets point number, station, elevation, offset, X
                                    // and Y, in the same order as the header columns.
                                    addRecord(AttStr2, distBrPt, AttStr, dist, PointEast, PointNorth, filename);
                                }

                            }


                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filename, true))
                            {
                                sw.Close();
                            }
                            // Replace is case-sensitive and swaps every ".csv" in the path, so
                            // survey.csv becomes survey-Sorted.csv. A path without that lowercase
                            // text yields the same name as the source.
                            string filenameSorted = filename.Replace(".csv", "-Sorted.csv");

                            // sortStaElevCSV is called only after every row has been written,
                            // receiving the unsorted file and the derived name.
                            sortStaElevCSV(filename, filenameSorted);

                        }
                    }
                }
            }

            catch (System.Exception ex)
            {
                ed.WriteMessage(ex.ToString());
            }
        }


        /// <summary>
        /// Places points on the straight plan line between two picked point blocks, at elevations
        /// the user types, repeating until the elevation prompt returns anything but OK. The outer
        /// transaction is started by hand and disposed in the finally block, so an exception from a
        /// bad pick or an unparsable ELEV skips its Commit.
        /// </summary>
        [CommandMethod("InterpElevPt")]
        public static void InterpElevPt()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            String[] PointSettings = GetPointSettings();
            string PtLayer = PointSettings[0];
            string PtDesc = PointSettings[1];

            // Ptnum is raised before each new point, so the first point made here is numbered one
            // above the value GetNextPtnum returns.
            int Ptnum = GetNextPtnum();

            Transaction trans = db.TransactionManager.StartTransaction();

            try
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a point: ");
                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    BlockReference brefFirst = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    Point3d selBrefPt = brefFirst.Position;
                    double PointEast1 = selBrefPt.X;
                    double PointNorth1 = selBrefPt.Y;
                    Point2d selBrefPt2 = new Point2d(PointEast1, PointNorth1);
                    string AttStr = GetAttribute(trans, brefFirst, "ELEV");

                    double doubleValueF = System.Convert.ToDouble(AttStr);

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect next point: ");
                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {

                        BlockReference brefLast = (BlockReference)trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d selBrefPt2L = brefLast.Position;
                        Point2d selBrefPt2Lp = new Point2d(selBrefPt2L.X, selBrefPt2L.Y);
                        string AttStrL = GetAttribute(trans, brefLast, "ELEV");
                        double doubleValueL = System.Convert.ToDouble(AttStrL);

                        double dist = new Point2d(selBrefPt.X, selBrefPt.Y).GetDistanceTo(new Point2d(selBrefPt2L.X, selBrefPt2L.Y));
                        // The slope is the elevation change per unit of plan distance from the
                        // first pick toward the second, and it is negative when the second point
                        // is lower. Example: elevation 100 at (0,0) and 110 at (20,0) give dist 20
                        // and slope 0.5.
                        double elevpergrade = (doubleValueL - doubleValueF) / dist;

                        PromptDoubleResult pdr;
                        do
                        {
                            // Each elevation prompt gets its own transaction, committed on every
                            // pass, including passes that made no point.
                            using (Autodesk.AutoCAD.DatabaseServices.Transaction interTrans = db.TransactionManager.StartTransaction())
                            {
                                PromptDoubleOptions pdo = new PromptDoubleOptions("\nELEV for interpolated point: ");
                                pdr = ed.GetDouble(pdo);
                                // Value is read before the status check but is only used when the
                                // status is OK.
                                double InterpElev = pdr.Value;

                                if (pdr.Status == PromptStatus.OK)
                                {

                                    // Only elevations between the two picked ones are accepted,
                                    // ends included. Equal end elevations match neither branch
                                    // unless the typed value equals them, and otherwise give the
                                    // message.
                                    if (doubleValueL > doubleValueF && InterpElev >= doubleValueF && doubleValueL >= InterpElev)
                                    {
                                        // Dividing the rise from the first point by the slope
                                        // gives the plan distance from the first point. Example:
                                        // slope 0.5 and a typed 104 give (104 - 100) / 0.5 = 8, so
                                        // the point lands at (8,0).
                                        double interpelev = (InterpElev - doubleValueF) / elevpergrade;

                                        // This two-vertex polyline exists only in memory and is
                                        // never added to the drawing. It serves only to turn that
                                        // distance into a point on the segment.
                                        Polyline line = new Polyline();
                                        line.AddVertexAt(0, selBrefPt2, 0, 0, 0);
                                        line.AddVertexAt(1, selBrefPt2Lp, 0, 0, 0);

                                        Point3d InterpInsPt = line.GetPointAtDist(interpelev);

                                        Ptnum = Ptnum + 1;
                                        PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                        PromptResult pr = ed.GetString(pso);

                                        // A typed description replaces PtDesc and becomes the
                                        // default shown for the following points. An empty answer
                                        // keeps the current one.
                                        if (pr.StringResult != String.Empty)
                                        {
                                            PtDesc = pr.StringResult;
                                            AddBlock(PtLayer, InterpInsPt, Ptnum, InterpElev, PtDesc);

                                        }
                                        else if (pr.StringResult == String.Empty)
                                        {
                                            AddBlock(PtLayer, InterpInsPt, Ptnum, InterpElev, PtDesc);
                                        }

                                    }
                                    else if (doubleValueF > doubleValueL && InterpElev >= doubleValueL && doubleValueF >= InterpElev)
                                    {
                                        // With a falling grade both the rise and the slope are
                                        // negative, so the distance stays positive. Example: 110
                                        // at the first pick, 100 at the second, slope -0.5 and a
                                        // typed 104 give (104 - 110) / -0.5 = 12 from the first
                                        // point.
                                        double interpelev = (InterpElev - doubleValueF) / elevpergrade;


                                        Polyline line = new Polyline();
                                        line.AddVertexAt(0, selBrefPt2, 0, 0, 0);
                                        line.AddVertexAt(1, selBrefPt2Lp, 0, 0, 0);

                                        Point3d InterpInsPt = line.GetPointAtDist(interpelev);

                                        Ptnum = Ptnum + 1;
                                        PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                        PromptResult pr = ed.GetString(pso);

                                        if (pr.StringResult != String.Empty)
                                        {
                                            PtDesc = pr.StringResult;
                                            AddBlock(PtLayer, InterpInsPt, Ptnum, InterpElev, PtDesc);

                                        }
                                        else if (pr.StringResult == String.Empty)
                                        {
                                            AddBlock(PtLayer, InterpInsPt, Ptnum, InterpElev, PtDesc);
                                        }

                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nElevation was not between points.");
                                    }

                                }
                                interTrans.Commit();
                            }

                            // Queuing a graphics flush after each commit lets the new point show
                            // before the next elevation prompt.
                            db.TransactionManager.QueueForGraphicsFlush();
                        } while (pdr.Status == PromptStatus.OK);
                    }
                }

                // Reached only when no exception occurred; a cancelled pick also ends up here,
                // with nothing created.
                trans.Commit();

            }


            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }

        /// <summary>
        /// Works like InterpElevPt, but the new points follow a picked polyline. Both point blocks
        /// are located by their stations on that polyline, and the interpolated distance is
        /// measured along its path, so bends and arcs are followed.
        /// </summary>
        [CommandMethod("InterpElevPolyPt")]
        public static void InterpElevPolyPt()
        {
            //Interpolate existing between one or two points,  (point-point-polyline)
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            String[] PointSettings = GetPointSettings();
            string PtLayer = PointSettings[0];
            string PtDesc = PointSettings[1];

            int Ptnum = GetNextPtnum();

            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {

                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a point on the polyline: ");
                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    BlockReference brefFirst = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    Point3d selBrefPt = brefFirst.Position;

                    string AttStr = GetAttribute(trans, brefFirst, "ELEV");

                    double doubleValueF = System.Convert.ToDouble(AttStr);

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect next point on the polyline: ");
                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        BlockReference brefLast = (BlockReference)trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d selBrefPt2L = brefLast.Position;

                        string AttStrL = GetAttribute(trans, brefLast, "ELEV");
                        double doubleValueL = System.Convert.ToDouble(AttStrL);

                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect a polyline: ");
                        PromptEntityResult per3 = ed.GetEntity(peo3);

                        if (per3.Status == PromptStatus.OK)
                        {
                            // Stations come from GetDistAtPoint, with each block's plan position
                            // moved to the polyline's elevation. Both blocks are therefore
                            // expected to lie on the polyline, as the prompts ask.
                            Polyline Pt = (Polyline)trans.GetObject(per3.ObjectId, OpenMode.ForRead);


                            double distFirst = Pt.GetDistAtPoint(new Point3d(selBrefPt.X, selBrefPt.Y, Pt.Elevation));
                            double distLast = Pt.GetDistAtPoint(new Point3d(selBrefPt2L.X, selBrefPt2L.Y, Pt.Elevation));

                            // The two picks may come in either direction along the polyline. Equal
                            // stations match neither branch, so no elevation prompt appears and
                            // the command goes straight to its commit.
                            if (distLast > distFirst)
                            {
                                double dist = distLast - distFirst;
                                // Here the slope is the elevation change per unit of increasing
                                // station, from the first pick toward the second.
                                double elevpergrade = (doubleValueL - doubleValueF) / dist;
                                PromptDoubleResult pdr;
                                do
                                {
                                    using (Autodesk.AutoCAD.DatabaseServices.Transaction interTrans = db.TransactionManager.StartTransaction())
                                    {


                                        PromptDoubleOptions pdo = new PromptDoubleOptions("\nELEV of interpolated point: ");
                                        pdr = ed.GetDouble(pdo);
                                        double InterpElev = pdr.Value;

                                        if (pdr.Status == PromptStatus.OK)
                                        {

                                            if (doubleValueL > doubleValueF && InterpElev >= doubleValueF && doubleValueL >= InterpElev)
                                            {
                                                double interpelev = (InterpElev - doubleValueF) / elevpergrade;
                                                // The distance from the first pick is added to its
                                                // station. Example: stations 50 and 90 with
                                                // elevations 100 and 104 give slope 0.1, and a typed
                                                // 102 gives 20, so the point is placed at station
                                                // 70.
                                                double InterpDist = interpelev + distFirst;
                                                Point3d InterpElevPt = Pt.GetPointAtDist(InterpDist);
                                                Ptnum = Ptnum + 1;
                                                PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                                PromptResult pr = ed.GetString(pso);
                                                if (pr.StringResult != String.Empty)
                                                {
                                                    PtDesc = pr.StringResult;
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);

                                                }
                                                else if (pr.StringResult == String.Empty)
                                                {
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);
                                                }

                                            }
                                            else if (doubleValueF > doubleValueL && InterpElev >= doubleValueL && doubleValueF >= InterpElev)
                                            {
                                                // With the first pick higher the slope is negative,
                                                // and the same formula still yields a forward
                                                // distance from the first pick.
                                                double interpelev = (InterpElev - doubleValueF) / elevpergrade;
                                                double InterpDist = interpelev + distFirst;
                                                Point3d InterpElevPt = Pt.GetPointAtDist(InterpDist);
                                                Ptnum = Ptnum + 1;
                                                PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                                PromptResult pr = ed.GetString(pso);
                                                if (pr.StringResult != String.Empty)
                                                {
                                                    PtDesc = pr.StringResult;
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);

                                                }
                                                else if (pr.StringResult == String.Empty)
                                                {
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);
                                                }


                                            }
                                            else
                                            {
                                                ed.WriteMessage("\nElevation not between points.");
                                            }
                                        }

                                        interTrans.Commit();
                                    }//end using

                                    //queueforgraphicsflush
                                    db.TransactionManager.QueueForGraphicsFlush();
                                } while (pdr.Status == PromptStatus.OK);

                            }
                            else if (distFirst > distLast)
                            {
                                double dist = distFirst - distLast;
                                // In this branch the first pick has the higher station. The slope
                                // measures elevation change per unit of station going back toward
                                // the second pick, so it is (F - L) over the station gap.
                                double elevpergrade = (doubleValueF - doubleValueL) / dist;

                                PromptDoubleResult pdr;
                                do
                                {
                                    using (Autodesk.AutoCAD.DatabaseServices.Transaction interTrans = db.TransactionManager.StartTransaction())
                                    {
                                        PromptDoubleOptions pdo = new PromptDoubleOptions("\nELEV of interpolated point: ");
                                        pdr = ed.GetDouble(pdo);
                                        double InterpElev = pdr.Value;

                                        if (pdr.Status == PromptStatus.OK)
                                        {

                                            if (doubleValueL > doubleValueF && InterpElev >= doubleValueF && doubleValueL >= InterpElev)
                                            {
                                                double interpelev = (InterpElev - doubleValueF) / elevpergrade;
                                                // The quotient is negative here and moves the point
                                                // back from the first pick toward the lower station.
                                                // Example: first pick at station 90 with 100 and
                                                // second at station 50 with 104 give slope -4 / 40 =
                                                // -0.1. A typed 102 then gives (102 - 100) / -0.1 =
                                                // -20, placing the point at station 70.
                                                double InterpDist = interpelev + distFirst;
                                                Point3d InterpElevPt = Pt.GetPointAtDist(InterpDist);
                                                Ptnum = Ptnum + 1;
                                                PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                                PromptResult pr = ed.GetString(pso);
                                                if (pr.StringResult != String.Empty)
                                                {
                                                    PtDesc = pr.StringResult;
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);

                                                }
                                                else if (pr.StringResult == String.Empty)
                                                {
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);
                                                }

                                            }
                                            else if (doubleValueF > doubleValueL && InterpElev >= doubleValueL && doubleValueF >= InterpElev)
                                            {
                                                double interpelev = (InterpElev - doubleValueF) / elevpergrade;
                                                // Example for a higher first pick: 104 at station 90
                                                // and 100 at station 50 give slope 0.1. A typed 102
                                                // gives (102 - 104) / 0.1 = -20, so again station
                                                // 70.
                                                double InterpDist = interpelev + distFirst;
                                                Point3d InterpElevPt = Pt.GetPointAtDist(InterpDist);
                                                Ptnum = Ptnum + 1;
                                                PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                                PromptResult pr = ed.GetString(pso);
                                                if (pr.StringResult != String.Empty)
                                                {
                                                    PtDesc = pr.StringResult;
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);

                                                }
                                                else if (pr.StringResult == String.Empty)
                                                {
                                                    AddBlock(PtLayer, InterpElevPt, Ptnum, InterpElev, PtDesc);
                                                }
                                            }
                                            else
                                            {
                                                ed.WriteMessage("\nElevation not between points.");
                                            }
                                        }

                                        interTrans.Commit();
                                    }//end using

                                    //queueforgraphicsflush
                                    db.TransactionManager.QueueForGraphicsFlush();
                                } while (pdr.Status == PromptStatus.OK);
                            }
                        }

                    }

                }

                // The outer transaction is committed whenever no exception occurred, including
                // after cancelled picks, because each check only skips the work nested inside it.
                trans.Commit();

            }

        }

        /// <summary>
        /// Places points at a fixed horizontal increment along the plan line from a start block
        /// toward an end block. Each point gets the elevation interpolated linearly between the two
        /// ELEV values, rounded to two decimals.
        /// </summary>
        [CommandMethod("AddStatPts")]
        public static void AddStatPts()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            String[] PointSettings = GetPointSettings();
            string PtLayer = PointSettings[0];
            string PtDesc = PointSettings[1];
            // This default increment text is shown in the prompt and used when Enter is pressed.
            string defInt = "0.00";

            int Ptnum = GetNextPtnum();

            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a startpoint:");
                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    BlockReference brefFirst = (BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    Point3d selBrefPt = brefFirst.Position;
                    string AttStr = GetAttribute(trans, brefFirst, "ELEV");
                    double doubleValueF = System.Convert.ToDouble(AttStr);

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect an endpoint:");
                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {

                        BlockReference brefLast = (BlockReference)trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d selBrefPt2L = brefLast.Position;
                        string AttStrL = GetAttribute(trans, brefLast, "ELEV");
                        double doubleValueL = System.Convert.ToDouble(AttStrL);

                        // Both the spacing and the slope use plan distance; the blocks' Z values
                        // play no part.
                        double dist = new Point2d(selBrefPt.X, selBrefPt.Y).GetDistanceTo(new Point2d(selBrefPt2L.X, selBrefPt2L.Y));

                        double elevpergrade = (doubleValueL - doubleValueF) / dist;
                        Polyline line = new Polyline();
                        line.AddVertexAt(0, new Point2d(selBrefPt.X, selBrefPt.Y), 0, 0, 0);
                        line.AddVertexAt(1, new Point2d(selBrefPt2L.X, selBrefPt2L.Y), 0, 0, 0);

                        PromptStringOptions pso3 = new PromptStringOptions("\nStation increment<" + defInt + ">:");

                        PromptResult pr3 = ed.GetString(pso3);

                        // Cancelling the increment prompt skips all placement, and the pick
                        // transaction is still committed below.
                        if (pr3.Status == PromptStatus.OK)
                        {
                            if (pr3.StringResult != String.Empty)
                            {
                                defInt = pr3.StringResult;

                                // Text that is not a number throws here. With no catch in this
                                // command, the transaction is disposed without a commit.
                                double distinc = System.Convert.ToDouble(defInt);

                                // The count is how many steps fit along the segment, compared with
                                // the loop index as a double. Example: a 25-unit segment and
                                // increment 10 give 2.5, so j runs 1 and 2 and points land at 10
                                // and 20, but not on the end block.
                                double interpbycount = dist / distinc;

                                // An increment that divides the length exactly puts the last point
                                // on the end block itself. Floating division can fall just short,
                                // though: 0.3 / 0.1 is slightly below 3, so only two points are
                                // made. A zero or negative increment stops the loop at once.
                                for (int j = 1; distinc > 0 && j <= interpbycount; j++)
                                {
                                    double stretch = distinc * j;
                                    Point3d interpBase = line.GetPointAtDist(stretch);
                                    // Elevation rises linearly from the start block. Example:
                                    // start 100 at (0,0) and end 105 at (25,0) give slope 0.2, so
                                    // the point at 10 gets 102 and the one at 20 gets 104.
                                    double negStation = elevpergrade * stretch + doubleValueF;
                                    // Math.Round with no mode given rounds midpoints to the even
                                    // digit.
                                    double roundneg = Math.Round(negStation, 2);

                                    Ptnum = Ptnum + 1;
                                    PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                    PromptResult pr = ed.GetString(pso);

                                    // A typed description becomes the default for the next point,
                                    // and an empty answer reuses the current one.
                                    if (pr.StringResult != String.Empty)
                                    {
                                        PtDesc = pr.StringResult;
                                        AddBlock(PtLayer, interpBase, Ptnum, roundneg, PtDesc);

                                    }
                                    else if (pr.StringResult == String.Empty)
                                    {
                                        AddBlock(PtLayer, interpBase, Ptnum, roundneg, PtDesc);
                                    }

                                    // Flushing graphics after each point lets it appear before the
                                    // next description prompt.
                                    db.TransactionManager.QueueForGraphicsFlush();
                                }
                            }
                            else if (pr3.StringResult == String.Empty)
                            {
                                // Enter reaches this branch with the default "0.00", which parses
                                // to zero. The guard distinc > 0 in the loop below then stops
                                // before any point is made.
                                double distinc = System.Convert.ToDouble(defInt);
                                double interpbycount = dist / distinc;

                                for (int j = 1; distinc > 0 && j <= interpbycount; j++)
                                {
                                    double stretch = distinc * j;
                                    Point3d interpBase = line.GetPointAtDist(stretch);
                                    double negStation = elevpergrade * stretch + doubleValueF;
                                    double roundneg = Math.Round(negStation, 2);

                                    Ptnum = Ptnum + 1;
                                    PromptStringOptions pso = new PromptStringOptions("\nDESC<" + PtDesc + ">: ");

                                    PromptResult pr = ed.GetString(pso);

                                    if (pr.StringResult != String.Empty)
                                    {
                                        PtDesc = pr.StringResult;
                                        AddBlock(PtLayer, interpBase, Ptnum, roundneg, PtDesc);
                                    }
                                    else if (pr.StringResult == String.Empty)
                                    {
                                        AddBlock(PtLayer, interpBase, Ptnum, roundneg, PtDesc);
                                    }

                                    db.TransactionManager.QueueForGraphicsFlush();
                                }
                            }
                        }
                    }

                }

                // Commit runs after every path that did not throw, including cancelled picks and
                // prompts.
                trans.Commit();

            }
        }
    }
}
