/*
 * Defines the contract each file-transfer backend fulfils: transfers, remote file operations,
 * metadata and listings, a source selector, a progress event and an abort request. It also carries
 * shared timeout settings and the name of the host in use.
 */
using System;

namespace WebDBUpdate2
{
    public abstract class DownloaderBase
    {
        #region Abstract Methods

        /// <summary>
        /// raiseProgress decides whether DownloadProgress fires while copying; DownloaderAWS fires
        /// it after each chunk written.
        /// </summary>
        public abstract void Download(string sourceFilePath, string destFilePath, bool raiseProgress);

        public abstract void Upload(string remoteFile, string localFile);

        public abstract void Delete(string deleteFile);

        public abstract void Rename(string currentFileNameAndPath, string newFileName);

        public abstract void CreateDirectory(string newDirectory);

        public abstract DateTime? GetFileCreatedDateTime(string fileName);

        public abstract long GetFileSize(string fileName);

        public abstract string GetFileSize(string fileName, bool useSizeCommand);

        public abstract string[] DirectoryListSimple(string directory);

        public abstract string[] DirectoryListDetailed(string directory);

        public abstract string[] GetFileList(string directory);

        /// <summary>
        /// Selects the mirror or source that later calls use; DownloaderAWS acts only on Mirror3.
        /// </summary>
        public abstract void LoadDownloaderSource(DownloadSource source);

        public abstract event EventHandler<ProgressEventArgs> DownloadProgress;

        /// <summary>
        /// Asks a running transfer to stop; in DownloaderAWS the download loop polls a flag instead
        /// of being interrupted.
        /// </summary>
        public abstract void Abort();

        #endregion Abstract Methods

        #region Variables
        #endregion Variables

        #region Properties

        /// <summary>
        /// No unit is fixed here; DownloaderAWS reads ActionTimeout as seconds when it sets the
        /// stream read timeout.
        /// </summary>
        public int ResponseTimeout { get; set; }
        public int ActionTimeout { get; set; }
        private string host;
        private string user;
        private string pass;

        /// <summary>
        /// Display name of the host in use, which DownloaderAWS sets in LoadDownloaderSource.
        /// </summary>
        public string HostInUse
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        #endregion Properties

        #region Events
        #endregion Events

        #region Constructors and Destructors
        #endregion Constructors and Destructors

        #region Enum

        public enum DownloadSource
        {
            /// <summary>
            /// Primary Download Mirror
            /// </summary>
            Mirror1,

            /// <summary>
            /// Secondary Download Mirror
            /// </summary>
            Mirror2,

            /// <summary>
            /// Third Download Source
            /// </summary>
            Mirror3,
            /// <summary>
            /// Auto Update Configuration file.
            /// </summary>
            IniFile
        }

        #endregion Enum
    }
}
