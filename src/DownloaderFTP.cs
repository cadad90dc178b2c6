/*
 * Runs file operations against an FTP server through FtpWebRequest, one request per call. Host,
 * credentials and an optional root directory come from LoadDownloaderSource, which the
 * parameterless constructor runs for Mirror1, so a later call for another source overwrites them.
 * Each operation builds its URL from those settings, applies the stored credentials, sends one FTP
 * command, and closes the response before clearing the request field. The request, response and
 * stream fields are shared instance state and hold only the objects of the most recent call.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace WebDBUpdate2
{
	#region "FTPLib Class"
	public class DownloaderFTP : DownloaderBase
	{
		#region Variable Declaration

		private string host;
		private string user;
		private string pass;
		/// <summary>
		/// Request, response and stream of the current operation; each operation replaces them and
		/// sets the request back to null on success.
		/// </summary>
		private FtpWebRequest _FtpRequest;
		private FtpWebResponse _FtpResponse;
		private Stream _FtpStream;
		/// <summary>
		/// Chunk size in bytes for both download reads and upload writes.
		/// </summary>
		private int bufferSize = 2048;
		/// <summary>
		/// Path segment placed between host and file name; it is set only from a fourth line of the
		/// ini file.
		/// </summary>
		private string rootDirectory;
		/// <summary>
		/// Set by Abort; the download loop stops when it is set.
		/// </summary>
		private bool isAbortCalled;

		//Overridden Methods 
		public override event EventHandler<ProgressEventArgs> DownloadProgress;

		/// <summary>
		/// Raises DownloadProgress only when a handler is attached.
		/// </summary>
		protected void OnDownloadProgress(ProgressEventArgs e)
		{
			if (DownloadProgress != null)
			{
				DownloadProgress(this, e);
			}
		}

		#endregion Variable Declaration

		#region Constructors

		/// <summary>
		/// Timeouts are in seconds; operations multiply them by 1000 for the millisecond timeout
		/// properties.
		/// </summary>
		public DownloaderFTP(string hostIP, string userName, string password)
		{
			host = hostIP;
			user = userName;
			pass = password;
			ResponseTimeout = 60;
			ActionTimeout = 60;
		}

		/// <summary>
		/// Starts from the Mirror1 settings; a later LoadDownloaderSource call for another source
		/// replaces them.
		/// </summary>
		public DownloaderFTP()
		{
			LoadDownloaderSource(DownloadSource.Mirror1);
			ResponseTimeout = 60;
			ActionTimeout = 60;
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Sources other than Mirror1, Mirror2 and IniFile, such as Mirror3, match no branch and
		/// leave the current host and credentials unchanged.
		/// </summary>
		public override void LoadDownloaderSource(DownloadSource source)
		{
			if (source == DownloadSource.Mirror1)
			{
				host = "ftp://update1.vendor.example";
				HostInUse = host;
				user = "<MIRROR1_USER>";
				pass = "<MIRROR1_PASSWORD>";
            }
            if (source == DownloadSource.Mirror2)
			{
				host = "ftp://update2.vendor.example";
				HostInUse = host;
				user = "<MIRROR2_USER>";
				pass = "<MIRROR2_PASSWORD>";
			}
			if (source == DownloadSource.IniFile)
			{
				// Expected layout: line one is the host, line two the user name, line three the
				// password, and an optional line four the root directory. Each line is trimmed.
				string iniPath = Path.Combine(AppContext.ApplicationPath, "HOFTP.ini");
				ArrayList details = new ArrayList();
				string data = string.Empty;

				if (File.Exists(iniPath))
				{
					using (StreamReader sr = new StreamReader(iniPath))
					{
						while ((data = sr.ReadLine()) != null)
						{
							details.Add(data.Trim());
						}
					}

					// With fewer than three lines the earlier settings stay in effect, for example
					// the Mirror1 settings set by the constructor. The root directory is read only
					// when the file has exactly four lines, so a fifth line causes the fourth to
					// be ignored.
					if (details.Count >= 3)
					{
						host = Convert.ToString(details[0]);
						HostInUse = host;
						user = Convert.ToString(details[1]);
						pass = Convert.ToString(details[2]);
						if (details.Count == 4)
							rootDirectory = Convert.ToString(details[3]);
					}
				}
				else
				{
					// A missing file only shows a message and raises no exception, so the previous
					// host and credentials remain in use.
					Program.ShowMessage(string.Format("Required HOFTP.ini file not found in {0}", AppContext.ApplicationPath),
						MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// When raiseProgress is set, the remote size is fetched first by a separate SIZE request,
		/// so each progress report carries the total as well as the bytes written so far.
		/// </summary>
		public override void Download(string remoteFile, string localFile, bool raiseProgress)
		{
			long remoteFileSize = 0L;
			if (raiseProgress)
			{
				remoteFileSize = GetFileSize(remoteFile);
			}

			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, remoteFile));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + remoteFile);
				}

				// Timeout limits the wait for the response, and ReadWriteTimeout limits each
				// stream read or write.
				_FtpRequest.Timeout = ResponseTimeout * 1000;
				_FtpRequest.ReadWriteTimeout = ActionTimeout * 1000;

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "RETR";

				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				_FtpStream = _FtpResponse.GetResponseStream();
				if (_FtpStream.CanTimeout)
				{
					_FtpStream.ReadTimeout = ActionTimeout * 1000;
				}
				// FileMode.Create overwrites an existing local file.
				FileStream fileStream = new FileStream(localFile, FileMode.Create);

				byte[] byteBuffer = new byte[bufferSize];
				// The first chunk is read before the loop. Each pass writes the previous chunk and
				// then reads the next one, and the loop ends on a zero-byte read or once Abort has
				// been called.
				int bytesRead = _FtpStream.Read(byteBuffer, 0, bufferSize);
				long localFileSize = 0L;
				try
				{
					while (bytesRead > 0 && !isAbortCalled)
					{
						fileStream.Write(byteBuffer, 0, bytesRead);
						bytesRead = _FtpStream.Read(byteBuffer, 0, bufferSize);
						if (raiseProgress)
						{
							// Progress uses the local file length. A 5000-byte file read in
							// 2048-byte chunks reports 2048, 4096 and 5000, each report coming
							// after the next read.
							localFileSize = fileStream.Length;
							OnDownloadProgress(new ProgressEventArgs(remoteFileSize, localFileSize, remoteFile));
						}
					}
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					// The local file, data stream and response are closed even when a read or
					// write fails, and the error then propagates.
					fileStream.Close();
					_FtpStream.Close();
					_FtpResponse.Close();
				}
				_FtpRequest = null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Sends the local file with STOR in 2048-byte chunks. The request body stream is opened
		/// before the local file, and this loop does not check the Abort flag.
		/// </summary>
		public override void Upload(string remoteFile, string localFile)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, remoteFile));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + remoteFile);
				}

				_FtpRequest.Timeout = ResponseTimeout * 1000;
				_FtpRequest.ReadWriteTimeout = ActionTimeout * 1000;

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "STOR";
				_FtpStream = _FtpRequest.GetRequestStream();

				if (_FtpStream.CanTimeout)
				{
					_FtpStream.WriteTimeout = ActionTimeout * 1000;
				}

				// FileMode.Open requires the local file to exist.
				FileStream fileStream = new FileStream(localFile, FileMode.Open);
				byte[] byteBuffer = new byte[bufferSize];
				int bytesRead = fileStream.Read(byteBuffer, 0, bufferSize);
				try
				{
					while (bytesRead != 0)
					{
						_FtpStream.Write(byteBuffer, 0, bytesRead);
						bytesRead = fileStream.Read(byteBuffer, 0, bufferSize);
					}
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					fileStream.Close();
					_FtpStream.Close();
				}
				// The server's reply to STOR comes once the body is closed; an error there throws.
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				_FtpResponse.Close();

				_FtpRequest = null;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// A failure reply from the server surfaces as a WebException from GetResponse, which
		/// propagates to the caller.
		/// </summary>
		public override void Delete(string deleteFile)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, deleteFile));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + deleteFile);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "DELE";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				_FtpResponse.Close();
				_FtpRequest = null;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// The source path is placed in the request and newFileName is sent as its new name.
		/// </summary>
		public override void Rename(string currentFileNameAndPath, string newFileName)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, currentFileNameAndPath));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + currentFileNameAndPath);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				// RenameTo is sent exactly as given and is not combined with the root directory.
				_FtpRequest.Method = "RENAME";
				_FtpRequest.RenameTo = newFileName;
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				_FtpResponse.Close();
				_FtpRequest = null;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void CreateDirectory(string newDirectory)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, newDirectory));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + newDirectory);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				// Creates the directory at the composed path; MKD does not create missing parent
				// directories.
				_FtpRequest.Method = "MKD";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				_FtpResponse.Close();
				_FtpRequest = null;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// The value is the MDTM reply exposed as LastModified, so it is the server's modification
		/// time. A failed call throws rather than returning null.
		/// </summary>
		public override DateTime? GetFileCreatedDateTime(string fileName)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, fileName));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + fileName);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "MDTM";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				DateTime lastModified = _FtpResponse.LastModified;
				_FtpResponse.Close();
				_FtpRequest = null;

				return lastModified;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override long GetFileSize(string fileName)
		{
			long size = 0L;
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, fileName));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + fileName);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "SIZE";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();

				// The SIZE reply reaches the caller through ContentLength.
				size = _FtpResponse.ContentLength;

				_FtpResponse.Close();
				_FtpRequest = null;
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return size;
		}

		/// <summary>
		/// Returns whatever text the response stream holds, or null when that stream is empty.
		/// </summary>
		public override string GetFileSize(string fileName, bool useSizeCommand)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, fileName));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + fileName);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "SIZE";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();

				_FtpStream = _FtpResponse.GetResponseStream();

				StreamReader _reply = new StreamReader(_FtpStream);
				string size = null;
				try
				{
					while (_reply.Peek() != -1)
					{
						// ReadToEnd consumes everything on the first pass, so the loop body runs
						// at most once.
						size = _reply.ReadToEnd();
					}
				}
				catch (Exception)
				{
					throw;
				}
				_reply.Close();
				_FtpStream.Close();
				_FtpResponse.Close();
				_FtpRequest = null;

				return size;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// NLST returns bare entry names, one per line.
		/// </summary>
		public override string[] DirectoryListSimple(string directory)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, directory));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + directory);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "NLST";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();

				_FtpStream = _FtpResponse.GetResponseStream();

				StreamReader reader = new StreamReader(_FtpStream);
				string result = string.Empty;
				try
				{
					while (reader.Peek() != -1)
					{
						// Each line is followed by "|", so lines "a" and "b" become "a|b|" and
						// split into { "a", "b", "" }. There is always a trailing empty element, and
						// an empty listing gives { "" }.
						result = result + reader.ReadLine() + "|";
					}
				}
				catch (Exception)
				{
					throw;
				}
				reader.Close();
				_FtpStream.Close();
				_FtpResponse.Close();
				_FtpRequest = null;

				try
				{
					return result.Split("|".ToCharArray());
				}
				catch (Exception)
				{
					throw;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// LIST returns one server-formatted line per entry. The lines are joined and split as in
		/// DirectoryListSimple, so the result has the same trailing empty element.
		/// </summary>
		public override string[] DirectoryListDetailed(string directory)
		{
			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, directory));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + directory);
				}

				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				_FtpRequest.KeepAlive = true;
				_FtpRequest.Method = "LIST";
				_FtpResponse = (FtpWebResponse)_FtpRequest.GetResponse();

				_FtpStream = _FtpResponse.GetResponseStream();

				StreamReader reader = new StreamReader(_FtpStream);
				string result = string.Empty;
				try
				{
					while (reader.Peek() != -1)
					{
						result = result + reader.ReadLine() + "|";
					}
				}
				catch (Exception)
				{
					throw;
				}
				reader.Close();
				_FtpStream.Close();
				_FtpResponse.Close();
				_FtpRequest = null;

				try
				{
					return result.Split("|".ToCharArray());
				}
				catch (Exception)
				{
					throw;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Unlike DirectoryListSimple, this method splits on CRLF and drops empty entries, so an
		/// empty listing gives an empty array. It leaves KeepAlive at its default and keeps the
		/// response in a local variable instead of the shared field.
		/// </summary>
		public override string[] GetFileList(string directory)
		{
			string[] fileList = null;

			try
			{
				if (!string.IsNullOrEmpty(rootDirectory))
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(string.Format(host + "/{0}/{1}", rootDirectory, directory));
				}
				else
				{
					_FtpRequest = (FtpWebRequest)WebRequest.Create(host + "/" + directory);
				}

				_FtpRequest.Method = "NLST";
				_FtpRequest.Credentials = new NetworkCredential(user, pass);
				FtpWebResponse ftpResponse = (FtpWebResponse)_FtpRequest.GetResponse();
				StreamReader streamReader = new StreamReader(ftpResponse.GetResponseStream());
				fileList = streamReader.ReadToEnd().Split(new string[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);

				streamReader.Close();
				ftpResponse.Close();
			}
			catch (Exception e)
			{
				throw e;
			}

			return fileList;
		}

		/// <summary>
		/// A download that is running stops after the chunk it is writing.
		/// </summary>
		public override void Abort()
		{
			// Only the Download loop reads this flag, and no method here sets it back to false.
			isAbortCalled = true;
		}

		#endregion Public Methods
	}

	#endregion "FTPLib Class"
}
