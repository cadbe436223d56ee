/*
 * Parses and builds one log record: a type byte and a seconds-offset byte, followed by a body that
 * depends on the type and is held in ILog. The type-aware constructor picks the body class from
 * the type code and stores a base time. FromBytes then reads the two prefix bytes, shifts that
 * base time by SecOffset plus SecOffsetExt, and lets the chosen body read what follows. Size and
 * serialization both add the two-byte prefix to the body, so a record of an unlisted type has no
 * body and is two bytes long.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Kullancs3
{
    public class BaseLogPacket : IPacket
    {
        /// <summary>
        /// Length of the LogTipus and SecOffset prefix that comes before every body.
        /// </summary>
        public const int BaseSize = 2;

        public byte LogTipus;

        public byte SecOffset;

        /// <summary>
        /// Extra seconds added to SecOffset when the record time is computed; the log-file reader
        /// passes the running total gathered from earlier type 10 records.
        /// </summary>
        public int SecOffsetExt = 0;

        private uint _sorszam;
        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Chooses the body by type before any bytes are read, so the type must be known in
        /// advance; the file reader peeks it. Codes not listed leave ILog null, and such a record
        /// is then only the two prefix bytes.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;
            switch (LogTipus)
            {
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
                case 60:
                case 61:
                case 62:
                case 63:
                case 64:
                case 65:
                case 66:
                case 67:
                case 68:
                case 69:
                case 70:
                case 71:
                case 72:
                case 73:
                case 74:
                case 75:
                case 76:
                case 77:
                    ILog = new Kullancs3FullStatusPacket();
                    break;
                case 102:
                    ILog = new PacketKartya();
                    break;
                case 128:
                    ILog = new Kullancs3Measure128Packet();
                    break;
                case 129:
                    ILog = new Kullancs3Measure129Packet();
                    break;
            }
            // Stored as the base time; FromBytes adds the offsets to it later.
            this._dtDatumIdo = dt;
        }

        public ILog ILog { get; set; }

        public byte[] Adat { get; private set; }

        #region Property

        public UInt32 Sorszam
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

        public UInt32 NaploLogFileRekordId { get; set; }

        #endregion

        public override string ToString()
        {
            return
                String.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", LogTipus, Sorszam,
                              this.UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : String.Empty);
        }

        /// <summary>
        /// Example: type 102 gets a PacketKartya, so 8 + 2 = 10 bytes; type 7 gets a
        /// PacketDatumIdo, so 6 + 2 = 8; type 9 gets a DebugPacket, so 16 + 2 = 18.
        /// </summary>
        public int GetSize()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + BaseSize;

            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + BaseSize;

            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(this.LogTipus); bw.Write(this.SecOffset);
                if (this.ILog != null)
                    bw.Write(this.ILog.ToBytes());

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Expects DTDatumIdo to still hold the base time from the constructor, because the offset
        /// is added to whatever value it holds; a second call would shift it again.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < BaseSize)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                // Reads the type byte again, since the constructor already used it to pick the
                // body; the value read here overwrites LogTipus but does not change ILog.
                Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref SecOffset);

                // Example: base time 10:00:00 with SecOffset 5 and SecOffsetExt 30 gives 10:00:35.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                this.UDatumIdo = new MicroDateTime(DTDatumIdo);

                // With no body only the two prefix bytes are consumed, and the rest of data is
                // left unread.
                if (this.ILog != null)
                {
                    Packets.ReadFromReader(br, this.ILog);
                }
            }
        }
    }
}
