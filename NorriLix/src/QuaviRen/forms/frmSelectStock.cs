using System.Windows.Forms;

namespace QuaviRen.forms
{
    /// <summary>
    /// A checkable list to pick items from (written for the build: missing from the first commit).
    /// Each item's second column holds the name; btnSS confirms.
    /// </summary>
    public class frmSelectStock : Form
    {
        public ListView listView1 = new ListView { Name = "listView1", CheckBoxes = true, View = View.Details, Left = 10, Top = 10, Width = 260, Height = 220 };
        public Button btnSS = new Button { Name = "btnSS", Text = "OK", Left = 10, Top = 240, Width = 120, DialogResult = DialogResult.OK };
        public Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 150, Top = 240, Width = 120, DialogResult = DialogResult.Cancel };

        public frmSelectStock()
        {
            Name = "frmSelectStock";
            ClientSize = new System.Drawing.Size(280, 275);
            listView1.Columns.Add("", 24);
            listView1.Columns.Add("Name", 220);
            Controls.AddRange(new Control[] { listView1, btnSS, btnCancel });
            CancelButton = btnCancel;
        }
    }
}
