/*
 * A bare one-line input dialog with public controls, so the caller reads txtBoxInput.Text after
 * ShowDialog returns OK.
 */
using System.Windows.Forms;

namespace QuaviRen.forms
{
    /// <summary>A one-line input dialog (written for the build: missing from the first commit).</summary>
    public class frmInput : Form
    {
        public TextBox txtBoxInput = new TextBox { Name = "txtBoxInput", Left = 10, Top = 10, Width = 210 };
        /// <summary>
        /// The DialogResult on each button closes the form with that result without a click
        /// handler, and AcceptButton and CancelButton map Enter and Esc to them.
        /// </summary>
        public Button btnOK = new Button { Name = "btnOK", Text = "OK", Left = 60, Top = 40, DialogResult = DialogResult.OK };
        public Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 145, Top = 40, DialogResult = DialogResult.Cancel };

        public frmInput()
        {
            Name = "frmInput";
            ClientSize = new System.Drawing.Size(230, 75);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.AddRange(new Control[] { txtBoxInput, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
