/*
 * Holds one measuring-module record for data binding. The row constructor first runs the
 * parameterless one, so the Eszkoz, ShapeRectangle and Status objects already exist when the row
 * setters fill them in place. Each property setter raises a change notification only when the
 * value differs. Shape geometry travels as XML under an XML/SHAPE path, which SaveToXml writes and
 * LoadFromXml reads. Refresh copies another instance field by field, and Copy builds a fresh
 * instance on top of it.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Xml;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBMeroModul : EntityBase, INev
    {
        private UInt32 _id;
        private DBDevice _eszkoz;
        private UInt32 _gyariSzam;
        private Byte _tipus;
        private String _tipusString;
        private String _megjegyzes;
        private ShapeRectangle _shapeRectangle;
        private UInt16 _analogKuszob;
        private UInt16 _analogKuszobAlso;
        private DateTime _datumIdo;
        private Boolean _isDeleted;
        private MeroModulStatusPacket _status;

        public Int64 Verzio;

        /// <summary>
        /// Starts with type 1 and its name, an empty comment and DateTime.MinValue, so an unsaved
        /// module already has a displayable type and non-null child objects.
        /// </summary>
        public DBMeroModul()
        {
            Id = 0;
            Megjegyzes = "";
            Eszkoz = new DBDevice();
            Tipus = 1; 
            TipusString = DBMeroModulTipus.GetTipusNev(1);
            DatumIdo = DateTime.MinValue;
            ShapeRectangle = new ShapeRectangle();
            Status = new MeroModulStatusPacket();
        }

        /// <summary>
        /// Eszkoz and the shape are filled in place, so this() must run first. Verzio and Status
        /// are not read here; SetVerzioFromRow has to be called separately.
        /// </summary>
        public DBMeroModul(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetEszkozFromRow(dr);
            SetGyariSzamFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetTipusFromRow(dr);
            SetAnalogKuszobFromRow(dr);
            SetAnalogKuszobAlsoFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetIsDeletedFromRow(dr);
            SetXmlFromRow(dr);
        }



        #region Properties

        public UInt32 Id
        {
            get
            {
                return _id;
            }
            set
            {
                // The equality guard keeps a repeated assignment from raising redundant
                // notifications; the same pattern is used in every setter below.
                if (_id == value) return;
                _id = value;
                OnPropertyChanged("Id");
                // IdString is derived from _id, so bound views of it must be told to refresh as
                // well.
                OnPropertyChanged("IdString");
            }
        }

        public String IdString
        {
            // The "000" format pads to at least three digits: Id 7 gives "MM007" and Id 1234 gives
            // "MM1234".
            get { return String.Format("MM{0}", _id.ToString("000")); }
        } 

        public String Nev
        {
            get { return IdString; }
        }

        public DBDevice Eszkoz
        {
            get
            {
                return _eszkoz;
            }
            set
            {
                if (_eszkoz == value) return;
                _eszkoz = value;
                OnPropertyChanged("Eszkoz");
            }
        }

        public UInt32 GyariSzam
        {
            get
            {
                return _gyariSzam;
            }
            set
            {
                if (_gyariSzam == value) return;
                _gyariSzam = value;
                OnPropertyChanged("GyariSzam");
            }
        }

        public Byte Tipus
        {
            get
            {
                return _tipus;
            }
            set
            {
                if (_tipus == value) return;
                // TipusString is not updated here; callers that change the type set both values,
                // as SetTipusFromRow and Refresh do.
                _tipus = value; 
                OnPropertyChanged("Tipus");
            }
        }

        public String TipusString
        {
            get
            {
                return _tipusString;
            }
            set
            {
                if (_tipusString == value) return;
                _tipusString = value;
                OnPropertyChanged("TipusString");
            }
        }

        public String Megjegyzes
        {
            get
            {
                return _megjegyzes;
            }
            set
            {
                if (_megjegyzes == value) return;
                _megjegyzes = value;
                OnPropertyChanged("Megjegyzes");
            }
        }

        public ShapeRectangle ShapeRectangle
        {
            get
            {
                return _shapeRectangle;
            }
            set
            {
                if (_shapeRectangle == value) return;
                _shapeRectangle = value;
                OnPropertyChanged("ShapeRectangle");
            }
        }

        public UInt16 AnalogKuszob
        {
            get
            {
                return _analogKuszob;
            }
            set
            {
                if (_analogKuszob == value) return;
                _analogKuszob = value;
                OnPropertyChanged("AnalogKuszob");
            }
        }

        public UInt16 AnalogKuszobAlso
        {
            get
            {
                return _analogKuszobAlso;
            }
            set
            {
                if (_analogKuszobAlso == value) return;
                _analogKuszobAlso = value;
                OnPropertyChanged("AnalogKuszobAlso");
            }
        }

        public DateTime DatumIdo
        {
            get
            {
                return _datumIdo;
            }
            set
            {
                if (_datumIdo == value) return;
                _datumIdo = value;
                OnPropertyChanged("DatumIdo");
                // DatumIdoString is computed from _datumIdo, so it is notified together with it.
                OnPropertyChanged("DatumIdoString");

            }
        }

        public String DatumIdoString
        {
            // "G" is the culture-dependent general date and long time format.
            get { return _datumIdo.ToString("G"); }
        }



        public Boolean IsDeleted
        {
            get
            {
                return _isDeleted;
            }
            set
            {
                if (_isDeleted == value) return;
                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        public MeroModulStatusPacket Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        #endregion

        public void SetIdFromRow(DataRow dr)
        {
            // ID and TIPUS are parsed directly rather than through DataRowValue, so a missing
            // column throws ArgumentException and a DBNull or non-numeric value throws
            // FormatException.
            Id = UInt32.Parse(dr["ID"].ToString());
        }

        public void SetEszkozFromRow(DataRow dr)
        {
            // Writes into the existing DBDevice instead of replacing it, so no "Eszkoz"
            // notification is raised by this step.
            Eszkoz.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", (UInt32)0);
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public void SetGyariSzamFromRow(DataRow dr)
        {
            GyariSzam = DataRowValue.GetRowValue(dr, "GYARI_SZAM", (UInt32)0);
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }

        public void SetAnalogKuszobFromRow(DataRow dr)
        {
            AnalogKuszob = DataRowValue.GetRowValue(dr, "ANALOG_KUSZOB", (UInt16)0);
        }

        public void SetAnalogKuszobAlsoFromRow(DataRow dr)
        {
            AnalogKuszobAlso = DataRowValue.GetRowValue(dr, "ANALOG_KUSZOB_ALSO", (UInt16)0);
        }

        public void SetTipusFromRow(DataRow dr)
        {
            Tipus = Byte.Parse(dr["TIPUS"].ToString());
            // The display name is derived from the parsed code, keeping the two values consistent
            // after loading.
            TipusString = DBMeroModulTipus.GetTipusNev(Tipus);
        }

        public void SetXmlFromRow(DataRow dr)
        {
            var xdDocXML = new XmlExtendedDocument(false);
            // The "<XML />" default produces a root without a SHAPE child, so LoadFromXml returns
            // early and the shape stays as constructed.
            xdDocXML.LoadXml(DataRowValue.GetRowValue(dr, "XML", "<XML />"));
            LoadFromXml(xdDocXML);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any positive value in column D marks the record as deleted; 0 or a negative value
            // does not.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            Verzio = Int64.Parse(dr["VERZIO"].ToString());
        }

        /// <summary>
        /// Eszkoz and ShapeRectangle are refreshed in place so that existing references to them
        /// stay valid. Status and Verzio are not copied.
        /// </summary>
        public void Refresh(DBMeroModul mm)
        {
            Id = mm.Id;
            Eszkoz.Refresh(mm.Eszkoz);
            GyariSzam = mm.GyariSzam;
            Megjegyzes = mm.Megjegyzes;
            Tipus = mm.Tipus;
            TipusString = mm.TipusString;
            AnalogKuszob = mm.AnalogKuszob;
            AnalogKuszobAlso = mm.AnalogKuszobAlso; 
            ShapeRectangle.Refresh(mm.ShapeRectangle);
            DatumIdo = mm.DatumIdo;
            IsDeleted = mm.IsDeleted;
        }

        public DBMeroModul Copy()
        {
            // The constructor gives the copy its own DBDevice and ShapeRectangle instances, which
            // Refresh then fills from this one.
            var mm = new DBMeroModul();
            mm.Refresh(this);
            return mm;
        }

        public void RefreshStatus(MeroModulStatusPacket mms)
        {
            // Updates the existing packet rather than assigning a new one, so this class raises no
            // "Status" notification.
            Status.Refresh(mms);
        }

        public void RefreshPosition(DBMeroModul mm)
        {
            ShapeRectangle.Refresh(mm.ShapeRectangle);
        }


        public String ToStringAll()
        {
            return String.Format("Id: {0}; Gyári szám: {1}; EszközId: {2}; EszközNév: {3}; Megjegyzés: {4}; Tipus: {5}; X: {6}; Y: {7}; Szelesség: {8}; Magasság: {9}", Id, GyariSzam, Eszkoz.Id,  Eszkoz.Nev, Megjegyzes, TipusString, ShapeRectangle.X, ShapeRectangle.Y, ShapeRectangle.Width, ShapeRectangle.Height);
        }

        public void LoadFromXml(XmlExtendedDocument element)
        {
            if (element == null || element.DocumentElement == null) return;
            // Expects the layout root, then SHAPE, then SHAPE_RECTANGLE; without a SHAPE node the
            // shape is left unchanged.
            var ee = element.DocumentElement.SelectSingleNode("SHAPE") as XmlExtendedElement;
            if (ee == null) return;
            ShapeRectangle.LoadFromXml(ee.SelectSingleNode("SHAPE_RECTANGLE") as XmlExtendedElement);
        }

        public XmlExtendedDocument SaveToXml()
        {
            XmlExtendedDocument xdDoc = new XmlExtendedDocument(false);
            // Builds the same XML/SHAPE path that LoadFromXml reads, so the result of this method
            // can be loaded back with LoadFromXml.
            XmlExtendedElement eeXml = xdDoc.AddNodeWithPath("XML") as XmlExtendedElement;
            XmlExtendedElement eeShape = eeXml.AddNodeWithPath("SHAPE") as XmlExtendedElement;
            ShapeRectangle.SaveToXml(eeShape);
            return xdDoc;
        }


    }
}
