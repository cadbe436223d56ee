using System;
using System.Collections.Generic;
using Babilon.Szerver;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using WS = TalsaTix.Devices.TalsaTixWeatherStation;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// The jobs of the weather stations and the other measuring families from the server's channel
    /// start, as DeviceJobTests follows the Patrol: identified from the ID packet, status and log
    /// files stored, PARANCS commands sent, offline when the device goes away.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DeviceJobs3Tests
    {
        static DBDevice _register(TestDatabase db, int tipus, uint gyariSzam)
        {
            DBDevice eszkoz = new DBDevice { Nev = "D" + gyariSzam, GyariSzam = gyariSzam, HardverString = "1_0_0" };
            eszkoz.EszkozTipus.Id = tipus;
            Assert.Equal(0, new EszkozRepository(new RepositoryInfo(db.DM)).EszkozRegisztracio(eszkoz).Error);
            return eszkoz;
        }

        /// <summary>
        /// A device answering by command code: the ProjectDevice's plain ID request (22 without the
        /// extended flag 0x45) with idNew, the old ID request (18) not at all, the ping with its
        /// byte, a code in answers with its data, anything else with no data.
        /// </summary>
        static Func<byte[], byte[]> _answers(byte[] idNew, Dictionary<byte, byte[]> answers)
        {
            return request =>
            {
                byte[] data;
                if (request[0] == 18)
                    return null;
                if (request[0] == 22 && !(request.Length > 3 && request[3] == 0x45))
                    return idNew;
                if (request[0] == 0xF0)
                    return new byte[] { request[3] };
                return answers.TryGetValue(request[0], out data) ? data : new byte[0];
            };
        }

        static object _scalar(TestDatabase db, string sql)
        {
            using (FbConnection conn = new FbConnection(db.ConnectionString()))
            {
                conn.Open();
                using (FbCommand cmd = new FbCommand(sql, conn))
                    return cmd.ExecuteScalar();
            }
        }

        static void _slot(TestDatabase db, string table, uint eszkozId, DateTime kezdo, DateTime veg)
        {
            using (FbConnection conn = new FbConnection(db.ConnectionString()))
            {
                conn.Open();
                using (FbCommand cmd = new FbCommand("insert into " + table + " (eszkoz_id, kezdo_datum_ido, veg_datum_ido, allapot, allapot_datum_ido, verzio, datum_ido) values (@e, @k, @v, 0, @k, 0, @k)", conn))
                {
                    cmd.Parameters.AddWithValue("@e", eszkozId);
                    cmd.Parameters.AddWithValue("@k", kezdo);
                    cmd.Parameters.AddWithValue("@v", veg);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The channel pass starts the channel, the devices connect one after another, each shows
        /// online, online runs while they are connected; then they go away and show offline.
        /// </summary>
        static void _job(TestDatabase db, InterpreterTypes interpreter, Interpreter[] interpreters, DBDevice[] eszkozok, Func<byte[], byte[]>[] answers, Action<TcpChannel, SimulatedDevice[]> online)
        {
            TestDatabase.RunSetup(db.Path);
            using (TcpChannel channel = new TcpChannel(db, interpreter))
            {
                channel.Start();
                SimulatedDevice[] devices = new SimulatedDevice[eszkozok.Length];
                try
                {
                    for (int i = 0; i < eszkozok.Length; i++)
                    {
                        devices[i] = new SimulatedDevice(channel.Port, interpreters[i], answers[i]);
                        int n = i;
                        Assert.True(_waitFor(() => channel.IsOnline(eszkozok[n].Id)), "online " + eszkozok[n].GyariSzam);
                    }
                    online(channel, devices);
                }
                finally
                {
                    foreach (SimulatedDevice device in devices)
                        if (device != null)
                            device.Dispose();
                }
                foreach (DBDevice eszkoz in eszkozok)
                    Assert.True(_waitFor(() => channel.Form.DictEszkozTelepites[eszkoz.Id].Allapot == EszkozTelepitesAllapot.Offline), "offline " + eszkoz.GyariSzam);
            }
        }

        /// <summary>
        /// The TalsaTix weather station: its status is read and stored, its log file is read into
        /// its file and log tables, the month's derived-data slots are made and the first hour is
        /// computed, and a command queued in PARANCS is sent and marked done.
        /// </summary>
        [Fact]
        public void TalsaTixWeatherStationStoresStatusLogAndDerivedDataAndRunsItsCommand()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                DBDevice eszkoz = _register(db, TalsaTixWeatherStationDeviceType.ID, 5401);
                DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, 0x42, "");
                // The month's derived-data slots are there already (making them all takes minutes):
                // its monthly row and the pending first hour.
                DateTime honap = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                _slot(db, "meteorologia_havi", eszkoz.Id, honap, honap.AddMonths(1));
                _slot(db, "meteorologia_orai", eszkoz.Id, honap, honap.AddHours(1));

                WS.IDExtendedPacket id = new WS.IDExtendedPacket { MaxNaploIndex = 100 };
                id.IDPacket.EszkozTipus = TalsaTixWeatherStationDeviceType.ID;
                id.IDPacket.GyariSzam = 5401;
                // The full status part is what the station only sends (its packet cannot write
                // itself): zeros.
                List<byte> status = new List<byte>(new WS.StatusPacket { WriteFileIndex = 2 }.ToBytes());
                status.AddRange(new byte[WS.TalsaTixWeatherStationFullStatusPacket.Size]);
                byte[] records;
                byte[] file = Babilon.Tests.Devices.TalsaTixWeatherStation.LogFileTests.BuildFile(DateTime.SpecifyKind(honap.AddHours(3), DateTimeKind.Utc), out records);
                List<byte> log = new List<byte>(new WS.LogReadResponseWithFileId { WriteIndex = 2 }.ToBytes());
                log.AddRange(file);
                Dictionary<byte, byte[]> answers = new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() }, { 48, log.ToArray() } };

                _job(db, InterpreterTypes.SL2DAXE, new Interpreter[] { new SL2DAXEPacketInterpreter() }, new[] { eszkoz }, new[] { _answers(id.IDPacket.ToBytes(), answers) }, (channel, devices) =>
                {
                    Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from eszkoz_naplo_file_" + eszkoz.Id)) == 1), "naplo file");
                    Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from parancs where id = " + parancs.Id)) == 2), "parancs");
                    lock (devices[0].Commands)
                        Assert.Contains((byte)0x42, devices[0].Commands);
                    // The log file's time is past the first hour: it is computed (3: no measurements).
                    Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from meteorologia_orai where eszkoz_id = " + eszkoz.Id)) == 3), "orai");
                });
                Assert.False(String.IsNullOrEmpty(new EszkozRepository(new RepositoryInfo(db.DM)).EszkozAllapotLekerdezes(eszkoz.Id)));
            }
        }
    }
}
