using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Babilon.Display;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using static Babilon.Tests.Server.FormSzerverJobTests;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The display's connection as MainWindow makes it (SocketClientLowLevelServer with the display's
    /// DisplayDeviceImplementation and DisplayProjectDevice) to the server's display socket: after the
    /// version check it asks for the database info, keeps it in DataSources and logs into the database
    /// with it; once the user's devices are sent, the server's device information refreshes them.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DisplayConnectionTests
    {
        private static bool _waitFor(Func<bool> condition, int timeoutMs, Action step = null)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(50))
            {
                step?.Invoke();
                if (condition()) return true;
            }
            return condition();
        }

        /// <summary>
        /// Display start: database info from the server, the database login with it, the user's login
        /// and device list; then job runs with the server's form, the user's device and the display's
        /// DisplayProjectDevice (whose UI-thread hand-overs go through context).
        /// </summary>
        private static void _loggedIn(SynchronizationContext context, Action<Babilon.Szerver.FormSzerver, DBDevice, DisplayProjectDevice> job)
        {
            Babilon.Szerver.Program.Logger = new NullLogger();
            // The display's Program is internal; its logger is set as its start sets it.
            typeof(DataSources).Assembly.GetType("Babilon.Display.Program").GetField("Logger").SetValue(null, new NullLogger());
            string logFolder = _tempFolder("babilon-display-conn");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                RepositoryInfo ri = new RepositoryInfo(db.DM);
                DBDevice eszkoz = new DBDevice { Nev = "Portál", GyariSzam = 5001, EszkozTipus = DBEszkozTipus.INFOPULT, HardverString = DBEszkozTipus.INFOPULT.Hardver };
                Assert.Equal(0, new EszkozRepository(ri).EszkozRegisztracio(eszkoz).Error);
                DBFelhasznalo felhasznalo = new DBFelhasznalo { Nev = "Kovács Anna", Jelszo = "titok1" };
                felhasznalo.FelhasznaloCsoport = new FelhasznaloCsoportRepository(ri).FelhasznaloCsoportLekerdezes(2).Copy();
                felhasznalo.ODEszkozok.Add(eszkoz.Id, eszkoz);
                Assert.Equal(0, new FelhasznaloRepository(ri).FelhasznaloRegisztracio(felhasznalo).Error);

                Babilon.Szerver.FormSzerver form = _newForm();
                _set(form, "_dm", db.DM);
                _call(form, "_initDeviceInformation");

                string database = _setConfig("DBDatabase", db.Path);
                DataSources dataSources = DataSources.Instance;
                DBFelhasznalo dmFelhasznalo = DM.Felhasznalo;
                DataSources.Instance = new DataSources();
                var server = new SocketLowLevelServer(new Babilon.Szerver.DisplayDeviceImplementation(new Babilon.Szerver.DisplayInterpreterImplementation(), form), IPAddress.Loopback, port, "ServerDisplay", logFolder, 1024 * 1024, 2);
                _set(form, "_serverDisplay", server);
                server.Start();
                SocketClientLowLevelServer client = null;
                try
                {
                    // The client gives up when the server is not listening yet, and drops the connection
                    // after a failed database login; it is started again, as the display starts it again
                    // when it stopped.
                    for (DateTime end = DateTime.Now.AddSeconds(10); client == null || (client.Thread.Join(3000) && DateTime.Now < end); )
                    {
                        client = new SocketClientLowLevelServer(new Elvelor.Display.DisplayDeviceImplementation(new Elvelor.Display.DisplayInterpreterImplementation(), context), IPAddress.Loopback, port, "Server", logFolder, 1024 * 1024, 2);
                        client.Start();
                    }
                    Assert.True(_waitFor(() => DataSources.Instance.DataManager != null, 20000));
                    Assert.Equal(Babilon.Szerver.ConfigSettings.DisplayDBDatasource, DataSources.Instance.DBDatasource);
                    Assert.Equal(db.Path, DataSources.Instance.DBDatabase);
                    Assert.Equal(Babilon.Szerver.ConfigSettings.DisplayDBPort, DataSources.Instance.DBPort);
                    Assert.Equal("BABILON", DataSources.Instance.DBUsername);

                    // The login on the display's connection: WindowLogin.check's user check, then the
                    // device steps of InitDataAsync and MainWindow._loginBase (which need the WPF
                    // MainWindow) through DataSources' own AddDevice and RefreshFelhasznaloEszkozok,
                    // and the user's device list sent to the server.
                    RepositoryInfo displayRi = DataSources.Instance.CreateRepositoryInfo();
                    DBFelhasznalo belepett = new FelhasznaloRepository(displayRi).FelhasznaloEllenorzes("kovács anna", "titok1");
                    foreach (DBDevice d in new EszkozRepository(displayRi).EszkozOsszesLekerdezes().Values)
                        DataSources.Instance.AddDevice(d);
                    DataSources.Instance.Felhasznalo = belepett;
                    DataSources.Instance.RefreshFelhasznaloEszkozok(new DBFelhasznalo { Id = belepett.Id }, belepett);
                    Assert.Equal(0u, DataSources.Instance.ListAllDeviceInformation[eszkoz.Id].Verzio);
                    DisplayProjectDevice device = (DisplayProjectDevice)client.DeviceCollection.Single();
                    device.AddFelhasznalo(belepett);
                    job(form, eszkoz, device);
                }
                finally
                {
                    client.Stop();
                    server.Stop();
                    client.Thread.Join(10000);
                    server.Thread.Join(10000);
                    _setConfig("DBDatabase", database);
                    DataSources.Instance = dataSources;
                    DM.Felhasznalo = dmFelhasznalo;
                }
            }
        }

        /// <summary>
        /// The device information that FormSzerver keeps (_initDeviceInformation) and its display
        /// socket sends (_deviceInformationRefreshLogic) reaching DataSources.
        /// </summary>
        [Fact]
        public void Display_logs_in_with_the_servers_database_info_and_receives_the_device_information()
        {
            _loggedIn(new SynchronizationContext(), (form, eszkoz, device) =>
                Assert.True(_waitFor(() => DataSources.Instance.ListAllDeviceInformation[eszkoz.Id].Verzio == 1, 20000,
                    () => _call(form, "_deviceInformationRefreshLogic"))));
        }

        /// <summary>
        /// WindowSMSKuldoCommand's device picker (cbEszkoz, filled in its Loaded): after the login's
        /// device steps, the user's own devices that take an SMS (GSM); not a device without GSM,
        /// nor another user's device. WindowStructure's clone pickers: the user's own devices of the
        /// window's device type.
        /// </summary>
        [Fact]
        public void Sms_and_structure_window_pickers_list_the_users_own_devices_they_can_take()
        {
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                RepositoryInfo ri = new RepositoryInfo(db.DM);
                DBDevice patrol = new DBDevice { Nev = "Őr", GyariSzam = 5101, EszkozTipus = DBEszkozTipus.PATROL, HardverString = DBEszkozTipus.PATROL.Hardver };
                DBDevice infopult = new DBDevice { Nev = "Portál", GyariSzam = 5102, EszkozTipus = DBEszkozTipus.INFOPULT, HardverString = DBEszkozTipus.INFOPULT.Hardver };
                DBDevice masik = new DBDevice { Nev = "Átjelző", GyariSzam = 5103, EszkozTipus = DBEszkozTipus.GSM_ATJELZO, HardverString = DBEszkozTipus.GSM_ATJELZO.Hardver };
                foreach (DBDevice d in new[] { patrol, infopult, masik })
                    Assert.Equal(0, new EszkozRepository(ri).EszkozRegisztracio(d).Error);
                DBFelhasznalo felhasznalo = new DBFelhasznalo { Nev = "Kovács Anna", Jelszo = "titok1" };
                felhasznalo.FelhasznaloCsoport = new FelhasznaloCsoportRepository(ri).FelhasznaloCsoportLekerdezes(2).Copy();
                felhasznalo.ODEszkozok.Add(patrol.Id, patrol);
                felhasznalo.ODEszkozok.Add(infopult.Id, infopult);
                Assert.Equal(0, new FelhasznaloRepository(ri).FelhasznaloRegisztracio(felhasznalo).Error);

                DBFelhasznalo dmFelhasznalo = DM.Felhasznalo;
                try
                {
                    DataSources dataSources = new DataSources();
                    DBFelhasznalo belepett = new FelhasznaloRepository(ri).FelhasznaloEllenorzes("kovács anna", "titok1");
                    foreach (DBDevice d in new EszkozRepository(ri).EszkozOsszesLekerdezes().Values)
                        dataSources.AddDevice(d);
                    dataSources.Felhasznalo = belepett;
                    dataSources.RefreshFelhasznaloEszkozok(new DBFelhasznalo { Id = belepett.Id }, belepett);

                    Assert.Equal(new[] { patrol.Id }, dataSources.GetIGSMSajatEszkozok().Select(d => d.Id));
                    Assert.Equal(new[] { infopult.Id }, dataSources.GetAzonosTipusuSajatEszkozok(DBEszkozTipus.INFOPULT.Id).Select(d => d.Id));
                    Assert.Empty(dataSources.GetAzonosTipusuSajatEszkozok(DBEszkozTipus.GSM_ATJELZO.Id));
                }
                finally
                {
                    DM.Felhasznalo = dmFelhasznalo;
                }
            }
        }

        /// <summary>
        /// Runs the display's own database login (DataSources.ConnectToDatabase) once on a port where
        /// nothing listens, as when the database refuses that one connection.
        /// </summary>
        private class FailingDatabaseLoginContext : SynchronizationContext
        {
            private bool _info, _failed;
            public override void Send(SendOrPostCallback d, object state)
            {
                if (state is DisplayPacketDatabaseInfoFull) _info = true;
                else if (_info && !_failed && state == null)
                {
                    _failed = true;
                    string port = DataSources.Instance.DBPort;
                    DataSources.Instance.DBPort = "1";
                    try { base.Send(d, state); } finally { DataSources.Instance.DBPort = port; }
                    return;
                }
                base.Send(d, state);
            }
        }

        /// <summary>
        /// A failed database login of the display is made again (on the connection MainWindow starts
        /// again), so the display still gets its database.
        /// </summary>
        [Fact]
        public void Display_logs_into_the_database_again_after_a_failed_login()
        {
            _loggedIn(new FailingDatabaseLoginContext(), (form, eszkoz, device) => Assert.NotNull(DataSources.Instance.DataManager));
        }

        /// <summary>
        /// Keeps what the display's DisplayProjectDevice hands to the UI thread (where WindowEszkozTelepites takes it).
        /// </summary>
        private class RecordingContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<object> States = new ConcurrentQueue<object>();
            public override void Send(SendOrPostCallback d, object state) { States.Enqueue(state); base.Send(d, state); }
        }

        /// <summary>
        /// Eszköz telepítés: the start DataSources.ShowWindowEszkozTelepites sends when the window opens
        /// brings the installation states of the user's device (70) and of the channels (71) to the
        /// display; after the stop it sends when the window closes, none come.
        /// </summary>
        [Fact]
        public void Display_receives_the_installation_states_between_start_and_stop()
        {
            RecordingContext context = new RecordingContext();
            _loggedIn(context, (form, eszkoz, device) =>
            {
                form.DictEszkozTelepites.Add(eszkoz.Id, new EszkozTelepites(eszkoz) { Allapot = EszkozTelepitesAllapot.Online, DTAllapot = DateTime.Now });
                form.DictCsatornaTelepites.Add(5, new CsatornaTelepites(new DBCsatorna { Id = 5, Tipus = CsatornaTipus.TCP_IP, IPCim = "127.0.0.1", IPPort = 9000, SorosPortNev = "" }, CsatornaTelepitesAllapot.TCPPortFigyelve));
                device.StartEszkozTelepites();
                Assert.True(_waitFor(() => context.States.OfType<EszkozTelepites>().Any(et => et.Eszkoz.Id == eszkoz.Id && et.Allapot == EszkozTelepitesAllapot.Online)
                    && context.States.OfType<CsatornaTelepites>().Any(ct => ct.Allapot == CsatornaTelepitesAllapot.TCPPortFigyelve), 20000));
                device.StopEszkozTelepites();
                // The server sends the states every second: after the stop their count stays.
                Func<int> telepitesek = () => context.States.Count(o => o is EszkozTelepites || o is CsatornaTelepites);
                Assert.True(_waitFor(() => { int n = telepitesek(); Thread.Sleep(2500); return telepitesek() == n; }, 20000));
            });
        }
    }
}
