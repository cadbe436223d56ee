/*
 * Maps database rows into three entity types: an area record (DBTerulet), a fixed table of
 * transaction event types, and a transaction event record (DBTranzakcioEsemeny). Each row
 * constructor calls the entity's Set...FromRow methods one column at a time. Some columns are read
 * only when a caller runs their setters separately, such as the area image and the movement-reason
 * fields of an event. The event record turns its numeric Tipus into a display name through
 * TranzakcioEsemenyTipus.GetTipus. The area's setters raise change notifications through
 * EntityBase, and they also raise them for the derived string properties that depend on them.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Area entity whose setters notify only on a real change, and which announce the derived
    /// IdString, TipusString and DatumIdoString alongside their source property.
    /// </summary>
    public class DBTerulet : EntityBase, INev
    {
        private int _id;
        private byte _tipus;
        private string _nev;
        private string _megjegyzes;
        /// <summary>
        /// The image is held in three forms: the raw bytes as stored, a GDI+ Bitmap and a WPF
        /// BitmapSource. SetKepFromKepBytes and SetKepBytesFromKepBitmap keep them in step.
        /// </summary>
        private byte[] _kepBytes = null;
        private BitmapSource _kep = null;
        private Bitmap _kepBitmap = null;
        private DateTime _datumIdo;
        private bool _isDeleted;

        public DBTerulet()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            Tipus = 1;
            // An empty array rather than null lets SetKepFromKepBytes check Length on a freshly
            // built object.
            KepBytes = new byte[0];
            DatumIdo = DateTime.MinValue;
        }

        /// <summary>
        /// Reads ID, NEV, MEGJEGYZES, TIPUS, DATUM_IDO and D. KEP is not read here, so the image
        /// stays empty until SetKepFromRow and then SetKepFromKepBytes are called.
        /// </summary>
        public DBTerulet(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetTipusFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetIsDeletedFromRow(dr);
        }

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                    // IdString is computed from _id, so bindings to it are told to refresh as
                    // well.
                    OnPropertyChanged("IdString");
                }
            }
        }
        public string IdString
        {
            // Pads to at least three digits: Id 7 gives "TER007", while Id 1234 gives "TER1234".
            get { return string.Format("TER{0}", _id.ToString("000")); }
        }

        public byte Tipus
        {
            get { return _tipus; }
            set
            {
                if (_tipus != value)
                {
                    _tipus = value;
                    OnPropertyChanged("Tipus");
                    OnPropertyChanged("TipusString");
                }
            }
        }

        public string TipusString
        {
            // The byte code is turned into a name by DBTeruletTipus on every read.
            get { return DBTeruletTipus.GetTipusNev(Tipus); }
        }

        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    OnPropertyChanged("Megjegyzes");
                }
            }
        }


        public byte[] KepBytes
        {
            get
            {
                return _kepBytes;
            }
            set
            {
                // This is a reference comparison, so assigning a different array with the same
                // content still raises the notification.
                if (_kepBytes != value)
                {
                    _kepBytes = value;
                    OnPropertyChanged("KepBytes");
                }
            }
        }
        public System.Windows.Media.Imaging.BitmapSource Kep
        {
            get { return _kep; }
            set
            {
                if (_kep != value)
                {
                    _kep = value;
                    OnPropertyChanged("Kep");
                }
            }
        }
        public Bitmap KepBitmap
        {
            get { return _kepBitmap; }
            set
            {
                if (_kepBitmap != value)
                {
                    _kepBitmap = value;
                    OnPropertyChanged("KepBitmap");
                    
                }
            }
        }

        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                    OnPropertyChanged("DatumIdoString");

                }
            }
        }
        public string DatumIdoString
        {
            get
            {
                // "G" is the current culture's short date plus long time pattern, so the text
                // changes with the culture.
                return _datumIdo.ToString("G");
            }
        }

        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");

                }
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            // DBNull turns into "" through ToString, and Int32.Parse then throws FormatException,
            // so the ID column must hold a value.
            this.Id = Int32.Parse(dr["ID"].ToString());
        }
        public void SetNevFromRow(DataRow dr)
        {
            this.Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }
        public void SetMegjegyzesFromRow(DataRow dr)
        {
            this.Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
            
        }
        public void SetTipusFromRow(DataRow dr)
        {
            // Same parsing rule as ID; a value above 255 throws OverflowException because Tipus is
            // a byte.
            this.Tipus = Byte.Parse(dr["TIPUS"].ToString());
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            this.DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }
        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any positive D marks the area as deleted; 0 is the fallback passed in.
            this.IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }
        public void SetKepFromRow(DataRow dr)
        {

            KepBytes = DataRowValue.GetRowValue(dr, "KEP", new byte[0]);
        }
        public void SetKepFromKepBytes()
        {
            // With no bytes, KepBitmap and Kep are left unchanged. The Bitmap is built first
            // because the BitmapSource is converted from it as PNG.
            if (KepBytes.Length > 0)
            {
                KepBitmap = ImageProcessing.ConvertByteArrayToBitmap(KepBytes);
                Kep = ImageProcessing.ConvertBitmapToBitmapImage(KepBitmap, ImageFormat.Png);
            }
        }
        public void SetKepBytesFromKepBitmap()
        {
            // Encodes the bitmap as PNG; when the bitmap is null, KepBytes keeps its old value.
            if(KepBitmap != null) 
                KepBytes = ImageProcessing.ConvertBitmapToByteArrayWithStream(KepBitmap, ImageFormat.Png);
        }

        /// <summary>
        /// Copies only the scalar fields and not the three image properties, so Copy returns an
        /// area whose KepBytes is empty and whose bitmaps are null.
        /// </summary>
        public void Refresh(DBTerulet t)
        {
            this.Id = t.Id;
            this.Nev = t.Nev;
            this.Megjegyzes = t.Megjegyzes;
            this.Tipus = t.Tipus;
            this.DatumIdo = t.DatumIdo;
            this.IsDeleted = t.IsDeleted;
        }

        public DBTerulet Copy()
        {
            DBTerulet t = new DBTerulet();
            t.Refresh(this);
            return t;
        }

        public string ToStringAll()
        {
            return string.Format("Id: {0}; Név: {1};  Megjegyzés: {2}; Tipus: {3};", Id, Nev, Megjegyzes, TipusString);
        }
    }

    /// <summary>
    /// Tranzakcio001 tabla TIPUS oszlopának értékei
    /// </summary>
    public class TranzakcioEsemenyTipus : EntityBase
    {
        /// <summary>
        /// Registry keyed by the numeric TIPUS code, filled once by the static constructor.
        /// </summary>
        public static Dictionary<int, TranzakcioEsemenyTipus> Dict = new Dictionary<int, TranzakcioEsemenyTipus>();
        public static TranzakcioEsemenyTipus ISMERETLEN;
        public static TranzakcioEsemenyTipus BELEPES;
        public static TranzakcioEsemenyTipus FIZETES;
        public static TranzakcioEsemenyTipus KILEPES;
        public static TranzakcioEsemenyTipus ATHALADAS;


        /// <summary>
        /// Code 4 (Kilépés) is registered before code 3 (Áthaladás). Dict.Add throws on a duplicate
        /// key, so each code may appear only once.
        /// </summary>
        static TranzakcioEsemenyTipus()
        {
            ISMERETLEN = new TranzakcioEsemenyTipus(0, "Ismeretlen");
            Dict.Add(ISMERETLEN.Id, ISMERETLEN);

            BELEPES = new TranzakcioEsemenyTipus(1, "Belépés");
            Dict.Add(BELEPES.Id, BELEPES);

            FIZETES = new TranzakcioEsemenyTipus(2, "Fizetés");
            Dict.Add(FIZETES.Id, FIZETES);

            KILEPES = new TranzakcioEsemenyTipus(4, "Kilépés");
            Dict.Add(KILEPES.Id, KILEPES);

            ATHALADAS = new TranzakcioEsemenyTipus(3, "Áthaladás");
            Dict.Add(ATHALADAS.Id, ATHALADAS);
        }

        public TranzakcioEsemenyTipus(int id, string nev)
        {
            this.Id = id;
            this.Nev = nev;
        }

        /// <summary>
        /// Returns a fresh copy, so callers can change it without touching the shared instances. An
        /// unknown code such as 5 gives a copy of ISMERETLEN (0, "Ismeretlen").
        /// </summary>
        public static TranzakcioEsemenyTipus GetTipus(int tipus)
        {
            if (Dict.ContainsKey(tipus))
                return Dict[tipus].Copy();

            return ISMERETLEN.Copy();
        }

        public int Id { get; set; }
        public string Nev { get; set; }
        public void Refresh(TranzakcioEsemenyTipus e)
        {
            this.Id = e.Id;
            this.Nev = e.Nev;
        }
        public TranzakcioEsemenyTipus Copy()
        {
            return new TranzakcioEsemenyTipus(this.Id, this.Nev);
        }
        /// <summary>
        /// Compares by value on Id and Nev, so the copies handed out by GetTipus match the
        /// registered originals.
        /// </summary>
        public bool IsEquals(TranzakcioEsemenyTipus e)
        {
            if (Id != e.Id ||
                Nev != e.Nev)
                return false;
            return true;
        }
        public override string ToString()
        {
            return string.Format("{0}", Nev);
        }
        public string ToStringAll()
        {
            return string.Format("Id: {0}; Név: {1}", Id, Nev);
        }
    }

    public class DBTranzakcioEsemeny : EntityBase, ICSV
    {
        public const int KEZI_ESEMENY = 1;
        public const int NINCS_ANTI_PASS_BACK = 2;


        /// <summary>
        /// Creates empty related objects so the row setters can assign their Id and Nev fields
        /// directly.
        /// </summary>
        public DBTranzakcioEsemeny()
        {
            Id = 0;

            Eszkoz = new DBDevice();
            Zona = new DBZona();
            Esemeny = new DBEsemeny();
            Kartya = new DBKartya();
            MozgasJogcimNev = "";

        }

        /// <summary>
        /// MOZGAS_JOGCIM_ID, MOZGAS_JOGCIM_NEV and MOZGAS_JOGCIM_SZIN are not read here, and
        /// SetImage is not called; callers run those steps after construction, once Tipus is set.
        /// </summary>
        public DBTranzakcioEsemeny(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetBelepesiAzonositoFromRow(dr);
            SetKartyaFromRow(dr);
            SetKartyaVendegFromRow(dr);
            SetNaploRekordIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetZonaFromRow(dr);
            SetFizetettOsszegFromRow(dr);
            SetTipusFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetKameraKepFromRow(dr, "KAMERA_KEP");

        }
        
        public int Id { get; set; }  
        /// <summary>
        /// Belépésnél egyenlő az érvényesség rekord id-val
        /// </summary>
        public UInt32 NaploRekordId { get; set; }  
        public UInt32 BelepesiAzonosito { get; set; }  
        public DBKartya Kartya { get; set; }
        public DBZona Zona { get; set; }  
        public DBDevice Eszkoz { get; set; }  
        public int Tipus { get; set; }  
        /// <summary>
        /// Resolved on every read; an unregistered code shows as "Ismeretlen".
        /// </summary>
        public string TipusString { get { return TranzakcioEsemenyTipus.GetTipus(Tipus).Nev;} }  
        public int FizetettOsszeg { get; set; }
        public DateTime DatumIdo { get; set; }  
        /// <summary>
        /// Uses a fixed custom pattern rather than the culture's default date pattern.
        /// </summary>
        public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd. HH:mm:ss"); } }
        public Int16 MozgasJogcimId { get; set; }  
        public string MozgasJogcimNev { get; set; }
        public int MozgasJogcimSzin { get; set; }
        public DBEsemeny Esemeny { get; set; }
        public System.Windows.Media.Imaging.BitmapImage TipusImage { get; set; }
        public int KameraKep { get; set; }
        /// <summary>
        /// Only the value 2 counts as having a camera image.
        /// </summary>
        public bool IsKameraKep { get { return KameraKep == 2 ? true : false; } }

        public void SetIdFromRow(DataRow dr)
        {
            Id = Int32.Parse(dr["ID"].ToString());
        }
        public void SetBelepesiAzonositoFromRow(DataRow dr)
        {
            // An empty or negative value makes UInt32.Parse throw.
            BelepesiAzonosito = UInt32.Parse(dr["BELEPESI_AZONOSITO"].ToString());
        }
        public void SetKartyaFromRow(DataRow dr)
        {
            Kartya.Id = int.Parse(dr["KARTYA_ID"].ToString());
            // Only the card id is mandatory; the card number falls back to 0u.
            Kartya.Szam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", 0u);
        }
        public void SetKartyaVendegFromRow(DataRow dr)
        {
            // Writes the guest data into the card's own Vendeg object.
            Kartya.Vendeg.Id = DataRowValue.GetRowValue(dr, "VENDEG_ID", 0);
            Kartya.Vendeg.Nev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
        }
        public void SetNaploRekordIdFromRow(DataRow dr)
        {
            NaploRekordId = DataRowValue.GetRowValue(dr, "NAPLO_REKORD_ID", 0u);
        }
        public void SetEszkozFromRow(DataRow dr)
        {
            Eszkoz.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", 0u);
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");

        }
        public void SetZonaFromRow(DataRow dr)
        {
            Zona.Id = DataRowValue.GetRowValue(dr, "ZONA_ID", 0);
            Zona.Nev = DataRowValue.GetRowValue(dr, "ZONA_NEV", "");
        }
        public void SetTipusFromRow(DataRow dr)
        {
            this.Tipus = Int32.Parse(dr["TIPUS"].ToString());
            
        }
        /// <summary>
        /// Builds the pack URI from Application.Current.MainWindow, so it needs a running WPF
        /// application whose main window is set. Types 1, 4 and 3 load an icon; 2 (Fizetés), 0 and
        /// other codes leave TipusImage unchanged.
        /// </summary>
        public void SetImage()
        {
            switch (Tipus)
            {
                case 1:
                    TipusImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(System.Windows.Application.Current.MainWindow), "Images/Belepes.png"));
                    break;
                case 4:
                    TipusImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(System.Windows.Application.Current.MainWindow), "Images/Kilepes.png"));
                    break;
                case 3:
                    TipusImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(System.Windows.Application.Current.MainWindow), "Images/Athaladas.png"));
                    break;
            }
        }
        public void SetFizetettOsszegFromRow(DataRow dr)
        {
            this.FizetettOsszeg = DataRowValue.GetRowValue(dr, "FIZETETT_OSSZEG", 0);

        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            this.DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
            
        }
        public void SetMozgasJogcimIdFromRow(DataRow dr)
        {
            MozgasJogcimId = DataRowValue.GetRowValue(dr, "MOZGAS_JOGCIM_ID", (short)0);
        }
        /// <summary>
        /// Reads the name, then clears it for any type other than 4 (Kilépés). Tipus must therefore
        /// be set first; while Tipus is still 0, the name always ends up "".
        /// </summary>
        public void SetMozgasJogcimNevFromRow(DataRow dr)
        {
            this.MozgasJogcimNev = DataRowValue.GetRowValue(dr, "MOZGAS_JOGCIM_NEV", "");
            if (Tipus != 4)
                MozgasJogcimNev = "";
        }
        public void SetMozgasJogcimSzinFromRow(DataRow dr)
        {
            this.MozgasJogcimSzin = DataRowValue.GetRowValue(dr, "MOZGAS_JOGCIM_SZIN", 0);
            
        }
        /// <summary>
        /// The column name can be overridden, so a query that aliases the camera column differently
        /// can reuse this setter.
        /// </summary>
        public void SetKameraKepFromRow(DataRow dr, string column = "KAMERA_KEP")
        {
            KameraKep = DataRowValue.GetRowValue(dr, column, 0);
        }





        public  override string ToString()
        {
            return Id.ToString();
        }
        public string ToStringAll()
        {
            return string.Format("ID: {0}; Kártya_ID: {1}; Belépési_azonosító: {2}; Eszköz_id: {3}; Eszköz_név: {4};  Zóna_id: {5}; Zóna_név: {6}; Tipus: {7}; Napló_rekord_id: {8};" +
                                 " Dátum idő: {9} ", 
                                 Id, 
                                 Kartya.IdString,
                                 BelepesiAzonosito,
                                 Eszkoz.IdString,
                                 Eszkoz.Nev, 
                                 Zona.IdString,
                                 Zona.Nev, 
                                 TipusString,
                                 NaploRekordId,
                                 DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"));
        }
        /// <summary>
        /// Seven headers in the same order as the values from ListProperties; both lists must stay
        /// in step for the CSV columns to line up.
        /// </summary>
        public static List<string> ListHeader()
        {
            List<string> s = new List<string>();
            s.Add("Személy");
            s.Add("Esemény tipus");
            s.Add("Eszköz név");
            s.Add("Zóna név");
            s.Add("Megjegyzés");
            s.Add("Felhasználó név");

            s.Add("Dátum idő");
            
            return s;
        }
        /// <summary>
        /// One CSV row. The remark comes from Esemeny.Megjegyzes2 and the user name from
        /// Esemeny.Felhasznalo.
        /// </summary>
        public List<string> ListProperties()
        {
            List<string> li = new List<string>();
            li.Add(Kartya.Vendeg.Nev);
            li.Add(TipusString);
            li.Add(Eszkoz.Nev);
            li.Add(Zona.Nev);
            li.Add(Esemeny.Megjegyzes2);
            li.Add(Esemeny.Felhasznalo.Nev);
            li.Add(DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"));
            return li;
        }

    }
}
