/*
 * Status panel whose text is set by callers through SetStatus. Both buttons hand off to the main
 * window: Log out calls LogOut, and OK calls InfoNotice_Ok_Click. UpdateButtonStatus enables Log
 * out from AppData's State.
 */
using System;
using System.Windows.Forms;

namespace PririRen
{
    /// <summary>
    /// Shows whether a user is logged in, with a Log out button and an OK button that sends the
    /// window back to the tray.
    /// </summary>
    public class UserControlStatus : UserControl
    {
        private Label labelStatus;
        private Button buttonLogOut;
        private Button buttonOk;

        public UserControlStatus()
        {
            InitializeComponent();

            buttonLogOut.Text = T.S("Log out");
            buttonOk.Text = T.S("OK");
        }

        public void SetStatus(string s)
        {
            labelStatus.Text = s;
        }

        /// <summary>
        /// Log out is enabled only while logged in.
        /// </summary>
        public void UpdateButtonStatus()
        {
            // State is read only when this method is called, and nothing here watches it for
            // changes. The button keeps the value from the last call.
            buttonLogOut.Enabled = (AppData.Instance.State == State.LoggedIn);
        }

        private void buttonLogOut_Click(object sender, EventArgs e)
        {
            AppData.Instance.FormMainInstance.LogOut();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            AppData.Instance.FormMainInstance.InfoNotice_Ok_Click(sender, e);
        }

        private void InitializeComponent()
        {
            labelStatus = new System.Windows.Forms.Label();
            buttonLogOut = new System.Windows.Forms.Button();
            buttonOk = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // labelStatus
            // 
            labelStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelStatus.Location = new System.Drawing.Point(15, 22);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(324, 50);
            labelStatus.TabIndex = 0;
            labelStatus.Text = "Status";
            // 
            // buttonLogOut
            // 
            buttonLogOut.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonLogOut.Location = new System.Drawing.Point(182, 79);
            buttonLogOut.Name = "buttonLogOut";
            buttonLogOut.Size = new System.Drawing.Size(75, 23);
            buttonLogOut.TabIndex = 1;
            buttonLogOut.Text = "Log out";
            buttonLogOut.UseVisualStyleBackColor = true;
            buttonLogOut.Click += buttonLogOut_Click;
            // 
            // buttonOk
            // 
            buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonOk.Location = new System.Drawing.Point(263, 79);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(75, 23);
            buttonOk.TabIndex = 2;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += buttonOk_Click;
            // 
            // UserControlStatus
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(buttonOk);
            Controls.Add(buttonLogOut);
            Controls.Add(labelStatus);
            MinimumSize = new System.Drawing.Size(354, 108);
            Name = "UserControlStatus";
            Size = new System.Drawing.Size(354, 108);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
