namespace CydeVio.Map3DTools
{
    partial class EnclosedBlock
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
            this.label4 = new System.Windows.Forms.Label();
            this.OdtListCB = new System.Windows.Forms.ComboBox();
            this.PickBLockBtn = new System.Windows.Forms.Button();
            this.PickPolygonBtn = new System.Windows.Forms.Button();
            this.BlockLayerCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PolygonLayerCB = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.OdtListCB);
            this.groupBox1.Controls.Add(this.PickBLockBtn);
            this.groupBox1.Controls.Add(this.PickPolygonBtn);
            this.groupBox1.Controls.Add(this.BlockLayerCB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.PolygonLayerCB);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(431, 184);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(31, 143);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(97, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Object Data Table:";
            // 
            // OdtListCB
            // 
            this.OdtListCB.FormattingEnabled = true;
            this.OdtListCB.Location = new System.Drawing.Point(139, 140);
            this.OdtListCB.Name = "OdtListCB";
            this.OdtListCB.Size = new System.Drawing.Size(194, 21);
            this.OdtListCB.TabIndex = 7;
            // 
            // PickBLockBtn
            // 
            this.PickBLockBtn.Location = new System.Drawing.Point(339, 35);
            this.PickBLockBtn.Name = "PickBLockBtn";
            this.PickBLockBtn.Size = new System.Drawing.Size(75, 23);
            this.PickBLockBtn.TabIndex = 5;
            this.PickBLockBtn.Text = "Pick Object";
            this.PickBLockBtn.UseVisualStyleBackColor = true;
            this.PickBLockBtn.Click += new System.EventHandler(this.PickBLockBtn_Click);
            // 
            // PickPolygonBtn
            // 
            this.PickPolygonBtn.Location = new System.Drawing.Point(339, 86);
            this.PickPolygonBtn.Name = "PickPolygonBtn";
            this.PickPolygonBtn.Size = new System.Drawing.Size(75, 23);
            this.PickPolygonBtn.TabIndex = 4;
            this.PickPolygonBtn.Text = "Pick Object";
            this.PickPolygonBtn.UseVisualStyleBackColor = true;
            this.PickPolygonBtn.Click += new System.EventHandler(this.PickPolygonBtn_Click);
            // 
            // BlockLayerCB
            // 
            this.BlockLayerCB.FormattingEnabled = true;
            this.BlockLayerCB.Location = new System.Drawing.Point(139, 37);
            this.BlockLayerCB.Name = "BlockLayerCB";
            this.BlockLayerCB.Size = new System.Drawing.Size(194, 21);
            this.BlockLayerCB.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(31, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Block Layer Filter:";
            // 
            // PolygonLayerCB
            // 
            this.PolygonLayerCB.FormattingEnabled = true;
            this.PolygonLayerCB.Location = new System.Drawing.Point(139, 88);
            this.PolygonLayerCB.Name = "PolygonLayerCB";
            this.PolygonLayerCB.Size = new System.Drawing.Size(194, 21);
            this.PolygonLayerCB.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(31, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Polygon Layer Filter:";
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(272, 211);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(171, 31);
            this.ProcessBtn.TabIndex = 2;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // EnclosedBlock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 254);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.groupBox1);
            this.Name = "EnclosedBlock";
            this.Text = "EnclosedBlock";
            this.Load += new System.EventHandler(this.EnclosedBlock_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox OdtListCB;
        private System.Windows.Forms.Button PickBLockBtn;
        private System.Windows.Forms.Button PickPolygonBtn;
        private System.Windows.Forms.ComboBox BlockLayerCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox PolygonLayerCB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ProcessBtn;
    }
}
