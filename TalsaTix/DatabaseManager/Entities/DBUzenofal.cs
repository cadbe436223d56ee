/*
 * Maps a message-wall row into a notifying entity: id, device id, user id, message text,
 * attachment bytes and timestamp. The row constructor calls one setter per column. Device and user
 * names have their own setters, which the constructor does not call. Setting Id always rebuilds
 * KodString as "UF" plus a five-digit number.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBUzenofal : EntityBase
    {
        private int _id;
        private string _kodString;
        private uint _eszkozId;
        private string _eszkozNev;
        private int _felhasznaloId;
        private string _felhasznaloNev;
        private string _uzenet;
        private byte[] _csatolmany;
        private DateTime _dateTime;

        public DBUzenofal()
        {
            Id = 0;
            EszkozNev = "";
            FelhasznaloNev = "";
            Uzenet = "";
        }


        /// <summary>
        /// ESZKOZ_NEV and FELHASZNALO_NEV are not read here, so those names stay "" until
        /// SetEszkozNevFromRow or SetFelhasznaloNevFromRow runs.
        /// </summary>
        public DBUzenofal(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetEszkozIdFromRow(dr);
            SetFelhasznaloIdFromRow(dr);
            SetUzenetFromRow(dr);
            SetCsatolmanyFromRow(dr);
            SetDateTimeFromRow(dr);
        }
        public int Id
        {
            get { return _id; }
            set
            {
                // Runs before the equality check, so KodString is set even when Id is unchanged:
                // the constructor's Id = 0 gives "UF00000", and Id 15 gives "UF00015".
                KodString = string.Format("UF{0}", value.ToString("00000"));
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public string KodString
        {
            get { return _kodString; }
            set
            {
                if (_kodString != value)
                {
                    _kodString = value;
                    OnPropertyChanged("KodString");
                }
            }
        }

        public uint EszkozId
        {
            get { return _eszkozId; }
            set
            {
                if (_eszkozId != value)
                {
                    _eszkozId = value;
                    OnPropertyChanged("EszkozId");
                }
            }
        }
        public string EszkozNev
        {
            get { return _eszkozNev; }
            set
            {
                if (_eszkozNev != value)
                {
                    _eszkozNev = value;
                    OnPropertyChanged("EszkozNev");
                }
            }
        }
        public int FelhasznaloId
        {
            get { return _felhasznaloId; }
            set
            {
                if (_felhasznaloId != value)
                {
                    _felhasznaloId = value;
                    OnPropertyChanged("FelhasznaloId");
                }
            }
        }
        public string FelhasznaloNev
        {
            get { return _felhasznaloNev; }
            set
            {
                if (_felhasznaloNev != value)
                {
                    _felhasznaloNev = value;
                    OnPropertyChanged("FelhasznaloNev");
                }
            }
        }

        public string Uzenet
        {
            get { return _uzenet; }
            set
            {
                if (_uzenet != value)
                {
                    _uzenet = value;
                    OnPropertyChanged("Uzenet");
                }
            }
        }

        public byte[] Csatolmany
        {
            get { return _csatolmany; }
            set
            {
                // This is a reference comparison, so a new array with the same bytes still raises
                // the notification.
                if (_csatolmany != value)
                {
                    _csatolmany = value;
                    OnPropertyChanged("Csatolmany");

                }
            }
        }
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (_dateTime != value)
                {
                    _dateTime = value;
                    OnPropertyChanged("DateTime");

                }
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = Int32.Parse(dr["ID"].ToString());
        }

        public void SetEszkozIdFromRow(DataRow dr)
        {
            // An empty or negative ESZKOZ_ID makes UInt32.Parse throw, because DBNull turns into
            // "".
            EszkozId = UInt32.Parse(dr["ESZKOZ_ID"].ToString());
        }
        public void SetEszkozNevFromRow(DataRow dr)
        {
            EszkozNev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }
        public void SetFelhasznaloIdFromRow(DataRow dr)
        {
            // Same rule: FELHASZNALO_ID must hold a number or Int32.Parse throws.
            FelhasznaloId = Int32.Parse(dr["FELHASZNALO_ID"].ToString());
        }
        public void SetFelhasznaloNevFromRow(DataRow dr)
        {
            FelhasznaloNev = DataRowValue.GetRowValue(dr, "FELHASZNALO_NEV", "");
        }

        public void SetUzenetFromRow(DataRow dr)
        {
            // DBNull.ToString returns "", so a missing message becomes an empty string rather than
            // an exception.
            Uzenet = dr["UZENET"].ToString();
        }

        public void SetCsatolmanyFromRow(DataRow dr)
        {
            // The fallback is null, so Csatolmany stays null when the row has no attachment, and
            // readers must allow for that.
            Csatolmany = DataRowValue.GetRowValue(dr, "CSATOLMANY", (byte[])null);
        }

        public void SetDateTimeFromRow(DataRow dr)
        {
            // The value goes through a string and back with DateTime.Parse under the current
            // culture, and an empty value throws FormatException. DateTime here names the type's
            // static method even though the property has the same name.
            DateTime = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
    }
}
