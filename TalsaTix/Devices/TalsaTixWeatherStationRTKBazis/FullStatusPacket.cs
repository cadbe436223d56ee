/*
 * Parses the status payload of an RTK base log entry from raw bytes into byte-wide fields and
 * keeps the input array for storage. FromBytes reads nine one-byte fields in a fixed order. Error
 * and IsTap are computed from those fields, and the payload can't be serialised back.
 */
using System;
using System.IO;

using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public class FullStatusPacket : EntityBase, IFullStatusPacket
    {
        /// <summary>
        /// Both sizes are 8, one less than the nine bytes FromBytes reads; the last byte,
        /// C_Error_2, goes through a separate length-checking read.
        /// </summary>
        public static int MinSize = 8;
        public static int Size = 8;

        byte _riasztas;
        /// <summary>
        /// Riasztás.
        /// </summary>
        public byte Riasztas
        {
            get { return _riasztas; }
            set { _riasztas = value; }
        }

        byte _c_error_1;
        public byte C_Error_1
        {
            get { return _c_error_1; }
            set { _c_error_1 = value; }
        }

        byte _allapot;
        /// <summary>
        /// Állapot.
        /// </summary>
        public byte Allapot
        {
            get { return _allapot; }
            set { _allapot = value; }
        }
        /// <summary>
        /// True when bit 0x20 of Allapot is set, e.g. Allapot 0x25 gives true and 0x05 gives false.
        /// </summary>
        public bool IsTap { get { return (_allapot & 0x20) > 0; } }

        /// <summary>
        /// The radio signal values are held as signed bytes, range -128 to 127.
        /// </summary>
        sbyte _loraPktRssi;
        public sbyte LoraPktRssi
        {
            get { return _loraPktRssi; }
            set { _loraPktRssi = value; }
        }

        sbyte _loraCurrentRssi;
        public sbyte LoraCurrentRssi
        {
            get { return _loraCurrentRssi; }
            set { _loraCurrentRssi = value; }
        }

        sbyte _loraSnr;
        public sbyte LoraSnr
        {
            get { return _loraSnr; }
            set { _loraSnr = value; }
        }

        byte _beaconLost;
        public byte BeaconLost
        {
            get { return _beaconLost; }
            set { _beaconLost = value; }
        }


        byte _radioOnTime;
        public byte RadioOnTime
        {
            get { return _radioOnTime; }
            set { _radioOnTime = value; }
        }

        byte _c_error_2;
        public byte C_Error_2
        {
            get { return _c_error_2; }
            set { _c_error_2 = value; }
        }

        /// <summary>
        /// C_Error_1 is the low byte and C_Error_2 the high byte, so 0x05 and 0x01 give 0x0105 =
        /// 261. In the default unchecked context the short cast wraps, so a C_Error_2 of 0x80 or
        /// more yields a negative value.
        /// </summary>
        public short Error
        {
            get
            {
                short error = C_Error_1;
                error |= (short)(C_Error_2 << 0x08);
                return error;
            }
        }

        byte _gsmStatusz;
        public byte GSMStatusz
        {
            get { return _gsmStatusz; }
            set { _gsmStatusz = value; }
        }

        byte _gsmTereroSzazalek;
        public byte GSMTereroSzazalek
        {
            get { return _gsmTereroSzazalek; }
            set { _gsmTereroSzazalek = value; }
        }

        byte _gpsSebessegKMH;
        /// <summary>
        /// GPS Sebesség Km/h-ban.
        /// </summary>
        public byte GPSSebessegKMH
        {
            get { return _gpsSebessegKMH; }
            set { _gpsSebessegKMH = value; }
        }

        double _gpsSzelessegDouble;
        public double GPSSzelessegDouble
        {
            get { return _gpsSzelessegDouble; }
            set { _gpsSzelessegDouble = value; }
        }

        double _gpsHosszusagDouble;
        public double GPSHosszusagDouble
        {
            get { return _gpsHosszusagDouble; }
            set { _gpsHosszusagDouble = value; }
        }


        byte _gpsMuholdakSzama;
        /// <summary>
        /// GPS által működtethető műholdak száma
        /// </summary>
        public byte GPSMuholdakSzama
        {
            get { return _gpsMuholdakSzama; }
            set { _gpsMuholdakSzama = value; }
        }

        /// <summary>
        /// A teljes data csomagot tartalmazza az adatbázisba íráshoz.
        /// </summary>
        public byte[] Adat { get; set; }

        public FullStatusPacket()
        {
        }

        #region ILog Members

        public string ToStringAll()
        {
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ",
                Riasztas, Error, Allapot);
        }

        #endregion

        #region IPacket Members
        public virtual int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Returns MinSize, the shortest payload FromBytes accepts; it is virtual, so a derived
        /// packet can demand more.
        /// </summary>
        public virtual int GetSizeFromBytes()
        {
            return FullStatusPacket.MinSize;
        }
        /// <summary>
        /// Only parsing is implemented; calling this always throws.
        /// </summary>
        public virtual byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Null input throws ArgumentNullException, and input under the minimum throws
        /// PacketException before any field is touched, so a rejected payload leaves the previous
        /// values in place.
        /// </summary>
        public virtual void FromBytes(byte[] data)
        {
            int minPacketSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minPacketSize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The read order is the wire order: Riasztas, C_Error_1, Allapot, the three radio
                // signal bytes, BeaconLost, RadioOnTime, then C_Error_2. Reordering these lines
                // changes how every stored payload is read.
                Packets.ReadFromReader(br, ref _riasztas);
                Packets.ReadFromReader(br, ref _c_error_1);
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _loraPktRssi);
                Packets.ReadFromReader(br, ref _loraCurrentRssi);
                Packets.ReadFromReader(br, ref _loraSnr);
                Packets.ReadFromReader(br, ref _beaconLost);
                Packets.ReadFromReader(br, ref _radioOnTime);
                Packets.ReadFromReaderCheckLength(br, ref _c_error_2);
            }

            // Adat references the caller's array, not a copy, and holds the whole payload,
            // including any bytes past the ones parsed.
            Adat = data;
        }
        #endregion

    }
}
