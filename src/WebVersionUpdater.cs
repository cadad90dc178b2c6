/*
 * A form that, on load, compares the web database's Web_Info row with head office's packdef row.
 * On request it lists sessions on the web database, and it downloads update files from the chosen
 * mirror on a BackgroundWorker. The data access object created on load is reused by the
 * connected-users button and by the completion handler, which re-reads the web version after each
 * download. The download click hands the downloader to the worker and turns its progress event
 * into ReportProgress calls. RunWorkerCompleted then restores the buttons and shows the file
 * count, the cancellation or the error.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using WebDBUpdate2.SQL;

namespace WebDBUpdate2
{
    /// <summary>
    /// Compares the web database with head office, lists who is connected to the web database
    /// and downloads the database update files from the chosen mirror.
    /// </summary>
    public partial class WebVersionUpdater : Form
    {
        // {0} is replaced with the web database's name by GetConnectedUsersAndApplications.
        private const string ConnectedUsersQuery = "Select hostname, program_name, loginame from sys.sysprocesses where dbid = db_id('{0}')";

        /// <summary>
        /// Created in WebVersionUpdater_Load and shared by the handlers below.
        /// </summary>
        private WebVersionUpdateDataAccess _dataAccess;
        /// <summary>
        /// Set on each download click and aborted by the cancel button.
        /// </summary>
        private DownloaderBase _downloader;

        public WebVersionUpdater()
        {
            InitializeComponent();
            // Names are added in declaration order, so index 0 is Mirror1 and index 3 is IniFile.
            cmbMirror.Items.AddRange(Enum.GetNames(typeof(DownloadSource)));
        }

        private void WebVersionUpdater_Load(object sender, EventArgs e)
        {
            try
            {
                Logger.LogToFile("Comparing the web database with head office...");
                _dataAccess = new WebVersionUpdateDataAccess();
                DataSet web = _dataAccess.GetWebVersion_Web();
                DataSet headOffice = _dataAccess.GetWebPatchDetails_Local();

                string headOfficeWebCP = FirstValue(headOffice, "WebCP");
                lblHeadOfficeVersion.Text = string.Format("CP {0}, WebCP {1}", FirstValue(headOffice, "CP"), headOfficeWebCP);
                if (web == null)
                {
                    lblWebVersion.Text = "Web_Info table not found";
                    lblStatus.Text = "The web database has no Web_Info table.";
                    picAlert.Visible = true;
                }
                else
                {
                    string webCP = FirstValue(web, "WebCP");
                    lblWebVersion.Text = string.Format("WebCP {0}, version {1}", webCP, FirstValue(web, "WebVersion"));
                    // Plain string comparison: WebCP 12 against 12 hides the alert and 12 against
                    // 13 shows it, while two missing rows both give an empty string and count as a
                    // match.
                    picAlert.Visible = webCP != headOfficeWebCP;
                    lblStatus.Text = picAlert.Visible
                        ? string.Format("The web database's WebCP {0} does not match head office's WebCP {1}.", webCP, headOfficeWebCP)
                        : "The web database matches head office.";
                }
                Logger.LogToFile(lblStatus.Text);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Unable to compare the web database with head office.", ex);
            }
        }

        private static string FirstValue(DataSet ds, string column)
        {
            // Convert.ToString also turns a DBNull cell into an empty string.
            return ds.Tables[0].Rows.Count > 0 ? Convert.ToString(ds.Tables[0].Rows[0][column]) : "";
        }

        private void btnConnectedUsers_Click(object sender, EventArgs e)
        {
            try
            {
                Logger.LogToFile("Listing the users connected to the web database...");
                // Binds the grid to the host name, program name and login of every session whose
                // database is the web database.
                dgvConnectedUsers.DataSource = _dataAccess.GetConnectedUsersAndApplications(ConnectedUsersQuery).Tables[0];
                Logger.LogToFile(dgvConnectedUsers.RowCount + " connection(s) listed.");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Unable to list the connected users.", ex);
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // The chosen index is the DownloaderBase.DownloadSource; none chosen gives no downloader.
            _downloader = DownloadFactory.GetDownloader((DownloaderBase.DownloadSource)cmbMirror.SelectedIndex);
            if (_downloader == null)
            {
                Program.ShowMessage("Please choose a mirror to download from.", MessageBoxIcon.Warning);
                return;
            }

            Logger.LogToFile("Downloading database updates from " + _downloader.HostInUse + "...");
            _downloader.DownloadProgress += Downloader_DownloadProgress;
            // The buttons stay swapped until RunWorkerCompleted restores them, so no second
            // RunWorkerAsync can reach the busy worker, where it would throw.
            btnDownload.Enabled = false;
            btnCancel.Enabled = true;
            lblDownloadResult.Text = "";
            bgwDownload.RunWorkerAsync(_downloader);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Logger.LogToFile("Download cancelled by the user.");
            // CancelAsync only sets CancellationPending, which DoWork reads after each file; Abort
            // is also called on the downloader.
            bgwDownload.CancelAsync();
            _downloader.Abort();
        }

        /// <summary>
        /// Runs off the UI thread and touches no controls; an exception thrown here reaches
        /// RunWorkerCompleted as e.Error.
        /// </summary>
        private void bgwDownload_DoWork(object sender, DoWorkEventArgs e)
        {
            var downloader = (DownloaderBase)e.Argument;
            int count = 0;
            foreach (string file in downloader.GetFileList(AppContext.RemoteDBUpdatesPath))
            {
                Logger.LogToFile("Downloading " + file);
                downloader.Download(AppContext.RemoteDBUpdatesPath + "\\" + file, Path.Combine(AppContext.DownloadedDBUpdatesPath, file), true);
                // Checked after each file, so when cancel is pressed the file just fetched is not
                // counted and the remaining files are skipped.
                if (bgwDownload.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                count++;
            }
            e.Result = count;
        }

        private void Downloader_DownloadProgress(object sender, ProgressEventArgs e)
        {
            // For example, 512 of 2048 bytes gives 25; the result is capped at 100 and is 0 when
            // the total is zero or negative.
            int percent = e.BytesToDownload > 0 ? (int)Math.Min(100, e.BytesDownloaded * 100 / e.BytesToDownload) : 0;
            // Hands the percentage and file name to ProgressChanged, which the worker raises on
            // the UI thread.
            bgwDownload.ReportProgress(percent, e.FileName);
        }

        private void bgwDownload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;
            lblFileName.Text = Convert.ToString(e.UserState);
        }

        private void bgwDownload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Restored first so the buttons come back after success, cancellation and error alike.
            btnDownload.Enabled = true;
            btnCancel.Enabled = false;
            if (e.Error != null)
            {
                // Logged as the worker raised it, with the worker's stack trace.
                Logger.LogError(e.Error);
                Program.ShowException("Unable to download the database updates.", e.Error);
                return;
            }
            try
            {
                // e.Result is read only when the download was not cancelled, because reading it
                // after a cancellation throws.
                lblDownloadResult.Text = e.Cancelled
                    ? "Download cancelled."
                    : string.Format("{0} file(s) downloaded to {1}", e.Result, AppContext.DownloadedDBUpdatesPath);
                Logger.LogToFile(lblDownloadResult.Text);
                // The web version is read again after every download, whether or not it was
                // cancelled.
                lblUpdatedWebVersion.Text = "Web database version: " + _dataAccess.GetUpdatedWebVersion_Web();
                Logger.LogToFile(lblUpdatedWebVersion.Text);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Unable to read the web database's version.", ex);
            }
        }
    }

    /// <summary>
    /// The mirror combo lists these names in this order, so each name's position is its selected
    /// index.
    /// </summary>
    public enum DownloadSource
    {
        Mirror1,
        Mirror2,
        Mirror3,
        IniFile
    }

    /// <summary>
    /// The data access class builds a local connection only for ORACLE and POSTGRESQL.
    /// </summary>
    public enum TordarixDBType
    {
        NONE,
        ORACLE,
        POSTGRESQL
    }    
}
