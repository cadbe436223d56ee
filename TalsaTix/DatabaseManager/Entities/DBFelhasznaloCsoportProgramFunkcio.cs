/*
 * Holds one permission entry that pairs a program function with a boolean right flag, read from a
 * database row or built empty. The row constructor first runs the parameterless one, so the
 * program function object exists before its fields are filled from the row. Each property setter
 * raises a change notification only when the value actually differs. Copy builds a new entry with
 * the same values and its own program function object obtained from ProgramFunkcio.Copy.
 */
using System.Data;
using System.Runtime.CompilerServices;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.Interfaces;
using FirebirdSql.Data.FirebirdClient;


namespace TalsaTix.DatabaseManager.Entities
{
    public class DBFelhasznaloCsoportProgramFunkcio:EntityBase
    {
        #region Variables

        private int _id;
        private DBProgramFunkcio _programFunkcio;
        private bool _jog;

        #endregion

        #region Constructor

        public DBFelhasznaloCsoportProgramFunkcio()
        {
            Id = 0;
            ProgramFunkcio=new DBProgramFunkcio();
        }

        /// <summary>
        /// Chaining to this() is required, since SetProgramFunkcioFromRow writes into
        /// ProgramFunkcio rather than replacing it and would fail on a null reference.
        /// </summary>
        public DBFelhasznaloCsoportProgramFunkcio(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetProgramFunkcioFromRow(dr);
            SetJoFromRow(dr);
        }

        #endregion
        
        #region Parameters

        public int Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public DBProgramFunkcio ProgramFunkcio
        {
            get { return _programFunkcio; }
            set
            {
                if (_programFunkcio != value)
                {
                    _programFunkcio = value;
                    OnPropertyChanged("ProgramFunkcio");
                }
            }
        }

        public bool Jog
        {
            get { return _jog; }
            set
            {
                if (_jog != value)
                {
                    _jog = value;
                    OnPropertyChanged("Jog");
                }
            }
        }

        #endregion
        
        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            // A DBNull ID converts to an empty string, which makes int.Parse throw
            // FormatException.
            Id = int.Parse(dr["ID"].ToString());
        }
       
        /// <summary>
        /// Updates the existing ProgramFunkcio object in place; the name falls back to an empty
        /// string when the row value is not available.
        /// </summary>
        public void SetProgramFunkcioFromRow(DataRow dr)
        {
            ProgramFunkcio.Id = int.Parse(dr["PROGRAM_FUNKCIO_ID"].ToString());
            ProgramFunkcio.Nev = dr.GetRowValue("PROGRAM_FUNKCIO_NEV", "");

        }

        public void SetJoFromRow(DataRow dr)
        {
            // Any JOG value above zero grants the right, so 1 or 2 give true while 0 or a negative
            // value give false.
            Jog = dr.GetRowValue("JOG",0) > 0 ? true : false;
        }

        #endregion

        #region Override methods 

        public override string ToString()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Jog is printed as 1 or 0 to match its numeric form in the row.
        /// </summary>
        public string ToStringAll()
        {
            return string.Format("ID: {0}; PF: {1}; Jog: {2}",
                                Id,
                                ProgramFunkcio.ToString(),
                                Jog?1:0);
        }

        #endregion
        
        #region Copy methods

        public DBFelhasznaloCsoportProgramFunkcio Copy()
        {
            DBFelhasznaloCsoportProgramFunkcio fcpf = new DBFelhasznaloCsoportProgramFunkcio();
            fcpf.Id = Id;
            fcpf.ProgramFunkcio = ProgramFunkcio.Copy();
            fcpf.Jog = Jog;
            return fcpf;
        }

        #endregion

    }
}
