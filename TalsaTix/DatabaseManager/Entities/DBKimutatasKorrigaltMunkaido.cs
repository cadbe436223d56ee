/*
 * Holds one guest's row in a corrected working-time report: name, group, total corrected time, the
 * related transactions and a SavVendegTranzakciok set. The constructor fills every reference with
 * an empty value, so report code can add to or read them straight away.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Collections.Generic;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasKorrigaltMunkaido : EntityBase
    {
        #region Constructor

        public DBKimutatasKorrigaltMunkaido()
        {
            VendegNev = "";
            VendegCsoportNev = "";
            ListTranzakcio = new List<DBTranzakcio>();
            SavVendegTranzakciokKorrigalt = new SavVendegTranzakciok(new DBVendeg());
        }

        #endregion Constructor
        #region Properties

        public int VendegId { get; set; }
        public String VendegNev { get; set; }
        public String VendegCsoportNev { get; set; }
        public TimeSpan KorrigaltMunkaido { get; set; }
        public List<DBTranzakcio> ListTranzakcio { get; set; }
        public SavVendegTranzakciok SavVendegTranzakciokKorrigalt { get; set; }

        public String KorrigaltMunkaidoString
        {
            get
            {
                // Hours are the floor of TotalHours, so days count as hours. For example, 1 day 2
                // h 5 min shows as "26ó 05p".
                return String.Format("{0:00}ó {1:00}p",
                    Math.Floor(KorrigaltMunkaido.TotalHours), KorrigaltMunkaido.Minutes);
            }
        }

        #endregion Properties
    }
}
