/*
 * Maps a download source to a downloader: FTP for Mirror1, Mirror2 and IniFile, the AWS downloader
 * for Mirror3. Each downloader is told to load that source's settings before it is returned.
 */
using System.Windows.Forms;

namespace WebDBUpdate2
{
	public static class DownloadFactory
	{
		static DownloadFactory()
		{
		}

		public static DownloaderBase GetDownloader(DownloaderBase.DownloadSource downloadMirror)
		{
			DownloaderBase instance = null;

			if (downloadMirror == DownloaderBase.DownloadSource.Mirror1)
			{
				instance = new DownloaderFTP();
				instance.LoadDownloaderSource(downloadMirror);
			}
			else if (downloadMirror == DownloaderBase.DownloadSource.Mirror2)
			{
				instance = new DownloaderFTP();
				instance.LoadDownloaderSource(downloadMirror);
			}
            else if (downloadMirror == DownloaderBase.DownloadSource.Mirror3)
            {
                instance = new DownloaderAWS();
                instance.LoadDownloaderSource(downloadMirror);
            }
            else if (downloadMirror == DownloaderBase.DownloadSource.IniFile)
			{
				instance = new DownloaderFTP();
				instance.LoadDownloaderSource(downloadMirror);
			}

			// Null when the source matches none of the four branches.
			return instance;
		}
	}
}
