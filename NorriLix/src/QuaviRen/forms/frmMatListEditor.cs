/*
 * Edits a library of material lists kept in one XML file, where each row of a single DataTable is
 * one layer tagged with the name of the list it belongs to. FillUpMatLib loads the file into dt,
 * converts thicknesses to the drawing's unit system, binds dt to the grid through bs and fills the
 * list box with the distinct list names; choosing a name filters the grid to that list's layers
 * and recomputes the summed depth. Layer edits change dt in memory and clear qSaved until qSave
 * writes dt back, while rename, copy, import, open and save-as rewrite or switch the file and then
 * reload everything through fullReFill. The ind column must match each row's position in dt,
 * because the grid handlers use it to find rows, so every step that adds, removes or moves rows
 * ends by renumbering it with indexUdpdate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace QuaviRen.forms
{
    public partial class frmMatListEditor : Form
    {
        /// <summary>
        /// Holds the layers of every list at once; the grid sees one list through bs's filter.
        /// Column positions are fixed and read by index below: 0 ind, 1 listName, 2 Name, 3 Units,
        /// 4 Thickness.
        /// </summary>
        public DataTable dt = new DataTable();
        /// <summary>
        /// Sits between dt and the grid so FilterDg can narrow the view to one list without
        /// touching the rows in dt.
        /// </summary>
        public BindingSource bs = new BindingSource();
        /// <summary>
        /// Container that ReadXml fills and qSave writes; the table with its typed columns is added
        /// before reading so values load as Int32, String and Double.
        /// </summary>
        public DataSet dataSet = new DataSet();
        /// <summary>
        /// True right after a load or save; edits set it false, and FormClosing offers to save only
        /// while it is false.
        /// </summary>
        public bool qSaved = false;
        /// <summary>
        /// Entries of three names, original, previous and current, appended or updated by
        /// btnRename_Click and cleared each time the form loads.
        /// </summary>
        public List<List<string>> matRename = new List<List<string>>();
        /// <summary>
        /// Set false by fullReFill while it tears down and rebuilds the grid, so the grid handlers
        /// guarded by it do nothing against a half-cleared table; set true again when the reload
        /// ends.
        /// </summary>
        public bool pass = true;
        public frmMatListEditor()
        {
            InitializeComponent();

        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Resets rename tracking, loads the library, then picks the depth label's unit from the
        /// MEASUREMENT variable: 1 gives metres; any other value, or text that doesn't parse
        /// (TryParse then leaves 0), gives feet, matching the divisor UpdateCalcPreGrade uses.
        /// </summary>
        private void frmMatListEditor_Load(object sender, EventArgs e)
        {
            matRename.Clear();
            FillUpMatLib();

            Int32 Measurement;
            string mes = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString();
            if (Int32.TryParse(mes, out Measurement))
                Measurement = (Measurement == 1) ? 1 : 0;

            if (Measurement == 1)
                lblCPD.Text = "Calculated Pregrade Depth (m):";
            else
                lblCPD.Text = "Calculated Pregrade Depth (ft):";
        }
        /// <summary>
        /// Rebuilds the whole editor from the library file: fresh tables, read, unit conversion,
        /// renumbering, binding, column setup and list box refill. It ends with qSaved true, since
        /// dt now matches the file apart from the unit conversion.
        /// </summary>
        public void FillUpMatLib()
        {
            // New objects on each call so a reload never appends to earlier tables; bs keeps
            // pointing at the previous dt until it is rebound further down.
            dt = new DataTable();
            dataSet = new DataSet();
            dgMatList.Rows.Clear();

            Type TypInt = Type.GetType("System.Int32");
            Type TypStr = Type.GetType("System.String");
            Type TypDbl = Type.GetType("System.Double");

            // The schema is declared before reading so ReadXml fills typed columns in this fixed
            // order; GetDTofMaterialLsFromLibFile declares the same five columns and the two must
            // stay in step.
            dt.Columns.Add(new DataColumn
            {
                ColumnName = "ind",
                Caption = "ind",
                DataType = TypInt
            });
            dt.Columns.Add(new DataColumn
            {
                ColumnName = "listName",
                Caption = "listName",
                DataType = TypStr
            });
            dt.Columns.Add(new DataColumn
            {
                ColumnName = "Name",
                Caption = "Name",
                DataType = TypStr
            });
            dt.Columns.Add(new DataColumn
            {
                ColumnName = "Units",
                Caption = "Units",
                DataType = TypStr
            });
            dt.Columns.Add(new DataColumn
            {
                ColumnName = "Thickness",
                Caption = "Thickness(mm)",
                DataType = TypDbl
            });

            dataSet.Tables.Add(dt);

            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");
            try
            {
                // Any failure to read the configured file, such as it not existing, falls back to
                // copying DefaultMaterialList.xml from the assembly's folder onto that path and
                // reading the copy. File.Copy without overwrite throws when the target already
                // exists, so an existing but unreadable file ends the method with that exception.
                dataSet.ReadXml(fileMatLib);
            }
            catch
            {
                string foldMatLib = System.IO.Path.Combine(Common.Functions.GetDllPath(typeof(frmMatListEditor).Assembly), "DefaultMaterialList.xml");
                System.IO.File.Copy(foldMatLib, fileMatLib);
                dataSet.ReadXml(fileMatLib);

            }

            Int32 Measurement;
            string mes = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString();
            if (Int32.TryParse(mes, out Measurement))
                Measurement = (Measurement == 1) ? 1 : 0;

            // Converts rows whose unit belongs to the other system. Metric drawing, "sq.y" row
            // with 4: 4 × 25.4 = 101.6, rounded to 102, unit "sq.m". Imperial drawing, "cu.m" row
            // with 150: 150 / 25.4 = 5.905…, rounded to 5.9, unit "cu.y". The first three
            // characters of the unit are kept before the new suffix.
            foreach (DataRow r in dt.Rows)
            {
                string strUnits = r[3].ToString();
                if (Measurement == 1 && strUnits.Contains("y"))
                {
                    double Thkss = double.Parse(r[4].ToString());
                    Thkss = Math.Round(Thkss * 25.4, 0);//mmm
                    // The converted number replaces the stored one in dt, so Thickness holds
                    // millimetres in a metric drawing and inches in an imperial one, and a later
                    // qSave writes it that way.
                    r[4] = Thkss;
                    r[3] = strUnits.Substring(0, 3) + "m";
                }
                else if (Measurement == 0 && strUnits.Contains("m"))
                {
                    double Thkss = double.Parse(r[4].ToString());
                    Thkss = Math.Round(Thkss / 25.4, 1);//" inc"
                    r[4] = Thkss;
                    r[3] = strUnits.Substring(0, 3) + "y";
                }
            }


            // Rename, copy and import write the file with stale ind values, so they are renumbered.
            indexUdpdate();
            // Binding after renumbering means the first view already has correct ind values; the
            // grid generates its columns from dt in column order, which is why Cells[0], [1], [3]
            // and [4] line up with ind, listName, Units and Thickness.
            bs.DataSource = dt;
            this.dgMatList.DataSource = bs;


            // These two columns stay in the grid, only hidden, because the handlers read ind from
            // cell 0 and UserAddedRow writes the list name into cell 1.
            dgMatList.Columns["ind"].Visible = false;
            dgMatList.Columns["listName"].Visible = false;

            dgMatList.Columns["Name"].Width = 180;
            dgMatList.Columns["Units"].Width = 60;
            dgMatList.Columns["Thickness"].Width = 180;

            //not sort with click colum name for grid
            for (int i = 0; this.dgMatList.Columns.Count > i; i++)
            {
                this.dgMatList.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Clearing the items drops the selection to -1, so setting index 0 raises
            // SelectedIndexChanged, which filters the grid and updates the total. With no names
            // the selection stays -1 and no event is raised.
            this.lstB_MLName.Items.Clear();
            lstB_MLName.Items.AddRange(this.GetMatLs().ToArray());
            if (this.lstB_MLName.Items.Count > 0)
                this.lstB_MLName.SelectedIndex = 0;
            else
                this.lstB_MLName.SelectedIndex = -1;

            // Repeats the lock from lstB_MLName_SelectedIndexChanged because with an empty list
            // box that handler is not raised.
            if (this.lstB_MLName.SelectedIndex == -1 || this.lstB_MLName.SelectedItem.ToString() == "")
            {
                System.Windows.Forms.MessageBox.Show("Please Create New Materials List \nOtherwise grid will be locked");
                dgMatList.Enabled = false;
            }
            else
                dgMatList.Enabled = true;

            qSaved = true;

        }
        
        /// <summary>
        /// Shows only the selected list's layers and turns each shown Units cell into a drop-down.
        /// The name goes into a RowFilter expression, so single quotes are doubled: O'Neil becomes
        /// 'O''Neil'. With nothing selected Convert.ToString gives "", which shows only rows whose
        /// listName is empty.
        /// </summary>
        public void FilterDg()
        {
            // filter dt with MLname
            string listMl = Convert.ToString(this.lstB_MLName.SelectedItem);
            this.bs.RemoveFilter();
            this.bs.Filter = "listName = '" + listMl.Replace("'", "''") + "'";

            //change unray cell to combobox
            foreach (DataGridViewRow r in this.dgMatList.Rows)
            {
                // Rows with a null unit keep their plain cell.
                if (r.Cells[3].Value != null)
                {
                    string strUnits = r.Cells[3].Value.ToString();

                    DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
                    combo.DropDownWidth = 30;

                    if (Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement")) == 1)
                        combo.Items.AddRange(new string[] { "sq.m", "cu.m" });//cu.m
                    else
                        combo.Items.AddRange(new string[] { "sq.y", "cu.y" });

                    r.Cells[3] = combo;
                    r.Cells[3].Value = strUnits;
                }
            }
        }
        /// <summary>
        /// Distinct listName values in dt, sorted with the default string comparer. Duplicates are
        /// dropped with a case-sensitive test, so "Base" and "base" both appear, and rows with an
        /// empty name add "".
        /// </summary>
        public List<string> GetMatLs()
        {
            List<string> matListNames = new List<string>();

            foreach (DataRow r in dt.Rows)
            {
                string matListN = r[1].ToString();
                if (!matListNames.Contains(matListN))
                {
                    matListNames.Add(matListN);
                }
            }

            matListNames.Sort();

            return matListNames;
        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            if (this.dgMatList.CurrentRow != null)
            {
                // Cell 0 holds ind, the row's position in the whole table, while CurrentRow.Index
                // is its position in the filtered view. The row is moved in dt to its visible
                // neighbour's place, past any rows of other lists between them.
                int foo = (int)this.dgMatList.CurrentRow.Cells[0].Value;
                // The values are copied out before RemoveAt, since the original DataRow leaves the
                // table and a new row with the same values takes its place.
                var items = dt.Rows[foo].ItemArray;

                int selectedCellIndex = this.dgMatList.CurrentRow.Index;

                // The first shown row can't move up; it still gets the renumbering and total
                // refresh below.
                if (selectedCellIndex > 0)
                {
                    DataRow row = dt.NewRow();
                    row.ItemArray = items;
                    int prev = (int)this.dgMatList.Rows[selectedCellIndex - 1].Cells[0].Value;
                    dt.Rows.RemoveAt(foo);
                    // prev is below foo, so removing foo leaves prev's position unchanged and the
                    // copy lands just before its old neighbour. Example: list rows at ind 3 and 7
                    // with another list's rows at 4 to 6; moving ind 7 up removes it and inserts
                    // at 3, so the order becomes the moved row, old row 3, then the other list's
                    // rows.
                    dt.Rows.InsertAt(row, prev);

                    //change selecting item
                    this.dgMatList.CurrentCell = this.dgMatList.Rows[selectedCellIndex - 1].Cells[this.dgMatList.CurrentCell.ColumnIndex];
                }
                // ind values are stale after the insert until this renumbering; it runs even when
                // nothing moved.
                this.indexUdpdate();
                qSaved = false;
                this.dgMatList.Update();
                UpdateCalcPreGrade();
            }

        }
        /// <summary>
        /// Sets ind of each row to its current position in dt, 0 to n-1, replacing placeholders
        /// such as 9999 and values carried in from other files.
        /// </summary>
        public void indexUdpdate()
        {
            for (int n = 0; n < dt.Rows.Count; n++)
            {
                dt.Rows[n][0] = n;
            }
        }


        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (this.dgMatList.CurrentRow != null)
            {
                int foo = (int)this.dgMatList.CurrentRow.Cells[0].Value;
                var items = dt.Rows[foo].ItemArray;

                int selectedCellIndex = this.dgMatList.CurrentRow.Index;

                // Moves only when the row's view index is below RowCount - 2; with four shown
                // rows, rows 0 and 1 can move down while rows 2 and 3 stay.
                if (selectedCellIndex < this.dgMatList.RowCount - 2)
                {
                    DataRow row = dt.NewRow();
                    row.ItemArray = items;
                    int next = (int)this.dgMatList.Rows[selectedCellIndex + 1].Cells[0].Value;
                    dt.Rows.RemoveAt(foo);
                    // next is above foo, so after RemoveAt(foo) the neighbour sits at next - 1 and
                    // inserting at next puts the row right after it. Example: list rows at ind 3
                    // and 7; removing 3 moves the neighbour to 6 and the row goes in at 7.
                    dt.Rows.InsertAt(row, next);
                    //change selecting item
                    this.dgMatList.CurrentCell = this.dgMatList.Rows[selectedCellIndex + 1].Cells[this.dgMatList.CurrentCell.ColumnIndex];
                }

                this.indexUdpdate();
                qSaved = false;
                this.dgMatList.Update();
                UpdateCalcPreGrade();
            }
        }

        private void btnRemoveLayer_Click(object sender, EventArgs e)
        {
            if (this.dgMatList.CurrentRow != null)
            {
                // Removal is by ind in dt, not by view index, because the view holds only one
                // list.
                int foo = (int)this.dgMatList.CurrentRow.Cells[0].Value;
                var items = dt.Rows[foo].ItemArray;

                int selectedCellIndex = this.dgMatList.CurrentRow.Index;

                if (selectedCellIndex >= 0)
                {
                    dt.Rows.RemoveAt(foo);
                }


                this.indexUdpdate();
                qSaved = false;
                this.dgMatList.Update();
                UpdateCalcPreGrade();
            }
            else
            {
                // With no current row nothing is removed; the list box is rebuilt instead, which
                // reselects the first name.
                this.lstB_MLName.Items.Clear();
                lstB_MLName.Items.AddRange(this.GetMatLs().ToArray());
                if (this.lstB_MLName.Items.Count > 0)
                    this.lstB_MLName.SelectedIndex = 0;
                else
                    this.lstB_MLName.SelectedIndex = -1;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            qSave();
        }

        /// <summary>
        /// Writes every list in dt, not just the selected one, over the configured library file.
        /// Renumbering first makes the saved ind match row order, and clearing and re-adding dt
        /// makes it the only table written.
        /// </summary>
        public void qSave()
        {
            indexUdpdate();
            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");
            dataSet.Tables.Clear();
            dataSet.Tables.Add(dt);
            dataSet.WriteXml(fileMatLib);
            qSaved = true;
        }

        /// <summary>
        /// Runs on each selection change, including those raised by the list box refreshes
        /// elsewhere: refilter, lock the grid when no name or an empty name is selected, then total
        /// the rows now shown.
        /// </summary>
        private void lstB_MLName_SelectedIndexChanged(object sender, EventArgs e)
        {

            this.FilterDg();
            if (this.lstB_MLName.SelectedIndex == -1 || this.lstB_MLName.SelectedItem.ToString() == "")
            {
                System.Windows.Forms.MessageBox.Show("Please Create New Materials List \nOthwerwise grid will be locked");
                dgMatList.Enabled = false;
            }
            else
                dgMatList.Enabled = true;

            this.UpdateCalcPreGrade();
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            frmInput frmInput1 = new frmInput();
            frmInput1.Text = "Input New Material List Name";
            frmInput1.Width = 250;
            DialogResult dialogResult1 = frmInput1.ShowDialog();
            string newMatListName = "";

            string sUnit = "";
            Int32 Measurement;
            string mes = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString();
            // sUnit stays "" when the variable doesn't parse; a parsed value other than 1 gives
            // "sq.y".
            if (Int32.TryParse(mes, out Measurement))
                sUnit = (Measurement == 1) ? "sq.m" : "sq.y";

            if (DialogResult.OK == dialogResult1)
            {
                newMatListName = frmInput1.txtBoxInput.Text;
                // A list exists only while some row carries its name, so a new list is created as
                // one blank layer with thickness 0; 9999 is a placeholder ind replaced by the
                // renumbering.
                dt.Rows.Add(9999, newMatListName, "", sUnit, 0);
                this.indexUdpdate();
                this.lstB_MLName.Items.Clear();
                lstB_MLName.Items.AddRange(this.GetMatLs().ToArray());
                // Selecting by value raises SelectedIndexChanged, which filters the grid to the
                // new list.
                this.lstB_MLName.SelectedItem = newMatListName;
                this.indexUdpdate();
                qSaved = false;
            }
            frmInput1.Dispose();
            // Runs whether or not the dialog was confirmed.
            this.UpdateCalcPreGrade();
        }
        private void bthDelete_Click(object sender, EventArgs e)
        {
            if (dt.Rows.Count > 0)
            {
                // The name is captured before the loop because rebuilding the list box inside it
                // moves the selection to the first name; deletion keeps using the captured name.
                string selMl = this.lstB_MLName.SelectedItem.ToString();
                // Walks backward so RemoveAt doesn't shift rows not yet checked.
                for (int i = (dt.Rows.Count - 1); i >= 0; i--)
                {
                    if (dt.Rows[i][1].ToString() == selMl)
                    {
                        dt.Rows.RemoveAt(i);
                    }
                    // The list box is rebuilt on every pass, matched row or not, each time
                    // reselecting index 0 and refiltering the grid.
                    this.lstB_MLName.Items.Clear();
                    lstB_MLName.Items.AddRange(this.GetMatLs().ToArray());
                    if (this.lstB_MLName.Items.Count > 0)
                        this.lstB_MLName.SelectedIndex = 0;
                    else
                        this.lstB_MLName.SelectedIndex = -1;
                }
                qSaved = false;
                this.indexUdpdate();
                this.UpdateCalcPreGrade();
            }
            // After the last list is deleted the selection is -1 and no change event fires for it,
            // so the grid is locked here.
            if (this.lstB_MLName.SelectedIndex == -1 || this.lstB_MLName.SelectedItem.ToString() == "")
            {
                System.Windows.Forms.MessageBox.Show("Please Create New Materials List \nOthwerwise grid will be locked");
                dgMatList.Enabled = false;
            }
            else
                dgMatList.Enabled = true;
        }
        private void btnAddLayer_Click(object sender, EventArgs e)
        {
            // With no list there is nothing to add the layer to.
            if (this.lstB_MLName.SelectedIndex == -1)
                return;
            string selMlNm = this.lstB_MLName.SelectedItem.ToString();
            // The new layer starts as "sq.m", or "sq.y" in an imperial drawing.
            dt.Rows.Add(9999, selMlNm, "", Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement")) == 1 ? "sq.m" : "sq.y", 0);
            // Renumbering replaces the 9999 placeholder, and refiltering gives the new row a unit
            // drop-down like the others.
            this.indexUdpdate();
            this.FilterDg();
            this.UpdateCalcPreGrade();
        }

        /// <summary>
        /// Prepares a row added in the grid: selected list name into hidden cell 1, thickness 0,
        /// and a unit combo whose first item, the area unit of the current system, is selected.
        /// Skipped while pass is false.
        /// </summary>
        private void dgMatList_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (pass)
            {
                string listNames = this.lstB_MLName.SelectedItem.ToString();
                this.dgMatList.CurrentRow.Cells[1].Value = listNames;
                this.dgMatList.CurrentRow.Cells[4].Value = 0;

                DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
                combo.DropDownWidth = 30;

                if (Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement")) == 1)
                    combo.Items.AddRange(new string[] { "sq.m", "cu.m" });
                else
                    combo.Items.AddRange(new string[] { "sq.y", "cu.y" });

                this.dgMatList.CurrentRow.Cells[3] = combo;
                this.dgMatList.CurrentRow.Cells[3].Value = combo.Items[0];

                this.indexUdpdate();
                qSaved = false;
                this.UpdateCalcPreGrade();
            }
        }

        private void dgMatList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Blocks every key that is not a control key such as Backspace, a digit or '.', so
            // only unsigned decimal numbers can be typed.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && (e.KeyChar != '.'))
            {
                e.Handled = true;
            }

            // only allow one decimal point
            if (e.KeyChar == '.' && sender is TextBox && (sender as TextBox).Text.IndexOf('.') > -1)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The grid reuses one editing TextBox across cells, so the handler is detached first;
        /// without that it would stay attached while editing Name and be added again on each
        /// Thickness edit. Detaching a handler that isn't attached does nothing.
        /// </summary>
        private void dgMatList_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (pass)
            {
                e.Control.KeyPress -= new KeyPressEventHandler(dgMatList_KeyPress);
                if (dgMatList.Columns[dgMatList.CurrentCellAddress.X].Name == "Thickness")
                {
                    TextBox tb = e.Control as TextBox;
                    if (tb != null)
                    {
                        tb.KeyPress += new KeyPressEventHandler(dgMatList_KeyPress);
                    }
                }
            }
        }

        private void frmMatListEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering No closes without writing; closing is never cancelled because e.Cancel is
            // not set.
            if (qSaved == false)
            {
                DialogResult dr = MessageBox.Show("Do you want to save changes?", "Alert", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            
                if (dr == DialogResult.Yes)
                {
                    qSave();
                }
            }

        }

        /// <summary>
        /// Any committed cell change marks the data unsaved and refreshes the total.
        /// </summary>
        private void dgMatList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (pass)
            {
                qSaved = false;
                this.UpdateCalcPreGrade();
            }

        }
        /// <summary>
        /// Sums cell 4 of the rows the grid shows, so the total covers only the selected list; null
        /// or blank cells are skipped. Metric: 100 + 150 mm = 250 × 0.001 = "0.250" m. Imperial: 4
        /// + 6 in = 10 / 12 = 0.8333, shown as "0.833" ft. N3 uses the current culture's
        /// separators.
        /// </summary>
        public void UpdateCalcPreGrade()
        {
            double calcPreGr = 0;
            foreach (DataGridViewRow r in dgMatList.Rows)
            {
                if (r.Cells[4].Value != null && r.Cells[4].Value.ToString() != "")
                    calcPreGr += Double.Parse(r.Cells[4].Value.ToString());
            }

            Int32 Measurement;
            string mes = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString();
            if (Int32.TryParse(mes, out Measurement))
                Measurement = (Measurement == 1) ? 1 : 0;

            if (Measurement == 1)
                calcPreGr = calcPreGr * 0.001;
            else
                calcPreGr /= 12.0;

            this.txtBoxCPD.Text = calcPreGr.ToString("N3");
        }

        public void btnOpen_Click(object sender, EventArgs e)
        {
            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");

            string newMatLibLocat = QuaviRen.qmsIO.GetFileNameDialogOpen("Open existing library", "", "xml", "XML Material Library *", fileMatLib);

            // An empty string from the dialog is taken as cancel and leaves the current library
            // loaded.
            if ( newMatLibLocat == "")
                return;
            
            this.fullReFill(newMatLibLocat);

        }

        /// <summary>
        /// Switches the editor to another library file: clears tables and grid, stores the path in
        /// the settings, then reloads with FillUpMatLib. Any edits not written by qSave are
        /// dropped.
        /// </summary>
        public void fullReFill(string newLocationMatLib)
        {
            
            if (newLocationMatLib == "")
                return;
            
            pass = false;
            
            dt.Clear();
            dt.Columns.Clear();
            dt.Rows.Clear();

            dataSet.Tables[0].Columns.Clear();
            dataSet.Tables[0].Rows.Clear();
            dataSet.Tables.Clear();
            dataSet.Clear();

            // change datasorce
            dgMatList.DataSource = null;

            dgMatList.Rows.Clear();
            this.lstB_MLName.Items.Clear();

            // The path is stored and the settings persisted before FillUpMatLib reloads from the
            // path GetFileNameLocalCFG returns.
            QuaviRen.Properties.Settings.Default.qMaterialList = newLocationMatLib;
            QuaviRen.Properties.Settings.Default.Save();
            
            FillUpMatLib();

            // The list box handler is not guarded by pass and runs during the reload; the grid
            // handlers resume only from here.
            pass = true;

            

        }

        /// <summary>
        /// Copies the file on disk, overwriting the target, then switches to the copy; edits not
        /// yet written by qSave are neither in the copy nor kept by the reload.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");

            string newMatLibLocat = QuaviRen.qmsIO.GetFileNameDialogSave("Save existing library to new location","","xml", "XML Material Library *", fileMatLib);

            if (newMatLibLocat == "")
                return;

            // если надо сохранть все
            System.IO.File.Copy(fileMatLib, newMatLibLocat, true);
            fullReFill(newMatLibLocat);

        }

        /// <summary>
        /// Merges chosen lists from another library into the current file: choose a file, tick
        /// lists, resolve name clashes one by one, append the rows, write the current file and
        /// reload it.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");

            string newMatLibLocat = QuaviRen.qmsIO.GetFileNameDialogOpen("Open existing library", "", "xml", "XML Material Library *", fileMatLib);

            if (newMatLibLocat == "")
                return;

            // select mat list form library file
            List<string> curLibMatLNs = qCurrProject1.GetMaterilListFromFile(fileMatLib);
            List<string> newLibrMatLNs = qCurrProject1.GetMaterilListFromFile(newMatLibLocat);
            List<List<string>> matCopond = new List<List<string>>();

            frmSelectStock frmSS1 = new frmSelectStock();

            try
            {
                frmSS1.btnSS.Text = "Import Materials";
                foreach (string ms in newLibrMatLNs)
                {
                    // The name goes into sub-item 1 and the item's own text stays empty; ticked
                    // names are read back from that sub-item.
                    ListViewItem Itm1 = new ListViewItem();
                    Itm1.SubItems.Add(ms);
                    frmSS1.listView1.Items.Add(Itm1);
                }

                DialogResult dialogResult1 = frmSS1.ShowDialog();

                if (dialogResult1 == DialogResult.OK)
                {
                    List<string> newImportMatLNames = new List<string>();
                    for (int i = 0; frmSS1.listView1.Items.Count > i; i++)
                    {
                        if (frmSS1.listView1.Items[i].Checked)
                        {
                            newImportMatLNames.Add(frmSS1.listView1.Items[i].SubItems[1].Text);
                        }
                    }
                    // Returning inside try still runs finally, which disposes the selection form.
                    if (newImportMatLNames.Count == 0)
                        return;

                    foreach (string m in newImportMatLNames)
                    {
                        // List<string>.Contains is case-sensitive, so only exact name matches
                        // count as clashes.
                        if (curLibMatLNs.Contains(m))
                        {
                            //add dublicated option
                            frmMatListImportOpts frmImOpts1 = new frmMatListImportOpts();
                            frmImOpts1.lblMaterailNameDupl.Text = m;
                            frmImOpts1.txtBoxNewName.Text = m;
                            DialogResult dialogRes1 = frmImOpts1.ShowDialog();
                            // An OK result ends the whole import with nothing written. Any other
                            // result applies the radio choice: skip adds no pair, overwrite pairs
                            // the name with itself, otherwise the pair holds the name typed in the
                            // text box.
                            if (dialogRes1 == DialogResult.OK)
                            {
                                return;

                            }
                            else
                            {
                                if (!frmImOpts1.rdbSkip.Checked)
                                {
                                    if (frmImOpts1.rdbOverwrite.Checked)
                                    {
                                        matCopond.Add(new List<string>() { m, m });
                                    }
                                    else
                                    {
                                        matCopond.Add(new List<string>() { m, frmImOpts1.txtBoxNewName.Text });
                                    }
                                }
                            }
                            frmImOpts1.Dispose();
                        }
                        else
                        {
                            // An empty target means the list is added under its own name.
                            matCopond.Add(new List<string>() { m, "" });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                frmSS1.Dispose();
            }

            // copy material list in curproj
            //find common mat list

            DataTable dt11 = new DataTable();
            DataTable dt22 = new DataTable();

            // Both files are read into fresh tables with the shared schema; dt11 becomes the
            // merged result that is written back.
            this.GetDTofMaterialLsFromLibFile(fileMatLib, ref dt11);
            this.GetDTofMaterialLsFromLibFile(newMatLibLocat, ref dt22);

            foreach (List<string> mcp in matCopond)
            {
                string oldMLNames = mcp[0];
                string newMLNanme = mcp[1];

                if (oldMLNames == newMLNanme)
                {
                    // Overwrite: the current rows of that list are removed first, walking backward
                    // so removals don't skip rows.
                    for (int i = (dt11.Rows.Count - 1); i >= 0; i--)
                    {
                        if (dt11.Rows[i].ItemArray[1].ToString() == oldMLNames)
                            dt11.Rows.RemoveAt(i);
                    }
                }

                // Source rows of the list are appended in file order, renamed when a different
                // target was given: the pair {Base, Base2} adds every Base row of the other file
                // as Base2. Their ind values are fixed by the reload's renumbering.
                foreach (DataRow ds_r in dt22.Rows)
                {
                    string matListN = ds_r.ItemArray[1].ToString();
                    var items = ds_r.ItemArray;
                    if (matListN == oldMLNames)
                    {
                        if (newMLNanme != "" && newMLNanme != oldMLNames)
                            items[1] = newMLNanme;

                        dt11.Rows.Add(items);

                    }

                }
            }

            // If the selection dialog isn't confirmed, matCopond is empty and the current file is
            // rewritten with its own rows and reloaded.
            dt11.WriteXml(fileMatLib);
            fullReFill(fileMatLib);
        }

        /// <summary>
        /// Reads a library file into a new table with the same five typed columns as FillUpMatLib,
        /// without unit conversion, so values stay as stored. The parameter is replaced by the new
        /// table, so whatever the caller passed is discarded.
        /// </summary>
        public void GetDTofMaterialLsFromLibFile(string fullFileName, ref DataTable dt_t)
        {
            dt_t = new DataTable();
            DataSet dataset_t = new DataSet();

            Type TypInt = Type.GetType("System.Int32");
            Type TypStr = Type.GetType("System.String");
            Type TypDbl = Type.GetType("System.Double");


            dt_t.Columns.Add(new DataColumn
            {
                ColumnName = "ind",
                Caption = "ind",
                DataType = TypInt
            });
            dt_t.Columns.Add(new DataColumn
            {
                ColumnName = "listName",
                Caption = "listName",
                DataType = TypStr
            });
            dt_t.Columns.Add(new DataColumn
            {
                ColumnName = "Name",
                Caption = "Name",
                DataType = TypStr
            });
            dt_t.Columns.Add(new DataColumn
            {
                ColumnName = "Units",
                Caption = "Units",
                DataType = TypStr
            });
            dt_t.Columns.Add(new DataColumn
            {
                ColumnName = "Thickness",
                Caption = "Thickness(mm)",
                DataType = TypDbl
            });
            dataset_t.Tables.Add(dt_t);
            dataset_t.ReadXml(fullFileName);
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            // Works on the file on disk and ends with a reload, so edits not yet written by qSave
            // are replaced by the file's contents.
            string oldMLName = this.lstB_MLName.SelectedItem.ToString();
            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");

            List<string> curLibmatNames = qCurrProject1.GetMaterilListFromFile(fileMatLib);
            // Upper-casing makes the duplicate check case-insensitive: with "Base" in the file,
            // "BASE" or "base" is refused.
            if (curLibmatNames.Count > 0)
            {
                for (int i = 0; i < curLibmatNames.Count; i++)
                    curLibmatNames[i] = curLibmatNames[i].ToUpper();
            }
            //checker to empty name and duplication lib->mat list
            bool kbB = true;
            string newMLName = "";
            // Repeats until a new, non-blank, unused name is entered; Cancel or an unchanged name
            // leaves without change. A case-only change such as "Base" to "BASE" passes the
            // equality test but is then refused as a duplicate, since the old name is itself in
            // the list.
            while (kbB)
            {
                frmInput frmInput1 = new frmInput();
                try
                {
                    frmInput1.Text = "Rename: New Material Name";
                    frmInput1.Width = 250;
                    frmInput1.txtBoxInput.Text = oldMLName;
                    DialogResult dialogResult1 = frmInput1.ShowDialog();

                    if (DialogResult.OK == dialogResult1)
                    {
                        newMLName = frmInput1.txtBoxInput.Text;
                        if (newMLName == oldMLName)
                            return;

                        if (newMLName.Trim() == "")
                            System.Windows.Forms.MessageBox.Show("Please type new material");
                        else if (curLibmatNames.Contains(newMLName.ToUpper()))
                        {
                            System.Windows.Forms.MessageBox.Show("This name material is already exist");
                        }
                        else
                            kbB = false;
                    }
                    else
                        return;
                }
                catch (System.Exception ex)
                {
                    // The error is shown and the loop asks again.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    frmInput1.Dispose();
                }
            }

            if (newMLName.Trim() != "")
            {
                DataTable dt11 = new DataTable();
                DataTable dt111 = new DataTable();
                this.GetDTofMaterialLsFromLibFile(fileMatLib, ref dt11);

                Type TypInt = Type.GetType("System.Int32");
                Type TypStr = Type.GetType("System.String");
                Type TypDbl = Type.GetType("System.Double");


                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "ind",
                    Caption = "ind",
                    DataType = TypInt
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "listName",
                    Caption = "listName",
                    DataType = TypStr
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "Name",
                    Caption = "Name",
                    DataType = TypStr
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "Units",
                    Caption = "Units",
                    DataType = TypStr
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "Thickness",
                    Caption = "Thickness(mm)",
                    DataType = TypDbl
                });


                // пробегаемся по библиотечному файлу и записывает строки в новый дт с новыми мл именами а старые строки удаляем
                foreach (DataRow ds_r in dt11.Rows)
                {
                    if (ds_r.ItemArray[1].ToString() == oldMLName)
                    {
                        var items = ds_r.ItemArray;
                        items[1] = newMLName;
                        dt111.Rows.Add(items);
                    }
                }
                // Old rows are removed after being copied, and the renamed copies are appended at
                // the end, so the renamed list moves to the end of the file with its layer order
                // kept.
                for (int i = (dt11.Rows.Count - 1); i >= 0; i--)
                {
                    if (dt11.Rows[i].ItemArray[1].ToString() == oldMLName)
                        dt11.Rows.RemoveAt(i);
                }
                foreach (DataRow ds_r in dt111.Rows)
                {
                    var items = ds_r.ItemArray;
                    dt11.Rows.Add(items);
                }
                dt11.WriteXml(fileMatLib);
                fullReFill(fileMatLib);

                // The reloaded list box is sorted, so the new name is found by position; IndexOf
                // returns -1 when it is absent, clearing the selection.
                this.lstB_MLName.SelectedIndex = this.lstB_MLName.Items.IndexOf(newMLName);

                bool boolFound = true;
                // matRename records original, previous and current name. A repeated rename is
                // matched on the current name, element 2, so the entry follows the list.
                for (int i = 0; matRename.Count > i; i++)
                {
                    if (matRename[i][2] == oldMLName)
                    {
                        matRename[i][1] = oldMLName;
                        matRename[i][2] = newMLName;
                        boolFound = false;
                    }
                }
                // First rename A to B adds [A, A, B]; renaming B to C then matches element 2 and
                // turns the entry into [A, B, C].
                if (boolFound)
                    matRename.Add(new List<string>() { oldMLName, oldMLName, newMLName });
            }


        }

        /// <summary>
        /// Same name checks as btnRename_Click, but the selected list's rows are duplicated under
        /// the new name and appended to the end of the file, keeping the original; the file is then
        /// reloaded and the copy selected.
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            string oldMLName = this.lstB_MLName.SelectedItem.ToString();
            string fileMatLib = QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST");

            List<string> curLibmatNames = qCurrProject1.GetMaterilListFromFile(fileMatLib);
            if (curLibmatNames.Count > 0)
            {
                for (int i = 0; i < curLibmatNames.Count; i++)
                    curLibmatNames[i] = curLibmatNames[i].ToUpper();
            }
            //checker to empty name and duplication lib->mat list
            bool kbB = true;
            string newMLName = "";
            while (kbB)
            {
                frmInput frmInput1 = new frmInput();
                try
                {
                    frmInput1.Text = "Copy: New Material Name";
                    frmInput1.Width = 250;
                    frmInput1.txtBoxInput.Text = oldMLName;
                    DialogResult dialogResult1 = frmInput1.ShowDialog();

                    if (DialogResult.OK == dialogResult1)
                    {
                        newMLName = frmInput1.txtBoxInput.Text;
                        if (newMLName == oldMLName)
                            return;

                        if (newMLName.Trim() == "")
                            System.Windows.Forms.MessageBox.Show("Please type new material");
                        else if (curLibmatNames.Contains(newMLName.ToUpper()))
                        {
                            System.Windows.Forms.MessageBox.Show("This name material is already exist");
                        }
                        else
                            kbB = false;
                    }
                    else
                        return;
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    frmInput1.Dispose();
                }
            }

            if (newMLName.Trim() != "")
            {
                DataTable dt11 = new DataTable();
                DataTable dt111 = new DataTable();
                this.GetDTofMaterialLsFromLibFile(fileMatLib, ref dt11);

                Type TypInt = Type.GetType("System.Int32");
                Type TypStr = Type.GetType("System.String");
                Type TypDbl = Type.GetType("System.Double");


                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "ind",
                    Caption = "ind",
                    DataType = TypInt
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "listName",
                    Caption = "listName",
                    DataType = TypStr
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "Name",
                    Caption = "Name",
                    DataType = TypStr
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "Units",
                    Caption = "Units",
                    DataType = TypStr
                });
                dt111.Columns.Add(new DataColumn
                {
                    ColumnName = "Thickness",
                    Caption = "Thickness(mm)",
                    DataType = TypDbl
                });

                //add copy
                foreach (DataRow ds_r in dt11.Rows)
                {
                    // Rows are taken from the file on disk, so the copy holds the last saved
                    // layers of the list.
                    if (ds_r.ItemArray[1].ToString() == oldMLName)
                    {
                        var items = ds_r.ItemArray;
                        items[1] = newMLName;
                        dt111.Rows.Add(items);
                    }
                }

                //запись
                foreach (DataRow ds_r in dt111.Rows)
                {
                    var items = ds_r.ItemArray;
                    dt11.Rows.Add(items);
                }
                dt11.WriteXml(fileMatLib);
                fullReFill(fileMatLib);

                this.lstB_MLName.SelectedIndex = this.lstB_MLName.Items.IndexOf(newMLName);

            }

        }

    }
}
