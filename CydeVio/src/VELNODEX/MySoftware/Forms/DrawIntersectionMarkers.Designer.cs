namespace VELNODEX.MySoftware.Forms
{
    partial class DrawIntersectionMarkers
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.AlignmentCheckBox = new System.Windows.Forms.CheckedListBox();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.ProfileViewFlagBool = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.PViewFlagScaleTB = new System.Windows.Forms.TextBox();
            this.OffsetTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PlanViewScale = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.AddPlanViewFlagBool = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.AlignmentCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(13, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(408, 239);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Alignments:";
            // 
            // AlignmentCheckBox
            // 
            this.AlignmentCheckBox.FormattingEnabled = true;
            this.AlignmentCheckBox.Location = new System.Drawing.Point(6, 19);
            this.AlignmentCheckBox.Name = "AlignmentCheckBox";
            this.AlignmentCheckBox.Size = new System.Drawing.Size(396, 199);
            this.AlignmentCheckBox.TabIndex = 3;
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Location = new System.Drawing.Point(13, 434);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(278, 31);
            this.ProcessBtn.TabIndex = 2;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // ProfileViewFlagBool
            // 
            this.ProfileViewFlagBool.AutoSize = true;
            this.ProfileViewFlagBool.Location = new System.Drawing.Point(13, 273);
            this.ProfileViewFlagBool.Name = "ProfileViewFlagBool";
            this.ProfileViewFlagBool.Size = new System.Drawing.Size(126, 17);
            this.ProfileViewFlagBool.TabIndex = 3;
            this.ProfileViewFlagBool.Text = "Add Profile View Flag";
            this.ProfileViewFlagBool.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 297);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Scale:";
            // 
            // PViewFlagScaleTB
            // 
            this.PViewFlagScaleTB.Location = new System.Drawing.Point(56, 294);
            this.PViewFlagScaleTB.Name = "PViewFlagScaleTB";
            this.PViewFlagScaleTB.Size = new System.Drawing.Size(100, 20);
            this.PViewFlagScaleTB.TabIndex = 5;
            // 
            // OffsetTextBox
            // 
            this.OffsetTextBox.Location = new System.Drawing.Point(321, 294);
            this.OffsetTextBox.Name = "OffsetTextBox";
            this.OffsetTextBox.Size = new System.Drawing.Size(100, 20);
            this.OffsetTextBox.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(162, 297);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(153, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Offset from Top of Profile View:";
            // 
            // PlanViewScale
            // 
            this.PlanViewScale.Location = new System.Drawing.Point(56, 352);
            this.PlanViewScale.Name = "PlanViewScale";
            this.PlanViewScale.Size = new System.Drawing.Size(100, 20);
            this.PlanViewScale.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 355);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Scale:";
            // 
            // AddPlanViewFlagBool
            // 
            this.AddPlanViewFlagBool.AutoSize = true;
            this.AddPlanViewFlagBool.Location = new System.Drawing.Point(13, 331);
            this.AddPlanViewFlagBool.Name = "AddPlanViewFlagBool";
            this.AddPlanViewFlagBool.Size = new System.Drawing.Size(118, 17);
            this.AddPlanViewFlagBool.TabIndex = 8;
            this.AddPlanViewFlagBool.Text = "Add Plan View Flag";
            this.AddPlanViewFlagBool.UseVisualStyleBackColor = true;
            // 
            // DrawIntersectionMarkers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(437, 477);
            this.Controls.Add(this.PlanViewScale);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.AddPlanViewFlagBool);
            this.Controls.Add(this.OffsetTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.PViewFlagScaleTB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ProfileViewFlagBool);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.groupBox1);
            this.Name = "DrawIntersectionMarkers";
            this.Text = "DrawProfileFlags";
            this.Load += new System.EventHandler(this.DrawProfileFlags_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button ProcessBtn;
        private System.Windows.Forms.CheckedListBox AlignmentCheckBox;
        private System.Windows.Forms.CheckBox ProfileViewFlagBool;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox PViewFlagScaleTB;
        private System.Windows.Forms.TextBox OffsetTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox PlanViewScale;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox AddPlanViewFlagBool;
    }
}
