/*
 * Carries one progress report for a transfer: the total bytes expected, the bytes done so far and
 * the local file name.
 */
using System;

namespace WebDBUpdate2
{
    public class ProgressEventArgs : EventArgs
    {
        public Int64 BytesToDownload { get; set; }
        public Int64 BytesDownloaded { get; set; }
        public string FileName { get; set; }

        public ProgressEventArgs(Int64 bytesToDownload, Int64 bytesDownloaded, string fileName)
        {
            this.BytesDownloaded = bytesDownloaded;
            this.BytesToDownload = bytesToDownload;
            this.FileName = fileName;
        }
    }
}
