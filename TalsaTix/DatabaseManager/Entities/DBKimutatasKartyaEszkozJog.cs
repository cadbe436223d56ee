/*
 * Builds one row of the card–device rights report, either empty or from a DataRow whose column
 * names are the upper-case, underscored names of the properties. The DataRow constructor first
 * runs the parameterless one, then reads each column by name through DataRowValue.GetRowValue.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One card-to-device right of the card–device rights report: the right with the card, its
    /// guest and group, and the device with its type (columns of
    /// DBKimutatasKartyaEszkozJogRepository.KartyaEszkozJogOsszesLekerdezes).
    /// </summary>
    public class DBKimutatasKartyaEszkozJog : EntityBase
    {
        public DBKimutatasKartyaEszkozJog()
        {
            VendegNev = "";
            EszkozNev = "";
            EszkozTipusNev = "";
            VendegCsoportNev = "";
        }

        /// <summary>
        /// Chaining to this() sets the four text properties to "" before any column is read.
        /// </summary>
        public DBKimutatasKartyaEszkozJog(DataRow dr)
            : this()
        {
            Id = DataRowValue.GetRowValue(dr, "ID", 0);
            // The third argument is written in the property's own type (0L, (short)0, 0u, ""), so
            // each call resolves to that type and assigns without a cast.
            EszkozId = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", 0L);
            KartyaId = DataRowValue.GetRowValue(dr, "KARTYA_ID", 0);
            Jog = DataRowValue.GetRowValue(dr, "JOG", (short)0);
            KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", 0L);
            KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", (short)0);
            VendegNev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
            // The serial number is a uint, so its argument is 0u.
            EszkozGyariSzam = DataRowValue.GetRowValue(dr, "ESZKOZ_GYARI_SZAM", 0u);
            EszkozNev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
            EszkozTipusNev = DataRowValue.GetRowValue(dr, "ESZKOZ_TIPUS_NEV", "");
            VendegCsoportNev = DataRowValue.GetRowValue(dr, "VENDEG_CSOPORT_NEV", "");
        }

        public int Id { get; set; }
        public long EszkozId { get; set; }
        public int KartyaId { get; set; }
        public short Jog { get; set; }
        public long KartyaSzam { get; set; }
        public short KartyaSzabvany { get; set; }
        public string VendegNev { get; set; }
        public uint EszkozGyariSzam { get; set; }
        public string EszkozNev { get; set; }
        public string EszkozTipusNev { get; set; }
        public string VendegCsoportNev { get; set; }
    }
}
