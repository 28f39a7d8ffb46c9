/*
 * Runs a Windows Forms dialog that lets the user choose, by picking in the drawing or from lists,
 * a layer of polylines, a block layer and block name, and an object data table attached to the
 * polygons, then copies block attribute values into each enclosing polygon's record. The two pick
 * handlers fill the layer combo boxes' Text and the shared blockName field. Only the polygon pick
 * loads OdtListCB, so a table can be chosen only after a polygon has been picked. ProcessBtn_Click
 * validates the layer names, gathers polylines and named blocks by layer, then tests every
 * polygon–block pair inside one transaction. For each block whose insertion point falls inside a
 * polygon, matching tags overwrite the record's field values, and the record is removed and
 * re-added.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Gis.Map.ObjectData;
using CydeVio.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using Table = Autodesk.Gis.Map.ObjectData.Table;

namespace CydeVio.Map3DTools
{
    public partial class EnclosedBlock : System.Windows.Forms.Form
    {
        // Current active document in AutoCAD
        private readonly Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        // Editor for interacting with AutoCAD drawing
        private readonly Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        // Variable to store the name of the selected block
        string blockName = string.Empty;

        // Counter for processing blocks
        int count = 0;

        public EnclosedBlock()
        {
            InitializeComponent();
            // The window can be neither minimized nor maximized, so it behaves as a fixed dialog.
            MinimizeBox = false;
            MaximizeBox = false;
        }

        // Event handler for form load event
        private void EnclosedBlock_Load(object sender, EventArgs e)
        {
            // Retrieve the list of layers from the active document
            var layerList = Functions.GetLayerList();

            // Populate polygon layer ComboBox
            PolygonLayerCB.DataSource = layerList.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            // Names containing a pipe, the separator AutoCAD uses for layers that come from
            // external references, are left out, and the rest are sorted by name. DisplayMember
            // shows each item's Name property.
            PolygonLayerCB.DisplayMember = "Name";

            // Populate block layer ComboBox
            BlockLayerCB.DataSource = layerList.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            // A separate list is built for each box so the two combo boxes don't share one binding
            // and keep their selections apart.
            BlockLayerCB.DisplayMember = "Name";
        }

        // Event handler for PickPolygonBtn click
        private void PickPolygonBtn_Click(object sender, EventArgs e)
        {
            // Prompt user to select a polygon
            var opts = new PromptEntityOptions("\nSelect Polygon: ");
            opts.SetRejectMessage("\nOnly Polygon is allowed.");
            // With exactMatch true, only Polyline entities are accepted, and any other pick shows
            // the reject message and prompts again.
            opts.AddAllowedClass(typeof(Polyline), true);
            var entRes = acEd.GetEntity(opts);

            // If the user cancels or escapes at the prompt, the form is left unchanged.
            if (entRes.Status != PromptStatus.OK)
                return;

            // Get the selected polyline
            var polyline = entRes.ObjectId;

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var pline = tr.GetObject(polyline, OpenMode.ForRead) as Polyline;

                // Ensure polyline is closed
                if (!pline.Closed)
                {
                    MessageBox.Show("\nThe selected polyline is not closed. Please select a closed polyline.");

                    // Returning inside the using block disposes the transaction without a commit.
                    // The transaction was only used for reading.
                    return;
                }

                // Update UI and retrieve data tables
                PolygonLayerCB.SelectedItem = pline.Layer;
                // ValidateInputs and ProcessBtn_Click read the layer from Text, so setting Text is
                // what carries the pick forward.
                PolygonLayerCB.Text = pline.Layer;

                Type type = Functions.GetAutoCADTypeFromString("Polygon");

                (List<Table> odtList, List<AttributeReference> blockRefList) = ObjectTableManager.GetDataTableList(pline.Layer, type, "");

                // MapObjectDataToBlock reads the chosen table back by name from OdtListCB.Text for
                // every polygon.
                OdtListCB.DataSource = odtList;
                OdtListCB.DisplayMember = "Name";

                tr.Commit();
            }
        }

        // Event handler for PickBlockBtn click
        private void PickBLockBtn_Click(object sender, EventArgs e)
        {
            // Prompt user to select a block
            PromptEntityOptions opts = new PromptEntityOptions("\nSelect Block: ");
            opts.SetRejectMessage("\nOnly Block is allowed.");
            // With exactMatch true, only BlockReference entities can be picked.
            opts.AddAllowedClass(typeof(BlockReference), true);
            PromptEntityResult entRes = acEd.GetEntity(opts);

            if (entRes.Status != PromptStatus.OK)
                return;

            // Get the selected block reference
            ObjectId blockRef = entRes.ObjectId;

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var blk = tr.GetObject(blockRef, OpenMode.ForRead) as BlockReference;

                // Update UI to show the selected block's layer
                BlockLayerCB.SelectedItem = blk.Layer;
                BlockLayerCB.Text = blk.Layer;
                // Stored for ProcessBtn_Click, which gathers only references with this name on the
                // block layer.
                blockName = blk.Name;

                tr.Commit();
            }
        }

        // Event handler for ProcessBtn click
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // Validate input values
            if (!ValidateInputs())
            {
                return;
            }

            // Gather polygons and blocks for processing
            List<Entity> polygons = ObjectTableManager.GetObjectsByLayerAndTypeAndName(typeof(Polyline), PolygonLayerCB.Text, null);
            // Polygons are fetched with a null name filter. Blocks are filtered by layer and by
            // the name from the last block pick.
            List<Entity> blocks = ObjectTableManager.GetObjectsByLayerAndTypeAndName(typeof(BlockReference), BlockLayerCB.Text, blockName);

            // Perform the processing of polygons and blocks
            bool progress = ProcessPolygonsAndBlocks(polygons, blocks);

            // On success the dialog closes. On failure it stays open with the current choices so
            // the user can try again.
            if (progress)
            {
                MessageBox.Show("The process is done!");
                Close();
            }
            else
            {
                MessageBox.Show("Something went wrong. Please try again.");
            }
        }

        // Validate user input values
        private bool ValidateInputs()
        {
            // Both boxes refuse an empty value and layer "0". The block check runs first, so each
            // click shows at most one message.
            if (string.IsNullOrEmpty(BlockLayerCB.Text) || BlockLayerCB.Text == "0")
            {
                System.Windows.Forms.MessageBox.Show("Please select a text layer name");
                return false;
            }
            if (string.IsNullOrEmpty(PolygonLayerCB.Text) || PolygonLayerCB.Text == "0")
            {
                System.Windows.Forms.MessageBox.Show("Please select a polygon layer name");
                return false;
            }
            return true;
        }

        // Process polygons and blocks to map data
        private bool ProcessPolygonsAndBlocks(List<Entity> polygons, List<Entity> blocks)
        {
            try
            {
                // A single transaction spans all polygons. It is committed only after every pair
                // has been handled, so an early return or an exception disposes it uncommitted.
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    foreach (var polyEntity in polygons)
                    {
                        Polyline polygon = tr.GetObject(polyEntity.ObjectId, OpenMode.ForWrite) as Polyline;
                        if (!polygon.Closed)
                            continue;

                        // Every block is tested against every polygon, so the work grows with
                        // polygons times blocks. A block inside two overlapping polygons updates
                        // both.
                        foreach (Entity entity in blocks)
                        {
                            var blockRef = entity as BlockReference;

                            // Containment is decided by the block's insertion point projected onto
                            // the XY plane, not by its extents.
                            if (blockRef != null && UpdateBlocksUsingOData.IsPointInPolygon(blockRef.Position.Convert2d(new Plane()), polygon) && blockRef.AttributeCollection.Count > 0)
                            {
                                MapObjectDataToBlock(polygon, blockRef);
                            }
                            else if (blockRef.AttributeCollection.Count == 0)
                            {
                                // Reached for any block without attributes, inside the polygon or
                                // not. It ends the whole run with false.
                                System.Windows.Forms.MessageBox.Show("The selected block does not contain any attributes. Please choose a different block.");
                                return false;
                            }
                        }
                    }

                    tr.Commit();
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception becomes false, which ProcessBtn_Click turns into the generic retry
                // message. The exception details are written to the command line first.
                acEd.WriteMessage($"\nEnclosed block processing failed: {ex}");
                return false;
            }
        }

        // Map object data from blocks to the surrounding polygon table
        private void MapObjectDataToBlock(Polyline polygon, BlockReference blockRef)
        {
            // Read once per call, and the same table name applies to every polygon.
            string selectedTableName = OdtListCB.Text;

            // Find the Object Data Table (ODT) by selected table name
            Table odt = ObjectTableManager.GetODTListForOneEntity(polygon)
                .FirstOrDefault(table => table.Name == selectedTableName);

            if (odt != null)
            {
                // The polygon's records in the chosen table are opened for write so that one of
                // them can be removed.
                using (Records records = odt.GetObjectTableRecords(0, polygon.ObjectId, Autodesk.Gis.Map.Constants.OpenMode.OpenForWrite, false))
                {
                FieldDefinitions fieldDefinitions = odt.FieldDefinitions;

                if (records.Count > 0)
                {
                    foreach (Record record in records)
                    {
                        // odDict maps field names to their current values as strings, and block
                        // attribute tags are matched against these keys.
                        Dictionary<string, string> odDict = ObjectTableManager.GetRecordValues(record, fieldDefinitions);
                        List<AttributeReference> attributesList = ComparePolygoneAndBlockAttribute(blockRef, polygon, odDict);

                        if (attributesList.Count > 0)
                        {
                            foreach (var attributeText in attributesList)
                            {
                                // Only tags that name an existing field and hold a different value
                                // are written. Example: record {OWNER:A, AREA:5} with attributes
                                // OWNER=B and NOTE=x becomes {OWNER:B, AREA:5}.
                                if (odDict.ContainsKey(attributeText.Tag) && attributeText.TextString != odDict[attributeText.Tag])
                                {
                                    odDict[attributeText.Tag] = attributeText.TextString;
                                }
                            }

                            // The record is replaced rather than edited. RemoveRecord deletes the
                            // record at the collection's current position, then a new record built
                            // from odDict is attached to the polygon.
                            records.RemoveRecord();
                            Record updatedRecord = ObjectTableManager.CreateUpdatedRecord(odt, odDict);
                            odt.AddRecord(updatedRecord, polygon);

                            updatedRecord.Dispose();
                            record.Dispose();

                            // Only the first record is rewritten for each polygon and block, and
                            // the collection is not iterated again after the removal.
                            break;
                        }
                    }
                }
                }
            }
        }

        // Collect the attributes of the block
        private List<AttributeReference> ComparePolygoneAndBlockAttribute(BlockReference blockRef, Polyline polygon, Dictionary<string, string> odDict)
        {
            List<AttributeReference> attributes = new List<AttributeReference>();

            // A nested transaction on the block's database opens each attribute. Ids that don't
            // cast to AttributeReference become null and are skipped.
            using (var tr = blockRef.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId attributeId in blockRef.AttributeCollection)
                {
                    AttributeReference attRef = tr.GetObject(attributeId, OpenMode.ForWrite) as AttributeReference;

                    if (attRef != null)
                    {
                        attributes.Add(attRef);
                    }
                }

                // The returned references are read by MapObjectDataToBlock after this commit,
                // while the outer transaction from ProcessPolygonsAndBlocks is still open.
                tr.Commit();
            }

            return attributes;
        }
    }
}
