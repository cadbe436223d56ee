/*
 * Wraps one log entry as a 2-byte header (log type and a seconds offset) followed by an optional
 * ILog payload. A caller builds the packet with a base time and an extra offset, and sets ILog to
 * the payload object it expects. It then calls FromBytes, which reads the two header bytes, sets
 * the entry time to the base time plus both offsets, and lets the payload parse the bytes that
 * follow. ToBytes writes the same header and payload back in that order.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class BaseLogPacket : IPacket
    {
        public const Int32 BaseSize = 2;

        /// <summary>
        /// Public fields rather than properties, so FromBytes can pass them by ref to
        /// Packets.ReadFromReader.
        /// </summary>
        public Byte LogTipus;
        public Byte SecOffset;

        private UInt32 _sorszam;        // A naplóban lévő adat sorszáma

        /// <summary>
        /// Comes from the constructor, not from the bytes, and is added to SecOffset when FromBytes
        /// computes the entry time.
        /// </summary>
        public Int32 SecOffsetExt = 0;

        private DateTime _dtDatumIdo;
        private MicroDateTime _uDatumIdo;     // A naplóadathoz tartozó időpont

        /// <summary>
        /// UDatumIdo starts as a default MicroDateTime, so ToString has a time to format before
        /// FromBytes runs.
        /// </summary>
        public BaseLogPacket()
        {
            this.UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// dt is the base time that FromBytes advances; type is preset here but is overwritten by
        /// the first byte FromBytes reads.
        /// </summary>
        public BaseLogPacket(Byte type, DateTime dt, Int32 secOffsetExt)
            : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;
            this._dtDatumIdo = dt;
        }

        #region Properties

        public ILog ILog { get; set; }
        public Byte[] Adat { get; private set; }

        public UInt32 Sorszam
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

        public UInt32 NaploLogFileRekordId { get; set; }

        #endregion

        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", this.LogTipus, this.Sorszam, this.UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), this.ILog != null ? this.ILog.ToString() : string.Empty);
        }

        #region IPacket Members

        /// <summary>
        /// The header is 2 bytes (LogTipus, SecOffset) and a payload adds its own size; for
        /// example, an 8-byte LogRecord payload gives 10.
        /// </summary>
        public System.Int32 GetSize()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + 2;
            else
                return 2;
        }

        public System.Int32 GetSizeFromBytes()
        {
            if (this.ILog != null)
                return this.ILog.GetSize() + 2;
            else
                return 2;
        }

        public System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(LogTipus);
                bw.Write(SecOffset);
                if (this.ILog != null)
                    bw.Write(this.ILog.ToBytes());

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < BaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the whole input array, including the payload bytes.
            this.Adat = data;

            using (
                MemoryStream msData = new MemoryStream(data
                )
            )
            {
                BinaryReader br = new BinaryReader(msData);

                Packets.ReadFromReader(br, ref LogTipus);
                Packets.ReadFromReader(br, ref SecOffset);

                // Example: a base of 10:00:00 with SecOffset 30 and SecOffsetExt 60 gives
                // 10:01:30. DTDatumIdo is advanced in place, so a second FromBytes call on the
                // same instance adds the offsets again on top of the previous result.
                DTDatumIdo = DTDatumIdo.AddSeconds(this.SecOffset + this.SecOffsetExt);
                this.UDatumIdo = new MicroDateTime(DTDatumIdo);

                // If no ILog was set beforehand, only the 2 header bytes are consumed and any
                // remaining bytes are ignored.
                if (this.ILog != null)
                {
                    Packets.ReadFromReader(br, (IPacket)this.ILog);
                }
            }
        }

        #endregion
    }
}
