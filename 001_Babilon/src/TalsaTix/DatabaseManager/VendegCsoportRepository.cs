/*
 * Inserts, updates, deletes and reads guest groups in the vendeg_csoport table, keeping their
 * property rights, working-time template link, device-group rights and an event-log entry in step.
 * The three write methods share one pattern. Each joins a transaction already open on
 * _dataProvider or opens its own, then runs its SQL and calls the related repositories built from
 * the same _ri. Each then registers an event and commits only if it opened the transaction; on any
 * exception it rolls back under the same condition and rethrows the result of _exceptionHandling.
 * The read methods return only groups whose csatolo_id is in the current user's list from
 * GetCsatoloIdList.
 */
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TalsaTix.DatabaseManager
{
    public class VendegCsoportRepository : ARepository
    {
        public VendegCsoportRepository(IRepositoryInfo ri) : base(ri)
        { }


        /// <summary>
        /// Inserts the group first, because every later step (relation rows, device-group rights,
        /// event) needs the id the insert returns. Deleted properties are removed before the
        /// property rights are refreshed.
        /// </summary>
        public EntityDBOperationResponse VendegCsoportRegisztracio(DBVendegCsoport entity, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, bool isCsoportosJog)
        {
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            // Declared outside the try so the catch block can tell whether this call owns the
            // transaction and may roll it back.
            bool openTransaction = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                // When a caller already holds a transaction, this method neither begins, commits
                // nor rolls back, so its work succeeds or fails together with the caller's.
                openTransaction = _dataProvider.IsTransactionOpen;
                if (!openTransaction)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Vendég Csoport Regisztracio;  vendég csoport név: {0}", entity.Nev);

                // Name and comment are cut to the column limits before binding; a 300-character
                // name is stored as its first 250 characters, while a shorter one passes
                // unchanged.
                parList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                parList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                parList.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));

                parList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // A new row starts with d and s at 0; the read queries here treat d = 0 as a live
                // row, and the property query also requires s = 0 on properties.
                parList.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                parList.Add(_dataProvider.CreateDataParameter("@par_s", 0));

                // This parameter receives the id produced by "returning id", and it must stay the
                // last one added because the id is read back from the end of parList.
                parList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));
                string com = string.Format("INSERT INTO vendeg_csoport (nev, megjegyzes, csatolo_id, datum_ido, d, s) VALUES (@par_nev, @par_megjegyzes, @par_csatolo_id, @par_datum_ido, @par_d, @par_s) returning id");
                _dataProvider.ExecuteCommand(com, parList);

                TulajdonsagRepository tulr = new TulajdonsagRepository(_ri);

                JogVCSTulRepository jrep = new JogVCSTulRepository(_ri);
                RelVendegCsoportMunkaidoSablonRepository relManager = new RelVendegCsoportMunkaidoSablonRepository(_ri);
                JogEszkozCsoportVendegCsoportRepository jrepCs = new JogEszkozCsoportVendegCsoportRepository(_ri);


                // Reads the return-value parameter after ExecuteCommand has filled it and copies
                // it into both the entity and the response.
                entity.Id = int.Parse(parList[parList.Count - 1].Value.ToString());
                resp.Id = entity.Id;
                foreach (DBTulajdonsag o in torolt)
                {
                    tulr.TulajdonsagTorles(o);
                }


                foreach (DBVendegCsoportTulajdonsag jvcs in tulajdonsagok)
                {
                    jrep.JogVCSTulFrissites(entity, entity.TulajdonsagList, tulajdonsagok);
                }


                // A template id of 0 or less means no template, so no relation row is written.
                if (entity.MunkaidoSablonId > 0)
                {
                    DBRelVendegCsoportMunkaidoSablon relVC = new DBRelVendegCsoportMunkaidoSablon();
                    relVC.VendegCsoportId = entity.Id;
                    relVC.MunkaidoSablonId = entity.MunkaidoSablonId;
                    relManager.RelVendegCsoportMunkaidoSablonRegisztracio(relVC);
                }

                // Each device-group right is re-pointed at the newly created group before it is
                // saved, since the caller could not know the id earlier.
                if (isCsoportosJog)
                {
                    foreach (VWJogEszkozCsoportVendegCsoport item in listJog)
                    {
                        item.JogEszkozCsoportVendegCsoport.VendegCsoportId = entity.Id;
                        jrepCs.JogEszkozCsoportVendegCsoportFrissites(item.JogEszkozCsoportVendegCsoport);
                    }
                }


                EsemenyRepository er = new EsemenyRepository(_ri);
                // The event stores the full text form of the new group, cut to 1000 characters,
                // with an empty "after" field.
                er.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegCsoportFelvetel, "", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));


                //Adatok mentése és a tranzakció zárása
                if (!openTransaction)
                    _dataProvider.Commit();

                return resp;
            }
            catch (Exception ex)
            {
                // Hiba: a tranzakciciót visszagörgetjük, ha mi nyitottuk
                if (!openTransaction)
                    _dataProvider.Rollback();

                // Hiba objektum előállítása és visszatérés a hívóval
                throw _exceptionHandling(ex, "VendegCsoportRegisztracio", "Hiba a vendég csoport regisztrációjakor", parList);
            }
        }

        /// <summary>
        /// Updates name, comment and csatolo on the group row, then brings its dependent data in
        /// line. originalEntity is used only to detect a template change and for the event's
        /// before-image.
        /// </summary>
        public EntityDBOperationResponse VendegCsoportFrissites(DBVendegCsoport originalEntity, DBVendegCsoport entity, List<DBVendegCsoportTulajdonsag> tulajdonsagok, List<DBTulajdonsag> torolt, List<VWJogEszkozCsoportVendegCsoport> listJog, bool isCsoportosJog)
        {
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            bool openTransaction = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                // The response id is known up front here, unlike the insert, because the group
                // already exists.
                resp.Id = entity.Id;
                openTransaction = _dataProvider.IsTransactionOpen;
                if (!openTransaction)
                    _dataProvider.BeginTransaction(true);

                _log.Info("Vendég csoport Frissités; id: {0}", entity.Id);

                parList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                parList.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                parList.Add(_dataProvider.CreateDataParameter("@par_csatolo_id", entity.Csatolo.Id));

                // Only nev, megjegyzes and csatolo_id are written; d, s and datum_ido keep their
                // stored values.
                string com = string.Format("update vendeg_csoport t1 set t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.csatolo_id = @par_csatolo_id where t1.id = @par_id");
                _dataProvider.ExecuteCommand(com, parList);

                TulajdonsagRepository tulr = new TulajdonsagRepository(_ri);
                JogVCSTulRepository jrep = new JogVCSTulRepository(_ri);
                RelVendegCsoportMunkaidoSablonRepository relManager = new RelVendegCsoportMunkaidoSablonRepository(_ri);
                JogEszkozCsoportVendegCsoportRepository jrepCs = new JogEszkozCsoportVendegCsoportRepository(_ri);

                foreach (DBTulajdonsag o in torolt)
                {
                    tulr.TulajdonsagTorles(o);
                }

                jrep.JogVCSTulFrissites(entity, entity.TulajdonsagList, tulajdonsagok);


                // On a template change, every existing template relation of the group is removed
                // first, so at most the new one remains. Changing from 3 to 0 removes the old link
                // and, because of the next check, adds none.
                if (entity.MunkaidoSablonId != originalEntity.MunkaidoSablonId)
                    relManager.RelVendegCsoportMunkaidoSablonOsszesTorles(entity.Id);

                // A new relation is written only when the template changed and the new id is
                // positive; an unchanged template leaves its relation row untouched.
                if (entity.MunkaidoSablonId != originalEntity.MunkaidoSablonId && entity.MunkaidoSablonId > 0)
                {
                    DBRelVendegCsoportMunkaidoSablon relVC = new DBRelVendegCsoportMunkaidoSablon();
                    relVC.VendegCsoportId = entity.Id;
                    relVC.MunkaidoSablonId = entity.MunkaidoSablonId;
                    relManager.RelVendegCsoportMunkaidoSablonRegisztracio(relVC);
                }

                if (isCsoportosJog)
                {
                    foreach (VWJogEszkozCsoportVendegCsoport item in listJog)
                    {
                        // Unlike the insert, the items keep whatever VendegCsoportId they already
                        // carry.
                        jrepCs.JogEszkozCsoportVendegCsoportFrissites(item.JogEszkozCsoportVendegCsoport);
                    }
                }

                EsemenyRepository er = new EsemenyRepository(_ri);
                // The event records the group's text form before and after the change, each cut to
                // 1000 characters.
                er.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegCsoportFrissites, "", (uint)entity.Id, CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));


                //Adatok mentése és a tranzakció zárása
                if (!openTransaction)
                    _dataProvider.Commit();

                return resp;
            }
            catch (Exception ex)
            {
                // Hiba: a tranzakciciót visszagörgetjük, ha mi nyitottuk
                if (!openTransaction)
                    _dataProvider.Rollback();

                // Hiba objektum előállítása és visszatérés a hívóval
                throw _exceptionHandling(ex, "VendegCsoportFrissites", "Hiba a vendég csoport frissítésekor", parList);
            }
        }

        /// <summary>
        /// Deletion is left to the sp_d_vendeg_csoport stored procedure, which reports its outcome
        /// as an ERROR code in its first result row instead of throwing.
        /// </summary>
        public EntityDBOperationResponse VendegCsoportTorles(DBVendegCsoport entity)
        {
            // Paraméter tömb helye
            List<IDbDataParameter> parList = new List<IDbDataParameter>();
            bool openTransaction = false;
            try
            {
                EntityDBOperationResponse resp = new EntityDBOperationResponse();
                resp.Id = entity.Id;
                openTransaction = _dataProvider.IsTransactionOpen;
                if (!openTransaction)
                    _dataProvider.BeginTransaction(true);

                // Vendég csoport törlése
                _log.Info("Vendég csoport törlése; vendeg_csoport_id: {0}", entity.Id);
                // paraméterek hozzáfűzése a listához
                parList.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                // The current server time is passed along with the id.
                DataTable dtTable = _dataProvider.ReadDataTable("sp_d_vendeg_csoport", parList, CommandType.StoredProcedure);
                
                // Reads the code from the first row; an empty result makes Rows[0] throw, which
                // ends in the rollback path.
                int retVal = int.Parse(dtTable.Rows[0]["ERROR"].ToString());
                resp.Error = retVal;
                // Only code 0 produces an event. Codes 1 to 3 get a reason text, and any other
                // code leaves Message unset, so callers should check Error rather than Message.
                if (retVal == 0)
                {
                    resp.Message = "Vendég csoport törlése sikeres!";
                    // Esemény
                    EsemenyRepository er = new EsemenyRepository(_ri);
                    er.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.VendegCsoportTorles, "Vendég csoport törlése", (uint)entity.Id, CutString(entity.ToStringAll(), 1000), "", 0));
                }
                else if (retVal == 1) { resp.Message = "Vendég csoport törlése sikertelen! Ez a vendég csoport nem létezik az adatbázisban!"; }
                else if (retVal == 2) { resp.Message = "Vendég csoport törlése sikertelen! Rendszer vendég csoport nem törölhető!"; }
                else if (retVal == 3) { resp.Message = "Vendég csoport törlése sikertelen! Létezik olyan vendég, aki ebbe a csoportba tartozik!"; }

                // The transaction is committed whatever the code, because a refused delete is a
                // normal outcome, not an exception.
                if (!openTransaction)
                    _dataProvider.Commit();
                return resp;
            }
            catch (Exception e)
            {
                if (!openTransaction)
                    _dataProvider.Rollback();
                throw _exceptionHandling(e, "VendegCsoportTorles", "Hiba a felhasználó csoport törlésekor", parList);
            }
        }

        /// <summary>
        /// Returns the live groups visible to the current user, keyed by group id, in ascending id
        /// order.
        /// </summary>
        public ObservableDictionary<int, DBVendegCsoport> VendegCsoportOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<int, DBVendegCsoport> odVENDEGCSOPORT = new ObservableDictionary<int, DBVendegCsoport>();
                _log.Info("Vendég csoportok lekérdezése.");
                // Csoportok lekérdezése
                string com = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.csatolo_id, t2.nev as csatolo_nev FROM vendeg_csoport t1  INNER JOIN csatolo t2 on (t1.csatolo_id = t2.id)   WHERE ((t1.d = 0) and (t1.id > 0) and t1.csatolo_id in ({0})) ORDER BY t1.id asc", _felhasznalo.GetCsatoloIdList());
                DataTable dtTable = _dataProvider.ReadDataTable(com);

                foreach (DataRow row in dtTable.Rows)
                {
                    DBVendegCsoport p = new DBVendegCsoport(row);
                    odVENDEGCSOPORT.Add(p.Id, p);
                }
                return odVENDEGCSOPORT;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegCsoportOsszesLekerdezes", "Hiba a felhasználó csoportok lekérdezésekor", null);
            }
        }


        /// <summary>
        /// Returns groups whose verzio is greater than the given value, including deleted ones, so
        /// a caller can apply changes since its last known version.
        /// </summary>
        public List<DBVendegCsoport> VendegCsoportLekerdezes(uint verzio)
        {
            try
            {
                List<DBVendegCsoport> temp = new List<DBVendegCsoport>();
                // Without a current user there is no csatolo list to filter on, so an empty list
                // is returned instead of querying.
                if (_felhasznalo == null)
                    return temp;
                _log.Info("Vendég csoportok lekérdezése.");
                // Csoportok lekérdezése
                string com = string.Format("SELECT t1.id, t1.nev, t1.megjegyzes, t1.d, t1.verzio, t1.csatolo_id, t2.nev as csatolo_nev FROM vendeg_csoport t1  INNER JOIN csatolo t2 on (t1.csatolo_id = t2.id)  WHERE ((t1.id > 0) and t1.verzio > {0} and t1.csatolo_id in ({1})) ORDER BY t1.id asc", verzio, _felhasznalo.GetCsatoloIdList());
                DataTable dtTable = _dataProvider.ReadDataTable(com);

                foreach (DataRow row in dtTable.Rows)
                {
                    DBVendegCsoport p = new DBVendegCsoport(row);
                    // Marks each group as deleted or not from its row, which lets the caller drop
                    // groups it already holds.
                    p.SetIsDeletedFromRow(row);
                    temp.Add(p);
                }
                return temp;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegCsoportLekerdezes", "Hiba a felhasználó csoportok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the group's live property rights, keyed by tulajdonsag_id, and requires the
        /// property itself to be live (d = 0, s = 0).
        /// </summary>
        public Dictionary<int, DBVendegCsoportTulajdonsag> VendegCsoportTulajdonsagLekerdezes(DBVendegCsoport vendegCsoport)
        {
            try
            {
                _log.Info("Vendég csoportok tulajdonságok lekérdezése. Vendég csoport id: {0}", vendegCsoport.Id);
                Dictionary<int, DBVendegCsoportTulajdonsag> tulajdonsagok = new Dictionary<int, DBVendegCsoportTulajdonsag>();

                string com = string.Format("select t1.id, t1.tulajdonsag_id, t1.jog, t2.nev as tulajdonsag_nev, t2.megjegyzes as tulajdonsag_megjegyzes  from jog_vcs_tul t1 inner join tulajdonsag t2 on (t1.tulajdonsag_id = t2.id)  where ((t1.vendeg_csoport_id = {0}) and (t1.d = 0) and (t2.d = 0) and (t2.s = 0)) ORDER BY t1.id ", vendegCsoport.Id);
                DataTable dtTable = _dataProvider.ReadDataTable(com);

                // The group's own TulajdonsagList is emptied here; the rows read are returned only
                // in the dictionary.
                vendegCsoport.TulajdonsagList.Clear();

                foreach (DataRow row in dtTable.Rows)
                {
                    // Keyed by property id, not by row id; two rights rows for the same property
                    // make Dictionary.Add throw, which is rethrown through _exceptionHandling.
                    int id = int.Parse(row["tulajdonsag_id"].ToString());
                    tulajdonsagok.Add(id, new DBVendegCsoportTulajdonsag(row));
                }
                return tulajdonsagok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "VendegCsoportTulajdonsagLekerdezes", "Hiba a vendég csoport tulajdonságok lekérdezésekor", null);
            }
        }

    }
}
