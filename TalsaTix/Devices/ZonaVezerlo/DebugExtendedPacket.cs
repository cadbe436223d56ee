/*
 * Holds one extended debug record of the zone controller. FromBytes takes a byte array of at least
 * 16 bytes, keeps it in Adat and reads ten fields from it in a fixed order. It then derives
 * TypeString from Type through RefreshTypeString. The DataRow constructor feeds FromBytes with the
 * bytes converted from the row's ADAT_STRING hex text, so a stored log row decodes into the same
 * object as a received packet.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Database;

namespace TalsaTix.Devices.ZonaVezerlo
{
    /// <summary>
    /// Kiterjesztett debug csomag.
    /// </summary>
    public class DebugExtendedPacket : ILog, IPacket
    {
        #region "Konstansok"
        /// <summary>
        /// Alapméret ennek a csomagnak.
        /// </summary>
        public const int BaseSize = 16;
        #endregion

        #region "Attribútumok"
        /// <summary>
        /// Record kind byte. RefreshTypeString turns 0 to 5 into labels and shows any other value
        /// as its plain number.
        /// </summary>
        private byte _type;

        /// <summary>
        /// Érték.
        /// </summary>
        private byte _val;

        /// <summary>
        /// Regiszter azonosítója.
        /// </summary>
        private uint _id;

        /// <summary>
        /// Rekordnál a StatusRegisters azonosítója.
        /// </summary>
        private byte _serial;

        /// <summary>
        /// Vezérlő regiszter azonosítója.
        /// </summary>
        private byte _error;

        /// <summary>
        /// Kimenet.
        /// </summary>
        private byte _out;

        /// <summary>
        /// Analog reading and its lower and upper bound. Each is a 2-byte value, so together they
        /// take 6 of the 16 bytes.
        /// </summary>
        private ushort _analog;
        private ushort _analogMin;
        private ushort _analogMax;
        /// <summary>
        /// Single-byte software version, the last field FromBytes reads.
        /// </summary>
        private byte _szoftverVerzio;
        #endregion

        /// <summary>
        /// Readable form of Type. It starts empty and is filled only by RefreshTypeString, which
        /// FromBytes calls after decoding.
        /// </summary>
        private string _typeString;

        #region "Konstruktor(ok)"
        /// <summary>
        /// Default konstruktor.
        /// </summary>
        public DebugExtendedPacket()
        {
            _typeString = "";
        }

        /// <summary>
        /// Builds the packet from a stored log row. The ADAT_STRING column holds the packet bytes
        /// as hex text, which is converted and passed to FromBytes, so text that yields fewer than
        /// 16 bytes throws PacketException there.
        /// </summary>
        public DebugExtendedPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region "Property(k)"
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Érték.
        /// </summary>
        public byte Val
        {
            get { return _val; }
            set { _val = value; }
        }

        /// <summary>
        /// Regiszter azonosítója.
        /// </summary>
        public uint Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Rekordnál a StatusRegisters azonosítója.
        /// </summary>
        public byte Serial
        {
            get { return _serial; }
            set { _serial = value; }
        }

        /// <summary>
        /// Vezérlő regiszter azonosítója.
        /// </summary>
        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// Kimenet.
        /// </summary>
        public byte Out
        {
            get { return _out; }
            set { _out = value; }
        }

        public ushort Analog
        {
            get { return _analog; }
            set { _analog = value; }
        }

        public ushort AnalogMin
        {
            get { return _analogMin; }
            set { _analogMin = value; }
        }

        public ushort AnalogMax
        {
            get { return _analogMax; }
            set { _analogMax = value; }
        }

        public byte SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        public string TypeString
        {
            get { return _typeString; }
            set { _typeString = value; }
        }

        public string OutString
        {
            // Formats with X2, so Out = 10 gives "0A" and Out = 255 gives "FF".
            get { return _out.ToString("X2"); }
        }

        /// <summary>
        /// Adat.
        /// </summary>
        public byte[] Adat { get; private set; } 
        #endregion

        /// <summary>
        /// Sets TypeString from Type. For example, Type = 3 gives "Szoftverfrissítés leállítása
        /// (3)", while Type = 9 falls to the default branch and gives just "9". Setting Type alone
        /// does not refresh the label, so call this after changing Type.
        /// </summary>
        public void RefreshTypeString()
        {
            switch(Type)
            {
                case 0:
                    TypeString = string.Format("Paraméter alapján ({0})", Type);
                    break;

                case 1:
                    TypeString = string.Format("Parancs alapján ({0})", Type);
                    break;

                case 2:
                    TypeString = string.Format("Szoftverfrissítés indítása ({0})", Type);
                    break;
                
                case 3:
                    TypeString = string.Format("Szoftverfrissítés leállítása ({0})", Type);
                    break;

                case 4:
                    TypeString = string.Format("Szoftverfrissítés állapota ({0})", Type);
                    break;

                case 5:
                    TypeString = string.Format("Szoftverfrissítés vége ({0})", Type);
                    break;

                default:
                    TypeString = Type.ToString();
                    break;
            }
        }

        #region "Metódus(ok)"
        #region IPacket interfész
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            // Fixed 16 bytes: 1+1+4+1+1+1+2+2+2+1 for the fields in the order FromBytes reads
            // them.
            return BaseSize;
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            // Same fixed value as GetSize. FromBytes uses it as the minimum input length.
            return BaseSize;
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kitölti a csomagot a megadott byte tömb alapján.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Only arrays shorter than 16 bytes are rejected. Longer arrays pass this check and
            // are kept whole in Adat, extra bytes included.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat refers to the caller's array itself, not a copy, so later changes to that array
            // show through Adat.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // This is the byte order of the packet. Type sits at offset 0 and Val at offset 1,
                // so moving any line shifts every later field.
                Packets.ReadFromReader(br, ref _type);
                Packets.ReadFromReader(br, ref _val);
                // Id is a 4-byte value at offsets 2–5, followed by Serial at 6, Error at 7 and Out
                // at 8.
                Packets.ReadFromReader(br, ref _id);
                Packets.ReadFromReader(br, ref _serial);
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _out);
                // Analog takes offsets 9–10, AnalogMin 11–12 and AnalogMax 13–14. SzoftverVerzio
                // is the byte at offset 15.
                Packets.ReadFromReader(br, ref _analog);
                Packets.ReadFromReader(br, ref _analogMin);
                Packets.ReadFromReader(br, ref _analogMax);
                Packets.ReadFromReader(br, ref _szoftverVerzio);

                // Runs last so the label reflects the Type just read.
                RefreshTypeString();
            }
        }
        #endregion
        #endregion
    }
}
