/*
 * Holds the application-wide state and helpers that the other classes reach through static
 * members: the logger pair, file and folder paths built from the executable's location, the
 * captured SynchronizationContext and UI thread id, and the single instance of each progress
 * window. The logging helpers write to both loggers, and the message-box helpers log every text
 * they show. The default progress-bar helpers compare the calling thread with MainThreadId and
 * either touch the window directly or run the same work through Context.Send, so both fields must
 * describe the UI thread before a worker uses them. The e-mail helpers build an SMTP client from
 * ConfigSettings and send the error report file to up to four configured addresses.
 */
using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Windows;
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using System.IO.Ports;
using Babilon.Display.Windows;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using TalsaTix.Database;
using System.Threading;

namespace Babilon.Display
{
    internal static class Program
    {
        /// <summary>
        /// User-facing log target written by every Log helper, so it must be assigned before any of
        /// them runs; a null value makes those calls throw NullReferenceException.
        /// </summary>
        public static ILogger Logger;
        /// <summary>
        /// Second log target that only LogException writes to; it may stay null, and then the
        /// developer copy is simply skipped.
        /// </summary>
        public static ILogger DeveloperLogger;
        private const string NAME = "Program";

        /// <summary>
        /// Captured once, when Program's static fields are initialized, so it holds the context of
        /// the thread that triggered that initialization. Worker threads send progress-bar work to
        /// it, which needs it to be the UI thread's context and not null.
        /// </summary>
        public static SynchronizationContext Context = SynchronizationContext.Current;

        /// <summary>
        /// A program helye
        /// </summary>
        public static string ProgramPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Dll exe fájl neve
        /// </summary>
        public static string ProgramExeName = Process.GetCurrentProcess().ProcessName;
        /// <summary>
        /// A program log mappájának helye
        /// </summary>
        public static string LogFolderPath = Path.Combine(ProgramPath, "Log");
        /// <summary>
        /// A program Settings mappájának helye
        /// </summary>
        public static string SettingsFolderPath = Path.Combine(ProgramPath, "Settings");
        /// <summary>
        /// A program beállításjainak mentés helye
        /// </summary>
        public static string SettingsFilePath = Path.Combine(SettingsFolderPath, "settings.xml");
        /// <summary>
        /// Hibajelentés helye
        /// </summary>
        public static string HibajelentesFilePath = Path.Combine(ProgramPath, "Hibajelentes.txt");
        /// <summary>
        /// A program verziója
        /// </summary>
        public static string ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// A program verziójának nagy száma
        /// </summary>
        public static int ProgramMajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        /// <summary>
        /// A program exe neve
        /// </summary>
        public static string ProgramName = "Babilon.Display";
        /// <summary>
        /// Az updater exe neve
        /// </summary>
        public static string UpdaterProgramName = "Babilon.Updater";
        /// <summary>
        /// Az updater státusz txt helye
        /// </summary>
        public static string UpdateStateTxtPath = Path.Combine(ProgramPath, "UpdateState.txt");
        /// <summary>
        /// Az Update txt helye
        /// </summary>
        public static string UpdateTxtPath = Path.Combine(ProgramPath, "Update.txt");
        /// <summary>
        /// A térkép mappájának helye
        /// </summary>
        public static string MapDirectoryPath = Path.Combine(ProgramPath,"Map");
        /// <summary>
        /// A térkép helye
        /// </summary>
        public static string MapPath = Path.Combine(ProgramPath, Path.Combine("Map", "map.html"));
        /// <summary>
        /// Az offline térkép helye
        /// </summary>
        public static string OfflineMapPath = Path.Combine(ProgramPath, Path.Combine("Map", "offlinemap.html"));
        /// <summary>
        /// Az online térkép helye
        /// </summary>
        public static string OnlineMapPath = Path.Combine(ProgramPath, Path.Combine("Map", "onlinemap.html"));

        /// <summary>
        /// Main thread id
        /// </summary>
        public static int MainThreadId = 0;

        public const double WINDOW_WIDTH = 1280;
        public const double WINDOW_HEIGHT = 720;

        /// <summary>
        /// A WindowInit oldal
        /// </summary>
        public static WindowInit WindowInit = null;

        #region WindowProgressBarDefault
        /// <summary>
        /// The one default progress window shared by ShowProgressBar, SetProgressBarValue,
        /// SetProgressLabel and CloseProgressBar; it is null whenever no such window is open, and
        /// those methods test for that before using it.
        /// </summary>
        public static WindowProgressBarDefault ProgressBarWindow = null;

        /// <summary>
        /// Kilépés gombos progress bar
        /// </summary>
        public static WindowProgressBarExit ProgressBarWindowDatabaseConnection = null;

        /// <summary>
        /// Update dialog with an exit button; it is set by ShowProgressBarSoftwareUpdate, cleared
        /// by CloseProgressBarSoftwareUpdate and null otherwise.
        /// </summary>
        public static WindowProgressBarExit ProgressBarWindowSoftwareUpdate = null;
        #endregion

        /// <summary>
        /// Passes the stage to the init window as its integer enum value and does nothing while no
        /// init window exists, so callers need no check of their own.
        /// </summary>
        public static void SetWindowInitStatus(WindowInitStatus status)
        {
            if (WindowInit != null) WindowInit.Status = (int)status;
        }

        #region Log
        public static void LogInformation(string message)
        {
            Logger.AddLog(NAME, LogLevel.Information, message);
        }

        public static void LogError(string message)
        {
            Logger.AddLog(NAME, LogLevel.Error, message);
        }

        public static void LogDebug(string message)
        {
            Logger.AddLog(NAME, LogLevel.Debug, message);
        }

        /// <summary>
        /// Always writes message to Logger at Error level, even when ex is null. With an exception
        /// it also adds the function name and the full ex.ToString() as a developer entry, and it
        /// copies that entry, with the program version, to DeveloperLogger. A
        /// CommunicationException is kept out of that copy.
        /// </summary>
        public static void LogException(Exception ex, string function = "", string message = "")
        {
            Logger.AddLog(NAME, LogLevel.Error, message);
            if (ex != null)
            {
                Logger.AddLog(NAME, LogLevel.ErrorForDeveloper
                    , string.Format("{0} >> HIBA: {1}", function, ex.ToString()));

                if (ex is CommunicationException == false && DeveloperLogger != null)
                {
                    DeveloperLogger.AddLog($"Program, Verzio: {ProgramVersion}", LogLevel.ErrorForDeveloper,
                        $"{function} >> Üzenet: {message} >> HIBA: {ex.ToString()}");
                }
            }
        }

        /// <summary>
        /// Logs first and then shows the same text as an error box; a null owner lets
        /// ShowErrorMessageBox choose the loaded main window.
        /// </summary>
        public static void LogExceptionAndMessageBox(Exception ex, string function, string message, Window owner = null)
        {
            LogException(ex, function, message);
            ShowErrorMessageBox(message, owner);
        }

        /// <summary>
        /// Shutdown only asks WPF to end its dispatcher loop, while Environment.Exit(0) ends the
        /// process at once with exit code 0, so no code after this call runs.
        /// </summary>
        public static void LogExceptionAndMessageBoxAndShutdown(Exception ex, string function, string message)
        {
            LogException(ex, function, message);
            ShowErrorMessageBox(message, null);
            Application.Current.Shutdown();
            System.Environment.Exit(0);
        }
        #endregion

        #region MessageBox
        /// <summary>
        /// Without an owner, the main window is used only once it has loaded; before that the box
        /// opens unowned. The text is also logged at Debug level. The warning, error and question
        /// helpers below follow the same pattern and differ only in title, icon or buttons.
        /// </summary>
        public static MessageBoxResult ShowInformationMessageBox(string message, Window owner = null)
        {
            if (owner == null)
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded) owner = Application.Current.MainWindow;
            }
            LogDebug(message);
            return TalsaTix.WPF.Windows.MessageBoxWindow.Show(message
                , "Információ", MessageBoxButton.OK, MessageBoxImage.Asterisk, owner, false);
        }

        public static MessageBoxResult ShowWarningMessageBox(string message, string title = "Figyelmeztetés", Window owner = null)
        {
            if (owner == null)
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded) owner = Application.Current.MainWindow;
            }
            LogDebug(message);
            return TalsaTix.WPF.Windows.MessageBoxWindow.Show(message
                , title, MessageBoxButton.OK, MessageBoxImage.Exclamation, owner, false);
        }

        public static MessageBoxResult ShowErrorMessageBox(string message, Window owner = null)
        {
            if (owner == null)
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded) owner = Application.Current.MainWindow;
            }
            LogDebug(message);
            return TalsaTix.WPF.Windows.MessageBoxWindow.Show(message
                , "Hiba", MessageBoxButton.OK, MessageBoxImage.Hand, owner, false);
        }

        /// <summary>
        /// The only helper that offers Yes and No; callers read the returned MessageBoxResult to
        /// get the answer.
        /// </summary>
        public static MessageBoxResult ShowQuestionMessageBox(string message, Window owner = null)
        {
            if (owner == null)
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded) owner = Application.Current.MainWindow;
            }
            LogDebug(message);
            return TalsaTix.WPF.Windows.MessageBoxWindow.Show(message
                , "Információ", MessageBoxButton.YesNo, MessageBoxImage.Question, owner, false);
        }
        #endregion

        #region Functions
        /// <summary>
        /// Thin wrappers over Directory.Exists and File.Exists, which return false for a null or
        /// invalid path instead of throwing.
        /// </summary>
        public static bool CheckDirecory(string path)
        {
            if (Directory.Exists(path)) return true;
            else return false;
        }

        public static void CreateDirecory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so one call builds a
        /// nested path.
        /// </summary>
        public static void CheckAndCreateDirecory(string path)
        {
            if (Directory.Exists(path)) return;
            CreateDirecory(path);
        }

        public static bool CheckFile(string path)
        {
            if (File.Exists(path)) return true;
            else return false;
        }

        /// <summary>
        /// File.Create returns an open FileStream, and the empty using block disposes it at once so
        /// the new empty file is not left locked. File.Create also truncates an existing file,
        /// which is why CheckAndCreateFile tests File.Exists first.
        /// </summary>
        public static void CreateFile(string path)
        {
            using (File.Create(path)) { }
        }

        public static void CheckAndCreateFile(string path)
        {
            if (File.Exists(path)) return;
            CreateFile(path);
        }

        /// <summary>
        /// Returns the first IPv4 address in the order DNS lists them, or an empty string when the
        /// host has only IPv6 addresses. An unresolvable name makes Dns.GetHostEntry throw a
        /// SocketException, which is not caught here.
        /// </summary>
        public static string GetIPFromHostName(string hostname)
        {
            IPHostEntry hostEntry = Dns.GetHostEntry(hostname);
            foreach (IPAddress ip in hostEntry.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "";
        }
        #endregion

        #region ProgressBarWindow

        /// <summary>
        /// Shows the shared progress dialog modally. On the UI thread, ShowDialog blocks the caller
        /// until CloseProgressBar closes the window from elsewhere. From another thread,
        /// Context.Send is synchronous, so the worker also waits until the dialog closes. Use this
        /// overload when the main window is not the right parent.
        /// </summary>
        public static void ShowProgressBar(string label, int progressBarValue, bool isShowProgressBarValue, Window owner, string title = "Kérem várjon")
        {
            LogInformation("ShowProgressBar");
            if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                _showProgressBar(label, owner, progressBarValue, isShowProgressBarValue, title);
            }
            else
            {
                SendOrPostCallback d = (o) =>
                {
                    _showProgressBar(label, owner, progressBarValue, isShowProgressBarValue, title);
                };
                Context.Send(d, null);
            }
        }

        /// <summary>
        /// Same as the overload above, except that the owner is the main window, read on the UI
        /// thread when the dialog is created.
        /// </summary>
        public static void ShowProgressBar(string label, int progressBarValue = 100, bool isShowProgressBarValue = false, string title = "Kérem várjon")
        {
            LogInformation("ShowProgressBar");
            if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                _showProgressBar(label, Application.Current.MainWindow, progressBarValue, isShowProgressBarValue,title);
            }
            else
            {
                SendOrPostCallback d = (o) =>
                {
                    _showProgressBar(label, Application.Current.MainWindow, progressBarValue, isShowProgressBarValue, title);
                };
                Context.Send(d, null);
            }
        }

        /// <summary>
        /// Closing any earlier window first keeps at most one default progress window alive, so
        /// ProgressBarWindow always refers to the visible one. Application.Current.MainWindow must
        /// be set here because its Icon is copied.
        /// </summary>
        private static void _showProgressBar(string label, Window owner, int progressBarValue = 100, bool isShowProgressBarValue = false, string title = "Kérem várjon")
        {
            CloseProgressBar();
            ProgressBarWindow = new WindowProgressBarDefault()
            {
                ProgressBarLabel = label,
                ProgressBarValue = progressBarValue,
                IsShowProgressValue = isShowProgressBarValue,
                ProgressBarLabelForeground = System.Windows.Media.Brushes.White,
                Owner = owner,
                Title = title,
                Icon = Application.Current.MainWindow.Icon
            };
            ProgressBarWindow.ShowDialog();
        }

        /// <summary>
        /// Cross-thread calls pass the value as the Send state object and unbox it in the callback,
        /// and any exception there is logged rather than thrown into the dispatcher. The call does
        /// nothing when no progress window is open.
        /// </summary>
        public static void SetProgressBarValue(int value)
        {
            if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                if (ProgressBarWindow != null)
                {
                    ProgressBarWindow.ProgressBarValue = value;
                }
            }
            else
            {
                SendOrPostCallback d = (o) =>
                {
                    try
                    {
                        int v = (int)o;
                        if (ProgressBarWindow != null) ProgressBarWindow.ProgressBarValue = v;
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "SetProgressBarValue", "Hiba a progress bar értékének módosításakor!");
                    }
                };
                Context.Send(d, value);
            }
        }

        /// <summary>
        /// Mirrors SetProgressBarValue for the label text, including the logged exception on the
        /// cross-thread path.
        /// </summary>
        public static void SetProgressLabel(string value)
        {
            if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                if (ProgressBarWindow != null)
                {
                    ProgressBarWindow.ProgressBarLabel = value;
                }
            }
            else
            {
                SendOrPostCallback d = (o) =>
                {
                    try
                    {
                        string v = (string)o;
                        if (ProgressBarWindow != null) ProgressBarWindow.ProgressBarLabel = v;
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "SetProgressLabel", "Hiba a progress bar szövegének módosításakor!");
                    }
                };
                Context.Send(d, value);
            }
        }

        /// <summary>
        /// Closing the window is what ends the ShowDialog call in _showProgressBar and releases any
        /// worker still waiting in Context.Send. With no window open, the call only logs.
        /// </summary>
        public static void CloseProgressBar()
        {
            LogInformation(string.Format("CloseProgressBar Thread: {0}", Thread.CurrentThread == null ? "NINCS" : Thread.CurrentThread.Name));
            if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                if (ProgressBarWindow != null)
                {
                    ProgressBarWindow.Close();
                    ProgressBarWindow = null;
                }
            }
            else
            {
                SendOrPostCallback d = (o) =>
                {
                    if (ProgressBarWindow != null)
                    {
                        ProgressBarWindow.Close();
                        ProgressBarWindow = null;
                    }
                };
                Context.Send(d, null);
            }
        }
        #endregion

        #region WindowProgressBarExit

        /// <summary>
        /// Creates the dialog directly, with no thread check, so it must be called on the UI
        /// thread. ShowDialog blocks until CloseProgressBarDatabaseConnection closes it or the exit
        /// button ends the process. The value stays fixed at 100.
        /// </summary>
        public static void ShowProgressBarDatabaseConnection(string label, string title = "Kérem várjon")
        {
            ProgressBarWindowDatabaseConnection = new WindowProgressBarExit()
            {
                ProgressBarLabel = label,
                ProgressBarValue = 100,
                ProgressBarIsStopable = true,
                ButtonStopContent = "Kilépés",
                ProgressBarLabelForeground = System.Windows.Media.Brushes.White,
                Owner = Application.Current.MainWindow,
                Title = title,
                Icon = Application.Current.MainWindow.Icon
            };
            ProgressBarWindowDatabaseConnection.StopButtonClick += ProgressBarWindowDatabaseConnection_StopButtonClick;
            ProgressBarWindowDatabaseConnection.ShowDialog();
        }

        /// <summary>
        /// The exit button on this dialog, like the one on the update dialog, ends the whole
        /// application at once rather than cancelling the pending work.
        /// </summary>
        private static void ProgressBarWindowDatabaseConnection_StopButtonClick(object sender)
        {
            Application.Current.Shutdown();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Unsubscribes before closing so the static handler no longer points at the discarded
        /// window, then clears the field. With no dialog open, it does nothing.
        /// </summary>
        public static void CloseProgressBarDatabaseConnection()
        {
            if (ProgressBarWindowDatabaseConnection != null)
            {
                ProgressBarWindowDatabaseConnection.StopButtonClick -= ProgressBarWindowDatabaseConnection_StopButtonClick;
                ProgressBarWindowDatabaseConnection.Close();
                ProgressBarWindowDatabaseConnection = null;
            }
        }

        //SOFTWARE_UPDATE
        public static void ShowProgressBarSoftwareUpdate(string label, string title = "Kérem várjon")
        {
            // Progress starts at 0 with the value shown, and ChangeStateProgressBarSoftwareUpdate
            // moves it forward.
            ProgressBarWindowSoftwareUpdate = new WindowProgressBarExit()
            {
                ProgressBarLabel = label,
                ProgressBarValue = 0,
                ProgressBarIsStopable = true,
                ButtonStopContent = "Kilépés",
                IsShowProgressValue = true,
                ProgressBarLabelForeground = System.Windows.Media.Brushes.White,
                Title = title,
            };
            // Owner and icon come from the init window when it exists, otherwise from the main
            // window. With neither, the dialog opens unowned and keeps its default icon.
            if (WindowInit != null)
            {
                ProgressBarWindowSoftwareUpdate.Owner = WindowInit;
                ProgressBarWindowSoftwareUpdate.Icon = WindowInit.Icon;
            }
            else if (Application.Current.MainWindow != null)
            {
                ProgressBarWindowSoftwareUpdate.Owner = Application.Current.MainWindow;
                ProgressBarWindowSoftwareUpdate.Icon = Application.Current.MainWindow.Icon;
            }
            ProgressBarWindowSoftwareUpdate.StopButtonClick += ProgressBarWindowSoftwareUpdate_StopButtonClick;
            ProgressBarWindowSoftwareUpdate.ShowDialog();
        }

        private static void ProgressBarWindowSoftwareUpdate_StopButtonClick(object sender)
        {
            Application.Current.Shutdown();
            System.Environment.Exit(0);
        }

        public static void CloseProgressBarSoftwareUpdate()
        {
            if (ProgressBarWindowSoftwareUpdate != null)
            {
                ProgressBarWindowSoftwareUpdate.StopButtonClick -= ProgressBarWindowSoftwareUpdate_StopButtonClick;
                ProgressBarWindowSoftwareUpdate.Close();
                ProgressBarWindowSoftwareUpdate = null;
            }
        }

        /// <summary>
        /// Sets the value with no thread marshalling, unlike SetProgressBarValue, and ignores the
        /// call while the update dialog is closed.
        /// </summary>
        public static void ChangeStateProgressBarSoftwareUpdate(int state)
        {
            if (ProgressBarWindowSoftwareUpdate != null)
            {
                ProgressBarWindowSoftwareUpdate.ProgressBarValue = state;
            }
        } 
        #endregion

        #region SendHibaEmail
        /// <summary>
        /// Sends the file at HibajelentesFilePath, with uzenet as the body, to the four configured
        /// addresses in turn over one SMTP client that the using block disposes. Empty addresses
        /// are skipped, but _sendEmail rethrows a failed send, so later addresses are not tried.
        /// For example, if the second send fails, the first mail has already gone, the third and
        /// fourth are never sent, and the result is false. The result is also false when no SMTP
        /// server is configured.
        /// </summary>
        public static bool SendHibaEmail(string uzenet = "Babilon Hibajelentés")
        {
            try
            {
                using (SmtpClient smtp = CreateSMTP())
                {
                    if (smtp != null)
                    {
                        _sendEmail(smtp, ConfigSettings.BabilonEmailCim1, uzenet, Program.HibajelentesFilePath);
                        _sendEmail(smtp,  ConfigSettings.BabilonEmailCim2, uzenet, Program.HibajelentesFilePath);
                        _sendEmail(smtp, ConfigSettings.BabilonEmailCim3, uzenet, Program.HibajelentesFilePath);
                        _sendEmail(smtp, ConfigSettings.BabilonEmailCim4, uzenet, Program.HibajelentesFilePath);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "SendHibaEmail", string.Format("SendHibaEmail >> Hiba a az email küldésekor: {0}", ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no SMTP host is configured or construction fails;
        /// the caller owns the returned client and must dispose it. SSL is on for any
        /// SSLEngedelyezes above zero, so 1 gives true and 0 gives false.
        /// </summary>
        public static SmtpClient CreateSMTP()
        {
            try
            {
                if (string.IsNullOrEmpty(ConfigSettings.SMTPSzerverCim) == false)
                {
                    SmtpClient smtp = new SmtpClient()
                    {
                        Host = ConfigSettings.SMTPSzerverCim,
                        Port = ConfigSettings.SMTPSzerverPort,
                        EnableSsl = ConfigSettings.SSLEngedelyezes > 0,
                        DeliveryMethod = SmtpDeliveryMethod.Network,
                        UseDefaultCredentials = false,
                        Credentials = new NetworkCredential(ConfigSettings.SMTPSzerverEmailFelhasznalo, ConfigSettings.SMTPSzerverEmailJelszo)
                    };
                    return smtp;
                }
                else
                {
                    return null;
                }
               
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_createSMTP", string.Format("_createSMTP >> Hiba az SMTP kliens létrehozásakor: {0}", ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Builds one message per address with the configured subject and a sender shown as
        /// Babilon, attaches the given file and sends it synchronously. A missing file makes the
        /// Attachment constructor throw. Errors are logged here and rethrown to SendHibaEmail,
        /// whose catch logs them a second time and returns false.
        /// </summary>
        private static void _sendEmail(SmtpClient smtp, string email, string uzenet, string fileName)
        {
            try
            {
                if (smtp == null) return;
                if (string.IsNullOrEmpty(email) == true) return;

                using (MailMessage message = new MailMessage())
                {
                    message.To.Add(email);
                    message.Subject = ConfigSettings.EmailTargya;
                    message.From = new MailAddress(ConfigSettings.SMTPSzerverEmailCim, "Babilon");
                    message.Body = uzenet;

                    using (Attachment attachment = new Attachment(fileName))
                    {
                        message.Attachments.Add(attachment);

                        smtp.Send(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_sendEmail", string.Format("_sendEmail >> Hiba az email küldésekor-. {0}", ex.ToString()));
                throw ex;
            }
        }

        #endregion
    }
}
