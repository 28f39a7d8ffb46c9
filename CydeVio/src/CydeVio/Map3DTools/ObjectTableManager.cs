/*
 * Manages object data tables in the active Map project and reads asset values from drawing
 * objects. CreateObjectDataTable and AttachDataTableToEntities define a table and attach empty
 * records to objects. GetObjectsByLayerAndTypeAndName filters model space, and GetDataTableList
 * then gathers the tables and block attributes found on the matching objects. ReadDataTable,
 * ReadBlockAttr and GetTypeRelatedAttrList turn one object's record, attributes or geometry into
 * AssetAttribute rows. GetRecordValues and CreateUpdatedRecord convert a record to a name-keyed
 * dictionary and back, and both sides use field names as the keys.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map;
using Autodesk.Gis.Map.Constants;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Project;
using CydeVio.Model;
using CydeVio.Model.DTO;
using System;
using System.Collections.Generic;
using MessageBox = System.Windows.Forms.MessageBox;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Colors;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Table = Autodesk.Gis.Map.ObjectData.Table;
using DataType = Autodesk.Gis.Map.Constants.DataType;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;

namespace CydeVio.Map3DTools
{
    public class ObjectTableManager
    {
        /// <summary>
        /// Looked up again on each use, so they follow the active drawing and loading the class
        /// needs none.
        /// </summary>
        private static Document doc => Application.DocumentManager.MdiActiveDocument;
        private static Database db => doc.Database;
        private Editor ed = doc.Editor;
        /// <summary>
        /// If the table already exists, fields are merged into it. Each requested field whose name
        /// is not already defined is appended at the current field count. Fields that already exist
        /// keep their description and type, even when the DTO lists a different type. If the table
        /// does not exist, it is created with the fields in list order. Name matching is exact and
        /// case-sensitive.
        /// </summary>
        public static void CreateObjectDataTable(string tableName, List<ObjDataTableFieldDTO> fieldDefinitions)
        {
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    ProjectModel project = HostMapApplicationServices.Application.ActiveProject;
                    Tables odTables = project.ODTables;
                    if (odTables.IsTableDefined(tableName))
                    {
                        Table odTable = odTables[tableName];
                        FieldDefinitions existingFields = odTable.FieldDefinitions;
                        foreach (ObjDataTableFieldDTO field in fieldDefinitions)
                        {
                            bool fieldExists = false;
                            // This is a linear scan of the existing definitions. For example, with
                            // existing fields ID and Name and requested Name and Size, only Size
                            // is added, at position 2.
                            for (int i = 0; i < existingFields.Count; i++)
                            {
                                FieldDefinition existingField = existingFields[i];
                                if (existingField.Name == field.Name)
                                {
                                    fieldExists = true;
                                    break;
                                }
                            }
                            if (!fieldExists)
                            {
                                FieldDefinition newField = existingFields.Add(field.Name, field.Description, field.Type, existingFields.Count);//Add new field
                                odTable.AddColumn(newField, odTable.FieldDefinitions.Count);
                            }
                        }
                        transaction.Commit();
                        return; // End the method if the table already exists
                    }

                    FieldDefinitions fieldDefs = project.MapUtility.NewODFieldDefinitions();
                    // Field positions follow the order of the DTO list, starting at 0, so the
                    // first DTO becomes column 0 of every record.
                    int order = 0;
                    foreach (ObjDataTableFieldDTO field in fieldDefinitions)
                    {
                        FieldDefinition odField = fieldDefs.Add(field.Name, field.Description, field.Type, order);
                        order++;
                    }

                    // The table is registered with this fixed description for every table created
                    // here, whatever its purpose.
                    odTables.Add(tableName, fieldDefs, "Pipe/Structure Object Data Table", true);
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }


        /// <summary>
        /// Each id gets a new record that holds the table's default values. Records are added, not
        /// replaced, so calling this twice for the same object attaches a second record of that
        /// table. If the table is not defined, the method shows a message and returns before
        /// committing, and nothing is attached.
        /// </summary>
        public static void AttachDataTableToEntities(List<ObjectId> entityIds, string tableName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Access the current project model
                    ProjectModel project = HostMapApplicationServices.Application.ActiveProject;
                    Tables odTables = project.ODTables;

                    // Ensure table exists
                    if (!odTables.IsTableDefined(tableName))
                    {
                        // This message also reports an empty or mistyped name passed in by the
                        // caller.
                        MessageBox.Show($"Table {tableName} does not exist.");
                        return;
                    }

                    // Attach the OD Table to each entity
                    Table odTable = odTables[tableName];

                    foreach (ObjectId entityId in entityIds)
                    {
                        // InitRecord sizes the new record and fills it with defaults from the
                        // table's field definitions, so AddRecord stores a record that fits the
                        // table's layout.
                        Record odRecord = Record.Create();
                        odTable.InitRecord(odRecord);
                        odTable.AddRecord(odRecord, entityId);
                    }

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure from the Map API is shown to the user. The transaction is then
                    // disposed without a commit.
                    MessageBox.Show($"Error: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns the names of the project's object data tables in the order that GetTableNames
        /// returns them. The list is empty when no tables are defined.
        /// </summary>
        public static List<string> GetAllODTList()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<string> odList = new List<string>();
            ProjectModel project = HostMapApplicationServices.Application.ActiveProject;
            Tables odTables = project.ODTables;
            // GetTableNames is called again on every pass, both for the bound and for the element.
            // Each call returns the same names in the same order, so the copy stays in order.
            for (int i = 0; i < odTables.GetTableNames().Count; i++)
            {
                odList.Add(odTables.GetTableNames()[i]);
            }
            return odList;
        }
        /// <summary>
        /// Only the name of table is used; the field definitions are looked up again through the
        /// project's tables. Values come only from the first record of that table attached to the
        /// entity, so further records of the same table are ignored. Each row uses the field's
        /// Description as its key, not its Name. Every value is read as text through StrValue.
        /// </summary>
        public static List<AssetAttribute> ReadDataTable(Entity entity, Table table)
        {
            ProjectModel project = HostMapApplicationServices.Application.ActiveProject;
            Tables odTables = project.ODTables;

            List<AssetAttribute> attrList = new List<AssetAttribute>();
            using (Records odRecords = odTables.GetObjectRecords(0, entity.ObjectId, Autodesk.Gis.Map.Constants.OpenMode.OpenForRead, true))
            {
                // An object with no object data records gives an empty list.
                if (odRecords.Count != 0)
                {
                    foreach (Record odRecord in odRecords)
                    {
                        if (odRecord.TableName == table.Name)
                        {
                            Table odTable = odTables[odRecord.TableName];
                            for (int j = 0; j < odRecord.Count; j++)
                            {
                                // Record positions map one-to-one onto field definition positions,
                                // so field j describes value j.
                                FieldDefinition def = odTable.FieldDefinitions[j];
                                string key = def.Description;
                                string value = odRecord[j].StrValue;
                                DataType type = def.Type;
                                attrList.Add(new AssetAttribute(key, value, type.ToString(),""));
                            }
                            break;
                        }
                    }
                }
            }
            return attrList;
        }
        /// <summary>
        /// Returns one row for each pair of an attribute on this block reference and an entry in
        /// attrList that has the same tag. If attrList holds two references with tag ID, taken from
        /// two different block instances, each ID attribute here produces two identical rows. Tags
        /// are compared exactly and with case sensitivity. Anything that is not a block reference
        /// gives an empty list.
        /// </summary>
        public static List<AssetAttribute> ReadBlockAttr(Entity entity, List<AttributeReference> attrList)
        {
            List<AssetAttribute> matchingAttrList = new List<AssetAttribute>();
            using (Transaction transaction = entity.Database.TransactionManager.StartTransaction())
            {
                var blockRef = entity as BlockReference;
                if (blockRef != null)
                {
                    foreach (ObjectId attrId in blockRef.AttributeCollection)
                    {
                        AttributeReference attrRef = transaction.GetObject(attrId, OpenMode.ForRead) as AttributeReference;
                        if (attrRef != null)
                        {
                            // Only the Tag of the attrList entries is read. Their values come from
                            // this entity's own attribute, so the entries can come from any block
                            // instance.
                            var matchingAttributesInAttrList = attrList.Where(attr => ((AttributeReference)transaction.GetObject(attr.ObjectId, OpenMode.ForRead)).Tag == attrRef.Tag).ToList();
                            foreach (var attr in matchingAttributesInAttrList)
                            {
                                string value = attrRef.TextString;
                                matchingAttrList.Add(new AssetAttribute(attrRef.Tag, value, "string",""));
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            return matchingAttrList;
        }
        /// <summary>
        /// Converts a record to a dictionary keyed by field Name, with each value as text. If two
        /// fields share a name, the later one wins because the indexer overwrites. The keys match
        /// the lookup in CreateUpdatedRecord, so a dictionary can be edited and then passed back to
        /// rebuild a record.
        /// </summary>
        public static Dictionary<string, string> GetRecordValues(Record record, FieldDefinitions fieldDefs)
        {
            Dictionary<string, string> odValueDict = new Dictionary<string, string>();
            for (int i = 0; i < record.Count; i++)
            {
                // This assumes fieldDefs belongs to the record's table, so that position i here is
                // position i of the record.
                string key = fieldDefs[i].Name;
                string value = record[i].StrValue;
                odValueDict[key] = value;
            }
            return odValueDict;
        }
        /// <summary>
        /// Builds a new, detached record of the table's layout. Fields missing from the dictionary
        /// keep their defaults from InitRecord. Each entry is placed by looking up its field name's
        /// column and assigning the value there, converted to the field's type when it reads as one. The caller must still store the record
        /// against an object.
        /// </summary>
        public static Record CreateUpdatedRecord(Table table, Dictionary<string, string> odValueDict)
        {
            Record updatedRecord = Record.Create();
            table.InitRecord(updatedRecord);
            foreach (var pair in odValueDict)
            {
                // Keys must be field Names, not Descriptions. Rows from ReadDataTable are keyed by
                // Description, so they cannot be used here directly.
                int columnIndex = table.FieldDefinitions.GetColumnIndex(pair.Key);
                DataType fieldType = table.FieldDefinitions[columnIndex].Type;
                if (fieldType == DataType.Integer && int.TryParse(pair.Value, out int intValue))
                    updatedRecord[columnIndex].Assign(intValue);
                else if (fieldType == DataType.Real && double.TryParse(pair.Value, out double realValue))
                    updatedRecord[columnIndex].Assign(realValue);
                else
                    updatedRecord[columnIndex].Assign(pair.Value);
            }
            return updatedRecord;
        }
        /// <summary>
        /// Runs the layer, type and block-name filter, then collects two things over every match:
        /// each distinct object data table attached to any of them, and each distinct attribute
        /// reference. Item1 is the table list, unique by name. Item2 holds the attribute
        /// references, unique by ObjectId. An empty blockName means no block filter.
        /// </summary>
        public static ValueTuple<List<Table>, List<AttributeReference>> GetDataTableList(string layerName, Type type, string blockName="")
        {
            ProjectModel project = HostMapApplicationServices.Application.ActiveProject;
            Tables odTables = project.ODTables;

            List<Entity> entityList = GetObjectsByLayerAndTypeAndName(type, layerName, blockName);
            List<Table> tableList = new List<Table>();
            List<AttributeReference> attRefList = new List<AttributeReference>();

            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (Entity entity in entityList)
                {
                    BlockReference blockRef = transaction.GetObject(entity.ObjectId, OpenMode.ForRead) as BlockReference;

                    if (blockRef != null)
                    {
                        if (blockRef.AttributeCollection.Count > 0)
                        {
                            foreach (ObjectId attrId in blockRef.AttributeCollection)
                            {
                                AttributeReference attrRef = transaction.GetObject(attrId, OpenMode.ForRead) as AttributeReference;
                                if (attrRef != null)
                                {
                                    // Deduplication is by ObjectId, so every block instance adds
                                    // its own references. Two instances with the same tags give
                                    // two entries per tag, which later doubles the rows produced
                                    // by ReadBlockAttr.
                                    bool Found = attRefList.Any(attr => attr.ObjectId == attrRef.ObjectId);
                                    if (!Found)
                                    {
                                        attRefList.Add(attrRef);
                                    }
                                }
                            }
                        }
                    }

                    using (Records odRecords = odTables.GetObjectRecords(0, entity.ObjectId, Autodesk.Gis.Map.Constants.OpenMode.OpenForRead, true))
                    {
                        if (odRecords.Count != 0)
                        {
                            foreach (Record odRecord in odRecords)
                            {
                                // A table is kept once, in the order it is first found, even if
                                // many objects or several records on one object use it.
                                if (!tableList.Any(table => table.Name == odRecord.TableName))
                                {
                                    tableList.Add(odTables[odRecord.TableName]);
                                }
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            return (tableList, attRefList);
        }
        /// <summary>
        /// Scans model space only. An object qualifies when its runtime type equals objectType
        /// exactly, so derived types do not count, and its layer matches layerName exactly and
        /// case-sensitively. When blockName is given, only block references whose definition name
        /// matches it, ignoring case, are kept. Other object types are then dropped, so asking for
        /// Line with a block name returns nothing.
        /// </summary>
        public static List<Entity> GetObjectsByLayerAndTypeAndName(Type objectType, string layerName, string blockName = null)
        {
            List<Entity> entities = new List<Entity>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId objectId in modelSpace)
                {
                    Entity entity = transaction.GetObject(objectId, OpenMode.ForRead) as Entity;
                    // Checking the type before the layer avoids no work; both tests run for every
                    // object in model space.
                    if (entity != null && entity.GetType() == objectType && entity.Layer == layerName)
                    {
                        var blockReference = entity as BlockReference;
                        if (blockReference != null && !string.IsNullOrEmpty(blockName))
                        {
                            // Check if the block name matches
                            var blockDef = transaction.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            if (string.Equals(blockDef.Name, blockName, StringComparison.OrdinalIgnoreCase))
                            {
                                entities.Add(entity);
                            }
                        }
                        else if (string.IsNullOrEmpty(blockName))
                        {
                            // Add the entity if it matches the layer and type, with no block name requirement
                            entities.Add(entity);
                        }
                    }
                }
                transaction.Commit();
            }

            return entities;
        }
        /// <summary>
        /// The branch is chosen by the caller's type string, not by the entity's runtime type. If
        /// the two disagree, the cast fails and the list stays empty. For example, type Polygon
        /// with an open polyline also returns nothing. Numbers are formatted with ToString in the
        /// current culture. Pipe, Structure, Alignment and CogoPoint open nested transactions on
        /// the active document's database, and their optional properties fall back to defaults when reading them
        /// throws.
        /// </summary>
        public static List<AssetAttribute> GetTypeRelatedAttrList(string type, Entity entity)
        {
            List<AssetAttribute> assetAttributes = new List<AssetAttribute>();
            using (Transaction transaction = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                switch (type)
                {
                    case "Polyline":
                        var polyLine = entity as Polyline;
                        if (polyLine != null)
                        {
                            assetAttributes.Add(new AssetAttribute("Length", polyLine.Length.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("Elevation", polyLine.Elevation.ToString(),"double",""));
                        }
                        break;
                    case "Polygon":
                        // Area and Elevation are reported only for closed polylines. An open one
                        // gives an empty list even though it is a Polyline.
                        var polygon = entity as Polyline;
                        if (polygon != null && polygon.Closed)
                        {
                            assetAttributes.Add(new AssetAttribute("Area", polygon.Area.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("Elevation", polygon.Elevation.ToString(),"double",""));
                        }
                        break;
                    case "BlockReference":
                        var blockRef = entity as BlockReference;
                        if (blockRef != null)
                        {
                            assetAttributes.Add(new AssetAttribute("BlockName", blockRef.Name,"string",""));
                            // The position is stored as the point's text form, not as separate
                            // coordinates, even though the row is typed as double.
                            assetAttributes.Add(new AssetAttribute("Position", blockRef.Position.ToString(),"double",""));
                        }
                        break;
                    case "Point":
                        var point = entity as DBPoint;
                        if (point != null)
                        {
                            assetAttributes.Add(new AssetAttribute("Name", point.BlockName,"string",""));
                            assetAttributes.Add(new AssetAttribute("Position", point.Position.ToString(),"double",""));
                        }
                        break;
                    case "Line":
                        var line = entity as Line;
                        if (line != null)
                        {
                            assetAttributes.Add(new AssetAttribute("Length", line.Length.ToString(),"double",""));
                        }
                        break;
                    case "Circle":
                        var circle = entity as Circle;
                        if (circle != null)
                        {
                            assetAttributes.Add(new AssetAttribute("Radius", circle.Radius.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("Area", circle.Area.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("Diameter", circle.Diameter.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("X", circle.Center.X.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("Y", circle.Center.Y.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("Z", circle.Center.Z.ToString(),"double",""));
                        }
                        break;
                    case "Arc":
                        var arc = entity as Arc;
                        if (arc != null)
                        {
                            assetAttributes.Add(new AssetAttribute("Radius", arc.Radius.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("ArcLength", arc.Length.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("StartPoint", arc.StartPoint.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("EndPoint", arc.EndPoint.ToString(),"double",""));
                        }
                        break;
                    case "3D Polyline":
                        var polyline3d = entity as Polyline3d;
                        if (polyline3d != null)
                        {
                            assetAttributes.Add(new AssetAttribute("Length", polyline3d.Length.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("StartPoint", polyline3d.StartPoint.ToString(),"double",""));
                            assetAttributes.Add(new AssetAttribute("EndPoint", polyline3d.EndPoint.ToString(),"double",""));
                        }
                        break;
                    case "Pipe":
                        var pipe = entity as Pipe;
                        if (pipe != null)
                        {
                            // Each structure lookup has its own try, so a pipe whose start or end
                            // has no readable structure still produces a row, with an empty name.
                            using (Transaction tx = db.TransactionManager.StartTransaction())
                            {
                                try
                                {
                                    var startStructure = tx.GetObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                                    assetAttributes.Add(new AssetAttribute("From MH", startStructure.Name,"string",""));
                                }
                                catch
                                {
                                    assetAttributes.Add(new AssetAttribute("From MH", "","string",""));
                                }
                                try
                                {
                                    var endStructure = tx.GetObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                                    assetAttributes.Add(new AssetAttribute("To MH", endStructure.Name,"string",""));
                                }
                                catch
                                {
                                    assetAttributes.Add(new AssetAttribute("To MH", "","string",""));
                                }

                                double startInvert = 0.0;
                                double endInvert = 0.0;
                                // For downstream flow, the start and end values are swapped. Each
                                // invert is that end's Z minus half the inner diameter or width.
                                // For example, an EndPoint.Z of 10.5 and a width of 0.6 give a
                                // StartInvert of 10.5 − 0.3 = 10.2. In every other flow direction,
                                // each invert uses its own point's Z.
                                if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                                {
                                    startInvert = pipe.EndPoint.Z - pipe.InnerDiameterOrWidth * 0.5;
                                    endInvert = pipe.StartPoint.Z - pipe.InnerDiameterOrWidth * 0.5;
                                }
                                else
                                {
                                    startInvert = pipe.StartPoint.Z - pipe.InnerDiameterOrWidth * 0.5;
                                    endInvert = pipe.EndPoint.Z - pipe.InnerDiameterOrWidth * 0.5;
                                }

                                assetAttributes.Add(new AssetAttribute("PipeName", pipe.Name,"string",""));
                                assetAttributes.Add(new AssetAttribute("Slope", pipe.Slope.ToString(),"double",""));
                                assetAttributes.Add(new AssetAttribute("StartInvert", startInvert.ToString(),"double",""));
                                assetAttributes.Add(new AssetAttribute("EndInvert", endInvert.ToString(),"double",""));
                                // If reading the height throws, the Width row is still added with
                                // 0, so the row list keeps the same shape for every pipe.
                                try
                                {
                                    assetAttributes.Add(new AssetAttribute("Width", pipe.InnerHeight.ToString(),"double",""));
                                }
                                catch
                                {
                                    assetAttributes.Add(new AssetAttribute("Width", "0","double",""));
                                }
                                assetAttributes.Add(new AssetAttribute("Length", pipe.Length3D.ToString(),"double",""));
                                assetAttributes.Add(new AssetAttribute("Description", pipe.Description,"string",""));
                                assetAttributes.Add(new AssetAttribute("Material", pipe.Material,"string",""));
                                assetAttributes.Add(new AssetAttribute("PartSize", pipe.PartSizeName,"string",""));
                                assetAttributes.Add(new AssetAttribute("StreetName", pipe.RefAlignmentName,"string",""));
                            }

                        }
                        break;
                    case "Structure":
                        var structure = entity as Structure;
                        if (structure != null)
                        {
                            using (Transaction tx = db.TransactionManager.StartTransaction())
                            {
                                assetAttributes.Add(new AssetAttribute("Str Name", structure.Name,"string",""));
                                assetAttributes.Add(new AssetAttribute("RIM Elev", structure.RimElevation.ToString(),"double",""));
                                assetAttributes.Add(new AssetAttribute("Sump Elev", structure.SumpElevation.ToString(),"double",""));
                                assetAttributes.Add(new AssetAttribute("Diameter", structure.DiameterOrWidth.ToString(),"double",""));
                                assetAttributes.Add(new AssetAttribute("Description", structure.Description,"string",""));
                                assetAttributes.Add(new AssetAttribute("Material", structure.Material,"string",""));
                                // Station, offset and street name come from a reference alignment,
                                // and reading them can throw when there is none. The fallbacks,
                                // "-" and 0, keep one row per property.
                                try
                                {
                                    assetAttributes.Add(new AssetAttribute("Street Name", structure.RefAlignmentName,"string",""));
                                }
                                catch
                                {
                                    assetAttributes.Add(new AssetAttribute("Street Name", "-","string",""));
                                }
                                try
                                {
                                    assetAttributes.Add(new AssetAttribute("Station", structure.Station.ToString(),"double",""));
                                }
                                catch
                                {
                                    assetAttributes.Add(new AssetAttribute("Station", "0", "double",""));
                                }
                                try
                                {
                                    assetAttributes.Add(new AssetAttribute("Offset", structure.Offset.ToString(), "double", ""));
                                }
                                catch
                                {
                                    assetAttributes.Add(new AssetAttribute("Offset", "0","double",""));
                                }
                            }

                        }
                        break;
                    case "Alignment":
                        var alignment = entity as Autodesk.Civil.DatabaseServices.Alignment;
                        if (alignment != null)
                        {
                            using (Transaction tx = db.TransactionManager.StartTransaction())
                            {
                                assetAttributes.Add(new AssetAttribute("Street Name", alignment.Name,"string",""));
                                assetAttributes.Add(new AssetAttribute("Description", alignment.Description, "string", ""));
                                assetAttributes.Add(new AssetAttribute("Length", alignment.Length.ToString(), "double", ""));
                            }
                        }
                        break;
                    case "CogoPoint":
                        var cogoPoint = entity as Autodesk.Civil.DatabaseServices.CogoPoint;
                        if (cogoPoint != null)
                        {
                            using (Transaction tx = db.TransactionManager.StartTransaction())
                            {
                                // The object id's text form is wrapped in parentheses. Trimming
                                // them leaves just the number, so "(1234)" becomes "1234".
                                assetAttributes.Add(new AssetAttribute("ObjectID", cogoPoint.ObjectId.ToString().Trim(new char[] { '(', ')' }), "double",""));
                                assetAttributes.Add(new AssetAttribute("PointName", cogoPoint.PointName,"string",""));
                                assetAttributes.Add(new AssetAttribute("Description", cogoPoint.FullDescription, "string", ""));
                                assetAttributes.Add(new AssetAttribute("Number", cogoPoint.PointNumber.ToString(), "double", ""));
                            }
                        }
                        break;
                    default:
                        // Unknown type strings show a message and return an empty list. The outer
                        // transaction is still committed.
                        MessageBox.Show("Selected object type is not supported.");
                        break;
                }
                transaction.Commit();
            }

            return assetAttributes;
        }
        /// <summary>
        /// Returns each distinct object data table, by name, that has at least one record attached
        /// to this entity, in the order first found. The result is empty when the entity has no
        /// records. The same logic is applied across many entities in GetDataTableList.
        /// </summary>
        public static List<Table> GetODTListForOneEntity(Entity entity)
        {
            List<Table> tableList = new List<Table>();
            ObjectId entityId = entity.ObjectId;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                ProjectModel project = HostMapApplicationServices.Application.ActiveProject;
                Tables odTables = project.ODTables;

                using (Records odRecords = odTables.GetObjectRecords(0, entity.ObjectId, Autodesk.Gis.Map.Constants.OpenMode.OpenForRead, true))
                {
                    if (odRecords.Count != 0)
                    {
                        foreach (Record odRecord in odRecords)
                        {
                            if (!tableList.Any(table => table.Name == odRecord.TableName))
                            {
                                tableList.Add(odTables[odRecord.TableName]);
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            return tableList;
        }
    }
}
