using System;
using System.Windows.Forms;

namespace QuaviRen.forms
{
    public partial class frmMatListImportOpts : Form
    {
        public string oldName;

        public frmMatListImportOpts()
        {
            InitializeComponent();
        }

        private void rdbSkip_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbSkip.Checked)
                txtBoxNewName.Enabled = false;
        }

        private void rdbOverwrite_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbOverwrite.Checked)
                txtBoxNewName.Enabled = false;
        }

        private void rdbRename_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbRename.Checked)
                txtBoxNewName.Enabled = true;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // Rename needs a non-blank name that differs from the preset one. Both the blank check
            // and the equality check trim.
            if (rdbRename.Checked && (txtBoxNewName.Text.Trim() == "" || oldName == txtBoxNewName.Text.Trim()))
            {
                MessageBox.Show("Please type new name");
                return;
            }
            Close();
        }

        private void frmMatListImportOpts_Load(object sender, EventArgs e)
        {
            // Keeps the text the caller put in the box before showing, so Select can refuse a
            // rename that keeps it.
            oldName = txtBoxNewName.Text;
        }
    }
}
