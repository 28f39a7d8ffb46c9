/*
 * Lets the user choose an existing folder and stores it in a shared global. The text box starts at
 * the current value, and Browse fills it from a folder dialog. OK writes the value back and sets
 * DialogResult to OK only when the folder exists. Cancel leaves the global unchanged.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// lp-SetAppPath: sets the application folder (Common.GlobalVariables.FennetiaQuavirenDirectory),
    /// where the road tools' settings and .asc files are opened and saved by default.
    /// </summary>
    public class SetAppPath : Form
    {
        private TextBox PathTB;
        private Button BrowseBtn;
        private Button OKBtn;
        private Button QuitBtn;

        public SetAppPath()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            PathTB = new TextBox { Name = "PathTB", Left = 12, Top = 12, Width = 300, Text = Common.GlobalVariables.FennetiaQuavirenDirectory };
            BrowseBtn = new Button { Name = "BrowseBtn", Text = "...", Left = 318, Top = 11, Width = 30 };
            OKBtn = new Button { Name = "OKBtn", Text = "OK", Left = 192, Top = 44 };
            QuitBtn = new Button { Name = "QuitBtn", Text = "Cancel", Left = 273, Top = 44, DialogResult = DialogResult.Cancel };
            BrowseBtn.Click += BrowseBtn_Click;
            OKBtn.Click += OKBtn_Click;
            Controls.AddRange(new Control[] { PathTB, BrowseBtn, OKBtn, QuitBtn });
            Name = "SetAppPath";
            Text = "Set Application Path";
            ClientSize = new System.Drawing.Size(360, 78);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            CancelButton = QuitBtn;
        }

        private void BrowseBtn_Click(object sender, EventArgs e)
        {
            // The folder dialog opens at the typed path. Cancelling it keeps the text as it was.
            using (var dlg = new FolderBrowserDialog { SelectedPath = PathTB.Text })
                if (dlg.ShowDialog() == DialogResult.OK) PathTB.Text = dlg.SelectedPath;
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            if (!Directory.Exists(PathTB.Text))
            {
                MessageBox.Show("Folder not found: " + PathTB.Text, "Set Application Path");
                return;
            }
            Common.GlobalVariables.FennetiaQuavirenDirectory = PathTB.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
