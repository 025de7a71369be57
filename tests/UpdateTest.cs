/*
 * Exercises the automatic update check against an updates.json that holds a latest and a minimum
 * version. LastAutoUpdateCheck gates the check by day: setting it to MinValue lets the check run,
 * and setting it to Today keeps it from running.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PririRen.Tests
{
    public class UpdateTest : ProgramTest
    {
        const string Download = "http://updates.example/download/UserUtility-setup.exe";

        [Fact]
        public void AnOfferedUpdateOpensTheDownloadOnYes()
        {
            AppData.Instance.LastAutoUpdateCheck = DateTime.MinValue;
            AppData.Instance.TestAutoUpdate = true;
            Start();
            // Answering Yes opens the download address, and the check date is set to today.
            Assert.Equal("New version 1.0b40 is available. Do you want to update?", window.AnswerMessageBox(DialogResult.Yes));
            Assert.Equal(new[] { Download }, Browsed());
            Assert.Equal(DateTime.Today, AppData.Instance.LastAutoUpdateCheck.Date);
        }

        [Fact]
        public void AMinimumAboveOursForcesTheUpdateAndQuits()
        {
            // Raising both latest and minimum to 1.0b41, above the running 1.0b40, turns the offer
            // into a required update; after OK the program ends and the download is opened.
            Change("updates.json", "\"latest\": \"1.0b40\"", "\"latest\": \"1.0b41\"");
            Change("updates.json", "\"minimum\": \"0.9\"", "\"minimum\": \"1.0b41\"");
            AppData.Instance.LastAutoUpdateCheck = DateTime.MinValue;
            Start();
            Assert.Equal("You need to update to version 1.0b41.", window.AnswerMessageBox(DialogResult.OK));
            Assert.True(window.Ended());
            Assert.Equal(new[] { Download }, Browsed());
        }

        [Fact]
        public void TheCheckRunsOnceADay()
        {
            AppData.Instance.TestAutoUpdate = true;
            AppData.Instance.LastAutoUpdateCheck = DateTime.Today;
            window = new ProgramWindow();
            // Because the check already ran today, the direct call opens no dialog and only the
            // main form is counted.
            window.Form.AutoUpgradeCheckBackground();
            Assert.Equal(1, window.Ui(() => Application.OpenForms.Count));
        }
    }
}
