namespace CydeVio.Forms
{
    partial class GlobalInvertEdit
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.PickOnScreenBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.PipeGroupCB = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.NetworkCB = new System.Windows.Forms.CheckedListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.InvertAdjTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.PipeListCB = new System.Windows.Forms.CheckedListBox();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.SelectAllCB = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.PickOnScreenBtn);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.PipeGroupCB);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.NetworkCB);
            this.groupBox1.Location = new System.Drawing.Point(12, 24);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(269, 306);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options:";
            // 
            // PickOnScreenBtn
            // 
            this.PickOnScreenBtn.Location = new System.Drawing.Point(13, 32);
            this.PickOnScreenBtn.Name = "PickOnScreenBtn";
            this.PickOnScreenBtn.Size = new System.Drawing.Size(240, 23);
            this.PickOnScreenBtn.TabIndex = 4;
            this.PickOnScreenBtn.Text = "Pick up pipes on screen";
            this.PickOnScreenBtn.UseVisualStyleBackColor = true;
            this.PickOnScreenBtn.Click += new System.EventHandler(this.PickOnScreenBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 197);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Pipe Groups:";
            // 
            // PipeGroupCB
            // 
            this.PipeGroupCB.FormattingEnabled = true;
            this.PipeGroupCB.Location = new System.Drawing.Point(84, 197);
            this.PipeGroupCB.Name = "PipeGroupCB";
            this.PipeGroupCB.Size = new System.Drawing.Size(169, 94);
            this.PipeGroupCB.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Network:";
            // 
            // NetworkCB
            // 
            this.NetworkCB.FormattingEnabled = true;
            this.NetworkCB.Location = new System.Drawing.Point(84, 73);
            this.NetworkCB.Name = "NetworkCB";
            this.NetworkCB.Size = new System.Drawing.Size(169, 94);
            this.NetworkCB.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.SelectAllCB);
            this.groupBox2.Controls.Add(this.InvertAdjTB);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.PipeListCB);
            this.groupBox2.Location = new System.Drawing.Point(297, 24);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(269, 306);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Selection:";
            // 
            // InvertAdjTB
            // 
            this.InvertAdjTB.Location = new System.Drawing.Point(179, 249);
            this.InvertAdjTB.Name = "InvertAdjTB";
            this.InvertAdjTB.Size = new System.Drawing.Size(71, 20);
            this.InvertAdjTB.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 249);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(139, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Invert Elevation Adjustment:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Pipe List:";
            // 
            // PipeListCB
            // 
            this.PipeListCB.FormattingEnabled = true;
            this.PipeListCB.Location = new System.Drawing.Point(75, 56);
            this.PipeListCB.Name = "PipeListCB";
            this.PipeListCB.Size = new System.Drawing.Size(175, 154);
            this.PipeListCB.TabIndex = 0;
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(363, 346);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(202, 40);
            this.ProcessBtn.TabIndex = 2;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // SelectAllCB
            // 
            this.SelectAllCB.AutoSize = true;
            this.SelectAllCB.Location = new System.Drawing.Point(77, 25);
            this.SelectAllCB.Name = "SelectAllCB";
            this.SelectAllCB.Size = new System.Drawing.Size(102, 17);
            this.SelectAllCB.TabIndex = 4;
            this.SelectAllCB.Text = "Select All Pipes:";
            this.SelectAllCB.UseVisualStyleBackColor = true;
            // 
            // GlobalInvertEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(578, 398);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "GlobalInvertEdit";
            this.Text = "GlobalInvertEdit";
            this.Load += new System.EventHandler(this.GlobalInvertEdit_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button PickOnScreenBtn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox PipeGroupCB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckedListBox NetworkCB;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox InvertAdjTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckedListBox PipeListCB;
        private System.Windows.Forms.Button ProcessBtn;
        private System.Windows.Forms.CheckBox SelectAllCB;
    }
}
