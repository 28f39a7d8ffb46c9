/*
 * Collects the inputs for a surface comparison: two surfaces, a style, either a new cut/fill name
 * or an existing one, and a boundary flag. The lists are filled from qacsSurfTools when the form
 * loads, not in the constructor. The caller reads the public controls after ShowDialog returns OK.
 */
using System.Windows.Forms;

namespace QuaviRen.forms
{
    /// <summary>
    /// Picks the base and comparison TIN surfaces, the style and the cut/fill surface (a new one
    /// by name, or an existing volume surface) for the subsite volumes (written for the build:
    /// missing from the first commit). OK confirms.
    /// </summary>
    public class frmSelectSurfaceToCompare : Form
    {
        /// <summary>
        /// Both surface boxes get the same name list, so nothing stops base and comparison being
        /// the same item. DropDownList limits entries to listed items.
        /// </summary>
        public ComboBox cmbB_BaseSurf = new ComboBox { Name = "cmbB_BaseSurf", DropDownStyle = ComboBoxStyle.DropDownList, Left = 150, Top = 10, Width = 180 };
        public ComboBox cmbB_ComparisonSurf = new ComboBox { Name = "cmbB_ComparisonSurf", DropDownStyle = ComboBoxStyle.DropDownList, Left = 150, Top = 40, Width = 180 };
        public ComboBox cmbSurfaceStyle = new ComboBox { Name = "cmbSurfaceStyle", DropDownStyle = ComboBoxStyle.DropDownList, Left = 150, Top = 70, Width = 180 };
        /// <summary>
        /// Both radio buttons sit directly on the form, so checking one clears the other. The
        /// new-surface option starts checked, with CUTFILL as the default name.
        /// </summary>
        public RadioButton rdbCreateCutFillSurface = new RadioButton { Name = "rdbCreateCutFillSurface", Text = "New cut/fill surface", Checked = true, Left = 10, Top = 100, Width = 140 };
        public TextBox txtBNameCutFill = new TextBox { Name = "txtBNameCutFill", Text = "CUTFILL", Left = 150, Top = 100, Width = 180 };
        public RadioButton rdbSelectExistingCutFill = new RadioButton { Name = "rdbSelectExistingCutFill", Text = "Existing", Left = 10, Top = 130, Width = 140 };
        public ComboBox cmbSelectExistingCutFill = new ComboBox { Name = "cmbSelectExistingCutFill", DropDownStyle = ComboBoxStyle.DropDownList, Left = 150, Top = 130, Width = 180 };
        public CheckBox boundaryCheck = new CheckBox { Name = "boundaryCheck", Text = "Use a polygon boundary", Left = 10, Top = 160, Width = 200 };
        /// <summary>
        /// OK closes with DialogResult.OK without any validation, even when a list is empty and has
        /// no selection.
        /// </summary>
        public Button btnOK = new Button { Name = "btnOK", Text = "OK", Left = 150, Top = 190, DialogResult = DialogResult.OK };
        public Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 255, Top = 190, DialogResult = DialogResult.Cancel };

        public frmSelectSurfaceToCompare()
        {
            Name = "frmSelectSurfaceToCompare";
            Text = "Select Surfaces to Compare";
            ClientSize = new System.Drawing.Size(340, 225);
            Controls.AddRange(new Control[] {
                new Label { Text = "Base surface", Left = 10, Top = 13 }, cmbB_BaseSurf,
                new Label { Text = "Comparison surface", Left = 10, Top = 43 }, cmbB_ComparisonSurf,
                new Label { Text = "Style", Left = 10, Top = 73 }, cmbSurfaceStyle,
                rdbCreateCutFillSurface, txtBNameCutFill, rdbSelectExistingCutFill, cmbSelectExistingCutFill, boundaryCheck, btnOK, btnCancel });
            CancelButton = btnCancel;
            // Runs when the form is first shown, so each new instance queries the qacsSurfTools
            // lists again.
            Load += (s, e) =>
            {
                var names = qacsSurfTools.GetNameList().ToArray();
                cmbB_BaseSurf.Items.AddRange(names);
                cmbB_ComparisonSurf.Items.AddRange(names);
                cmbSurfaceStyle.Items.AddRange(qacsSurfTools.GetListStyleNames().ToArray());
                cmbSelectExistingCutFill.Items.AddRange(qacsSurfTools.GetNameTinVolumeList().ToArray());
                // Selects the first item of each non-empty list. An empty list keeps SelectedIndex
                // at -1, so its SelectedItem is null for the caller.
                foreach (var c in new[] { cmbB_BaseSurf, cmbB_ComparisonSurf, cmbSurfaceStyle, cmbSelectExistingCutFill })
                    if (c.Items.Count > 0) c.SelectedIndex = 0;
            };
        }
    }
}
