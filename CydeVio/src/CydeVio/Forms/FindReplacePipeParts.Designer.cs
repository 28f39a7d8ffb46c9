namespace CydeVio.Forms
{
    partial class FindReplacePipeParts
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
            this.PickBTN = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.StrRB = new System.Windows.Forms.RadioButton();
            this.PartlistCB = new System.Windows.Forms.ComboBox();
            this.NetworkCB = new System.Windows.Forms.ComboBox();
            this.PipeRB = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.FindPartCB = new System.Windows.Forms.ComboBox();
            this.FindFamilyCB = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.ReplacePartCB = new System.Windows.Forms.ComboBox();
            this.ReplaceFamilyCB = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.ReportGrid = new System.Windows.Forms.DataGridView();
            this.ReplaceCL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OldPartFamilyCL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OldPartSizeCL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewPartFamilyCL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NewPartSizeCL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.PickBTN);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.StrRB);
            this.groupBox1.Controls.Add(this.PartlistCB);
            this.groupBox1.Controls.Add(this.NetworkCB);
            this.groupBox1.Controls.Add(this.PipeRB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(13, 24);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(495, 151);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Specify Network:";
            // 
            // PickBTN
            // 
            this.PickBTN.Location = new System.Drawing.Point(312, 27);
            this.PickBTN.Name = "PickBTN";
            this.PickBTN.Size = new System.Drawing.Size(177, 23);
            this.PickBTN.TabIndex = 4;
            this.PickBTN.Text = "Pick The Part";
            this.PickBTN.UseVisualStyleBackColor = true;
            this.PickBTN.Click += new System.EventHandler(this.PickBTN_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(34, 32);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(56, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "Part Type:";
            // 
            // StrRB
            // 
            this.StrRB.AutoSize = true;
            this.StrRB.Location = new System.Drawing.Point(212, 30);
            this.StrRB.Name = "StrRB";
            this.StrRB.Size = new System.Drawing.Size(73, 17);
            this.StrRB.TabIndex = 5;
            this.StrRB.TabStop = true;
            this.StrRB.Text = "Structures";
            this.StrRB.UseVisualStyleBackColor = true;
            // 
            // PartlistCB
            // 
            this.PartlistCB.FormattingEnabled = true;
            this.PartlistCB.Location = new System.Drawing.Point(111, 116);
            this.PartlistCB.Name = "PartlistCB";
            this.PartlistCB.Size = new System.Drawing.Size(378, 21);
            this.PartlistCB.TabIndex = 3;
            // 
            // NetworkCB
            // 
            this.NetworkCB.FormattingEnabled = true;
            this.NetworkCB.Location = new System.Drawing.Point(111, 78);
            this.NetworkCB.Name = "NetworkCB";
            this.NetworkCB.Size = new System.Drawing.Size(378, 21);
            this.NetworkCB.TabIndex = 2;
            // 
            // PipeRB
            // 
            this.PipeRB.AutoSize = true;
            this.PipeRB.Location = new System.Drawing.Point(111, 30);
            this.PipeRB.Name = "PipeRB";
            this.PipeRB.Size = new System.Drawing.Size(51, 17);
            this.PipeRB.TabIndex = 4;
            this.PipeRB.TabStop = true;
            this.PipeRB.Text = "Pipes";
            this.PipeRB.UseVisualStyleBackColor = true;
            this.PipeRB.CheckedChanged += new System.EventHandler(this.PipeRB_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 119);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Part Lists";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 81);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Network:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.FindPartCB);
            this.groupBox2.Controls.Add(this.FindFamilyCB);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(13, 198);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(495, 100);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Find:";
            // 
            // FindPartCB
            // 
            this.FindPartCB.FormattingEnabled = true;
            this.FindPartCB.Location = new System.Drawing.Point(111, 65);
            this.FindPartCB.Name = "FindPartCB";
            this.FindPartCB.Size = new System.Drawing.Size(378, 21);
            this.FindPartCB.TabIndex = 5;
            // 
            // FindFamilyCB
            // 
            this.FindFamilyCB.FormattingEnabled = true;
            this.FindFamilyCB.Location = new System.Drawing.Point(111, 30);
            this.FindFamilyCB.Name = "FindFamilyCB";
            this.FindFamilyCB.Size = new System.Drawing.Size(378, 21);
            this.FindFamilyCB.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(34, 68);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Part:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(34, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Family:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ReplacePartCB);
            this.groupBox3.Controls.Add(this.ReplaceFamilyCB);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new System.Drawing.Point(13, 323);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(495, 100);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Replace:";
            // 
            // ReplacePartCB
            // 
            this.ReplacePartCB.FormattingEnabled = true;
            this.ReplacePartCB.Location = new System.Drawing.Point(111, 64);
            this.ReplacePartCB.Name = "ReplacePartCB";
            this.ReplacePartCB.Size = new System.Drawing.Size(378, 21);
            this.ReplacePartCB.TabIndex = 7;
            // 
            // ReplaceFamilyCB
            // 
            this.ReplaceFamilyCB.FormattingEnabled = true;
            this.ReplaceFamilyCB.Location = new System.Drawing.Point(111, 25);
            this.ReplaceFamilyCB.Name = "ReplaceFamilyCB";
            this.ReplaceFamilyCB.Size = new System.Drawing.Size(378, 21);
            this.ReplaceFamilyCB.TabIndex = 6;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(34, 67);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Part:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(34, 28);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(39, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Family:";
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Location = new System.Drawing.Point(301, 438);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(207, 41);
            this.ProcessBtn.TabIndex = 3;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // ReportGrid
            // 
            this.ReportGrid.AllowUserToAddRows = false;
            this.ReportGrid.AllowUserToDeleteRows = false;
            this.ReportGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ReportGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ReplaceCL,
            this.NameColumn,
            this.OldPartFamilyCL,
            this.OldPartSizeCL,
            this.NewPartFamilyCL,
            this.NewPartSizeCL});
            this.ReportGrid.Location = new System.Drawing.Point(12, 509);
            this.ReportGrid.MultiSelect = false;
            this.ReportGrid.Name = "ReportGrid";
            this.ReportGrid.ReadOnly = true;
            this.ReportGrid.Size = new System.Drawing.Size(495, 173);
            this.ReportGrid.TabIndex = 4;
            // 
            // ReplaceCL
            // 
            this.ReplaceCL.HeaderText = "Result";
            this.ReplaceCL.Name = "ReplaceCL";
            this.ReplaceCL.ReadOnly = true;
            // 
            // NameColumn
            // 
            this.NameColumn.HeaderText = "Name";
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.ReadOnly = true;
            // 
            // OldPartFamilyCL
            // 
            this.OldPartFamilyCL.HeaderText = "Old part Family";
            this.OldPartFamilyCL.Name = "OldPartFamilyCL";
            this.OldPartFamilyCL.ReadOnly = true;
            // 
            // OldPartSizeCL
            // 
            this.OldPartSizeCL.HeaderText = "Old Part Size";
            this.OldPartSizeCL.Name = "OldPartSizeCL";
            this.OldPartSizeCL.ReadOnly = true;
            // 
            // NewPartFamilyCL
            // 
            this.NewPartFamilyCL.HeaderText = "New Part Family";
            this.NewPartFamilyCL.Name = "NewPartFamilyCL";
            this.NewPartFamilyCL.ReadOnly = true;
            // 
            // NewPartSizeCL
            // 
            this.NewPartSizeCL.HeaderText = "New Part Size";
            this.NewPartSizeCL.Name = "NewPartSizeCL";
            this.NewPartSizeCL.ReadOnly = true;
            // 
            // FindReplacePipeParts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 694);
            this.Controls.Add(this.ReportGrid);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "FindReplacePipeParts";
            this.Text = "Find and Replace Pipe Parts";
            this.Load += new System.EventHandler(this.FindReplacePipeParts_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportGrid)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button ProcessBtn;
        private System.Windows.Forms.ComboBox PartlistCB;
        private System.Windows.Forms.ComboBox NetworkCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox FindPartCB;
        private System.Windows.Forms.ComboBox FindFamilyCB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox ReplacePartCB;
        private System.Windows.Forms.ComboBox ReplaceFamilyCB;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton StrRB;
        private System.Windows.Forms.RadioButton PipeRB;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button PickBTN;
        private System.Windows.Forms.DataGridView ReportGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn ReplaceCL;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn OldPartFamilyCL;
        private System.Windows.Forms.DataGridViewTextBoxColumn OldPartSizeCL;
        private System.Windows.Forms.DataGridViewTextBoxColumn NewPartFamilyCL;
        private System.Windows.Forms.DataGridViewTextBoxColumn NewPartSizeCL;
    }
}
