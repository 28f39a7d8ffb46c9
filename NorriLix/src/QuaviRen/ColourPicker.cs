/*
 * Shows a small modal colour prompt. The OK handler parses the typed text and closes the dialog
 * with OK only once it yields a colour, leaving that colour in pick for the caller to read after
 * ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviRen
{
    /// <summary>Asks for a colour by name or as #RRGGBB; OK keeps it in pick.</summary>
    public class ColourPicker : Form
    {
        /// <summary>
        /// Stays Color.Empty until a valid OK; a failed parse also resets it to Empty.
        /// </summary>
        public Color pick = Color.Empty;
        private readonly TextBox txtColour = new TextBox { Name = "txtColour", Left = 10, Top = 10, Width = 200 };
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "OK", Left = 10, Top = 40 };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 100, Top = 40, DialogResult = DialogResult.Cancel };

        public ColourPicker()
        {
            Name = "ColourPicker";
            Text = "Colour";
            ClientSize = new Size(220, 75);
            Controls.AddRange(new Control[] { txtColour, btnOK, btnCancel });
            CancelButton = btnCancel;
            btnOK.Click += (s, e) =>
            {
                // An empty box gives Color.Empty without throwing, while unparseable text throws;
                // both reach the IsEmpty check, so the dialog stays open.
                try { pick = ColorTranslator.FromHtml(txtColour.Text.Trim()); }
                catch (Exception) { pick = Color.Empty; }
                if (pick.IsEmpty)
                {
                    MessageBox.Show("Please enter a colour name or #RRGGBB.", "Colour");
                    return;
                }
                DialogResult = DialogResult.OK;
            };
        }
    }
}
