/*
 * Reads application settings once, in the static constructor, into static properties that only
 * this class can set: two log level lists, server, database and mail values, port and address
 * settings, and log file limits. Each value comes from an AppSettingsIndexer lookup with a
 * fallback given at the call. The setter methods pass a new value to a fresh indexer and then
 * refresh the matching property, so later reads of the property see the change. Any exception
 * thrown while parsing in the static constructor surfaces as a TypeInitializationException on
 * first use of the class, and the class stays unusable afterwards.
 */
using System;
using TalsaTix.Log;
using TalsaTix.Config;
using TalsaTix.Collections;

namespace Babilon.Display
{
    public static class ConfigSettings
    {
        static ConfigSettings()
        {
            AppSettingsIndexer config = new AppSettingsIndexer();

            LogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            // The setting is a comma-separated list of enum names, matched case-insensitively with
            // spaces trimmed, so " error , Debug" gives Error then Debug. Empty entries are kept
            // by this split, so a value such as "Error," yields an empty token that Enum.Parse
            // rejects with ArgumentException.
            string[] s = config["LogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (string st in s)
            {
                LogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), st.Trim(), ignoreCase: true));
            }

            #region SERVER LogLevel
            ServerLogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            // The fallback here is an empty string, which after this split with empty entries
            // dropped gives an empty list, while LogLevel's fallback names six levels.
            string[] sl = config["ServerLogLevel", ""].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in sl)
            {
                ServerLogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), str.Trim(), ignoreCase: true));
            }
            #endregion

            // Unlike the other integer keys, this lookup passes three IComparable values, 10000,
            // 5000 and 60000, instead of a single object fallback.
            CsomagVarakozasiIdo = (int)config["CsomagVarakozasiIdo", typeof(int), (IComparable)10000, (IComparable)5000, (IComparable)60000];
            // With the empty fallback, ServerIPAddress can be an empty string until
            // SetServerIPAddress assigns one.
            ServerIPAddress = (string)config["IPAddress", typeof(string), (object)""];
            TcpPort = (int)config["TcpPort", typeof(int), (object)14430];
            TcpPortDB = (int)config["TcpPortDB", typeof(int), (object)18653];
            DatabaseTimeout = (int)config["DatabaseTimeout", typeof(int), (object)60];
            AdatFrissitesIdokoz = (int)config["AdatFrissitesIdokoz", typeof(int), (object)1000];

            SMTPSzerverCim = (string)config["SMTPSzerverCim", typeof(string), (object)"mail.company.example"];
            SMTPSzerverPort = (int)config["SMTPSzerverPort", typeof(int), (object)1025];
            SSLEngedelyezes = (int)config["SSLEngedelyezes", typeof(int), (object)0];
            SMTPSzerverEmailCim = (string)config["SMTPSzerverEmailCim", typeof(string), (object)"noreply@company.example"];
            SMTPSzerverEmailFelhasznalo = (string)config["SMTPSzerverEmailFelhasznalo", typeof(string), (object)"noreply@company.example"];
            SMTPSzerverEmailJelszo = (string)config["SMTPSzerverEmailJelszo", typeof(string), (object)"<SMTP_PASSWORD>"];
            EmailTargya = (string)config["EmailTargya", typeof(string), (object)"Babilon értesítés"];
            BabilonEmailCim1 = (string)config["BabilonEmailCim1", typeof(string), (object)"user1@mail.example"];
            BabilonEmailCim2 = (string)config["BabilonEmailCim2", typeof(string), (object)"user2@company.example"];
            BabilonEmailCim3 = (string)config["BabilonEmailCim3", typeof(string), (object)""];
            BabilonEmailCim4 = (string)config["BabilonEmailCim4", typeof(string), (object)""];
            UDPPort = (int)config["UDPPort", typeof(int), (object)11009];
            KartyaOlvasoSorosPortNev = (string)config["KartyaOlvasoSorosPortNev", typeof(string), (object)""];
            KartyaOlvasoSorosPortBitsebesseg = (int)config["KartyaOlvasoSorosPortBitsebesseg", typeof(int), (object)19200];
            WebUpdateAddress = (string)config["WebUpdateAddress", typeof(string), (object)"https://webupdate.company.example/WebUpdate.svc"];

            LogFolderPath = (string)config["LogFolderPath", typeof(string), (object)""];
            // Like CsomagVarakozasiIdo, both log file limits pass three IComparable values to the
            // indexer rather than one fallback.
            LogFileCount = (int)(object)config["LogFileCount", typeof(int), (IComparable)10, (IComparable)1, (IComparable)1000];
            // The key includes the "[MB]" suffix, so the configuration entry must be written under
            // that exact name.
            LogFileSize = (int)(object)config["LogFileSize[MB]", typeof(int), (IComparable)5, (IComparable)1, (IComparable)100];
        }

        #region Program
        /// <summary>
        /// SetLogLevel assigns a new list object, so code that keeps a reference to the old list
        /// keeps seeing the old levels; read the property each time.
        /// </summary>
        public static SynchronizedList<TalsaTix.Log.LogLevel> LogLevel { get; private set; }
        public static SynchronizedList<TalsaTix.Log.LogLevel> ServerLogLevel { get; private set; }
        #endregion

        #region Server

        public static int CsomagVarakozasiIdo { get; private set; }
        public static string ServerIPAddress { get; private set; }
        public static int TcpPort { get; private set; }
        public static int TcpPortDB { get; private set; }
        public static int DatabaseTimeout { get; private set; }
        public static int AdatFrissitesIdokoz { get; private set; }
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
        public static int UDPPort { get; private set; }
        public static string KartyaOlvasoSorosPortNev { get; private set; }
        public static int KartyaOlvasoSorosPortBitsebesseg { get; private set; }
        public static string WebUpdateAddress { get; private set; }
        #endregion

        #region Logging
        public static string LogFolderPath { get; private set; }
        public static int LogFileCount { get; private set; }
        public static int LogFileSize { get; private set; }

        #endregion

        #region Setters
        public static void SetLogLevel(string logLevel)
        {
            AppSettingsIndexer config = new AppSettingsIndexer();
            // The value is stored first and then read back through the indexer, so the list is
            // built from what the indexer returns for the key rather than directly from the
            // argument.
            config["LogLevel"] = logLevel;

            // The property is replaced before parsing, so an unknown name makes Enum.Parse throw
            // with LogLevel holding only the entries parsed before it, while the new text has
            // already been passed to the indexer.
            LogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            string[] s = config["LogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(',');
            foreach (string st in s)
            {
                LogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), st.Trim(), ignoreCase: true));
            }
        }

        public static void SetServerLogLevel(string logLevel)
        {
            AppSettingsIndexer config = new AppSettingsIndexer();
            // Same order as SetLogLevel: store through the indexer, then rebuild a new list from
            // the stored value.
            config["ServerLogLevel"] = logLevel;

            ServerLogLevel = new SynchronizedList<TalsaTix.Log.LogLevel>();
            // As in the static constructor, empty entries are dropped by the split, so an empty
            // string gives an empty list.
            string[] s = config["ServerLogLevel", "Error,Communication,SQL,Information,Warning,Debug"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string st in s)
            {
                ServerLogLevel.Add((TalsaTix.Log.LogLevel)Enum.Parse(typeof(TalsaTix.Log.LogLevel), st.Trim(), ignoreCase: true));
            }
        }

        public static void SetServerIPAddress(string serverAddress, bool isConfigModified = true)
        {
            AppSettingsIndexer config = new AppSettingsIndexer();
            // With isConfigModified false only the in-memory value changes and the configuration
            // keeps its previous address, so the new address lasts only for the current run.
            if (isConfigModified)
                config["IPAddress"] = serverAddress;
            ServerIPAddress = serverAddress;
        }

        public static void SetServerPort(string port, bool isConfigModified = true)
        {
            AppSettingsIndexer config = new AppSettingsIndexer();
            // The string is stored before int.Parse runs, so a non-numeric port such as "abc" is
            // passed to the indexer and then int.Parse throws FormatException, leaving TcpPort at
            // its previous value.
            if (isConfigModified)
                config["TcpPort"] = port;
            TcpPort = int.Parse(port);
        }
        #endregion
    }
}
