/*
 * Builds single log packets for the work-time terminal and checks which columns
 * MunkaidoTerminalDBNaploRekord fills for a status, an entry card and a button record. It also
 * checks that the device's enmLogTipus value becomes the shared LogType value.
 */
using System;
using System.IO;
using TalsaTix.Devices;
using TalsaTix.Devices.MunkaidoTerminal;
using Xunit;

namespace Babilon.Tests.Devices.MunkaidoTerminal
{
    public class MunkaidoTerminalDBNaploRekordTests
    {
        private static readonly DateTime Start = new DateTime(2024, 8, 5, 7, 0, 0);

        /// <summary>
        /// Frame: type byte, seconds offset 0, then the body. The same type goes into the
        /// BaseLogPacket constructor and into the first byte that FromBytes reads.
        /// </summary>
        private static MunkaidoTerminalDBNaploRekord Rekord(enmLogTipus type, byte[] body)
        {
            var ms = new MemoryStream();
            ms.WriteByte((byte)type);
            ms.WriteByte(0);
            ms.Write(body, 0, body.Length);
            var blp = new BaseLogPacket((byte)type, Start, 0);
            blp.FromBytes(ms.ToArray());
            return new MunkaidoTerminalDBNaploRekord(blp);
        }

        [Fact]
        public void StatusCardAndButtonRecords_FillTheirColumns()
        {
            // Status body: the first byte is expected as Riasztas, the fourth as Kepernyo and the
            // fifth as Gomb. The second and third bytes are 0 and not checked.
            var status = Rekord(enmLogTipus.MunkaidoTerminalStatusData, new byte[] { 1, 0, 0, 4, 2 });
            Assert.Equal(1, status.Riasztas);
            Assert.Equal(4, status.Kepernyo);
            Assert.Equal(2, status.Gomb);

            var card = new MemoryStream();
            // 8-byte card field with top byte 2 and number 0x1234. The 2-byte short 6 after it is
            // expected as MozgasJogcim.
            card.Write(BitConverter.GetBytes(0x0200000000001234UL), 0, 8);
            card.Write(BitConverter.GetBytes((short)6), 0, 2);
            var belepes = Rekord(enmLogTipus.Belepes, card.ToArray());
            Assert.Equal(0x1234L, belepes.KartyaSzam);
            Assert.Equal(6, belepes.MozgasJogcim);
            Assert.Equal(LogType.BELEPES, belepes.LogTipus);

            var gomb = Rekord(enmLogTipus.GombNyomas, new byte[] { 3 });
            Assert.Equal(3, gomb.Gomb);
            Assert.Equal(LogType.GOMB_BE, gomb.LogTipus);
        }
    }
}
