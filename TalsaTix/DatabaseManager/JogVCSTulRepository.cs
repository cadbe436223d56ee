/*
 * Saves the rights of a guest group to its properties (tulajdonsag) in jog_vcs_tul, inserting or
 * updating each entry of the given list. An entry that already has a row id gets its jog flag and
 * timestamp updated. Its property record is also rewritten through TulajdonsagRepository when the
 * name or remark differs from the original snapshot passed in. An entry without a row id is
 * inserted for the given guest group, and its property is registered first if it has no id yet.
 * Ids assigned along the way are written back into the list items, and the same list is returned.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class JogVCSTulRepository : ARepository
    {
        public JogVCSTulRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public List<DBVendegCsoportTulajdonsag> JogVCSTulFrissites(DBVendegCsoport entity, Dictionary<int, DBVendegCsoportTulajdonsag> originalListFCSTul,
            List<DBVendegCsoportTulajdonsag> listFCSTul)         
        {
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            try
            {
                _log.Info("Vendég csoport tulajdonságok Frissitése");

                // Created from this repository's _ri; property records are inserted and updated
                // through it rather than by SQL in this method.
                TulajdonsagRepository repoTulaj = new TulajdonsagRepository(_ri);

                //Végigmegyünk a listán és beszúrjuk vagy frissítjük az elemeket a DB-ben
                foreach (DBVendegCsoportTulajdonsag item in listFCSTul)
                {
                    //Ha tárolva van az elem ID--je, akkor csak update-tel kéne ellátnunk
                    if (item.Id > 0)
                    {
                        parameterList.Clear();

                        parameterList.Add(_dataProvider.CreateDataParameter("@par_id", item.Id));
                        parameterList.Add(_dataProvider.CreateDataParameter("@par_jog", item.Jog ? 1 : 0));
                        parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                        string command = String.Format(@"update jog_vcs_tul t1 set t1.jog = @par_jog, t1.datum_ido = @par_datum_ido where t1.id = @par_id");
                        _dataProvider.ExecuteCommand(command, parameterList);

                        // originalListFCSTul is keyed by property id. An entry whose property is
                        // not a key gets only its jog row updated; a matching one has its property
                        // rewritten only when Nev or Megjegyzes changed.
                        if (originalListFCSTul.ContainsKey(item.Tulajdonsag.Id))
                        {
                            //Ha az eredeti lista Tulajdonsagjanak eltérő a Neve vagy a megjegyzése, akkor metható a tulajdonság módosításra
                            if (originalListFCSTul[item.Tulajdonsag.Id].Tulajdonsag.Nev != item.Tulajdonsag.Nev ||
                                originalListFCSTul[item.Tulajdonsag.Id].Tulajdonsag.Megjegyzes != item.Tulajdonsag.Megjegyzes)
                            {
                                //Tegyük túl magát a tulajdonságot is!
                                repoTulaj.TulajdonsagFrissites(originalListFCSTul[item.Tulajdonsag.Id].Tulajdonsag, item.Tulajdonsag);
                            }
                        }
                    }
                    //Invalid id-jű objektumot szúrunk be a db-be.
                    else
                    {
                        //Ha a tulajdonság ID--je invalid, akkor elősször tegyük be azt a DB-be
                        if (item.Tulajdonsag.Id == 0)
                        {
                            //Regisztráljuk
                            EntityDBOperationResponse response = repoTulaj.TulajdonsagRegisztracio(item.Tulajdonsag);

                            //Töltsük vissza az ID-t
                            item.Tulajdonsag.Id = (int)response.Id; 
                        }

                        // Every item whose Id is not positive lands here. Example: an item with Id
                        // 0 and a new property first gets its property id from
                        // TulajdonsagRegisztracio (response.Id cast to int), then this INSERT
                        // links that property to entity.Id with d = 0.
                        parameterList.Clear();

                        parameterList.Add(_dataProvider.CreateDataParameter("@par_vendeg_csoport_id", entity.Id));
                        parameterList.Add(_dataProvider.CreateDataParameter("@par_tulajdonsag_id", item.Tulajdonsag.Id));
                        parameterList.Add(_dataProvider.CreateDataParameter("@par_jog", item.Jog ? 1 : 0));
                        parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                        parameterList.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                        parameterList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                        //Beszúrjuk az új tulajdonságot a vendeg csoporthoz
                        string command = String.Format(
                            @"INSERT INTO jog_vcs_tul(vendeg_csoport_id,tulajdonsag_id,jog,datum_ido,d) VALUES " +
                            @"(@par_vendeg_csoport_id, @par_tulajdonsag_id, @par_jog, @par_datum_ido, @par_d) RETURNING id");
                        _dataProvider.ExecuteCommand(command, parameterList);

                        // The @id ReturnValue parameter is added last, so the id from RETURNING id
                        // is read from the final list slot; any parameter added after it would
                        // break this read.
                        item.Id = int.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                    }
                    
                }
                return listFCSTul;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "JogVCSTulFrissites", "Hiba a vendég csoport tulajdonságainak frissítésekor", parameterList);
            }
        }
    }
}
