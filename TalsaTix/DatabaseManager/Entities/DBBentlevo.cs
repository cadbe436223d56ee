/*
 * Keeps one row as bindable properties: each setter stores its value and calls OnPropertyChanged
 * only on a change, and Id also derives IdString. The DataRow constructor fills Kartya,
 * Kartya.Vendeg, Osszeg, Zona and the time fields from named columns. It writes into the Kartya
 * and Zona objects made by the parameterless constructor rather than replacing them. The stay
 * duration is computed once, when BelepesiAzonosito is loaded, and is not kept current afterwards.
 * Refresh updates in place, while Copy installs new Kartya and Zona objects.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using System;
    using System.Data;

    using TalsaTix.Classes;
    using TalsaTix.Database;

    public class DBBentlevo : EntityBase
    {
        private int _id;
        private string _idString;
        private uint _belepesiAzonosito;
        private DBKartya _kartya;
        private uint _osszeg;
        private bool _isBent;
        private DBZona _zona;
        private DateTime _belepesDatumIdo;
        private string _belepesDatumIdoString;
        private TimeSpan _benttartozkodasiIdo;
        private string _benttartozkodasiIdoString;
        private DateTime _datumIdo;
        private string _datumIdoString;

        /// <summary>
        /// Kartya and Zona are created here because the row setters assign their members instead of
        /// replacing them. Kartya.Vendeg is not created by this class.
        /// </summary>
        public DBBentlevo() {
            Id = 0;
            Kartya = new DBKartya();
            Zona = new DBZona();
        }

        /// <summary>
        /// Naplórekord alapján bentlévő létrehozása
        /// </summary>
        /// <param name="dr">Naplórekord</param>
        public DBBentlevo(DataRow dr): this() {
            // SetBelepesiAzonositoFromRow also reads DATUM_IDO, so BelepesDatumIdo and DatumIdo
            // end up holding the same column's value.
            SetIdFromRow(dr);
            SetBelepesiAzonositoFromRow(dr);
            SetKartyaFromRow(dr);
            SetKartyaVendegFromRow(dr);
            SetOsszegFromRow(dr);
            SetZonaFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        #region File

        public int Id {
            get => _id;
            set {
                // IdString is rebuilt before the equality check, so the constructor's Id = 0 still
                // yields "B00000". The number is padded to at least five digits: 42 gives
                // "B00042", 123456 gives "B123456".
                IdString = $"B{value.ToString("00000")}";
                if (value == _id) {
                    return;
                }

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public string IdString {
            get => _idString;
            set {
                if (_idString == value) {
                    return;
                }

                _idString = value;
                OnPropertyChanged("IdString");
            }
        }

        public uint BelepesiAzonosito {
            get => _belepesiAzonosito;
            set {
                if (value == _belepesiAzonosito) {
                    return;
                }

                _belepesiAzonosito = value;
                OnPropertyChanged("BelepesiAzonosito");
            }
        }

        public DBKartya Kartya {
            get => _kartya;
            set {
                if (value == _kartya) {
                    return;
                }

                _kartya = value;
                OnPropertyChanged("Kartya");
            }
        }

        public uint Osszeg {
            get => _osszeg;
            set {
                if (_osszeg == value) {
                    return;
                }

                _osszeg = value;
                OnPropertyChanged("Osszeg");
            }
        }

        public bool IsBent {
            get => _isBent;
            set {
                if (value == _isBent) {
                    return;
                }

                _isBent = value;
                OnPropertyChanged("IsBent");
            }
        }

        public DBZona Zona {
            get => _zona;
            set {
                if (value == _zona) {
                    return;
                }

                _zona = value;
                OnPropertyChanged("Zona");
            }
        }

        public DateTime BelepesDatumIdo {
            get => _belepesDatumIdo;
            set {
                if (_belepesDatumIdo == value) {
                    return;
                }

                _belepesDatumIdo = value;
                OnPropertyChanged("BelepesDatumIdo");
            }
        }

        public string BelepesDatumIdoString {
            get => _belepesDatumIdoString;
            set {
                if (_belepesDatumIdoString == value) {
                    return;
                }

                _belepesDatumIdoString = value;
                OnPropertyChanged("BelepesDatumIdoString");
            }
        }

        public TimeSpan BenttartozkodasiIdo {
            get => _benttartozkodasiIdo;
            set {
                if (_benttartozkodasiIdo == value) {
                    return;
                }

                _benttartozkodasiIdo = value;
                OnPropertyChanged("BenttartozkodasiIdo");
            }
        }

        public string BenttartozkodasiIdoString {
            get => _benttartozkodasiIdoString;
            set {
                if (_benttartozkodasiIdoString == value) {
                    return;
                }

                _benttartozkodasiIdoString = value;
                OnPropertyChanged("BenttartozkodasiIdoString");
            }
        }

        public DateTime DatumIdo {
            get => _datumIdo;
            set {
                if (_datumIdo == value) {
                    return;
                }

                _datumIdo = value;
                OnPropertyChanged("DatumIdo");
            }
        }

        public string DatumIdoString {
            get => _datumIdoString;
            set {
                if (_datumIdoString == value) {
                    return;
                }

                _datumIdoString = value;
                OnPropertyChanged("DatumIdoString");
            }
        }

        #endregion File

        #region DataRow file

        /// <summary>
        /// Adatbázisból visszaadott DataRow-ból összeállítja a belépőt. 'ID' mező kitöltése.
        /// </summary>
        public void SetIdFromRow(DataRow dr) {
            // A DBNull ID becomes an empty string, which int.Parse rejects with FormatException.
            // The same holds for the other columns read with Parse.
            Id = int.Parse(dr["ID"].ToString());
        }

        /// <summary>
        /// Adatbázisból visszaadott DataRow-ból összeállítja a belépőt. 'BELEPESI_AZONOSITO' mező kitöltése.
        /// </summary>
        public void SetBelepesiAzonositoFromRow(DataRow dr) {
            BelepesiAzonosito = uint.Parse(dr["BELEPESI_AZONOSITO"].ToString());
            // The entry time is the row's DATUM_IDO, written when the guest entered (or passed
            // into this zone).
            BelepesDatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
            // BelepesDatumIdo must be set before the next call, because SetBenttartozkodasiIdo
            // subtracts it from the current time.
            BelepesDatumIdoString = BelepesDatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            // The duration is fixed at this moment and keeps its value until
            // SetBenttartozkodasiIdo runs again.
            SetBenttartozkodasiIdo();
        }

        public void SetKartyaFromRow(DataRow dr) {
            // The card fields go onto the existing Kartya object, so the constructor's instance
            // must still be in place.
            Kartya.Id = int.Parse(dr["KARTYA_ID"].ToString());
            Kartya.Szam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", 0u);
        }

        public void SetKartyaVendegFromRow(DataRow dr) {
            Kartya.Vendeg.Id = int.Parse(dr["VENDEG_ID"].ToString());
            Kartya.Vendeg.Nev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
        }

        public void SetOsszegFromRow(DataRow dr) {
            Osszeg = uint.Parse(dr["OSSZEG"].ToString());
            // OSSZEG equal to uint.MaxValue sets IsBent false. "4294967295" gives false, while any
            // other amount, such as 1500, gives true.
            if (Osszeg == uint.MaxValue) {
                IsBent = false;
            } else {
                IsBent = true;
            }
        }

        public void SetZonaFromRow(DataRow dr) {
            Zona.Id = DataRowValue.GetRowValue(dr, "ZONA_ID", 0);
            Zona.Nev = DataRowValue.GetRowValue(dr, "ZONA_NEV", "");
        }

        public void SetDatumIdoFromRow(DataRow dr) {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
            DatumIdoString = DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
        }

        #endregion DataRow file

        public void SetBenttartozkodasiIdo() {
            // Subtracts the entry time from DateTimeServer.Instance.DTNow. The text is
            // days.hours:minutes:seconds, each padded to two digits: 1 day 2 h 3 min 4 s gives
            // "01.02:03:04". The 00 is only a minimum width, so 120 days prints as "120". An entry
            // time of DateTime.MinValue gives a very large day count.
            BenttartozkodasiIdo = DateTimeServer.Instance.DTNow - BelepesDatumIdo;
            BenttartozkodasiIdoString =
                $"{BenttartozkodasiIdo.Days:00}.{BenttartozkodasiIdo.Hours:00}:{BenttartozkodasiIdo.Minutes:00}:{BenttartozkodasiIdo.Seconds:00}";
        }

        #region Overrides of Object

        public override string ToString() {
            return IdString;
        }

        public string ToStringAll() {
            return
                $"ID: {IdString}; BelépésiAzonosító: {BelepesiAzonosito}; Kártya_id: {Kartya.IdString} Kártya_szám: {Kartya.Szam}; Vendég_Id: {Kartya.Vendeg.IdString};  Vendég_Név: {Kartya.Vendeg.Nev}; Összeg: {Osszeg}; Zóna_id: {Zona.IdString}; Zóna_Név: {Zona.Nev}; BelépésiIdő: {BelepesDatumIdoString}; Benttartózkodási idő: {BenttartozkodasiIdoString}; DátumIdő: {DatumIdoString}; ";
        }

        #endregion Overrides of Object

        #region Methods

        public void Refresh(DBBentlevo b) {
            // Id goes through its setter, which rebuilds IdString. Kartya and Zona are refreshed
            // in place and keep their instances. The stay duration and its text are copied, not
            // recomputed.
            Id = b.Id;
            BelepesiAzonosito = b.BelepesiAzonosito;
            Kartya.Refresh(b.Kartya);
            Zona.Refresh(b.Zona);
            Osszeg = b.Osszeg;
            IsBent = b.IsBent;
            BelepesDatumIdo = b.BelepesDatumIdo;
            BelepesDatumIdoString = b.BelepesDatumIdoString;
            BenttartozkodasiIdo = b.BenttartozkodasiIdo;
            BenttartozkodasiIdoString = b.BenttartozkodasiIdoString;
            DatumIdo = b.DatumIdo;
            DatumIdoString = b.DatumIdoString;
        }

        public DBBentlevo Copy() {
            // The Kartya and Zona made by this constructor are replaced by the objects returned
            // from Kartya.Copy and Zona.Copy. So, unlike Refresh, the copy does not hold this
            // object's instances.
            var va = new DBBentlevo();
            va.Id = Id;
            va.BelepesiAzonosito = BelepesiAzonosito;
            va.Kartya = Kartya.Copy();
            va.Zona = Zona.Copy();
            va.Osszeg = Osszeg;
            va.IsBent = IsBent;
            va.BelepesDatumIdo = BelepesDatumIdo;
            va.BelepesDatumIdoString = BelepesDatumIdoString;
            va.BenttartozkodasiIdo = BenttartozkodasiIdo;
            va.BenttartozkodasiIdoString = BenttartozkodasiIdoString;
            va.DatumIdo = DatumIdo;
            va.DatumIdoString = DatumIdoString;
            return va;
        }

        #endregion Methods
    }
}
