using System.Windows.Forms;

namespace QuaviRen.forms
{
    /// <summary>A progress window (written for the build: missing from the first commit).</summary>
    public class frmWorking : Form
    {
        public Label lblWorikng = new Label { Name = "lblWorikng", Left = 10, Top = 10, Width = 300 };
        public ProgressBar progBarWorking = new ProgressBar { Name = "progBarWorking", Left = 10, Top = 35, Width = 300 };

        public frmWorking()
        {
            Name = "frmWorking";
            Text = "Working";
            ClientSize = new System.Drawing.Size(320, 70);
            Controls.AddRange(new Control[] { lblWorikng, progBarWorking });
        }
    }

    /// <summary>
    /// The subsite manager's part that qCurrProject1 uses: its progress window (written for the
    /// build; the screen itself is missing from the first commit).
    /// </summary>
    public class frmSubsiteManager : Form
    {
        public static frmWorking FrmWorking;
    }
}
