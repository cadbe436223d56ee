/*
 * Reads and updates rows of jog_eszkoz_kartya, each linking a device to a card with a jog flag.
 * GetByEszkozId returns the granted rights of one device together with the card number and guest
 * name from the joined kartya and vendeg tables. JogEszkozKartyaFrissites writes the jog flag and
 * a server timestamp back one row at a time, matching each row by its id.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class JogEszkozKartyaRepository : ARepository
    {
        public JogEszkozKartyaRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public List<DBJogEszkozKartya> GetByEszkozId(long eszkozId)
        {
            try
            {
                List<DBJogEszkozKartya> resultList = new List<DBJogEszkozKartya>();

                _log.Debug("GetByEszkozIdo: {0}", eszkozId);

                // A row is returned only if it has jog > 0 and d = 0, its card and guest both have
                // d = 0, and its card and device both have s = 0. The eszkoz join is there only
                // for the device filter. A device with no matching rows yields an empty list.
                string command = String.Format(@"SELECT t1.id, t1.eszkoz_id, t1.kartya_id, t1.jog, 
 t2.szam as kartya_szam, t3.nev as vendeg_nev 
 FROM jog_eszkoz_kartya t1 inner join kartya t2 on (t1.kartya_id = t2.id) 
 inner join vendeg t3 on (t2.vendeg_id = t3.id) 
 inner join eszkoz t4 on (t1.eszkoz_id = t4.id) 
 WHERE (t1.eszkoz_id = {0} and t1.d = 0 and t1.jog > 0 and t2.d = 0 and t3.d = 0 and t2.s = 0 and t4.s = 0)", eszkozId);

                DataTable dt = _dataProvider.ReadDataTable(command);

                foreach (DataRow row in dt.Rows)
                {
                    DBJogEszkozKartya entity = new DBJogEszkozKartya(row);
                    resultList.Add(entity);
                }

                return resultList;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "GetByEszkozId", "Hiba a jogok lekérdezésekor", null);
            }
        }

        public void JogEszkozKartyaFrissites(List<DBEszkozKartya> listEszkozKartya)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            try
            {
                _log.Info("Kártya jogok Frissitése");

                foreach (DBEszkozKartya item in listEszkozKartya)
                {
                    // The same parameter list is reused for every item, so it is cleared first. If
                    // a statement fails, the list still holds that item's parameters for the error
                    // report, and this method does not undo rows it updated before the failure.
                    parameterList.Clear();

                    parameterList.Add(_dataProvider.CreateDataParameter("@par_id", item.Id));
                    parameterList.Add(_dataProvider.CreateDataParameter("@par_jog", item.Jog ? 1 : 0));
                    parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                    string command = String.Format(@"update jog_eszkoz_kartya t1 set t1.jog = @par_jog, t1.datum_ido = @par_datum_ido where t1.id = @par_id");
                    _dataProvider.ExecuteCommand(command, parameterList);

                }
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JogEszkozKartyaFrissites", "Hiba a kártya jogainak frissítésekor", parameterList);
            }
        }
    }
}
