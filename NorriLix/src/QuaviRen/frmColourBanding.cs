/*
 * Edits named colour-banding standards, each kept as a worksheet in a per-user Excel workbook, and
 * applies them as elevation analysis bands to a picked Civil 3D TIN surface. On load the workbook
 * is copied from a Support folder beside the assembly if it is missing, and its sheet names fill
 * the standards list. Choosing a standard sets the mode, band count and grid colours from that
 * sheet. The grid is bound to a three-column DataTable that refreshDGV rebuilds, and Save writes
 * that table back to a sheet. Apply turns coloured rows into (key, colour) pairs and builds
 * elevation ranges, either by splitting the surface range evenly or as fixed-width bands centred
 * on its midpoint, with the bandpercent field choosing the mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using OfficeOpenXml;
using Color = Autodesk.AutoCAD.Colors.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
namespace QuaviRen
{
    public class frmColourBanding : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ComboBox cmbSteps;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnApplyBanding;
        private System.Windows.Forms.ComboBox cmbBandStand;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnCreateNew;
        private System.Windows.Forms.Button btnSave;
        /// <summary>
        /// Bound by refreshDGV to columns Index (read-only label), Colour (hidden ARGB integer as
        /// text) and visColour (shown only through its back colour); row order is band order.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvColourBanding;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtWidth;
        private System.Windows.Forms.RadioButton rbWidth;
        private System.Windows.Forms.RadioButton rbPercent;
        private System.Windows.Forms.Button btnRefresh;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// False for Range Interval (fixed-width bands labelled as offsets), true for Number of
        /// Ranges (bands numbered 1..n that split the range evenly); only rbWidth_CheckedChanged
        /// sets it.
        /// </summary>
        bool bandpercent = false;
        public frmColourBanding()
        {
            InitializeComponent();
        }

        private void frmColourBanding_Load(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            // Index i holds the value i+1, which other methods rely on: index 1 means two bands,
            // index rows-2 means rows-1 bands. Thirty matches the A1:C31 area Save clears, a
            // header plus 30 rows.
            for(int i = 1; i<=30; i++)
            {
                cmbSteps.Items.Add(i);
            }

            // Every method rebuilds this path and opens the workbook afresh, so no package stays
            // open between events.
            string templatepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\DirtDemon\\ElevationBanding.xlsx";

            if (!File.Exists(templatepath))
            {
                // CodeBase is a file URI, and Uri.LocalPath turns it into a plain path. The target
                // folder is created first because File.Copy does not create directories.
                string sourcepath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(frmColourBanding).Assembly.CodeBase).LocalPath), "Support", "ElevationBanding.xlsx");
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Quaviren", "DirtDemon"));
                File.Copy(sourcepath, templatepath);
            }

            refreshSheets();
            // refreshSheets cleared the selection; choosing index 0 fires
            // cmbBandStand_SelectedIndexChanged, which loads the first sheet into the grid.
            cmbBandStand.SelectedIndex = 0;
        }

        public void refreshSheets()
        {
            // Clearing the items also drops the selection, so callers pick an item again before
            // anything reads SelectedItem.
            cmbBandStand.Items.Clear();
            string templatepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\DirtDemon\\ElevationBanding.xlsx";

            using (ExcelPackage pck = new ExcelPackage(new FileInfo(templatepath)))
            {
                foreach (ExcelWorksheet ws in pck.Workbook.Worksheets)
                {
                    cmbBandStand.Items.Add(ws.Name);
                }
            }
        }

        private void cmbBandStand_SelectedIndexChanged(object sender, EventArgs e)
        {
            string recall = cmbBandStand.SelectedItem.ToString();
            string templatepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\DirtDemon\\ElevationBanding.xlsx";

            using (ExcelPackage pck = new ExcelPackage(new FileInfo(templatepath)))
            {
                ExcelWorksheet worksheet = pck.Workbook.Worksheets[recall];
                // Dimension is null for a sheet with no cells; index 1 selects two bands and so
                // builds a blank grid through cmbSteps_SelectedIndexChanged.
                if (worksheet.Dimension == null)
                {
                    System.Windows.Forms.MessageBox.Show("Band collection is empty.");
                    cmbSteps.SelectedIndex = 1;
                    return;
                }
                
                // The mode is read from the first band label: percent mode saves labels 1, 2, 3…,
                // which parse, while width mode saves text such as "-1.5 -> -0.5", which does not.
                // A change of radio state runs rbWidth_CheckedChanged, which sets bandpercent and
                // rebuilds the grid.
                if (int.TryParse(worksheet.Cells[2, 1].Text, out int parsedRow))
                {
                    rbPercent.Checked = true;
                }
                else
                {
                    rbWidth.Checked = true;
                }

                DataTable tbl = new DataTable();

                int rows = worksheet.Dimension.End.Row;
                int cols = worksheet.Dimension.End.Column;
                // Set after the mode so refreshDGV builds the right kind of grid with one row per
                // band: a header plus 5 bands gives rows 6, and index 4 holds 5. The grid needs at
                // least that many rows before the copy below.
                cmbSteps.SelectedIndex = rows-2;


                // Header cells become column names of a staging table that is never bound to the
                // grid.
                foreach (var firstRowCell in worksheet.Cells[1, 1, 1, worksheet.Dimension.End.Column])
                    tbl.Columns.Add(firstRowCell.Text);

                for (var rowNumber = 2; rowNumber <= rows; rowNumber++)
                {
                    var row = tbl.NewRow();
                    foreach (var cell in worksheet.Cells[rowNumber, 1, rowNumber, cols])
                    {
                        // Sheet columns are 1-based and row columns 0-based, hence the minus one.
                        row[cell.Start.Column - 1] = cell.Text;
                    }
                    tbl.Rows.Add(row);
                }

                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    // Only the label and the ARGB text are copied; the stored label replaces the
                    // one refreshDGV computed.
                    dgvColourBanding.Rows[i].Cells[0].Value = tbl.Rows[i][0].ToString();
                    dgvColourBanding.Rows[i].Cells[1].Value = tbl.Rows[i][1].ToString();

                    if (int.TryParse((tbl.Rows[i][1].ToString()), out int arct))
                    {
                        // Blank or non-numeric colour text leaves the swatch uncoloured.
                        dgvColourBanding.Rows[i].Cells[2].Style.BackColor = System.Drawing.Color.FromArgb(arct);
                    }

                    
                }
                // These settings also hold when the step count did not change, because then no
                // SelectedIndexChanged fires and refreshDGV does not run.
                dgvColourBanding.Columns[0].ReadOnly = true;
                dgvColourBanding.Columns[1].Visible = false;

                dgvColourBanding.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                dgvColourBanding.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }

            //lock sorting
            foreach (DataGridViewColumn dgvc in dgvColourBanding.Columns)
            {
                // With sorting blocked, the visible order stays the band order that Save and Apply
                // read by position.
                dgvc.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

        }

        private void cmbSteps_SelectedIndexChanged(object sender, EventArgs e)
        {
            refreshDGV();
        }

        private void dgvColourBanding_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Only the swatch column opens the picker. The hidden column 1 is what Save and Apply
            // read, so both cells are written together.
            if (e.ColumnIndex == 2)
            {
                ColourPicker cp = new ColourPicker();
                System.Windows.Forms.DialogResult dr = cp.ShowDialog();
                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    dgvColourBanding[e.ColumnIndex, e.RowIndex].Style.BackColor = cp.pick;
                    dgvColourBanding[1, e.RowIndex].Value = cp.pick.ToArgb().ToString();
                }
                // Deselecting keeps the selection highlight from covering the new back colour.
                dgvColourBanding.NotifyCurrentCellDirty(true);
                dgvColourBanding[e.ColumnIndex, e.RowIndex].Selected = false;             

            }

        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (dgvColourBanding.RowCount > 0)
            {
                string templatepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\DirtDemon\\ElevationBanding.xlsx";

                using (ExcelPackage pck = new ExcelPackage(new FileInfo(templatepath)))
                {
                    // A selected standard is overwritten in place; with nothing selected, as after
                    // refreshSheets, the user names a sheet instead.
                    if (cmbBandStand.SelectedItem != null && !string.IsNullOrWhiteSpace(cmbBandStand.SelectedItem.ToString()))
                    {
                        ExcelWorksheet worksheetSave = pck.Workbook.Worksheets[cmbBandStand.SelectedItem.ToString()];

                        if (worksheetSave.Dimension != null)
                        {
                            // Clears the header plus the 30-band maximum, so a shorter table
                            // leaves no old rows behind.
                            worksheetSave.Cells["A1:C31"].Clear(); //hard limit of 30 bands.
                        }

                        // The bound table holds label, ARGB text and a blank swatch column; back
                        // colours are not stored and are rebuilt from the ARGB text on load.
                        DataTable dt = dgvColourBanding.DataSource as DataTable;

                        // With true, the column names go into row 1 and the bands start at row 2,
                        // the layout that cmbBandStand_SelectedIndexChanged reads.
                        worksheetSave.Cells.LoadFromDataTable(dt, true);
                        pck.Save();

                    }
                    else
                    {
                        frmName FormInput = new frmName();
                        System.Windows.Forms.DialogResult dr = Application.ShowModalDialog(FormInput);

                        if (dr == System.Windows.Forms.DialogResult.OK)
                        {
                            // An existing sheet with that name is reused and overwritten;
                            // otherwise a new one is added.
                            ExcelWorksheet worksheetName = pck.Workbook.Worksheets[FormInput.WorkbookName] ?? pck.Workbook.Worksheets.Add(FormInput.WorkbookName);

                            if (worksheetName.Dimension != null)
                            {
                                worksheetName.Cells["A1:C31"].Clear();
                            }

                            DataTable dt = dgvColourBanding.DataSource as DataTable;

                            worksheetName.Cells.LoadFromDataTable(dt, true);
                            // After loading the table, the current mode flag is written as text in
                            // the header row, one column past the table, so no band is overwritten.
                            worksheetName.Cells[1, worksheetName.Dimension.End.Column + 1].Value = bandpercent.ToString();
                            pck.Save();

                            // Reloads the list so the new sheet appears; nothing is selected
                            // afterwards.
                            refreshSheets();
                        }
                    }

                    System.Windows.Forms.MessageBox.Show("Banding standard successfully saved");
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Cannot save empty Banding Table.");
            }

        }

        public void refreshDGV()
        {
            // Setting the index re-enters this method through cmbSteps_SelectedIndexChanged with
            // three bands; this call then builds the grid again from the same text.
            if(string.IsNullOrWhiteSpace(cmbSteps.Text)) cmbSteps.SelectedIndex = 2;

            if (int.TryParse(cmbSteps.Text, out int steps))
            {
                if (!bandpercent)
                {
                    // A blank width defaults to 1. The KeyPress filter allows only digits and one
                    // point, so the width is never negative.
                    if(string.IsNullOrWhiteSpace(txtWidth.Text)) txtWidth.Text = "1";

                    if (double.TryParse(txtWidth.Text, out double width))
                    {
                        // Labels are offsets from the surface midpoint, centred on zero. With 4
                        // steps of width 2, startPoint is -4 and the labels read -4 -> -2, -2 ->
                        // 0, 0 -> 2 and 2 -> 4.
                        double startPoint = (-(steps * width / 2));
                        List<string> ranges = new List<string>();

                        for (int i = 0; i < steps; i++)
                        {
                            string temp = (startPoint + (i * width)).ToString() + " -> " + (startPoint + ((i + 1) * width)).ToString();
                            ranges.Add(temp);
                        }

                        // Other methods address these columns by index 0, 1 and 2, so their order
                        // is fixed.
                        DataTable tbl = new DataTable();
                        DataColumn col = new DataColumn("Index");
                        col.DataType = typeof(string);
                        tbl.Columns.Add(col);

                        DataColumn col2 = new DataColumn("Colour");
                        tbl.Columns.Add(col2);

                        DataColumn col3 = new DataColumn("visColour");
                        tbl.Columns.Add(col3);

                        for (int j = 0; j < steps; j++)
                        {
                            DataRow row = tbl.NewRow();
                            row[0] = ranges[j];                            
                            // Colours start blank, so Apply skips every row until a colour is
                            // picked.
                            row[1] = "";
                            row[2] = "";
                            tbl.Rows.Add(row);
                        }

                        // Binding a new table discards the old colours and regenerates the
                        // columns, so the column settings are applied again.
                        dgvColourBanding.DataSource = tbl;
                        dgvColourBanding.Columns[0].ReadOnly = true;
                        dgvColourBanding.Columns[1].Visible = false;

                        dgvColourBanding.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                        dgvColourBanding.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Please only use number values for band width.");
                    }
                }
                else if (bandpercent)
                {
                    DataTable tbl = new DataTable();
                    DataColumn col = new DataColumn("Index");
                    col.DataType = typeof(string);
                    tbl.Columns.Add(col);

                    DataColumn col2 = new DataColumn("Colour");
                    tbl.Columns.Add(col2);

                    DataColumn col3 = new DataColumn("visColour");
                    tbl.Columns.Add(col3);

                    for (int i = 0; i < steps; i++)
                    {
                        DataRow row = tbl.NewRow();
                        // These 1-based numbers mark a saved sheet as percent mode on load and are
                        // the keys Apply parses.
                        row[0] = i + 1;
                        row[1] = "";
                        row[2] = "";
                        tbl.Rows.Add(row);
                    }

                    dgvColourBanding.DataSource = tbl;
                    dgvColourBanding.Columns[0].ReadOnly = true;
                    dgvColourBanding.Columns[1].Visible = false;

                    dgvColourBanding.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    dgvColourBanding.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Please only use number values for number of bands.");
            }
        }

        private void btnApplyBanding_Click(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            double dInterval = 1;
            double.TryParse(txtWidth.Text, out dInterval);

            List<Tuple<int, Color>> colourList = new List<Tuple<int, Color>>();
            // Keeps only rows whose label and ARGB text both parse; CreateElevationRegions then
            // uses just the colour and the list order.
            if (bandpercent)
            {
                foreach (DataGridViewRow row in dgvColourBanding.Rows)
                {
                    if (int.TryParse(row.Cells[0].Value.ToString(), out int rangetemp))
                    {
                        if (int.TryParse(row.Cells[1].Value.ToString(), out int argb))
                        {
                            // FromColor converts the System.Drawing colour rebuilt from ARGB into
                            // an AutoCAD colour.
                            colourList.Add(new Tuple<int, Color>(rangetemp, Color.FromColor(System.Drawing.Color.FromArgb(argb))));
                        }
                    }
                }
            }
            else
            {
                // Keys each colour by its 0-based row position, counting uncoloured rows too, so
                // missing colours leave gaps in the bands.
                int count = 0;
                foreach (DataGridViewRow row in dgvColourBanding.Rows)
                {
                    if (int.TryParse(row.Cells[1].Value.ToString(), out int argb))
                    {
                        colourList.Add(new Tuple<int, Color>(count, Color.FromColor(System.Drawing.Color.FromArgb(argb))));
                    }
                    count++;
                }
            }

            WindowState = System.Windows.Forms.FormWindowState.Minimized;
            ObjectId surfaceId = promptForEntity("Select the surface to change elevation banding colors.", typeof(TinSurface));
            WindowState = System.Windows.Forms.FormWindowState.Normal;
            // A cancelled pick returns ObjectId.Null and leaves the drawing unchanged.
            if (surfaceId == ObjectId.Null) return;

        // The document is locked because the write is made from a form, outside a command.
        using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Entity entity = tr.GetObject(surfaceId, OpenMode.ForWrite) as Entity;
                    TinSurface tSurface = entity as TinSurface;
                    TinVolumeSurface tSurfaceVol = entity as TinVolumeSurface;
                    // The volume cast is tested first. Both branches pass both casts, and the
                    // region builders read properties from the volume surface when it is non-null.
                    if (tSurfaceVol != null)
                    {
                        SurfaceAnalysisElevationData[] elevationData;
                        if (bandpercent)
                        {
                            elevationData = CreateElevationRegions(tSurface, tSurfaceVol, colourList);
                        }
                        else
                        {
                            elevationData = CreateElevationRegionsWidth(tSurface, tSurfaceVol, colourList, dInterval);
                        }

                        // A null array means no surface properties were read; otherwise the new
                        // bands replace the surface's elevation data.
                        if (elevationData != null) tSurfaceVol.Analysis.SetElevationData(elevationData);

                        ed.Regen();
                    }
                    else if (tSurface != null)
                    {
                        SurfaceAnalysisElevationData[] elevationData;
                        if (bandpercent)
                        {
                            elevationData = CreateElevationRegions(tSurface, tSurfaceVol, colourList);
                        }
                        else
                        {
                            elevationData = CreateElevationRegionsWidth(tSurface, tSurfaceVol, colourList, dInterval);
                        }
                        if (elevationData != null) tSurface.Analysis.SetElevationData(elevationData);
                        ed.Regen();
                    }

                    // Without Commit the transaction rolls back on dispose and the change is lost.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Splits the elevation range evenly into one band per colour in list order, ignoring
        /// Item1. With minimum 100, maximum 120 and 4 colours, the increment is 5 and the bands are
        /// 100-105, 105-110, 110-115 and 115-120; an empty list gives an empty array.
        /// </summary>
        public SurfaceAnalysisElevationData[] CreateElevationRegions(TinSurface surface, TinVolumeSurface tvs, List<Tuple<int, Color>> colourList)
        {
            GeneralSurfaceProperties surfaceProps = null;
            SurfaceAnalysisElevationData[] elevationData = null;
            if (surface != null)
            {
                surfaceProps = surface.GetGeneralProperties();
            }

            // Runs after the TIN check, so a volume surface's properties win when both are given.
            if (tvs != null)
            {
                surfaceProps = tvs.GetGeneralProperties();
            }

            if (surfaceProps != null)
            {
                double minElev = surfaceProps.MinimumElevation;
                double maxElev = surfaceProps.MaximumElevation;
                double increment = (maxElev - minElev) / (colourList.Count);

                elevationData = new SurfaceAnalysisElevationData[colourList.Count];
                for (int i = 0; i < colourList.Count; i++)
                {
                    Color pColor = colourList[i].Item2;
                    elevationData[i] = 
                        new SurfaceAnalysisElevationData(
                            minElev + (increment * (i)), 
                            minElev + (increment * (i + 1)), 
                            pColor);
                }
            }
            return elevationData;
        }
        /// <summary>
        /// Min and max are used only for the midpoint, so the bands span RowCount × interval
        /// whatever the real range is. The centring reads dgvColourBanding.RowCount, the grid that
        /// Apply read from.
        /// </summary>
        public SurfaceAnalysisElevationData[] CreateElevationRegionsWidth(TinSurface surface, TinVolumeSurface tvs, List<Tuple<int, Color>> colourList, double interval)
        {
            GeneralSurfaceProperties surfaceProps = null;
            SurfaceAnalysisElevationData[] elevationData = null;
            if (surface != null)
            {
                surfaceProps = surface.GetGeneralProperties();
            }

            if (tvs != null)
            {
                surfaceProps = tvs.GetGeneralProperties();
            }

            if (surfaceProps != null)
            {
                double minElev = surfaceProps.MinimumElevation;
                double maxElev = surfaceProps.MaximumElevation;
                elevationData = new SurfaceAnalysisElevationData[colourList.Count];

                double midrange = (minElev + maxElev) / 2;
                double length = Convert.ToDouble(colourList.Count);
                // Each band is placed by its grid row index, centred on the midpoint in the same
                // way as the grid labels, so rows without a colour leave a gap.
                double tempcount = length / 2;

                for (int i = 0; i < length; i++)
                {
                    // With midrange 110, 4 rows and interval 2, row 0 runs 110-(2-0)*2 = 106 to
                    // 108 and row 3 runs 112 to 114, matching the labels -4 -> -2 and 2 -> 4.
                    double start = midrange - ((dgvColourBanding.RowCount / 2.0 - colourList[i].Item1) * interval);
                    double end = start + interval;
                    Color pColor = colourList[i].Item2;
                    elevationData[i] = new SurfaceAnalysisElevationData(start, end, pColor);
                    tempcount = tempcount - 1;
                }

            }
            return elevationData;
        }

        #region "Prompting Functions"
        /// <summary>
        /// Accepts the given type or any type derived from it (exactMatch false). Any status other
        /// than OK returns ObjectId.Null.
        /// </summary>
        public ObjectId promptForEntity(string message, Type type)
        {
            // Get the current document and database
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            WindowState = System.Windows.Forms.FormWindowState.Minimized;

            PromptEntityOptions peo = new PromptEntityOptions(message);
            // AutoCAD requires the reject message to be set before AddAllowedClass.
            peo.SetRejectMessage("Please pick object of appropriate type.");
            peo.AddAllowedClass(type, false);
            peo.AllowNone = false;

            PromptEntityResult per = ed.GetEntity(peo);
            WindowState = System.Windows.Forms.FormWindowState.Normal;
            if (per.Status != PromptStatus.OK) return ObjectId.Null;

            return per.ObjectId;
        }

        #endregion

        /// <summary>
        /// Only the list is reloaded here, and it comes back with no selection.
        /// </summary>
        private void btnCreateNew_Click(object sender, EventArgs e)
        {
            frmName NewName = new frmName();
            System.Windows.Forms.DialogResult dr = Application.ShowModalDialog(NewName);
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                refreshSheets();
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (cmbBandStand.SelectedItem == null) return;
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Delete standard?", "Confirm", System.Windows.Forms.MessageBoxButtons.YesNo);

            if (dr == System.Windows.Forms.DialogResult.Yes)
            {
                string templatepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\DirtDemon\\ElevationBanding.xlsx";

                using (ExcelPackage pck = new ExcelPackage(new FileInfo(templatepath)))
                {
                    // Refuses to delete the last sheet, so index 0 always has a standard to load.
                    if (pck.Workbook.Worksheets.Count > 1)
                    {
                        pck.Workbook.Worksheets.Delete(pck.Workbook.Worksheets[cmbBandStand.SelectedItem.ToString()]);
                        pck.Save();
                        refreshSheets();
                        cmbBandStand.SelectedIndex = 0;
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("Cannot have fewer than one standard, please ensure at least one standard will exist after deletion.");
                }
            }
        }

        private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Lets through control keys such as Backspace, digits and the point, and drops
            // anything else, including a minus sign.
            if (!char.IsControl(e.KeyChar)
                && !char.IsDigit(e.KeyChar)
                && (e.KeyChar != '.'))
            {
                e.Handled = true;
            }

            // only allow one decimal point
            if (e.KeyChar == '.'
                && (sender as System.Windows.Forms.TextBox).Text.IndexOf('.') > -1)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only rbWidth has this handler. The two radios share a container, so checking rbPercent
        /// unchecks rbWidth and runs the else branch. Either way the grid is rebuilt and unsaved
        /// colours are lost.
        /// </summary>
        private void rbWidth_CheckedChanged(object sender, EventArgs e)
        {
            if(rbWidth.Checked)
            {
                bandpercent = false;
                txtWidth.Enabled = true;
                label3.Enabled = true;
                refreshDGV();
                
            }
            else
            {
                bandpercent = true;
                txtWidth.Enabled = false;
                label3.Enabled = false;
                refreshDGV();
              
            }            
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Rebuilds from the current step count, width and mode, clearing every colour.
            refreshDGV();
        }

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
        /// rbWidth starts checked, matching bandpercent's default of false. Users cannot add or
        /// delete grid rows, so the row count stays what refreshDGV set.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbSteps = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnApplyBanding = new System.Windows.Forms.Button();
            this.cmbBandStand = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCreateNew = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.dgvColourBanding = new System.Windows.Forms.DataGridView();
            this.btnDelete = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtWidth = new System.Windows.Forms.TextBox();
            this.rbWidth = new System.Windows.Forms.RadioButton();
            this.rbPercent = new System.Windows.Forms.RadioButton();
            this.btnRefresh = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvColourBanding)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbSteps
            // 
            this.cmbSteps.FormattingEnabled = true;
            this.cmbSteps.Location = new System.Drawing.Point(101, 66);
            this.cmbSteps.Name = "cmbSteps";
            this.cmbSteps.Size = new System.Drawing.Size(141, 21);
            this.cmbSteps.TabIndex = 0;
            this.cmbSteps.SelectedIndexChanged += new System.EventHandler(this.cmbSteps_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 69);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Number of Steps:";
            // 
            // btnApplyBanding
            // 
            this.btnApplyBanding.Location = new System.Drawing.Point(12, 529);
            this.btnApplyBanding.Name = "btnApplyBanding";
            this.btnApplyBanding.Size = new System.Drawing.Size(230, 31);
            this.btnApplyBanding.TabIndex = 3;
            this.btnApplyBanding.Text = "Apply Elevation Banding";
            this.btnApplyBanding.UseVisualStyleBackColor = true;
            this.btnApplyBanding.Click += new System.EventHandler(this.btnApplyBanding_Click);
            // 
            // cmbBandStand
            // 
            this.cmbBandStand.FormattingEnabled = true;
            this.cmbBandStand.Location = new System.Drawing.Point(101, 6);
            this.cmbBandStand.Name = "cmbBandStand";
            this.cmbBandStand.Size = new System.Drawing.Size(141, 21);
            this.cmbBandStand.TabIndex = 5;
            this.cmbBandStand.SelectedIndexChanged += new System.EventHandler(this.cmbBandStand_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Banding:";
            // 
            // btnCreateNew
            // 
            this.btnCreateNew.Location = new System.Drawing.Point(12, 119);
            this.btnCreateNew.Name = "btnCreateNew";
            this.btnCreateNew.Size = new System.Drawing.Size(110, 23);
            this.btnCreateNew.TabIndex = 8;
            this.btnCreateNew.Text = "Create New";
            this.btnCreateNew.UseVisualStyleBackColor = true;
            this.btnCreateNew.Click += new System.EventHandler(this.btnCreateNew_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(132, 497);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(110, 23);
            this.btnSave.TabIndex = 9;
            this.btnSave.Text = "Save ";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // dgvColourBanding
            // 
            this.dgvColourBanding.AllowUserToAddRows = false;
            this.dgvColourBanding.AllowUserToDeleteRows = false;
            this.dgvColourBanding.AllowUserToResizeColumns = false;
            this.dgvColourBanding.AllowUserToResizeRows = false;
            this.dgvColourBanding.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvColourBanding.Location = new System.Drawing.Point(12, 148);
            this.dgvColourBanding.MultiSelect = false;
            this.dgvColourBanding.Name = "dgvColourBanding";
            this.dgvColourBanding.Size = new System.Drawing.Size(230, 343);
            this.dgvColourBanding.TabIndex = 4;
            this.dgvColourBanding.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColourBanding_CellDoubleClick);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(12, 497);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(110, 23);
            this.btnDelete.TabIndex = 10;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 99);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Band Width:";
            // 
            // txtWidth
            // 
            this.txtWidth.Location = new System.Drawing.Point(101, 96);
            this.txtWidth.Name = "txtWidth";
            this.txtWidth.Size = new System.Drawing.Size(141, 20);
            this.txtWidth.TabIndex = 12;
            this.txtWidth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // rbWidth
            // 
            this.rbWidth.AutoSize = true;
            this.rbWidth.Checked = true;
            this.rbWidth.Location = new System.Drawing.Point(12, 39);
            this.rbWidth.Name = "rbWidth";
            this.rbWidth.Size = new System.Drawing.Size(95, 17);
            this.rbWidth.TabIndex = 13;
            this.rbWidth.TabStop = true;
            this.rbWidth.Text = "Range Interval";
            this.rbWidth.UseVisualStyleBackColor = true;
            this.rbWidth.CheckedChanged += new System.EventHandler(this.rbWidth_CheckedChanged);
            // 
            // rbPercent
            // 
            this.rbPercent.AutoSize = true;
            this.rbPercent.Location = new System.Drawing.Point(124, 39);
            this.rbPercent.Name = "rbPercent";
            this.rbPercent.Size = new System.Drawing.Size(114, 17);
            this.rbPercent.TabIndex = 14;
            this.rbPercent.Text = "Number of Ranges";
            this.rbPercent.UseVisualStyleBackColor = true;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(132, 119);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(110, 23);
            this.btnRefresh.TabIndex = 15;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // frmColourBanding
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(252, 572);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.rbPercent);
            this.Controls.Add(this.rbWidth);
            this.Controls.Add(this.txtWidth);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCreateNew);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbBandStand);
            this.Controls.Add(this.dgvColourBanding);
            this.Controls.Add(this.btnApplyBanding);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbSteps);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmColourBanding";
            this.ShowIcon = false;
            this.Text = "frmColourBanding";
            this.Load += new System.EventHandler(this.frmColourBanding_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvColourBanding)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
