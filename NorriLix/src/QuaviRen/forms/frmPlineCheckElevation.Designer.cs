namespace QuaviRen.forms
{
    partial class frmPlineCheckElevation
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
            this.grpBoxElevation = new System.Windows.Forms.GroupBox();
            this.lblHiddenMessage = new System.Windows.Forms.Label();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpBoxElevation.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpBoxElevation
            // 
            this.grpBoxElevation.Controls.Add(this.lblHiddenMessage);
            this.grpBoxElevation.Location = new System.Drawing.Point(12, 12);
            this.grpBoxElevation.Name = "grpBoxElevation";
            this.grpBoxElevation.Size = new System.Drawing.Size(185, 76);
            this.grpBoxElevation.TabIndex = 7;
            this.grpBoxElevation.TabStop = false;
            this.grpBoxElevation.Text = "Elevation";
            // 
            // lblHiddenMessage
            // 
            this.lblHiddenMessage.AutoSize = true;
            this.lblHiddenMessage.Location = new System.Drawing.Point(9, 18);
            this.lblHiddenMessage.Name = "lblHiddenMessage";
            this.lblHiddenMessage.Size = new System.Drawing.Size(0, 13);
            this.lblHiddenMessage.TabIndex = 2;
            // 
            // btnSelect
            // 
            this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelect.Location = new System.Drawing.Point(12, 104);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(75, 23);
            this.btnSelect.TabIndex = 8;
            this.btnSelect.Text = "&Change";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(121, 104);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmPlineCheckElevation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(208, 139);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.grpBoxElevation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPlineCheckElevation";
            this.ShowIcon = false;
            this.Text = "Change Elevation";
            this.Load += new System.EventHandler(this.frmPlineCheckElevation_Load);
            this.grpBoxElevation.ResumeLayout(false);
            this.grpBoxElevation.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox grpBoxElevation;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblHiddenMessage;
    }
}
