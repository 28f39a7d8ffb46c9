namespace VELNODEX.MySoftware.Forms
{
    partial class RoadPVIs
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.EndStationTB = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.StartStationTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ProfileCB = new System.Windows.Forms.ComboBox();
            this.AlignName = new System.Windows.Forms.TextBox();
            this.PickAlignBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.AlignmentListBox = new System.Windows.Forms.CheckedListBox();
            this.ProfileNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SingleAlignBool = new System.Windows.Forms.RadioButton();
            this.BatchProcessBool = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.LabelStyleCB = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.IncrementTB = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.MarkerStyleCB = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.AddLabelsBool = new System.Windows.Forms.CheckBox();
            this.TextHeightTB = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.TextStyleCB = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.AddPVIBool = new System.Windows.Forms.CheckBox();
            this.pb1 = new System.Windows.Forms.ProgressBar();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.EndStationTB);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.StartStationTB);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.ProfileCB);
            this.groupBox1.Controls.Add(this.AlignName);
            this.groupBox1.Controls.Add(this.PickAlignBtn);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.AlignmentListBox);
            this.groupBox1.Controls.Add(this.ProfileNameTextBox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.SingleAlignBool);
            this.groupBox1.Controls.Add(this.BatchProcessBool);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(477, 307);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Alignments:";
            // 
            // EndStationTB
            // 
            this.EndStationTB.Location = new System.Drawing.Point(246, 240);
            this.EndStationTB.Name = "EndStationTB";
            this.EndStationTB.Size = new System.Drawing.Size(100, 20);
            this.EndStationTB.TabIndex = 13;
            this.EndStationTB.Tag = "";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(243, 224);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "End Station:";
            // 
            // StartStationTB
            // 
            this.StartStationTB.Location = new System.Drawing.Point(246, 196);
            this.StartStationTB.Name = "StartStationTB";
            this.StartStationTB.Size = new System.Drawing.Size(100, 20);
            this.StartStationTB.TabIndex = 11;
            this.StartStationTB.Tag = "";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(243, 180);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Start Station:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(243, 137);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Profile:";
            // 
            // ProfileCB
            // 
            this.ProfileCB.FormattingEnabled = true;
            this.ProfileCB.Location = new System.Drawing.Point(246, 156);
            this.ProfileCB.Name = "ProfileCB";
            this.ProfileCB.Size = new System.Drawing.Size(195, 21);
            this.ProfileCB.TabIndex = 8;
            // 
            // AlignName
            // 
            this.AlignName.Location = new System.Drawing.Point(246, 105);
            this.AlignName.Name = "AlignName";
            this.AlignName.Size = new System.Drawing.Size(195, 20);
            this.AlignName.TabIndex = 7;
            this.AlignName.Tag = "";
            this.AlignName.TextChanged += new System.EventHandler(this.AlignName_TextChanged);
            // 
            // PickAlignBtn
            // 
            this.PickAlignBtn.Location = new System.Drawing.Point(246, 53);
            this.PickAlignBtn.Name = "PickAlignBtn";
            this.PickAlignBtn.Size = new System.Drawing.Size(195, 40);
            this.PickAlignBtn.TabIndex = 6;
            this.PickAlignBtn.Text = "Pick Alignment";
            this.PickAlignBtn.UseVisualStyleBackColor = true;
            this.PickAlignBtn.Click += new System.EventHandler(this.PickAlignBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 105);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Alignments:";
            // 
            // AlignmentListBox
            // 
            this.AlignmentListBox.FormattingEnabled = true;
            this.AlignmentListBox.Location = new System.Drawing.Point(7, 121);
            this.AlignmentListBox.Name = "AlignmentListBox";
            this.AlignmentListBox.Size = new System.Drawing.Size(216, 139);
            this.AlignmentListBox.TabIndex = 4;
            this.AlignmentListBox.SelectedIndexChanged += new System.EventHandler(this.AlignmentListBox_SelectedIndexChanged);
            // 
            // ProfileNameTextBox
            // 
            this.ProfileNameTextBox.Location = new System.Drawing.Point(7, 70);
            this.ProfileNameTextBox.Name = "ProfileNameTextBox";
            this.ProfileNameTextBox.Size = new System.Drawing.Size(100, 20);
            this.ProfileNameTextBox.TabIndex = 3;
            this.ProfileNameTextBox.Tag = "";
            this.ProfileNameTextBox.Text = "FG";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Profile Name Match:";
            // 
            // SingleAlignBool
            // 
            this.SingleAlignBool.AutoSize = true;
            this.SingleAlignBool.Location = new System.Drawing.Point(246, 29);
            this.SingleAlignBool.Name = "SingleAlignBool";
            this.SingleAlignBool.Size = new System.Drawing.Size(144, 17);
            this.SingleAlignBool.TabIndex = 1;
            this.SingleAlignBool.TabStop = true;
            this.SingleAlignBool.Text = "Process Single Alignment";
            this.SingleAlignBool.UseVisualStyleBackColor = true;
            // 
            // BatchProcessBool
            // 
            this.BatchProcessBool.AutoSize = true;
            this.BatchProcessBool.Location = new System.Drawing.Point(7, 29);
            this.BatchProcessBool.Name = "BatchProcessBool";
            this.BatchProcessBool.Size = new System.Drawing.Size(133, 17);
            this.BatchProcessBool.TabIndex = 0;
            this.BatchProcessBool.TabStop = true;
            this.BatchProcessBool.Text = "Batch Process Multiple";
            this.BatchProcessBool.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.LabelStyleCB);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.IncrementTB);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.MarkerStyleCB);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.AddLabelsBool);
            this.groupBox2.Controls.Add(this.TextHeightTB);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.TextStyleCB);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.AddPVIBool);
            this.groupBox2.Location = new System.Drawing.Point(13, 336);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(477, 143);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Profile Design Options:";
            this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
            // 
            // LabelStyleCB
            // 
            this.LabelStyleCB.FormattingEnabled = true;
            this.LabelStyleCB.Location = new System.Drawing.Point(317, 104);
            this.LabelStyleCB.Name = "LabelStyleCB";
            this.LabelStyleCB.Size = new System.Drawing.Size(150, 21);
            this.LabelStyleCB.TabIndex = 21;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(246, 107);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(62, 13);
            this.label10.TabIndex = 20;
            this.label10.Text = "Label Style:";
            // 
            // IncrementTB
            // 
            this.IncrementTB.Location = new System.Drawing.Point(317, 51);
            this.IncrementTB.Name = "IncrementTB";
            this.IncrementTB.Size = new System.Drawing.Size(100, 20);
            this.IncrementTB.TabIndex = 19;
            this.IncrementTB.Tag = "";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(246, 54);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(57, 13);
            this.label8.TabIndex = 18;
            this.label8.Text = "Increment:";
            // 
            // MarkerStyleCB
            // 
            this.MarkerStyleCB.FormattingEnabled = true;
            this.MarkerStyleCB.Location = new System.Drawing.Point(317, 77);
            this.MarkerStyleCB.Name = "MarkerStyleCB";
            this.MarkerStyleCB.Size = new System.Drawing.Size(150, 21);
            this.MarkerStyleCB.TabIndex = 17;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(246, 80);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(69, 13);
            this.label9.TabIndex = 16;
            this.label9.Text = "Marker Style:";
            // 
            // AddLabelsBool
            // 
            this.AddLabelsBool.AutoSize = true;
            this.AddLabelsBool.Location = new System.Drawing.Point(246, 29);
            this.AddLabelsBool.Name = "AddLabelsBool";
            this.AddLabelsBool.Size = new System.Drawing.Size(162, 17);
            this.AddLabelsBool.TabIndex = 15;
            this.AddLabelsBool.Text = "Add Station Elevation Labels";
            this.AddLabelsBool.UseVisualStyleBackColor = true;
            // 
            // TextHeightTB
            // 
            this.TextHeightTB.Location = new System.Drawing.Point(81, 77);
            this.TextHeightTB.Name = "TextHeightTB";
            this.TextHeightTB.Size = new System.Drawing.Size(100, 20);
            this.TextHeightTB.TabIndex = 14;
            this.TextHeightTB.Tag = "";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 80);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 13);
            this.label7.TabIndex = 3;
            this.label7.Text = "Text Height:";
            // 
            // TextStyleCB
            // 
            this.TextStyleCB.FormattingEnabled = true;
            this.TextStyleCB.Location = new System.Drawing.Point(81, 50);
            this.TextStyleCB.Name = "TextStyleCB";
            this.TextStyleCB.Size = new System.Drawing.Size(150, 21);
            this.TextStyleCB.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 53);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(57, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Text Style:";
            // 
            // AddPVIBool
            // 
            this.AddPVIBool.AutoSize = true;
            this.AddPVIBool.Location = new System.Drawing.Point(10, 29);
            this.AddPVIBool.Name = "AddPVIBool";
            this.AddPVIBool.Size = new System.Drawing.Size(209, 17);
            this.AddPVIBool.TabIndex = 0;
            this.AddPVIBool.Text = "Add PVI Points, Flags and Text (Static)";
            this.AddPVIBool.UseVisualStyleBackColor = true;
            // 
            // pb1
            // 
            this.pb1.Location = new System.Drawing.Point(259, 503);
            this.pb1.Name = "pb1";
            this.pb1.Size = new System.Drawing.Size(231, 23);
            this.pb1.TabIndex = 2;
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Location = new System.Drawing.Point(20, 486);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(195, 40);
            this.ProcessBtn.TabIndex = 14;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(259, 484);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(51, 13);
            this.label11.TabIndex = 15;
            this.label11.Text = "Progress:";
            // 
            // RoadPVIs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(506, 545);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.pb1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "RoadPVIs";
            this.Text = "RoadPVIs";
            this.Load += new System.EventHandler(this.RoadPVIs_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox EndStationTB;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox StartStationTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox ProfileCB;
        private System.Windows.Forms.TextBox AlignName;
        private System.Windows.Forms.Button PickAlignBtn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox AlignmentListBox;
        private System.Windows.Forms.TextBox ProfileNameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton SingleAlignBool;
        private System.Windows.Forms.RadioButton BatchProcessBool;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox LabelStyleCB;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox IncrementTB;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox MarkerStyleCB;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox AddLabelsBool;
        private System.Windows.Forms.TextBox TextHeightTB;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox TextStyleCB;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox AddPVIBool;
        private System.Windows.Forms.ProgressBar pb1;
        private System.Windows.Forms.Button ProcessBtn;
        private System.Windows.Forms.Label label11;
    }
}
