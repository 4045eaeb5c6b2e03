using System;
using System.Windows.Forms;

namespace ZalveNix
{
    /// <summary>
    /// Asks the terminal password when AUTH_E answers FAIL. pwdWasRequested means the password
    /// already sent was refused, which the dialog says. OK with an empty password is not accepted.
    /// </summary>
    public partial class PasswordForm : Form
    {
        MainForm main;

        public PasswordForm(MainForm main, bool pwdWasRequested)
        {
            this.main = main;
            InitializeComponent();
            if (pwdWasRequested)
                infoLabel.Text = main.getResourceText("InvalidPassword");
        }

        public string Password
        {
            get { return passwordTextBox.Text; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(passwordTextBox.Text))
            {
                infoLabel.Text = main.getResourceText("EmptyPassword");
                passwordTextBox.Focus();
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
