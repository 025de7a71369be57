/*
 * Login panel that asks the web service for the device ID of the chosen account under AppData's
 * ParentDeviceId, then passes the user name, password and that ID to the main window's LoginUser.
 * A reply with the status "failure" shows a translated message and leaves the panel as it is.
 * ShowAccounts refills the account list and empties the password box each time it is called. The
 * link opens the learn-more page in the browser.
 */
using System;
using System.Windows.Forms;

namespace PririRen
{
    /// <summary>
    /// Login panel: the accounts of this router's device, a password box and the Login button.
    /// </summary>
    public class UserControlMain : UserControl
    {
        private Label labelLoginAs;
        private ComboBox comboBoxAccounts;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Button buttonLogin;
        private LinkLabel linkLabelLearnMore;

        public UserControlMain()
        {
            InitializeComponent();

            // These run after InitializeComponent and replace its English texts with translations;
            // T.S returns the English text unchanged when it has no translation.
            labelLoginAs.Text = T.S("Login as:");
            labelPassword.Text = T.S("Password:");
            buttonLogin.Text = T.S("Login");
            linkLabelLearnMore.Text = T.S("Learn more about Live Parental Controls");
        }

        /// <summary>
        /// Fills the list from AppData.AccountNames and selects the first account.
        /// </summary>
        public void ShowAccounts()
        {
            comboBoxAccounts.Items.Clear();
            comboBoxAccounts.Items.AddRange(AppData.Instance.AccountNames);
            // With no accounts, setting SelectedIndex to 0 would throw, so the list stays empty
            // with nothing selected.
            if (comboBoxAccounts.Items.Count > 0)
            {
                comboBoxAccounts.SelectedIndex = 0;
            }
            // Emptied so a password typed for an earlier login is not sent again.
            textBoxPassword.Text = "";
        }

        /// <summary>
        /// The web service checks the password and answers the account's device ID, which the main
        /// window then sets for this computer on the router.
        /// </summary>
        private void buttonLogin_Click(object sender, EventArgs e)
        {
            string userName = (string)comboBoxAccounts.SelectedItem;
            string password = textBoxPassword.Text;
            WebApiResponseString response = WebsiteApi.GetChildDeviceIdForUser(AppData.Instance.ParentDeviceId, userName, password);
            // Only the exact status "failure" counts as a wrong password. Any other status goes on
            // to the login, with response.response used as the device ID.
            if (response.status == "failure")
            {
                MessageBox.Show(string.Format(T.S("You have entered an incorrect password for user {0}. Please try again."), userName));
                return;
            }
            AppData.Instance.FormMainInstance.LoginUser(userName, password, response.response);
        }

        private void linkLabelLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Util.LaunchBrowser(AppData.WEBSITE_LEARN_MORE_URL);
        }

        private void InitializeComponent()
        {
            labelLoginAs = new System.Windows.Forms.Label();
            comboBoxAccounts = new System.Windows.Forms.ComboBox();
            labelPassword = new System.Windows.Forms.Label();
            textBoxPassword = new System.Windows.Forms.TextBox();
            buttonLogin = new System.Windows.Forms.Button();
            linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
            SuspendLayout();
            // 
            // labelLoginAs
            // 
            labelLoginAs.AutoSize = true;
            labelLoginAs.Location = new System.Drawing.Point(15, 22);
            labelLoginAs.Name = "labelLoginAs";
            labelLoginAs.Size = new System.Drawing.Size(50, 13);
            labelLoginAs.TabIndex = 0;
            labelLoginAs.Text = "Login as:";
            // 
            // comboBoxAccounts
            // 
            comboBoxAccounts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxAccounts.Location = new System.Drawing.Point(110, 19);
            comboBoxAccounts.Name = "comboBoxAccounts";
            comboBoxAccounts.Size = new System.Drawing.Size(228, 21);
            comboBoxAccounts.TabIndex = 1;
            // 
            // labelPassword
            // 
            labelPassword.AutoSize = true;
            labelPassword.Location = new System.Drawing.Point(15, 52);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new System.Drawing.Size(56, 13);
            labelPassword.TabIndex = 2;
            labelPassword.Text = "Password:";
            // 
            // textBoxPassword
            // 
            textBoxPassword.Location = new System.Drawing.Point(110, 49);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.Size = new System.Drawing.Size(228, 20);
            textBoxPassword.TabIndex = 3;
            textBoxPassword.UseSystemPasswordChar = true;
            // 
            // buttonLogin
            // 
            buttonLogin.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonLogin.Location = new System.Drawing.Point(263, 84);
            buttonLogin.Name = "buttonLogin";
            buttonLogin.Size = new System.Drawing.Size(75, 23);
            buttonLogin.TabIndex = 4;
            buttonLogin.Text = "Login";
            buttonLogin.UseVisualStyleBackColor = true;
            buttonLogin.Click += buttonLogin_Click;
            // 
            // linkLabelLearnMore
            // 
            linkLabelLearnMore.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            linkLabelLearnMore.AutoSize = true;
            linkLabelLearnMore.Location = new System.Drawing.Point(16, 89);
            linkLabelLearnMore.Name = "linkLabelLearnMore";
            linkLabelLearnMore.Size = new System.Drawing.Size(200, 13);
            linkLabelLearnMore.TabIndex = 5;
            linkLabelLearnMore.TabStop = true;
            linkLabelLearnMore.Text = "Learn more about Live Parental Controls";
            linkLabelLearnMore.LinkClicked += linkLabelLearnMore_LinkClicked;
            // 
            // UserControlMain
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(linkLabelLearnMore);
            Controls.Add(buttonLogin);
            Controls.Add(textBoxPassword);
            Controls.Add(labelPassword);
            Controls.Add(comboBoxAccounts);
            Controls.Add(labelLoginAs);
            MinimumSize = new System.Drawing.Size(354, 118);
            Name = "UserControlMain";
            Size = new System.Drawing.Size(354, 118);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
