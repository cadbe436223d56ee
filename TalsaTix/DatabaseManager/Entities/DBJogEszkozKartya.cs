/*
 * Holds one row that pairs an EszkozId with a KartyaId and KartyaSzam, along with VendegNev, a
 * short Jog value, a timestamp and the D field. The row constructor hands off to
 * SetPropertiesFromDataRow. That method reads six of the eight fields through
 * DataRowValue.GetRowValue with typed defaults; DatumIdo and D are not read from the row. The
 * setters raise a change notification only when the value differs, and ToString yields the id.
 */
using System;
using TalsaTix.Database;
using System.Data;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBJogEszkozKartya : EntityBase
    {
        #region Atttributes
        private int _id;
        private long _eszkozId;
        private int _kartyaId;
        private long _kartyaSzam;
        private string _vendegNev;
        private short _jog;
        private DateTime _datumIdo;
        private short _d;
        #endregion

        #region ctor
        public DBJogEszkozKartya()
            : base()
        {
        }

        /// <summary>
        /// All column reading goes through SetPropertiesFromDataRow, so an existing instance can be
        /// refilled from another row in the same way.
        /// </summary>
        public DBJogEszkozKartya(DataRow dr)
            : this()
        {
            SetPropertiesFromDataRow(dr);
        }
        #endregion

        #region Properties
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

        public long EszkozId
        {
            get
            {
                return _eszkozId;
            }
            set
            {
                if (_eszkozId != value)
                {
                    _eszkozId = value;
                    OnPropertyChanged("EszkozId");
                }
            }
        }

        public int KartyaId
        {
            get
            {
                return _kartyaId;
            }
            set
            {
                if (_kartyaId != value)
                {
                    _kartyaId = value;
                    OnPropertyChanged("KartyaId");
                }
            }
        }

        public long KartyaSzam
        {
            get
            {
                return _kartyaSzam;
            }
            set
            {
                if (_kartyaSzam != value)
                {
                    _kartyaSzam = value;
                    OnPropertyChanged("KartyaSzam");
                }
            }
        }

        public string VendegNev
        {
            get
            {
                return _vendegNev;
            }
            set
            {
                if (_vendegNev != value)
                {
                    _vendegNev = value;
                    OnPropertyChanged("VendegNev");
                }
            }
        }

        public short Jog
        {
            get
            {
                return _jog;
            }
            set
            {
                if (_jog != value)
                {
                    _jog = value;
                    OnPropertyChanged("Jog");
                }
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
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public short D
        {
            get
            {
                return _d;
            }
            set
            {
                if (_d != value)
                {
                    _d = value;
                    OnPropertyChanged("D");
                }
            }
        }
        #endregion

        #region SetFromRow
        public void SetPropertiesFromDataRow(DataRow dr)
        {
            // Id, EszkozId and KartyaId pass their column names explicitly, while the other three
            // use fixed names. DatumIdo and D are left untouched, so they keep whatever value the
            // instance already had: the type defaults on a new object.
            SetIdFromRow(dr, "ID");
            SetEszkozIdFromRow(dr, "ESZKOZ_ID");
            SetKartyaIdFromRow(dr, "KARTYA_ID");
            SetJogFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetVendegNevFromRow(dr);
        }

        /// <summary>
        /// Each setter in this region reads through GetRowValue with a default literal whose type
        /// matches the property: 0 for int, 0L for long, (short)0 for short and an empty string for
        /// VendegNev.
        /// </summary>
        public void SetIdFromRow(DataRow dr, string column = "ID")
        {
            Id = DataRowValue.GetRowValue(dr, column, 0);
        }

        public void SetEszkozIdFromRow(DataRow dr, string column = "ESZKOZ_ID")
        {
            // The optional column parameter lets a caller read an aliased column; for example,
            // passing "E_ID" reads that column instead of ESZKOZ_ID.
            EszkozId = DataRowValue.GetRowValue(dr, column, 0L);
        }

        public void SetKartyaIdFromRow(DataRow dr, string column = "KARTYA_ID")
        {
            KartyaId = DataRowValue.GetRowValue(dr, column, 0);
        }

        public void SetJogFromRow(DataRow dr)
        {
            // The cast makes the default a short, matching Jog's type.
            Jog = DataRowValue.GetRowValue(dr, "JOG", (short)0);
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", 0L);
        }

        public void SetVendegNevFromRow(DataRow dr)
        {
            VendegNev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            // Only the id is printed, so two instances with the same Id look identical here.
            return this.Id.ToString();
        }
        #endregion
    }
}
