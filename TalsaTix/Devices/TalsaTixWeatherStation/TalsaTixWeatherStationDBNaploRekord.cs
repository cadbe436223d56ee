/*
 * Holds one stored status log entry of a weather station: status, error and alarm bit fields, a
 * GSM connection level, signal and supply values, and the GPS position. An entry is loaded either
 * from a DataRow or from a decoded full status packet. Both constructors set Hiba before calling
 * _refreshError, which copies its two lowest bits into IsRTCHiba and IsFlashHiba. Most of the
 * remaining members are read-only views that turn the bit fields and the GSM level into display
 * text or hex strings.
 */
using System;
using TalsaTix.DatabaseManager.Entities;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	public class TalsaTixWeatherStationDBNaploRekord : ANaploRekord
	{
		#region Constructors

		public TalsaTixWeatherStationDBNaploRekord()
		{
		}

		public TalsaTixWeatherStationDBNaploRekord( DataRow dr )
			: base( dr )
		{
			this.SetAllapotFromRow( dr );
			this.SetHibaFromRow( dr );
			// Must follow SetHibaFromRow: the RTC and flash flags are recomputed from Hiba, and
			// calling this earlier would derive them from 0.
			this._refreshError( (short)this.Hiba );
			this.SetRiasztasFromRow( dr );
			this.SetGSMStatuszFromRow( dr );
			this.SetGSMTereroFromRow( dr );
			this.SetTapfeszultsegFromRow( dr );
			this.SetAkkuSzintSzazalekFromRow( dr );
			this.SetGPSSebessegFromRow( dr );
			this.SetGPSMuholdakSzamaFromRow( dr );
			this.SetGPSSzelessegFromRow( dr );
			this.SetGPSHosszusagFromRow( dr );
		}

		public TalsaTixWeatherStationDBNaploRekord( BaseLogPacket blp )
			: this()
		{
			DatumIdo = blp.DTDatumIdo;
			LogTipus = LogType.GetEszkozLogTipus( 54, blp.LogTipus );

			// The DataRow path fills every property. This packet path sets only alarm, error,
			// status, GSM and supply values, so AkkuSzintSzazalek and all GPS fields stay 0.
			TalsaTixWeatherStationFullStatusPacket cwsfsp = blp.ILog as TalsaTixWeatherStationFullStatusPacket;
			if (cwsfsp != null)
			{
				Riasztas = cwsfsp.Riasztas;
				// Hiba is narrowed to 16 bits here, so error bits above 0xFFFF from the packet do
				// not survive into Hiba.
				Hiba = (short)cwsfsp.Error & 0xFFFF;
				this._refreshError( (short)this.Hiba );
				this.Allapot = cwsfsp.Allapot;
				this.GSMStatusz = cwsfsp.GSMStatusz;
				// GSMTerero receives the packet's signal strength in percent and Tapfeszultseg its
				// battery voltage value, with no unit conversion here.
				this.GSMTerero = cwsfsp.GSMTereroSzazalek;
				this.Tapfeszultseg = cwsfsp.AkkuFeszultseg;
			}
		}
        #endregion
        #region TalsaTixWeatherStationNapi
        public short Allapot { get; set; }
        public string AllapotHexString
        {
            get
            {
                // X2 pads to at least two hex digits, so 5 gives "05"; a negative short prints all
                // four digits, so 0x8000 gives "8000".
                return Allapot.ToString("X2");
            }
        }
        /// <summary>
        /// Each bit test is independent: Allapot 0x13 makes IsTap, IsGPSValos and IsFenyerzekeloIn
        /// true, and IsOut1 and IsOut2 false.
        /// </summary>
        public bool IsTap { get { return (Allapot & 0x1) > 0; } }
        public bool IsGPSValos { get { return (Allapot & 0x2) > 0; } }
        public string IsGPSValosString { get { return IsGPSValos ? "Érvényes" : "Érvénytelen"; } }
        public bool IsOut1 { get { return (Allapot & 0x4) > 0; } }
        public bool IsOut2 { get { return (Allapot & 0x8) > 0; } }
        public bool IsFenyerzekeloIn { get { return (Allapot & 0x10) > 0; } }
        public int Hiba { get; set; }
        public string HibaHexString
        {
            get
            {
                // Casting to short keeps values with bit 15 set at four hex digits, as in
                // AllapotHexString; the cast drops any bit above 0xFFFF.
                return ((short)Hiba).ToString("X2");
            }
        }
        public string HibaString
        {
            get
            {
                // Appends one line per set bit, lowest bit first, so Hiba 0x5 yields the RTC line
                // followed by the G sensor line.
                MyStringBuilder hibaString = new MyStringBuilder();

                if ((Hiba & 0x1) > 0) hibaString.AppendLine("RTC hiba");
                if ((Hiba & 0x2) > 0) hibaString.AppendLine("Flash hiba");
                if ((Hiba & 0x4) > 0) hibaString.AppendLine("G szenzor hiba");
                if ((Hiba & 0x8) > 0) hibaString.AppendLine("GPS hiba");
                if ((Hiba & 0x10) > 0) hibaString.AppendLine("A30 hőmérő hiba");
                if ((Hiba & 0x20) > 0) hibaString.AppendLine("GPS antenna hiba");
                if ((Hiba & 0x40) > 0) hibaString.AppendLine("Hőmérséklet és pára szenzor hiba");
                if ((Hiba & 0x80) > 0) hibaString.AppendLine("Nyomás szenzor hiba");
                if ((Hiba & 0x100) > 0) hibaString.AppendLine("Talajnedvesség szenzor 1 hiba");
                if ((Hiba & 0x200) > 0) hibaString.AppendLine("Talajnedvesség szenzor 2 hiba");
                if ((Hiba & 0x400) > 0) hibaString.AppendLine("Piranometer szenzor hiba");
                if ((Hiba & 0x800) > 0) hibaString.AppendLine("Levél szenzor hiba");
                if ((Hiba & 0x1000) > 0) hibaString.AppendLine("Csapadék szenzor hiba");
                if ((Hiba & 0x2000) > 0) hibaString.AppendLine("Szélsebesség szenzor hiba");
                if ((Hiba & 0x4000) > 0) hibaString.AppendLine("Szélirány szenzor hiba");
                if ((Hiba & 0x8000) > 0) hibaString.AppendLine("Talajnedvesség szenzor 3 hiba");
                if ((Hiba & 0x10000) > 0) hibaString.AppendLine("Hőmérséklet szenzor hiba");

                return hibaString.ToString();
            }
        }
        /// <summary>
        /// Can be set on their own, but both constructors overwrite them from Hiba through
        /// _refreshError.
        /// </summary>
        public bool IsRTCHiba { get; set; }
        public bool IsFlashHiba { get; set; }
        public int Riasztas { get; set; }
        public string RiasztasHexString
        {
            get
            {
                return Riasztas.ToString("X2");
            }
        }
        /// <summary>
        /// GSMStatusz is a progress level, not a bit field: each flag below is true when the level
        /// is above its step. Level 4 makes IsGSMTap, IsGSMSorosPortiKommunikacio, IsGSMPinKodOk
        /// and IsGSMKapcsolat true, and the SMS, GPRS and server flags false.
        /// </summary>
        public short GSMStatusz { get; set; }
        public bool IsGSMTap
        {
            get
            {
                return GSMStatusz > 0;
            }
        }
        public bool IsGSMSorosPortiKommunikacio
        {
            get
            {
                return GSMStatusz > 1;
            }
        }
        public bool IsGSMPinKodOk
        {
            get
            {
                return GSMStatusz > 2;
            }
        }
        public bool IsGSMKapcsolat
        {
            get
            {
                return GSMStatusz > 3;
            }
        }
        public bool IsGSMSMSFogadas
        {
            get
            {
                return GSMStatusz > 4;
            }
        }
        public bool IsGPRSKapcsolat
        {
            get
            {
                return GSMStatusz > 5;
            }
        }
        public bool IsGSMSzerverKommunikacio
        {
            get
            {
                return GSMStatusz > 6;
            }
        }
        public string GSMStatuszString
        {
            get
            {
                // Produces seven lines, one per GSM flag, choosing either the positive or the
                // negative text for each.
                MyStringBuilder statusz = new MyStringBuilder();

                if( IsGSMTap) statusz.AppendLine("Van gsm táp"); else statusz.AppendLine("Nincs gsm táp");
                if (IsGSMSorosPortiKommunikacio) statusz.AppendLine("Van gsm soros porti kommunikáció"); else statusz.AppendLine("Nincs gsm soros porti kommunikáció");
                if (IsGSMPinKodOk) statusz.AppendLine("GSM PIN kód rendben"); else statusz.AppendLine("GSM PIN kód nem megfelelő");
                if (IsGSMKapcsolat) statusz.AppendLine("GSM hálózatra felcsatlakozott"); else statusz.AppendLine("GSM hálózatra nincs felcsatlakozva");
                if (IsGSMSMSFogadas) statusz.AppendLine("SMS fogadásra képes"); else statusz.AppendLine("SMS fogadásra nem képes");
                if (IsGPRSKapcsolat) statusz.AppendLine("Van GPRS kapcsolat"); else statusz.AppendLine("Nincs GPRS kapcsolat");
                if (IsGSMSzerverKommunikacio) statusz.AppendLine("Van kommunikáció a szerverrel"); else statusz.AppendLine("Nincs kommunikáció a szerverrel");


                return statusz.ToString();
            }
        }
        public short GSMTerero { get; set; }
        public int Tapfeszultseg { get; set; }
        public short AkkuSzintSzazalek { get; set; }
        public short GPSSebesseg { get; set; }
        public short GPSMuholdakSzama { get; set; }
        public double GPSSzelesseg { get; set; }
        public string GPSSzelessegString
        {
            get
            {
                return GPSSzelesseg.ToString();
            }
        }
        public string GPSSzelessegStringJS
        {
            get
            {
                // double.ToString follows the current culture, which may write a decimal comma;
                // replacing it with a dot gives a form JavaScript can parse, so "47,5" becomes
                // "47.5".
                return GPSSzelessegString.Replace(",", ".");
            }
        }
        public double GPSHosszusag { get; set; }
        public string GPSHosszusagString
        {
            get
            {
                return GPSHosszusag.ToString();
            }
        }
        public string GPSHosszusagStringJS
        {
            get
            {
                return GPSHosszusagString.Replace(",", ".");
            }
        }
        #endregion
        #region Functions

        /// <summary>
        /// Only bits 0x1 and 0x2 are mirrored; the parameter is a short, so callers cast Hiba
        /// before passing it.
        /// </summary>
        private void _refreshError( short error )
		{
			this.IsRTCHiba = (error & 0x1) > 0;
			this.IsFlashHiba = (error & 0x2) > 0;
		}

		#endregion

		#region SetFunctions
		public void SetAllapotFromRow( DataRow dr )
		{
            this.Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
		}

		public void SetHibaFromRow( DataRow dr )
		{
			// The short read from HIBA_BYTE is sign-extended to int, and the mask brings it back
			// into 0 to 65535. A stored -32768 becomes 0x8000, so the 0x8000 test in HibaString
			// still matches.
			this.Hiba = DataRowValue.GetRowValue( dr, "HIBA_BYTE", (short)0 ) & 0xFFFF;
		}

		public void SetRiasztasFromRow( DataRow dr )
		{
			this.Riasztas = DataRowValue.GetRowValue( dr, "RIASZTAS_BITEK", (short)0 );
		}

		public void SetGSMStatuszFromRow( DataRow dr )
		{
			this.GSMStatusz = DataRowValue.GetRowValue( dr, "GSM_STATUSZ", (short)0 );
		}

		public void SetGSMTereroFromRow( DataRow dr )
		{
			this.GSMTerero = DataRowValue.GetRowValue( dr, "GSM_TERERO", (short)0 );
		}

		public void SetTapfeszultsegFromRow( DataRow dr )
		{
			// The default 0 is an int literal rather than a short, matching the int Tapfeszultseg
			// property.
			this.Tapfeszultseg = DataRowValue.GetRowValue( dr, "TAPFESZULTSEG", 0 );
		}

		public void SetAkkuSzintSzazalekFromRow( DataRow dr )
		{
			this.AkkuSzintSzazalek = DataRowValue.GetRowValue( dr, "AKKU_SZINT_SZAZALEK", (short)0 );
		}

		public void SetGPSSebessegFromRow( DataRow dr )
		{
			this.GPSSebesseg = DataRowValue.GetRowValue( dr, "GPS_SEBESSEG", (short)0 );
		}

		public void SetGPSMuholdakSzamaFromRow( DataRow dr )
		{
			this.GPSMuholdakSzama = DataRowValue.GetRowValue( dr, "GPS_MUHOLDAK_SZAMA", (short)0 );
		}

		public void SetGPSSzelessegFromRow( DataRow dr )
		{
			// (double)0f is a double 0.0 default, matching the double property.
			this.GPSSzelesseg = DataRowValue.GetRowValue( dr, "GPS_SZELESSEG", (double)0f );
		}

		public void SetGPSHosszusagFromRow( DataRow dr )
		{
			this.GPSHosszusag = DataRowValue.GetRowValue( dr, "GPS_HOSSZUSAG", (double)0f );
		}

		#endregion
	}
}
