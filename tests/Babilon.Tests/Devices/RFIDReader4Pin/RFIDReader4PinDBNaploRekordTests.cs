/*
 * Builds single log packets for RFIDReader4Pin from the generic log types and checks the columns
 * that RFIDReader4PinDBNaploRekord fills for a log reset, a full status and a card entry.
 */
using System;
using System.IO;
using TalsaTix.Devices;
using TalsaTix.Devices.RFIDReader4Pin;
using Xunit;

namespace Babilon.Tests.Devices.RFIDReader4Pin
{
    public class RFIDReader4PinDBNaploRekordTests
    {
        private static readonly DateTime Start = new DateTime(2024, 7, 1, 6, 30, 0);

        /// <summary>
        /// Each record is framed with a seconds offset of 1, so DatumIdo is Start + 1 s.
        /// </summary>
        private static RFIDReader4PinDBNaploRekord Rekord(byte type, byte[] body)
        {
            var ms = new MemoryStream();
            ms.WriteByte(type);
            ms.WriteByte(1);
            ms.Write(body, 0, body.Length);
            var blp = new BaseLogPacket(type, Start, 0);
            blp.FromBytes(ms.ToArray());
            return new RFIDReader4PinDBNaploRekord(blp);
        }

        [Fact]
        public void EachStoredKind_FillsItsColumns()
        {
            // The reset record's RekordId is expected as ParancsRekordId.
            var reset = new PacketResetLog { RekordId = 41, InicializalasFileSorszam = 3 };
            var r = Rekord(LogType.GenericLogType.NaploTorles, reset.ToBytes());
            Assert.Equal(41u, r.ParancsRekordId);
            Assert.Equal(Start.AddSeconds(1), r.DatumIdo);

            // Status bytes in order: Riasztas 2, Hiba 1, then 0x18, which sets bits 3 and 4. Both
            // IsRele and IsIn1 are asserted true for that byte.
            var status = Rekord(LogType.GenericLogType.FullStatus, new byte[] { 0x02, 0x01, 0x18 });
            Assert.Equal(2, status.Riasztas);
            Assert.Equal(1, status.Hiba);
            Assert.True(status.IsRele);
            Assert.True(status.IsIn1);

            // Top byte 3 and number 0xABCDEF. An ISONA record is stored with LogTipus BELEPES.
            var card = Rekord(LogType.GenericLogType.ISONA, BitConverter.GetBytes(0x0300000000ABCDEFUL));
            Assert.Equal(0xABCDEFL, card.KartyaSzam);
            Assert.Equal(LogType.BELEPES, card.LogTipus);
        }
    }
}
