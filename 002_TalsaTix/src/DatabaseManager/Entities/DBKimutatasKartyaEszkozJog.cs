using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One row of the card-to-device permission listing (DBKimutatasKartyaEszkozJogRepository):
    /// card number, guest name, device serial number and device name.
    /// </summary>
    public class DBKimutatasKartyaEszkozJog : EntityBase
    {
        public DBKimutatasKartyaEszkozJog(DataRow dr)
        {
            KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", "");
            VendegNev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
            EszkozGyariSzam = DataRowValue.GetRowValue(dr, "ESZKOZ_GYARI_SZAM", (uint)0);
            EszkozNev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public string KartyaSzam { get; set; }
        public string VendegNev { get; set; }
        public uint EszkozGyariSzam { get; set; }
        public string EszkozNev { get; set; }
    }
}
