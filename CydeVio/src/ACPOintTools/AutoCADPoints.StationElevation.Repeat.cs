using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Forms;
using System.IO;
using Autodesk.AutoCAD.Windows;
using System.Text;
using System.Security.Policy;
using Form = System.Windows.Forms.Form;
using System.Xml.Linq;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using NetTopologySuite.IO;
using System.Data;
using OfficeOpenXml;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        #region Commands

        /// <summary>
        /// Opens the PointSetup form modally with no owner window, so the command blocks until the
        /// user closes it.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PointSetup")]
        public void PointSetup()
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, new VELNODEX.MySoftware.PointSetup(), false);
            }
            catch
            {
                // Any exception from building or showing the form is reported with this fixed
                // message box before being passed on.
                string message = "No previous settings saved.";
                string caption = "Message";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result;
                result = MessageBox.Show(message, caption, buttons);
                // Rethrowing keeps the original exception and stack trace, so AutoCAD still sees
                // the command fail after the message is dismissed.
                throw;
            }
        }
        /// <summary>
        /// Places one point block per data row of a user-chosen CSV file, using the first entry
        /// from GetPointSettings as the block name.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("ImportStaElevCSV")]
        public static void ImportStaElevCSV()
        {
            string[] pointSettings = GetPointSettings();
            string point = pointSettings[0];
            // ImportWBlock runs with a fixed drawing path and the name POINT before the file
            // dialog opens, so it runs even when the user then cancels.
            ImportWBlock(@"C:\Users\cadUser\OneDrive\Corporate\Development\Fennetia Add-Ons\Velnodex\Symbols\POINT.dwg", "POINT");
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.Windows.OpenFileDialog dialog = new Autodesk.AutoCAD.Windows.OpenFileDialog("Select PSOXY CSV file to Import", null, "csv;", "CSVFileToLink", Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);
            System.Windows.Forms.DialogResult Result2 = dialog.ShowDialog();
            // Cancelling the dialog ends the command before the file is opened.
            if (Result2 != System.Windows.Forms.DialogResult.OK)
                return;

            // Append message that shows file that was chosen
            ed.WriteMessage("\nFile selected was \"{0}\".",
                            dialog.Filename);
            // The using block closes the file even when a row fails to convert and the exception
            // leaves the loop.
            using (var parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(dialog.Filename))
            {
                // Lines starting with # are skipped as comments, and quoted fields may contain
                // commas without being split.
                parser.CommentTokens = new string[] { "#" };
                parser.SetDelimiters(new string[] { "," });
                parser.HasFieldsEnclosedInQuotes = true;

                // Skip over header line.
                parser.ReadLine();

                while (!parser.EndOfData)
                {
                    // Each row needs at least six fields; a shorter row throws
                    // IndexOutOfRangeException and stops the import at that row.
                    string[] fields = parser.ReadFields();
                    string ptnum = fields[0];
                    string desc = fields[1];
                    string elev = fields[2];
                    string northing = fields[3];
                    string easting = fields[4];
                    string latitude = fields[5];
                    double X = System.Convert.ToDouble(easting);
                    double Y = System.Convert.ToDouble(latitude);
                    double Elev = System.Convert.ToDouble(elev);

                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Database acCurDb = doc.Database;
                    // The point number is passed as the text read from the file, and the elevation
                    // is given both as Z and as its own argument.
                    AddBlock(point, new Point3d(X, Y, Elev), ptnum, Elev);
                }
            }
        }
        /// <summary>
        /// Writes one CSV row per selected block with its station and offset measured against a
        /// picked polyline, then calls sortStaElevCSV with a second output path.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("ExportStaElevCSV")]
        public static void ExportStaElevCSV()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            try
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    PromptSelectionResult result = ed.SelectImplied();
                    // Only a selection that ends with status OK continues; any other status ends
                    // the command without output.
                    result = ed.GetSelection();
                    if (result.Status == PromptStatus.OK)
                    {
                        SelectionSet sSet = result.Value;
                        // Shows the number of selected objects before asking for the polyline.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Number of objects selected: " + sSet.Count.ToString());
                        PromptEntityOptions options = new PromptEntityOptions("\nSelect Polyline: ");
                        PromptEntityResult acresult = ed.GetEntity(options);
                        // The cast needs a Polyline; picking another entity type throws
                        // InvalidCastException, which the catch below writes to the command line.
                        Polyline newpl = (Polyline)transaction.GetObject(acresult.ObjectId, OpenMode.ForRead);
                        System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        saveFileDialog.Filter = "*.csv Files|*.csv";
                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string headers = "PTNUM,STATION,ELEV,OFFSET,X,Y";
                            string savePath = saveFileDialog.FileName;
                            // The header row is written first through addRecord, then one record
                            // per block follows in selection order.
                            addRecord(headers, savePath);
                            foreach (ObjectId objId in sSet.GetObjectIds())
                            {
                                // Every selected object must be a BlockReference; any other entity
                                // in the selection throws here and ends the loop through the
                                // catch.
                                BlockReference br = (BlockReference)transaction.GetObject(objId, OpenMode.ForWrite);
                                double x = br.Position.X;
                                double y = br.Position.Y;
                                // ELEV and PTNUM are passed on as the attribute text, not parsed.
                                string elev = GetAttribute(transaction, br, "ELEV");
                                string ptnum = GetAttribute(transaction, br, "PTNUM");
                                Point3d p = br.Position;
                                Point3d closestPoint = new Point3d();
                                // Passing false keeps the closest point on the polyline itself,
                                // never on its extension.
                                closestPoint = newpl.GetClosestPointTo(p, false);
                                // The offset is the plain distance from the block to its closest
                                // point, so it is never negative and carries no left or right
                                // side; a block at (10,3) against a polyline along the X axis from
                                // (0,0) gets offset 3 and station 10.
                                double dist = closestPoint.DistanceTo(p);
                                // A zero offset means the block sits on the polyline, so its
                                // station is measured at its own position.
                                if (dist == 0)
                                {
                                    double length = newpl.GetDistAtPoint(p);
                                    addRecord(ptnum, length, elev, dist, x, y, savePath);
                                }
                                else
                                {
                                    double length = newpl.GetDistAtPoint(closestPoint);
                                    addRecord(ptnum, length, elev, dist, x, y, savePath);
                                }
                            }
                            StreamWriter sw = new StreamWriter(savePath, true);
                            sw.Close();
                            // Derives the second file name by replacing ".csv" in the chosen path,
                            // so "line.csv" gives "line-Sorted.csv".
                            string sortedPath = savePath.Replace(".csv", "-Sorted.csv");
                            // sortStaElevCSV receives the written file as input and the derived
                            // path as output.
                            sortStaElevCSV(savePath, sortedPath);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception in the command, including bad casts and dialog failures, is
                // printed in full to the command line and not rethrown.
                ed.WriteMessage(e.ToString());
            }
        }
        /// <summary>
        /// Places new point blocks on the straight line between two picked point blocks, at
        /// elevations the user types, assuming a uniform grade between the two ELEV values.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("InterpElevPt")]
        public static void InterpElevPt()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string point = null;
            string desc = null;
            string[] pointSettings = GetPointSettings();
            point = pointSettings[0];
            desc = pointSettings[1];
            // The number is incremented before each placement, so each new point gets a number one
            // above the previous one placed by this command.
            int ptnum = GetNextPtnum();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions options = new PromptEntityOptions("\nSelect a point: ");
                PromptEntityResult result = ed.GetEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    BlockReference p1 = (BlockReference)transaction.GetObject(result.ObjectId, OpenMode.ForRead);
                    Point3d p = p1.Position;
                    double x = p.X;
                    double y = p.Y;
                    // A 2D copy of each pick is kept to build the temporary straight polyline used
                    // for positioning.
                    Point2d p1pt = new Point2d(x, y);
                    string p1elev = GetAttribute(transaction, p1, "ELEV");
                    double e1 = System.Convert.ToDouble(p1elev);

                    PromptEntityOptions options2 = new PromptEntityOptions("\nSelect next point: ");
                    PromptEntityResult result2 = ed.GetEntity(options2);
                    if (result2.Status == PromptStatus.OK)
                    {
                        BlockReference p2 = (BlockReference)transaction.GetObject(result2.ObjectId, OpenMode.ForRead);
                        Point3d p3 = p2.Position;
                        Point2d p2pt = new Point2d(p3.X, p3.Y);
                        string p2elev = GetAttribute(transaction, p2, "ELEV");
                        double e2 = System.Convert.ToDouble(p2elev);
                        // The grade is the elevation change per unit distance; with e1 = 100, e2 =
                        // 104 and 20 units apart, delta = 0.2.
                        double TotalDist = p.DistanceTo(p3);
                        double delta = (e2 - e1) / TotalDist;

                        PromptDoubleResult result3;
                        // Keeps asking for elevations until the prompt returns anything other than
                        // OK, such as a cancel.
                        do
                        {
                            // Each entered elevation gets its own transaction, committed at the
                            // end of the pass whether or not a point was placed.
                            using (Transaction transaction2 = db.TransactionManager.StartTransaction())
                            {
                                PromptDoubleOptions options3 = new PromptDoubleOptions("\nELEV for interpolated point: ");
                                result3 = ed.GetDouble(options3);
                                // Value is read before the status check but is only used when the
                                // status is OK.
                                double interElev = result3.Value;

                                if (result3.Status == PromptStatus.OK)
                                {
                                    // Rising case: the typed elevation must lie between e1 and e2,
                                    // both ends included.
                                    if (e2 > e1 && interElev >= e1 && e2 >= interElev)
                                    {
                                        // Distance is measured from the first pick; with delta =
                                        // 0.2 and e1 = 100, an elevation of 101 gives 5.
                                        double interDist = (interElev - e1) / delta;
                                        // The temporary polyline is never added to the database;
                                        // it only serves to find the point at interDist along the
                                        // straight line from the first pick to the second.
                                        Polyline newpl = new Polyline();
                                        newpl.AddVertexAt(0, p1pt, 0, 0, 0);
                                        newpl.AddVertexAt(1, p2pt, 0, 0, 0);
                                        // The typed elevation is passed to AddBlock as its own
                                        // argument alongside this position.
                                        Point3d interPoint = newpl.GetPointAtDist(interDist);
                                        ptnum++;
                                        PromptStringOptions options4 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                        PromptResult descResult = ed.GetString(options4);
                                        // A non-empty answer replaces the description and becomes
                                        // the default shown in later prompts; an empty answer
                                        // keeps the current one.
                                        if (descResult.StringResult != string.Empty)
                                        {
                                            desc = descResult.StringResult;
                                            AddBlock(point, interPoint, ptnum, interElev, desc);
                                        }
                                        else if (descResult.StringResult == string.Empty)
                                        {
                                            AddBlock(point, interPoint, ptnum, interElev, desc);
                                        }
                                    }
                                    else if (e1 > e2 && interElev >= e2 && e1 >= interElev)
                                    {
                                        double interDist = (interElev - e1) / delta;
                                        Polyline newpl = new Polyline();
                                        newpl.AddVertexAt(0, p1pt, 0, 0, 0);
                                        newpl.AddVertexAt(1, p2pt, 0, 0, 0);
                                        Point3d interPoint = newpl.GetPointAtDist(interDist);
                                        ptnum++;
                                        PromptStringOptions options4 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                        PromptResult descResult = ed.GetString(options4);
                                        if (descResult.StringResult != string.Empty)
                                        {
                                            desc = descResult.StringResult;
                                            AddBlock(point, interPoint, ptnum, interElev, desc);
                                        }
                                        else if (descResult.StringResult == string.Empty)
                                        {
                                            AddBlock(point, interPoint, ptnum, interElev, desc);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the elevation is outside the range or when
                                        // both picks have the same elevation; no point is placed
                                        // and the loop asks again.
                                        ed.WriteMessage("\nElevation was not between points.");
                                    }
                                }
                                transaction2.Commit();
                            }
                            // Queuing a graphics flush makes the new point appear before the next
                            // elevation prompt.
                            db.TransactionManager.QueueForGraphicsFlush();
                        }
                        while (result3.Status == PromptStatus.OK);
                    }
                }
                // Commits the outer transaction that held the picked blocks, including after the
                // loop ends on a cancel.
                transaction.Commit();
            }
        }
        /// <summary>
        /// Like InterpElevPt but places new points along a picked polyline, using stations along it
        /// rather than the straight distance between the picks.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("InterpElevPolyPt")]
        public static void InterpElevPolyPt()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string point = null;
            string desc = null;
            string[] pointSettings = GetPointSettings();
            point = pointSettings[0];
            desc = pointSettings[1];
            int ptnum = GetNextPtnum();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions options = new PromptEntityOptions("\nSelect a point on the polyline: ");
                PromptEntityResult result = ed.GetEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    BlockReference p1 = (BlockReference)transaction.GetObject(result.ObjectId, OpenMode.ForRead);
                    Point3d p = p1.Position;
                    string p1elev = GetAttribute(transaction, p1, "ELEV");
                    double e1 = System.Convert.ToDouble(p1elev);

                    PromptEntityOptions options2 = new PromptEntityOptions("\nSelect next point on the polyline: ");
                    PromptEntityResult result2 = ed.GetEntity(options2);
                    if (result2.Status == PromptStatus.OK)
                    {
                        BlockReference p2 = (BlockReference)transaction.GetObject(result2.ObjectId, OpenMode.ForRead);
                        Point3d p3 = p2.Position;
                        string p2elev = GetAttribute(transaction, p2, "ELEV");
                        double e2 = System.Convert.ToDouble(p2elev);

                        PromptEntityOptions options3 = new PromptEntityOptions("\nSelect a polyline: ");
                        PromptEntityResult result3 = ed.GetEntity(options3);
                        if (result3.Status == PromptStatus.OK)
                        {
                            Polyline pl = (Polyline)transaction.GetObject(result3.ObjectId, OpenMode.ForRead);
                            // Both pick positions are turned into stations with GetDistAtPoint, so
                            // they are expected to lie on the chosen polyline.
                            double p_Dist = pl.GetDistAtPoint(p);
                            double p3_Dist = pl.GetDistAtPoint(p3);

                            // The branch depends on which pick lies farther along the polyline;
                            // equal stations match neither branch and nothing is placed.
                            if (p3_Dist > p_Dist)
                            {
                                double TotalDist = p3_Dist - p_Dist;
                                // With stations 10 and 30 and elevations 100 and 104, TotalDist =
                                // 20 and delta = 0.2.
                                double delta = (e2 - e1) / TotalDist;
                                PromptDoubleResult result4;
                                do
                                {
                                    using (Transaction transaction2 = db.TransactionManager.StartTransaction())
                                    {
                                        PromptDoubleOptions options4 = new PromptDoubleOptions("\nELEV of interpolated point: ");
                                        result4 = ed.GetDouble(options4);
                                        double interElev = result4.Value;

                                        if (result4.Status == PromptStatus.OK)
                                        {
                                            // Rising case, ends included, as in InterpElevPt.
                                            if (e2 > e1 && interElev >= e1 && e2 >= interElev)
                                            {
                                                double interDist = (interElev - e1) / delta;
                                                // The distance from the first pick is added to its
                                                // station; an elevation of 102 gives interDist 10
                                                // and station 20 in the example above.
                                                double newDist = interDist + p_Dist;
                                                Point3d interPoint = pl.GetPointAtDist(newDist);
                                                ptnum++;
                                                PromptStringOptions options5 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                                PromptResult descResult = ed.GetString(options5);
                                                if (descResult.StringResult != string.Empty)
                                                {
                                                    desc = descResult.StringResult;
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                                else if (descResult.StringResult == string.Empty)
                                                {
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                            }
                                            else if (e1 > e2 && interElev >= e2 && e1 >= interElev)
                                            {
                                                double interDist = (interElev - e1) / delta;
                                                double newDist = interDist + p_Dist;
                                                Point3d interPoint = pl.GetPointAtDist(newDist);
                                                ptnum++;
                                                PromptStringOptions options5 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                                PromptResult descResult = ed.GetString(options5);
                                                if (descResult.StringResult != string.Empty)
                                                {
                                                    desc = descResult.StringResult;
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                                else if (descResult.StringResult == string.Empty)
                                                {
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                            }
                                            else
                                            {
                                                ed.WriteMessage("\nElevation not between points.");
                                            }
                                        }
                                        transaction2.Commit();
                                    }
                                    db.TransactionManager.QueueForGraphicsFlush();
                                }
                                while (result4.Status == PromptStatus.OK);
                            }
                            else if (p_Dist > p3_Dist)
                            {
                                double TotalDist = p_Dist - p3_Dist;
                                // TotalDist stays positive; delta carries the sign of the
                                // elevation change only.
                                double delta = (e2 - e1) / TotalDist;
                                PromptDoubleResult result4;
                                do
                                {
                                    using (Transaction transaction2 = db.TransactionManager.StartTransaction())
                                    {
                                        PromptDoubleOptions options4 = new PromptDoubleOptions("\nELEV of interpolated point: ");
                                        result4 = ed.GetDouble(options4);
                                        double interElev = result4.Value;

                                        if (result4.Status == PromptStatus.OK)
                                        {
                                            if (e2 > e1 && interElev >= e1 && e2 >= interElev)
                                            {
                                                double interDist = (interElev - e1) / delta;
                                                // The distance is subtracted; with the first pick at
                                                // station 30, the second at 10, elevations 100 and
                                                // 104, an elevation of 102 gives interDist 10 and
                                                // station 20.
                                                double newDist = p_Dist - interDist;
                                                Point3d interPoint = pl.GetPointAtDist(newDist);
                                                ptnum++;
                                                PromptStringOptions options5 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                                PromptResult descResult = ed.GetString(options5);
                                                if (descResult.StringResult != string.Empty)
                                                {
                                                    desc = descResult.StringResult;
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                                else if (descResult.StringResult == string.Empty)
                                                {
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                            }
                                            else if (e1 > e2 && interElev >= e2 && e1 >= interElev)
                                            {
                                                double interDist = (interElev - e1) / delta;
                                                double newDist = p_Dist - interDist;
                                                Point3d interPoint = pl.GetPointAtDist(newDist);
                                                ptnum++;
                                                PromptStringOptions options5 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                                PromptResult descResult = ed.GetString(options5);
                                                if (descResult.StringResult != string.Empty)
                                                {
                                                    desc = descResult.StringResult;
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                                else if (descResult.StringResult == string.Empty)
                                                {
                                                    AddBlock(point, interPoint, ptnum, interElev, desc);
                                                }
                                            }
                                            else
                                            {
                                                // Reached for out-of-range elevations and when both
                                                // picks share an elevation.
                                                ed.WriteMessage("\nElevation not between points.");
                                            }
                                        }
                                        transaction2.Commit();
                                    }
                                    db.TransactionManager.QueueForGraphicsFlush();
                                }
                                while (result4.Status == PromptStatus.OK);
                            }
                        }
                    }
                }
                // Commits the outer transaction, which also runs when a prompt was cancelled or
                // the stations were equal.
                transaction.Commit();
            }
        }
        /// <summary>
        /// Places point blocks at fixed distance steps along the straight line from a start pick
        /// toward an end pick, with elevations taken from the uniform grade between them.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddStatPts")]
        public static void AddStatPts()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string point = null;
            string desc = null;
            // Holds the step as text; it is shown in brackets as the prompt default.
            string station = "0.00";
            string[] pointSettings = GetPointSettings();
            point = pointSettings[0];
            desc = pointSettings[1];
            int ptnum = GetNextPtnum();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions options = new PromptEntityOptions("\nSelect a startpoint:");
                PromptEntityResult result = ed.GetEntity(options);
                if (result.Status == PromptStatus.OK)
                {
                    BlockReference p1 = (BlockReference)transaction.GetObject(result.ObjectId, OpenMode.ForRead);
                    Point3d p = p1.Position;
                    string p1elev = GetAttribute(transaction, p1, "ELEV");
                    double e1 = System.Convert.ToDouble(p1elev);
                    PromptEntityOptions options1 = new PromptEntityOptions("\nSelect an endpoint:");
                    PromptEntityResult result1 = ed.GetEntity(options1);
                    if (result1.Status == PromptStatus.OK)
                    {
                        BlockReference p2 = (BlockReference)transaction.GetObject(result1.ObjectId, OpenMode.ForRead);
                        Point3d p3 = p2.Position;
                        string p2elev = GetAttribute(transaction, p2, "ELEV");
                        double e2 = System.Convert.ToDouble(p2elev);
                        // Grade as in InterpElevPt: elevation change divided by the distance
                        // between the two picks.
                        double TotalDist = p.DistanceTo(p3);
                        double delta = (e2 - e1) / TotalDist;
                        // Temporary two-vertex polyline, never added to the database, used only to
                        // find points at a given distance from the start pick.
                        Polyline newpl = new Polyline();
                        newpl.AddVertexAt(0, new Point2d(p.X, p.Y), 0, 0, 0);
                        newpl.AddVertexAt(1, new Point2d(p3.X, p3.Y), 0, 0, 0);
                        PromptStringOptions options2 = new PromptStringOptions("\nStation increment<" + station + ">:");
                        // Any status other than OK places nothing and goes straight to the commit.
                        PromptResult result2 = ed.GetString(options2);

                        if (result2.Status == PromptStatus.OK)
                        {
                            if (result2.StringResult != string.Empty)
                            {
                                station = result2.StringResult;
                                double inc = System.Convert.ToDouble(station);
                                // qty may be fractional; the loop runs while i is at most qty, so
                                // with TotalDist = 25 and a step of 10 points go at 10 and 20, and
                                // the start pick itself never gets a new point.
                                double qty = TotalDist / inc;
                                for (int i = 1; i <= qty; i++)
                                {
                                    double currentDist = inc * i;
                                    Point3d currentPoint = newpl.GetPointAtDist(currentDist);
                                    // Elevation follows the grade from the start pick; with e1 =
                                    // 100 and delta = 0.2, the point at distance 10 gets 102.
                                    double currentElev = (delta * currentDist) + e1;
                                    // Rounded to two decimals with Math.Round's default rule,
                                    // which sends exact midpoints to the even digit.
                                    double newElev = Math.Round(currentElev, 2);
                                    ptnum++;
                                    PromptStringOptions options3 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                    PromptResult descResult = ed.GetString(options3);
                                    // A non-empty answer becomes the description for this and
                                    // later points; an empty one keeps the current description.
                                    if (descResult.StringResult != string.Empty)
                                    {
                                        desc = descResult.StringResult;
                                        AddBlock(point, currentPoint, ptnum, newElev, desc);
                                        // Flushing graphics after each point lets it show before
                                        // the next description prompt.
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (descResult.StringResult == string.Empty)
                                    {
                                        AddBlock(point, currentPoint, ptnum, newElev, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                }
                            }
                            else if (result2.StringResult == string.Empty)
                            {
                                double inc = System.Convert.ToDouble(station);
                                double qty = TotalDist / inc;
                                for (int i = 1; inc > 0 && i <= qty; i++)
                                {
                                    double currentDist = inc * i;
                                    Point3d currentPoint = newpl.GetPointAtDist(currentDist);
                                    double currentElev = (delta * currentDist) + e1;
                                    double newElev = Math.Round(currentElev, 2);
                                    ptnum++;
                                    PromptStringOptions options3 = new PromptStringOptions("\nDESC<" + desc + ">: ");
                                    PromptResult descResult = ed.GetString(options3);
                                    if (descResult.StringResult != string.Empty)
                                    {
                                        desc = descResult.StringResult;
                                        AddBlock(point, currentPoint, ptnum, newElev, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (descResult.StringResult == string.Empty)
                                    {
                                        AddBlock(point, currentPoint, ptnum, newElev, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                }
                            }
                        }
                    }
                }
                // Commits the single transaction used for all placements in this command.
                transaction.Commit();
            }
        }

        #endregion
    }
}
