/*
 * Holds one guest card as a change-notifying entity, filled field by field or from a DataRow
 * through the SetXFromRow methods, each of which reads one column. Setting Id rebuilds IdString,
 * and setting Szabvany looks up the standard's name and stores it in SzabvanyString. Vendeg and
 * KartyaCsoport are sub-objects that the row setters and Refresh write into rather than replace.
 * Copy builds a new card with its own sub-objects and a new JogList. A shared RENDSZER card is
 * built once in the static constructor.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Collections.Generic;
using System.Text;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Vendég kártya.
    /// </summary>
    /// <remarks>22-es bevitel</remarks>
    public class DBKartya : EntityBase, Interfaces.IRekord, Interfaces.INev
    {
        /// <summary>
        /// Belső rendszeresemények számára kitekintett kártya.
        /// </summary>
        public static DBKartya RENDSZER;
        /// <summary>
        /// Standard codes 1, 2, 3 and 254; their Tipus values key the lookup dictionaries below, so
        /// they must stay distinct or Dictionary.Add throws.
        /// </summary>
        public static Classes.EnumEntity KHZ125 = new Classes.EnumEntity(1, "125 KHz");
        public static Classes.EnumEntity MIFARE = new Classes.EnumEntity(2, "Mifare");
        public static Classes.EnumEntity TIRIS = new Classes.EnumEntity(3, "Tiris");
        public static Classes.EnumEntity PIN = new Classes.EnumEntity(254, "PIN");

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is rebuilt before the equality check, so it is set even when the value
                // is unchanged. The constructor assigns 0, which equals the field default; without
                // this step IdString would stay null. For example, 42 gives "K00042" and 123456
                // gives "K123456".
                this.IdString = String.Format("K{0}", value.ToString("00000"));
                if (value != this._id)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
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
                    this.OnPropertyChanged("IdString");
                }
            }
        }

        private long _szam;
        public long Szam
        {
            get { return _szam; }
            set
            {
                if (_szam != value)
                {
                    _szam = value;
                    this.OnPropertyChanged("Szam");
                }
            }
        }

        /// <summary>
        /// Null means the card has no PIN: the constructor leaves it unset, SetPinFromRow skips it,
        /// and ToStringAll prints NULL.
        /// </summary>
        private long? _pin;
        public long? Pin
        {
            get { return _pin; }
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    this.OnPropertyChanged("Pin");
                }
            }
        }

        private String _megjegyzes;
        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    this.OnPropertyChanged("Megjegyzes");
                }
            }
        }

        private DBVendeg _vendeg;
        public DBVendeg Vendeg
        {
            get { return _vendeg; }
            set
            {
                if (_vendeg != value)
                {
                    _vendeg = value;
                    this.OnPropertyChanged("Vendeg");
                }
            }
        }

        private DBKartyaCsoport _kartyaCsoport;
        public DBKartyaCsoport KartyaCsoport
        {
            get { return _kartyaCsoport; }
            set
            {
                if (_kartyaCsoport != value)
                {
                    _kartyaCsoport = value;
                    this.OnPropertyChanged("KartyaCsoport");
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning a new array with the same content still raises a
        /// change.
        /// </summary>
        private byte[] _csatolmany;
        public byte[] Csatolmany
        {
            get { return _csatolmany; }
            set
            {
                if (_csatolmany != value)
                {
                    _csatolmany = value;
                    this.OnPropertyChanged("Csatolmany");
                }
            }
        }

        /// <summary>
        /// Compared by reference: adding or removing entries in the current dictionary raises no
        /// notification; only assigning a new dictionary does.
        /// </summary>
        private Dictionary<int, DBEszkozKartya> _jogList;
        public Dictionary<int, DBEszkozKartya> JogList
        {
            get { return _jogList; }
            set
            {
                if (value != _jogList)
                {
                    _jogList = value;
                    this.OnPropertyChanged("JogList");
                }
            }
        }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    this.OnPropertyChanged("IsDeleted");
                }
            }
        }

        private bool _isSystem;
        /// <summary>
        /// Az eszköz rendszer jellegű-e.
        /// </summary>
        public bool IsSystem
        {
            get { return _isSystem; }
            set
            {
                if (_isSystem != value)
                {
                    _isSystem = value;
                    this.OnPropertyChanged("IsSystem");
                }
            }
        }

        private int _szabvany;        
        public int Szabvany
        {
            get { return _szabvany; }
            set
            {
                // SzabvanyString follows the code even when the code is unchanged; an unknown code
                // such as 0, the row fallback, gives an empty name.
                this.SzabvanyString = DBKartya.GetKartyaSzabvanyNev(value);
                if (_szabvany != value)
                {
                    _szabvany = value;
                    this.OnPropertyChanged("Szabvany");
                }
            }
        }

        private string _szabvanyString;
        /// <summary>
        /// 125 khz, Mifare vagy TIRIS.
        /// </summary>
        public string SzabvanyString
        {
            get { return _szabvanyString; }
            set
            {
                if (_szabvanyString != value)
                {
                    _szabvanyString = value;
                    this.OnPropertyChanged("SzabvanyString");
                }
            }
        }

        public string VendegEsSzam
        {
            get { return String.Format("{0} ({1})", _vendeg.Nev, this.Szam); }
        }
        /// <summary>
        /// A Vendeg.Nev tulajdonságára mutat.
        /// </summary>
        /// <remarks>Adatbáziskezelés miatt van szükség erre.</remarks>
        public string Nev
        {
            // Falls back to an empty string when Vendeg is null; otherwise passes the guest's Nev
            // through as it is.
            get { if (this.Vendeg == null) return ""; return this.Vendeg.Nev; }
        }

        /// <summary>
        /// Builds a new dictionary on every call, so callers may change it freely, though the
        /// EnumEntity objects in it are the shared static ones.
        /// </summary>
        public static Dictionary<int, EnumEntity> GetKartyaSzabvanyList()
        {
            Dictionary<int, Classes.EnumEntity> list = new Dictionary<int, Classes.EnumEntity>();
            list.Add(DBKartya.KHZ125.Tipus, DBKartya.KHZ125);
            list.Add(DBKartya.MIFARE.Tipus, DBKartya.MIFARE);
            list.Add(DBKartya.TIRIS.Tipus, DBKartya.TIRIS);
            list.Add(DBKartya.PIN.Tipus, DBKartya.PIN);
            return list;
        }
        public static Dictionary<string, int> GetKartyaSzabvanyEnumDict()
        {
            Dictionary<string, int> list = new Dictionary<string, int>();
            list.Add(DBKartya.KHZ125.Nev, DBKartya.KHZ125.Tipus);
            list.Add(DBKartya.MIFARE.Nev, DBKartya.MIFARE.Tipus);
            list.Add(DBKartya.TIRIS.Nev, DBKartya.TIRIS.Tipus);
            list.Add(DBKartya.PIN.Nev, DBKartya.PIN.Tipus);
            return list;
        }
        /// <summary>
        /// The Szabvany setter calls this on every assignment, so each set rebuilds the four-entry
        /// list; codes other than 1, 2, 3 and 254 give "".
        /// </summary>
        public static string GetKartyaSzabvanyNev(int szabvany)
        {
            Dictionary<int, EnumEntity> list = DBKartya.GetKartyaSzabvanyList();
            if (list.ContainsKey(szabvany))
                return list[szabvany].Nev;
            return "";
        }

        /// <summary>
        /// Runs once, before the type is first used. The instance constructor creates new guest and
        /// group objects, which are then replaced by the shared DBVendeg.RENDSZER and
        /// DBKartyaCsoport.RENDSZER. Row setters and Refresh write into these sub-objects, so using
        /// them on this card changes the shared objects too.
        /// </summary>
        static DBKartya()
        {
            RENDSZER = new DBKartya();
            RENDSZER.Id = 0;
            RENDSZER.Vendeg = DBVendeg.RENDSZER;
            RENDSZER.KartyaCsoport = DBKartyaCsoport.RENDSZER;
            RENDSZER.Szam = 0;
            RENDSZER.Megjegyzes = "RENDSZER";
            RENDSZER.IsSystem = true;
        }

        /// <summary>
        /// Gives every card non-null sub-objects, an empty attachment and an empty JogList, which
        /// the row setters, ToStringAll and Refresh dereference. Szabvany's setter does not run
        /// here, so SzabvanyString is set explicitly.
        /// </summary>
        public DBKartya()
        {
            this.Id = 0;
            this.Szam = 0;
            this.Megjegyzes = "";
            this.Vendeg = new DBVendeg();
            this.KartyaCsoport = new DBKartyaCsoport();
            this.Csatolmany = new byte[0];
            this.JogList = new Dictionary<int, DBEszkozKartya>();
            this.SzabvanyString = "";
        }
        /// <summary>
        /// Kontruktor a DBKartya tulajdonságainak SELECT hívásból származó DataRow alapján való beállítására.
        /// </summary>
        /// <param name="dr">DataRow típus ami tartalmazza a DBKartya tulajdonságainak SELECT hívásból származó DataRow típusú paraméterét.</param>
        public DBKartya(DataRow dr)
            : this()
        {
            // SetVendegFromRow and SetKartyaCsoportFromRow rely on the sub-objects made by the
            // chained constructor. The attachment is loaded only through SetCsatolmanyFromRow.
            this.SetIdFromRow(dr);
            this.SetSzamFromRow(dr);
            this.SetPinFromRow(dr);
            this.SetSzabvanyFromRow(dr);
            this.SetMegjegyzesFromRow(dr);
            this.SetVendegFromRow(dr);
            this.SetKartyaCsoportFromRow(dr);
            this.SetIsDeletedFromRow(dr);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja az eszközök Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetIdFromRow(DataRow dr)
        {
            // Has no fallback: a missing ID column makes the indexer throw, and DBNull becomes
            // empty text that Int32.Parse rejects.
            this.Id = Int32.Parse(dr["ID"].ToString());
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a Szám tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetSzamFromRow(DataRow dr)
        {
            this.Szam = DataRowValue.GetRowValue<long>(dr, "SZAM", 0L);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a Pin tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetPinFromRow(DataRow dr)
        {
            // Both guards return before any assignment, which keeps Pin null.
            if (!dr.Table.Columns.Contains("PIN")) return;
            if (dr["PIN"] is DBNull) return;
            this.Pin = DataRowValue.GetRowValue<long>(dr, "PIN", 0L);               
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a Szabvany tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetSzabvanyFromRow(DataRow dr)
        {
            this.Szabvany = DataRowValue.GetRowValue<int>(dr, "SZABVANY", 0);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a Megjegyzes tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetMegjegyzesFromRow(DataRow dr)
        {
            this.Megjegyzes = DataRowValue.GetRowValue<String>(dr, "MEGJEGYZES", "");
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a Vendég Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetVendegFromRow(DataRow dr)
        {
            // Writes into the existing Vendeg instead of assigning a new one; only Id and Nev are
            // filled, and the guest's other properties are left as they are.
            this.Vendeg.Id = DataRowValue.GetRowValue<int>(dr, "VENDEG_ID", 0);
            this.Vendeg.Nev = DataRowValue.GetRowValue<string>(dr, "VENDEG_NEV", "");
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a KartyaCsoport Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetKartyaCsoportFromRow(DataRow dr)
        {
            // Same in-place pattern for the group; its card type is left untouched.
            this.KartyaCsoport.Id = DataRowValue.GetRowValue<int>(dr, "KARTYA_CSOPORT_ID", 0);
            this.KartyaCsoport.Nev = DataRowValue.GetRowValue<string>(dr, "KARTYA_CSOPORT_NEV", "");
        }
        public void SetCsatolmanyFromRow(DataRow dr)
        {
            this.Csatolmany = DataRowValue.GetRowValue<byte[]>(dr, "CSATOLMANY", new byte[0]);            
        }

        /// <summary>
        /// A entitás törölt-e?
        /// </summary>
        /// <param name="dr"></param>
        public void SetIsDeletedFromRow(System.Data.DataRow dr)
        {
            // Column D holds the deletion flag as a number; any positive value counts as deleted.
            this.IsDeleted = DataRowValue.GetRowValue<int>(dr, "D", 0) > 0;
        }


        /// <summary>
        /// Az entitáshoz társított név string-jével tér vissza.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Vendeg.Nev.ToString();
        }

        /// <summary>
        /// Az entitás tulajdonságaival tér vissza.
        /// </summary>
        /// <returns></returns>
        public string ToStringAll()
        {
            StringBuilder builder = new StringBuilder();
            // Prints the IdString forms for the card, guest and group, for example "K00042", and
            // prints NULL for a missing PIN.
            builder.Append(String.Format("ID: {0}; Szám: {1}; Megjegyzés: {2}; Vendég_id: {3}; Vendég_név: {4}; KártyaCsoport_id: {5}; KártyaCsoport_név: {6}; PIN: {7} ", this.IdString, this.Szam, this.Megjegyzes,
                this.Vendeg.IdString, this.Vendeg.Nev, this.KartyaCsoport.IdString, this.KartyaCsoport.Nev, this.Pin != null ? this.Pin.ToString() : "NULL"));
            // Each JogList entry adds one "Jog:" segment built from its ToString, in the
            // dictionary's enumeration order.
            foreach (DBEszkozKartya item in this.JogList.Values)
            {
                builder.Append(String.Format("Jog: {0} ", item.ToString()));
            }
            return builder.ToString();
        }
        /// <summary>
        /// Az entitás értékeivel frissít.
        /// </summary>
        /// <param name="k"></param>
        public void Refresh(DBKartya k)
        {
            // Assigning through the setters also refreshes IdString, and later SzabvanyString.
            this.Id = k.Id;
            this.Szam = k.Szam;
            this.Pin = k.Pin;
            this.Megjegyzes = k.Megjegyzes;
            // Vendeg and KartyaCsoport are updated in place through their own Refresh, so this
            // card keeps its sub-object instances. Csatolmany, however, now refers to the same
            // array as k.
            this.Vendeg.Refresh(k.Vendeg);
            this.KartyaCsoport.Refresh(k.KartyaCsoport);
            this.Csatolmany = k.Csatolmany;
            this.IsDeleted = k.IsDeleted;
            this.IsSystem = k.IsSystem;
            this.Szabvany = k.Szabvany;

            // Replaced with a new dictionary of each entry's Copy(), so later additions to either
            // card's list do not reach the other.
            this.JogList = new Dictionary<int, DBEszkozKartya>();
            foreach (var item in k.JogList.Keys)
                this.JogList.Add(item, k.JogList[item].Copy());
        }
        /// <summary>
        /// Visszaad egy új, ezzel megegyező tulajdonságú példányt.
        /// </summary>
        /// <returns></returns>
        public DBKartya Copy()
        {
            // The new card starts with its own Vendeg and KartyaCsoport from the constructor, and
            // Refresh copies values into them, so the copy shares neither object with the
            // original.
            DBKartya k = new DBKartya();
            k.Refresh(this);
            return k;
        }
        /// <summary>
        /// Visszaad a szám és típus bitenkénti összeadásával készített lint-t.
        /// </summary>
        /// <returns></returns>
        public long GetSzamEsTipus()
        {
            // Puts the standard code in the top byte and the number in the low 56 bits. Since 2^56
            // = 72057594037927936, Mifare (2) with Szam 1000 gives 144115188075856872. Codes of
            // 128 or more reach the sign bit: PIN (254) with Szam 0 gives -144115188075855872
            // under unchecked arithmetic.
            long szabvany = this.Szabvany;
            szabvany = szabvany * (long)Math.Pow(2, 8 * 7);
            return szabvany + this.Szam;
        }
        public long GetId()
        {
            // Returns the int Id widened to long.
            return this._id;
        }
    }
}
