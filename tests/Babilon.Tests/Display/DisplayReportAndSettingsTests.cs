/*
 * Runs what the display's pages do through the library's repositories on a fresh test database: a
 * login report filtered by user, per-device settings saved and read back, and the out-of-service
 * switch of a parking-space watcher. DisplaySettingsLoadTests also checks that a settings load
 * failing against an unreachable database is reported through the provider's logging delegate, not
 * thrown on the worker thread. Each test restores the static state it changes.
 */
using System;
using System.Collections.Generic;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.ParkolohelyFigyelo;
using TalsaTix.Devices.RFIDTerminal;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// What the display's pages do through the library's repositories: the user-login report
    /// (UCKimutatasFelhasznaloBejelentkezes) and a device's settings window (WindowRFIDTerminalBeallitas).
    /// </summary>
    public class DisplayReportAndSettingsTests
    {
        [Fact]
        public void Login_report_lists_the_logins_of_the_chosen_users_and_no_other_event()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                // Users 41 and 42 are inserted by raw SQL with fixed ids, so the report can be
                // asked for them by number; an eszkoz row with id 0 is added the same way.
                db.DM.DBPort.ExecuteCommand("insert into felhasznalo (id, nev) values (41, 'Anna')");
                db.DM.DBPort.ExecuteCommand("insert into felhasznalo (id, nev) values (42, 'Béla')");
                db.DM.DBPort.ExecuteCommand("insert into eszkoz (id, nev) values (0, 'nincs')");
                var repo = new EsemenyRepository(new RepositoryInfo(db.DM));
                // The event is stored under DM.Felhasznalo's id, so that id is switched before
                // each save and restored in finally.
                int regiId = DM.Felhasznalo.Id;
                try
                {
                    // Each user logs in as MainWindow writes it; Anna's other event is not a login.
                    DM.Felhasznalo.Id = 41;
                    repo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.Bejelentkezes, "Bejelentkezés", 0, "Anna", "", 0));
                    repo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.FelhasznaloFelvetel, "Felvétel", 0, "", "", 0));
                    DM.Felhasznalo.Id = 42;
                    repo.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.Bejelentkezes, "Bejelentkezés", 0, "Béla", "", 0));
                }
                finally
                {
                    DM.Felhasznalo.Id = regiId;
                }

                // A window of one hour either side of now covers the events just written.
                var fdt = new FilterDateTime(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
                List<DBEsemeny> anna = repo.FelhasznaloBejelentkezesLekerdezes(fdt, new List<int> { 41 });
                // Anna has two events, but only her login may be listed, so the report filters on
                // event type as well as user.
                Assert.Single(anna);
                Assert.Equal(41, anna[0].Felhasznalo.Id);
                Assert.Equal((int)EsemenyTipus.Bejelentkezes, anna[0].EsemenyTipus);

                // Asking for both users returns both logins, one each.
                Assert.Equal(2, repo.FelhasznaloBejelentkezesLekerdezes(fdt, new List<int> { 41, 42 }).Count);
            }
        }

        [Fact]
        public void Device_settings_saved_as_the_settings_window_saves_them_are_read_back_for_that_device_only()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                var repo = new BeallitasokRepository(new RepositoryInfo(db.DM));
                // Devices 5 and 6 have the same type but no database rows; their settings are told
                // apart only by device id.
                var terminal = new DBDevice { Id = 5, EszkozTipus = new DBEszkozTipus { Id = RFIDTerminalDeviceType.ID } };
                var masik = new DBDevice { Id = 6, EszkozTipus = new DBEszkozTipus { Id = RFIDTerminalDeviceType.ID } };

                // WindowRFIDTerminalBeallitas: a copy of the stored settings, the edited values, one save.
                var parameters = (repo.BeallitasokLekerdezes(terminal) as RFIDTerminalParameters).Copy() as RFIDTerminalParameters;
                parameters[RFIDTerminalParameterName.RELE_IDO].Value = "7";
                parameters[RFIDTerminalParameterName.MENU_IDO].Value = "25";
                // Only the two edited parameters are passed, as the settings window saves them.
                repo.BeallitasokSet(terminal.Id, new List<AParameter> { parameters[RFIDTerminalParameterName.RELE_IDO], parameters[RFIDTerminalParameterName.MENU_IDO] });

                var vissza = repo.BeallitasokLekerdezes(terminal) as RFIDTerminalParameters;
                Assert.Equal("7", vissza[RFIDTerminalParameterName.RELE_IDO].Value);
                Assert.Equal("25", vissza[RFIDTerminalParameterName.MENU_IDO].Value);

                var alap = repo.BeallitasokLekerdezes(masik) as RFIDTerminalParameters;
                // The other device still gets the default value of a freshly constructed parameter
                // set, so the save touched device 5 only.
                Assert.Equal(new RFIDTerminalParameters()[RFIDTerminalParameterName.RELE_IDO].Value, alap[RFIDTerminalParameterName.RELE_IDO].Value);
            }
        }

        [Fact]
        public void Out_of_service_switch_stored_as_the_main_window_stores_it_is_read_back_by_the_device_settings()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                var repo = new BeallitasokRepository(new RepositoryInfo(db.DM));
                var figyelo = new DBDevice { Id = 8, EszkozTipus = new DBEszkozTipus { Id = ParkolohelyFigyeloDeviceType.ID } };

                // MainWindow._parkolohelyFigyeloUzemenKivulParameterAllitas: 1 takes it out of service, 0 puts it back.
                repo.BeallitasSet(figyelo.Id, ParkolohelyFigyeloParameterName.UZEMEN_KIVUL.ToString(), (byte)1, "15", true);
                // After value 1 the settings read back as out of service.
                Assert.True((repo.BeallitasokLekerdezes(figyelo) as ParkolohelyFigyeloParameters).IsUzemenKivul);

                // Value 0 switches it back, and the read must follow, not keep the earlier state.
                repo.BeallitasSet(figyelo.Id, ParkolohelyFigyeloParameterName.UZEMEN_KIVUL.ToString(), (byte)0, "15", true);
                Assert.False((repo.BeallitasokLekerdezes(figyelo) as ParkolohelyFigyeloParameters).IsUzemenKivul);
            }
        }
    }

    /// <summary>
    /// The display's settings load (DBProgramBeallitasProvider.Refresh, as MainWindow calls it) when the
    /// database cannot be read. In the ConfigSettings collection: DisplayConnectionTests sets the
    /// providers' delegates too.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DisplaySettingsLoadTests
    {
        /// <summary>
        /// Stands in for the UI thread's context: Send runs the callback inline, keeps any
        /// exception in Escaped instead of rethrowing it, and sets Done in finally so the test
        /// wakes up on both success and failure.
        /// </summary>
        private sealed class RecordingContext : System.Threading.SynchronizationContext
        {
            public Exception Escaped;
            public readonly System.Threading.ManualResetEventSlim Done = new System.Threading.ManualResetEventSlim();

            public override void Send(System.Threading.SendOrPostCallback d, object state)
            {
                try { d(state); }
                catch (Exception ex) { Escaped = ex; }
                finally { Done.Set(); }
            }
        }

        /// <summary>
        /// The last message passed to the logging delegate; null until it is called.
        /// </summary>
        private string _uzenet;

        // The delegate's last parameter is a WPF Window, which this project does not reference.
        private void _logExceptionAndMessageBox(Exception ex, string function, string message, object owner)
        {
            // Only the message is kept; the exception, function name and owner are ignored.
            _uzenet = message;
        }

        [Fact]
        public void A_failed_settings_load_is_reported_and_does_not_escape_to_the_worker_thread()
        {
            var context = new RecordingContext();
            // The field is reached by reflection because its delegate type names a WPF window,
            // which this project does not reference.
            var logField = typeof(DBProviderBase).GetField("LOG_EXCEPTION_AND_MESSAGEBOX");
            var regiContext = DBProviderBase.Context;
            var regiDm = DBProviderBase.GET_DATA_MANAGER;
            var regiShow = DBProviderBase.SHOW_PROGRESS_BAR;
            var regiClose = DBProviderBase.CLOSE_PROGRESS_BAR;
            // Held as object, since the delegate type cannot be named here.
            object regiLog = logField.GetValue(null);
            try
            {
                DBProviderBase.Context = context;
                DBProviderBase.SHOW_PROGRESS_BAR = (label, value, isValue, title) => { };
                DBProviderBase.CLOSE_PROGRESS_BAR = () => { };
                // CreateDelegate accepts the handler's object parameter in place of the window
                // parameter.
                logField.SetValue(null, Delegate.CreateDelegate(logField.FieldType, this,
                    GetType().GetMethod("_logExceptionAndMessageBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)));
                // A data manager that could not connect to its database: the query fails.
                string hianyzik = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "babilon-missing-" + Guid.NewGuid().ToString("N") + ".fdb");
                // A random file name in the temp folder gives a database that does not exist, so
                // the settings query fails.
                DBProviderBase.GET_DATA_MANAGER = () => new DM(new TalsaTix.Log.NullLogger(), TestDatabase.DataSource, hianyzik, TestDatabase.Port);

                DBProgramBeallitasProvider.Instance.Refresh();

                // Done is only set when the provider calls Send on the recording context, so this
                // wait shows the callback ran.
                Assert.True(context.Done.Wait(60000));
                // Null means no exception left the callback that ran through the context.
                Assert.Null(context.Escaped);
                // The failure reached the logging delegate with the settings-load message.
                Assert.Equal("Hiba a program beállítások lekérdezésekor", _uzenet);
            }
            finally
            {
                DBProviderBase.Context = regiContext;
                DBProviderBase.GET_DATA_MANAGER = regiDm;
                DBProviderBase.SHOW_PROGRESS_BAR = regiShow;
                DBProviderBase.CLOSE_PROGRESS_BAR = regiClose;
                logField.SetValue(null, regiLog);
                // Init runs on the shared provider instance after the failed load, so later tests
                // in the collection start from a re-initialised provider.
                DBProgramBeallitasProvider.Instance.Init();
            }
        }
    }
}
