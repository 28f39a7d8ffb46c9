using System;
using System.Windows.Forms;

namespace Common
{
    /// <summary>The sign-in dialog that lp-Login shows.</summary>
    public class FennetiaLoginFrm : Form
    {
        private TextBox txtUserName;
        private TextBox txtPassword;
        private Button btnLogin;
        private Button btnCancel;

        public FennetiaLoginFrm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            txtUserName = new TextBox { Name = "txtUserName", Left = 100, Top = 12, Width = 180 };
            txtPassword = new TextBox { Name = "txtPassword", Left = 100, Top = 40, Width = 180, UseSystemPasswordChar = true };
            btnLogin = new Button { Name = "btnLogin", Text = "Login", Left = 124, Top = 72 };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 205, Top = 72, DialogResult = DialogResult.Cancel };
            btnLogin.Click += btnLogin_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "User name", Left = 12, Top = 15, Width = 85 }, txtUserName,
                new Label { Text = "Password", Left = 12, Top = 43, Width = 85 }, txtPassword,
                btnLogin, btnCancel });
            Name = "FennetiaLoginFrm";
            Text = "Quaviren Login";
            ClientSize = new System.Drawing.Size(295, 107);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AcceptButton = btnLogin;
            CancelButton = btnCancel;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (LoginModel.SignIn(txtUserName.Text, txtPassword.Text, out string message))
            {
                DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show("Sign-in failed. " + message, "Quaviren Login", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
