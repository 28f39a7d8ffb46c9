/*
 * Computes a stage-storage volume table for a pond surface in Civil 3D and lets the user export
 * it. The constructor binds to the active drawing and fills the surface list. Choosing a surface
 * fills the min and max elevation boxes, and the calculate button turns those two values and the
 * increment into elevation bands. CalculateSSVol lays a flat temporary TIN over the surface's
 * bounding rectangle and pairs it with the pond surface in a volume surface. It then raises the
 * flat TIN one increment at a time and writes each band's fill difference into ResultsGrid, which
 * both the tab-delimited file and the AutoCAD table read from.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using CIV3D = Autodesk.Civil.DatabaseServices;
using Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace VELNODEX.MySoftware.Forms
{
    public class StageStorage : Form
    {
        private Autodesk.AutoCAD.ApplicationServices.Document doc;
        private Database db;
        private Editor editor;
        private CivilDocument cDoc;
        private System.Windows.Forms.Button CreateAutoCADTableBtn;
        private System.Windows.Forms.Button SaveToASCIIBtn;
        private System.Windows.Forms.Button CalculateVolumesBtn;
        private System.Windows.Forms.GroupBox ResultsGB;
        private System.Windows.Forms.DataGridView ResultsGrid;
        private System.Windows.Forms.Label SurfaceLbl;
        private System.Windows.Forms.ComboBox SurfaceCB;
        private System.Windows.Forms.Label IncrementLbl;
        private System.Windows.Forms.TextBox IncrementTB;
        private System.Windows.Forms.TextBox MaxElevTB;
        private System.Windows.Forms.Label MaxLbl;
        private System.Windows.Forms.TextBox MinElevTB;
        private System.Windows.Forms.Label MinLbl;
        private System.Windows.Forms.SaveFileDialog SaveFileDialog;
        private System.Windows.Forms.TextBox SplitElevTB;
        /// <summary>
        /// Surfaces loaded in the constructor; their names fill SurfaceCB in the same order, and
        /// the selection handler searches this list by name.
        /// </summary>
        List<Autodesk.Civil.DatabaseServices.Surface> surfaces = new List<Autodesk.Civil.DatabaseServices.Surface>();
        /// <summary>
        /// Set by SurfaceCB_SelectedIndexChanged; CalculateSSVol declares its own local of the same
        /// name and looks the surface up again by combo text.
        /// </summary>
        Autodesk.Civil.DatabaseServices.Surface surf = null;
        private System.ComponentModel.IContainer components = null;

        public StageStorage()
        {
            doc = (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
            cDoc = CivilApplication.ActiveDocument;
            // Returning here skips InitializeComponent, so the form is left without any of its
            // controls.
            if (doc == null)
            {
                System.Windows.Forms.MessageBox.Show("Error Loading AutoCAD Application Objects!", "Point Tools Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            db = doc.Database;
            editor = doc.Editor;
            InitializeComponent();
            surfaces = Functions.GetSurfaces();
            // Only names go into the combo box; later handlers map the chosen text back to a
            // surface by name.
            SurfaceCB.Items.AddRange(surfaces.Select(a => a.Name).ToArray());
        }

        private void SaveToASCIIBtn_Click(object sender, EventArgs e)
        {
            if (ResultsGrid.Rows.Count == 0) return;

            // Takes the last path segment of the drawing name, e.g. a drawing named Pond.dwg
            // yields Pond-SSVolumes.asc.
            SaveFileDialog.FileName = doc.Name.Split('\\').Last().Replace(".dwg", "-SSVolumes.asc");
            SaveFileDialog.Title = "Save Stage Storage Volume Table";
            SaveFileDialog.InitialDirectory = GlobalVariables.FennetiaQuavirenDirectory;
            SaveFileDialog.DefaultExt = "asc";
            SaveFileDialog.Filter = "Tab Delimited ASCII *.asc|*.asc";
            if (DialogResult.OK == SaveFileDialog.ShowDialog())
            {

                if (!String.IsNullOrWhiteSpace(SaveFileDialog.FileName))
                {
                    StringBuilder sb = new StringBuilder();
                    // Every header is followed by a tab, the last one included, so each line ends
                    // in a trailing tab.
                    foreach (DataGridViewColumn col in ResultsGrid.Columns)
                    {
                        sb.Append(col.HeaderText);
                        sb.Append('\t');
                    }
                    foreach (DataGridViewRow row in ResultsGrid.Rows)
                    {
                        // The newline goes before each row, so the file has no line break after
                        // the last row.
                        sb.AppendLine();
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            // A null cell value appends nothing, leaving an empty field between
                            // the tabs.
                            sb.Append(cell.Value);
                            sb.Append("\t");
                        }
                    }
                    // ASCII encoding replaces any non-ASCII character in headers or values with a
                    // question mark.
                    System.IO.File.WriteAllText(SaveFileDialog.FileName, sb.ToString(), Encoding.ASCII);
                }

            }
        }

        private void SurfaceCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // First surface whose name equals the combo text; with duplicate names the earlier one
            // in the list wins.
            surf = surfaces.Where(a => a.Name == SurfaceCB.Text).FirstOrDefault();
            GeneralSurfaceProperties props = surf.GetGeneralProperties();

            // Invariant three-decimal text, e.g. 98.4567 shows as 98.457, so
            // CalculateVolumesBtn_Click can parse it back with the same culture.
            MinElevTB.Text = props.MinimumElevation.ToString("0.000", CultureInfo.InvariantCulture);
            MaxElevTB.Text = props.MaximumElevation.ToString("0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Clicks on the column header arrive with row index -1 and are skipped; the string cast
        /// holds because the calculation writes every From cell as formatted text.
        /// </summary>
        private void ResultsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // The From elevation of the clicked row is copied into SplitElevTB.
            if (e.RowIndex >= 0)
                SplitElevTB.Text = (string)ResultsGrid.Rows[e.RowIndex].Cells[0].Value;
        }

        private void CalculateVolumesBtn_Click(object sender, EventArgs e)
        {

            // Columns are created only on the first calculation; each gets a quarter of the grid
            // width, e.g. 1349 pixels gives 337 per column.
            if (ResultsGrid.Columns.Count <= 0)
            {
                string[] cols = new string[] { "From", "To", "Volume", "Acc. Volume" };

                foreach (var col in cols)
                {
                    ResultsGrid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = col });
                }

                double width = ResultsGrid.Width;
                ResultsGrid.Columns[0].Width = (int)(width * 0.25);
                ResultsGrid.Columns[1].Width = (int)(width * 0.25);
                ResultsGrid.Columns[2].Width = (int)(width * 0.25);
                ResultsGrid.Columns[3].Width = (int)(width * 0.25);  
            }

            // The elevations are read with invariant formatting, as they are shown. Text that
            // cannot be parsed leaves the elevation at 0.
            double.TryParse(MaxElevTB.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double maxelev);
            double.TryParse(MinElevTB.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double minelev);

            // The surface is passed by its combo text, not through the surf field.
            CalculateSSVol(SurfaceCB.Text, maxelev, minelev);  
        }

        private void CreateAutoCADTableBtn_Click(object sender, EventArgs e)
        {
            // Outer transaction; the layer, the table style from CreateTableStyle and the table
            // all become permanent only when this one commits.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Open the LayerTable for read
                LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                // Create the layer
                string layerName = "C-AREA-TABL";
                // The layer table was opened for read, so it is upgraded before the new layer is
                // added.
                if (!lt.Has(layerName))
                {
                    LayerTableRecord ltr = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();
                    ltr.Name = layerName;
                    lt.UpgradeOpen();
                    lt.Add(ltr);
                    trans.AddNewlyCreatedDBObject(ltr, true);
                }

                // Runs a transaction nested in the one above; if the point prompt is cancelled,
                // the outer transaction is disposed uncommitted and the new layer and style are
                // rolled back with it.
                this.CreateTableStyle("SSVolumes", "Stage Storage Volumes Table");

                // The prompt runs while the transaction is open, so nothing is written until a
                // point is chosen.
                PromptPointResult prresult = editor.GetPoint("Pick Volumes Table Insertion Point ->");
                if (prresult.Status != PromptStatus.OK)
                {
                    System.Windows.Forms.MessageBox.Show("No Selected Point");
                    return;
                }

                var pickedPoint = prresult.Value;

                Autodesk.AutoCAD.DatabaseServices.Table acTable = new Autodesk.AutoCAD.DatabaseServices.Table();

                // Looks up the style that CreateTableStyle has just ensured exists.
                var ts = Functions.GetTableStyle("SSVolumes");
                acTable.TableStyle = ts.ObjectId;

                // Set its position
                acTable.Position = pickedPoint;

                // Set the number of rows and columns - do this
                // before setting the height and width of the table
                acTable.SetSize(ResultsGrid.RowCount+1, ResultsGrid.ColumnCount);

                // Short date pattern of the current culture.
                string invdate = string.Format("{0:d}", DateTime.Now);

                // Four title lines joined with line feeds into the single top-left cell.
                string all_text = string.Join("\n", new string[]
                {
                    "Stage Storage Pond Volumes Table",
                    "Pond Surface: " + SurfaceCB.Text,
                    "Calculation By: " + LoginModel.GetCredentials().UserName,
                    "Dated: " + invdate
                });

                acTable.Cells[0, 0].TextString = all_text;

                // Fixed column width of 10 drawing units, independent of the grid's pixel widths.
                for (int i = 0; i < ResultsGrid.ColumnCount; i++)
                    acTable.Columns[i].Width = 10;

                // Add the grid data below the title row
                for (int i = 0; i < ResultsGrid.RowCount; i++)
                {
                    // Grid row i goes to table row i + 1 because row 0 holds the title; a 4-row
                    // grid fills table rows 1 to 4.
                    acTable.Rows[i + 1].Height = 2.5;
                    for (int j = 0; j < ResultsGrid.ColumnCount; j++)
                        acTable.Cells[i + 1, j].TextString = string.Format("{0}", ResultsGrid.Rows[i].Cells[j].Value);
                }

                // Set the layer Id on the top-level row entity
                acTable.Layer = layerName;
                // Passing false lets the table regenerate with the sizes and text set above.
                acTable.SuppressRegenerateTable(false);

                // Open the Block table for read
                BlockTable blockTable;
                // ObjectId.GetObject opens the block table through the transaction that is
                // currently on top.
                blockTable = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);

                BlockTableRecord blockTableRecord;
                blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite);

                // The table is added to model space before AddNewlyCreatedDBObject, as the
                // database requires for a new entity.
                blockTableRecord.AppendEntity(acTable);

                trans.AddNewlyCreatedDBObject(acTable, true);

                // Save the new object to the database
                trans.Commit();
            }
        }

        /// <summary>
        /// Adds a table style that uses text style L80 in its title, header and data cells,
        /// creating L80 when missing; an existing style of the same name is left unchanged.
        /// </summary>
        private void CreateTableStyle(string styleName, string desc)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //Open the TableStyle dictionary for read
                DBDictionary tsdic;

                tsdic = (DBDictionary)db.TableStyleDictionaryId.GetObject(OpenMode.ForRead);

                // Nothing has been modified yet, so returning without a commit changes nothing in
                // the drawing.
                if (tsdic.Contains(styleName))
                    return;

                // Create a new TableStyle
                TableStyle tsd = new TableStyle();

                TextStyleTable tempTsd = (TextStyleTable)db.TextStyleTableId.GetObject(OpenMode.ForRead);
                string textStyleName = "L80";
                // L80 is created only when missing, using simplex.shx at text size 1.0; an
                // existing L80 keeps its own settings.
                if (!tempTsd.Has(textStyleName))
                {
                    tempTsd.UpgradeOpen();
                    var tr = new TextStyleTableRecord();
                    tr.Name = textStyleName;
                    tr.FileName = "simplex.shx";
                    tr.TextSize = 1.0;
                    tempTsd.Add(tr);
                    trans.AddNewlyCreatedDBObject(tr, true);
                }

                tsd.Name = styleName;
                tsd.Description = desc;
                tsd.FlowDirection = Autodesk.AutoCAD.DatabaseServices.FlowDirection.TopToBottom;
                tsd.VerticalCellMargin = 1.0;
                tsd.HorizontalCellMargin = 1.0;
                tsd.BitFlags = 1;

                // The same text style is used for title, header and data cells.
                tsd.SetTextStyle(tempTsd[textStyleName], "_TITLE");
                tsd.SetTextStyle(tempTsd[textStyleName], "_HEADER");
                tsd.SetTextStyle(tempTsd[textStyleName], "_DATA");

                tsd.SetAlignment(CellAlignment.TopLeft, 2);
                tsd.SetAlignment(CellAlignment.MiddleCenter, 4);
                tsd.SetAlignment(CellAlignment.MiddleCenter, 1);

                // Create the new table style
               tsdic.UpgradeOpen();
               // The style is stored in the table style dictionary under its name before being
               // registered with the transaction.
               var id = tsdic.SetAt(styleName, tsd);
                trans.AddNewlyCreatedDBObject(tsd, true);
 
                // Save the new table style to the database
                trans.Commit();
            }
        }

        /// <summary>
        /// Builds elevation bands from minelev upward and fills ResultsGrid with per-band and
        /// accumulated volumes of the named TIN surface.
        /// </summary>
        private void CalculateSSVol(string pondsurf, double maxelev, double minelev)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The first surface style is applied to both temporary surfaces.
                var style = Functions.GetSurfaceStyles().First();

                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                TinSurface ts = null;
                TinSurface tinsrf = null;
                TinVolumeSurface tinvol = null;

                // Shadows the surf field and looks the surface up again by name.
                var surf = Functions.GetSurfaceByName(pondsurf);
                if (surf == null || surf == null)
                {
                    MessageBox.Show("Invalid surface selection");
                    return;
                }

                // A surface that is not a TIN leaves ts null, and the message ends the calculation.
                try { ts = surf as TinSurface; if (ts == null) { MessageBox.Show("No valid surface selected"); return; } }
                catch { }

                var rows = maxelev - minelev;
                double.TryParse(IncrementTB.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double incr);
                // Band count is the range divided by the increment, truncated; e.g. min 100, max
                // 102, increment 0.5 gives 4 bands, and a range of 2.2 also gives 4, so a
                // remainder shorter than one increment gets no band. A zero increment or zero
                // range gives one band.
                long numlayer = incr == 0 || rows == 0 ? 1 : (long)(rows / incr);

                // Get the extents of the TIN surface
                var ext = ts.Bounds.Value;

                // The four corners of the surface's XY extents, in order around the rectangle, so
                // the polyline closes without crossing itself.
                Point2dCollection pts = new Point2dCollection();
                pts.Add(new Point2d(ext.MinPoint.X, ext.MinPoint.Y));
                pts.Add(new Point2d(ext.MaxPoint.X, ext.MinPoint.Y));
                pts.Add(new Point2d(ext.MaxPoint.X, ext.MaxPoint.Y));
                pts.Add(new Point2d(ext.MinPoint.X, ext.MaxPoint.Y));




                Point2dCollection point2DCollection = pts;
                Polyline polyline = new Polyline();
                polyline.SetDatabaseDefaults();
                int num = 0;
                foreach (Point2d point2D in point2DCollection)
                {
                    polyline.AddVertexAt(num, point2D, 0.0, 0.0, 0.0);
                    ++num;
                }
                // The flat plane starts at the lowest elevation of the range.
                polyline.Elevation = minelev;
                polyline.Closed = true;
                // The polyline must be in the database so its ObjectId can serve as a breakline.
                btr.AppendEntity(polyline);
                tr.AddNewlyCreatedDBObject(polyline, true);

                // Create a TIN Surface And Add Data To It

                string tmpSurfName = "_SSTemp";

                // Erases any leftover surfaces named _SSTemp so only the one created below carries
                // that name.
                var surfaces = Functions.GetSurfaces();
                if (surfaces.Select(a => a.Name).ToArray().Contains(tmpSurfName))
                    foreach (var s in surfaces.Where(a => a.Name == tmpSurfName).ToArray()) s.Erase();

                tinsrf = (TinSurface)TinSurface.Create(db, tmpSurfName).GetObject(OpenMode.ForWrite);
                tinsrf.Layer = "0"; 
                tinsrf.Description = "temp";
                tinsrf.Name = tmpSurfName;
                tinsrf.StyleName = style;
                ObjectIdCollection oic = new ObjectIdCollection();
                oic.Add(polyline.ObjectId);
                // The rectangle is the only breakline, so the temporary TIN is a flat plane at the
                // polyline's elevation over the whole extents.
                tinsrf.BreaklinesDefinition.AddStandardBreaklines(oic, 0, 0, 0, 0);
                tinsrf.Rebuild();

                // Create a TIN Volume Surface

                tinvol = (TinVolumeSurface)TinVolumeSurface.Create("_SSVol", ts.ObjectId, tinsrf.ObjectId).GetObject(OpenMode.ForWrite);
                tinvol.Layer = "0";
                tinvol.Description = "Stage Storage";
                tinvol.StyleName = style;
                tinvol.Rebuild();

                // Boundary for GetBoundedVolumes, taken from the polyline so its points share the
                // current plane elevation.
                Point3dCollection PointCol = new Point3dCollection();
                int j = 0;

                // This is Important - Make the points the exact same Elevation and placed in the correct order for the breakline
                for (j = 0; j < polyline.NumberOfVertices; j++)
                    PointCol.Add(polyline.GetPoint3dAt(j));
                // Repeating the start point closes the boundary.
                PointCol.Add(polyline.StartPoint);

                // Start the volumn calcs
                double total = 0;
                double prevvol = 0;
                double Qty = 0;
                double vol = 0;

                // Each pass measures the volume at the current plane, then raises the plane. With
                // min 100, increment 0.5 and 4 bands, passes measure at 100, 100.5, 101 and 101.5,
                // and the lines after the loop measure at 102.
                for (j = 0; j < numlayer; j++)
                {
                    // Fill is the volume where the flat plane lies above the pond surface inside
                    // the rectangle, i.e. the storage below the plane's elevation.
                    vol = tinvol.GetBoundedVolumes(PointCol).Fill;

                    if (j == 0) // this is load row
                    {
                        // The first band's row gets its volume on the next pass, once the volume
                        // at its upper elevation is known.
                        ResultsGrid.Rows.Add(setDecimalFormat("0.000", polyline.Elevation), setDecimalFormat("0.000", polyline.Elevation + incr), "", ""); // Dont add volume here
                    }
                    else
                    {
                        // Volume between the previous plane and this one; the running total
                        // therefore excludes any volume already below minelev.
                        Qty = vol - prevvol;
                        total += Qty;

                        ResultsGrid.Rows.Add(setDecimalFormat("0.000", polyline.Elevation), setDecimalFormat("0.000", polyline.Elevation + incr), "", ""); // Dont add volume here
                        // The difference belongs to the band just finished, so it goes into the
                        // second-to-last row, not the row just added.
                        ResultsGrid.Rows[ResultsGrid.RowCount - 2].Cells[2].Value = setDecimalFormat("0.00", Qty);
                        ResultsGrid.Rows[ResultsGrid.RowCount - 2].Cells[3].Value = setDecimalFormat("0.00", total);
                    }

                prevvol = vol;

                // Move up one layer
                polyline.Elevation += incr;
                // Rebuilding the temporary TIN picks up the raised polyline, and the volume
                // surface is rebuilt after it so the next Fill uses the new plane.
                tinsrf.Rebuild();
                tinvol.Rebuild();
                }
 

                // Regenerates the TIN Volume Surface
                vol = tinvol.GetBoundedVolumes(PointCol).Fill;
                // One last measurement at the top of the final band, e.g. 102 in the example
                // above.
                Qty = vol - prevvol;
                total += Qty;
                // After the loop j equals the band count, so j - 1 is the last band's row of this
                // run.
                ResultsGrid.Rows[j - 1].Cells[2].Value = setDecimalFormat("0.00", Qty);
                ResultsGrid.Rows[j - 1].Cells[3].Value = setDecimalFormat("0.00", total);
            
                // The temporary volume surface, TIN and polyline are erased inside the same
                // transaction, so the commit leaves only the grid results.
                tinvol.Erase();
                tinsrf.Erase();
                polyline.Erase();
                 
                // Save the tr to the database
                tr.Commit();
            }
 
        }

        /// <summary>
        /// Invariant formatting keeps a dot as decimal separator in the grid, e.g. 100.5 with
        /// "0.000" gives 100.500.
        /// </summary>
        private string setDecimalFormat(string decimalFormat, double value) => value.ToString(decimalFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the document and surface references
            // are not released by this form.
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.CreateAutoCADTableBtn = new System.Windows.Forms.Button();
            this.SaveToASCIIBtn = new System.Windows.Forms.Button();
            this.CalculateVolumesBtn = new System.Windows.Forms.Button();
            this.ResultsGB = new System.Windows.Forms.GroupBox();
            this.ResultsGrid = new System.Windows.Forms.DataGridView();
            this.SurfaceLbl = new System.Windows.Forms.Label();
            this.SurfaceCB = new System.Windows.Forms.ComboBox();
            this.IncrementLbl = new System.Windows.Forms.Label();
            this.IncrementTB = new System.Windows.Forms.TextBox();
            this.MaxElevTB = new System.Windows.Forms.TextBox();
            this.MaxLbl = new System.Windows.Forms.Label();
            this.MinElevTB = new System.Windows.Forms.TextBox();
            this.MinLbl = new System.Windows.Forms.Label();
            this.SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SplitElevTB = new System.Windows.Forms.TextBox();
            this.ResultsGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ResultsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // CreateAutoCADTableBtn
            // 
            this.CreateAutoCADTableBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.CreateAutoCADTableBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CreateAutoCADTableBtn.Location = new System.Drawing.Point(705, 796);
            this.CreateAutoCADTableBtn.Margin = new System.Windows.Forms.Padding(2);
            this.CreateAutoCADTableBtn.Name = "CreateAutoCADTableBtn";
            this.CreateAutoCADTableBtn.Size = new System.Drawing.Size(343, 96);
            this.CreateAutoCADTableBtn.TabIndex = 21;
            this.CreateAutoCADTableBtn.Text = "Create AutoCAD Table";
            this.CreateAutoCADTableBtn.UseVisualStyleBackColor = false;
            this.CreateAutoCADTableBtn.Click += new System.EventHandler(this.CreateAutoCADTableBtn_Click);
            // 
            // SaveToASCIIBtn
            // 
            this.SaveToASCIIBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.SaveToASCIIBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveToASCIIBtn.Location = new System.Drawing.Point(358, 796);
            this.SaveToASCIIBtn.Margin = new System.Windows.Forms.Padding(2);
            this.SaveToASCIIBtn.Name = "SaveToASCIIBtn";
            this.SaveToASCIIBtn.Size = new System.Drawing.Size(343, 96);
            this.SaveToASCIIBtn.TabIndex = 22;
            this.SaveToASCIIBtn.Text = "Save To ASCII";
            this.SaveToASCIIBtn.UseVisualStyleBackColor = false;
            this.SaveToASCIIBtn.Click += new System.EventHandler(this.SaveToASCIIBtn_Click);
            // 
            // CalculateVolumesBtn
            // 
            this.CalculateVolumesBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.CalculateVolumesBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CalculateVolumesBtn.Location = new System.Drawing.Point(11, 796);
            this.CalculateVolumesBtn.Margin = new System.Windows.Forms.Padding(2);
            this.CalculateVolumesBtn.Name = "CalculateVolumesBtn";
            this.CalculateVolumesBtn.Size = new System.Drawing.Size(343, 96);
            this.CalculateVolumesBtn.TabIndex = 23;
            this.CalculateVolumesBtn.Text = "Calculate Volumes";
            this.CalculateVolumesBtn.UseVisualStyleBackColor = false;
            this.CalculateVolumesBtn.Click += new System.EventHandler(this.CalculateVolumesBtn_Click);
            // 
            // ResultsGB
            // 
            this.ResultsGB.Controls.Add(this.ResultsGrid);
            this.ResultsGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ResultsGB.Location = new System.Drawing.Point(12, 200);
            this.ResultsGB.Name = "ResultsGB";
            this.ResultsGB.Size = new System.Drawing.Size(1393, 580);
            this.ResultsGB.TabIndex = 24;
            this.ResultsGB.TabStop = false;
            this.ResultsGB.Text = "Results:";
            // 
            // ResultsGrid
            // 
            this.ResultsGrid.AllowUserToAddRows = false;
            this.ResultsGrid.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ResultsGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.ResultsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ResultsGrid.EnableHeadersVisualStyles = false;
            this.ResultsGrid.Location = new System.Drawing.Point(21, 51);
            this.ResultsGrid.Margin = new System.Windows.Forms.Padding(7);
            this.ResultsGrid.Name = "ResultsGrid";
            this.ResultsGrid.RowHeadersVisible = false;
            this.ResultsGrid.RowHeadersWidth = 92;
            this.ResultsGrid.Size = new System.Drawing.Size(1349, 507);
            this.ResultsGrid.TabIndex = 12;
            this.ResultsGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ResultsGrid_CellContentClick);
            // 
            // SurfaceLbl
            // 
            this.SurfaceLbl.AutoSize = true;
            this.SurfaceLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SurfaceLbl.Location = new System.Drawing.Point(50, 48);
            this.SurfaceLbl.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SurfaceLbl.Name = "SurfaceLbl";
            this.SurfaceLbl.Size = new System.Drawing.Size(116, 31);
            this.SurfaceLbl.TabIndex = 26;
            this.SurfaceLbl.Text = "Surface:";
            // 
            // SurfaceCB
            // 
            this.SurfaceCB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SurfaceCB.FormattingEnabled = true;
            this.SurfaceCB.Location = new System.Drawing.Point(203, 45);
            this.SurfaceCB.Margin = new System.Windows.Forms.Padding(2);
            this.SurfaceCB.Name = "SurfaceCB";
            this.SurfaceCB.Size = new System.Drawing.Size(530, 39);
            this.SurfaceCB.TabIndex = 25;
            this.SurfaceCB.SelectedIndexChanged += new System.EventHandler(this.SurfaceCB_SelectedIndexChanged);
            // 
            // IncrementLbl
            // 
            this.IncrementLbl.AutoSize = true;
            this.IncrementLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IncrementLbl.Location = new System.Drawing.Point(50, 109);
            this.IncrementLbl.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.IncrementLbl.Name = "IncrementLbl";
            this.IncrementLbl.Size = new System.Drawing.Size(143, 31);
            this.IncrementLbl.TabIndex = 28;
            this.IncrementLbl.Text = "Increment:";
            // 
            // IncrementTB
            // 
            this.IncrementTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IncrementTB.Location = new System.Drawing.Point(203, 106);
            this.IncrementTB.Margin = new System.Windows.Forms.Padding(2);
            this.IncrementTB.Name = "IncrementTB";
            this.IncrementTB.Size = new System.Drawing.Size(172, 38);
            this.IncrementTB.TabIndex = 29;
            this.IncrementTB.Text = "0.30";
            // 
            // MaxElevTB
            // 
            this.MaxElevTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaxElevTB.Location = new System.Drawing.Point(878, 45);
            this.MaxElevTB.Margin = new System.Windows.Forms.Padding(2);
            this.MaxElevTB.Name = "MaxElevTB";
            this.MaxElevTB.Size = new System.Drawing.Size(170, 38);
            this.MaxElevTB.TabIndex = 31;
            this.MaxElevTB.Text = "0";
            // 
            // MaxLbl
            // 
            this.MaxLbl.AutoSize = true;
            this.MaxLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaxLbl.Location = new System.Drawing.Point(802, 48);
            this.MaxLbl.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.MaxLbl.Name = "MaxLbl";
            this.MaxLbl.Size = new System.Drawing.Size(72, 31);
            this.MaxLbl.TabIndex = 30;
            this.MaxLbl.Text = "Max:";
            // 
            // MinElevTB
            // 
            this.MinElevTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinElevTB.Location = new System.Drawing.Point(878, 102);
            this.MinElevTB.Margin = new System.Windows.Forms.Padding(2);
            this.MinElevTB.Name = "MinElevTB";
            this.MinElevTB.Size = new System.Drawing.Size(170, 38);
            this.MinElevTB.TabIndex = 33;
            this.MinElevTB.Text = "0";
            // 
            // MinLbl
            // 
            this.MinLbl.AutoSize = true;
            this.MinLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinLbl.Location = new System.Drawing.Point(809, 106);
            this.MinLbl.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.MinLbl.Name = "MinLbl";
            this.MinLbl.Size = new System.Drawing.Size(65, 31);
            this.MinLbl.TabIndex = 32;
            this.MinLbl.Text = "Min:";
            // 
            // SplitElevTB
            // 
            this.SplitElevTB.BackColor = System.Drawing.SystemColors.Menu;
            this.SplitElevTB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SplitElevTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SplitElevTB.Location = new System.Drawing.Point(507, 109);
            this.SplitElevTB.Margin = new System.Windows.Forms.Padding(2);
            this.SplitElevTB.Name = "SplitElevTB";
            this.SplitElevTB.Size = new System.Drawing.Size(170, 38);
            this.SplitElevTB.TabIndex = 34;
            this.SplitElevTB.Text = "0";
            // 
            // StageStorage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1422, 906);
            this.Controls.Add(this.SplitElevTB);
            this.Controls.Add(this.MinElevTB);
            this.Controls.Add(this.MinLbl);
            this.Controls.Add(this.MaxElevTB);
            this.Controls.Add(this.MaxLbl);
            this.Controls.Add(this.IncrementTB);
            this.Controls.Add(this.IncrementLbl);
            this.Controls.Add(this.SurfaceLbl);
            this.Controls.Add(this.SurfaceCB);
            this.Controls.Add(this.ResultsGB);
            this.Controls.Add(this.CalculateVolumesBtn);
            this.Controls.Add(this.SaveToASCIIBtn);
            this.Controls.Add(this.CreateAutoCADTableBtn);
            this.Name = "StageStorage";
            this.Text = "Stage Storage Volumes";
            this.ResultsGB.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ResultsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
