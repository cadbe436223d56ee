/*
 * Builds a Patrol log file by hand: header fields, two check bytes and one card-identification
 * record. It reads the file with LogFileWithFileId.FromBytes, which checks length and checksum,
 * then unpacks the records with FileAdatKibontasWithFileId. The tests cover a good file, a file
 * with one flipped bit and input no longer than the header.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Devices.Patrol;
using Xunit;

namespace Babilon.Tests.Devices
{
    // A Patrol log file as the device sends it: 18-byte header, 2 check bytes, then the records.
    public class PatrolLogFileTests
    {
        /// <summary>
        /// Standard 2 in the top byte over a 56-bit card number. The test expects these back from
        /// GetKartyaSzabvany and GetKartyaSzam.
        /// </summary>
        private const ulong MifareKartya = (2UL << 56) | 0x0011223344556677UL;

        /// <summary>
        /// With elrontva set, the finished file gets one bit flipped after the checksum was
        /// computed.
        /// </summary>
        private static byte[] _logFile(bool elrontva = false)
        {
            MemoryStream rekordok = new MemoryStream();
            BinaryWriter rw = new BinaryWriter(rekordok);
            // Record: type byte, seconds offset 5, then the 8-byte card value.
            rw.Write((byte)LogTypeCodes.KARTYA_AZONOSITAS);
            rw.Write((byte)5);
            rw.Write(MifareKartya);
            rw.Flush();
            byte[] rekordData = rekordok.ToArray();

            MemoryStream fejlec = new MemoryStream();
            BinaryWriter hw = new BinaryWriter(fejlec);
            // Header in write order: file index 7, read index 3, device time, record count 1,
            // record byte length and software version 4. These are the values the asserts read
            // back.
            hw.Write((uint)7);
            hw.Write((uint)3);
            hw.Write(new MicroDateTime(2024, 5, 6, 7, 8, 9).ToBytes());
            hw.Write((byte)1);
            hw.Write((ushort)rekordData.Length);
            hw.Write((byte)4);
            hw.Flush();
            byte[] fejlecData = fejlec.ToArray();

            // The sum starts at 0xC2 and the XOR at 0xB3. The byte sum wraps modulo 256, and both
            // run over the header and then the records.
            byte crcL = 0xc2, crcR = 0xb3;
            foreach (byte b in fejlecData) { crcL += b; crcR ^= b; }
            foreach (byte b in rekordData) { crcL += b; crcR ^= b; }

            MemoryStream file = new MemoryStream();
            BinaryWriter fw = new BinaryWriter(file);
            fw.Write(fejlecData);
            fw.Write(new byte[] { crcL, crcR });
            fw.Write(rekordData);
            fw.Flush();
            byte[] res = file.ToArray();
            // The last byte is record data, so flipping its lowest bit breaks both checks, and the
            // test expects Serult 2.
            if (elrontva)
                res[res.Length - 1] ^= 0x01;
            return res;
        }

        [Fact]
        public void LogFile_FromDevice_HeaderChecksumAndCardRecordRead()
        {
            LogFileWithFileId logFile = new LogFileWithFileId();
            logFile.FromBytes(_logFile());
            // FromBytes only checks and stores the file. The records reach BaseLogArray only after
            // this static unpack call.
            LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

            Assert.Equal(0, logFile.Serult);
            Assert.Equal(7u, logFile.LogFileHeader.FileIndex);
            Assert.Equal(3u, logFile.LogFileHeader.ReadFileIndex);
            Assert.Equal(4, logFile.LogFileHeader.SzoftverVerzio);
            Assert.Single(logFile.BaseLogArray);
            BaseLogPacket rekord = logFile.BaseLogArray[0];
            Assert.Equal((byte)LogTypeCodes.KARTYA_AZONOSITAS, rekord.LogTipus);
            // The record time is the header time plus the record's 5-second offset.
            Assert.Equal(logFile.LogFileHeader.DTDatumIdo.AddSeconds(5), rekord.DTDatumIdo);
            PacketKartyaSzam kartya = Assert.IsType<PacketKartyaSzam>(rekord.ILog);
            Assert.Equal(2, kartya.GetKartyaSzabvany());
            Assert.Equal(0x0011223344556677L, kartya.GetKartyaSzam());
        }

        [Fact]
        public void LogFile_ChangedByte_MarkedDamaged()
        {
            LogFileWithFileId logFile = new LogFileWithFileId();
            logFile.FromBytes(_logFile(elrontva: true));

            Assert.Equal(2, logFile.Serult);
        }

        [Fact]
        public void LogFile_ShorterThanHeader_Refused()
        {
            LogFileWithFileId logFile = new LogFileWithFileId();
            // An input of exactly the header size has no room for the check bytes and must throw
            // PacketException.
            Assert.Throws<PacketException>(() => logFile.FromBytes(new byte[LogFileHeaderWithFileId.Size]));
        }
    }
}
