/*
 * Checks that BaseLogPacket picks the status record layout by the software version passed in.
 * Version 4 gives InfopultFullStatusPacket and version 5 the longer InfopultFullStatusPacket2.
 * GetSize is the two leading bytes plus that layout's Size.
 */
using System;
using System.IO;
using TalsaTix.Devices.Infopult;
using TalsaTix.HelperLibrary;
using Xunit;

namespace Babilon.Tests.Devices.Infopult
{
    public class InfopultBaseLogPacketTests
    {
        internal static readonly DateTime Start = new DateTime(2024, 6, 1, 9, 0, 0);

        internal static BaseLogPacket Read(Enum_LOG_TIPUS type, byte szoftverVerzio, byte[] body)
        {
            var ms = new MemoryStream();
            ms.WriteByte((byte)type);
            // The test expects DTDatumIdo at Start plus 4 seconds, matching this byte.
            ms.WriteByte(4);
            ms.Write(body, 0, body.Length);
            var blp = new BaseLogPacket((byte)type, Start, 0, szoftverVerzio);
            blp.FromBytes(ms.ToArray());
            return blp;
        }

        /// <summary>Status body as the device sends it: alarm, error, state, then ushort channels.</summary>
        internal static byte[] StatusBody(params ushort[] channels)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write((byte)1);
            bw.Write((byte)0);
            bw.Write((short)0);
            foreach (ushort c in channels) bw.Write(c);
            bw.Flush();
            return ms.ToArray();
        }

        [Fact]
        public void StatusRecord_LayoutFollowsSoftwareVersion()
        {
            // Version 4 reads four channels, and the first is MMLiter1Analog.
            BaseLogPacket v4 = Read(Enum_LOG_TIPUS.INFO_STATUS, 4, StatusBody(500, 0, 0, 0));
            var got4 = Assert.IsType<InfopultFullStatusPacket>(v4.ILog);
            Assert.Equal(2 + InfopultFullStatusPacket.Size, v4.GetSize());
            Assert.Equal(500, got4.MMLiter1Analog);

            // Version 5 reads eight channels: the fifth, 900, is MMLiter3Analog and the eighth,
            // 33, is MMFordulatKonvertalt.
            BaseLogPacket v5 = Read(Enum_LOG_TIPUS.INFO_STATUS, 5, StatusBody(500, 0, 0, 0, 900, 0, 0, 33));
            var got5 = Assert.IsType<InfopultFullStatusPacket2>(v5.ILog);
            Assert.Equal(2 + InfopultFullStatusPacket2.Size, v5.GetSize());
            Assert.Equal(900, got5.MMLiter3Analog);
            Assert.Equal(33, got5.MMFordulatKonvertalt);
            Assert.Equal(Start.AddSeconds(4), v5.DTDatumIdo);
        }
    }
}
