/*
 * Reads a 6-byte full status of RTKSentinelRemoteCan and checks that mode 2 shows up with its text
 * in the status and in the display packet built from it.
 */
using System;
using TalsaTix.Devices.RTKSentinelRemoteCan;
using Xunit;

namespace Babilon.Tests.Devices.RTKSentinelRemoteCan
{
    public class RTKSentinelRemoteCanStatusTests
    {
        [Fact]
        public void DiagnosticMode_IsShownInTheStatusAndOnTheDisplay()
        {
            var full = new RTKSentinelRemoteCanFullStatusPacket();
            // State byte 0x21: In0 on, mode 2 in bits 4 and 5.
            full.FromBytes(new byte[] { 0x00, 0x00, 0x21, 0x00, 0x00, 0x00 });

            Assert.True(full.In0);
            Assert.Equal(2, full.Uzemmod);
            Assert.Equal("Diagnosztika", full.UzemmodString);

            // The display packet is built from the full status and a time. It must carry over
            // Uzemmod and its text.
            var display = new RTKSentinelRemoteCanDisplayStatusBasePacket(DateTime.Now, full);
            Assert.Equal(2, display.Uzemmod);
            Assert.Equal("Diagnosztika", display.UzemmodString);
        }
    }
}
