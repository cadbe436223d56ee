/*
 * Checks four Kullancs3NS-related packets from hand-built bytes: the extended status answer is
 * parsed field by field, a copied status keeps its own time after the original rereads, a
 * Kullancs2 GPS fix is read and written back unchanged, and a too-short answer is refused.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs3NS;
using Xunit;

namespace Babilon.Tests.Devices
{
    // The extended status answer of a Kullancs3NS: settings version and log file indexes, then
    // the full status block. The coordinates are decoded with the Hungarian number format the
    // program runs under.
    public class Kullancs3NSStatusTests
    {
        [Fact]
        public void StatusAnswer_IndexesAndStatusRead()
        {
            // Answer layout in little-endian order: ushort 9 (settings version), uint 120 (write
            // index), uint 118 (read index), then the full status block.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((ushort)9);
            w.Write((uint)120);
            w.Write((uint)118);
            // These two bytes open the full status block, and the zeros written after them fill it
            // to Kullancs3NSFullStatusPacket.Size. The 4 in its second byte is expected back as
            // Error.
            w.Write((byte)0);
            w.Write((byte)4);
            w.Write(new byte[Kullancs3NSFullStatusPacket.Size - 2]);
            w.Flush();

            // The parse runs under hu-HU. The finally restores the thread's culture even if
            // FromBytes throws, so later tests on this thread keep their own culture.
            CultureInfo eredeti = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("hu-HU");
            StatusExtendedPacket sep = new StatusExtendedPacket();
            try
            {
                sep.FromBytes(ms.ToArray());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = eredeti;
            }

            Assert.Equal(9, sep.StatusPacket.ParamsVersion);
            Assert.Equal(120u, sep.StatusPacket.WriteFileIndex);
            Assert.Equal(118u, sep.StatusPacket.ReadFileIndex);
            Assert.Equal(4, sep.Kullancs3NSFullStatusPacket.Error);
        }

        [Fact]
        public void StoredStatus_CopyKeepsItsTimeWhenOriginalReadsAgain()
        {
            Kullancs3NSAllapotPacket elso = new Kullancs3NSAllapotPacket();
            elso.DatumIdo = new MicroDateTime(new DateTime(2024, 3, 5, 10, 20, 30));
            elso.DTDatumIdo = elso.DatumIdo.ToDateTime();
            Kullancs3NSAllapotPacket masodik = new Kullancs3NSAllapotPacket();
            masodik.DatumIdo = new MicroDateTime(new DateTime(2024, 3, 6, 11, 0, 0));
            byte[] ujabb = masodik.ToBytes();

            // The copy is taken before elso is overwritten with the newer bytes. The asserts
            // expect the copy's DatumIdo and DTDatumIdo to stay at 2024-03-05 10:20:30 while elso
            // moves on.
            Kullancs3NSAllapotPacket masolat = (Kullancs3NSAllapotPacket)elso.Copy();
            elso.FromBytes(ujabb);

            Assert.Equal(new DateTime(2024, 3, 6, 11, 0, 0), elso.DTDatumIdo);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 30), masolat.DatumIdo.ToDateTime());
            Assert.Equal(masolat.DTDatumIdo, masolat.DatumIdo.ToDateTime());
        }

        [Fact]
        public void Kullancs2GpsFix_WrittenBackWithTheKnotsRead()
        {
            // Valid fix, north and east, 5 satellites, 47.5 and 19.25 degrees, 34 knots.
            byte[] data = { 0xE5, 0xE0, 0x93, 0x04, 47, 0xF0, 0x49, 0x02, 19, 34 };
            TalsaTix.Devices.Kullancs2.GPSPacket gps = new TalsaTix.Devices.Kullancs2.GPSPacket();
            gps.FromBytes(data);

            // The 62 is consistent with 34 knots × 1.852 = 62.97 cut to a whole number. ToBytes
            // must still give back the original 34.
            Assert.Equal(62, gps.Sebesseg);
            Assert.Equal(data, gps.ToBytes());
        }

        [Fact]
        public void StatusAnswer_Short_Refused()
        {
            // One byte under StatusExtendedPacket.Size must throw PacketException rather than
            // parse a partial answer.
            Assert.Throws<PacketException>(() => new StatusExtendedPacket().FromBytes(new byte[StatusExtendedPacket.Size - 1]));
        }
    }
}
