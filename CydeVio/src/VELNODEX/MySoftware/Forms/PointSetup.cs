/*
 * Lets the user edit the point settings in a fixed dialog and keep them as one comma-separated
 * line. On load, a saved line replaces the default text in the four boxes. On OK, the values are
 * checked, written back under a header line that starts with #, and DialogResult is set to OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace VELNODEX.MySoftware
{
    /// <summary>
    /// Point settings: the layer that point blocks go on, the default DESC and the default grades
    /// in and out in percent. They are kept as the first line of Documents\Quaviren\Velnodex.ini,
    /// the line that AutoCADPoints.GetPointSettings reads.
    /// </summary>
    public partial class PointSetup : Form
    {
        public static string SettingsPath => Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Quaviren\\Velnodex.ini";

        private TextBox txtLayer;
        private TextBox txtDesc;
        private TextBox txtGradeIn;
        private TextBox txtGradeOut;
        private Button btnOK;
        private Button btnCancel;

        public PointSetup()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            txtLayer = new TextBox { Name = "txtLayer", Left = 120, Top = 12, Width = 160, Text = "PNTS" };
            txtDesc = new TextBox { Name = "txtDesc", Left = 120, Top = 40, Width = 160, Text = "PT" };
            txtGradeIn = new TextBox { Name = "txtGradeIn", Left = 120, Top = 68, Width = 160, Text = "2.00" };
            txtGradeOut = new TextBox { Name = "txtGradeOut", Left = 120, Top = 96, Width = 160, Text = "2.00" };
            btnOK = new Button { Name = "btnOK", Text = "OK", Left = 124, Top = 128 };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 205, Top = 128, DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "Point layer", Left = 12, Top = 15, Width = 100 }, txtLayer,
                new Label { Text = "Default DESC", Left = 12, Top = 43, Width = 100 }, txtDesc,
                new Label { Text = "Grade in %", Left = 12, Top = 71, Width = 100 }, txtGradeIn,
                new Label { Text = "Grade out %", Left = 12, Top = 99, Width = 100 }, txtGradeOut,
                btnOK, btnCancel });
            Name = "PointSetup";
            Text = "Point Setup";
            ClientSize = new System.Drawing.Size(295, 163);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Load += PointSetup_Load;
        }

        private void PointSetup_Load(object sender, EventArgs e)
        {
            if (!File.Exists(SettingsPath)) return;
            using (TextFieldParser parser = new TextFieldParser(SettingsPath))
            {
                // Lines starting with # are skipped, so the header line that btnOK_Click writes is
                // never read as data.
                parser.CommentTokens = new string[] { "#" };
                parser.SetDelimiters(new string[] { "," });
                parser.HasFieldsEnclosedInQuotes = true;
                // A file holding only comments gives no fields, and the defaults stay.
                if (parser.EndOfData) return;
                string[] fields = parser.ReadFields();
                // A shorter line fills only the leading boxes. For example, "LYR,PT" sets the
                // layer and DESC and keeps both grades at 2.00.
                if (fields.Length > 0) txtLayer.Text = fields[0];
                if (fields.Length > 1) txtDesc.Text = fields[1];
                if (fields.Length > 2) txtGradeIn.Text = fields[2];
                if (fields.Length > 3) txtGradeOut.Text = fields[3];
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // DESC is not checked and may be empty. Both grades must parse as doubles in the
            // current culture.
            if (txtLayer.Text.Trim() == string.Empty || !double.TryParse(txtGradeIn.Text, out _) || !double.TryParse(txtGradeOut.Text, out _))
            {
                MessageBox.Show("Enter a layer name and numeric grades.", "Point Setup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            // A value containing a comma or a quote is wrapped in quotes with its inner quotes
            // doubled, so a"b becomes "a""b" and the quoted-field parser reads it back unchanged.
            string Field(TextBox box) => box.Text.Contains(",") || box.Text.Contains("\"") ? "\"" + box.Text.Replace("\"", "\"\"") + "\"" : box.Text;
            File.WriteAllLines(SettingsPath, new[] { "# layer,DESC,grade in %,grade out %", string.Join(",", new[] { txtLayer, txtDesc, txtGradeIn, txtGradeOut }.Select(Field)) });
            DialogResult = DialogResult.OK;
        }
    }
}
