/*
 * Samples three Civil 3D TIN surfaces (original ground, proposed ground and regional flood) on a
 * grid inside a picked rectangle. It then splits the depth change below flood level into elevation
 * intervals and sums cut and fill for each interval. The sampling click fills dgSampleSurface,
 * which analysis, the point file and saving read and which loading replaces. Analysis fills
 * dgVolumeAnalysis, which the spreadsheet export and the drawing table read. So sampling or
 * loading must come before analysis, and analysis before export or insertion. txtMaxRFelev, set
 * after sampling or loading, bounds the interval search, and txtRFInc gives the interval size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using System.IO;
using static WelveTra.qNGeom;
using Autodesk.AutoCAD.Colors;
using Q_AutoCADEditor2013;


namespace QuaviRen.forms
{
    /// <summary>
    /// Single form for the whole workflow; the designer section at the end builds the three tabs
    /// (samples, volume table, options) and wires the event handlers defined above.
    /// </summary>
    public class frmRFVolumes : Form
    {
        /// <summary>
        /// Text of txtMaxRFelev as it stood at the last key press, put back when an edit leaves
        /// text that does not parse as a number.
        /// </summary>
        public string glTxtBoxCheck;
        /// <summary>
        /// Decimal places for each sample-grid column name, filled on Load and read by
        /// dgSampleSurface_CellFormatting; the hidden Z column has no entry, so its values are
        /// shown as stored.
        /// </summary>
        public Dictionary<string, int> mapPrecisiondgSampleSurface = new Dictionary<string, int>();
        /// <summary>
        /// Latch that limits a run of unparsable cells to one message: it is cleared after a
        /// message and set again by the next cell that parses.
        /// </summary>
        public bool bFormating = true;
        /// <summary>
        /// Field separator for the .pnt files written by tbSaveData_Click and split by
        /// tbLoadData_Click; both must use the same character for a save and reload to line up.
        /// </summary>
        public char glDelimiter = '\t';
        public char glDelimiterForTinSurface = ' ';

        /// <summary>
        /// Builds the controls only; the surface lists and the precision map are filled later by
        /// the Load handler.
        /// </summary>
        public frmRFVolumes()
        {

            InitializeComponent();

        }

        private void tbExit_Click(object sender, EventArgs e)//Closes the frmRFVolumes form
        {

            Close();

        }

        /// <summary>
        /// Fills the precision map and the three surface combo boxes from the drawing's surface
        /// names, sorted, with each box starting on the first name. With fewer than three names
        /// only a message is shown and the boxes stay empty, and the sampling click then refuses to
        /// run. The precision entries are added with Add, so Load must run only once per form
        /// instance.
        /// </summary>
        private void frmRFVolumes_Load(object sender, EventArgs e)//Loads the default code in the frmRFVolumes form
        {

            // Clears the designer's placeholder status text.
            toolStripStatusLabel1.Text = "";
            mapPrecisiondgSampleSurface.Add("Northing", 3);
            mapPrecisiondgSampleSurface.Add("Easting", 3);
            mapPrecisiondgSampleSurface.Add("OGElev", 3);
            mapPrecisiondgSampleSurface.Add("FGElev", 3);
            mapPrecisiondgSampleSurface.Add("RFElev", 3);
            mapPrecisiondgSampleSurface.Add("Grid", 1);

            List<string> vSurfaceNames = new List<string>();
            vSurfaceNames = qacsSurfTools.GetNameList();
            if (vSurfaceNames.Count < 3)
            {
                MessageBox.Show("Insufficient surfaces have been detected for analysis");
            }
            else
            {
                vSurfaceNames.Sort();
                cmbOriginalGroundSurface.Items.AddRange(vSurfaceNames.ToArray());
                cmbOriginalGroundSurface.SelectedIndex = 0;
                cmbProposedGroundSurface.Items.AddRange(vSurfaceNames.ToArray());
                cmbProposedGroundSurface.SelectedIndex = 0;
                cmbRegionalFloodSurface.Items.AddRange(vSurfaceNames.ToArray());
                cmbRegionalFloodSurface.SelectedIndex = 0;
                // Style list
                List<string> vStyles = qacsSurfTools.GetListStyleNames();
                vStyles.Sort();
                // The "_No Display" style is taken out of the list offered for the generated
                // surface.
                vStyles.Remove("_No Display");
                // If no style remains, the style box stays empty, and a checked Create Surface
                // option is then refused when sampling starts.
                if (vStyles.Count > 0)
                {
                    cmbOptionsStyle.Items.AddRange(vStyles.ToArray());
                    cmbOptionsStyle.SelectedIndex = 0;
                }
            }

        }

        /// <summary>
        /// Filters typing in the grid size box. Ctrl+V (22), Ctrl+C (3), Ctrl+X (24) and backspace
        /// pass through untouched. Otherwise only digits and a single '.' are kept, and any other
        /// key is dropped with a message. Pasted text skips this filter, so the TextChanged handler
        /// also checks the whole text.
        /// </summary>
        private void txtOptionsSampleGridSize_KeyPress(object sender, KeyPressEventArgs e)//Enables the user to enter the value of grid size for the end area of sample surface
        {

            char ch = e.KeyChar;
            if (e.KeyChar != 22 && e.KeyChar != 0x03 && e.KeyChar != 0x18 && ch.ToString() != "\b")
            {
                // A second '.' is dropped here; the test below lets '.' through without a message,
                // so the user sees only one message.
                if (txtOptionsSampleGridSize.Text.Contains(".") && e.KeyChar == '.')
                {
                    MessageBox.Show("Only one '.' allowed in numeric values");
                    e.Handled = true;
                }
                if ((char.IsDigit(ch)) ||
                    e.KeyChar == '.')
                {
                    /** Do nothing keep the text **/
                }
                else
                {
                    MessageBox.Show("Numerical data only");
                    e.Handled = true;
                }
            }

        }

        /// <summary>
        /// Catches what the key filter lets through, such as pasted text: any text that
        /// double.TryParse rejects clears the box, while an empty box is allowed here and refused
        /// later by the sampling click.
        /// </summary>
        private void txtOptionsSampleGridSize_TextChanged(object sender, EventArgs e)//Edits the grid size value in the text box
        {

            double num;
            String txt = txtOptionsSampleGridSize.Text;
            if (double.TryParse(txt, out num) || txt == "")
            {
                /* Nothing to do to keep the original content of the textBox */
            }
            else
            {
                MessageBox.Show("Numerical data only");
                txtOptionsSampleGridSize.Text = "";
            }

        }

        /// <summary>
        /// Same key filter as the grid size box, applied to txtRFInc, which the designer wires to
        /// this handler.
        /// </summary>
        private void txtOptionsAnalysisIncrement_KeyPress(object sender, KeyPressEventArgs e)//(?)Enables the user to change the increment of volume iteration
        {

            char ch = e.KeyChar;
            if (e.KeyChar != 22 && e.KeyChar != 0x03 && e.KeyChar != 0x18 && ch.ToString() != "\b")
            {
                if (txtRFInc.Text.Contains(".") && e.KeyChar == '.')
                {
                    MessageBox.Show("Only one '.' allowed in numeric values");
                    e.Handled = true;
                }
                if ((char.IsDigit(ch)) ||
                    e.KeyChar == '.')
                {
                    /** Do nothing keep the text **/
                }
                else
                {
                    MessageBox.Show("Numerical data only");
                    e.Handled = true;
                }
            }

        }

        /// <summary>
        /// Whole-text check for txtRFInc, like the grid size one; an empty or non-positive
        /// increment is refused later by the analysis click, not here.
        /// </summary>
        private void txtOptionsAnalysisIncrement_TextChanged(object sender, EventArgs e)//encodes the text change in txtOptionsAnalysisIncrement box
        {

            double num;
            String txt = txtRFInc.Text;
            if (double.TryParse(txt, out num) || txt == "")
            {
                /* Nothing to do to keep the original content of the textBox */
            }
            else
            {
                MessageBox.Show("Numerical data only");
                txtRFInc.Text = "";
            }

        }

        /// <summary>
        /// Checks the options, hides the form for point picks, builds a rectangle and samples all
        /// three surfaces at each grid node, then shows the results in the grid. Nodes where a
        /// surface lookup fails are skipped and counted in nOut. Afterwards the max RF elevation
        /// box is set. If Create Surface is checked, the samples are written to a point file next
        /// to the drawing and a TIN surface is rebuilt from that file.
        /// </summary>
        private void tbSampleSurfaces_Click(object sender, EventArgs e)//The code that samples the selected surface and displays the output in the grid view
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = doc.Editor;

            tabS1.SelectedTab = tbpSampleSurfaces;// Change the tab automaticly


            // Both Create Surface checks run before any picking, because the surface is built only
            // after the whole sampling run has finished.
            if (chkOptionsAddCFSurf.Checked && txtOptionsSurfaceName.Text.Trim() == "")
            {
                MessageBox.Show("Checkbox at Options tab 'Create Surface is checked, but name is empty.\nPlease fix and try again");
                return;
            }
            if (chkOptionsAddCFSurf.Checked && Convert.ToString(cmbOptionsStyle.SelectedItem).Trim() == "")
            {
                MessageBox.Show("Checkbox at Options tab 'Create Surface is checked, but but style is not selected.\nPlease fix and try again");
                return;
            }
            // An index of -1 means nothing is selected, which is the state Load leaves when it
            // finds fewer than three surfaces.
            if (cmbOriginalGroundSurface.SelectedIndex == -1 || cmbProposedGroundSurface.SelectedIndex == -1 || cmbRegionalFloodSurface.SelectedIndex == -1)
            {
                MessageBox.Show("Please Select Surfaces in comboboxes");
                return;
            }
            // Comparing indexes is enough because all three boxes hold the same sorted list of
            // names.
            if (cmbOriginalGroundSurface.SelectedIndex == cmbProposedGroundSurface.SelectedIndex || cmbRegionalFloodSurface.SelectedIndex == cmbProposedGroundSurface.SelectedIndex || cmbOriginalGroundSurface.SelectedIndex == cmbRegionalFloodSurface.SelectedIndex)
            {
                MessageBox.Show("Selected surfaces should not be same");
                return;
            }
            if (txtOptionsSampleGridSize.Text == "")
            {
                MessageBox.Show("Please input Grid Size");
                return;
            }

            // Names are turned into ObjectIds before the transaction; each surface is then opened
            // read-only inside it.
            ObjectId oOG = qacsSurfTools.GetObIdByNameTinSurf(cmbOriginalGroundSurface.SelectedItem.ToString());
            ObjectId oPG = qacsSurfTools.GetObIdByNameTinSurf(cmbProposedGroundSurface.SelectedItem.ToString());
            ObjectId oRF = qacsSurfTools.GetObIdByNameTinSurf(cmbRegionalFloodSurface.SelectedItem.ToString());

            // Rectangle corners from PolyToPoints; the code below reads its first, second and
            // fourth entries.
            Point2dCollection pts = new Point2dCollection();

            qContour vContour = new qContour();
            // Count of grid nodes skipped because a FindElevationAtXY call threw.
            long nOut = 0;

            // The form is hidden so the user can pick in the drawing, and shown again when a
            // prompt is cancelled.
            this.Hide();

            // Sample rows are gathered inside the transaction and copied into the grid only after
            // it closes.
            List<List<double>> vData = new List<List<double>>();

            // The transaction spans the prompts and the sampling; the surfaces are opened
            // read-only and nothing is committed.
            using (Transaction trans = doc.TransactionManager.StartTransaction())// Open the DB
            {
                // Keyword prompt for the rectangle type, with Standard as the default answer.
                PromptKeywordOptions pko = new PromptKeywordOptions("");

                pko.Message = "Standard Rectangle or Tilted?";
                pko.Keywords.Add("Standard");
                pko.Keywords.Add("Tilted");
                pko.Keywords.Default = "Standard";
                pko.AllowNone = false;

                PromptResult pkr = doc.Editor.GetKeywords(pko);

                // A cancelled prompt, here or at a point pick below, shows the form again and stops.
                if (pkr.Status != PromptStatus.OK)
                {
                    this.Show();
                    return;
                }

                // num is the row direction angle in radians. It stays 0 for Standard, and the
                // sampling loop takes the rotated path for Tilted, whatever the angle.
                double num = 0;
                // num1 runs a quarter turn counter-clockwise from num (the column direction) and
                // num2 points opposite num; both are set only for Tilted.
                double num1 = 0;
                double num2 = 0;

                // Standard: two opposite corners give a rectangle aligned with the X and Y axes.
                if (pkr.StringResult == "Standard")
                {
                    PromptPointOptions ppo = new PromptPointOptions("\n Select Lower Left Bounds of River Area");
                    ppo.AllowArbitraryInput = true;
                    ppo.AllowNone = false;
                    PromptPointResult ppr = ed.GetPoint(ppo);
                    if (ppr.Status != PromptStatus.OK)
                    {
                        this.Show();
                        return;
                    }
                    Point3d P1 = ppr.Value;
                    PromptPointOptions ppo1 = new PromptPointOptions("\n Select Upper Right Bounds of River Area");
                    ppo1.AllowArbitraryInput = true;
                    ppo1.AllowNone = false;
                    ppo1.BasePoint = P1;
                    ppo1.UseBasePoint = true;
                    ppo1.UseDashedLine = true;
                    PromptPointResult ppr1 = ed.GetPoint(ppo1);
                    if (ppr1.Status != PromptStatus.OK)
                    {
                        this.Show();
                        return;
                    }
                    Point3d P2 = ppr1.Value;
                    // Corners go P1, (P1.X, P2.Y), P2, (P2.X, P1.Y), so the first, second and
                    // fourth points are P1, its neighbour along Y and its neighbour along X.
                    Polyline pline = new Polyline();
                    pline.AddVertexAt(0, new Point2d(P1.X, P1.Y), 0, 0, 0);
                    pline.AddVertexAt(1, new Point2d(P1.X, P2.Y), 0, 0, 0);
                    pline.AddVertexAt(2, new Point2d(P2.X, P2.Y), 0, 0, 0);
                    pline.AddVertexAt(3, new Point2d(P2.X, P1.Y), 0, 0, 0);
                    pline.Closed = true;
                    pts = qCurrProject1.PolyToPoints(pline);
                }
                // Tilted: P1 is one corner, P2 sets both the direction and the length of the first
                // side, and the third pick sets only the width, as its distance from P2.
                if (pkr.StringResult == "Tilted")
                {
                    PromptPointOptions ppo = new PromptPointOptions("\n Select Lower Left Bound of River Area: ");
                    ppo.AllowArbitraryInput = true;
                    ppo.AllowNone = false;
                    PromptPointResult ppr = ed.GetPoint(ppo);
                    if (ppr.Status != PromptStatus.OK)
                    {
                        this.Show();
                        return;
                    }
                    Point2d P1 = new Point2d(ppr.Value.X, ppr.Value.Y);
                    PromptPointOptions ppo1 = new PromptPointOptions("\n Select Angle of bounds: ");
                    ppo1.AllowArbitraryInput = true;
                    ppo1.AllowNone = false;
                    ppo1.BasePoint = new Point3d(P1.X, P1.Y, 0);
                    ppo1.UseBasePoint = true;
                    ppo1.UseDashedLine = true;
                    PromptPointResult ppr1 = ed.GetPoint(ppo1);
                    if (ppr1.Status != PromptStatus.OK)
                    {
                        this.Show();
                        return;
                    }
                    Point2d P2 = new Point2d(ppr1.Value.X, ppr1.Value.Y);

                    // Angle of P1 to P2 measured from the X axis; for example P1 (0,0) and P2
                    // (10,10) give π/4, so num1 is 3π/4 and num2 is 5π/4.
                    num = P1.GetVectorTo(P2).Angle;
                    num1 = num + (Math.PI / 2);
                    num2 = num + Math.PI;

                    PromptPointOptions ppo3 = new PromptPointOptions("\n Select Upper Right Bounds of Area: ");
                    ppo1.AllowArbitraryInput = true;
                    ppo1.AllowNone = false;
                    ppo1.BasePoint = new Point3d(P2.X, P2.Y, 0);
                    ppo1.UseBasePoint = true;
                    ppo1.UseDashedLine = true;
                    PromptPointResult ppr2 = ed.GetPoint(ppo1);
                    if (ppr2.Status != PromptStatus.OK)
                    {
                        this.Show();
                        return;
                    }
                    Point2d P3 = new Point2d(ppr2.Value.X, ppr2.Value.Y);
                    // Only the distance from P2 to the third pick is used, so the width is the
                    // same wherever around P2 the point is picked.
                    double Width = P3.GetDistanceTo(P2);

                    // P6 is P2 moved by that width across the first side, and P4 is P6 moved back
                    // by the first side's length, which closes the rectangle P1, P2, P6, P4 with
                    // sides along num and num1.
                    Point2d P6 = PolarPoint2d(P2, num1, Width);
                    Width = P1.GetDistanceTo(P2);
                    Point2d P4 = PolarPoint2d(P6, num2, Width);

                    Polyline pline = new Polyline();
                    pline.AddVertexAt(0, new Point2d(P1.X, P1.Y), 0, 0, 0);
                    pline.AddVertexAt(1, new Point2d(P2.X, P2.Y), 0, 0, 0);
                    pline.AddVertexAt(2, new Point2d(P6.X, P6.Y), 0, 0, 0);
                    pline.AddVertexAt(3, new Point2d(P4.X, P4.Y), 0, 0, 0);
                    pline.Closed = true;
                    pts = qCurrProject1.PolyToPoints(pline);


                }//close pkr.StringResult == tilted

                // The form is shown again once all picks are done and before sampling starts, so
                // the progress bar and labels can be seen.
                this.Show();

                // A is the start corner, B lies along the row direction and C along the column
                // direction, for either rectangle type: i steps along A to B and j along A to C.
                Point2d A = pts[0];
                Point2d B = pts[1];
                Point2d C = pts[3];
                // Corners closer than the tolerance mean a side of near zero length, so the run
                // stops before sampling; the form stays shown.
                Tolerance tol = new Tolerance(0.001, 0.003);
                if (A.IsEqualTo(B, tol) || A.IsEqualTo(C, tol) || C.IsEqualTo(B, tol))
                {
                    MessageBox.Show("Some points are same, please check pline");
                    return;
                }

                double gridSize = Convert.ToDouble(txtOptionsSampleGridSize.Text);
                // Node counts per side include both ends: with grid size 3 and a side of 10,
                // (int)(10/3)+1 = 4 nodes at 0, 3, 6 and 9, so any remainder shorter than one step
                // is not sampled.
                int nTop = (int)(A.GetDistanceTo(B) / gridSize) + 1;
                int nRight = (int)(A.GetDistanceTo(C) / gridSize) + 1;

                // A throw from FindElevationAtXY on any of these three surfaces, at a node outside
                // it, is caught inside the sampling loop.
                Autodesk.Civil.DatabaseServices.Surface civsurfOG = (Autodesk.Civil.DatabaseServices.Surface)trans.GetObject(oOG, OpenMode.ForRead);
                Autodesk.Civil.DatabaseServices.Surface civsurfPG = (Autodesk.Civil.DatabaseServices.Surface)trans.GetObject(oPG, OpenMode.ForRead);
                Autodesk.Civil.DatabaseServices.Surface civsurfRF = (Autodesk.Civil.DatabaseServices.Surface)trans.GetObject(oRF, OpenMode.ForRead);


                // Minimum and Value start at 1 and each node performs one step, so the bar is full
                // after nTop × nRight steps.
                pgrBarSampleSurfaces.Visible = true;
                pgrBarSampleSurfaces.Maximum = nRight * nTop;
                pgrBarSampleSurfaces.Minimum = 1;
                pgrBarSampleSurfaces.Value = 1;
                pgrBarSampleSurfaces.Step = 1;
                toolStripStatusLabel1.Text = "Found " + (nRight * nTop).ToString() + " points to proceed";
                dgSampleSurface.Rows.Clear();
                dgSampleSurface.Update();

                lblTab1ProgressBar.Text = "Finding Elevation At XY";
                lblTab1ProgressBar.Update();
                this.Update();

                // Outer loop walks rows along A to B and inner loop walks columns along A to C;
                // Tilted rotates each step by num and num1, while Standard adds grid steps to X
                // and Y.
                for (int i = 0; i < nTop; i++)
                {
                    List<double> vRow = new List<double>();
                    Point2d tmp2 = new Point2d();
                    if (pkr.StringResult == "Tilted")
                    {
                        double dist = i * gridSize;
                        tmp2 = PolarPoint2d(A, num, dist);
                    }

                    for (int j = 0; j < nRight; j++)
                    {
                        pgrBarSampleSurfaces.PerformStep();
                        dgSampleSurface.Update();
                        Point2d tmp1 = new Point2d();
                        if (pkr.StringResult == "Tilted")
                        {
                            double dist1 = j * gridSize;
                            tmp1 = PolarPoint2d(tmp2, num1, dist1);
                        }
                        else
                        {
                            // Standard steps grow from A toward +X and +Y, which matches the
                            // corner order the Standard branch builds.
                            tmp1 = new Point2d(A.X + gridSize * j, A.Y + gridSize * i);
                        }
                        try
                        {
                            // All three lookups share one try, so a node outside any one surface
                            // is dropped whole instead of being stored with a partial row.
                            double dOG = civsurfOG.FindElevationAtXY(tmp1.X, tmp1.Y);
                            double dPG = civsurfPG.FindElevationAtXY(tmp1.X, tmp1.Y);
                            double dRF = civsurfRF.FindElevationAtXY(tmp1.X, tmp1.Y);
                            // Both grounds are capped at the flood level: dd is OG at most RF and
                            // dd1 is PG at most RF, and dd2 is the change below flood. For example
                            // OG 100, PG 98 and RF 99 give 99 and 98, so dd2 = -1; a node where
                            // both grounds lie above RF gives 0.
                            double dd = dOG > dRF ? dRF : dOG;
                            double dd1 = dPG > dRF ? dRF : dPG;
                            double dd2 = dd1 - dd;
                            // The order matches the grid columns Northing, Easting, OGElev,
                            // FGElev, RFElev, Grid and Z, so X goes to Northing, Y to Easting and
                            // dd2 to the hidden Z column.
                            vData.Add(new List<double>() { tmp1.X, tmp1.Y, dOG, dPG, dRF, gridSize, dd2 });
                        }
                        catch (System.Exception)
                        {
                            nOut++;
                        }
                    }
                }
                pgrBarSampleSurfaces.Visible = false;
                dgSampleSurface.Update();
            }//Close Transactions

            // Rows are added as plain number strings; dgSampleSurface_CellFormatting rounds them
            // only for display.
            if (vData.Count > 0)// Fill Datagrid
            {
                pgrBarSampleSurfaces.Visible = true;
                pgrBarSampleSurfaces.Maximum = vData.Count;
                pgrBarSampleSurfaces.Minimum = 1;
                pgrBarSampleSurfaces.Value = 1;
                pgrBarSampleSurfaces.Step = 1;

                lblTab1ProgressBar.Text = "Updating of DataGrid";
                lblTab1ProgressBar.Update();
                this.Update();
                foreach (List<double> r in vData)
                {
                    pgrBarSampleSurfaces.PerformStep();
                    List<string> tmpRow = new List<string>();
                    foreach (double d in r)
                        tmpRow.Add(d.ToString());
                    dgSampleSurface.Rows.Add(tmpRow.ToArray());
                }
                dgSampleSurface.Update();
                pgrBarSampleSurfaces.Visible = false;
            }

            // The status shows how many samples were stored and adds the skipped-node count only
            // when there is at least one.
            string toStatus = "Number of Samples = " + vData.Count.ToString();
            if (nOut > 0)//Count of points outside surface
                if (nOut == 1)
                    toStatus += " (" + nOut.ToString() + "point is out of boundary)";
                else
                    toStatus += " (" + nOut.ToString() + " points are out of boundary)";
            toolStripStatusLabel1.Text = toStatus;

            lblTab1ProgressBar.Text = "";
            this.Update();

            // The largest RF elevation in the grid goes into txtMaxRFelev, which GetStartInterval
            // reads to bound its search.
            if (dgSampleSurface.Rows.Count > 0)// Fill Datagrid and textBox with max RFelev
            {
                txtMaxRFelev.Text = dgSampleSurface.Rows.Cast<DataGridViewRow>()
                           .Max(r => Convert.ToDouble(r.Cells["RFElev"].Value)).ToString("N3");
            }

            vData.Clear();

            #region


            // The surface is rebuilt only after the grid is filled, because SavePntfileForSurface
            // reads the grid rows.
            if (chkOptionsAddCFSurf.Checked)//If we are Creating of CutFillSurface
            {
                //we have to save points into the temp file
                string fileName = doc.Name;
                // The point file sits next to the drawing, named after it with a fixed suffix, and
                // is replaced on each run.
                fileName = Path.GetDirectoryName(fileName) + @"\" + Path.GetFileNameWithoutExtension(fileName) + "_TempoFileForCreationOfTinSurfaces.points";
                SavePntfileForSurface(fileName);

                //Delete Surface
                qacsSurfTools.DeleteTinSurfByName(txtOptionsSurfaceName.Text.Trim());
                //Create Surface
                qacsSurfTools.CreateTinSurfacePointFile(fileName, txtOptionsSurfaceName.Text.Trim(), cmbOptionsStyle.SelectedItem.ToString(),
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CLAYER").ToString(), "Surface generated from RFVolume DataGrid");
            }
            #endregion
        }//Close tbSampleSurfaces_Click

        /// <summary>
        /// Returns basePoint moved Length units along Angle, in radians from +X: for example (1,1)
        /// with π/2 and 3 gives (1,4). A negative Length moves the opposite way.
        /// </summary>
        public static Point2d PolarPoint2d(Point2d basePoint, double Angle, double Length)
        {
            double triHeight = Length * Math.Sin(Angle);
            double triWidth = Length * Math.Cos(Angle);
            return new Point2d(basePoint.X + triWidth, basePoint.Y + triHeight);
        }
        
        /// <summary>
        /// For the columns listed in mapPrecisiondgSampleSurface, parses the cell value and shows
        /// it with that many decimals and group separators: 1234.5 in OGElev shows as 1,234.500 and
        /// 3 in Grid as 3.0. Text that does not parse is shown as 0, and only the first such cell
        /// in a run raises a message, so a grid full of bad values does not raise one message per
        /// cell.
        /// </summary>
        private void dgSampleSurface_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)//encodes cell formatting
        {
            if (e.Value != null)
            {
                string colName = dgSampleSurface.Columns[e.ColumnIndex].Name;
                if (mapPrecisiondgSampleSurface.ContainsKey(colName))
                {
                    int precision = mapPrecisiondgSampleSurface[colName];
                    double r;
                    bool result = Double.TryParse(e.Value.ToString(), out r);
                    if (result)
                    {
                        e.Value = r.ToString("N" + precision.ToString());
                        bFormating = true;
                    }
                    else
                    {
                        if (bFormating)
                        {
                            MessageBox.Show("Numerical data only");
                            e.Value = 0;
                            bFormating = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits each sample's depth change into signed slices per elevation interval of size inc.
        /// The slices are then sorted and summed for each interval into Cut (negative) and Fill
        /// (positive) volumes. The volume grid gets one row per interval group and then a total
        /// row.
        /// </summary>
        private void tbAnalyzeData_Click(object sender, EventArgs e)// (?)Code for analysing the Data is entered with respect to this event
        {
            if (dgSampleSurface.RowCount < 1)//If there is no row present in the reference surface we have to show
                                             //a messageBox with the following message
            {
                MessageBox.Show("Sample Surface is empty");
                return;
            }

            tabS1.SelectedTab = tabVolumeAnalysis;// Change the active tab for generating volume analysis
            if (txtRFInc.Text == "" || Convert.ToDouble(txtRFInc.Text) <= 0)//If the RF increment value is empty, zero or below we have to show
                                                     //a messageBox with the following message "Increment needs to be more than 0"
                                                     //We also change the active tab for adding analysis incerement value
            {
                MessageBox.Show("Increment needs to be more than 0!");
                tabS1.SelectedTab = tabOptions;
                return;
            }
            dgVolumeAnalysis.Rows.Clear();
            dgVolumeAnalysis.Update();
            this.Update();
            // Increment rounded to six places before use.
            double inc = Math.Round(Convert.ToDouble(txtRFInc.Text), 6);
            // clArea ends up as the square of the Grid cell of the last row read, and that one
            // area multiplies every slice in the summing loop; with grid size 3 it is 9.
            double clArea = 0;
            prgbVolumeAnalysis.Visible = true;
            prgbVolumeAnalysis.Maximum = dgSampleSurface.Rows.Count;
            prgbVolumeAnalysis.Minimum = 1;
            prgbVolumeAnalysis.Value = 1;
            prgbVolumeAnalysis.Step = 1;
            this.Update();

            // Each entry is {upper bound, lower bound, signed depth} for one slice of one sample.
            List<List<double>> vRFlnList = new List<List<double>>(); // Getting Intervals.
            foreach (DataGridViewRow r in dgSampleSurface.Rows)
            {
                prgbVolumeAnalysis.PerformStep();
                this.Update();
                double dOG = Convert.ToDouble(r.Cells["OGElev"].Value);
                double dFG = Convert.ToDouble(r.Cells["FGElev"].Value);
                double dRF = Convert.ToDouble(r.Cells["RFElev"].Value);
                double dGrid = Convert.ToDouble(r.Cells["Grid"].Value);
                clArea = dGrid * dGrid;
                // Same capping as in sampling: up and dp are OG and FG, each limited to RF, so d8
                // is the change below flood, computed again from the grid instead of being read
                // from Z.
                double up = dOG > dRF ? dRF : dOG;
                double dp = dFG > dRF ? dRF : dFG;

                double d8 = dp - up;//Different depth
                
                // Samples with no change below flood add nothing and are skipped.
                if (d8==0)
                    continue;
                
                int dSign = d8 > 0 ? 1 : -1;// Usual Cut or Fill of RE and FG
                
                // dMax and dMin are the top and bottom of the changed band, whichever ground each
                // comes from.
                double dMax, dMin;//setting dMax and dMin according to the value of d8
                if (dp > up)
                {
                    dMax = dp;
                    dMin = up;
                }
                else
                {
                    dMax = up;
                    dMin = dp;
                }
                // dStarInt is the top of the interval that holds dMax and dEndInt the bottom of
                // the one that holds dMin; with inc 1, dMax 102.5 and dMin 99.4 they are 103 and
                // 99.
                double dStarInt = Convert.ToDouble(GetStartInterval(dMax)) + inc;
                double dEndInt = Convert.ToDouble(GetStartInterval(dMin));
                                
                // The whole band lies inside one interval, so a single slice of the full signed
                // depth is stored; the two multiplications by dSign cancel out.
                if (dMax < dStarInt && dMin > (dStarInt - inc))
                {
                    d8 *= dSign;
                    vRFlnList.Add(new List<double>() { dStarInt, dStarInt - inc, d8 * dSign });
                }
                else
                {
                    // The band crosses intervals: one partial slice from dMax down to its
                    // interval's bottom, nInt - 2 full slices of inc, and a last slice from the
                    // current bound down to dMin. Convert.ToInt32 rounds the interval count to the
                    // nearest whole number. With the numbers above nInt = 4, giving slices of 0.5,
                    // 1, 1 and 0.6 that add up to the band's 3.1.
                    int nInt = Convert.ToInt32(Math.Abs(dStarInt - dEndInt) / inc);
                    d8 = dMax - (dStarInt - inc);

                    vRFlnList.Add(new List<double>() { dStarInt, dStarInt - inc, d8 * dSign });
                    dStarInt -= inc;
                    for (int i = 0; i <= nInt - 3; i++)
                    {
                        d8 = inc;
                        vRFlnList.Add(new List<double>() { dStarInt, dStarInt - inc, d8 * dSign });
                        dStarInt -= inc;
                    }
                    d8 = dStarInt - dMin;
                    vRFlnList.Add(new List<double>() { dStarInt, dStarInt - inc, d8 * dSign });
                }
                
            }

            // Sorting 
            IEnumerable<List<double>> query = vRFlnList.OrderBy(x => x[0]).ThenBy(x => x[1]);

            // Slices are sorted by interval, so equal lower bounds sit together. dFill holds the
            // lower bound of the group being summed, and dCut and dFill1 hold that group's
            // negative and positive volumes.
            double dCut = 0, dFill = 0, dFill1 = 0, dNet = 0, dDist = 0;
            int nLine = 0;
            foreach (List<double> l in query)// Geting Cut n Fill for mentioned Interval
            {
                // Lower bounds are rounded to four places so bounds that differ only by floating
                // drift from repeated subtraction of inc fall in the same group.
                dDist = Math.Round(l[1],4);
                double dDepth = l[2];

                if (nLine == 0)
                {
                    dFill = dDist;
                }
                else
                {
                    // A new lower bound closes the previous group. Its row runs from its own lower
                    // bound to the new one, which is its top only when the two intervals touch.
                    if (dDist != dFill)
                    {
                        dNet = dCut + dFill1;

                        dgVolumeAnalysis.Rows.Add(dFill.ToString("N1"), dDist.ToString("N1"),
                            dCut.ToString("N1"), dFill1.ToString("N2"), dNet.ToString("N2"));
                        dCut = 0;
                        dFill1 = 0;
                        dNet = 0;
                        dFill = dDist;
                    }

                }


                // Depth times clArea gives the volume: -0.5 with clArea 9 adds -4.5 to Cut.
                if (dDepth < 0)
                {
                    dCut = dDepth * clArea + dCut;
                }
                else
                {
                    dFill1 = dDepth * clArea + dFill1;
                }
                nLine++;
            }
            // The last group has no next bound, so its upper value is its lower bound plus inc. If
            // every sample was skipped the loop never runs, and one row from 0 to inc with zero
            // volumes is written.
            dNet = dCut + dFill1;
            dgVolumeAnalysis.Rows.Add(dFill.ToString("N1"), (dDist + inc).ToString("N1"),
                dCut.ToString("N1"), dFill1.ToString("N2"), dNet.ToString("N2"));
            dCut = 0;
            dFill1 = 0;
            dNet = 0;
            // Totals read the Cut and Fill cells back, so they add the rounded text (one decimal
            // for Cut, two for Fill) and not the unrounded sums.
            for (int i = 0; i < dgVolumeAnalysis.Rows.Count; i++)
            {
                dCut += Convert.ToDouble(dgVolumeAnalysis.Rows[i].Cells["Cut"].Value);
                dFill1 += Convert.ToDouble(dgVolumeAnalysis.Rows[i].Cells["Fill"].Value);
            }
            dNet = dCut + dFill1;
            // The total row leaves the To cell empty; the export and the drawing table both treat
            // the last grid row as this total row.
            dgVolumeAnalysis.Rows.Add("Total Volume = ", "", dCut.ToString("N1"), dFill1.ToString("N2"), dNet.ToString("N2"));
            prgbVolumeAnalysis.Visible = false;
            this.Update();
        }
        //// Getting Refelev Interval start
        private string GetStartInterval(double elev)
        {
            // Finds the start of the interval holding elev by stepping num3 up from 0 in steps of
            // num, for at most nMax + 1 steps, and returns it as text with three decimals. For
            // example num 0.3 and elev 100.4 match the step of about 100.2 and return "100.200".
            // An elevation below 0, beyond the search range or equal to a step gives "0".
            long i;
            double num3;
            double num = Convert.ToDouble(txtRFInc.Text);
            // nMax comes from the editable Max RF Elevation box, so a value below the real
            // elevations shortens the search.
            long nMax = (int)(Convert.ToDouble(txtMaxRFelev.Text) / num) + 10;
            num3 = 0;
            for (i = 0; i <= nMax; i++)
            {
                if (elev > num3 && elev < (num3 + num))
                {
                    return num3.ToString("N3");
                }
                num3 += num;
                double num4 = (i + 1) * num;
                double num5 = i * num;
            }
            return "0";
        }

        /// <summary>
        /// An edit of the max RF box that does not parse puts back the text saved by the KeyPress
        /// handler; empty text is allowed here.
        /// </summary>
        private void txtMaxRFelev_TextChanged(object sender, EventArgs e)//Enables the user to change the max RF elevation
        {
            double num;
            String txt = txtMaxRFelev.Text;
            if (double.TryParse(txt, out num) || txt == "")
            {
                /* Nothing to do to keep the original content of the textBox */
            }
            else
            {
                MessageBox.Show("Numerical data only");
                txtMaxRFelev.Text = glTxtBoxCheck;
            }
        }

        /// <summary>
        /// Runs before each typed character is applied, so glTxtBoxCheck holds the text as it was
        /// before that key.
        /// </summary>
        private void txtMaxRFelev_KeyPress(object sender, KeyPressEventArgs e)
        {
            glTxtBoxCheck = txtMaxRFelev.Text;
        }

        /// <summary>
        /// Writes one line per sample row as "index Northing Easting Z" separated by spaces, with
        /// the index starting at 0 and the raw cell values. With an empty grid nothing is written.
        /// An empty fileName falls back to the drawing's folder and name with the same suffix the
        /// sampling click uses, and an existing file is deleted first.
        /// </summary>
        private void SavePntfileForSurface(string fileName)
        {
            if (dgSampleSurface.Rows.Count > 0)
            {
                if (fileName == "")
                {
                    fileName = qacMisc.GetDwgName();
                    fileName = Path.GetDirectoryName(fileName) + @"\" + Path.GetFileNameWithoutExtension(fileName) + 
                        "_TempoFileForCreationOfTinSurfaces.points";
                }

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                string[] allLines = new string[dgSampleSurface.Rows.Count];
                string allText = "";
                int idx = 0;
                foreach (DataGridViewRow row in dgSampleSurface.Rows)
                {
                    List<string> vTmp = new List<string>();
                    string line = "";
                    // After sampling, Z holds the depth change dd2, so the rebuilt surface carries
                    // depth changes below flood, not ground levels.
                    line = row.Cells["Northing"].Value.ToString() + " " + row.Cells["Easting"].Value.ToString() + " " + row.Cells["Z"].Value.ToString();
                    line = idx.ToString() + " " + line.Trim() + "\n";
                    allText += line;
                    allLines[idx] = line;
                    idx++;
                }
                // Trim drops the newline after the last line before the text is written.
                allText = allText.Trim();
                File.WriteAllText(fileName, allText);
            }
            else
                return;

        }

        /// <summary>
        /// Writes each grid row, hidden Z included, as the cells' displayed text joined with
        /// glDelimiter. Display text is rounded (three decimals for coordinates and elevations, one
        /// for Grid, with group separators), so a save and reload keeps only those digits. Nothing
        /// is written when the dialog returns an empty name or the grid is empty, and a missing
        /// target folder is created.
        /// </summary>
        private void tbSaveData_Click(object sender, EventArgs e)//For saving the data in a selected file
        {
            string sDefFileNm = Path.GetDirectoryName(qacMisc.GetDwgName()) + @"\"
                + Path.GetFileNameWithoutExtension(qacMisc.GetDwgName()) + ".pnt";

            sDefFileNm = qmsIO.GetFileNameDialogSaveNoDWG("Save Elevation at XY to file", "", "pnt", "Pnt file *", sDefFileNm);
            List<string> vLinesOut = new List<string>();
            foreach (DataGridViewRow r in dgSampleSurface.Rows)
            {
                List<string> vTmp = new List<string>();
                foreach (DataGridViewCell c in r.Cells)
                {
                    vTmp.Add(c.FormattedValue.ToString());
                }
                vLinesOut.Add(qLsFunc.qF_AggrStrLs(vTmp, glDelimiter.ToString()));
            }
            if (sDefFileNm != "" && vLinesOut.Count > 0)
            {
                if (!Directory.Exists(Path.GetDirectoryName(sDefFileNm)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(sDefFileNm));
                }
                File.WriteAllLines(sDefFileNm, vLinesOut.ToArray());
            }
        }

        /// <summary>
        /// Replaces the grid with the lines of the chosen file, each split on glDelimiter into
        /// cells in column order. Cell text is stored as read and parsed by CellFormatting when
        /// shown. Nothing changes if the chosen file does not exist.
        /// </summary>
        private void tbLoadData_Click(object sender, EventArgs e)//For loading the Data stored in the file
        {
            string sDefFileNm = Path.GetDirectoryName(qacMisc.GetDwgName()) + @"\"
                + Path.GetFileNameWithoutExtension(qacMisc.GetDwgName()) + ".pnt";


            if (!File.Exists(sDefFileNm))
                sDefFileNm = Path.GetDirectoryName(qacMisc.GetDwgName()) + @"\"
                    + Path.GetFileNameWithoutExtension(qacMisc.GetDwgName()) + ".pnt";

            sDefFileNm = qmsIO.GetFileNameDialogOpen("Open existing PNT file", "", "pnt", "Elevation at XY to datagrid *", sDefFileNm);
            if (File.Exists(sDefFileNm))
            {
                dgSampleSurface.Rows.Clear();
                dgSampleSurface.Update();
                this.Update();
                List<string> newL = File.ReadAllLines(sDefFileNm).ToList();

                foreach (string l in newL)
                {
                    dgSampleSurface.Rows.Add(l.Split(glDelimiter));

                }
                // Loaded data sets the max RF elevation box, as sampling does.
                if (dgSampleSurface.Rows.Count > 0)
                    txtMaxRFelev.Text = dgSampleSurface.Rows.Cast<DataGridViewRow>()
                           .Max(r => Convert.ToDouble(r.Cells["RFElev"].Value)).ToString("N3");
            }
        }

        /// <summary>
        /// Asks for a target file and passes it to RFVoluomesToExcelFile; an empty name from the
        /// dialog means cancel and stops here.
        /// </summary>
        private void tbVolumeAnalysisToExcel_Click(object sender, EventArgs e)
        {
            //To export Regional Flood Volume Table to Excel File
            if (dgVolumeAnalysis.Rows.Count == 0)
            {
                MessageBox.Show("Datagrid of Volume Analysis is empty");
                return;
            }
            //To get the name of the file
            string sDefFileNm = Path.GetDirectoryName(qacMisc.GetDwgName()) + @"\"
                        + Path.GetFileNameWithoutExtension(qacMisc.GetDwgName()) + "_RFV.xls";
            string name = qmsIO.GetFileNameDialogSaveNoDWG("Save Regional Flood Volume Table to Excel File", "_RFV", "xml", "XML RFVolume *", sDefFileNm);

            if (name == "")
                return;
            //--------------------------------

            RFVoluomesToExcelFile(name);
            MessageBox.Show("Export Regional Flood Volume Table to Excel File is completed");
        }
        /// <summary>
        /// Writes dgVolumeAnalysis as an XML spreadsheet. Styles are declared and closed first,
        /// then the "Summary" worksheet gets two merged title rows, a blank row, the column headers
        /// and one row per grid row. Any exception is shown in a message box.
        /// </summary>
        public void RFVoluomesToExcelFile(string fileOut)
        {
            List<string> headers = new List<string>();
            foreach (DataGridViewColumn c in dgVolumeAnalysis.Columns)
                headers.Add(c.HeaderText.ToString());

            try
            {
                //--------------------------------
                qXML_Excel_Ouput.qXmlExclOut vXout = new qXML_Excel_Ouput.qXmlExclOut(fileOut);
                vXout.StartWriteStyles();
                vXout.AddStyle(qExcl.qEnums.exclStyles.MainHeader.ToString(), "Left", "Bottom", "", "",
                        "", "", "", "", "", "", "Arial", "Roman", "13", "", "", "", "", "#33CCCC", "Solid", "");
                vXout.AddStyle(qExcl.qEnums.exclStyles.FirstHeader.ToString(), "Left", "Bottom", "", "",
                        "", "", "", "", "", "", "Arial", "Roman", "11", "", "", "", "", "#00CCFF", "Solid", "");
                vXout.AddStyle(qExcl.qEnums.exclStyles.Casual.ToString(), "Left", "Bottom", "", "",
                        "", "", "", "", "", "", "Arial", "Roman", "10", "", "", "", "", "", "Solid", "");
                vXout.AddStyle(qExcl.qEnums.exclStyles.Custom2.ToString(), "Left", "Bottom", "Continuous", "1",
                        "Continuous", "1", "Continuous", "1", "Continuous", "1", "Arial", "Roman", "10",
                        "", "", "", "", "#CCCCFF", "Solid", "");
                vXout.AddStyle(qExcl.qEnums.exclStyles.Custom1.ToString(), "Right", "Bottom", "Continuous", "1",
                        "Continuous", "1", "Continuous", "1", "Continuous", "1", "Arial", "Roman", "10",
                        "", "", "", "", "", "Solid", "");
                vXout.AddStyle(qExcl.qEnums.exclStyles.CasualDouble1.ToString(), "Right", "Bottom", "Continuous", "1",
                        "Continuous", "1", "Continuous", "1", "Continuous", "1", "Arial", "Roman", "10",
                        "", "", "", "", "", "Solid", "#,##0.0");
                vXout.AddStyle(qExcl.qEnums.exclStyles.CasualDouble2.ToString(), "Right", "Bottom", "Continuous", "1",
                        "Continuous", "1", "Continuous", "1", "Continuous", "1", "Arial", "Roman", "10",
                        "", "", "", "", "", "Solid", "#,##0.00");
                //------------------
                qExcl.exclRow row = new qExcl.exclRow();
                List<qExcl.exclRow> rows = new List<qExcl.exclRow>();
                row.Add(qExcl.qEnums.exclStyles.MainHeader, "Volume Analysis Summary", "string");
                // Merge = headers.Count - 1 lets the title span all five columns: the first cell
                // plus four more.
                row.Merge = headers.Count - 1;
                rows.Add(new qExcl.exclRow(row));
                row.Clear();
                row.Add(qExcl.qEnums.exclStyles.FirstHeader, "CutFill Volume Summary", "string");
                row.Merge = headers.Count - 1;
                rows.Add(new qExcl.exclRow(row));
                row.Clear();
                row.AddEmptyCells(qExcl.qEnums.exclStyles.Casual, headers.Count);
                rows.Add(new qExcl.exclRow(row));
                row.Clear();//Write headers
                foreach (string h in headers)
                {
                    row.Add(qExcl.qEnums.exclStyles.Custom2, h, "string");
                }
                rows.Add(new qExcl.exclRow(row));
                row.Clear();//Write cell
                foreach (DataGridViewRow r in dgVolumeAnalysis.Rows)
                {
                    foreach (DataGridViewCell c in r.Cells)
                    {
                        string s = c.FormattedValue.ToString();
                        double dVal;
                        // The style follows the number's decimals: when the text from the '.'
                        // onward is shorter than three characters, one decimal is used. "12.5" (4
                        // - 2 = 2) takes CasualDouble1 and "12.50" (5 - 2 = 3) CasualDouble2; with
                        // no '.', IndexOf gives -1, so "5" takes one decimal and "15" two.
                        if (double.TryParse(s, out dVal))
                        {
                            if (s.Length - s.IndexOf('.') < 3)
                                row.Add(qExcl.qEnums.exclStyles.CasualDouble1, dVal, "double");
                            else
                                row.Add(qExcl.qEnums.exclStyles.CasualDouble2, dVal, "double");
                        }
                        else
                            row.Add(qExcl.qEnums.exclStyles.Custom1, s, "string");
                    }
                    // The total row's empty To cell is removed and its label merged over one extra
                    // cell, so the values still line up under Cut, Fill and Net.
                    if (r.Index == dgVolumeAnalysis.Rows.Count - 1)
                    {
                        row.Merge = 1;
                        row.Cells.RemoveAt(1);
                    }
                    rows.Add(new qExcl.exclRow(row));
                    row.Clear();
                }
                //------------------
                vXout.FinishWriteStyles();
                // The row and column counts are given when the sheet starts, so all rows are built
                // before any of them is written.
                vXout.StartWorkSheet("Summary", rows.Count, qXML_Excel_Ouput.qXmlExclOut.countColumns(rows));
                foreach (qExcl.exclRow r in rows)
                {
                    vXout.AddRow(r);
                }
                vXout.FinishWorkSheet();
                //------------------
                vXout.Save();
                vXout.Dispose();

            }
            catch (System.Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        //Draw Table Here
        private void tbInsertTable_Click(object sender, EventArgs e)
        {

            // Check to see if we have anything to do first.
            if (dgVolumeAnalysis.Rows.Count == 0)
            {
                // Nothing is drawn while the volume grid is empty.
                MessageBox.Show("Volume Analysis Datagrid is empty");
                return;
            }
            //Insert volume analyasis table in the drawing
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = doc.Editor;

            // Draws dgVolumeAnalysis as an AutoCAD table at a picked point, scaled so its width
            // equals the horizontal distance to a second pick. The form is hidden for the picks
            // and shown again at the end, also when the second pick is cancelled and no table is
            // made.
            this.Hide();
            PromptPointOptions ppo = new PromptPointOptions("");
            ppo.Message = "\nEnter the Table Insertion Point: ";
            PromptPointResult ppr = doc.Editor.GetPoint(ppo);
            // A cancelled first pick shows the form again and inserts nothing.
            if (ppr.Status == PromptStatus.Cancel)
            {
                this.Show();
                return;
            }

            Autodesk.AutoCAD.Geometry.Point2d insertPoint = new Autodesk.AutoCAD.Geometry.Point2d(ppr.Value.X, ppr.Value.Y);


            ppo.Message = "\nEnter Second Point for the Width of Sub Site Table";
            ppo.UseBasePoint = true;
            ppo.BasePoint = new Point3d(insertPoint.X, insertPoint.Y, 0);
            ppr = doc.Editor.GetPoint(ppo);
            if (ppr.Status != PromptStatus.Cancel)
            {

                Autodesk.AutoCAD.Geometry.Point2d SecondPoint = new Autodesk.AutoCAD.Geometry.Point2d(ppr.Value.X, ppr.Value.Y);

                double Length = SecondPoint.GetDistanceTo(insertPoint);
                double angle = SecondPoint.GetVectorTo(insertPoint).Angle;
                // Only the X distance between the picks sets the width: picks at (0,0) and (4,3)
                // give Length 5 and |5·cos| = 4.
                double width = Math.Abs(Length * Math.Cos(angle));
                // SetSize takes rows first, so tableCols is the row count (five heading rows plus
                // one per grid row, total row included) and tableRows gives the five columns.
                int tableCols = dgVolumeAnalysis.Rows.Count + 5;
                int tableRows = 5;


                ObjectId vTableid;
                // Writing to the drawing from a form event is done under the document lock; the
                // table is committed in its own transaction before the resizing transaction opens
                // it again.
                using (doc.LockDocument())
                {
                    using (Transaction moTransAct = db.TransactionManager.StartTransaction())//Open DB
                    {
                        BlockTable blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;//Open Block Table
                        BlockTableRecord BtbLayout = (BlockTableRecord)moTransAct.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);//Open Model Space
                                                                                                                             // define new table object
                        Table tb = new Table();
                        // The table takes the drawing's current table style.
                        tb.TableStyle = db.Tablestyle;
                        tb.Position = new Point3d(insertPoint.X, insertPoint.Y, 0);
                        tb.SetSize(tableCols, tableRows);
                        tb.Cells.IsMergeAllEnabled = true;
                        // set up table layout



                        qacLayer.CheckLayer("1");
                        tb.Layer = "1";



                        tb.Cells.TextHeight = 0.125;

                        // contents
                        CellRange cr = CellRange.Create(tb, 0, 0, 0, 4);
                        // Rows 0 to 2 are merged across all five columns for the titles, row 3
                        // stays blank and row 4 holds the column headers.
                        tb.MergeCells(cr);
                        Cell cell = tb.Cells[0, 0];

                        cell.TextString = "VOLUMES";
                        cell.Alignment = CellAlignment.MiddleCenter;
                        tb.Cells[0, 0].TextHeight = 0.1875;

                        cr = CellRange.Create(tb, 1, 0, 1, 4);
                        tb.MergeCells(cr);
                        cell = tb.Cells[1, 0];
                        cell.TextString = "Volume Analysis Summary";
                        cell.Alignment = CellAlignment.MiddleCenter;

                        cr = CellRange.Create(tb, 2, 0, 2, 4);
                        tb.MergeCells(cr);
                        cell = tb.Cells[2, 0];
                        cell.TextString = "Cutfill Volume Analysis";
                        cell.Alignment = CellAlignment.MiddleLeft;

                        int i = 0;
                        foreach (DataGridViewColumn c in dgVolumeAnalysis.Columns)
                        {
                            tb.Cells[4, i].TextString = c.HeaderText;
                            tb.Cells[4, i].Alignment = CellAlignment.MiddleCenter;
                            i++;
                        }
                        // Grid row j goes to table row j + 5; the total row's label cell is
                        // skipped here and written after its first two cells are merged, since the
                        // total row is the table's last row.
                        for (int j = 0; j < dgVolumeAnalysis.Rows.Count; j++)
                        {
                            for (int k = 0; k < dgVolumeAnalysis.Columns.Count; k++)
                            {
                                if (dgVolumeAnalysis.Rows[j].Cells[k].Value.ToString() != "Total Volume = ")
                                {
                                    tb.Cells[j + 5, k].TextString = dgVolumeAnalysis.Rows[j].Cells[k].Value.ToString();
                                    tb.Cells[j + 5, k].Alignment = CellAlignment.MiddleCenter;
                                }
                            }
                        }

                        cr = CellRange.Create(tb, tb.Rows.Count - 1, 0, tb.Rows.Count - 1, 1);
                        tb.MergeCells(cr);
                        tb.Cells[tb.Rows.Count - 1, 0].TextString = "Total Volume = ";
                        tb.Cells[tb.Rows.Count - 1, 0].Alignment = CellAlignment.MiddleCenter;





                        // now regenerate the table so everything's updated
                        tb.GenerateLayout();

                        // add the table to the drawing
                        vTableid = BtbLayout.AppendEntity(tb);
                        moTransAct.AddNewlyCreatedDBObject(tb, true);
                        moTransAct.Commit();
                    }//Close Transaction
                }
                using (doc.LockDocument())//resizing
                {
                    using (Transaction moTransAct = db.TransactionManager.StartTransaction())
                    {
                        if (vTableid != ObjectId.Null)
                        {
                            Table tb = (Table)moTransAct.GetObject(vTableid, OpenMode.ForWrite);

                            if (!tb.IsErased)
                            {
                                // Extents are read from the table as added to the drawing. The
                                // scale is the picked width over the generated width, applied
                                // about the insertion point so that corner stays put: a 10-unit
                                // table with a width of 4 is scaled by 0.4.
                                Point3d extMax = tb.GeometricExtents.MaxPoint;

                                Point3d extMin = tb.GeometricExtents.MinPoint;

                                double lenX = width / (extMax.X - extMin.X);
                                double neededX = (extMax.X - extMin.X) * lenX;
                                tb.TransformBy(Matrix3d.Scaling(lenX, new Point3d(insertPoint.X, insertPoint.Y, 0)));
                            }
                        }
                        moTransAct.Commit();
                    }
                }
                // Regenerates the drawing so the new table is redrawn.
                ed.Regen();
            }

            this.Show();



        }
        //----------------------------

        public System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tbExit;
        private System.Windows.Forms.ToolStripButton tbSaveData;
        private System.Windows.Forms.ToolStripButton tbLoadData;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tbAnalyzeData;
        private System.Windows.Forms.ToolStripButton tbInsertTable;
        private System.Windows.Forms.ToolStripButton tbSampleSurfaces;
        private System.Windows.Forms.TabControl tabS1;
        private System.Windows.Forms.TabPage tbpSampleSurfaces;
        private System.Windows.Forms.TabPage tabVolumeAnalysis;
        private System.Windows.Forms.GroupBox grbSampleSurfaces;
        private System.Windows.Forms.ComboBox cmbRegionalFloodSurface;
        private System.Windows.Forms.ComboBox cmbProposedGroundSurface;
        private System.Windows.Forms.ComboBox cmbOriginalGroundSurface;
        private System.Windows.Forms.Label lblRegionalFloodSurface;
        private System.Windows.Forms.Label lblProposedGroundSurface;
        private System.Windows.Forms.Label lblOriginalGroundSurface;
        /// <summary>
        /// Sample grid; its column Names are the keys used by the analysis, the point file and the
        /// precision map.
        /// </summary>
        private System.Windows.Forms.DataGridView dgSampleSurface;
        /// <summary>
        /// Volume table; the export and the drawing table both read it and take its last row as the
        /// total row.
        /// </summary>
        private System.Windows.Forms.DataGridView dgVolumeAnalysis;
        private System.Windows.Forms.Label lblRFVolumesTable;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripButton tbVolumeAnalysisToExcel;
        private System.Windows.Forms.ProgressBar pgrBarSampleSurfaces;
        private System.Windows.Forms.TabPage tabOptions;
        private System.Windows.Forms.GroupBox tabOutputOptions;
        private System.Windows.Forms.GroupBox grbProcessingOptions;
        /// <summary>
        /// Interval size for the analysis; GetStartInterval also reads it straight from its text.
        /// </summary>
        private System.Windows.Forms.TextBox txtRFInc;
        private System.Windows.Forms.Label lblAnalysisIncrement;
        private System.Windows.Forms.TextBox txtOptionsSampleGridSize;
        private System.Windows.Forms.Label lblOptionsSampleGridSize;
        private System.Windows.Forms.Label lvlOptionsDefaultFilename;
        /// <summary>
        /// Create Surface option, checked by default in the designer.
        /// </summary>
        private System.Windows.Forms.CheckBox chkOptionsAddCFSurf;
        private System.Windows.Forms.TextBox txtOptionsSurfaceName;
        private System.Windows.Forms.Label lblOptionsStyle;
        private System.Windows.Forms.ComboBox cmbOptionsStyle;
        private System.Windows.Forms.Label lblTab1ProgressBar;
        private System.Windows.Forms.ProgressBar prgbVolumeAnalysis;
        private System.Windows.Forms.Label lbltxtMaxRFelev;
        /// <summary>
        /// Max RF elevation, set from the grid after sampling or loading and read by
        /// GetStartInterval.
        /// </summary>
        private System.Windows.Forms.TextBox txtMaxRFelev;
        private System.Windows.Forms.DataGridViewTextBoxColumn FromElevation;
        private System.Windows.Forms.DataGridViewTextBoxColumn ToElevation;
        private System.Windows.Forms.DataGridViewTextBoxColumn Cut;
        private System.Windows.Forms.DataGridViewTextBoxColumn Fill;
        private System.Windows.Forms.DataGridViewTextBoxColumn Net;
        private System.Windows.Forms.DataGridViewTextBoxColumn Northing;
        private System.Windows.Forms.DataGridViewTextBoxColumn Easting;
        private System.Windows.Forms.DataGridViewTextBoxColumn OGElev;
        private System.Windows.Forms.DataGridViewTextBoxColumn FGElev;
        private System.Windows.Forms.DataGridViewTextBoxColumn RFElev;
        private System.Windows.Forms.DataGridViewTextBoxColumn Grid;
        /// <summary>
        /// Hidden column holding each sample's depth change below flood; the point file writes it
        /// as the elevation.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Z;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer disposal of the component container, then of the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: builds the toolbar, the three tabs and both grids and wires the
        /// handlers used above. It also sets the start values the handlers read: grid size 3,
        /// increment 0.3, max RF 0, the read-only surface name CFSite and a checked Create Surface
        /// box. Sample columns get display format N3, or N1 for Grid, and Z is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRFVolumes));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tbExit = new System.Windows.Forms.ToolStripButton();
            this.tbSampleSurfaces = new System.Windows.Forms.ToolStripButton();
            this.tbSaveData = new System.Windows.Forms.ToolStripButton();
            this.tbLoadData = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tbAnalyzeData = new System.Windows.Forms.ToolStripButton();
            this.tbVolumeAnalysisToExcel = new System.Windows.Forms.ToolStripButton();
            this.tbInsertTable = new System.Windows.Forms.ToolStripButton();
            this.tabS1 = new System.Windows.Forms.TabControl();
            this.tbpSampleSurfaces = new System.Windows.Forms.TabPage();
            this.grbSampleSurfaces = new System.Windows.Forms.GroupBox();
            this.lblTab1ProgressBar = new System.Windows.Forms.Label();
            this.pgrBarSampleSurfaces = new System.Windows.Forms.ProgressBar();
            this.cmbRegionalFloodSurface = new System.Windows.Forms.ComboBox();
            this.cmbProposedGroundSurface = new System.Windows.Forms.ComboBox();
            this.cmbOriginalGroundSurface = new System.Windows.Forms.ComboBox();
            this.lblRegionalFloodSurface = new System.Windows.Forms.Label();
            this.lblProposedGroundSurface = new System.Windows.Forms.Label();
            this.lblOriginalGroundSurface = new System.Windows.Forms.Label();
            this.dgSampleSurface = new System.Windows.Forms.DataGridView();
            this.Northing = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Easting = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OGElev = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FGElev = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RFElev = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Grid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Z = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabVolumeAnalysis = new System.Windows.Forms.TabPage();
            this.txtMaxRFelev = new System.Windows.Forms.TextBox();
            this.lbltxtMaxRFelev = new System.Windows.Forms.Label();
            this.prgbVolumeAnalysis = new System.Windows.Forms.ProgressBar();
            this.dgVolumeAnalysis = new System.Windows.Forms.DataGridView();
            this.FromElevation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ToElevation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cut = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Fill = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Net = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblRFVolumesTable = new System.Windows.Forms.Label();
            this.tabOptions = new System.Windows.Forms.TabPage();
            this.tabOutputOptions = new System.Windows.Forms.GroupBox();
            this.lblOptionsStyle = new System.Windows.Forms.Label();
            this.cmbOptionsStyle = new System.Windows.Forms.ComboBox();
            this.txtOptionsSurfaceName = new System.Windows.Forms.TextBox();
            this.lvlOptionsDefaultFilename = new System.Windows.Forms.Label();
            this.chkOptionsAddCFSurf = new System.Windows.Forms.CheckBox();
            this.grbProcessingOptions = new System.Windows.Forms.GroupBox();
            this.txtRFInc = new System.Windows.Forms.TextBox();
            this.lblAnalysisIncrement = new System.Windows.Forms.Label();
            this.txtOptionsSampleGridSize = new System.Windows.Forms.TextBox();
            this.lblOptionsSampleGridSize = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1.SuspendLayout();
            this.tabS1.SuspendLayout();
            this.tbpSampleSurfaces.SuspendLayout();
            this.grbSampleSurfaces.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgSampleSurface)).BeginInit();
            this.tabVolumeAnalysis.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgVolumeAnalysis)).BeginInit();
            this.tabOptions.SuspendLayout();
            this.tabOutputOptions.SuspendLayout();
            this.grbProcessingOptions.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbExit,
            this.tbSampleSurfaces,
            this.tbSaveData,
            this.tbLoadData,
            this.toolStripSeparator2,
            this.tbAnalyzeData,
            this.tbVolumeAnalysisToExcel,
            this.tbInsertTable});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(746, 39);
            this.toolStrip1.TabIndex = 19;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tbExit
            // 
            this.tbExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbExit.Image = ((System.Drawing.Image)(resources.GetObject("tbExit.Image")));
            this.tbExit.ImageTransparentColor = System.Drawing.Color.White;
            this.tbExit.Name = "tbExit";
            this.tbExit.Size = new System.Drawing.Size(36, 36);
            this.tbExit.Text = "Exit";
            this.tbExit.Click += new System.EventHandler(this.tbExit_Click);
            // 
            // tbSampleSurfaces
            // 
            this.tbSampleSurfaces.BackColor = System.Drawing.SystemColors.Control;
            this.tbSampleSurfaces.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbSampleSurfaces.Image = global::NorriLix.DirtDemon.Properties.Resources.SSM_PROCESS_VOUME_SURFACE;
            this.tbSampleSurfaces.ImageTransparentColor = System.Drawing.Color.White;
            this.tbSampleSurfaces.Name = "tbSampleSurfaces";
            this.tbSampleSurfaces.Size = new System.Drawing.Size(36, 36);
            this.tbSampleSurfaces.Text = "Sample Surfaces";
            this.tbSampleSurfaces.ToolTipText = "Sample Surfaces";
            this.tbSampleSurfaces.Click += new System.EventHandler(this.tbSampleSurfaces_Click);
            // 
            // tbSaveData
            // 
            this.tbSaveData.BackColor = System.Drawing.SystemColors.Control;
            this.tbSaveData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbSaveData.Image = global::NorriLix.DirtDemon.Properties.Resources.SSM_SAVE;
            this.tbSaveData.ImageTransparentColor = System.Drawing.Color.White;
            this.tbSaveData.Name = "tbSaveData";
            this.tbSaveData.Size = new System.Drawing.Size(36, 36);
            this.tbSaveData.Text = "Save Data";
            this.tbSaveData.ToolTipText = "Save Data";
            this.tbSaveData.Click += new System.EventHandler(this.tbSaveData_Click);
            // 
            // tbLoadData
            // 
            this.tbLoadData.BackColor = System.Drawing.SystemColors.Control;
            this.tbLoadData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbLoadData.Image = global::NorriLix.DirtDemon.Properties.Resources.SSM_LOAD;
            this.tbLoadData.ImageTransparentColor = System.Drawing.Color.White;
            this.tbLoadData.Name = "tbLoadData";
            this.tbLoadData.Size = new System.Drawing.Size(36, 36);
            this.tbLoadData.Text = "Load Data";
            this.tbLoadData.ToolTipText = "Load Data";
            this.tbLoadData.Click += new System.EventHandler(this.tbLoadData_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 23);
            // 
            // tbAnalyzeData
            // 
            this.tbAnalyzeData.BackColor = System.Drawing.SystemColors.Control;
            this.tbAnalyzeData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbAnalyzeData.Image = global::NorriLix.DirtDemon.Properties.Resources.SSM_PROCESS_VOUME_ANALYSIS_SURFACE;
            this.tbAnalyzeData.ImageTransparentColor = System.Drawing.Color.White;
            this.tbAnalyzeData.Name = "tbAnalyzeData";
            this.tbAnalyzeData.Size = new System.Drawing.Size(36, 36);
            this.tbAnalyzeData.Text = "Analyze Data";
            this.tbAnalyzeData.ToolTipText = "Analyze Data";
            this.tbAnalyzeData.Click += new System.EventHandler(this.tbAnalyzeData_Click);
            // 
            // tbVolumeAnalysisToExcel
            // 
            this.tbVolumeAnalysisToExcel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbVolumeAnalysisToExcel.Image = global::NorriLix.DirtDemon.Properties.Resources.SSM_EXCELFILCUT;
            this.tbVolumeAnalysisToExcel.ImageTransparentColor = System.Drawing.Color.White;
            this.tbVolumeAnalysisToExcel.Name = "tbVolumeAnalysisToExcel";
            this.tbVolumeAnalysisToExcel.Size = new System.Drawing.Size(36, 36);
            this.tbVolumeAnalysisToExcel.Text = "Volume Analysis to Excel";
            this.tbVolumeAnalysisToExcel.Click += new System.EventHandler(this.tbVolumeAnalysisToExcel_Click);
            // 
            // tbInsertTable
            // 
            this.tbInsertTable.BackColor = System.Drawing.SystemColors.Control;
            this.tbInsertTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbInsertTable.Image = global::NorriLix.DirtDemon.Properties.Resources.SSM_CREATE_AUTOCAD_TABLE;
            this.tbInsertTable.ImageTransparentColor = System.Drawing.Color.White;
            this.tbInsertTable.Name = "tbInsertTable";
            this.tbInsertTable.Size = new System.Drawing.Size(36, 36);
            this.tbInsertTable.Text = "Insert Analysis Table To Drawings";
            this.tbInsertTable.ToolTipText = "Insert Analysis Table To Drawings";
            this.tbInsertTable.Click += new System.EventHandler(this.tbInsertTable_Click);
            // 
            // tabS1
            // 
            this.tabS1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabS1.Controls.Add(this.tbpSampleSurfaces);
            this.tabS1.Controls.Add(this.tabVolumeAnalysis);
            this.tabS1.Controls.Add(this.tabOptions);
            this.tabS1.Location = new System.Drawing.Point(0, 42);
            this.tabS1.Name = "tabS1";
            this.tabS1.SelectedIndex = 0;
            this.tabS1.Size = new System.Drawing.Size(746, 495);
            this.tabS1.TabIndex = 20;
            // 
            // tbpSampleSurfaces
            // 
            this.tbpSampleSurfaces.Controls.Add(this.grbSampleSurfaces);
            this.tbpSampleSurfaces.Controls.Add(this.dgSampleSurface);
            this.tbpSampleSurfaces.Location = new System.Drawing.Point(4, 22);
            this.tbpSampleSurfaces.Name = "tbpSampleSurfaces";
            this.tbpSampleSurfaces.Padding = new System.Windows.Forms.Padding(3);
            this.tbpSampleSurfaces.Size = new System.Drawing.Size(738, 469);
            this.tbpSampleSurfaces.TabIndex = 0;
            this.tbpSampleSurfaces.Text = "Sample Surfaces";
            this.tbpSampleSurfaces.UseVisualStyleBackColor = true;
            // 
            // grbSampleSurfaces
            // 
            this.grbSampleSurfaces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbSampleSurfaces.Controls.Add(this.lblTab1ProgressBar);
            this.grbSampleSurfaces.Controls.Add(this.pgrBarSampleSurfaces);
            this.grbSampleSurfaces.Controls.Add(this.cmbRegionalFloodSurface);
            this.grbSampleSurfaces.Controls.Add(this.cmbProposedGroundSurface);
            this.grbSampleSurfaces.Controls.Add(this.cmbOriginalGroundSurface);
            this.grbSampleSurfaces.Controls.Add(this.lblRegionalFloodSurface);
            this.grbSampleSurfaces.Controls.Add(this.lblProposedGroundSurface);
            this.grbSampleSurfaces.Controls.Add(this.lblOriginalGroundSurface);
            this.grbSampleSurfaces.Location = new System.Drawing.Point(0, 3);
            this.grbSampleSurfaces.Name = "grbSampleSurfaces";
            this.grbSampleSurfaces.Size = new System.Drawing.Size(736, 82);
            this.grbSampleSurfaces.TabIndex = 1;
            this.grbSampleSurfaces.TabStop = false;
            this.grbSampleSurfaces.Text = "Select Surface to Sample";
            // 
            // lblTab1ProgressBar
            // 
            this.lblTab1ProgressBar.AutoSize = true;
            this.lblTab1ProgressBar.Cursor = System.Windows.Forms.Cursors.No;
            this.lblTab1ProgressBar.Location = new System.Drawing.Point(653, 50);
            this.lblTab1ProgressBar.Name = "lblTab1ProgressBar";
            this.lblTab1ProgressBar.Size = new System.Drawing.Size(0, 13);
            this.lblTab1ProgressBar.TabIndex = 29;
            // 
            // pgrBarSampleSurfaces
            // 
            this.pgrBarSampleSurfaces.Location = new System.Drawing.Point(6, 71);
            this.pgrBarSampleSurfaces.Name = "pgrBarSampleSurfaces";
            this.pgrBarSampleSurfaces.Size = new System.Drawing.Size(814, 5);
            this.pgrBarSampleSurfaces.TabIndex = 22;
            this.pgrBarSampleSurfaces.Visible = false;
            // 
            // cmbRegionalFloodSurface
            // 
            this.cmbRegionalFloodSurface.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmbRegionalFloodSurface.FormattingEnabled = true;
            this.cmbRegionalFloodSurface.Location = new System.Drawing.Point(426, 42);
            this.cmbRegionalFloodSurface.Name = "cmbRegionalFloodSurface";
            this.cmbRegionalFloodSurface.Size = new System.Drawing.Size(204, 21);
            this.cmbRegionalFloodSurface.TabIndex = 28;
            // 
            // cmbProposedGroundSurface
            // 
            this.cmbProposedGroundSurface.FormattingEnabled = true;
            this.cmbProposedGroundSurface.Location = new System.Drawing.Point(216, 42);
            this.cmbProposedGroundSurface.Name = "cmbProposedGroundSurface";
            this.cmbProposedGroundSurface.Size = new System.Drawing.Size(204, 21);
            this.cmbProposedGroundSurface.TabIndex = 27;
            // 
            // cmbOriginalGroundSurface
            // 
            this.cmbOriginalGroundSurface.FormattingEnabled = true;
            this.cmbOriginalGroundSurface.Location = new System.Drawing.Point(6, 42);
            this.cmbOriginalGroundSurface.Name = "cmbOriginalGroundSurface";
            this.cmbOriginalGroundSurface.Size = new System.Drawing.Size(204, 21);
            this.cmbOriginalGroundSurface.TabIndex = 26;
            // 
            // lblRegionalFloodSurface
            // 
            this.lblRegionalFloodSurface.AutoSize = true;
            this.lblRegionalFloodSurface.Location = new System.Drawing.Point(423, 26);
            this.lblRegionalFloodSurface.Name = "lblRegionalFloodSurface";
            this.lblRegionalFloodSurface.Size = new System.Drawing.Size(118, 13);
            this.lblRegionalFloodSurface.TabIndex = 21;
            this.lblRegionalFloodSurface.Text = "Regional Flood Surface";
            // 
            // lblProposedGroundSurface
            // 
            this.lblProposedGroundSurface.AutoSize = true;
            this.lblProposedGroundSurface.Location = new System.Drawing.Point(213, 26);
            this.lblProposedGroundSurface.Name = "lblProposedGroundSurface";
            this.lblProposedGroundSurface.Size = new System.Drawing.Size(130, 13);
            this.lblProposedGroundSurface.TabIndex = 22;
            this.lblProposedGroundSurface.Text = "Proposed Ground Surface";
            // 
            // lblOriginalGroundSurface
            // 
            this.lblOriginalGroundSurface.AutoSize = true;
            this.lblOriginalGroundSurface.Location = new System.Drawing.Point(6, 26);
            this.lblOriginalGroundSurface.Name = "lblOriginalGroundSurface";
            this.lblOriginalGroundSurface.Size = new System.Drawing.Size(120, 13);
            this.lblOriginalGroundSurface.TabIndex = 23;
            this.lblOriginalGroundSurface.Text = "Original Ground Surface";
            // 
            // dgSampleSurface
            // 
            this.dgSampleSurface.AllowUserToAddRows = false;
            this.dgSampleSurface.AllowUserToDeleteRows = false;
            this.dgSampleSurface.AllowUserToResizeRows = false;
            this.dgSampleSurface.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgSampleSurface.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgSampleSurface.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgSampleSurface.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Northing,
            this.Easting,
            this.OGElev,
            this.FGElev,
            this.RFElev,
            this.Grid,
            this.Z});
            this.dgSampleSurface.Location = new System.Drawing.Point(0, 91);
            this.dgSampleSurface.Name = "dgSampleSurface";
            this.dgSampleSurface.ReadOnly = true;
            this.dgSampleSurface.RowHeadersVisible = false;
            this.dgSampleSurface.Size = new System.Drawing.Size(736, 378);
            this.dgSampleSurface.TabIndex = 0;
            this.dgSampleSurface.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgSampleSurface_CellFormatting);
            // 
            // Northing
            // 
            this.Northing.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.Format = "N3";
            dataGridViewCellStyle1.NullValue = "0";
            this.Northing.DefaultCellStyle = dataGridViewCellStyle1;
            this.Northing.HeaderText = "Northing";
            this.Northing.Name = "Northing";
            this.Northing.ReadOnly = true;
            this.Northing.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Northing.ToolTipText = "Northing";
            // 
            // Easting
            // 
            this.Easting.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.Format = "N3";
            dataGridViewCellStyle2.NullValue = "0";
            this.Easting.DefaultCellStyle = dataGridViewCellStyle2;
            this.Easting.HeaderText = "Easting";
            this.Easting.Name = "Easting";
            this.Easting.ReadOnly = true;
            this.Easting.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Easting.ToolTipText = "Easting";
            // 
            // OGElev
            // 
            this.OGElev.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.Format = "N3";
            dataGridViewCellStyle3.NullValue = "0";
            this.OGElev.DefaultCellStyle = dataGridViewCellStyle3;
            this.OGElev.HeaderText = "OG Elev";
            this.OGElev.Name = "OGElev";
            this.OGElev.ReadOnly = true;
            this.OGElev.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.OGElev.ToolTipText = "OG Elev";
            // 
            // FGElev
            // 
            this.FGElev.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.Format = "N3";
            dataGridViewCellStyle4.NullValue = "0";
            this.FGElev.DefaultCellStyle = dataGridViewCellStyle4;
            this.FGElev.HeaderText = "FG Elev";
            this.FGElev.Name = "FGElev";
            this.FGElev.ReadOnly = true;
            this.FGElev.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.FGElev.ToolTipText = "FG Elev";
            // 
            // RFElev
            // 
            this.RFElev.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle5.Format = "N3";
            dataGridViewCellStyle5.NullValue = "0";
            this.RFElev.DefaultCellStyle = dataGridViewCellStyle5;
            this.RFElev.HeaderText = "RF Elev";
            this.RFElev.Name = "RFElev";
            this.RFElev.ReadOnly = true;
            this.RFElev.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.RFElev.ToolTipText = "RF Elev";
            // 
            // Grid
            // 
            this.Grid.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.Format = "N1";
            dataGridViewCellStyle6.NullValue = "1";
            this.Grid.DefaultCellStyle = dataGridViewCellStyle6;
            this.Grid.HeaderText = "Grid";
            this.Grid.Name = "Grid";
            this.Grid.ReadOnly = true;
            this.Grid.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Grid.ToolTipText = "Grid";
            // 
            // Z
            // 
            this.Z.HeaderText = "Z";
            this.Z.Name = "Z";
            this.Z.ReadOnly = true;
            this.Z.ToolTipText = "Z";
            this.Z.Visible = false;
            // 
            // tabVolumeAnalysis
            // 
            this.tabVolumeAnalysis.Controls.Add(this.txtMaxRFelev);
            this.tabVolumeAnalysis.Controls.Add(this.lbltxtMaxRFelev);
            this.tabVolumeAnalysis.Controls.Add(this.prgbVolumeAnalysis);
            this.tabVolumeAnalysis.Controls.Add(this.dgVolumeAnalysis);
            this.tabVolumeAnalysis.Controls.Add(this.lblRFVolumesTable);
            this.tabVolumeAnalysis.Location = new System.Drawing.Point(4, 22);
            this.tabVolumeAnalysis.Name = "tabVolumeAnalysis";
            this.tabVolumeAnalysis.Padding = new System.Windows.Forms.Padding(3);
            this.tabVolumeAnalysis.Size = new System.Drawing.Size(738, 469);
            this.tabVolumeAnalysis.TabIndex = 1;
            this.tabVolumeAnalysis.Text = "Volume Analysis";
            this.tabVolumeAnalysis.UseVisualStyleBackColor = true;
            // 
            // txtMaxRFelev
            // 
            this.txtMaxRFelev.Location = new System.Drawing.Point(258, 8);
            this.txtMaxRFelev.Name = "txtMaxRFelev";
            this.txtMaxRFelev.Size = new System.Drawing.Size(100, 20);
            this.txtMaxRFelev.TabIndex = 25;
            this.txtMaxRFelev.Text = "0";
            this.txtMaxRFelev.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtMaxRFelev.TextChanged += new System.EventHandler(this.txtMaxRFelev_TextChanged);
            this.txtMaxRFelev.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMaxRFelev_KeyPress);
            // 
            // lbltxtMaxRFelev
            // 
            this.lbltxtMaxRFelev.AutoSize = true;
            this.lbltxtMaxRFelev.Location = new System.Drawing.Point(161, 12);
            this.lbltxtMaxRFelev.Name = "lbltxtMaxRFelev";
            this.lbltxtMaxRFelev.Size = new System.Drawing.Size(91, 13);
            this.lbltxtMaxRFelev.TabIndex = 24;
            this.lbltxtMaxRFelev.Text = "Max RF Elevation";
            // 
            // prgbVolumeAnalysis
            // 
            this.prgbVolumeAnalysis.Location = new System.Drawing.Point(3, 34);
            this.prgbVolumeAnalysis.Name = "prgbVolumeAnalysis";
            this.prgbVolumeAnalysis.Size = new System.Drawing.Size(825, 5);
            this.prgbVolumeAnalysis.TabIndex = 23;
            this.prgbVolumeAnalysis.Visible = false;
            // 
            // dgVolumeAnalysis
            // 
            this.dgVolumeAnalysis.AllowUserToAddRows = false;
            this.dgVolumeAnalysis.AllowUserToDeleteRows = false;
            this.dgVolumeAnalysis.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgVolumeAnalysis.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgVolumeAnalysis.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgVolumeAnalysis.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FromElevation,
            this.ToElevation,
            this.Cut,
            this.Fill,
            this.Net});
            this.dgVolumeAnalysis.Location = new System.Drawing.Point(1, 45);
            this.dgVolumeAnalysis.Name = "dgVolumeAnalysis";
            this.dgVolumeAnalysis.ReadOnly = true;
            this.dgVolumeAnalysis.RowHeadersVisible = false;
            this.dgVolumeAnalysis.Size = new System.Drawing.Size(734, 422);
            this.dgVolumeAnalysis.TabIndex = 1;
            // 
            // FromElevation
            // 
            this.FromElevation.HeaderText = "From Elevation";
            this.FromElevation.Name = "FromElevation";
            this.FromElevation.ReadOnly = true;
            this.FromElevation.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // ToElevation
            // 
            this.ToElevation.HeaderText = "To Elevation";
            this.ToElevation.Name = "ToElevation";
            this.ToElevation.ReadOnly = true;
            // 
            // Cut
            // 
            this.Cut.HeaderText = "Cut";
            this.Cut.Name = "Cut";
            this.Cut.ReadOnly = true;
            // 
            // Fill
            // 
            this.Fill.HeaderText = "Fill";
            this.Fill.Name = "Fill";
            this.Fill.ReadOnly = true;
            // 
            // Net
            // 
            this.Net.HeaderText = "Net";
            this.Net.Name = "Net";
            this.Net.ReadOnly = true;
            // 
            // lblRFVolumesTable
            // 
            this.lblRFVolumesTable.AutoSize = true;
            this.lblRFVolumesTable.Location = new System.Drawing.Point(6, 12);
            this.lblRFVolumesTable.Name = "lblRFVolumesTable";
            this.lblRFVolumesTable.Size = new System.Drawing.Size(94, 13);
            this.lblRFVolumesTable.TabIndex = 0;
            this.lblRFVolumesTable.Text = "RF Volumes Table";
            // 
            // tabOptions
            // 
            this.tabOptions.Controls.Add(this.tabOutputOptions);
            this.tabOptions.Controls.Add(this.grbProcessingOptions);
            this.tabOptions.Location = new System.Drawing.Point(4, 22);
            this.tabOptions.Name = "tabOptions";
            this.tabOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tabOptions.Size = new System.Drawing.Size(738, 469);
            this.tabOptions.TabIndex = 2;
            this.tabOptions.Text = "Options";
            this.tabOptions.UseVisualStyleBackColor = true;
            // 
            // tabOutputOptions
            // 
            this.tabOutputOptions.Controls.Add(this.lblOptionsStyle);
            this.tabOutputOptions.Controls.Add(this.cmbOptionsStyle);
            this.tabOutputOptions.Controls.Add(this.txtOptionsSurfaceName);
            this.tabOutputOptions.Controls.Add(this.lvlOptionsDefaultFilename);
            this.tabOutputOptions.Controls.Add(this.chkOptionsAddCFSurf);
            this.tabOutputOptions.Location = new System.Drawing.Point(8, 102);
            this.tabOutputOptions.Name = "tabOutputOptions";
            this.tabOutputOptions.Size = new System.Drawing.Size(812, 163);
            this.tabOutputOptions.TabIndex = 0;
            this.tabOutputOptions.TabStop = false;
            this.tabOutputOptions.Text = "Output Options";
            // 
            // lblOptionsStyle
            // 
            this.lblOptionsStyle.AutoSize = true;
            this.lblOptionsStyle.Location = new System.Drawing.Point(26, 104);
            this.lblOptionsStyle.Name = "lblOptionsStyle";
            this.lblOptionsStyle.Size = new System.Drawing.Size(30, 13);
            this.lblOptionsStyle.TabIndex = 36;
            this.lblOptionsStyle.Text = "Style";
            // 
            // cmbOptionsStyle
            // 
            this.cmbOptionsStyle.FormattingEnabled = true;
            this.cmbOptionsStyle.Location = new System.Drawing.Point(27, 120);
            this.cmbOptionsStyle.Name = "cmbOptionsStyle";
            this.cmbOptionsStyle.Size = new System.Drawing.Size(355, 21);
            this.cmbOptionsStyle.TabIndex = 35;
            // 
            // txtOptionsSurfaceName
            // 
            this.txtOptionsSurfaceName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOptionsSurfaceName.Location = new System.Drawing.Point(29, 71);
            this.txtOptionsSurfaceName.Name = "txtOptionsSurfaceName";
            this.txtOptionsSurfaceName.ReadOnly = true;
            this.txtOptionsSurfaceName.Size = new System.Drawing.Size(353, 20);
            this.txtOptionsSurfaceName.TabIndex = 34;
            this.txtOptionsSurfaceName.Text = "CFSite";
            // 
            // lvlOptionsDefaultFilename
            // 
            this.lvlOptionsDefaultFilename.AutoSize = true;
            this.lvlOptionsDefaultFilename.Location = new System.Drawing.Point(24, 55);
            this.lvlOptionsDefaultFilename.Name = "lvlOptionsDefaultFilename";
            this.lvlOptionsDefaultFilename.Size = new System.Drawing.Size(75, 13);
            this.lvlOptionsDefaultFilename.TabIndex = 1;
            this.lvlOptionsDefaultFilename.Text = "Default Name:";
            // 
            // chkOptionsAddCFSurf
            // 
            this.chkOptionsAddCFSurf.AutoSize = true;
            this.chkOptionsAddCFSurf.Checked = true;
            this.chkOptionsAddCFSurf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkOptionsAddCFSurf.Location = new System.Drawing.Point(9, 19);
            this.chkOptionsAddCFSurf.Name = "chkOptionsAddCFSurf";
            this.chkOptionsAddCFSurf.Size = new System.Drawing.Size(271, 17);
            this.chkOptionsAddCFSurf.TabIndex = 0;
            this.chkOptionsAddCFSurf.Text = "Create a CutFill Surface (Below Floodplain) Data File";
            this.chkOptionsAddCFSurf.UseVisualStyleBackColor = true;
            // 
            // grbProcessingOptions
            // 
            this.grbProcessingOptions.Controls.Add(this.txtRFInc);
            this.grbProcessingOptions.Controls.Add(this.lblAnalysisIncrement);
            this.grbProcessingOptions.Controls.Add(this.txtOptionsSampleGridSize);
            this.grbProcessingOptions.Controls.Add(this.lblOptionsSampleGridSize);
            this.grbProcessingOptions.Location = new System.Drawing.Point(8, 6);
            this.grbProcessingOptions.Name = "grbProcessingOptions";
            this.grbProcessingOptions.Size = new System.Drawing.Size(812, 90);
            this.grbProcessingOptions.TabIndex = 0;
            this.grbProcessingOptions.TabStop = false;
            this.grbProcessingOptions.Text = "Processing Options";
            // 
            // txtRFInc
            // 
            this.txtRFInc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRFInc.Location = new System.Drawing.Point(107, 55);
            this.txtRFInc.Name = "txtRFInc";
            this.txtRFInc.Size = new System.Drawing.Size(84, 20);
            this.txtRFInc.TabIndex = 33;
            this.txtRFInc.Text = "0.3";
            this.txtRFInc.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtRFInc.TextChanged += new System.EventHandler(this.txtOptionsAnalysisIncrement_TextChanged);
            this.txtRFInc.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtOptionsAnalysisIncrement_KeyPress);
            // 
            // lblAnalysisIncrement
            // 
            this.lblAnalysisIncrement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAnalysisIncrement.AutoSize = true;
            this.lblAnalysisIncrement.Location = new System.Drawing.Point(6, 59);
            this.lblAnalysisIncrement.Name = "lblAnalysisIncrement";
            this.lblAnalysisIncrement.Size = new System.Drawing.Size(95, 13);
            this.lblAnalysisIncrement.TabIndex = 32;
            this.lblAnalysisIncrement.Text = "Analysis Increment";
            // 
            // txtOptionsSampleGridSize
            // 
            this.txtOptionsSampleGridSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOptionsSampleGridSize.Location = new System.Drawing.Point(107, 24);
            this.txtOptionsSampleGridSize.Name = "txtOptionsSampleGridSize";
            this.txtOptionsSampleGridSize.Size = new System.Drawing.Size(84, 20);
            this.txtOptionsSampleGridSize.TabIndex = 30;
            this.txtOptionsSampleGridSize.Text = "3";
            this.txtOptionsSampleGridSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtOptionsSampleGridSize.TextChanged += new System.EventHandler(this.txtOptionsSampleGridSize_TextChanged);
            this.txtOptionsSampleGridSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtOptionsSampleGridSize_KeyPress);
            // 
            // lblOptionsSampleGridSize
            // 
            this.lblOptionsSampleGridSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOptionsSampleGridSize.AutoSize = true;
            this.lblOptionsSampleGridSize.Location = new System.Drawing.Point(6, 28);
            this.lblOptionsSampleGridSize.Name = "lblOptionsSampleGridSize";
            this.lblOptionsSampleGridSize.Size = new System.Drawing.Size(87, 13);
            this.lblOptionsSampleGridSize.TabIndex = 31;
            this.lblOptionsSampleGridSize.Text = "Sample Grid Size";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 538);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip1.Size = new System.Drawing.Size(746, 22);
            this.statusStrip1.TabIndex = 21;
            this.statusStrip1.Text = "12345678";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(61, 17);
            this.toolStripStatusLabel1.Text = "123456789";
            // 
            // frmRFVolumes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(746, 560);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabS1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmRFVolumes";
            this.ShowIcon = false;
            this.Text = "SWMTools featuring RFVolumes";
            this.Load += new System.EventHandler(this.frmRFVolumes_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabS1.ResumeLayout(false);
            this.tbpSampleSurfaces.ResumeLayout(false);
            this.grbSampleSurfaces.ResumeLayout(false);
            this.grbSampleSurfaces.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgSampleSurface)).EndInit();
            this.tabVolumeAnalysis.ResumeLayout(false);
            this.tabVolumeAnalysis.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgVolumeAnalysis)).EndInit();
            this.tabOptions.ResumeLayout(false);
            this.tabOutputOptions.ResumeLayout(false);
            this.tabOutputOptions.PerformLayout();
            this.grbProcessingOptions.ResumeLayout(false);
            this.grbProcessingOptions.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
