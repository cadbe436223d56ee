using System;
using System.Collections.Generic;
using System.Reflection;
using Babilon.Szerver;
using Babilon.Szerver.Providers;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.ProcesszFigyelo;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using Adagolo = TalsaTix.Devices.Adagolo;
using Atfolyas = TalsaTix.Devices.AtfolyasMero;
using Bazis = TalsaTix.Devices.TalsaTixWeatherStationBazis;
using BSSD = TalsaTix.Devices.TalsaTixBSSD;
using Common = TalsaTix.Devices.TalsaTixWeatherStationCommon;
using OWS = TalsaTix.Devices.WeatherStation;
using Sentinel = TalsaTix.Devices.RTKSentinelRemoteCan;
using WS = TalsaTix.Devices.TalsaTixWeatherStation;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// The jobs of the weather stations and the other measuring families from the server's channel
    /// start, as DeviceJobTests follows the Patrol: identified from the ID packet, status and log
    /// files stored, PARANCS commands sent, offline when the device goes away.
    /// </summary>
    [Collection("ConfigSettings")]
    public class MeasuringDeviceJobTests
    {
        static DBDevice _register(TestDatabase db, int tipus, uint gyariSzam)
        {
            DBDevice eszkoz = new DBDevice { Nev = "D" + gyariSzam, GyariSzam = gyariSzam, HardverString = "1_0_0" };
            eszkoz.EszkozTipus.Id = tipus;
            EszkozRepository repo = new EszkozRepository(new RepositoryInfo(db.DM));
            // The process watcher and the flow meter have no case in EszkozRegisztracio: they get
            // the common base record.
            EntityDBOperationResponse response = tipus == ProcesszFigyeloDeviceType.ID || tipus == AtfolyasMeroDeviceType.ID
                ? (EntityDBOperationResponse)typeof(EszkozRepository).GetMethod("EszkozRegisztracioBase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(repo, new object[] { eszkoz })
                : repo.EszkozRegisztracio(eszkoz);
            Assert.Equal(0, response.Error);
            return eszkoz;
        }

        /// <summary>
        /// A device answering by command code: the ProjectDevice's plain ID request (22 without the
        /// extended flag 0x45) with idNew (null: no answer), the ping with its byte, a code in
        /// answers with its data, the old ID request (18) otherwise not at all, anything else with
        /// no data.
        /// </summary>
        static Func<byte[], byte[]> _answers(byte[] idNew, Dictionary<byte, byte[]> answers)
        {
            return request =>
            {
                byte[] data;
                if (request[0] == 22 && !(request.Length > 3 && request[3] == 0x45))
                    return idNew;
                if (request[0] == 0xF0)
                    return new byte[] { request[3] };
                if (answers.TryGetValue(request[0], out data))
                    return data;
                return request[0] == 18 ? null : new byte[0];
            };
        }

        /// <summary>A command queued in PARANCS: sent to the device and marked done (2).</summary>
        static void _commandDone(TestDatabase db, DBParancs parancs, SimulatedDevice device)
        {
            Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from parancs where id = " + parancs.Id)) == 2), "parancs");
            lock (device.Commands)
                Assert.Contains((byte)parancs.Kod, device.Commands);
        }

        /// <summary>The state stored for the device (the device's end stores it).</summary>
        static string _allapot(TestDatabase db, DBDevice eszkoz)
        {
            string allapot = null;
            Assert.True(_waitFor(() => !String.IsNullOrEmpty(allapot = new EszkozRepository(new RepositoryInfo(db.DM)).EszkozAllapotLekerdezes(eszkoz.Id))), "allapot");
            return allapot;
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
        /// The channel pass starts an SL2DAXE channel (all these families talk through it), the
        /// devices connect one after another, each shows online, online runs while they are
        /// connected; then they go away, show offline and their connection rows are closed.
        /// </summary>
        static void _job(TestDatabase db, DBDevice[] eszkozok, Func<byte[], byte[]>[] answers, Action<TcpChannel, SimulatedDevice[]> online)
        {
            using (TcpChannel channel = new TcpChannel(db, InterpreterTypes.SL2DAXE))
            {
                channel.Start();
                SimulatedDevice[] devices = new SimulatedDevice[eszkozok.Length];
                try
                {
                    for (int i = 0; i < eszkozok.Length; i++)
                    {
                        devices[i] = new SimulatedDevice(channel.Port, new SL2DAXEPacketInterpreter(), answers[i]);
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
                {
                    Assert.True(_waitFor(() => channel.Form.DictEszkozTelepites[eszkoz.Id].Allapot == EszkozTelepitesAllapot.Offline), "offline " + eszkoz.GyariSzam);
                    Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from csatlakozas where eszkoz_id = " + eszkoz.Id + " and lecsatlakozas_datum_ido is null")) == 0), "lecsatlakozas " + eszkoz.GyariSzam);
                    Assert.True(_waitFor(() => channel.Ended(eszkoz.Id)), "ended " + eszkoz.GyariSzam);
                }
            }
        }

        static DateTime _honap { get { return new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1); } }

        /// <summary>The derived-data hour the tests follow: 03:00 on the month's first day.</summary>
        static DateTime _ora { get { return _honap.AddHours(3); } }

        /// <summary>The last log file's time, more than an hour past the end of _ora.</summary>
        static DateTime _utc { get { return DateTime.SpecifyKind(_ora.AddHours(2.5), DateTimeKind.Utc); } }

        /// <summary>
        /// The job of a device answering the extended ID (22), status (16) and log reads by
        /// answer (the full status part, which the families' packets only read, is zeros): its
        /// status is read and stored as its state; with naplo (its file table, {0} the device id)
        /// the log file it answers to the log read is stored there; with orai (weather stations)
        /// the pending hour _ora of the month's derived data is computed once the log's time is
        /// past it and gets that state (2: from measurements, 3: none in the hour; the month's
        /// slots are made by plain SQL: making them all takes minutes); and a command queued in
        /// PARANCS is sent and marked done. With utolsoFile a log file of _utc is stored already
        /// (number 0): reading goes on after it.
        /// </summary>
        static void _logDevice(int tipus, uint gyariSzam, Func<byte[], byte[]> answer, string naplo, int orai, bool utolsoFile = false)
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                DBDevice eszkoz = _register(db, tipus, gyariSzam);
                DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, 0x42, "");
                if (utolsoFile)
                    new NaploRepository(new RepositoryInfo(db.DM)).NaploFileRegisztracio(new DBNaploFile3((int)eszkoz.Id, 0, 0, 0, 0, 0, 0, 0, _utc, 0, 1, new byte[0]));
                if (orai != 0)
                {
                    _slot(db, "meteorologia_havi", eszkoz.Id, _honap, _honap.AddMonths(1));
                    _slot(db, "meteorologia_orai", eszkoz.Id, _ora, _ora.AddHours(1));
                }

                _job(db, new[] { eszkoz }, new[] { answer }, (channel, devices) =>
                {
                    if (naplo != null)
                        Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from " + String.Format(naplo, eszkoz.Id))) > 0), "naplo file");
                    _commandDone(db, parancs, devices[0]);
                    if (orai != 0)
                        Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from meteorologia_orai where eszkoz_id = " + eszkoz.Id)) == orai), "orai");
                });
                // The stored state is the family's state packet.
                Parser.GetEszkozAllapotPacket(tipus).FromBytes(Packets.GetByteArrayFromHexText(_allapot(db, eszkoz)));
            }
        }

        /// <summary>A log read answer: the response head, then the file with its checksum pair.</summary>
        internal static byte[] _logRead(byte[] response, byte[] head, byte[] records, byte sum = 0xC2, byte xor = 0xB3)
        {
            List<byte> file = new List<byte>(head);
            file.AddRange(records);
            foreach (byte b in file) { sum += b; xor ^= b; }
            file.InsertRange(head.Length, new[] { sum, xor });
            file.InsertRange(0, response);
            return file.ToArray();
        }

        /// <summary>
        /// The TalsaTix weather station's job (see _logDevice): the log file it answers holds a
        /// measurement (130) half an hour into _ora, after the stored file of _utc, so the hour is
        /// computed from it.
        /// </summary>
        [Fact]
        public void TalsaTixWeatherStationStoresStatusLogAndDerivedDataAndRunsItsCommand()
        {
            WS.IDExtendedPacket id = new WS.IDExtendedPacket { MaxNaploIndex = 100 };
            id.IDPacket.EszkozTipus = TalsaTixWeatherStationDeviceType.ID;
            id.IDPacket.GyariSzam = 5401;
            List<byte> status = new List<byte>(new WS.StatusPacket { WriteFileIndex = 2 }.ToBytes());
            status.AddRange(new byte[WS.TalsaTixWeatherStationFullStatusPacket.Size]);
            WS.BaseLogPacket offset = new WS.BaseLogPacket((byte)WS.LogTipusok.SecOffset, _ora, 0);
            ((WS.SecOffsetPacket)offset.ILog).Offset = 1800;
            List<byte> records = new List<byte>(offset.ToBytes());
            records.AddRange(new byte[] { (byte)WS.LogTipusok.WeatherMeasure, 0 });
            records.AddRange(new byte[WS.TalsaTixWeatherStationMeasure130Packet.Size]);
            byte[] log = _logRead(new WS.LogReadResponseWithFileId { WriteIndex = 2 }.ToBytes(), new WS.LogFileHeaderWithFileId { FileIndex = 1, DateTime = new MicroDateTime(DateTime.SpecifyKind(_ora, DateTimeKind.Utc)), LogFileCount = 2, LogFileLength = (ushort)records.Count }.ToBytes(), records.ToArray());
            _logDevice(TalsaTixWeatherStationDeviceType.ID, 5401, _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() }, { 48, log } }), "eszkoz_naplo_file_{0} where sorszam = 1 and serult = 0", 2, true);
        }

        /// <summary>The older weather station's job, as the TalsaTix weather station's on its own classes.</summary>
        [Fact]
        public void WeatherStationStoresStatusLogAndDerivedDataAndRunsItsCommand()
        {
            OWS.IDExtendedPacket id = new OWS.IDExtendedPacket { MaxNaploIndex = 100 };
            id.IDPacket.EszkozTipus = WeatherStationDeviceType.ID;
            id.IDPacket.GyariSzam = 4601;
            List<byte> status = new List<byte>(new OWS.StatusPacket { WriteFileIndex = 2 }.ToBytes());
            status.AddRange(new byte[OWS.WeatherStationFullStatusPacket.Size]);
            OWS.BaseLogPacket offset = new OWS.BaseLogPacket(10, _ora, 0);
            ((OWS.SecOffsetPacket)offset.ILog).Offset = 1800;
            List<byte> records = new List<byte>(offset.ToBytes());
            records.AddRange(new byte[] { 130, 0 });
            records.AddRange(new byte[OWS.WeatherStationMeasure130Packet.Size]);
            byte[] log = _logRead(new OWS.LogReadResponseWithFileId { WriteIndex = 2 }.ToBytes(), new OWS.LogFileHeaderWithFileId { FileIndex = 1, DateTime = new MicroDateTime(DateTime.SpecifyKind(_ora, DateTimeKind.Utc)), LogFileCount = 2, LogFileLength = (ushort)records.Count }.ToBytes(), records.ToArray());
            _logDevice(WeatherStationDeviceType.ID, 4601, _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() }, { 48, log } }), "eszkoz_naplo_file_{0} where sorszam = 1 and serult = 0", 2, true);
        }

        /// <summary>A log file of the bases' and nodes' common layout, after the response head.</summary>
        static byte[] _commonFile(byte[] response, uint index, DateTime utc, params byte[][] records)
        {
            List<byte> data = new List<byte>();
            foreach (byte[] record in records)
                data.AddRange(record);
            return _logRead(response, new Common.LogFileHeaderWithFileId { FileIndex = index, DateTime = new MicroDateTime(utc), LogFileCount = (byte)records.Length, LogFileLength = (ushort)data.Count }.ToBytes(), data.ToArray());
        }

        /// <summary>A record of the common layout: type, seconds from the file's time, length, data.</summary>
        static byte[] _record(byte type, ushort secOffset, byte[] data)
        {
            List<byte> record = new List<byte> { type };
            record.AddRange(BitConverter.GetBytes(secOffset));
            record.AddRange(BitConverter.GetBytes((ushort)data.Length));
            record.AddRange(data);
            return record.ToArray();
        }

        /// <summary>A node's log file in its base's file-in-file record (0xFA).</summary>
        static byte[] _nodeRecord(int projectId, uint factoryId, byte[] file)
        {
            List<byte> data = new List<byte>(BitConverter.GetBytes((ushort)projectId));
            data.AddRange(BitConverter.GetBytes(factoryId));
            data.AddRange(file);
            return _record(LogType.FILEBAN_FILE, 0, data.ToArray());
        }

        /// <summary>
        /// The weather-station bases' job: the small node's file comes inside the base's log file
        /// read from the device, the large node's inside a file of the RTK base stored but not
        /// processed yet; each goes into its node's file table (the node is a base's PC setting
        /// NODE1 and is found in the server's device list), and the RTK base marks its file done.
        /// The small node's first file holds a measurement (131) half an hour into _ora, its second
        /// is of _utc: the node's hour _ora is computed from it. The base computes its own hour
        /// (no measurements) and runs a command queued in PARANCS; the RTK base sends no commands
        /// to its device.
        /// </summary>
        [Fact]
        public void WeatherStationBasesStoreTheirNodesLogFilesAndRunTheirCommands()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                DBDevice bazis = _register(db, TalsaTixWeatherSationBazisDeviceType.ID, 7302);
                DBDevice rtk = _register(db, TalsaTixWeatherStationRTKBazisDeviceType.ID, 7001);
                DBDevice kis = _register(db, TalsaTixWeatherStationKisNodeDeviceType.ID, 7101);
                DBDevice nagy = _register(db, TalsaTixWeatherStationNagyNodeDeviceType.ID, 7201);
                BeallitasokPCRepository pc = new BeallitasokPCRepository(new RepositoryInfo(db.DM));
                pc.BeallitasPCSet(bazis.Id, "NODE1", kis.Id, "");
                pc.BeallitasPCSet(rtk.Id, "NODE1", nagy.Id, "");
                foreach (DBDevice eszkoz in new[] { bazis, rtk, kis, nagy })
                    _slot(db, "meteorologia_havi", eszkoz.Id, _honap, _honap.AddMonths(1));
                _slot(db, "meteorologia_orai", bazis.Id, _ora, _ora.AddHours(1));
                _slot(db, "meteorologia_orai", kis.Id, _ora, _ora.AddHours(1));
                DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(bazis, 0x42, "");
                byte[] rtkFile = _commonFile(new byte[0], 1, _utc, _nodeRecord(TalsaTixWeatherStationNagyNodeDeviceType.ID, 7201, _commonFile(new byte[0], 1, _utc)));
                new NaploRepository(new RepositoryInfo(db.DM)).NaploFileRegisztracio(new DBNaploFile3((int)rtk.Id, 1, 0, 1, rtkFile.Length, 0, 0, 0, _utc, 0, 2, rtkFile));

                Common.IDExtendedPacket id = new Common.IDExtendedPacket { MaxNaploIndex = 100 };
                id.IDPacket.EszkozTipus = TalsaTixWeatherSationBazisDeviceType.ID;
                id.IDPacket.GyariSzam = 7302;
                List<byte> status = new List<byte>(new Common.StatusPacket { WriteFileIndex = 1 }.ToBytes());
                status.AddRange(new byte[Bazis.FullStatusPacket.Size]);
                // Measurement 131: sensor state (soil temperature bit), error word, three soil
                // moistures, leaf wetness, soil temperature in 1/16 degrees.
                List<byte> meres = new List<byte>();
                foreach (short v in new short[] { 0x10, 0, 0, 0, 0, 0, 400 })
                    meres.AddRange(BitConverter.GetBytes(v));
                byte[] kisFile = _commonFile(new byte[0], 1, DateTime.SpecifyKind(_ora, DateTimeKind.Utc), _record(LogType.MeasureCommandTimeout, 1800, meres.ToArray()));
                byte[] kisFile2 = _commonFile(new byte[0], 2, _utc, _record(LogType.MeasureCommandTimeout, 0, meres.ToArray()));
                // The base reads from file 0 on.
                byte[] log = _commonFile(new Common.LogReadResponseWithFileId { WriteIndex = 1 }.ToBytes(), 0, _utc, _nodeRecord(TalsaTixWeatherStationKisNodeDeviceType.ID, 7101, kisFile), _nodeRecord(TalsaTixWeatherStationKisNodeDeviceType.ID, 7101, kisFile2));
                IDPacketNew rtkId = new IDPacketNew { EszkozTipus = TalsaTixWeatherStationRTKBazisDeviceType.ID, GyariSzam = 7001 };

                DBEszkozProvider.Instance.Add(new List<DBDevice> { kis, nagy });
                try
                {
                    _job(db, new[] { bazis, rtk },
                        new[] { _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() }, { 48, log } }), _answers(rtkId.ToBytes(), new Dictionary<byte, byte[]>()) },
                        (channel, devices) =>
                        {
                            Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from eszkoz_naplo_file_" + kis.Id)) == 2), "kis node");
                            Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from eszkoz_naplo_file_" + nagy.Id)) == 1), "nagy node");
                            Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from eszkoz_naplo_file_" + rtk.Id + " where feldolgozva = 1")) == 1), "rtk feldolgozva");
                            _commandDone(db, parancs, devices[0]);
                            Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from meteorologia_orai where eszkoz_id = " + bazis.Id)) == 3), "orai");
                            Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from meteorologia_orai where eszkoz_id = " + kis.Id)) == 2), "kis orai");
                        });
                }
                finally
                {
                    DBEszkozProvider.Instance.ODEntitites.Remove(kis.Id);
                    DBEszkozProvider.Instance.ODEntitites.Remove(nagy.Id);
                }
            }
        }

        /// <summary>
        /// The process watcher, identified by the old ID request only: the status it sends unasked
        /// (0xE2) is stored as its state when it goes away, and a command queued in PARANCS is sent
        /// and marked done.
        /// </summary>
        [Fact]
        public void ProcesszFigyeloStoresTheStatusItSendsAndRunsItsCommand()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                DBDevice eszkoz = _register(db, ProcesszFigyeloDeviceType.ID, 501);
                DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, 0x42, "");
                IDPacket id = new IDPacket { GyariSzam = 501, HardwareVersion = new byte[] { 1, 0, 0 } };
                ProcesszFigyeloStatusBasePacket status = new ProcesszFigyeloStatusBasePacket();
                status.DictProcesszItem.Add(1, new ProcesszItem(1, "babilon", 50, 100));
                List<byte> e2 = new List<byte> { 0xE2, 32, 0 };  // 32: the first address the channel gives out
                e2.AddRange(status.ToBytes());

                _job(db, new[] { eszkoz }, new[] { _answers(null, new Dictionary<byte, byte[]> { { 18, id.ToBytes() } }) }, (channel, devices) =>
                {
                    _commandDone(db, parancs, devices[0]);
                    devices[0].Send(e2.ToArray());
                    Assert.True(_waitFor(() => ((DeviceInformation)channel.Form.DictDeviceInformation[eszkoz.Id].Data).AllapotPacket.StatusBasePacket is ProcesszFigyeloStatusBasePacket p && p.DictProcesszItem.ContainsKey(1)), "status shown");
                });
                ProcesszFigyeloAllapotPacket stored = new ProcesszFigyeloAllapotPacket();
                stored.FromBytes(Packets.GetByteArrayFromHexText(_allapot(db, eszkoz)));
                Assert.Equal("babilon", ((ProcesszFigyeloStatusBasePacket)stored.StatusBasePacket).DictProcesszItem[1].Nev);
            }
        }

        /// <summary>
        /// The CALNETIA weather station: identified from its ID, it shows online and runs a command
        /// queued in PARANCS (sent and marked done) until it goes away.
        /// </summary>
        [Fact]
        public void CALNETIAMeteorologiaIsIdentifiedAndRunsItsCommand()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                DBDevice eszkoz = _register(db, CALNETIAMeteorologiaDeviceType.ID, 9601);
                DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, 0x42, "");
                IDPacketNew id = new IDPacketNew { EszkozTipus = CALNETIAMeteorologiaDeviceType.ID, GyariSzam = 9601 };
                _job(db, new[] { eszkoz }, new[] { _answers(id.ToBytes(), new Dictionary<byte, byte[]>()) },
                    (channel, devices) => _commandDone(db, parancs, devices[0]));
            }
        }

        /// <summary>The RTK Sentinel remote CAN's job (see _logDevice): status, log file (read 0x30), command.</summary>
        [Fact]
        public void RTKSentinelRemoteCanStoresStatusAndLogAndRunsItsCommand()
        {
            Sentinel.IDExtendedPacket id = new Sentinel.IDExtendedPacket { MaxNaploIndex = 100 };
            id.IDPacket.EszkozTipus = RTKSentinelRemoteCanDeviceType.ID;
            id.IDPacket.GyariSzam = 2601;
            List<byte> status = new List<byte>(new Sentinel.StatusPacket { WriteFileIndex = 1 }.ToBytes());
            status.AddRange(new byte[Sentinel.RTKSentinelRemoteCanFullStatusPacket.Size]);
            byte[] log = _logRead(new Sentinel.LogReadResponseWithFileId { WriteIndex = 1 }.ToBytes(), new Sentinel.LogFileHeaderWithFileId { FileIndex = 0, DateTime = new MicroDateTime(_utc) }.ToBytes(), new byte[0]);
            _logDevice(RTKSentinelRemoteCanDeviceType.ID, 2601, _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() }, { 0x30, log } }), "naplo_file_2 where eszkoz_id = {0} and serult = 0", 0);
        }

        /// <summary>The BSSD's job (see _logDevice): status, log file (read 0x30), command.</summary>
        [Fact]
        public void TalsaTixBSSDStoresStatusAndLogAndRunsItsCommand()
        {
            BSSD.IDExtendedPacket id = new BSSD.IDExtendedPacket { MaxNaploIndex = 100 };
            id.IDPacket.EszkozTipus = TalsaTixBSSDDeviceType.ID;
            id.IDPacket.GyariSzam = 15001;
            List<byte> status = new List<byte>(new BSSD.StatusPacket { WriteFileIndex = 1 }.ToBytes());
            status.AddRange(new byte[BSSD.TalsaTixBSSDFullStatusPacket.Size]);
            byte[] log = _logRead(new BSSD.LogReadResponseWithFileId { WriteIndex = 1 }.ToBytes(), new Common.LogFileHeaderWithFileId { FileIndex = 0, DateTime = new MicroDateTime(_utc) }.ToBytes(), new byte[0]);
            _logDevice(TalsaTixBSSDDeviceType.ID, 15001, _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() }, { 0x30, log } }), "eszkoz_naplo_file_{0} where serult = 0", 0);
        }

        /// <summary>The dispenser's job (see _logDevice; it reads no log files): status, command.</summary>
        [Fact]
        public void AdagoloStoresStatusAndRunsItsCommand()
        {
            Adagolo.IDExtendedPacket id = new Adagolo.IDExtendedPacket();
            id.IDPacket.EszkozTipus = AdagoloDeviceType.ID;
            id.IDPacket.GyariSzam = 7701;
            List<byte> status = new List<byte>(new Adagolo.StatusPacket().ToBytes());
            status.AddRange(new byte[Adagolo.AdagoloFullStatusPacket.Size]);
            _logDevice(AdagoloDeviceType.ID, 7701, _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() } }), null, 0);
        }

        /// <summary>
        /// The dispenser with a firmware command (0x0C) for the version it already runs: the
        /// command is marked done and the job goes on, running the next command.
        /// </summary>
        [Fact]
        public void AdagoloMarksAFirmwareCommandForItsOwnVersionDone()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                Adagolo.IDExtendedPacket id = new Adagolo.IDExtendedPacket();
                id.IDPacket.EszkozTipus = AdagoloDeviceType.ID;
                id.IDPacket.GyariSzam = 7702;
                List<byte> status = new List<byte>(new Adagolo.StatusPacket().ToBytes());
                status.AddRange(new byte[Adagolo.AdagoloFullStatusPacket.Size]);
                DBDevice eszkoz = _register(db, AdagoloDeviceType.ID, 7702);
                ParancsRepository repo = new ParancsRepository(new RepositoryInfo(db.DM));
                DBParancs frissites = repo.InsertParancs(eszkoz, 0x0C, id.IDPacket.SzoftverVerzio.ToString("X2"));
                DBParancs parancs = repo.InsertParancs(eszkoz, 0x42, "");
                _job(db, new[] { eszkoz }, new[] { _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, status.ToArray() } }) }, (channel, devices) =>
                {
                    Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select allapot from parancs where id = " + frissites.Id)) == 2), "frissites");
                    _commandDone(db, parancs, devices[0]);
                });
            }
        }

        /// <summary>
        /// The flow meter's job (see _logDevice): status, the log file it answers to its read
        /// (0x32: the file alone, its checksum pair seeded with 0), command.
        /// </summary>
        [Fact]
        public void AtfolyasMeroStoresStatusAndLogAndRunsItsCommand()
        {
            Atfolyas.IDExtendedPacket id = new Atfolyas.IDExtendedPacket { MaxNaploIndex = 100 };
            id.IDPacket.EszkozTipus = AtfolyasMeroDeviceType.ID;
            id.IDPacket.GyariSzam = 1101;
            byte[] log = _logRead(new byte[0], new Atfolyas.LogFileHeaderWithFileId { FileIndex = 2, DateTime = new MicroDateTime(_utc) }.ToBytes(), new byte[0], 0, 0);
            _logDevice(AtfolyasMeroDeviceType.ID, 1101, _answers(id.IDPacket.ToBytes(), new Dictionary<byte, byte[]> { { 22, id.ToBytes() }, { 16, new Atfolyas.StatusPacket { FileIndex = 2 }.ToBytes() }, { 0x32, log } }), "naplo_file where eszkoz_id = {0} and serult = 0", 0);
        }
    }
}
