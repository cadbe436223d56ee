/*
 * Checks how InfopultDBNaploRekord spreads a read log packet into its columns: one status record
 * and one card record, each read with a 5-second offset, and one menu record. The packets come
 * from the Read and StatusBody helpers of InfopultBaseLogPacketTests, so these tests depend on
 * that class's framing.
 */
using System;
using System.IO;
using TalsaTix.Devices.Infopult;
using TalsaTix.HelperLibrary;
using Xunit;

namespace Babilon.Tests.Devices.Infopult
{
    public class InfopultDBNaploRekordTests
    {
        [Fact]
        public void StatusRecord_SecondLayout_StoresThirdChannelAndSpeed()
        {
            // StatusBody gets eight values. The first (500) is expected back as MMLiter1Analog,
            // the fifth (900) as MMLiter3Analog and the last (33) as MMFordulatKonvertalt, while
            // the record time is asserted as Start plus 4 seconds.
            BaseLogPacket v5 = InfopultBaseLogPacketTests.Read(Enum_LOG_TIPUS.INFO_STATUS, 5, InfopultBaseLogPacketTests.StatusBody(500, 0, 0, 0, 900, 0, 0, 33));
            var rekord = new InfopultDBNaploRekord(v5);
            Assert.Equal(InfopultBaseLogPacketTests.Start.AddSeconds(4), rekord.DatumIdo);
            Assert.Equal(500, Convert.ToInt32(rekord.MMLiter1Analog));
            Assert.Equal(900, Convert.ToInt32(rekord.MMLiter3Analog));
            Assert.Equal(33, Convert.ToInt32(rekord.MMFordulatKonvertalt));
        }

        [Fact]
        public void CardAndMenuRecords_AreStoredWithTheirFields()
        {
            // Little-endian 8-byte card field: the top byte 0x05 comes back as KartyaSzabvany and
            // the low bits 0x12345678 as KartyaSzam.
            byte[] card = BitConverter.GetBytes(0x0500000012345678UL);
            var kartya = new InfopultDBNaploRekord(InfopultBaseLogPacketTests.Read(Enum_LOG_TIPUS.KARTYA_BEOLVASAS, 5, card));
            Assert.Equal(0x12345678L, Convert.ToInt64(kartya.KartyaSzam));
            Assert.Equal(5, Convert.ToInt32(kartya.KartyaSzabvany));

            // 0x3A is 58, that is 3×16+10, so the low nibble 10 is expected as Menu1, the high
            // nibble 3 as Menu2, and the second byte 2 as Gomb.
            var menu = new InfopultDBNaploRekord(InfopultBaseLogPacketTests.Read(Enum_LOG_TIPUS.MENU_VALASZTAS, 5, new byte[] { 0x3A, 2 }));
            Assert.Equal(10, Convert.ToInt32(menu.Menu1));
            Assert.Equal(3, Convert.ToInt32(menu.Menu2));
            Assert.Equal(2, Convert.ToInt32(menu.Gomb));
        }
    }
}
