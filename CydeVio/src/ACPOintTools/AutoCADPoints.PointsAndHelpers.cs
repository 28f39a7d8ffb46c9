/*
 * Creates simple entities in the active AutoCAD drawing, such as circles, lines, point objects and
 * layers, writes and sorts comma-separated point files, and does a few angle and intersection
 * calculations. The registered commands (AddPt, ImportSurveyPoints, AddCircle, ImportCSVCircle,
 * AddLine, AddPickPointByUserPick) gather input from prompts or a picked CSV file and pass each
 * point to a helper. Each helper runs its own transaction on the active document's database. The
 * point commands first call GetPointSettings, which reads the first record of a settings file in
 * the user's Documents folder and may create and switch to a layer. They then call AddBlock with
 * the layer name, position, number, elevation and description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Microsoft.VisualBasic.FileIO;
namespace ACPOintTools
{
    public partial class AutoCADPoints
    {

        #region Methods

        /// <summary>
        /// Works inside one transaction: reads the block table, opens model space for write,
        /// appends the circle and commits. If anything throws before Commit, disposing the
        /// transaction aborts it and the drawing is left unchanged.
        /// </summary>
        public static void AddCircle(double radius, Point3d centerpoint)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;  // autocad database
                                         // start transaction
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId,
                                               OpenMode.ForRead) as BlockTable;  // block table for the database

                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                                      OpenMode.ForWrite) as BlockTableRecord; // block table record for ModelSpace
                // Only Radius and Center are set, so the circle keeps the properties a new Circle
                // object starts with, unlike AddLine, which calls SetDatabaseDefaults.
                Circle cir = new Circle();
                cir.Radius = radius;
                cir.Center = centerpoint;
                btr.AppendEntity(cir);
                // Hands the new entity to the transaction so it is closed on commit or abort.
                // AppendEntity on its own does not do this.
                trans.AddNewlyCreatedDBObject(cir, true);
                db.TransactionManager.QueueForGraphicsFlush();  // redraw the display
                trans.Commit();   // commit the Transaction
            }
        }

        /// <summary>
        /// Follows the same transaction pattern as AddCircle, but also queues a zoom so the whole
        /// drawing, including the new line, comes into view.
        /// </summary>
        public static void AddLine(Point3d startpoint, Point3d endpoint)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;  // autocad database
            // start transaction
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId,
                                               OpenMode.ForRead) as BlockTable;  // block table for the database
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace],
                                                      OpenMode.ForWrite) as BlockTableRecord; // block table record for ModelSpace

                Line lin = new Line(startpoint, endpoint);
                // Gives the line the database's current settings, such as the current layer,
                // colour and linetype.
                lin.SetDatabaseDefaults();
                btr.AppendEntity(lin);
                trans.AddNewlyCreatedDBObject(lin, true);
                // SendStringToExecute only queues the command text. The zoom runs after control
                // returns to AutoCAD, by which time this transaction has committed and the line is
                // in the drawing.
                doc.SendStringToExecute("._zoom _all ", true, false, false);
                db.TransactionManager.QueueForGraphicsFlush();  // redraw the display
                trans.Commit();   // commit the Transaction
            }
        }

        /// <summary>
        /// Adds a single point object at the given position in model space. It also sets the point
        /// display variables on the database, which is why it commits after changing them.
        /// </summary>
        public static void AddPickPoint(Point3d insertionpoint)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Transaction trans = database.TransactionManager.StartTransaction();
            using (trans)
            {

                BlockTable blkTbl = trans.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord blkTblRcd = trans.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                using (DBPoint point = new DBPoint(insertionpoint))
                {
                    blkTblRcd.AppendEntity(point);
                    trans.AddNewlyCreatedDBObject(point, true);
                }

                // Pdmode and Pdsize are drawing-wide settings. Setting them changes how every
                // point object in the drawing is displayed, not only the one just added, and each
                // call sets them again.
                database.Pdmode = 34;
                database.Pdsize = +1;
                trans.Commit();
            }
        }

        /// <summary>
        ///     Imports an Autocad WBLOCK File for use in the Active Document
        /// </summary>
        /// <param name="fileName">File Name, read from the Support folder beside this assembly</param>
        /// <param name="blockName">Block Name used in Autocad</param>
        public static void ImportWBlock(string fileName, string blockName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The lock guards the database writes made by Insert, which lets the method run from
            // contexts where AutoCAD does not lock the document automatically.
            using (doc.LockDocument())
            {
                using (Transaction t = db.TransactionManager.StartTransaction())
                {
                    // If a block of this name is already defined, the return leaves the using
                    // block without Commit. Only a read was done, so nothing changes, and an
                    // existing definition is never replaced by the file.
                    BlockTable bt = (BlockTable)t.GetObject(
                    db.BlockTableId,
                    OpenMode.ForRead);
                    // If the block already exists, exit the command
                    if (bt.Has(blockName))
                        return;
                    // An empty database with no document attached, used only to read the DWG. It
                    // is disposed once the block has been copied out.
                    using (Database blockDb = new Database(false, true))
                    {
                        try
                        {
                            // Only the file name part of the argument is kept, and it is joined to
                            // the folder returned by Common.Functions.GetDllPath for this
                            // assembly. For example, "C:\x\y\POINT.dwg" becomes "POINT.dwg" in
                            // that folder, and the passed directory is ignored.
                            fileName = Path.Combine(Common.Functions.GetDllPath(System.Reflection.Assembly.GetExecutingAssembly()), Path.GetFileName(fileName.Replace('\\', '/')));
                            blockDb.ReadDwgFile(fileName, Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, true, "");
                            // Copies the whole side database into the active drawing as a block
                            // definition named blockName. With false, the side database is not
                            // kept intact for later use.
                            db.Insert(blockName, blockDb, false);
                            ed.WriteMessage("\nSUCCESS: " + blockName);
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Only AutoCAD runtime exceptions are caught here and shown in an
                            // alert. Any other exception type propagates, and the transaction is
                            // then aborted when it is disposed.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
                        }
                    }
                    // Runs even after a caught failure. In that case the block table was only
                    // read, so the commit writes nothing.
                    t.Commit();

                }
            }
        }

        /// <summary>
        /// Walks the block reference's attributes in order and returns the text of the first one
        /// whose tag matches, ignoring case by comparing upper-cased strings. It returns an empty
        /// string when no tag matches or the reference has no attributes.
        /// </summary>
        private static string GetAttribute(Transaction tr, BlockReference blkRef,
                            string attribute)
        {
            AttributeCollection attCol = blkRef.AttributeCollection;
            foreach (ObjectId objId in attCol)
            {
                AttributeReference attRef =
                              (AttributeReference)tr.GetObject(objId, OpenMode.ForWrite);
                // Each attribute is opened for write, although only its tag and text are read.
                if (attRef.Tag.ToUpper() == attribute.ToUpper())
                {
                    return attRef.TextString;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Appends one line of text to the file, creating the file if it does not exist. Any
        /// failure, such as a bad path or a locked file, is rethrown as an ApplicationException
        /// with the original exception as its InnerException.
        /// </summary>
        public static void addRecord(string data, string filepath)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(filepath, true))
                {
                    outputFile.WriteLine(data);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("This program did not work!", ex);
            }
        }

        /// <summary>
        /// Appends a point as number, X, Y, elevation and description. Numbers use the current
        /// culture's default formatting, so the field separators and decimal marks depend on the
        /// machine's settings.
        /// </summary>
        public static void addRecord(string ptnum, double XPosition, double YPosition, double elev, string desc, string filepath)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(filepath, append: true))
                {
                    outputFile.WriteLine(ptnum + "," + XPosition.ToString() + "," + YPosition.ToString() + "," + elev.ToString() + "," + desc);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("This program did not work!", ex);
            }
        }

        /// <summary>
        /// Appends a station-based record in the order number, station, elevation, offset, X, Y.
        /// The elevation is already a string and is written exactly as passed.
        /// </summary>
        public static void addRecord(string ptnum, double station, string elev, double offset, double XPosition, double YPosition, string filepath)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(filepath, append: true))
                {
                    outputFile.WriteLine(ptnum + "," + station.ToString() + "," + elev + "," + offset.ToString() + "," + XPosition.ToString() + "," + YPosition.ToString());
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("This program did not work!", ex);
            }
        }

        /// <summary>
        /// Appends station, elevation, X and Y. Unlike the other overloads, exceptions from opening
        /// or writing the file are not wrapped and reach the caller unchanged.
        /// </summary>
        public static void addRecord(double station, double elev, double x, double y, string filepath)
        {

            using (StreamWriter outputFile = new StreamWriter(filepath, true))
            {
                outputFile.WriteLine(station.ToString() + "," + elev.ToString() + "," + x.ToString() + "," + y.ToString());
            }
        }

        /// <summary>
        /// Appends an X,Y,Z line to the file, wrapping any failure in an ApplicationException in
        /// the same way as addRecord.
        /// </summary>
        public static void writeCSV(double X, double Y, double Z, string filepath)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(filepath, append: true))
                {
                    outputFile.WriteLine(X.ToString() + "," + Y.ToString() + "," + Z.ToString());
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("This program did not work!", ex);
            }
        }

        /// <summary>
        /// Degrees to radians. For example, 180 gives π and 90 gives about 1.5708.
        /// </summary>
        public static double D2R(double degrees)
        {
            return Math.PI * degrees / 180.0;
        }

        /// <summary>
        /// Radians to degrees, the inverse of D2R. For example, π gives 180.
        /// </summary>
        public static double R2D(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        /// <summary>
        /// Returns the direction from pt1 to pt2 in degrees, measured counter-clockwise from the
        /// positive X axis in the range -180 to 180. Z is ignored. For example, (0,0) to (1,1)
        /// gives about 45, and (0,0) to (-1,0) gives about 180.
        /// </summary>
        public static double GetAngle(Point3d pt1, Point3d pt2)
        {
            double dX = pt2.X - pt1.X;
            double dY = pt2.Y - pt1.Y;
            // Atan2 is cast to float and multiplied by a float constant for 180/π, so the degree
            // value carries only single precision before it is widened back to double.
            return (float)Math.Atan2(dY, dX) * 57.29578f;
        }

        /// <summary>
        /// Returns the point dDist away from pPt in direction dAng, keeping pPt's Z. dAng must be
        /// in radians because it goes straight into Cos and Sin. For example, (0,0,5), π/2 and 10
        /// gives about (0,10,5).
        /// </summary>
        private static Point3d PolarPoints(Point3d pPt, double dAng, double dDist)
        {
            return new Point3d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng), pPt.Z);
        }

        /// <summary>
        /// Creates a layer with the given name and makes it the current layer. When the layer
        /// already exists, the method returns early, so the current layer is not changed in that
        /// case.
        /// </summary>
        public static void CreateLayer(string layName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            Transaction tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);

                // An empty name is refused with a message, and no layer is made. A layer that
                // already exists is left as it is.
                if (layName == "")
                {
                    ed.WriteMessage("\nInvalid layer name.");
                    return;
                }
                // The empty-name case has already returned, so this loop body runs exactly once.
                // If Has throws, the message is printed and the code still goes on to create the
                // layer.
                do
                {
                    try
                    {
                        if (lt.Has(layName))
                            return;
                    }
                    catch
                    {
                        ed.WriteMessage("\nInvalid layer name.");
                    }
                }
                while (layName == "");


                LayerTableRecord ltDef = new LayerTableRecord();
                ltDef.Name = layName;

                // The table was opened for read and must be upgraded to write before Add can
                // insert the new record.
                lt.UpgradeOpen();
                ObjectId ltbid = lt.Add(ltDef);
                tr.AddNewlyCreatedDBObject(ltDef, true);

                // Only a newly created layer becomes current. GetPointSettings relies on this when
                // it calls the method for a layer that is missing.
                db.Clayer = ltbid;
                tr.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Keeps the first line as a header and sorts every other line by its second field read as
        /// a number. Lines with equal values keep their input order. Each data line needs at least
        /// six comma-separated fields, and the second must parse as a double in the current
        /// culture, or an exception is thrown.
        /// </summary>
        public static void sortStaElevCSV(string inputfile, string outputfile)
        {
            // Rows are rebuilt from the first six fields, with ", " after the first one.
            // "P1,12.5,a,b,c,d" becomes "P1, 12.5,a,b,c,d", and any fields after the sixth are
            // dropped. An empty input file gives an empty output file.
            string[] lines = System.IO.File.ReadAllLines(inputfile);
            // skip the header line
            IEnumerable<string> contents = lines.Skip(1);
            // sort ascending by 2nd field
            var sortedLines = from line in contents
                              let split = line.Split(',')
                              orderby Convert.ToDouble(split[1])
                              select split[0] + ", " + split[1] + "," + split[2] + "," + split[3] + "," + split[4] + "," + split[5];

            //write to CSV with headers
            System.IO.File.WriteAllLines(outputfile, lines.Take(1).Concat(sortedLines.ToArray()));
        }

        /// <summary>
        /// Sorts every line by its first field as a number. No header is skipped, so every line
        /// must hold four numeric fields.
        /// </summary>
        public static void sortCSV(string inputfile, string outputfile)
        {
            // ascending order
            string[] lines = System.IO.File.ReadAllLines(inputfile);
            // Each field is parsed and formatted again, so the text changes form. For example,
            // "010.50,2.0,3,4" is written as "10.5,2,3,4".
            var sortedLines2 = from line in lines
                               let split = line.Split(',')
                               orderby Convert.ToDouble(split[0])
                               select Convert.ToDouble(split[0]).ToString() + "," + Convert.ToDouble(split[1]).ToString() + "," + Convert.ToDouble(split[2]).ToString() + "," + Convert.ToDouble(split[3]).ToString();

            // The query only runs when ToArray is evaluated on the next line, after this
            // truncation. A line that fails to parse therefore leaves the output file empty.
            // Because the input has already been read into memory, input and output may be the
            // same file.
            System.IO.File.WriteAllText(outputfile, string.Empty);
            System.IO.File.WriteAllLines(outputfile, sortedLines2.ToArray());
        }

        //find the Intersection
        public static double FindLineIntersection(double x1, double y1, double x2, double y2, double a1, double B1, double a2, double B2)
        {
            // The first line runs from (x1,y1) to (x2,y2) and the second from (a1,B1) to (a2,B2).
            // The method returns the X coordinate of the point where the two infinite lines cross,
            // or -1 when they are parallel.
            double lambda, u;
            double num, denom;

            double A1 = x2 - x1;
            double A2 = y2 - y1;
            double B = a2 - a1;
            double C = B2 - B1;

            // These divisions happen before the zero test. With doubles, dividing by zero gives
            // infinity or NaN instead of throwing, so the test below still decides the result.
            num = A1 * (B1 - y1) + A2 * (x1 - a1);
            denom = B * A2 - C * A1;
            lambda = (num / denom);
            // u is the position along the first line, where 0 is its start and 1 is its end. For
            // example, with (0,0)-(2,2) and (0,2)-(2,0): A1=2, A2=2, B=2, C=-2, u=(-4)/(-8)=0.5,
            // and the result is 0+0.5*2=1.
            u = (B * (y1 - B1) + C * (a1 - x1)) / (C * A1 - B * A2);

            // Zero here means the two direction vectors are parallel, including the case where the
            // lines overlap.
            if (B * A2 - A1 * C == 0)
                return -1;
            else
                return x1 + u * A1;
        }

        /// <summary>
        /// Reads the first data record of the settings file, skipping lines that start with #, and
        /// returns its fields. Field 0 is the point layer name and field 1 the default description
        /// used by AddPt. If that layer does not exist yet, it is created and made current before
        /// the method returns.
        /// </summary>
        public static string[] GetPointSettings()
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                string[] ptlayersettings = new string[8];

                // The file is looked up under the current user's Documents folder. If it does not
                // exist, TextFieldParser throws and the calling command stops.
                using (TextFieldParser parser = new TextFieldParser(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\Velnodex.ini"))
                {
                    parser.CommentTokens = new string[] { "#" };
                    parser.SetDelimiters(new string[] { "," });
                    parser.HasFieldsEnclosedInQuotes = true;

                    // Both paths out of the loop, the break when the layer exists and the return
                    // after creating it, stop after the first record. Later lines in the file are
                    // never read.
                    while (!parser.EndOfData)
                    {
                        ptlayersettings = parser.ReadFields();
                        string layName = ptlayersettings[0];
                        
                        LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                        if (lt.Has(layName))
                        {
                            break;
                        }

                        // CreateLayer starts and commits its own transaction on the same database,
                        // nested inside tr. tr is then committed before the record is returned.
                        CreateLayer(layName);
                        tr.Commit();
                        return ptlayersettings;
                    }
                }
                
                // When the file has no data records, the caller gets the initial eight-element
                // array, which holds only nulls.
                return ptlayersettings;  //Probably not needed but the compiler complains without it
            }
        }



        /// <summary>
        /// Counts the block references in model space whose block definition is named POINT. The
        /// count is used as the last point number in use, so with three POINT blocks AddPt numbers
        /// the next point 4.
        /// </summary>
        public static int GetNextPtnum()
        {
            // get the active document, database and editor
            Autodesk.AutoCAD.ApplicationServices.Document doc =
               Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The working database is used here, while most other methods use the active
            // document's database. These are normally the same drawing.
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            int count = 0;
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                // Open our block table for read
                BlockTableRecord modelSpaceRecord =
                    (BlockTableRecord)tr.GetObject(
                       Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetBlockModelSpaceId(db),
                       OpenMode.ForRead);
                // Get the RXClass of a block reference
                Autodesk.AutoCAD.Runtime.RXClass blockRefClass =
                   Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference));

                // DynamicBlockTableRecord returns the base definition for dynamic block
                // references, so references shown through anonymous block definitions are still
                // grouped under their base name.
                var blockReferences =
                    modelSpaceRecord.Cast<ObjectId>()       // Cast to an enumerable
                        .Where(id => id.ObjectClass == blockRefClass)   // Ensure only to get block references
                        .Select(id => (BlockReference)tr.GetObject(id, OpenMode.ForRead))   // Cast to a block reference
                        .GroupBy(br =>                                  // Group the results by block name
                            ((BlockTableRecord)tr.GetObject(br.DynamicBlockTableRecord, OpenMode.ForRead)).Name);

                // Return the usage count of the POINT blocks
                foreach (var blk in blockReferences.Where(g => g.Key == "POINT"))
                {
                    // There is at most one group with the key POINT, so this returns on its first
                    // pass. Commit only ends the read-only transaction.
                    count = blk.Count();
                    tr.Commit();
                    return count;
                }
            }
            // Reached only when no POINT references exist, so the result is 0 and the first new
            // point is numbered 1.
            return count;
        }

        /// <summary>
        /// Same column order as the string-number overload (number, easting, northing, elevation,
        /// description), but it takes an unsigned number.
        /// </summary>
        public static void addRecord(uint PTNUM, double easting, double northing, double elev, string desc, string filepath)
        {
            try
            {
                using (StreamWriter outputFile = new StreamWriter(filepath, append: true))
                {
                    outputFile.WriteLine(PTNUM.ToString() + "," + easting.ToString() + "," + northing.ToString() + "," + elev.ToString() + "," + desc);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("This program did not work!", ex);
            }
        }

        /// <summary>
        /// Places numbered point blocks at picked positions until the user cancels or gives an
        /// empty point pick. The elevation and description entered for one point become the
        /// defaults shown for the next.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddPt")]
        public static void AddPt()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            try
            {
                PromptPointResult promptPointResult;

                // May create and switch to the point layer. It throws if the settings file is
                // missing, and AddPt needs the first record to have at least two fields.
                string[] ptlayersettings = GetPointSettings();
                string ptlayername = ptlayersettings[0];
                string desc = ptlayersettings[1];
                string elev = "0.00";
                // Called once before the loop. Later numbers come from incrementing locally, so
                // each placed point gets the next consecutive number, for example 4, 5, 6.
                int nextNum = GetNextPtnum();
                do
                {
                    // Ask the user to input a point
                    PromptPointOptions promptPointOptions = new PromptPointOptions("\nSelect centerpoint of new block: ");
                    promptPointResult = ed.GetPoint(promptPointOptions);
                    // A cancelled or empty pick ends the loop before anything is placed.
                    if (promptPointResult.Status != PromptStatus.OK) break;
                    Point3d ucs = promptPointResult.Value;
                    PromptStringOptions getElev = new PromptStringOptions("\nELEV<" + elev + ">: ");
                    PromptResult resultElev = ed.GetString(getElev);
                    // Only the returned text is checked. An empty answer keeps the previous
                    // elevation, which starts as "0.00", and any other text is passed on as typed
                    // without checking that it is a number.
                    if (resultElev.StringResult == string.Empty)
                    {
                        // The number is incremented only after a point has been picked, so a
                        // cancelled pick never uses up a number.
                        nextNum++;
                        PromptStringOptions getNum = new PromptStringOptions("\nDESC <" + desc + ">: ");
                        PromptResult resultNum = ed.GetString(getNum);

                        // An empty description keeps the current default. The two branches differ
                        // only in whether desc is replaced first.
                        if (resultNum.StringResult == string.Empty)
                        {

                            AddBlock(ptlayername, ucs, nextNum, elev, desc);
                            db.TransactionManager.QueueForGraphicsFlush();
                        }
                        else if (resultNum.StringResult != string.Empty)
                        {
                            desc = resultNum.StringResult;
                            AddBlock(ptlayername, ucs, nextNum, elev, desc);
                            db.TransactionManager.QueueForGraphicsFlush();
                        }
                    }
                    else if (resultElev.StringResult != string.Empty)
                    {
                        nextNum++;
                        // The typed elevation stays the default for the following points in this
                        // run.
                        elev = resultElev.StringResult;
                        PromptStringOptions getNum = new PromptStringOptions("\nDESC <" + desc + ">: ");
                        PromptResult resultNum = ed.GetString(getNum);
                        if (resultNum.StringResult == string.Empty)
                        {

                            AddBlock(ptlayername, ucs, nextNum, elev, desc);
                            db.TransactionManager.QueueForGraphicsFlush();
                        }
                        else if (resultNum.StringResult != string.Empty)
                        {
                            desc = resultNum.StringResult;
                            AddBlock(ptlayername, ucs, nextNum, elev, desc);
                            db.TransactionManager.QueueForGraphicsFlush();
                        }
                    }

                } while (promptPointResult.Status == PromptStatus.OK);
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Imports points from a CSV file laid out as point number, easting, northing, elevation
        /// and an optional description, placing one block on the point layer for each data line.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("ImportSurveyPoints")]
        public static void ImportSurveyPoints()
        {
            // Read before the file dialog, so the point layer may be created even if the user then
            // cancels.
            string[] ptlayersettings = GetPointSettings();
            string ptlayername = ptlayersettings[0];
            try
            {
                // ImportWBlock keeps only the file name from this path and reads POINT.dwg from
                // the folder beside the assembly. It does nothing if a POINT block is already
                // defined.
                ImportWBlock(@"C:\Users\surveyor\OneDrive\Development\Fennetia Add-Ons\Velnodex\Symbols\POINT.dwg", "POINT");
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                // Allow user to browse for the CSV file to import
                var openFileDialog1 = new Autodesk.AutoCAD.Windows.OpenFileDialog("Select PXYZD CSV file to Import", null, "csv;", "CSVFileToLink", Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);
                // Cancelling the dialog ends the command with nothing imported.
                System.Windows.Forms.DialogResult dialogResult = openFileDialog1.ShowDialog();
                if (dialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                ed.WriteMessage("\nFile selected was \"{0}\".", openFileDialog1.Filename);
                using (TextFieldParser parser = new TextFieldParser(openFileDialog1.Filename))
                {
                    parser.CommentTokens = new string[] { "#" };
                    parser.SetDelimiters(new string[] { "," });
                    parser.HasFieldsEnclosedInQuotes = true;
                    // Skip over header line.
                    parser.ReadLine();

                    // Lines starting with # are skipped. Lines with fewer than four fields throw
                    // IndexOutOfRangeException and stop the import, but the points already placed
                    // stay in the drawing.
                    while (!parser.EndOfData)
                    {
                        string[] fields = parser.ReadFields();
                        //fields[0] = PTNUM
                        //fields[1] = EASTING
                        //fields[2] = NORTHING
                        //fields[3] = ELEV
                        //fields[4] = DESC
                        string field1 = fields[0];
                        string field2 = fields[1];
                        string field3 = fields[2];
                        string field4 = fields[3];
                        // A fifth column is optional, and a missing one gives an empty
                        // description.
                        string field5 = fields.Length > 4 ? fields[4] : string.Empty;

                        double dEasting = Convert.ToDouble(field2, CultureInfo.InvariantCulture);
                        double dNorthing = Convert.ToDouble(field3, CultureInfo.InvariantCulture);
                        double dElev = Convert.ToDouble(field4, CultureInfo.InvariantCulture);

                        Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Database db = doc.Database;  // autocad database
                        
                        // Point numbers must be integer text and the coordinates must parse with a
                        // decimal point, or Convert throws and the rest of the file is not
                        // imported. The elevation is used both as the block Z and as the elevation
                        // value passed in.
                        int ptnum = System.Convert.ToInt32(field1); // convert the imported string to an integer
                        double elev = System.Convert.ToDouble(field4, CultureInfo.InvariantCulture); // convert the imported string to a double
                        
                        // Each row calls AddBlock with the number taken from the file, not from
                        // GetNextPtnum, so imported numbers can repeat numbers already in the
                        // drawing.
                        AddBlock(ptlayername, new Point3d(dEasting, dNorthing, dElev), ptnum, elev, field5);
                    }
                }

            }
            catch (System.Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Asks once for a radius, then draws a circle of that radius at each picked centre until a
        /// pick is cancelled or left empty.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddCircle")]
        public static void Circle()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptDoubleOptions pdo = new PromptDoubleOptions("\nRadius: ");
            PromptDoubleResult pdr = ed.GetDouble(pdo);
            // Cancelling the radius prompt ends the command before any point is asked for.
            if (pdr.Status != PromptStatus.OK) return;
            double radius = pdr.Value;
            PromptPointResult ppr;
            do
            {
                // Ask the user to input a point
                PromptPointOptions ppo = new PromptPointOptions("\n Select a centerpoint: ");
                ppr = ed.GetPoint(ppo);
                // The value is read before the status is checked, but it is only used when the
                // pick succeeded.
                Point3d ucs = ppr.Value;
                if (ppr.Status == PromptStatus.OK) AddCircle(radius, ucs);

            } while (ppr.Status == PromptStatus.OK);
        }

        /// <summary>
        /// Draws a circle with a fixed radius at each data line of a chosen CSV file. The second,
        /// third and fourth fields are used as X, Y and Z, and the first and fifth are read but not
        /// used.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("ImportCSVCircle")]
        public void ImportCSVCircle()
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // allow user to browse for a CSV file
            var openFileDialog1 = new Autodesk.AutoCAD.Windows.OpenFileDialog("Select CSV file to link", null, "csv;", "CSVFileToLink", Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);
            System.Windows.Forms.DialogResult dialogResult = openFileDialog1.ShowDialog();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            ed.WriteMessage("\nFile selected was \"{0}\".", openFileDialog1.Filename);
            using (TextFieldParser parser = new TextFieldParser(openFileDialog1.Filename))
            {
                parser.CommentTokens = new string[] { "#" };
                parser.SetDelimiters(new string[] { "," });
                parser.HasFieldsEnclosedInQuotes = true;
                // Skip over header line.
                parser.ReadLine();

                // Lines starting with # are skipped. Every data line needs at least four fields,
                // with numbers using a decimal point, or the import stops at that line.
                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    string field1 = fields[0];
                    string field2 = fields[1];
                    string field3 = fields[2];
                    string field4 = fields[3];
                    string field5 = fields.Length > 4 ? fields[4] : string.Empty;

                    double latitude = Convert.ToDouble(field2, CultureInfo.InvariantCulture);
                    double longitude = Convert.ToDouble(field3, CultureInfo.InvariantCulture);
                    double z = Convert.ToDouble(field4, CultureInfo.InvariantCulture);

                    Autodesk.AutoCAD.ApplicationServices.Document doc =
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;  // autocad database
                    // The radius is in drawing units. Each circle is added in its own transaction
                    // through AddCircle, so rows placed before a failing row remain in the
                    // drawing.
                    double radius = 2.0;
                    AddCircle(radius, new Point3d(latitude, longitude, z));
                }
            }
        }

        /// <summary>
        /// Asks for pairs of points and draws a line between each pair. Cancelling either pick ends
        /// the command, and an unfinished pair draws nothing.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddLine")]
        public static void Line()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Database db = doc.Database;  // autocad database
            Editor ed = doc.Editor;
            PromptPointResult ppr;
            do
            {

                PromptPointOptions ppo = new PromptPointOptions("\nPick a startpoint: ");
                ppr = ed.GetPoint(ppo);
                if (ppr.Status != PromptStatus.OK) break;
                Point3d stUCS = ppr.Value;

                PromptPointOptions ppo2 = new PromptPointOptions("\nPick an endpoint: ");
                PromptPointResult ppr2 = ed.GetPoint(ppo2);
                if (ppr2.Status != PromptStatus.OK) break;
                Point3d endUCS = ppr2.Value;
                // Each line queues its own zoom from AddLine, so the view is refit after every
                // line.
                AddLine(stUCS, endUCS);

            } while (ppr.Status == PromptStatus.OK);
        }

        /// <summary>
        /// Adds a point object at each picked position until a pick is cancelled or left empty.
        /// Each pick also sets the drawing's point display settings again through AddPickPoint.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AddPickPointByUserPick")]
        public static void AddPickPointByUserPick()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;  // autocad database
            Editor ed = doc.Editor;
            PromptPointResult ppr;
            do
            {
                PromptPointOptions ppo = new PromptPointOptions("\nPick a point:");
                ppr = ed.GetPoint(ppo);
                Point3d ucs = ppr.Value;
                if (ppr.Status == PromptStatus.OK) AddPickPoint(ucs);

            } while (ppr.Status == PromptStatus.OK);
        }
    }
}
