/*
 * Draws 2D offset curves of the selected Civil 3D alignments into model space from a table of
 * offsets and layers that the user edits in this Windows Forms dialog. The constructor captures
 * the active document, its database and editor, fills the alignment list from a name-to-ObjectId
 * dictionary, and caches the drawing's layer names. Every layer combo cell in the offsets grid
 * uses that cached list. Load, Add, Remove and Save edit the grid and round-trip it through a
 * tab-delimited file whose first line is the header. Process goes through each selected alignment
 * and each grid row, turns the side option into signed offsets, and passes each one to
 * OffsetAlignment, which works inside the transaction that Process opened.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// The form is only usable when a document is active at construction time; the fields below are
    /// set once in the constructor and read by the button handlers.
    /// </summary>
    public class Create2DOffsets : Form
    {
        #region Variables
        private readonly Document doc;
        private readonly CivilDocument cDoc;
        private readonly Database db;
        private readonly Editor editor;
        /// <summary>
        /// Maps each alignment name shown in AlignmentsLB to its ObjectId; ProcessBtn_Click checks
        /// the selected names against these keys before opening an alignment.
        /// </summary>
        private readonly Dictionary<string, ObjectId> alignments;
        /// <summary>
        /// Captured once when the form opens, so layers that OffsetAlignment creates later do not
        /// appear in new combo cells until the form is opened again.
        /// </summary>
        private readonly string[] layerNameList;
        /// <summary>
        /// Set only by AlignmentsLB_SelectedIndexChanged and read only by AddBtn_Click.
        /// </summary>
        private string defaultLayer;
        #endregion

        #region Management
        public Create2DOffsets()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            cDoc = CivilApplication.ActiveDocument;

            // When there is no active document the constructor returns before InitializeComponent,
            // and the form has no controls.
            if (doc == null)
            {
                MessageBox.Show("No document found", "Quaviren Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            db = doc.Database;
            editor = doc.Editor;
            InitializeComponent();

            // The list box shows the dictionary keys, so the names selected later are exactly the
            // keys looked up in ProcessBtn_Click.
            alignments = Common.Functions.GetAlignmentsInDict();
            AlignmentsLB.Items.AddRange(alignments.Keys.ToArray());

            // The columns are sized to 40/60 of the grid width. For example, a width of 434 gives
            // 173 and 260.
            double dGVwidth = vsOffsets.Width;
            vsOffsets.Columns[0].Width = (int)(dGVwidth * 0.40);
            vsOffsets.Columns[1].Width = (int)(dGVwidth * 0.60);

            layerNameList = Common.Functions.GetLayerList().Select(a => a.Name).ToArray();
        }
        #endregion

        #region ButtonEvent Handling

        private void LoadBtn_Click(object sender, EventArgs e)
        {
            // The default file name is built from the drawing name, for example "Site.dwg" becomes
            // "Site-2DOffsets.asc".
            OpenFileDialog.FileName = doc.Name.Split('\\').Last().Replace(".dwg", "-2DOffsets.asc");
            OpenFileDialog.Title = "Load Offsets Table";
            OpenFileDialog.InitialDirectory = Common.GlobalVariables.FennetiaQuavirenDirectory;
            OpenFileDialog.DefaultExt = "asc";
            OpenFileDialog.Filter = "Tab Delimited ASCII *.asc|*.asc";
        
            // Cancelling the dialog leaves the grid unchanged.
            if (OpenFileDialog.ShowDialog() != DialogResult.OK)
            { return; }

            if (string.IsNullOrWhiteSpace(OpenFileDialog.FileName))
            { return; }

            // The whole file is read before the grid is cleared, so a read that throws leaves the
            // current rows in place.
            string[] myFile = File.ReadAllLines(OpenFileDialog.FileName, Encoding.UTF8);
            // A file holding only the header line passes this check and ends with an empty grid.
            if (myFile.Length == 0)
            { return; }

            vsOffsets.Rows.Clear();
            // Row 0 is skipped because SaveBtn_Click writes the column headers as the first line.
            for (int i = 1; i < myFile.Length; i++)
            {
               // Saved rows end with a trailing tab, so trimming tabs keeps Split from producing
               // an empty last field.
               string[] values = myFile[i].Trim(new char[] { '\t', '\n', '\r' }).Split('\t');
                // The offset stays as text here and is only parsed when processing.
                int newrow = vsOffsets.Rows.Add(new object[] { values[0] });
                var cell = (DataGridViewComboBoxCell)vsOffsets.Rows[newrow].Cells[1];

               
                // Every combo cell gets its own list of layer names. A layer from the file that is
                // not in the drawing's list is dropped, and the cell is left empty.
                cell.Items.AddRange(layerNameList);
                // Assigning a value that is not in Items would cause a DataGridView data error,
                // which is why Contains is checked first.
                if (values.Length > 1 && cell.Items.Contains(values[1])) cell.Value = values[1];
            }
        }

        private void AddBtn_Click(object sender, EventArgs e)
        {
            // New rows start at offset 0, which ProcessBtn_Click draws nothing for until the user
            // edits the value.
            vsOffsets.Rows.Add(new object[] { "0", "" });
            var cell = (DataGridViewComboBoxCell)vsOffsets.Rows[vsOffsets.RowCount - 1].Cells[1];
            cell.Items.AddRange(layerNameList);
            // defaultLayer is the layer of the alignment that was last clicked. It stays null
            // until an alignment is selected.
            cell.Value = defaultLayer;
        }

        private void RemoveBtn_Click(object sender, EventArgs e)
        {
            int maxrow = vsOffsets.Rows.Count;
            // The row count is lowered after each removal, and cells whose row index is past it
            // are skipped. Failed removals, such as a second cell of a row that is already gone,
            // are swallowed.
            foreach (DataGridViewCell dgc in vsOffsets.SelectedCells)
            {
                if (dgc.RowIndex > maxrow) continue;
                try
                {
                    vsOffsets.Rows.RemoveAt(dgc.RowIndex);
                    maxrow--;
                }
                catch { }
            }
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            // An empty grid writes no file, not even a header line.
            if(vsOffsets.Rows.Count == 0) return;

            SaveFileDialog.FileName = doc.Name.Split('\\').Last().Replace(".dwg", "-2DOffsets.asc");
            SaveFileDialog.Title = "Save Volume Table";
            SaveFileDialog.InitialDirectory = Common.GlobalVariables.FennetiaQuavirenDirectory;
            SaveFileDialog.DefaultExt = "asc";
            SaveFileDialog.Filter = "Tab Delimited ASCII *.asc|*.asc";

            if (SaveFileDialog.ShowDialog() != DialogResult.OK) return;

            if (string.IsNullOrWhiteSpace(SaveFileDialog.FileName)) return;
            
            StringBuilder sb = new StringBuilder();
            // The header line also ends with a tab after the last column, matching the layout of
            // the data rows.
            foreach (DataGridViewColumn column in vsOffsets.Columns)
            {
                sb.Append(column.HeaderText);
                sb.Append('\t');
            }
            sb.AppendLine();

            // AllowUserToAddRows is false, so there is no blank new-row placeholder to skip here.
            foreach (DataGridViewRow row in vsOffsets.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // A null cell value appends nothing, so an empty layer saves as an empty
                    // field.
                    sb.Append(cell.Value);
                    sb.Append("\t");
                }
                sb.AppendLine();
            }

            // The text is written in UTF-8 without a byte order mark, so non-ASCII characters in
            // layer names are kept and ASCII text stays as before.
            File.WriteAllText(SaveFileDialog.FileName, sb.ToString(), new UTF8Encoding(false));
        }

        private void ProcessBtn_Click(object sender, EventArgs e)
        {

            // One outer transaction covers all alignments, and each OffsetAlignment call nests and
            // commits its own transaction inside it, so the drawing keeps the new curves and
            // layers only once this one commits.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var aligns = cDoc.GetAlignmentIds();

                // The selected items are strings because the list was filled from the dictionary
                // keys.
                foreach (string align in AlignmentsLB.SelectedItems)
                {

                    // Returning here skips Commit, so the using block disposes the transaction
                    // uncommitted and curves already drawn for earlier alignments in this run are
                    // rolled back.
                    if (!alignments.Keys.Contains(align))
                    { MessageBox.Show("Selected Alignment Unknown - Please verify entry or restart form", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                    // The ObjectId is opened through the outer transaction, which is the top
                    // transaction at this point.
                    Alignment theAlign = alignments[align].GetObject(OpenMode.ForRead) as Alignment;
                    for (int i = 0; i < vsOffsets.Rows.Count; i++)
                    {
                        double offset;
                        // When the text does not parse, TryParse leaves offset at 0, and that row
                        // then draws nothing.
                        double.TryParse((string)vsOffsets.Rows[i].Cells[0].Value, out offset);

                        // The cell value is null for rows whose layer was dropped on load, and
                        // those rows take the fallback name below.
                        string layer = (string)vsOffsets.Rows[i].Cells[1].Value;
                        // An empty layer cell falls back to a per-alignment name, for example
                        // "CL1-7.5-OFFSET" for offset 7.5.
                        if (string.IsNullOrWhiteSpace(layer)) layer = $"{theAlign.Name}-{offset}-OFFSET";

                        // Left uses the negated offset and right uses the value as entered, so a
                        // negative value in the grid swaps the side that is drawn.
                        if (BothSidesRB.Checked)
                        {
                            OffsetAlignment(theAlign, offset, layer);
                            // A zero offset would draw the same curve twice, so the mirror call is
                            // skipped. For example, 5 gives lines at +5 and -5, while 0 gives
                            // none.
                            if (offset != 0) OffsetAlignment(theAlign, offset * -1, layer);
                        }
                        else if (LeftSideRB.Checked) OffsetAlignment(theAlign, offset * -1, layer);
                        else if (RightSideRB.Checked) OffsetAlignment(theAlign, offset, layer);

                    }
                }
                tr.Commit();
            }
            MessageBox.Show("Done Processing");
        }

        /// <summary>
        /// Makes sure the layer exists, builds a temporary polyline from the alignment, appends its
        /// offset curves to model space and then erases the temporary polyline.
        /// </summary>
        private void OffsetAlignment(Alignment align, double offset, string layername)
        {
            // Each offset runs in its own transaction nested inside the one opened by
            // ProcessBtn_Click, and it is committed here.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because the offset curves are appended to it.
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                // A missing layer is created on the fly, so names typed in the table or built from
                // the alignment name never fail the layer lookup.
                if (!lt.Has(layername))
                {
                    var newLayer = new LayerTableRecord();
                    newLayer.Name = layername;
                    // The layer table is opened for read and is upgraded to write only when a
                    // layer has to be added.
                    lt.UpgradeOpen();
                    lt.Add(newLayer);
                    // Registering the new record with the transaction makes it part of the drawing
                    // when the transaction chain commits.
                    tr.AddNewlyCreatedDBObject(newLayer, true);
                }

                // GetPolyline adds a new polyline to the drawing on each call, so it must be
                // erased at the end even when the offset is zero or fails.
                var oID = align.GetPolyline();
                // ObjectId.GetObject opens through the top transaction, which is tr at this point,
                // and the false argument means an erased object is not opened.
                Polyline pl = oID.GetObject(OpenMode.ForWrite, false) as Polyline;

                // The layer is set on the source polyline before offsetting, so the offset curves
                // take this layer as well.
                pl.Layer = layername;
                if (offset != 0)
                {
                    try
                    {
                        // GetOffsetCurves can throw on some geometry; the catch reports the
                        // alignment by name and still lets the temporary polyline be erased below.
                        DBObjectCollection newCurves = pl.GetOffsetCurves(offset);
                        // Each returned curve is a new entity not yet in the database, so it is
                        // appended to model space and registered with the transaction.
                        foreach (Autodesk.AutoCAD.DatabaseServices.Entity ent in newCurves)
                        {
                            btr.AppendEntity(ent);
                            tr.AddNewlyCreatedDBObject(ent, true);
                        }
                    }
                    catch { MessageBox.Show("Error Offsetting Alignment : " + align.Name); }
                }

                pl.Erase();
                tr.Commit();
            }
        }

        private void QuitBtn_Click(object sender, EventArgs e) => Close();
        #endregion

        /// <summary>
        /// Runs on each selection change; if the lookup throws, a message is shown and the previous
        /// default layer is kept.
        /// </summary>
        private void AlignmentsLB_SelectedIndexChanged(object sender, EventArgs e)
        {
            Alignment theAlign;
            try
            {
                theAlign = Common.Functions.GetAlignmentByName(AlignmentsLB.Text);
            }
            catch { MessageBox.Show("Selected Alignment not found"); return; }

            // Layer names are captured from the alignment here, and AddBtn_Click uses them as the
            // default.
            if (theAlign != null) defaultLayer = theAlign.Layer;
        }

        private void RightSideRB_CheckedChanged(object sender, EventArgs e)
        {

        }

        #region Designer
        private System.ComponentModel.IContainer components = null;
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
        private System.Windows.Forms.SaveFileDialog SaveFileDialog;
        private System.Windows.Forms.OpenFileDialog OpenFileDialog;
        private DataGridViewTextBoxColumn OffsetFromCL;
        /// <summary>
        /// The combo column has no items of its own; each cell gets the layer list when its row is
        /// added in LoadBtn_Click or AddBtn_Click.
        /// </summary>
        private DataGridViewComboBoxColumn Layer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, the two grid columns and the event wiring. The widths of 300 and
        /// 500 set here are replaced by the 40/60 split in the constructor. BothSidesRB starts
        /// checked, so processing offsets both sides by default.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            SelectAlignGB = new GroupBox();
            AlignmentsLabel = new Label();
            AlignmentsLB = new ListBox();
            OffsetsGB = new GroupBox();
            RightSideRB = new RadioButton();
            LeftSideRB = new RadioButton();
            BothSidesRB = new RadioButton();
            SaveBtn = new Button();
            RemoveBtn = new Button();
            AddBtn = new Button();
            LoadBtn = new Button();
            vsOffsets = new DataGridView();
            OffsetFromCL = new DataGridViewTextBoxColumn();
            Layer = new DataGridViewComboBoxColumn();
            ProcessBtn = new Button();
            SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            SelectAlignGB.SuspendLayout();
            OffsetsGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)vsOffsets).BeginInit();
            SuspendLayout();
            // 
            // SelectAlignGB
            // 
            SelectAlignGB.Controls.Add(AlignmentsLabel);
            SelectAlignGB.Controls.Add(AlignmentsLB);
            SelectAlignGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            SelectAlignGB.Location = new System.Drawing.Point(13, 18);
            SelectAlignGB.Margin = new Padding(1);
            SelectAlignGB.Name = "SelectAlignGB";
            SelectAlignGB.Padding = new Padding(1);
            SelectAlignGB.Size = new System.Drawing.Size(264, 373);
            SelectAlignGB.TabIndex = 2;
            SelectAlignGB.TabStop = false;
            SelectAlignGB.Text = "Select Alignments:";
            // 
            // AlignmentsLabel
            // 
            AlignmentsLabel.AutoSize = true;
            AlignmentsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            AlignmentsLabel.Location = new System.Drawing.Point(9, 24);
            AlignmentsLabel.Margin = new Padding(1, 0, 1, 0);
            AlignmentsLabel.Name = "AlignmentsLabel";
            AlignmentsLabel.Size = new System.Drawing.Size(71, 15);
            AlignmentsLabel.TabIndex = 6;
            AlignmentsLabel.Text = "Alignments:";
            // 
            // AlignmentsLB
            // 
            AlignmentsLB.FormattingEnabled = true;
            AlignmentsLB.ItemHeight = 15;
            AlignmentsLB.Location = new System.Drawing.Point(6, 44);
            AlignmentsLB.Margin = new Padding(1);
            AlignmentsLB.Name = "AlignmentsLB";
            AlignmentsLB.SelectionMode = SelectionMode.MultiSimple;
            AlignmentsLB.Size = new System.Drawing.Size(219, 289);
            AlignmentsLB.TabIndex = 4;
            AlignmentsLB.SelectedIndexChanged += new EventHandler(AlignmentsLB_SelectedIndexChanged);
            // 
            // OffsetsGB
            // 
            OffsetsGB.Controls.Add(RightSideRB);
            OffsetsGB.Controls.Add(LeftSideRB);
            OffsetsGB.Controls.Add(BothSidesRB);
            OffsetsGB.Controls.Add(SaveBtn);
            OffsetsGB.Controls.Add(RemoveBtn);
            OffsetsGB.Controls.Add(AddBtn);
            OffsetsGB.Controls.Add(LoadBtn);
            OffsetsGB.Controls.Add(vsOffsets);
            OffsetsGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            OffsetsGB.Location = new System.Drawing.Point(284, 19);
            OffsetsGB.Margin = new Padding(1);
            OffsetsGB.Name = "OffsetsGB";
            OffsetsGB.Padding = new Padding(1);
            OffsetsGB.Size = new System.Drawing.Size(442, 373);
            OffsetsGB.TabIndex = 7;
            OffsetsGB.TabStop = false;
            OffsetsGB.Text = "Offsets:";
            // 
            // RightSideRB
            // 
            RightSideRB.AutoSize = true;
            RightSideRB.Location = new System.Drawing.Point(174, 335);
            RightSideRB.Margin = new Padding(1);
            RightSideRB.Name = "RightSideRB";
            RightSideRB.Size = new System.Drawing.Size(82, 19);
            RightSideRB.TabIndex = 17;
            RightSideRB.Text = "Right Side";
            RightSideRB.UseVisualStyleBackColor = true;
            RightSideRB.CheckedChanged += new EventHandler(RightSideRB_CheckedChanged);
            // 
            // LeftSideRB
            // 
            LeftSideRB.AutoSize = true;
            LeftSideRB.Location = new System.Drawing.Point(96, 335);
            LeftSideRB.Margin = new Padding(1);
            LeftSideRB.Name = "LeftSideRB";
            LeftSideRB.Size = new System.Drawing.Size(73, 19);
            LeftSideRB.TabIndex = 16;
            LeftSideRB.Text = "Left Side";
            LeftSideRB.UseVisualStyleBackColor = true;
            // 
            // BothSidesRB
            // 
            BothSidesRB.AutoSize = true;
            BothSidesRB.Checked = true;
            BothSidesRB.Location = new System.Drawing.Point(10, 335);
            BothSidesRB.Margin = new Padding(1);
            BothSidesRB.Name = "BothSidesRB";
            BothSidesRB.Size = new System.Drawing.Size(84, 19);
            BothSidesRB.TabIndex = 7;
            BothSidesRB.TabStop = true;
            BothSidesRB.Text = "Both Sides";
            BothSidesRB.UseVisualStyleBackColor = true;
            // 
            // SaveBtn
            // 
            SaveBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            SaveBtn.Location = new System.Drawing.Point(287, 21);
            SaveBtn.Margin = new Padding(1);
            SaveBtn.Name = "SaveBtn";
            SaveBtn.Size = new System.Drawing.Size(87, 26);
            SaveBtn.TabIndex = 15;
            SaveBtn.Text = "Save";
            SaveBtn.UseVisualStyleBackColor = false;
            SaveBtn.Click += new EventHandler(SaveBtn_Click);
            // 
            // RemoveBtn
            // 
            RemoveBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            RemoveBtn.Location = new System.Drawing.Point(193, 21);
            RemoveBtn.Margin = new Padding(1);
            RemoveBtn.Name = "RemoveBtn";
            RemoveBtn.Size = new System.Drawing.Size(92, 26);
            RemoveBtn.TabIndex = 14;
            RemoveBtn.Text = "Remove";
            RemoveBtn.UseVisualStyleBackColor = false;
            RemoveBtn.Click += new EventHandler(RemoveBtn_Click);
            // 
            // AddBtn
            // 
            AddBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            AddBtn.Location = new System.Drawing.Point(99, 21);
            AddBtn.Margin = new Padding(1);
            AddBtn.Name = "AddBtn";
            AddBtn.Size = new System.Drawing.Size(92, 26);
            AddBtn.TabIndex = 13;
            AddBtn.Text = "Add";
            AddBtn.UseVisualStyleBackColor = false;
            AddBtn.Click += new EventHandler(AddBtn_Click);
            // 
            // LoadBtn
            // 
            LoadBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            LoadBtn.Location = new System.Drawing.Point(4, 21);
            LoadBtn.Margin = new Padding(1);
            LoadBtn.Name = "LoadBtn";
            LoadBtn.Size = new System.Drawing.Size(92, 26);
            LoadBtn.TabIndex = 12;
            LoadBtn.Text = "Load";
            LoadBtn.UseVisualStyleBackColor = false;
            LoadBtn.Click += new EventHandler(LoadBtn_Click);
            // 
            // vsOffsets
            // 
            vsOffsets.AllowUserToAddRows = false;
            vsOffsets.AllowUserToDeleteRows = false;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = System.Drawing.SystemColors.Control;
            headerStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            vsOffsets.ColumnHeadersDefaultCellStyle = headerStyle;
            vsOffsets.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            vsOffsets.Columns.AddRange(new DataGridViewColumn[] { OffsetFromCL, Layer });
            vsOffsets.EnableHeadersVisualStyles = false;
            vsOffsets.Location = new System.Drawing.Point(4, 59);
            vsOffsets.Name = "vsOffsets";
            vsOffsets.RowHeadersVisible = false;
            vsOffsets.RowHeadersWidth = 92;
            vsOffsets.Size = new System.Drawing.Size(434, 260);
            vsOffsets.TabIndex = 11;
            // 
            // OffsetFromCL
            // 
            OffsetFromCL.HeaderText = "Offset from CL";
            OffsetFromCL.MinimumWidth = 11;
            OffsetFromCL.Name = "OffsetFromCL";
            OffsetFromCL.Resizable = DataGridViewTriState.True;
            OffsetFromCL.Width = 300;
            // 
            // Layer
            // 
            Layer.HeaderText = "Layer";
            Layer.MinimumWidth = 11;
            Layer.Name = "Layer";
            Layer.Width = 500;
            // 
            // ProcessBtn
            // 
            ProcessBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ProcessBtn.Location = new System.Drawing.Point(579, 407);
            ProcessBtn.Margin = new Padding(1);
            ProcessBtn.Name = "ProcessBtn";
            ProcessBtn.Size = new System.Drawing.Size(147, 43);
            ProcessBtn.TabIndex = 19;
            ProcessBtn.Text = "Process";
            ProcessBtn.UseVisualStyleBackColor = false;
            ProcessBtn.Click += new EventHandler(ProcessBtn_Click);
            // 
            // OpenFileDialog
            // 
            OpenFileDialog.FileName = "OpenFileDialog";
            // 
            // Create2DOffsets
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(736, 465);
            Controls.Add(ProcessBtn);
            Controls.Add(OffsetsGB);
            Controls.Add(SelectAlignGB);
            Margin = new Padding(1);
            Name = "Create2DOffsets";
            Text = "Create 2D Alignment Offsets";
            SelectAlignGB.ResumeLayout(false);
            SelectAlignGB.PerformLayout();
            OffsetsGB.ResumeLayout(false);
            OffsetsGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)vsOffsets).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
