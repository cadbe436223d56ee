/*
 * Decodes a node status record of at least 18 bytes into alarm, error, state, radio, GPS and
 * beacon fields, and derives a km/h speed and signed decimal-degree coordinates from the raw GPS
 * bytes. FromBytes reads the fields in wire order through a BinaryReader and fills the derived
 * values as it goes. GPSKoordinata decodes each coordinate and hands the degree byte and 23-bit
 * fraction to FokPerc. The static battery and signal converters stand alone and are not called
 * from this file.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using System;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public partial class FullStatusPacket : EntityBase, TalsaTix.Devices.TalsaTixWeatherStationCommon.IFullStatusPacket, ILog, IPacket
    {
        //1 csomop konvertálása
        public const double KNOT_TO_KMH = 1.852;
        /// <summary>
        /// MinSize and Size are both 18: 1+1+1 status bytes, 3 radio bytes, 2 GPS bytes, two 4-byte
        /// coordinates, and 2 beacon bytes. A third beacon byte, the error high byte, is optional
        /// and read only when the data holds it.
        /// </summary>
        public static int MinSize = 18;
        public static int Size = 18;

        //A Alapállapot adatai
        private byte _riasztas;
        /// <summary>
        /// Low byte of Error; _c_error_2 supplies the high byte.
        /// </summary>
        private byte _c_error_1;
        private byte _allapot;
        private sbyte _loraPktRssi;
        private sbyte _loraCurrentRssi;
        private sbyte _loraSnr;
        private byte _gpsSebesseg;
        private byte _gpsMuholdakSzama;
        /// <summary>
        /// These keep all four coordinate bytes as one uint, hemisphere flag and degree byte
        /// included; the signed decimal values live in the Double fields.
        /// </summary>
        private uint _gpsSzelesseg;
        private uint _gpsHosszusag;
        //B Beacon adatai
        private byte _beaconLost;
        private byte _radioOnTime;
        private byte _c_error_2;

        /// <summary>
        /// Filled by FromBytes from the raw speed and coordinate bytes rather than read from the
        /// stream.
        /// </summary>
        private byte _gpsSebessegKMH;
        private double _gpsSzelessegDouble;
        private double _gpsHosszusagDouble;

        public FullStatusPacket()
        {

        }
       
        public byte Riasztas { get => _riasztas; set => _riasztas = value; }
        public byte C_Error_1 { get => _c_error_1; set => _c_error_1 = value; }
        public byte Allapot { get => _allapot; set => _allapot = value; }
        public bool IsGPSValos
        {
            get
            {
                // Tests bit 0 of Allapot.
                return (this.Allapot & (byte)1) > 0;
            }
        }
        public bool IsGPSBekapcsolva
        {
            get
            {
                // Tests bit 2 (value 4) of Allapot.
                return (this.Allapot & (byte)4) > 0;
            }
        }
        public bool IsTap
        {
            get
            {
                // Tests bit 5 (0x20) of the same state byte.
                return (_allapot & 0x20) > 0;
            }
        }
        public sbyte LoraPktRssi { get => _loraPktRssi; set => _loraPktRssi = value; }
        public sbyte LoraCurrentRssi { get => _loraCurrentRssi; set => _loraCurrentRssi = value; }
        public sbyte LoraSnr { get => _loraSnr; set => _loraSnr = value; }
        public byte GPSSebesseg { get => _gpsSebesseg; set => _gpsSebesseg = value; }
        public byte GPSMuholdakSzama { get => _gpsMuholdakSzama; set => _gpsMuholdakSzama = value; }
        public uint GPSSzelesseg { get => _gpsSzelesseg; set => _gpsSzelesseg = value; }
        public uint GPSHosszusag { get => _gpsHosszusag; set => _gpsHosszusag = value; }
        public byte BeaconLost { get => _beaconLost; set => _beaconLost = value; }
        public byte RadioOnTime { get => _radioOnTime; set => _radioOnTime = value; }
        public byte C_Error_2 { get => _c_error_2; set => _c_error_2 = value; }
        public short Error
        {
            get
            {
                // Joins the two error bytes, low byte first: C_Error_1 0x05 and C_Error_2 0x01
                // give 0x0105, which is 261; a high byte of 0x80 or more makes the short negative.
                short err = C_Error_1;
                err |= (short)(C_Error_2 << 8);           
                return err;
            }
        }
        public byte GSMStatusz
        {
            get
            {
                return 0;
            }
        }
        public byte GSMTereroSzazalek
        {
            get
            {
                return 0;
            }
        }

        public byte GPSSebessegKMH { get => _gpsSebessegKMH; set => _gpsSebessegKMH = value; }
        public double GPSSzelessegDouble { get => _gpsSzelessegDouble; set => _gpsSzelessegDouble = value; }
        public double GPSHosszusagDouble { get => _gpsHosszusagDouble; set => _gpsHosszusagDouble = value; }
        public byte[] Adat { get; set; }

        /// <summary>
        /// Clamps to 3580..4100 and maps that range linearly onto 0..100, truncating: 3840 gives
        /// (260 / 520) * 100 = 50, and anything at or above 4100 gives 100.
        /// </summary>
        public static byte ConvertAkku(UInt16 val)
        {
            if (val > 4100)
            {
                val = 4100;
            }
            else if (val < 3580)
            {
                val = 3580;
            }
            return (byte)((val - 3580) / (520.0) * 100);
        }
        /// <summary>
        /// Clamps to 31 and scales to 0..100 with truncation: 15 gives 15 / 31 * 100 = 48.38,
        /// returned as 48.
        /// </summary>
        public static byte ConvertGSMTerero(byte val)
        {
            if (val > 31)
            {
                val = 31;
            }
            return (byte)((val / 31.0) * 100);
        }
        /// <summary>
        /// Divides fokperc by 600000 and keeps only the digits after the dot of that quotient,
        /// placing them after fok. For example, fok 47 and fokperc 300000 give 0.5, formatted as
        /// "0.50000000", so the result is 47.5. The float division keeps only about seven
        /// significant digits.
        /// </summary>
        public static double FokPerc(byte fok, uint fokperc)
        {
            // Both the split on '.' and the parse use the invariant culture, whose decimal
            // separator is a dot.
            string val = ((float)fokperc / 600000).ToString("0.00000000", CultureInfo.InvariantCulture);
            return Double.Parse(string.Format("{0}.{1}", fok.ToString(),val.Split('.')[1]), CultureInfo.InvariantCulture);
        }
        public static double GPSKoordinata(byte[] val)
        {

            // Byte 3 is the whole-degree part; bytes 0..2 carry the fraction and the hemisphere
            // flag.
            byte fok = val[3];
            byte[] fokperc = new byte[4];
            Buffer.BlockCopy(val, 0, fokperc, 0, 3);
            // The top bit of byte 2 is the sign flag; clearing it leaves a 23-bit value, since the
            // fourth byte of fokperc stays zero.
            byte e = (byte)(fokperc[2] & 0x80);
            fokperc[2] = (byte)(fokperc[2] & 0x7F);
            // For example, bytes E0 93 84 2F leave 0x0493E0 = 300000 after the flag is cleared;
            // with degree byte 0x2F = 47, the flag being set gives +47.5.
            UInt32 perc = BitConverter.ToUInt32(fokperc, 0);
            double result = FokPerc(fok, perc);
            // A clear flag means the coordinate is negative.
            if (e == 0)
            {
                result *= -1;
            }
            return result;
        }

        public string ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            // Only alarm, error and state are written; radio, GPS and beacon fields are left out.
            sb.AppendFormat("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", this.Riasztas, this.Error,this.Allapot);

            return sb.ToString();
        }

        #region IFullStatusPacket
        
        /// <summary>
        /// Both sizes are virtual so a derived packet can change them; FromBytes checks input
        /// against GetSizeFromBytes, not GetSize.
        /// </summary>
        public virtual int GetSize()
        {
            return FullStatusPacket.Size;
        }
        public virtual int GetSizeFromBytes()
        {
            return FullStatusPacket.MinSize;
        }
        public virtual void FromBytes(byte[] data)
        {
            int minsize = this.GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Longer input is accepted; bytes after the fields read below are ignored by the
            // decoding.
            if (data.Length < minsize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                BinaryReader bw = new BinaryReader(memoryStream);

                             // The read order is the wire layout, so moving or dropping a read
                             // shifts every later field.
                             Packets.ReadFromReader(bw, ref this._riasztas);
                             Packets.ReadFromReader(bw, ref this._c_error_1);
                             Packets.ReadFromReader(bw, ref this._allapot);

                             Packets.ReadFromReader(bw, ref this._loraPktRssi);
                             Packets.ReadFromReader(bw, ref this._loraCurrentRssi);                                  
                             Packets.ReadFromReader(bw, ref this._loraSnr);

                             Packets.ReadFromReader(bw, ref this._gpsSebesseg);
                             // Truncating knot conversion: 10 knots gives 18.52, stored as 18.
                             this.GPSSebessegKMH = (byte)(GPSSebesseg * KNOT_TO_KMH);
                             Packets.ReadFromReader(bw, ref this._gpsMuholdakSzama);

                            // Coordinates are read as 4-byte blocks because GPSKoordinata needs
                            // the byte layout; each block is stored both as a uint and as decoded
                            // degrees.
                            byte[] temp = bw.ReadBytes(4);
                            this._gpsSzelesseg = BitConverter.ToUInt32(temp, 0);
                            this._gpsSzelessegDouble = GPSKoordinata(temp);

                            temp = bw.ReadBytes(4);
                            this._gpsHosszusag = BitConverter.ToUInt32(temp, 0);
                            this._gpsHosszusagDouble = GPSKoordinata(temp);

                            Packets.ReadFromReader(bw, ref this._beaconLost);
                            Packets.ReadFromReader(bw, ref this._radioOnTime);
                            Packets.ReadFromReaderCheckLength(bw, ref this._c_error_2);
            }
            // Adat refers to the same array that was passed in, so later changes to that array
            // show through Adat.
            this.Adat = data;
        }
        #endregion
    }
}
