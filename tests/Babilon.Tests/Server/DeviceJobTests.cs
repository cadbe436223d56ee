using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Babilon.Szerver;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Collections;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.Patrol;
using TalsaTix.Devices.ProcesszFigyelo;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.FormSzerverJobTests;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// A device family's job from the server's channel start: the channel pass starts the TCP
    /// server, a simulated device connects, ProjectDevice identifies it and finds its ESZKOZ row,
    /// the family's Device reads its status, and when the device goes away its state is stored and
    /// it shows offline. The server's database settings are pointed at the test database, so the
    /// class shares a collection with the tests that read them.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DeviceJobTests
    {
        /// <summary>
        /// A device on the far end of a TCP channel. It takes the requests out of the channel's
        /// frames and answers each as answer says: null is no answer, otherwise the reply
        /// (command + 1, same address and packet id) carries the given data.
        /// </summary>
        internal sealed class SimulatedDevice : IDisposable
        {
            readonly TcpClient _client = new TcpClient();
            readonly Interpreter _interpreter;
            readonly Func<byte[], byte[]> _answer;
            readonly Thread _thread;
            public readonly List<byte> Commands = new List<byte>();

            public SimulatedDevice(int port, Interpreter interpreter, Func<byte[], byte[]> answer)
            {
                _interpreter = interpreter;
                _answer = answer;
                _client.Connect(IPAddress.Loopback, port);
                _thread = new Thread(_run) { IsBackground = true };
                _thread.Start();
            }

            void _run()
            {
                RingByteArray buffer = new RingByteArray(4096);
                byte[] frame = null;
                _interpreter.DataInterpretedEvent += (s, p, pwf) => frame = pwf;
                byte[] read = new byte[1024];
                try
                {
                    NetworkStream stream = _client.GetStream();
                    int n;
                    while ((n = stream.Read(read, 0, read.Length)) > 0)
                    {
                        byte[] chunk = new byte[n];
                        Array.Copy(read, chunk, n);
                        buffer.AddRange(chunk);
                        while (buffer.DataLength > 0)
                        {
                            bool deleteable;
                            byte[] request = _interpreter.Decode(buffer, out deleteable);
                            if (request == null)
                            {
                                if (!deleteable)
                                    break;
                                buffer.IncReadIndex(1);
                                continue;
                            }
                            buffer.IncReadIndex(frame.Length);
                            lock (Commands) Commands.Add(request[0]);
                            byte[] data = _answer(request);
                            if (data == null)
                                continue;
                            byte[] reply = new byte[3 + data.Length];
                            reply[0] = (byte)(request[0] + 1);
                            reply[1] = request[1];
                            reply[2] = request[2];
                            data.CopyTo(reply, 3);
                            byte[] encoded = _interpreter.Encode(reply);
                            stream.Write(encoded, 0, encoded.Length);
                        }
                    }
                }
                catch (Exception) { }
            }

            /// <summary>Sends a packet (command, address, packet id, data) unasked.</summary>
            public void Send(byte[] packet)
            {
                byte[] encoded = _interpreter.Encode(packet);
                _client.GetStream().Write(encoded, 0, encoded.Length);
            }

            public void Dispose()
            {
                _client.Close();
                _thread.Join(5000);
            }
        }

        internal static bool _waitFor(Func<bool> condition)
        {
            for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(100))
                if (condition())
                    return true;
            return condition();
        }

        /// <summary>One value read beside the program's own code.</summary>
        internal static object _scalar(TestDatabase db, string sql)
        {
            using (FbConnection conn = new FbConnection(db.ConnectionString()))
            using (FbCommand cmd = new FbCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        internal static string _setConfig(string name, string value)
        {
            PropertyInfo property = typeof(ConfigSettings).GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            string old = (string)property.GetValue(null);
            property.SetValue(null, value);
            return old;
        }

        /// <summary>
        /// The server's side of a device job on a test database: a FormSzerver (made as
        /// FormSzerverJobTests makes it) whose channel pass starts a TCP channel on a free port of
        /// 127.0.0.1, with the server's database settings pointed at the test database until
        /// disposed (the tests after it read the set-up database).
        /// </summary>
        internal sealed class TcpChannel : IDisposable
        {
            public readonly FormSzerver Form;
            public readonly int Port;
            public readonly DBCsatorna Csatorna;
            readonly Dictionary<int, ILowLevelServer> _servers;
            readonly string _datasource, _database, _dbPort;

            /// <param name="sorosPortNev">a serial port: the channel is a serial one on it instead</param>
            public TcpChannel(TestDatabase db, InterpreterTypes interpreter, string sorosPortNev = null)
            {
                Program.LogFolderPath = _tempFolder("babilon-device-test");
                Form = _newForm();
                Form.MultiFileLoggerThread = new MultiFileLoggerThread(System.IO.Path.Combine(Program.LogFolderPath, "LogDevice.txt"), 1024 * 1024, 2);
                Form.MultiFileLoggerThread.LevelHighLimit = ConfigSettings.ServerLogLevel;
                _set(Form, "_repoThreadCsatorna", new CsatornaRepository(new RepositoryInfo(db.Connect())));
                _servers = (Dictionary<int, ILowLevelServer>)_get(Form, "_dictServer");

                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Csatorna = sorosPortNev == null
                    ? new DBCsatorna { Tipus = CsatornaTipus.TCP_IP, IPCim = "127.0.0.1", IPPort = Port, SorosPortNev = "", ErtelmezoTipus = interpreter }
                    : new DBCsatorna { Tipus = CsatornaTipus.SorosPort, IPCim = "", SorosPortNev = sorosPortNev, SorosPortSebesseg = 9600, ErtelmezoTipus = interpreter };
                Assert.Equal(0, new CsatornaRepository(new RepositoryInfo(db.DM)).CsatornaRegisztracio(Csatorna).Error);
                _datasource = _setConfig("DBDatasource", TestDatabase.DataSource);
                _database = _setConfig("DBDatabase", db.Path);
                _dbPort = _setConfig("DBPort", TestDatabase.Port);
            }

            /// <summary>The database watcher's channel pass, which starts the channel's server.</summary>
            public void Start() { _call(Form, "_csatornaFrissites", 0u); }

            public bool IsOnline(uint eszkozId)
            {
                return Form.DictDeviceInformation.ContainsKey(eszkozId) && Form.DictEszkozTelepites.ContainsKey(eszkozId)
                    && Form.DictEszkozTelepites[eszkozId].Allapot == EszkozTelepitesAllapot.Online;
            }

            /// <summary>
            /// The device has left its connection: no ProjectDevice of the channel holds it, so its
            /// end (which stores its state after its connection row is closed) has run.
            /// </summary>
            public bool Ended(uint eszkozId)
            {
                try
                {
                    return _servers.Values.SelectMany(server => server.DeviceCollection.ToList()).OfType<ProjectDevice>()
                        .All(pd => pd.DictEszkozok == null || !pd.DictEszkozok.ContainsKey(eszkozId));
                }
                catch (Exception)
                {
                    return false;  // read while the connection's thread changed it: asked again
                }
            }

            public void Dispose()
            {
                foreach (ILowLevelServer server in new List<ILowLevelServer>(_servers.Values))
                {
                    server.Stop();
                    server.Thread.Join(10000);
                }
                Form.MultiFileLoggerThread.Stop();
                _setConfig("DBDatasource", _datasource);
                _setConfig("DBDatabase", _database);
                _setConfig("DBPort", _dbPort);
            }
        }

        [Fact]
        public void PatrolOnTcpChannelIsIdentifiedReadAndGoesOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                DBDevice eszkoz = new DBDevice { Nev = "Jaror", GyariSzam = 4242, HardverString = "1_0_0" };
                eszkoz.EszkozTipus.Id = PatrolDeviceType.ID;
                Assert.Equal(0, new EszkozRepository(new RepositoryInfo(db.DM)).EszkozRegisztracio(eszkoz).Error);

                DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, (uint)CommandCodes.DATE_TIME_WRITE, "", 0);

                // The Patrol answers the new ID request (22) and, with the extended flag 0x45, the
                // extended ID (22) and status (16) reads, echoes the ping (0xF0) and ignores the old ID
                // request (18). Its status shows one log file (1) not yet read, which it gives with one
                // status record.
                IDExtendedPacket id = new IDExtendedPacket();
                id.IDPacket.EszkozTipus = PatrolDeviceType.ID;
                id.IDPacket.GyariSzam = 4242;
                StatusExtendedPacket status = new StatusExtendedPacket();
                status.PatrolFullStatusPacket.GPSMuholdakSzama = 7;
                status.StatusPacket.WriteFileIndex = 2;
                LogFileWithFileId logFile = new LogFileWithFileId();
                logFile.LogFileHeader.FileIndex = 1;
                logFile.LogFileHeader.DateTime = new MicroDateTime(2024, 5, 6, 7, 8, 9);
                BaseLogPacket record = new BaseLogPacket(20, DateTime.MinValue, 0);
                ((PatrolFullStatusPacket)record.ILog).GPSMuholdakSzama = 9;
                logFile.BaseLogArray = new[] { record };
                byte[] recordBytes = record.ToBytes();
                logFile.LogFileHeader.LogFileCount = 1;
                logFile.LogFileHeader.LogFileLength = (ushort)recordBytes.Length;
                logFile.CRC = new byte[] { 0xc2, 0xb3 };
                foreach (byte b in logFile.LogFileHeader.ToBytes().Concat(recordBytes)) { logFile.CRC[0] += b; logFile.CRC[1] ^= b; }
                LogReadResponseWithFileId logRead = new LogReadResponseWithFileId { WriteIndex = 2 };
                Func<byte[], byte[]> patrol = request =>
                {
                    bool extended = request.Length > 3 && request[3] == 0x45;
                    if (request[0] == 18)
                        return null;
                    if (request[0] == (byte)CommandCodes.ID_READ)
                        return extended ? id.ToBytes() : id.IDPacket.ToBytes();
                    if (request[0] == (byte)CommandCodes.STATUS_READ && extended)
                        return status.ToBytes();
                    if (request[0] == (byte)CommandCodes.PING)
                        return new byte[] { request[3] };
                    if (request[0] == (byte)CommandCodes.LOG_READ)
                        return logRead.ToBytes().Concat(logFile.ToBytes()).ToArray();
                    return new byte[0];
                };

                using (TcpChannel channel = new TcpChannel(db, InterpreterTypes.SL2DAXE))
                {
                    channel.Start();
                    using (SimulatedDevice device = new SimulatedDevice(channel.Port, new SL2DAXEPacketInterpreter(), patrol))
                    {
                        Assert.True(_waitFor(() => channel.IsOnline(eszkoz.Id)), "online");
                        // The queued command is sent and marked done; the log file and its record are stored.
                        Assert.True(_waitFor(() => new ParancsRepository(new RepositoryInfo(db.DM)).ParancsLekerdezes(parancs.Id).Allapot == 2), "parancs");
                        Assert.True(_waitFor(() => new NaploRepository(new RepositoryInfo(db.DM)).EszkozSegedLekerdezes(eszkoz.Id).FileSorszam == 1), "naplo file");
                        Assert.Equal(9, Convert.ToInt32(_scalar(db, "select gps_muholdak_szama from eszkoz_naplo_" + eszkoz.Id)));
                        lock (device.Commands)
                            Assert.Contains((byte)CommandCodes.DATE_TIME_WRITE, device.Commands);
                    }

                    // The device went away: the channel ends its Patrol, which stores the read
                    // status and closes its CSATLAKOZAS row.
                    Assert.True(_waitFor(() => channel.Form.DictEszkozTelepites[eszkoz.Id].Allapot == EszkozTelepitesAllapot.Offline), "offline");
                    using (FbConnection conn = new FbConnection(db.ConnectionString()))
                    {
                        conn.Open();
                        using (FbCommand cmd = new FbCommand("select count(*) from csatlakozas where eszkoz_id = " + eszkoz.Id + " and lecsatlakozas_datum_ido is not null", conn))
                            Assert.True(_waitFor(() => Convert.ToInt32(cmd.ExecuteScalar()) == 1), "lecsatlakozas");
                    }
                    Assert.True(_waitFor(() => channel.Ended(eszkoz.Id)), "ended");
                    string allapot = null;
                    Assert.True(_waitFor(() => !String.IsNullOrEmpty(allapot = new EszkozRepository(new RepositoryInfo(db.DM)).EszkozAllapotLekerdezes(eszkoz.Id))), "allapot");
                    PatrolAllapotPacket stored = new PatrolAllapotPacket();
                    stored.FromBytes(Packets.GetByteArrayFromHexText(allapot));
                    Assert.Equal(7, ((PatrolDisplayStatusBasePacket)stored.StatusBasePacket).GPSMuholdakSzama);
                }
            }
        }

        /// <summary>
        /// A firmware upgrade whose settings name no file looks for the latest .hex firmware of the
        /// device's hardware in the firmware folder (6 of 4 and 6), and writes nothing to a device
        /// that already runs it.
        /// </summary>
        [Fact]
        public void FirmwareUpgradeWithoutFileFindsTheLatestOfTheHardware()
        {
            string folder = _tempFolder("babilon-firmware-test");
            File.WriteAllText(Path.Combine(folder, "1_0_0.4.hex"), "");
            File.WriteAllText(Path.Combine(folder, "1_0_0.6.hex"), "");
            Device device = new ProcesszFigyeloDevice(new DBDevice());
            typeof(Device).GetField("DeviceLogger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, new NullLogger());
            object[] args = { new FirmwareSettings { FirmwareFolderPath = folder }, new IDPacketHybrid { HardwareString = "1_0_0", SoftwareVersion = 6 }, null };
            Assert.False((bool)typeof(Device).GetMethod("_bootLoader", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(device, args));
            Assert.Equal("Az eszközön levő szoftver verzió és a file-ban található verzió megegyezik!", args[2]);
        }
    }
}
