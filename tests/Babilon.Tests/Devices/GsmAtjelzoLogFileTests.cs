/*
 * Builds a log file in memory and checks that LogFile parses it. FromBytes reads the file and sets
 * Serult, and Kibontas unpacks the events into LogEventArray with their times.
 */
using System;
using System.IO;
using TalsaTix.Devices;
using TalsaTix.Devices.GsmAtjelzo;
using Xunit;

namespace Babilon.Tests.Devices
{
    // A GSM átjelző log file: header, check bytes, then the events; a type 10 event moves the
    // time base of the events after it.
    public class GsmAtjelzoLogFileTests
    {
        /// <summary>
        /// Writes two events: type 10 carrying 300, then type 1 with 4 and two uint fields. The
        /// second event is expected at header time plus 304 seconds, that is, 300 from the first
        /// event plus its own 4.
        /// </summary>
        private static byte[] _logFile()
        {
            MemoryStream esemenyek = new MemoryStream();
            BinaryWriter ew = new BinaryWriter(esemenyek);
            ew.Write((byte)10);
            ew.Write((byte)0);
            ew.Write((ushort)300);
            ew.Write((byte)1);
            ew.Write((byte)4);
            ew.Write((uint)41);
            ew.Write((uint)6);
            ew.Flush();
            byte[] data = esemenyek.ToArray();

            MemoryStream fejlec = new MemoryStream();
            BinaryWriter hw = new BinaryWriter(fejlec);
            hw.Write((uint)2);
            hw.Write((uint)1);
            hw.Write(new MicroDateTime(2024, 5, 6, 7, 8, 9).ToBytes());
            hw.Write((byte)2);
            // The header's length field is taken from the event bytes just built, so it matches
            // them.
            hw.Write((ushort)data.Length);
            hw.Write((byte)3);
            hw.Flush();
            byte[] header = fejlec.ToArray();

            // The two check bytes start from fixed seeds and run over the header and then the
            // events: one is a byte sum wrapping at 256, the other a running XOR.
            byte crcL = 194, crcR = 179;
            foreach (byte b in header) { crcL += b; crcR ^= b; }
            foreach (byte b in data) { crcL += b; crcR ^= b; }

            MemoryStream file = new MemoryStream();
            BinaryWriter fw = new BinaryWriter(file);
            fw.Write(header);
            fw.Write(new byte[] { crcL, crcR });
            fw.Write(data);
            fw.Flush();
            return file.ToArray();
        }

        [Fact]
        public void LogFile_FromDevice_EventsReadWithOffsetTime()
        {
            LogFile logFile = new LogFile();
            logFile.FromBytes(_logFile());
            LogFile.Kibontas(logFile);

            Assert.Equal(0, logFile.Serult);
            Assert.Equal(2, logFile.LogEventArray.Length);
            LogEventBase reset = logFile.LogEventArray[1];
            Assert.Equal(1, reset.LogTipus);
            Assert.Equal(logFile.LogFileHeader.DTDatumIdo.AddSeconds(304), reset.DTDatumIdo);
            LogEventReset adat = Assert.IsType<LogEventReset>(reset.ILog);
            Assert.Equal(41u, adat.RekordId);
            Assert.Equal(6u, adat.InicializalasFileSorszam);
        }

        [Fact]
        public void LogFile_WrongCheckBytes_MarkedDamaged()
        {
            byte[] data = _logFile();
            // Flipping every bit of the first check byte, which sits right after the header, makes
            // the check fail, and Serult is expected to be 2.
            data[LogFileHeader.Size] ^= 0xFF;

            LogFile logFile = new LogFile();
            logFile.FromBytes(data);

            Assert.Equal(2, logFile.Serult);
        }
    }
}
