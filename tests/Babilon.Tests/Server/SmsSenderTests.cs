using System;
using System.Diagnostics;
using System.IO;
using Babilon.Szerver;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using static Babilon.Tests.Server.FormSzerverJobTests;

namespace Babilon.Tests.Server
{
    [Collection("ConfigSettings")]
    public class SmsSenderTests
    {
        /// <summary>
        /// An SMS that sp_i_ertesites queues (a watched device's alarm for a user who asked for
        /// SMS of that type) is handed by the notification pass (_hibalistaNincsSMSKuldveFrissites)
        /// to the serial SMS sender (StartSerialSMSSender), whose SMSSenderProjectDevice sends it
        /// to the GSM modem stand-in on a pty (stubs/gsm-modem) and stores it as sent.
        /// </summary>
        [Fact]
        public void QueuedSmsGoesToTheModemAndIsStoredAsSent()
        {
            Program.Logger = new NullLogger();
            Program.LogFolderPath = Program.DeviceLogFolderPath = _tempFolder("babilon-sms-test");
            string port = Path.Combine(Program.LogFolderPath, "modem"), log = Path.Combine(Program.LogFolderPath, "sms.log");
            using (TestDatabase db = new TestDatabase())
            using (Process modem = Process.Start("python3", "\"" + Path.Combine(TestDatabase.RepoRoot(), "stubs", "gsm-modem", "gsm_modem.py") + "\" \"" + port + "\" \"" + log + "\""))
            {
                db.DM.UpdateDatabase();
                // These rows set up device 7 and user 50, who has a phone number and sms_ertesites
                // 1, linked by row 60; row 70 turns on SMS for notification type 500 on that link,
                // and two settings rows hold 0 and 5.
                foreach (string sql in new[] {
                    "insert into eszkoz (id, nev, eszkoz_tipus_id) values (7, 'Olvaso', 1)",
                    "insert into felhasznalo (id, nev, felhasznalo_csoport_id, telefonszam, sms_ertesites) values (50, 'Ugyeletes', 2, '+36301234567', 1)",
                    "insert into rel_eszkoz_felhasznalo (id, eszkoz_id, felhasznalo_id, d) values (60, 7, 50, 0)",
                    "insert into eszkoz_felh_ert (id, rel_eszkoz_felhasznalo_id, ertesites_tipus, sms, email, verzio, datum_ido) values (70, 60, 500, 'T', 'F', 1, current_timestamp)",
                    "insert into beallitas_pc (id, eszkoz_id, nev, ertek, parameter_index, verzio, datum_ido, d, s) values (80, 7, 'KULDOTT_SMS_DARAB', '0', '0', 1, current_timestamp, 0, 0)",
                    "insert into beallitas_pc (id, eszkoz_id, nev, ertek, parameter_index, verzio, datum_ido, d, s) values (81, 7, 'KULDOTT_SMS_HATAR', '5', '0', 1, current_timestamp, 0, 0)" })
                    db.DM.DBPort.ExecuteCommand(sql);
                // Registers a type-500 notification for device 7 with the text "Olvaso offline",
                // matching setting row 70, so an SMS for user 50 is queued.
                new ErtesitesRepository(new RepositoryInfo(db.DM)).ErtesitesRegisztracio(7, 500, DateTime.Now, "Olvaso offline");

                // Each _setConfig value returned here is kept, so that finally can write back the
                // previous setting.
                string[] config = { _setConfig("SerialPort", port), _setConfig("DBDatasource", TestDatabase.DataSource), _setConfig("DBDatabase", db.Path), _setConfig("DBPort", TestDatabase.Port) };
                FormSzerver form = _newForm();
                _set(form, "_repoThreadErtesites", new ErtesitesRepository(new RepositoryInfo(db.Connect())));
                try
                {
                    // The notification pass runs only after _deviceSMSSender exists, so the queued
                    // SMS has a connected sender to go to.
                    _call(form, "StartSerialSMSSender");
                    Assert.True(_waitFor(() => _get(form, "_deviceSMSSender") != null), "modem connected");
                    _call(form, "_hibalistaNincsSMSKuldveFrissites");

                    // An exact match means the modem received exactly one message: the phone
                    // number, a tab, the text and a newline.
                    Assert.True(_waitFor(() => File.Exists(log) && File.ReadAllText(log) == "+36301234567\tOlvaso offline\n"), "sent to the modem");
                    Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select sms_allapot from felhasznalo_ertesites where felhasznalo_id = 50")) == (int)DBErtesitesSMSAllapot.Elkuldve), "stored as sent");
                }
                finally
                {
                    // The serial server is stopped and its thread given up to 10 s before the
                    // modem process is killed and the configuration restored.
                    ILowLevelServer server = (ILowLevelServer)_get(form, "_serverSMSSender");
                    server.Stop();
                    server.Thread.Join(10000);
                    modem.Kill();
                    _setConfig("SerialPort", config[0]);
                    _setConfig("DBDatasource", config[1]);
                    _setConfig("DBDatabase", config[2]);
                    _setConfig("DBPort", config[3]);
                }
            }
        }
    }
}
