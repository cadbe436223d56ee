using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Naplórekord: log típus, másodperc eltolás, majd a típustól függő
    /// napló adat.
    /// </summary>
    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// The record header is one type byte and one seconds-offset byte. The type-specific
        /// payload follows.
        /// </summary>
        public const int BaseSize = 2;

        public byte LogTipus;
        public byte SecOffset;
        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        /// <summary>
        /// Accumulated offset from earlier type 10 records. It is added on top of SecOffset, which
        /// cannot exceed 255 on its own.
        /// </summary>
        public int SecOffsetExt = 0;

        #region Konstruktorok

        /// <summary>
        /// Konstruktor
        /// </summary>
        public BaseLogPacket()
        {
            this.UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dt"></param>
        /// <param name="secOffsetExt"></param>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : this()
        {
            this.LogTipus = type;
            this.SecOffsetExt = secOffsetExt;

            // The type selects the payload parser. Types not listed, including 10, leave ILog
            // null, so only the 2 header bytes of such a record are consumed.
            switch (this.LogTipus)
            {
                case 9: //Debug üzenet
                    this.ILog = new DebugPacket();
                    break;
                case 1: //Reset WDT
                case 2: //Reset Power
                case 3: //Reset Nincs inicializálva
                    this.ILog = new PacketResetLog();
                    break;
                case 7: //Dátum idő
                    this.ILog = new PacketDatumIdo();
                    break;
                case 20: //Active állapot log
                case 60: //Active GPS hiba log
                case 61: //Active szenzor hiba log
                case 62: //Active RTC hiba log
                case 63: //Active SD hiba log
                case 64: //Active Home1-Wire hiba log
                case 65: //Active riasztás log
                case 66: //Active GSM hiba log
                    this.ILog = new PatrolFullStatusPacket();
                    break;
                case 102: // Kártya beolvasás log
                    this.ILog = new PacketKartyaSzam();
                    break;
            }

            // This is the base time from the file header. FromBytes adds the offsets to it, so
            // calling FromBytes twice would add them twice.
            this._dtDatumIdo = dt;
        }

        #endregion

        #region Getterek, setterek

        public ILog ILog { get; set; }

        /// <summary>
        /// Adat.
        /// </summary>
        public byte[] Adat { get; private set; }

        /// <summary>
        /// Index.
        /// </summary>
        public uint Sorszam
        {
            get { return this._sorszam; }
            set { this._sorszam = value; }
        }

        /// <summary>
        /// Dátum idő.
        /// </summary>
        public DateTime DTDatumIdo
        {
            get { return this._dtDatumIdo; }
            set
            { this._dtDatumIdo = value; }
        }

        /// <summary>
        /// Eszköz dátum idő.
        /// </summary>
        public MicroDateTime UDatumIdo
        {
            get { return this._uDatumIdo; }
            set
            { this._uDatumIdo = value; }
        }

        /// <summary>
        /// Adatbázisbeli rekordId.
        /// </summary>
        public uint NaploLogFileRekordId { get; set; }
        
        #endregion

        #region Metódúsok

        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}",
                this.LogTipus, this.Sorszam, this.UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"),
                this.ILog != null ? this.ILog.ToString() : "");
        }

        /// <summary>
        /// Méret.
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // The size includes the payload only when the type has a known parser.
            if (this.ILog != null)
                return this.ILog.GetSize() + BaseSize;
            return BaseSize;
        }

        /// <summary>
        /// Méret a byte hosszból.
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + BaseSize;
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                br.Write(this.LogTipus);
                br.Write(this.SecOffset);
                if (this.ILog != null)
                {
                    br.Write(this.ILog.ToBytes());
                }
                br.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kiolvasás byte tömbből.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only the 2-byte header is checked here. A short payload fails later, inside the
            // payload read.
            if (data.Length < BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // The type byte is read again here because the caller only peeked at it.
                Packets.ReadFromReader(reader, ref this.LogTipus);
                Packets.ReadFromReader(reader, ref this.SecOffset);
                // Record time = header time + SecOffset + SecOffsetExt. For example, 12:00:00 with
                // an offset of 10 and an extension of 255 gives 12:04:25.
                this.DTDatumIdo = this.DTDatumIdo.AddSeconds((double)(this.SecOffset + this.SecOffsetExt));
                // UDatumIdo is rebuilt from the shifted local time, so both time fields stay in
                // step.
                this.UDatumIdo = new MicroDateTime(this.DTDatumIdo);

                if (this.ILog != null)
                {
                    // The payload reader continues from the same stream position, directly after
                    // the 2 header bytes.
                    Packets.ReadFromReader(reader, this.ILog);
                }
            }
        }

        #endregion
    }
}
