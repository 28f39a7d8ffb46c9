using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ACDB = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using System.IO;
using System.Globalization;

namespace CydeVio.Map3DTools
{
    public class GenerateShapeFile : System.Windows.Forms.Form
    {

        Document doc = AcApp.DocumentManager.MdiActiveDocument;
        ACDB.Database db = AcApp.DocumentManager.MdiActiveDocument.Database;
        string fullFilePath = string.Empty;
        string[][] fileContent;

        //Get data from the drging
        List<Alignment> alignList = Functions.GetAlignments();
        List<Network> ntList = Functions.GetNetworkList();
        List<PointGroup> pointList = Functions.GetPointGroups();

        ShapeFileManager shpngFileMng = new ShapeFileManager();

        double xOffset = 0;
        double yOffset = 0;
        double scaleFactor = 1;
        double interval = 0.5;
        string directory = "";
        string txtFilePath = "";


        private System.ComponentModel.IContainer components = null;
        public GenerateShapeFile()
        {
            InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }


        private string[][] FindTxtFile()
        {
            try
            {
                txtFilePath = Functions.GetSettingFolderPath("ShapeFile.ini");
                return SplitContent(txtFilePath);
            }
            catch
            {
                MessageBox.Show("An error occurred while creating the text file.");
                return null;
            }
        }
        private string[][] SplitContent(string path)
        {
            string fileText = File.ReadAllText(path);

            if (fileText == null || fileText == "")
            {
                using (StreamWriter sw = new StreamWriter(path, false))
                {
                    sw.WriteLine("Easting X,0");
                    sw.WriteLine("Northing Y,0");
                    sw.WriteLine("Scale,1");
                    sw.WriteLine("Curve Interval Distance,0.5");
                }
            }
            var singleLines = fileText.Split(new string[] { "\n" }, StringSplitOptions.None);
            var splitContent = new string[singleLines.Length][];
            for (int b = 0; b < singleLines.Length; b++)
            {
                splitContent[b] = singleLines[b].Split(new string[] { "," }, StringSplitOptions.None);
            }

            return splitContent;
        }
        private void GenerateShapeFile_Load(object sender, EventArgs e)
        {
            IntervalTB.Text = "0.5";
            XOffsetTB.Text = "0";
            YOffsetTB.Text = "0";
            ScaleTB.Text = "1";

            fileContent = FindTxtFile();
            LocationTB.Text = Common.Functions.GetDrawingPath(db);
            FileNameTB.Text = Path.GetFileNameWithoutExtension(fullFilePath);
            //Set up data
            foreach (var group in pointList)
            {
                PtGroupCGB.Items.Add(group.Name);
            }
            foreach (var nt in ntList)
            {
                NtCGB.Items.Add(nt.Name);
            }
            foreach (var align in alignList)
            {
                AlignCGB.Items.Add(align.Name);
            }

            if (fileContent == null)
                return;

            foreach (var content in fileContent)
            {
                switch (content[0].TrimEnd())
                {
                    case "Easting X":
                        if (double.TryParse(content[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double inputEastingX))
                            XOffsetTB.Text = inputEastingX.ToString();
                        else XOffsetTB.Text = "0";
                        break;
                    case "Northing Y":
                        if (double.TryParse(content[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double inputNorthingY))
                            YOffsetTB.Text = inputNorthingY.ToString();
                        else YOffsetTB.Text = "0";
                        break;
                    case "Scale":
                        if (double.TryParse(content[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double scaleInput))
                            ScaleTB.Text = scaleInput.ToString();
                        else ScaleTB.Text = "1";
                        break;
                    case "Curve Interval Distance":
                        if (double.TryParse(content[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double interval))
                            IntervalTB.Text = interval.ToString();
                        else IntervalTB.Text = "0.5";
                        break;
                }
            }
        }

        private void LocationSelectionBTN_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.Description = "Select a folder to save the shapefile";
                fbd.ShowNewFolderButton = true;
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    LocationTB.Text = fbd.SelectedPath;
                    fullFilePath = Path.Combine(fbd.SelectedPath);
                }
            }
        }

        private void ProcessBTN_Click(object sender, EventArgs e)
        {
            bool success = true;

            try
            {
                double.TryParse(ScaleTB.Text, out scaleFactor);
                double.TryParse(XOffsetTB.Text, out xOffset);
                double.TryParse(YOffsetTB.Text, out yOffset);
                double.TryParse(IntervalTB.Text, out interval);

                if(scaleFactor == 0)
                {
                    scaleFactor = 1;
                }
                if(interval <= 0)
                {
                    interval = 0.5;
                }

                if (string.IsNullOrEmpty(FileNameTB.Text))
                {
                    MessageBox.Show("Please enter your file name.");
                    return;
                }
                fullFilePath = LocationTB.Text;

                success &= GenerateAlignSHP(xOffset, yOffset, scaleFactor);
                success &= GenerateNtSHP(xOffset, yOffset, scaleFactor);
                success &= GeneratePointGroupSHP(xOffset, yOffset, scaleFactor);

                if (success)
                {
                    SaveInFile();
                    MessageBox.Show("The files have been successfully generated.");
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Something went wrong. Please try again.");
                }
                   
            }
            catch
            {
                MessageBox.Show("Something went wrong. Please try again.");
            }
        }
        private bool GenerateNtSHP(double xOffset, double yOffset, double scaleFactor)
        {
            ShapeFileManager mng = new ShapeFileManager();
            bool success = true;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (String selectedItem in NtCGB.CheckedItems)
                {
                    Network selectedNetwork = Functions.GetNetworkByName(selectedItem);

                    if (selectedNetwork != null)
                    {
                        List<Pipe> pipeList = Functions.GetPipeList(selectedNetwork);
                        List<Structure> strList = Functions.GetStructureList(selectedNetwork);

                        if (strList.Count > 0 && pipeList.Count > 0)
                        {
                            List<Autodesk.AutoCAD.DatabaseServices.Entity> pipesEntities = new List<Autodesk.AutoCAD.DatabaseServices.Entity>();
                            List<Autodesk.AutoCAD.DatabaseServices.Entity> structureEntities = new List<Autodesk.AutoCAD.DatabaseServices.Entity>();

                            foreach (var pipe in pipeList)
                            {
                                var pipeEntity = tr.GetObject(pipe.ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                pipesEntities.Add(pipeEntity);
                            }
                            foreach (var str in strList)
                            {
                                var strEntity = tr.GetObject(str.ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                structureEntities.Add(strEntity);
                            }


                            string filePath = fullFilePath + "\\" + FileNameTB.Text + " " + selectedItem;

                            try
                            {
                                mng.ExportToShapeFile(pipesEntities, "Pipe", "", filePath + " Pipe.shp", xOffset, yOffset, scaleFactor, interval);
                            }
                            catch
                            {
                                success = false;
                            }
                            try
                            {
                                mng.ExportToShapeFile(structureEntities, "Structure", "", filePath + " Structure.shp", xOffset, yOffset, scaleFactor, interval);
                            }
                            catch
                            {
                                success = false;
                            }
                        }
                    }
                }
            }
            return success;
        }

        private bool GeneratePointGroupSHP(double xOffset, double yOffset, double sclaeFactor)
        {
            ShapeFileManager mng = new ShapeFileManager();
            bool success = true;
            List<PointGroup> selectedGroups = new List<PointGroup>();

            string filePath = fullFilePath + "\\" + FileNameTB.Text;

            //Get points fromselected item
            foreach (string groups in PtGroupCGB.CheckedItems)
            {
                var selectedGroup = pointList.FirstOrDefault(x => x.Name == groups);
                selectedGroups.Add(selectedGroup);
            }
            if (selectedGroups.Count != 0)
            {
                try
                {
                    foreach (var group in selectedGroups)
                    {
                        List<Autodesk.AutoCAD.DatabaseServices.Entity> ptGroupEntities = Functions.GetPointsfromPointGroup(group);


                        if (ptGroupEntities.Count != 0)
                        {
                            mng.ExportToShapeFile(ptGroupEntities, "CogoPoint", "", filePath + " - CogoPoint - " + group.Name + ".shp", xOffset, yOffset, scaleFactor, interval);
                        }
                        else
                        {
                            MessageBox.Show(group.Name + " has zero points");
                        }
                    }
                }
                catch
                {
                    success = false;
                }

            }
            return success;
        }

        private bool GenerateAlignSHP(double xOffset, double yOffset, double sclaeFactor)
        {
            ShapeFileManager mng = new ShapeFileManager();
            bool success = true;

            string filePath = fullFilePath + "\\" + FileNameTB.Text;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (String selectedItem in AlignCGB.CheckedItems)
                {
                    Alignment align = Functions.GetAlignmentByName(selectedItem);
                    var alignEntity = tr.GetObject(align.ObjectId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                    List<Autodesk.AutoCAD.DatabaseServices.Entity> alignEntities = new List<Autodesk.AutoCAD.DatabaseServices.Entity>()
                        {
                            alignEntity
                        };
                    try
                    {
                        mng.ExportToShapeFile(alignEntities, "Alignment", "", filePath + " Alignment - " + align.Name + ".shp", xOffset, yOffset, scaleFactor, interval);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Failed to generate shapefile: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        success = false;
                    }
                }
            }
            return success;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.LocationSelectionBTN = new System.Windows.Forms.Button();
            this.LocationTB = new System.Windows.Forms.TextBox();
            this.FileNameTB = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ProcessBTN = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.PtCancelAllBtn = new System.Windows.Forms.Button();
            this.PtSelectAllBtn = new System.Windows.Forms.Button();
            this.NtCancelAllBtn = new System.Windows.Forms.Button();
            this.NtSelectAllBtn = new System.Windows.Forms.Button();
            this.AlignCancelAllBtn = new System.Windows.Forms.Button();
            this.AlignSelectAllBtn = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.PtGroupCGB = new System.Windows.Forms.CheckedListBox();
            this.NtCGB = new System.Windows.Forms.CheckedListBox();
            this.AlignCGB = new System.Windows.Forms.CheckedListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.XOffsetTB = new System.Windows.Forms.TextBox();
            this.YOffsetTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ScaleTB = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.IntervalTB = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LocationSelectionBTN);
            this.groupBox1.Controls.Add(this.LocationTB);
            this.groupBox1.Controls.Add(this.FileNameTB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(494, 248);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(451, 179);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Export FIle:";
            // 
            // LocationSelectionBTN
            // 
            this.LocationSelectionBTN.Location = new System.Drawing.Point(410, 111);
            this.LocationSelectionBTN.Name = "LocationSelectionBTN";
            this.LocationSelectionBTN.Size = new System.Drawing.Size(30, 23);
            this.LocationSelectionBTN.TabIndex = 4;
            this.LocationSelectionBTN.Text = "...";
            this.LocationSelectionBTN.UseVisualStyleBackColor = true;
            this.LocationSelectionBTN.Click += new System.EventHandler(this.LocationSelectionBTN_Click);
            // 
            // LocationTB
            // 
            this.LocationTB.Location = new System.Drawing.Point(142, 111);
            this.LocationTB.Name = "LocationTB";
            this.LocationTB.Size = new System.Drawing.Size(262, 20);
            this.LocationTB.TabIndex = 3;
            // 
            // FileNameTB
            // 
            this.FileNameTB.Location = new System.Drawing.Point(142, 42);
            this.FileNameTB.Name = "FileNameTB";
            this.FileNameTB.Size = new System.Drawing.Size(262, 20);
            this.FileNameTB.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(41, 114);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Location:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(41, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(86, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "File Name Prefix:";
            // 
            // ProcessBTN
            // 
            this.ProcessBTN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBTN.Location = new System.Drawing.Point(779, 434);
            this.ProcessBTN.Name = "ProcessBTN";
            this.ProcessBTN.Size = new System.Drawing.Size(166, 37);
            this.ProcessBTN.TabIndex = 2;
            this.ProcessBTN.Text = "Process";
            this.ProcessBTN.UseVisualStyleBackColor = true;
            this.ProcessBTN.Click += new System.EventHandler(this.ProcessBTN_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.PtCancelAllBtn);
            this.groupBox2.Controls.Add(this.PtSelectAllBtn);
            this.groupBox2.Controls.Add(this.NtCancelAllBtn);
            this.groupBox2.Controls.Add(this.NtSelectAllBtn);
            this.groupBox2.Controls.Add(this.AlignCancelAllBtn);
            this.groupBox2.Controls.Add(this.AlignSelectAllBtn);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.PtGroupCGB);
            this.groupBox2.Controls.Add(this.NtCGB);
            this.groupBox2.Controls.Add(this.AlignCGB);
            this.groupBox2.Location = new System.Drawing.Point(12, 13);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(476, 414);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Selection:";
            // 
            // PtCancelAllBtn
            // 
            this.PtCancelAllBtn.Location = new System.Drawing.Point(393, 285);
            this.PtCancelAllBtn.Name = "PtCancelAllBtn";
            this.PtCancelAllBtn.Size = new System.Drawing.Size(75, 23);
            this.PtCancelAllBtn.TabIndex = 17;
            this.PtCancelAllBtn.Text = "Select None";
            this.PtCancelAllBtn.UseVisualStyleBackColor = true;
            this.PtCancelAllBtn.Click += new System.EventHandler(this.PtCancelAllBtn_Click);
            // 
            // PtSelectAllBtn
            // 
            this.PtSelectAllBtn.Location = new System.Drawing.Point(393, 256);
            this.PtSelectAllBtn.Name = "PtSelectAllBtn";
            this.PtSelectAllBtn.Size = new System.Drawing.Size(75, 23);
            this.PtSelectAllBtn.TabIndex = 16;
            this.PtSelectAllBtn.Text = "Select All";
            this.PtSelectAllBtn.UseVisualStyleBackColor = true;
            this.PtSelectAllBtn.Click += new System.EventHandler(this.PtSelectAllBtn_Click);
            // 
            // NtCancelAllBtn
            // 
            this.NtCancelAllBtn.Location = new System.Drawing.Point(393, 173);
            this.NtCancelAllBtn.Name = "NtCancelAllBtn";
            this.NtCancelAllBtn.Size = new System.Drawing.Size(75, 23);
            this.NtCancelAllBtn.TabIndex = 15;
            this.NtCancelAllBtn.Text = "Select None";
            this.NtCancelAllBtn.UseVisualStyleBackColor = true;
            this.NtCancelAllBtn.Click += new System.EventHandler(this.NtCancelAllBtn_Click);
            // 
            // NtSelectAllBtn
            // 
            this.NtSelectAllBtn.Location = new System.Drawing.Point(393, 144);
            this.NtSelectAllBtn.Name = "NtSelectAllBtn";
            this.NtSelectAllBtn.Size = new System.Drawing.Size(75, 23);
            this.NtSelectAllBtn.TabIndex = 14;
            this.NtSelectAllBtn.Text = "Select All";
            this.NtSelectAllBtn.UseVisualStyleBackColor = true;
            this.NtSelectAllBtn.Click += new System.EventHandler(this.NtSelectAllBtn_Click);
            // 
            // AlignCancelAllBtn
            // 
            this.AlignCancelAllBtn.Location = new System.Drawing.Point(393, 62);
            this.AlignCancelAllBtn.Name = "AlignCancelAllBtn";
            this.AlignCancelAllBtn.Size = new System.Drawing.Size(75, 23);
            this.AlignCancelAllBtn.TabIndex = 13;
            this.AlignCancelAllBtn.Text = "Select None";
            this.AlignCancelAllBtn.UseVisualStyleBackColor = true;
            this.AlignCancelAllBtn.Click += new System.EventHandler(this.AlignCancelAllBtn_Click);
            // 
            // AlignSelectAllBtn
            // 
            this.AlignSelectAllBtn.Location = new System.Drawing.Point(393, 33);
            this.AlignSelectAllBtn.Name = "AlignSelectAllBtn";
            this.AlignSelectAllBtn.Size = new System.Drawing.Size(75, 23);
            this.AlignSelectAllBtn.TabIndex = 12;
            this.AlignSelectAllBtn.Text = "Select All";
            this.AlignSelectAllBtn.UseVisualStyleBackColor = true;
            this.AlignSelectAllBtn.Click += new System.EventHandler(this.AlignSelectAllBtn_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(21, 256);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(71, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Point Groups:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(21, 144);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(79, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Pipe Networks:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(21, 33);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Alignments:";
            // 
            // PtGroupCGB
            // 
            this.PtGroupCGB.FormattingEnabled = true;
            this.PtGroupCGB.Location = new System.Drawing.Point(142, 256);
            this.PtGroupCGB.Name = "PtGroupCGB";
            this.PtGroupCGB.Size = new System.Drawing.Size(245, 94);
            this.PtGroupCGB.TabIndex = 5;
            // 
            // NtCGB
            // 
            this.NtCGB.FormattingEnabled = true;
            this.NtCGB.Location = new System.Drawing.Point(142, 144);
            this.NtCGB.Name = "NtCGB";
            this.NtCGB.Size = new System.Drawing.Size(245, 94);
            this.NtCGB.TabIndex = 4;
            // 
            // AlignCGB
            // 
            this.AlignCGB.FormattingEnabled = true;
            this.AlignCGB.Location = new System.Drawing.Point(142, 33);
            this.AlignCGB.Name = "AlignCGB";
            this.AlignCGB.Size = new System.Drawing.Size(245, 94);
            this.AlignCGB.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(44, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Easting (X):";
            // 
            // XOffsetTB
            // 
            this.XOffsetTB.Location = new System.Drawing.Point(171, 33);
            this.XOffsetTB.Name = "XOffsetTB";
            this.XOffsetTB.Size = new System.Drawing.Size(233, 20);
            this.XOffsetTB.TabIndex = 7;
            // 
            // YOffsetTB
            // 
            this.YOffsetTB.Location = new System.Drawing.Point(171, 85);
            this.YOffsetTB.Name = "YOffsetTB";
            this.YOffsetTB.Size = new System.Drawing.Size(233, 20);
            this.YOffsetTB.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(44, 88);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Northing (Y):";
            this.label4.Click += new System.EventHandler(this.label4_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.IntervalTB);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.ScaleTB);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.YOffsetTB);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.XOffsetTB);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Location = new System.Drawing.Point(494, 13);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(451, 229);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Offset Coordinates:";
            // 
            // ScaleTB
            // 
            this.ScaleTB.Location = new System.Drawing.Point(171, 137);
            this.ScaleTB.Name = "ScaleTB";
            this.ScaleTB.Size = new System.Drawing.Size(233, 20);
            this.ScaleTB.TabIndex = 11;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(44, 140);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(70, 13);
            this.label8.TabIndex = 10;
            this.label8.Text = "Scale Factor:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(41, 45);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(0, 13);
            this.label9.TabIndex = 0;
            // 
            // IntervalTB
            // 
            this.IntervalTB.Location = new System.Drawing.Point(171, 186);
            this.IntervalTB.Name = "IntervalTB";
            this.IntervalTB.Size = new System.Drawing.Size(233, 20);
            this.IntervalTB.TabIndex = 13;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(44, 189);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(121, 13);
            this.label10.TabIndex = 12;
            this.label10.Text = "Curve Interval Distance:";
            // 
            // GenerateShapeFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(970, 485);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.ProcessBTN);
            this.Controls.Add(this.groupBox1);
            this.Name = "GenerateShapeFile";
            this.Text = "Generate Shape File";
            this.Load += new System.EventHandler(this.GenerateShapeFile_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        private void label4_Click(object sender, EventArgs e)
        {

        }

        private void SelectionChanged(CheckedListBox fieldName, bool selectAll)
        {
            for (int b = 0; b < fieldName.Items.Count; b++)
            {
                fieldName.SetItemChecked(b, selectAll);
            }
        }

        private void AlignSelectAllBtn_Click(object sender, EventArgs e)
        {
            SelectionChanged(AlignCGB, true);
        }

        private void AlignCancelAllBtn_Click(object sender, EventArgs e)
        {
            SelectionChanged(AlignCGB, false);
        }

        private void NtSelectAllBtn_Click(object sender, EventArgs e)
        {
            SelectionChanged(NtCGB, true);
        }

        private void NtCancelAllBtn_Click(object sender, EventArgs e)
        {
            SelectionChanged(NtCGB, false);
        }

        private void PtSelectAllBtn_Click(object sender, EventArgs e)
        {
            SelectionChanged(PtGroupCGB, true);
        }

        private void PtCancelAllBtn_Click(object sender, EventArgs e)
        {
            SelectionChanged(PtGroupCGB, false);
        }

        

        private void SaveInFile()
        {
            string designName = "ShapeFile";
            List<string> content = new List<string>();
            if (!string.IsNullOrWhiteSpace(designName))
            {
                string filePath = txtFilePath;
                for (int i = 0; i < 4; i++)
                {
                    var txt = "";
                    switch (i)
                    {
                        case 0:
                            txt += string.Format(CultureInfo.InvariantCulture, "Easting X , {0}", xOffset);
                            break;
                        case 1:
                            txt += string.Format(CultureInfo.InvariantCulture, "Northing Y , {0}", yOffset);
                            break;
                        case 2:
                            txt += string.Format(CultureInfo.InvariantCulture, "Scale , {0}", scaleFactor);
                            break;
                        case 3:
                            txt += string.Format(CultureInfo.InvariantCulture, "Curve Interval Distance , {0}", interval);
                            break;
                    }
                    content.Add(txt);
                }
                System.IO.File.WriteAllText(filePath, string.Join("\n", content));
            }
            else MessageBox.Show("Design Name is Empty");
        }
        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button LocationSelectionBTN;
        private System.Windows.Forms.TextBox LocationTB;
        private System.Windows.Forms.TextBox FileNameTB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ProcessBTN;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckedListBox PtGroupCGB;
        private System.Windows.Forms.CheckedListBox NtCGB;
        private System.Windows.Forms.CheckedListBox AlignCGB;
        private System.Windows.Forms.TextBox YOffsetTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox XOffsetTB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox ScaleTB;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button AlignCancelAllBtn;
        private System.Windows.Forms.Button AlignSelectAllBtn;
        private System.Windows.Forms.Button PtCancelAllBtn;
        private System.Windows.Forms.Button PtSelectAllBtn;
        private System.Windows.Forms.Button NtCancelAllBtn;
        private System.Windows.Forms.Button NtSelectAllBtn;
        private System.Windows.Forms.TextBox IntervalTB;
        private System.Windows.Forms.Label label10;
    }
}
