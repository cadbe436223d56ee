using System;
using System.Windows;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.Devices;
using System.Data;
using Newtonsoft.Json;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Log file read from a device, one per database row; instances order by DatumIdo, the time the
    /// row was loaded into the database, not by FileDatumIdo.
    /// </summary>
    public class DBNaploFile3 : TalsaTix.Classes.EntityBase, IComparable
    {
        public DBNaploFile3()
        {
            // -1 marks an instance not yet filled from a device or a row; the row constructor
            // overwrites it with an unsigned value.
            Sorszam = -1;
            // Empty array rather than null, so AdatString and serialization have data to work with
            // before Adat is set.
            Adat = new byte[] { };
            OlvasasiIndex = 0;
            IrasiIndex = 0;
        }

        /// <summary>
        /// Used when a file arrives from a device: it starts unprocessed, with Feldolgozva 0 and
        /// FeldolgozasDatumIdo set to DateTime.MinValue, and Id and DatumIdo keep their defaults
        /// until the row is stored.
        /// </summary>
        public DBNaploFile3(int eszkozId, long sorszam, uint olvasasiIndex, Int16 bejegyzesekSzama,
            int bejegyzesekHossza, Int16 szoftverVerzio, Int16 crcAdd, Int16 crcXor, DateTime fileDatumIdo, byte serult, uint irasiIndex, byte[] adat)
        {
            EszkozId = eszkozId;
            Sorszam = sorszam;
            OlvasasiIndex = olvasasiIndex;
            BejegyzesekSzama = bejegyzesekSzama;
            BejegyzesekHossza = bejegyzesekHossza;
            SzoftverVerzio = szoftverVerzio;
            CRCAdd = crcAdd;
            CRCXor = crcXor;
            FileDatumIdo = fileDatumIdo;
            Serult = serult;
            IrasiIndex = irasiIndex;
            Adat = adat;
            Feldolgozva = 0;
            FeldolgozasDatumIdo = DateTime.MinValue;
        }

        /// <summary>
        /// EszkozId is not read from the row, so it stays 0 here. ID, SORSZAM, OLVASASI_INDEX,
        /// BEJEGYZESEK_HOSSZA, SZOFTVER_VERZIO, CRC_ADD, CRC_XOR, DATUM_IDO and SERULT must hold
        /// parsable values, or the matching Parse call throws.
        /// </summary>
        public DBNaploFile3(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetEszkozTipusIdFromRow(dr);
            SetSorszamFromRow(dr);
            SetOlvasasiIndexFromRow(dr);
            SetBejegyzesekSzamaFromRow(dr);
            SetBejegyzesekHosszaFromRow(dr);
            SetSzoftverVerzioFromRow(dr);
            SetCRCAddFromRow(dr);
            SetCRCXorFromRow(dr);
            SetFileDatumIdoFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetSerultFromRow(dr);
            SetIrasiIndexFromRow(dr);
            SetFeldolgozvaFromRow(dr);
            SetFeldolgozasDatumIdoFromRow(dr);
            SetAdatStringFromRow(dr);
        }

/// <summary>
/// Az adatbázis elsődleges kulcsa
/// </summary>
        public int Id
        { get; set; }

/// <summary>
/// A naplot készítő ezköz adatbázisbéli Id-ja.
/// </summary>
        public int EszkozId
        { get; set; }

/// <summary>
/// A naplot készítő ezköz típusának adatbázisbéli Id-ja.
/// </summary>
        public int EszkozTipusId
        { get; set; }

/// <summary>
/// Napló file sorszáma.
/// </summary>
        public long Sorszam
        { get; set; }

/// <summary>
/// Az első napló rekord idexe a file-ban
/// </summary>
        public uint OlvasasiIndex
        { get; set; }

/// <summary>
/// A benne lévő napló rekordok száma.
/// </summary>
        public Int16 BejegyzesekSzama
        { get; set; }

/// <summary>
/// A napló file hossza.
/// </summary>
        public int BejegyzesekHossza
        { get; set; }

/// <summary>
/// A benne használt szoftver verziója.
/// </summary>
        public Int16 SzoftverVerzio
        { get; set; }

/// <summary>
/// A napló file tartalmának addició ellenőrző kódja.
/// </summary>
        public Int16 CRCAdd
        { get; set; }
                
/// <summary>
/// A napló file tartalmának antivalens ellenőrző kódja.
/// </summary>
        public Int16 CRCXor
        { get; set; }
                
/// <summary>
/// A Napló file létrehozásának dátuma, időpontja.
/// </summary>
        public DateTime FileDatumIdo
        { get; set; }

/// <summary>
/// A Napló file létrehozásának dátuma, időpontjának sztringgé alakított.
/// </summary>
        public string FileDatumIdoString
        { get { return this.FileDatumIdo.ToString("yyyy.MM.dd. HH:mm:ss"); } }   

/// <summary>
/// Az adat adatbázisba töltésének dátuma.
/// </summary>
        public DateTime DatumIdo
        { get; set;}

/// <summary>
/// Az adat adatbázisba töltésének dátuma sztringgé alakított.
/// </summary>
        public string DatumIdoString
        { get { return this.DatumIdo.ToString("yyyy.MM.dd. HH:mm:ss"); } }   
        
/// <summary>
/// A Naplo file elkészítése és adatbázsiba írása 
/// közötti eltelt idő másodpercben.
/// </summary>
        public double DatumIdoKulonbseg
        {
            // Negative when the file's own timestamp is later than the load time. It is 0 for an
            // object whose two times are both unset, because both are then DateTime.MinValue.
            get { return this.DatumIdo.Subtract(this.FileDatumIdo).TotalSeconds; }
        }   
        
/// <summary>
/// A napló file hibás-e.
/// 0: nem hibás
/// LogError: hibás többféle okból
/// </summary>
        public byte Serult
        { get; set; }

/// <summary>
/// A hibaérték sztringgé alakítva.
/// </summary>
        public string SerultString
        { get { return TalsaTix.Devices.LogError.GetLogErrorString(this.Serult); } }
        
/// <summary>
/// A Napló file keletkezésekor az eszközben belül létrjö napló file sorszáma.
/// Ha ez eltér a Sorszam attribútumtól, akkor ékszerkutyás probléma van.
/// </summary>
        public uint IrasiIndex
        { get; set; }

/// <summary>
/// A Napló file feldolgozásának állapota.
/// </summary>
        public Int16? Feldolgozva
        { get; set; }
        
/// <summary>
/// A napló file feldolgozva van-e.
/// </summary>
        public bool IsFeldolgozva
        { get { return (this.Feldolgozva ?? 0) > 0; } }                

/// <summary>
/// A Napló file feldolgozásának dátuma, időpontja.
/// </summary>
        public DateTime? FeldolgozasDatumIdo
        { get; set; }

/// <summary>
/// A Napló file feldolgozásának dátuma, időpontjának sztringgé alakított.
/// </summary>
        public string FeldolgozasDatumIdoString
        { get { return this.FeldolgozasDatumIdo == null ? "" : ((DateTime)this.FeldolgozasDatumIdo).ToString("yyyy.MM.dd. HH:mm:ss"); } }        

/// <summary>
/// A Naplot adattömbje sztirngjreépítve.
/// </summary>
        public string AdatString
        { get { return TalsaTix.Communications.Packets.GetHexStringFromByteArray(this.Adat); } }        

/// <summary>
/// A napló file tartalma a kódolatlan hexadecimális adatok halmaza.
/// </summary> 
        public byte[] Adat
        { get; private set; }

        public void SetIdFromRow(System.Data.DataRow dr)
        {
            // The column's ToString output must parse as an int, so a DBNull value throws
            // FormatException here.
            this.Id = int.Parse(dr["ID"].ToString());
        }

        public void SetEszkozTipusIdFromRow(System.Data.DataRow dr)
        {
            this.EszkozTipusId = TalsaTix.Database.DataRowValue.GetRowValue(dr, "ESZKOZ_TIPUS_ID", 0);
        }

        public void SetSorszamFromRow(System.Data.DataRow dr)
        {
            // Parsing as uint rejects negative values, even though the property is a long and
            // defaults to -1.
            this.Sorszam = uint.Parse(dr["SORSZAM"].ToString());
        }

        public void SetOlvasasiIndexFromRow(System.Data.DataRow dr)
        {
            this.OlvasasiIndex = uint.Parse(dr["OLVASASI_INDEX"].ToString());
        }

        public void SetBejegyzesekHosszaFromRow(System.Data.DataRow dr)
        {
            this.BejegyzesekHossza = int.Parse(dr["BEJEGYZESEK_HOSSZA"].ToString());
        }

        public void SetSzoftverVerzioFromRow(System.Data.DataRow dr)
        {
            this.SzoftverVerzio = Int16.Parse(dr["SZOFTVER_VERZIO"].ToString());
        }

        public void SetCRCAddFromRow(System.Data.DataRow dr)
        {
            this.CRCAdd = Int16.Parse(dr["CRC_ADD"].ToString());
        }

        public void SetCRCXorFromRow(System.Data.DataRow dr)
        {
            this.CRCXor = Int16.Parse(dr["CRC_XOR"].ToString());
        }

        public void SetFileDatumIdoFromRow(System.Data.DataRow dr)
        {
            this.FileDatumIdo = TalsaTix.Database.DataRowValue.GetRowValue(dr, "FILE_DATUM_IDO", DateTime.MinValue);
        }

        public void SetDatumIdoFromRow(System.Data.DataRow dr)
        {
            // DateTime.Parse uses the current culture, so the stored text has to match the
            // server's date format.
            this.DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

public void SetSerultFromRow(System.Data.DataRow dr)
{
    // The value must fit in 0..255 or the parse throws OverflowException.
    this.Serult = byte.Parse(dr["SERULT"].ToString());
}

public void SetBejegyzesekSzamaFromRow(DataRow dr)
        {
            // Falls back to 0 when GetRowValue cannot supply the column; the Int16 cast selects
            // the overload that yields Int16.
            this.BejegyzesekSzama = TalsaTix.Database.DataRowValue.GetRowValue(dr, "BEJEGYZESEK_SZAMA", (Int16)0);
}

public void SetIrasiIndexFromRow(DataRow dr)
        {
            this.IrasiIndex = TalsaTix.Database.DataRowValue.GetRowValue(dr, "IRASI_INDEX", (uint)0);
        }

public void SetAdatStringFromRow(System.Data.DataRow dr)
{
    // Empty array as the fallback keeps Adat non-null after loading.
    this.Adat = TalsaTix.Database.DataRowValue.GetRowValue(dr, "ADAT", new byte[] { });
}

public void SetFeldolgozvaFromRow(System.Data.DataRow dr)
        {
            // The default is 0, so a row without a value reads as not processed through
            // IsFeldolgozva.
            this.Feldolgozva = TalsaTix.Database.DataRowValue.GetRowValue(dr, "FELDOLGOZVA", (Int16)0);
        }

public void SetFeldolgozasDatumIdoFromRow(System.Data.DataRow dr)
        {
            // When unset this becomes DateTime.MinValue, not null, so FeldolgozasDatumIdoString
            // formats that date instead of returning "".
            this.FeldolgozasDatumIdo = TalsaTix.Database.DataRowValue.GetRowValue(dr, "FELDOLGOZAS_DATUM_IDO", DateTime.MinValue);
        }

        public string ToStringAll()
        {
            // Serializes every public property, including the derived string and time-difference
            // properties.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Orders files by DatumIdo only. A non-DBNaploFile3 argument or null makes other null, and
        /// the next line then throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            DBNaploFile3 other = obj as DBNaploFile3;
            if (DatumIdo < other.DatumIdo)
                return -1;
            else if (DatumIdo == other.DatumIdo)
                return 0;
            else
                return 1;
        }

    }// public class DBNaploFile3
} //namespace TalsaTix.DatabaseManager.Entities
