/*
 * Models a named property record that is loaded from a DataRow or an XML element and written back
 * to XML. Setting Id also sets IdString to "TU" plus a five-digit number, and the setters raise
 * change notifications through EntityBase only when a value really changes. A shared RENDSZER
 * instance with Id 0 is built once by the static constructor.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Xml;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Property entity with notifying setters; IdString is derived in the Id setter and is not read
    /// from a row or from XML.
    /// </summary>
    public class DBTulajdonsag : EntityBase, INev
    {
        private int _id;
        private string _idString;
        private string _nev;
        private string _megjegyzes;
        private bool _isDeleted;
        private bool _isVisible;


        public static DBTulajdonsag RENDSZER;
        static DBTulajdonsag()
        {
            RENDSZER = new DBTulajdonsag();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;
        }

        public DBTulajdonsag()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
        }

        /// <summary>
        /// Does not read the D column; call SetIsDeletedFromRow separately to fill IsDeleted.
        /// </summary>
        public DBTulajdonsag(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
        }

        /// <summary>
        /// A missing ID defaults to "0" before Int32.Parse runs. IS_VISIBLE is true only for the
        /// exact text "1". Megjegyzes is not read from XML and stays "".
        /// </summary>
        public DBTulajdonsag(XmlExtendedElement TABLO_TULAJDONSAG) : this()
        {
            this.Id = Int32.Parse(XmlExtendedDocument.CheckAttribute(TABLO_TULAJDONSAG, "ID", "0"));
            this.Nev = XmlExtendedDocument.CheckAttribute(TABLO_TULAJDONSAG, "NEV", "");
            this.IsVisible = XmlExtendedDocument.CheckAttribute(TABLO_TULAJDONSAG, "IS_VISIBLE", "0") == "1";
        }

        public int Id
        {
            get { return _id; }
            set
            {
                // Runs before the equality check, so IdString is set even when Id is unchanged.
                // For example, the constructor's Id = 0 still yields "TU00000", and Id 42 gives
                // "TU00042".
                IdString = string.Format("TU{0}", value.ToString("00000"));
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString != value)
                {
                    _idString = value;
                    OnPropertyChanged("IdString");
                }
            }
        }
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

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");

                }
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            this.Id = Int32.Parse(dr["ID"].ToString());
            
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
            // Any positive D marks the record as deleted; 0 is the fallback passed in.
            IsDeleted = (DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false);
         
        }

        public override string ToString()
        {
            return Nev;
        }
        public string ToStringAll()
        {
            return string.Format("ID: {0}; Nev: {1}; Megjegyzés: {2}; ", IdString, Nev, Megjegyzes);
        }

        public DBTulajdonsag Copy()
        {
            DBTulajdonsag t = new DBTulajdonsag();
            t.Refresh(this);
            return t;
        }

        public void Refresh(DBTulajdonsag tulajdonsag)
        {
            // IdString is not copied directly because the Id setter rebuilds it.
            Id = tulajdonsag.Id;
            Nev = tulajdonsag.Nev;
            Megjegyzes = tulajdonsag.Megjegyzes;
            IsDeleted = tulajdonsag.IsDeleted;
            IsVisible = tulajdonsag.IsVisible;
        }

        /// <summary>
        /// Appends a new TULAJDONSAG child with the ID, NEV and IS_VISIBLE attributes that the XML
        /// constructor reads back. Megjegyzes and IsDeleted are not saved.
        /// </summary>
        public void SaveToXml(XmlExtendedElement PARENT)
        {
            XmlExtendedElement ATTR = (XmlExtendedElement)PARENT.AddNodeWithPath("TULAJDONSAG[new()]");
            ATTR.AddNodeWithPath("@ID", Id);
            ATTR.AddNodeWithPath("@NEV", Nev);
            ATTR.AddNodeWithPath("@IS_VISIBLE", IsVisible ? 1 : 0);
        }
    }
}
