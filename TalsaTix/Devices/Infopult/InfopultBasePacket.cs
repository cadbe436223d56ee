/*
 * Parses the two status formats an Infopult device sends: InfopultFullStatusPacket with 12 bytes,
 * and InfopultFullStatusPacket2 with 20 bytes, which adds a third channel and a Fordulat pair.
 * Both read an alarm byte, an error byte and a 16-bit Allapot word and decode their bits into
 * flags. They then read the measured values and keep the whole input array in Adat. Neither can be
 * serialized, since ToBytes throws. InfopultDisplayStatusBasePacket takes over the parsed values
 * through RefreshFromFullStatusPacket or RefreshFromFullStatusPacket2.
 */
using System;
using TalsaTix.Classes;
using System.IO;
using TalsaTix.Communications;
using System.Windows;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Infopult állapot csomag, a szervernek küldött logon kívül.
    /// </summary>
    public class InfopultFullStatusPacket : EntityBase, ILog, TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// 12 bytes: Riasztas 1, Error 1, Allapot 2 and four ushort values of 2 each. These fields
        /// are static and writable, so all instances share them.
        /// </summary>
        public static int MinSize = 12;
        public static int Size = 12;

        /// <summary>
        /// Raw fields filled in wire order by FromBytes; the flag properties below are derived from
        /// the first three.
        /// </summary>
        public byte Riasztas;
        public byte Error;
        public short Allapot;
        public ushort MMLiter1Analog;
        public ushort MMLiter2Analog;
        public ushort MMLiter1Konvertalt;
        public ushort MMLiter2Konvertalt;

        private bool _isFekRiasztas = false;
        private bool _isRTCHiba = false;
        private bool _isEPROMHiba = false;
        private bool _isRS485Hiba = false;
        private byte _menu1;
        private byte _menu2;
        private bool _isBekapcsolva = false;
        private bool _isRele = false;

        private void _refreshRiasztas()
        {
            // Only bit 0 of Riasztas is decoded, and the other bits are ignored.
            IsFekRiasztas = ((Riasztas & 0x01) > 0);
        }

        private void _refreshError()
        {
            // Bits 0, 1 and 2 of Error map to the three error flags, and higher bits are ignored.
            IsRTCHiba = ((Error & 0x01) > 0);
            IsEPROMHiba = ((Error & 0x02) > 0);
            IsRS485Hiba = ((Error & 0x04) > 0);
        }

        private void _refreshAllapot()
        {
            // Example: Allapot 0x0312 gives Menu1 = 2 from the low nibble and Menu2 = 1 from the
            // next nibble, and sets both IsBekapcsolva (bit 8) and IsRele (bit 9). Bits above 9
            // are ignored.
            Menu1 = (byte)(Allapot & 0x000F);
            Menu2 = (byte)((Allapot & 0x00F0) >> 4);
            IsBekapcsolva = ((Allapot & 0x0100) > 0);
            IsRele = ((Allapot & 0x0200) > 0);
        }

        public bool IsFekRiasztas
        {
            get
            {
                return _isFekRiasztas;
            }
            set
            {
                // Each flag setter raises PropertyChanged only on a real change, so repeated
                // parses with the same bits send no notification.
                if (_isFekRiasztas != value)
                {
                    _isFekRiasztas = value;
                    OnPropertyChanged("IsFekRiasztas");
                }
            }
        }

        public bool IsRTCHiba
        {
            get
            {
                return _isRTCHiba;
            }
            set
            {
                if (_isRTCHiba != value)
                {
                    _isRTCHiba = value;
                    OnPropertyChanged("IsRTCHiba");
                }
            }
        }

        public bool IsEPROMHiba
        {
            get
            {
                return _isEPROMHiba;
            }
            set
            {
                if (_isEPROMHiba != value)
                {
                    _isEPROMHiba = value;
                    OnPropertyChanged("IsEPROMHiba");
                }
            }
        }

        public bool IsRS485Hiba
        {
            get
            {
                return _isRS485Hiba;
            }
            set
            {
                if (_isRS485Hiba != value)
                {
                    _isRS485Hiba = value;
                    OnPropertyChanged("IsRS485Hiba");
                }
            }
        }
        /// <summary>
        /// Menü érték lekérdezése
        /// </summary>
        public byte Menu1
        {
            get
            {
                return _menu1;
            }
            set
            {
                if (_menu1 != value)
                {
                    _menu1 = value;
                    OnPropertyChanged("Menu1");
                }
            }
        }

        public byte Menu2
        {
            get
            {
                return _menu2;
            }
            set
            {
                if (_menu2 != value)
                {
                    _menu2 = value;
                    OnPropertyChanged("Menu2");
                }
            }
        }

        /// <summary>
        /// Bekapcsolt állapot lekérdezése
        /// </summary>
        public bool IsBekapcsolva
        {
            get
            {
                return _isBekapcsolva;
            }
            set
            {
                if (_isBekapcsolva != value)
                {
                    _isBekapcsolva = value;
                    OnPropertyChanged("IsBekapcsolva");
                }
            }
        }

        public bool IsRele
        {
            get
            {
                return _isRele;
            }
            set
            {
                if (_isRele != value)
                {
                    _isRele = value;
                    OnPropertyChanged("IsRele");
                }
            }
        }

        /// <summary>
        /// A csomag nyers adatai
        /// </summary>
        public byte[] Adat
        {
            // Holds the same array passed to FromBytes, including any bytes past the parsed
            // fields.
            get;
            set;
        }

        /// <summary>
        ///  Adattagok kiolvasása
        /// </summary>
        public string ToStringAll()
        {
            // Lists only the three raw header values, not the measured values.
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);
        }

        public virtual int GetSize() { return Size; }

        public virtual int GetSizeFromBytes() { return MinSize; }

        public virtual byte[] ToBytes()
        {
            // Only parsing is implemented for this format, and serializing always throws.
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            // Only the minimum length is checked; longer input is accepted and the reads ignore
            // the extra bytes.
            int readSize = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < readSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                // The read order is the wire order: alarm, error, Allapot, then the four measured
                // values.
                Packets.ReadFromReader(br, ref Riasztas);
                Packets.ReadFromReader(br, ref Error);
                Packets.ReadFromReader(br, ref Allapot);

                // Decoding has to follow the three header reads, because the helpers read these
                // public fields.
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();

                Packets.ReadFromReader(br, ref MMLiter1Analog);
                Packets.ReadFromReader(br, ref MMLiter2Analog);
                Packets.ReadFromReader(br, ref MMLiter1Konvertalt);
                Packets.ReadFromReader(br, ref MMLiter2Konvertalt);

            }

            // Set only after every read succeeds, so a failed parse leaves the previous Adat in
            // place.
            Adat = data;
        }
    }

    public class InfopultFullStatusPacket2 : EntityBase, ILog, TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// 20 bytes: the 12-byte layout of InfopultFullStatusPacket plus four more ushort values.
        /// </summary>
        public static int MinSize = 20;
        public static int Size = 20;

        public byte Riasztas;
        public byte Error;
        public short Allapot;
        public ushort MMLiter1Analog;
        public ushort MMLiter2Analog;
        public ushort MMLiter1Konvertalt;
        public ushort MMLiter2Konvertalt;
        public ushort MMLiter3Analog;
        public ushort MMLiter3Konvertalt;
        public ushort MMFordulatAnalog;
        public ushort MMFordulatKonvertalt;


        /// <summary>
        /// Unlike in InfopultFullStatusPacket, the decoded flags here are plain fields and raise no
        /// PropertyChanged.
        /// </summary>
        public bool IsFekRiasztas = false;
        public bool IsRTCHiba = false;
        public bool IsEPROMHiba = false;
        public bool IsRS485Hiba = false;
        public byte Menu1;
        public byte Menu2;
        public bool IsBekapcsolva = false;
        public bool IsRele = false;

        /// <summary>
        /// A csomag nyers adatai
        /// </summary>
        public byte[] Adat
        {
            get;
            set;
        }

        private void _refreshRiasztas()
        {
            IsFekRiasztas = ((Riasztas & 0x01) > 0);
        }

        private void _refreshError()
        {
            IsRTCHiba = ((Error & 0x01) > 0);
            IsEPROMHiba = ((Error & 0x02) > 0);
            IsRS485Hiba = ((Error & 0x04) > 0);
        }

        private void _refreshAllapot()
        {
            // Same bit layout as InfopultFullStatusPacket: for example, 0x0312 gives Menu1 2 and
            // Menu2 1 and sets both flags.
            Menu1 = (byte)(Allapot & 0x000F);
            Menu2 = (byte)((Allapot & 0x00F0) >> 4);
            IsBekapcsolva = ((Allapot & 0x0100) > 0);
            IsRele = ((Allapot & 0x0200) > 0);
        }

        /// <summary>
        ///  Adattagok kiolvasása
        /// </summary>
        public string ToStringAll()
        {
            // The text begins with a space, unlike the same method of InfopultFullStatusPacket.
            return string.Format(" Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);
        }

        public virtual int GetSize() { return Size; }

        public virtual int GetSizeFromBytes() { return MinSize; }

        public virtual byte[] ToBytes()
        {
            // Only parsing is supported, and serializing always throws.
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            // As in the 12-byte format, only the minimum length is checked and extra bytes are
            // ignored.
            int readSize = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < readSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                Packets.ReadFromReader(br, ref Riasztas);
                Packets.ReadFromReader(br, ref Error);
                Packets.ReadFromReader(br, ref Allapot);

                // Decoding must come after the Allapot read, because the helpers read the public
                // fields just filled.
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();

                Packets.ReadFromReader(br, ref MMLiter1Analog);
                Packets.ReadFromReader(br, ref MMLiter2Analog);
                Packets.ReadFromReader(br, ref MMLiter1Konvertalt);
                Packets.ReadFromReader(br, ref MMLiter2Konvertalt);
                // The four extra values follow the shared 12-byte prefix, so offsets 0 to 11 are
                // read exactly as in InfopultFullStatusPacket.
                Packets.ReadFromReader(br, ref MMLiter3Analog);
                Packets.ReadFromReader(br, ref MMLiter3Konvertalt);
                Packets.ReadFromReader(br, ref MMFordulatAnalog);
                Packets.ReadFromReader(br, ref MMFordulatKonvertalt);
            }

            // Keeps a reference to the input array, set only when every read has succeeded.
            Adat = data;
        }
    }
}
