namespace NorriLix.PipeDataEditor
{
    partial class PipeSizes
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
            this.ProcessBTN = new System.Windows.Forms.Button();
            this.PartSizeCB = new System.Windows.Forms.ComboBox();
            this.labe3 = new System.Windows.Forms.Label();
            this.PipeNameTB = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PFNameTB = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ProcessBTN);
            this.groupBox1.Controls.Add(this.PartSizeCB);
            this.groupBox1.Controls.Add(this.labe3);
            this.groupBox1.Controls.Add(this.PipeNameTB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.PFNameTB);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(355, 218);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options:";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // ProcessBTN
            // 
            this.ProcessBTN.Location = new System.Drawing.Point(184, 164);
            this.ProcessBTN.Name = "ProcessBTN";
            this.ProcessBTN.Size = new System.Drawing.Size(151, 39);
            this.ProcessBTN.TabIndex = 6;
            this.ProcessBTN.Text = "Process";
            this.ProcessBTN.UseVisualStyleBackColor = true;
            this.ProcessBTN.Click += new System.EventHandler(this.ProcessBTN_Click);
            // 
            // PartSizeCB
            // 
            this.PartSizeCB.FormattingEnabled = true;
            this.PartSizeCB.Location = new System.Drawing.Point(129, 123);
            this.PartSizeCB.Name = "PartSizeCB";
            this.PartSizeCB.Size = new System.Drawing.Size(206, 21);
            this.PartSizeCB.TabIndex = 5;
            // 
            // labe3
            // 
            this.labe3.AutoSize = true;
            this.labe3.Location = new System.Drawing.Point(22, 131);
            this.labe3.Name = "labe3";
            this.labe3.Size = new System.Drawing.Size(57, 13);
            this.labe3.TabIndex = 4;
            this.labe3.Text = "Part Sizes:";
            // 
            // PipeNameTB
            // 
            this.PipeNameTB.Location = new System.Drawing.Point(129, 38);
            this.PipeNameTB.Name = "PipeNameTB";
            this.PipeNameTB.ReadOnly = true;
            this.PipeNameTB.Size = new System.Drawing.Size(206, 20);
            this.PipeNameTB.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(22, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Pipe Name:";
            // 
            // PFNameTB
            // 
            this.PFNameTB.Location = new System.Drawing.Point(129, 79);
            this.PFNameTB.Name = "PFNameTB";
            this.PFNameTB.ReadOnly = true;
            this.PFNameTB.Size = new System.Drawing.Size(206, 20);
            this.PFNameTB.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(22, 86);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Part Family Name:";
            // 
            // PipeSizes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 243);
            this.Controls.Add(this.groupBox1);
            this.Name = "PipeSizes";
            this.Text = "Pipe Sizes Form";
            this.Load += new System.EventHandler(this.PipeSizes_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labe3;
        private System.Windows.Forms.TextBox PipeNameTB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox PFNameTB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ProcessBTN;
        private System.Windows.Forms.ComboBox PartSizeCB;
    }
}
