using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Babilon.Szerver;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using GSM = TalsaTix.Devices.GsmAtjelzo;
using K2 = TalsaTix.Devices.Kullancs2;
using K3 = TalsaTix.Devices.Kullancs3;
using K3NS = TalsaTix.Devices.Kullancs3NS;
using SMS = TalsaTix.Devices.SMSKuldo;
using Totem = TalsaTix.Devices.TotemOszlop;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// The jobs of the tracker, alarm, SMS and column families from the server's channel start, as
    /// DeviceJobTests follows the Patrol's: a simulated device on 127.0.0.1 answers with its
    /// family's packets, ProjectDevice identifies it, the family's Device reads and stores it.
    /// </summary>
    [Collection("ConfigSettings")]
    public class TrackerAlarmSmsAndColumnJobTests
    {
        /// <summary>
        /// Registers the device as the program does (register: as its editor window does;
        /// EszkozRegisztracio by default) and queues a command of code kod for it, lets it connect
        /// on a TCP channel, waits until it is online, the command is done (state 2) and until()
        /// holds, lets it go and waits until it is offline with its connection row closed.
        /// Returns the state the Device stored.
        /// </summary>
        static string _job(TestDatabase db, DBDevice eszkoz, uint kod, Func<byte[], byte[]> answer, Func<bool> until, Func<EszkozRepository, EntityDBOperationResponse> register = null)
        {
            EszkozRepository repo = new EszkozRepository(new RepositoryInfo(db.DM));
            Assert.Equal(0, (register ?? (r => r.EszkozRegisztracio(eszkoz)))(repo).Error);
            DBParancs parancs = new ParancsRepository(new RepositoryInfo(db.DM)).InsertParancs(eszkoz, kod, "", 0);
            using (TcpChannel channel = new TcpChannel(db, InterpreterTypes.SL2DAXE))
            {
                channel.Start();
                using (new SimulatedDevice(channel.Port, new SL2DAXEPacketInterpreter(), answer))
                {
                    Assert.True(_waitFor(() => channel.IsOnline(eszkoz.Id)), "online");
                    Assert.True(_waitFor(() => new ParancsRepository(new RepositoryInfo(db.DM)).ParancsLekerdezes(parancs.Id).Allapot == 2), "parancs");
                    Assert.True(_waitFor(until), "until");
                }
                Assert.True(_waitFor(() => channel.Form.DictEszkozTelepites[eszkoz.Id].Allapot == EszkozTelepitesAllapot.Offline), "offline");
                Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from csatlakozas where eszkoz_id = " + eszkoz.Id + " and lecsatlakozas_datum_ido is not null")) == 1), "lecsatlakozas");
                Assert.True(_waitFor(() => channel.Ended(eszkoz.Id)), "ended");
                string allapot = null;
                Assert.True(_waitFor(() => !String.IsNullOrEmpty(allapot = repo.EszkozAllapotLekerdezes(eszkoz.Id))), "allapot");
                return allapot;
            }
        }

        /// <summary>
        /// A device's answers: the old ID request (18) with oldId, the new one (22) with newId,
        /// either with the extended flag 0x45 with id, the status read (16) with status, the
        /// ping by echo; more answers first where it gives non-null; null is no answer, other
        /// requests get an empty reply.
        /// </summary>
        static Func<byte[], byte[]> _device(byte[] oldId, byte[] newId, byte[] id, byte[] status, Func<byte[], byte[]> more = null)
        {
            return request =>
            {
                byte[] answer = more == null ? null : more(request);
                if (answer != null)
                    return answer;
                bool extended = request.Length > 3 && request[3] == 0x45;
                if (request[0] == 18 || request[0] == 22)
                    return extended ? id : request[0] == 18 ? oldId : newId;
                if (request[0] == 16)
                    return status;
                if (request[0] == 0xF0)
                    return new byte[] { request[3] };
                return new byte[0];
            };
        }

        /// <summary>The two check bytes of a log file: sum and xor over its parts, from the family's starting values.</summary>
        static byte[] _crc(byte sum, byte xor, params byte[][] parts)
        {
            foreach (byte b in parts.SelectMany(p => p)) { sum += b; xor ^= b; }
            return new[] { sum, xor };
        }

        /// <summary>
        /// The registration every family's own one starts with (EszkozRegisztracioBase), for the
        /// types EszkozRegisztracio has no branch for.
        /// </summary>
        static EntityDBOperationResponse _base(EszkozRepository repo, DBDevice eszkoz)
        {
            return (EntityDBOperationResponse)typeof(EszkozRepository).GetMethod("EszkozRegisztracioBase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(repo, new object[] { eszkoz });
        }

        /// <summary>
        /// The log read reply of the families with file ids (error 0, write index 2), giving
        /// file 1 with the given header and record and the check bytes they compute.
        /// </summary>
        static byte[] _logFile1(IPacket header, byte[] record)
        {
            return new byte[] { 0, 2, 0, 0, 0 }.Concat(header.ToBytes()).Concat(_crc(0xc2, 0xb3, header.ToBytes(), record)).Concat(record).ToArray();
        }

        /// <summary>A device row as its editor fills it; the old ID request finds it by hardware 1_0_0.</summary>
        static DBDevice _eszkoz(int tipus, uint gyariSzam)
        {
            DBDevice eszkoz = new DBDevice { Nev = "Eszkoz" + gyariSzam, GyariSzam = gyariSzam, HardverString = "1_0_0" };
            eszkoz.EszkozTipus.Id = tipus;
            return eszkoz;
        }

        /// <summary>
        /// A Kullancs3 and a Kullancs3NS (each its own Device on the extended ID and status
        /// reads) are identified, their queued command is sent and done, their one unread log
        /// file (1) is read and its status record stored, and their live status is stored when
        /// they leave.
        /// </summary>
        [Fact]
        public void Kullancs3AndKullancs3NSAreIdentifiedReadAndGoOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                MicroDateTime ido = new MicroDateTime(2024, 5, 6, 7, 8, 9);
                K3.IDExtendedPacket id3 = new K3.IDExtendedPacket();
                id3.IDPacket.EszkozTipus = Kullancs3DeviceType.ID;
                id3.IDPacket.GyariSzam = 3303;
                // The Kullancs3 full status is only decoded by its class: its 19 bytes are given
                // raw, the satellite count at 10, in the status read and in a status record (20).
                byte[] status3 = new K3.StatusPacket { WriteFileIndex = 2 }.ToBytes().Concat(new byte[19]).ToArray();
                status3[K3.StatusPacket.Size + 10] = 5;
                byte[] record3 = new byte[21];
                record3[0] = 20;
                record3[12] = 8;
                byte[] log3 = _logFile1(new K3.LogFileHeaderWithFileId { FileIndex = 1, DateTime = ido, LogFileCount = 1, LogFileLength = 21 }, record3);
                DBDevice k3 = _eszkoz(Kullancs3DeviceType.ID, 3303);
                K3.Kullancs3AllapotPacket stored3 = new K3.Kullancs3AllapotPacket();
                stored3.FromBytes(Packets.GetByteArrayFromHexText(_job(db, k3, 0x48, _device(null, id3.IDPacket.ToBytes(), id3.ToBytes(), status3, r => r[0] == 0x30 ? log3 : null),
                    () => new NaploRepository(new RepositoryInfo(db.DM)).EszkozSegedLekerdezes(k3.Id).FileSorszam == 1, r => r.EszkozKullancs3Regisztracio(k3, K3.Kullancs3Template.NYOMKOVETO.Id))));
                Assert.Equal(5, ((K3.Kullancs3DisplayStatusBasePacket)stored3.StatusBasePacket).GPSMuholdakSzama);
                Assert.Equal(8, Convert.ToInt32(_scalar(db, "select gps_muholdak_szama from eszkoz_naplo_" + k3.Id)));

                K3NS.IDExtendedPacket idNS = new K3NS.IDExtendedPacket();
                idNS.IDPacket.EszkozTipus = Kullancs3NSDeviceType.ID;
                idNS.IDPacket.GyariSzam = 3304;
                K3NS.StatusExtendedPacket statusNS = new K3NS.StatusExtendedPacket();
                statusNS.StatusPacket.WriteFileIndex = 2;
                statusNS.Kullancs3NSFullStatusPacket.GPSMuholdakSzama = 6;
                K3NS.BaseLogPacket recordNS = new K3NS.BaseLogPacket(0x14, DateTime.MinValue, 0);
                ((K3NS.Kullancs3NSFullStatusPacket)recordNS.ILog).GPSMuholdakSzama = 9;
                byte[] logNS = _logFile1(new K3NS.LogFileHeaderWithFileId { FileIndex = 1, DateTime = ido, LogFileCount = 1, LogFileLength = (ushort)recordNS.ToBytes().Length }, recordNS.ToBytes());
                DBDevice kNS = _eszkoz(Kullancs3NSDeviceType.ID, 3304);
                K3NS.Kullancs3NSAllapotPacket storedNS = new K3NS.Kullancs3NSAllapotPacket();
                storedNS.FromBytes(Packets.GetByteArrayFromHexText(_job(db, kNS, 0x48, _device(null, idNS.IDPacket.ToBytes(), idNS.ToBytes(), statusNS.ToBytes(), r => r[0] == 0x30 ? logNS : null),
                    () => new NaploRepository(new RepositoryInfo(db.DM)).EszkozSegedLekerdezes(kNS.Id).FileSorszam == 1)));
                Assert.Equal(6, ((K3NS.Kullancs3NSDisplayStatusBasePacket)storedNS.StatusBasePacket).GPSMuholdakSzama);
                Assert.Equal(9, Convert.ToInt32(_scalar(db, "select gps_muholdak_szama from eszkoz_naplo_" + kNS.Id)));
            }
        }

        /// <summary>
        /// A Kullancs (old ID request, its hardware in the ESZKOZ row) is identified, its queued
        /// command is sent and done, its one unread log file (index 1) is read and its status
        /// record stored, and its live status is stored when it leaves.
        /// </summary>
        [Fact]
        public void KullancsIsIdentifiedReadAndGoesOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                IDPacket id = new IDPacket { GyariSzam = 2202, HardwareVersion = new byte[] { 1, 0, 0 } };
                StatusPacket status = new StatusPacket { ReadIndex = 1, WriteIndex = 2, MaxIndex = 100 };
                status.StatusBasePacket.AkkumulatorSzintSzazalekTap = 85;
                BaseLogPacket record = new BaseLogPacket(1, DateTime.MinValue);
                ((KullancsStatusBasePacket)record.ILog).AkkumulatorSzintSzazalekTap = 64;
                LogReadResponse log = new LogReadResponse { WriteIndex = 2 };
                log.LogFile.BaseLogArray = new[] { record };
                log.LogFile.LogFileHeader = new LogFileHeader { WriteIndex = 1, DateTime = new MicroDateTime(2024, 5, 6, 7, 8, 9), LogFileCount = 1, LogFileLength = (ushort)record.ToBytes().Length };
                log.LogFile.CRC = _crc(0, 0, log.LogFile.LogFileHeader.ToBytes(), record.ToBytes());
                DBDevice eszkoz = _eszkoz(KullancsDeviceType.ID, 2202);

                KullancsAllapotPacket stored = new KullancsAllapotPacket();
                stored.FromBytes(Packets.GetByteArrayFromHexText(_job(db, eszkoz, 0x48, _device(id.ToBytes(), null, null, status.ToBytes(), r => r[0] == 0x30 ? log.ToBytes() : null),
                    () => new NaploRepository(new RepositoryInfo(db.DM)).EszkozSegedLekerdezes(eszkoz.Id).OlvasasiIndex == 1)));
                Assert.Equal(85, ((DisplayKullancsStatusBasePacket)stored.StatusBasePacket).AkkumulatorSzintSzazalek);
                Assert.Equal(64, Convert.ToInt32(_scalar(db, "select akku_szint_szazalek from naplo_rekord_kullancs where eszkoz_id = " + eszkoz.Id)));
            }
        }

        /// <summary>
        /// A Kullancs2 (old ID request, then its extended ID on 0x12) is identified, its queued
        /// command is sent and done, its one unread log file (5) is read and its record stored,
        /// and its write index from the status read is stored in its state when it leaves.
        /// </summary>
        [Fact]
        public void Kullancs2IsIdentifiedReadAndGoesOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                K2.IDExtendedPacket id = new K2.IDExtendedPacket { MaxNaploIndex = 100 };
                id.IDPacket.GyariSzam = 2204;
                id.IDPacket.HardwareVersion = new byte[] { 1, 0, 0 };
                K2.StatusPacket status = new K2.StatusPacket { ReadIndex = 5, WriteIndex = 6 };
                K2.BaseLogPacket record = new K2.BaseLogPacket(1, DateTime.MinValue, 0);
                K2.LogReadResponse log = new K2.LogReadResponse { WriteIndex = 6 };
                log.LogFile.BaseLogArray = new[] { record };
                log.LogFile.LogFileHeader = new K2.LogFileHeader { WriteIndex = 5, DateTime = new MicroDateTime(2024, 5, 6, 7, 8, 9), LogFileCount = 1, LogFileLength = (ushort)record.ToBytes().Length };
                log.LogFile.CRC = _crc(0, 0, log.LogFile.LogFileHeader.ToBytes(), record.ToBytes());
                DBDevice eszkoz = _eszkoz(Kullancs2DeviceType.ID, 2204);

                K2.Kullancs2AllapotPacket stored = new K2.Kullancs2AllapotPacket();
                stored.FromBytes(Packets.GetByteArrayFromHexText(_job(db, eszkoz, 0x48, _device(id.IDPacket.ToBytes(), null, id.ToBytes(), status.ToBytes(), r => r[0] == 0x30 ? log.ToBytes() : null),
                    () => Convert.ToInt32(_scalar(db, "select count(*) from naplo_rekord_kullancs2 where log_tipus = 1 and eszkoz_id = " + eszkoz.Id)) == 1)));
                Assert.Equal(6, stored.WriteIndex);
            }
        }

        /// <summary>
        /// A GSM alarm relay (new ID, extended ID and status on 0x16 and 0x10) is identified, its
        /// queued command is sent and done, its one unread log file (1) is read and its status
        /// record stored, and its status is stored when it leaves.
        /// </summary>
        [Fact]
        public void GsmAtjelzoIsIdentifiedReadAndGoesOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                // Its extended packets are only decoded by their classes: the ID is the new ID with
                // the log size and command id after it, the status the write and read file
                // indexes (2, 1) before the status record.
                byte[] newId = new IDPacketNew { EszkozTipus = GSMAtjelzoDeviceType.ID, GyariSzam = 1212 }.ToBytes();
                byte[] status = new byte[] { 0, 0, 2, 0, 0, 0, 1, 0, 0, 0 }.Concat(new GSM.LogEventStatusGSMAtjelzo { Tapfeszultseg = 1234 }.ToBytes()).ToArray();
                GSM.LogEventBase record = new GSM.LogEventBase(20, DateTime.MinValue, 0);
                ((GSM.LogEventStatusGSMAtjelzo)record.ILog).Tapfeszultseg = 4321;
                byte[] log = _logFile1(new GSM.LogFileHeader { FileIndex = 1, DateTime = new MicroDateTime(2024, 5, 6, 7, 8, 9), LogFileCount = 1, LogFileLength = (ushort)record.ToBytes().Length }, record.ToBytes());
                DBDevice eszkoz = _eszkoz(GSMAtjelzoDeviceType.ID, 1212);

                GSM.GsmAtjelzoAllapotPacket stored = new GSM.GsmAtjelzoAllapotPacket();
                stored.FromBytes(Packets.GetByteArrayFromHexText(_job(db, eszkoz, 0x48, _device(null, newId, newId.Concat(new byte[6]).ToArray(), status, r => r[0] == 0x30 ? log : null),
                    () => Convert.ToInt32(_scalar(db, "select count(*) from eszkoz_naplo_" + eszkoz.Id + " where tapfeszultseg = 4321")) == 1)));
                Assert.Equal(1234, ((GSM.GsmAtjelzoDisplayStatusBasePacket)stored.StatusBasePacket).Tapfeszultseg);
            }
        }

        /// <summary>
        /// The relay on command its command list offers reaches the GSM alarm relay as its control
        /// packet (0x50) and is done.
        /// </summary>
        [Fact]
        public void GsmAtjelzoRelayOnIsSentAsItsControlPacket()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                Assert.Contains(Command.GetCommandList(GSMAtjelzoDeviceType.ID), p => p.Kod == Command.RELE_BE);
                byte[] newId = new IDPacketNew { EszkozTipus = GSMAtjelzoDeviceType.ID, GyariSzam = 1213 }.ToBytes();
                byte[] status = new byte[10].Concat(new GSM.LogEventStatusGSMAtjelzo().ToBytes()).ToArray();
                byte[] control = null;
                _job(db, _eszkoz(GSMAtjelzoDeviceType.ID, 1213), Command.RELE_BE, _device(null, newId, newId.Concat(new byte[6]).ToArray(), status,
                    r => { if (r[0] == GSM.GSMAtjelzo.GSM_ATJELZO_CONTROL) Volatile.Write(ref control, r); return null; }), () => Volatile.Read(ref control) != null);
                Assert.Equal(1, control[3]);
            }
        }

        /// <summary>
        /// The SMS sender (new ID and plain status reads) is identified, its queued command is
        /// sent and done, and its GSM state from the status is stored when it leaves.
        /// </summary>
        [Fact]
        public void SMSKuldoIsIdentifiedReadAndGoesOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                byte[] id = new IDPacketNew { EszkozTipus = SMSKuldoSzerverDeviceType.ID, GyariSzam = 2222 }.ToBytes();
                DBDevice eszkoz = _eszkoz(SMSKuldoSzerverDeviceType.ID, 2222);

                // The third status request comes only after the second answer is in the state.
                int statusok = 0;
                SMS.SMSKuldoAllapotPacket stored = new SMS.SMSKuldoAllapotPacket();
                stored.FromBytes(Packets.GetByteArrayFromHexText(_job(db, eszkoz, 0x48, _device(null, id, id, new SMS.StatusPacket { GSMStatusz = 15 }.ToBytes(), r => { if (r[0] == 16) Interlocked.Increment(ref statusok); return null; }), () => Volatile.Read(ref statusok) >= 3, r => _base(r, eszkoz))));
                Assert.Equal(48, ((SMS.SMSKuldoDisplayStatusBasePacket)stored.StatusBasePacket).GSMTereroSzazalek);
            }
        }

        /// <summary>
        /// The totem column (old ID request, status read with the free places sent) is
        /// identified, its queued command is sent and done, and the software byte of its status is
        /// stored when it leaves.
        /// </summary>
        [Fact]
        public void TotemOszlopIsIdentifiedReadAndGoesOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                IDPacket id = new IDPacket { GyariSzam = 808, HardwareVersion = new byte[] { 1, 0, 0 } };
                DBDevice eszkoz = _eszkoz(TotemOszlopDeviceType.ID, 808);

                // The third status request comes only after the second answer is in the state.
                int statusok = 0;
                Totem.TotemOszlopAllapotPacket stored = new Totem.TotemOszlopAllapotPacket();
                stored.FromBytes(Packets.GetByteArrayFromHexText(_job(db, eszkoz, 0x48, _device(id.ToBytes(), null, null, new Totem.StatusResponsePacket { GyariSzam = 808, Szoftver = 7 }.ToBytes(), r => { if (r[0] == 16) Interlocked.Increment(ref statusok); return null; }), () => Volatile.Read(ref statusok) >= 3, r => _base(r, eszkoz))));
                Assert.Equal(7, ((Totem.TotemOszlopDisplayStatusBasePacket)stored.StatusBasePacket).Szoftver);
            }
        }
    }
}
