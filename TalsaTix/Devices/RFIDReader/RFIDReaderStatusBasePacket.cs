using System;
using System.Data;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Base status body of 7 bytes: error byte, 4-byte entry id and 2-byte card id; it is also used
    /// as the log body for status-type records.
    /// </summary>
    public class RFIDReaderStatusBasePacket : AStatusBasePacket, ILog
    {
        public const int BaseSize = 7;

        private uint _belepesiAzonosito;
        private ushort _kartyaId;

        public RFIDReaderStatusBasePacket()
        {
            Adat = new byte[0];
        }

        /// <summary>
        /// Konstruktor adatbázisból.
        /// </summary>
        /// <param name="dr">Az adatbázisból kapott sor.</param>
        public RFIDReaderStatusBasePacket(DataRow dr)
            : this()
        {
            // The row keeps the body as hex text in ADAT_STRING, not as bytes.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public uint BelepesiAzonosito
        {
            get
            {
                return _belepesiAzonosito;
            }
            set
            {
                if (_belepesiAzonosito != value)
                {
                    _belepesiAzonosito = value;
                    OnPropertyChanged("BelepesiAzonosito");
                }
            }
        }

        public ushort KartyaId
        {
            get
            {
                return _kartyaId;
            }
            set
            {
                if (_kartyaId != value)
                {
                    _kartyaId = value;
                    OnPropertyChanged("KartyaId");
                }
            }
        }

        /// <summary>
        /// A beérkezett adatcsomag.
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        public override void Refresh(AStatusBasePacket isbp)
        {
            // Expects the same concrete type; any other type makes the next line throw.
            RFIDReaderStatusBasePacket irsbp = isbp as RFIDReaderStatusBasePacket;
            Error = irsbp.Error;
            BelepesiAzonosito = irsbp.BelepesiAzonosito;
            KartyaId = irsbp.KartyaId;
            ErrorString = irsbp.ErrorString;
        }

        public override AStatusBasePacket Copy()
        {
            RFIDReaderStatusBasePacket sbp = new RFIDReaderStatusBasePacket();
            sbp.Refresh(this);

            return sbp;
        }

        public override uint GetError()
        {
            return Error;
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public override int GetSize()
        {
            // Error(1) + BelepesiAzon(4) + KartyaId(2)
            return BaseSize;
        }

        public override int GetSizeFromBytes()
        {
            // Error(1) + BelepesiAzon(4) + KartyaId(2)
            return BaseSize;
        }

        /// <summary>
        /// Az objektum byte reprezentációja.
        /// </summary>
        /// <returns>A byte array.</returns>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Only the low byte of the error goes on the wire, so values above 255 are cut
                // off.
                bw.Write((byte)_error);
                bw.Write(_belepesiAzonosito);
                bw.Write(_kartyaId);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz.
        /// </summary>
        /// <param name="data">A byte array.</param>
        /// Akkor dobódik, ha a 'data' értéke null.
        /// <exception cref="System.ArgumentNullException"></exception>
        /// Akkor dobódik, ha a 'data' nem tartalmaz nulla megjelenítésű adatot v. ha a 'data' mérete kisebb, mint amit a 'GetSize' visszaadott.
        /// <exception cref="Quarinor.Communications.PacketException"></exception>
        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // The whole input is kept, including any bytes beyond the 7 that are parsed.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The error is read as a single byte, matching ToBytes.
                _error = br.ReadByte();
                Packets.ReadFromReader(br, ref _belepesiAzonosito);
                Packets.ReadFromReader(br, ref _kartyaId);
                StringBuilder hibakod_str = new StringBuilder();
                // ErrorString is always set to an empty string here.
                ErrorString = hibakod_str.ToString();
            }
        }
    }
}
