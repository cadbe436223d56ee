using System.Data;
using TalsaTix.Classes;
using System;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Kártya és vendég azonosító párosa.
    /// </summary>
    public class DBKartyaIdVendegId : EntityBase
    {
        /// <summary>
        /// A plain pair of ids with no other state. Both values default to 0.
        /// </summary>
        private int _kartyaId;
        /// <summary>
        /// Kártya Id.
        /// </summary>
        public int KartyaId
        {
            get { return _kartyaId; }
            set
            {
                if (value != _kartyaId)
                {
                    _kartyaId = value;
                    this.OnPropertyChanged("KartyaId");
                }
            }
        }

        private int _vendegId;
        /// <summary>
        /// Vendég Id.
        /// </summary>
        public int VendegId
        {
            get { return _vendegId; }
            set
            {
                if (value != _vendegId)
                {
                    _vendegId = value;
                    this.OnPropertyChanged("VendegId");
                }
            }
        }

        public DBKartyaIdVendegId() 
        {
            this.KartyaId = 0;
            this.VendegId = 0;
        }
        /// <summary>
        /// Kontruktor a DBKartyaIdVendegId tulajdonságainak SELECT hívásból származó DataRow alapján való beállítására.
        /// </summary>
        /// <param name="dr">DataRow típus ami tartalmazza a DBKartyaIdVendegId tulajdonságainak SELECT hívásból származó DataRow típusú paraméterét.</param>
        public DBKartyaIdVendegId(DataRow dr)
            : this()
        {
            this.SetKartyaIdFromRow(dr);
            this.SetVendegIdFromRow(dr);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a Kartya Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetKartyaIdFromRow(DataRow dr)
        {
            // Both setters use Int32.Parse, so a NULL or non-numeric cell throws a FormatException
            // instead of giving 0.
            this.KartyaId = Int32.Parse(dr["KARTYA_ID"].ToString());
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a Vendeg Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetVendegIdFromRow(DataRow dr)
        {
            this.VendegId = Int32.Parse(dr["VENDEG_ID"].ToString());
        }
    }
}
