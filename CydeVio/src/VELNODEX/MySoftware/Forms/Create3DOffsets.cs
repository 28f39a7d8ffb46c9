/*
 * Builds and runs a form that draws 3D polylines offset from Civil 3D alignments. The constructor
 * loads the alignment names and the drawing's layer names once. The grid holds one row per offset:
 * distance from centerline, elevation change and layer; Load and Save move these rows to and from
 * a tab-delimited file. Process runs every selected alignment against every row inside one outer
 * transaction. For each side it calls OffsetAlignment3D, which samples a design profile along the
 * alignment and adds a polyline in its own nested transaction.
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
using System.Linq;
using System.Text;
using System.Windows.Forms;

using static Common.Functions;
using static Common.GlobalVariables;

namespace VELNODEX.MySoftware.Forms
{
    public partial class Create3DOffsets : Form
    {
        Document doc;
        Database db;
        Editor editor;
        CivilDocument cDoc;
        /// <summary>
        /// Maps alignment names to their ids; it is filled once, so ProcessBtn_Click refuses names
        /// missing from it.
        /// </summary>
        Dictionary<string, ObjectId> alignments;
        /// <summary>
        /// Layer names copied into every row's layer combo box, whether the row comes from Add or
        /// from Load.
        /// </summary>
        string[] layerNameList;
        /// <summary>
        /// Layer of the alignment last picked in the list, set by
        /// AlignmentsLB_SelectedIndexChanged; it stays null until a pick succeeds, and AddBtn_Click
        /// gives it to new rows.
        /// </summary>
        string defaultLayer;

        public Create3DOffsets()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            cDoc = CivilApplication.ActiveDocument;

            if (doc is null) { MessageBox.Show("No document found", "Quaviren Error", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            db = doc.Database;
            editor = doc.Editor;
            InitializeComponent();

            alignments = GetAlignmentsInDict();
            AlignmentsLB.Items.AddRange(alignments.Keys.ToArray());

            // The grid's width is split 30/30/40 among the three columns; with the designer's
            // width of 433 this gives 129, 129 and 173.
            double width = vsOffsets.Width;
            vsOffsets.Columns[0].Width = (int)(width * 0.3);
            vsOffsets.Columns[1].Width = (int)(width * 0.3);
            vsOffsets.Columns[2].Width = (int)(width * .4);

            layerNameList = GetLayerList().Select(a => a.Name).ToArray();
        }
        private void LoadBtn_Click(object sender, EventArgs e)
        {
            // The file name suggested for loading ends in "-3DOffsets.asc", as saving suggests.
            OpenFileDialog.FileName = doc.Name.Split('\\').Last().Replace(".dwg", "-3DOffsets.asc");
            OpenFileDialog.Title = "Load Offsets Table";
            OpenFileDialog.InitialDirectory = FennetiaQuavirenDirectory;
            OpenFileDialog.DefaultExt = "asc";
            OpenFileDialog.Filter = "Tab Delimited ASCII *.asc|*.asc";
            DialogResult res = OpenFileDialog.ShowDialog();
            if (res == DialogResult.OK)
            {
                if (!string.IsNullOrWhiteSpace(OpenFileDialog.FileName))
                {
                    string[] file = System.IO.File.ReadAllLines(OpenFileDialog.FileName, Encoding.UTF8);
                    // An empty file leaves the existing rows untouched.
                    if (file.Length == 0) return;
                    vsOffsets.Rows.Clear();
                    for(int i = 1; i < file.Length; i++)
                    {
                        // Trimming drops the trailing tab that SaveBtn_Click writes after every
                        // cell, so splitting yields just offset, delta and layer.
                        string[] col = file[i].Trim('\t', '\n', '\r').Split('\t');
                        DataGridViewComboBoxCell cmb =
                            (DataGridViewComboBoxCell)vsOffsets.Rows[vsOffsets.Rows.Add(col[0], col[1])].Cells[2];
                        cmb.Items.AddRange(layerNameList);
                        // The layer is set only when it is one of the drawing's layers; otherwise
                        // the combo box is left without a value.
                        if (col.Length > 2 && cmb.Items.Contains(col[2])) cmb.Value = col[2];
                    }
                }
            }
        }
        private void AddBtn_Click(object sender, EventArgs e)
        {
            vsOffsets.Rows.Add("0", "0", "C-ROAD-POLY-3D");
            DataGridViewComboBoxCell cmb =
                (DataGridViewComboBoxCell)vsOffsets.Rows[vsOffsets.RowCount - 1].Cells[2];
            cmb.Items.AddRange(layerNameList);
            // The third value passed to Rows.Add is replaced here by defaultLayer, which is null
            // if no alignment has been picked yet.
            cmb.Value = defaultLayer;
        }
        private void RemoveBtn_Click(object sender, EventArgs e)
        {
            int rowCount = vsOffsets.Rows.Count;
            // Each selected cell removes its whole row. rowCount is lowered after each removal,
            // and any removal that fails is caught so the loop moves on to the next cell.
            foreach(DataGridViewCell cell in vsOffsets.SelectedCells)
            {
                if (cell.RowIndex > rowCount) continue;
                try
                {
                    this.vsOffsets.Rows.RemoveAt(cell.RowIndex);
                    rowCount--;
                }
                catch
                {
                    continue;
                }
                   
            }
        }
        private void SaveBtn_Click(object sender, EventArgs e)
        {
            if (vsOffsets.Rows.Count == 0) return;
            SaveFileDialog.FileName = doc.Name.Split('\\').Last().Replace(".dwg", "-3DOffsets.asc");
            SaveFileDialog.Title = "Save Volume Table";
            SaveFileDialog.InitialDirectory = FennetiaQuavirenDirectory;
            SaveFileDialog.DefaultExt = "asc";
            SaveFileDialog.Filter = "Tab Delimited ASCII *.asc|*.asc";
            if (SaveFileDialog.ShowDialog() != DialogResult.OK) return;
            if (!string.IsNullOrWhiteSpace(SaveFileDialog.FileName))
            {
                StringBuilder sb = new StringBuilder();
                // Each header, and later each cell, is followed by a tab, so every line ends with
                // one. LoadBtn_Click trims that tab when reading.
                foreach (DataGridViewColumn column in vsOffsets.Columns)
                {
                    sb.Append(column.HeaderText);
                    sb.Append('\t');
                }
                sb.AppendLine();
                foreach (DataGridViewRow row in vsOffsets.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        // A null cell value appends nothing, which leaves an empty field between
                        // two tabs.
                        sb.Append(cell.Value);
                        sb.Append("\t");
                    }
                    sb.AppendLine();
                }
                // Written without a byte order mark; LoadBtn_Click reads the file back as UTF-8.
                System.IO.File.WriteAllText(SaveFileDialog.FileName, sb.ToString(), new UTF8Encoding(false));
            }
        }
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                ObjectIdCollection alignmentIds = cDoc.GetAlignmentIds();
                foreach (string align in AlignmentsLB.SelectedItems)
                {
                    if (!alignments.Keys.Contains(align))
                    {
                        MessageBox.Show("Selected Alignment Unknown - Please verify entry or restart form", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Returning here leaves the using block without Commit, so the outer
                        // transaction is aborted. That also discards any polylines already drawn
                        // in its nested transactions.
                        return;
                    }

                    Alignment alignment = alignments[align].GetObject(OpenMode.ForRead) as Alignment;
                    var profileMATCH = ProfileNameMatchTB.Text;

                    for (int i = 0; i < vsOffsets.Rows.Count; i++)
                    {
                        // TryParse failures leave the value at 0, so a non-numeric offset draws on
                        // the centerline.
                        double.TryParse((string)vsOffsets.Rows[i].Cells[0].Value, out double offset);
                        double.TryParse((string)vsOffsets.Rows[i].Cells[1].Value, out double deltaElev);
                        string layer = (string)vsOffsets.Rows[i].Cells[2].Value;
                        double.TryParse(SegmentLengthTB.Text, out double segLength);
                        if (string.IsNullOrWhiteSpace(layer))
                            layer = string.Format("{0}-{1}-OFFSET", alignment.Name, offset);
                        if (BothSidesRB.Checked)
                        {
                            // Both sides draws two polylines on the same layer: one at the typed
                            // offset and one at its negation.
                            OffsetAlignment3D(alignment, profileMATCH, offset, deltaElev, segLength, layer);
                            OffsetAlignment3D(alignment, profileMATCH, offset * -1, deltaElev, segLength, layer);
                        }
                        else
                        {
                            if (LeftSideRB.Checked)
                                OffsetAlignment3D(alignment, profileMATCH, offset * -1, deltaElev, segLength, layer);
                            else if (RightSideRB.Checked)
                                OffsetAlignment3D(alignment, profileMATCH, offset, deltaElev, segLength, layer);
                            else
                            {
                                MessageBox.Show("Select a side for the offset or verify the offset value");
                                return;
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            MessageBox.Show("Done Processing!", "Alignment Tools Message", MessageBoxButtons.OK);
        }
        private void OffsetAlignment3D(Alignment align, string profMATCH, double off, double delta, double seg, string layer)
        {
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                // A missing layer is created before the polyline needs it; the table is opened for
                // write only in that case.
                LayerTable lt = transaction.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!lt.Has(layer))
                {
                    LayerTableRecord ltr = new LayerTableRecord();
                    ltr.Name = layer;
                    lt.UpgradeOpen();
                    lt.Add(ltr);
                    transaction.AddNewlyCreatedDBObject(ltr, true);

                }
                string profName = "";
                Profile profid = null;
                ObjectIdCollection profids = align.GetProfileIds();
                foreach (ObjectId pid in profids)
                {
                    Profile prof = pid.GetObject(OpenMode.ForRead) as Profile;
                    if (prof.ProfileType == ProfileType.FG)
                    {
                        // The first FG profile whose name contains the match text, ignoring case,
                        // is used. An empty match text matches any FG profile.
                        if (prof.Name.IndexOf(profMATCH, StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            profName = prof.Name;
                            profid = prof;
                            break;
                        }
                    }
                }
                if (profName == "" || profid is null)
                {
                    // Only this alignment and row are skipped; ProcessBtn_Click goes on with the
                    // remaining rows and alignments.
                    MessageBox.Show("No design profiles were defined for: " + align.Name);
                    return;
                }
                // Convert.ToInt64 rounds half to even. A profile 100 long with seg 2 gives 50
                // segments and 51 stations; with length 101 it gives 50.5, rounded to 50. A seg of
                // 0 gives a single point at the starting station.
                long NoOfSegs = seg == 0 ? 0 : Convert.ToInt64((profid.EndingStation - profid.StartingStation) / seg);
                Point3dCollection pollingPoints = new Point3dCollection();

                double stationStart = 0;
                double elev = 0;
                double northing = 0;
                double easting = 0;
                // Samples StartingStation + n * seg for n = 0 .. NoOfSegs, so the profile end is reached.
                for (long n = 0; n <= NoOfSegs; n++)
                {
                    if (n == 0)
                        stationStart = profid.StartingStation;
                    else
                        stationStart += seg;
                    // Any station where the elevation or location lookup throws is skipped
                    // silently, so the polyline simply has one vertex fewer.
                    try
                    {
                        elev = profid.ElevationAt(stationStart);
                        double finalElev = elev + delta;
                        // The two coordinates from PointLocation become the point's X and Y, in
                        // the order they are passed back. The point's Z is the profile elevation
                        // plus delta.
                        align.PointLocation(stationStart, off, ref northing, ref easting);
                        Point3d point = new Point3d(northing, easting, finalElev);
                        pollingPoints.Add(point);

                    }
                    catch
                    { }
                }

                BlockTable blkTbl = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord blkTblRec = transaction.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // The polyline is open and unsmoothed and is placed in model space on the row's
                // layer.
                Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, pollingPoints, false) { Layer = layer };
                blkTblRec.AppendEntity(poly);
                transaction.AddNewlyCreatedDBObject(poly, true);

                // This commit belongs to a transaction nested in ProcessBtn_Click's transaction.
                // The polyline is kept only if that outer transaction commits too.
                transaction.Commit();
            }
        }
        private void QuitBtn_Click(object sender, EventArgs e) =>
            this.Close();
        private void AlignmentsLB_SelectedIndexChanged(object sender, EventArgs e)
        {
            Alignment align;
            try
            {
                // The list's Text names the alignment. If the lookup throws, defaultLayer keeps
                // its previous value.
                align = Common.Functions.GetAlignmentByName(AlignmentsLB.Text);
            }
            catch
            {
                MessageBox.Show("Selected Alignment not found");
                return;
            }
            if (!(align is null)) defaultLayer = align.Layer;
        }
    }
}
