/*
 * Defines the fixed-size log bodies that follow a log entry's type and offset bytes: a card number
 * with a movement title, a menu and key pair, a single key, a time stamp and a 16-byte debug
 * message. Every class follows the same IPacket pattern. GetSize and GetSizeFromBytes return one
 * constant, and ToBytes writes the fields through a BinaryWriter into a MemoryStream whose
 * starting capacity is that constant. FromBytes rejects null and short input, then reads the
 * fields back in the same order through Packets.ReadFromReader and assigns the input array to
 * Adat. The two classes that take a DataRow parse a stored column in their constructor.
 */
using System;
using System.Text;
using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.Database;

namespace TalsaTix.Devices.RFIDTerminal
{
    #region Belépő/kilépő

    /// <summary>
    /// Csomag, amely kiértékelésre került. (Kártyaszám -> (jelentése) -> Gomb azonosítószám*.
    /// </summary>
    public class PacketKartyaSzam : ILog, IPacket
    {
        /// <summary>Base size: 2 (KARTYA_INDEX) + 1 (JOGOSULTSAG) + 1 (KARTYA_SZABVANY) + 6 (KARTYA_SZAM) = 10</summary>
        public const int BASE_SIZE = 10;

        /// <summary>
        /// The card number sits in the low bytes of this ulong and the card standard in its top
        /// byte, which GetKartyaSzabvany and GetKartyaSzam split apart. Neither field has a setter,
        /// so only FromBytes changes them.
        /// </summary>
        ulong _kartyaSzamSzabvany;
        short _mozgasJogcim;

        public PacketKartyaSzam()
        {
            Adat = new byte[0];
        }

        public PacketKartyaSzam(DataRow dr)
            : this()
        {
            // The ADAT column must hold a byte array, because the cast throws InvalidCastException
            // for anything else, DBNull included.
            FromBytes((byte[])dr["ADAT"]);
        }

        /// <summary>
        /// KARTYA_SZAM (6B) + KARTYA_SZABVANY (1B)
        /// </summary>
        public ulong KartyaSzamSzabvany
        {
            get { return _kartyaSzamSzabvany; }
        }

        public short MozgasJogcim
        {
            get { return _mozgasJogcim; }
        }

        #region ILog Members

        /// <summary>
        /// Bájtokat tartalmaz.
        /// </summary>
        public byte[] Adat { get; private set; }

        #endregion

        /// <summary>
        /// A tárolt KartyaSzamSzabvany alapján a kártyaszám kiszámítása.
        /// </summary>
        /// <param name="mifare"></param>
        /// <returns></returns>
        public long GetKartyaSzam(int mifare)
        {
            // The top byte of KartyaSzamSzabvany is the card standard; the card number lives in
            // the lower bytes.
            int kartyaSzabvany = GetKartyaSzabvany();
            long kartyaSzam = 0;
            // 72057594037927935 is 0x00FFFFFFFFFFFFFF and keeps the low seven bytes, while
            // 4294967295 is 0xFFFFFFFF and keeps the low four. For example, 0x0200001234567890
            // with mifare 2 gives 0x1234567890, and with any other mifare it gives 0x34567890.
            if (kartyaSzabvany == mifare)
                kartyaSzam = (long)(KartyaSzamSzabvany & 72057594037927935);
            else
                kartyaSzam = (long)(KartyaSzamSzabvany & 4294967295);
            return kartyaSzam;
        }

        /// <summary>
        /// A KartyaSzamSzabvany kiolvasása az osztály tárolt mezőjéből.
        /// </summary>
        /// <returns></returns>
        public byte GetKartyaSzabvany()
        {
            // 18374686479671623680 = 0xFF00000000000000 isolates the top byte, which GetBytes puts
            // at index 7 on little-endian hosts.
            ulong ks = KartyaSzamSzabvany & 18374686479671623680;
            byte kartyaSzabvany = BitConverter.GetBytes(ks)[7];
            return kartyaSzabvany;
        }

        #region IPacket Members

        /// <summary>
        /// Both size methods return the constant, so BaseLogPacket sets aside 10 body bytes for
        /// every card entry.
        /// </summary>
        public int GetSize()
        {
            return BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                // The whole ulong is written, then the short, mirroring FromBytes. The 8 + 2 bytes
                // exactly fill the 10-byte capacity, so a parsed packet serialises back to its
                // first 10 input bytes.
                bw.Write(_kartyaSzamSzabvany);
                bw.Write(_mozgasJogcim);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // This is only a minimum: longer input passes, and just its first 10 bytes are read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // The raw bytes are kept as Adat before parsing, so Adat is set even if a later read
            // fails.
            Adat = data;

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);

                // 8 bytes are read as one ulong then 2 as the short, which accounts for the
                // 10-byte BASE_SIZE.
                Packets.ReadFromReader(br, ref _kartyaSzamSzabvany);
                Packets.ReadFromReader(br, ref _mozgasJogcim);
            }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// Csomag, amely menübol történő kommunikációra lett kigenerálva.
    /// </summary>
    public class PacketMenuSelect : IPacket, ILog
    {
        public const int SIZE = 2;//MENU = 1, KEY = 1

        byte _menu;
        byte _key;

        public PacketMenuSelect()
        {

        }

        public byte Menu
        {
            get { return _menu; }
            set { _menu = value; }
        }

        public byte Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Unlike the card packet, Adat has a public setter here, so a caller can replace it
        /// without parsing.
        /// </summary>
        public byte[] Adat
        {
            get;
            set;
        }

        #region IPacket Members

        public int GetSize()
        {
            return PacketMenuSelect.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketMenuSelect.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(_menu);
                bw.Write(_key);

                bw.Flush();
                // The stream was given a capacity of SIZE and exactly two bytes are written, so
                // the returned buffer is two bytes long.
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);

                Packets.ReadFromReader(br, ref _menu);
                Packets.ReadFromReader(br, ref _key);
            }

            // Adat is assigned after the reads, so a read that throws leaves the previous Adat in
            // place (null on a new instance).
            Adat = data;
        }

        #endregion
    }

    /// <summary>
    /// Csomag, amely menübol történő kommunikációra lett kigenerálva.
    /// </summary>
    public class PacketGomb : IPacket, ILog
    {
        public const int SIZE = 1;//KEY = 1

        byte _key;

        public PacketGomb()
        {

        }

        public byte Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public byte[] Adat
        {
            get;
            set;
        }

        #region IPacket Members

        public int GetSize()
        {
            return PacketGomb.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketGomb.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(_key);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        /// <summary>
        /// Only the first byte is read as the key. Longer input is accepted and kept whole in Adat.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);

                Packets.ReadFromReader(br, ref _key);
            }

            Adat = data;
        }

        #endregion
    }

    /// <summary>
    /// Üzenet, amely dátum/idő beállításáról szól.
    /// </summary>
    public class PacketDatumIdo : IPacket, ILog
    {
        public const int SIZE = 6;

        MicroDateTime _datumIdo;

        public PacketDatumIdo()
        {
            // _datumIdo is created here because FromBytes fills the instance the field already
            // holds instead of assigning a new one. Assigning DatumIdo before parsing therefore
            // changes which instance receives the bytes.
            _datumIdo = new MicroDateTime();
        }

        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        #region ILog Members

        /// <summary>
        /// Bájtokat tartalmaz.
        /// </summary>
        public byte[] Adat { get; set; }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return PacketDatumIdo.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketDatumIdo.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(_datumIdo.ToBytes());

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);
                Packets.ReadFromReader(br, _datumIdo);
            }
            Adat = data;
        }

        #endregion
    }

    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;

        byte[] _uzenet;

        public DebugPacket()
        {
            // A new packet starts with a zeroed 16-byte message and an empty text.
            _uzenet = new byte[DebugPacket.BaseSize];
            // UzenetString stays empty until FromBytes fills it, so ToString on a new packet shows
            // no message bytes.
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            // ADAT_STRING is turned back into bytes by Packets.GetByteArrayFromHexText before
            // parsing. If that yields fewer than 16 bytes, FromBytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public byte[] Uzenet
        {
            get { return _uzenet; }
            // Uzenet accepts an array of any length and ToBytes writes it whole. UzenetString,
            // however, is refreshed only by FromBytes, not by this setter.
            set { _uzenet = value; }
        }

        public string UzenetString
        {
            get;
            set;
        }

        #region ILog Members

        /// <summary>
        /// Bájtokat tartalmaz.
        /// </summary>
        public byte[] Adat { get; private set; }

        #endregion

        public override string ToString()
        {
            // BaseLogPacket.ToString appends this text after its "Log:" part for debug entries.
            return String.Format("Üzenet: {0}; ", UzenetString);
        }

        #region IPacket Members

        public int GetSize()
        {
            return DebugPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return DebugPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(Uzenet);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);
                Packets.ReadFromReader(br, ref _uzenet);
                // UzenetString is a space-separated byte dump of the message, refreshed on every
                // parse.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion
    }
}
