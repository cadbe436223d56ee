/*
 * Holds one notification record read from a database row, raises a change event for each property
 * it sets, and keeps display strings in step with their raw values. The DataRow constructor fills
 * the shared columns and, when asked, the per-user delivery columns. It then calls RefreshUzenet,
 * which fills any empty message from the type, the device name and the formatted notification
 * time, so those three must be set first. Several setters write a derived value (IdString, the
 * date strings, IsEmail, IsSMS, IsOlvasva, IsDeletedString) before their own equality check, so
 * the derived value is refreshed even when the raw value does not change. Refresh copies another
 * instance into this one in place, and IsEqual compares a fixed list of values.
 */
using System;
using System.Data;
using TalsaTix.Devices;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBErtesites : EntityBase
    {
        public DBErtesites()
        {
            // Fresh device and user objects let the row setters write Eszkoz.Id, Eszkoz.Nev and
            // the Felhasznalo members directly without a null check.
            this.Eszkoz = new DBDevice();
            this.Felhasznalo = new DBFelhasznalo();
            this.DatumIdoString = "";
            this.DTOlvasvaString = "";
            this.IsDeletedString = "";
        }

        /// <summary>
        /// Order matters: SetEszkozFromRow, SetTipusFromRow and SetErtesitesDatumIdoFromRow must
        /// run before RefreshUzenet, because the generated messages read Eszkoz.Nev, Tipus and
        /// ErtesitesDatumIdoString. With isFelhasznaloi false the per-user fields keep their
        /// defaults: 0, DateTime.MinValue or false, and an empty DTOlvasvaString.
        /// </summary>
        public DBErtesites(DataRow dr, bool isFelhasznaloi = false) : this()
        {
            SetIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetTipusFromRow(dr);
            SetUzenetFromRow(dr);
            SetErtesitesDatumIdoFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetIsDeletedFromRow(dr);

            if(isFelhasznaloi)
            {
                SetFelhasznaloErtesitesIdFromRow(dr);
                SetFelhasznaloFromRow(dr);
                SetEmailAllapotFromRow(dr);
                SetDTEmailFromRow(dr);
                SetSMSAllapotFromRow(dr);
                SetDTSMSFromRow(dr);
                SetDTOlvasvaFromRow(dr);
                SetIsFelhasznaloErtesitesDeletedFromRow(dr);
            }

            // This constructor never reads SMS_UZENET, so SMSUzenet is still null here and is
            // always generated.
            RefreshUzenet();
        }
        private int _id;
        private string _idString;
        /// <summary>
        /// IdString is rebuilt before the equality check, so assigning 0 to a new instance still
        /// yields "ERT000". The "000" format pads to at least three digits: 7 gives "ERT007" and
        /// 1234 gives "ERT1234".
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                IdString = string.Format("ERT{0}", value.ToString("000"));
                if (_id.Equals(value))
                    return;  
                _id = value;
                OnPropertyChanged("Id"); 
            }
        }
        /// <summary>
        /// IdString has no setter logic of its own and is normally written by the Id setter.
        /// </summary>
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString == value)
                    return;
                _idString = value;
                OnPropertyChanged("IdString");
            }
        }

        private DBDevice _eszkoz;
        /// <summary>
        /// Replacing the device object raises a change event, but the row setters only change
        /// members of the existing object.
        /// </summary>
        public DBDevice Eszkoz
        {
            get { return _eszkoz; }
            set
            {
                if (_eszkoz == value)
                    return;
                _eszkoz = value;
                OnPropertyChanged("Eszkoz");
            }
        }

        private DBFelhasznalo _felhasznalo;
        public DBFelhasznalo Felhasznalo
        {
            get { return _felhasznalo; }
            set
            {
                if (_felhasznalo == value)
                    return;
                _felhasznalo = value;
                OnPropertyChanged("Felhasznalo");
            }
        }

        /// <summary>
        /// Tipus is the numeric notification type. LogType turns it into TipusString and into the
        /// default message texts.
        /// </summary>
        private int _tipus;
        public int Tipus
        {
            get { return _tipus; }
            set
            {
                if (_tipus.Equals(value))
                    return;
                _tipus = value;
                OnPropertyChanged("Tipus");
            }
        }

        private string _tipusString;
        public string TipusString
        {
            get { return _tipusString; }
            set
            {
                if (_tipusString == value)
                    return;
                _tipusString = value;
                OnPropertyChanged("TipusString");
            }
        }

        /// <summary>
        /// FelhasznaloErtesitesId is filled only when the constructor runs with isFelhasznaloi
        /// true.
        /// </summary>
        private int _felhasznaloErtesitesId;
        public int FelhasznaloErtesitesId
        {
            get { return _felhasznaloErtesitesId; }
            set
            {
                if (_felhasznaloErtesitesId.Equals(value))
                    return;
                _felhasznaloErtesitesId = value;
                OnPropertyChanged("FelhasznaloErtesitesId");
            }
        }

        private string _uzenet;
        public string Uzenet
        {
            get { return _uzenet; }
            set
            {
                if (_uzenet == value)
                    return;

                _uzenet = value;
                OnPropertyChanged("Uzenet");
            }
        }

        /// <summary>
        /// SMSUzenet is a separate text from Uzenet, and RefreshUzenet generates it independently
        /// when it is empty.
        /// </summary>
        private string _smsUzenet;
        public string SMSUzenet
        {
            get { return _smsUzenet; }
            set
            {
                if (_smsUzenet == value)
                    return;

                _smsUzenet = value;
                OnPropertyChanged("SMSUzenet");
            }
        }

        private DateTime _ertesitesDatumIdo;
        /// <summary>
        /// The "G" pattern uses the current culture's short date and long time. The string is
        /// written before the equality check, so it is filled even when the value equals the
        /// current one. RefreshUzenet builds its messages from this string, not from the DateTime.
        /// </summary>
        public DateTime ErtesitesDatumIdo
        {
            get { return _ertesitesDatumIdo; }
            set
            {
                ErtesitesDatumIdoString = value.ToString("G");
                if (_ertesitesDatumIdo.Equals(value))
                    return;
                _ertesitesDatumIdo = value;
                OnPropertyChanged("ErtesitesDatumIdo");
            }
        }

        private string _ertesitesDatumIdoString;
        public string ErtesitesDatumIdoString
        {
            get { return _ertesitesDatumIdoString; }
            set
            {
                if (_ertesitesDatumIdoString == value)
                    return;
                _ertesitesDatumIdoString = value;
                OnPropertyChanged("ErtesitesDatumIdoString");
            }
        }

        private DateTime _dateTime;
        /// <summary>
        /// DateTime holds DATUM_IDO, which is a separate column from ERTESITES_DATUM_IDO. Its
        /// string is kept in sync the same way.
        /// </summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                DatumIdoString = value.ToString("G");
                if (_dateTime.Equals(value))
                    return;
                _dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        private string _datumIdoString;
        public string DatumIdoString
        {
            get { return _datumIdoString; }
            set
            {
                if (_datumIdoString == value)
                    return;
                _datumIdoString = value;
                OnPropertyChanged("DatumIdoString");
            }
        }

        private int _emailAllapot;
        /// <summary>
        /// IsEmail is true only for state 2, the code that GetErtesitesEmailAllapotString labels
        /// "Elküldve"; states 0, 1, 3 and unknown codes give false. EmailAllapotString is not set
        /// here, so the row setter and other callers must update it themselves.
        /// </summary>
        public int EmailAllapot
        {
            get { return _emailAllapot; }
            set
            {
                IsEmail = value == 2? true:false;
                if (_emailAllapot.Equals(value))
                    return;
                _emailAllapot = value;
                OnPropertyChanged("EmailAllapot");
            }
        }

        private string _emailAllapotString;
        public string EmailAllapotString
        {
            get { return _emailAllapotString; }
            set
            {
                if (_emailAllapotString == value)
                    return;
                _emailAllapotString = value;
                OnPropertyChanged("EmailAllapotString");
            }
        }

        private DateTime _dtEmail;
        /// <summary>
        /// DTEmail has no derived string or flag, so only the value itself changes.
        /// </summary>
        public DateTime DTEmail
        {
            get { return _dtEmail; }
            set
            {
                if (_dtEmail.Equals(value))
                    return;
                _dtEmail = value;
                OnPropertyChanged("DTEmail");
            }
        }

        private bool _isEmail;
        public bool IsEmail
        {
            get { return _isEmail; }
            set
            {
                if (_isEmail.Equals(value))
                    return;
                _isEmail = value;
                OnPropertyChanged("IsEmail");
            }
        }

        private int _smsAllapot;
        /// <summary>
        /// The same rule as EmailAllapot applies: only state 2 sets IsSMS, and SMSAllapotString is
        /// left unchanged.
        /// </summary>
        public int SMSAllapot
        {
            get { return _smsAllapot; }
            set
            {
                IsSMS = value == 2 ? true : false;
                if (_smsAllapot.Equals(value))
                    return;
                _smsAllapot = value;
                OnPropertyChanged("SMSAllapot");
            }
        }

        private string _smsAllapotString;
        public string SMSAllapotString
        {
            get { return _smsAllapotString; }
            set
            {
                if (_smsAllapotString == value)
                    return;
                _smsAllapotString = value;
                OnPropertyChanged("SMSAllapotString");
            }
        }

        private DateTime _dtSMS;
        public DateTime DTSMS
        {
            get { return _dtSMS; }
            set
            {
                if (_dtSMS.Equals(value))
                    return;
                _dtSMS = value;
                OnPropertyChanged("DTSMS");
            }
        }

        private bool _isSMS;
        public bool IsSMS
        {
            get { return _isSMS; }
            set
            {
                if (_isSMS.Equals(value))
                    return;
                _isSMS = value;
                OnPropertyChanged("IsSMS");
            }
        }
        private DateTime _dtOlvasva;
        /// <summary>
        /// DateTime.MinValue, the default the row setter passes in, clears IsOlvasva and empties
        /// DTOlvasvaString. Any other value sets IsOlvasva and formats the string with "G".
        /// </summary>
        public DateTime DTOlvasva
        {
            get { return _dtOlvasva; }
            set
            {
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
                if (_dtOlvasva.Equals(value))
                    return;
                _dtOlvasva = value;
                OnPropertyChanged("DTOlvasva");
            }
        }

        private string _dtOlvasvaString;
        public string DTOlvasvaString
        {
            get { return _dtOlvasvaString; }
            set
            {
                if (_dtOlvasvaString == value)
                    return;
                _dtOlvasvaString = value;
                OnPropertyChanged("DTOlvasvaString");
            }
        }

        private bool _isOlvasva;
        public bool IsOlvasva
        {
            get { return _isOlvasva; }
            set
            {
                if (_isOlvasva.Equals(value))
                    return;
                _isOlvasva = value;
                OnPropertyChanged("IsOlvasva");
            }
        }

        private bool _isDeleted;
        /// <summary>
        /// IsDeletedString becomes "Igen" for true and "Nem" for false. It stays "" until IsDeleted
        /// is first assigned.
        /// </summary>
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (value == true)
                    IsDeletedString = "Igen";
                else
                    IsDeletedString = "Nem";

                if (_isDeleted.Equals(value))
                    return;
                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        private bool _isFelhasznaloErtesitesDeleted;
        /// <summary>
        /// This flag comes from FELHASZNALO_ERTESITES_D and is separate from IsDeleted, which comes
        /// from the D column.
        /// </summary>
        public bool IsFelhasznaloErtesitesDeleted
        {
            get { return _isFelhasznaloErtesitesDeleted; }
            set
            {
                if (_isFelhasznaloErtesitesDeleted.Equals(value))
                    return;
                _isFelhasznaloErtesitesDeleted = value;
                OnPropertyChanged("IsFelhasznaloErtesitesDeleted");
            }
        }

        private string _isDeletedString;
        public string IsDeletedString
        {
            get { return _isDeletedString; }
            set
            {
                if (_isDeletedString == value)
                    return;
                _isDeletedString = value;
                OnPropertyChanged("IsDeletedString");
            }
        }

        private long _verzio;
        /// <summary>
        /// Verzio is set only by SetVerzioFromRow or Refresh. The DataRow constructor does not read
        /// it.
        /// </summary>
        public long Verzio
        {
            get { return _verzio; }
            set
            {
                if (value == _verzio)
                    return;
                _verzio = value;
                OnPropertyChanged("Verzio");
            }
        }

        private long _felhasznaloErtesitesVerzio;
        public long FelhasznaloErtesitesVerzio
        {
            get { return _felhasznaloErtesitesVerzio; }
            set
            {
                if (value == _felhasznaloErtesitesVerzio)
                    return;
                _felhasznaloErtesitesVerzio = value;
                OnPropertyChanged("FelhasznaloErtesitesVerzio");
            }
        }

        #region adatok a datarow-bol
        /// <summary>
        /// int.Parse on the column text throws when the column is absent, when it is DBNull (which
        /// gives an empty string), or when the text is not an integer. The setters that pass a
        /// default to DataRowValue.GetRowValue do not parse like this.
        /// </summary>
        public void SetIdFromRow(DataRow dr)
        {
            this.Id = int.Parse(dr["ID"].ToString());
        }
        /// <summary>
        /// This changes the Felhasznalo object the constructor created instead of assigning a new
        /// one, so no Felhasznalo change event is raised here.
        /// </summary>
        public void SetFelhasznaloFromRow(DataRow dr)
        {
            this.Felhasznalo.Id = DataRowValue.GetRowValue(dr, "FELHASZNALO_ID", (int)0);
            this.Felhasznalo.Nev = DataRowValue.GetRowValue(dr, "FELHASZNALO_NEV", "");
        }
        /// <summary>
        /// The DataRow constructor does not call this. The string indexer throws ArgumentException
        /// if the row has no "email" column.
        /// </summary>
        public void SetFelhasznaloEmailFromRow(DataRow dr)
        {
            this.Felhasznalo.Email = dr["email"].ToString();
        }
        public void SetFelhasznaloTelefonszamFromRow(DataRow dr)
        {
            this.Felhasznalo.Telefonszam = dr["telefonszam"].ToString();
        }
        public void SetEszkozFromRow(DataRow dr)
        {
            this.Eszkoz.Id = DataRowValue.GetRowValue(dr,"ESZKOZ_ID", (uint)0);
            this.Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }
        /// <summary>
        /// Tipus is assigned first because the name lookup reads the property.
        /// </summary>
        public void SetTipusFromRow(DataRow dr)
        {
            this.Tipus = int.Parse(dr["TIPUS"].ToString());
            TipusString = LogType.GetErtesitesTipusNev(Tipus);
        }
        public void SetUzenetFromRow(DataRow dr)
        {
            Uzenet = DataRowValue.GetRowValue(dr, "UZENET", "");
        }
        public void SetSMSUzenetFromRow(DataRow dr)
        {
            SMSUzenet = DataRowValue.GetRowValue(dr, "SMS_UZENET", "");
        }
        /// <summary>
        /// Setting EmailAllapot also updates IsEmail. The label is then taken from the stored
        /// state, for example 3 gives "Küldeni kell".
        /// </summary>
        public void SetEmailAllapotFromRow(DataRow dr)
        {
            int val = int.Parse(dr["EMAIL_ALLAPOT"].ToString());
            EmailAllapot = val;
            EmailAllapotString = GetErtesitesEmailAllapotString(EmailAllapot);
        }
        public void SetSMSAllapotFromRow(DataRow dr)
        {
            int val = int.Parse(dr["SMS_ALLAPOT"].ToString());
            SMSAllapot = val;
            SMSAllapotString = GetErtesitesSMSAllapotString(SMSAllapot);
        }
        /// <summary>
        /// This must be set before RefreshUzenet, because the generated messages embed
        /// ErtesitesDatumIdoString.
        /// </summary>
        public void SetErtesitesDatumIdoFromRow(DataRow dr)
        { 
            ErtesitesDatumIdo = DataRowValue.GetRowValue(dr, "ERTESITES_DATUM_IDO", DateTime.MinValue);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DateTime = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }
        public void SetDTEmailFromRow(DataRow dr)
        {
            DTEmail = DataRowValue.GetRowValue(dr, "EMAIL_DATUM_IDO", DateTime.MinValue);

        }
        public void SetDTSMSFromRow(DataRow dr)
        {
            DTSMS = DataRowValue.GetRowValue(dr, "SMS_DATUM_IDO", DateTime.MinValue);

        }
        /// <summary>
        /// Going through the DTOlvasva setter means IsOlvasva and DTOlvasvaString follow the value
        /// read from the row.
        /// </summary>
        public void SetDTOlvasvaFromRow(DataRow dr)
        {
            DTOlvasva = DataRowValue.GetRowValue(dr, "OLVASVA_DATUM_IDO", DateTime.MinValue);
        }
        /// <summary>
        /// Any value above 0 marks the record deleted. With 0, the default, IsDeleted becomes
        /// false.
        /// </summary>
        public void SetIsDeletedFromRow(DataRow dr)
        {
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }
        public void SetIsFelhasznaloErtesitesDeletedFromRow(DataRow dr)
        {
            IsFelhasznaloErtesitesDeleted = DataRowValue.GetRowValue(dr, "FELHASZNALO_ERTESITES_D", 0) > 0 ? true : false;
        }
        public void SetFelhasznaloErtesitesIdFromRow(DataRow dr)
        {
            FelhasznaloErtesitesId = DataRowValue.GetRowValue(dr, "FELHASZNALO_ERTESITES_ID", (int)0);
        }
        public void SetVerzioFromRow(DataRow dr)
        {
            this.Verzio = long.Parse(dr["VERZIO"].ToString());
        }
        public void SetFelhasznaloErtesitesVerzioFromRow(DataRow dr)
        {
            this.FelhasznaloErtesitesVerzio = long.Parse(dr["FELHASZNALO_ERTESITES_VERZIO"].ToString());
        }
        #endregion

        /// <summary>
        /// Only null or empty messages are replaced, so texts already read from the row or copied
        /// in are kept. Each message is built from the current Tipus, Eszkoz.Nev and
        /// ErtesitesDatumIdoString.
        /// </summary>
        public void RefreshUzenet()
        {
            if (string.IsNullOrEmpty(this.Uzenet))
            {
                Uzenet = LogType.GetErtesitesUzenet(Tipus, Eszkoz.Nev, ErtesitesDatumIdoString);
            }
            if (string.IsNullOrEmpty(this.SMSUzenet))
            {
                SMSUzenet = LogType.GetErtesitesSMSUzenet(Tipus, Eszkoz.Nev, ErtesitesDatumIdoString);
            }
        }

        /// <summary>
        /// Each value goes through its setter, so only the properties that change raise events.
        /// Felhasznalo and Eszkoz keep their own object references and are updated through their
        /// Refresh methods. TipusString is copied as-is, not looked up again. The final
        /// RefreshUzenet fills a message only if the copied one is empty. hiba must not be null.
        /// </summary>
        public void Refresh(DBErtesites hiba)
        {
            this.Id = hiba.Id;
            this.Felhasznalo.Refresh(hiba.Felhasznalo);
            this.Eszkoz.Refresh(hiba.Eszkoz);
            this.Tipus = hiba.Tipus;
            this.TipusString = hiba.TipusString;
            this.Uzenet = hiba.Uzenet;
            this.SMSUzenet = hiba.SMSUzenet;
            this.ErtesitesDatumIdo = hiba.ErtesitesDatumIdo;
            this.DateTime = hiba.DateTime;
            this.EmailAllapot = hiba.EmailAllapot;
            this.DTEmail = hiba.DTEmail;
            this.SMSAllapot = hiba.SMSAllapot;
            this.DTSMS = hiba.DTSMS;
            this.DTOlvasva = hiba.DTOlvasva;
            this.Verzio = hiba.Verzio;
            this.FelhasznaloErtesitesId = hiba.FelhasznaloErtesitesId;
            this.IsFelhasznaloErtesitesDeleted = hiba.IsFelhasznaloErtesitesDeleted;
            RefreshUzenet();
        }
        /// <summary>
        /// Felhasznalo and Eszkoz are compared by Id and Nev, not by reference. Values outside this
        /// list, such as SMSUzenet, IsDeleted and Verzio, do not affect the result. hiba must not
        /// be null.
        /// </summary>
        public bool IsEqual(DBErtesites hiba)
        {
            if (this.Id == hiba.Id &&
                this.Felhasznalo.Id == hiba.Felhasznalo.Id &&
                this.Felhasznalo.Nev == hiba.Felhasznalo.Nev &&
                this.Eszkoz.Id == hiba.Eszkoz.Id &&
                this.Eszkoz.Nev == hiba.Eszkoz.Nev &&
                this.Tipus == hiba.Tipus &&
                this.TipusString == hiba.TipusString &&
                this.Uzenet == hiba.Uzenet &&
                this.ErtesitesDatumIdo == hiba.ErtesitesDatumIdo &&
                this.DateTime == hiba.DateTime &&
                this.EmailAllapot == hiba.EmailAllapot &&
                this.DTEmail == hiba.DTEmail &&
                this.SMSAllapot == hiba.SMSAllapot &&
                this.DTSMS == hiba.DTSMS &&
                this.DTOlvasva == hiba.DTOlvasva &&
                this.IsFelhasznaloErtesitesDeleted == hiba.IsFelhasznaloErtesitesDeleted)
                 return true;
            else
                return false;
        }

        /// <summary>
        /// Codes 0 to 3 map to fixed labels, and every other code returns "Ismeretlen".
        /// </summary>
        public static string GetErtesitesEmailAllapotString(int allapot)
        {
            switch (allapot)
            {
                case 0: return "Nincs küldve";
                case 1: return "Folyamatban";
                case 2: return "Elküldve";
                case 3: return "Küldeni kell";
            }
            return "Ismeretlen";
        }
        /// <summary>
        /// This uses the same code-to-label table as the email state, and also returns "Ismeretlen"
        /// for codes outside 0 to 3.
        /// </summary>
        public static string GetErtesitesSMSAllapotString(int allapot)
        {
            switch (allapot)
            {
                case 0: return "Nincs küldve";
                case 1: return "Folyamatban";
                case 2: return "Elküldve";
                case 3: return "Küldeni kell";
            }
            return "Ismeretlen";
        }
    } 
}
