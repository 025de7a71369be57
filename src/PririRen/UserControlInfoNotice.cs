/*
 * Status panel with a message, an OK button and a spinner, which the main form shows during
 * logout. The spinner is created in code and takes over the placeholder panel's size, position and
 * anchor, and the panel is then hidden. ProgressStart and ProgressStop show and hide the spinner,
 * and OK hands the click to the main form through AppData.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PririRen
{
    using ProgressControls;

    public class UserControlInfoNotice : UserControl
    {
        private ProgressIndicator progressIndicator;
        private IContainer components;
        private Button buttonOk;
        private Label labelStatus;
        private Panel panelDummy;

        public UserControlInfoNotice()
        {
            InitializeComponent();

			// The button text is translated at run time, replacing the designer's fixed text.
			buttonOk.Text = T.S("OK");
            progressIndicator = new ProgressIndicator();
            // Copying the placeholder's layout makes the spinner sit and move as the designer
            // arranged it; it stays hidden until ProgressStart.
            progressIndicator.Size = panelDummy.Size;
            progressIndicator.Location = panelDummy.Location;
            progressIndicator.Anchor = panelDummy.Anchor;
            panelDummy.Hide();
            progressIndicator.Hide();
            Controls.Add(progressIndicator);
        }

        public void ProgressStart()
        {
            progressIndicator.Show();
            progressIndicator.Start();
        }

        public void ProgressStop()
        {
            progressIndicator.Stop();
            progressIndicator.Hide();
        }

        public void SetStatus(string s)
        {
            labelStatus.Text = s;
        }

		private void buttonOk_Click(object sender, EventArgs e)
		{
			AppData.Instance.FormMainInstance.InfoNotice_Ok_Click(sender, e);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            buttonOk = new System.Windows.Forms.Button();
            labelStatus = new System.Windows.Forms.Label();
            panelDummy = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // buttonOk
            // 
            buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonOk.Location = new System.Drawing.Point(263, 79);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(75, 23);
            buttonOk.TabIndex = 4;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += buttonOk_Click;
            // 
            // labelStatus
            // 
            labelStatus.AutoSize = true;
            labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelStatus.Location = new System.Drawing.Point(15, 22);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(56, 20);
            labelStatus.TabIndex = 6;
            labelStatus.Text = "Status";
            // 
            // panelDummy
            // 
            panelDummy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            panelDummy.Location = new System.Drawing.Point(321, 22);
            panelDummy.Name = "panelDummy";
            panelDummy.Size = new System.Drawing.Size(16, 20);
            panelDummy.TabIndex = 7;
            // 
            // UserControlInfoNotice
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panelDummy);
            Controls.Add(labelStatus);
            Controls.Add(buttonOk);
            MinimumSize = new System.Drawing.Size(354, 108);
            Name = "UserControlInfoNotice";
            Size = new System.Drawing.Size(354, 108);
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
