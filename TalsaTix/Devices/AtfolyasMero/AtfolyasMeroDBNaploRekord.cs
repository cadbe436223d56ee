/*
 * Models one stored flow-meter log row and turns its columns into typed properties. The DataRow
 * constructor reads the common columns first, then uses the log type to decide which single named
 * property receives the ADAT2 text, while ADAT1 becomes Impulzus. The uint Get helpers turn those
 * strings back into numbers, and CompareTo lets lists of records be sorted by timestamp. Log type
 * codes and their display names come from AtfolyasMeroLogType, so new codes must be handled both
 * there and in the constructor's switch.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Instances compare only by DatumIdo, so sorting a list of records orders them chronologically
    /// and ignores every other field.
    /// </summary>
    public class AtfolyasMeroDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        private uint _id;
        private DateTime _datumIdo;
        private int _logTipus;
        private long _sorszam;
        private long _naploFileId;
        private int _readIndex;
        /// <summary>
        /// Kiado, Vetelezo, EszkozAzonosito, Homerseklet and Mennyiseg are all filled from the same
        /// ADAT2 column, so a record read from a row has at most one of them set and the rest stay
        /// null.
        /// </summary>
        private string _kiado;
        private string _vetelezo;
        private string _eszkozAzonosito;
        private string _impulzus;
        private string _homerseklet;
        private string _mennyiseg;
        private uint _parancsRekordId;
        private string _adatString;
        private long _fileSorszam;
        private int _index;

        #region Constructor
        public AtfolyasMeroDBNaploRekord()
        {

        }
        /// <summary>
        /// The common setters run before the switch because the switch depends on LogTipus. A
        /// DATUM_IDO or LOG_TIPUS value that does not parse throws here, and no partly built record
        /// is returned.
        /// </summary>
        public AtfolyasMeroDBNaploRekord(DataRow dr)
        {
            SetIdFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetLogTipusFromRow(dr);
            SetSorszamFromRow(dr);
            SetNaploFileIdFromRow(dr);
            SetReadIndexFromRow(dr);
            SetAdatStringFromRow(dr);

            // ADAT1 is read as Impulzus for every known code. The case decides only what ADAT2
            // means: START and SZABALYTALAN both treat it as a temperature, and STOP treats it as
            // a quantity.
            switch (LogTipus)
            {
                case AtfolyasMeroLogType.KIADO:
                    SetImpulzusFromRow(dr);
                    SetKiadoFromRow(dr);
                    break;
                case AtfolyasMeroLogType.VETELEZO:
                    SetImpulzusFromRow(dr);
                    SetVetelezoFromRow(dr);
                    break;
                case AtfolyasMeroLogType.ESZKOZ:
                    SetImpulzusFromRow(dr);
                    SetEszkozAzonositoFromRow(dr);
                    break;
                case AtfolyasMeroLogType.START:
                    SetImpulzusFromRow(dr);
                    SetHomersekletFromRow(dr);
                    break;
                case AtfolyasMeroLogType.STOP:
                    SetImpulzusFromRow(dr);
                    SetMennyisegFromRow(dr);
                    break;
                case AtfolyasMeroLogType.SZABALYTALAN:
                    SetImpulzusFromRow(dr);
                    SetHomersekletFromRow(dr);
                    break;
                case AtfolyasMeroLogType.IMPULZUSSZAM:
                    SetImpulzusFromRow(dr);
                    break;
                // An unknown code, including the generic device events, fills neither ADAT1 nor
                // ADAT2, so all the type-specific strings stay null and their Get helpers return
                // 0.
                default:
                    break;
            }
        }
        #endregion

        #region Properties

        public uint Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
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
                _datumIdo = value;
            }
        }
        /// <summary>
        /// Fixed display format, for example 2023-05-07 14:03:09 is shown as "2023.05.07 14:03:09"
        /// in every culture's digit layout.
        /// </summary>
        public string DatumIdoString
        {
            get
            {
                return _datumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
        public int LogTipus
        {
            get
            {
                return _logTipus;
            }
            set
            {
                _logTipus = value;
            }
        }
        /// <summary>
        /// The display name is looked up after a cast to byte, so a code above 255 wraps in an
        /// unchecked context (256 becomes 0). A code with no entry, such as STRUCTURE1, falls back
        /// to its number as text.
        /// </summary>
        public string LogTipusString
        {
            get
            {
                if (AtfolyasMeroLogType.DictLogTypeWithStructures.ContainsKey((byte)LogTipus))
                    return AtfolyasMeroLogType.DictLogTypeWithStructures[(byte)LogTipus];
                else
                    return LogTipus.ToString();
            }
        }

        public long Sorszam
        {
            get
            {
                return _sorszam;
            }
            set
            {
                _sorszam = value;
            }
        }
        public long NaploFileId
        {
            get
            {
                return _naploFileId;
            }
            set
            {
                _naploFileId = value;
            }
        }
        public int ReadIndex
        {
            get
            {
                return _readIndex;
            }
            set
            {
                _readIndex = value;
            }
        }
        public string Kiado
        {
            get
            {
                return _kiado;
            }
            set
            {
                _kiado = value;
            }
        }
        public string Vetelezo
        {
            get
            {
                return _vetelezo;
            }
            set
            {
                _vetelezo = value;
            }
        }
        public string EszkozAzonosito
        {
            get
            {
                return _eszkozAzonosito;
            }
            set
            {
                _eszkozAzonosito = value;
            }
        }
        public string Impulzus
        {
            get
            {
                return _impulzus;
            }
            set
            {
                _impulzus = value;
            }
        }
        public string Homerseklet
        {
            get
            {
                return _homerseklet;
            }
            set
            {
                _homerseklet = value;
            }
        }
        public string Mennyiseg
        {
            get
            {
                return _mennyiseg;
            }
            set
            {
                _mennyiseg = value;
            }
        }
        public uint ParancsRekordId
        {
            get
            {
                return _parancsRekordId;
            }
            set
            {
                _parancsRekordId = value;
            }
        }
        public string AdatString
        {
            get
            {
                return _adatString;
            }
            set
            {
                _adatString = value;
            }
        }
        public long FileSorszam
        {
            get
            {
                return _fileSorszam;
            }
            set
            {
                _fileSorszam = value;
            }
        }
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// GetRowValue is given a typed default that is used when the column yields no value, so Id
        /// falls back to 0 rather than throwing.
        /// </summary>
        public void SetIdFromRow(DataRow dr)
        {
            this.Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Unlike the GetRowValue setters, this one has no fallback: a DBNull or unparsable
            // date makes DateTime.Parse throw, using the current culture's rules.
            this.DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            // int.Parse throws on an empty or non-numeric value, which stops the whole row
            // constructor before the switch.
            int logtype = int.Parse(dr["LOG_TIPUS"].ToString());
            LogTipus = logtype;
        }

        public void SetSorszamFromRow(DataRow dr)
        {
            this.Sorszam = DataRowValue.GetRowValue(dr, "SORSZAM", (long)0);
        }
        public void SetNaploFileIdFromRow(DataRow dr)
        {
            this.NaploFileId = DataRowValue.GetRowValue(dr, "NAPLO_FILE_ID", (long)0);
        }
        public void SetReadIndexFromRow(DataRow dr)
        {
            this.ReadIndex = DataRowValue.GetRowValue(dr, "READ_INDEX", 0);
        }
        /// <summary>
        /// Only the row constructor's switch decides which of these ADAT2 setters runs. Calling one
        /// directly sets that property no matter what the log type is.
        /// </summary>
        public void SetKiadoFromRow(DataRow dr)
        {
            this.Kiado = DataRowValue.GetRowValue(dr, "ADAT2", "");
        }
        public void SetVetelezoFromRow(DataRow dr)
        {
            this.Vetelezo = DataRowValue.GetRowValue(dr, "ADAT2", "");
        }
        public void SetEszkozAzonositoFromRow(DataRow dr)
        {
            this.EszkozAzonosito = DataRowValue.GetRowValue(dr, "ADAT2", "");
        }
        public void SetImpulzusFromRow(DataRow dr)
        {
            this.Impulzus = DataRowValue.GetRowValue(dr, "ADAT1", "");
        }
        public void SetHomersekletFromRow(DataRow dr)
        {
            this.Homerseklet = DataRowValue.GetRowValue(dr, "ADAT2", "");
        }
        public void SetMennyisegFromRow(DataRow dr)
        {
            this.Mennyiseg = DataRowValue.GetRowValue(dr, "ADAT2", "");
        }
        public void SetAdatStringFromRow(DataRow dr)
        {
            // ToString on a DBNull cell gives an empty string, so a missing ADAT_STRING becomes ""
            // rather than null.
            this.AdatString = dr["ADAT_STRING"].ToString();
        }

        /// <summary>
        /// Each Get helper returns 0 when the string is null, empty, negative, non-numeric or
        /// larger than uint.MaxValue, because TryParse writes 0 to the out value on failure. For
        /// example, "12" gives 12 and "-3" gives 0.
        /// </summary>
        public uint GetKiado()
        {
            uint retValue = 0;
            uint.TryParse(Kiado, out retValue);
            return retValue;
        }
        public uint GetVetelezo()
        {
            uint retValue = 0;
            uint.TryParse(Vetelezo, out retValue);
            return retValue;
        }
        public uint GetEszkozAzonosito()
        {
            uint retValue = 0;
            uint.TryParse(EszkozAzonosito, out retValue);
            return retValue;
        }
        public uint GetImpulzus()
        {
            uint retValue = 0;
            uint.TryParse(Impulzus, out retValue);
            return retValue;
        }
        public uint GetHomerseklet()
        {
            uint retValue = 0;
            uint.TryParse(Homerseklet, out retValue);
            return retValue;
        }
        public uint GetMennyiseg()
        {
            uint retValue = 0;
            uint.TryParse(Mennyiseg, out retValue);
            return retValue;
        }

        /// <summary>
        /// The argument is cast with "as", so a record is expected here. Equal timestamps return 0,
        /// which leaves the relative order of same-second records up to the sort algorithm.
        /// </summary>
        public int CompareTo(object obj)
        {
            AtfolyasMeroDBNaploRekord item = obj as AtfolyasMeroDBNaploRekord;
            if (this.DatumIdo < item.DatumIdo)
            {
                return -1;
            }
            else if (this.DatumIdo == item.DatumIdo)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        #endregion
    }
}
