using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using TalsaTix.Log;

namespace Babilon.Szerver
{
    /// <summary>
    /// A szerver belépési pontja: a program mappái, naplózása és a fejlesztőknek küldött hiba email.
    /// </summary>
    public static class Program
    {
        public static ILogger Logger;
        private const string NAME = "Program";

        /// <summary>
        /// A program helye
        /// </summary>
        public static string ProgramPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Az exe neve
        /// </summary>
        public static string ProgramExeName = Process.GetCurrentProcess().ProcessName;
        /// <summary>
        /// A program neve
        /// </summary>
        public static string ProgramName = "Babilon.Szerver";
        /// <summary>
        /// A program verziója
        /// </summary>
        public static string ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// A gép neve
        /// </summary>
        public static string MachineName = Environment.MachineName;
        /// <summary>
        /// A program log mappájának helye (FormSzerver a beállítás szerint átírhatja)
        /// </summary>
        public static string LogFolderPath = Path.Combine(ProgramPath, "Log");
        /// <summary>
        /// Az eszköz naplók mappájának helye
        /// </summary>
        public static string DeviceLogFolderPath = Path.Combine(LogFolderPath, "Eszkoz");
        /// <summary>
        /// A firmware (hex, hexenc) fájlok mappája
        /// </summary>
        public static string FirmwareFolderPath = Path.Combine(ProgramPath, "Firmware");
        /// <summary>
        /// A megszakadt szoftverfrissítések állapot fájljainak mappája
        /// </summary>
        public static string BootLoaderFolderPath = Path.Combine(ProgramPath, "BootLoader");
        /// <summary>
        /// A display szoftver frissítő fájljainak mappája
        /// </summary>
        public static string DisplayFolderPath = Path.Combine(ProgramPath, "Display");
        /// <summary>
        /// A program Settings mappájának helye
        /// </summary>
        public static string SettingsFolderPath = Path.Combine(ProgramPath, "Settings");
        /// <summary>
        /// A program beállításainak mentés helye
        /// </summary>
        public static string SettingsFilePath = Path.Combine(SettingsFolderPath, "settings.xml");

        [STAThread]
        public static void Main()
        {
            foreach (string path in new string[] { LogFolderPath, DeviceLogFolderPath, FirmwareFolderPath, BootLoaderFolderPath, DisplayFolderPath, SettingsFolderPath })
                Directory.CreateDirectory(path);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormSzerver());
        }

        /// <summary>
        /// A display szoftverek felé hirdetett cím: a beállított IP cím, ha az nem minden címre figyel,
        /// különben a gép első IPv4 címe.
        /// </summary>
        public static string GetLocalIP()
        {
            if (ConfigSettings.ServerIPAddress != IPAddress.Any.ToString())
                return ConfigSettings.ServerIPAddress;

            foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                    return ip.ToString();
            }
            return IPAddress.Loopback.ToString();
        }

        #region Log
        public static void LogInformation(string message)
        {
            Logger.AddLog(NAME, LogLevel.Information, message);
        }

        public static void LogDebug(string message)
        {
            Logger.AddLog(NAME, LogLevel.Debug, message);
        }

        public static void LogException(Exception ex, string function = "", string message = "")
        {
            Logger.AddLog(NAME, LogLevel.Error, message);
            if (ex != null)
                Logger.AddLog(NAME, LogLevel.Debug, string.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }
        #endregion

        #region SendHibaEmail
        /// <summary>
        /// A hibaüzenet elküldése a beállításokban megadott fejlesztői címekre, ha az IsEmailForDeveloper be van kapcsolva.
        /// </summary>
        public static bool SendHibaEmail(string uzenet = "Babilon Hibajelentés")
        {
            try
            {
                if (ConfigSettings.IsEmailForDeveloper == 0 || string.IsNullOrEmpty(ConfigSettings.SMTPSzerverCim))
                    return false;

                using (SmtpClient smtp = new SmtpClient()
                {
                    Host = ConfigSettings.SMTPSzerverCim,
                    Port = ConfigSettings.SMTPSzerverPort,
                    EnableSsl = ConfigSettings.SSLEngedelyezes > 0,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new NetworkCredential(ConfigSettings.SMTPSzerverEmailFelhasznalo, ConfigSettings.SMTPSzerverEmailJelszo)
                })
                {
                    foreach (string email in new string[] { ConfigSettings.BabilonEmailCim1, ConfigSettings.BabilonEmailCim2, ConfigSettings.BabilonEmailCim3, ConfigSettings.BabilonEmailCim4 })
                    {
                        if (string.IsNullOrEmpty(email))
                            continue;

                        MailMessage message = new MailMessage();
                        message.To.Add(email);
                        message.Subject = ConfigSettings.EmailTargya;
                        message.From = new MailAddress(ConfigSettings.SMTPSzerverEmailCim, ProgramName);
                        message.Body = string.Format("{0} ({1}, V{2})\r\n{3}", ProgramName, MachineName, ProgramVersion, uzenet);
                        smtp.Send(message);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogException(ex, "SendHibaEmail", "Hiba a hiba email küldésekor!");
                return false;
            }
        }
        #endregion
    }
}
