using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// A card arrival row with the values of the guest's properties, one string per property
    /// column (ListTulajdonsag[i] is the i-th column the report adds).
    /// </summary>
    public class DBKimutatasKartyaErkezettTulajdonsagokkal : DBKimutatasKartyaErkezett
    {
        public DBKimutatasKartyaErkezettTulajdonsagokkal(DBKimutatasKartyaErkezett e)
        {
            Id = e.Id;
            EszkozTipusId = e.EszkozTipusId;
            EszkozNev = e.EszkozNev;
            KartyaSzam = e.KartyaSzam;
            KartyaSzabvany = e.KartyaSzabvany;
            Vendeg = e.Vendeg;
            DatumIdo = e.DatumIdo;
            ListTulajdonsag = new List<string>();
        }

        public List<string> ListTulajdonsag { get; set; }
    }
}
