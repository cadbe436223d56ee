/*
 * Parses and writes one log record from a device log file. Each record has a 5-byte head (a type
 * byte, a 16-bit second offset and a 16-bit length) and may be followed by a payload object chosen
 * from the type byte. The typed constructor has to run before FromBytes, because it picks the
 * payload parser and sets the base date that the record's offset is added to. FromBytes then reads
 * the head and stores the record's timestamp in both DateTime and MicroDateTime form. Finally it
 * hands the reader to the payload object, when one was chosen.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class BaseLogPacket : IPacket
    {
        #region Fields

        /// <summary>
        /// Size of the head alone: 1 type byte, 2 offset bytes and 2 length bytes. It is also the
        /// smallest possible record, which LogFileWithFileId uses to bound its record counts.
        /// </summary>
        public const int BaseSize = 5;
        public const byte SZOFTVER_VERZIO_HATAR_1 = 5;
        public byte LogTipus;
        public short SecOffset;
        public short Length;
        /// <summary>
        /// Kiegészítő SecOffset, amit előtte is hozzáadunk az adat készítési dátumhoz.
        /// Ez azért kell, hogy a log fájlon belüli lépéseket kiszámolja akkor is, amikor
        /// nem fér 2 db byte-ba a secOffset és és az előző dátum utáni secOffset
        /// túllépte a 64k secondot.
        /// </summary>
        public int SecOffsetExt = 0;

        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Leaves ILog null, so a record built this way reads and writes only the 5-byte head.
        /// </summary>
        public BaseLogPacket()
        {
            this.UDatumIdo = new MicroDateTime();
        }
        /// <summary>
        /// Maps the type byte to a payload parser: 6 and 9 to debug, 1 to 3 to reset, 7 to
        /// date-time, 20 to full status and 22 to acknowledge. Types 4, 5, 8 and any other value
        /// leave ILog null, so the record is treated as head only.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : this()
        {
            this.LogTipus = type;
            this.SecOffsetExt = secOffsetExt;
            switch (this.LogTipus)
            {
                case 6:
                case 9:
                    ILog = new DebugPacket();
                    break;

                case 1:
                case 2:
                case 3:
                    ILog = new PacketResetLog();
                    break;
                    
                case 7:
                    ILog = new PacketDatumIdo();
                    break;

                case 20:
                    ILog = new TalsaTixBSSDFullStatusPacket();
                    break;
                case 22:
                    ILog = new TalsaTixBSSDAcknowledgePacket();
                    break;

                case 4:
                    break;
                case 5:
                    break;
                case 8:
                    break;
                default:
                    break;
            }

            // Stored as the base date. FromBytes adds the offsets to it, so it must be set before
            // parsing.
            this._dtDatumIdo = dt;
        }

        #endregion Constructors

        #region Properties

        public byte[] Adat { get; private set; }
        public ILog ILog { get; set; }

        public uint Sorszam
        {
            get
            {
                return this._sorszam;
            }
            set
            {
                this._sorszam = value;
            }
        }

        public DateTime DTDatumIdo
        {
            get
            {
                return this._dtDatumIdo;
            }
            set
            {
                this._dtDatumIdo = value;
            }
        }
        public MicroDateTime UDatumIdo
        {
            get
            {
                return this._uDatumIdo;
            }
            set
            {
                this._uDatumIdo = value;
            }
        }

        public uint NaploLogFileRekordId { get; set; }

        #endregion Properties

        #region Methods

        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", this.LogTipus, this.Sorszam, this.UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), this.ILog);
        }

        #region IPacket Members

        /// <summary>
        /// Head plus payload size. For example, a type 20 record is 5 + 88 = 93 bytes and a type 4
        /// record is just 5.
        /// </summary>
        public int GetSize()
        {
            return (ILog != null ? ILog.GetSize() + 5 : 5);
        }

        public int GetSizeFromBytes()
        {
            return (ILog != null ? ILog.GetSize() + 5 : 5);
        }

        /// <summary>
        /// Writes the type, offset and Length field before the payload, in the order FromBytes
        /// reads them.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);

                br.Write(this.LogTipus);
                br.Write(this.SecOffset);
                br.Write(this.Length);
                if (ILog != null)
                    br.Write(this.ILog.ToBytes());
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Anything shorter than the 5-byte head cannot hold the type, offset and length.
            if (data.Length < BaseLogPacket.BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref this.LogTipus);
                Packets.ReadFromReader(br, ref this.SecOffset);
                Packets.ReadFromReader(br, ref this.Length);
                // The offset is read as a signed short but cast to ushort, so its full 0 to 65535
                // range counts forward from the base date. For example, bytes that read as -1
                // become 65535 s, about 18.2 hours, and SecOffsetExt is added on top.
                this.DTDatumIdo = this.DTDatumIdo.AddSeconds((ushort)this.SecOffset + this.SecOffsetExt);
                // Keeps the MicroDateTime copy in step with the DateTime just computed, since
                // ToString prints the MicroDateTime.
                this.UDatumIdo = new MicroDateTime(this.DTDatumIdo);

                // Type codes with no payload parser stop after the head.
                if (this.ILog != null)
                    Packets.ReadFromReader(br, this.ILog);
            }
        }

        #endregion IPacket Members

        #endregion Methods
    }
}
