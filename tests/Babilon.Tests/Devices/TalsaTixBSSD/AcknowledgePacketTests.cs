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
    }
}
