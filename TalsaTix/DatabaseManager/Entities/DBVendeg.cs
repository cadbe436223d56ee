/*
 * Represents a guest with a name, a note, a group, deleted and system flags, an image attachment
 * and a keyed set of guest properties, all as change-notifying properties. Rows fill the basic
 * fields through the SetXFromRow helpers. The attachment is kept in three forms: raw bytes in
 * Csatolmany, a Bitmap for editing and a BitmapSource for display, converted between each other by
 * the two ImageProcessing-based methods. Refresh copies another guest into this instance field by
 * field, and Copy builds a new guest through it.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Media.Imaging;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System.Drawing.Imaging;


namespace TalsaTix.DatabaseManager.Entities
{
    public class DBVendeg : EntityBase, INev
    {
        /// <summary>
        /// Shared instance built once by the static constructor, with Id 0 and IsSystem set; every
        /// reader gets the same object.
        /// </summary>
        public static DBVendeg RENDSZER;

        static DBVendeg()
        {
            RENDSZER = new DBVendeg();
            RENDSZER.Id = 0;
            // Replaces the group made by the default constructor with the shared
            // DBVendegCsoport.RENDSZER, so both system records point at one group object.
            RENDSZER.VendegCsoport = DBVendegCsoport.RENDSZER;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;
            RENDSZER.IsSystem = true;
        }


        public DBVendeg()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            VendegCsoport = new DBVendegCsoport();
            Csatolmany = new byte[0];
            ODTulajdonsag = new ObservableDictionary<int, DBVendegTulajdonsag>();
        }


        /// <summary>
        /// Reads only ID, NEV, MEGJEGYZES and the group id and name. D and CSATOLMANY are not read
        /// here; SetIsDeletedFromRow and SetCsatolmanyFromRow load them on request.
        /// </summary>
        public DBVendeg(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetVendegCsoportFromRow(dr);
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // Rebuilt even when the Id is unchanged; Id 42 gives "V00042", and the
                // constructor's Id = 0 gives "V00000".
                IdString = string.Format("V{0}", value.ToString("00000"));
                if (value == _id) return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _idString;
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString == value) return;
                _idString = value;
                OnPropertyChanged("IdString");
            }
        }

        private string _nev;
        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        private string _megjegyzes;
        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    OnPropertyChanged("Megjegyzes");
                }
            }
        }

        private DBVendegCsoport _vendegCsoport;
        public DBVendegCsoport VendegCsoport
        {
            get { return _vendegCsoport; }
            set
            {
                if (_vendegCsoport != value)
                {
                    _vendegCsoport = value;
                    OnPropertyChanged("VendegCsoport");
                }
            }
        }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        private bool _isSystem;
        /// <summary>
        /// Rendszerszintű alap dolog. SOSEM LEHET TÖRÖLNI ÉS SZERKESZTENI
        /// </summary>
        public bool IsSystem
        {
            get { return _isSystem; }
            set
            {
                if (_isSystem != value)
                {
                    _isSystem = value;
                    OnPropertyChanged("IsSystem");
                }
            }
        }

        private byte[] _csatolmany;
        public byte[] Csatolmany
        {
            get { return _csatolmany; }
            set
            {
                // Reference comparison: assigning the same array after editing its bytes raises no
                // notification.
                if (_csatolmany != value)
                {
                    _csatolmany = value;
                    OnPropertyChanged("Csatolmany");
                }
            }
        }

        private BitmapSource _csatolmanyKep;
        public BitmapSource CsatolmanyKep
        {
            get { return _csatolmanyKep; }
            set
            {
                if (_csatolmanyKep != value)
                {
                    _csatolmanyKep = value;
                    OnPropertyChanged("CsatolmanyKep");
                }
            }
        }

        private Bitmap _csatolmanyBitmap;
        /// <summary>
        /// Csak módósítja lokálisan, a Save-nél a mentéskor ellenőrzi a BIT-et, 
        /// hogy változott e és azzal felülírja a csatolmany-t is.
        /// </summary>
        public Bitmap CsatolmanyBitmap
        {
            get { return _csatolmanyBitmap; }
            set
            {
                if (_csatolmanyBitmap != value)
                {
                    _csatolmanyBitmap = value;
                    OnPropertyChanged("CsatolmanyBitmap");
                }
            }
        }

        private ObservableDictionary<int, DBVendegTulajdonsag> _odTulajdonsag;
        public ObservableDictionary<int, DBVendegTulajdonsag> ODTulajdonsag
        {
            get { return _odTulajdonsag; }
            set
            {
                if (value != _odTulajdonsag)
                {
                    _odTulajdonsag = value;
                    OnPropertyChanged("ODTulajdonsag");
                }
            }
        }



        public void SetIdFromRow(DataRow dr)
        {
            // A DBNull or non-numeric ID makes int.Parse throw FormatException, while the other
            // fields go through DataRowValue.GetRowValue with a default argument.
            Id = int.Parse(dr["ID"].ToString());
        }
        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }
        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }
        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any D value above 0 counts as deleted; 0 or a negative value counts as not deleted.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }
        public void SetVendegCsoportFromRow(DataRow dr)
        {
            // Writes into the existing VendegCsoport object instead of replacing it, so anyone
            // else holding that same instance sees the new id and name.
            VendegCsoport.Id = DataRowValue.GetRowValue(dr, "VENDEG_CSOPORT_ID", 0);
            VendegCsoport.Nev = DataRowValue.GetRowValue(dr, "VENDEG_CSOPORT_NEV", "");
        }
        public void SetCsatolmanyFromRow(DataRow dr)
        {
            Csatolmany = DataRowValue.GetRowValue(dr, "CSATOLMANY", new byte[0]);
        }
        public void SetCsatolmanyKepFromCsatlomany()
        {
            // With an empty byte array nothing is decoded, and the previous bitmap and image stay
            // as they were; Refresh clears them itself for that case.
            if (Csatolmany.Length > 0)
            {
                CsatolmanyBitmap = ImageProcessing.ConvertByteArrayToBitmap(Csatolmany);
                CsatolmanyKep = ImageProcessing.ConvertBitmapToBitmapImage(CsatolmanyBitmap, ImageFormat.Png);
            }
        }

        public void SetCsatolmanyFromCsatlomanyBitmap()
        {
            // A null bitmap leaves Csatolmany untouched. Otherwise the bytes are replaced by a PNG
            // encoding of the bitmap, whatever format they had before.
            if (CsatolmanyBitmap != null)
                Csatolmany = ImageProcessing.ConvertBitmapToByteArrayWithStream(CsatolmanyBitmap, ImageFormat.Png);
        }

        public override string ToString()
        {
            return Nev;
        }


        public string ToStringAll()
        {
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append(string.Format("ID: {0}; Nev: {1}; Megjegyzés: {2} Vendég_csoport_id: {3}; Vendég_csoport_név: {4}; ", IdString, Nev,
                Megjegyzes, VendegCsoport.IdString, VendegCsoport.Nev));
            // Each property is appended through DBVendegTulajdonsag.ToString, which yields only
            // its IdString, for example "VT: VT00012 ".
            foreach (DBVendegTulajdonsag vt in ODTulajdonsag.Values)
            {
                sbuilder.Append(string.Format("VT: {0} ", vt.ToString()));
            }
            return sbuilder.ToString();
        }

        /// <summary>
        /// Copies the scalars, then copies the group into the existing VendegCsoport object rather
        /// than sharing v's group. Csatolmany takes v's array by reference, so both guests share
        /// one byte array, while the bitmap and image are decoded anew from those bytes. An edited
        /// CsatolmanyBitmap on v is therefore carried over only if
        /// SetCsatolmanyFromCsatlomanyBitmap ran on v first.
        /// </summary>
        public void Refresh(DBVendeg v)
        {
            Id = v.Id;
            Nev = v.Nev;
            Megjegyzes = v.Megjegyzes;
            IsDeleted = v.IsDeleted;
            IsSystem = v.IsSystem;
            VendegCsoport.Refresh(v.VendegCsoport);
            Csatolmany = v.Csatolmany;
            SetCsatolmanyKepFromCsatlomany();
            // The decode step skips empty bytes, so this branch is what removes a previous picture
            // when the source has none.
            if (Csatolmany.Length == 0)
            {
                CsatolmanyBitmap = null;
                CsatolmanyKep = null;
            }
            // Cleared and refilled with Copy results from v's underlying dictionary, so each entry
            // here is a separate object from v's entry.
            ODTulajdonsag.Clear();
            foreach (KeyValuePair<int, DBVendegTulajdonsag> pair in v.ODTulajdonsag.Dict)
            {
                ODTulajdonsag.Add(pair.Key, pair.Value.Copy());
            }
        }

        public DBVendeg Copy()
        {
            // The new instance already has its own group and an empty property set from the
            // default constructor, and Refresh then fills them.
            DBVendeg v = new DBVendeg();
            v.Refresh(this);
            return v;
        }
    }
}
