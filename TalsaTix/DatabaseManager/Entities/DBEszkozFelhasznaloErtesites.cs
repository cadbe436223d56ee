/*
 * Holds one notification setting: a notification type tied to a relation id, plus two flags saying
 * whether SMS and email apply. The row constructor parses each column through its own setter. The
 * ErtesitesTipus setter keeps ErtesitesTipusString in step with the type through LogType. Refresh
 * and Copy move values through the setters, so change events fire only for values that differ.
 */
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEszkozFelhasznaloErtesites : EntityBase
    {
        /// <summary>
        /// With no row, ErtesitesTipusString stays null until ErtesitesTipus is first assigned.
        /// </summary>
        public DBEszkozFelhasznaloErtesites()
        {

        }

        /// <summary>
        /// ID, REL_ESZKOZ_FELHASZNALO_ID and ERTESITES_TIPUS go through int.Parse, so a missing,
        /// empty or non-numeric value throws here.
        /// </summary>
        public DBEszkozFelhasznaloErtesites(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetRelEszkozFelhasznaloIdFromRow(dr);
            SetTipusFromRow(dr);
            SetIsSMSFromRow(dr);
            SetIsEmailFromRow(dr);
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                if (_id.Equals(value))
                    return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private int _relEszkozFelhasznaloId;
        public int RelEszkozFelhasznaloId
        {
            get { return _relEszkozFelhasznaloId; }
            set
            {
                if (_relEszkozFelhasznaloId.Equals(value))
                    return;
                _relEszkozFelhasznaloId = value;
                OnPropertyChanged("RelEszkozFelhasznaloId");
            }
        }

        private int _ertesitesTipus;
        /// <summary>
        /// The name is recomputed before the equality check, so assigning 0 to a new instance still
        /// fills ErtesitesTipusString.
        /// </summary>
        public int ErtesitesTipus
        {
            get { return _ertesitesTipus; }
            set
            {
                ErtesitesTipusString = LogType.GetErtesitesTipusNev(value);
                if (_ertesitesTipus.Equals(value))
                    return;
                _ertesitesTipus = value;
                OnPropertyChanged("ErtesitesTipus");
            }
        }

        private string _ertesitesTipusString;
        public string ErtesitesTipusString
        {
            get { return _ertesitesTipusString; }
            set
            {
                if (_ertesitesTipusString == value)
                    return;
                _ertesitesTipusString = value;
                OnPropertyChanged("ErtesitesTipusString");
            }
        }

        private bool _isEmail;
        public bool IsEmail
        {
            get { return _isEmail; }
            set
            {
                if (_isEmail.Equals(value))
                    return;
                _isEmail = value;
                OnPropertyChanged("IsEmail");
            }
        }

        private bool _isSMS;
        public bool IsSMS
        {
            get { return _isSMS; }
            set
            {
                if (_isSMS.Equals(value))
                    return;
                _isSMS = value;
                OnPropertyChanged("IsSMS");
            }
        }

        #region adatok a datarow-bol
        public void SetIdFromRow(DataRow dr)
        {
            this.Id = int.Parse(dr["ID"].ToString());
        }
        public void SetRelEszkozFelhasznaloIdFromRow(DataRow dr)
        {
            this.RelEszkozFelhasznaloId = int.Parse(dr["REL_ESZKOZ_FELHASZNALO_ID"].ToString());
        }
        public void SetTipusFromRow(DataRow dr)
        {
            this.ErtesitesTipus = int.Parse(dr["ERTESITES_TIPUS"].ToString());
        }
        public void SetIsSMSFromRow(DataRow dr)
        {
            // Only the exact text "T" counts as true. "t", "F", and DBNull (which formats as an
            // empty string) all give false.
            this.IsSMS = dr["SMS"].ToString() == "T" ? true : false;
        }
        public void SetIsEmailFromRow(DataRow dr)
        {
            // The email flag uses the same exact "T" test as the SMS flag.
            this.IsEmail = dr["EMAIL"].ToString() == "T" ? true : false;
        }
        #endregion

        /// <summary>
        /// Copying ErtesitesTipus through its setter also recomputes ErtesitesTipusString, so the
        /// display name is never copied separately. entity must not be null.
        /// </summary>
        public void Refresh(DBEszkozFelhasznaloErtesites entity)
        {
            this.Id = entity.Id;
            this.RelEszkozFelhasznaloId = entity.RelEszkozFelhasznaloId;
            this.ErtesitesTipus = entity.ErtesitesTipus;
            this.IsSMS = entity.IsSMS;
            this.IsEmail = entity.IsEmail;
        }

        /// <summary>
        /// All copied values are numbers or bools, so the new instance is independent of this one.
        /// </summary>
        public DBEszkozFelhasznaloErtesites Copy()
        {
            DBEszkozFelhasznaloErtesites ret = new DBEszkozFelhasznaloErtesites();
            ret.Refresh(this);
            return ret;
        }
    }
}
