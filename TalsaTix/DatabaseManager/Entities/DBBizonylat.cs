/*
 * Abstract base shared by the DBBizonylat subtypes. It holds the common fields and builds
 * Iktatoszam from BizonylatTipus, Verzio and Sorszam. Subclasses supply SaveToXml, and GetId
 * widens the uint Id to long.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using System;
    using TalsaTix.Classes;
    using TalsaTix.Interfaces;

    public abstract class DBBizonylat : EntityBase, IDBBizonylat, IRekord
    {
        public uint Id {
            get;
            set;
        }

        public int Sorszam {
            get;
            set;
        }

        public string Iktatoszam {
            get {
                // The type is padded to three digits, the version to two and the sequence to six.
                // Type value 5, Verzio 1 and Sorszam 123 give "BA-005-01-000123". With Sorszam 0
                // the last part is six dots: "BA-005-01-......".
                if(Sorszam == 0) {
                    return  $"BA-{((int)BizonylatTipus):000}-{Verzio:00}-......";
                } else {
                    return $"BA-{((int)BizonylatTipus):000}-{Verzio:00}-{Sorszam:000000}";
                }
            }
        }

        public BizonylatTipus BizonylatTipus {
            get;
            set;
        }

        public string Cim {
            get;
            set;
        }

        public DBCeg Ceg {
            get;
            set;
        }

        public int EgyedId1 {
            get;
            set;
        }

        public int EgyedId2 {
            get;
            set;
        }

        public DateTime DatumIdoKezdet {
            get;
            set;
        }

        public string DatumIdoKezdetString {
            // This pattern has a dot after the day, unlike the yyyy.MM.dd pattern in the other
            // entities here.
            get => DatumIdoKezdet.ToString("yyyy.MM.dd. HH:mm:ss");
        }

        public DateTime DatumIdoVeg {
            get;
            set;
        }

        public string DatumIdoVegString {
            get => DatumIdoVeg.ToString("yyyy.MM.dd. HH:mm:ss");
        }

        public int Verzio {
            get;
            set;
        }

        public DateTime DatumIdo {
            get;
            set;
        }

        public string DatumIdoString {
            get => DatumIdo.ToString("yyyy.MM.dd. HH:mm:ss");
        }

        /// <summary>
        /// New instances start with Sorszam 0, so Iktatoszam shows the dotted form, with Verzio 1
        /// and a new DBCeg.
        /// </summary>
        public DBBizonylat(BizonylatTipus bt) {
            BizonylatTipus = bt;
            Ceg = new DBCeg();
            Sorszam = 0;
            Verzio = 1;
        }
        public abstract string SaveToXml();

        #region Implementation of IRekord

        public long GetId() {
            return (long)Id;
        }

        #endregion
    }
}
