namespace QuaviRen.forms
{
    partial class frmMatListImportOpts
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMatListImportOpts));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.grBSelectionsOptions = new System.Windows.Forms.GroupBox();
            this.lblMaterailNameDupl = new System.Windows.Forms.Label();
            this.lblWarning = new System.Windows.Forms.Label();
            this.txtBoxNewName = new System.Windows.Forms.TextBox();
            this.rdbRename = new System.Windows.Forms.RadioButton();
            this.rdbOverwrite = new System.Windows.Forms.RadioButton();
            this.rdbSkip = new System.Windows.Forms.RadioButton();
            this.grBSelectionsOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCancel.Location = new System.Drawing.Point(267, 203);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(117, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel Import";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(12, 203);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(117, 23);
            this.btnSelect.TabIndex = 1;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // grBSelectionsOptions
            // 
            this.grBSelectionsOptions.Controls.Add(this.lblMaterailNameDupl);
            this.grBSelectionsOptions.Controls.Add(this.lblWarning);
            this.grBSelectionsOptions.Controls.Add(this.txtBoxNewName);
            this.grBSelectionsOptions.Controls.Add(this.rdbRename);
            this.grBSelectionsOptions.Controls.Add(this.rdbOverwrite);
            this.grBSelectionsOptions.Controls.Add(this.rdbSkip);
            this.grBSelectionsOptions.Location = new System.Drawing.Point(12, 12);
            this.grBSelectionsOptions.Name = "grBSelectionsOptions";
            this.grBSelectionsOptions.Size = new System.Drawing.Size(372, 185);
            this.grBSelectionsOptions.TabIndex = 2;
            this.grBSelectionsOptions.TabStop = false;
            this.grBSelectionsOptions.Text = "Selections Options";
            // 
            // lblMaterailNameDupl
            // 
            this.lblMaterailNameDupl.AutoSize = true;
            this.lblMaterailNameDupl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMaterailNameDupl.Location = new System.Drawing.Point(6, 53);
            this.lblMaterailNameDupl.Name = "lblMaterailNameDupl";
            this.lblMaterailNameDupl.Size = new System.Drawing.Size(47, 15);
            this.lblMaterailNameDupl.TabIndex = 5;
            this.lblMaterailNameDupl.Text = "label2";
            // 
            // lblWarning
            // 
            this.lblWarning.AutoSize = true;
            this.lblWarning.Location = new System.Drawing.Point(6, 26);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(317, 13);
            this.lblWarning.TabIndex = 4;
            this.lblWarning.Text = "Multiple materials with same name detected, please select action: ";
            // 
            // txtBoxNewName
            // 
            this.txtBoxNewName.Enabled = false;
            this.txtBoxNewName.Location = new System.Drawing.Point(6, 158);
            this.txtBoxNewName.Name = "txtBoxNewName";
            this.txtBoxNewName.Size = new System.Drawing.Size(360, 20);
            this.txtBoxNewName.TabIndex = 3;
            // 
            // rdbRename
            // 
            this.rdbRename.AutoSize = true;
            this.rdbRename.Location = new System.Drawing.Point(6, 135);
            this.rdbRename.Name = "rdbRename";
            this.rdbRename.Size = new System.Drawing.Size(65, 17);
            this.rdbRename.TabIndex = 2;
            this.rdbRename.TabStop = true;
            this.rdbRename.Text = "Rename";
            this.rdbRename.UseVisualStyleBackColor = true;
            this.rdbRename.CheckedChanged += new System.EventHandler(this.rdbRename_CheckedChanged);
            // 
            // rdbOverwrite
            // 
            this.rdbOverwrite.AutoSize = true;
            this.rdbOverwrite.Location = new System.Drawing.Point(6, 108);
            this.rdbOverwrite.Name = "rdbOverwrite";
            this.rdbOverwrite.Size = new System.Drawing.Size(70, 17);
            this.rdbOverwrite.TabIndex = 1;
            this.rdbOverwrite.TabStop = true;
            this.rdbOverwrite.Text = "Overwrite";
            this.rdbOverwrite.UseVisualStyleBackColor = true;
            this.rdbOverwrite.CheckedChanged += new System.EventHandler(this.rdbOverwrite_CheckedChanged);
            // 
            // rdbSkip
            // 
            this.rdbSkip.AutoSize = true;
            this.rdbSkip.Location = new System.Drawing.Point(6, 80);
            this.rdbSkip.Name = "rdbSkip";
            this.rdbSkip.Size = new System.Drawing.Size(46, 17);
            this.rdbSkip.TabIndex = 0;
            this.rdbSkip.TabStop = true;
            this.rdbSkip.Text = "Skip";
            this.rdbSkip.UseVisualStyleBackColor = true;
            this.rdbSkip.CheckedChanged += new System.EventHandler(this.rdbSkip_CheckedChanged);
            // 
            // frmMatListImportOpts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(395, 231);
            this.Controls.Add(this.grBSelectionsOptions);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMatListImportOpts";
            this.ShowIcon = false;
            this.Text = "Material Nomenclature";
            this.Load += new System.EventHandler(this.frmMatListImportOpts_Load);
            this.grBSelectionsOptions.ResumeLayout(false);
            this.grBSelectionsOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSelect;
        public System.Windows.Forms.GroupBox grBSelectionsOptions;
        private System.Windows.Forms.Label lblWarning;
        public System.Windows.Forms.TextBox txtBoxNewName;
        public System.Windows.Forms.RadioButton rdbRename;
        public System.Windows.Forms.RadioButton rdbOverwrite;
        public System.Windows.Forms.RadioButton rdbSkip;
        public System.Windows.Forms.Label lblMaterailNameDupl;
    }
}
