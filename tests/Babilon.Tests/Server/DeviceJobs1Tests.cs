using System;
using System.Linq;
using Babilon.Szerver;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using K3 = TalsaTix.Devices.Kullancs3;
using K3NS = TalsaTix.Devices.Kullancs3NS;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// The jobs of the tracker, alarm, SMS and column families from the server's channel start, as
    /// DeviceJobTests follows the Patrol's: a simulated device on 127.0.0.1 answers with its
    /// family's packets, ProjectDevice identifies it, the family's Device reads and stores it.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DeviceJobs1Tests
    {
        /// <summary>
        /// Registers the device as the program does (register: as its editor window does;
        /// EszkozRegisztracio by default), lets it connect on a TCP channel, waits until it is
        /// online and until() holds, lets it go and waits until it is offline with its connection
        /// row closed. Returns the state the Device stored and the requests it was sent.
        /// </summary>
        static string _job(TestDatabase db, DBDevice eszkoz, Func<byte[], byte[]> answer, Func<bool> until, out byte[] commands, Func<EszkozRepository, EntityDBOperationResponse> register = null)
        {
            EszkozRepository repo = new EszkozRepository(new RepositoryInfo(db.DM));
            Assert.Equal(0, (register ?? (r => r.EszkozRegisztracio(eszkoz)))(repo).Error);
            TestDatabase.RunSetup(db.Path);
            using (TcpChannel channel = new TcpChannel(db, InterpreterTypes.SL2DAXE))
            {
                channel.Start();
                using (SimulatedDevice device = new SimulatedDevice(channel.Port, new SL2DAXEPacketInterpreter(), answer))
                {
                    Assert.True(_waitFor(() => channel.IsOnline(eszkoz.Id)), "online");
                    Assert.True(_waitFor(until), "until");
                    lock (device.Commands) commands = device.Commands.ToArray();
                }
                Assert.True(_waitFor(() => channel.Form.DictEszkozTelepites[eszkoz.Id].Allapot == EszkozTelepitesAllapot.Offline), "offline");
                Assert.True(_waitFor(() => Convert.ToInt32(_scalar(db, "select count(*) from csatlakozas where eszkoz_id = " + eszkoz.Id + " and lecsatlakozas_datum_ido is not null")) == 1), "lecsatlakozas");
                string allapot = null;
                Assert.True(_waitFor(() => !String.IsNullOrEmpty(allapot = new EszkozRepository(new RepositoryInfo(db.DM)).EszkozAllapotLekerdezes(eszkoz.Id))), "allapot");
                return allapot;
            }
        }

        /// <summary>
        /// A device of the new ID shape: it answers the new ID request (22) with newId, the
        /// extended ID (22 + 0x45) and status (16 + 0x45) reads with id and status, the ping by
        /// echo, other requests through more (null there: an empty reply), and not the old ID
        /// request (18).
        /// </summary>
        static Func<byte[], byte[]> _extended(IPacket newId, IPacket id, byte[] status, Func<byte[], byte[]> more = null)
        {
            return request =>
            {
                bool extended = request.Length > 3 && request[3] == 0x45;
                if (request[0] == 18)
                    return null;
                if (request[0] == 22)
                    return extended ? id.ToBytes() : newId.ToBytes();
                if (request[0] == 16 && extended)
                    return status;
                if (request[0] == 0xF0)
                    return new byte[] { request[3] };
                return (more == null ? null : more(request)) ?? new byte[0];
            };
        }

        static DBDevice _eszkoz(int tipus, uint gyariSzam, string hardver = "1_0_0")
        {
            DBDevice eszkoz = new DBDevice { Nev = "Eszkoz" + gyariSzam, GyariSzam = gyariSzam, HardverString = hardver };
            eszkoz.EszkozTipus.Id = tipus;
            return eszkoz;
        }

        /// <summary>
        /// A Kullancs3 and a Kullancs3NS (each its own Device on the extended ID and status
        /// reads) are identified, their live status is stored when they leave.
        /// </summary>
        [Fact]
        public void Kullancs3AndKullancs3NSAreIdentifiedReadAndGoOffline()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                byte[] commands;

                K3.IDExtendedPacket id3 = new K3.IDExtendedPacket();
                id3.IDPacket.EszkozTipus = Kullancs3DeviceType.ID;
                id3.IDPacket.GyariSzam = 3303;
                // The Kullancs3 full status is only decoded by its class: its 19 bytes are given
                // raw, the satellite count at 10.
                byte[] status3 = new K3.StatusPacket().ToBytes().Concat(new byte[19]).ToArray();
                status3[K3.StatusPacket.Size + 10] = 5;
                DBDevice k3 = _eszkoz(Kullancs3DeviceType.ID, 3303);
                K3.Kullancs3AllapotPacket stored3 = new K3.Kullancs3AllapotPacket();
                stored3.FromBytes(Packets.GetByteArrayFromHexText(_job(db, k3, _extended(id3.IDPacket, id3, status3), () => true, out commands, r => r.EszkozKullancs3Regisztracio(k3, K3.Kullancs3Template.NYOMKOVETO.Id))));
                Assert.Equal(5, ((K3.Kullancs3DisplayStatusBasePacket)stored3.StatusBasePacket).GPSMuholdakSzama);

                K3NS.IDExtendedPacket idNS = new K3NS.IDExtendedPacket();
                idNS.IDPacket.EszkozTipus = Kullancs3NSDeviceType.ID;
                idNS.IDPacket.GyariSzam = 3304;
                K3NS.StatusExtendedPacket statusNS = new K3NS.StatusExtendedPacket();
                statusNS.Kullancs3NSFullStatusPacket.GPSMuholdakSzama = 6;
                DBDevice kNS = _eszkoz(Kullancs3NSDeviceType.ID, 3304);
                K3NS.Kullancs3NSAllapotPacket storedNS = new K3NS.Kullancs3NSAllapotPacket();
                storedNS.FromBytes(Packets.GetByteArrayFromHexText(_job(db, kNS, _extended(idNS.IDPacket, idNS, statusNS.ToBytes()), () => true, out commands)));
                Assert.Equal(6, ((K3NS.Kullancs3NSDisplayStatusBasePacket)storedNS.StatusBasePacket).GPSMuholdakSzama);
            }
        }
    }
}
