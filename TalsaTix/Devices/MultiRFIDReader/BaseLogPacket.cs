/*
 * Represents one log entry inside a card reader's log record. The entry is a type byte and a
 * one-byte seconds offset, followed by a type-specific payload held in ILog. The three-argument
 * constructor picks the payload class from the type and stores the record's base time. FromBytes
 * then reads the two header bytes, shifts the base time by SecOffset plus the carried-over
 * SecOffsetExt, and lets the payload read the rest. Sizes are the two header bytes plus the
 * payload's size, or just two when the type has no payload class.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Ez tartalmaz type és másodpercenkénti eltolásait
    /// </summary>
    public class BaseLogPacket : TalsaTix.Communications.IPacket
    {
        #region Private fields
        /// <summary>
        /// Counts the bytes in front of the payload: LogTipus and SecOffset.
        /// </summary>
        public const int BaseSize = 2; // 2 byte szukséges a typehoz

        public byte LogTipus;
        public byte SecOffset;
        /// <summary>
        /// Holds seconds carried over from earlier entries of the same record. FromBytes adds this
        /// value to SecOffset when it stamps this entry.
        /// </summary>
        public int SecOffsetExt = 0;

        private uint _logIndex;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;
        #endregion

        #region Constructors

        /// <summary>
        /// Default konstruktor
        /// </summary>
        public BaseLogPacket()
        {
            // Keeps UDatumIdo non-null, so ToString can format it even before FromBytes has run.
            this.UDatumIdo = new MicroDateTime();
        }

        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : this()
        {
            this.LogTipus = type;
            this.SecOffsetExt = secOffsetExt;
            // Types not listed here leave ILog null, so such an entry is read and written as the
            // two header bytes only.
            switch (this.LogTipus)
            {
                case LogTypes.RESET:
                case LogTypes.RESET2:
                    this.ILog = new PacketResetLog();
                    break;
                case LogTypes.DEBUG:
                    this.ILog = new DebugPacket();
                    break;
                case LogTypes.KORDON_ERROR:
                case LogTypes.RESP_KORDON_ERROR:
                case LogTypes.RESP_LE_H:
                case LogTypes.RESP_BE_H:
                case LogTypes.RESP_ALRAM_N:
                    this.ILog = new MultiRFIDReaderStatusBasePacket();
                    break;
                case LogTypes.ALTALANOS_LOG:
                case LogTypes.KORDON_OPEN:
                    this.ILog = new PacketKartyaSzam();
                    break;
            }

            // This is the base time that FromBytes shifts. It is not the entry's own time until
            // FromBytes has run.
            this._dtDatumIdo = dt;
        }

        #endregion

        #region Properties

        /// <summary>
        /// GET, SET
        /// </summary>
        public ILog ILog{ get; set; }

        /// <summary>
        /// GET
        /// </summary>
        public byte[] Adat { get; private set; }

        /// <summary>
        /// GET, SET
        /// </summary>
        public uint LogIndex
        {
            get { return _logIndex; }
            set { _logIndex = value; }
        }

        /// <summary>
        /// Ez létrehozása után ugyanaz, mint az UDatumIdo, végül DateTime-ként tárolja el a példány
        /// </summary>
        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { this._dtDatumIdo = value; }
        }

        /// <summary>
        /// GET, SET
        /// </summary>
        public MicroDateTime UDatumIdo
        {
            get
            {
                return this._uDatumIdo;
            }
            set { this._uDatumIdo = value; }
        }

        public uint NaploLogFileRekordId { get; set; }

        #endregion
       
        #region Override methods

        public override String ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
				LogTipus, LogIndex, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), 	ILog);
        }
        #endregion

        #region Manage Packet Data

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // Example: a KORDON_OPEN entry carries an 8-byte PacketKartyaSzam, giving 10. A RESET
            // entry with its 4-byte PacketResetLog gives 6. A DEBUG entry with its 16-byte
            // DebugPacket gives 18.
            if (this.ILog != null)
                return this.ILog.GetSize() + 2;
            else
                return 2;//2x byte
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + 2;
            else
                return 2;//2x byte
        }

        /// <summary>
        /// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
        /// </summary>
        /// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter bWriter = new BinaryWriter(memStream);

                // The header order must match FromBytes: the type byte, then the seconds offset,
                // then the payload.
                bWriter.Write(this.LogTipus);
                bWriter.Write(this.SecOffset);

                if (this.ILog != null)
                    bWriter.Write(this.ILog.ToBytes());

                bWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        /// <summary>
        /// A kártyaolvasótól kapott byte tömbből csinál csomagot
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The check counts the payload chosen by the constructor, so a buffer too short for
            // header plus payload is rejected before any field is touched.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            
            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader bReader = new BinaryReader(memStream);

				//0-1 baseLogPacket = type+SecIdoOffset
                Packets.ReadFromReader(bReader, ref LogTipus);
                Packets.ReadFromReader(bReader, ref SecOffset);

                // Example: base 10:00:00, SecOffset 5 and SecOffsetExt 30 give 10:00:35. The sum
                // is added to whatever DTDatumIdo holds at this moment, so the base time must be
                // set first, as the three-argument constructor does.
                this.DTDatumIdo = this.DTDatumIdo.AddSeconds(this.SecOffset + this.SecOffsetExt);
                // Keeps UDatumIdo in step with the shifted DateTime; ToString prints UDatumIdo.
                this.UDatumIdo = new MicroDateTime(this.DTDatumIdo);

                if (this.ILog != null)
                    Packets.ReadFromReader(bReader, this.ILog);
            }
        }
        #endregion
    }

}
