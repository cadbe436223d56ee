/*
 * Checks the RFIDReader4 byte formats: the extended status packet, the parameter set and the log
 * file. Each is written with ToBytes or built by hand, read back and compared. The log-file test
 * frames records with Record, wraps them with LogFile under a header and a checksum, checks
 * Serult, and only then unpacks them.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Devices.RFIDReader4;
using Xunit;

namespace Babilon.Tests.Devices.RFIDReader4
{
    public class RFIDReader4PacketTests
    {
        [Fact]
        public void StatusExtendedPacket_RoundTrip_AndShortFrameRefused()
        {
            // The extended packet is StatusPacket followed by a 3-byte full status, so the frame
            // is StatusPacket.Size + 3 long.
            var sent = new StatusExtendedPacket();
            sent.StatusPacket.ParamsVersion = 7;
            sent.StatusPacket.WriteFileIndex = 12;
            sent.StatusPacket.ReadFileIndex = 10;
            // The three bytes are expected back in order as Riasztas, Error and Allapot.
            sent.RFIDReader4FullStatusPacket.FromBytes(new byte[] { 0x01, 0x02, 0x04 });

            byte[] frame = sent.ToBytes();
            Assert.Equal(StatusPacket.Size + 3, frame.Length);

            var got = new StatusExtendedPacket();
            got.FromBytes(frame);
            Assert.Equal(7, got.StatusPacket.ParamsVersion);
            Assert.Equal(12u, got.StatusPacket.WriteFileIndex);
            Assert.Equal(10u, got.StatusPacket.ReadFileIndex);
            Assert.Equal(0x01, got.RFIDReader4FullStatusPacket.Riasztas);
            Assert.Equal(0x02, got.RFIDReader4FullStatusPacket.Error);
            Assert.Equal(0x04, got.RFIDReader4FullStatusPacket.Allapot);

            // A frame one byte short must throw PacketException and not read partial fields.
            Assert.Throws<PacketException>(() => new StatusExtendedPacket().FromBytes(new byte[frame.Length - 1]));
        }

        [Fact]
        public void Parameters_RoundTrip_KeepsTailParametersInPlace()
        {
            // Three parameters named in the test are set and read back from one ToBytes/FromBytes
            // pass, so each must land at the same byte position on both sides.
            var sent = new RFIDReader4Parameters();
            sent[RFIDReader4ParameterName.PinVarakozasiIdo].Value = "25";
            sent[RFIDReader4ParameterName.NyitasErzekeles].Value = "2";
            sent[RFIDReader4ParameterName.KulcsAtadasTuresiIdo].Value = "7";

            var got = new RFIDReader4Parameters();
            got.FromBytes(sent.ToBytes());
            Assert.Equal("25", got[RFIDReader4ParameterName.PinVarakozasiIdo].Value);
            Assert.Equal("2", got[RFIDReader4ParameterName.NyitasErzekeles].Value);
            Assert.Equal("7", got[RFIDReader4ParameterName.KulcsAtadasTuresiIdo].Value);
        }

        /// <summary>
        /// Record frame: type, seconds offset, then the body if there is one. A null body gives a
        /// 2-byte record.
        /// </summary>
        private static byte[] Record(byte type, byte secOffset, byte[] body)
        {
            var ms = new MemoryStream();
            ms.WriteByte(type);
            ms.WriteByte(secOffset);
            if (body != null) ms.Write(body, 0, body.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// The checksum starts at 194 (0xC2) for the sum and 179 (0xB3) for the XOR over the header
        /// and then the records. spoilCrc adds one to the sum after the loop, so only the stored
        /// check byte is wrong.
        /// </summary>
        private static byte[] LogFile(DateTime start, byte count, byte[] records, bool spoilCrc)
        {
            var header = new LogFileHeaderWithFileId();
            header.FileIndex = 5;
            header.ReadFileIndex = 5;
            header.DateTime = new MicroDateTime(start);
            header.LogFileCount = count;
            header.LogFileLength = (ushort)records.Length;
            byte[] h = header.ToBytes();

            byte sum = 194, xor = 179;
            foreach (byte b in h) { sum += b; xor ^= b; }
            foreach (byte b in records) { sum += b; xor ^= b; }
            if (spoilCrc) sum++;

            var ms = new MemoryStream();
            ms.Write(h, 0, h.Length);
            ms.WriteByte(sum);
            ms.WriteByte(xor);
            ms.Write(records, 0, records.Length);
            return ms.ToArray();
        }

        [Fact]
        public void LogFile_RecordsAreReadWithDayChangeOffset_AndBadCrcIsMarked()
        {
            var start = new DateTime(2024, 3, 1, 12, 0, 0);
            // Card field: top byte 1, number 0x12345678, read back with GetKartyaSzam(0).
            byte[] card = BitConverter.GetBytes(0x0100000012345678UL);
            var ms = new MemoryStream();
            // The NapValtas record has no body and carries 60 s. The card record after it carries
            // 5 s and is expected at start + 65, so the first record's seconds carry into later
            // records.
            byte[] r1 = Record((byte)LogTipusok.NapValtas, 60, null);
            byte[] r2 = Record((byte)LogTipusok.Engedelyezett, 5, card);
            ms.Write(r1, 0, r1.Length);
            ms.Write(r2, 0, r2.Length);
            byte[] records = ms.ToArray();

            var logFile = new LogFileWithFileId();
            // Serult is checked after FromBytes and before unpacking, because the unpack step
            // reads the records FromBytes stored.
            logFile.FromBytes(LogFile(start, 2, records, false));
            Assert.Equal(0, logFile.Serult);
            LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

            Assert.Equal(2, logFile.BaseLogArray.Length);
            BaseLogPacket cardLog = logFile.BaseLogArray[1];
            Assert.Equal((byte)LogTipusok.Engedelyezett, cardLog.LogTipus);
            Assert.Equal(start.AddSeconds(65), cardLog.DTDatumIdo);
            Assert.Equal(0x12345678L, ((PacketKartyaSzam)cardLog.ILog).GetKartyaSzam(0));

            var spoiled = new LogFileWithFileId();
            spoiled.FromBytes(LogFile(start, 2, records, true));
            // The spoiled sum must set Serult to the LogHibaAzAdatHibasCRC code.
            Assert.Equal((byte)ErrorCimke.LogHibaAzAdatHibasCRC, spoiled.Serult);
        }
    }
}
