/*
 * Holds one structure record for a device: its XML text, the parsed document in Xml, and a
 * timestamp with a fixed-format display string. XmlString and Xml stay in step only when initXml
 * is called after each change to XmlString, as the constructor, SetXmlFromRow and Refresh do.
 * StructureCollection and SortedDataList are public fields that nothing here assigns. Copy builds
 * a fresh instance and fills it through Refresh.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Devices;
using System;
using System.Data;
using System.Globalization;
using System.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBStruktura : EntityBase
    {
        private UInt32 _id;
        private DBDevice _eszkoz;
        private string _xmlString;
        public TalsaTix.Xml.XmlExtendedDocument Xml;
        public StructureCollection StructureCollection;
        public DataList SortedDataList;
        private bool _isDeleted;

        private DateTime _datumIdo;
        private string _datumIdoString;


        /// <summary>
        /// Parsing the default "&lt;XML /&gt;" at once means Xml is set on every new instance.
        /// Assigning DatumIdo = MinValue still runs the setter, so DatumIdoString holds the
        /// formatted MinValue even though the field already equals it.
        /// </summary>
        public DBStruktura()
        {
            Id = 0;
            Eszkoz = new DBDevice();
            XmlString = "<XML />";
            initXml();
            DatumIdo = DateTime.MinValue;
        }

        /// <summary>
        /// IsDeleted is not read from the row; it is set only if SetIsDeletedFromRow is called.
        /// </summary>
        public DBStruktura(DataRow dr) :
            this()
        {
            SetIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetXmlFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        public UInt32 Id
        {
            get { return _id; }
            set
            {
                // No change notification is raised for Id.
                if (value == _id) return;
                _id = value;
            }
        }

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

        public string XmlString
        {
            get { return _xmlString; }
            set
            {
                if (value != _xmlString)
                {
                    _xmlString = value;
                    OnPropertyChanged("XmlString");
                }
            }
        }

        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted == value)
                {
                    return;
                }

                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                // Uses a fixed year.month.day pattern with a 24-hour clock and the invariant
                // culture, so the text does not depend on the user's regional settings. It is set
                // before the equality check.
                DatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public string DatumIdoString
        {
            get
            {
                return _datumIdoString;
            }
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
        /// The new document is assigned to Xml only after LoadXml returns. If the text cannot be
        /// parsed, the call throws and Xml keeps its previous document.
        /// </summary>
        public void initXml()
        {
            TalsaTix.Xml.XmlExtendedDocument tmp = new TalsaTix.Xml.XmlExtendedDocument(false);
            tmp.LoadXml(XmlString);
            Xml = tmp;
        }


        public void SetIdFromRow(DataRow dr)
        {
            Id = DataRowValue.GetRowValue(dr, "ID", (UInt32)0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // DateTime.Parse reads the cell text in the current culture, so a null cell (empty
            // text) or unparseable value throws. Unlike the other readers, it has no default.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetEszkozFromRow(DataRow dr)
        {
            // Fills the existing Eszkoz object's Id and name; its other fields keep whatever they
            // held.
            Eszkoz.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", (UInt32)0);
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public void SetXmlFromRow(DataRow dr)
        {
            // The column defaults to "<XML />", and initXml must follow so that Xml reflects the
            // new text.
            XmlString = DataRowValue.GetRowValue(dr, "XML", "<XML />");
            initXml();
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // A positive D value marks the record deleted; 0 or a negative value leaves it false.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public void Refresh(DBStruktura d)
        {
            // Reparses the copied XML into a new document for this instance. It passes d's device
            // to Eszkoz.Refresh, so this instance keeps its own Eszkoz object.
            Id = d.Id;

            XmlString = d.XmlString;
            initXml();
            DatumIdo = d.DatumIdo;
            Eszkoz.Refresh(d.Eszkoz);
            IsDeleted = d.IsDeleted;
        }

        public DBStruktura Copy()
        {
            DBStruktura tmp = new DBStruktura();
            tmp.Refresh(this);
            return tmp;
        }

        public override string ToString()
        {
            return Id.ToString();
        }

        public string ToStringAll()
        {
            // Reports the device's Id only, not its name or the XML.
            return string.Format(
                    "ID: {0}; Eszköz: {1};",
                    Id,
                    Eszkoz.Id
                );
        }

    }
}
