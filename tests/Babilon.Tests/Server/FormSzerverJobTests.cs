using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Babilon.Szerver;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Collections;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// FormSzerver's own jobs, run through its own methods. The form is not shown (under Mono its
    /// window does not close), so it is made without its constructor, and only the fields that the
    /// constructor gives these jobs are set: the locks, dictionaries and lists, the display queue,
    /// and a synchronization context whose Send runs the delegate at once, as the UI thread does.
    /// </summary>
    public class FormSzerverJobTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static FormSzerver _newForm()
        {
            FormSzerver form = (FormSzerver)FormatterServices.GetUninitializedObject(typeof(FormSzerver));
            GC.SuppressFinalize(form);
            foreach (FieldInfo f in typeof(FormSzerver).GetFields(Private | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(object))
                    f.SetValue(form, new object());
                else if (f.FieldType.IsGenericType && (f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>) || f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(form, Activator.CreateInstance(f.FieldType));
            }
            _set(form, "_context", new SynchronizationContext());
            _set(form, "_queueCustomData", new SynchronizedQueue<DisplayBasePacketWithData>(false, 1000, false));
            return form;
        }

        internal static void _set(FormSzerver form, string name, object value) { typeof(FormSzerver).GetField(name, Private).SetValue(form, value); }
        internal static object _get(FormSzerver form, string name) { return typeof(FormSzerver).GetField(name, Private).GetValue(form); }
        internal static object _call(FormSzerver form, string name, params object[] args)
        {
            try { return typeof(FormSzerver).GetMethod(name, Private | BindingFlags.Public).Invoke(form, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        static bool _accepts(int port)
        {
            try { using (TcpClient client = new TcpClient()) { client.Connect(IPAddress.Loopback, port); return true; } }
            catch (SocketException) { return false; }
        }

        internal static string _tempFolder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The database watcher's channel pass (_csatornaFrissites) starts a server for each new
        /// CSATORNA row: the virtual one for the system row VIRTUALIS, a TCP socket on the row's
        /// address and port for a TCP row; when the TCP row is deleted the next pass stops it.
        /// </summary>
        [Fact]
        public void ChannelServersFollowTheCsatornaRows()
        {
            Program.Logger = new NullLogger();
            Program.LogFolderPath = _tempFolder("babilon-csatorna-test");
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                CsatornaRepository repo = new CsatornaRepository(new RepositoryInfo(db.DM));
                FormSzerver form = _newForm();
                _set(form, "_repoThreadCsatorna", new CsatornaRepository(new RepositoryInfo(db.Connect())));
                Dictionary<int, ILowLevelServer> servers = (Dictionary<int, ILowLevelServer>)_get(form, "_dictServer");

                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                DBCsatorna csatorna = new DBCsatorna { Tipus = CsatornaTipus.TCP_IP, IPCim = "127.0.0.1", IPPort = port, SorosPortNev = "", ErtelmezoTipus = InterpreterTypes.SL2DAXE };
                Assert.Equal(0, repo.CsatornaRegisztracio(csatorna).Error);
                try
                {
                    uint verzio = (uint)_call(form, "_csatornaFrissites", 0u);
                    Assert.IsType<VirtualLowLevelServer>(servers[DBCsatorna.VIRTUALIS.Id]);
                    Assert.IsType<SocketLowLevelServer>(servers[csatorna.Id]);
                    bool accepted = false;
                    for (DateTime end = DateTime.Now.AddSeconds(10); !accepted && DateTime.Now < end; Thread.Sleep(100))
                        accepted = _accepts(port);
                    Assert.True(accepted);

                    Assert.Equal(0, repo.CsatornaTorles(csatorna).Error);
                    _call(form, "_csatornaFrissites", verzio);
                    Assert.False(servers.ContainsKey(csatorna.Id));
                    Assert.False(_accepts(port));
                }
                finally
                {
                    foreach (ILowLevelServer server in new List<ILowLevelServer>(servers.Values))
                    {
                        server.Stop();
                        server.Thread.Join(10000);
                    }
                }
            }
        }

        /// <summary>
        /// The 10-second connection check (_deviceConnectionRefreshLogic) registers an offline alarm
        /// (code 500; sp_i_ertesites writes it to ERTESITES, the upgraded HIBALISTA) for a watched device that was online and whose connection has lapsed for
        /// longer than its offline deadline.
        /// </summary>
        [Fact]
        public void LapsedConnectionGetsItsHibalistaRow()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                db.DM.DBPort.ExecuteCommand("insert into eszkoz (id, nev, eszkoz_tipus_id) values (7, 'Olvaso', 1)");
                FormSzerver form = _newForm();
                _set(form, "_repoErtesites", new ErtesitesRepository(new RepositoryInfo(db.DM)));

                DBDevice device = new DBDevice { Id = 7, Nev = "Olvaso" };
                device.EszkozTipus.Id = 1;
                DeviceInformation di = new DeviceInformation(device);
                form.DictDeviceInformation.Add(7, new DisplayBasePacketWithData((byte)2, 7, di));
                form.DictIsHibaGenerated.Add(7, false);
                ParametersPC pc = new ParametersPC(1);
                pc[ParameterNamePC.IS_RIASZTAS_HA_OFFLINE].Value = "1";
                pc[ParameterNamePC.RIASZTAS_HA_OFFLINE_HATARIDO].Value = "60";
                form.DictDeviceSettingsPC.Add(7, pc);

                // Online at first: the check notes that the device has been connected.
                di.DBCsatlakozas.DTCsatlakozas = DateTime.Now.AddMinutes(-10);
                di.DBCsatlakozas.UDTCsatlakozas = new MicroDateTime(di.DBCsatlakozas.DTCsatlakozas);
                _call(form, "_deviceConnectionRefreshLogic");
                Assert.True(form.DictIsConnected[7]);

                // Then the connection lapses, two minutes ago; the next check 10 s later raises it.
                di.DBCsatlakozas.DTLecsatlakozas = DateTime.Now.AddMinutes(-2);
                _set(form, "_dtDeviceConnectionRefreshLogic", DateTime.Now.AddSeconds(-1));
                _call(form, "_deviceConnectionRefreshLogic");

                Assert.True(form.DictIsHibaGenerated[7]);
                using (FbConnection conn = new FbConnection(db.ConnectionString()))
                {
                    conn.Open();
                    using (FbCommand cmd = new FbCommand("select count(*) from ertesites where eszkoz_id = 7 and tipus = 500", conn))
                        Assert.Equal(1, Convert.ToInt32(cmd.ExecuteScalar()));
                }
            }
        }

        /// <summary>
        /// The firmware folder watcher (built in _init, enabled in Load) rescans the folder on each
        /// file event (_readHexVersions2): device type and version come from the hex file names and
        /// are queued for the displays (command 54).
        /// </summary>
        [Fact]
        public void FirmwareWatcherReadsTheHexVersions()
        {
            Program.Logger = new NullLogger();
            Program.FirmwareFolderPath = _tempFolder("babilon-firmware-test");
            FormSzerver form = _newForm();
            _call(form, "_initFirmwareFolderWatcher");
            ((FileSystemWatcher)_get(form, "_fswFirmware")).EnableRaisingEvents = true;
            ((FileSystemWatcher)_get(form, "_fswFirmwareHexenc")).EnableRaisingEvents = true;
            try
            {
                File.WriteAllText(Path.Combine(Program.FirmwareFolderPath, "olvass.el.hex"), "");
                File.WriteAllText(Path.Combine(Program.FirmwareFolderPath, "12.34.hex"), "");
                File.WriteAllText(Path.Combine(Program.FirmwareFolderPath, "AB13.5.hexenc"), "");

                List<DisplayPacketEszkozTipusSzoftverVerzio> versions = null;
                for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(100))
                {
                    versions = (List<DisplayPacketEszkozTipusSzoftverVerzio>)_get(form, "_listEszkozTipusSzoftverVerzio");
                    if (versions.Count == 2)
                        break;
                }
                Assert.Equal(2, versions.Count);
                Assert.Contains(versions, v => v.EszkozTipus == 12 && v.SzoftverVerzio == 34);
                Assert.Contains(versions, v => v.EszkozTipus == 13 && v.SzoftverVerzio == 5);
                SynchronizedQueue<DisplayBasePacketWithData> queue = (SynchronizedQueue<DisplayBasePacketWithData>)_get(form, "_queueCustomData");
                Assert.Equal(54, (int)queue.Dequeue().Command);
            }
            finally
            {
                _call(form, "_disposeFileSystemWatchers");
                Directory.Delete(Program.FirmwareFolderPath, true);
            }
        }

        /// <summary>
        /// A command queued as WindowDeviceCommand queues it (ParancsRepository.InsertParancs) is
        /// picked up by the watcher's command pass (_deviceParancslistaFrissites: the counter moves
        /// past the new row and the device is among those with pending commands), and the device
        /// classes' query (EszkozParancsLekerdezes) gives it with its code and parameters.
        /// </summary>
        [Fact]
        public void QueuedCommandIsPickedUpByTheServer()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                db.DM.DBPort.ExecuteCommand("insert into eszkoz (id, nev, eszkoz_tipus_id) values (8, 'Terminal', 1)");
                ParancsRepository repoServer = new ParancsRepository(new RepositoryInfo(db.Connect()));
                FormSzerver form = _newForm();
                _set(form, "_repoThreadParancs", repoServer);
                uint verzio = (uint)_call(form, "_deviceParancslistaFrissites", 0u);

                DBDevice device = new DBDevice { Id = 8, Nev = "Terminal" };
                new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(device, 68u, "000000000000", 0);

                Assert.True((uint)_call(form, "_deviceParancslistaFrissites", verzio) > verzio);
                Assert.Contains(8u, repoServer.FuggoParancsEszkozIdLekerdezes());
                DBParancs parancs = Assert.Single(repoServer.EszkozParancsLekerdezes(8));
                Assert.Equal(68u, parancs.Kod);
                Assert.Equal("000000000000", parancs.ParameterekString);
            }
        }
        /// <summary>
        /// Load starts the web server from the settings; with its keys empty (as here) nothing is
        /// started, and with a program and site named the process is started.
        /// </summary>
        [Fact]
        public void WebServerStartIsSkippedWhenItsKeysAreEmpty()
        {
            Program.Logger = new NullLogger();
            FormSzerver form = _newForm();
            _call(form, "StartWebServer", ConfigSettings.WebServerPath, ConfigSettings.WebServerPort, ConfigSettings.WebSitePath, ConfigSettings.WebSiteName);
            Assert.Null(_get(form, "_webServerProcess"));

            _call(form, "StartWebServer", "/bin/true", "", "", "Babilon");
            Assert.NotNull(_get(form, "_webServerProcess"));
            ((System.Diagnostics.Process)_get(form, "_webServerProcess")).WaitForExit(10000);
        }

        /// <summary>
        /// The Névjegy menu opens TalsaTix.Config.frmAbout, which reads its two images from its resources.
        /// </summary>
        [Fact]
        public void AboutBoxReadsItsImages()
        {
            using (new TalsaTix.Config.frmAbout())
            {
            }
        }
    }
}
