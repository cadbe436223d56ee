/*
 * Models a communication channel (serial port, TCP/IP or a built-in system channel) as a bindable
 * entity that raises a property-change notification whenever a value actually changes. Instances
 * come from the default constructor, from a database DataRow through the SetXxxFromRow helpers, or
 * from Copy/Refresh. Some properties keep a derived display string in step: Id fills IdString,
 * Tipus fills TipusString and ErtelmezoTipus fills ErtelmezoTipusString. SetTipus rebuilds Nev
 * from the port settings, so those settings must be loaded before the type. Four shared static
 * instances stand for the built-in system channels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Communications;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// The type is exposed through ToString as Nev, so lists and logs show the text that SetTipus
    /// built.
    /// </summary>
    public class DBCsatorna : EntityBase, INev
    {
        /// <summary>
        /// These four instances are shared by every caller, so changing a property on one changes
        /// it everywhere it is used.
        /// </summary>
        public static DBCsatorna RENDSZER;
        public static DBCsatorna ESZKOZ;
        public static DBCsatorna BARMELY;
        public static DBCsatorna VIRTUALIS;

        /// <summary>
        /// Builds the system channels with Ids 0 to 3, all of type Rendszer and flagged IsSystem.
        /// Each name is copied into SorosPortNev because SetTipus falls back to that field for
        /// non-port types.
        /// </summary>
        static DBCsatorna()
        {
            RENDSZER = new DBCsatorna();
            RENDSZER.Id = 0;
            RENDSZER.Tipus = CsatornaTipus.Rendszer;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.SorosPortNev = RENDSZER.Nev;
            RENDSZER.IsSystem = true;

            ESZKOZ = new DBCsatorna();
            ESZKOZ.Id = 1;
            ESZKOZ.Tipus = CsatornaTipus.Rendszer;
            ESZKOZ.Nev = "Eszköz";
            ESZKOZ.SorosPortNev = ESZKOZ.Nev;
            ESZKOZ.IsSystem = true;

            BARMELY = new DBCsatorna();
            BARMELY.Id = 2;
            BARMELY.Tipus = CsatornaTipus.Rendszer;
            BARMELY.Nev = "Bármely";
            BARMELY.SorosPortNev = BARMELY.Nev;
            BARMELY.IsSystem = true;

            VIRTUALIS = new DBCsatorna();
            VIRTUALIS.Id = 3;
            VIRTUALIS.Tipus = CsatornaTipus.Rendszer;
            VIRTUALIS.Nev = "Virtuális";
            VIRTUALIS.SorosPortNev = VIRTUALIS.Nev;
            VIRTUALIS.IsSystem = true;
        }

        /// <summary>
        /// The *String fields hold derived display text and are written only by the setters of
        /// their source properties or by Refresh.
        /// </summary>
        private int _id;
        private string _idString;
        private string _nev;
        private CsatornaTipus _tipus;
        private string _tipusString;
        private InterpreterTypes _ertelmezoTipus;
        private string _ertelmezoTipusString;
        private string _sorosPortNev;
        private int _sorosPortSebesseg;
        private string _ipCim;
        private int _ipPort;
        private bool _isDeleted;
        private bool _isSystem;
        private int _kommunikaciosHatarido;
        private int _kulsoPort;
        private CsatornaTelepites _csatornaTelepites;
        private long _verzio;

        /// <summary>
        /// Id is assigned even though it is already 0, because the Id setter always fills IdString;
        /// without it a new channel would have a null IdString. TipusString is set to empty because
        /// Tipus is not assigned here, so its setter never runs.
        /// </summary>
        public DBCsatorna() : base()
        {
            this.Id = 0;
            this.SorosPortNev = "";
            this.IPCim = "";
            this.TipusString = "";
            this.ErtelmezoTipus = InterpreterTypes.SL2DAXE;
            this.KommunikaciosHatarido = 3000;
            this.CsatornaTelepites = new CsatornaTelepites();
        }

        /// <summary>
        /// The order matters. Port name, speed, IP address, port and external port are read before
        /// the type, because SetTipusFromRow builds Nev from them. IsDeleted, IsSystem and Verzio
        /// are not read here; callers must use their own setters for those.
        /// </summary>
        public DBCsatorna(DataRow dr) : this()
        {
            this.SetIdFromRow(dr);
            this.SetSorosPortNevFromRow(dr);
            this.SetSorosPortSebessegFromRow(dr);
            this.SetIPCimFromRow(dr);
            this.SetIPPortFromRow(dr);
            this.SetKulsoPortFromRow(dr);
            this.SetTipusFromRow(dr);
            this.SetErtelmezoFromRow(dr);
            this.SetKommunikcaiosHataridoFromRow(dr);
        }

        /// <summary>
        /// Each call returns a new list that holds the same four shared instances, so the list
        /// itself can be changed without side effects, but its elements cannot.
        /// </summary>
        public static List<DBCsatorna> GetRendszerCsatornak()
        {
            List<DBCsatorna> csatNevek = new List<DBCsatorna>();
            csatNevek.Add(DBCsatorna.RENDSZER);
            csatNevek.Add(DBCsatorna.ESZKOZ);
            csatNevek.Add(DBCsatorna.BARMELY);
            csatNevek.Add(DBCsatorna.VIRTUALIS);

            return csatNevek;
        }

        public int Id
        {
            get { return this._id; }
            // IdString is regenerated before the equality check, so it is refreshed even when Id
            // does not change. Example: 42 gives "CS00042".
            set {
                this.IdString = string.Format("CS{0}", value.ToString("00000"));
                if (value != this._id) {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        public string IdString
        {
            get { return this._idString; }
            set
            {
                if (this._idString != value) {
                    this._idString = value;
                    this.OnPropertyChanged("IdString");
                }
            }
        }

        public string Nev
        {
            get { return this._nev; }
            set
            {
                if (this._nev != value) {
                    this._nev = value;
                    this.OnPropertyChanged("Nev");
                }
            }
        }

        public CsatornaTipus Tipus
        {
            get { return this._tipus; }
            set
            {
                this.TipusString = value.ToString();
                if (this._tipus != value) {
                    this._tipus = value;
                    this.OnPropertyChanged("Tipus");
                }
            }
        }

        public string TipusString
        {
            get { return this._tipusString; }
            set
            {
                if (this._tipusString != value) {
                    this._tipusString = value;
                    this.OnPropertyChanged("TipusString");
                }
            }
        }

        public InterpreterTypes ErtelmezoTipus
        {
            get { return this._ertelmezoTipus; }
            set
            {
                this.ErtelmezoTipusString = Interpreter.GetInterpreterName(value);
                if (this._ertelmezoTipus != value) {
                    this._ertelmezoTipus = value;
                    this.OnPropertyChanged("ErtelmezoTipus");
                }
            }
        }

        public string ErtelmezoTipusString
        {
            get { return this._ertelmezoTipusString; }
            set {
                if (this._ertelmezoTipusString != value) {
                    this._ertelmezoTipusString = value;
                    this.OnPropertyChanged("ErtelmezoTipusString");
                }
            }
        }

        public string SorosPortNev
        {
            get { return this._sorosPortNev; }
            set
            {
                if (this._sorosPortNev != value) {
                    this._sorosPortNev = value;
                    this.OnPropertyChanged("SorosPortNev");
                }
            }
        }

        public int SorosPortSebesseg
        {
            get { return this._sorosPortSebesseg; }
            set
            {
                if (this._sorosPortSebesseg != value) {
                    this._sorosPortSebesseg = value;
                    this.OnPropertyChanged("SorosPortSebesseg");
                }
            }
        }

        public string IPCim
        {
            get { return this._ipCim; }
            set
            {
                if (this._ipCim != value) {
                    this._ipCim = value;
                    this.OnPropertyChanged("IPCim");
                }
            }
        }

        public int IPPort
        {
            get { return this._ipPort; }
            set
            {
                if (this._ipPort != value) {
                    this._ipPort = value;
                    this.OnPropertyChanged("IPPort");
                }
            }
        }

        public bool IsDeleted
        {
            get { return this._isDeleted; }
            set
            {
                if (this._isDeleted != value) {
                    this._isDeleted = value;
                    this.OnPropertyChanged("IsDeleted");
                }
            }
        }

        public bool IsSystem
        {
            get { return this._isSystem; }
            set
            {
                if (this._isSystem != value) {
                    this._isSystem = value;
                    this.OnPropertyChanged("IsSystem");
                }
            }
        }

        public int KommunikaciosHatarido
        {
            get { return this._kommunikaciosHatarido; }
            set
            {
                if (this._kommunikaciosHatarido != value) {
                    this._kommunikaciosHatarido = value;
                    this.OnPropertyChanged("KommunikaciosHatarido");
                }
            }
        }

        public int KulsoPort
        {
            get { return this._kulsoPort; }
            set
            {
                if (this._kulsoPort != value) {
                    this._kulsoPort = value;
                    this.OnPropertyChanged("KulsoPort");
                }
            }
        }

        public CsatornaTelepites CsatornaTelepites
        {
            get { return this._csatornaTelepites; }
            set
            {
                if (!object.ReferenceEquals(this._csatornaTelepites, value)) {
                    this._csatornaTelepites = value;
                    this.OnPropertyChanged("CsatornaTelepites");
                }
            }
        }

        public long Verzio
        {
            get { return this._verzio; }
            set {
                if (value != this._verzio) {
                    this._verzio = value;
                    this.OnPropertyChanged("Verzio");
                }
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            // The value goes through ToString and Int32.Parse, so a DBNull value turns into an
            // empty string and throws FormatException. A column that is absent from the row throws
            // as well.
            this.Id = Int32.Parse(dr["ID"].ToString());
        }

        public void SetTipusFromRow(DataRow dr)
        {
            int tipus = Int32.Parse(dr["TIPUS"].ToString());
            this.SetTipus(tipus);
        }

        public void SetErtelmezoFromRow(DataRow dr)
        {
            // "2" is passed to DataRowValue as the fallback when the column has no value. The
            // number is then parsed into the enum by its string form.
            int convert = Int32.Parse(DataRowValue.GetRowValue(dr, "ERTELMEZO_TIPUS", "2"));
            this.ErtelmezoTipus = (InterpreterTypes)Enum.Parse(typeof(InterpreterTypes), convert.ToString());
        }

        /// <summary>
        /// Sets the type and rebuilds Nev from the current port settings, e.g. a serial port "COM3"
        /// at 9600 gives "COM3, Sebesség: 9600". Any type other than serial or IP shows only
        /// SorosPortNev, which is why the system channels store their name there too.
        /// </summary>
        public void SetTipus(int i)
        {
            // Enum.Parse accepts any numeric string, so a number with no named member gives an
            // unnamed enum value instead of throwing. The switch then handles it in the default
            // branch.
            this.Tipus = (CsatornaTipus)Enum.Parse(typeof(CsatornaTipus), i.ToString());

            switch (this.Tipus)
            {
                case CsatornaTipus.SorosPort:
                    this.Nev = String.Format("{0}, Sebesség: {1}", this.SorosPortNev, this.SorosPortSebesseg);
                    break;

                case CsatornaTipus.TCP_IP:
                case CsatornaTipus.FIX_TCP_IP:
                    this.Nev = String.Format("IP: {0}, Port: {1}, Külső Port: {2}", this.IPCim, this.IPPort, this.KulsoPort);
                    break;

                default:
                    this.Nev = String.Format("{0}", this.SorosPortNev);
                    break;
            }
        }

        /// <summary>
        /// Builds a file name prefix from the connection settings, for example serial "COM3" at
        /// 9600 gives "COM3_Sebesseg_9600_". Every other type, including the system channels,
        /// shares the single name "Server", which has no trailing underscore.
        /// </summary>
        public string GetLogfileName()
        {
            switch (this.Tipus)
            {
                case CsatornaTipus.SorosPort:
                    return String.Format("{0}_Sebesseg_{1}_", this.SorosPortNev, this.SorosPortSebesseg);

                case CsatornaTipus.TCP_IP:
                case CsatornaTipus.FIX_TCP_IP:
                    return String.Format("IP_{0}_Port_{1}_", this.IPCim, this.IPPort);

                default:
                    return "Server";
            }
        }

        public void SetSorosPortNevFromRow(DataRow dr)
        {
            this.SorosPortNev = DataRowValue.GetRowValue(dr, "SOROS_PORT_NEV", "");
        }

        public void SetSorosPortSebessegFromRow(DataRow dr)
        {
            this.SorosPortSebesseg = DataRowValue.GetRowValue(dr, "SOROS_PORT_SEBESSEG", 0);
        }

        public void SetIPCimFromRow(DataRow dr)
        {
            this.IPCim = DataRowValue.GetRowValue(dr, "IP_CIM", "");
        }

        public void SetIPPortFromRow(DataRow dr)
        {
            this.IPPort = DataRowValue.GetRowValue(dr, "IP_PORT", 0);
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any value above zero counts as deleted. Zero, a negative number or the fallback 0
            // means not deleted.
            this.IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public void SetIsSystemFromRow(DataRow dr)
        {
            // The same rule as for D applies: only a positive S value marks the channel as a
            // system channel.
            this.IsSystem = DataRowValue.GetRowValue(dr, "S", 0) > 0 ? true : false;
        }

        public void SetKommunikcaiosHataridoFromRow(DataRow dr)
        {
            // The fallback of 3000 matches the default constructor, so a channel has the same
            // timeout whether the column is missing or the object is new.
            this.KommunikaciosHatarido = DataRowValue.GetRowValue(dr, "KOMMUNIKACIOS_HATARIDO", 3000);
        }

        public void SetKulsoPortFromRow(DataRow dr)
        {
            this.KulsoPort = DataRowValue.GetRowValue(dr, "KULSO_PORT", 0);
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            // Unlike most row readers this one has no fallback, so a missing or null VERZIO value
            // throws.
            this.Verzio = Int64.Parse(dr["VERZIO"].ToString());
        }

        public override string ToString()
        {
            return this.Nev;
        }

        public string ToStringAll()
        {
            // Only connection details appear here. Nev, the interpreter, the deleted and system
            // flags and Verzio are left out.
            return String.Format("ID: {0}; Tipus: {1}; SorosPortNev: {2}; SorosPortSebesseg: {3}; IPCím: {4}; IPPort: {5}; Kommunikácisó határidő: {6}; Külső Port: {7}", this.IdString, this.TipusString, this.SorosPortNev, this.SorosPortSebesseg, this.IPCim, this.IPPort, this.KommunikaciosHatarido, this.KulsoPort);
        }

        /// <summary>
        /// Copies field by field through the setters, so each change raises a notification on this
        /// instance. Verzio and CsatornaTelepites are not copied.
        /// </summary>
        public void Refresh(DBCsatorna cs)
        {
            this.Id = cs.Id;
            // Setting Tipus first regenerates TipusString, and the next line then replaces it with
            // the source's text, so the result matches the source exactly. The interpreter pair
            // below works the same way.
            this.Tipus = cs.Tipus;
            this.TipusString = cs.TipusString;

            this.SorosPortNev = cs.SorosPortNev;
            this.SorosPortSebesseg = cs.SorosPortSebesseg;
            this.IPCim = cs.IPCim;
            this.IPPort = cs.IPPort;

            this.ErtelmezoTipus = cs.ErtelmezoTipus;
            this.ErtelmezoTipusString = cs.ErtelmezoTipusString;

            this.IsDeleted = cs.IsDeleted;
            this.IsSystem = cs.IsSystem;
            this.KommunikaciosHatarido = cs.KommunikaciosHatarido;
            this.KulsoPort = cs.KulsoPort;
            // Nev is taken as is, not rebuilt by SetTipus, so a name that differs from the port
            // settings is kept.
            this.Nev = cs.Nev;
        }

        public DBCsatorna Copy()
        {
            // The copy gets the constructor's fresh CsatornaTelepites and a Verzio of 0, because
            // Refresh does not carry those two over.
            DBCsatorna cs = new DBCsatorna();
            cs.Refresh(this);

            return cs;
        }

        /// <summary>
        /// Compares only the fields listed here. Nev, TipusString, Verzio and CsatornaTelepites are
        /// ignored, so two channels that differ only in name count as equal. A null argument throws
        /// NullReferenceException on the first comparison.
        /// </summary>
        public bool IsEquals(DBCsatorna csat)
        {
            if (this.Id != csat.Id) return false;
            if (this.Tipus != csat.Tipus) return false;
            if (this.SorosPortNev != csat.SorosPortNev) return false;
            if (this.SorosPortSebesseg != csat.SorosPortSebesseg) return false;
            if (this.IPCim != csat.IPCim) return false;
            if (this.IPPort != csat.IPPort) return false;
            if (this.ErtelmezoTipus != csat.ErtelmezoTipus) return false;
            if (this.ErtelmezoTipusString != csat.ErtelmezoTipusString) return false;
            if (this.IsDeleted != csat.IsDeleted) return false;
            if (this.IsSystem != csat.IsSystem) return false;
            if (this.KommunikaciosHatarido != csat.KommunikaciosHatarido) return false;
            if (this.KulsoPort != csat.KulsoPort) return false;

            return true;
        }
    }
}
