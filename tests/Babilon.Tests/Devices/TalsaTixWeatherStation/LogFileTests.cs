/*
 * Builds a weather-station log file from the station's own packet classes: a seconds-offset record
 * and a reset record, framed by a header and checksum through _logRead in MeasuringDeviceJobTests.
 * It then checks reading, unpacking, damage marking and too-short input. A last test checks that
 * the reset record's two values survive both through TalsaTixWeatherStationDBNaploRekordSpec from
 * a packet and through one from a NAPLO-style DataRow whose payload is stored as hex.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Devices.TalsaTixWeatherStation;
using Xunit;

namespace Babilon.Tests.Devices.TalsaTixWeatherStation
{
    public class LogFileTests
    {
        // A log file as the station sends it: 18-byte header, 2-byte checksum, then the records,
        // each built by the station's own packet classes.
        private static byte[] BuildFile(DateTime utc, out byte[] records)
        {
            // ILog is created for the record type by the BaseLogPacket constructor. It is cast to
            // set the 300-second offset.
            var offset = new BaseLogPacket((byte)LogTipusok.SecOffset, utc, 0);
            ((SecOffsetPacket)offset.ILog).Offset = 300;
            var reset = new BaseLogPacket((byte)LogTipusok.Reset, utc, 0) { SecOffset = 5 };
            ((PacketResetLog)reset.ILog).RekordId = 77;
            ((PacketResetLog)reset.ILog).InicializalasFileSorszam = 12;

            using (var ms = new MemoryStream())
            {
                // Only GetSize bytes of each ToBytes output are written, so the record stream
                // holds each record's declared length.
                ms.Write(offset.ToBytes(), 0, offset.GetSize());
                ms.Write(reset.ToBytes(), 0, reset.GetSize());
                records = ms.ToArray();
            }

            var header = new LogFileHeaderWithFileId
            {
                FileIndex = 3,
                ReadFileIndex = 2,
                DateTime = new MicroDateTime(utc),
                LogFileCount = 2,
                LogFileLength = (ushort)records.Length,
                SzoftverVerzio = 1
            };
            // Checksum: byte sum from 0xC2 and XOR from 0xB3 over header and records.
            return Babilon.Tests.Server.MeasuringDeviceJobTests._logRead(new byte[0], header.ToBytes(), records);
        }

        [Fact]
        public void Log_file_is_checked_and_unpacked_into_its_records()
        {
            byte[] records;
            byte[] data = BuildFile(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), out records);

            var lf = new LogFileWithFileId();
            lf.FromBytes(data);
            Assert.Equal(0, lf.Serult);
            // RekordData must be exactly the record bytes, with the header and the two check bytes
            // removed.
            Assert.Equal(records, lf.RekordData);

            LogFileWithFileId.FileAdatKibontasWithFileId(lf);

            Assert.Equal(2, lf.BaseLogArray.Length);
            var reset = Assert.IsType<PacketResetLog>(lf.BaseLogArray[1].ILog);
            Assert.Equal(77u, reset.RekordId);
            Assert.Equal(12u, reset.InicializalasFileSorszam);
            // The offset record moves every later record: header time + 300 s + the record's own 5 s.
            Assert.Equal(lf.LogFileHeader.DTDatumIdo.AddSeconds(305), lf.BaseLogArray[1].DTDatumIdo);
        }

        [Fact]
        public void Log_file_with_a_wrong_checksum_is_marked_damaged()
        {
            byte[] records;
            byte[] data = BuildFile(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), out records);
            // Flipping the last record byte's lowest bit breaks the checksum, and the test expects
            // Serult 2.
            data[data.Length - 1] ^= 0x01;

            var lf = new LogFileWithFileId();
            lf.FromBytes(data);

            Assert.Equal(2, lf.Serult);
        }

        [Fact]
        public void Log_file_shorter_than_header_and_checksum_is_refused()
        {
            // 19 bytes is one short of the 18-byte header plus 2 check bytes, so FromBytes must
            // throw PacketException.
            Assert.Throws<PacketException>(() => new LogFileWithFileId().FromBytes(new byte[19]));
        }

        [Fact]
        public void Reset_record_keeps_command_id_and_file_number_when_read_back_from_its_row()
        {
            var blp = new BaseLogPacket((byte)LogTipusok.Reset, DateTime.Now, 0);
            var prl = (PacketResetLog)blp.ILog;
            prl.RekordId = 9;
            prl.InicializalasFileSorszam = 4;

            // Built from the packet, the record takes RekordId as ParancsRekordId and keeps the
            // file number.
            var rekord = new TalsaTixWeatherStationDBNaploRekordSpec(blp);
            Assert.Equal(9u, rekord.ParancsRekordId);
            Assert.Equal(4u, rekord.InicializalasFileSorszam);

            // The row as NAPLO stores it: the payload in hex in ADAT_STRING.
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("DATUM_IDO", typeof(DateTime));
            table.Columns.Add("LOG_TIPUS", typeof(int));
            table.Columns.Add("ADAT_STRING", typeof(string));
            // The payload is the reset packet's bytes in hex. LOG_TIPUS tells the DataRow
            // constructor which packet to read the hex as.
            table.Rows.Add(1, DateTime.Now, (int)LogTipusok.Reset, Packets.GetHexStringFromByteArray(prl.ToBytes()));

            var read = new TalsaTixWeatherStationDBNaploRekordSpec(table.Rows[0]);
            Assert.Equal(9u, read.ParancsRekordId);
            Assert.Equal(4u, read.InicializalasFileSorszam);
        }
    }
}
