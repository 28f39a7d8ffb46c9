/*
 * Moves every pipe and structure of a chosen Civil 3D pipe network onto layers the user picks, and
 * records that choice per network in a comma-separated settings file. On load, the form reads the
 * file into fileContent as one string array per line. It fills the network box from the drawing
 * and both layer boxes with sorted layer names, then shows the saved layers, or the network's
 * current plan layers, for the first network. Picking another network repeats that lookup. The
 * button passes the two layer texts to ResetLayers, which creates any missing layers, moves the
 * parts in one transaction, updates the network's plan layers and saves the row through
 * saveInFile. saveInFile relies on the fileContent and filePath that load set up, so load must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using CydeVio.Common;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = System.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Geometry;
/// <summary>
/// ResetPipeNetworkLayers form used to reset Pipe and Network Layer Names
/// </summary>
namespace CydeVio.Forms
{
    public class ResetPipeNetworkLayers : System.Windows.Forms.Form
    {
        /// <summary>
        /// This variable is used to copy text file data into string array
        /// </summary>
        private string[][] fileContent;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox PipeCB;
        private System.Windows.Forms.ComboBox StructureCB;
        private System.Windows.Forms.ComboBox NetworkCB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button RelayerPipeButton;
        /// <summary>
        /// Autodesk Civil Document instance
        /// </summary>
        private CivilDocument civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
        /// <summary>
        /// List of all layers
        /// </summary>
        private List<LayerTableRecord> layers = new List<LayerTableRecord>();
        /// <summary>
        /// List of all Networks
        /// </summary>
        private List<Autodesk.Civil.DatabaseServices.Network> networks = new List<Autodesk.Civil.DatabaseServices.Network>();
        /// <summary>
        /// Variable to store file path
        /// </summary>
        private string filePath = "";
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// ResetPipeNetworkLayers form Constructor
        /// </summary>

        public ResetPipeNetworkLayers()
        {
            // Builds the controls and wires Load to ResetPipeNetworkLayers_Load and the button to
            // button1_Click; all data loading waits for Load.
            InitializeComponent();
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }
        /// <summary>
        /// This method finds the required file path and returns the split content of the text file 
        /// </summary>
        /// <returns></returns>
        private string[][] FindPath()
        {
            // Any exception while locating, creating or reading the file shows a message and
            // returns null, which SetPipe_StructureLayers treats as having no saved rows.
            try
            {
                // Get the current user's home directory path
                string homeDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Environment.SpecialFolder.Personal is the user's Documents folder on Windows,
                // and a Settings subfolder beneath it is the preferred location.
                string settingsDirectory = System.IO.Path.Combine(homeDirectory, "Quaviren", "Settings");

                // When Settings is missing, the file sits one folder up; filePath is kept in a
                // field because saveInFile later writes to the same path.
                if (System.IO.Directory.Exists(settingsDirectory))
                {

                    // Construct the path to the file using the user's home directory
                    filePath = System.IO.Path.Combine(settingsDirectory, "PipeLayers.ini");
                }
                else{
                    filePath = System.IO.Path.Combine(homeDirectory, "Quaviren", "PipeLayers.ini");
                }
                // A new file is empty, so SplitContent then finds no content and writes the header
                // row. The folder is made first on a machine that has none yet.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
                if (!System.IO.File.Exists(filePath)) {
                    CreateFile(filePath);
                }
                return SplitContent(filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("The PipeLayer.ini File is Not Found!");
                return null;
            }
        }
        /// <summary>
        /// This method splits the content of the file into array
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string[][] SplitContent(string path)
        {
            // The first column of each row is the network, the second the pipe layer and the third
            // the structure layer.
            string fileContent = System.IO.File.ReadAllText(path);
            if (fileContent == null || fileContent == String.Empty)
            {
                // Passing false overwrites rather than appends, so the header becomes the file's
                // only line.
                using (System.IO.StreamWriter txtFile = new System.IO.StreamWriter(path, false))
                {
                    txtFile.WriteLine("#Network,PipeLayer,StructureLayer");
                }
            }
            // Rows split on CRLF only, and a trailing line break yields a final one-element row;
            // for example "A,P,S\r\n" gives [["A","P","S"],[""]]. A one-element row is safe during
            // lookup because only column 0 is read before a match.
            string[] lineContent = fileContent.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            // Split each line into words
            string[][] words2D = new string[lineContent.Length][];

            for (int i = 0; i < lineContent.Length; i++)
            {
                // Nothing is trimmed, so a space after a comma becomes part of the layer name; the
                // header row would match only a network literally named "#Network".
                words2D[i] = lineContent[i].Split(new string[] { "," }, StringSplitOptions.None);
            }
            return words2D;
        }
        /// <summary>
        /// This method creates file if not exists
        /// </summary>
        /// <param name="path"></param>
        private void CreateFile(string path)
        {
            try
            {
                // File.Create returns an open stream, and the using block closes it at once so the
                // following read and later appends can open the file.
                using (System.IO.File.Create(path))
                {
                    MessageBox.Show("The New PipeLayer.ini File is Created!");
                }
            }
            catch (Exception ex) { Console.WriteLine("An error occurred: " + ex.Message); }
        }
        /// <summary>
        /// This method set the Pipe and Structure layers in view according to value present in Text file
        /// </summary>
        /// <param name="nt"></param>
        private void SetPipe_StructureLayers(Autodesk.Civil.DatabaseServices.Network nt)
        {
            // Saved rows take precedence over the network's own defaults. The first row whose
            // column 0 equals the network name exactly (case-sensitive) wins, and the method
            // returns before the defaults are applied.
            if (fileContent != null) {
                if (fileContent.Count() != 0)
                {
                    foreach (string[] data in fileContent)
                    {
                        if (nt.Name == data[0])
                        {

                            // Text is what button1_Click reads back, so it must hold the layer
                            // name even when that name is not in the bound list.
                            StructureCB.SelectedText = data[2];
                            StructureCB.Text = data[2];
                            PipeCB.SelectedText = data[1];
                            PipeCB.Text = data[1];
                            return;
                        }

                    }

                }
            }
            // With no file content or no matching row, the network's current plan layer names are
            // shown instead.
            StructureCB.SelectedText = nt.StructurePlanLayerName;
            StructureCB.Text = nt.StructurePlanLayerName;
            PipeCB.SelectedText = nt.PipePlanLayerName;
            PipeCB.Text = nt.PipePlanLayerName;
        }
        /// <summary>
        /// This method is called before splaying the ResetPipeNetworkLayers form
        /// </summary>
        private void ResetPipeNetworkLayers_Load(object sender, EventArgs e)
        {
            // Get the split content of the text file
            fileContent = FindPath();
            // Get all the layers 
            layers = Functions.GetLayerList();
            // Get all the networks
            networks = Functions.GetNetworkList();
            // Set the data and filter options for the Network combo box
            NetworkCB.DataSource = networks;
            // The box shows network names, but SelectedItem stays the Network object that
            // button1_Click casts back.
            NetworkCB.DisplayMember = "Name";
            NetworkCB.SelectedText = networks.FirstOrDefault()?.Name;
            NetworkCB.Text = networks.FirstOrDefault()?.Name;
            // Set the data and filter options for the Pipe combo box
            PipeCB.DataSource = layers.Where(a => !a.Name.Contains("|")).OrderBy(a=>a.Name).ToList();
            // Set the data and filter options for the Structure combo box
            StructureCB.DataSource = layers.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            // Set the value of Structure and Pipe Layer Name based on Network Selected
            StructureCB.DisplayMember = "Name";
            // Each layer box is bound to its own list copy, so picking a layer in one does not
            // move the selection in the other, as a shared list under one binding context would.
            PipeCB.DisplayMember = "Name";
            // Matches the network NetworkCB shows by default, so all three boxes agree when the
            // dialog opens.
            if (networks.FirstOrDefault() != null)
            {
                SetPipe_StructureLayers(networks.FirstOrDefault());
            }
            // Attached only after every box is filled, so the SelectedIndexChanged raised by
            // binding NetworkCB's data source cannot run the lookup before the layer boxes are
            // bound.
            this.NetworkCB.SelectedIndexChanged += new EventHandler(NetworkBoxChanged);
        }
        /// <summary>
        /// This method makes sure that when Network Combo box is chanegd, Layer currently set for that corresponsing network is displayed in form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkBoxChanged(object sender, EventArgs e)
        {
            // Matches on the box text ignoring case, rather than on SelectedItem. Every network
            // with a matching name updates the layer boxes, so with duplicate names the last one
            // in the list decides.
            var comboBox = sender as ComboBox;
            foreach (var nt in networks)
            {
                if (nt != null && nt.Name.Equals(comboBox.Text, StringComparison.OrdinalIgnoreCase))
                {
                    SetPipe_StructureLayers(nt);
                }
            }
        }
        private void groupBox1_Enter(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// This method is called when the user click on Relayer Pipe Network Parts. 
        /// It calls ResetLayer method to relayer the pipe and store the layers in Text file
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Get the selected network
            Autodesk.Civil.DatabaseServices.Network nt = NetworkCB.SelectedItem as Autodesk.Civil.DatabaseServices.Network;
            // Get the value of pipe layer set for the network
            var selectedLayerToAddPipe = (PipeCB.Text).TrimStart();
            // Get the value of Structure layer set for the network
            var selectedLayerToAddStructure = (StructureCB.Text).TrimStart();
            // TrimStart removes only leading spaces, so a trailing space stays in the layer name
            // that ResetLayers creates and saves.
            try
            {
                // Call the method to reset the layer 
                ResetLayers(nt, selectedLayerToAddPipe, selectedLayerToAddStructure);
                // ResetLayers shows its own errors and returns normally, so the dialog is hidden
                // even when nothing was moved. Hiding rather than closing keeps the form object
                // and its loaded state.
                this.Hide();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error While Reseting Pipe Layers:" + exc);
            }
        }
        /// <summary>
        /// This Method resets the layer set for pipes and structure in network
        /// </summary>
        /// <param name="networkValue"></param>
        /// <param name="pipeLayer"></param>
        /// <param name="strLayer"></param>
        private void ResetLayers(Autodesk.Civil.DatabaseServices.Network networkValue, string pipeLayer, string strLayer)
        {
            // get the active document
            var document = Application.DocumentManager.MdiActiveDocument;
            // get the actove database
            var database = document.Database;
            try
            {
                // All part changes share one transaction, and disposing it without Commit undoes
                // them, so any exception below leaves the drawing's parts as they were.
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    var layerTable = transaction.GetObject(database.LayerTableId, OpenMode.ForRead) as LayerTable;
                    // Reopens the network by ObjectId inside this transaction, so its pipe and
                    // structure ids are read from the same transaction that edits the parts.
                    var networkG = transaction.GetObject(networkValue.ObjectId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Network;

                    if (networkG == null)
                    {
                        MessageBox.Show("Error: Network not found.");
                        return;
                    }
                    // Blank names are rejected before any layer is created or any part moved.
                    if (string.IsNullOrEmpty(pipeLayer))
                    {
                        MessageBox.Show("Error: Pipe layer name is null or empty.");
                        return;
                    }
                    if (string.IsNullOrEmpty(strLayer))
                    {
                        MessageBox.Show("Error: Structure layer name is null or empty.");
                        return;
                    }
                    // Check if the layer is present or not. If not then create the layer
                    if (!layerTable.Has(pipeLayer))
                    {
                        // Missing layers are created before any assignment, because an entity's
                        // Layer can only be set to a layer that already exists in the layer table.
                        Functions.CreateLayer(pipeLayer);
                    }
                    if (!layerTable.Has(strLayer))
                    {
                        Functions.CreateLayer(strLayer);

                    }
                    // Set the layer value corresponding to each pipe 
                    var pipeIds = networkG.GetPipeIds();
                    // Ids that do not open as Pipe are skipped. Parts already on the target layer
                    // are not assigned again.
                    foreach (ObjectId pipId in pipeIds)
                    {
                        var pipe = transaction.GetObject(pipId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Pipe;
                        if (pipe != null && pipe.Layer != pipeLayer)
                        {
                            pipe.Layer = pipeLayer;
                        }

                    }
                    // Set the layer value corresponding to each structure 
                    var structureIds = networkG.GetStructureIds();
                    foreach (ObjectId strId in structureIds)
                    {
                        var str = transaction.GetObject(strId, OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Structure;
                        if (str != null && str.Layer != strLayer)
                        {
                            str.Layer = strLayer;
                        }
                    }
                    // Set the layer values in Network itself
                    networkG.StructurePlanLayerName = strLayer;
                    // The network's plan layer names are updated too, so SetPipe_StructureLayers
                    // falls back to these layers when the file has no row for this network.
                    networkG.PipePlanLayerName = pipeLayer;
                    // The file is written before Commit, so the row is saved even if Commit then
                    // fails.
                    saveInFile(networkValue.Name,pipeLayer,strLayer);
                    transaction.Commit();

                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // The AutoCAD runtime exception derives from System.Exception, so it must be
                // caught first or the general handler would take it.
                MessageBox.Show("AutoCAD Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("General Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// This method save the network name, pipe layer name, Structure layer name in PipeLayer.ini file
        /// </summary>
        /// <param name="nt"></param>
        /// <param name="pipeLayer"></param>
        /// <param name="structureLayer"></param>
        private void saveInFile(string nt, string pipeLayer, string structureLayer)
        {
            // Every row whose column 0 matches gets new layer values in memory, and the whole file
            // is rewritten from fileContent; otherwise one new row is appended. For example, with
            // a row "Storm,P1,S1", saving Storm with P2 and S2 turns it into "Storm,P2,S2", while
            // saving Sewer appends "Sewer,P2,S2".
            bool networkExists = false;
            // Store the value if the network is not already present in the text file
            if (fileContent != null && fileContent.Count() != 0)
            {
                foreach (string[] data in fileContent)
                {
                    if (data[0] == nt)
                    {
                        // Overwrite the pipe and structure layer values for the corresponsing network
                        data[1] = pipeLayer;
                        data[2] = structureLayer;
                        string stringContent = Functions.ArrayToString(fileContent);
                        System.IO.File.WriteAllText(filePath, stringContent);
                        MessageBox.Show("Layers are successfully saved in the file");
                        networkExists = true;
                    }

                }
            }
            if (!networkExists)
            {
                try
                {
                    // AppendText creates the file if it is missing and writes at its end, leaving
                    // the existing rows untouched.
                    using (System.IO.StreamWriter writer = System.IO.File.AppendText(filePath))
                    {
                        writer.WriteLine(nt + "," + pipeLayer + "," + structureLayer);
                    }
                    Console.WriteLine("New line added to the text file.");
                }
                catch (Exception ex) { MessageBox.Show("Error occured while adding layers to the text file."); }

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The combo boxes keep the default DropDown style, so the user can type a layer name that
        /// is not in the list, and ResetLayers then creates that layer.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.PipeCB = new System.Windows.Forms.ComboBox();
            this.StructureCB = new System.Windows.Forms.ComboBox();
            this.NetworkCB = new System.Windows.Forms.ComboBox();
            this.RelayerPipeButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.PipeCB);
            this.groupBox1.Controls.Add(this.StructureCB);
            this.groupBox1.Controls.Add(this.NetworkCB);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(405, 157);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters:";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Pipes:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 71);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Structures:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Network Filter:";
            // 
            // PipeCB
            // 
            this.PipeCB.FormattingEnabled = true;
            this.PipeCB.Location = new System.Drawing.Point(108, 109);
            this.PipeCB.Name = "PipeCB";
            this.PipeCB.Size = new System.Drawing.Size(291, 21);
            this.PipeCB.TabIndex = 2;
            // 
            // StructureCB
            // 
            this.StructureCB.FormattingEnabled = true;
            this.StructureCB.Location = new System.Drawing.Point(108, 63);
            this.StructureCB.Name = "StructureCB";
            this.StructureCB.Size = new System.Drawing.Size(291, 21);
            this.StructureCB.TabIndex = 1;
            // 
            // NetworkCB
            // 
            this.NetworkCB.FormattingEnabled = true;
            this.NetworkCB.Location = new System.Drawing.Point(108, 20);
            this.NetworkCB.Name = "NetworkCB";
            this.NetworkCB.Size = new System.Drawing.Size(291, 21);
            this.NetworkCB.TabIndex = 0;
            // 
            // RelayerPipeButton
            // 
            this.RelayerPipeButton.Location = new System.Drawing.Point(210, 176);
            this.RelayerPipeButton.Name = "RelayerPipeButton";
            this.RelayerPipeButton.Size = new System.Drawing.Size(207, 58);
            this.RelayerPipeButton.TabIndex = 1;
            this.RelayerPipeButton.Text = "Relayer Pipe Network Parts";
            this.RelayerPipeButton.UseVisualStyleBackColor = true;
            this.RelayerPipeButton.Click += new System.EventHandler(this.button1_Click);
            // 
            // ResetPipeNetworkLayers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(430, 246);
            this.Controls.Add(this.RelayerPipeButton);
            this.Controls.Add(this.groupBox1);
            this.Name = "ResetPipeNetworkLayers";
            this.Text = "Reset Pipe Network Layers";
            this.Load += new System.EventHandler(this.ResetPipeNetworkLayers_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
