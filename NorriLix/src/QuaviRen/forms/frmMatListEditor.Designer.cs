namespace QuaviRen.forms
{
    partial class frmMatListEditor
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMatListEditor));
            this.grBoxMLName = new System.Windows.Forms.GroupBox();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.btnCopy = new System.Windows.Forms.Button();
            this.lstB_MLName = new System.Windows.Forms.ListBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.bthDelete = new System.Windows.Forms.Button();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnRename = new System.Windows.Forms.Button();
            this.grBselectMat = new System.Windows.Forms.GroupBox();
            this.btnAddLayer = new System.Windows.Forms.Button();
            this.txtBoxCPD = new System.Windows.Forms.TextBox();
            this.lblCPD = new System.Windows.Forms.Label();
            this.dgMatList = new System.Windows.Forms.DataGridView();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnRemoveLayer = new System.Windows.Forms.Button();
            this.grBoxMLName.SuspendLayout();
            this.grBselectMat.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgMatList)).BeginInit();
            this.SuspendLayout();
            // 
            // grBoxMLName
            // 
            this.grBoxMLName.Controls.Add(this.btnSaveAs);
            this.grBoxMLName.Controls.Add(this.btnCopy);
            this.grBoxMLName.Controls.Add(this.lstB_MLName);
            this.grBoxMLName.Controls.Add(this.btnSave);
            this.grBoxMLName.Controls.Add(this.btnOpen);
            this.grBoxMLName.Controls.Add(this.bthDelete);
            this.grBoxMLName.Controls.Add(this.btnNew);
            this.grBoxMLName.Controls.Add(this.btnRename);
            this.grBoxMLName.Location = new System.Drawing.Point(5, 5);
            this.grBoxMLName.Name = "grBoxMLName";
            this.grBoxMLName.Size = new System.Drawing.Size(330, 387);
            this.grBoxMLName.TabIndex = 0;
            this.grBoxMLName.TabStop = false;
            this.grBoxMLName.Text = "Material List Name";
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Image = NorriLix.Properties.Resources.Control_SaveFileDialog;
            this.btnSaveAs.Location = new System.Drawing.Point(169, 19);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(75, 23);
            this.btnSaveAs.TabIndex = 11;
            this.btnSaveAs.Text = "Save As";
            this.btnSaveAs.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnCopy
            // 
            this.btnCopy.Location = new System.Drawing.Point(169, 48);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(75, 23);
            this.btnCopy.TabIndex = 13;
            this.btnCopy.Text = "Copy";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // lstB_MLName
            // 
            this.lstB_MLName.FormattingEnabled = true;
            this.lstB_MLName.Location = new System.Drawing.Point(6, 77);
            this.lstB_MLName.Name = "lstB_MLName";
            this.lstB_MLName.Size = new System.Drawing.Size(318, 303);
            this.lstB_MLName.TabIndex = 0;
            this.lstB_MLName.SelectedIndexChanged += new System.EventHandler(this.lstB_MLName_SelectedIndexChanged);
            // 
            // btnSave
            // 
            this.btnSave.Image = NorriLix.Properties.Resources.save_16xLG;
            this.btnSave.Location = new System.Drawing.Point(88, 19);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Save";
            this.btnSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Image = NorriLix.Properties.Resources.OpenFileDialog_692;
            this.btnOpen.Location = new System.Drawing.Point(7, 19);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(75, 23);
            this.btnOpen.TabIndex = 8;
            this.btnOpen.Text = "Open";
            this.btnOpen.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // bthDelete
            // 
            this.bthDelete.Location = new System.Drawing.Point(249, 48);
            this.bthDelete.Name = "bthDelete";
            this.bthDelete.Size = new System.Drawing.Size(75, 23);
            this.bthDelete.TabIndex = 6;
            this.bthDelete.Text = "Delete";
            this.bthDelete.UseVisualStyleBackColor = true;
            this.bthDelete.Click += new System.EventHandler(this.bthDelete_Click);
            // 
            // btnNew
            // 
            this.btnNew.Location = new System.Drawing.Point(6, 48);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(75, 23);
            this.btnNew.TabIndex = 7;
            this.btnNew.Text = "New";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnRename
            // 
            this.btnRename.Location = new System.Drawing.Point(88, 48);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(75, 23);
            this.btnRename.TabIndex = 12;
            this.btnRename.Text = "Rename";
            this.btnRename.UseVisualStyleBackColor = true;
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // grBselectMat
            // 
            this.grBselectMat.Controls.Add(this.btnAddLayer);
            this.grBselectMat.Controls.Add(this.txtBoxCPD);
            this.grBselectMat.Controls.Add(this.lblCPD);
            this.grBselectMat.Controls.Add(this.dgMatList);
            this.grBselectMat.Controls.Add(this.btnMoveDown);
            this.grBselectMat.Controls.Add(this.btnMoveUp);
            this.grBselectMat.Controls.Add(this.btnRemoveLayer);
            this.grBselectMat.Location = new System.Drawing.Point(335, 5);
            this.grBselectMat.Name = "grBselectMat";
            this.grBselectMat.Size = new System.Drawing.Size(440, 387);
            this.grBselectMat.TabIndex = 0;
            this.grBselectMat.TabStop = false;
            this.grBselectMat.Text = "Select Material List Layers";
            // 
            // btnAddLayer
            // 
            this.btnAddLayer.Image = NorriLix.Properties.Resources.AddMark_10580;
            this.btnAddLayer.Location = new System.Drawing.Point(6, 16);
            this.btnAddLayer.Name = "btnAddLayer";
            this.btnAddLayer.Size = new System.Drawing.Size(95, 24);
            this.btnAddLayer.TabIndex = 9;
            this.btnAddLayer.Text = "Add Layer";
            this.btnAddLayer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnAddLayer.UseVisualStyleBackColor = true;
            this.btnAddLayer.Click += new System.EventHandler(this.btnAddLayer_Click);
            // 
            // txtBoxCPD
            // 
            this.txtBoxCPD.Location = new System.Drawing.Point(308, 358);
            this.txtBoxCPD.Name = "txtBoxCPD";
            this.txtBoxCPD.ReadOnly = true;
            this.txtBoxCPD.Size = new System.Drawing.Size(120, 20);
            this.txtBoxCPD.TabIndex = 8;
            this.txtBoxCPD.Text = "0.000";
            this.txtBoxCPD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblCPD
            // 
            this.lblCPD.AutoSize = true;
            this.lblCPD.Location = new System.Drawing.Point(150, 361);
            this.lblCPD.Name = "lblCPD";
            this.lblCPD.Size = new System.Drawing.Size(155, 13);
            this.lblCPD.TabIndex = 7;
            this.lblCPD.Text = "Calculated Pregrade Depth (m):";
            // 
            // dgMatList
            // 
            this.dgMatList.AllowUserToAddRows = false;
            this.dgMatList.AllowUserToDeleteRows = false;
            this.dgMatList.AllowUserToResizeColumns = false;
            this.dgMatList.AllowUserToResizeRows = false;
            this.dgMatList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgMatList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgMatList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgMatList.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgMatList.Location = new System.Drawing.Point(6, 46);
            this.dgMatList.MultiSelect = false;
            this.dgMatList.Name = "dgMatList";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgMatList.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgMatList.RowHeadersVisible = false;
            this.dgMatList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgMatList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgMatList.Size = new System.Drawing.Size(422, 303);
            this.dgMatList.TabIndex = 5;
            this.dgMatList.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgMatList_CellValueChanged);
            this.dgMatList.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgMatList_EditingControlShowing);
            this.dgMatList.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgMatList_UserAddedRow);
            this.dgMatList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dgMatList_KeyPress);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Image = NorriLix.Properties.Resources._112_DownArrowShort_Grey_16x16_72;
            this.btnMoveDown.Location = new System.Drawing.Point(339, 18);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(89, 24);
            this.btnMoveDown.TabIndex = 4;
            this.btnMoveDown.Text = "Move Down";
            this.btnMoveDown.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Image = NorriLix.Properties.Resources._112_UpArrowShort_Grey_16x16_72;
            this.btnMoveUp.Location = new System.Drawing.Point(244, 18);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(89, 24);
            this.btnMoveUp.TabIndex = 3;
            this.btnMoveUp.Text = "Move Up";
            this.btnMoveUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnRemoveLayer
            // 
            this.btnRemoveLayer.Image = NorriLix.Properties.Resources.VSO_Remove_16x;
            this.btnRemoveLayer.Location = new System.Drawing.Point(107, 16);
            this.btnRemoveLayer.Name = "btnRemoveLayer";
            this.btnRemoveLayer.Size = new System.Drawing.Size(95, 24);
            this.btnRemoveLayer.TabIndex = 1;
            this.btnRemoveLayer.Text = "Remove";
            this.btnRemoveLayer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnRemoveLayer.UseVisualStyleBackColor = true;
            this.btnRemoveLayer.Click += new System.EventHandler(this.btnRemoveLayer_Click);
            // 
            // frmMatListEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(779, 396);
            this.Controls.Add(this.grBselectMat);
            this.Controls.Add(this.grBoxMLName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMatListEditor";
            this.ShowIcon = false;
            this.Text = "Material List Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMatListEditor_FormClosing);
            this.Load += new System.EventHandler(this.frmMatListEditor_Load);
            this.grBoxMLName.ResumeLayout(false);
            this.grBselectMat.ResumeLayout(false);
            this.grBselectMat.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgMatList)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox grBoxMLName;
        private System.Windows.Forms.ListBox lstB_MLName;
        private System.Windows.Forms.GroupBox grBselectMat;
        private System.Windows.Forms.DataGridView dgMatList;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnRemoveLayer;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button bthDelete;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Label lblCPD;
        private System.Windows.Forms.TextBox txtBoxCPD;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.Button btnRename;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Button btnAddLayer;
    }
}
