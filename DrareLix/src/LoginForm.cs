/*
 * Lets the user sign in through the browser and turns the address they paste back into a token.
 * The constructor shows the token manager's OAuth address. The link opens that address. OK parses
 * the pasted text, stores the token and its due time on BelretecForgeTokenManager.Instance, and
 * closes the form with DialogResult.OK. Callers read IsLoggedIn or the dialog result.
 */
using ForgeManager;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareLix
{
    /// <summary>
    /// Sign-in: a link that opens the sign-in page in the user's browser, and a box for the
    /// address the browser lands on afterwards ("...#access_token=...&amp;expires_in=...").
    /// </summary>
    public class LoginForm : Form
    {
        private LinkLabel linkLabel_SignIn;
        private TextBox textBox_SignInUrl;
        private TextBox textBox_Address;
        private Label label_Message;
        private Button button_Ok;
        private Button button_Cancel;

        public LoginForm()
        {
            InitializeComponent();
            // The read-only box holds the address that the link opens, so the user can also copy
            // it by hand.
            textBox_SignInUrl.Text = BelretecForgeTokenManager.Instance.OauthUrl;
        }

        /// <summary>
        /// True once a pasted address gave a token.
        /// </summary>
        public bool IsLoggedIn { get; private set; }

        private void linkLabel_SignIn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Utilities.OpenWithSystem(textBox_SignInUrl.Text);
            }
            catch (Exception ex)
            {
                // A failure to start the browser is shown on the form instead of escaping the
                // handler.
                label_Message.Text = ex.Message;
            }
        }

        /// <summary>
        /// Takes the token and its lifetime in seconds from the address's fragment; an address
        /// without a token is refused and the form stays open.
        /// </summary>
        private void button_Ok_Click(object sender, EventArgs e)
        {
            string address = textBox_Address.Text.Trim();
            string token = null;
            int expires = 0;
            // Without a '#', IndexOf gives -1 and the whole text is split, but the check below
            // refuses it anyway. Pairs split on the first '=' only, so values keep any later '='.
            // A repeated key keeps its last value.
            foreach (string pair in address.Substring(address.IndexOf('#') + 1).Split('&'))
            {
                string[] parts = pair.Split(new char[] { '=' }, 2);
                if (parts.Length < 2)
                    continue;
                if (parts[0] == BelretecForgeTokenManager.FORGE_ACCESS_TOKEN)
                    token = Uri.UnescapeDataString(parts[1]);
                else if (parts[0] == BelretecForgeTokenManager.FORGE_TOKEN_EXPIRES)
                    int.TryParse(parts[1], out expires);
            }

            if (address.IndexOf('#') < 0 || string.IsNullOrEmpty(token))
            {
                label_Message.Text = "This address holds no access token. Sign in with the link above, then paste the address the browser lands on.";
                return;
            }

            // For example, '...#<token key>=a%2Bb&<expiry key>=3600' gives the token 'a+b' and a
            // due time 3600 s from now. A missing or unparsable expiry leaves 0, so the due time
            // is now.
            BelretecForgeTokenManager.Instance.AccessToken = token;
            BelretecForgeTokenManager.Instance.AccessTokenDueTime = DateTime.Now.AddSeconds(expires);
            IsLoggedIn = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            Label label_Paste = new Label();
            this.linkLabel_SignIn = new LinkLabel();
            this.textBox_SignInUrl = new TextBox();
            this.textBox_Address = new TextBox();
            this.label_Message = new Label();
            this.button_Ok = new Button();
            this.button_Cancel = new Button();
            this.SuspendLayout();

            this.linkLabel_SignIn.AutoSize = true;
            this.linkLabel_SignIn.Location = new Point(12, 12);
            this.linkLabel_SignIn.Name = "linkLabel_SignIn";
            this.linkLabel_SignIn.Text = "Sign in with your browser";
            this.linkLabel_SignIn.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_SignIn_LinkClicked);

            this.textBox_SignInUrl.Location = new Point(12, 34);
            this.textBox_SignInUrl.Name = "textBox_SignInUrl";
            this.textBox_SignInUrl.ReadOnly = true;
            this.textBox_SignInUrl.Size = new Size(480, 20);

            label_Paste.AutoSize = true;
            label_Paste.Location = new Point(12, 66);
            label_Paste.Text = "Then paste here the address the browser lands on:";

            this.textBox_Address.Location = new Point(12, 88);
            this.textBox_Address.Name = "textBox_Address";
            this.textBox_Address.Size = new Size(480, 20);

            this.label_Message.ForeColor = Color.Firebrick;
            this.label_Message.Location = new Point(12, 116);
            this.label_Message.Name = "label_Message";
            this.label_Message.Size = new Size(480, 30);

            this.button_Ok.Location = new Point(330, 152);
            this.button_Ok.Name = "button_Ok";
            this.button_Ok.Size = new Size(78, 23);
            this.button_Ok.Text = "OK";
            this.button_Ok.Click += new EventHandler(this.button_Ok_Click);

            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(414, 152);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(78, 23);
            this.button_Cancel.Text = "Cancel";

            this.AcceptButton = this.button_Ok;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new Size(504, 187);
            this.Controls.AddRange(new Control[] { this.linkLabel_SignIn, this.textBox_SignInUrl, label_Paste, this.textBox_Address, this.label_Message, this.button_Ok, this.button_Cancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Sign In";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
