/*
 * Status panel for the router detection phase. The constructor puts a ProgressIndicator in the
 * place of panelDummy and hides both, and ProgressStart shows and starts it. SetStatusThreadSafe
 * sets the status text and the current error from any thread, and it can also stop the indicator.
 * CurrentError returns the error from the last call that reached the UI thread.
 */
using System;
using System.Windows.Forms;

namespace PririRen
{
    using ProgressControls;

    /// <summary>
    /// Panel shown while the router is detected: a status line, a progress indicator, and a link
    /// to learn more about an error, shown only while the status is an error.
    /// </summary>
    public class UserControlStartup : UserControl
    {
        private ProgressIndicator progressIndicator;
        private Label labelStatus;
        private LinkLabel linkLabelLearnMore;
        private Panel panelDummy;
        private WebsiteErrors currentError = WebsiteErrors.NoError;

        public UserControlStartup()
        {
            InitializeComponent();

            linkLabelLearnMore.Text = T.S("Learn more about this error");
            linkLabelLearnMore.Hide();
            // panelDummy is only a layout placeholder. Copying its Anchor, which is Top and Right,
            // keeps the indicator in the top right corner when the panel is resized.
            progressIndicator = new ProgressIndicator();
            progressIndicator.Size = panelDummy.Size;
            progressIndicator.Location = panelDummy.Location;
            progressIndicator.Anchor = panelDummy.Anchor;
            panelDummy.Hide();
            progressIndicator.Hide();
            Controls.Add(progressIndicator);
        }

        public WebsiteErrors CurrentError
        {
            get { return currentError; }
        }

        public void ProgressStart()
        {
            progressIndicator.Show();
            progressIndicator.Start();
        }

        private delegate void SetStatusDelegate(string s, WebsiteErrors error, bool stopProgress);

        /// <summary>
        /// Can be called from any thread; off the UI thread it queues itself on the main window.
        /// </summary>
        public void SetStatusThreadSafe(string s, WebsiteErrors error, bool stopProgress)
        {
            FormMain formMain = AppData.Instance.FormMainInstance;
            // BeginInvoke queues the same call on the UI thread and returns at once, so the label
            // can still show the old text when this method returns.
            if (formMain.InvokeRequired)
            {
                formMain.BeginInvoke(new SetStatusDelegate(SetStatusThreadSafe), s, error, stopProgress);
                return;
            }
            labelStatus.Text = s;
            currentError = error;
            linkLabelLearnMore.Visible = (WebsiteErrors.NoError != error);
            // When stopProgress is false the indicator keeps running, so the status can change
            // several times before a later call stops it.
            if (stopProgress)
            {
                progressIndicator.Stop();
                progressIndicator.Hide();
            }
        }

        private void linkLabelLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Util.LaunchBrowser(AppData.WEBSITE_LEARN_MORE_URL);
        }

        private void InitializeComponent()
        {
            labelStatus = new System.Windows.Forms.Label();
            linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
            panelDummy = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // labelStatus
            // 
            labelStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelStatus.Location = new System.Drawing.Point(15, 22);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(300, 50);
            labelStatus.TabIndex = 0;
            labelStatus.Text = "Status";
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
            // panelDummy
            // 
            panelDummy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            panelDummy.Location = new System.Drawing.Point(321, 22);
            panelDummy.Name = "panelDummy";
            panelDummy.Size = new System.Drawing.Size(16, 20);
            panelDummy.TabIndex = 2;
            // 
            // UserControlStartup
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panelDummy);
            Controls.Add(linkLabelLearnMore);
            Controls.Add(labelStatus);
            MinimumSize = new System.Drawing.Size(354, 108);
            Name = "UserControlStartup";
            Size = new System.Drawing.Size(354, 108);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
