/*
 * Holds one recorded route point for a report, filled from a DataRow: GPS coordinates, speed, a
 * validity flag, the IsTap flag and a timestamp. The row constructor reads one fixed set of
 * columns. The other Set...FromRow families (Kullancs, Kullancs2, Kullancs3, Patrol) read the same
 * properties from differently shaped rows, so the caller picks the family that matches its query.
 * The string properties format the values for display and for embedding in JavaScript.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasUtvonal : EntityBase, IDatumIdo
    {
        /// <summary>
        /// Sofor and IsShowInfoWindow start as empty strings, so they are not null before being
        /// set.
        /// </summary>
        public DBKimutatasUtvonal()
        {
            Sofor = "";
            IsShowInfoWindow = "";
        }

        /// <summary>
        /// IsTap is not read here and stays false unless one of the Tap setters below is called
        /// afterwards.
        /// </summary>
        public DBKimutatasUtvonal(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetIsGPSValosFromRow(dr);
            SetGPSSebessegFromRow(dr);
            SetGPSSzelessegFromRow(dr);
            SetGPSHosszusagFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        public UInt32 Id { get; set; }
        public bool IsTap { get; set; }
        public UInt16 GPSSebesseg { get; set; }
        public string GPSSebessegKMH { get { return string.Format("{0} km/h", GPSSebesseg); } }
        public bool IsGPSValos { get; set; }
        public Double GPSSzelesseg { get; set; }
        /// <summary>
        /// ToString follows the current culture, so a comma decimal mark is turned into a dot to
        /// give a JavaScript number literal; for example, 47,4979 becomes 47.4979.
        /// </summary>
        public string GPSSzelessegStringJS { get { return GPSSzelesseg.ToString().Replace(',', '.'); } }
        public Double GPSHosszusag { get; set; }
        public string GPSHosszusagStringJS { get { return GPSHosszusag.ToString().Replace(',', '.'); } }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("G"); } }
        public string Sofor { get; set; }
        public DateTime? DatumIdoGyujtasElment { get; set; }
        /// <summary>
        /// Null gives an empty string rather than a formatted default date.
        /// </summary>
        public string DatumIdoGyujtasElmentString { get { return DatumIdoGyujtasElment == null ? "" : DatumIdoGyujtasElment.Value.ToString("yyyy.MM.dd. HH:mm:ss"); } }
        public string IsShowInfoWindow { get; set; }
                
        public void SetIdFromRow(DataRow dr)
        {
            // Parses the column's text, so DBNull (empty text) throws FormatException and a
            // negative value throws OverflowException instead of defaulting.
            Id = UInt32.Parse(dr["ID"].ToString());
        }
        public void SetIsGPSValosFromRow(DataRow dr)
        {
            // Reads GPS_VALOS here as a character flag, while the Kullancs variant below reads the
            // same column as a number greater than zero.
            IsGPSValos = DataRowValue.GetBoolRowValueFromChar(dr, "GPS_VALOS", false);
        }
        public void SetGPSSebessegFromRow(DataRow dr)
        {
            GPSSebesseg = DataRowValue.GetRowValue(dr, "GPS_SEBESSEG", (UInt16)0);
        }
        public void SetGPSSzelessegFromRow(DataRow dr)
        {
            // Double.Parse uses the current culture, so the stored text must use that culture's
            // decimal mark; DBNull throws.
            GPSSzelesseg = Double.Parse(dr["GPS_SZELESSEG"].ToString());
        }
        public void SetGPSHosszusagFromRow(DataRow dr)
        {
            GPSHosszusag = Double.Parse(dr["GPS_HOSSZUSAG"].ToString());
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetIsTapKullancsFromRow(DataRow dr)
        {
            // Any positive TAP value gives true; zero, a negative value or the default 0 gives
            // false.
            IsTap = DataRowValue.GetRowValue(dr, "TAP", 0) > 0 ? true : false;
        }
        public void SetIsGPSValosKullancsFromRow(DataRow dr)
        {
            IsGPSValos = DataRowValue.GetRowValue(dr, "GPS_VALOS", 0) > 0 ? true : false;
        }
        public void SetKullancsGPSSebessegFromRow(DataRow dr)
        {
            GPSSebesseg = DataRowValue.GetRowValue(dr, "GPS_SEBESSEG", (UInt16)0);
        }
        public void SetGPSSzelessegKullancsFromRow(DataRow dr)
        {
            GPSSzelesseg = Double.Parse(dr["GPS_SZELESSEG"].ToString());
        }
        public void SetGPSHosszusagKullancsFromRow(DataRow dr)
        {
            GPSHosszusag = Double.Parse(dr["GPS_HOSSZUSAG"].ToString());
        }
        public void SetIsTapKullancs2FromRow(DataRow dr)
        {
            // The Kullancs2 setters take IsTap from ADAT0, IsGPSValos from ADAT21, speed from
            // ADAT22, and the two coordinates from ADAT24 and ADAT25.
            IsTap = DataRowValue.GetRowValue(dr, "ADAT0", 0) > 0 ? true : false;
        }
        public void SetIsGPSValosKullancs2FromRow(DataRow dr)
        {
            IsGPSValos = DataRowValue.GetRowValue(dr, "ADAT21", 0) > 0 ? true : false;
        }
        public void SetKullancs2GPSSebessegFromRow(DataRow dr)
        {
            GPSSebesseg = DataRowValue.GetRowValue(dr, "ADAT22", (UInt16)0);
        }
        public void SetGPSSzelessegKullancs2FromRow(DataRow dr)
        {
            GPSSzelesseg = Double.Parse(dr["ADAT24"].ToString());
        }
        public void SetGPSHosszusagKullancs2FromRow(DataRow dr)
        {
            GPSHosszusag = Double.Parse(dr["ADAT25"].ToString());
        }
        public void SetIsGPSValosKullancs3FromRow(DataRow dr)
        {
            // STATUSZ_BITEK is tested as a bit set; in the Kullancs3 layout bit value 2 gives
            // IsGPSValos, and the default 0 gives false.
            short statuszBit = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
            IsGPSValos = ((statuszBit & 2) > 0) ? true : false;
        }
        public void SetIsGPSValosPatrolFromRow(DataRow dr)
        {
            short statuszBit = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
            // The Patrol layout takes IsGPSValos from bit value 16 instead of 2; for example, 17
            // gives true here but false in the Kullancs3 setter.
            IsGPSValos = ((statuszBit & 16) > 0) ? true : false;
        }
        public void SetIsTapGPSValosKullancs3FromRow(DataRow dr)
        {
            short statuszBit = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
            // Both flags come from a single read: with 3 both are true, and with 1 only IsTap is
            // true.
            IsTap = ((statuszBit & 1) > 0) ? true : false;
            IsGPSValos = ((statuszBit & 2) > 0) ? true : false;
        }
        public void SetIsTapGPSValosPatrolFromRow(DataRow dr)
        {
            short statuszBit = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
            IsTap = ((statuszBit & 1) > 0) ? true : false;
            // Bit 1 again gives IsTap, but bit 16 gives IsGPSValos: 17 sets both, 3 sets only
            // IsTap.
            IsGPSValos = ((statuszBit & 16) > 0) ? true : false;
        }
    }
}
