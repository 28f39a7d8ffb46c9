/*
 * Adds Civil 3D COGO points to the active drawing, moves them between the drawing and
 * comma-separated files, prints an entity's XData and labels the distance and direction between
 * two COGO points. Each public creation overload opens its own transaction, adds a point through
 * the Civil document's CogoPoints collection and commits it, so every point is saved on its own.
 * The AddCOGOPt command and the CSV import both create their points through these overloads,
 * taking the layer name from GetPointSettings. The export and distance commands only read existing
 * COGO points; the distance command also writes one MText into model space.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;

using System;
using System.Windows.Forms;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        [CommandMethod("GXD")]
        public static void GetXData()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptEntityOptions peo = new PromptEntityOptions("\nSelect entity: ");
            PromptEntityResult per = ed.GetEntity(peo);

            if (per.Status == PromptStatus.OK)
            {
                Transaction tr = doc.TransactionManager.StartTransaction();
                using (tr)
                {
                    DBObject obj = (tr.GetObject(per.ObjectId, OpenMode.ForRead));
                    ResultBuffer rb = obj.XData;

                    if (rb == null)
                    {
                        ed.WriteMessage("\nEntity does not have XData attached.");
                    }
                    else
                    {
                        int cnt = 0;
                        ResultBufferEnumerator rbe = rb.GetEnumerator();
                        while (rbe.MoveNext())
                        {
                            TypedValue val = (TypedValue)rbe.Current;
                            ed.WriteMessage("\nTypedValue {0} - type: {1}, value: {2}", cnt++, val.TypeCode, val.Value);
                        }
                        // The buffer from XData belongs to this method, so it is disposed here
                        // once the values are printed.
                        rb.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Registers an application name in the drawing's RegApp table if that name is not there
        /// yet. A name that is already present is left untouched, and no second record is made.
        /// </summary>
        private static void AddRegAppTableRecord(string regAppName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            Transaction tr =
                doc.TransactionManager.StartTransaction();
            using (tr)
            {
                // Get the RegApp table from the drawing
                RegAppTable rat =
                    (RegAppTable)tr.GetObject(
                        db.RegAppTableId,
                        OpenMode.ForRead, false
                    );

                if (!rat.Has(regAppName))
                {
                    // The table is opened for read, and is upgraded to write only when a record
                    // must really be added.
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = regAppName;
                    rat.Add(ratr);
                    // The new record is handed to the transaction, so Commit stores it, and so it
                    // is dropped if the transaction aborts.
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Creates one point at location with the given raw description, elevation and layer. The Z
        /// value that location carries is replaced by elev.
        /// </summary>
        public static void AddCOGOPt(Point3d location, string desc, double elev, string layname)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction transAction = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection cpcol = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;

                // The collection's Add takes the next free point number and "Survey Point" as a
                // first description. The raw description set below then replaces that description.
                ObjectId id = cpcol.Add(location, "Survey Point", true);

                // ObjectId.GetObject opens the point through the top transaction, which is the one
                // started above. That is why Commit must come after these property changes.
                CogoPoint cp = id.GetObject(OpenMode.ForWrite) as CogoPoint;
                cp.RawDescription = desc;
                cp.Layer = layname;
                cp.Elevation = elev;

                transAction.Commit();
            }
        }

        /// <summary>
        /// Works like the overload above, but also sets the point number from PTNUM. For example,
        /// "101" becomes 101. Convert.ToUInt32 throws on text that is not a non-negative whole
        /// number, and the transaction is then disposed without Commit.
        /// </summary>
        public static void AddCOGOPt(Point3d location, string PTNUM, string desc, double elev, string layname)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction transAction = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection cpcol = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;

                ObjectId id = cpcol.Add(location, "Survey Point", true);

                CogoPoint cp = id.GetObject(OpenMode.ForWrite) as CogoPoint;
                cp.RawDescription = desc;
                cp.Layer = layname;
                cp.Elevation = elev;
                cp.PointNumber = Convert.ToUInt32(PTNUM);

                transAction.Commit();
            }
        }

        /// <summary>
        /// Sets a point number, an elevation and a layer, but no description, so the point keeps
        /// "Survey Point" as given to Add.
        /// </summary>
        public static void AddCOGOPt2(Point3d location, string PTNUM, double elev, string layname)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction transAction = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection cpcol = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;

                ObjectId id = cpcol.Add(location, "Survey Point", true);

                CogoPoint cp = id.GetObject(OpenMode.ForWrite) as CogoPoint;
                cp.Layer = layname;
                cp.Elevation = elev;
                cp.PointNumber = Convert.ToUInt32(PTNUM);

                transAction.Commit();
            }
        }

        /// <summary>
        /// The plainest overload: it sets only layer and elevation, and the point keeps the next
        /// free number and the "Survey Point" description.
        /// </summary>
        public static void AddCOGOPt(Point3d location, double elev, string layname)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction transAction = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection cpcol = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.CogoPoints;

                ObjectId id = cpcol.Add(location, "Survey Point", true);

                CogoPoint cp = id.GetObject(OpenMode.ForWrite) as CogoPoint;
                cp.Layer = layname;
                cp.Elevation = elev;

                transAction.Commit();
            }
        }

        /// <summary>
        /// Interactive loop that places one COGO point for each picked location. It stops only when
        /// the point or the description prompt does not return OK, because the while test is
        /// reached only after a successful pick.
        /// </summary>
        [CommandMethod("AddCOGOPt")]
        public static void AddCOGOPt()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Index 0 of the returned settings is used as the layer and index 1 as the first
            // default description.
            string[] savVal = GetPointSettings();

            string lay = savVal[0];
            string desc = savVal[1];
            // desc and elev live outside the loop, so each answer becomes the default for the next
            // point. For example, typing TREE and 12.5 for one point makes the next prompts read
            // DESC<TREE> and ELEV<12.5>. Pressing Enter then reuses them.
            string elev = "0.00";

            PromptPointResult loc;

            do
            {
                PromptPointOptions pso = new PromptPointOptions("\nSelect the location to Create a COGO Point :");
                loc = ed.GetPoint(pso);

                if (loc.Status != PromptStatus.OK) return;

                Point3d location = loc.Value;

                PromptStringOptions descpso = new PromptStringOptions($"\nDESC<{desc}>: ");
                // Spaces are allowed only in the description. At the elevation prompt a space ends
                // the input.
                descpso.AllowSpaces = true;
                PromptResult descres = ed.GetString(descpso);
                if (descres.Status != PromptStatus.OK) return;

                // A non-empty reply replaces the stored description. An empty reply keeps the
                // previous one. Both paths then ask for the elevation the same way.
                if (descres.StringResult != string.Empty)
                {
                    desc = descres.StringResult;
                    PromptStringOptions elvpso = new PromptStringOptions($"\nELEV<{elev}>: ");
                    PromptResult elvres = ed.GetString(elvpso);
                    if (elvres.StringResult != string.Empty)
                    {
                        elev = elvres.StringResult;
                        double cov_elev = Convert.ToDouble(elev);
                        AddCOGOPt(location, desc, cov_elev, lay);
                    }
                    else if (elvres.StringResult == string.Empty)
                    {
                        double cov_elev = Convert.ToDouble(elev);
                        AddCOGOPt(location, desc, cov_elev, lay);
                    }
                }
                else if (descres.StringResult == string.Empty)
                {
                    PromptStringOptions elvpso = new PromptStringOptions($"\nELEV<{elev}>: ");
                    PromptResult elvres = ed.GetString(elvpso);
                    if (elvres.StringResult != string.Empty)
                    {
                        elev = elvres.StringResult;
                        AddCOGOPt(location, desc, Convert.ToDouble(elev), lay);
                    }
                    else if (elvres.StringResult == string.Empty)
                    {
                        AddCOGOPt(location, desc, Convert.ToDouble(elev), lay);
                    }
                }

            } while (loc.Status == PromptStatus.OK);
        }

        /// <summary>
        /// Reads a CSV file with a header row and, after that, rows of number, easting, northing,
        /// elevation and description. Each row is created as a numbered COGO point on the
        /// configured layer.
        /// </summary>
        [CommandMethod("ImportSurveyCOGOPoints")]
        public static void ImportSurveyCOGOPoints()
        {
            //Default Layer for COGO Insertion
            string[] savVal = GetPointSettings();

            string lay = savVal[0];

            // Now get the user input
            Editor ed =
            Application.DocumentManager.MdiActiveDocument.Editor;

            OpenFileDialog ofd =
            new OpenFileDialog
            (
            "Select PXZD CSV file to Import",
            null,
            "csv;",
            "CSVFileToLink",
            OpenFileDialog.OpenFileDialogFlags.NoUrls
            );

            DialogResult dr = ofd.ShowDialog();
            if (dr != System.Windows.Forms.DialogResult.OK)
                return;
            ed.WriteMessage(
            "\nFile selected was \"{0}\".",
            ofd.Filename
            );

            using (TextFieldParser par = new TextFieldParser(ofd.Filename))
            {
                par.CommentTokens = new string[1] { "#" };
                par.SetDelimiters(new String[] { "," });
                par.HasFieldsEnclosedInQuotes = true;
                // Skips the header row. Lines starting with # are skipped as comments, and quoted
                // fields may contain commas.
                par.ReadLine();

                while (!(par.EndOfData))
                {
                    string[] parts = par.ReadFields();

                    String ptnum = parts[0];
                    String easting = parts[1];
                    String northing = parts[2];
                    String elev = parts[3];
                    String desc = parts[4];

                    double cov_east = Convert.ToDouble(easting);
                    double cov_north = Convert.ToDouble(northing);
                    double cov_elev = Convert.ToDouble(elev);

                    // Easting becomes X and northing becomes Y. For example, the row
                    // 101,5000.0,2000.0,12.5,TREE gives point 101 at (5000, 2000, 12.5) with
                    // description TREE.
                    Point3d cogoloc = new Point3d(cov_east, cov_north, cov_elev);

                    // Each row is committed in its own transaction. If a later row fails to parse,
                    // the points already added stay in the drawing.
                    AddCOGOPt(cogoloc, ptnum, desc, cov_elev, lay);
                }

            }

        }

        /// <summary>
        /// Writes a header line and then one line per COGO point to the file chosen in a Windows
        /// save dialog. Each line holds the number, the grid easting and northing, the elevation
        /// and the raw description.
        /// </summary>
        [CommandMethod("ExportSurveyCOGOPoints")]
        public static void ExportSurveyCOGOPoints()
        {
            //Exports Points to NEZD CSV

            //Civil and Database Variables
            CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Points are only read, so the transaction is used to open them and is never
            // committed.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection cogoPointCollection = civDoc.CogoPoints;

                //Make Sure the directory is correct for where you want to save the file
                SaveFileDialog ExportFile = new SaveFileDialog();
                ExportFile.Filter = "*.csv Files|*.csv";
                ExportFile.ShowDialog();

                string header = "PTNUM,EASTING,NORTHING,ELEV,DESC";
                string path = ExportFile.FileName;

                // addRecord gets the header first, then once per point, with the same path each
                // time. The lines follow the order in which the collection enumerates its points.
                addRecord(header, path);

                foreach (ObjectId pOID in cogoPointCollection)
                {
                    Autodesk.Civil.DatabaseServices.CogoPoint pDBO = (Autodesk.Civil.DatabaseServices.CogoPoint)tr.GetObject(pOID, OpenMode.ForRead);
                    uint ptnum = pDBO.PointNumber;
                    double elev = pDBO.Elevation;
                    // Grid easting and northing are written, rather than the X and Y of Location.
                    double easting = pDBO.GridEasting;
                    double northing = pDBO.GridNorthing;
                    string desc = pDBO.RawDescription;

                    addRecord(ptnum, easting, northing, elev, desc, path);
                }
            }
        }

        [CommandMethod("GetDistanceBetweenCOGOPts")]
        public static void GetDistanceBetweenCOGOPts()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Document cdoc = Application.DocumentManager.MdiActiveDocument;
            Database db = cdoc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a COGO point: ");
                PromptEntityResult per1 = ed.GetEntity(peo1);
                if (per1.Status == PromptStatus.OK)
                {
                    CogoPoint pDBO = (CogoPoint)tr.GetObject(per1.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect next COGO point: ");
                    PromptEntityResult per2 = ed.GetEntity(peo2);
                    if (per2.Status == PromptStatus.OK)
                    {
                        CogoPoint pDBO2 = (CogoPoint)tr.GetObject(per2.ObjectId, OpenMode.ForRead);

                        Point3d p1 = pDBO.Location;
                        Point3d p2 = pDBO2.Location;

                        double X2 = p2.X;
                        double Y2 = p2.Y;

                        double X1 = p1.X;
                        double Y1 = p1.Y;

                        // DistanceTo measures in 3D, so the elevation difference counts. The angle
                        // below uses only the X and Y values. For example, (0,0,0) to (3,4,0)
                        // gives 5.
                        double dist = p1.DistanceTo(p2);

                        Point2d point1 = new Point2d(X1, Y1);
                        Point2d point2 = new Point2d(X2, Y2);

                        double dest = Math.Round(dist, 2);

                        //get the upper right direction vector angle

                        double vectorAngle = point1.GetVectorTo(point2).Angle;

                        //convert to degrees

                        double grade = R2D(vectorAngle);

                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // Model space is opened for write, because the new text is appended to it.
                        BlockTableRecord modelSpace = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        //Create Line between points and get length (distance) and angle (directional vector angle) to be displayed for user to copy for use in creating Alignments
                        Line ln = new Line(p1, p2);

                        // The Line is used only to get the text rotation and midpoint. Only the
                        // MText is appended to the drawing.
                        MText mtext = new MText();

                        mtext.Contents = string.Format("{0}m @ {1}°", dest, grade);

                        //Can use this is not using UCS
                        mtext.Rotation = ln.Angle;
                        Point3d midPoint = ln.GetPointAtDist(ln.Length / 2);

                        //sets text location to line midpoint
                        mtext.Location = midPoint;

                        //Adds MText to MdiActiveDocument/Database
                        modelSpace.AppendEntity(mtext);
                        // The MText must be registered with the transaction before Commit, or it
                        // is not kept.
                        tr.AddNewlyCreatedDBObject(mtext, true);

                        tr.Commit();
                    }
                }
            }

        }

    }
}
