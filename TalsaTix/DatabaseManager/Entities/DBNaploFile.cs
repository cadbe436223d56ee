/*
 * Holds one record read from a DataRow: ids, a DBDevice with id and name, a sequence number, an
 * entry count, two DateTime values, a Serult code shown through LogError, a ReadIndex, and the
 * data both as AdatString text and as an Adat byte array. Properties are plain auto-properties and
 * raise no change notifications. The DataRow constructor fills everything except Adat and the
 * device's Szoftver: Adat stays empty until CreateAdatFromAdatString converts AdatString, and
 * SetEszkozSzoftverFromRow must be called separately.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// NaploFile entitás
    /// </summary>
    public class DBNaploFile : EntityBase
    {
        #region Properties

        public UInt32 Id { get; set; }

        public DBDevice Eszkoz { get; set; }

        public UInt32 Sorszam { get; set; }

        public Int16 BejegyzesekSzama { get; set; }

        public DateTime FogadasDatumIdo { get; set; }

        /// <summary>
        /// The "G" format uses the current culture's short date and long time pattern, so this text
        /// differs between locales.
        /// </summary>
        public String FogadasDatumIdoString { get { return FogadasDatumIdo.ToString("G"); } }

        public DateTime DatumIdo { get; set; }

        public String DatumIdoString { get { return DatumIdo.ToString("G"); } }

        public Byte Serult { get; set; }

        public String SerultString { get { return LogError.GetLogErrorString(Serult); } }

        public Int32 ReadIndex {get;set;}

        public String AdatString { get; set; }

        public Byte[] Adat { get; set; }
        #endregion
        #region Constructors

        /// <summary>
        /// Constructor alapértelmezett
        /// </summary>
        public DBNaploFile()
        {
            Eszkoz = new DBDevice();
            // ReadIndex starts at -1, and Adat starts as an empty array, so code that reads Adat
            // before CreateAdatFromAdatString gets no bytes rather than null.
            ReadIndex = -1;
            Adat = new Byte[0];
            AdatString = "";
        }

        /// <summary>
        /// Construktor NaploFile táblához tartozó DataRow-bol
        /// </summary>
        /// <param name="dr"></param>
        public DBNaploFile(DataRow dr)
            :this()
        {
            SetIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetSorszamFromRow(dr);
            SetFogadasDatumIdoFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetReadIndexFromRow(dr);
            SetBejegyzesekSzamaFromRow(dr);
            SetSerultFromRow(dr);
            SetAdatStringFromRow(dr);
        }
        #endregion
        #region Setters
        public void SetIdFromRow(DataRow dr)
        {
            // ID, ESZKOZ_ID, SORSZAM, DATUM_IDO, SERULT and READ_INDEX are parsed strictly from
            // their text, so a DBNull or an out-of-range value throws; the other columns use
            // GetRowValue with a default.
            Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetEszkozFromRow(DataRow dr)
        {
            // The values are written into the DBDevice created by the constructor rather than
            // replacing it.
            Eszkoz.Id = UInt32.Parse(dr["ESZKOZ_ID"].ToString());
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }
        public void SetEszkozSzoftverFromRow(DataRow dr)
        {
            Eszkoz.Szoftver = DataRowValue.GetRowValue(dr, "ESZKOZ_SZOFTVER", (Byte)0);
        }

        public void SetSorszamFromRow(DataRow dr)
        {
            Sorszam = UInt32.Parse(dr["SORSZAM"].ToString());
        }

        public void SetFogadasDatumIdoFromRow(DataRow dr)
        {
            FogadasDatumIdo = DataRowValue.GetRowValue<DateTime>(dr, "FOGADAS_DATUM_IDO", DateTime.MinValue);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // The value goes through ToString and DateTime.Parse in the current culture, so when
            // the column holds a DateTime, only whole seconds survive the round trip.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetSerultFromRow(DataRow dr)
        {
            Serult = Byte.Parse(dr["SERULT"].ToString());
        }
        public void SetReadIndexFromRow(DataRow dr)
        {
            ReadIndex = Int32.Parse(dr["READ_INDEX"].ToString());
        }
        public void SetBejegyzesekSzamaFromRow(DataRow dr)
        {
            BejegyzesekSzama = DataRowValue.GetRowValue(dr, "BEJEGYZESEK_SZAMA", (Int16)0);
        }
        public void SetAdatStringFromRow(DataRow dr)
        {
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");
        }

        /// <summary>
        /// Adat is left unchanged when AdatString is null or empty; otherwise it is replaced with
        /// the bytes decoded by Packets.GetByteArrayFromHexText.
        /// </summary>
        public void CreateAdatFromAdatString()
        {
            if (!String.IsNullOrEmpty(AdatString))
                Adat = Packets.GetByteArrayFromHexText(AdatString);
        }
        #endregion
    }
}
