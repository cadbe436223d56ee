using System;
using System.Collections.Generic;
using System.Reflection;
using Babilon.Szerver;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;
using Xunit;
using IP = TalsaTix.Devices.Infopult;
using MR = TalsaTix.Devices.MultiRFIDReader;
using MT = TalsaTix.Devices.MunkaidoTerminal;
using ZV = TalsaTix.Devices.ZonaVezerlo;
using PF = TalsaTix.Devices.ParkolohelyFigyelo;
using R4 = TalsaTix.Devices.RFIDReader4;
using R4P = TalsaTix.Devices.RFIDReader4Pin;
using RR = TalsaTix.Devices.RFIDReader;
using RT = TalsaTix.Devices.RFIDTerminal;
using static Babilon.Tests.Server.DeviceJobTests;
using static Babilon.Tests.Server.FormSzerverJobTests;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// The jobs of the RFID reader, terminal, info panel, parking and zone controller families
    /// from the server's channel start, as DeviceJobTests follows the Patrol's.
    /// </summary>
    [Collection("ConfigSettings")]
    public class ReaderTerminalAndZoneControllerJobTests
    {
        /// <summary>
        /// Registers a device of each type (serial 4000 + type; as the display's reader window
        /// does, or by register) with a command kod queued in PARANCS, starts a TCP channel,
        /// connects a simulated device per type answering as answer(type, serial) says, and checks
        /// that each is online, gets its command (state 2), stores its log files up to number
        /// utolsoFile (ESZKOZ_SEGED.FILE_SORSZAM, -1 before the first) and gets the command kod + 1
        /// queued while it is online; once gone, that it shows offline with its CSATLAKOZAS row
        /// closed and, where allapotPacket(type) gives the family's state packet, its status stored
        /// with the write index 2 its status reported. rows makes further rows after the
        /// registration; online checks the server (and the database by the SQL given) while the
        /// devices are online.
        /// </summary>
        static void _job(int[] tipusok, uint kod, int utolsoFile, Func<int, uint, Func<byte[], byte[]>> answer, Func<int, IPacket> allapotPacket,
            Func<EszkozRepository, DBDevice, EntityDBOperationResponse> register = null, Action<DM, List<DBDevice>> rows = null, Action<FormSzerver, Func<string, int>> online = null)
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                List<DBDevice> eszkozok = new List<DBDevice>();
                foreach (int tipus in tipusok)
                {
                    DBDevice eszkoz = new DBDevice { Nev = "E" + tipus, GyariSzam = (uint)(4000 + tipus), HardverString = "1_0_0" };
                    eszkoz.EszkozTipus.Id = tipus;
                    Assert.Equal(0, (register ?? ((r, e) => r.EszkozBeleptetoRegisztracio(e, new List<AParameter>())))(new EszkozRepository(new RepositoryInfo(db.DM)), eszkoz).Error);
                    new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, kod, "");
                    eszkozok.Add(eszkoz);
                }
                rows?.Invoke(db.DM, eszkozok);

                using (TcpChannel channel = new TcpChannel(db, InterpreterTypes.SL2DAXE))
                using (FbConnection conn = new FbConnection(db.ConnectionString()))
                {
                    conn.Open();
                    Func<string, int> scalar = sql =>
                    {
                        using (FbCommand cmd = new FbCommand(sql, conn))
                            return Convert.ToInt32(cmd.ExecuteScalar() ?? -1);
                    };
                    // The server's start gives every device its entries before the channel
                    // threads update them (the device pass adds the offline installation).
                    _set(channel.Form, "_dm", db.DM);
                    _call(channel.Form, "_initDeviceInformation");
                    foreach (DBDevice eszkoz in eszkozok)
                        channel.Form.DictEszkozTelepites.Add(eszkoz.Id, new EszkozTelepites(eszkoz) { Allapot = EszkozTelepitesAllapot.Offline });
                    channel.Start();
                    List<SimulatedDevice> devices = new List<SimulatedDevice>();
                    try
                    {
                        foreach (DBDevice eszkoz in eszkozok)
                            devices.Add(new SimulatedDevice(channel.Port, new SL2DAXEPacketInterpreter(), answer(eszkoz.EszkozTipus.Id, eszkoz.GyariSzam)));
                        for (int i = 0; i < eszkozok.Count; i++)
                        {
                            uint id = eszkozok[i].Id;
                            Assert.True(_waitFor(() => channel.IsOnline(id)), "online " + tipusok[i]);
                            Assert.True(_waitFor(() => scalar("select allapot from parancs where kod = " + kod + " and eszkoz_id = " + id) == 2), "parancs " + tipusok[i]);
                            lock (devices[i].Commands)
                                Assert.Contains((byte)kod, devices[i].Commands);
                            Assert.True(_waitFor(() => scalar("select file_sorszam from eszkoz_seged where eszkoz_id = " + id) == utolsoFile), "napló " + tipusok[i]);
                        }
                        // A command queued while they are online: the watcher's command pass
                        // tells the channel's devices.
                        foreach (DBDevice eszkoz in eszkozok)
                            new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, kod + 1, "");
                        _set(channel.Form, "_repoThreadParancs", new ParancsRepository(new RepositoryInfo(db.Connect())));
                        _call(channel.Form, "_deviceParancslistaFrissites", 0u);
                        for (int i = 0; i < eszkozok.Count; i++)
                        {
                            uint id = eszkozok[i].Id;
                            Assert.True(_waitFor(() => scalar("select allapot from parancs where kod = " + (kod + 1) + " and eszkoz_id = " + id) == 2), "új parancs " + tipusok[i]);
                            lock (devices[i].Commands)
                                Assert.Contains((byte)(kod + 1), devices[i].Commands);
                        }
                        online?.Invoke(channel.Form, scalar);
                    }
                    finally
                    {
                        foreach (SimulatedDevice device in devices)
                            device.Dispose();
                    }
                    for (int i = 0; i < eszkozok.Count; i++)
                    {
                        uint id = eszkozok[i].Id;
                        Assert.True(_waitFor(() => channel.Form.DictEszkozTelepites[id].Allapot == EszkozTelepitesAllapot.Offline), "offline " + tipusok[i]);
                        Assert.True(_waitFor(() => scalar("select count(*) from csatlakozas where lecsatlakozas_datum_ido is not null and eszkoz_id = " + id) == 1), "lecsatlakozas " + tipusok[i]);
                        Assert.True(_waitFor(() => channel.Ended(id)), "ended " + tipusok[i]);
                        IPacket stored = allapotPacket(tipusok[i]);
                        string allapot = null;
                        if (stored != null)
                        {
                            Assert.True(_waitFor(() => !String.IsNullOrEmpty(allapot = new EszkozRepository(new RepositoryInfo(db.DM)).EszkozAllapotLekerdezes(id))), "allapot " + tipusok[i]);
                            stored.FromBytes(Packets.GetByteArrayFromHexText(allapot));
                            Assert.Equal(2L, Convert.ToInt64(stored.GetType().GetProperty("WriteIndex").GetValue(stored)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The readers and terminals of the new protocol (RFIDReader4, RFIDReader4Pin,
        /// MunkaidoTerminal, RFIDTerminal), each on its own Device: identified by the new ID, each
        /// reads its extended ID and status, runs the queued command, reads and stores log files 0
        /// and 1, the two its status reports, registers the entry of the guest's card each holds,
        /// and stores the status it read when it goes away.
        /// </summary>
        [Fact]
        public void NewProtocolReadersAndTerminalsAreIdentifiedReadCommandedAndGoOffline()
        {
            MicroDateTime now = new MicroDateTime(DateTime.UtcNow);
            _job(new[] { RFIDReader4DeviceType.ID, RFIDReader4PinDeviceType.ID_4PIN_GSB, MunkaidoTerminalDeviceType.ID, RFIDTerminalDeviceType.ID }, 80, 1, (tipus, gyariSzam) =>
            {
                // Each log file holds an allowed entry (110) of the card 12345.
                if (tipus == RFIDReader4DeviceType.ID)
                {
                    R4.StatusExtendedPacket status = new R4.StatusExtendedPacket();
                    status.StatusPacket.WriteFileIndex = 2;
                    byte[] belepes = new R4.BaseLogPacket(110, DateTime.UtcNow, 0) { ILog = _kartya(new R4.PacketKartyaSzam()) }.ToBytes();
                    return _newProtocol(tipus, gyariSzam, new R4.IDExtendedPacket { MaxNaploIndex = 100 }, e => e.IDPacket, status.ToBytes(), new R4.LogFileHeaderWithFileId { FileIndex = 1, DateTime = now, LogFileCount = 1, LogFileLength = (ushort)belepes.Length }.ToBytes(), belepes);
                }
                if (tipus == RFIDReader4PinDeviceType.ID_4PIN_GSB)
                {
                    R4P.StatusExtendedPacket status = new R4P.StatusExtendedPacket();
                    status.StatusPacket.WriteFileIndex = 2;
                    byte[] belepes = new R4P.BaseLogPacket(110, DateTime.UtcNow, 0) { ILog = _kartya(new R4P.PacketKartyaSzam()) }.ToBytes();
                    return _newProtocol(tipus, gyariSzam, new R4P.IDExtendedPacket { MaxNaploIndex = 100 }, e => e.IDPacket, status.ToBytes(), new R4P.LogFileHeaderWithFileId { FileIndex = 1, DateTime = now, LogFileCount = 1, LogFileLength = (ushort)belepes.Length }.ToBytes(), belepes);
                }
                if (tipus == MunkaidoTerminalDeviceType.ID)
                {
                    MT.StatusExtendedPacket status = new MT.StatusExtendedPacket();
                    status.StatusPacket.WriteFileIndex = 2;
                    byte[] belepes = new MT.BaseLogPacket(110, DateTime.UtcNow, 0) { ILog = _kartya(new MT.PacketKartyaSzam()) }.ToBytes();
                    return _newProtocol(tipus, gyariSzam, new MT.IDExtendedPacket { MaxNaploIndex = 100 }, e => e.IDPacket, status.ToBytes(), new MT.LogFileHeaderWithFileId { FileIndex = 1, DateTime = now, LogFileCount = 1, LogFileLength = (ushort)belepes.Length }.ToBytes(), belepes);
                }
                // The terminal's full status has no ToBytes: its five bytes follow the status.
                RT.StatusPacket terminalStatus = new RT.StatusPacket { WriteFileIndex = 2 };
                List<byte> terminalStatusBytes = new List<byte>(terminalStatus.ToBytes()) { 0, 0, 0x10, 0, 0 };
                byte[] terminalBelepes = new RT.BaseLogPacket(110, DateTime.UtcNow, 0) { ILog = _kartya(new RT.PacketKartyaSzam()) }.ToBytes();
                return _newProtocol(tipus, gyariSzam, new RT.IDExtendedPacket { MaxNaploIndex = 100 }, e => e.IDPacket, terminalStatusBytes.ToArray(), new RT.LogFileHeaderWithFileId { FileIndex = 1, DateTime = now, LogFileCount = 1, LogFileLength = (ushort)terminalBelepes.Length }.ToBytes(), terminalBelepes);
            }, tipus => tipus == RFIDReader4DeviceType.ID ? new R4.RFIDReader4AllapotPacket() : tipus == RFIDReader4PinDeviceType.ID_4PIN_GSB ? new R4P.RFIDReader4PinAllapotPacket()
                : tipus == MunkaidoTerminalDeviceType.ID ? (IPacket)new MT.MunkaidoTerminalAllapotPacket() : new RT.RFIDTerminalAllapotPacket(), null, (dm, eszkozok) => _kartyaSor(dm),
            (form, scalar) => Assert.True(_waitFor(() => scalar("select count(distinct eszkoz_id) from tranzakcio_esemeny where tipus = 1") == 4), "belépések"));
        }

        /// <summary>Registers the card 12345 (125 kHz) and a table of 10 places inside for its
        /// entry; gives the card's id.</summary>
        static long _kartyaSor(DM dm)
        {
            EntityDBOperationResponse kartya = new KartyaRepository(new RepositoryInfo(dm)).KartyaRegisztracio(new DBKartya { Szam = 12345, Szabvany = 1 });
            Assert.Equal(0, kartya.Error);
            new BentlevoRepository(new RepositoryInfo(dm)).BentlevoTablaEpites(10);
            return kartya.Id;
        }

        /// <summary>A family's card packet read from the card 12345 of standard 1 (125 kHz).</summary>
        static T _kartya<T>(T kartya) where T : IPacket
        {
            byte[] data = new byte[kartya.GetSize()];
            BitConverter.GetBytes(0x0100000000003039UL).CopyTo(data, 0);
            kartya.FromBytes(data);
            return kartya;
        }

        /// <summary>
        /// Infopult: the same job on its own Device, registered as the display registers it, with
        /// the status body of its older software.
        /// </summary>
        [Fact]
        public void InfopultIsIdentifiedReadCommandedAndGoesOffline()
        {
            _job(new[] { InfopultDeviceType.ID }, 80, 1, (tipus, gyariSzam) =>
            {
                // Its full status has no ToBytes: its twelve bytes follow the status.
                List<byte> status = new List<byte>(new IP.StatusPacket { WriteFileIndex = 2 }.ToBytes());
                status.AddRange(new byte[12]);
                return _newProtocol(tipus, gyariSzam, new IP.IDExtendedPacket { MaxNaploIndex = 100 }, e => e.IDPacket, status.ToArray(), new IP.LogFileHeaderWithFileId { FileIndex = 1, DateTime = new MicroDateTime(DateTime.UtcNow) }.ToBytes());
            }, tipus => new IP.InfopultAllapotPacket(), (r, e) => r.EszkozRegisztracio(e));
        }

        /// <summary>
        /// The readers of the old protocol (RFIDReader, MultiRFIDReader), each on its own Device:
        /// identified by the old ID, each reads its extended ID and status, runs the queued
        /// command, reads and stores the log file at read index 1 (write index 2) of its ring,
        /// registers the entry of the card it holds, and (the MultiRFIDReader; the RFIDReader keeps
        /// none) stores the status it read when it goes away.
        /// </summary>
        [Fact]
        public void OldProtocolReadersAreIdentifiedReadCommandedAndGoOffline()
        {
            MicroDateTime now = new MicroDateTime(DateTime.UtcNow);
            long kartyaId = 0;
            _job(new[] { RFIDReaderDeviceType.ID, MultiRFIDReaderDeviceType.ID }, 80, 0, (tipus, gyariSzam) =>
            {
                // The log file holds an entry (110) of the card by its id, as these readers hold
                // their card table.
                Dictionary<byte, Func<byte[], byte[]>> log = new Dictionary<byte, Func<byte[], byte[]>>();
                if (tipus == RFIDReaderDeviceType.ID)
                {
                    RR.RFIDReaderStatusPacket status = new RR.RFIDReaderStatusPacket { ReadIndex = 1, WriteIndex = 2 };
                    byte[] belepes = new RR.BaseLogPacket(110, DateTime.UtcNow) { ILog = new RR.RFIDReaderStatusBasePacket { KartyaId = (ushort)kartyaId } }.ToBytes();
                    log[48] = r => _logFile(new byte[] { 2, 0 }, new RR.LogFileHeader { WriteIndex = 1, ReadIndex = 1, DateTime = now, LogFileCount = 1, LogFileLength = (ushort)belepes.Length }.ToBytes(), 0, 0, belepes);
                    RR.IDExtendedPacket id = new RR.IDExtendedPacket { MaxNaploIndex = 100 };
                    return _answer(null, _idOld(id.IDPacket, gyariSzam), id.ToBytes(), status.ToBytes(), null, log);
                }
                MR.StatusPacket multiStatus = new MR.StatusPacket { ReadIndex = 1, WriteIndex = 2 };
                byte[] multiBelepes = new MR.BaseLogPacket(110, DateTime.UtcNow, 0) { ILog = new MR.MultiRFIDReaderStatusBasePacket { KartyaId = (ushort)kartyaId } }.ToBytes();
                log[48] = r => _logFile(new byte[] { 2, 0 }, new MR.LogFileHeaderWithFileId { WriteIndex = 1, ReadIndex = 1, DateTime = now, LogFileCount = 1, LogFileLength = (ushort)multiBelepes.Length }.ToBytes(), 0, 0, multiBelepes);
                MR.IDExtendedPacket multiId = new MR.IDExtendedPacket { MaxNaploIndex = 100 };
                return _answer(null, _idOld(multiId.IDPacket, gyariSzam), multiId.ToBytes(), multiStatus.ToBytes(), null, log);
            }, tipus => tipus == RFIDReaderDeviceType.ID ? null : new MR.MultiRFIDReaderAllapotPacket(), null, (dm, eszkozok) => kartyaId = _kartyaSor(dm),
            (form, scalar) => Assert.True(_waitFor(() => scalar("select count(distinct eszkoz_id) from tranzakcio_esemeny where tipus = 1 and kartya_id = " + kartyaId) == 2), "belépések"));
        }

        /// <summary>
        /// ZonaVezerlo and the ParkolohelyFigyelo watching it: the zone controller, identified by
        /// the new ID, reads its extended ID, status and measuring modules (0x52), runs the queued
        /// command, reads and stores the log file at read index 1 (write index 2) of its ring,
        /// and stores its status when it goes away; the parking watcher on the virtual channel
        /// counts its two measuring modules, one with a car, as one taken and one free place. No
        /// registration of the repository takes the zone controller's type, so it gets the
        /// common device record.
        /// </summary>
        [Fact]
        public void ZonaVezerloAndItsParkolohelyFigyeloAreIdentifiedReadCommandedAndGoOffline()
        {
            uint figyeloId = 0;
            _job(new[] { ZonaVezerloDeviceType.ID }, 80, 0, (tipus, gyariSzam) =>
            {
                ZV.IDExtendedPacket id = new ZV.IDExtendedPacket { MaxNaploIndex = 100 };
                ZV.StatusExtendedPacket status = new ZV.StatusExtendedPacket();
                status.StatusPacket.ReadIndex = 1;
                status.StatusPacket.WriteIndex = 2;
                status.ZonaVezerloFullStatusPacket.MMCount = 2;
                status.ZonaVezerloFullStatusPacket.MMStatus[0] = 0x20;
                byte[] header = new ZV.LogFileHeaderWithFileId { WriteIndex = 1, ReadIndex = 1, DateTime = new MicroDateTime(DateTime.UtcNow) }.ToBytes();
                return _answer(_idNew(id.IDPacket, tipus, gyariSzam).ToBytes(), null, id.ToBytes(), null, status.ToBytes(), new Dictionary<byte, Func<byte[], byte[]>>
                {
                    { 0x52, r => new ZV.MeroModulPacket(new List<DBMeroModul>()).ToBytes() },
                    { 48, r => _logFile(new byte[] { 2, 0 }, header, 0, 0, new byte[0]) },
                });
            }, tipus => new ZV.ZonaVezerloAllapotPacket(), (r, e) => (EntityDBOperationResponse)typeof(EszkozRepository).GetMethod("EszkozRegisztracioBase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(r, new object[] { e }),
            (dm, eszkozok) =>
            {
                for (uint i = 1; i <= 2; i++)
                    Assert.Equal(0, new MeroModulRepository(new RepositoryInfo(dm)).MeroModulRegisztracio(new DBMeroModul { Eszkoz = eszkozok[0], GyariSzam = 700 + i }, 64).Error);
                DBDevice figyelo = new DBDevice { Nev = "Parkolo", GyariSzam = 4007, HardverString = "1_0_0", Csatorna = DBCsatorna.VIRTUALIS.Copy() };
                figyelo.EszkozTipus.Id = ParkolohelyFigyeloDeviceType.ID;
                PF.ParkolohelyFigyeloParameters p = new PF.ParkolohelyFigyeloParameters();
                p[PF.ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1].Value = eszkozok[0].Id.ToString();
                Assert.Equal(0, new EszkozRepository(new RepositoryInfo(dm)).EszkozParkolohelyFigyeloRegisztracio(figyelo, 0, 0, new List<AParameter> { p[PF.ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1] }).Error);
                figyeloId = figyelo.Id;
            },
            (form, scalar) => Assert.True(_waitFor(() =>
            {
                PF.ParkolohelyFigyeloAllapotPacket ap = ((DeviceInformation)form.DictDeviceInformation[figyeloId].Data).AllapotPacket as PF.ParkolohelyFigyeloAllapotPacket;
                return ap != null && ap.FoglaltHelyekSzama == 1 && ap.SzabadHelyekSzama == 1;
            }), "parkolóhelyek"));
        }

        /// <summary>
        /// ZonaVezerlo init (0x24): the marker record stored for it takes the next record number,
        /// and the device is told the one after it, so its next record does not repeat the
        /// marker's.
        /// </summary>
        [Fact]
        public void ZonaVezerloInitTellsTheDeviceTheRecordNumberAfterTheMarker()
        {
            byte[] inic = null;
            _job(new[] { ZonaVezerloDeviceType.ID }, 0x24, 0, (tipus, gyariSzam) =>
            {
                ZV.IDExtendedPacket id = new ZV.IDExtendedPacket { MaxNaploIndex = 100 };
                ZV.StatusExtendedPacket status = new ZV.StatusExtendedPacket();
                status.StatusPacket.ReadIndex = 2;
                status.StatusPacket.WriteIndex = 2;
                // After the init its plain status is read.
                return _answer(_idNew(id.IDPacket, tipus, gyariSzam).ToBytes(), null, id.ToBytes(), status.StatusPacket.ToBytes(), status.ToBytes(), new Dictionary<byte, Func<byte[], byte[]>>
                {
                    { 0x52, r => new ZV.MeroModulPacket(new List<DBMeroModul>()).ToBytes() },
                    { 0x24, r => { inic = r; return new byte[] { 1 }; } },
                });
            }, tipus => new ZV.ZonaVezerloAllapotPacket(), (r, e) => (EntityDBOperationResponse)typeof(EszkozRepository).GetMethod("EszkozRegisztracioBase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(r, new object[] { e }),
            online: (form, scalar) => Assert.Equal(scalar("select sorszam from naplo_rekord_zona_vez where log_tipus = 255") + 1, BitConverter.ToInt32(inic, 8)));
        }

        /// <summary>
        /// A new-protocol device: the ID, extended ID and status given, and log file reads (48)
        /// answered with error 0, write index 2, the header and records given.
        /// </summary>
        static Func<byte[], byte[]> _newProtocol<T>(int tipus, uint gyariSzam, T idExtended, Func<T, IDPacketNew> id, byte[] statusExtended, byte[] logHeader, byte[] records = null) where T : IPacket
        {
            return _answer(_idNew(id(idExtended), tipus, gyariSzam).ToBytes(), null, idExtended.ToBytes(), null, statusExtended, new Dictionary<byte, Func<byte[], byte[]>>
            {
                { 48, r => _logFile(new byte[] { 0, 2, 0, 0, 0 }, logHeader, 194, 179, records ?? new byte[0]) },
            });
        }

        /// <summary>
        /// A device answering the requests by command: ID (new 22 or old 18, extended with 0x45),
        /// status (16, extended with 0x45), ping (0xF0) echoed, the others from more by command,
        /// anything else with the one byte 1 (done). Requests answered null are ignored.
        /// </summary>
        static Func<byte[], byte[]> _answer(byte[] idNew, byte[] idOld, byte[] idExtended, byte[] status, byte[] statusExtended, Dictionary<byte, Func<byte[], byte[]>> more = null)
        {
            return request =>
            {
                bool extended = request.Length > 3 && request[3] == 0x45;
                Func<byte[], byte[]> other;
                if (more != null && more.TryGetValue(request[0], out other))
                    return other(request);
                switch (request[0])
                {
                    case 22: return extended ? idExtended : idNew;
                    case 18: return extended ? idExtended : idOld;
                    case 16: return extended ? statusExtended : status;
                    case 0xF0: return new byte[] { request[3] };
                    default: return new byte[] { 1 };
                }
            };
        }

        /// <summary>A log file after the prefix given: header, CRC of header and records from the
        /// seeds, records.</summary>
        static byte[] _logFile(byte[] prefix, byte[] header, byte sum, byte xor, byte[] records)
        {
            List<byte> data = new List<byte>(prefix);
            foreach (byte b in header) { sum += b; xor ^= b; }
            foreach (byte b in records) { sum += b; xor ^= b; }
            data.AddRange(header);
            data.Add(sum);
            data.Add(xor);
            data.AddRange(records);
            return data.ToArray();
        }

        static byte[] _idOld(IDPacket id, uint gyariSzam)
        {
            id.GyariSzam = gyariSzam;
            id.HardwareVersion = new byte[] { 1, 0, 0 };
            return id.ToBytes();
        }

        static IDPacketNew _idNew(IDPacketNew id, int tipus, uint gyariSzam)
        {
            id.EszkozTipus = (ushort)tipus;
            id.GyariSzam = gyariSzam;
            id.PanelFoszam = 1;
            return id;
        }
    }
}
