/*
 * Decodes a fixed 21-byte device status frame into raw fields plus derived values: Riasztas, a
 * 24-bit Error, Allapot, a packed GSM byte, two voltages, GPS speed, satellite count and two GPS
 * coordinates. FromBytes reads the fields in order and fills the derived properties (GSM and
 * battery percentages, km/h speed, decimal coordinates) through the static converters. Encoding is
 * not supported, so ToBytes throws. The decoded input array is kept in Adat.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public class TalsaTixWeatherStationFullStatusPacket : EntityBase, ILog, IPacket
    {
        #region Fields(s)
        /// <summary>
        /// Factor used when filling GPSSebessegKMH from the knot value read into GPSSebesseg.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;
        #endregion

        #region Constructor(s)


        public TalsaTixWeatherStationFullStatusPacket()
        {
        }
        #endregion

        #region Property/Field(s)
        #region _riasztas
        /// <summary>
        /// Setters in this class store the value without raising change notifications.
        /// </summary>
        private Int16 _riasztas;
        public Int16 Riasztas
        {
            get { return _riasztas; }
            set
            {
                {
                    this._riasztas = value;
                }
            }
        }
        #endregion

        #region _error
        private int _error;
        public int Error
        {
            get { return _error; }
            set
            {
                {
                    this._error = value;
                }
            }
        }
        #endregion

        private byte _allapot;
        public byte Allapot
        {
            get { return _allapot; }
            set
            {
                {
                    this._allapot = value;
                }
            }
        }
        /// <summary>
        /// True when bit 0 of Allapot is set; the other bits are not interpreted here.
        /// </summary>
        public bool IsTap
        {
            get
            {
                return (_allapot & 0x01) > 0;
            }
        }
        #region _gsmStatuszTerero
        private byte _gsmStatuszTerero;
        public byte GSMStatuszTerero
        {
            get { return _gsmStatuszTerero; }
            set
            {
                {
                    this._gsmStatuszTerero = value;
                }
            }
        }
        #endregion

        #region _akkuFeszultseg
        private ushort _akkuFeszultseg;
        public ushort AkkuFeszultseg
        {
            get { return _akkuFeszultseg; }
            set
            {
                {
                    this._akkuFeszultseg = value;
                }
            }
        }
        #endregion

        #region _tapFeszultseg
        private ushort _tapFeszultseg;
        public ushort TapFeszultseg
        {
            get { return _tapFeszultseg; }
            set
            {
                {
                    this._tapFeszultseg = value;
                }
            }
        }
        #endregion

        #region _gpsSebesseg
        private byte _gpsSebesseg;
        public byte GPSSebesseg
        {
            get { return _gpsSebesseg; }
            set
            {
                {
                    this._gpsSebesseg = value;
                }
            }
        }
        #endregion
        #region _gpsMuholdakSzama
        private byte _gpsMuholdakSzama;
        public byte GPSMuholdakSzama
        {
            get { return _gpsMuholdakSzama; }
            set
            {
                {
                    this._gpsMuholdakSzama = value;
                }
            }
        }
        #endregion
        #region _gpsSzelesseg
        private uint _gpsSzelesseg;
        public uint GPSSzelesseg
        {
            get { return _gpsSzelesseg; }
            set
            {
                {
                    this._gpsSzelesseg = value;
                }
            }
        }
        #endregion
        #region _gpsHosszusag
        private uint _gpsHosszusag;
        public uint GPSHosszusag
        {
            get { return _gpsHosszusag; }
            set
            {
                {
                    this._gpsHosszusag = value;
                }
            }
        }

        #endregion

        #region _gsmStatusz
        private byte _gsmStatusz;
        public byte GSMStatusz
        {
            get { return _gsmStatusz; }
            set
            {
                {
                    this._gsmStatusz = value;
                }
            }
        }
        #endregion
        #region _gsmTereroSzazalek
        private byte _gsmTereroSzazalek;
        public byte GSMTereroSzazalek
        {
            get { return _gsmTereroSzazalek; }
            set
            {
                {
                    this._gsmTereroSzazalek = value;
                }
            }
        }
        #endregion
        #region _akkuSzintSzazalek
        private byte _akkuSzintSzazalek;
        public byte AkkuSzintSzazalek
        {
            get { return _akkuSzintSzazalek; }
            set
            {
                {
                    this._akkuSzintSzazalek = value;
                }
            }
        }
        #endregion
        #region _gpsSebessegKMH
        private byte _gpsSebessegKMH;
        public byte GPSSebessegKMH
        {
            get { return _gpsSebessegKMH; }
            set
            {
                {
                    this._gpsSebessegKMH = value;
                }
            }
        }
        #endregion
        #region _gpsSzelessegDouble
        private double _gpsSzelessegDouble;
        public double GPSSzelessegDouble
        {
            get { return _gpsSzelessegDouble; }
            set
            {
                {
                    this._gpsSzelessegDouble = value;
                }
            }
        }
        
        #endregion
        #region _gpsHosszusagDouble
        private double _gpsHosszusagDouble;
        public double GPSHosszusagDouble
        {
            get { return _gpsHosszusagDouble; }
            set
            {
                {
                    this._gpsHosszusagDouble = value;
                }
            }
        }
        #endregion

        public byte[] Adat
        {
            get;
            set;
        }
        #endregion

        #region Method(s)

        #region Statikus


        /// <summary>
        /// Clamps to 3580..4100 and maps linearly onto 0..100, truncating. For example, 3840 gives
        /// (3840 - 3580) / 520 * 100 = 50; anything at or below 3580 gives 0 and anything at or
        /// above 4100 gives 100.
        /// </summary>
        public static byte ConvertAkku(ushort val)
        {
            if (val > 4100) val = 4100; else if (val < 3580) val = 3580;
            return (byte)((val - 3580) / 520.0 * 100);
        }
        /// <summary>
        /// Clamps to 31 and scales to a truncated percentage: 31 gives 100, 15 gives 48.
        /// </summary>
        public static byte ConvertGSMTerero(byte val)
        {
            if (val > 31) val = 31;
            return (byte)(val / 31.0 * 100);
        }
        /// <summary>
        /// Divides fokperc by 600000 to get the fraction of a degree, then keeps only its digits
        /// after the separator and appends them to the whole degrees. For example, fok 47 with
        /// 300000 gives 0.5, so 47.5. The split and the parse use the invariant culture.
        /// </summary>
        public static double FokPerc(byte fok, uint fokperc)
        {
            // A fokperc of 600000 or more yields a quotient of 1 or more whose whole part the
            // split drops: 900000 gives 1.5, so fok 47 becomes 47.5.
            string str = ((float)fokperc / 600000f).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);
            return Double.Parse(String.Format("{0}.{1}", fok.ToString(),str.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
            
        }
        /// <summary>
        /// Decodes a 4-byte coordinate: byte 3 holds the whole degrees, and bytes 0..2 hold fokperc
        /// in little-endian order with bit 7 of byte 2 as a sign flag. For {0xE0, 0x93, 0x84, 47}
        /// the flag is set and fokperc is 0x0493E0 = 300000, giving +47.5; with the flag clear the
        /// result would be -47.5. val must hold at least 4 bytes.
        /// </summary>
        public static double GPSKoordinata(byte[] val)
        {
            byte fok = val[3];
            byte[] bytes = new byte[4];
            Buffer.BlockCopy(val, 0, bytes, 0, 3);
            // The flag is saved and then cleared so it does not count toward fokperc. bytes[3]
            // stays zero, leaving a 23-bit value.
            var negativeSign = (byte)(bytes[2] & 0x80);
            bytes[2] &= 0x7f;

            // BitConverter follows the host's byte order, so the little-endian reading above holds
            // on little-endian machines.
            var fokperc = BitConverter.ToUInt32(bytes, 0);

            double dFokPerc = FokPerc(fok, fokperc);

            // A clear flag means negative and a set flag means positive.
            if (negativeSign == 0) dFokPerc *= -1;
            return dFokPerc;
        }


        #endregion
        #region Override(s)
        #region Object Override(s)
        /// <summary>
        /// Summarises only Riasztas, Error and Allapot; the GSM, battery and GPS values are left
        /// out.
        /// </summary>
        public string ToStringAll()
        {
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ",
                Riasztas, Error, this.Allapot);
        }
        #endregion
        #endregion

        #region IPacket override(s) 
        /// <summary>
        /// The fields FromBytes reads, at their natural sizes, add up to 21: 2 for Riasztas, 3
        /// error bytes, 1 each for Allapot, the GSM byte, speed and satellites, 2 each for the two
        /// voltages and 4 each for the two coordinates.
        /// </summary>
        public static int MinSize = 21;
        public static int Size = 21;
        public virtual int GetSize()
        {
            return Size;
        }
     
        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }
        /// <summary>
        /// Only decoding is implemented; every call throws.
        /// </summary>
        public virtual byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            // The size check uses the virtual GetSizeFromBytes, so a subclass can raise the
            // minimum.
            int size = this.GetSizeFromBytes();

            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _riasztas);
                // Error is assembled from three separate bytes, lowest first: 0x01, 0x02, 0x03
                // give 0x030201.
                byte Error1 = 0;
                Packets.ReadFromReader(br, ref Error1);
                byte Error2 = 0;
                Packets.ReadFromReader(br, ref Error2);
                byte Error3 = 0;
                Packets.ReadFromReader(br, ref Error3);
                _error = Error1;
                _error |= Error2 << 8;
                _error |= Error3 << 16;
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _gsmStatuszTerero);
                // The GSM byte packs signal strength in the low 5 bits (0..31, turned into a
                // percentage) and status in the top 3 bits (0..7). For example, 0xBF gives 100
                // percent and status 5.
                GSMTereroSzazalek = ConvertGSMTerero((byte)(_gsmStatuszTerero & 0x1F));
                GSMStatusz = (byte)((_gsmStatuszTerero & 0xE0) >> 5);
                Packets.ReadFromReader(br, ref _akkuFeszultseg);
                AkkuSzintSzazalek = ConvertAkku(_akkuFeszultseg);
                Packets.ReadFromReader(br, ref _tapFeszultseg);
                Packets.ReadFromReader(br, ref _gpsSebesseg);
                // Truncated to a whole byte: 20 knots gives 37.04, stored as 37.
                GPSSebessegKMH = (byte)(GPSSebesseg * KNOT_TO_KMH);
                Packets.ReadFromReader(br, ref _gpsMuholdakSzama);


                // Each coordinate is kept in two forms: the raw 4-byte value, degree byte and sign
                // flag included, and the decimal degrees from GPSKoordinata.
                var GPSXkoord = br.ReadBytes(4);
                _gpsSzelesseg = BitConverter.ToUInt32(GPSXkoord, 0);
                _gpsSzelessegDouble = GPSKoordinata(GPSXkoord);

                var GPSYkoord = br.ReadBytes(4);

                _gpsHosszusag = BitConverter.ToUInt32(GPSYkoord, 0);
                _gpsHosszusagDouble = GPSKoordinata(GPSYkoord);
            }
            // Stores a reference to the caller's array, not a copy, so later changes to data show
            // through Adat.
            Adat = data;
        }

        #endregion
        #endregion
    }
}
