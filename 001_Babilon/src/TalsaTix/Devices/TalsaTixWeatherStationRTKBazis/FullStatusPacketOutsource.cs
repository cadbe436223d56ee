/*
 * Holds one decoded status record of this device: alarm, error and state bytes plus radio link
 * readings, with further GSM and GPS fields exposed as plain properties. FromBytes checks the
 * input length, then reads nine single-byte fields in a fixed order, and keeps the raw array in
 * Adat afterwards. Error and IsTap are computed from the stored bytes rather than held separately.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public partial class FullStatusPacket : EntityBase, IFullStatusPacket, ILog, IPacket
    {
        #region fields

        /// <summary>
        /// Both sizes are eight bytes; FromBytes checks the input length against MinSize through
        /// GetSizeFromBytes, while GetSize reports Size.
        /// </summary>
        public static int MinSize = 8;
        public static int Size = 8;

        private byte _riasztas;
        private byte _c_error_1;
        private byte _allapot;
        /// <summary>
        /// The radio readings are signed bytes covering -128 to 127, so negative RSSI and SNR
        /// values are read directly as sbyte.
        /// </summary>
        private sbyte _loraPktRssi;
        private sbyte _loraCurrentRssi;
        private sbyte _loraSnr;
        private byte _beaconLost;
        private byte _radioOnTime;
        private byte _c_error_2;

        private byte _gsmStatusz;
        private byte _gsmTereroSzazalek;
        private byte _gpsSebessegKMH;
        private double _gpsSzelessegDouble;
        private double _gpsHosszusagDouble;
        private byte _gpsMuholdakSzama;

        #endregion fields

        #region constructor

        public FullStatusPacket()
        {
            
        }

        #endregion constructor

        #region property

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
        /// True when bit 0x20 of Allapot is set: Allapot 0x24 gives true, 0x04 gives false.
        /// </summary>
        public bool IsTap
        {
            get
            {
                return (_allapot & (byte) 0x20) > 0;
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
        /// Combines the two error bytes little-endian, with C_Error_1 low and C_Error_2 high: 0x34
        /// and 0x12 give 0x1234 (4660). When C_Error_2 is 0x80 or more the value passes 32767 and,
        /// in the default unchecked context, wraps negative; for example 0x00 and 0x80 give -32768.
        /// </summary>
        public Int16 Error
        {
            get
            {
                Int16 error = (Int16)C_Error_1;
                error |= (Int16)((C_Error_2) << 8);

                return error;
            }
        }

        public byte GSMStatusz
        {
            get
            {
                return _gsmStatusz;
            }

            set
            {
                _gsmStatusz = value;
            }
        }

        public byte GSMTereroSzazalek
        {
            get
            {
                return _gsmTereroSzazalek;
            }

            set
            {
                _gsmTereroSzazalek = value;
            }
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

        /// <summary>
        /// Raw array last handed to FromBytes; it is set only after every field read returns, so a
        /// parse that throws leaves the previous value here.
        /// </summary>
        public byte[] Adat { get; set; }

        #endregion property

        #region public method

        /// <summary>
        /// Summarizes only the alarm, combined error and state values; the radio, GSM and GPS
        /// fields are left out.
        /// </summary>
        public string ToStringAll()
        {
            return $"Riasztás: {Riasztas}; Hiba: {Error}; Állapot: {Allapot}; ";
        }

        #endregion

        #region IPacket impelementation

		public virtual int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Minimum input length that FromBytes enforces; because this method is virtual, an
        /// override in a subclass changes that check.
        /// </summary>
        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual void FromBytes(byte[] data)
        {
            // A null array throws ArgumentNullException, and anything under eight bytes throws
            // PacketException, before any field is read.
            int size = GetSizeFromBytes();
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The order here is the wire layout: one byte each for alarm, first error byte,
                // state, packet RSSI, current RSSI, SNR, BeaconLost and RadioOnTime.
                Packets.ReadFromReader(br, ref _riasztas);
                Packets.ReadFromReader(br, ref _c_error_1);
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _loraPktRssi);
                Packets.ReadFromReader(br, ref _loraCurrentRssi);
                Packets.ReadFromReader(br, ref _loraSnr);
                Packets.ReadFromReader(br, ref _beaconLost);
                Packets.ReadFromReader(br, ref _radioOnTime);
                // The length check guarantees only eight bytes, one per read above, so the ninth
                // byte, C_Error_2, goes through the CheckLength variant of the helper.
                Packets.ReadFromReaderCheckLength(br, ref _c_error_2);
            }

            Adat = data;
        }

        #endregion
    }
}
