/*
 * Exercises the two download sources from DownloadFactory: the FTP host read from HOFTP.ini
 * (IniFile) and the S3 mirror (Mirror3). The remote update folder is expected to hold exactly
 * DBUpdate_046.sql and DBUpdate_047.sql, each over 2048 bytes. Tests that change shared state,
 * namely HOFTP.ini, the ProxyConfig app setting or bucket objects, put it back in finally blocks
 * so the other tests still see the usual setup. Each test starts with TestEnvironment.Init through
 * the constructor.
 */
using System;
using System.IO;
using System.Linq;
using Amazon.S3;
using Amazon.S3.Model;
using Xunit;

namespace WebDBUpdate2.Tests
{
    public class MirrorTests
    {
        private static readonly string IniPath = Path.Combine(AppContext.ApplicationPath, "HOFTP.ini");

        public MirrorTests()
        {
            TestEnvironment.Init();
        }

        [Theory]
        [InlineData(DownloaderBase.DownloadSource.IniFile)]
        [InlineData(DownloaderBase.DownloadSource.Mirror3)]
        public void TheUpdateFilesDownloadWithProgressUpToTheirSize(DownloaderBase.DownloadSource source)
        {
            DownloaderBase downloader = DownloadFactory.GetDownloader(source);
            ProgressEventArgs last = null;
            // The handler keeps only the latest event, so after Download, last is the final
            // progress report.
            downloader.DownloadProgress += (sender, e) => last = e;

            string[] files = downloader.GetFileList(AppContext.RemoteDBUpdatesPath);
            Assert.Equal(new[] { "DBUpdate_046.sql", "DBUpdate_047.sql" }, files.OrderBy(f => f));
            foreach (string file in files)
            {
                string localFile = Path.Combine(TestEnvironment.Root, source + "_" + file);
                downloader.Download(AppContext.RemoteDBUpdatesPath + "\\" + file, localFile, true);

                // The size is taken from the file on disk, so both counters of the last report
                // must match what was actually written, meaning progress ends at 100%.
                long size = new FileInfo(localFile).Length;
                Assert.True(size > 2048);
                Assert.Equal(size, last.BytesToDownload);
                Assert.Equal(size, last.BytesDownloaded);
            }
        }

        [Theory]
        [InlineData(DownloaderBase.DownloadSource.IniFile)]
        [InlineData(DownloaderBase.DownloadSource.Mirror3)]
        public void AbortStopsADownloadThatIsRunning(DownloaderBase.DownloadSource source)
        {
            DownloaderBase downloader = DownloadFactory.GetDownloader(source);
            // Abort is called from the first progress event, so the download is stopped while it
            // is running.
            downloader.DownloadProgress += (sender, e) => downloader.Abort();
            string remoteFile = AppContext.RemoteDBUpdatesPath + "\\DBUpdate_046.sql";
            string localFile = Path.Combine(TestEnvironment.Root, source + "_aborted.sql");

            downloader.Download(remoteFile, localFile, true);

            // The download returns without throwing and leaves a partial file of at least one
            // byte, short of the full size.
            Assert.InRange(new FileInfo(localFile).Length, 1, downloader.GetFileSize(remoteFile) - 1);
        }

        [Fact]
        public void TheFtpMirrorUploadsRenamesAndDeletes()
        {
            DownloaderBase ftp = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.IniFile);
            string directory = "WebUpdates/Test_" + Guid.NewGuid().ToString("N");
            string localFile = Path.Combine(TestEnvironment.Root, "upload.txt");
            File.WriteAllText(localFile, "upload test");

            ftp.CreateDirectory(directory);
            ftp.Upload(directory + "/a.txt", localFile);
            // 11 is the byte length of "upload test".
            Assert.Equal(11, ftp.GetFileSize(directory + "/a.txt"));
            // A day either side allows for clock and time-zone differences between the server and
            // this machine.
            Assert.InRange(ftp.GetFileCreatedDateTime(directory + "/a.txt").Value, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1));
            Assert.Contains(ftp.DirectoryListDetailed(directory), line => line.EndsWith(" a.txt"));

            // Rename takes the full old path but only the new name, which stays in the same
            // directory.
            ftp.Rename(directory + "/a.txt", "b.txt");
            Assert.Equal(new[] { "b.txt" }, ftp.GetFileList(directory));

            ftp.Delete(directory + "/b.txt");
            Assert.Empty(ftp.GetFileList(directory));
            // Listing an empty directory gives one empty string, not an empty array, unlike
            // GetFileList.
            Assert.Equal(new[] { "" }, ftp.DirectoryListSimple(directory));
            Assert.Equal(new[] { "" }, ftp.DirectoryListDetailed(directory));
        }

        [Fact]
        public void TheS3MirrorDatesAFileByItsOwnLastWrite()
        {
            // The cast is needed because GetAWSConfig is only on DownloaderAWS.
            var aws = (DownloaderAWS)DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.Mirror3);
            string file = "WebUpdates/DBUpdates/DBUpdate_046.sql";
            string newerFile = "WebUpdates/Test_" + Guid.NewGuid().ToString("N") + ".txt";
            using (IAmazonS3 client = new AmazonS3Client(aws.GetAWSConfig()))
            {
                // A newer object is put in the bucket so the test shows that the date comes from
                // the file asked for, not from the newest object around it.
                client.PutObject(new PutObjectRequest { BucketName = "tordarix", Key = newerFile, ContentBody = "newer" });
                try
                {
                    Assert.Equal(client.GetObjectMetadata("tordarix", file).LastModified, aws.GetFileCreatedDateTime(file));
                }
                finally
                {
                    client.DeleteObject("tordarix", newerFile);
                }
            }
        }

        [Fact]
        public void HoftpIniNeedsThreeLinesAndTakesAFourthAsTheRootDirectory()
        {
            string original = File.ReadAllText(IniPath);
            string[] lines = File.ReadAllLines(IniPath);
            try
            {
                // With only two lines the file is not used, and the built-in host is in use.
                File.WriteAllLines(IniPath, lines.Take(2));
                Assert.Equal("ftp://update1.vendor.example", DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.IniFile).HostInUse);

                // A fourth line sets the root directory, so "DBUpdates" resolves beneath
                // "WebUpdates" and finds the two update files.
                File.WriteAllLines(IniPath, lines.Take(3).Concat(new[] { "WebUpdates" }));
                DownloaderBase ftp = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.IniFile);
                Assert.Equal(lines[0], ftp.HostInUse);
                Assert.Equal(2, ftp.GetFileList("DBUpdates").Length);
            }
            finally
            {
                // The saved text is written back as it was read, line endings included.
                File.WriteAllText(IniPath, original);
            }
        }

        [Fact]
        public void AProxyConfigNeedsFourElements()
        {
            var aws = (DownloaderAWS)DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.Mirror3);
            // Three comma-separated elements are too few: both GetAWSConfig and GetFileList must
            // reject them with a message containing "minimum 4".
            AppContext.AppSettings.Settings.Add("ProxyConfig", "proxy.example,8080,user");
            try
            {
                Assert.Contains("minimum 4", Assert.Throws<Exception>(() => aws.GetAWSConfig()).Message);
                Assert.Contains("minimum 4", Assert.Throws<Exception>(() => aws.GetFileList(AppContext.RemoteDBUpdatesPath)).Message);

                // With four elements, the first two become ProxyHost and ProxyPort.
                AppContext.AppSettings.Settings["ProxyConfig"].Value = "proxy.example,8080,user,secret";
                var config = aws.GetAWSConfig();
                Assert.Equal("proxy.example", config.ProxyHost);
                Assert.Equal(8080, config.ProxyPort);
            }
            finally
            {
                AppContext.AppSettings.Settings.Remove("ProxyConfig");
            }
        }
    }
}
