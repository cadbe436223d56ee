/*
 * Entity classes that turn database query rows into objects for display and binding: an error
 * notification with its email, SMS and read state, a guest card read for CSV import, and a vehicle
 * with its make and type. Each row constructor calls a series of SetXFromRow methods, and each of
 * these reads one or a few named columns. Some read through the GetRowValue extension with a typed
 * default, and some through ToString and Parse, which throw when the column is null or not
 * numeric. In the vehicle, make and type classes, setters raise OnPropertyChanged only when the
 * value changes, and several also rewrite a display string on every assignment. DBJarmu creates
 * its coupler, type, make and company objects in its constructor. Refresh copies another vehicle
 * into those objects in place, and Copy builds a new vehicle through Refresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.Interfaces;
using FirebirdSql.Data.FirebirdClient;


namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One error notification row, with its device, user, message, and the email, SMS and read
    /// state of its delivery.
    /// </summary>
    public class DBHiba:EntityBase
    {
        #region Properties

        public int Id { get; set; }
        /// <summary>
        /// Eszkoz and Felhasznalo are created by the parameterless constructor, so the row setters
        /// can write their fields directly. Assigning null to either makes those setters throw a
        /// NullReferenceException.
        /// </summary>
        public DBDevice Eszkoz { get; set; }
        public DBFelhasznalo Felhasznalo { get; set; }
        /// <summary>
        /// This is the numeric notification type. TipusString is its name; SetTipusFromRow fills
        /// it, but assigning Tipus directly leaves it unchanged.
        /// </summary>
        public int Tipus { get; set; }
        public string TipusString { get; set; }
        public string Uzenet { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Recomputed on each read from DateTime in the current culture's general format, so an
        /// unset value shows as the formatted DateTime.MinValue rather than as an empty string.
        /// </summary>
        public string DatumIdoString
        {
            get
            {
                return DateTime.ToString("G");
            }
        }
        /// <summary>
        /// EmailAllapotString is a separate plain property. SetEmailAllapotFromRow fills it, and
        /// assigning EmailAllapot directly leaves the old text in place.
        /// </summary>
        public DBErtesitesEmailAllapot EmailAllapot { get; set; }
        public string EmailAllapotString { get; set; }
        public DateTime DTEmail { get; set; }
        /// <summary>
        /// True only for the Elkuldve state; NincsKuldve, Folyamatban, KuldeniKell and any unnamed
        /// value all count as not sent.
        /// </summary>
        public bool IsEmail
        {
            get
            {
                return EmailAllapot == DBErtesitesEmailAllapot.Elkuldve;
            }
        }
        /// <summary>
        /// Works like the email state: SMSAllapotString is filled by SetSMSAllapotFromRow, and
        /// IsSMS is true only for Elkuldve.
        /// </summary>
        public DBErtesitesSMSAllapot SMSAllapot { get; set; }
        public string SMSAllapotString { get; set; }
        public DateTime DTSMS { get; set; }
        public bool IsSMS
        {
            get
            {
                return SMSAllapot == DBErtesitesSMSAllapot.Elkuldve;
            }
        }
        /// <summary>
        /// Stays at DateTime.MinValue until assigned. Together with the constructor's empty
        /// DTOlvasvaString and the default false IsOlvasva, this makes a new object read as unread.
        /// </summary>
        private DateTime _dtOlvasva;
        /// <summary>
        /// A hiba értesítés olvasásának ideje.
        /// </summary>
        public DateTime DTOlvasva
        {
            get { return _dtOlvasva; }
            set
            {
                // DateTime.MinValue means "not read"; IsOlvasva and the display string are set
                // from it on every assignment, even when the value is unchanged.
                if (value != DateTime.MinValue)
                {
                    IsOlvasva = true;
                    DTOlvasvaString = value.ToString("G");
                }
                else
                {
                    IsOlvasva = false;
                    DTOlvasvaString = "";
                }

                // Only DTOlvasva itself raises a notification; IsOlvasva and DTOlvasvaString are
                // plain properties and stay silent.
                if (_dtOlvasva != value)
                {
                    _dtOlvasva = value;
                    OnPropertyChanged("DTOlvasva");
                }
            }
        }
        /// <summary>
        /// Both this property and IsOlvasva are written by the DTOlvasva setter. Assigning either
        /// of them directly lets it drift from DTOlvasva until the next DTOlvasva assignment.
        /// </summary>
        public string DTOlvasvaString { get; set; }
        public bool IsOlvasva { get; set; }
        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                // The Hungarian Igen/Nem display text is refreshed on every assignment, so it is
                // filled even when the value equals the default false.
                if (value)
                    IsDeletedString = "Igen";
                else
                    IsDeletedString = "Nem";
                
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }
        public string IsDeletedString { get; set; }
        public long Verzio { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Creates empty device and user objects that the row setters then fill in place.
        /// </summary>
        public DBHiba()
        {
            Eszkoz = new DBDevice();
            Felhasznalo = new DBFelhasznalo();
            // Both strings start empty. IsDeletedString gets Igen or Nem only once IsDeleted is
            // assigned, as the row constructor does through SetIsDeletedFromRow.
            DTOlvasvaString = "";
            IsDeletedString = "";
        }

        /// <summary>
        /// Maps each email state to its Hungarian display text; any value outside the known states
        /// gives "Ismeretlen".
        /// </summary>
        public static string GetErtesitesEmailAllapotString(DBErtesitesEmailAllapot allapot)
        {
            switch (allapot)
            {
                case DBErtesitesEmailAllapot.NincsKuldve:
                    return "Nincs küldve";
                case DBErtesitesEmailAllapot.Folyamatban:
                    return "Folyamatban";
                case DBErtesitesEmailAllapot.Elkuldve:
                    return "Elküldve";
                case DBErtesitesEmailAllapot.KuldeniKell:
                    return "Küldeni kell";
                default: 
                    return "Ismeretlen";
            }
        }

        /// <summary>
        /// Gives the same texts as the email mapping, but over the SMS enum. An undefined number
        /// read from SMS_ALLAPOT lands in the default branch and gives "Ismeretlen".
        /// </summary>
        public static string GetErtesitesSMSAllapotString(DBErtesitesSMSAllapot allapot)
        {
            switch (allapot)
            {
                case DBErtesitesSMSAllapot.NincsKuldve:
                    return "Nincs küldve";
                case DBErtesitesSMSAllapot.Folyamatban:
                    return "Folyamatban";
                case DBErtesitesSMSAllapot.Elkuldve:
                    return "Elküldve";
                case DBErtesitesSMSAllapot.KuldeniKell:
                    return "Küldeni kell";
                default:
                    return "Ismeretlen";
            }
        }

        #region Set from row methods

        /// <summary>
        /// Email, telephone and version are not read here; callers whose query returns those
        /// columns call their setters separately.
        /// </summary>
        public DBHiba(DataRow dr):this()
        {
            // Id, device type, type, email state and SMS state are read with dr[...] and Parse.
            // Those columns must therefore exist and hold numbers; a missing column or a null
            // value throws, and the object is not built.
            SetIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetFelhasznaloFromRow(dr);
            SetTipusFromRow(dr);
            SetUzenetFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetEmailAllapotFromRow(dr);
            SetDTEmailFromRow(dr);
            SetSMSAllapotFromRow(dr);
            SetDTSMSFromRow(dr);
            SetDTOlvasvaFromRow(dr);
            SetIsDeletedFromRow(dr);
        }

        public void SetIdFromRow(DataRow dr)
        {
            // ToString followed by int.Parse accepts an integer of any stored numeric type. It
            // throws on DBNull, which becomes an empty string, and on values outside the int
            // range.
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetFelhasznaloFromRow(DataRow dr)
        {
            // Only the user's id and name are filled here; email and telephone number come from
            // the two setters below.
            Felhasznalo.Id = dr.GetRowValue("FELHASZNALO_ID", 0);
            Felhasznalo.Nev = dr.GetRowValue("FELHASZNALO_NEV", "");
        }
        public void SetFelhasznaloEmailFromRow(DataRow dr)
        {
            // A DBNull email becomes an empty string rather than null, because DBNull.ToString
            // returns an empty string.
            Felhasznalo.Email = dr["email"].ToString();
        }
        public void SetFelhasznaloTelefonszamFromRow(DataRow dr)
        {
            // Like the email, a DBNull telephone number gives an empty string, and a missing
            // column throws in the indexer.
            Felhasznalo.Telefonszam = dr["telefonszam"].ToString();
        }
        public void SetEszkozFromRow(DataRow dr)
        {
            // The (uint)0 default makes GetRowValue read the device id as uint, the type assigned
            // to Eszkoz.Id here.
            Eszkoz.Id=dr.GetRowValue("ESZKOZ_ID", (uint)0);
            Eszkoz.Nev = dr.GetRowValue("ESZKOZ_NEV", "");
            // int.Parse throws if ESZKOZ_TIPUS_ID is DBNull, because DBNull turns into an empty
            // string.
            Eszkoz.EszkozTipus.Id = int.Parse(dr["ESZKOZ_TIPUS_ID"].ToString());
        }

        public void SetTipusFromRow(DataRow dr)
        {
            // TIPUS must hold an integer. A DBNull value becomes an empty string and makes
            // int.Parse throw before TipusString is touched.
            Tipus = int.Parse(dr["TIPUS"].ToString());
            // The display name is taken from the numeric type right away, so TipusString is always
            // in step after a row load.
            TipusString = LogType.GetErtesitesTipusNev(Tipus);
        }

        public void SetUzenetFromRow(DataRow dr)
        {
            Uzenet = dr.GetRowValue("UZENET", "");
        }

        public void SetEmailAllapotFromRow(DataRow dr)
        {
            // The column is parsed as an integer first, so Enum.Parse gets a number; a number with
            // no named member still parses and then shows as "Ismeretlen".
            int a = int.Parse(dr["EMAIL_ALLAPOT"].ToString());
            EmailAllapot = (DBErtesitesEmailAllapot)Enum.Parse(typeof(DBErtesitesEmailAllapot), a.ToString());
            EmailAllapotString = GetErtesitesEmailAllapotString(EmailAllapot);
        }

        public void SetSMSAllapotFromRow(DataRow dr)
        {
            // Uses the same two-step parse as the email state. A stored number with no named
            // member still parses, and its display text becomes "Ismeretlen".
            int a = int.Parse(dr["SMS_ALLAPOT"].ToString());
            SMSAllapot = (DBErtesitesSMSAllapot)Enum.Parse(typeof(DBErtesitesSMSAllapot), a.ToString());
            SMSAllapotString = GetErtesitesSMSAllapotString(SMSAllapot);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Passes DateTime.MinValue as the default. DatumIdoString then formats whatever value
            // results, with no blank text for the minimum date.
            DateTime = dr.GetRowValue("DATUM_IDO", DateTime.MinValue);
        }

        public void SetDTEmailFromRow(DataRow dr)
        {
            DTEmail = dr.GetRowValue("EMAIL_DATUM_IDO", DateTime.MinValue);
        }

        public void SetDTSMSFromRow(DataRow dr)
        {
            DTSMS = dr.GetRowValue("SMS_DATUM_IDO", DateTime.MinValue);
        }

        public void SetDTOlvasvaFromRow(DataRow dr)
        {
            // Assigns through the DTOlvasva setter rather than the field, so IsOlvasva and
            // DTOlvasvaString are filled too. A MinValue result gives IsOlvasva false and an empty
            // string.
            DTOlvasva = dr.GetRowValue("OLVASVA_DATUM_IDO", DateTime.MinValue);
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // A positive D column marks the record as deleted.
            IsDeleted = dr.GetRowValue("D", 0) > 0 ? true : false;
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            // Read with long.Parse, so VERZIO must be present and non-null when this setter is
            // called; the row constructor never calls it.
            Verzio = long.Parse(dr["VERZIO"].ToString());
        }

        #endregion

        #endregion

    }
    
    /// <summary>
    /// A guest card read for import; ListProperties gives its CSV fields.
    /// </summary>
    public class DBImportVendegKartya : EntityBase, ICSV
    {

        #region Constructor

        /// <summary>
        /// The strings start empty, so ToString and ListProperties give empty text for a new card.
        /// Pin stays null and Sorszam stays 0, because they are not set here.
        /// </summary>
        public DBImportVendegKartya()
        {
            Szam = 0;
            VendegNev = "";
            VendegCsoportNev = "";
            Megjegyzes = "";
            Szabvany = 0;
            ListTulajdonsag = new List<string>();
        }

        /// <summary>
        /// Sorszam is not read from the row and stays 0. ListTulajdonsag keeps the empty list made
        /// by the parameterless constructor.
        /// </summary>
        public DBImportVendegKartya(DataRow dr)
            : this()
        {
            SetSzamFromRow(dr);
            SetPinFromRow(dr);
            SetSzabvanyFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetVendegNevFromRow(dr);
            SetVendegCsoportNevFromRow(dr);
        }

        #endregion

        #region Parameters

        public int Sorszam { get; set; }
        public string VendegNev { get; set; }
        public string VendegCsoportNev { get; set; }
        public long Szam { get; set; }
        /// <summary>
        /// Nullable, so a card without a PIN is told apart from a card whose PIN is 0.
        /// </summary>
        public long? Pin { get; set; }
        public int Szabvany { get; set; }
        /// <summary>
        /// Computed on each read from Szabvany through DBKartya.GetKartyaSzabvanyNev, so it follows
        /// every change to Szabvany without a notification.
        /// </summary>
        public string SzabvanyString { get { return DBKartya.GetKartyaSzabvanyNev(Szabvany); } }
        public string Megjegyzes { get; set; }
        /// <summary>
        /// Created empty by the constructor and not filled by the row constructor.
        /// </summary>
        public List<string> ListTulajdonsag { get; set; }
                
        #endregion

        #region Methods

        public void SetSzamFromRow(DataRow dr)
        {
            // The 0L default makes GetRowValue read SZAM as a long, matching the type of Szam.
            Szam = dr.GetRowValue("SZAM", 0L);
        }

        public void SetPinFromRow(DataRow dr)
        {
            // PIN is optional: when the column is missing or null, Pin stays null instead of
            // becoming 0.
            if (!dr.Table.Columns.Contains("PIN")) return;
            if (dr["PIN"] is System.DBNull) return;
            Pin = dr.GetRowValue("PIN", 0L);
        }

        public void SetSzabvanyFromRow(DataRow dr)
        {
            Szabvany = dr.GetRowValue("SZABVANY", 0);
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = dr.GetRowValue("MEGJEGYZES", "");
        }

        public void SetVendegNevFromRow(DataRow dr)
        {
            VendegNev = dr.GetRowValue("VENDEG_NEV", "");
        }

        public void SetVendegCsoportNevFromRow(DataRow dr)
        {
            VendegCsoportNev = dr.GetRowValue("VENDEG_CSOPORT_NEV", "");
        }


        #endregion



        #region Override methods

        public override string ToString()
        {
            // Returns the guest name, which is the empty string for a new card.
            return VendegNev.ToString();
        }

        #endregion

        #region ICSV Members

        /// <summary>
        /// CSV field order is name, group, card number, standard; Sorszam, Pin, Megjegyzes and the
        /// property list are left out.
        /// </summary>
        public List<string> ListProperties()
        {
            // Szam and Szabvany are written with ToString in the current culture. The standard
            // goes out as its number, not as SzabvanyString.
            List<string> lst = new List<string>();
            lst.Add(VendegNev);
            lst.Add(VendegCsoportNev);
            lst.Add(Szam.ToString());
            lst.Add(Szabvany.ToString());
            return lst;
        }

        #endregion


    }


    /// <summary>
    /// A vehicle with its coupler, masses, fuel norm, recorded odometer reading, make, type,
    /// company and linked guests.
    /// </summary>
    public class DBJarmu : EntityBase, IRekord,INev
    {

        #region Variables

        /// <summary>
        /// Backing fields for the notifying properties below; each setter compares the new value
        /// with its field before raising a change.
        /// </summary>
        private int _id;
        private DBCsatolo _csatolo;
        private string _megjegyzes;
        private string _rendszam;
        private int _ossztomeg;
        private int _sajatTomeg;
        private int _uzemanyagNorma;
        private int _rogzitettKilometerora;
        private DateTime _rogzitettKilometeroraDT;
        private string _rogzitettKilometeroraDTString;
        private DBJarmuGyartmany _gyartmany;
        private DBJarmuTipus _tipus;
        private DateTime _datumIdo;
        private string _datumIdoString;
        private bool _isDeleted;
        private long _verzio;
        private uint _eszkozId;
        private DateTime _eszkozRelDatumIdo;
        private DBCeg _ceg;
        /// <summary>
        /// Guests linked to the vehicle, keyed by guest Id, as Refresh adds them.
        /// </summary>
        private ObservableDictionary<int, DBVendeg> _odVendeg;
        #endregion

        #region Constructor

        /// <summary>
        /// The nested objects are created here because the row setters and Refresh write their
        /// fields directly. DatumIdo and RogzitettKilometeroraDT keep their default values, and
        /// RogzitettKilometeroraDTString stays null until its date is assigned.
        /// </summary>
        public DBJarmu()
        {
            Megjegyzes = "";
            DatumIdoString = "";
            Csatolo = new DBCsatolo();
            Tipus=new DBJarmuTipus();
            Gyartmany = new DBJarmuGyartmany();
            Ceg = new DBCeg();
            ODVendeg=new ObservableDictionary<int, DBVendeg>();
            Rendszam = "";
        }

        /// <summary>
        /// The row constructor skips date, deleted flag, version and device fields; their setters
        /// are called separately when the query holds them.
        /// </summary>
        public DBJarmu(DataRow dr)
            : this()
        {
            // ID and CSATOLO_ID are parsed directly, so both must be present and numeric. The
            // other columns go through GetRowValue with defaults.
            SetIdFromRow(dr);
            SetCsatoloFromRow(dr);
            SetRendszamFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetOssztomegFromRow(dr);
            SetSajatTomegFromRow(dr);
            SetUzemanyagNormaFromRow(dr);
            SetRogzitettKilometeroraFromRow(dr);
            SetRogzitettKilometeroraDTFromRow(dr);
            SetTipusFromRow(dr);
            SetGyartmanyFromRow(dr);
            SetCegFromRow(dr);
        }

        #endregion

        #region Parameters

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                    // IdString is computed from Id, so it has to be notified together with it.
                    OnPropertyChanged("IdString");
                }
            }
        }

        public string IdString
        {
            get
            {
                // Zero-padded to at least three digits: Id 7 gives "JA007", and Id 1234 gives
                // "JA1234".
                return string.Format("JA{0}", _id.ToString("000"));
            }
        }

        public DBCsatolo Csatolo
        {
            get { return _csatolo; }
            set
            {
                if (_csatolo != value)
                {
                    _csatolo = value;
                    OnPropertyChanged("Csatolo");
                }
            }
        }

        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                // Strings are compared by value, so assigning equal text raises no notification.
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    OnPropertyChanged("Megjegyzes");
                }
            }
        }

        public string Rendszam
        {
            get { return _rendszam; }
            set
            {
                if (_rendszam != value)
                {
                    _rendszam = value;
                    OnPropertyChanged("Rendszam");
                }
            }
        }

        /// <summary>
        /// Nev (needed by INev) is the plate number.
        /// </summary>
        public string Nev
        {
            get { return Rendszam; }
        }

        public int Ossztomeg
        {
            get { return _ossztomeg; }
            set
            {
                if (_ossztomeg != value)
                {
                    _ossztomeg = value;
                    OnPropertyChanged("Ossztomeg");
                    // Teherbiras depends on both masses, so each mass setter notifies it as well.
                    OnPropertyChanged("Teherbiras");
                }
            }
        }

        public int SajatTomeg
        {
            get { return _sajatTomeg; }
            set
            {
                if (_sajatTomeg != value)
                {
                    _sajatTomeg = value;
                    OnPropertyChanged("SajatTomeg");
                    OnPropertyChanged("Teherbiras");
                }
            }
        }

        /// <summary>
        /// Payload is total mass minus own mass; 3500 and 2100 give 1400. It is not clamped and
        /// turns negative if own mass is larger.
        /// </summary>
        public int Teherbiras
        {
            get { return Ossztomeg - SajatTomeg; }
        }

        /// <summary>
        /// Integer input to the two read-only properties below. They have no setters and change
        /// only through this one, which is why this setter notifies them.
        /// </summary>
        public int UzemanyagNorma
        {
            get { return _uzemanyagNorma; }
            set
            {
                if (_uzemanyagNorma != value)
                {
                    _uzemanyagNorma = value;
                    OnPropertyChanged("UzemanyagNorma");
                    OnPropertyChanged("UzemanyagNormaTizedLiter");
                    // The name notified here has to match the GetUzemanyagNormaString property
                    // name exactly, or bound views will not refresh.
                    OnPropertyChanged("GetUzemanyagNormaString");
                }
            }
        }

        public double UzemanyagNormaTizedLiter
        {
            // The norm is kept in tenths of a litre: 85 stored gives 8.5.
            get { return (double)UzemanyagNorma / 10; }
        }

        public string GetUzemanyagNormaString
        {
            // "0.#" drops a zero decimal: 80 shows as "8" and 85 as "8.5", in the current
            // culture's format.
            get { return UzemanyagNormaTizedLiter.ToString("0.#"); }
        }

        /// <summary>
        /// The odometer reading as stored. Changing it leaves RogzitettKilometeroraDT and its
        /// string untouched, so the two are updated separately.
        /// </summary>
        public int RogzitettKilometerora
        {
            get { return _rogzitettKilometerora; }
            set
            {
                if (_rogzitettKilometerora != value)
                {
                    _rogzitettKilometerora = value;
                    OnPropertyChanged("RogzitettKilometerora");
                }
            }
        }

        public DateTime RogzitettKilometeroraDT
        {
            get { return _rogzitettKilometeroraDT; }
            set
            {
                // Unlike DTOlvasva, MinValue is formatted too, so an unset date shows as the
                // minimum date rather than as empty.
                RogzitettKilometeroraDTString = value.ToString("G");
                // The string was already rewritten above. Its own setter notifies only when the
                // text changes, which can happen for the same date if the current culture has
                // changed.
                if (_rogzitettKilometeroraDT != value)
                {
                    _rogzitettKilometeroraDT = value;
                    OnPropertyChanged("RogzitettKilometeroraDT");
                }
            }
        }

        /// <summary>
        /// Has a public setter, so it can hold text that differs from the date until the next
        /// RogzitettKilometeroraDT assignment overwrites it.
        /// </summary>
        public string RogzitettKilometeroraDTString
        {
            get { return _rogzitettKilometeroraDTString; }
            set
            {
                if (_rogzitettKilometeroraDTString != value)
                {
                    _rogzitettKilometeroraDTString = value;
                    OnPropertyChanged("RogzitettKilometeroraDTString");
                }
            }
        }

        public DBJarmuGyartmany Gyartmany
        {
            get { return _gyartmany; }
            set
            {
                if (_gyartmany != value)
                {
                    _gyartmany = value;
                    OnPropertyChanged("Gyartmany");
                }
            }
        }

        public DBJarmuTipus Tipus
        {
            get { return _tipus; }
            set
            {
                if (_tipus != value)
                {
                    _tipus = value;
                    OnPropertyChanged("Tipus");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as RogzitettKilometeroraDT: DatumIdoString is rewritten on
        /// every assignment, and MinValue is formatted rather than blanked.
        /// </summary>
        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                DatumIdoString = value.ToString("G");
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public string DatumIdoString
        {
            get { return _datumIdoString; }
            set
            {
                if (_datumIdoString != value)
                {
                    _datumIdoString = value;
                    OnPropertyChanged("DatumIdoString");
                }
            }
        }

        /// <summary>
        /// Unlike DBHiba, this class keeps no Igen/Nem text for the flag.
        /// </summary>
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

        /// <summary>
        /// Filled only by SetVerzioFromRow or Refresh; the row constructor leaves it at 0.
        /// </summary>
        public long Verzio
        {
            get { return _verzio; }
            set
            {
                if (value != _verzio)
                {
                    _verzio = value;
                    OnPropertyChanged("Verzio");
                }
            }
        }

        /// <summary>
        /// EszkozId and EszkozRelDatumIdo are read only by their own setters, so both stay at their
        /// defaults after the row constructor.
        /// </summary>
        public uint EszkozId
        {
            get { return _eszkozId; }
            set
            {
                if (value != _eszkozId)
                {
                    _eszkozId = value;
                    OnPropertyChanged("EszkozId");
                }
            }
        }

        public DateTime EszkozRelDatumIdo
        {
            get { return _eszkozRelDatumIdo; }
            set
            {
                if (value != _eszkozRelDatumIdo)
                {
                    _eszkozRelDatumIdo = value;
                    OnPropertyChanged("EszkozRelDatumIdo");
                }
            }
        }

        public DBCeg Ceg
        {
            get { return _ceg; }
            set
            {
                if (_ceg != value)
                {
                    _ceg = value;
                    OnPropertyChanged("Ceg");
                }
            }
        }

        /// <summary>
        /// Replacing the whole dictionary notifies ODVendeg. Refresh instead clears and refills the
        /// existing dictionary, so anything bound to that instance sees the new guests.
        /// </summary>
        public ObservableDictionary<int, DBVendeg> ODVendeg
        {
            get { return _odVendeg; }
            set
            {
                if (_odVendeg != value)
                {
                    _odVendeg = value;
                    OnPropertyChanged("ODVendeg");
                }
            }
        }

        #endregion

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = dr.GetRowValue("MEGJEGYZES", "");
        }

        public void SetCsatoloFromRow(DataRow dr)
        {
            // short.Parse throws on a null or non-numeric CSATOLO_ID.
            Csatolo.Id = short.Parse(dr["CSATOLO_ID"].ToString());
            Csatolo.Nev = dr.GetRowValue("CSATOLO_NEV", "");
        }

        public void SetRendszamFromRow(DataRow dr)
        {
            Rendszam = dr.GetRowValue("RENDSZAM", "");
        }

        public void SetOssztomegFromRow(DataRow dr)
        {
            // Goes through the Ossztomeg setter, so Teherbiras is notified as well; the same holds
            // for SajatTomeg below.
            Ossztomeg = dr.GetRowValue("OSSZTOMEG", 0);
        }

        public void SetSajatTomegFromRow(DataRow dr)
        {
            SajatTomeg = dr.GetRowValue("SAJAT_TOMEG", 0);
        }

        public void SetUzemanyagNormaFromRow(DataRow dr)
        {
            // The column value is taken as tenths of a litre, which is how
            // UzemanyagNormaTizedLiter reads it.
            UzemanyagNorma = dr.GetRowValue("UZEMANYAG_NORMA", 0);
        }

        public void SetRogzitettKilometeroraFromRow(DataRow dr)
        {
            RogzitettKilometerora = dr.GetRowValue("ROGZITETT_KILOMETERORA", 0);
        }

        public void SetRogzitettKilometeroraDTFromRow(DataRow dr)
        {
            // Assigning through the property fills RogzitettKilometeroraDTString as well, even
            // when the value equals the field's default.
            RogzitettKilometeroraDT = dr.GetRowValue("ROGZITETT_KILOMETERORA_DT", DateTime.MinValue);
        }

        public void SetTipusFromRow(DataRow dr)
        {
            // Fills the existing Tipus object in place; the type's GyartmanyId is not read here.
            Tipus.Id = dr.GetRowValue("TIPUS_ID", 0);
            Tipus.Nev = dr.GetRowValue("TIPUS_NEV", "");
        }

        public void SetGyartmanyFromRow(DataRow dr)
        {
            Gyartmany.Id = dr.GetRowValue("GYARTMANY_ID", 0);
            Gyartmany.Nev = dr.GetRowValue("GYARTMANY_NEV", "");
        }

        public void SetCegFromRow(DataRow dr)
        {
            // The (short)0 default makes GetRowValue read CEG_ID as a short.
            Ceg.Id = dr.GetRowValue("CEG_ID", (short)0);
            Ceg.Nev = dr.GetRowValue("CEG_NEV", "");
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = dr.GetRowValue("DATUM_IDO", DateTime.MinValue);
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Same rule as in DBHiba: a positive D marks the vehicle as deleted, while 0, a
            // negative value or the default gives false.
            IsDeleted = dr.GetRowValue("D", 0) > 0 ? true : false;
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            Verzio = long.Parse(dr["VERZIO"].ToString());
        }

        public void SetEszkozIdFromRow(DataRow dr)
        {
            // uint.Parse throws on a negative, null or oversized ESZKOZ_ID value.
            EszkozId = uint.Parse(dr["ESZKOZ_ID"].ToString());
        }

        public void SetEszkozRelDatumIdoFromRow(DataRow dr)
        {
            // The column is turned into text and parsed back with DateTime.Parse in the current
            // culture. A DBNull value becomes an empty string and throws.
            EszkozRelDatumIdo = DateTime.Parse(dr["ESZKOZ_REL_DATUM_IDO"].ToString());
        }

        /// <summary>
        /// Copies e into this instance. Nested objects are refreshed in place, so existing
        /// references and bindings stay valid.
        /// </summary>
        public void Refresh(DBJarmu e)
        {
            // Each assignment goes through its setter, so each property that changes raises its
            // own notification, and Id also notifies IdString.
            Id = e.Id;
            Csatolo.Refresh(e.Csatolo);
            Rendszam = e.Rendszam;
            Megjegyzes = e.Megjegyzes;
            // The DatumIdo setter rebuilds DatumIdoString from the date in the current culture.
            // Unlike RogzitettKilometeroraDTString, e's DatumIdoString is not copied.
            DatumIdo = e.DatumIdo;
            Ossztomeg = e.Ossztomeg;
            SajatTomeg = e.SajatTomeg;
            UzemanyagNorma = e.UzemanyagNorma;
            RogzitettKilometerora = e.RogzitettKilometerora;
            RogzitettKilometeroraDT = e.RogzitettKilometeroraDT;
            // Set after RogzitettKilometeroraDT, which has already made the same string; this
            // keeps e's string even when it differs.
            RogzitettKilometeroraDTString = e.RogzitettKilometeroraDTString;
            Tipus.Refresh(e.Tipus);
            Gyartmany.Refresh(e.Gyartmany);
            IsDeleted = e.IsDeleted;
            Verzio = e.Verzio;
            EszkozId = e.EszkozId;
            EszkozRelDatumIdo = e.EszkozRelDatumIdo;
            Ceg.Refresh(e.Ceg);
            // Guests are rebuilt as new DBVendeg objects with only Id and Nev, so the two vehicles
            // never share guest instances.
            ODVendeg.Clear();
            foreach (DBVendeg v in e.ODVendeg.OC)
            {
                // Add is keyed by guest Id; how duplicate keys are handled depends on
                // ObservableDictionary.
                ODVendeg.Add(v.Id,new DBVendeg(){Id=v.Id,Nev=v.Nev});
            }
        }

        #endregion

        #region Copy methods

        /// <summary>
        /// Builds the copy through Refresh, so any field that Refresh leaves out is left out of the
        /// copy as well.
        /// </summary>
        public DBJarmu Copy()
        {
            // The new vehicle gets its own Csatolo, Tipus, Gyartmany, Ceg and guest dictionary
            // from the constructor. Refresh fills them, so the copy holds none of these instances
            // in common with this vehicle.
            DBJarmu jarmu = new DBJarmu();
            jarmu.Refresh(this);
            return jarmu;
        }

        #endregion

        #region Override methods

        public override string ToString()
        {
            return Rendszam;
        }

        public string ToStringAll()
        {
            // Uses IdString, so the id appears in its padded form. For example, Id 7, plate ABC123
            // and an empty note give "ID: JA007; Rendszám: ABC123; Megjegyzés: ;".
            return string.Format("ID: {0}; Rendszám: {1}; Megjegyzés: {2};",
                IdString,
                Rendszam,
                Megjegyzes);
        }
        
        #endregion

        #region IRekord Members

        /// <summary>
        /// Widens the int Id to long for IRekord.
        /// </summary>
        public long GetId()
        {
            return Id;
        }

        #endregion

    }

    /// <summary>
    /// A vehicle make with an id and a name. DBJarmu keeps one instance and fills it in place, from
    /// the row or through Refresh.
    /// </summary>
    public class DBJarmuGyartmany:EntityBase
    {

        #region Variables

        private int _id;
        private string _nev;

        #endregion 

        #region Constructor

        public DBJarmuGyartmany()
        {
            Nev = "";
        }

        /// <summary>
        /// ID is read with int.Parse, so the column must be present and numeric; NEV is read with
        /// an empty default.
        /// </summary>
        public DBJarmuGyartmany(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
        }

        #endregion 
        
        #region Parameters
        
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        
        public string Nev
        {
            get
            {
                return _nev;
            }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        #endregion 

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = dr.GetRowValue("NEV", "");
        }

        /// <summary>
        /// Changes only the values in place, keeping this instance's identity for the objects that
        /// hold it.
        /// </summary>
        public void Refresh(DBJarmuGyartmany e)
        {
            Id = e.Id;
            Nev = e.Nev;
        }

        #endregion

        #region Copy methods

        /// <summary>
        /// Builds a new instance and fills it through Refresh, so the copy holds exactly the fields
        /// Refresh copies.
        /// </summary>
        public DBJarmuGyartmany Copy()
        {
            DBJarmuGyartmany copy = new DBJarmuGyartmany();
            copy.Refresh(this);
            return copy;
        }

        #endregion

        #region Override Methods

        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            // For example, Id 4 and Nev "Teszt" give "ID: 4; Gyártmány: Teszt;".
            return string.Format("ID: {0}; Gyártmány: {1};", Id, Nev);
        }

        #endregion

    }
    
    /// <summary>
    /// A vehicle type, with the id of its make.
    /// </summary>
    public class DBJarmuTipus : EntityBase
    {

        #region Variables

        private int _id;
        /// <summary>
        /// The id of the make this type belongs to. Only SetTGyartmanyIdFromRow and Refresh fill
        /// it.
        /// </summary>
        private int _gyartmanyId;
        private string _nev;

        #endregion 

        #region Constructor

        public DBJarmuTipus()
        {
            Nev = "";
        }

        /// <summary>
        /// GyartmanyId is not set by the row constructor.
        /// </summary>
        public DBJarmuTipus(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
        }

        #endregion 

        #region Parameters
        
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public int GyartmanyId
        {
            get
            {
                return _gyartmanyId;
            }
            set
            {
                if (value != _gyartmanyId)
                {
                    _gyartmanyId = value;
                    OnPropertyChanged("GyartmanyId");
                }
            }
        }

        public string Nev
        {
            get
            {
                return _nev;
            }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        #endregion 

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        /// <summary>
        /// Not called by the row constructor. A DBNull or non-numeric value makes int.Parse throw.
        /// </summary>
        public void SetTGyartmanyIdFromRow(DataRow dr)
        {
            // Reads the JARMU_GYARTMANY_ID column, the id of the make.
            GyartmanyId = int.Parse(dr["JARMU_GYARTMANY_ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = dr.GetRowValue("NEV", "");
        }

        /// <summary>
        /// Unlike the row constructor, Refresh copies GyartmanyId too, so a Copy keeps the link to
        /// the make.
        /// </summary>
        public void Refresh(DBJarmuTipus e)
        {
            Id = e.Id;
            GyartmanyId = e.GyartmanyId;
            Nev = e.Nev;
        }

        #endregion

        #region Copy methods

        public DBJarmuTipus Copy()
        {
            DBJarmuTipus copy = new DBJarmuTipus();
            copy.Refresh(this);
            return copy;
        }

        #endregion

        #region Override Methods

        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            // For example, Id 12 and Nev "Kombi" give "ID: 12; Tipus: Kombi;".
            return string.Format("ID: {0}; Tipus: {1};", Id, Nev);
        }

        #endregion

    }
}
