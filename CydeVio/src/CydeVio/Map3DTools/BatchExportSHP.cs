/*
 * The batch shapefile export that LP_ExportAssets opens (missing from the first commit, written for
 * it in its plainest working form). Asset files saved by the asset manager are added with
 * XMLManager.LoadXMLFiles and listed by file name; Export writes every asset of each checked file
 * as <export folder>\<asset>_<object type>.shp, as the asset manager's export does, with no offset,
 * scale 1 and interval 0.5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CydeVio.Model;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CydeVio.Map3DTools
{
    /// <summary>
    /// Keeps the loaded asset lists in files, keyed by the file name that LoadXMLFiles returns,
    /// with one FilesCBL item per key. AddFileBtn_Click fills that dictionary and ExportBtn_Click
    /// reads it back through the checked items. Each asset is exported on its own, so one failure
    /// does not stop the rest. The form closes only when every asset was written.
    /// </summary>
    public class BatchExportSHP : Form
    {
        private readonly CheckedListBox FilesCBL = new CheckedListBox { Name = "FilesCBL", Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(360, 120) };
        private readonly Button AddFileBtn = new Button { Name = "AddFileBtn", Text = "Add Asset File", Location = new System.Drawing.Point(12, 140), Size = new System.Drawing.Size(120, 25) };
        private readonly TextBox ExportPathTB = new TextBox { Name = "ExportPathTB", Location = new System.Drawing.Point(12, 175), Size = new System.Drawing.Size(360, 20) };
        private readonly Button ExportBtn = new Button { Name = "ExportBtn", Text = "Export", Location = new System.Drawing.Point(252, 205), Size = new System.Drawing.Size(120, 25) };
        private readonly Dictionary<string, List<AssetModel>> files = new Dictionary<string, List<AssetModel>>();

        public BatchExportSHP()
        {
            Name = "BatchExportSHP";
            Text = "Export Assets";
            ClientSize = new System.Drawing.Size(384, 240);
            MinimizeBox = false;
            MaximizeBox = false;
            Controls.AddRange(new Control[] { FilesCBL, AddFileBtn, ExportPathTB, ExportBtn });
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            // The default export folder is a ShapeFiles subfolder beside the drawing; the user can
            // edit it before exporting.
            ExportPathTB.Text = Path.Combine(Common.Functions.GetDrawingPath(db), "ShapeFiles");
            AddFileBtn.Click += AddFileBtn_Click;
            ExportBtn.Click += ExportBtn_Click;
        }

        private void AddFileBtn_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "XML Files (*.xml)|*.xml", Title = "Select an Asset File" })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                var (fileName, assets) = XMLManager.LoadXMLFiles(dialog.FileName);
                // A null name or asset list from loading means nothing is added and no message is
                // shown.
                if (fileName == null || assets == null) return;
                // Only a new name adds a list item, checked at once. A file with a name already
                // listed replaces that entry's assets on the next line, so the list and the
                // dictionary keep the same keys.
                if (!files.ContainsKey(fileName)) FilesCBL.Items.Add(fileName, true);
                files[fileName] = assets;
            }
        }

        private void ExportBtn_Click(object sender, EventArgs e)
        {
            var chosen = FilesCBL.CheckedItems.Cast<string>().ToList();
            if (chosen.Count == 0)
            {
                MessageBox.Show("Please add the asset files for exporting shapefiles.");
                return;
            }
            // Creating a folder that already exists does not fail. Any error here ends the export
            // before any file is written.
            try { Directory.CreateDirectory(ExportPathTB.Text); }
            catch { MessageBox.Show($"Problem in creating the directory for:{ExportPathTB.Text} "); return; }

            var manager = new ShapeFileManager();
            var errors = new List<string>();
            int written = 0;
            // Flattens the assets of every checked file, in list order, into one sequence.
            foreach (var asset in chosen.SelectMany(f => files[f]))
            {
                var obj = asset.assetObj;
                try
                {
                    var entities = ObjectTableManager.GetObjectsByLayerAndTypeAndName(Common.Functions.GetAutoCADTypeFromString(obj.Type), obj.LayerName, obj.BlockName);
                    // The path comes from the asset name and object type; for example, asset
                    // Valves with type Point gives Valves_Point.shp. Two assets with the same name
                    // and type share one path.
                    manager.ExportToShapeFile(entities, obj.Type, obj.BlockName, Path.Combine(ExportPathTB.Text, asset.Name + "_" + obj.Type + ".shp"), 0, 0, 1, 0.5, obj.Attributes, asset.AssetType);
                    written++;
                }
                catch (Exception ex)
                {
                    // Takes the inner exception's message when there is one, since it usually
                    // names the real cause.
                    errors.Add(asset.Name + ": " + (ex.InnerException ?? ex).Message);
                }
            }
            // The form stays open after any failure and reports how many files were written
            // alongside each asset that failed.
            if (errors.Count > 0)
                MessageBox.Show($"{written} shape files saved. Not exported:\n" + string.Join("\n", errors), "Export Assets");
            else
            {
                MessageBox.Show("The shape files have been successfully saved.", "Export Successful");
                Close();
            }
        }
    }
}
