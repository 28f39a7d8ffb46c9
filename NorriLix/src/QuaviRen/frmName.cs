/*
 * Prompts for a standard name. On OK, it opens ElevationBanding.xlsx in the user's
 * Documents\Quaviren\DirtDemon folder with EPPlus, adds an empty worksheet of that name and saves.
 * WorkbookName receives the name only after the save.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OfficeOpenXml;

namespace QuaviRen
{
    /// <summary>Asks for the name of a new banding standard and adds it as a sheet of ElevationBanding.xlsx.</summary>
    public class frmName : Form
    {
        /// <summary>
        /// Stays empty unless the sheet was added and saved.
        /// </summary>
        public string WorkbookName = "";
        private readonly TextBox txtName = new TextBox { Name = "txtName", Left = 10, Top = 10, Width = 200 };
        /// <summary>
        /// OK has no DialogResult of its own, so the dialog stays open on a blank or duplicate name
        /// until the handler sets OK.
        /// </summary>
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "OK", Left = 10, Top = 40 };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 100, Top = 40, DialogResult = DialogResult.Cancel };

        public frmName()
        {
            Name = "frmName";
            Text = "Standard name";
            ClientSize = new Size(220, 75);
            Controls.AddRange(new Control[] { txtName, btnOK, btnCancel });
            CancelButton = btnCancel;
            btnOK.Click += (s, e) =>
            {
                string name = txtName.Text.Trim();
                if (name.Length == 0)
                {
                    MessageBox.Show("Please enter a name.", "Standard name");
                    return;
                }
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Quaviren", "DirtDemon", "ElevationBanding.xlsx");
                using (ExcelPackage pck = new ExcelPackage(new FileInfo(path)))
                {
                    // Worksheets[name] is null when no sheet has that name. A duplicate shows a
                    // message and keeps the dialog open instead of adding a second sheet.
                    if (pck.Workbook.Worksheets[name] != null)
                    {
                        MessageBox.Show("A standard named " + name + " already exists.", "Standard name");
                        return;
                    }
                    pck.Workbook.Worksheets.Add(name);
                    pck.Save();
                }
                WorkbookName = name;
                DialogResult = DialogResult.OK;
            };
        }
    }
}
