/*
 * Turns drawing entities into NetTopologySuite features and writes them to a shapefile.
 * ExportToShapeFile converts each entity's geometry and gathers its attributes through
 * GetAllAttributes, which reads the requested keys from object data tables and then from block
 * attributes. AssignGenericObjAttribute then drops duplicate keys, and WriteShapefile strips
 * ObjectId values, splits geometry collections into their parts and writes the header and the
 * records. The active document and its database are looked up each time they are used, so every
 * export works on the drawing that is active at that moment.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using CydeVio.Services;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using CydeVio.Model;
using Autodesk.AutoCAD.Geometry;

namespace CydeVio.Map3DTools
{
    public class ShapeFileManager
    {
        /// <summary>
        /// Looked up again on each use, so the currently active drawing is used.
        /// </summary>
        static Autodesk.AutoCAD.ApplicationServices.Document doc => Application.DocumentManager.MdiActiveDocument;
        static Database db => doc.Database;

        // Editor instance for operations within the AutoCAD environment
        Editor ed = doc.Editor;

        // Helper for creating polylines for pipes
        CreatePolylineForPipes createPoly = new CreatePolylineForPipes();

        public ShapeFileManager()
        {
        }

        // Write a shapefile using a list of features
        private static void WriteShapefile(string path, List<IFeature> features)
        {
            // An empty input is refused before any file is created.
            if (features == null || features.Count == 0)
                throw new ArgumentException("Features list is empty or null.");

            // Process features to remove invalid attributes
            var validFeatures = features
                .SelectMany(feature =>
                {
                    // Create a cleaned AttributesTable excluding ObjectId
                    AttributesTable cleanedAttributes = new AttributesTable();
                    // Every attribute is copied except values of ObjectId type. One cleaned table
                    // is built per input feature and shared by all the parts split from it.
                    foreach (var attrName in feature.Attributes.GetNames())
                    {
                        var attrValue = feature.Attributes[attrName];
                        if (!(attrValue is Autodesk.AutoCAD.DatabaseServices.ObjectId))
                        {
                            cleanedAttributes.Add(attrName, attrValue);
                        }
                    }

                    // Handle GeometryCollections by splitting them into individual geometries
                    var geometries = feature.Geometry is GeometryCollection geometryCollection
                        ? geometryCollection.Geometries
                        : new Geometry[] { feature.Geometry };

                    // In NetTopologySuite, multi-geometries also derive from GeometryCollection,
                    // so a MultiLineString with three lines becomes three features that carry the
                    // same attributes. Other geometries yield one feature each, and nested
                    // collections are split only one level deep.
                    return geometries.Select(geometry =>
                        new Feature(geometry, cleanedAttributes));
                });

            var validFeaturesList = validFeatures.ToList();
            // The list can still be empty, for example when every input is an empty
            // GeometryCollection.
            if (validFeaturesList.Count == 0)
                throw new ArgumentException("No valid features to write.");

            // Create a shapefile writer and write the features
            var shapefileWriter = new ShapefileDataWriter(path);

            try
            {
                // The dBase columns for all records come from the first feature's attribute names
                // and value types, and the count sets the record total. Every feature therefore
                // needs the same keys.
                shapefileWriter.Header = ShapefileDataWriter.GetHeader(validFeaturesList[0], validFeaturesList.Count);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while creating the shapefile header. Please check feature geometries and attributes.", ex);
            }

            try
            {
                shapefileWriter.Write(validFeaturesList);
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is carried into the new one.
                throw new Exception("An error occurred while writing the shapefile: " + ex.Message);
            }
        }

        // Export entities to a shapefile
        public void ExportToShapeFile(List<Entity> entityList, string type, string blockName, string path,
            double xOffset = 0, double yOffset = 0, double scaleFactor = 1, double interval = 0.5, List<string> totalAttrList = null, string assetType = "")
        {
            var featureList = new List<IFeature>();

            // The transaction is committed only after the file is written. An exception thrown
            // from WriteShapefile leaves the using block, and the transaction is then disposed
            // without a commit.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (var acEnt in entityList)
                {
                    // Only AutoCAD runtime exceptions are caught here. Such an entity is skipped
                    // after a message box and the loop goes on, while any other exception ends the
                    // whole export.
                    try
                    {
                        // Null entries are skipped without any message.
                        if (acEnt != null)
                        {
                            // Convert AutoCAD entity to Geometry
                            Geometry geometry = ConvertEntityToGeometryManager.ConvertEntityToGeometry(acEnt, xOffset, yOffset, scaleFactor, interval, assetType);

                            // Get all attributes for the entity
                            List<AssetAttribute> attributeList = GetAllAttributes(acEnt, type, totalAttrList, blockName);
                            var filteredAttributes = AssignGenericObjAttribute(attributeList);
                            var feature = new Feature(geometry, filteredAttributes);

                            featureList.Add(feature);
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show("exporting error => " + ex.Message);
                    }
                }
               
                try
                {
                    WriteShapefile(path, featureList);
                }
                catch (Exception ex)
                {
                    throw new Exception("An error occurred while exporting the shapefile.", ex);
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// The first occurrence of a key wins. Keys [Diameter, Material, Diameter] give a table
        /// with the first Diameter value and Material, and the later duplicate is only logged to
        /// the console.
        /// </summary>
        private static AttributesTable AssignGenericObjAttribute(List<AssetAttribute> attributeList)
        {
            // Assign attributes to the new feature
            AttributesTable attributesTable = new AttributesTable();
            // Apply each attribute without duplicates
            var uniqueKeys = new HashSet<string>(); // To track unique keys
            foreach (AssetAttribute autoAttr in attributeList)
            {
                if (uniqueKeys.Add(autoAttr.Key)) // `Add` returns false if the key already exists
                {
                    attributesTable.Add(autoAttr.Key, autoAttr.Value);
                }
                else
                {
                    System.Console.WriteLine($"Duplicate attribute found: {autoAttr.Key}");
                }
            }
            return attributesTable;
        }
        /// <summary>
        /// Starts from the type-related attributes and adds every requested key that is missing,
        /// searching the layer's data tables in order, then the block attributes, and otherwise
        /// adding an "N/A" placeholder. The list returned by GetTypeRelatedAttrList is extended in
        /// place and returned itself.
        /// </summary>
        public static List<AssetAttribute> GetAllAttributes(Entity entity, string type, List<string> attrList, string blockName)
        {
            // 1. Fetch type-related attributes
            var rawAttributes = ObjectTableManager.GetTypeRelatedAttrList(type, entity);
            // 2. Without requested attributes there is nothing more to look up
            if (attrList == null || attrList.Count == 0)
                return rawAttributes;
            // 3. Create a HashSet to track unique keys
            var existingKeys = new HashSet<string>(rawAttributes.Select(a => a.Key));
            // 4. Check if all attributes are already processed
            if (attrList.All(existingKeys.Contains))
            {
                // If every requested key is already present then skip processing
                return rawAttributes;
            }
            // 5. Convert type to AutoCADType for further lookup
            var autoType = Common.Functions.GetAutoCADTypeFromString(type);
            // 6. Fetch data tables and block attributes only once (outside loop)
            var (tables, blockAttr) = ObjectTableManager.GetDataTableList(entity.Layer, autoType, blockName);
            // 7. Iterate through the required attributes from `attrList`
            foreach (var attrKey in attrList)
            {
                // Skip already processed keys
                if (existingKeys.Contains(attrKey)) continue;
                // Each missing key is resolved by the first source that holds it.
                AssetAttribute foundAttribute = null;
                // 8. First, search in the data tables
                foreach (var table in tables)
                {
                    // The table is read again for every missing key, not once per entity.
                    var dataTableAttributes = ObjectTableManager.ReadDataTable(entity, table);
                    foundAttribute = dataTableAttributes.FirstOrDefault(attr => attr.Key == attrKey);
                    // Stop searching after finding the attribute
                    if (foundAttribute != null)
                    {
                        rawAttributes.Add(foundAttribute);
                        existingKeys.Add(attrKey);
                        // Stopping at the first match gives earlier tables precedence over later
                        // ones.
                        break;
                    }
                }
                // 9. If not found in "Tables", search in "Blocks"
                if (foundAttribute == null)
                {
                    // Block attributes are consulted only when no data table had the key.
                    var blockTableAttributes = ObjectTableManager.ReadBlockAttr(entity, blockAttr);
                    foundAttribute = blockTableAttributes.FirstOrDefault(attr => attr.Key == attrKey);
                    if (foundAttribute != null)
                    {
                        rawAttributes.Add(foundAttribute);
                        existingKeys.Add(attrKey);
                    }
                }
                // 10. If still not found, mark as "N/A"
                if (foundAttribute == null)
                {
                    // The placeholder keeps every requested column present, so features line up
                    // with a header built from the first feature.
                    var naAttribute = new AssetAttribute(attrKey, "N/A", "string","");
                    rawAttributes.Add(naAttribute);
                    // Recording the key also stops a repeated entry in attrList, such as [A, A],
                    // from adding A twice.
                    existingKeys.Add(attrKey);
                }
            }

            // Type-related attributes keep their original order, and any added keys follow them in
            // the order of attrList.
            return rawAttributes;
        }

        
    }

}
