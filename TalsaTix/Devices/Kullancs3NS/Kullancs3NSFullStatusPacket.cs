using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Kullancs3NS
{
	/// <summary>
	/// Kullancs3NSSatusPacket
	/// </summary>
	public class Kullancs3NSFullStatusPacket : EntityBase, ILog, IPacket
	{

		/// <summary>
		/// Fixed 18-byte status: alarm, error and state flag bytes, GSM 1, battery 2, supply 2,
		/// speed 1, satellites 1, then latitude 4 and longitude 4.
		/// </summary>
		public static int MinSize = 18;
        public static int Size = MinSize;

        #region Constructors
        public Kullancs3NSFullStatusPacket()
        {
        }

  
        #endregion

        public byte[] Adat { get; set; }


        public const double KNOT_TO_KMH = 1.852;
        public byte Riasztas; // status
        public byte Error; // error
        public byte Allapot;
        public byte GSMTerero; // Csak a status byte értéke
        public ushort AkkuFeszultseg;
        public ushort TapFeszultseg;
        public byte GPSSebesseg;
        public byte GPSMuholdakSzama;

        //Coord
        public uint GPSSzelesseg;
        public uint GPSHosszusag;
        
        /// <summary>
        /// Mozgás riasztás
        /// </summary>
        public bool IsMozgasRiasztas;

        /// <summary>
        /// Tápfeszültség megváltozott riasztás
        /// </summary>
        public bool IsTapfeszultsegMegvaltozottRiasztas;

        /// <summary>
        /// Hívás riasztás
        /// </summary>
        public bool IsHivasRiasztas;

        /// <summary>
        /// G szenzor hiba
        /// </summary>
        public bool IsGSzenzorHiba;

        /// <summary>
        /// RTC hiba
        /// </summary>
        public bool IsRTCHiba;

        /// <summary>
        /// SD hiba
        /// </summary>
        public bool IsSDHiba;

        /// <summary>
        /// Can hiba
        /// </summary>
        public bool IsCanHiba;

        /// <summary>
        /// GPS hiba
        /// </summary>
        public bool IsGPSHiba;

        /// <summary>
        /// GSM hiba
        /// </summary>
        public bool IsGSMHiba;

        /// <summary>
        /// Flash hiba
        /// </summary>
        public bool IsFlashHiba;

        /// <summary>
        /// Tápfeszültség töltés akkumulátor alatt van
        /// </summary>
        public bool IsTap;

        /// <summary>
        /// GSM tap
        /// </summary>
        public bool IsGSMTap;

        /// <summary>
        /// GSM kapcsolat
        /// </summary>
        public bool IsGSMKapcsolat;

        /// <summary>
        /// GPRS kapcsolat
        /// </summary>
        public bool IsGPRSKapcsolat;

        /// <summary>
        /// GPS érvényes
        /// </summary>
        public bool IsGPSValos;

        /// <summary>
        /// IN11
        /// </summary>
        public bool In11;

        /// <summary>
        /// IN10
        /// </summary>
        public bool In10;

        /// <summary>
        /// IN02
        /// </summary>
        public bool In02;

        /// <summary>
        /// GSM térerő százalékban
        /// </summary>
        public byte GSMTereroSzazalek;

        /// <summary>
        /// Akku szint százalékban
        /// </summary>
        public byte AkkuSzintSzazalek;

        /// <summary>
        /// GPS sebesség km/h-ban
        /// </summary>
        public byte GPSSebessegKMH;

        /// <summary>
        /// GPS szélesség
        /// </summary>
        public double GPSSzelessegDouble;

        /// <summary>
        /// GPS hosszúság
        /// </summary>
        public double GPSHosszusagDouble;
        
        /// <summary>
        /// Km-óra álása méterben
        /// </summary>
        public uint Kilometerora;

        /// <summary>
        /// Átkonvertáljuk 0 - 100%-ra.
        /// </summary>
        /// <param name="val">Nyers érték.</param>
        /// <returns>Akku szint százalékban.</returns>
        public static byte ConvertAkku(ushort val)
        {
            // Battery raw values are clamped to 6100..7100 and mapped linearly to 0..100%. For
            // example, 6600 gives 50.
            if (val > 7100) val = 7100;
            else if (val < 6100) val = 6100;

            // The cast truncates, so 6609 gives 50.9, which becomes 50.
            return (byte)((val - 6100) / 1000.0 * 100.0);
        }

        public static byte ConvertGSMTerero(byte val)
        {
            // Signal is clamped to 0..31. For example, 15 gives 48.38, which becomes 48.
            if (val > 31) val = 31;
            return (byte)(val / 31.0 * 100);
        }
        public static double FokPerc(byte fok, uint fokperc)
        {
            // The fractional value is fokperc/600000, formatted to 8 decimals. For example, 300000
            // gives 0.5, so with fok 47 the result is 47.5.
            var d = (float)fokperc / 600000;
            var vperc = d.ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);
            // Split and parse use the invariant culture, so the current culture does not matter.
            return Double.Parse(String.Format("{0}.{1}", fok.ToString(), vperc.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Byte 3 holds the degrees. Bytes 0..2 hold a little-endian fraction whose top bit is the
        /// sign, and a clear bit makes the result negative.
        /// </summary>
        public static double GPSKoordinata(byte[] val)
        {
            var fok = val[3];
            var vperc = new byte[4];
            // Only 3 bytes are copied, so the fourth byte of vperc stays 0 and the degree byte
            // does not leak into the fraction.
            Buffer.BlockCopy(val, 0, vperc, 0, 3);
            var egyPlusz = (byte)(vperc[2] & 0x80);
            // The sign bit is cleared so it is not counted in the fraction.
            vperc[2] = (byte)(vperc[2] & 0x7F);

            uint fokperc = BitConverter.ToUInt32(vperc, 0);
            var ert = FokPerc(fok, fokperc);
            if (egyPlusz == 0) ert *= -1;
            return ert;
        }


        private void _refreshRiasztas()
        {
            IsMozgasRiasztas = (Riasztas & 0x01) > 0;
            IsTapfeszultsegMegvaltozottRiasztas = (Riasztas & 0x02) > 0;
            IsHivasRiasztas = (Riasztas & 0x04) > 0;
        }

        private void _refreshError()
        {
            IsGSzenzorHiba = (Error & 0x01) > 0;
            IsRTCHiba = (Error & 0x02) > 0;
            IsSDHiba = (Error & 0x04) > 0;
            IsCanHiba = (Error & 0x08) > 0;
            IsGPSHiba = (Error & 0x10) > 0;
            IsGSMHiba = (Error & 0x20) > 0;
            IsFlashHiba = (Error & 0x40) > 0;
        }

        private void _refreshAllapot()
        {
            // 00000011 = Töltés akkumulátorról tölt.
            // 00000010 = Nincs feszültség adja magát GSM-mel.
            // 00000001 = Külső töltésen van.
            // 00000000 = Nincs töltésen.
            IsTap = (Allapot & 0x01) > 0;
            // Bits 0 and 1 both set means the device is charging from the battery, as listed
            // above.
            IsGSMTap = (Allapot & 0x02) > 0;


            IsGSMKapcsolat = (Allapot & 0x04) > 0;
            IsGPRSKapcsolat = (Allapot & 0x08) > 0;
            IsGPSValos = (Allapot & 0x10) > 0;
            In11 = (Allapot & 0x20) > 0;
            In10 = (Allapot & 0x40) > 0;
            In02 = (Allapot & 0x80) > 0;
        }

        public string ToStringGPS()
        {
            return String.Format(
                "GPS érvényesség: {0}; GPS szélesség: {1}; GPS hosszúság: {2}; ",
                IsGPSValos ? "Érvényes" : "Érvénytelen",
                GPSSzelessegDouble,
                GPSHosszusagDouble);
        }

        

        

        #region Implementations


        /// <summary>
        /// Visszaadja, hogy mennyi méretű adatot foglal le a csomag.
        /// </summary>
        /// <returns></returns>
        public virtual int GetSize()
        {
            // Size equals MinSize and both are static and writable, so changing one does not
            // update the other.
            return Size;
        }

        /// <summary>
        /// Visszaadja, hogy mennyi máretűnek kell lennie.
        /// </summary>
        /// <returns></returns>
        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        /// <summary>
        /// Visszaadja a csomag byte[] tartalmát.
        /// </summary>
        /// <returns></returns>
        public virtual byte[] ToBytes()
        {
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(Riasztas);
                brOut.Write(Error);
                brOut.Write(Allapot);
                brOut.Write(GSMTerero);
                brOut.Write(AkkuFeszultseg);
                brOut.Write(TapFeszultseg);
                brOut.Write(GPSSebesseg);
                brOut.Write(GPSMuholdakSzama);
                brOut.Write(GPSSzelesseg);
                brOut.Write(GPSHosszusag);

                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        /// <summary>
        /// Feltölti az adatokat a csomagba.
        /// </summary>
        /// <param name="data"></param>
        public virtual void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var memoryStream = new MemoryStream(data))
            {
                var binaryReader = new BinaryReader(memoryStream);

                // The flag bytes have to be read before the refresh calls, because those decode
                // the fields that were just filled.
                Packets.ReadFromReader(binaryReader, ref Riasztas); 
                Packets.ReadFromReader(binaryReader, ref Error);
                Packets.ReadFromReader(binaryReader, ref Allapot);

                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();

                //Térerő
                Packets.ReadFromReader(binaryReader, ref GSMTerero);
                GSMTereroSzazalek = ConvertGSMTerero(GSMTerero);

                //Akku
                Packets.ReadFromReader(binaryReader, ref AkkuFeszultseg);
                AkkuSzintSzazalek = ConvertAkku(AkkuFeszultseg);

                //Tap
                Packets.ReadFromReader(binaryReader, ref TapFeszultseg);

                //GPS
                Packets.ReadFromReader(binaryReader, ref GPSSebesseg);
                // Knots are converted to km/h and the cast truncates. Raw 138 gives 255.6, which
                // becomes 255, and anything above 137 overflows the byte.
                GPSSebessegKMH = (byte) (GPSSebesseg * KNOT_TO_KMH);
                Packets.ReadFromReader(binaryReader, ref GPSMuholdakSzama);
                
                //Koordináta               
                var gpsBytes = binaryReader.ReadBytes(4); // Megcsináljuk a GPS szélességet.
                // The raw uint keeps the sign bit and the degree byte as they are, so ToBytes
                // writes back the original 4 bytes.
                GPSSzelesseg = BitConverter.ToUInt32(gpsBytes, 0);
                GPSSzelessegDouble = GPSKoordinata(gpsBytes);

                gpsBytes = binaryReader.ReadBytes(4); // Megcsináljuk a GPS hosszúságot.
                GPSHosszusag = BitConverter.ToUInt32(gpsBytes, 0);
                GPSHosszusagDouble = GPSKoordinata(gpsBytes);
            }
            Adat = data;
        }
    }
    #endregion
}
