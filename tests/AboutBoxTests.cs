/*
 * Checks the About box in a company folder with and without an installed configuration, closing
 * each dialog from its Shown event so that ShowDialog returns without user input. One test closes
 * through the form's CancelButton and the other through Esc passed to the form's dialog-key
 * handling; both expect DialogResult.Cancel.
 */
using System.Windows.Forms;
using Xunit;

namespace XQScheduler.Tests
{
    public class AboutBoxTests
    {
        /// <summary>
        /// The About box as the program shows it; Esc is pressed through the form's own key handling.
        /// </summary>
        private class EscAboutBox : AboutBox
        {
            public EscAboutBox(string screenName) : base(screenName)
            {
                // Esc is sent once the form is visible, since ShowDialog would otherwise block the
                // test.
                Shown += (s, e) => ProcessDialogKey(Keys.Escape);
            }
        }

        /// <summary>
        /// Searches the whole child tree by name and takes the first match; a missing name throws
        /// at the [0] index.
        /// </summary>
        private static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ShowsProductAndInstalledConfigurationAndClosesOnOK()
        {
            using (new Company())
            using (AboutBox box = new AboutBox("Task & List"))
            {
                // The button clicked is the form's CancelButton, so the dialog result is Cancel.
                box.Shown += (s, e) => ((Button)box.CancelButton).PerformClick();
                Assert.Equal(DialogResult.Cancel, box.ShowDialog());
                Assert.Equal("About XQScheduler", box.Text);
                // The screen name is shown exactly as given, ampersand included.
                Assert.Equal("Task & List", Control<Label>(box, "labelScreenName").Text);
                Assert.Equal(Helper.BuildNumber, Control<Label>(box, "labelVersion").Text);
                Assert.StartsWith("Build ", Helper.BuildNumber);
                Assert.Equal("Copyright © TaiRox", Control<Label>(box, "labelCopyright").Text);
                // These three boxes come from the accpac.ini that Company writes: the ENG version,
                // ClientName and ClientID.
                Assert.Equal("6.1A", Control<TextBox>(box, "textSystemManagerVersion").Text);
                Assert.Equal("Sample Company Inc.", Control<TextBox>(box, "textCompany").Text);
                Assert.Equal("C-1001", Control<TextBox>(box, "textClientID").Text);
                Assert.NotNull(Control<PictureBox>(box, "pictureBox1").Image);
                Assert.NotNull(box.Icon);
            }
        }

        [Fact]
        public void LeavesAccpacBoxesEmptyWhenNotInstalledAndClosesOnEsc()
        {
            using (new Company(installed: false))
            using (AboutBox box = new EscAboutBox("Task List"))
            {
                Assert.Equal(DialogResult.Cancel, box.ShowDialog());
                // Without accpac.ini the boxes hold empty strings rather than causing an error.
                Assert.Equal(string.Empty, Control<TextBox>(box, "textSystemManagerVersion").Text);
                Assert.Equal(string.Empty, Control<TextBox>(box, "textCompany").Text);
                Assert.Equal(string.Empty, Control<TextBox>(box, "textClientID").Text);
            }
        }
    }
}
