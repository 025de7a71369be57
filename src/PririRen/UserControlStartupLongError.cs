/*
 * Error panel for lost internet connectivity; its label and link texts are translated after
 * InitializeComponent. ShowLongErrorThreadSafe can be called from any thread. Off the UI thread it
 * queues itself through the main window's BeginInvoke. On the UI thread it switches the main
 * window to this panel and calls SetResidentMode(false). The link opens the learn-more page.
 */
using System;
using System.Windows.Forms;

namespace PririRen
{
    /// <summary>
    /// Panel for an error the user has to look into: no internet connectivity, with a link to
    /// learn more about the error.
    /// </summary>
    public class UserControlStartupLongError : UserControl
    {
        private Label labelError;
        private LinkLabel linkLabelLearnMore;

        public UserControlStartupLongError()
        {
            InitializeComponent();

            labelError.Text = T.S("Looks like there's no internet connectivity");
            linkLabelLearnMore.Text = T.S("Learn more about this error");
        }

        private delegate void ShowLongErrorDelegate();

        /// <summary>
        /// Can be called from any thread: switches the main window to this panel and shows it.
        /// </summary>
        public void ShowLongErrorThreadSafe()
        {
            FormMain formMain = AppData.Instance.FormMainInstance;
            if (formMain.InvokeRequired)
            {
                formMain.BeginInvoke(new ShowLongErrorDelegate(ShowLongErrorThreadSafe));
                return;
            }
            // The panel is switched in first, so SetResidentMode(false) runs with this panel
            // already in place.
            formMain.SwitchToStartupLongError();
            formMain.SetResidentMode(false);
        }

        private void linkLabelLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Util.LaunchBrowser(AppData.WEBSITE_LEARN_MORE_URL);
        }

        private void InitializeComponent()
        {
            labelError = new System.Windows.Forms.Label();
            linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
            SuspendLayout();
            // 
            // labelError
            // 
            labelError.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelError.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelError.Location = new System.Drawing.Point(15, 22);
            labelError.Name = "labelError";
            labelError.Size = new System.Drawing.Size(324, 50);
            labelError.TabIndex = 0;
            labelError.Text = "Looks like there's no internet connectivity";
            // 
            // linkLabelLearnMore
            // 
            linkLabelLearnMore.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            linkLabelLearnMore.AutoSize = true;
            linkLabelLearnMore.Location = new System.Drawing.Point(16, 84);
            linkLabelLearnMore.Name = "linkLabelLearnMore";
            linkLabelLearnMore.Size = new System.Drawing.Size(150, 13);
            linkLabelLearnMore.TabIndex = 1;
            linkLabelLearnMore.TabStop = true;
            linkLabelLearnMore.Text = "Learn more about this error";
            linkLabelLearnMore.LinkClicked += linkLabelLearnMore_LinkClicked;
            // 
            // UserControlStartupLongError
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(linkLabelLearnMore);
            Controls.Add(labelError);
            MinimumSize = new System.Drawing.Size(354, 108);
            Name = "UserControlStartupLongError";
            Size = new System.Drawing.Size(354, 108);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
