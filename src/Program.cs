/*
 * Starts the updater. It routes unhandled exceptions to message boxes, registers the embedded skin
 * and refuses to start when another instance is detected. It then fills AppContext with captions,
 * date formats and the log, temp, download and remote paths, and creates the local folders. The
 * prerequisite check and the database-type check must both pass before WebVersionUpdater opens.
 * The ShowMessage overloads all end in the four-argument one, which picks the caption from the
 * icon, and the exception handlers and ShowException helpers build their text and pass it there.
 */
using Amazon.S3;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.LookAndFeel;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using WebDBUpdate2.Properties;
using System.Drawing;

namespace WebDBUpdate2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.ThreadException += Application_ThreadException;
                // SetUnhandledExceptionMode throws once a window has been created, so this must
                // run before any form exists; exceptions on the UI thread then reach
                // Application_ThreadException instead of ending the process.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                // Exceptions on other threads are only reported here; the runtime still ends the
                // process after the handler returns.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                Application.ApplicationExit += Application_ApplicationExit;
                
                //Skin initializations
                BonusSkins.Register();               
                AppearanceObject.DefaultFont = new System.Drawing.Font("Segoe UI", 8.25f);
                // Builds the Metro skin from this assembly's embedded resources whose names begin
                // with WebDBUpdate2.SkinData., and registers it with the skin manager on the next
                // line.
                var skinDirectCreator = new DevExpress.Skins.Info.SkinBlobXmlCreator("Metro", "WebDBUpdate2.SkinData.",
                    typeof(Program).Assembly);
                SkinManager.Default.RegisterSkin(skinDirectCreator);
                AsyncAdornerBootStrapper.RegisterLookAndFeel("Metro", "WebDBUpdate2.SkinData.", typeof(Program).Assembly);
                UserLookAndFeel.Default.SetSkinStyle("Metropolis");
                SkinManager.EnableFormSkins();
                SkinManager.EnableMdiFormSkins();

                // A throwing constructor is taken to mean another copy is running, so Main returns
                // before any path, folder or log is set up.
                try { var singleInstance = new SingleInstance(100, "Global\\WEBDB_UPDATER"); }
                catch (Exception) { MessageBox.Show("Another instance of Web Db Updater is possibly running. Please try later.");  return; }

                //Main app context initializations
                AppContext.ApplicationName = "Web Database Updates";
                AppContext.WinFormErrorMessageCaption = "Web Database Updates - Error";
                AppContext.WinFormWarningMessageCaption = "Web Database Updates - Warning";
                AppContext.WinFormDefaultMessageCaption = "Web Database Updates";

                AppContext.ShortDateFormat = "dd/MM/yyyy";
                // hh is the 12-hour clock and tt the AM/PM marker, so nine seconds after five past
                // two in the afternoon prints as 02:05:09 PM.
                AppContext.ShortDateTimeFormat = "dd/MM/yyyy hh:mm:ss tt";

                // Log path creation
                var invalidCharsRemoved = System.IO.Path.GetInvalidFileNameChars().Aggregate(GetHostName(), (current, c) => current.Replace(c.ToString(), string.Empty));
                // Every character that is invalid in a file name is stripped from the host name
                // before it becomes the last folder, so a host reported as PC:01 logs to
                // TORDARIX\Logs\Web Database Updates\PC01 under the machine-wide common
                // application data folder.
                var logPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            System.IO.Path.Combine("TORDARIX\\Logs\\" + AppContext.ApplicationName, invalidCharsRemoved));

                //Temo directory path creation
                var tempPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORDARIX\\" + AppContext.ApplicationName);

                AppContext.ApplicationLogFileName = "WebDBUpdater";
                AppContext.ApplicationLogPath  = logPath;
                AppContext.ApplicationTempPath = tempPath;

                // Both folders sit under the per-user temp path built above, while the log folder
                // is shared by all users of the machine.
                AppContext.DownloadedDBUpdatesPath = System.IO.Path.Combine(AppContext.ApplicationTempPath, "DBUpdates");
                AppContext.ScriptRunOutputPath = System.IO.Path.Combine(AppContext.ApplicationTempPath, "ScriptOutput");

                // These remote folders are relative; the download form lists RemoteDBUpdatesPath
                // on the chosen mirror and prefixes each file name with it.
                AppContext.RemoteAutoUpdatePath = @"\WebUpdates\WebDBUpdater";
                AppContext.RemoteDBUpdatesPath = @"\WebUpdates\DBUpdates";

                // Each folder is created only when missing; CreateDirectory also creates any
                // missing parent folders.
                if (!Directory.Exists(AppContext.ApplicationTempPath))
                    Directory.CreateDirectory(AppContext.ApplicationTempPath);
                if (!Directory.Exists(AppContext.ApplicationLogPath))
                    Directory.CreateDirectory(AppContext.ApplicationLogPath);
                if (!Directory.Exists(AppContext.DownloadedDBUpdatesPath))
                    Directory.CreateDirectory(AppContext.DownloadedDBUpdatesPath);
                if (!Directory.Exists(AppContext.ScriptRunOutputPath))
                    Directory.CreateDirectory(AppContext.ScriptRunOutputPath);

                //Perform pre-requisite checks
                string errorMessages = "";

                // The flags and database type are passed to the shared check as they stand; on
                // failure its collected messages are shown and logged only when non-empty, and
                // Main returns in either case.
                if (!Helper.PerformPrerequisiteChecking(true, true, true, false, true, AppContext.DatabaseType, out errorMessages,
                    true, true, true, true))
                {
                    if (!string.IsNullOrEmpty(errorMessages))
                    {
                        MessageBox.Show(errorMessages, @"TORDARIX Web Updater", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Logger.LogToFile(errorMessages);
                    }

                    return;
                }

                // Any application database type other than Oracle shows the warning and ends here,
                // before the session start is logged.
                if (AppContext.AppDatabaseType != AppContext.DBTypes.Oracle)
                {
                    ShowMessage("WebDBUpdater can only run from HO. Cannot proceed.", MessageBoxIcon.Warning, MessageBoxButtons.OK);
                    return;
                }

                Logger.LogSeparator();
                Logger.LogToFile("WebUpdate session started...");
                Logger.LogSeparator();

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Blocks until the main form closes, after which ApplicationExit fires.
                Application.Run(new WebVersionUpdater());

            }
            catch (Exception exception)
            {
                // Shows the innermost exception's message together with the outer exception's
                // stack trace.
                ShowMessage("Error occurred. Reason" + exception.GetBaseException().Message + System.Environment.NewLine + "Stack Trace: " + exception.StackTrace, MessageBoxIcon.Error);
            }
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ShowMessage("Application error!\n\n" + e.Exception.GetBaseException().Message, MessageBoxIcon.Error);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so the concatenation uses its ToString, which
            // for an Exception includes the type, message and stack trace.
            ShowMessage("Application error!\n\n" + e.ExceptionObject, MessageBoxIcon.Error);
        }

        public static DialogResult ShowMessage(string msg, MessageBoxIcon msgBoxIcon)
        {
            return ShowMessage(msg, msgBoxIcon, MessageBoxButtons.OK);
        }

        public static DialogResult ShowMessage(string msg, MessageBoxIcon msgBoxIcon, MessageBoxButtons msgBoxButtons)
        {
            return ShowMessage(msg, msgBoxIcon, msgBoxButtons, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Warning gets the warning caption, Error the error caption and any other icon the default
        /// one; Exclamation shares Warning's value and Hand and Stop share Error's, so those icons
        /// get the same captions.
        /// </summary>
        public static DialogResult ShowMessage(string msg, MessageBoxIcon msgBoxIcon, MessageBoxButtons msgBoxButtons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult dr = DialogResult.None;

            if (msgBoxIcon == MessageBoxIcon.Warning)
                dr = MessageBox.Show(msg, AppContext.WinFormWarningMessageCaption, msgBoxButtons, msgBoxIcon, defaultButton);
            else if (msgBoxIcon == MessageBoxIcon.Error)
                dr = MessageBox.Show(msg, AppContext.WinFormErrorMessageCaption, msgBoxButtons, msgBoxIcon, defaultButton);
            else
                dr = MessageBox.Show(msg, AppContext.WinFormDefaultMessageCaption, msgBoxButtons, msgBoxIcon, defaultButton);

            return dr;
        }

        /// <summary>
        /// GetBaseException returns ex itself when it has no inner exception, so the second part is
        /// then ex's own message.
        /// </summary>
        public static void ShowException(Exception ex)
        {
            string message = "An error has occurred.\n\n";

            message += ex.Message + "\n\n";
            if (ex.GetBaseException() != null)
            {
                message += ex.GetBaseException().Message;
            }

            ShowMessage(message, MessageBoxIcon.Error);
        }

        public static void ShowException(string customMessage, Exception ex)
        {
            string message = customMessage + "\n\n";

            message += ex.Message + "\n\n";
            // The innermost message is added only when its type differs from ex's, so a
            // TargetInvocationException wrapping a SqlException shows both messages, while an
            // exception with no inner one shows its message once.
            if (ex.GetBaseException() != null && ex.GetBaseException().GetType() != ex.GetType())
            {
                message += ex.GetBaseException().Message;
            }

            ShowMessage(message, MessageBoxIcon.Error);
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Ends every running process named WebDBUpdate2 found when the application exits.
            var processes = Process.GetProcessesByName("WebDBUpdate2");
            if (processes.Count() > 0)
            {
                foreach (var process in processes)
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Prefers the CLIENTNAME environment variable, which Remote Desktop sessions set to the
        /// client computer's name, and uses the machine name when it is empty or missing; if
        /// reading either throws, the machine name or UnDetermined is returned.
        /// </summary>
        public static string GetHostName()
        {
            string hostname = string.Empty;
            try
            {
                hostname = Environment.GetEnvironmentVariable("CLIENTNAME");
                if (string.IsNullOrEmpty(hostname))
                {
                    hostname = Environment.MachineName;
                }

                return hostname;
            }
            catch (Exception)
            {
                hostname = string.IsNullOrEmpty(Environment.MachineName) ? "UnDetermined" : Environment.MachineName;
            }

            return hostname;
        }
    }
}
