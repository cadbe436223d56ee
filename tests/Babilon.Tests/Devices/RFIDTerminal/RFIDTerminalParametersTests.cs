/*
 * Writes RFIDTerminalParameters with a version and two values, reads them back, and checks that
 * input one byte shorter than GetSizeFromBytes is refused.
 */
using TalsaTix.Communications;
using TalsaTix.Devices.RFIDTerminal;
using Xunit;

namespace Babilon.Tests.Devices.RFIDTerminal
{
    public class RFIDTerminalParametersTests
    {
        [Fact]
        public void Parameters_WrittenToDevice_ReadBackInEnumOrder_AndShortPacketRefused()
        {
            var sent = new RFIDTerminalParameters();
            sent.Verzio = 9;
            sent[RFIDTerminalParameterName.LED_VILLOGAS].Value = "7";
            sent[RFIDTerminalParameterName.RELE_IDO].Value = "20";

            // The written packet length must equal GetSize.
            byte[] packet = sent.ToBytes();
            Assert.Equal(sent.GetSize(), packet.Length);

            var got = new RFIDTerminalParameters();
            got.FromBytes(packet);
            Assert.Equal(9, got.Verzio);
            Assert.Equal("7", got[RFIDTerminalParameterName.LED_VILLOGAS].Value);
            Assert.Equal("20", got[RFIDTerminalParameterName.RELE_IDO].Value);

            // The length comes from GetSizeFromBytes, so the check holds even if it differs from
            // GetSize. One byte less must throw PacketException.
            Assert.Throws<PacketException>(() => new RFIDTerminalParameters().FromBytes(new byte[got.GetSizeFromBytes() - 1]));
        }
    }
}
