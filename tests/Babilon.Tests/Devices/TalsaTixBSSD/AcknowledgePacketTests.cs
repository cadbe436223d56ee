using System;
using TalsaTix.Devices;
using TalsaTix.Devices.TalsaTixBSSD;
using Xunit;

namespace Babilon.Tests.Devices.TalsaTixBSSD
{
    public class AcknowledgePacketTests
    {
        [Fact]
        public void Acknowledged_alerts_are_sent_as_one_bit_each_in_their_field()
        {
            var ack = new AcknowledgePacket();
            // Each acknowledged alert sets exactly one bit in its own field. The three alerts here
            // give 0x01, 0x80 and 0x08 in bytes 0, 3 and 6.
            ack.SetParameterFromAlert(LogType.INPUT_1_ALERT);
            ack.SetParameterFromAlert(822);
            ack.SetParameterFromAlert(830);

            byte[] data = ack.ToBytes();

            Assert.Equal(AcknowledgePacket.BaseSize, data.Length);
            Assert.Equal(new byte[] { 0x01, 0x00, 0x00, 0x80, 0x00, 0x00, 0x08 }, new[] { data[0], data[1], data[2], data[3], data[4], data[5], data[6] });

            var back = new AcknowledgePacket();
            back.FromBytes(data);
            // Read back, the fields come out as DsTemp 0x8000 and Other 0x08.
            Assert.Equal(0x8000, back.DsTemp);
            Assert.Equal(0x08, back.Other);
        }

        [Fact]
        public void Log_record_keeps_its_length_and_an_offset_above_32767_seconds_moves_the_time_forward()
        {
            var start = new DateTime(2024, 7, 1, 0, 0, 0);
            // Type 7 (time setting), offset 40000 s, length 6, then the 6-byte date.
            byte[] record = { 7, 0x40, 0x9C, 6, 0, 24, 7, 1, 11, 6, 40 };

            // The offset bytes 0x40 0x9C are read little-endian as 0x9C40 = 40000. That is above
            // 32767, so it must be taken unsigned to move the time forward.
            var blp = new BaseLogPacket(7, start, 0);
            blp.FromBytes(record);

            Assert.Equal(start.AddSeconds(40000), blp.DTDatumIdo);
            // Writing the record back must give the same 11 bytes, including the length byte 6.
            Assert.Equal(record, blp.ToBytes());
        }
    }
}
