/*
 * Builds MultiRFIDReader log files byte by byte and reads them with LogFileWithFileId. Frame puts
 * a header in front of the records and adds two check bytes, a byte sum and an XOR, over the
 * header and the records. One test checks that a time-shift record moves the time of the status
 * record after it and that this status becomes LastStatusLog. The other checks that the empty-file
 * write index gives a damaged mark and no status.
 */
using System;
using System.IO;
using TalsaTix.Devices;
using TalsaTix.Devices.MultiRFIDReader;
using Xunit;

namespace Babilon.Tests.Devices.MultiRFIDReader
{
    public class MultiRFIDReaderLogFileTests
    {
        /// <summary>
        /// Layout: header bytes, sum byte, XOR byte, records. ReadIndex 3 and FileIndex 9 are
        /// fixed, and LogFileLength is the record byte count.
        /// </summary>
        private static byte[] Frame(ushort writeIndex, DateTime start, byte count, byte[] records)
        {
            var header = new LogFileHeaderWithFileId();
            header.WriteIndex = writeIndex;
            header.ReadIndex = 3;
            header.FileIndex = 9;
            header.DateTime = new MicroDateTime(start);
            header.LogFileCount = count;
            header.LogFileLength = (ushort)records.Length;
            byte[] h = header.ToBytes();

            // Both checks start at 0 and wrap modulo 256 because they are bytes. Header and
            // records are both included, so a change to either must change the check.
            byte sum = 0, xor = 0;
            foreach (byte b in h) { sum += b; xor ^= b; }
            foreach (byte b in records) { sum += b; xor ^= b; }

            var ms = new MemoryStream();
            ms.Write(h, 0, h.Length);
            ms.WriteByte(sum);
            ms.WriteByte(xor);
            ms.Write(records, 0, records.Length);
            return ms.ToArray();
        }

        [Fact]
        public void LogFile_StatusRecordAfterTimeShift_IsReadAndKeptAsLastStatus()
        {
            var start = new DateTime(2024, 5, 2, 8, 0, 0);
            var status = new MultiRFIDReaderStatusBasePacket { BelepesiAzonosito = 77, KartyaId = 12 };
            var ms = new MemoryStream();
            // Each record is a type byte and a seconds byte. MULTIIDO carries 30 and has no body.
            // The status record carries 2, and its expected time, start plus 32 s, shows that the
            // 30 is added to each later record's own offset.
            ms.WriteByte(LogTypes.MULTIIDO); ms.WriteByte(30);
            ms.WriteByte(LogTypes.RESP_LE_H); ms.WriteByte(2);
            byte[] body = status.ToBytes();
            ms.Write(body, 0, body.Length);

            var logFile = new LogFileWithFileId();
            logFile.FromBytes(Frame(3, start, 2, ms.ToArray()));

            Assert.Equal(0, logFile.Serult);
            // Two entries are expected: the time-shift record counts as a record as well as the
            // status.
            Assert.Equal(2, logFile.BaseLogArray.Length);
            var last = (MultiRFIDReaderStatusBasePacket)logFile.LastStatusLog.ILog;
            Assert.Equal(77u, last.BelepesiAzonosito);
            Assert.Equal(12, last.KartyaId);
            Assert.Equal(start.AddSeconds(32), logFile.LastStatusLog.DTDatumIdo);
        }

        [Fact]
        public void LogFile_EmptyFileCode_GivesNoRecords()
        {
            var logFile = new LogFileWithFileId();
            // The write index EMPTY_CODE with no records must give Serult 1 and leave
            // LastStatusLog null.
            logFile.FromBytes(Frame(LogFilesHandler.EMPTY_CODE, DateTime.Now, 0, new byte[0]));
            Assert.Equal(1, logFile.Serult);
            Assert.Null(logFile.LastStatusLog);
        }
    }
}
