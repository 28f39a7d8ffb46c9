namespace QuaviRen.forms
{
    partial class frmPlineSelection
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
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpBoxNameFilter = new System.Windows.Forms.GroupBox();
            this.rdBtnMiddle = new System.Windows.Forms.RadioButton();
            this.txtBoxLayerFilter = new System.Windows.Forms.TextBox();
            this.rdBtnSuffix = new System.Windows.Forms.RadioButton();
            this.rdBtnPrefix = new System.Windows.Forms.RadioButton();
            this.lstViewLayerList = new System.Windows.Forms.ListView();
            this.grpBoxElevation = new System.Windows.Forms.GroupBox();
            this.ntxtBoxElevation = new System.Windows.Forms.NumericUpDown();
            this.grpBoxNameFilter.SuspendLayout();
            this.grpBoxElevation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ntxtBoxElevation)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSelect
            // 
            this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelect.Location = new System.Drawing.Point(12, 352);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(75, 23);
            this.btnSelect.TabIndex = 0;
            this.btnSelect.Text = "&Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(379, 352);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // grpBoxNameFilter
            // 
            this.grpBoxNameFilter.Controls.Add(this.rdBtnMiddle);
            this.grpBoxNameFilter.Controls.Add(this.txtBoxLayerFilter);
            this.grpBoxNameFilter.Controls.Add(this.rdBtnSuffix);
            this.grpBoxNameFilter.Controls.Add(this.rdBtnPrefix);
            this.grpBoxNameFilter.Location = new System.Drawing.Point(12, 12);
            this.grpBoxNameFilter.Name = "grpBoxNameFilter";
            this.grpBoxNameFilter.Size = new System.Drawing.Size(185, 76);
            this.grpBoxNameFilter.TabIndex = 3;
            this.grpBoxNameFilter.TabStop = false;
            this.grpBoxNameFilter.Text = "Name Filter";
            // 
            // rdBtnMiddle
            // 
            this.rdBtnMiddle.AutoSize = true;
            this.rdBtnMiddle.Location = new System.Drawing.Point(63, 19);
            this.rdBtnMiddle.Name = "rdBtnMiddle";
            this.rdBtnMiddle.Size = new System.Drawing.Size(56, 17);
            this.rdBtnMiddle.TabIndex = 1;
            this.rdBtnMiddle.TabStop = true;
            this.rdBtnMiddle.Text = "Middle";
            this.rdBtnMiddle.UseVisualStyleBackColor = true;
            this.rdBtnMiddle.CheckedChanged += new System.EventHandler(this.rdBtnMiddle_CheckedChanged);
            // 
            // txtBoxLayerFilter
            // 
            this.txtBoxLayerFilter.Location = new System.Drawing.Point(6, 42);
            this.txtBoxLayerFilter.Name = "txtBoxLayerFilter";
            this.txtBoxLayerFilter.Size = new System.Drawing.Size(170, 20);
            this.txtBoxLayerFilter.TabIndex = 1;
            this.txtBoxLayerFilter.TextChanged += new System.EventHandler(this.txtBoxLayerFilter_TextChanged);
            // 
            // rdBtnSuffix
            // 
            this.rdBtnSuffix.AutoSize = true;
            this.rdBtnSuffix.Location = new System.Drawing.Point(125, 19);
            this.rdBtnSuffix.Name = "rdBtnSuffix";
            this.rdBtnSuffix.Size = new System.Drawing.Size(51, 17);
            this.rdBtnSuffix.TabIndex = 0;
            this.rdBtnSuffix.TabStop = true;
            this.rdBtnSuffix.Text = "Suffix";
            this.rdBtnSuffix.UseVisualStyleBackColor = true;
            this.rdBtnSuffix.CheckedChanged += new System.EventHandler(this.rdBtnSuffix_CheckedChanged);
            // 
            // rdBtnPrefix
            // 
            this.rdBtnPrefix.AutoSize = true;
            this.rdBtnPrefix.Location = new System.Drawing.Point(6, 19);
            this.rdBtnPrefix.Name = "rdBtnPrefix";
            this.rdBtnPrefix.Size = new System.Drawing.Size(51, 17);
            this.rdBtnPrefix.TabIndex = 2;
            this.rdBtnPrefix.TabStop = true;
            this.rdBtnPrefix.Text = "Prefix";
            this.rdBtnPrefix.UseVisualStyleBackColor = true;
            this.rdBtnPrefix.CheckedChanged += new System.EventHandler(this.rdBtnPrefix_CheckedChanged);
            // 
            // lstViewLayerList
            // 
            this.lstViewLayerList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstViewLayerList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstViewLayerList.Location = new System.Drawing.Point(12, 94);
            this.lstViewLayerList.Name = "lstViewLayerList";
            this.lstViewLayerList.Size = new System.Drawing.Size(442, 252);
            this.lstViewLayerList.TabIndex = 4;
            this.lstViewLayerList.UseCompatibleStateImageBehavior = false;
            this.lstViewLayerList.View = System.Windows.Forms.View.Details;
            this.lstViewLayerList.SelectedIndexChanged += new System.EventHandler(this.lstViewLayerList_SelectedIndexChanged);
            // 
            // grpBoxElevation
            // 
            this.grpBoxElevation.Controls.Add(this.ntxtBoxElevation);
            this.grpBoxElevation.Location = new System.Drawing.Point(269, 12);
            this.grpBoxElevation.Name = "grpBoxElevation";
            this.grpBoxElevation.Size = new System.Drawing.Size(185, 76);
            this.grpBoxElevation.TabIndex = 6;
            this.grpBoxElevation.TabStop = false;
            this.grpBoxElevation.Text = "Elevation";
            // 
            // ntxtBoxElevation
            // 
            this.ntxtBoxElevation.DecimalPlaces = 3;
            this.ntxtBoxElevation.Location = new System.Drawing.Point(6, 42);
            this.ntxtBoxElevation.Name = "ntxtBoxElevation";
            this.ntxtBoxElevation.Size = new System.Drawing.Size(170, 20);
            this.ntxtBoxElevation.TabIndex = 0;
            this.ntxtBoxElevation.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ntxtBoxElevation.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            // 
            // frmPlineSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(466, 387);
            this.Controls.Add(this.grpBoxElevation);
            this.Controls.Add(this.lstViewLayerList);
            this.Controls.Add(this.grpBoxNameFilter);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPlineSelection";
            this.ShowIcon = false;
            this.Text = "Polyline Selection";
            this.Load += new System.EventHandler(this.frmPlineSelection_Load);
            this.grpBoxNameFilter.ResumeLayout(false);
            this.grpBoxNameFilter.PerformLayout();
            this.grpBoxElevation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ntxtBoxElevation)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grpBoxNameFilter;
        private System.Windows.Forms.RadioButton rdBtnMiddle;
        private System.Windows.Forms.TextBox txtBoxLayerFilter;
        private System.Windows.Forms.RadioButton rdBtnSuffix;
        private System.Windows.Forms.RadioButton rdBtnPrefix;
        private System.Windows.Forms.ListView lstViewLayerList;
        private System.Windows.Forms.GroupBox grpBoxElevation;
        private System.Windows.Forms.NumericUpDown ntxtBoxElevation;
    }
}
