/*
 * Represents a device command row whose settable properties call OnPropertyChanged only when their
 * value actually changes. Several setters keep a display string in step with a source value: Id
 * rebuilds IdString, Kod rebuilds Nev through Command.GetName, the two DateTime properties rebuild
 * their formatted strings, and IsDeleted rebuilds IsDeletedString. The DataRow constructor fills
 * the object through the Set...FromRow methods. Refresh copies another instance's values into this
 * one through the same setters, so the same change notifications fire.
 */
using System;
using TalsaTix.Classes;
using System.Data;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.Devices;


namespace TalsaTix.DatabaseManager.Entities
{

    public class DBParancs : EntityBase
    {
        /// <summary>
        /// DatumIdo and AllapotDatumIdo are assigned before their string properties, so the
        /// formatted text their setters produce is then overwritten with empty strings. A new
        /// command therefore shows blank date strings until those dates are set again. IsDeleted is
        /// not assigned, so IsDeletedString stays empty rather than Nem, and AllapotString is set
        /// directly to Új alongside Allapot 0.
        /// </summary>
        public DBParancs()
        {
            Nev = "";
            IdString = "";
            Valasz = "";
            Parameterek = new byte[] { };
            ParameterekString = "";
            Eszkoz = new DBDevice();
            Felhasznalo = new DBFelhasznalo();
            DatumIdo = DateTime.Now;
            DatumIdoString = "";
            AllapotDatumIdo = DateTime.Now;
            AllapotDatumIdoString = "";
            IsDeletedString = "";
            Allapot = 0;
            AllapotString = "Új";
            SMSParancs = "";
        }

        /// <summary>
        /// SetKodFromRow also fills Nev through the Kod setter. Device type, user and Verzio are
        /// not read here; callers must call SetEszkozTipusFromRow, SetFelhasznaloFromRow and
        /// SetVerzioFromRow when the query returns those columns. A missing or non-numeric ID, KOD,
        /// ALLAPOT or eszkoz_id value makes a parse throw and aborts construction.
        /// </summary>
        public DBParancs(DataRow dr)
      : this()
        {
            SetIdFromRow(dr);
            SetParameterekFromRow(dr);
            SetAllapotFromRow(dr);
            SetAllapotDatumIdoFromRow(dr);
            SetValaszFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetEszkozFromRow(dr);
            SetEszkozNevFromRow(dr);
            SetKodFromRow(dr);
            SetCimFromRow(dr);
            SetDFromRow(dr);
        }

        private uint _id;
        public uint Id
        {
            get { return _id; }
            set
            {
                // IdString is rebuilt on every assignment, before the change check, with at least
                // four digits: 7 gives P0007 and 12345 gives P12345.
                this.IdString = string.Format("P{0}", value.ToString("0000"));
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private string _idString;
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString != value)
                {
                    _idString = value;
                    OnPropertyChanged("IdString");
                }
            }
        }

        private DBDevice _eszkoz;
        public DBDevice Eszkoz
        {
            get { return _eszkoz; }
            set
            {
                if (_eszkoz != value)
                {
                    _eszkoz = value;
                    OnPropertyChanged("Eszkoz");
                }
            }
        }

        private uint _kod;
        public uint Kod
        {
            
            get { return _kod; }
            set
            {
                // Nev is recomputed from the code on every assignment, even when Kod is unchanged,
                // so any Nev set earlier is replaced. Set Nev after Kod to keep a custom name.
                this.Nev = Command.GetName(value);
                if (_kod != value)
                {
                    _kod = value;
                    OnPropertyChanged("Kod");
                }
            }
        }

        private string _nev;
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

        private string _parameterekString;
        public string ParameterekString
        {
            get { return _parameterekString; }
            set
            {
                if (_parameterekString != value)
                {
                    _parameterekString = value;
                    OnPropertyChanged("ParameterekString");
                }
            }
        }

        private byte[] _parameterek;
        /// <summary>
        /// Unlike the other properties, this raises no change notification and is not derived from
        /// ParameterekString. SetParameterekFromRow sets both together.
        /// </summary>
        public byte[] Parameterek
        {
            get { return _parameterek; }
            set { _parameterek = value; }
        }

        private ushort _cim;
        public ushort Cim
        {
            get { return _cim; }
            set
            {
                if (_cim != value)
                {
                    _cim = value;
                    OnPropertyChanged("Cim");
                }
            }
        }

        private string _valasz;
        public string Valasz
        {
            get { return _valasz; }
            set
            {
                if (_valasz != value)
                {
                    _valasz = value;
                    OnPropertyChanged("Valasz");
                }
            }
        }

        private DateTime _datumIdo;
        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                // The string is rebuilt on every assignment with the yyyy.MM.dd HH:mm:ss pattern,
                // before the change check, so it reflects the last value set even when the date is
                // unchanged.
                DatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        private string _datumIdoString;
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


        private int _allapot;
        public int Allapot
        {
            get { return _allapot; }
            set
            {
                if (_allapot != value)
                {
                    _allapot = value;
                    OnPropertyChanged("Allapot");
                }
            }
        }

        private string _allapotString;
        public string AllapotString
        {
            get { return _allapotString; }
            set
            {
                if (_allapotString != value)
                {
                    _allapotString = value;
                    OnPropertyChanged("AllapotString");
                }
            }
        }

        private DateTime _allapotDatumIdo;
        public DateTime AllapotDatumIdo
        {
            get { return _allapotDatumIdo; }
            set
            {
                // Same pattern as DatumIdo: the string is rebuilt first on each assignment.
                AllapotDatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_allapotDatumIdo != value)
                {
                    _allapotDatumIdo = value;
                    OnPropertyChanged("AllapotDatumIdo");
                }
            }
        }

        private string _allapotDatumIdoString;
        public string AllapotDatumIdoString
        {
            get { return _allapotDatumIdoString; }
            set
            {
                if (_allapotDatumIdoString != value)
                {
                    _allapotDatumIdoString = value;
                    OnPropertyChanged("AllapotDatumIdoString");
                }
            }
        }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                // IsDeletedString becomes Igen for true and Nem for false on every assignment, so
                // even reassigning false replaces the empty default with Nem.
                if (value == true)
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

        private string _isDeletedString;
        public string IsDeletedString
        {
            get { return _isDeletedString; }
            set
            {
                if (_isDeletedString != value)
                {
                    _isDeletedString = value;
                    OnPropertyChanged("IsDeletedString");
                }
            }
        }

        private DBFelhasznalo _felhasznalo;
        public DBFelhasznalo Felhasznalo
        {
            get { return _felhasznalo; }
            set
            {
                if (_felhasznalo != value)
                {
                    _felhasznalo = value;
                    OnPropertyChanged("Felhasznalo");
                }
            }
        }

        private long _verzio;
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

        private string _smsParancs;
        public string SMSParancs
        {
            get { return _smsParancs; }
            set
            {
                if (_smsParancs != value)
                {
                    _smsParancs = value;
                    OnPropertyChanged("SMSParancs");
                }
            }
        }


        public void SetIdFromRow(System.Data.DataRow dr)
        {
            this.Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetKodFromRow(System.Data.DataRow dr)
        {

            // The catch rethrows unchanged, so a missing or non-numeric KOD still reaches the
            // caller as the original parse exception.
            try
            {
                this.Kod = uint.Parse(dr["KOD"].ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetParameterekFromRow(System.Data.DataRow dr)
        {
            this.ParameterekString = dr["PARAMETEREK"].ToString();
            // Parses the backing field just set, so Parameterek is built from exactly the text
            // stored in ParameterekString.
            this.Parameterek = TalsaTix.Communications.Packets.GetByteArrayFromHexText(_parameterekString);
        }

        public void SetCimFromRow(System.Data.DataRow dr)
        {
            this.Cim = TalsaTix.Database.DataRowValue.GetRowValue(dr, "CIM", (ushort)0); ;
        }

        public void SetValaszFromRow(System.Data.DataRow dr)
        {
            this.Valasz = TalsaTix.Database.DataRowValue.GetRowValue(dr, "VALASZ", ""); ;
        }

        public void SetEszkozFromRow(System.Data.DataRow dr)
        {
            // DataRow name lookup falls back to a case-insensitive match, so lowercase names also
            // find upper-case columns. Eszkoz is created by the default constructor, so it is not
            // null here.
            this.Eszkoz.Id = UInt32.Parse(dr["eszkoz_id"].ToString());
        }

        public void SetEszkozNevFromRow(System.Data.DataRow dr)
        {
            this.Eszkoz.Nev = TalsaTix.Database.DataRowValue.GetRowValue(dr, "eszkoz_nev", "");
        }

        public void SetEszkozTipusFromRow(System.Data.DataRow dr)
        {
            this.Eszkoz.EszkozTipus.Id = TalsaTix.Database.DataRowValue.GetRowValue(dr, "eszkoz_tipus_id", 0);
        }

        public void SetAllapotFromRow(System.Data.DataRow dr)
        {
            // ALLAPOT must parse as an Int32, or this throws. Enum.Parse accepts any numeric
            // string even when no member matches, so IsDefined decides the label. A defined value
            // gets the member name, while an undefined one such as 99 leaves AllapotString as
            // "99".
            Int32 allapot = Int32.Parse(dr["ALLAPOT"].ToString());
            this.Allapot = allapot;
            DBParancsAllapot dba = (DBParancsAllapot)Enum.Parse(typeof(DBParancsAllapot), allapot.ToString());
            if (Enum.IsDefined(typeof(DBParancsAllapot), dba))
                this.AllapotString = dba.ToString();
            else
                this.AllapotString = allapot.ToString();
        }

        public void SetAllapotDatumIdoFromRow(System.Data.DataRow dr)
        {
            this.AllapotDatumIdo = TalsaTix.Database.DataRowValue.GetRowValue(dr, "ALLAPOT_DATUM_IDO", DateTime.MinValue);
        }

        public void SetDFromRow(System.Data.DataRow dr)
        {
            // Any positive D value marks the command deleted, and the 0 passed as the default for
            // the column gives false.
            this.IsDeleted = TalsaTix.Database.DataRowValue.GetRowValue(dr, "D", (Int16)0) > 0 ? true : false;
        }

        public void SetDatumIdoFromRow(System.Data.DataRow dr)
        {
            this.DatumIdo = TalsaTix.Database.DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }

        /// <summary>
        /// Lists every DBParancsAllapot member as a name-to-integer pair, with the dictionary
        /// presized to the member count. Each name is parsed back with Enum.Parse to get its value.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, int> GetAllapotok()
        {
            var values = Enum.GetValues(typeof(DBParancsAllapot));
            var d = new System.Collections.Generic.Dictionary<string, int>(values.Length);
            for (var i = 0; i < values.Length; i++)
            {
                string it = values.GetValue(i).ToString();
                d.Add(it, (int)(DBParancsAllapot)Enum.Parse(typeof(DBParancsAllapot), it));
            }

            return d;
        }

        public void SetFelhasznaloFromRow(System.Data.DataRow dr)
        {
            // Felhasznalo is created by the default constructor, so its fields can be set
            // directly. The row constructor does not call this method.
            this.Felhasznalo.Id = TalsaTix.Database.DataRowValue.GetRowValue(dr, "FELHASZNALO_ID", 0);
            this.Felhasznalo.Nev = TalsaTix.Database.DataRowValue.GetRowValue(dr, "FELHASZNALO_NEV", "");
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            this.Verzio = Int64.Parse(dr["VERZIO"].ToString());
        }

        /// <summary>
        /// Copies through the setters so change notifications fire. Id goes first to rebuild
        /// IdString. Kod sets Nev from Command.GetName, and Nev is then overwritten with dbp.Nev,
        /// so the source's name wins. Eszkoz and Felhasznalo keep their own objects and are updated
        /// through their Refresh methods. Parameterek and Verzio are not copied, so they keep this
        /// instance's earlier values.
        /// </summary>
        public void Refresh(DBParancs dbp)
        {
            Id = dbp.Id;
            Eszkoz.Refresh(dbp.Eszkoz);
            Kod = dbp.Kod;
            Cim = dbp.Cim;
            Valasz = dbp.Valasz;
            ParameterekString = dbp.ParameterekString;
            DatumIdo = dbp.DatumIdo;
            Allapot = dbp.Allapot;
            AllapotString = dbp.AllapotString;
            AllapotDatumIdo = dbp.AllapotDatumIdo;
            Nev = dbp.Nev;
            Felhasznalo.Refresh(dbp.Felhasznalo);
            IsDeleted = dbp.IsDeleted;
            SMSParancs = dbp.SMSParancs;
        }

        public string ToStringAll()
        {
            // Joins the main fields into one line, using IdString rather than the numeric Id.
            return String.Format("ID: {0}; EszkozId: {1}; Kód: {2}; Paraméterek: {3}; Válasz: {4}; Állapot: {5}; Állapot Dátum idő: {6} Törölve: {7}; Dátum: {8}; Felhasznalo: {9}; Cim: {10}",
              this.IdString, this.Eszkoz.Id, this.Kod, this.ParameterekString, this.Valasz, this.AllapotString, this.AllapotDatumIdo, this.IsDeleted,
              this.DatumIdo, this.Felhasznalo.Nev, this.Cim);
        }

        public override string ToString()
        {
            // Returns the P-prefixed IdString, such as P0042 for Id 42. A default-constructed
            // command whose Id was never assigned returns an empty string.
            return this.IdString;
        }

    }

}
