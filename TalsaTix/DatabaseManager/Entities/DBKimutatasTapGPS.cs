/*
 * Represents one power-and-position sample for map display: power flag, GPS-valid flag, latitude,
 * longitude and timestamp. The DataRow constructor reads the default layout, with character flags
 * and named GPS columns. The Kullancs, Kullancs2, Kullancs3 and Patrol setters read the same facts
 * from other device layouts. Values a setter does not touch keep what they had.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasTapGPS : EntityBase, IDatumIdo
    {
        #region Constructor

        public DBKimutatasTapGPS()
        {
        }

        public DBKimutatasTapGPS(DataRow dr)
            : this()
        {
            SetIsTapFromRow(dr);
            SetIsGPSValosFromRow(dr);
            SetGPSSzelessegFromRow(dr);
            SetGPSHosszusagFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public uint Id { get; set; }
        public Boolean IsTap { get; set; }
        public Boolean IsGPSValos { get; set; }

        public double GPSSzelesseg { get; set; }

        public String GPSSzelessegStringJS
        {
            // double.ToString uses the current culture. Replacing a comma with a dot gives
            // script-ready text, so 47,5 becomes "47.5".
            get { return GPSSzelesseg.ToString().Replace(",", "."); }
        }

        public double GPSHosszusag { get; set; }

        public String GPSHosszusagStringJS
        {
            get { return GPSHosszusag.ToString().Replace(",", "."); }
        }

        public DateTime DatumIdo { get; set; }

        public String DatumIdoString
        {
            get { return DatumIdo.ToString("G"); }
        }

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetIsTapFromRow(DataRow dr)
        {
            // Missing or unreadable flags default to false through the fallback passed to
            // DataRowValue.
            IsTap = DataRowValue.GetBoolRowValueFromChar(dr, "TAP", false);
        }

        public void SetIsGPSValosFromRow(DataRow dr)
        {
            IsGPSValos = DataRowValue.GetBoolRowValueFromChar(dr, "GPS_VALOS", false);
        }

        public void SetGPSSzelessegFromRow(DataRow dr)
        {
            // Parsed with the current culture, so the stored text must use that culture's decimal
            // separator.
            GPSSzelesseg = double.Parse(dr["GPS_SZELESSEG"].ToString());
        }

        public void SetGPSHosszusagFromRow(DataRow dr)
        {
            GPSHosszusag = double.Parse(dr["GPS_HOSSZUSAG"].ToString());
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetIsTapKullancsFromRow(DataRow dr)
        {
            IsTap =
                (DataRowValue.GetRowValue(dr, "TAP", 0) > 0) ?
                true : false;
        }

        public void SetIsGPSValosKullancsFromRow(DataRow dr)
        {
            IsGPSValos =
                (DataRowValue.GetRowValue(dr, "GPS_VALOS", 0) > 0) ?
                true : false;
        }

        public void SetIsTapKullancs2FromRow(DataRow dr)
        {
            IsTap =
                (DataRowValue.GetRowValue(dr, "ADAT0", 0) > 0) ?
                true : false;
        }

        public void SetIsGPSValosKullancs2FromRow(DataRow dr)
        {
            // In this layout the flags and coordinates sit in numbered ADAT columns: ADAT0 power,
            // ADAT21 GPS valid, ADAT24 latitude, ADAT25 longitude.
            IsGPSValos =
                (DataRowValue.GetRowValue(dr, "ADAT21", 0) > 0) ?
                true : false;
        }

        public void SetGPSSzelessegKullancs2FromRow(DataRow dr)
        {
            GPSSzelesseg = double.Parse(dr["ADAT24"].ToString());
        }

        public void SetGPSHosszusagKullancs2FromRow(DataRow dr)
        {
            GPSHosszusag = double.Parse(dr["ADAT25"].ToString());
        }

        public void SetIsTapGPSValosKullancs3FromRow(DataRow dr)
        {
            // Both flags come from one status word: bit 0x0001 is power and bit 0x0002 is GPS
            // valid. For example, 0x0003 sets both true and 0x0001 sets only power.
            Int16 value = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (Int16)0);
            IsTap = ((value & 0x0001) > 0) ? true : false;
            IsGPSValos = ((value & 0x0002) > 0) ? true : false;
        }

        public void SetIsTapGPSValosPatrolFromRow(DataRow dr)
        {
            Int16 value = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (Int16)0);
            IsTap = ((value & 0x0001) > 0) ? true : false;
            // Patrol keeps power in bit 0x0001 but GPS validity in bit 0x0010. So 0x0011 gives
            // true for both here, while the Kullancs3 setter would give false for GPS.
            IsGPSValos = ((value & 0x0010) > 0) ? true : false;
        }

        #endregion Methods
    }
}
