/*
 * Reads and writes the binary packets of a tracking device. A log read response starts with a
 * two-byte write index and hands the remaining bytes to LogFile. LogFile reads a header, a
 * two-byte checksum and the records that follow it. It records a damaged file in Serult when the
 * write index is 0xFFFF or when the checksum does not match. The status packets split five
 * bit-packed bytes into change-notifying properties and then read a GPS packet. The extended
 * variants add a signed byte, and in the second variant a 16-bit value, after the base bytes.
 * Refresh and Copy copy every property between instances, and FillDataList pushes values into a
 * DataList by fixed index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Threading;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Xml.Linq;
using Newtonsoft.Json;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;

namespace TalsaTix.Devices.Kullancs {
    // ================================================================================================================
    // ==== Log olvasás válasz req ====================================================================================
    // ================================================================================================================

    public class LogReadResponse : IPacket {
        /// <summary>
        /// Matches the two-byte write index that comes before the log file data; GetSize and
        /// FromBytes use the literal 2 for the same length.
        /// </summary>
        public const int Size = 2;

        /// <summary>
        /// Kept as a field because FromBytes passes it by ref to Packets.ReadFromReader.
        /// </summary>
        private ushort _writeIndex;
        private LogFile _logFile;
        /// <summary>
        /// FromBytes assigns the caller's array here directly, so this is the same array object and
        /// not a separate copy.
        /// </summary>
        public byte[] Adat;

        /// <summary>
        /// Starts with an empty LogFile so that GetSize and GetSizeFromBytes can run before any
        /// parse.
        /// </summary>
        public LogReadResponse() {
            LogFile = new LogFile();
        }

        public ushort WriteIndex {
            get {
                return _writeIndex;
            }
            set {
                _writeIndex = value;
            }
        }

        public LogFile LogFile {
            get {
                return _logFile;
            }
            set {
                _logFile = value;
            }
        }

        /// <summary>
        /// Two bytes for the write index plus the current LogFile size; with an empty LogFile this
        /// is 2 + 15 = 17.
        /// </summary>
        public int GetSize() {
            return (LogFile.GetSize() + 2);
        }

        /// <summary>
        /// FromBytes uses this as its minimum length. It is computed from the LogFile held at call
        /// time, which is replaced only later in FromBytes.
        /// </summary>
        public int GetSizeFromBytes() {
            return (LogFile.GetSize() + 2);
        }

        public byte[] ToBytes() {
            // BinaryWriter writes the ushort in little-endian order, followed by the serialized
            // log file.
            using (MemoryStream ms = new MemoryStream(GetSize())) {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(WriteIndex);
                bw.Write(LogFile.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The first two bytes are the write index, and everything after them goes to LogFile. For
        /// example, a 40-byte buffer passes 38 bytes to LogFile.FromBytes.
        /// </summary>
        public void FromBytes(byte[] data) {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);
                // The BlockCopy below starts at offset 2, which assumes this read used exactly the
                // two bytes of the ushort.
                Packets.ReadFromReader(br, ref _writeIndex);

                var logFileData = new byte[data.Length - 2];
                Buffer.BlockCopy(data, 2, logFileData, 0, data.Length - 2);

                // A fresh LogFile is created so that records, LastStatusLog and Serult from an
                // earlier parse do not carry over.
                LogFile = new LogFile();
                LogFile.FromBytes(logFileData);
            }
        }
    }

    // ================================================================================================================
    // ==== Log olvasás ===============================================================================================
    // ================================================================================================================

    public class LogFile : IPacket {
        public const int Size = 2;

        private LogFileHeader _logFileHeader;
        /// <summary>
        /// Byte 0 is an additive sum and byte 1 is an XOR of the header and record bytes;
        /// _checkDataCRC compares both.
        /// </summary>
        private byte[] _crc;
        private BaseLogPacket[] _baseLogArray;
        /// <summary>
        /// Raw record bytes copied out of the buffer. They are used only for the checksum, while
        /// the records themselves are parsed from the stream.
        /// </summary>
        private byte[] _rekordData;
        public byte[] Adat;

        /// <summary>
        /// With these defaults GetSize returns 15 and Serult reports an undamaged file until
        /// FromBytes says otherwise.
        /// </summary>
        public LogFile() {
            _logFileHeader = new LogFileHeader();
            _baseLogArray = new BaseLogPacket[0];
            _rekordData = new byte[0];
            _crc = new byte[2];
            Serult = 0;
            Adat = new byte[0];
        }

        public LogFileHeader LogFileHeader {
            get {
                return _logFileHeader;
            }
            set {
                _logFileHeader = value;
            }
        }

        public byte[] CRC {
            get {
                return _crc;
            }
            set {
                _crc = value;
            }
        }

        public BaseLogPacket[] BaseLogArray {
            get {
                return _baseLogArray;
            }
            set {
                _baseLogArray = value;
            }
        }

        public byte[] RekordData {
            get {
                return _rekordData;
            }
            set {
                _rekordData = value;
            }
        }

        /// <summary>
        /// Holds the last parsed record whose id is 0x01, 0x05 or 0x06. It stays null on a fresh
        /// instance when no such record appears.
        /// </summary>
        public BaseLogPacket LastStatusLog { get; set; }

        /// <summary>
        /// 0 means no damage was found, 1 means the header write index was 0xFFFF, and 2 means the
        /// checksum did not match.
        /// </summary>
        public byte Serult { get; set; }


        public uint Sorszam { get; set; }
        public uint RekordId { get; set; }

        public string GetAdatString() {
            return Packets.GetHexStringFromByteArray(Adat);
        }

        /// <summary>
        /// A fixed 15 plus the size of each record in BaseLogArray; for example, three 10-byte
        /// records give 45.
        /// </summary>
        public int GetSize() {
            int logArraySize = 0;
            foreach (var baseLog in BaseLogArray) {
                logArraySize += baseLog.GetSize();
            }

            return (15 + logArraySize);
        }

        /// <summary>
        /// FromBytes uses this as its minimum. It is computed from the BaseLogArray held before the
        /// new records are parsed.
        /// </summary>
        public int GetSizeFromBytes() {
            int logArraySize = 0;
            foreach (var baseLog in BaseLogArray) {
                logArraySize += baseLog.GetSize();
            }

            return (15 + logArraySize);
        }

        /// <summary>
        /// Writes the header bytes, then the CRC bytes as stored, then each record in order. The
        /// checksum is not recomputed here.
        /// </summary>
        public byte[] ToBytes() {
            using (MemoryStream ms = new MemoryStream(GetSize())) {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(LogFileHeader.ToBytes());
                bw.Write(CRC);
                foreach (var log in BaseLogArray) {
                    bw.Write(log.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data) {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);

                // The header's WriteIndex, LogFileLength, LogFileCount and DateTime control every
                // step below.
                Packets.ReadFromReader(br, LogFileHeader);

                // A write index of 0xFFFF marks the file as damaged. The method then returns
                // before reading the CRC or any records, so RekordData and BaseLogArray keep their
                // earlier values.
                if (LogFileHeader.WriteIndex == 0xFFFF) {
                    Serult = 1;
                    return;
                }

                Packets.ReadFromReader(br, ref _crc);
                // Records begin after the header and the two CRC bytes; for a 13-byte header, for
                // example, they start at offset 15.
                long rekordOffset = LogFileHeader.GetSize() + 2;
                long rekordLength = (long)LogFileHeader.LogFileLength;
                long rekordCount = (long)LogFileHeader.LogFileCount;
                // Both counts must fit into the bytes left after the offset. Each record takes at
                // least its id byte, so the count is capped by the same remainder.
                if (rekordLength < 0 || rekordLength > data.Length - rekordOffset) throw new PacketException("A 'data' mérete túl kicsi.");
                if (rekordCount < 0 || rekordCount > data.Length - rekordOffset) throw new PacketException("A 'data' mérete túl kicsi.");
                RekordData = new byte[LogFileHeader.LogFileLength];
                // The record area is copied for the checksum only. The reader keeps its own
                // position after the CRC for the record parsing below.
                Buffer.BlockCopy(data, LogFileHeader.GetSize() + 2, RekordData, 0, (int)LogFileHeader.LogFileLength);
                BaseLogArray = new BaseLogPacket[LogFileHeader.LogFileCount];
                for (int i = 0; i < BaseLogArray.Length; i++) {
                    // Peeks at the record id and then steps back one byte, so that BaseLogPacket
                    // reads its whole record including the id.
                    var packetId = br.ReadByte();
                    br.BaseStream.Seek(-1, SeekOrigin.Current);

                    // The id chooses the record's kind, and the header timestamp is passed along
                    // with it.
                    var baseLog = new BaseLogPacket(packetId, LogFileHeader.DateTime.ToDateTime());
                    Packets.ReadFromReader(br, baseLog);
                    BaseLogArray[i] = baseLog;
                    // Each later record with one of these ids replaces the earlier one, so the
                    // last one in the file wins.
                    if (packetId == 0x01) LastStatusLog = baseLog;
                    else if (packetId == 0x05) LastStatusLog = baseLog;
                    else if (packetId == 0x06) LastStatusLog = baseLog;
                }
                // The returned bool is not used here; a mismatch shows up only as Serult = 2.
                _checkDataCRC();
            }
        }

        /// <summary>
        /// A CRC-k helyességének az ellenőrzése
        /// </summary>
        private bool _checkDataCRC() {
            // Byte arithmetic wraps modulo 256. For the bytes 0x10 and 0xF5 the sum is 0x05 and
            // the XOR is 0xE5, and these must equal CRC[0] and CRC[1].
            byte crc = 0;
            byte xor = 0;
            for (int i = 0; i < LogFileHeader.Adat.Length; i++) {
                crc += LogFileHeader.Adat[i];
                xor ^= LogFileHeader.Adat[i];
            }

            for (int i = 0; i < RekordData.Length; i++) {
                crc += RekordData[i];
                xor ^= RekordData[i];
            }

            if ((CRC[0] != crc) || (CRC[1] != xor)) {
                Serult = 2; // sérült az állomány
                return false;
            }
            return true;
        }
    }

    // ================================================================================================================
    // ==== Kullancs statusz packet ===================================================================================
    // ================================================================================================================

    public class KullancsStatusBasePacket : EntityBase, ILog, IPacket {
        /// <summary>
        /// Counts the five bit-packed status bytes that come before the GPS packet; GetSize and
        /// GetSizeFromBytes add the literal 5.
        /// </summary>
        public const int MinSize = 5;
        public const int Size = 5;

        /// <summary>
        /// Raw byte: the low 7 bits become AkkumulatorSzintSzazalek and bit 7 becomes Tap. It is a
        /// public field so FromBytes can pass it by ref, and it raises no change notification.
        /// </summary>
        public byte AkkumulatorSzintSzazalekTap;

        /// <summary>
        /// Raw byte: bits 0–4 give GSMTerero (0–31), bit 5 gives GSMPowerOn, bit 6 gives
        /// GSMConnectionActive and bit 7 gives GPRSConnectionActive.
        /// </summary>
        private byte _gsmStatusz;
        /// <summary>
        /// Raw byte: the low 7 bits become Sebesseg and bit 7 becomes IsTeruletFigyeles.
        /// </summary>
        public byte SebessegEsTeruletFigyeles;
        private byte _gyorsulasEsMegszakitas;

        /// <summary>
        /// Bit mask; _setErrorString turns bits 0x01 to 0x10 into text lines.
        /// </summary>
        private byte _error;
        private string _errorString;

        private byte _akkumulatorSzintSzazalek;
        private byte _tap;

        private byte _sebesseg;

        private byte _gsmTerero;
        private byte _gsmTereroSzazalek;

        private byte _gsmPowerOn;
        private byte _gsmConnectionActive;
        private byte _gprsConnectionActive;

        private byte _gyorsulas;
        private byte _gyorsulasMegszakitas;

        private bool _isTeruletFigyeles;
        private string _isTeruletFigyelesString;

        /// <summary>
        /// GPSPacket is created here because GetSize, ToBytes and FromBytes all use it; Adat starts
        /// as a 15-byte zero buffer.
        /// </summary>
        public KullancsStatusBasePacket() {
            IsTeruletFigyelesString = "";
            ErrorString = "";

            GPSPacket = new GPSPacket();

            Adat = new byte[15];

        }

        public KullancsStatusBasePacket(DataRow dr)
            : this() {
            // The ADAT_STRING column holds the packet as hex text, which is turned back into bytes
            // and parsed.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        /// <summary>
        /// This setter, like the other wrapped ones, calls OnPropertyChanged only when the value
        /// actually changes, so a Refresh with equal data raises no notifications.
        /// </summary>
        public byte GSMStatusz {
            get { return _gsmStatusz; }
            set {
                if (_gsmStatusz != value) {
                    _gsmStatusz = value;
                    OnPropertyChanged("GSMStatusz");
                }
            }
        }

        public byte GyorsulasEsMegszakitas {
            get { return _gyorsulasEsMegszakitas; }
            set {
                if (_gyorsulasEsMegszakitas != value) {
                    _gyorsulasEsMegszakitas = value;
                    OnPropertyChanged("GyorsulasEsMegszakitas");
                }
            }
        }

        public byte Error {
            get { return _error; }
            set {
                if (_error != value) {
                    _error = value;
                    OnPropertyChanged("Error");
                }
            }
        }

        public byte AkkumulatorSzintSzazalek {
            get { return _akkumulatorSzintSzazalek; }
            set {
                if (_akkumulatorSzintSzazalek != value) {
                    _akkumulatorSzintSzazalek = value;
                    OnPropertyChanged("AkkumulatorSzintSzazalek");
                }
            }
        }

        public byte Tap {
            get { return _tap; }
            set {
                if (_tap != value) {
                    _tap = value;
                    OnPropertyChanged("Tap");
                }
            }
        }

        public byte Sebesseg {
            get { return _sebesseg; }
            set {
                if (_sebesseg != value) {
                    _sebesseg = value;
                    OnPropertyChanged("Sebesseg");
                }
            }
        }


        public byte GSMTerero {
            get { return _gsmTerero; }
            set {
                if (_gsmTerero != value) {
                    _gsmTerero = value;
                    OnPropertyChanged("GSMTerero");
                }
            }
        }

        public byte GSMPowerOn {
            get { return _gsmPowerOn; }
            set {
                if (_gsmPowerOn != value) {
                    _gsmPowerOn = value;
                    OnPropertyChanged("GSMPowerOn");
                }
            }
        }

        public byte GSMConnectionActive {
            get { return _gsmConnectionActive; }
            set {
                if (_gsmConnectionActive != value) {
                    _gsmConnectionActive = value;
                    OnPropertyChanged("GSMConnectionActive");
                }
            }
        }

        public byte GPRSConnectionActive {
            get { return _gprsConnectionActive; }
            set {
                if (_gprsConnectionActive != value) {
                    _gprsConnectionActive = value;
                    OnPropertyChanged("GPRSConnectionActive");
                }
            }
        }

        public byte Gyorsulas {
            get { return _gyorsulas; }
            set {
                if (_gyorsulas != value) {
                    _gyorsulas = value;
                    OnPropertyChanged("Gyorsulas");
                }
            }
        }

        public byte GyorsulasMegszakitas {
            get { return _gyorsulasMegszakitas; }
            set {
                if (_gyorsulasMegszakitas != value) {
                    _gyorsulasMegszakitas = value;
                    OnPropertyChanged("GyorsulasMegszakitas");
                }
            }
        }

        public string ErrorString {
            get { return _errorString; }
            set {
                if (_errorString != value) {
                    _errorString = value;
                    OnPropertyChanged("ErrorString");
                }
            }
        }

        public byte GSMTereroSzazalek {
            get {
                return _gsmTereroSzazalek;
            }
            set {
                if (_gsmTereroSzazalek != value) {
                    _gsmTereroSzazalek = value;
                    OnPropertyChanged("GSMTereroSzazalek");
                }
            }
        }

        public bool IsTeruletFigyeles {
            get { return _isTeruletFigyeles; }
            set {
                if (_isTeruletFigyeles != value) {
                    _isTeruletFigyeles = value;
                    OnPropertyChanged("IsTeruletFigyeles");
                }
            }
        }

        public string IsTeruletFigyelesString {
            get { return _isTeruletFigyelesString; }
            set {
                if (_isTeruletFigyelesString != value) {
                    _isTeruletFigyelesString = value;
                    OnPropertyChanged("IsTeruletFigyelesString");
                }
            }
        }

        public GPSPacket GPSPacket { get; set; }

        /// <summary>
        /// After FromBytes this is the array that was passed in; Refresh replaces it with its own
        /// copy.
        /// </summary>
        public byte[] Adat { get; set; }
        public override string ToString() {
            // Nine semicolon-separated fields, the last being the GPS CSV text; Error and
            // GSMTereroSzazalek are not included.
            return string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}", AkkumulatorSzintSzazalek, Tap, GSMTerero, GSMPowerOn, GSMConnectionActive, GPRSConnectionActive, Sebesseg, Gyorsulas, GPSPacket.ToStringCsv());
        }

        /// <summary>
        /// Copies the raw bytes and the derived values through the setters, so bound views get
        /// notified. Adat is copied element by element. GPSPacket is refreshed in place, so
        /// references to the existing GPS object stay valid.
        /// </summary>
        public virtual void Refresh(KullancsStatusBasePacket sbp) {
            AkkumulatorSzintSzazalekTap = sbp.AkkumulatorSzintSzazalekTap;
            GSMStatusz = sbp.GSMStatusz;
            SebessegEsTeruletFigyeles = sbp.SebessegEsTeruletFigyeles;
            Sebesseg = sbp.Sebesseg;
            GyorsulasEsMegszakitas = sbp.GyorsulasEsMegszakitas;
            Gyorsulas = sbp.Gyorsulas;
            GyorsulasMegszakitas = sbp.GyorsulasMegszakitas;
            Error = sbp.Error;

            ErrorString = sbp.ErrorString;

            AkkumulatorSzintSzazalek = sbp.AkkumulatorSzintSzazalek;
            Tap = sbp.Tap;
            GSMTerero = sbp.GSMTerero;
            GSMTereroSzazalek = sbp.GSMTereroSzazalek;

            GSMPowerOn = sbp.GSMPowerOn;
            GSMConnectionActive = sbp.GSMConnectionActive;
            GPRSConnectionActive = sbp.GPRSConnectionActive;

            IsTeruletFigyeles = sbp.IsTeruletFigyeles;
            IsTeruletFigyelesString = sbp.IsTeruletFigyelesString;

            Adat = new byte[sbp.Adat.Length];
            for (int i = 0; i < Adat.Length; i++) {
                Adat[i] = sbp.Adat[i];
            }
            GPSPacket.Refresh(sbp.GPSPacket);
        }

        /// <summary>
        /// Copy goes through the virtual Refresh, so each subclass override returns its own type
        /// filled with all of its fields.
        /// </summary>
        public virtual KullancsStatusBasePacket Copy() {
            var kullancsStatusBasePacket = new KullancsStatusBasePacket();
            kullancsStatusBasePacket.Refresh(this);
            return kullancsStatusBasePacket;
        }

        /// <summary>
        /// Feltölti a paraméter listát a kullancs státusz adataival
        /// 
        /// Error
        /// Battery
        /// TempSensorStatus
        /// GsmSignalPercent
        /// GsmPowerOn
        /// GsmConnectionActive
        /// GprsConnectionActive
        /// Speed
        /// Acceleration
        /// AccelerationInterrupt
        /// GPS->Type;
        /// GPS->Latitude
        /// GPS->Longitude
        /// GPS->SatellitesCount
        /// GPS->Speed        
        /// </summary>
        public virtual void FillDataList(DataList dl) {
            // The index of each DataList entry fixes which value it receives. Entries past 14 are
            // left alone here, and a shorter list simply stops early.
            for (int i = 0; i < dl.DataCount; i++) {
                switch (i) {
                    case 0: { dl.DictDatas[i].Value = Error; break; }
                    case 1: { dl.DictDatas[i].Value = AkkumulatorSzintSzazalek; break; }
                    case 2: { dl.DictDatas[i].Value = Tap; break; }
                    case 3: { dl.DictDatas[i].Value = GSMTereroSzazalek; break; }
                    case 4: { dl.DictDatas[i].Value = GSMPowerOn; break; }
                    case 5: { dl.DictDatas[i].Value = GSMConnectionActive; break; }
                    case 6: { dl.DictDatas[i].Value = GPRSConnectionActive; break; }
                    case 7: { dl.DictDatas[i].Value = Sebesseg; break; }
                    case 8: { dl.DictDatas[i].Value = Gyorsulas; break; }
                    case 9: { dl.DictDatas[i].Value = GyorsulasMegszakitas; break; }
                    case 10: { dl.DictDatas[i].Value = GPSPacket.Statusz; break; }
                    case 11: { dl.DictDatas[i].Value = GPSPacket.SzelessegDouble; break; }
                    case 12: { dl.DictDatas[i].Value = GPSPacket.HosszusagDouble; break; }
                    case 13: { dl.DictDatas[i].Value = GPSPacket.MuholdakSzama; break; }
                    case 14: { dl.DictDatas[i].Value = GPSPacket.Sebesseg; break; }
                }
            }
        }

        public uint GetError() {
            return Error;
        }

        /// <summary>
        /// Each byte.Parse throws if a column is not numeric or is above 255. Error must be set
        /// before _setErrorString, which reads _error. Adat and the raw packed bytes are not
        /// touched.
        /// </summary>
        public virtual void FromDataRow(DataRow dr) {
            Error = byte.Parse(dr["HIBA"].ToString());
            _setErrorString();
            AkkumulatorSzintSzazalek = byte.Parse(dr["AKKU_SZINT_SZAZALEK"].ToString());
            Tap = byte.Parse(dr["TAP"].ToString());
            GSMTerero = byte.Parse(dr["GSM_TERERO"].ToString());
            // Scales the 0–31 level to a percentage and truncates it, so 20 becomes 64.5 and is
            // stored as 64.
            GSMTereroSzazalek = (byte)(GSMTerero * 100.0 / 31.0);
            GSMPowerOn = byte.Parse(dr["GSM_BEKAPCSOLVA"].ToString());
            GSMConnectionActive = byte.Parse(dr["GSM_KAPCSOLAT_AKTIV"].ToString());
            GPRSConnectionActive = byte.Parse(dr["GPRS_KAPCSOLAT_AKTIV"].ToString());
            Sebesseg = byte.Parse(dr["SEBESSEG"].ToString());
            Gyorsulas = byte.Parse(dr["GYORSULAS"].ToString());
            GyorsulasMegszakitas = byte.Parse(dr["GYORSULAS_MEGSZAKITAS"].ToString());
            GPSPacket.FromDataRow(dr);
        }

        /// <summary>
        /// Appends one line per set bit in bit order. For example, 0x05 gives the 0x01 and 0x04
        /// lines. The final Remove cuts one character from the end, where AppendLine left its line
        /// ending.
        /// </summary>
        private void _setErrorString() {
            StringBuilder sb = new StringBuilder();
            if ((_error & 0x01) > 0) sb.AppendLine("I2C hiba");
            if ((_error & 0x02) > 0) sb.AppendLine("Gombnyomás hiba");
            if ((_error & 0x04) > 0) sb.AppendLine("Terület elhagyása");
            if ((_error & 0x08) > 0) sb.AppendLine("Területfigyelés bekapcsolva és mozog az eszköz");
            if ((_error & 0x10) > 0) sb.AppendLine("Hőmérő hiba");

            ErrorString = sb.ToString();

            if (ErrorString.Length > 0) ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        /// <summary>
        /// Five status bytes plus the GPS packet's own size.
        /// </summary>
        public virtual int GetSize() {
            return 5 + GPSPacket.GetSize();
        }

        public virtual int GetSizeFromBytes() {
            return 5 + GPSPacket.GetSize();
        }

        /// <summary>
        /// Serializes the raw packed bytes, not the derived properties. Changing Sebesseg or Tap
        /// through their setters therefore does not change the output unless the raw byte is
        /// updated too. ToArray returns only the bytes that were written.
        /// </summary>
        public virtual byte[] ToBytes() {
            using (MemoryStream ms = new MemoryStream(GetSize())) {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(AkkumulatorSzintSzazalekTap);
                bw.Write(GSMStatusz);
                bw.Write(SebessegEsTeruletFigyeles);
                bw.Write(GyorsulasEsMegszakitas);
                bw.Write(Error);
                bw.Write(GPSPacket.ToBytes());
                bw.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The order of the reads follows the wire layout: four packed bytes, the error byte, then
        /// the GPS packet. The minimum of 15 bytes is checked up front.
        /// </summary>
        public virtual void FromBytes(byte[] data) {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < 15) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref AkkumulatorSzintSzazalekTap);
                // For a raw value of 0xC8, the percentage is 0x48 = 72 and Tap is 1.
                AkkumulatorSzintSzazalek = (byte)(AkkumulatorSzintSzazalekTap & 0x7F);
                Tap = (AkkumulatorSzintSzazalekTap & 0x80) > 0 ? (byte)1 : (byte)0;

                Packets.ReadFromReader(br, ref _gsmStatusz);
                // For a raw value of 0xB4, GSMTerero is 20 (64 percent), GSMPowerOn is 1,
                // GSMConnectionActive is 0 and GPRSConnectionActive is 1.
                GSMTerero = (byte)(GSMStatusz & 0x1F);
                GSMTereroSzazalek = (byte)(GSMTerero * 100.0 / 31.0);
                GSMPowerOn = (GSMStatusz & 0x20) > 0 ? (byte)1 : (byte)0;
                GSMConnectionActive = (GSMStatusz & 0x40) > 0 ? (byte)1 : (byte)0;
                GPRSConnectionActive = (GSMStatusz & 0x80) > 0 ? (byte)1 : (byte)0;

                Packets.ReadFromReader(br, ref SebessegEsTeruletFigyeles);
                Sebesseg = (byte)(SebessegEsTeruletFigyeles & 0x7F);
                // For a raw value of 0x85, Sebesseg is 5, IsTeruletFigyeles is true and the string
                // is "Igen".
                IsTeruletFigyeles = (SebessegEsTeruletFigyeles & 0x80) > 0 ? true : false;
                IsTeruletFigyelesString = IsTeruletFigyeles == true ? "Igen" : "Nem";

                Packets.ReadFromReader(br, ref _gyorsulasEsMegszakitas);
                // Acceleration is the low 7 bits and bit 7 is the interrupt flag. It is also
                // written to the field directly, so no change
                // notification is raised for Gyorsulas.
                _gyorsulas = (byte)(_gyorsulasEsMegszakitas & 0x7F);
                GyorsulasMegszakitas = (_gyorsulasEsMegszakitas & 0x80) > 0 ? (byte)1 : (byte)0;

                // Read straight into the field, so the Error setter raises no notification; the
                // ErrorString assignment in _setErrorString does raise one.
                Packets.ReadFromReader(br, ref _error);
                // The GPS packet reads the rest of its bytes from the same reader, right after the
                // error byte.
                Packets.ReadFromReader(br, GPSPacket);
                _setErrorString();
            }

            // Set only after a successful parse. If the parse throws, Adat keeps its old value
            // even though some fields were already overwritten.
            Adat = data;
        }
    }

    public class KullancsStatusBaseExtendedPacket : KullancsStatusBasePacket {
        /// <summary>
        /// One extra signed byte, Homerseklet, follows the base packet.
        /// </summary>
        public const int BaseSize = 1;

        private sbyte _homerseklet;

        /// <summary>
        /// Replaces the base constructor's 15-byte placeholder with an empty array.
        /// </summary>
        public KullancsStatusBaseExtendedPacket() : base() {
            Adat = new byte[0];
        }

        public KullancsStatusBaseExtendedPacket(DataRow dr)
            : this() {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public sbyte Homerseklet {
            get { return _homerseklet; }
            set {
                if (_homerseklet != value) {
                    _homerseklet = value;
                    OnPropertyChanged("Homerseklet");

                }
            }
        }

        public override string ToString() {
            return base.ToString();
        }

        /// <summary>
        /// The cast throws InvalidCastException when the argument is not this extended type. The
        /// same fields as the base Refresh are copied, plus Homerseklet, and Adat ends up as an
        /// independent copy.
        /// </summary>
        public override void Refresh(KullancsStatusBasePacket s) {
            var ts = (KullancsStatusBaseExtendedPacket)s;
            AkkumulatorSzintSzazalekTap = ts.AkkumulatorSzintSzazalekTap;
            GSMStatusz = ts.GSMStatusz;
            SebessegEsTeruletFigyeles = ts.SebessegEsTeruletFigyeles;
            Sebesseg = ts.Sebesseg;
            GyorsulasEsMegszakitas = ts.GyorsulasEsMegszakitas;
            Gyorsulas = ts.Gyorsulas;
            GyorsulasMegszakitas = ts.GyorsulasMegszakitas;
            Error = ts.Error;

            ErrorString = ts.ErrorString;

            AkkumulatorSzintSzazalek = ts.AkkumulatorSzintSzazalek;
            Tap = ts.Tap;
            GSMTerero = ts.GSMTerero;
            GSMTereroSzazalek = ts.GSMTereroSzazalek;

            GSMPowerOn = ts.GSMPowerOn;
            GSMConnectionActive = ts.GSMConnectionActive;
            GPRSConnectionActive = ts.GPRSConnectionActive;

            IsTeruletFigyeles = ts.IsTeruletFigyeles;
            IsTeruletFigyelesString = ts.IsTeruletFigyelesString;

            Adat = ts.Adat;
            GPSPacket.Refresh(ts.GPSPacket);

            Homerseklet = ts.Homerseklet;

            Adat = new byte[ts.Adat.Length];
            for (int i = 0; i < Adat.Length; i++) {
                Adat[i] = ts.Adat[i];
            }
        }

        public override KullancsStatusBasePacket Copy() {
            var kullancsStatusBaseExPacket = new KullancsStatusBaseExtendedPacket();
            kullancsStatusBaseExPacket.Refresh(this);
            return kullancsStatusBaseExPacket;
        }

        public override void FillDataList(DataList dl) {
            base.FillDataList(dl);
            // Index 15 is filled only when the list has more than 15 entries.
            if (dl.DataCount > 15) dl.DictDatas[15].Value = Homerseklet;
        }

        public override void FromDataRow(DataRow dr) {
            base.FromDataRow(dr);
        }

        public override int GetSize() {
            return 1 + base.GetSize();
        }

        public override int GetSizeFromBytes() {
            return 1 + base.GetSizeFromBytes();
        }

        /// <summary>
        /// Base bytes first, then the signed byte, matching the order FromBytes reads.
        /// </summary>
        public override byte[] ToBytes() {
            using (MemoryStream ms = new MemoryStream(GetSize())) {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(base.ToBytes());
                bw.Write(Homerseklet);
                bw.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The base part gets exactly base.GetSizeFromBytes() bytes as a separate slice. That slice
        /// must still pass the base check of at least 15 bytes, and the extra byte is read after
        /// it.
        /// </summary>
        public override void FromBytes(byte[] data) {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < (1 + base.GetSizeFromBytes())) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);
                base.FromBytes(br.ReadBytes(base.GetSizeFromBytes()));
                Packets.ReadFromReader(br, ref _homerseklet);
            }

            // Overwrites the slice that base.FromBytes stored, so Adat holds the full extended
            // buffer.
            Adat = data;
        }
    }

    public class KullancsStatusBaseExtended2Packet : KullancsStatusBasePacket {
        /// <summary>
        /// Three extra bytes follow the base packet: one signed byte for Homerseklet and a two-byte
        /// ElektromosAkkuFeszultseg.
        /// </summary>
        public const int BaseSize = 3;

        private sbyte _homerseklet;
        private ushort _elektromosAkkuFeszultseg;

        public KullancsStatusBaseExtended2Packet() : base() {
            Adat = new byte[0];
        }

        public KullancsStatusBaseExtended2Packet(DataRow dr)
            : this() {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public sbyte Homerseklet {
            get { return _homerseklet; }
            set {
                if (_homerseklet != value) {
                    _homerseklet = value;
                    OnPropertyChanged("Homerseklet");

                }
            }
        }

        public ushort ElektromosAkkuFeszultseg {
            get { return _elektromosAkkuFeszultseg; }
            set {
                if (_elektromosAkkuFeszultseg != value) {
                    _elektromosAkkuFeszultseg = value;
                    OnPropertyChanged("ElektromosAkkuFeszultseg");
                }
            }
        }

        public override string ToString() {
            return base.ToString();
        }

        /// <summary>
        /// Throws InvalidCastException for any other packet type. This override copies both extra
        /// fields, and Adat ends up as an independent copy.
        /// </summary>
        public override void Refresh(KullancsStatusBasePacket s) {
            var ts = (KullancsStatusBaseExtended2Packet)s;
            AkkumulatorSzintSzazalekTap = ts.AkkumulatorSzintSzazalekTap;
            GSMStatusz = ts.GSMStatusz;
            SebessegEsTeruletFigyeles = ts.SebessegEsTeruletFigyeles;
            Sebesseg = ts.Sebesseg;
            GyorsulasEsMegszakitas = ts.GyorsulasEsMegszakitas;
            Gyorsulas = ts.Gyorsulas;
            GyorsulasMegszakitas = ts.GyorsulasMegszakitas;
            Error = ts.Error;

            ErrorString = ts.ErrorString;

            AkkumulatorSzintSzazalek = ts.AkkumulatorSzintSzazalek;
            Tap = ts.Tap;
            GSMTerero = ts.GSMTerero;
            GSMTereroSzazalek = ts.GSMTereroSzazalek;

            GSMPowerOn = ts.GSMPowerOn;
            GSMConnectionActive = ts.GSMConnectionActive;
            GPRSConnectionActive = ts.GPRSConnectionActive;

            IsTeruletFigyeles = ts.IsTeruletFigyeles;
            IsTeruletFigyelesString = ts.IsTeruletFigyelesString;

            Adat = ts.Adat;
            GPSPacket.Refresh(ts.GPSPacket);

            Homerseklet = ts.Homerseklet;
            ElektromosAkkuFeszultseg = ts.ElektromosAkkuFeszultseg;

            Adat = new byte[ts.Adat.Length];
            for (int i = 0; i < Adat.Length; i++) {
                Adat[i] = ts.Adat[i];
            }
        }

        public override KullancsStatusBasePacket Copy() {
            var kullancsStatusBaseEx2Packet = new KullancsStatusBaseExtended2Packet();
            kullancsStatusBaseEx2Packet.Refresh(this);
            return kullancsStatusBaseEx2Packet;
        }

        public override void FillDataList(DataList dl) {
            base.FillDataList(dl);
            if (dl.DataCount > 15) dl.DictDatas[15].Value = Homerseklet;
            // Index 15 gets Homerseklet and index 16 gets ElektromosAkkuFeszultseg, each only when
            // the list is long enough.
            if (dl.DataCount > 16) dl.DictDatas[16].Value = ElektromosAkkuFeszultseg;
        }

        public override void FromDataRow(DataRow dr) {
            base.FromDataRow(dr);
        }

        public override int GetSize() {
            return 3 + base.GetSize();
        }

        public override int GetSizeFromBytes() {
            return 3 + base.GetSizeFromBytes();
        }

        /// <summary>
        /// Base bytes, then the signed byte, then the ushort, which BinaryWriter writes in
        /// little-endian order.
        /// </summary>
        public override byte[] ToBytes() {
            using (MemoryStream ms = new MemoryStream(GetSize())) {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(base.ToBytes());
                bw.Write(Homerseklet);
                bw.Write(ElektromosAkkuFeszultseg);
                bw.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// With a 15-byte base part, the buffer must hold at least 18 bytes. The base slice is
        /// parsed first, then one byte and then two bytes are read from the reader.
        /// </summary>
        public override void FromBytes(byte[] data) {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < (BaseSize + base.GetSizeFromBytes())) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);
                base.FromBytes(br.ReadBytes(base.GetSizeFromBytes()));
                Packets.ReadFromReader(br, ref _homerseklet);
                Packets.ReadFromReader(br, ref _elektromosAkkuFeszultseg);
            }

            // Replaces the base slice stored by base.FromBytes with the whole buffer.
            Adat = data;
        }
    }
}
