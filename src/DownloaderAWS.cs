/*
 * Implements the downloader contract against one Amazon S3 bucket. LoadDownloaderSource picks the
 * bucket and sets credential variables in the process environment. Each operation then builds a
 * short-lived S3 client from GetAWSConfig, which fixes the region and adds an optional proxy from
 * app settings. Most methods turn a Windows-style path into an S3 key. Download streams an object
 * to a local file in chunks, raises DownloadProgress after each chunk and stops early once Abort
 * has set a shared flag.
 */
using System;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.S3.IO;
using Amazon.S3;
using Amazon.S3.Model;
using System.Net;

namespace WebDBUpdate2
{
    public class DownloaderAWS : DownloaderBase
    {
        GetObjectRequest objRequest;
        GetObjectResponse objResponse;
        /// <summary>
        /// Set by Abort and checked by the Download loop. Nothing in this class clears it, so once
        /// set it also stops later downloads on this instance.
        /// </summary>
        bool isAbortCalled = false;
        private string _bucketName = "";
        Int32 bufferSize = 2048;

        /// <summary>
        /// The source is selected at once, so the bucket is set before any call. Both timeouts
        /// default to 60, which Download treats as seconds.
        /// </summary>
        public DownloaderAWS()
        {
            LoadDownloaderSource(DownloadSource.Mirror3);
            ResponseTimeout = 60;
            ActionTimeout = 60;
        }

        public override event EventHandler<ProgressEventArgs> DownloadProgress;
        public void OnDownloadProgress(ProgressEventArgs e)
        {
            if (DownloadProgress != null)
            {
                DownloadProgress(this, e);
            }
        }

        public override void LoadDownloaderSource(DownloadSource source)
        {
            // Only Mirror3 changes anything; other sources leave the bucket name and environment
            // as they were. The environment variables are process-wide and stay set for the rest
            // of the process.
            if (source == DownloadSource.Mirror3)
            {
                _bucketName = "tordarix";
                System.Environment.SetEnvironmentVariable("AWS_ACCESS_KEY_ID", "YOUR_AWS_ACCESS_KEY_ID");
                System.Environment.SetEnvironmentVariable("AWS_SECRET_KEY", "YOUR_AWS_SECRET_KEY");
                HostInUse = "Amazon S3";
            }
        }

        public override void Download(string sourceFilePath, string destFilePath, bool raiseProgress)
        {
            // Example: \db\v2\run.sql becomes db/v2/run.sql, because S3 keys use forward slashes
            // and carry no leading slash.
            sourceFilePath = sourceFilePath.Replace("\\", "/"); 
            if (sourceFilePath.StartsWith("/"))
                sourceFilePath = sourceFilePath.Substring(1);

            using (IAmazonS3 client = new AmazonS3Client(GetAWSConfig()))
            {
                objRequest = new GetObjectRequest
                {
                    BucketName = _bucketName,
                    Key = sourceFilePath
                };
                using (objResponse = client.GetObject(objRequest))
                {
                    Stream responseStream = objResponse.ResponseStream;
                    // ReadTimeout is in milliseconds, so the default ActionTimeout of 60 gives
                    // 60000 ms for each read.
                    responseStream.ReadTimeout = ActionTimeout * 1000;
                    // FileMode.Create overwrites any existing file at the destination. The finally
                    // block closes the file even when a read fails or Abort is seen, so a partial
                    // file stays behind in those cases.
                    FileStream fileStream = new FileStream(destFilePath, FileMode.Create);
                    byte[] buffer = new byte[bufferSize];
                    // The first chunk is read before the loop. Each pass writes the chunk in hand
                    // and then reads the next, so the loop ends when a read returns 0 or the abort
                    // flag is set.
                    int bytesRead = responseStream.Read(buffer, 0, bufferSize);
                    long contentLength = objResponse.ContentLength;
                    long bytesDownloaded = 0;

                    try
                    {
                        while (bytesRead > 0 && !isAbortCalled)
                        {
                            fileStream.Write(buffer, 0, bytesRead);
                            bytesRead = responseStream.Read(buffer, 0, bufferSize);

                            if (raiseProgress)
                            {
                                // Progress is the count of bytes written so far. Example: a
                                // 5000-byte object read as 2048, 2048 and 904 bytes reports 2048,
                                // 4096 and 5000 against a total of 5000.
                                bytesDownloaded = fileStream.Length;

                                ProgressEventArgs ea = new ProgressEventArgs(contentLength, bytesDownloaded, destFilePath);
                                OnDownloadProgress(ea);
                            }
                        }
                    }
                    catch (AmazonS3Exception)
                    {
                        // S3 errors raised in the loop propagate once the finally block has closed
                        // both streams.
                        throw;
                    }
                    finally
                    {
                        fileStream.Close();
                        responseStream.Close();
                    }
                    objRequest = null;
                }
            }
        }

        public override void Upload(string remoteFile, string localFile)
        {
        }

        public override void Delete(string deleteFile)
        {
        }

        public override void Rename(string currentFileNameAndPath, string newFileName)
        {
        }

        public override void CreateDirectory(string newDirectory)
        {
        }

        public override DateTime? GetFileCreatedDateTime(string fileName)
        {
            // Returns the object's last-write time from S3FileInfo, not a creation time. This
            // method does not normalize the path, so callers must pass an S3 key with forward
            // slashes and no leading slash.
            try
            {
                using (IAmazonS3 client = new AmazonS3Client(GetAWSConfig()))
                {
                    objRequest = new GetObjectRequest
                    {
                        BucketName = _bucketName,
                        Key = fileName
                    };
                    S3FileInfo fileInfo = new S3FileInfo(client, _bucketName, fileName);
                    return fileInfo.LastWriteTime;
                }
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// Normalizes the path the same way as Download and returns the object's length in bytes
        /// from S3FileInfo.
        /// </summary>
        public override long GetFileSize(string fileName)
        {
            try
            {
                fileName = fileName.Replace("\\", "/");
                if (fileName.StartsWith("/"))
                    fileName = fileName.Substring(1);
                using (IAmazonS3 client = new AmazonS3Client(GetAWSConfig()))
                {
                    objRequest = new GetObjectRequest
                    {
                        BucketName = _bucketName,
                        Key = fileName
                    };

                    S3FileInfo fileInfo = new S3FileInfo(client, _bucketName, fileName);
                    return fileInfo.Length;
                }

            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                throw amazonS3Exception;
            }

        }

        public override string GetFileSize(string fileName, bool useSizeCommand)
        {
            try
            {
                fileName = fileName.Replace("\\", "/");
                if (fileName.StartsWith("/"))
                    fileName = fileName.Substring(1);
                using (IAmazonS3 client = new AmazonS3Client(GetAWSConfig()))
                {
                    objRequest = new GetObjectRequest
                    {
                        BucketName = _bucketName,
                        Key = fileName
                    };
                    S3FileInfo fileInfo = new S3FileInfo(client, _bucketName, fileName);
                }
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                throw amazonS3Exception;
            }
            return "";
        }

        public override string[] DirectoryListSimple(string directory)
        {
            using (IAmazonS3 client = new AmazonS3Client(GetAWSConfig()))
            {
                try
                {
                    objRequest = new GetObjectRequest
                    {
                        BucketName = _bucketName,
                        Key = directory
                    };

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return new string[1] { "" };
        }
        public override string[] DirectoryListDetailed(string directory)
        {
            return new string[1] {""};
        }
        /// <summary>
        /// Lists only the files directly under the normalized prefix. Names are joined with CRLF
        /// and then split with empty entries removed. Files a.sql and b.sql give ["a.sql",
        /// "b.sql"], and an empty directory gives an empty array.
        /// </summary>
        public override string[] GetFileList(string directory)
        {
            directory = directory.Replace("\\", "/");
            if (directory.StartsWith("/"))
                directory = directory.Substring(1);
            using (IAmazonS3 client = new AmazonS3Client(GetAWSConfig()))
            {
            S3DirectoryInfo dirInfo = new S3DirectoryInfo(client, _bucketName, directory);
                S3FileInfo[] objects = dirInfo.GetFiles();
                string allFiles = "";
                foreach(S3FileInfo s3Object in objects)
            {
                allFiles = allFiles + "\r\n" + s3Object.Name;
            }
            return allFiles.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        

        /// <summary>
        /// Builds a new config on each call with the APSouth1 region. ProxyConfig, when present,
        /// must read host,port,user,password. Fewer than four parts throws, and a port that is not
        /// numeric makes Convert.ToInt32 throw. Parts after the fourth are ignored, so a comma
        /// inside the password splits it.
        /// </summary>
        public AmazonS3Config GetAWSConfig()
        {
            AmazonS3Config ret = new AmazonS3Config();
            ret.RegionEndpoint = RegionEndpoint.APSouth1;
            if (AppContext.AppSettings.Settings.AllKeys.Contains("ProxyConfig"))
            {
                var proxyConfig = AppContext.AppSettings.Settings["ProxyConfig"].Value;
                string[] proxyElements = proxyConfig.Split(',');
                if (proxyElements.Length < 4)
                {
                    throw new Exception("Proxy configuration should have minimum 4 comma separated elements as below."
                            + "\n\n<host/server>,<port>,<user>,<password>");
                }
                ret.ProxyHost = proxyElements[0];
                ret.ProxyPort = Convert.ToInt32(proxyElements[1]);
                ret.ProxyCredentials = new NetworkCredential(proxyElements[2], proxyElements[3]);
                ret.ProxyBypassOnLocal = true;
            }
            return ret;
        }

        /// <summary>
        /// Only sets the flag. A running Download stops at its next loop check, after the current
        /// read returns.
        /// </summary>
        public override void Abort()
        {
            this.isAbortCalled = true;
        }
    }
}
