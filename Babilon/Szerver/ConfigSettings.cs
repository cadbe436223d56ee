/*
 * Holds the server's settings as static properties. They are read once from the application
 * settings through AppSettingsIndexer when the class is first used, and each one has a fallback
 * default. The three log-level properties are SynchronizedList instances, built by splitting a
 * comma-separated setting and parsing each trimmed name into LogLevel without regard to case. The
 * Set methods write a value back through a new indexer, and most of them also update the matching
 * property. The four web-related setters only write the setting. Every property has a private
 * setter, so code outside the class can change a value only through these methods.
 */
using System;
using System.IO.Ports;
using TalsaTix.Config;
using TalsaTix.Log;
using System.Net;
using TalsaTix.Collections;

namespace Babilon.Szerver
{
    public static class ConfigSettings
    {
        #region Public properties

        /// <summary>
        /// The Set methods replace this list with a new object instead of changing its contents, so
        /// a caller that kept a reference to an earlier list does not see later changes.
        /// </summary>
        public static SynchronizedList<LogLevel> LogLevel { get; private set; }
        public static SynchronizedList<LogLevel> ServerLogLevel { get; private set; }
        public static SynchronizedList<LogLevel> DisplayServerLogLevel { get; private set; }        
        public static byte DeviceAddress { get; private set; }
        public static int SMSSenderCsomagVarakozasiIdo { get; private set; }
        public static int DisplayCsomagVarakozasiIdo { get; private set; }
        public static string ServerIPAddress { get; private set; }
        public static string LogFolderPath { get; private set; }

        public static int DisplayTcpPort { get; private set; }
        public static string DBDatasource { get; private set; }
        public static string DBDatabase { get; private set; }
        public static string DBPort { get; private set; }
        public static string SerialPort { get; private set; }
        public static int Baudrate { get; private set; }
        public static uint AdatFrissitesIdokoz { get; private set; }
        public static short ParancsAllapotHatar { get; private set; }
        public static int DeviceCount { get; private set; }
        public static int BootLoaderPacketSize { get; private set; }
        public static int DisplayTimeout { get; private set; }
        public static int DisplayPacketSize { get; private set; }
        public static string DisplayDBDatasource { get; private set; }
        public static string DisplayDBPort { get; private set; }
        public static int IsAdatPumpa { get; private set; }
        public static int PingLogicTimeout { get; private set; }
        public static string SMTPSzerverCim { get; private set; }
        public static int SMTPSzerverPort { get; private set; }
        public static int SSLEngedelyezes { get; private set; }
        public static string SMTPSzerverEmailCim { get; private set; }
        public static string SMTPSzerverEmailFelhasznalo { get; private set; }
        public static string SMTPSzerverEmailJelszo { get; private set; }
        public static string EmailTargya { get; private set; }
        public static string BabilonEmailCim1 { get; private set; }
        public static string BabilonEmailCim2 { get; private set; }
        public static string BabilonEmailCim3 { get; private set; }
        public static string BabilonEmailCim4 { get; private set; }
        public static int IsEmailForDeveloper { get; private set; }
        public static int UDPPort { get; private set; }
        public static string UDPIPAddress { get; private set; }
        public static string Type { get; private set; }
        public static int IsService { get; private set; }
        public static string WebServerPath { get; private set; }
        public static string WebServerPort { get; private set; }
        public static string WebSitePath { get; private set; }
        public static string WebSiteName { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs once, before the first use of any member. An unknown log-level name makes
        /// Enum.Parse throw here. An exception thrown in a static constructor reaches callers as a
        /// TypeInitializationException, and every later access to the class fails the same way for
        /// the rest of the process.
        /// </summary>
        static ConfigSettings()
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();

            LogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            // The two-argument indexer form yields a string. For example, "Error, SQL" splits into
            // "Error" and " SQL", Trim removes the space, and both names parse. An empty entry,
            // such as one left by a trailing comma, makes Enum.Parse throw.
            string[] logLevelString = appSettings["LogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (var ll in logLevelString)
            {
                LogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true));
            }

            ServerLogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            var serverLogLevelString = appSettings["ServerLogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (var ll in serverLogLevelString)
            {
                ServerLogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true));
            }

            DisplayServerLogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            // Unlike the two lists above, this list falls back to only Error and Information.
            var displayServerLogLevelString = appSettings["DisplayServerLogLevel", "Error,Information"].Split(',');
            foreach (var ll in displayServerLogLevelString)
            {
                DisplayServerLogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true));
            }

            // Each default is written in the same type as the typeof argument, as (byte)0x30,
            // (uint)1 and (short)-20 show, and the cast in front must name that same type.
            // Unboxing to any other type throws InvalidCastException.
            DeviceAddress = (byte)appSettings["DeviceAddress", typeof(byte), (byte)0x30];
            SMSSenderCsomagVarakozasiIdo = (int)appSettings["SMSSenderCsomagVarakozasiIdo", typeof(int), 1000];
            DisplayCsomagVarakozasiIdo = (int)appSettings["DisplayCsomagVarakozasiIdo", typeof(int), 2000];
            // The setting key here is IPAddress, not the property name. Several keys below also
            // differ from their properties, and some contain spaces, such as "DB datasource" and
            // "Soros port". Renaming a property therefore does not change which setting is read.
            ServerIPAddress = (string)appSettings["IPAddress", typeof(string), "0.0.0.0"];

            DisplayTcpPort = (int)appSettings["DisplayTcpPort", typeof(int), 18602];

            DBDatasource = (string)appSettings["DB datasource", typeof(string), "localhost"];
            DBDatabase = (string)appSettings["DB database", typeof(string), @"D:/Mirolor/Programfejlesztes/C#/Svn/BabilonIntegral/DB/EXPO98.FDB"];
            DBPort = (string)appSettings["DB port", typeof(string), "3050"];

            SerialPort = (string)appSettings["Soros port", typeof(string), "COM5"];
            Baudrate = (int)appSettings["Baudrate", typeof(int), 115200];
            AdatFrissitesIdokoz = (uint)appSettings["AdatFrissitesIdokoz", typeof(uint), (uint)1];
            ParancsAllapotHatar = (short)appSettings["ParancsAllapotHatar", typeof(short), (short)-20];
            // The two extra arguments are the allowed minimum and maximum, 400 and 1000 here; the
            // value is unboxed to int.
            DeviceCount = (int)appSettings["DeviceCount", typeof(int), 400, 400, 1000];
            // The default of 224 sits at the top of its 10..224 range, unlike DeviceCount, whose
            // default of 400 sits at the bottom of its range.
            BootLoaderPacketSize = (int)appSettings["BootLoaderPacketSize", typeof(int), 224, 10, 224];
            // The default of 10000 lies inside 2000..60000. DisplayPacketSize on the next line has
            // no range arguments.
            DisplayTimeout = (int)appSettings["DisplayTimeout", typeof(int), 10000, 2000, 60000];
            DisplayPacketSize = (int)appSettings["DisplayPacketSize", typeof(int), 3000];

            DisplayDBDatasource = (string)appSettings["DisplayDBDatasource", typeof(string), "203.0.113.10"];
            DisplayDBPort = (string)appSettings["DisplayDBPort", typeof(string), "30052"];

            IsAdatPumpa = (int)appSettings["IsAdatPumpa", typeof(int), 0];
            PingLogicTimeout = (int)appSettings["PingLogicTimeout", typeof(int), 5];
            // This assigns a property that is declared further down in the class. Declaration
            // order does not matter for properties.
            ZonaVezerloKuszobKiolvasasLogicTimeout = (int)appSettings["ZonaVezerloKuszobKiolvasasLogicTimeout", typeof(int), 60];

            SMTPSzerverCim = (string)appSettings["SMTPSzerverCim", typeof(string), "mail.company.example"];
            SMTPSzerverPort = (int)appSettings["SMTPSzerverPort", typeof(int), 1025];
            SSLEngedelyezes = (int)appSettings["SSLEngedelyezes", typeof(int), 0];
            SMTPSzerverEmailCim = (string)appSettings["SMTPSzerverEmailCim", typeof(string), "noreply@company.example"];
            SMTPSzerverEmailFelhasznalo = (string)appSettings["SMTPSzerverEmailFelhasznalo", typeof(string), "noreply@company.example"];
            SMTPSzerverEmailJelszo = (string)appSettings["SMTPSzerverEmailJelszo", typeof(string), "<SMTP_PASSWORD>"];
            EmailTargya = (string)appSettings["EmailTargya", typeof(string), "Babilon értesítés"];
            BabilonEmailCim1 = (string)appSettings["BabilonEmailCim1", typeof(string), "developer1@mail.example"];
            BabilonEmailCim2 = (string)appSettings["BabilonEmailCim2", typeof(string), "developer2@company.example"];
            BabilonEmailCim3 = (string)appSettings["BabilonEmailCim3", typeof(string), ""];
            BabilonEmailCim4 = (string)appSettings["BabilonEmailCim4", typeof(string), ""];
            IsEmailForDeveloper = (int)appSettings["IsEmailForDeveloper", typeof(int), 0];
            UDPPort = (int)appSettings["UDPPort", typeof(int), 11009];
            UDPIPAddress = (string)appSettings["UDPIPAddress", typeof(string), "255.255.255.255"];

            IsService = (int)appSettings["IsService", typeof(int), 0];
            // Besides this read, the property is assigned only in SetIsService, which clears it
            // when the flag is set to 0.
            BabilonSzerverService = (string)appSettings["BabilonSzerverService", typeof(string), @""];
            LogFolderPath = (string)appSettings["LogFolderPath", typeof(string), @""];

            Type = (string)appSettings["Type", typeof(string), "QUARINOR"];

            WebServerPath = (string)appSettings["WebServerPath", typeof(string), @""];
            WebServerPort = (string)appSettings["WebServerPort", typeof(string), @""];
            WebSitePath = (string)appSettings["WebSitePath", typeof(string), @""];
            WebSiteName = (string)appSettings["WebSiteName", typeof(string), @""];
        }

        /// <summary>
        /// With isConfigModified false, only the in-memory value changes. For example,
        /// SetDisplayTCPPort(18700, false) makes DisplayTcpPort 18700 while the stored setting
        /// keeps its old value, so the static constructor reads the old port again on the next
        /// start.
        /// </summary>
        public static void SetDisplayTCPPort(int port, bool isConfigModified = true)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            // The port is stored as text, and the static constructor converts it back to int
            // through the typed indexer form.
            if (isConfigModified) appSettings["DisplayTcpPort"] = port.ToString();
            DisplayTcpPort = port;
        }

        /// <summary>
        /// This works like SetDisplayTCPPort. With isConfigModified false, only the in-memory Type
        /// changes.
        /// </summary>
        public static void SetType(string type, bool isConfigModified = true)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            if (isConfigModified) appSettings["Type"] = type;
            Type = type;
        }

        /// <summary>
        /// Passing 0 also empties BabilonSzerverService. The in-memory value is always cleared, but
        /// the stored setting is cleared only when isConfigModified is true. Any other value leaves
        /// BabilonSzerverService unchanged.
        /// </summary>
        public static void SetIsService(int isService, bool isConfigModified = true)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            if (isConfigModified) appSettings["IsService"] = isService.ToString();
            IsService = isService;
            if (isService == 0)
            {
                if (isConfigModified) appSettings["BabilonSzerverService"] = "";
                BabilonSzerverService = "";
            }
        }

        public static int ZonaVezerloKuszobKiolvasasLogicTimeout { get; private set; }
        /// <summary>
        /// This has no setter method of its own. Only the static constructor and SetIsService
        /// assign it.
        /// </summary>
        public static string BabilonSzerverService { get; private set; }

        /// <summary>
        /// The new value is written first and then read back through the indexer, so the list is
        /// rebuilt from what the configuration now holds; an invalid name throws before the write,
        /// leaving the stored value and the old list in place.
        /// </summary>
        public static void SetLogLevel(string logLevel)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            // For example, "Error,Foo" throws on Foo during this pass, before anything is written.
            foreach (var ll in logLevel.Split(','))
            {
                Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true);
            }
            appSettings["LogLevel"] = logLevel;
            LogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            string[] logLevelString = appSettings["LogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (var ll in logLevelString)
            {
                LogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true));
            }
        }

        /// <summary>
        /// This follows the same validate, write and reread sequence as SetLogLevel, but for the
        /// ServerLogLevel key and property.
        /// </summary>
        public static void SetServerLogLevel(string logLevel)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            foreach (var ll in logLevel.Split(','))
            {
                Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true);
            }
            appSettings["ServerLogLevel"] = logLevel;
            ServerLogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            string[] logLevelString = appSettings["ServerLogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (var ll in logLevelString)
            {
                ServerLogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true));
            }
        }

        /// <summary>
        /// This follows the same sequence as SetLogLevel, but for the DisplayServerLogLevel key and
        /// property.
        /// </summary>
        public static void SetDisplayServerLogLevel(string logLevel)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            foreach (var ll in logLevel.Split(','))
            {
                Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true);
            }
            appSettings["DisplayServerLogLevel"] = logLevel;
            DisplayServerLogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            string[] logLevelString = appSettings["DisplayServerLogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (var ll in logLevelString)
            {
                DisplayServerLogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), ll.Trim(), true));
            }
        }        

        /// <summary>
        /// This only writes the setting. WebServerPath is assigned only in the static constructor,
        /// so it keeps the value read at type initialization for the rest of the process.
        /// </summary>
        public static void SetWebServerPath(string webServerPath)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            appSettings["WebServerPath"] = webServerPath;
        }

        /// <summary>
        /// This works like SetWebServerPath: the WebServerPort property is not updated.
        /// </summary>
        public static void SetWebServerPort(string webServerPort)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            appSettings["WebServerPort"] = webServerPort;
        }

        /// <summary>
        /// This works like SetWebServerPath: the WebSitePath property is not updated.
        /// </summary>
        public static void SetWebSitePath(string webSitePath)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            appSettings["WebSitePath"] = webSitePath;
        }

        /// <summary>
        /// This works like SetWebServerPath: the WebSiteName property is not updated.
        /// </summary>
        public static void SetWebSiteName(string webSiteName)
        {
            AppSettingsIndexer appSettings = new AppSettingsIndexer();
            appSettings["WebSiteName"] = webSiteName;
        }

        #endregion
    }
}
