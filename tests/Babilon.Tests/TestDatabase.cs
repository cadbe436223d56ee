using System;
using System.Diagnostics;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.DatabaseManager;
using TalsaTix.Log;

namespace Babilon.Tests
{
    /// <summary>
    /// A fresh database for one test: db/setup.sh creates it from db/babilon-schema.sql on the local
    /// Firebird server (127.0.0.1:3050), and DM is connected to it as the server connects (BABILON).
    /// Dispose drops the database.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public const string DataSource = "127.0.0.1";
        public const string Port = "3050";
        public const string User = "BABILON";
        public const string Password = "<DB_PASSWORD>";

        public string Path { get; }
        public DM DM { get; }

        public TestDatabase()
        {
            // The programs run in hu-HU; the code writes dates into SQL text in the current culture.
            // Mono's hu-HU collation does not take "cs" and "CS" as equal ignoring case, so DataRow
            // lookups such as dr["felhasznalo_csoport_id"] fail there (not on Windows): hu-HU formats
            // over the invariant collation.
            var hu = new System.Globalization.CultureInfo("hu-HU");
            var culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat = hu.DateTimeFormat;
            culture.NumberFormat = hu.NumberFormat;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "babilon-test-" + Guid.NewGuid().ToString("N") + ".fdb");
            RunSetup(Path);
            DM = Connect();
        }

        /// <summary>A further DM on the same database, logged in as the given user (BABILON by default).</summary>
        public DM Connect(string user = User, string password = Password)
        {
            var dm = new DM(new NullLogger(), DataSource, Path, Port);
            if (!dm.ConnectDatabase(user, password))
                throw new InvalidOperationException("Cannot connect to " + Path + " as " + user);
            return dm;
        }

        /// <summary>Connection string for checks made beside the program's own code.</summary>
        public string ConnectionString(string user = User, string password = Password)
        {
            return new FbConnectionStringBuilder
            {
                DataSource = DataSource, Port = int.Parse(Port), Database = Path,
                UserID = user, Password = password, Charset = "WIN1250", Dialect = 3, Pooling = false
            }.ToString();
        }

        public static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(System.IO.Path.Combine(dir.FullName, "db", "setup.sh")))
                dir = dir.Parent;
            if (dir == null) throw new InvalidOperationException("db/setup.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
            return dir.FullName;
        }

        internal static void RunSetup(string path)
        {
            var psi = new ProcessStartInfo("bash", "\"" + System.IO.Path.Combine(RepoRoot(), "db", "setup.sh") + "\" \"" + path + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException("db/setup.sh"); }
                if (p.ExitCode != 0) throw new InvalidOperationException("db/setup.sh failed: " + output);
            }
        }

        public void Dispose()
        {
            try
            {
                FbConnection.ClearAllPools();
                FbConnection.DropDatabase(ConnectionString("SYSDBA", "<SYSDBA_PASSWORD_1>"));
            }
            catch (FbException)
            {
            }
        }
    }
}
