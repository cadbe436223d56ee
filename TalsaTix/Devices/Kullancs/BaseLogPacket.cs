/*
 * Wraps one device log record, where the type byte picks which payload class fills ILog, and the
 * record is read and written in two layouts. The device layout is the type byte, a one-byte
 * seconds offset and the payload. The offset is added to the base time given to the constructor,
 * so that constructor must run before FromBytes. The database layout holds the sequence number and
 * the full timestamp in place of the offset, and FromBytesForDatabase chooses the payload class
 * itself from the type byte it reads.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class BaseLogPacket : IPacket
    {
        #region Constans

        /// <summary>
        /// Bytes before the payload in the device layout: the type byte and the seconds offset.
        /// </summary>
        public const int BaseSize = 2;

        #endregion

        #region Private fields

        /// <summary>
        /// Magát a tényt kell eltárolni, hogy mit naplóztunk.
        /// 8-as bit-et nem szabad használni.
        /// </summary>
        public byte LogTipus;
        /// <summary>
        /// Seconds added to the constructor's base time in FromBytes; as one byte it covers 0 to
        /// 255 seconds.
        /// </summary>
        public byte SecOffset;
        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        #endregion

        #region Constructor

        public BaseLogPacket()
        {
            // Creating the timestamp object here lets FromBytesForDatabase fill it in place, since
            // it is passed to the reader without ref.
            UDatumIdo = new MicroDateTime();
        }

        public BaseLogPacket(byte type, DateTime dt)
            : this()
        {
            LogTipus = type;
            // Chooses the payload class for the type; a type with no case leaves ILog null, so the
            // record is only the two header bytes.
            switch (LogTipus)
            {
                case KullancsLogType.STATUS:
                case KullancsLogType.TERULETFIGYELES_BE:
                case KullancsLogType.TERULETFIGYELES_KI:
                case KullancsLogType.HIBA_TERULET:
                case KullancsLogType.HIBA_TERULET_OK:
                    ILog = new KullancsStatusBasePacket();
                    break;
                case KullancsLogType.STATUS_EXTENDED:
                    ILog = new KullancsStatusBaseExtendedPacket();
                    break;
                case KullancsLogType.STATUS_EXTENDED_2:
                    ILog = new KullancsStatusBaseExtended2Packet();
                    break;
                case KullancsLogType.DEBUG:
                    ILog = new DebugPacket();
                    break;
                case KullancsLogType.RESET:
                case KullancsLogType.FACTORY:
                    ILog = new PacketResetLog();
                    break;
                
            }
            // Kept as the base time that FromBytes adds SecOffset to.
            _dtDatumIdo = dt;
        }

        #endregion

        #region Public properties

        public ILog ILog { get; set; }

        /// <summary>
        /// Raw bytes last passed to FromBytes, kept as given.
        /// </summary>
        public byte[] Adat { get; private set; }

        public uint Sorszam
        {
            get { return _sorszam; }
            set { _sorszam = value; }
        }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }

        public uint NaploLogFileRekordId { get; set; }

        #endregion

        #region Override methods

        /// <summary>
        /// The Log part is empty when ILog is null, as it is for unlisted log types.
        /// </summary>
        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : string.Empty);
        }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            // Example: a DebugPacket payload gives 16 + 2 = 18 bytes.
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            return BaseSize;
        }

        /// <summary>
        /// Same calculation as GetSize: the size comes from the payload class chosen in the
        /// constructor, not from any received bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(LogTipus);
                bw.Write(SecOffset);
                if (ILog != null)
                    bw.Write(ILog.ToBytes());
                bw.Flush();

                // GetBuffer returns the stream's internal array; with the capacity taken from
                // GetSize and exactly that many bytes written, its length equals the record size.
                return buffer.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                // The type byte read here overwrites LogTipus but does not change which payload
                // class ILog holds, which the constructor already fixed.
                Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref SecOffset);
                // Each call adds to the current value, so DTDatumIdo must still hold the base
                // time: for a base of 12:00:00 and an offset byte of 5, the record time becomes
                // 12:00:05.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset);
                UDatumIdo = new MicroDateTime(DTDatumIdo);
                if (ILog != null)
                {
                    // The payload is read from the bytes after the two header bytes.
                    Packets.ReadFromReader(br, ILog);
                }
            }
        }

        #endregion

        #region IPacket fromDataBase paraméterekben

        public int GetSizeForDatabase()
        {
            // Adds 9 bytes beyond BaseSize for the database-only fields; for example a DebugPacket
            // payload gives 16 + 2 + 9 = 27, while no payload gives only BaseSize.
            if (ILog != null)
                return ILog.GetSize() + BaseSize + 9;
            return BaseSize;
        }

        public byte[] ToBytesForDatabase()
        {
            using (MemoryStream buffer = new MemoryStream(GetSizeForDatabase()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(LogTipus);
                // No SecOffset is written in this layout; BinaryWriter writes the uint sequence
                // number as 4 bytes.
                bw.Write(Sorszam);
                bw.Write(UDatumIdo.ToBytes());
                // ILog's bytes are written with no null check, so a payload must be set before
                // this is called.
                bw.Write(ILog.ToBytes());

                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        public void FromBytesForDatabase(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum length is computed from whatever ILog holds before this call; with no
            // payload yet it is just BaseSize.
            if (data.Length < GetSizeForDatabase())
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref _sorszam);
                // Fills the existing UDatumIdo object in place.
                Packets.ReadFromReader(br, UDatumIdo);
                // Only the types listed in the constructor get a payload here; for any other type
                // ILog keeps its previous value and is not read.
                if (LogTipus == KullancsLogType.STATUS || LogTipus == KullancsLogType.TERULETFIGYELES_BE || LogTipus == KullancsLogType.TERULETFIGYELES_KI || LogTipus == KullancsLogType.HIBA_TERULET || LogTipus == KullancsLogType.HIBA_TERULET_OK)
                {
                    ILog = new KullancsStatusBasePacket();
                    Packets.ReadFromReader(br, ILog);
                }
                if (LogTipus == KullancsLogType.STATUS_EXTENDED)
                {
                    ILog = new KullancsStatusBaseExtendedPacket();
                    Packets.ReadFromReader(br, ILog);
                }
                if (LogTipus == KullancsLogType.STATUS_EXTENDED_2)
                {
                    ILog = new KullancsStatusBaseExtended2Packet();
                    Packets.ReadFromReader(br, ILog);
                }
                if (LogTipus == KullancsLogType.DEBUG)
                {
                    ILog = new DebugPacket();
                    Packets.ReadFromReader(br, ILog);
                }
                if (LogTipus == KullancsLogType.RESET || LogTipus == KullancsLogType.FACTORY)
                {
                    ILog = new PacketResetLog();
                    Packets.ReadFromReader(br, ILog);
                }
            }
        }

        #endregion
    }
}
