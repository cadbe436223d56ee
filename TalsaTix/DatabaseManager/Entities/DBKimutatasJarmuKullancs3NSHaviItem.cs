/*
 * Holds one per-vehicle row of a monthly vehicle-usage report: distances, driving time, days in
 * use and fuel. The row is filled and saved through XML, either by LoadFromXml or by a caller
 * setting the properties, and written back by SaveToXml under the same attribute names. Distances
 * and odometer readings are kept as whole metres, and every kilometre, percentage and fuel figure
 * is computed from them on each read. Fuel use is worked out from the vehicle's norm. Change
 * notifications go through EntityBase.OnPropertyChanged.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Xml;
using System;
using System.Data;
using System.Text;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasJarmuKullancs3NSHaviItem : EntityBase, IRekord
    {
        /// <summary>
        /// Element name that SaveToXml gives each new child node it adds under the parent.
        /// </summary>
        public static String XML_NODE_NAME = "ITEM";

        private uint _id;

        private DBJarmu _jarmu;
        private int _kilometeroraKezdetMeter;
        private int _kilometeroraVegMeter;
        /// <summary>
        /// Distance travelled is stored on its own, loaded from MEGTETT_UT, not derived as end
        /// reading minus start reading.
        /// </summary>
        private int _megtettUtMeter;
        /// <summary>
        /// _menetidoString is rebuilt by the Menetido setter, so the two stay in step when time is
        /// set through Menetido.
        /// </summary>
        private TimeSpan _menetido;
        private String _menetidoString;

        private int _kihasznaltsagNap;
        private int _osszNap;

        private double _tankoltUzemanyag;

        #region Constructor

        public DBKimutatasJarmuKullancs3NSHaviItem()
        {
            // The vehicle object is created up front because LoadFromXml, JarmuRendszam and the
            // fuel properties all dereference Jarmu without a null check.
            Jarmu = new DBJarmu();
        }

        public DBKimutatasJarmuKullancs3NSHaviItem (DataRow dr)
            :this()
        {
        }

        #endregion Constructor

        #region Properties

        public uint Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public DBJarmu Jarmu
        {
            get { return _jarmu; }
            set
            {
                if (_jarmu != value)
                {
                    _jarmu = value;
                    OnPropertyChanged("Jarmu");
                }
            }
        }

        public int KilometeroraKezdetMeter
        {
            get { return _kilometeroraKezdetMeter; }
            set
            {
                if (_kilometeroraKezdetMeter != value)
                {
                    _kilometeroraKezdetMeter = value;
                }
            }
        }

        /// <summary>
        /// Converts metres to kilometres with floating division, for example 123456 becomes
        /// 123.456.
        /// </summary>
        public double KilometeroraKezdet
        {
            get { return KilometeroraKezdetMeter / 1000.0; }
        }

        public String KilometeroraKezdetString
        {
            // With no digits after the point, the value is rounded to a whole number, so 123.456
            // km is shown as 123.
            get { return KilometeroraKezdet.ToString("0."); }
        }

        public int KilometeroraVegMeter
        {
            get { return _kilometeroraVegMeter; }
            set
            {
                if (_kilometeroraVegMeter != value)
                {
                    _kilometeroraVegMeter = value;
                }
            }
        }

        public double KilometeroraVeg
        {
            get { return KilometeroraVegMeter / 1000.0; }
        }

        public String KilometeroraVegString
        {
            get { return KilometeroraVeg.ToString("0."); }
        }

        public int MegtettUtMeter
        {
            get { return _megtettUtMeter; }
            set
            {
                if (_megtettUtMeter != value)
                {
                    _megtettUtMeter = value;
                }
            }
        }

        public double MegtettUt
        {
            get { return MegtettUtMeter / 1000.0; }
        }

        public String MegtettUtString
        {
            get { return MegtettUt.ToString("0."); }
        }

        public TimeSpan Menetido
        {
            get { return _menetido; }
            set
            {
                // The text is rebuilt on every set, even when the value is unchanged. Hours come
                // from the floor of TotalHours, so whole days are folded in: 1 day 3 h 5 min 9 s
                // gives "27:05:09".
                MenetidoString = String.Format("{0:00}:{1:00}:{2:00}", Math.Floor(value.TotalHours), value.Minutes, value.Seconds);
                if (_menetido != value)
                {
                    _menetido = value;
                    OnPropertyChanged("Menetido");
                }
            }
        }

        public String MenetidoString
        {
            get { return _menetidoString; }
            set
            {
                if (_menetidoString != value)
                {
                    _menetidoString = value;
                    OnPropertyChanged("MenetidoString");
                }
            }
        }

        public int KihasznaltsagNap
        {
            get { return _kihasznaltsagNap; }
            set
            {
                if (_kihasznaltsagNap != value)
                {
                    _kihasznaltsagNap = value;
                    OnPropertyChanged("KihasznaltsagNap");
                }
            }
        }

        public int OsszNap
        {
            get { return _osszNap; }
            set
            {
                if (_osszNap != value)
                {
                    _osszNap = value;
                    OnPropertyChanged("OsszNap");
                }
            }
        }

        public String KihasznaltsagNapString
        {
            // Shows used days over total days, for example "12/30".
            get { return String.Format("{0}/{1}", KihasznaltsagNap, OsszNap); }
        }

        public double KihasznaltsagSzazalek
        {
            // Both operands are cast to double, so 12 of 30 days gives 40 rather than an
            // integer-division 0. If OsszNap is 0, the result is NaN for 0 used days and Infinity
            // otherwise.
            get { return ((double)KihasznaltsagNap / (double)OsszNap) * 100; }
        }

        public String KihasznaltsagSzazalekString
        {
            get { return KihasznaltsagSzazalek.ToString("0.##"); }
        }

        public double FogyasztasiNorma
        {
            get { return Jarmu.UzemanyagNormaTizedLiter; }
        }

        public String FogyasztasiNormaString
        {
            get { return FogyasztasiNorma.ToString("0.#"); }
        }

        public double FogyasztottUzemanyag
        {
            // Treats the norm as a rate per 100 km. For example, 250000 m is 250 km, which is 2.5
            // × 7.5 = 18.75 with a norm of 7.5.
            get { return (MegtettUt /100.0) * FogyasztasiNorma; }
        }

        public String FogyasztottUzemanyagString
        {
            get { return FogyasztottUzemanyag.ToString("0.##"); }
        }

        public double TankoltUzemanyag
        {
            get { return _tankoltUzemanyag; }
            set
            {
                if (_tankoltUzemanyag != value)
                {
                    _tankoltUzemanyag = value;
                    OnPropertyChanged("TankoltUzemanyag");
                }
            }
        }

        public String TankoltUzemanyagString
        {
            get { return TankoltUzemanyag.ToString("0.##"); }
        }

        public double MegtakaritasTulfogyasztas
        {
            // A positive result means more fuel was tanked than the norm predicts. For example, 20
            // − 18.75 = 1.25.
            get { return TankoltUzemanyag - FogyasztottUzemanyag; }
        }

        public String MegtakaritasTulfogyasztasString
        {
            get { return MegtakaritasTulfogyasztas.ToString("0.##"); }
        }

        public String JarmuRendszam
        {
            get { return Jarmu.Rendszam; }
        }

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            // Parses the ID column's text as unsigned, so a negative or empty value throws instead
            // of being stored.
            Id = uint.Parse(dr["ID"].ToString());
        }

        public String ToStringAll()
        {
            // Only the Id goes into the text, for example "Id: 5, ".
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("Id: {0}, ", Id));
            return sb.ToString();
        }

        #endregion Methods

        #region IXMLSerializable

        /// <summary>
        /// Reads each attribute through CheckAttribute, passing a fallback text, then parses it.
        /// Text that does not parse as the target type makes the Parse call throw, and assignments
        /// made before that point stay in place.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement element)
        {
            Jarmu.Id = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_ID", "0"));
            Jarmu.Rendszam = XmlExtendedDocument.CheckAttribute(element, "JARMU_RENDSZAM", "");
            Jarmu.UzemanyagNorma = int.Parse(XmlExtendedDocument.CheckAttribute(element, "JARMU_UZEMANYAG_NORMA", "0"));
            KilometeroraKezdetMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "INDULAS_KM", "0"));
            KilometeroraVegMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "ERKEZES_KM", "0"));
            MegtettUtMeter = int.Parse(XmlExtendedDocument.CheckAttribute(element, "MEGTETT_UT", "0"));
            // Driving time is stored as raw ticks, matching SaveToXml, which writes
            // Menetido.Ticks. Setting Menetido here also refreshes MenetidoString.
            Menetido = TimeSpan.FromTicks(long.Parse(XmlExtendedDocument.CheckAttribute(element, "MENETIDO", "0")));
            KihasznaltsagNap = int.Parse(XmlExtendedDocument.CheckAttribute(element, "KIHASZNALTSAG_NAP", "0"));
            OsszNap = int.Parse(XmlExtendedDocument.CheckAttribute(element, "OSSZ_NAP", "0"));
            // Both the fallback text and the parse use the current culture, so the stored text
            // must match that culture's decimal separator.
            TankoltUzemanyag = double.Parse(XmlExtendedDocument.CheckAttribute(element, "TANKOLT_UZEMANYAG", (0.0).ToString()));
        }

        public void SaveToXml(XmlExtendedElement parent)
        {
            // Builds the path "ITEM[new()]" from XML_NODE_NAME and adds it under the parent. Every
            // field is then written as an attribute of that node, using the names LoadFromXml
            // reads.
            XmlExtendedElement node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat = (XmlExtendedElement)parent.AddNodeWithPath(String.Format("{0}[new()]", XML_NODE_NAME));

            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@JARMU_ID", Jarmu.Id);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@JARMU_RENDSZAM", Jarmu.Rendszam);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@JARMU_UZEMANYAG_NORMA", Jarmu.UzemanyagNorma);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@INDULAS_KM", KilometeroraKezdetMeter);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@ERKEZES_KM", KilometeroraVegMeter);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@MEGTETT_UT", MegtettUtMeter);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@MENETIDO", Menetido.Ticks);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@KIHASZNALTSAG_NAP", KihasznaltsagNap);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@OSSZ_NAP", OsszNap);
            node_BejegyzesGeplakatjaIndulaskorKiadottGeplakat.AddNodeWithPath("@TANKOLT_UZEMANYAG", TankoltUzemanyag);
        }

        #endregion IXMLSerializable

        #region IRekord

        public long GetId()
        {
            // The unsigned Id is widened to long to satisfy IRekord.
            return Id;
        }

        #endregion IRekord
    }
}
