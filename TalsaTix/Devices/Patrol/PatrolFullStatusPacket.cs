using System;
using System.Globalization;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    public class PatrolFullStatusPacket : EntityBase, ILog, IPacket
    {
        /// <summary>
        /// 1 + 1 + 1 + 1 + 2 + 2 + 1 + 1 + 4 + 4 = 18 bytes.
        /// </summary>
        public static int MinSize = 18;

        public static int Size = 18;

        /// <summary>
        /// Knots are multiplied by this factor to get km/h.
        /// </summary>
        public const double KNOT_TO_KMH = 1.852;

        /// <summary>
        /// Riasztás bitek: 0x01 mozgás, 0x02 tápfeszültség, 0x04 hívás, 0x08 pánik.
        /// </summary>
        public byte Riasztas;

        /// <summary>
        /// Eszköz hiba bitek: 0x01 G szenzor, 0x02 RTC, 0x04 SD, 0x08 1-Wire hőmérő,
        /// 0x10 GPS, 0x20 GSM, 0x40 flash.
        /// </summary>
        public byte Error;

        /// <summary>
        /// Állapot bitek: 0x01 táp, 0x02 GSM táp, 0x04 GSM kapcsolat, 0x08 GPRS kapcsolat,
        /// 0x10 GPS érvényes, 0x20 RFID bekapcsolva, 0x40 mozgás, 0x80 watchdog.
        /// </summary>
        public byte Allapot;

        /// <summary>
        /// GSM térerő szintje.
        /// </summary>
        public byte GSMTerero;

        /// <summary>
        /// Akkumulátor feszültség.
        /// </summary>
        public ushort AkkuFeszultseg;

        /// <summary>
        /// Tápfeszültség.
        /// </summary>
        public ushort TapFeszultseg;

        /// <summary>
        /// GPS sebesség (csomó).
        /// </summary>
        public byte GPSSebesseg;

        /// <summary>
        /// GPS műholdak száma.
        /// </summary>
        public byte GPSMuholdakSzama;

        /// <summary>
        /// GPS szélesség nyers értéke.
        /// </summary>
        public uint GPSSzelesseg;

        /// <summary>
        /// GPS hosszúság nyers értéke.
        /// </summary>
        public uint GPSHosszusag;

        #region Riasztasok

        /// <summary>
        /// Mozgás riasztás.
        /// </summary>
        public bool IsMozgasRiasztas;

        /// <summary>
        /// Tápfeszültség riasztás.
        /// </summary>
        public bool IsTapfeszultsegMegvaltozottRiasztas;

        /// <summary>
        /// Hívási riasztás.
        /// </summary>
        public bool IsHivasRiasztas;

        /// <summary>
        /// Pánik riasztás.
        /// </summary>
        public bool IsPanikRiasztas;

        #endregion

        #region Hibák
        
        /// <summary>
        /// Gyorsulásmérő szenzorhiba.
        /// </summary>
        public bool IsGSzenzorHiba;

        /// <summary>
        /// RTC hiba.
        /// </summary>
        public bool IsRTCHiba;

        /// <summary>
        /// SD kártyahiba
        /// </summary>
        public bool IsSDHiba;

        /// <summary>
        /// 1-Wire hőmérő hiba.
        /// </summary>
        public bool IsW1HomeroHiba;

        /// <summary>
        /// GPS hiba.
        /// </summary>
        public bool IsGPSHiba;

        /// <summary>
        /// GSM hiba.
        /// </summary>
        public bool IsGSMHiba;

        /// <summary>
        /// Flash memória hiba.
        /// </summary>
        public bool IsFlashHiba;
        
        #endregion

        #region Állapotok

        /// <summary>
        /// Tápfeszültség van.
        /// </summary>
        public bool IsTap;

        /// <summary>
        /// GSM tápfeszültség rendben van.
        /// </summary>
        public bool IsGSMTap;

        /// <summary>
        /// GSM kapcsolat.
        /// </summary>
        public bool IsGSMKapcsolat;

        /// <summary>
        /// GPRS kapcsolat.
        /// </summary>
        public bool IsGPRSKapcsolat;

        /// <summary>
        /// GPS pozíció érvényes.
        /// </summary>
        public bool IsGPSValos;

        /// <summary>
        /// RFID bekapcsolva.
        /// </summary>
        public bool IsRFIDBekapcsolva;

        /// <summary>
        /// Mozgás van.
        /// </summary>
        public bool IsMozgas;

        /// <summary>
        /// Watchdog jelzés.
        /// </summary>
        public bool IsWatchdogJelzes;

        #endregion

        /// <summary>
        /// GSMTerero %
        /// </summary>
        public byte GSMTereroSzazalek;

        /// <summary>
        /// AkkuSzint %
        /// </summary>
        public byte AkkuSzintSzazalek;

        /// <summary>
        /// GPSSebesseg km/h
        /// </summary>
        public byte GPSSebessegKMH;

        /// <summary>
        /// Konvertált koordináta.
        /// </summary>
        public double GPSSzelessegDouble;

        /// <summary>
        /// Konvertált koordináta.
        /// </summary>
        public double GPSHosszusagDouble;

        /// <summary>
        /// This field is neither read nor written by this packet's byte form.
        /// </summary>
        public uint Kilometerora;

        public PatrolFullStatusPacket()
            : base()
        {
        }

        public byte[] Adat { get; set; }
        
        #region konvertáló metódusok

        public static byte ConvertAkku(ushort val)
        {
            // The voltage is clamped to 0xDFC..0x1004 (3580..4100), a span of 0x208 (520). For
            // example, 3840 gives 260/520, which is 50%. Anything at or below 3580 gives 0.
            if (val > 0x1004) val = 0x1004;
            else if (val < 0xDFC) val = 0xDFC;

            return (byte)((val - 0xDFC) / (double)0x208 * 100.0);
        }

        public static byte ConvertGSMTerero(byte val)
        {
            // The level is clamped to 31, which maps to 100%. For example, 15 gives 48 after
            // truncation.
            if (val > 31) val = 31;

            return (byte)(val / 31.0 * 100.0);
        }

        public static double FokPerc(byte fok, uint fokperc)
        {
            // Only the fractional digits of fokperc/600000 are used, so the degree part must come
            // from fok and fokperc must stay below 600000.
            string p = ((float)fokperc / 600000f).ToString("0.00000000", CultureInfo.InvariantCulture);

            // The string is split on '.' as the decimal separator. For example, fok 47 with
            // fokperc 300000 gives 47.5.
            return double.Parse(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", fok.ToString(CultureInfo.InvariantCulture), p.Split(new char[] { '.' })[1]), CultureInfo.InvariantCulture);
        }

        public static double GPSKoordinata(byte[] val)
        {
            // Byte 3 holds whole degrees. Bytes 0..2 hold the minutes value, whose top bit is a
            // sign flag.
            byte fok = val[3];

            byte[] fokPerc = new byte[4];
            System.Buffer.BlockCopy(val, 0, fokPerc, 0, 3);

            // Előjel bit vizsgálata.
            byte negativ = (byte)(fokPerc[2] & 0x80);
            // The flag is cleared before the conversion so it does not inflate the minutes value.
            fokPerc[2] &= 0x7F;
            uint l = BitConverter.ToUInt32(fokPerc, 0);

            double result = FokPerc(fok, l);
            // A cleared flag yields a negative coordinate; a set flag keeps it positive.
            if (negativ == 0) result = result * -1;

            return result;
        }

        #endregion

        #region private metódusok

        private void _refreshRiasztas()
        {
            this.IsMozgasRiasztas = (this.Riasztas & 0x01) > 0;
            this.IsTapfeszultsegMegvaltozottRiasztas = (this.Riasztas & 0x02) > 0;
            this.IsHivasRiasztas = (this.Riasztas & 0x04) > 0;
            this.IsPanikRiasztas = (this.Riasztas & 0x08) > 0;
        }

        private void _refreshError()
        {
            this.IsGSzenzorHiba = (this.Error & 0x01) > 0;
            this.IsRTCHiba = (this.Error & 0x02) > 0;
            this.IsSDHiba = (this.Error & 0x04) > 0;
            this.IsW1HomeroHiba = (this.Error & 0x08) > 0;
            this.IsGPSHiba = (this.Error & 0x10) > 0;
            this.IsGSMHiba = (this.Error & 0x20) > 0;
            this.IsFlashHiba = (this.Error & 0x40) > 0;
        }

        private void _refreshAllapot()
        {
            this.IsTap = (this.Allapot & 0x01) > 0;
            this.IsGSMTap = (this.Allapot & 0x02) > 0;
            this.IsGSMKapcsolat = (this.Allapot & 0x04) > 0;
            this.IsGPRSKapcsolat = (this.Allapot & 0x08) > 0;
            this.IsGPSValos = (this.Allapot & 0x10) > 0;
            this.IsRFIDBekapcsolva = (this.Allapot & 0x20) > 0;
            this.IsMozgas = (this.Allapot & 0x40) > 0;
            this.IsWatchdogJelzes = (this.Allapot & 0x80) > 0;
        }

        #endregion

        #region Metódúsok

        public string ToStringAll()
        {
            return string.Format("Állapot: {0}; Hiba: {1}; Riasztás: {2}; Akku: {3}; Táp: {4}; GSM térerő: {5}; ",
                this.Allapot.ToString("X2"), this.Error.ToString("X2"), this.Riasztas.ToString("X2"),
                this.AkkuSzintSzazalek, this.IsTap, this.GSMTereroSzazalek);
        }

        public string ToStringGPS()
        {
            return string.Format("GPS érvényesség: {0}; GPS szélesség: {1}; GPS hosszúság: {2}; ",
                (this.IsGPSValos) ? "Érvényes" : "Érvénytelen", this.GPSSzelessegDouble, this.GPSHosszusagDouble);
        }

        public virtual int GetSize()
        {
            return PatrolFullStatusPacket.Size;
        }

        /// <summary>
        /// A hosszt a bytokból származtatjuk.
        /// </summary>
        /// <returns></returns>
        public virtual int GetSizeFromBytes()
        {
            return PatrolFullStatusPacket.MinSize;
        }

        public virtual byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                br.Write(this.Riasztas);
                br.Write(this.Error);
                br.Write(this.Allapot);
                br.Write(this.GSMTerero);
                br.Write(this.AkkuFeszultseg);
                br.Write(this.TapFeszultseg);
                br.Write(this.GPSSebesseg);
                br.Write(this.GPSMuholdakSzama);
                br.Write(this.GPSSzelesseg);
                br.Write(this.GPSHosszusag);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kiolvasás byte tömbből.
        /// </summary>
        public virtual void FromBytes(byte[] data)
        {
            int minsize = this.GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minsize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // Riasztas, Error and Allapot come first, one byte each, and the flag booleans are
                // refreshed from them straight away.
                Packets.ReadFromReader(reader, ref Riasztas);
                Packets.ReadFromReader(reader, ref Error);
                Packets.ReadFromReader(reader, ref Allapot);
                this._refreshRiasztas();
                this._refreshError();
                this._refreshAllapot();

                 Packets.ReadFromReader(reader, ref GSMTerero);
                // The percentage is recomputed on every read, so it always follows the raw byte.
                GSMTereroSzazalek = ConvertGSMTerero(GSMTerero);

                Packets.ReadFromReader(reader, ref AkkuFeszultseg);
                // The battery percentage comes from the clamped voltage; TapFeszultseg gets no
                // conversion.
                AkkuSzintSzazalek = ConvertAkku(AkkuFeszultseg);

                Packets.ReadFromReader(reader, ref TapFeszultseg);

                Packets.ReadFromReader(reader, ref GPSSebesseg);
                // The km/h value is truncated toward zero. For example, 10 knots gives 18.
                GPSSebessegKMH = (byte)(this.GPSSebesseg * KNOT_TO_KMH);

                Packets.ReadFromReader(reader, ref GPSMuholdakSzama);
                // Each coordinate keeps both its raw 4-byte value and the converted degrees.
                byte[] fokPerc = reader.ReadBytes(4);
                GPSSzelesseg = BitConverter.ToUInt32(fokPerc, 0);
                GPSSzelessegDouble = GPSKoordinata(fokPerc);
                fokPerc = reader.ReadBytes(4);
                GPSHosszusag = BitConverter.ToUInt32(fokPerc, 0);
                GPSHosszusagDouble = GPSKoordinata(fokPerc);
            }

            // Adat is assigned only after every field has been parsed without error.
            this.Adat = data;
        }
        #endregion
    }
}
