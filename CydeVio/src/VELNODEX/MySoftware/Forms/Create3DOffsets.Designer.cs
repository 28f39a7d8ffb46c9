using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VELNODEX.MySoftware.Forms
{
    partial class Create3DOffsets
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.SelectAlignGB = new System.Windows.Forms.GroupBox();
            this.SegmentLengthLabel = new System.Windows.Forms.Label();
            this.SegmentLengthTB = new System.Windows.Forms.TextBox();
            this.PNM_Label = new System.Windows.Forms.Label();
            this.ProfileNameMatchTB = new System.Windows.Forms.TextBox();
            this.AlignmentsLabel = new System.Windows.Forms.Label();
            this.AlignmentsLB = new System.Windows.Forms.ListBox();
            this.OffsetsGB = new System.Windows.Forms.GroupBox();
            this.RightSideRB = new System.Windows.Forms.RadioButton();
            this.LeftSideRB = new System.Windows.Forms.RadioButton();
            this.BothSidesRB = new System.Windows.Forms.RadioButton();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.RemoveBtn = new System.Windows.Forms.Button();
            this.AddBtn = new System.Windows.Forms.Button();
            this.LoadBtn = new System.Windows.Forms.Button();
            this.vsOffsets = new System.Windows.Forms.DataGridView();
            this.OffsetFromCL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DeltaElev = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Layer = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.SelectAlignGB.SuspendLayout();
            this.OffsetsGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vsOffsets)).BeginInit();
            this.SuspendLayout();
            // 
            // SelectAlignGB
            // 
            this.SelectAlignGB.Controls.Add(this.SegmentLengthLabel);
            this.SelectAlignGB.Controls.Add(this.SegmentLengthTB);
            this.SelectAlignGB.Controls.Add(this.PNM_Label);
            this.SelectAlignGB.Controls.Add(this.ProfileNameMatchTB);
            this.SelectAlignGB.Controls.Add(this.AlignmentsLabel);
            this.SelectAlignGB.Controls.Add(this.AlignmentsLB);
            this.SelectAlignGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelectAlignGB.Location = new System.Drawing.Point(13, 18);
            this.SelectAlignGB.Margin = new System.Windows.Forms.Padding(1);
            this.SelectAlignGB.Name = "SelectAlignGB";
            this.SelectAlignGB.Padding = new System.Windows.Forms.Padding(1);
            this.SelectAlignGB.Size = new System.Drawing.Size(299, 382);
            this.SelectAlignGB.TabIndex = 2;
            this.SelectAlignGB.TabStop = false;
            this.SelectAlignGB.Text = "Select Alignments:";
            // 
            // SegmentLengthLabel
            // 
            this.SegmentLengthLabel.AutoSize = true;
            this.SegmentLengthLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SegmentLengthLabel.Location = new System.Drawing.Point(158, 328);
            this.SegmentLengthLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.SegmentLengthLabel.Name = "SegmentLengthLabel";
            this.SegmentLengthLabel.Size = new System.Drawing.Size(101, 15);
            this.SegmentLengthLabel.TabIndex = 10;
            this.SegmentLengthLabel.Text = "Segment Length:";
            // 
            // SegmentLengthTB
            // 
            this.SegmentLengthTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SegmentLengthTB.Location = new System.Drawing.Point(162, 347);
            this.SegmentLengthTB.Margin = new System.Windows.Forms.Padding(1);
            this.SegmentLengthTB.Name = "SegmentLengthTB";
            this.SegmentLengthTB.Size = new System.Drawing.Size(98, 23);
            this.SegmentLengthTB.TabIndex = 9;
            this.SegmentLengthTB.Text = "2";
            // 
            // PNM_Label
            // 
            this.PNM_Label.AutoSize = true;
            this.PNM_Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PNM_Label.Location = new System.Drawing.Point(3, 328);
            this.PNM_Label.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.PNM_Label.Name = "PNM_Label";
            this.PNM_Label.Size = new System.Drawing.Size(119, 15);
            this.PNM_Label.TabIndex = 8;
            this.PNM_Label.Text = "Profile Name Match:";
            // 
            // ProfileNameMatchTB
            // 
            this.ProfileNameMatchTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProfileNameMatchTB.Location = new System.Drawing.Point(6, 347);
            this.ProfileNameMatchTB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileNameMatchTB.Name = "ProfileNameMatchTB";
            this.ProfileNameMatchTB.Size = new System.Drawing.Size(140, 23);
            this.ProfileNameMatchTB.TabIndex = 7;
            this.ProfileNameMatchTB.Text = "FG";
            // 
            // AlignmentsLabel
            // 
            this.AlignmentsLabel.AutoSize = true;
            this.AlignmentsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlignmentsLabel.Location = new System.Drawing.Point(3, 23);
            this.AlignmentsLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.AlignmentsLabel.Name = "AlignmentsLabel";
            this.AlignmentsLabel.Size = new System.Drawing.Size(71, 15);
            this.AlignmentsLabel.TabIndex = 6;
            this.AlignmentsLabel.Text = "Alignments:";
            // 
            // AlignmentsLB
            // 
            this.AlignmentsLB.FormattingEnabled = true;
            this.AlignmentsLB.ItemHeight = 15;
            this.AlignmentsLB.Location = new System.Drawing.Point(6, 44);
            this.AlignmentsLB.Margin = new System.Windows.Forms.Padding(1);
            this.AlignmentsLB.Name = "AlignmentsLB";
            this.AlignmentsLB.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.AlignmentsLB.Size = new System.Drawing.Size(253, 259);
            this.AlignmentsLB.TabIndex = 4;
            this.AlignmentsLB.SelectedIndexChanged += new System.EventHandler(this.AlignmentsLB_SelectedIndexChanged);
            // 
            // OffsetsGB
            // 
            this.OffsetsGB.Controls.Add(this.RightSideRB);
            this.OffsetsGB.Controls.Add(this.LeftSideRB);
            this.OffsetsGB.Controls.Add(this.BothSidesRB);
            this.OffsetsGB.Controls.Add(this.SaveBtn);
            this.OffsetsGB.Controls.Add(this.RemoveBtn);
            this.OffsetsGB.Controls.Add(this.AddBtn);
            this.OffsetsGB.Controls.Add(this.LoadBtn);
            this.OffsetsGB.Controls.Add(this.vsOffsets);
            this.OffsetsGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OffsetsGB.Location = new System.Drawing.Point(314, 18);
            this.OffsetsGB.Margin = new System.Windows.Forms.Padding(1);
            this.OffsetsGB.Name = "OffsetsGB";
            this.OffsetsGB.Padding = new System.Windows.Forms.Padding(1);
            this.OffsetsGB.Size = new System.Drawing.Size(441, 382);
            this.OffsetsGB.TabIndex = 7;
            this.OffsetsGB.TabStop = false;
            this.OffsetsGB.Text = "Offsets:";
            // 
            // RightSideRB
            // 
            this.RightSideRB.AutoSize = true;
            this.RightSideRB.Location = new System.Drawing.Point(171, 335);
            this.RightSideRB.Margin = new System.Windows.Forms.Padding(1);
            this.RightSideRB.Name = "RightSideRB";
            this.RightSideRB.Size = new System.Drawing.Size(82, 19);
            this.RightSideRB.TabIndex = 17;
            this.RightSideRB.Text = "Right Side";
            this.RightSideRB.UseVisualStyleBackColor = true;
            // 
            // LeftSideRB
            // 
            this.LeftSideRB.AutoSize = true;
            this.LeftSideRB.Location = new System.Drawing.Point(96, 335);
            this.LeftSideRB.Margin = new System.Windows.Forms.Padding(1);
            this.LeftSideRB.Name = "LeftSideRB";
            this.LeftSideRB.Size = new System.Drawing.Size(73, 19);
            this.LeftSideRB.TabIndex = 16;
            this.LeftSideRB.Text = "Left Side";
            this.LeftSideRB.UseVisualStyleBackColor = true;
            // 
            // BothSidesRB
            // 
            this.BothSidesRB.AutoSize = true;
            this.BothSidesRB.Checked = true;
            this.BothSidesRB.Location = new System.Drawing.Point(10, 335);
            this.BothSidesRB.Margin = new System.Windows.Forms.Padding(1);
            this.BothSidesRB.Name = "BothSidesRB";
            this.BothSidesRB.Size = new System.Drawing.Size(84, 19);
            this.BothSidesRB.TabIndex = 7;
            this.BothSidesRB.TabStop = true;
            this.BothSidesRB.Text = "Both Sides";
            this.BothSidesRB.UseVisualStyleBackColor = true;
            // 
            // SaveBtn
            // 
            this.SaveBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.SaveBtn.Location = new System.Drawing.Point(287, 26);
            this.SaveBtn.Margin = new System.Windows.Forms.Padding(1);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(87, 26);
            this.SaveBtn.TabIndex = 15;
            this.SaveBtn.Text = "Save";
            this.SaveBtn.UseVisualStyleBackColor = false;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // RemoveBtn
            // 
            this.RemoveBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.RemoveBtn.Location = new System.Drawing.Point(193, 26);
            this.RemoveBtn.Margin = new System.Windows.Forms.Padding(1);
            this.RemoveBtn.Name = "RemoveBtn";
            this.RemoveBtn.Size = new System.Drawing.Size(92, 26);
            this.RemoveBtn.TabIndex = 14;
            this.RemoveBtn.Text = "Remove";
            this.RemoveBtn.UseVisualStyleBackColor = false;
            this.RemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
            // 
            // AddBtn
            // 
            this.AddBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.AddBtn.Location = new System.Drawing.Point(99, 26);
            this.AddBtn.Margin = new System.Windows.Forms.Padding(1);
            this.AddBtn.Name = "AddBtn";
            this.AddBtn.Size = new System.Drawing.Size(92, 26);
            this.AddBtn.TabIndex = 13;
            this.AddBtn.Text = "Add";
            this.AddBtn.UseVisualStyleBackColor = false;
            this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
            // 
            // LoadBtn
            // 
            this.LoadBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.LoadBtn.Location = new System.Drawing.Point(4, 26);
            this.LoadBtn.Margin = new System.Windows.Forms.Padding(1);
            this.LoadBtn.Name = "LoadBtn";
            this.LoadBtn.Size = new System.Drawing.Size(92, 26);
            this.LoadBtn.TabIndex = 12;
            this.LoadBtn.Text = "Load";
            this.LoadBtn.UseVisualStyleBackColor = false;
            this.LoadBtn.Click += new System.EventHandler(this.LoadBtn_Click);
            // 
            // vsOffsets
            // 
            this.vsOffsets.AllowUserToAddRows = false;
            this.vsOffsets.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.vsOffsets.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.vsOffsets.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.vsOffsets.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.OffsetFromCL,
            this.DeltaElev,
            this.Layer});
            this.vsOffsets.EnableHeadersVisualStyles = false;
            this.vsOffsets.Location = new System.Drawing.Point(4, 59);
            this.vsOffsets.Name = "vsOffsets";
            this.vsOffsets.RowHeadersVisible = false;
            this.vsOffsets.RowHeadersWidth = 92;
            this.vsOffsets.Size = new System.Drawing.Size(433, 260);
            this.vsOffsets.TabIndex = 11;
            // 
            // OffsetFromCL
            // 
            this.OffsetFromCL.HeaderText = "Offset from CL";
            this.OffsetFromCL.MinimumWidth = 11;
            this.OffsetFromCL.Name = "OffsetFromCL";
            this.OffsetFromCL.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.OffsetFromCL.Width = 255;
            // 
            // DeltaElev
            // 
            this.DeltaElev.HeaderText = "Delta Elev";
            this.DeltaElev.MinimumWidth = 11;
            this.DeltaElev.Name = "DeltaElev";
            this.DeltaElev.Width = 250;
            // 
            // Layer
            // 
            this.Layer.HeaderText = "Layer";
            this.Layer.MinimumWidth = 11;
            this.Layer.Name = "Layer";
            this.Layer.Width = 365;
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(608, 402);
            this.ProcessBtn.Margin = new System.Windows.Forms.Padding(1);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(147, 43);
            this.ProcessBtn.TabIndex = 19;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = false;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // OpenFileDialog
            // 
            this.OpenFileDialog.FileName = "OpenFileDialog";
            // 
            // Create3DOffsets
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(763, 452);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.OffsetsGB);
            this.Controls.Add(this.SelectAlignGB);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "Create3DOffsets";
            this.Text = "Create 3D Alignment Offsets";
            this.SelectAlignGB.ResumeLayout(false);
            this.SelectAlignGB.PerformLayout();
            this.OffsetsGB.ResumeLayout(false);
            this.OffsetsGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vsOffsets)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private GroupBox SelectAlignGB;
        private ListBox AlignmentsLB;
        private Label AlignmentsLabel;
        private GroupBox OffsetsGB;
        private DataGridView vsOffsets;
        private Button AddBtn;
        private Button LoadBtn;
        private Button SaveBtn;
        private Button RemoveBtn;
        private RadioButton RightSideRB;
        private RadioButton LeftSideRB;
        private RadioButton BothSidesRB;
        private Button ProcessBtn;
        private SaveFileDialog SaveFileDialog;
        private OpenFileDialog OpenFileDialog;
        private DataGridViewTextBoxColumn OffsetFromCL;
        private DataGridViewTextBoxColumn DeltaElev;
        private DataGridViewComboBoxColumn Layer;
        private Label SegmentLengthLabel;
        private TextBox SegmentLengthTB;
        private Label PNM_Label;
        private TextBox ProfileNameMatchTB;
    }
}
