/*
 * Writes back the jog flag of user group program function rights in jog_fcs_pf, running one UPDATE
 * per list item matched by the item's row id. Each row is stamped with the server time from
 * DateTimeServer.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class JogFCSPFRepository : ARepository
    {
        public JogFCSPFRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public void JogFCSPFFrissites(List<DBFelhasznaloCsoportProgramFunkcio> listFCSPF)
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            try
            {
                _log.Info("Felhasznalo csoport jogok Frissitése");

                foreach (DBFelhasznaloCsoportProgramFunkcio item in listFCSPF)
                {
                    // The list is cleared for each item so each UPDATE gets exactly its three
                    // parameters, and on failure the list handed to _exceptionHandling holds the
                    // failing item's values. An empty input list runs no statement.
                    parameterList.Clear();

                    parameterList.Add(_dataProvider.CreateDataParameter("@par_id", item.Id));
                    parameterList.Add(_dataProvider.CreateDataParameter("@par_jog", item.Jog ? 1 : 0));
                    parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                    string command = String.Format(@"update jog_fcs_pf t1 set t1.jog = @par_jog, t1.datum_ido = @par_datum_ido where t1.id = @par_id");
                    _dataProvider.ExecuteCommand(command, parameterList);

                }
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JogFCSPFFrissites", "Hiba a felhasználó csoport jogainak frissítésekor", parameterList);
            }
        }
    }
}
