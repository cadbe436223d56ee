/*
 * Builds a report of every card-to-device right in jog_eszkoz_kartya. Each right has its card,
 * guest, device, device type and guest group names joined in, and the list is ordered by card
 * number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
  public class DBKimutatasKartyaEszkozJogRepository : ARepository
  {
    public DBKimutatasKartyaEszkozJogRepository(IRepositoryInfo ri)
        : base(ri)
    {
      
    }

        /// <summary>
        /// Takes no filter. Inner joins drop any right whose card, guest, device, device type or
        /// guest group row is missing.
        /// </summary>
        public List<DBKimutatasKartyaEszkozJog> KartyaEszkozJogOsszesLekerdezes()
    {
      try
      {
        List<DBKimutatasKartyaEszkozJog> list = new List<DBKimutatasKartyaEszkozJog>();
        _log.Debug("KartyaEszkozJogOsszesLekerdezes");

        string sqlCmd = string.Format(
            @"SELECT t1.id, t1.eszkoz_id, t1.kartya_id, t1.jog, t2.szam as kartya_szam, t2.szabvany as kartya_szabvany, t3.nev as vendeg_nev, t4.gyari_szam as eszkoz_gyari_szam, " +
            @" t4.nev as eszkoz_nev, t5.nev as eszkoz_tipus_nev, t6.nev as vendeg_csoport_nev FROM jog_eszkoz_kartya t1 " +
            @"inner join kartya t2 on (t1.kartya_id = t2.id) " +
            @" inner join vendeg t3 on (t2.vendeg_id = t3.id) " +
            @" inner join eszkoz t4 on (t1.eszkoz_id = t4.id) " +
            @" inner join eszkoz_tipus t5 on (t4.eszkoz_tipus_id = t5.id) " +
            @" inner join vendeg_csoport t6 on (t3.vendeg_csoport_id = t6.id) " +
            @" WHERE (t1.d = 0 and t2.s = 0 and t4.s = 0) ORDER BY t2.szam asc");

        DataTable dt = _dataProvider.ReadDataTable(sqlCmd);
        foreach (DataRow row in dt.Rows)
        {
         DBKimutatasKartyaEszkozJog entity = new DBKimutatasKartyaEszkozJog(row);
          list.Add(entity);
        }
        return list;
      }
      catch (Exception ex)
      {
        throw _exceptionHandling(ex, "KartyaEszkozJogOsszesLekerdezes", "Hiba a kárty eszköz jog lekérdezésekor");
      }
    }

  }
}
