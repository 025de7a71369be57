/*
 * Prompt for the router administrator credentials. Restart fills the user name box and empties the
 * password box. OK writes both boxes into AppData, saves the settings and then calls the main
 * window's LogIn_Click to detect the router again. Cancel calls the main window's
 * SetResidentMode(true).
 */
using System;
using System.Windows.Forms;

namespace PririRen
{
    /// <summary>
    /// Asks for the router's administrator user name and password when the router refused the
    /// saved or default ones. OK saves them and detects the router again; Cancel goes to the tray.
    /// </summary>
    public class UserControlRouterPassword : UserControl
    {
        private Label labelPrompt;
        private Label labelUserName;
        private TextBox textBoxUserName;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Button buttonOk;
        private Button buttonCancel;

        public UserControlRouterPassword()
        {
            InitializeComponent();

            labelPrompt.Text = T.S("Enter your router's administrator user name and password:");
            labelUserName.Text = T.S("User name:");
            labelPassword.Text = T.S("Password:");
            buttonOk.Text = T.S("OK");
            buttonCancel.Text = T.S("Cancel");
        }

        /// <summary>
        /// Starts with the saved user name, else the default one, and an empty password.
        /// </summary>
        public void Restart()
        {
            // The ?? falls back only when RouterUserName is null, so a saved empty name stays
            // empty.
            textBoxUserName.Text = AppData.Instance.RouterUserName ?? AppData.DEFAULT_ROUTER_USER_NAME;
            textBoxPassword.Text = "";
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            AppData appData = AppData.Instance;
            appData.RouterUserName = textBoxUserName.Text;
            appData.RouterPassword = textBoxPassword.Text;
            // Settings are saved before LogIn_Click runs. The boxes are stored without checks, so
            // empty values are saved as well.
            appData.SaveSettings();
            appData.FormMainInstance.LogIn_Click(sender, e);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            AppData.Instance.FormMainInstance.SetResidentMode(true);
        }

        private void InitializeComponent()
        {
            labelPrompt = new System.Windows.Forms.Label();
            labelUserName = new System.Windows.Forms.Label();
            textBoxUserName = new System.Windows.Forms.TextBox();
            labelPassword = new System.Windows.Forms.Label();
            textBoxPassword = new System.Windows.Forms.TextBox();
            buttonOk = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // labelPrompt
            // 
            labelPrompt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelPrompt.Location = new System.Drawing.Point(15, 15);
            labelPrompt.Name = "labelPrompt";
            labelPrompt.Size = new System.Drawing.Size(324, 30);
            labelPrompt.TabIndex = 0;
            labelPrompt.Text = "Enter your router's administrator user name and password:";
            // 
            // labelUserName
            // 
            labelUserName.AutoSize = true;
            labelUserName.Location = new System.Drawing.Point(15, 52);
            labelUserName.Name = "labelUserName";
            labelUserName.Size = new System.Drawing.Size(61, 13);
            labelUserName.TabIndex = 1;
            labelUserName.Text = "User name:";
            // 
            // textBoxUserName
            // 
            textBoxUserName.Location = new System.Drawing.Point(110, 49);
            textBoxUserName.Name = "textBoxUserName";
            textBoxUserName.Size = new System.Drawing.Size(228, 20);
            textBoxUserName.TabIndex = 2;
            // 
            // labelPassword
            // 
            labelPassword.AutoSize = true;
            labelPassword.Location = new System.Drawing.Point(15, 78);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new System.Drawing.Size(56, 13);
            labelPassword.TabIndex = 3;
            labelPassword.Text = "Password:";
            // 
            // textBoxPassword
            // 
            textBoxPassword.Location = new System.Drawing.Point(110, 75);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.Size = new System.Drawing.Size(228, 20);
            textBoxPassword.TabIndex = 4;
            textBoxPassword.UseSystemPasswordChar = true;
            // 
            // buttonOk
            // 
            buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonOk.Location = new System.Drawing.Point(182, 108);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(75, 23);
            buttonOk.TabIndex = 5;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += buttonOk_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonCancel.Location = new System.Drawing.Point(263, 108);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 6;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // UserControlRouterPassword
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            Controls.Add(textBoxPassword);
            Controls.Add(labelPassword);
            Controls.Add(textBoxUserName);
            Controls.Add(labelUserName);
            Controls.Add(labelPrompt);
            MinimumSize = new System.Drawing.Size(354, 142);
            Name = "UserControlRouterPassword";
            Size = new System.Drawing.Size(354, 142);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
