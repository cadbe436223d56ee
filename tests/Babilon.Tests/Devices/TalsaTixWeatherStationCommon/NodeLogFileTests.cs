using System;
using System.IO;
using TalsaTix.Devices;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using Xunit;
using RTKBazis = TalsaTix.Devices.TalsaTixWeatherStationRTKBazis;

namespace Babilon.Tests.Devices.TalsaTixWeatherStationCommon
{
    // The log file of the weather-station base and nodes (shared layout, unpacked here through the
    // RTK base's classes): 18-byte header, 2-byte checksum, records of type, u16 offset, u16 length, payload.
    public class NodeLogFileTests
    {
        private static byte[] BuildFile(byte declaredCount)
        {
            DateTime utc = new DateTime(2024, 6, 1, 8, 0, 0, DateTimeKind.Utc);
            var offset = new RTKBazis.BaseLogPacket(LogType.SecOffsetPacket, utc, 0) { RekordLength = 2 };
            ((SecOffsetPacket)offset.ILog).Offset = 60;

            byte[] records;
            using (var ms = new MemoryStream())
            {
                var w = new BinaryWriter(ms);
                w.Write(offset.ToBytes(), 0, offset.GetSize());
                // A measure 131 record: sensor state (soil temperature bit), error word, three soil
                // moisture values, leaf wetness and the soil temperature in 1/16 degrees.
                w.Write(LogType.MeasureCommandTimeout);
                w.Write((ushort)5);
                w.Write((ushort)14);
                foreach (short v in new short[] { 0x10, 0, 0, 0, 0, 0, 400 })
                    w.Write(v);
                w.Flush();
                records = ms.ToArray();
            }

            var header = new LogFileHeaderWithFileId
            {
                FileIndex = 8,
                DateTime = new MicroDateTime(utc),
                LogFileCount = declaredCount,
                LogFileLength = (ushort)records.Length
            };
            // Checksum: byte sum from 0xC2 and XOR from 0xB3 over header and records.
            return Babilon.Tests.Server.MeasuringDeviceJobTests._logRead(new byte[0], header.ToBytes(), records);
        }

        [Fact]
        public void Node_log_file_is_unpacked_into_measure_records_with_their_time()
        {
            var lf = new RTKBazis.LogFileWithFileId();
            lf.FromBytes(BuildFile(2));
            Assert.Equal(0, lf.Serult);

            lf.FileAdatKibontasWithFileId();

            Assert.Equal(2, lf.BaseLogArray.Length);
            var meres = Assert.IsType<Measure131Packet>(lf.BaseLogArray[1].ILog);
            Assert.Equal(25f, meres.T107_C);
            // Type 10 carries the seconds offset for the records after it: header + 60 + 5 s.
            Assert.Equal(lf.LogFileHeader.DTDatumIdo.AddSeconds(65), lf.BaseLogArray[1].DTDatumIdo);
        }

        [Fact]
        public void Node_log_file_announcing_more_records_than_it_holds_is_marked_damaged()
        {
            var lf = new RTKBazis.LogFileWithFileId();
            lf.FromBytes(BuildFile(3));

            Assert.Throws<LogException>(() => lf.FileAdatKibontasWithFileId());
            Assert.Equal(5, lf.Serult);
            Assert.Empty(lf.BaseLogArray);
        }

        [Fact]
        public void Base_status_without_the_second_sensor_words_is_read()
        {
            // A status of 128 bytes: everything up to and with the base id, without the two
            // trailing sensor words.
            var p = new TalsaTixWeatherStationBazisDisplayStatusBasePacket { BazisId = 7302 };
            byte[] data = new byte[128];
            Array.Copy(p.ToBytes(), data, data.Length);

            var read = new TalsaTixWeatherStationBazisDisplayStatusBasePacket();
            read.FromBytes(data);

            Assert.Equal(7302u, read.BazisId);
        }
    }
}
