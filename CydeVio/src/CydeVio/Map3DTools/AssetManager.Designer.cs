namespace CydeVio.Map3DTools
{
    partial class AssetManager
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ProcessBTN = new System.Windows.Forms.Button();
            this.LoadAssetListBTN = new System.Windows.Forms.Button();
            this.ClearAssetListBTN = new System.Windows.Forms.Button();
            this.SaveAssetBTN = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.LocationLabel = new System.Windows.Forms.Label();
            this.AssetMngTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.SelectAllCB = new System.Windows.Forms.CheckBox();
            this.RemoveAssetBtn = new System.Windows.Forms.Button();
            this.AssetLayerListCBL = new System.Windows.Forms.CheckedListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.BlockTableCBL = new System.Windows.Forms.CheckedListBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.ObjectTableCBL = new System.Windows.Forms.CheckedListBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.AssetTypeCB = new System.Windows.Forms.ComboBox();
            this.LayerCB = new System.Windows.Forms.ComboBox();
            this.PickBtn = new System.Windows.Forms.Button();
            this.ObjTypeCB = new System.Windows.Forms.ComboBox();
            this.BlockNameTB = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.AssetNameTB = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.AddAssetBtn = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.IntervalTB = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.ScaleTB = new System.Windows.Forms.TextBox();
            this.EastingOffsetTB = new System.Windows.Forms.TextBox();
            this.NorthingOffsetTB = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.ExportPathLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.SetExportPathBtn = new System.Windows.Forms.Button();
            this.AssetMngTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // ProcessBTN
            // 
            this.ProcessBTN.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ProcessBTN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBTN.Location = new System.Drawing.Point(312, 12);
            this.ProcessBTN.Name = "ProcessBTN";
            this.ProcessBTN.Size = new System.Drawing.Size(283, 28);
            this.ProcessBTN.TabIndex = 1;
            this.ProcessBTN.Text = "Export to Shape Files";
            this.ProcessBTN.UseVisualStyleBackColor = false;
            this.ProcessBTN.Click += new System.EventHandler(this.ProcessBTN_Click);
            // 
            // LoadAssetListBTN
            // 
            this.LoadAssetListBTN.BackColor = System.Drawing.SystemColors.ControlLight;
            this.LoadAssetListBTN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoadAssetListBTN.Location = new System.Drawing.Point(278, 50);
            this.LoadAssetListBTN.Name = "LoadAssetListBTN";
            this.LoadAssetListBTN.Size = new System.Drawing.Size(114, 28);
            this.LoadAssetListBTN.TabIndex = 4;
            this.LoadAssetListBTN.Text = "Load Asset File";
            this.LoadAssetListBTN.UseVisualStyleBackColor = false;
            this.LoadAssetListBTN.Click += new System.EventHandler(this.LoadAssetListBTN_Click);
            // 
            // ClearAssetListBTN
            // 
            this.ClearAssetListBTN.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ClearAssetListBTN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClearAssetListBTN.Location = new System.Drawing.Point(423, 50);
            this.ClearAssetListBTN.Name = "ClearAssetListBTN";
            this.ClearAssetListBTN.Size = new System.Drawing.Size(111, 28);
            this.ClearAssetListBTN.TabIndex = 5;
            this.ClearAssetListBTN.Text = "Clear Assets";
            this.ClearAssetListBTN.UseVisualStyleBackColor = false;
            this.ClearAssetListBTN.Click += new System.EventHandler(this.ClearAssetListBTN_Click);
            // 
            // SaveAssetBTN
            // 
            this.SaveAssetBTN.BackColor = System.Drawing.SystemColors.ControlLight;
            this.SaveAssetBTN.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveAssetBTN.Location = new System.Drawing.Point(278, 84);
            this.SaveAssetBTN.Name = "SaveAssetBTN";
            this.SaveAssetBTN.Size = new System.Drawing.Size(114, 28);
            this.SaveAssetBTN.TabIndex = 6;
            this.SaveAssetBTN.Text = "Save Asset File";
            this.SaveAssetBTN.UseVisualStyleBackColor = false;
            this.SaveAssetBTN.Click += new System.EventHandler(this.SaveAssetBTN_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(28, 52);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(95, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "XML File Location:";
            // 
            // LocationLabel
            // 
            this.LocationLabel.Location = new System.Drawing.Point(158, 52);
            this.LocationLabel.Name = "LocationLabel";
            this.LocationLabel.Size = new System.Drawing.Size(437, 23);
            this.LocationLabel.TabIndex = 16;
            this.LocationLabel.Text = "d";
            // 
            // AssetMngTab
            // 
            this.AssetMngTab.Controls.Add(this.tabPage1);
            this.AssetMngTab.Controls.Add(this.tabPage2);
            this.AssetMngTab.Location = new System.Drawing.Point(21, 97);
            this.AssetMngTab.Name = "AssetMngTab";
            this.AssetMngTab.SelectedIndex = 0;
            this.AssetMngTab.Size = new System.Drawing.Size(578, 608);
            this.AssetMngTab.TabIndex = 17;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.AddAssetBtn);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(570, 582);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.SelectAllCB);
            this.groupBox2.Controls.Add(this.SaveAssetBTN);
            this.groupBox2.Controls.Add(this.ClearAssetListBTN);
            this.groupBox2.Controls.Add(this.LoadAssetListBTN);
            this.groupBox2.Controls.Add(this.RemoveAssetBtn);
            this.groupBox2.Controls.Add(this.AssetLayerListCBL);
            this.groupBox2.Location = new System.Drawing.Point(6, 15);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(558, 185);
            this.groupBox2.TabIndex = 20;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Current Asset Layers:";
            // 
            // SelectAllCB
            // 
            this.SelectAllCB.AutoSize = true;
            this.SelectAllCB.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelectAllCB.Location = new System.Drawing.Point(7, 27);
            this.SelectAllCB.Name = "SelectAllCB";
            this.SelectAllCB.Size = new System.Drawing.Size(182, 17);
            this.SelectAllCB.TabIndex = 19;
            this.SelectAllCB.Text = "Select All The Asset Layers";
            this.SelectAllCB.UseVisualStyleBackColor = true;
            // 
            // RemoveAssetBtn
            // 
            this.RemoveAssetBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.RemoveAssetBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RemoveAssetBtn.Location = new System.Drawing.Point(423, 84);
            this.RemoveAssetBtn.Name = "RemoveAssetBtn";
            this.RemoveAssetBtn.Size = new System.Drawing.Size(111, 28);
            this.RemoveAssetBtn.TabIndex = 21;
            this.RemoveAssetBtn.Text = "Remove Asset";
            this.RemoveAssetBtn.UseVisualStyleBackColor = false;
            this.RemoveAssetBtn.Click += new System.EventHandler(this.RemoveAssetBtn_Click_1);
            // 
            // AssetLayerListCBL
            // 
            this.AssetLayerListCBL.FormattingEnabled = true;
            this.AssetLayerListCBL.Location = new System.Drawing.Point(7, 50);
            this.AssetLayerListCBL.Name = "AssetLayerListCBL";
            this.AssetLayerListCBL.Size = new System.Drawing.Size(250, 124);
            this.AssetLayerListCBL.TabIndex = 17;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox5);
            this.groupBox1.Controls.Add(this.groupBox4);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Location = new System.Drawing.Point(6, 206);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(558, 329);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Define New Object:";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.BlockTableCBL);
            this.groupBox5.Location = new System.Drawing.Point(282, 178);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(252, 135);
            this.groupBox5.TabIndex = 24;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Block Attributes:";
            // 
            // BlockTableCBL
            // 
            this.BlockTableCBL.FormattingEnabled = true;
            this.BlockTableCBL.Location = new System.Drawing.Point(19, 20);
            this.BlockTableCBL.Name = "BlockTableCBL";
            this.BlockTableCBL.Size = new System.Drawing.Size(214, 109);
            this.BlockTableCBL.TabIndex = 1;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.ObjectTableCBL);
            this.groupBox4.Location = new System.Drawing.Point(23, 178);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(252, 135);
            this.groupBox4.TabIndex = 23;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Object Data Table:";
            // 
            // ObjectTableCBL
            // 
            this.ObjectTableCBL.FormattingEnabled = true;
            this.ObjectTableCBL.Location = new System.Drawing.Point(20, 20);
            this.ObjectTableCBL.Name = "ObjectTableCBL";
            this.ObjectTableCBL.Size = new System.Drawing.Size(214, 109);
            this.ObjectTableCBL.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.AssetTypeCB);
            this.groupBox3.Controls.Add(this.LayerCB);
            this.groupBox3.Controls.Add(this.PickBtn);
            this.groupBox3.Controls.Add(this.ObjTypeCB);
            this.groupBox3.Controls.Add(this.BlockNameTB);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.AssetNameTB);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox3.Location = new System.Drawing.Point(23, 19);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(508, 142);
            this.groupBox3.TabIndex = 22;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Filter:";
            // 
            // AssetTypeCB
            // 
            this.AssetTypeCB.FormattingEnabled = true;
            this.AssetTypeCB.Location = new System.Drawing.Point(97, 68);
            this.AssetTypeCB.Name = "AssetTypeCB";
            this.AssetTypeCB.Size = new System.Drawing.Size(137, 23);
            this.AssetTypeCB.TabIndex = 26;
            // 
            // LayerCB
            // 
            this.LayerCB.FormattingEnabled = true;
            this.LayerCB.Location = new System.Drawing.Point(337, 68);
            this.LayerCB.Name = "LayerCB";
            this.LayerCB.Size = new System.Drawing.Size(153, 23);
            this.LayerCB.TabIndex = 27;
            // 
            // PickBtn
            // 
            this.PickBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.PickBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PickBtn.Location = new System.Drawing.Point(19, 107);
            this.PickBtn.Name = "PickBtn";
            this.PickBtn.Size = new System.Drawing.Size(215, 24);
            this.PickBtn.TabIndex = 19;
            this.PickBtn.Text = "Pick Object";
            this.PickBtn.UseVisualStyleBackColor = false;
            this.PickBtn.Click += new System.EventHandler(this.PickBtn_Click_1);
            // 
            // ObjTypeCB
            // 
            this.ObjTypeCB.FormattingEnabled = true;
            this.ObjTypeCB.Location = new System.Drawing.Point(337, 33);
            this.ObjTypeCB.Name = "ObjTypeCB";
            this.ObjTypeCB.Size = new System.Drawing.Size(153, 23);
            this.ObjTypeCB.TabIndex = 26;
            // 
            // BlockNameTB
            // 
            this.BlockNameTB.Enabled = false;
            this.BlockNameTB.Location = new System.Drawing.Point(337, 101);
            this.BlockNameTB.Name = "BlockNameTB";
            this.BlockNameTB.Size = new System.Drawing.Size(153, 21);
            this.BlockNameTB.TabIndex = 23;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(251, 107);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 15);
            this.label3.TabIndex = 25;
            this.label3.Text = "Block Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(251, 71);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 15);
            this.label2.TabIndex = 24;
            this.label2.Text = "Layer Name:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 71);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 15);
            this.label4.TabIndex = 25;
            this.label4.Text = "Asset Type:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(254, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 15);
            this.label1.TabIndex = 23;
            this.label1.Text = "Object Type:";
            // 
            // AssetNameTB
            // 
            this.AssetNameTB.Location = new System.Drawing.Point(97, 32);
            this.AssetNameTB.Name = "AssetNameTB";
            this.AssetNameTB.Size = new System.Drawing.Size(137, 21);
            this.AssetNameTB.TabIndex = 16;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(16, 35);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(76, 15);
            this.label7.TabIndex = 15;
            this.label7.Text = "Asset Name:";
            // 
            // AddAssetBtn
            // 
            this.AddAssetBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.AddAssetBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AddAssetBtn.Location = new System.Drawing.Point(48, 547);
            this.AddAssetBtn.Name = "AddAssetBtn";
            this.AddAssetBtn.Size = new System.Drawing.Size(473, 28);
            this.AddAssetBtn.TabIndex = 20;
            this.AddAssetBtn.Text = "Add Asset";
            this.AddAssetBtn.UseVisualStyleBackColor = false;
            this.AddAssetBtn.Click += new System.EventHandler(this.AddAssetBtn_Click_1);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox7);
            this.tabPage2.Controls.Add(this.groupBox6);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(570, 582);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.IntervalTB);
            this.groupBox7.Controls.Add(this.label13);
            this.groupBox7.Location = new System.Drawing.Point(75, 203);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(418, 105);
            this.groupBox7.TabIndex = 6;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Polyline / Curve Intervals:";
            // 
            // IntervalTB
            // 
            this.IntervalTB.Location = new System.Drawing.Point(132, 48);
            this.IntervalTB.Name = "IntervalTB";
            this.IntervalTB.Size = new System.Drawing.Size(234, 20);
            this.IntervalTB.TabIndex = 3;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(36, 51);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(90, 13);
            this.label13.TabIndex = 0;
            this.label13.Text = "Interval Distance:";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.ScaleTB);
            this.groupBox6.Controls.Add(this.EastingOffsetTB);
            this.groupBox6.Controls.Add(this.NorthingOffsetTB);
            this.groupBox6.Controls.Add(this.label10);
            this.groupBox6.Controls.Add(this.label9);
            this.groupBox6.Controls.Add(this.label5);
            this.groupBox6.Location = new System.Drawing.Point(75, 36);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(418, 147);
            this.groupBox6.TabIndex = 0;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Coordinate Offset:";
            // 
            // ScaleTB
            // 
            this.ScaleTB.Location = new System.Drawing.Point(120, 112);
            this.ScaleTB.Name = "ScaleTB";
            this.ScaleTB.Size = new System.Drawing.Size(246, 20);
            this.ScaleTB.TabIndex = 5;
            // 
            // EastingOffsetTB
            // 
            this.EastingOffsetTB.Location = new System.Drawing.Point(120, 73);
            this.EastingOffsetTB.Name = "EastingOffsetTB";
            this.EastingOffsetTB.Size = new System.Drawing.Size(246, 20);
            this.EastingOffsetTB.TabIndex = 4;
            // 
            // NorthingOffsetTB
            // 
            this.NorthingOffsetTB.Location = new System.Drawing.Point(120, 35);
            this.NorthingOffsetTB.Name = "NorthingOffsetTB";
            this.NorthingOffsetTB.Size = new System.Drawing.Size(246, 20);
            this.NorthingOffsetTB.TabIndex = 3;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(40, 115);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(37, 13);
            this.label10.TabIndex = 2;
            this.label10.Text = "Scale:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(36, 76);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(45, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "Easting:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(36, 38);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Northing:";
            // 
            // ExportPathLabel
            // 
            this.ExportPathLabel.Location = new System.Drawing.Point(158, 75);
            this.ExportPathLabel.Name = "ExportPathLabel";
            this.ExportPathLabel.Size = new System.Drawing.Size(437, 40);
            this.ExportPathLabel.TabIndex = 19;
            this.ExportPathLabel.Text = "ex";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(28, 75);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(116, 13);
            this.label8.TabIndex = 18;
            this.label8.Text = "Export Folder Location:";
            // 
            // SetExportPathBtn
            // 
            this.SetExportPathBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.SetExportPathBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetExportPathBtn.Location = new System.Drawing.Point(21, 12);
            this.SetExportPathBtn.Name = "SetExportPathBtn";
            this.SetExportPathBtn.Size = new System.Drawing.Size(285, 28);
            this.SetExportPathBtn.TabIndex = 20;
            this.SetExportPathBtn.Text = "Set Export Folder";
            this.SetExportPathBtn.UseVisualStyleBackColor = false;
            this.SetExportPathBtn.Click += new System.EventHandler(this.SetExportPathBtn_Click);
            // 
            // AssetManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(621, 717);
            this.Controls.Add(this.SetExportPathBtn);
            this.Controls.Add(this.ExportPathLabel);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.AssetMngTab);
            this.Controls.Add(this.LocationLabel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ProcessBTN);
            this.Name = "AssetManager";
            this.Text = "Export Asset Layers";
            this.Load += new System.EventHandler(this.ExportODT_Load);
            this.AssetMngTab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button ProcessBTN;
        private System.Windows.Forms.Button LoadAssetListBTN;
        private System.Windows.Forms.Button ClearAssetListBTN;
        private System.Windows.Forms.Button SaveAssetBTN;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label LocationLabel;
        private System.Windows.Forms.TabControl AssetMngTab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckedListBox AssetLayerListCBL;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button RemoveAssetBtn;
        private System.Windows.Forms.Button AddAssetBtn;
        private System.Windows.Forms.Button PickBtn;
        private System.Windows.Forms.TextBox AssetNameTB;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox SelectAllCB;
        private System.Windows.Forms.ComboBox AssetTypeCB;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckedListBox BlockTableCBL;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckedListBox ObjectTableCBL;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox LayerCB;
        private System.Windows.Forms.ComboBox ObjTypeCB;
        private System.Windows.Forms.TextBox BlockNameTB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ExportPathLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button SetExportPathBtn;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.TextBox IntervalTB;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox ScaleTB;
        private System.Windows.Forms.TextBox EastingOffsetTB;
        private System.Windows.Forms.TextBox NorthingOffsetTB;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label5;
    }
}
