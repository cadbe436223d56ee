/*
 * Decodes a weather station status record from bytes into alarm, error, state flag, LoRa signal,
 * GPS and radio fields. ToBytes throws NotSupportedException, so the type is only read from data.
 * The read order in FromBytes is the wire layout: single bytes, signed LoRa values, speed in knots
 * with a derived km/h value, satellite count, and two 4-byte coordinates kept both raw and decoded
 * through GPSKoordinata and FokPerc. Beacon, radio time and a second error byte follow.
 * ConvertAkku and ConvertGSMTerero are static helpers that map raw readings onto 0 to 100.
 */
using System;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
	/// <summary>
	/// Időjárás állomás state packet
	/// </summary>
	public class FullStatusPacket : TalsaTix.Classes.EntityBase, TalsaTix.Devices.TalsaTixWeatherStationCommon.IFullStatusPacket
    {
        /// <summary>
        /// Kilometres per knot. FromBytes multiplies GPSSebesseg by it and truncates to a byte,
        /// e.g. 10 knots gives 18.52 and so 18.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;

        byte _riasztas;
        byte _c_error_1;
        byte _allapot;
        sbyte _loraPktRssi;
        sbyte _loraCurrentRssi;
        sbyte _loraSnr;
        byte _gpsSebesseg;
        byte _gpsMuholdakSzama;
        uint _gpsSzelesseg;
        uint _gpsHosszusag;
        byte _beaconLost;
        byte _radioOnTime;
        byte _c_error_2;
        byte _gpsSebessegKMH;
        double _gpsSzelessegDouble;
        double _gpsHosszusagDouble;

        /// <summary>
        /// Minimum wire length: 1+1+1+1+1+1+1+1+4+4+1+1 = 18 bytes. The last error byte read in
        /// FromBytes is optional: it is read only when the data holds it.
        /// </summary>
        public static int MinSize = 18;
        /// <summary>
        /// GetSize returns Size, which starts equal to MinSize, so the reported size is 18 even
        /// when the second error byte is present.
        /// </summary>
        public static int Size = MinSize;

		public FullStatusPacket() 
		{
		}

        public byte Riasztas
        {
            get
            {
                return _riasztas;
            }
            set
            {
                _riasztas = value;
            }
        }

        public byte C_Error_1
        {
            get
            {
                return _c_error_1;
            }
            set
            {
                _c_error_1 = value;
            }
        }

        public byte Allapot
        {
            get
            {
                return _allapot;
            }
            set
            {
                _allapot = value;
            }
        }

        /// <summary>
        /// Tests bit 0 of Allapot; IsGPSBekapcsolva tests bit 2 (0x4) and IsTap tests bit 5 (0x20).
        /// </summary>
        public bool IsGPSValos
        {
            get
            {
                return (Allapot & 0x1) > 0;
            }
        }

        public bool IsGPSBekapcsolva
        {
            get
            {
                return (Allapot & 0x4) > 0;
            }
        }

        public bool IsTap
        {
            get
            {
                return (_allapot & 0x20) > 0;
            }
        }

        public sbyte LoraPktRssi
        {
            get
            {
                return _loraPktRssi;
            }
            set
            {
                _loraPktRssi = value;
            }
        }

        public sbyte LoraCurrentRssi
        {
            get
            {
                return _loraCurrentRssi;
            }
            set
            {
                _loraCurrentRssi = value;
            }
        }

        public sbyte LoraSnr
        {
            get
            {
                return _loraSnr;
            }
            set
            {
                _loraSnr = value;
            }
        }

        public byte GPSSebesseg
        {
            get
            {
                return _gpsSebesseg;
            }
            set
            {
                _gpsSebesseg = value;
            }
        }

        public byte GPSMuholdakSzama
        {
            get
            {
                return _gpsMuholdakSzama;
            }
            set
            {
                _gpsMuholdakSzama = value;
            }
        }

        public uint GPSSzelesseg
        {
            get
            {
                return _gpsSzelesseg;
            }
            set
            {
                _gpsSzelesseg = value;
            }
        }

        public uint GPSHosszusag
        {
            get
            {
                return _gpsHosszusag;
            }
            set
            {
                _gpsHosszusag = value;
            }
        }

        public byte BeaconLost
        {
            get
            {
                return _beaconLost;
            }
            set
            {
                _beaconLost = value;
            }
        }

        public byte RadioOnTime
        {
            get
            {
                return _radioOnTime;
            }
            set
            {
                _radioOnTime = value;
            }
        }

        public byte C_Error_2
        {
            get
            {
                return _c_error_2;
            }
            set
            {
                _c_error_2 = value;
            }
        }

        /// <summary>
        /// C_Error_1 is the low byte and C_Error_2 the high byte. Example: 0x05 and 0x81 give
        /// 0x8105, which as a short is -32507.
        /// </summary>
        public short Error
        {
            get
            {
                short err = C_Error_1;
                err |= (short)(C_Error_2 << 8);
                return err;
            }
        }

        /// <summary>
        /// Returns 0 whatever the packet holds, as does GSMTereroSzazalek; FromBytes reads no byte
        /// for either.
        /// </summary>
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

        /// <summary>
        /// Clamps to 3580..4100, maps that range linearly onto 0..100 and truncates. Examples: 3840
        /// gives 260/520*100 = 50, 4200 gives 100 and 3000 gives 0.
        /// </summary>
        public static byte ConvertAkku(ushort val)
        {
            if (val > 4100) val = 4100;
            else if (val < 3580) val = 3580;
            return (byte)(((val - 3580) / 520d) * 100d);
        }

        /// <summary>
        /// Only an upper clamp is needed because a byte cannot be negative. Example: 15 gives
        /// 48.39, truncated to 48; 31 and above give 100.
        /// </summary>
        public static byte ConvertGSMTerero(byte val)
        {
            if (val > 31) val = 31;
            return (byte)((val / 31d) * 100d);
        }

        /// <summary>
        /// Builds "degrees.fraction" text in the invariant culture and parses it, so the result
        /// does not depend on the current culture. Only the fractional digits of fokperc/600000
        /// are kept, so a quotient of 1 or more loses its integer part.
        /// </summary>
        public static double FokPerc(byte fok, uint fokperc)
        {
            // Example: fok 47 and fokperc 300000 give "0.50000000", then "47.50000000", parsed as
            // 47.5.
            string perc = ((float)fokperc / 600000f).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);
            return double.Parse(string.Format("{0}.{1}", fok.ToString(), perc.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Byte 3 is whole degrees and bytes 0 to 2 hold the fraction value. Bit 7 of byte 2 is a
        /// sign flag: set means positive, clear means negative. Needs at least 4 bytes. Example:
        /// {0xE0,0x93,0x84,0x2F} masks to 0x0493E0 = 300000 with degree 47 and the flag set, giving
        /// 47.5.
        /// </summary>
        public static double GPSKoordinata(byte[] val)
        {
            byte fok = val[3];
            byte[] perc = new byte[4];
            Buffer.BlockCopy(val, 0, perc, 0, 3);
            byte isPositiv = (byte)(perc[2] & 0x80);
            perc[2] &= 0x7F;
            // perc[3] stays 0, so at most 23 bits remain after the mask. BitConverter uses the
            // machine's byte order, which makes byte 0 the lowest on little-endian hosts.
            uint percUint = BitConverter.ToUInt32(perc, 0);
            double res = FokPerc(fok, percUint);
            if (isPositiv == 0) res *= -1;
            return res;
        }

        public byte GPSSebessegKMH
        {
            get
            {
                return _gpsSebessegKMH;
            }
            set
            {
                _gpsSebessegKMH = value;
            }
        }

        public double GPSSzelessegDouble
        {
            get
            {
                return _gpsSzelessegDouble;
            }
            set
            {
                _gpsSzelessegDouble = value;
            }
        }

        public double GPSHosszusagDouble
        {
            get
            {
                return _gpsHosszusagDouble;
            }
            set
            {
                _gpsHosszusagDouble = value;
            }
        }

        /// <summary>
        /// Lekérdezett adat tárolása
        /// </summary>
        public byte[] Adat { get; set; }

		#region Base Packet Functions

        /// <summary>
		/// Packet mérete
		/// </summary>
		/// <returns></returns>
		public virtual int GetSize()
		{
			return Size;
		}

		/// <summary>
		/// Packet mérete a bájtokból
		/// </summary>
		/// <returns></returns>
		public virtual int GetSizeFromBytes()
		{
			return MinSize;
        }

		/// <summary>
		/// Packet konvertálása bájt tömbbé
		/// </summary>
		/// <returns></returns>
		public virtual byte[] ToBytes()
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Error is shown as a signed short, so a set high bit in C_Error_2 prints a negative
        /// number.
        /// </summary>
        public string ToStringAll()
        {
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);
        }

		/// <summary>
		/// Packet konvertálása bájt tömbből
		/// </summary>
		/// <param name="data"></param>
		public virtual void FromBytes(byte[] data)
		{
			// Null input throws ArgumentNullException and fewer than 18 bytes throw
			// PacketException, both before any field changes.
			int minsize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minsize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
				Packets.ReadFromReader(br, ref _riasztas);
				Packets.ReadFromReader(br, ref _c_error_1);
				Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _loraPktRssi);
                Packets.ReadFromReader(br, ref _loraCurrentRssi);
                Packets.ReadFromReader(br, ref _loraSnr);
                Packets.ReadFromReader(br, ref _gpsSebesseg);
                // Computed once from the value just read; setting GPSSebesseg later does not
                // update GPSSebessegKMH.
                GPSSebessegKMH = (byte)(GPSSebesseg * KNOT_TO_KMH);
                Packets.ReadFromReader(br, ref _gpsMuholdakSzama);
                // The same 4 bytes give both the raw uint and the decoded degrees. The 18-byte
                // check guarantees that both coordinate reads get 4 bytes.
                var bytes = br.ReadBytes(4);
                _gpsSzelesseg = BitConverter.ToUInt32(bytes, 0);
                _gpsSzelessegDouble = GPSKoordinata(bytes);
                bytes = br.ReadBytes(4);
                _gpsHosszusag = BitConverter.ToUInt32(bytes, 0);
                _gpsHosszusagDouble = GPSKoordinata(bytes);
                Packets.ReadFromReader(br, ref _beaconLost);
                Packets.ReadFromReader(br, ref _radioOnTime);
                // Unlike the fields before it, this byte goes through
                // Packets.ReadFromReaderCheckLength.
                Packets.ReadFromReaderCheckLength(br, ref _c_error_2);
			}

            // Keeps a reference to the caller's array, so later changes to that array show through
            // Adat.
            Adat = data;
		}
		#endregion
        
	}
}
