/*
 * Appends timestamped, indented lines to a log file for each run, named from the start time and
 * placed in the application log folder. The static constructor creates that folder and throws when
 * no log path is configured. Every write goes through LogToFile, which first rolls the file over
 * to a _PART file once it passes 1 MB. LogError writes an exception block and then renames the
 * current file with an _Error suffix, so later writes go to that file.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WebDBUpdate2
{
	static public class Logger
	{
		private const Int64 FILE_SIZE_LIMIT = 1048576; // 1MB

		static private string _fileName;
		static private string _filePath;
		static private int _indentLevel;
		/// <summary>
		/// _currentLogLevel is set to 1 and logLevel is reset to 0 on each write, so the level
		/// check in LogToFile always passes.
		/// </summary>
		static private int _currentLogLevel;
		static private int logLevel;
		/// <summary>
		/// Numbers the _PART files created by rollover, starting at 1 and counting across the whole
		/// run.
		/// </summary>
		static private int _sequence;

		static public string LogFileName
		{
			get
			{
				return _fileName;
			}
		}

		static public string LogFilePath
		{
			get
			{
				return _filePath;
			}
		}

		static public int IndentLevel
		{
			get
			{
				return _indentLevel;
			}
			set
			{
				_indentLevel = value;
			}
		}

		static Logger()
		{
			_sequence = 1;
			_fileName = "WebDBUpdater_" + DateTime.Now.ToString("ddMMMyyyy_HH_mm_ss") + ".log";
			if (!string.IsNullOrEmpty(AppContext.ApplicationLogPath))
			{
				if (!Directory.Exists(AppContext.ApplicationLogPath))
				{
					Directory.CreateDirectory(AppContext.ApplicationLogPath);
				}
				_filePath = Path.Combine(AppContext.ApplicationLogPath, _fileName);
			}
			else
			{
				throw new Exception("Application log path is not defined in Program.cs. Please define the same first.");
			}

			_currentLogLevel = 1;
		}


		/// <summary>
		/// Write the text string to the application log, prefixed with a timestamp and indented by the current indent level.
		/// </summary>
		static public void LogToFile(string text)
		{
			logLevel = 0;
			if (_currentLogLevel > 0 && _currentLogLevel >= logLevel)
			{
				if (CheckFileSize())
				{
					try
					{
						using (StreamWriter writer = new StreamWriter(_filePath, true))
						{
							// Blank or whitespace-only text is written unchanged, with no
							// timestamp or indent.
							if (text.Trim().Length == 0)
							{
								writer.WriteLine(text);
							}
							else
							{
								writer.WriteLine(FormatText(text, _indentLevel));
							}
						}
					}
					catch (IOException ex)
					{
						// Only IO errors are shown to the user; other exceptions propagate.
						string msg = string.Format("Error while writing to application log...\n\n{0}\n\n{1}", ex.Message, ex.StackTrace);
						Program.ShowMessage(msg, MessageBoxIcon.Error);
					}
				}
			}
		}


		/// <summary>
		/// Writes the exception message, root exception message, source, target site and stack trace to the log, and renames the log file as an error log.
		/// </summary>
		static public void LogError(Exception ex)
		{
			// A negative indent is clamped to zero here, which also changes IndentLevel for every
			// later write.
			if (_indentLevel < 0)
			{
				_indentLevel = 0;
			}
			string pad = new string(' ', _indentLevel * 4);
			string timestamp = DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt> ") + pad;
			string stackTrace;
			if (!string.IsNullOrEmpty(ex.StackTrace))
			{
				// Each stack-trace line gets the timestamp so it lines up with other entries.
				// LogToFile adds its own timestamp as well, so the first line carries two.
				stackTrace = timestamp + ex.StackTrace.Replace(Environment.NewLine, Environment.NewLine + timestamp);
			}
			else
			{
				stackTrace = timestamp;
			}
			string baseException = ex.GetBaseException().Message;
			string exception = ex.Message;

			//write error message to log
			LogSeparator();
			LogToFile("ERROR: ");
			LogSeparator();
			LogToFile("Message: " + exception);
			if (baseException != exception)
			{
				LogToFile("Root exception message: " + baseException);
			}
			LogToFile("Source: " + ex.Source);
			LogToFile("Target Site: " + ex.TargetSite);
			LogToFile("Stack Trace: ");
			LogToFile(stackTrace);
			LogSeparator();

			//change log file name to Error log
			if (!_filePath.Contains("_Error"))
			{
				string fileNameWithoutExtn = Path.GetFileNameWithoutExtension(_filePath);
				string newFilePath = Path.Combine(Path.GetDirectoryName(_filePath), fileNameWithoutExtn + "_Error.log");
				// When a file with the _Error name already exists, the move is skipped, but later
				// writes still go to the _Error path.
				if (!File.Exists(newFilePath))
				{
					File.Move(_filePath, newFilePath);
				}

				_filePath = newFilePath;
			}
		}


		static public void LogSeparator()
		{
			LogToFile(new string('-', 75));
		}

		static private string FormatText(string text, int indentLevel)
		{
			string pad = "";
			if (indentLevel > 0)
			{
				// Four spaces per level, so level 2 adds eight spaces before the text.
				pad = new string(' ', indentLevel * 4);
			}
			pad = pad + text;

			return DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt> ") + pad;
		}

		static private bool CheckFileSize()
		{
			if (!File.Exists(_filePath))
			{
				return true;
			}

			FileInfo logFile = new FileInfo(_filePath);
			// Example: a log named X.log that is larger than 1048576 bytes is moved to
			// X_PART1.log, and a new file named from the current time begins. The check runs
			// before each write, so a file can exceed the limit by one entry, and the new name
			// does not carry an _Error suffix.
			if (logFile.Length > FILE_SIZE_LIMIT)
			{
				string fileNameWithoutExtn = Path.GetFileNameWithoutExtension(_filePath);
				var newFilePath = Path.Combine(Path.GetDirectoryName(_filePath), string.Concat(fileNameWithoutExtn, "_PART", _sequence++, ".log"));
				logFile.MoveTo(newFilePath);

				_fileName = "WebDBUpdater_" + DateTime.Now.ToString("ddMMMyyyy_HH_mm_ss") + ".log";
				_filePath = Path.Combine(AppContext.ApplicationLogPath, _fileName);
			}

			return true;
		}

	}
}
