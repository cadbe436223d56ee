/*
 * Builds BSSD packets from alert log codes and raw log records, then checks them field by field
 * and through a byte round trip. Log records are laid out as type, u16 seconds offset, u16 length
 * and payload.
 */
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
            // Each alert code sets one bit in its own field. INPUT_1_ALERT gives 0x01 in byte 0,
            // 822 gives 0x80 in byte 3 (DsTemp reads back 0x8000, little-endian), and 830 gives
            // 0x08 in byte 6.
            ack.SetParameterFromAlert(LogType.INPUT_1_ALERT);
            ack.SetParameterFromAlert(822);
            ack.SetParameterFromAlert(830);

            byte[] data = ack.ToBytes();

            Assert.Equal(AcknowledgePacket.BaseSize, data.Length);
            Assert.Equal(new byte[] { 0x01, 0x00, 0x00, 0x80, 0x00, 0x00, 0x08 }, new[] { data[0], data[1], data[2], data[3], data[4], data[5], data[6] });

            var back = new AcknowledgePacket();
            back.FromBytes(data);
            Assert.Equal(0x8000, back.DsTemp);
            Assert.Equal(0x08, back.Other);
        }

        [Fact]
        public void Log_record_keeps_its_length_and_an_offset_above_32767_seconds_moves_the_time_forward()
        {
            var start = new DateTime(2024, 7, 1, 0, 0, 0);
            // Type 7 (time setting), offset 40000 s, length 6, then the 6-byte date.
            byte[] record = { 7, 0x40, 0x9C, 6, 0, 24, 7, 1, 11, 6, 40 };

            var blp = new BaseLogPacket(7, start, 0);
            blp.FromBytes(record);

            Assert.Equal(start.AddSeconds(40000), blp.DTDatumIdo);
            // All 11 bytes come back, including the length 6 and the date payload.
            Assert.Equal(record, blp.ToBytes());
        }

        [Fact]
        public void Acknowledge_record_reads_every_alert_field_of_its_11_bytes()
        {
            // Type 22, offset 0, length 11, then interface 2, input 0x0102, DsTemp 0x8000, humidity
            // 1, temperature 2 and the door, ping, charge and power flags.
            byte[] record = { 22, 0, 0, 11, 0, 2, 0x02, 0x01, 0x00, 0x80, 1, 2, 1, 0, 1, 0 };

            var blp = new BaseLogPacket(22, new DateTime(2024, 7, 1), 0);
            blp.FromBytes(record);

            // A type-22 payload of 11 bytes splits as interface 1 + input 2 + DsTemp 2 + six
            // one-byte flags.
            var ack = Assert.IsType<TalsaTixBSSDAcknowledgePacket>(blp.ILog);
            Assert.Equal(2, ack.Interface);
            Assert.Equal(0x0102, ack.AlertInput);
            Assert.Equal(0x8000, ack.AlertDsTemp);
            Assert.Equal(new byte[] { 1, 2, 1, 0, 1, 0 }, new[] { ack.AlertShtHum, ack.AlertShtTemp, ack.AlertDoor, ack.AlertPing, ack.AlertChargeError, ack.AlertPowerError });
        }
    }
}
