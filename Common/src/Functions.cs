/*
 * Wraps common AutoCAD and Civil 3D database chores in static helpers: inserting blocks read from
 * DWG files, creating COGO points and layers, attaching XData records, and looking up alignments,
 * profiles, surfaces, styles and other drawing objects. Nearly every helper takes the active
 * document from the document manager and works inside its own short transaction, so callers need
 * no transaction of their own; when a caller already holds one, the helper's transaction nests
 * inside it. Some helpers depend on others running first: AddDWGBlock runs ImportDWG so the block
 * definition exists, and the XData writers register their regapp name through AddRegAppTableRecord
 * before building the buffer. Lookup helpers return objects or ids read in their transaction, or
 * null, empty collections or ObjectId.Null when nothing matches. A few pure helpers compute planar
 * distances, angles and polar points.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using Surface = Autodesk.Civil.DatabaseServices.Surface;
using TableStyle = Autodesk.AutoCAD.DatabaseServices.TableStyle;

namespace Common
{
    public partial class Functions
    {
        //add general DWG block into Modelspace/ Pspace
        public static void AddDWGBlock(string blockDWG, string layName, Point3d insertionpt, string desc, ResultBuffer rb = null, int rotationAng = 0, bool paper = false, double scale = 1.0)
        {
            //check that the path provided exists
            if (!System.IO.File.Exists(blockDWG))
            {
                // A missing file is only reported to the debug output. The method then returns
                // without importing or inserting anything, and the caller gets no error.
                System.Diagnostics.Debug.WriteLine("DWG STRING PATH ERROR");
                return;
            }

            // The definition is imported under the name desc, and the lookup below uses the same
            // name, so desc must be a valid block name. If the import fails, ImportDWG throws
            // and nothing is inserted.
            ImportDWG(blockDWG, desc);

            // The insert goes into the active document, the same one ImportDWG has just loaded the
            // definition into. layName must name an existing layer, rotationAng is in whole
            // degrees, scale applies equally to all three axes, and paper picks paper space
            // instead of model space.
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            // The lock allows the block table and space to be changed when this runs outside a
            // command. ImportDWG takes and releases its own lock before this point.
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    string blockName = desc;

                    BlockTable blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                    // The indexer looks up the definition by desc. ImportDWG either created it or
                    // found it already present, so a block of that name exists here unless the
                    // import threw.
                    BlockTableRecord blockDef = blockTable[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    BlockTableRecord spaceRecord;

                    // The chosen space record is opened for write because the new reference is
                    // appended to it.
                    if (paper)
                        spaceRecord = blockTable[BlockTableRecord.PaperSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                    else
                        spaceRecord = blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

                    // The reference starts at insertionpt with unit scale and no rotation. The
                    // steps below set its scale, layer, rotation and XData.
                    using (BlockReference blkRef = new BlockReference(insertionpt, blockDef.ObjectId))
                    {
                        // Only the Z axis of the current UCS is used, as the rotation axis below,
                        // so the block turns in the UCS plane rather than the world XY plane.
                        Matrix3d curUCSMatrix = doc.Editor.CurrentUserCoordinateSystem;
                        CoordinateSystem3d curUCS = curUCSMatrix.CoordinateSystem3d;

                        // Scale3d with one value sets X, Y and Z to the same factor, so 2.0
                        // doubles the block in every direction.
                        blkRef.ScaleFactors = new Scale3d(scale);

                        // Appending to the space and registering with the transaction make the
                        // reference part of the drawing. Without AddNewlyCreatedDBObject, the new
                        // object would not be kept when the transaction commits.
                        spaceRecord.AppendEntity(blkRef);
                        tr.AddNewlyCreatedDBObject(blkRef, true);
                        // Setting Layer by name needs the layer to exist in the drawing already.
                        // CreateLayer can make it beforehand.
                        blkRef.Layer = layName;

                        // Zero and negative angles both skip the rotation, so only positive
                        // degrees rotate the block.
                        if (rotationAng > 0)
                        {
                            // The division is done in floating point, so any whole degree counts:
                            // 90 gives 2 * 0.7854, about 1.571 rad, and 30 gives about 0.524 rad.
                            // 0.7854 is pi/4 rounded, so the angle is slightly off from the exact
                            // value.
                            double angle = rotationAng / 45.0 * 0.7854;
                            // The rotation pivots about the insertion point, so the block turns in
                            // place rather than swinging around the UCS origin.
                            blkRef.TransformBy(Matrix3d.Rotation(angle, curUCS.Zaxis, insertionpt));
                        }

                        // The buffer's first entry is expected to name a registered application,
                        // as in the buffers that AddPRData and AddFLData build after calling
                        // AddRegAppTableRecord.
                        if (rb != null) blkRef.XData = rb;
                    }

                    // Committing keeps the new reference. If any step above throws, the
                    // transaction is disposed without commit and the insert is rolled back.
                    tr.Commit();
                }
            }

        }

        #region // Add COGO Point

        /// <summary>
        /// Creates one COGO point at location, numbered with the next free point number, and sets
        /// its description, layer, elevation and optional XData.
        /// </summary>
        public static void AddCOGOPt(Point3d location, string desc, string layname, ResultBuffer xdata = null)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The transaction is the top transaction that the ObjectId.GetObject call below opens
            // the point through. The point itself is created by the collection's Add.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                CogoPointCollection pointCollection = CivilApplication.ActiveDocument.CogoPoints;

                // The description passed to Add is replaced by desc two lines below. true asks the
                // collection to assign the next available point number.
                ObjectId cogoId = pointCollection.Add(location, "Survey Point", true);
                CogoPoint pt = cogoId.GetObject(OpenMode.ForWrite) as CogoPoint;
                pt.RawDescription = desc;
                pt.Layer = layname;
                // The elevation is taken from location.Z, so the stored elevation matches the
                // given 3D location.
                pt.Elevation = location.Z;
                // No document lock is taken here, unlike AddDWGBlock. ConvertObjToPts calls this
                // from inside its own open transaction.
                if (xdata != null) pt.XData = xdata;

                tr.Commit();

            }
        }

        /// <summary>
        /// Replaces the XData on a COGO point with a record under a fixed regapp name. The record
        /// holds the type, the control level as text, then two values whose kinds depend on prType.
        /// For prType 0 with prLevel 3, var1 "N" and var2 2.5, the buffer is: regapp name, int16 0,
        /// "3", "N", 2.5.
        /// </summary>
        public static void AddPRData(ObjectId aeccpt, int prType, long prLevel, string var1, double var2)
        {
            // The same name is registered below and written first in the buffer, and readers find
            // this record by it.
            string rgsName = "LotGrader3D";

            // It is a good idea to make AutoCAD aware of any
            // Regapp names we attach Xdata to; first we need
            // to start a transaction

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction BuildingTrans = db.TransactionManager.StartTransaction())
            {

                // Create an empty XDataList
                ResultBuffer rb = new ResultBuffer();

                // Add an item for our application name
                AddRegAppTableRecord(rgsName);

                // AddRegAppTableRecord runs and commits its own nested transaction before this
                // entry is added, so the name is registered by the time the XData is assigned.
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, rgsName));

                // Adds a code indicating PR Type
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, prType));

                //Adds a code indicating level of Control
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, prLevel.ToString()));

                // Types 0 and 1 write the same string-plus-real pair, and types 2 and 3 the same
                // int16-plus-real pair; only the type code written earlier tells them apart. Any
                // other prType adds nothing here, leaving a three-entry record.
                switch (prType)
                {
                    case 0: //Straight Behavior
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, var1)); //direction
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, var2)); //Pct Slope
                        break;
                    case 1: //Avg PR Slope Behavior
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, var1)); //direction
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, var2)); //Pct Slope
                        break;
                    // For types 2 and 3 var1 is converted to a short and goes in under an int16
                    // code, so var1 is expected to hold a short integer value.
                    case 2: //Override sidefall
                        // Convert.ToInt16 throws for text that is not a whole number in the short
                        // range: "1" works, but "yes" or "40000" throws and aborts the whole
                        // update. A null var1 becomes 0.
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, Convert.ToInt16(var1))); //reverseON
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, var2)); //Pct Slope
                        break;
                    case 3: //Override raildelta
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, Convert.ToInt16(var1))); //reverseON
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, var2)); //Pct Slope
                        break;
                }

                // Assigning XData replaces any data already stored on the point under this regapp
                // name. Data under other regapp names stays.
                CogoPoint aecPT = BuildingTrans.GetObject(aeccpt, OpenMode.ForWrite) as CogoPoint;

                aecPT.XData = rb;

                BuildingTrans.Commit();
            }
        }

        /// <summary>
        /// Writes a fixed five-entry XData record onto a feature line: regapp name, int16 type, a
        /// direction string, a slope real and an info string. Unlike in AddPRData, prType does not
        /// change the layout here.
        /// </summary>
        public static void AddFLData(ObjectId fline, int prType, string var1, double var2, string var3)
        {
            string rgsName = "FLGraderLine";

            // It is a good idea to make AutoCAD aware of any
            // Regapp names we attach Xdata to; first we need
            // to start a transaction

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction BuildingTrans = db.TransactionManager.StartTransaction())
            {
                // Create an empty XDataList
                ResultBuffer rb = new ResultBuffer();

                // Add an item for our application name
                AddRegAppTableRecord(rgsName);

                rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, rgsName));

                // Adds a code indicating PR Type
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, prType));

                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, var1)); //direction
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, var2)); //Pct Slope
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, var3)); //info

                // The id is expected to refer to a feature line; the as-cast yields null for any
                // other object type.
                FeatureLine aecPT = BuildingTrans.GetObject(fline, OpenMode.ForWrite) as FeatureLine;

                aecPT.XData = rb;

                BuildingTrans.Commit();
            }
        }

        #endregion

        //add regstered app

        public static void AddRegAppTableRecord(string regAppName)
        {
            // Registers regAppName in the drawing's RegApp table if it is not there yet. Calling
            // it again with the same name changes nothing, so callers can run it before every
            // XData write.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // The document's transaction manager nests this transaction under any transaction the
            // caller already has open, as happens when AddPRData and AddFLData call this.
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                // Open the Registered Applications table for read
                RegAppTable acRegAppTbl = acTrans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;

                if (!acRegAppTbl.Has(regAppName))
                {
                    // The table is opened for read first and upgraded to write only when a record
                    // has to be added.
                    acRegAppTbl.UpgradeOpen();
                    RegAppTableRecord acRegAppTblRec = new RegAppTableRecord();
                    acRegAppTblRec.Name = regAppName;

                    acRegAppTbl.Add(acRegAppTblRec);
                    acTrans.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                }
                // Commit runs on both paths; when the name already existed, nothing was changed.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Returns every record in the block table, in table order, including the model space and
        /// paper space records.
        /// </summary>
        public static List<BlockTableRecord> GetAllBlocks()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<BlockTableRecord> btrAll = new List<BlockTableRecord>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                foreach (ObjectId btrId in blkTbl)
                {
                    BlockTableRecord btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                    btrAll.Add(btr);
                }
            }

            // The transaction ends without Commit. For this read-only access, that leaves the
            // drawing unchanged.
            return btrAll;
        }

        #region // Convert Objects to Pts

        /// <summary>
        /// Replaces each picked entity with a COGO point at the centre of its bounding box, on the
        /// entity's layer, and erases the entity.
        /// </summary>
        private static void ConvertObjToPts()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            PromptSelectionOptions opt = new PromptSelectionOptions();
            opt.MessageForAdding = "Select Objects to Convert";

            PromptSelectionResult res = doc.Editor.GetSelection();
            // A cancelled or failed pick shows a message box and returns before any transaction
            // starts.
            if (res.Status != PromptStatus.OK)
            {
                MessageBox.Show("No valid selection");
                return;
            }
            SelectionSet st = res.Value;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (SelectedObject s in st)
                {
                    Entity ent = tr.GetObject(s.ObjectId, OpenMode.ForWrite) as Entity;
                    // The centre is MinPoint plus half the extents diagonal. Extents from (0,0,0)
                    // to (4,2,6) give (2,1,3), so the point sits at the middle Z of the entity.
                    Point3d mpt = ent.GeometricExtents.MinPoint + ((ent.GeometricExtents.MaxPoint - ent.GeometricExtents.MinPoint) / 2);
                    // AddCOGOPt opens a transaction nested inside this one, so each new point is
                    // kept or rolled back together with the erasures when the outer transaction
                    // ends. The point gets an empty description.
                    AddCOGOPt(mpt, "", ent.Layer);
                    // The entity was opened for write above so it can be erased here. If any step
                    // throws for one entity, nothing from the whole batch is committed.
                    ent.Erase();
                }
                tr.Commit();
            }
        }

        #endregion

        #region // Create Layer

        /// create a new layer
        public static void CreateLayer(string layName)
        {
            //get the current active database
            if (!String.IsNullOrEmpty(layName))
            {
                // Creates the layer with default properties only when no layer of that name
                // exists, and in that case also makes it the current layer. An existing layer is
                // left as it is and does not become current. A null or empty name does nothing.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;

                //get the editor and database objects for the current drawing
                Transaction trans = db.TransactionManager.StartTransaction();
                // Commit is reached only on the branch that adds a layer. On the other branch, the
                // transaction is disposed with nothing changed.
                using (trans)
                {
                    //open the layer table for editing
                    LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);

                    //search to see if the layer already exists
                    if (!layerTable.Has(layName))
                    {
                        //create a new instance of a layer table record starting with default values
                        LayerTableRecord newLayerTableRecord = new LayerTableRecord();

                        //assign the values to the instance of the new layers table record
                        newLayerTableRecord.Name = layName;

                        //add the new layer to the layer table and the transaction
                        layerTable.UpgradeOpen();

                        // Add returns the new record's id, which is used just below to switch the
                        // current layer.
                        ObjectId layerTableRecordId =
                          layerTable.Add(newLayerTableRecord);
                        trans.AddNewlyCreatedDBObject(newLayerTableRecord, true);
                        db.Clayer = layerTableRecordId;

                        //complete the transaction
                        trans.Commit();

                    }
                    //dispose of the transaction
                }
            }

        }

        /// create a new layer
        public static void CreateLayer(string layName, Color color)
        {
            //get the current active database
            if (!String.IsNullOrEmpty(layName))
            {
                // Works like the one-argument overload, but the new layer also gets color. The
                // colour of an existing layer of that name is not changed.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;

                //get the editor and database objects for the current drawing
                Transaction trans = db.TransactionManager.StartTransaction();
                using (trans)
                {
                    //open the layer table for editing
                    LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);

                    //search to see if the layer already exists
                    if (!layerTable.Has(layName))
                    {
                        //create a new instance of a layer table record starting with default values
                        LayerTableRecord newLayerTableRecord = new LayerTableRecord();

                        //assign the values to the instance of the new layers table record
                        newLayerTableRecord.Name = layName;
                        // The colour is set on the new record before the record is added to the
                        // table.
                        newLayerTableRecord.Color = color;

                        //add the new layer to the layer table and the transaction
                        layerTable.UpgradeOpen();

                        ObjectId layerTableRecordId =
                          layerTable.Add(newLayerTableRecord);
                        trans.AddNewlyCreatedDBObject(newLayerTableRecord, true);
                        // As in the other overload, the layer becomes current only when it was
                        // created here.
                        db.Clayer = layerTableRecordId;

                        //complete the transaction
                        trans.Commit();

                    }
                    //dispose of the transaction
                }
            }

        }

        #endregion

        #region // Create Profile from Surface

        /// <summary>
        /// Creates a surface profile named profName along alignment, drawn with style, and returns
        /// its id. Returns ObjectId.Null when creation throws an AutoCAD runtime exception.
        /// </summary>
        public static ObjectId CreateProfile(
                     Alignment alignment
                   , string profName
                   , ProfileStyle style
                     )
        {
            var doc = CivilApplication.ActiveDocument;

            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            ObjectId profileID = ObjectId.Null;

            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application
                     .DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                ObjectId alignmentOID = alignment.ObjectId;

                // The profile goes on the alignment's layer, which is passed below by name.
                Alignment alg = alignmentOID.GetObject(OpenMode.ForRead) as Alignment;

                // Use the Layer of the Alignment for the Profile
                ObjectId layerOID = alg.LayerId;

                // The drawing must hold at least one surface and one profile label set style,
                // since index 0 of each collection is read. The profile is always sampled from the
                // first surface in the list, not from one chosen by the caller.
                ObjectId surfaceID = doc.GetSurfaceIds()[0]; //Just pick the first surface that comes up


                // GetDBObjectFromID opens the surface in its own nested transaction; only its Name
                // is used below.
                Surface surv = GetDBObjectFromID(surfaceID) as Surface;


                ObjectId profileStyleID = doc.Styles.ProfileStyles[0]; //Just use the first profile style

                ObjectId labelSetStyleID = doc.Styles.LabelSetStyles.ProfileLabelSetStyles[0]; //use first label style
                ProfileLabelSetStyle labelSet = GetDBObjectFromID(labelSetStyleID) as ProfileLabelSetStyle;
                // Create Profile
                try
                {
                    // CreateFromSurface takes names rather than ids for the alignment, surface,
                    // layer, style and label set.
                    profileID = Profile.CreateFromSurface(
                                 profName
                               , doc
                               , alignment.Name
                               , surv.Name
                               , alignment.Layer
                               , style.Name
                               , labelSet.Name
                                 );

                    // Commit happens only on success. On an AutoCAD runtime exception, the message
                    // goes to the command line and the transaction is disposed without commit.
                    // Exceptions of other types are not caught and pass to the caller.
                    tr.Commit();

                }
                catch (Autodesk.AutoCAD.Runtime.Exception e)
                {
                    editor.WriteMessage(e.Message);
                }

            }

            return profileID;
        }



        #endregion

        #region // Delete Item

        /// <summary>
        /// Opens the object for write and erases it in one transaction. An already erased or
        /// invalid id makes GetObject throw, and nothing is committed.
        /// </summary>
        public static void DeleteItem(ObjectId id)
        {

            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForWrite);
                obj.Erase();
                tr.Commit();
            }

        }

        #endregion

        #region // Does Label Set Exist

        /// <summary>
        /// Searches only alignment label set styles and compares names case-insensitively, so
        /// "Major" matches a style named "MAJOR". Other kinds of label set style are not checked.
        /// </summary>
        public static bool DoesLabelSetExist(string LabelStyleName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            CivilDocument docCiv = CivilDocument.GetCivilDocument(doc.Database);
            // Transaction is necessary to read/write to a database
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Loops through all the AlignmentLabelSetStyles
                foreach (ObjectId olabelSetStyleId in docCiv.Styles.LabelSetStyles.AlignmentLabelSetStyles)
                {
                    // Downcast to an AlignmentLabelSetStyle
                    AlignmentLabelSetStyle alabelSetStyle = tr.GetObject(olabelSetStyleId, OpenMode.ForRead) as AlignmentLabelSetStyle;
                    // Checks to see if document label set style name matches the passed in variable
                    if (alabelSetStyle.Name.Equals(LabelStyleName, StringComparison.OrdinalIgnoreCase))
                    {
                        // returns a true if comparison is true
                        return true;
                    }
                }
            }
            // Reached when no alignment label set style matched, including when none exist.
            return false;
        }
        #endregion

        #region // Get Alignments

        /// <summary>
        /// Maps each alignment's name to its id. Keys use the default case-sensitive comparer, and
        /// Dictionary.Add throws if two alignments share a name.
        /// </summary>
        public static Dictionary<string, ObjectId> GetAlignmentsInDict()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            Dictionary<string, ObjectId> alignments = new Dictionary<string, ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectIdCollection alignmentIds = doc.GetAlignmentIds();
                foreach (ObjectId id in alignmentIds)
                {
                    // ObjectId.GetObject opens the alignment through the top transaction, which is
                    // the one started above.
                    Alignment al = id.GetObject(OpenMode.ForRead) as Alignment;
                    alignments.Add(al.Name, id);
                }

                tr.Commit();
            }
            return alignments;
        }

        /// <summary>
        /// Returns every alignment the Civil document reports, opened for read in a transaction
        /// that ends when the method returns.
        /// </summary>
        public static List<Alignment> GetAlignments()
        {
            CivilDocument doc = CivilApplication.ActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            List<Alignment> alignments = new List<Alignment>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectIdCollection alignmentIds = doc.GetAlignmentIds();
                foreach (ObjectId id in alignmentIds)
                {
                    Alignment al = id.GetObject(OpenMode.ForRead) as Alignment;
                    alignments.Add(al);
                }

                
            }
            return alignments;
        }

        /// <summary>
        /// Returns the first alignment whose name equals s exactly, case included. Returns null
        /// when none matches or the drawing has no alignments.
        /// </summary>
        public static Alignment GetAlignmentByName(string s)
        {
            CivilDocument doc = CivilApplication.ActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                ObjectIdCollection alignmentIds = doc.GetAlignmentIds();
                foreach (ObjectId id in alignmentIds)
                {
                    Alignment al = id.GetObject(OpenMode.ForRead) as Alignment;
                    if (al.Name == s) return al;
                }
            }

            return null;
        }
        #endregion

        #region // Get Civil3D Styles

        #region // Alignment/Profiles/Surfaces Styles
        #region Get Align Style

        /// <summary>
        /// Lists every alignment style of the Civil document, in collection order.
        /// </summary>
        public static List<AlignmentStyle> GetAlignStyles()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            List<AlignmentStyle> styles = new List<AlignmentStyle>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                AlignmentStyleCollection acStyles = doc.Styles.AlignmentStyles;
                foreach (ObjectId id in acStyles)
                {
                    AlignmentStyle acStyle = id.GetObject(OpenMode.ForRead) as AlignmentStyle;
                    styles.Add(acStyle);
                }
                tr.Commit();
            }
            return styles;
        }
        #endregion

        #region Get AlignmentLabelSet Style
        /// <summary>
        /// Collects every alignment label set style of the Civil document, in collection order.
        /// </summary>
        public static List<AlignmentLabelSetStyle> GetAlignLabelSetStyles()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            List<AlignmentLabelSetStyle> alignLabelSetStyles = new List<AlignmentLabelSetStyle>();
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                CivilDocument docCiv = CivilApplication.ActiveDocument;
                AlignmentLabelSetStyleCollection styles = docCiv.Styles.LabelSetStyles.AlignmentLabelSetStyles;
                foreach (ObjectId id in styles)
                {
                    AlignmentLabelSetStyle alignLabelSetStyle = (AlignmentLabelSetStyle)tr.GetObject(id, OpenMode.ForRead);
                    if (alignLabelSetStyle != null) alignLabelSetStyles.Add(alignLabelSetStyle);
                }
                tr.Commit();
            }
            return alignLabelSetStyles;
        }
        #endregion

        #region Get Alignment Station Offset Label Style
        /// <summary>
        /// Collects the station offset label styles defined for alignments.
        /// </summary>
        public static List<LabelStyle> GetAlignStationOffsetLabelStyles()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            List<LabelStyle> labelStyles = new List<LabelStyle>();
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                CivilDocument docCiv = CivilApplication.ActiveDocument;
                foreach (ObjectId id in docCiv.Styles.LabelStyles.AlignmentLabelStyles.StationOffsetLabelStyles)
                {
                    LabelStyle labelStyle = (LabelStyle)tr.GetObject(id, OpenMode.ForRead);
                    if (labelStyle != null) labelStyles.Add(labelStyle);
                }
                tr.Commit();
            }
            return labelStyles;
        }
        #endregion

        #region Get Align Marker Style
        /// <summary>
        /// Collects all marker styles of the Civil document; the list is not limited to those an
        /// alignment uses.
        /// </summary>
        public static List<MarkerStyle> GetAlignMarkerStyles()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            List<MarkerStyle> markerStyles = new List<MarkerStyle>();
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                CivilDocument docCiv = CivilApplication.ActiveDocument;
                MarkerStyleCollection styles = docCiv.Styles.MarkerStyles;
                foreach (ObjectId id in styles)
                {
                    MarkerStyle markerStyle = (MarkerStyle)tr.GetObject(id, OpenMode.ForRead);
                    if (markerStyle != null) markerStyles.Add(markerStyle);
                }
                tr.Commit();
            }
            return markerStyles;
        }
        #endregion
        #endregion

        #region // Point Groups
        /// <summary>
        /// Collects every point group in the Civil document's point group collection, opened for
        /// read.
        /// </summary>
        public static List<PointGroup> GetPointGroups()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CivilDocument docCiv = CivilApplication.ActiveDocument;
            List<PointGroup> pgroups = new List<PointGroup>();
            using(Transaction tr = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in docCiv.PointGroups)
                {
                    PointGroup pg = (PointGroup)tr.GetObject(item,OpenMode.ForRead);
                    if (pg != null) pgroups.Add(pg);
                }
            }
            return pgroups;
        }
        #endregion
        #endregion
        #region// Civil Objects
        /// <summary>
        /// Prompts for one entity with msg and returns it opened for write. Returns null when the
        /// user cancels or the pick fails.
        /// </summary>
        public static DBObject GetDBObject(string msg, System.Type type = null)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            DBObject result = null;

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions promptOptions = new PromptEntityOptions("\n" + msg);

                // With a type given, only entities of exactly that class are accepted, because
                // AddAllowedClass gets true for an exact match. Subclasses are rejected with the
                // message set here.
                if (type != null)
                {
                    promptOptions.SetRejectMessage("\nSelected object is not a " + type.ToString());

                    promptOptions.AddAllowedClass(type, true);
                }

                PromptEntityResult promptResult = doc.Editor.GetEntity(promptOptions);

                // If prompt status is OK, objects were selected
                if (promptResult.Status == PromptStatus.OK)
                {
                    result = acTrans.GetObject(promptResult.ObjectId, OpenMode.ForWrite);
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the object for write in a short transaction and returns it. CreateProfile uses it
        /// to read surface and label set names.
        /// </summary>
        public static DBObject GetDBObjectFromID(ObjectId id)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            DBObject result = null;

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                result = acTrans.GetObject(id, OpenMode.ForWrite);
            }

            return result;
        }

        /// <summary>
        /// Prompts for a selection set and returns the selected objects opened for read. When type
        /// is given, it keeps only objects whose runtime class equals type.
        /// </summary>
        public static List<DBObject> GetDBObjects(string msg, Type type = null)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var results = new List<DBObject>();

            using (var tr = db.TransactionManager.StartTransaction())
            {
                PromptSelectionOptions opt = new PromptSelectionOptions();
                opt.MessageForAdding = "\n" + msg;

                PromptSelectionResult res = doc.Editor.GetSelection(opt);
                if (res.Status == PromptStatus.OK)
                {
                    var set = res.Value;

                    foreach (SelectedObject item in set)
                    {
                        if (type != null)
                        {
                            // The class test is an equality check, so subclasses of type are
                            // dropped. With typeof(CogoPoint), for example, only COGO points are
                            // kept.
                            if (item.ObjectId.ObjectClass == RXObject.GetClass(type))
                            {
                                results.Add(tr.GetObject(item.ObjectId, OpenMode.ForRead));
                            }
                        }
                        else results.Add(tr.GetObject(item.ObjectId, OpenMode.ForRead));
                    }
                }

                //show to user an error
                if (results.Count == 0)
                    MessageBox.Show("\nNo valid object selected.");
            }

            // An empty list comes back both on cancel and when nothing matched type; in both cases
            // the message box has already been shown.
            return results;
        }

        #region //Layers
        /// <summary>
        /// Returns every layer table record in table order, each opened for write rather than read.
        /// </summary>
        public static List<LayerTableRecord> GetLayerList()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<LayerTableRecord> layerList = new List<LayerTableRecord>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                foreach (ObjectId id in lt)
                {
                    LayerTableRecord ltr = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;

                    //Get all the layer lists and add it to the list

                    layerList.Add(ltr);

                }
            }

            return layerList;
        }
        /// <summary>
        /// Returns the record of the drawing's current layer, found through the Clayer id. After
        /// CreateLayer adds a layer, this returns that new layer.
        /// </summary>
        public static LayerTableRecord GetCurrentLayer()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            LayerTableRecord result;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                result = tr.GetObject(db.Clayer, OpenMode.ForRead) as LayerTableRecord;
            }
            return result;
        }

        #endregion

        #region //Profile
        /// <summary>
        /// Returns the first profile on the alignment whose name contains profName as a
        /// case-sensitive substring, or null. "EG" matches both "EG Existing" and "Top EG", and
        /// whichever comes first in the alignment's profile id list wins. An empty profName matches
        /// the first profile.
        /// </summary>
        public static Profile GetProfile(Alignment alignment, string profName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectIdCollection ids = alignment.GetProfileIds();

                foreach (ObjectId item in ids)
                {
                    Profile profile = tr.GetObject(item, OpenMode.ForRead) as Profile;
                    if (profile != null)
                    {
                        if (profile.Name.Contains(profName))
                        {
                            return profile;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns all profiles on the alignment. A null alignment shows a message box and gives an
        /// empty list without touching the document.
        /// </summary>
        public static List<Profile> GetProfiles(Alignment alignment)
        {
            List<Profile> profiles = new List<Profile>();
            if (alignment == null)
            {
                MessageBox.Show("No Alignment Selected");
                return profiles;
            }
            Document doc = Application.DocumentManager.MdiActiveDocument;
            //Transaction class is necessary to read/write to a database
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Gets all the profile ObjectIds on a particular
                // Alignment
                ObjectIdCollection profIds = alignment.GetProfileIds();
                foreach (ObjectId oprofId in profIds)
                {
                    Profile profile = tr.GetObject(oprofId, OpenMode.ForRead) as Profile;
                    if (profile != null)
                    {
                        profiles.Add(profile);
                    }
                }
            }
            return profiles;
        }
        #region Get Align DataBand Set Style
        /// <summary>
        /// Maps each profile view band set style name to its id; Dictionary.Add throws on a
        /// repeated name.
        /// </summary>
        public static Dictionary<string, ObjectId> GetProfileBandSetStyles()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            Dictionary<string, ObjectId> styles = new Dictionary<string, ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ProfileViewBandSetStyleCollection psbStyleCol = doc.Styles.ProfileViewBandSetStyles;
                foreach(ObjectId oid in psbStyleCol)
                {
                    ProfileViewBandSetStyle acStyle = (ProfileViewBandSetStyle)oid.GetObject(OpenMode.ForRead);
                    styles.Add(acStyle.Name,oid);
                }
                tr.Commit();
            }
            return styles;
        }
        #endregion
        #region Get Profile Style

        /// <summary>
        /// Lists every profile style in collection order. CreateProfile takes one of these as its
        /// style argument.
        /// </summary>
        public static List<ProfileStyle> GetProfileStyles()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            List<ProfileStyle> styles = new List<ProfileStyle>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ProfileStyleCollection curProfStyles = doc.Styles.ProfileStyles;
                foreach (ObjectId styleID in curProfStyles)
                {
                    ProfileStyle acStyle = styleID.GetObject(OpenMode.ForRead) as ProfileStyle;
                    styles.Add(acStyle);
                }
                tr.Commit();
            }
            return styles;
        }
        /// <summary>
        /// Lists every profile label set style. CreateProfile always uses the first of them.
        /// </summary>
        public static List<ProfileLabelSetStyle> GetProfileLabelSetStyles()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            List<ProfileLabelSetStyle> styles = new List<ProfileLabelSetStyle>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ProfileLabelSetStyleCollection acMStyles = doc.Styles.LabelSetStyles.ProfileLabelSetStyles;
                foreach (ObjectId id in acMStyles)
                {
                    ProfileLabelSetStyle acStyle = id.GetObject(OpenMode.ForRead) as ProfileLabelSetStyle;
                    styles.Add(acStyle);
                }
                tr.Commit();
            }
            return styles;
        }

        #endregion
        #endregion
        #region //Profile Views
        /// <summary>
        /// Returns the profile views attached to the alignment. A null alignment shows a message
        /// box and returns an empty list.
        /// </summary>
        public static List<ProfileView> GetProfileViews(Alignment alignment)
        {
            List<ProfileView> pviews = new List<ProfileView>();

            if (alignment == null)
            {
                MessageBox.Show("No Alignment Selected");
                return pviews;
            }
            Document doc = Application.DocumentManager.MdiActiveDocument;
            //Transaction class is necessary to read/write to a database
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                ObjectIdCollection acPvwObjIDCol = alignment.GetProfileViewIds();

                foreach (ObjectId acPvwObjID in acPvwObjIDCol)
                {
                    ProfileView acpVw = acPvwObjID.GetObject(OpenMode.ForRead) as ProfileView;
                    if (acpVw != null)
                    {
                        pviews.Add(acpVw);
                    }
                }
            }
            return pviews;

        }
        /// <summary>
        /// Returns only the names of the profile view styles, not their ids or style objects.
        /// </summary>
        public static List<string> GetProfileViewStyles()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            List<string> styles = new List<string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ProfileViewStyleCollection viewStyleCol = doc.Styles.ProfileViewStyles;
                foreach (ObjectId oid in viewStyleCol)
                {
                    ProfileViewStyle acStyle = oid.GetObject(OpenMode.ForRead) as ProfileViewStyle;
                    styles.Add(acStyle.Name);
                }
                tr.Commit();
            }
            return styles;
            
        }
        /// <summary>
        /// Opens and returns the style assigned to the given profile view. The return inside the
        /// using ends the transaction without commit.
        /// </summary>
        public static ProfileViewStyle GetPViewStyle(ProfileView pview)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectId styleID = pview.StyleId;
                return tr.GetObject(styleID, OpenMode.ForRead) as ProfileViewStyle;

            }
        }
        #endregion

        #region //Surface

        /// <summary>
        /// Returns every surface the Civil document lists, of any surface type, opened for read.
        /// </summary>
        public static List<Surface> GetSurfaces()
        {
            CivilDocument doc = CivilApplication.ActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            List<Surface> surfaces = new List<Surface>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectIdCollection surfaceIDS = doc.GetSurfaceIds();
                foreach (ObjectId id in surfaceIDS)
                {
                    Surface surf = id.GetObject(OpenMode.ForRead) as Surface;
                    surfaces.Add(surf);
                }
            }
            return surfaces;
        }
        /// <summary>
        /// Scans the surface ids in order and returns the first surface whose name equals
        /// surfaceName exactly. A null id in the list ends the search at once with a console note
        /// and null, even if a later id would match. No match at all also gives null.
        /// </summary>
        public static Surface GetSurfaceByName(string surfaceName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                CivilDocument acCivilDoc = CivilDocument.GetCivilDocument(doc.Database);

                foreach (ObjectId acSurfId in acCivilDoc.GetSurfaceIds())
                {
                    if (acSurfId != ObjectId.Null)
                    {
                        Surface acSurf = acTrans.GetObject(acSurfId, OpenMode.ForRead) as Surface;

                        if (acSurf != null 
                            && acSurf.Name == surfaceName)
                        {
                                return acSurf;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Surface not found.");
                        return null;
                    }
                }

                
            }
            return null;
        }

        /// <summary>
        /// Returns the names of all surface styles, in collection order.
        /// </summary>
        public static List<string> GetSurfaceStyles()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument doc = CivilApplication.ActiveDocument;
            List<string> styles = new List<string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                SurfaceStyleCollection surfaceStyleCol = doc.Styles.SurfaceStyles;
                foreach (ObjectId oid in surfaceStyleCol)
                {
                    SurfaceStyle acStyle = oid.GetObject(OpenMode.ForRead) as SurfaceStyle;
                    styles.Add(acStyle.Name);
                }
                tr.Commit();
            }
            return styles;
        }
        #endregion

        /// <summary>
        /// Looks a table style up by name in the drawing's table style dictionary and returns null
        /// when the name is absent.
        /// </summary>
        public static TableStyle GetTableStyle(string stylename)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary tablestyledictionary = (DBDictionary)db.TableStyleDictionaryId.GetObject(OpenMode.ForRead);
                if (tablestyledictionary.Contains(stylename))
                    return tablestyledictionary.GetAt(stylename).GetObject(OpenMode.ForRead) as TableStyle;
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns every text style record, in table order.
        /// </summary>
        public static List<TextStyleTableRecord> GetTextStyles()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<TextStyleTableRecord> textStyleRecord = new List<TextStyleTableRecord>();
            Transaction tr = db.TransactionManager.StartTransaction();
            using (tr)
            {
                // The table object is disposed when this inner using ends, before the transaction
                // itself.
                using (TextStyleTable tstbl = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead))
                {
                    foreach (ObjectId id in tstbl)
                    {
                        TextStyleTableRecord tsr = (TextStyleTableRecord)tr.GetObject(id, OpenMode.ForRead);
                        textStyleRecord.Add(tsr);
                    }
                }

            }
            return textStyleRecord;
        }

        /// <summary>
        /// Reads an integer stored in an Xrecord under a fixed key of the named objects dictionary.
        /// Returns 0 when the entry cannot be read.
        /// </summary>
        public static int GetTenderID()
        {
            int id = 0;
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var db = doc.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // The dictionary is only read; whatever stores the id has to use the same key.
                    DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    ObjectId _id = nod.GetAt("CurrentTenderID");
                    Xrecord dataxrec = (Xrecord)tr.GetObject(_id, OpenMode.ForRead);
                    // Every value in the Xrecord is parsed in turn, and each TryParse overwrites
                    // id, with 0 on failure, so only the last value counts. Values 7 and 12 give
                    // 12, while 7 followed by text gives 0.
                    ResultBufferEnumerator rb = dataxrec.Data.GetEnumerator();

                    while (rb.MoveNext()) int.TryParse(rb.Current.Value.ToString(), out id);

                    tr.Commit();
                }

                return id;
            }
            catch
            {
                // Any exception in the lookup, for example when the entry is not an Xrecord,
                // returns id as it stands. That is 0 unless parsing already set it.
                return id;
            }
        }

        #region // File System - VCM Files
        /// <summary>
        /// Returns the text after the last '=' on the first line of file fn that begins with
        /// appname, or an empty string when no line does. For the line "Tool=alpha=beta" and
        /// appname "Tool", the result is "beta". A matching line without '=' is returned whole,
        /// since LastIndexOf gives -1 and Substring starts at 0.
        /// </summary>
        public static string GetVCMPath(string fn, string appname)
        {
            // The match is by prefix, so appname "Tool" also matches a line starting "Toolbox". A
            // missing file makes ReadLines throw.
            var query = from line in System.IO.File.ReadLines(fn)
                        where line.StartsWith(appname)
                        select line;

            string result = query.DefaultIfEmpty("").FirstOrDefault();

            // A matching line that is only whitespace also yields the empty string.
            if (!string.IsNullOrWhiteSpace(result)) return result.Substring(result.LastIndexOf("=")+1);
            return "";
        }
        #endregion
        //bring dwg into current drawing
        public static void ImportDWG(string fileName, string blockName)
        {
            // Loads the model space of fileName into the active drawing as a block definition
            // named blockName. If a block of that name already exists, the method returns at once,
            // so the existing definition is kept and the file is not read again.
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database; //get the current active database
            var ed = doc.Editor;
            // The lock lets the block table be changed when this is called outside a command.
            // AddDWGBlock calls this before taking its own lock.
            using (doc.LockDocument()) //lock the document to be manipulated
            {
                using (var tr = db.TransactionManager.StartTransaction()) //start changing the document 
                {
                    //First check if the block exsist.
                    BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    //if block exsist get out of here.
                    if (table.Has(blockName)) return;
                    // A side database, built without default contents and with no document, holds
                    // the file while it is copied, and is disposed after the insert.
                    using (Database blockdatabase = new Database(false, true))
                    {
                        try
                        {
                            // The file is opened for shared read, with code page conversion
                            // allowed and an empty password.
                            blockdatabase.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, "");
                            // Insert copies the source model space into a new block table record
                            // named blockName. false lets the source objects be taken over rather
                            // than cloned, since the side database is discarded afterwards.
                            db.Insert(blockName, blockdatabase, false);
                            ed.WriteMessage("\nSUCCESS: " + blockName);
                        }
                        catch
                        {
                            // A read or insert failure goes to the debug output and is rethrown.
                            // The transaction is then disposed without commit, and the caller,
                            // such as AddDWGBlock, receives the exception.
                            System.Diagnostics.Debug.WriteLine("ERROR - MISSING FILENAME SELECTED IN FENNETIA APP");
                            throw;
                        }
                    }
                    // Commit is reached only after a successful insert. The early return above
                    // leaves the transaction uncommitted with nothing changed.
                    tr.Commit();
                }
            }
        }
        #region // Miscellaneous Functions
        #region// Math
        //calculate a point 
        public static Point3d PolarPoint(Point3d basepoint, double angle, double distance)
        {
            // Moves basepoint by distance along angle, given in radians from the X axis, and keeps
            // its Z. Base (1,2,3) with angle π/2 and distance 5 gives about (1,7,3), since
            // cos(π/2) is not exactly zero in floating point.
            return new Point3d(basepoint.X + (distance * Math.Cos(angle)),
                               basepoint.Y + (distance * Math.Sin(angle)),
                               basepoint.Z);
        }
        #endregion

        #region // Math Extensions
        /// <summary>
        /// Measures distance in the XY plane only and ignores Z, so (0,0,0) and (3,4,10) are 5
        /// apart.
        /// </summary>
        public static double RtnDistance(Point3d point1, Point3d point2)
        {
            double XStart = point1.X;
            double YStart = point1.Y;
            double XEnd = point2.X;
            double YEnd = point2.Y;
            double Dx = XEnd - XStart;
            double Dy = YEnd - YStart;
            return Math.Sqrt((Dx * Dx) + (Dy * Dy));

        }
        /// <summary>
        /// Returns the direction from point1 to point2 in the XY plane, in radians counterclockwise
        /// from the X axis, from 0 up to but not including 2π.
        /// </summary>
        public static double RtnAngle(Point3d point1, Point3d point2)
        {
            double XStart = point1.X;
            double YStart = point1.Y;
            double XEnd = point2.X;
            double YEnd = point2.Y;
            double pi = Math.PI;//3.1415926535897931;
            double Dx = XEnd - XStart;
            double Dy = YEnd - YStart;

            // Coincident points and the four axis directions are handled first, which also keeps
            // Dx from being zero in the Atan division below. Coincident points give 0.
            if (XStart == XEnd && YStart == YEnd) { return 0 /* 0 */; }
            else if (XStart < XEnd && YStart == YEnd) { return 0.0 /* 0 */; }
            else if (XStart > XEnd && YStart == YEnd) { return pi; }
            else if (XStart == XEnd && YStart < YEnd) { return pi / 2.0; }
            else if (XStart == XEnd && YStart > YEnd) { return ((pi / 2.0) * 3.0); /* 270 */} else
            {
                Dy = Math.Abs(YEnd - YStart);
                Dx = Math.Abs(XEnd - XStart);

                // Atan of the absolute ratio gives a reference angle between 0 and π/2, which the
                // quadrant tests turn into a full-circle angle. From (0,0) to (-1,1): Dy=1, Dx=1,
                // Angle=π/4, and the second test returns π-π/4 = 3π/4.
                double Angle = Math.Atan(Dy / Dx);

                // In the fourth quadrant, going from (0,0) to (2,-2), the reference angle π/4
                // becomes 2π-π/4 = 7π/4. The final else catches inputs, such as NaN coordinates,
                // that fail every comparison.
                if (XStart < XEnd && YStart < YEnd) { return Angle; }
                else if (XStart > XEnd && YStart < YEnd) return pi - Angle;
                else if (XStart > XEnd && YStart > YEnd) return pi + Angle;
                else if (XStart < XEnd && YStart > YEnd) return 2.0 * pi - Angle;
                else return 0.0;
            }

        }
        #endregion

        #region // Creat AECC Points
        /// <summary>
        /// Creates a COGO point at (x,y,z) on layer, first creating the layer in db when needed,
        /// and returns the point. The layer is checked in db, while the point goes into the active
        /// Civil document's collection, so db is expected to be that document's database.
        /// </summary>
        public static CogoPoint SetAECCPt(ref Database db, double x, double y, double z, string desc, string layer, double r = 0)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                // A missing layer is added with default properties and, unlike in CreateLayer, is
                // not made current.
                if (!lt.Has(layer))
                {
                    LayerTableRecord newLayer = new LayerTableRecord();
                    newLayer.Name = layer;
                    lt.UpgradeOpen();
                    lt.Add(newLayer);
                    tr.AddNewlyCreatedDBObject(newLayer, true);
                }

                Point3d insPt = new Point3d(x, y, z);
                CivilDocument doc = CivilApplication.ActiveDocument;
                CogoPointCollection pointCollection = doc.CogoPoints;
                // The next free point number is used. The description given here stays on the
                // point when desc is null, empty or whitespace.
                ObjectId cogoId = pointCollection.Add(insPt, "Survey Point", true);
                CogoPoint pt = cogoId.GetObject(OpenMode.ForWrite) as CogoPoint;
                if (!String.IsNullOrWhiteSpace(desc)) pt.RawDescription = desc;
                pt.Layer = layer;
                pt.Elevation = z;
                // r is applied to both the marker rotation and the label rotation.
                pt.MarkerRotation = r;
                pt.LabelRotation = r;
                // Both the point style id and the label style id are set to ObjectId.Null,
                // replacing the values the new point received.
                pt.StyleId = ObjectId.Null;
                pt.LabelStyleId = ObjectId.Null;
                tr.Commit();

                // The returned point was opened in this transaction, which ends as the method
                // returns.
                return pt;
            }
        }
        #endregion

        #region // Check for Internet Connection
        /// <summary>
        /// Reports whether a fixed web address can be opened over HTTP. If the response stream
        /// opens, it is closed at once and the result is true; any exception, such as a name
        /// resolution failure or timeout, gives false. The call blocks until the request finishes.
        /// </summary>
        public static bool isNetworkAvailable()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://www.google.com"))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        #region // Fix issue with PtLabels & Style
        /// <summary>
        /// Copies the label style of one picked COGO point onto each point in a later selection.
        /// The point style itself is not copied.
        /// </summary>
        private static void MatchPtStyle()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The source prompt accepts exactly the CogoPoint class and rejects any other pick
                // with the message.
                PromptEntityOptions opt = new PromptEntityOptions("\nPick Source Object -> ");
                opt.SetRejectMessage("\nSelected object is not a Point.");
                opt.AddAllowedClass(typeof(CogoPoint), true);
                PromptEntityResult entRes = doc.Editor.GetEntity(opt);
                // The object is fetched only after the status is checked, so cancelling the pick
                // skips the rest.
                if (entRes.Status == PromptStatus.OK)
                {
                    CogoPoint cogoPt = tr.GetObject(entRes.ObjectId, OpenMode.ForWrite) as CogoPoint;
                    // The selected points are reopened in this transaction by their IDs.
                    CogoPoint[] selPts = GetDBObjects("Select Points", typeof(CogoPoint)).Select(a => tr.GetObject(a.ObjectId, OpenMode.ForRead) as CogoPoint).ToArray();
                    // GetDBObjects has already filtered by CogoPoint, so the null check only
                    // guards the as-cast.
                    foreach (CogoPoint pt in selPts)
                    {
                        if (pt != null)
                        {
                            // The points were reopened for read, so each is upgraded to write
                            // before its label style is set.
                            pt.UpgradeOpen();
                            pt.LabelStyleId = cogoPt.LabelStyleId;
                        }
                    }
                }
                // Commit runs even after a cancelled source pick, when nothing was changed.
                tr.Commit();
            }
        }

        #endregion
        #endregion
        #endregion
    }
}
