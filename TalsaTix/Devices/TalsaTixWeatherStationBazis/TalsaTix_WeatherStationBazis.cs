/*
 * Turns one weather station's binary status data into typed values and database log records.
 * FullStatusPacket.FromBytes reads a fixed field order and fills derived values as it goes: km/h
 * speed, signed decimal coordinates, a 0–100 signal value and a 3-bit GSM stage.
 * StatusExtendedPacket puts a 10-byte StatusPacket in front of that payload. BaseLogPacket and
 * LogFileWithFileId hand FullStatusPacket to the shared generic log parsing. The record class
 * copies the decoded values into a log row and reads GSMStatusz as a ladder of cumulative stages.
 */
using System;
using System.Globalization;
using System.Data;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.Database;
using static TalsaTix.Communications.Packets;
using TalsaTix.Classes;

namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    public class TalsaTixWeatherStationBazisDBNaploRekord : DBNaploRekordNode
    {
        public TalsaTixWeatherStationBazisDBNaploRekord()
            : base()
        {
        }

        /// <summary>
        /// The base constructor reads the shared columns; the two GSM columns are read here with 0
        /// as the supplied default.
        /// </summary>
        public TalsaTixWeatherStationBazisDBNaploRekord(DataRow dr)
            : base(dr)
        {
            SetGSMStatuszFromRow(dr);
            SetGSMTereroFromRow(dr);
        }

        /// <summary>
        /// Only date, type, alarm, error, state and the two GSM values are set here. GPS and LoRa
        /// fields keep the values the parameterless constructor leaves.
        /// </summary>
        public TalsaTixWeatherStationBazisDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            // The packet's raw type byte is mapped through LogType.GetEszkozLogTipus together with
            // the device code 73. The constructor that takes an IFullStatusPacket stores its
            // logTipus unchanged instead.
            LogTipus = LogType.GetEszkozLogTipus(73, blp.LogTipus);

            // If ILog holds some other kind of packet, the record keeps only its date and type.
            if (blp.ILog is FullStatusPacket fsp)
            {
                Riasztas = fsp.Riasztas;
                Hiba = fsp.Error;
                Allapot = fsp.Allapot;
                GSMStatusz = fsp.GSMStatusz;
                GSMTerero = fsp.GSMTereroSzazalek;
            }
        }

        /// <summary>
        /// Unlike the BaseLogPacket constructor, this one also copies GPS position, speed,
        /// satellite count and the LoRa and radio values.
        /// </summary>
        public TalsaTixWeatherStationBazisDBNaploRekord(DateTime dt, int logTipus, IFullStatusPacket sp)
            : this()
        {
            DatumIdo = dt;
            LogTipus = logTipus;
            Riasztas = sp.Riasztas;
            Hiba = sp.Error;
            Allapot = sp.Allapot;
            GSMStatusz = sp.GSMStatusz;
            GSMTerero = sp.GSMTereroSzazalek;
            GPSSebesseg = sp.GPSSebessegKMH;
            GPSMuholdakSzama = sp.GPSMuholdakSzama;
            GPSSzelesseg = sp.GPSSzelessegDouble;
            GPSHosszusag = sp.GPSHosszusagDouble;
            LoraPktRssi = sp.LoraPktRssi;
            LoraCurrentRssi = sp.LoraCurrentRssi;
            LoraSnr = sp.LoraSnr;
            BeaconLost = sp.BeaconLost;
            RadioOnTime = sp.RadioOnTime;
        }

        public bool IsTap
        {
            // Tests bit 5 (0x20) of the state byte, the same bit FullStatusPacket.IsTap reads.
            get { return (Allapot & 0b_0010_0000) > 0; }
        }

        /// <summary>
        /// Holds the 3-bit stage decoded by FullStatusPacket, so 0–7 when filled from a packet.
        /// Each Is… property below is true once the stage is past its threshold. For example, 4
        /// makes power, serial port, PIN and network true and leaves SMS, GPRS and server false.
        /// </summary>
        public short GSMStatusz { get; set; }

        public bool IsGSMTap
        {
            get { return GSMStatusz > 0; }
        }

        public bool IsGSMSorosPortiKommunikacio
        {
            get { return GSMStatusz > 1; }
        }

        public bool IsGSMPinKodOk
        {
            get { return GSMStatusz > 2; }
        }

        public bool IsGSMKapcsolat
        {
            get { return GSMStatusz > 3; }
        }

        public bool IsGSMSMSFogadas
        {
            get { return GSMStatusz > 4; }
        }

        public bool IsGPRSKapcsolat
        {
            get { return GSMStatusz > 5; }
        }

        public bool IsGSMSzerverKommunikacio
        {
            get { return GSMStatusz > 6; }
        }

        /// <summary>
        /// Builds seven lines, one per stage threshold from &gt;0 to &gt;6, each in its positive or
        /// negative wording. For a stage of 0, every line is negative.
        /// </summary>
        public string GSMStatuszString
        {
            get
            {
                MyStringBuilder msb = new MyStringBuilder();
                if (IsGSMTap)
                    msb.AppendLine("Van gsm táp");
                else
                    msb.AppendLine("Nincs gsm táp");

                if (IsGSMSorosPortiKommunikacio)
                    msb.AppendLine("Van gsm soros porti kommunikáció");
                else
                    msb.AppendLine("Nincs gsm soros porti kommunikáció");

                if (IsGSMPinKodOk)
                    msb.AppendLine("GSM PIN kód rendben");
                else
                    msb.AppendLine("GSM PIN kód nem megfelelő");

                if (IsGSMKapcsolat)
                    msb.AppendLine("GSM hálózatra felcsatlakozott");
                else
                    msb.AppendLine("GSM hálózatra nincs felcsatlakozva");

                if (IsGSMSMSFogadas)
                    msb.AppendLine("SMS fogadásra képes");
                else
                    msb.AppendLine("SMS fogadásra nem képes");

                if (IsGPRSKapcsolat)
                    msb.AppendLine("Van GPRS kapcsolat");
                else
                    msb.AppendLine("Nincs GPRS kapcsolat");

                if (IsGSMSzerverKommunikacio)
                    msb.AppendLine("Van kommunikáció a szerverrel");
                else
                    msb.AppendLine("Nincs kommunikáció a szerverrel");

                return msb.ToString();
            }
        }



        public short GSMTerero { get; set; }

        public void SetGSMStatuszFromRow(DataRow dr)
        {
            GSMStatusz = DataRowValue.GetRowValue(dr, "GSM_STATUSZ", (short)0);
        }

        public void SetGSMTereroFromRow(DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue(dr, "GSM_TERERO", (short)0);
        }
    }

    /// <summary>
    /// Binds the shared file-unpacking routine to this device's BaseLogPacket type.
    /// </summary>
    public class LogFileWithFileId : TalsaTixWeatherStationCommon.LogFileWithFileId
    {
        public override void FileAdatKibontasWithFileId()
        {
            FileAdatKibontasWithFileId<BaseLogPacket>();
        }
    }

    public class BaseLogPacket : TalsaTixWeatherStationCommon.BaseLogPacket
    {
        public BaseLogPacket() : base() { }
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : base(type, dt, secOffsetExt) { }

        /// <summary>
        /// Makes each log entry's payload decode as this device's FullStatusPacket.
        /// </summary>
        protected override void _createILog()
        {
            _createILog<FullStatusPacket>();
        }
    }

    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// The 10-byte StatusPacket comes first, so the sizes are 29 minimum and 30 in full.
        /// </summary>
        public static int MinSize = 10 + FullStatusPacket.MinSize;
        public static int Size = 10 + FullStatusPacket.Size;
        public StatusPacket StatusPacket { get; set; }
        public FullStatusPacket FullStatusPacket { get; set; }

        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            FullStatusPacket = new FullStatusPacket();
        }

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return MinSize;
        }

        /// <summary>
        /// Writes the StatusPacket bytes and then the FullStatusPacket bytes into one stream.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(StatusPacket.ToBytes());
                bw.Write(FullStatusPacket.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The first 10 bytes go to StatusPacket and all remaining bytes to FullStatusPacket. A
        /// 29-byte input leaves 19 bytes for the full status part, which is exactly its minimum.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                StatusPacket.FromBytes(br.ReadBytes(10));
                FullStatusPacket.FromBytes(br.ReadBytes(data.Length - 10));
            }
        }
    }

    public class FullStatusPacket : EntityBase, IFullStatusPacket, ILog, IPacket
    {
        /// <summary>
        /// 19 bytes cover every field up to the combined GSM byte. The 20th byte is C_Error_2, read
        /// last through the length-checking helper.
        /// </summary>
        public static int MinSize = 19;
        public static int Size = 20;

        /// <summary>
        /// One knot is 1.852 km/h; FromBytes uses this to fill GPSSebessegKMH.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;

        private Byte _riasztas;
        private Byte _c_error_1;
        private Byte _allapot;
        private SByte _loraPktRssi;
        private SByte _loraCurrentRssi;
        private SByte _loraSnr;
        private Byte _gpsSebesseg;
        private Byte _gpsMuholdakSzama;
        private UInt32 _gpsSzelesseg;
        private UInt32 _gpsHosszusag;
        private Byte _beaconLost;
        private Byte _radioOnTime;
        private Byte _gsmStatuszTerero;
        private Byte _c_error_2;
        private Byte _gsmStatusz;
        private Byte _gsmTereroSzazalek;
        private Byte _gpsSebessegKMH;
        private Double _gpsSzelessegDouble;
        private Double _gpsHosszusagDouble;

        public FullStatusPacket()
        {
        }

        public Byte Riasztas
        {
            get { return _riasztas; }
            set { _riasztas = value; }
        }

        /// <summary>
        /// Bit 0 of the alarm byte.
        /// </summary>
        public bool IsMozgasRiasztas
        {
            get { return (Riasztas & 0b0000_0001) > 0; }
        }

        public Byte C_Error_1
        {
            get { return _c_error_1; }
            set { _c_error_1 = value; }
        }

        public Byte Allapot
        {
            get { return _allapot; }
            set { _allapot = value; }
        }

        /// <summary>
        /// The state byte carries flags in bit 0 (GPS), bit 5 (IsTap) and bit 6 (IsReset).
        /// </summary>
        public bool IsGPSValid
        {
            get { return (_allapot & 0b_0000_0001) > 0; }
        }

        public bool IsTap
        {
            get { return (_allapot & 0b_0010_0000) > 0; }
        }


        public bool IsReset
        {
            get { return (_allapot & 0b_0100_0000) > 0; }
        }

        public sbyte LoraPktRssi
        {
            get { return _loraPktRssi; }
            set { _loraPktRssi = value; }
        }

        public sbyte LoraCurrentRssi
        {
            get { return _loraCurrentRssi; }
            set { _loraCurrentRssi = value; }
        }

        public sbyte LoraSnr
        {
            get { return _loraSnr; }
            set { _loraSnr = value; }
        }

        public Byte GPSSebesseg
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

        public Byte GPSMuholdakSzama
        {
            get { return _gpsMuholdakSzama; }
            set { _gpsMuholdakSzama = value; }
        }

        /// <summary>
        /// Raw 4-byte value as received, including the degree byte in the top byte and the sign
        /// flag. GPSSzelessegDouble holds the decoded form.
        /// </summary>
        public UInt32 GPSSzelesseg
        {
            get { return _gpsSzelesseg; }
            set { _gpsSzelesseg = value; }
        }

        public UInt32 GPSHosszusag
        {
            get { return _gpsHosszusag; }
            set { _gpsHosszusag = value; }
        }

        public Byte BeaconLost
        {
            get { return _beaconLost; }
            set { _beaconLost = value; }
        }

        public Byte RadioOnTime
        {
            get { return _radioOnTime; }
            set { _radioOnTime = value; }
        }

        public Byte GSMStatuszTerero
        {
            get { return _gsmStatuszTerero; }
            set { _gsmStatuszTerero = value; }
        }

        public Byte C_Error_2
        {
            get { return _c_error_2; }
            set { _c_error_2 = value; }
        }

        /// <summary>
        /// C_Error_1 is the low byte and C_Error_2 the high byte: 0x34 and 0x12 give 0x1234 (4660).
        /// If the high byte is 0x80 or more, the Int16 result is negative, e.g. 0x80 and 0x00 give
        /// -32768.
        /// </summary>
        public Int16 Error
        {
            get
            {
                Int16 r = C_Error_1;
                r |= (Int16)(C_Error_2 << 8);
                return r;
            }
        }

        public Byte GSMStatusz
        {
            get { return _gsmStatusz; }
            set { _gsmStatusz = value; }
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

        public Byte GPSSebessegKMH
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

        public Double GPSSzelessegDouble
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

        public Double GPSHosszusagDouble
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
        /// Keeps a reference to the whole array passed to the last successful FromBytes call.
        /// </summary>
        public Byte[] Adat { get; set; }

        /// <summary>
        /// Clamps to 31, then scales to a percentage truncated toward zero: 15 → 15/31·100 = 48.38
        /// → 48, and 31 → 100.
        /// </summary>
        public static byte ConvertGSMTerero(byte val)
        {
            if (val > 31) val = 31;

            return (byte)((val / (double)31) * 100);
        }

        /// <summary>
        /// Divides by 600000 and formats the result with 8 invariant decimals. Only the digits
        /// after the point are kept and appended to the degrees. For fok 47 and fokperc 300000, 0.5
        /// becomes "0.50000000", which parses as 47.5. Any integer part of the quotient is dropped,
        /// because only the fractional digits are used.
        /// </summary>
        public static double FokPerc(byte fok, UInt32 fokperc)
        {
            string tperc = (fokperc / 600000f).ToString("0.00000000", CultureInfo.InvariantCulture);
            string val = string.Format("{0}.{1}", fok.ToString(), tperc.Split('.')[1]);
            return Double.Parse(val, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Byte 3 holds the degrees. Bytes 0–2 form the low-order part of the UInt32 after the top
        /// bit of byte 2 is split off as the sign flag; a clear flag makes the result negative. For
        /// example, {0xE0, 0x93, 0x84, 47} masks to 0x0493E0 = 300000 with the flag set, giving
        /// +47.5.
        /// </summary>
        public static double GPSKoordinata(byte[] val)
        {
            byte fok = val[3];
            byte[] fokpercBajtok = new byte[4];
            Buffer.BlockCopy(val, 0, fokpercBajtok, 0, 3);
            byte pn = (byte)(fokpercBajtok[2] & 0b_1000_0000);//pozitív vagy negatív
            fokpercBajtok[2] = (byte)(fokpercBajtok[2] & 0b_0111_1111);

            // The fourth byte of fokpercBajtok stays 0, so the degree byte never enters the minute
            // value.
            UInt32 fokperc = BitConverter.ToUInt32(fokpercBajtok, 0);

            double result = FokPerc(fok, fokperc);
            if (pn == 0)
                result *= -1;

            return result;
        }

        public string ToStringAll()
        {
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", this.Riasztas, this.Error, this.Allapot);
        }

        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        /// <summary>
        /// Serialising in this direction is not implemented; it throws NotSupportedException.
        /// </summary>
        public virtual byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The size is checked before any read, so null or short input throws before any field
        /// changes. Fields are then read strictly in wire order, and derived values are computed
        /// right after their source bytes.
        /// </summary>
        public virtual void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize) throw new PacketException("A 'data' mérete túl kicsi.");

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
                // Truncated by the byte cast: 10 knots → 18.52 → 18 km/h.
                GPSSebessegKMH = (byte)(GPSSebesseg * KNOT_TO_KMH);

                Packets.ReadFromReader(br, ref _gpsMuholdakSzama);

                // Each coordinate is read as a raw 4-byte block so it can be kept both as a UInt32
                // and as a decoded double.
                byte[] col = br.ReadBytes(4);
                _gpsSzelesseg = BitConverter.ToUInt32(col, 0);
                _gpsSzelessegDouble = FullStatusPacket.GPSKoordinata(col);

                col = br.ReadBytes(4);
                _gpsHosszusag = BitConverter.ToUInt32(col, 0);
                _gpsHosszusagDouble = FullStatusPacket.GPSKoordinata(col);

                Packets.ReadFromReader(br, ref _beaconLost);
                Packets.ReadFromReader(br, ref _radioOnTime);
                Packets.ReadFromReader(br, ref _gsmStatuszTerero);
                // The low 5 bits hold the signal level (0–31, scaled to a percentage) and the high
                // 3 bits hold the GSM stage. For example, 0x8F gives stage 4 and level 15, which
                // is 48%.
                GSMTereroSzazalek = FullStatusPacket.ConvertGSMTerero((byte)(_gsmStatuszTerero & 0b_0001_1111));
                GSMStatusz = (byte)((_gsmStatuszTerero & 0b_1110_0000) >> 5);

                Packets.ReadFromReaderCheckLength(br, ref _c_error_2);
            }

            Adat = data;
        }
    }
}
