/*
 * Lets the user define named assets, each tied to one object type, one layer and, for blocks, one
 * block name. It also collects the attribute names that the matching drawing objects carry: their
 * own properties, the checked object-data tables, and the checked block attributes. The asset list
 * lives in `assets`, and the same instances are mirrored in AssetLayerListCBL. Adding an asset
 * also rewrites the XML file shown in LocationLabel when one has been loaded. On load, a two-line
 * comma-separated settings file fills the Settings tab. Export sends each checked asset's entities
 * to ShapeFileManager, then writes the settings back to that file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.Project;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

using CydeVio.Common;
using CydeVio.Model;
using CydeVio.Map3DTools;

using Autodesk.AutoCAD.Internal;

using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Table = Autodesk.Gis.Map.ObjectData.Table;
using Exception = System.Exception;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Gis.Map.ObjectData;

namespace CydeVio.Map3DTools
{
    public partial class AssetManager : System.Windows.Forms.Form
    {
        //This will have all the layers of the drawing
        List<LayerTableRecord> layerList = new List<LayerTableRecord>();

        //File Handling
        string[][] fileContent;

        //This will hold the reference of the Document that is being to read and display the Layers
        readonly Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        //Reference to the current Editor window
        readonly Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        //Reference to the current database
        readonly Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        /// <summary>
        /// Maps each asset kind to the object type names offered in ObjTypeCB. PickBtn_Click checks
        /// a picked object's type name against the chosen list. "Circle" appears under all three
        /// kinds, so it can be picked for any asset type, while "Polygon" appears only under
        /// Polygon.
        /// </summary>
        Dictionary<string, string[]> assetTypeList = new Dictionary<string, string[]>
        {
            { "Polyline", new string[] { "Polyline", "Line", "Circle", "Arc", "3D Polyline", "Pipe", "Alignment"} },
            { "Polygon", new string[] { "Polygon", "Circle"} },
            { "Point", new string[] { "BlockReference", "Point", "Structure", "CogoPoint", "Circle"} }
        };

        /// <summary>
        /// Holds the object types for the current asset type. It is both the DataSource of
        /// ObjTypeCB and the list that PickBtn_Click tests picked objects against, so it is
        /// refilled in place, never replaced.
        /// </summary>
        List<string> selectedobjTypeList = new List<string>();
        Dictionary<AssetObj, AssetModel> assetObjMapping = new Dictionary<AssetObj, AssetModel>();

        string selectedEntityType = null;
        /// <summary>
        /// Working list of assets, matched by Name. AssetLayerListCBL holds these same instances,
        /// so editing an AssetModel here also changes what the list box shows.
        /// </summary>
        List<AssetModel> assets = new List<AssetModel>();

        /// <summary>
        /// Folder the shapefiles are written to. It is always a "ShapeFiles" subfolder, of the
        /// drawing's folder or of a folder the user chose, and it is created only when an export
        /// runs.
        /// </summary>
        string exportPath = string.Empty;

        /// <summary>
        /// Set by FindTxtFile and reused by SaveInFile, so the load handler must run before an
        /// export can save its settings.
        /// </summary>
        string txtFilePath = "";
        /// <summary>
        /// Minimize and maximize are turned off because the form is hidden and shown again around
        /// drawing picks.
        /// </summary>
        public AssetManager()
        {
            InitializeComponent();
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }

        /// <summary>
        /// Resolves the settings file path and parses it. The path is stored before parsing, so
        /// SaveInFile still has a target when reading fails. Any exception, such as a missing file,
        /// shows a message and returns null, and the load handler then uses its default values.
        /// </summary>
        private string[][] FindTxtFile()
        {
            // Create the path to the text file in the specified folder
            try
            {
                txtFilePath = Common.Functions.GetSettingFolderPath("AssetSetting.ini");


                return SplitContent(txtFilePath);


            }
            catch
            {
                MessageBox.Show("An error occurred while creating the text file.");
                return null;
            }
        }
        /// <summary>
        /// Reads the whole file and splits it into CRLF-separated lines, then splits each line on
        /// commas into a jagged array. For example, "Northing Offset,Easting
        /// Offset,Scale,Interval\r\n10,20,1,0.5\r\n" gives three rows: the header with four cells,
        /// the values with four cells, and a final row holding one empty string.
        /// </summary>
        private string[][] SplitContent(string path)
        {

            // Throws if the file does not exist; FindTxtFile catches it.
            string text = File.ReadAllText(path);

            // An empty file gets its header line written, but `text` is still empty here. The
            // parse below therefore yields one row holding an empty string, and the load handler
            // falls back to its defaults.
            if (text == null || text == string.Empty)
            {
                using (StreamWriter writer = new StreamWriter(path, false))
                {
                    writer.WriteLine("Northing Offset,Easting Offset,Scale,Interval");
                   
                }
            }
          

            // Only CRLF ends a line, so the values must sit on the second CRLF-separated line for
            // the load handler to find them.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

         
            // This local array is what the load handler assigns to the field of the same name.
            string[][] fileContent = new string[lines.Length][];
            for (int i = 0; i < lines.Length; i++)
            {
                fileContent[i] = lines[i].Split(new string[] { "," }, StringSplitOptions.None);
            }


            return fileContent;
        }
        /// <summary>
        /// Overwrites the settings file with the same two-line layout that SplitContent and the
        /// load handler read back. The caller passes the values in column order: northing, easting,
        /// scale, interval. Write failures are reported and not rethrown, so the export still
        /// counts as successful.
        /// </summary>
        private void SaveInFile(string xoffset, string yoffset,string scale,string interval)
        {
            try
            {
                // Write text to the file
                using (StreamWriter writer = new StreamWriter(txtFilePath, false))
                {
                    writer.WriteLine("Northing Offset,Easting Offset,Scale,Interval");
                    writer.WriteLine(xoffset + "," + yoffset+","+scale+","+interval);
                }
            }
            catch (Exception)
            {
                MessageBox.Show($"Error occured while adding asset setting to the text file.");
            }
        }
        /// <summary>
        /// This method loads the saved settings, the export folder and the layers of the drawing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportODT_Load(object sender, EventArgs e)
        {
            // Settings are read first so the text boxes can be filled below. The change handlers
            // are attached only at the end, so the DataSource and SelectedItem assignments made
            // here do not trigger them.
            fileContent = FindTxtFile();


            if (db != null)
            {
                // The default export folder is a "ShapeFiles" subfolder of the path GetDrawingPath
                // returns for the active drawing.
                string fullDrawingName = Functions.GetDrawingPath(db);
                exportPath =  Path.Combine(fullDrawingName,"ShapeFiles");

            }
            else
            {
                MessageBox.Show("Couldn't find the Drawing location");
            }


            // Stays disabled until ObjectTypeSelection sees "BlockReference".
            BlockNameTB.Enabled = false;

            layerList.Clear();
            //This will store all the layers that are not from external references
            layerList = Common.Functions.GetLayerList().Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();


            // Items are LayerTableRecord objects shown by Name. The rest of the form reads the
            // layer from LayerCB.Text, which is why other handlers assign Text after setting
            // SelectedItem.
            LayerCB.DataSource = layerList;
            LayerCB.DisplayMember = "Name";

            // Clears the designer text. An empty LocationLabel means updateXmlFile saves nothing
            // until an asset file is loaded.
            LocationLabel.Text = string.Empty;

            this.AssetMngTab.TabPages[0].Text = "Asset Layers";
            this.AssetMngTab.TabPages[1].Text = "Settings";


            if (string.IsNullOrEmpty(exportPath))
            {
                ExportPathLabel.Text = "-";
            }
            else
            {
                ExportPathLabel.Text = exportPath;
            }


            // Uses the second row of the settings file. Each value falls back on its own: offsets
            // to 0, and scale to 1 or interval to 0.5 when the value is unparsable or not above
            // zero. For example, the row "5,abc,-2,0" shows Northing 5, Easting 0, Scale 1,
            // Interval 0.5.
            if (fileContent != null && fileContent.Length > 1 && fileContent[1].Count() > 1)
            {
                if (!double.TryParse(fileContent[1][0], out double tNorthingOffset))
                {
                    tNorthingOffset = 0;
                }

                NorthingOffsetTB.Text = tNorthingOffset.ToString();

                if (!double.TryParse(fileContent[1][1], out double tEastingOffset))
                {
                    tEastingOffset = 0;
                }

                EastingOffsetTB.Text = tEastingOffset.ToString();

                if (!double.TryParse(fileContent[1][2], out double tScaleRate) || tScaleRate <= 0)
                {
                    tScaleRate = 1;
                }

                ScaleTB.Text = tScaleRate.ToString();


                if (!double.TryParse(fileContent[1][3], out double tInterval) || tInterval <= 0)
                {
                    tInterval = .5;
                }

                IntervalTB.Text = tInterval.ToString();
            }
            else
            {
                // No usable settings row, so the same defaults the export applies are shown.
                NorthingOffsetTB.Text = "0";
                EastingOffsetTB.Text = "0";
                ScaleTB.Text = "1";
                IntervalTB.Text = "0.5";
            }

            // Starts with no asset type selected. AssetType_Changed calls ToString on
            // SelectedItem, so it is attached only after this null assignment.
            AssetTypeCB.DataSource = assetTypeList.Keys.ToList();
            AssetTypeCB.SelectedItem = null;
            AssetTypeCB.SelectedIndexChanged += new EventHandler(AssetType_Changed);

            SelectAllCB.CheckedChanged += new EventHandler(AllAssetCB_CheckedChanged);

            LayerCB.SelectedIndexChanged += new EventHandler(LayerChanged);

            AssetLayerListCBL.SelectedIndexChanged += new EventHandler(AseetGotSelected);

            ObjTypeCB.SelectedIndexChanged += ObjectTypeSelection;


        }

        /// <summary>
        /// Refills the shared object-type list for the chosen asset kind. DataSource is set to null
        /// first because assigning the same list instance again would not make the combo box show
        /// the new contents.
        /// </summary>
        private void AssetType_Changed(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            string selected = combo.SelectedItem.ToString();


            // Filter the dictionary based on the selected category
            selectedobjTypeList.Clear();
            if (assetTypeList.TryGetValue(selected, out string[] values))
            {
                selectedobjTypeList.AddRange(values);
            }


            ObjTypeCB.DataSource = null;
            ObjTypeCB.DataSource = selectedobjTypeList;

        }

        /// <summary>
        /// Copies the box's state to every asset item, so unchecking it also unchecks all assets.
        /// </summary>
        private void AllAssetCB_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = SelectAllCB.Checked;

            // Check all items
            for (int i = 0; i < AssetLayerListCBL.Items.Count; i++)
            {
                AssetLayerListCBL.SetItemChecked(i, isChecked); // Check all
            }


        }


        /// <summary>
        /// Any change of object type drops the loaded table and attribute lists, the block name and
        /// the layer, because they belonged to the previous type. The block name box is enabled
        /// only for "BlockReference".
        /// </summary>
        private void ObjectTypeSelection(object sender, EventArgs e)
        {
            var cb=sender as ComboBox;

            ObjectTableCBL.Items.Clear();
            BlockTableCBL.Items.Clear();
            BlockNameTB.Text = string.Empty;
            LayerCB.SelectedItem = null;
            if (cb != null)
            {
                if (cb.Text == "BlockReference")
                {
                    BlockNameTB.Enabled = true;

                }
                else { BlockNameTB.Enabled = false; }
            }

        }

       /// <summary>
       /// Table and attribute lists were loaded for one layer, so changing the layer discards them.
       /// ObjectTypeSelection also triggers this when it clears LayerCB.
       /// </summary>
       private void LayerChanged(object sender, EventArgs e)
        {
             
                ObjectTableCBL.Items.Clear();
                BlockTableCBL.Items.Clear();
            

        }

        /// <summary>
        /// Shows the clicked asset in the filter controls, reloads the tables and attributes for
        /// its type, layer and block, then checks the tables whose names are stored in the asset.
        /// </summary>
        private void AseetGotSelected(object sender, EventArgs e)
        {
            CheckedListBox cb = sender as CheckedListBox;
            if (cb != null && cb.SelectedItem!=null)
            {
                var selectedAsset = cb.SelectedItem as AssetModel;
                this.AssetNameTB.Text = selectedAsset.Name;

                assetObjMapping.Clear();

                AssetTypeCB.SelectedItem = selectedAsset.AssetType;
                // The object type must be set before the layer and block name, because
                // ObjectTypeSelection clears both when the type changes.
                ObjTypeCB.SelectedItem = selectedAsset.assetObj.Type;
                ObjTypeCB.Text = selectedAsset.assetObj.Type;
                LayerCB.SelectedItem = selectedAsset.assetObj.LayerName;
                LayerCB.Text= selectedAsset.assetObj.LayerName;
                BlockNameTB.Text = selectedAsset.assetObj.BlockName;
                // Runs only after the type, layer and block name are filled in, since
                // LoadRelatedTables validates and reads them.
                LoadRelatedTables();

                for (int i = 0; i < ObjectTableCBL.Items.Count; i++)
                {
                    var item = ObjectTableCBL.Items[i] as Table;
                    if (selectedAsset.assetObj.ODTNameList.Contains(item.Name))
                    {
                        ObjectTableCBL.SetItemChecked(i, true);
                       
                    }

                }
                for (int i = 0; i < BlockTableCBL.Items.Count; i++)
                {
                    if(selectedAsset.assetObj.Attributes.Contains(BlockTableCBL.Items[i]))
                    {
                        BlockTableCBL.SetItemChecked(i, true);

                    }

                }

            }
        }

        /// <summary>
        /// Parses the handle as hexadecimal and looks it up without creating a new id. For example,
        /// "1A3" becomes handle 419. A string that is not hexadecimal makes Convert throw a
        /// FormatException.
        /// </summary>
        public ObjectId GetObjectIdFromHandle(Database db, string handleString)
        {
            Handle handle = new Handle(Convert.ToInt64(handleString, 16));
            return db.GetObjectId(false, handle, 0);
        }

        private void ProcessBTN_Click(object sender, EventArgs e)
        {
            ShapeFileManager shapeManager = new ShapeFileManager();

            double tNOffset = 0;
            double tEOffset = 0;
            double tScale = 1;
            double tInterval = 0.5;

            // TryParse sets the out value to 0 on failure, so the starting values above are
            // overwritten. Unparsable offsets become 0, and the two guards below bring scale back
            // to 1 and interval back to 0.5. For example, a Scale of "abc" gives 0, which is then
            // reset to 1.
            double.TryParse(NorthingOffsetTB.Text, out tNOffset);
            double.TryParse(EastingOffsetTB.Text, out tEOffset);
            double.TryParse(ScaleTB.Text, out tScale);
            double.TryParse(IntervalTB.Text, out tInterval);


            if (tInterval <= 0)
            {
                tInterval = 0.5;
            }


            if(tScale<=0)
            {
                tScale = 1;
            }
           
            List<AssetModel> selectedAssets=new List<AssetModel>();
            // Only checked assets are exported, not the highlighted one.
            foreach (AssetModel selitem in AssetLayerListCBL.CheckedItems)
            {
               
                selectedAssets.Add(selitem);

            }


            if (selectedAssets.Count!= 0)
            {

                var file=string.Empty;
                // If the folder cannot be created, the export stops before any asset is processed.
                if(!Directory.Exists(exportPath))
                {
                    try {
                        Directory.CreateDirectory(exportPath);
                    }
                    catch
                    { MessageBox.Show($"Problem in creating the directory for:{exportPath} "); return;
                    }
                }


                // One transaction covers every asset. A failure on any asset shows the error and
                // returns before Commit, so disposing the transaction abandons it, the settings
                // are not saved and the form stays open.
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    foreach (var asset in selectedAssets)
                    {
                        try
                        { 
                              

                            var obj = asset.assetObj;
                             // Each file is named from the asset name and object type. For
                             // example, asset "Water" of type "Polyline" gives
                             // "Water_Polyline.shp" in exportPath.
                             file = exportPath + "\\" + asset.Name + "_" + obj.Type + ".shp";


                            System.Type type = null;
                            List<Entity> entities = new List<Entity>();

                            //Getting the Type with the Namespace from String
                           
                                type = Functions.GetAutoCADTypeFromString(obj.Type);
                            //Getting the list of Objects in the Drawing based on layer and type and dediciding if the Object is BlockRef or not
                            entities = ObjectTableManager.GetObjectsByLayerAndTypeAndName(type, obj.LayerName, obj.BlockName); 

                            // Passes the settings parsed above and the attribute names gathered
                            // when the asset was added.
                            shapeManager.ExportToShapeFile(entities, obj.Type, obj.BlockName, file, tEOffset, tNOffset, tScale, tInterval, obj.Attributes, asset.AssetType);
                        }
                        catch (Exception e1)
                        {
                            MessageBox.Show("Error exporting asset: " + e1.Message + "," + e1.StackTrace);
                            return;
                        }
                    }
                    // Settings are saved only after every asset has exported. The form then
                    // commits, reports success and closes.
                    SaveInFile(tNOffset.ToString(),tEOffset.ToString(),tScale.ToString(),tInterval.ToString());
                    trans.Commit();
                    MessageBox.Show("The shape files have been successfully saved.", "Export Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                }
            }
            else
            {
                MessageBox.Show("Please select the asset layers for exporting shapefiles.");
            }
        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The XML file is rewritten after every add attempt, but only if one was loaded.
        /// </summary>
        private void AddAssetBtn_Click_1(object sender, EventArgs e)
        {
            AddUpdateAssetList();
            updateXmlFile();
        }

        /// <summary>
        /// Requires an object type, a layer and an asset name, plus a block name for block
        /// references. An asset with the same exact name is updated in place; otherwise a new one
        /// is added to `assets`.
        /// </summary>
        private void AddUpdateAssetList()
        {
            if (!string.IsNullOrEmpty(ObjTypeCB.Text) && !string.IsNullOrEmpty(LayerCB.Text) && !string.IsNullOrEmpty(AssetNameTB.Text))
            {
                if (ObjTypeCB.Text == "BlockReference" && string.IsNullOrEmpty(this.BlockNameTB.Text))
                {
                    MessageBox.Show("Please add the block name.");

                    return;
                }
                try
                {

                    var existingAsset = assets.FirstOrDefault(asset => asset.Name == AssetNameTB.Text);
                    AssetModel aModel;
                    if (existingAsset != null)
                    {
                        aModel = existingAsset;
                    }
                    else
                    {
                        aModel = new AssetModel()
                        {
                            Name = AssetNameTB.Text,
                            AssetType = AssetTypeCB.Text,
                            assetObj = new AssetObj()
                        };

                        assets.Add(aModel);
                    }

                    // A new asset always passes, since it took its type from AssetTypeCB above. An
                    // existing asset keeps its original type and rejects objects picked under a
                    // different kind.
                    if (aModel.AssetType != AssetTypeCB.Text)
                    {
                        MessageBox.Show("Please select an object that matches the asset type:\n\n" + aModel.AssetType, "Asset Type Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        return;
                    }

                    aModel.assetObj.Type = ObjTypeCB.Text;
                    aModel.assetObj.LayerName = LayerCB.Text;
                    aModel.assetObj.BlockName = BlockNameTB.Text;

                    //Setting the Odt names
                    aModel.assetObj.ODTNameList.Clear();
                    foreach (Table table in ObjectTableCBL.CheckedItems)
                    {
                        aModel.assetObj.ODTNameList.Add(table.Name);
                    }
                    // The attribute list is rebuilt from scratch on every add, so a table or
                    // attribute that is no longer checked drops out when the asset is updated.
                    aModel.assetObj.Attributes.Clear();

                    //Getting the Type with the Namespace from String
                    var type = Functions.GetAutoCADTypeFromString(ObjTypeCB.Text);

                    // Entities are matched on type, layer and block name. If none match, the
                    // method stops here with a message, and a new asset is taken out again.
                    var entities = ObjectTableManager.GetObjectsByLayerAndTypeAndName(type, LayerCB.Text, BlockNameTB.Text);

                    if (entities.Count == 0)
                    {
                        if (existingAsset == null) assets.Remove(aModel);
                        MessageBox.Show("No entity found matching the specified layer name, object type, and block name (if applicable).");
                        return;
                    }

                    // Keeps every attribute name unique across all entities and sources while
                    // preserving first-seen order: the object's own properties, then checked table
                    // fields, then block attributes. For example, two entities that both carry
                    // field "ID" add it once.
                    var uniqueKeys = new HashSet<string>();

                    foreach (var entity in entities)
                    {
                        ///Reading the Attributes from Object itself

                        var typeOfAttr = ObjectTableManager.GetTypeRelatedAttrList( ObjTypeCB.Text,entity);

                        // Only the keys are kept; the values read for this entity are discarded.
                        foreach (var key in typeOfAttr) 
                        { 
                            if (uniqueKeys.Add(key.Key))
                            {
                                aModel.assetObj.Attributes.Add(key.Key);
                            }
                        }

                        //Reading Attributes from Object Data Table - Dynamically

                        //Getting the ODT Table whetever checked
                        var selectedODTList = ObjectTableCBL.CheckedItems.Cast<Table>().ToList();

                        // Only the tables the user checked are read for each entity.
                        foreach (var selectedODT in selectedODTList)
                        {
                            //Reading the fileds of Object Data Tables
                            var value = ObjectTableManager.ReadDataTable(entity, selectedODT);
                            foreach ( var key in value)
                            {
                                if (uniqueKeys.Add(key.Key))
                                {
                                    aModel.assetObj.Attributes.Add(key.Key);
                                }
                            }

                            //For Empty Cells
                            if (value.Count != selectedODT.FieldDefinitions.Count)
                            {
                                // When the entity's record returns fewer entries than the table
                                // defines, every field definition's Description is also offered.
                                // For example, a table with three fields whose record returned two
                                // adds all three descriptions, and those already present are
                                // skipped.
                                for (int fdCount = 0; fdCount < selectedODT.FieldDefinitions.Count; fdCount++)
                                {
                                    var fieldDefName = selectedODT.FieldDefinitions[fdCount].Description;

                             
                                    if (uniqueKeys.Add(fieldDefName))
                                    {
                                        aModel.assetObj.Attributes.Add(fieldDefName);
                                    }
                                  
                                }
                            }
                        }

                        //Reading Attributes from Block - Dynamically

                        //Getting the Block Table whetever checked
                        var selectedBlocks = BlockTableCBL.CheckedItems.Cast<AttributeReference>().ToList();

                        // Only the checked attribute references are passed, so unchecked tags are
                        // not collected.
                        var shapeinBlockAttr = ObjectTableManager.ReadBlockAttr(entity, selectedBlocks);


                        foreach (var key in shapeinBlockAttr)
                        {
                            if(uniqueKeys.Add(key.Key))
                            {
                                aModel.assetObj.Attributes.Add(key.Key);
                              
                            }
                        }
                    }

                    // An existing asset is already in the list box as the same instance, so only
                    // new ones are added.
                    if (existingAsset == null)
                    {
                        AssetLayerListCBL.Items.Add(aModel);
                    }
                    AssetLayerListCBL.DisplayMember = "Name";


                    //Reset after adding

                    AssetNameTB.Text = string.Empty;
                    // The form is cleared after a successful add, ready for the next asset.
                    ObjectTableCBL.Items.Clear();
                    BlockTableCBL.Items.Clear();

                    ObjTypeCB.SelectedItem = null;
                    LayerCB.SelectedItem = null;

                }
                catch (Exception ex)
                {
                    // Changes already applied to the asset before the exception stay in place.
                    MessageBox.Show("Error occurred: " + ex.Message);
                }
            }
            else
            {

                MessageBox.Show("Please ensure that all required fields—Object Type, Layer Name, and Asset Name—are filled out.");
            }
        }


        /// <summary>
        /// Acts on the highlighted item, not the checked ones. It removes the asset by name from
        /// `assets` and from the list box. The loaded XML file is rewritten only on the next add or
        /// save.
        /// </summary>
        private void RemoveAssetBtn_Click_1(object sender, EventArgs e)
        {
            var selectedItem = AssetLayerListCBL.SelectedItem as AssetModel;
            if (selectedItem == null)
            {
                return;
            }
            string selectedAssetName = selectedItem.Name;


            var removingAsset = assets.FirstOrDefault(a => a.Name == selectedAssetName);
            if (removingAsset != null)
            {
                assets.Remove(removingAsset);



                AssetLayerListCBL.Items.Remove(selectedItem);

                AssetNameTB.Text = string.Empty;
            }
            else
            {
                MessageBox.Show("Something went wrong. Please try again");
            }
        }




        /// <summary>
        /// Get the Block name to export
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PickBtn_Click_1(object sender, EventArgs e)
        {
            //To get the docs and the editor object
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Needs an asset type so picks can be checked against its object types. The dialog is
            // hidden while the user picks in the drawing. The prompt repeats until a supported
            // object is picked or the prompt is cancelled.
            Editor ed = doc.Editor;

            if (AssetTypeCB.SelectedItem == null)
            {
                MessageBox.Show("Please select the Asset Type");
            }
            else
            {


                // Hide the dialog box
                this.Hide();

                // Set only when a pick matches the current object-type list.
                bool completed = false;

                //Loop until a supported object is picked
                while (!completed)
                {

                    //Setting the Options to the prompt
                    PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect an object: ");

                    //Performing the Operation
                    PromptEntityResult per = ed.GetEntity(peo1);

                    // Check if the user pressed Enter without selecting anything
                    if (per.Status != PromptStatus.OK)
                    {
                        // Escape or an empty pick ends the loop, and the dialog is shown again
                        // before returning.
                        ed.WriteMessage("\nUser canceled the selection.");
                        this.Show();
                        return;
                    }

                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.TransactionManager.StartTransaction())
                    {

                        // Opened read-only because the pick only reads the object's type, layer
                        // and block name.
                        var selectedObj = tr.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                        // The runtime class name is compared with the object-type list. A closed
                        // Polyline is renamed "Polygon", so it matches only the Polygon asset
                        // type, and DBPoint and Polyline3d take the list's names "Point" and
                        // "3D Polyline".
                        string type = selectedObj.GetType().Name;
                        if (type == "DBPoint") type = "Point";
                        if (type == "Polyline3d") type = "3D Polyline";

                        if (type == "Polyline")
                        {
                            var polyline = selectedObj as Polyline;
                            if (polyline.Closed == true)
                            {
                                type = "Polygon";
                            }
                        }

                        // Check if the selected object type is supported by the asset type
                        if (selectedobjTypeList.Contains(type))
                        {

                           // Set before the block name and layer, because the change handler for
                           // ObjTypeCB clears both.
                           ObjTypeCB.SelectedItem = type;

                            if (type == "BlockReference")
                            {
                                // Retrieve the block name
                                var blockRef = selectedObj as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                                BlockNameTB.Text = blockRef.Name;

                            }

                            // Text is set as well because later steps read the layer from
                            // LayerCB.Text.
                            LayerCB.SelectedItem = selectedObj.Layer;
                            LayerCB.Text = selectedObj.Layer;
                            completed = true;

                            // Loads the tables and attributes only after the type, layer and block
                            // name are in place.
                            LoadRelatedTables();
                           

                            // Clear the implied selection so AutoCAD forgets it
                            ed.SetImpliedSelection(new ObjectId[0]);
                        }
                        else
                        {
                            ed.WriteMessage("\nSelected object type: " + type + " is not supported by this tool.");

                        }

                        // Nothing was changed; committing just ends the read transaction.
                        tr.Commit();

                    }

                }
                // Show the dialog box again
                this.Show();

            }
        }


        /// <summary>
        /// Clearing the Selected Asset Lists
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearAssetListBTN_Click(object sender, EventArgs e)
        {
            AssetLayerListCBL.Items.Clear();
            assets.Clear();
        }
 

        /// <summary>
        /// Writes the whole `assets` list to the chosen file. LocationLabel is not changed, so
        /// later adds keep saving to the previously loaded file, if any.
        /// </summary>
        private void SaveAssetBTN_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "XML Files (*.xml)|*.xml",
                Title = "Save Assets to XML"
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var filePath = saveFileDialog.FileName;

                XMLManager.SaveAssetsToXml(filePath, assets);
            }

        }




        /// <summary>
        /// Saves only when an asset file has been loaded, because LocationLabel is set only by
        /// LoadAssetListBTN_Click and starts empty.
        /// </summary>
        private void updateXmlFile()
        {
            var filePath = LocationLabel.Text;
            if (!string.IsNullOrEmpty(filePath))
            {
                XMLManager.SaveAssetsToXml(filePath, assets);
            }
        }
        /// <summary>
        /// Replaces `assets` with the loaded list and rebuilds the list box from it, so both hold
        /// the same instances again.
        /// </summary>
        private void LoadAssetListBTN_Click(object sender, EventArgs e)
        {
           try
            {
                string filePath = string.Empty;
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "XML Files (*.xml)|*.xml",
                    Title = "Select an XML File"
                };

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    //From the File
                    filePath = openFileDialog.FileName;
                    //Loading the Required Content from File
                    assets = XMLManager.LoadAssetsFromXml(filePath);

                    AssetLayerListCBL.Items.Clear();
                    foreach (var asset in assets)
                    {
                        AssetLayerListCBL.Items.Add(asset);
                    }

                    AssetLayerListCBL.DisplayMember = "Name";

                    //Showing the File Path in Label
                    LocationLabel.Text = filePath;
                }
            }
            catch
            {
                // Any failure, from the dialog or the XML load, ends up here. The label then keeps
                // its previous path.
                MessageBox.Show("Error while loading the XML File. Please try again.");
            }
        }

        /// <summary>
        /// Asks GetDataTableList for the object-data tables and block attribute references on
        /// objects matching the current type, layer and block name. It then merges them into the
        /// two checked lists, skipping tables already listed by Name and attributes already listed
        /// by Tag. Repeated calls therefore add only new entries and keep existing check marks.
        /// </summary>
        private void LoadRelatedTables()
        {
            string objType = "";
           // Needs a selected object type; callers assign one before calling.
           objType = ObjTypeCB.SelectedItem.ToString();


            string layerName = LayerCB.Text;
            string blockName = BlockNameTB.Text;

            // Missing input stops the method with a message, leaving both lists as they were.
            if (string.IsNullOrEmpty(objType) || string.IsNullOrEmpty(layerName))
            {
                MessageBox.Show("Please select the object type and the layer name before proceeding.");
                return;
            }
            if (objType == "BlockReference" && string.IsNullOrEmpty(blockName))
            {
                MessageBox.Show("Please choose the blockname before proceeding.");
                return;
            }


            //Getting the Datatable fromthe selected layer
            var type = Functions.GetAutoCADTypeFromString(ObjTypeCB.Text);
            (List<Table> odt, List<AttributeReference> blockAttr) dataTableTuple = ObjectTableManager.GetDataTableList(layerName, type,blockName);

            List<Table> odtList = dataTableTuple.odt;
            List<AttributeReference> blockAttrList = dataTableTuple.blockAttr;

            if (odtList.Count > 0)
            {
                foreach (var table in odtList)
                {
                    bool exists = ObjectTableCBL.Items.Cast<Table>().Any(existingTable => existingTable.Name == table.Name);

                    if (!exists)
                    {
                        ObjectTableCBL.Items.Add(table);
                    }
                }

            }

            if (blockAttrList.Count > 0)
            {
                foreach (var attr in blockAttrList)
                {
                    bool exists = BlockTableCBL.Items.Cast<AttributeReference>().Any(existingAttr => existingAttr.Tag == attr.Tag);

                    if (!exists)
                    {
                        BlockTableCBL.Items.Add(attr);
                    }
                }

            }

            // The lists hold Table and AttributeReference objects, so these settings make them
            // show the table name and attribute tag.
            ObjectTableCBL.DisplayMember = "Name";
            BlockTableCBL.DisplayMember = "Tag";



        }

        /// <summary>
        /// The chosen folder always gets "ShapeFiles" added, so choosing folder X exports to
        /// X\ShapeFiles, and that folder is created at export time.
        /// </summary>
        private void SetExportPathBtn_Click(object sender, EventArgs e)
        {

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                            // getting the selected directory into exportPath variable
                            exportPath = Path.Combine(fbd.SelectedPath, "ShapeFiles");
                            ExportPathLabel.Text = exportPath;
                }

            }
        }
    }
}
