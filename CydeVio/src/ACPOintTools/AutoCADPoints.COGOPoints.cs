/*
 * Creates Civil 3D COGO points from picked locations or from a CSV file, writes every point in the
 * drawing to a CSV file, labels the distance and angle between two picked points, and prints the
 * XData of a picked object. Each command takes the active document from the document manager, asks
 * the user through the editor or a file dialog, and does its database work inside a transaction.
 * All point creation goes through the AddCOGOPt overloads, and each of them opens and commits its
 * own transaction, so every call commits exactly one point. The layer for new points comes from
 * the first entry returned by GetPointSettings, and the default description comes from its second
 * entry.
 */
using System;
using System.Text;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        // Command to parse the xdata of a selected entity

        [CommandMethod("GXD")]
        public static void GetXData()
        {
            // Get the current document and the helper objects we require

            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nSelect entity: ");

            PromptEntityResult per = ed.GetEntity(peo);
            // If the pick is cancelled or fails, the command returns before any transaction is
            // started.
            if (per.Status != PromptStatus.OK)
                return;

            // Get its xdata and see if it's got any

            Transaction tr =
              doc.TransactionManager.StartTransaction();
            // The transaction is never committed, because the object is only read; disposing the
            // transaction ends it without changes.
            using (tr)
            {
                DBObject obj =
                  tr.GetObject(per.ObjectId, OpenMode.ForRead);
                // XData is null when the object has no extended data, and the else branch depends
                // on that. A non-null buffer belongs to this code, which disposes it after
                // printing.
                ResultBuffer rb = obj.XData;
                if (rb == null)
                {
                    ed.WriteMessage("\nEntity does not have XData attached.");
                }
                else
                {
                    // It has, so go through the result buffer provided

                    int n = 0;
                    // The counter n is incremented after each message, so items are numbered from
                    // 0 in buffer order. For example, the application-name entry is usually
                    // printed as item 0.
                    foreach (TypedValue tv in rb)
                    {
                        // Print the index, type and value of each item
                        // in the list for display in the console

                        ed.WriteMessage(
                          "\nTypedValue {0} - type: {1}, value: {2}",
                          n++, tv.TypeCode, tv.Value
                        );
                    }
                    rb.Dispose();
                }
            }
        }

        /// <summary>
        /// Ensures that an application name is registered in the RegApp table, which must hold the
        /// name before XData can be attached under it. If the name is already there, nothing is
        /// changed, so repeated calls with the same name are harmless.
        /// </summary>
        private static void AddRegAppTableRecord(string regAppName)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            Transaction tr =
              doc.TransactionManager.StartTransaction();
            using (tr)
            {
                RegAppTable rat =
                  (RegAppTable)tr.GetObject(
                   db.RegAppTableId,
                   OpenMode.ForRead,
                   false
                );
                // The table is opened for read, and UpgradeOpen is called only when a record must
                // be added, so the usual case where the name exists never takes a write lock.
                if (!rat.Has(regAppName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr =
                      new RegAppTableRecord();
                    ratr.Name = regAppName;
                    rat.Add(ratr);
                    // Registering the new record with the transaction hands its ownership to the
                    // transaction, so the commit below makes it permanent. Without this call the
                    // record would not be managed by the transaction.
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Adds a point at location, numbered by the drawing's next-point-number setting (the true
        /// argument), then sets its description, layer and elevation. Setting Elevation after the
        /// point is added replaces the Z of location, so a location of (10,20,0) with elev 5.5
        /// gives a point at elevation 5.5.
        /// </summary>
        public static void AddCOGOPt(Point3d location, string desc, double elev, string layname)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var col = CivilApplication.ActiveDocument.CogoPoints;
                var pointid = col.Add(location, "Survey Point", true);
                // ObjectId.GetObject opens the point in the transaction started above, so the
                // property changes are saved by tr.Commit.
                var pt = pointid.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.CogoPoint;
                pt.RawDescription = desc;
                pt.Layer = layname;
                pt.Elevation = elev;
                tr.Commit();
            }
        }

        /// <summary>
        /// Works like the overload above, and also sets the point number from PTNUM after the point
        /// has been added.
        /// </summary>
        public static void AddCOGOPt(Point3d location, string PTNUM, string desc, double elev, string layname)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var col = CivilApplication.ActiveDocument.CogoPoints;
                var pointid = col.Add(location, "Survey Point", true);
                var pt = pointid.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.CogoPoint;
                pt.RawDescription = desc;
                pt.Layer = layname;
                pt.Elevation = elev;
                // Convert.ToUInt32 turns "101" into 101. Text that is not a number throws
                // FormatException, a negative value throws OverflowException, and either exception
                // ends the calling command before this transaction is committed.
                pt.PointNumber = Convert.ToUInt32(PTNUM);
                tr.Commit();
            }
        }

        /// <summary>
        /// Works like the PTNUM overload, but never sets RawDescription, so the point keeps the
        /// description it was given when it was added.
        /// </summary>
        public static void AddCOGOPt2(Point3d location, string PTNUM, double elev, string layname)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var col = CivilApplication.ActiveDocument.CogoPoints;
                var pointid = col.Add(location, "Survey Point", true);
                var pt = pointid.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.CogoPoint;
                pt.Layer = layname;
                pt.Elevation = elev;
                pt.PointNumber = Convert.ToUInt32(PTNUM);
                tr.Commit();
            }
        }

        /// <summary>
        /// The simplest overload: it sets only the layer and the elevation, and keeps the automatic
        /// point number.
        /// </summary>
        public static void AddCOGOPt(Point3d location, double elev, string layname)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var col = CivilApplication.ActiveDocument.CogoPoints;
                var pointid = col.Add(location, "Survey Point", true);
                var pt = pointid.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.CogoPoint;
                pt.Layer = layname;
                pt.Elevation = elev;
                tr.Commit();
            }
        }

        /// <summary>
        /// Keeps creating points until the location prompt is cancelled. The description and
        /// elevation entered for one point become the bracketed defaults for the next point.
        /// </summary>
        [CommandMethod("AddCOGOPt")]
        public static void AddCOGOPt()
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string[] getcfg = GetPointSettings();
            string layname = getcfg[0];
            string desc = getcfg[1];
            // The elevation is kept as text, so the default shown in the prompt is exactly what
            // the user typed last. The first point defaults to 0.0.
            string elev = "0.00";

            PromptPointResult result;
            do
            {
                PromptPointOptions opt = new PromptPointOptions("\nSelect the location to Create a COGO Point :");
                result = ed.GetPoint(opt);
                // This return is the only way the loop ends. The while condition below is always
                // true when it is reached.
                if (result.Status != PromptStatus.OK)
                    return;
                Point3d loc = result.Value;
                PromptStringOptions descopt = new PromptStringOptions("\nDESC<" + desc + ">: ");
                descopt.AllowSpaces = true;

                PromptResult descresult = ed.GetString(descopt);
                if (descresult.Status != PromptStatus.OK)
                    return;
                // An empty string means the user pressed Enter, and the previous description is
                // kept. For example, after entering TREE and 12.5 for one point, pressing Enter
                // twice at the next point creates another TREE at 12.5.
                if (descresult.StringResult != string.Empty)
                {
                    desc = descresult.StringResult;
                    PromptStringOptions elevopt = new PromptStringOptions("\nELEV<" + elev + ">: ");
                    PromptResult elevresult = ed.GetString(elevopt);
                    if (elevresult.Status != PromptStatus.OK)
                        return;
                    if (elevresult.StringResult != string.Empty)
                    {
                        elev = elevresult.StringResult;
                        double newelev = Convert.ToDouble(elev);
                        AddCOGOPt(loc, desc, newelev, layname);
                    }
                    else if (elevresult.StringResult == string.Empty)
                    {
                        double newelev = Convert.ToDouble(elev);
                        AddCOGOPt(loc, desc, newelev, layname);
                    }
                }
                else if (descresult.StringResult == string.Empty)
                {
                    PromptStringOptions elevopt = new PromptStringOptions("\nELEV<" + elev + ">: ");
                    PromptResult elevresult = ed.GetString(elevopt);
                    if (elevresult.Status != PromptStatus.OK)
                        return;
                    if (elevresult.StringResult != string.Empty)
                    {
                        elev = elevresult.StringResult;
                        double newelev = Convert.ToDouble(elev);
                        AddCOGOPt(loc, desc, newelev, layname);
                    }
                    else if (elevresult.StringResult == string.Empty)
                    {
                        double newelev = Convert.ToDouble(elev);
                        AddCOGOPt(loc, desc, newelev, layname);
                    }
                }

            } while (result.Status == PromptStatus.OK);
        }

        [CommandMethod("ImportSurveyCOGOPoints")]
        public static void ImportSurveyCOGOPoints()
        {
            // Only the layer setting is used here. Descriptions come from the file.
            string[] getcfg = GetPointSettings();
            string layname = getcfg[0];

            // The variable named db holds the Editor and is used only to echo the chosen file
            // name.
            var db = acApp.DocumentManager.MdiActiveDocument.Editor;

            Autodesk.AutoCAD.Windows.OpenFileDialog ofd = new Autodesk.AutoCAD.Windows.OpenFileDialog(
                "Select PXZD CSV file to Import",
                null,
                "csv;",
                "CSVFileToLink",
                Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);

            System.Windows.Forms.DialogResult dr = ofd.ShowDialog();

            if (dr != System.Windows.Forms.DialogResult.OK)
                return;
            db.WriteMessage("\nFile selected was \"{0}\".", ofd.Filename);

            // Expects rows in the order PTNUM,EASTING,NORTHING,ELEV,DESC. The row
            // "101,5000.25,3000.75,12.40,FENCE" creates point 101 at (5000.25, 3000.75, 12.40)
            // with description FENCE.
            using (TextFieldParser tfp = new TextFieldParser(ofd.Filename))
            {
                // Lines that start with # are skipped. Quoted fields let a description contain
                // commas.
                tfp.CommentTokens = new string[] { "#" };
                tfp.SetDelimiters(new string[] { "," });
                tfp.HasFieldsEnclosedInQuotes = true;

                //skip first line
                tfp.ReadLine();

                // Read the fields
                while (!tfp.EndOfData)
                {
                    // Read string fields
                    string[] fields = tfp.ReadFields();
                    // A row with fewer than five fields throws IndexOutOfRangeException. Rows
                    // imported before it stay in the drawing.
                    string PTNUM = fields[0];
                    string EASTING = fields[1];
                    string NORTHING = fields[2];
                    string ELEV = fields[3];
                    string DESC = fields[4];

                    double X = Convert.ToDouble(EASTING);
                    double Y = Convert.ToDouble(NORTHING);
                    double Z = Convert.ToDouble(ELEV);
                    Point3d p3d = new Point3d(X, Y, Z);

                    // Z is used both in the location and as the elevation, so the two always
                    // agree.
                    AddCOGOPt(p3d, PTNUM, DESC, Z, layname);

                }
            }
        }

        [CommandMethod("ExportSurveyCOGOPoints")]
        public static void ExportSurveyCOGOPoints()
        {
            // The transaction is only read from and is never committed. Cancelling the save dialog
            // returns inside the using block, which disposes the transaction.
            var doc = CivilApplication.ActiveDocument;
            Database db = acApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection colcpoints = doc.CogoPoints;
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "*.csv Files|*.csv";
                if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // The header uses the same column order that ImportSurveyCOGOPoints reads.
                string header = "PTNUM,EASTING,NORTHING,ELEV,DESC";
                string filepath = sfd.FileName;

                // addRecord is called first with the header and then once per point, always with
                // the same path, so the header comes before the point rows.
                System.IO.File.Delete(filepath);
                addRecord(header, filepath);

                foreach (ObjectId objid in colcpoints)
                {
                    CogoPoint obj = (CogoPoint)tr.GetObject(objid, OpenMode.ForRead);
                    uint PTNUM = obj.PointNumber;
                    double ELEV = obj.Elevation;
                    // Grid easting and northing are written instead of the raw drawing location.
                    double EASTING = obj.GridEasting;
                    double NORTHING = obj.GridNorthing;
                    string DESC = obj.RawDescription;

                    addRecord(PTNUM, EASTING, NORTHING, ELEV, DESC, filepath);
                }
            }
        }

        /// <summary>
        /// Adds a text label between two picked points, showing their rounded distance and an angle
        /// value. Picking an object that is not a CogoPoint makes the cast throw, and nothing is
        /// added.
        /// </summary>
        [CommandMethod("GetDistanceBetweenCOGOPts")]
        public static void GetDistanceBetweenCOGOPts()
        {
            Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions coglottn = new PromptEntityOptions("\nSelect a COGO point: ");
                PromptEntityResult cogolocation = ed.GetEntity(coglottn);
                if (cogolocation.Status == PromptStatus.OK)
                {
                    var cgo = (CogoPoint)tr.GetObject(cogolocation.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions coglottn2 = new PromptEntityOptions("\nSelect next COGO point: ");
                    PromptEntityResult cogolocation2 = ed.GetEntity(coglottn2);
                    if (cogolocation2.Status == PromptStatus.OK)
                    {
                        var cgo2 = (CogoPoint)tr.GetObject(cogolocation2.ObjectId, OpenMode.ForRead);
                        var cgo_loc = cgo.Location;
                        var cgo2_loc = cgo2.Location;

                        // The "1" variables hold the second pick and the "2" variables hold the
                        // first pick, so p1 is the first point and p2 is the second.
                        double easting1 = cgo2_loc.X;
                        double northing1 = cgo2_loc.Y;

                        double easting2 = cgo_loc.X;
                        double northing2 = cgo_loc.Y;

                        // DistanceTo is a 3D distance, so a difference in elevation is included.
                        // Picks at (0,0,0) and (3,4,12) give 13, while the angle below uses only X
                        // and Y.
                        double distance = cgo_loc.DistanceTo(cgo2_loc);

                        Point2d p1 = new Point2d(easting2, northing2);
                        Point2d p2 = new Point2d(easting1, northing1);

                        double roundedgo2 = Math.Round(distance, 2);
                        // Vector2d.Angle is measured counterclockwise from the positive X axis in
                        // radians, from 0 up to 2π. For picks at (0,0) and (3,4) it is about
                        // 0.9273, and that value is passed to R2D for the label.
                        double azimuth = p1.GetVectorTo(p2).Angle;
                        double degangle = R2D(azimuth);

                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                        // The Line is never added to the drawing. It only supplies the label's
                        // rotation and midpoint.
                        Line line = new Line(cgo_loc, cgo2_loc);
                        MText mtext = new MText();
                        mtext.Contents = string.Format("{0}m @ {1}\u00B0", roundedgo2, degangle);
                        mtext.Rotation = line.Angle;
                        // Half the line length gives the midpoint, so the label is placed at the
                        // centre of the span, turned to the line's angle in the XY plane.
                        Point3d midpoint = line.GetPointAtDist(line.Length / 2);
                        line.Dispose();
                        mtext.Location = midpoint;
                        btr.AppendEntity(mtext);
                        tr.AddNewlyCreatedDBObject(mtext, true);
                        // The commit is reached only when both picks succeed. Otherwise disposing
                        // the transaction discards everything.
                        tr.Commit();
                    }
                }
            }
        }
    }
}
