/*
 * Opens the updater window in the test process and checks what it shows. It checks the version
 * comparison on load, the connected-users grid and the results of a download. One test changes
 * WebCP to force a mismatch and then puts it back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WebDBUpdate2.Tests
{
    public class WindowTests
    {
        public WindowTests()
        {
            TestEnvironment.Init();
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches child controls at every depth. It takes the first match and throws when no
            // control has the name.
            return (T)form.Controls.Find(name, true)[0];
        }

        private static WebVersionUpdater ShowWindow()
        {
            var window = new WebVersionUpdater();
            window.Show();
            // Handles the messages that showing the window queued, so that work posted during the
            // show is finished before the test asserts.
            Application.DoEvents();
            return window;
        }

        [Fact]
        public void TheComparisonIsShownOnLoad()
        {
            using (var window = ShowWindow())
            {
                Assert.Equal("WebCP 45, version 4.5.0", Find<Label>(window, "lblWebVersion").Text);
                Assert.Equal("CP 120, WebCP 45", Find<Label>(window, "lblHeadOfficeVersion").Text);
                Assert.Equal("The web database matches head office.", Find<Label>(window, "lblStatus").Text);
                Assert.False(Find<PictureBox>(window, "picAlert").Visible);
            }

            // The second window is created after this change, so it reads WebCP 44 against head
            // office's 45 and shows the alert.
            TestEnvironment.ExecuteOnWebDatabase("UPDATE Web_Info SET WebCP = 44");
            try
            {
                using (var window = ShowWindow())
                {
                    Assert.Equal("The web database's WebCP 44 does not match head office's WebCP 45.", Find<Label>(window, "lblStatus").Text);
                    Assert.True(Find<PictureBox>(window, "picAlert").Visible);
                }
            }
            finally
            {
                // Resets the value to 45 so that later tests see a matching database again.
                TestEnvironment.ExecuteOnWebDatabase("UPDATE Web_Info SET WebCP = 45");
            }
        }

        [Fact]
        public void TheConnectedUsersAreListed()
        {
            using (var window = ShowWindow())
            {
                Find<Button>(window, "btnConnectedUsers").PerformClick();

                DataGridView grid = Find<DataGridView>(window, "dgvConnectedUsers");
                Assert.NotEmpty(grid.Rows);
                Assert.Equal("webupdate", grid.Rows[0].Cells["loginame"].Value);
            }
        }

        [Fact]
        public void ADownloadEndsWithTheFilesInTheDownloadFolder()
        {
            // Emptying the folder first means the count of two below covers only this download.
            foreach (string file in Directory.GetFiles(AppContext.DownloadedDBUpdatesPath))
                File.Delete(file);

            using (var window = ShowWindow())
            {
                Find<ComboBox>(window, "cmbMirror").SelectedItem = "IniFile";
                Button download = Find<Button>(window, "btnDownload");
                download.PerformClick();
                // The button stays disabled while downloading. The loop waits up to 600 × 100 ms,
                // about 60 seconds, and pumps messages so the window's updates are applied.
                for (int i = 0; i < 600 && !download.Enabled; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }

                Assert.Equal("2 file(s) downloaded to " + AppContext.DownloadedDBUpdatesPath, Find<Label>(window, "lblDownloadResult").Text);
                Assert.Equal(2, Directory.GetFiles(AppContext.DownloadedDBUpdatesPath, "DBUpdate_*.sql").Length);
                Assert.Equal("Web database version: 4.5.0", Find<Label>(window, "lblUpdatedWebVersion").Text);
            }
        }
    }
}
