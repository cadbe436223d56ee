/*
 * Decodes one flow-meter log entry: a two-byte header holding the type code and a seconds offset,
 * followed by a body whose layout depends on the type. The constructor selects the body parser
 * from the type code and stores a base time. FromBytes then reads the header, moves the base time
 * by the offsets, and hands the remaining bytes to the body through Packets.ReadFromReader.
 * GetSize, ToBytes and ToString all include the body only when one was chosen.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// ITF kommunikáció naplójának üzenete
    /// </summary>
    public class BaseLogPacket : IPacket
    {
        #region Constants
        /// <summary>
        /// Csomag mérete byte-okban.
        /// </summary>
        public const int BaseSize = 2;
        #endregion

        #region Variables
        /// <summary>
        /// Log típusa
        /// </summary>
        public byte LogTipus;
        /// <summary>
        /// Másodperc rész
        /// </summary>
        public byte SecOffset;
        /// <summary>
        /// Kiegészítő másodperc eltolás
        /// </summary>
        public int SecOffsetExt = 0;

        /// <summary>
        /// Position of the entry within its log file. It is set by the caller and is not part of
        /// the serialized bytes.
        /// </summary>
        private uint _sorszam;

        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;
        #endregion

        #region Constructor
        public BaseLogPacket()
        {
            this.UDatumIdo = new MicroDateTime();
        }
        /// <summary>
        /// The body type is fixed here and not re-chosen in FromBytes, so the code passed in is
        /// expected to match the type byte that FromBytes will later read. Codes not listed, such
        /// as 0 or 3, leave ILog null.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt):this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;
            switch (LogTipus)
            {
                case 9: // Debug
                    this.ILog = new DebugPacket();
                    break;
                case 1: // Reset
                case 2: // Gyári állapot
                    this.ILog = new PacketResetLog();
                    break;
                case AtfolyasMeroLogType.STRUCTURE_VERSION:
                case AtfolyasMeroLogType.STRUCTURE_VERSIO_CHANGED:
                    this.ILog = new PacketStructureVersion();
                    break;
                case AtfolyasMeroLogType.KIADO:
                case AtfolyasMeroLogType.VETELEZO:
                case AtfolyasMeroLogType.ESZKOZ:
                case AtfolyasMeroLogType.START:
                case AtfolyasMeroLogType.STOP:
                case AtfolyasMeroLogType.SZABALYTALAN:
                case AtfolyasMeroLogType.IMPULZUSSZAM:
                    this.ILog = new LogRecord();
                    break;
            }
            // Base time that FromBytes adds the offsets to. This is set only here, so the
            // parameterless constructor leaves DTDatumIdo at DateTime.MinValue.
            _dtDatumIdo = dt;
        }
        #endregion

        #region Properties
        /// <summary>
        /// PacketDeviceLog-esemény üzenet
        /// </summary>
        public ILog ILog
        {
            get;
            set;
        }

        /// <summary>
        /// PacketLog tartalma
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        /// <summary>
        /// Napló File belüli sorszáma
        /// </summary>
        public uint Sorszam
        {
            get
            {
                return _sorszam;
            }
            set
            {
                _sorszam = value;
            }
        }
        /// <summary>
        /// Átalakított log időrész
        /// </summary>
        public DateTime DTDatumIdo
        {
            get
            {
                return _dtDatumIdo;
            }
            set
            {
                _dtDatumIdo = value;
            }
        }
        /// <summary>
        /// Átalakított log időrész
        /// </summary>
        public MicroDateTime UDatumIdo
        {
            get
            {
                return _uDatumIdo;
            }
            set
            {
                _uDatumIdo = value;
            }
        }
        public uint NaploLogFileRekordId {
            get;
            set;
        }
        #endregion

        #region ILog
        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
                LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), this.ILog != null ? this.ILog.ToString() : string.Empty);
        }
        #endregion

        #region IPacket
        /// <summary>
        /// Header plus body. For example, a KIADO entry with a LogRecord body is 2 + 8 = 10 bytes,
        /// and an entry with no body is just the 2 header bytes.
        /// </summary>
        public int GetSize()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + BaseLogPacket.BaseSize;
            else
                return BaseLogPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            if(this.ILog!=null)
                return this.ILog.GetSize() + BaseLogPacket.BaseSize;
            else
                return BaseLogPacket.BaseSize;
        }

        /// <summary>
        /// GetBuffer returns the stream's internal array, which was preallocated to GetSize(), so
        /// the result has exactly the serialized length only while the bytes written fill that
        /// capacity exactly.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(LogTipus);
                writer.Write(SecOffset);
                if(this.ILog!=null)
                    writer.Write(this.ILog.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The length check covers only the header. Any shortfall in the body is left to the body's
        /// own reading through Packets.ReadFromReader.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < BaseLogPacket.BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");
            this.Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref LogTipus);
                Packets.ReadFromReader(reader, ref SecOffset);

                // FromBytes adds the offsets to whatever DTDatumIdo holds, so it should run once
                // per packet. For example, a 10:00:00 base with SecOffset 5 and SecOffsetExt 60
                // gives 10:01:05, and a second call would give 10:02:10.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                UDatumIdo = new MicroDateTime(DTDatumIdo);
                // The body is read from the same reader, so it starts right after the two header
                // bytes.
                if (this.ILog != null)
                    Packets.ReadFromReader(reader, this.ILog);
            }
        }
        #endregion
    }
}
