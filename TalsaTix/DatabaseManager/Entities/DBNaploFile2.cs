/*
 * A second form of the same record that adds OlvasasiIndex, an entry length, a software version
 * and two CRC values, can take its bytes straight from an ADAT column, and sorts by DatumIdo
 * through IComparable. It is filled either from a DataRow, where the constructor parses every
 * column except ADAT and ESZKOZ_SZOFTVER, or from a DBNaploFile through RefreshFromNaploFile.
 * AdatString and Adat have private setters and are changed only by SetAdatStringFromRow and
 * RefreshFromNaploFile. Properties raise no change notifications.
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
    public class DBNaploFile2 : EntityBase, IComparable
    {
        #region Properties

        public UInt32 Id { get; set; }

        public DBDevice Eszkoz { get; set; }

        public Int64 Sorszam { get; set; }

        public UInt32 OlvasasiIndex { get; set; }

        public Int16 BejegyzesekSzama { get; set; }

        /// <summary>
        /// These hold boxed values whose runtime type comes from their setters: Int32 for
        /// BejegyzesekHossza and Int16 for the other three. They stay null unless loaded from a
        /// row.
        /// </summary>
        public Object BejegyzesekHossza { get; set; }
        public Object SzoftverVerzio { get; set; }
        public Object CRCAdd { get; set; }
        public Object CRCXor { get; set; }


        public DateTime FogadasDatumIdo { get; set; }

        public String FogadasDatumIdoString { get { return FogadasDatumIdo.ToString("G"); } }

        public DateTime DatumIdo { get; set; }

        public String DatumIdoString { get { return DatumIdo.ToString("G"); } }

        public Byte Serult { get; set; }

        public String SerultString { get { return LogError.GetLogErrorString(Serult); } }

        public String AdatString { get; private set; }

        public Byte[] Adat { get; private set; }
        #endregion
        #region Constructors

        /// <summary>
        /// Constructor alapértelmezett
        /// </summary>
        public DBNaploFile2()
        {
            Eszkoz = new DBDevice();
            // Sorszam starts at -1, a value that no UInt32 parsed from a row or copied from a
            // DBNaploFile can produce.
            Sorszam = -1;
            Adat = new Byte[0];
            AdatString = "";
        }

        /// <summary>
        /// Construktor NaploFile táblához tartozó DataRow-bol
        /// </summary>
        /// <param name="dr"></param>
        public DBNaploFile2(DataRow dr)
            : this()
        {
            // ADAT is not read here; call SetAdatStringFromRow when the row contains it.
            SetIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetSorszamFromRow(dr);
            SetOlvasasiIndexFromRow(dr);
            SetBejegyzesekHosszaFromRow(dr);
            SetSzoftverVerzioFromRow(dr);
            SetCRCAddFromRow(dr);
            SetCRCXorFromRow(dr);
            SetFogadasDatumIdoFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetBejegyzesekSzamaFromRow(dr);
            SetSerultFromRow(dr);
        }
        #endregion
        #region Setters
        public void SetIdFromRow(DataRow dr)
        {
            Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetEszkozFromRow(DataRow dr)
        {
            Eszkoz.Id = UInt32.Parse(dr["ESZKOZ_ID"].ToString());
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }
        public void SetEszkozSzoftverFromRow(DataRow dr)
        {
            Eszkoz.Szoftver = DataRowValue.GetRowValue(dr, "ESZKOZ_SZOFTVER", (Byte)0);
        }

        public void SetSorszamFromRow(DataRow dr)
        {
            // The value is parsed as UInt32 and then widened to Int64, so a negative value or one
            // above 4294967295 throws.
            Sorszam = UInt32.Parse(dr["SORSZAM"].ToString());
        }
        public void SetOlvasasiIndexFromRow(DataRow dr)
        {
            OlvasasiIndex = UInt32.Parse(dr["OLVASASI_INDEX"].ToString());
        }

        public void SetBejegyzesekHosszaFromRow(DataRow dr)
        {
            BejegyzesekHossza = Int32.Parse(dr["BEJEGYZESEK_HOSSZA"].ToString());
        }
        public void SetSzoftverVerzioFromRow(DataRow dr)
        {
            // SZOFTVER_VERZIO, CRC_ADD and CRC_XOR are each parsed as Int16, so any value outside
            // -32768..32767 throws an OverflowException.
            SzoftverVerzio = Int16.Parse(dr["SZOFTVER_VERZIO"].ToString());
        }
        public void SetCRCAddFromRow(DataRow dr)
        {
            CRCAdd = Int16.Parse(dr["CRC_ADD"].ToString());
        }
        public void SetCRCXorFromRow(DataRow dr)
        {
            CRCXor = Int16.Parse(dr["CRC_XOR"].ToString());
        }

        public void SetFogadasDatumIdoFromRow(DataRow dr)
        {
            FogadasDatumIdo = DataRowValue.GetRowValue<DateTime>(dr, "FOGADAS_DATUM_IDO", DateTime.MinValue);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetSerultFromRow(DataRow dr)
        {
            Serult = Byte.Parse(dr["SERULT"].ToString());
        }
        public void SetBejegyzesekSzamaFromRow(DataRow dr)
        {
            BejegyzesekSzama = DataRowValue.GetRowValue(dr, "BEJEGYZESEK_SZAMA", (Int16)0);
        }
        public void SetAdatStringFromRow(DataRow dr)
        {
            // The cast requires ADAT to hold a byte array, so DBNull or any other type throws
            // InvalidCastException. The same array becomes Adat and is also turned into hex text
            // for AdatString.
            Adat = (byte[]) dr["ADAT"];
            AdatString = Packets.GetHexStringFromByteArray(Adat);
        }
        #endregion
        public void RefreshFromNaploFile(DBNaploFile nf)
        {
            Id = nf.Id;
            // Eszkoz is copied, but Adat is the same array as in the source DBNaploFile, so later
            // changes to its bytes show in both objects.
            Eszkoz = nf.Eszkoz.Copy();
            Sorszam = nf.Sorszam;
            DatumIdo = nf.DatumIdo;
            FogadasDatumIdo = nf.FogadasDatumIdo;
            BejegyzesekSzama = nf.BejegyzesekSzama;
            // The Int32 ReadIndex is cast to UInt32; in an unchecked context a ReadIndex still at
            // its initial -1 becomes 4294967295.
            OlvasasiIndex = (UInt32)nf.ReadIndex;
            Serult = nf.Serult;
            Adat = nf.Adat;
            AdatString = nf.AdatString;
        }


        public int CompareTo(object obj)
        {
            // The as operator yields null for an argument that is not a DBNaploFile2, and reading
            // r.DatumIdo then throws NullReferenceException. Only DatumIdo is compared, so two
            // files with the same time compare equal and an unstable sort may swap them.
            DBNaploFile2 r = obj as DBNaploFile2;
            if (DatumIdo < r.DatumIdo) return -1;
            else if (DatumIdo == r.DatumIdo) return 0;
            else return 1;
        }
    }
}
