/*
 * Writes a log row for each SMS: one table for messages to a user, one for messages to a device,
 * and one for messages a device received. Each method cuts the phone number and the text to 250
 * characters, stamps the row with DateTimeServer.Instance.DTNow and runs a single INSERT. None of
 * them begins, commits or rolls back a transaction itself. Failures are rethrown through
 * _exceptionHandling together with the parameter list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Only inserts rows; no method here reads them back.
    /// </summary>
    public class KuldottSMSFelhasznalonakRepository : ARepository
    {
        public KuldottSMSFelhasznalonakRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Logs an SMS addressed to a user. eszkozId is the device id, stored in eszkoz_id. The
        /// user's Telefonszam at call time is stored in the row.
        /// </summary>
        public void KuldottSMSFelhasznalonakRegisztracio(uint eszkozId, DBFelhasznalo felhasznalo, string smsUzenet)
        {
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            try
            {
                _log.Info("Küldött SMS felhasználó regisztráció;  telefonszám: {0}, smsÜzenet: {1}, Felhasználó: {2}", felhasznalo.Telefonszam, smsUzenet, felhasznalo.ToString());

                pl.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                pl.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", felhasznalo.Id));
                // The number and the message are cut to 250 characters, so a 300-character message
                // stores its first 250. A null number or message throws here and surfaces through
                // the catch.
                pl.Add(_dataProvider.CreateDataParameter("@par_telefonszam", felhasznalo.Telefonszam.Substring(0, Math.Min(felhasznalo.Telefonszam.Length, 250))));
                pl.Add(_dataProvider.CreateDataParameter("@par_sms_uzenet", smsUzenet.Substring(0, Math.Min(smsUzenet.Length, 250))));
                pl.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                string sql = string.Format("INSERT INTO kuldott_sms_felhasznalo(eszkoz_id, felhasznalo_id, telefonszam, sms_uzenet, datum_ido) VALUES (@par_eszkoz_id, @par_felhasznalo_id, @par_telefonszam, " +
                " @par_sms_uzenet, @par_datum_ido)");

                _dataProvider.ExecuteCommand(sql, pl);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KuldottSMSFelhasznalonakRegisztracio", "Hiba a KuldottSMSFelhasznalo regisztrációjakor", pl);
            }
        }

        /// <summary>
        /// Logs an SMS addressed to another device. celEszkoz supplies the target id and its
        /// current phone number; eszkozId goes to eszkoz_id.
        /// </summary>
        public void KuldottSMSEszkozRegisztracio(uint eszkozId, DBDevice celEszkoz, string smsUzenet)
        {
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            try
            {
                _log.Info("Küldött SMS eszköznek regisztráció;  telefonszám: {0}, smsÜzenet: {1}, eszközId: {2}, eszközNév: {3}", 
                    celEszkoz.Telefonszam, smsUzenet, celEszkoz.Id, celEszkoz.Nev);

                pl.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                pl.Add(_dataProvider.CreateDataParameter("@par_cel_eszkoz_id", celEszkoz.Id));
                pl.Add(_dataProvider.CreateDataParameter("@par_telefonszam", celEszkoz.Telefonszam.Substring(0, Math.Min(celEszkoz.Telefonszam.Length, 250))));
                pl.Add(_dataProvider.CreateDataParameter("@par_sms_uzenet", smsUzenet.Substring(0, Math.Min(smsUzenet.Length, 250))));
                pl.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                string sql = string.Format("INSERT INTO kuldott_sms_eszkoz(eszkoz_id, cel_eszkoz_id, telefonszam, sms_uzenet, datum_ido) VALUES (@par_eszkoz_id, @par_cel_eszkoz_id, @par_telefonszam, " +
                " @par_sms_uzenet, @par_datum_ido)");

                _dataProvider.ExecuteCommand(sql, pl);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KuldottSMSEszkozRegisztracio", "Hiba a KuldottSMSEszkoz regisztrációjakor", pl);
            }
        }

        /// <summary>
        /// Logs a received SMS. Only the device id and the raw sender number are stored, with no
        /// user or target device.
        /// </summary>
        public void FogadottSMSRegisztracio(uint eszkozId, string telefonszam, string smsUzenet)
        {
            List<IDbDataParameter> pl = new List<IDbDataParameter>();
            try
            {
                _log.Info("Fogadott SMS regisztráció;  telefonszám: {0}, smsÜzenet: {1}", telefonszam, smsUzenet);

                pl.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                // The same 250-character cut and timestamp rule apply as in the sent-message
                // methods.
                pl.Add(_dataProvider.CreateDataParameter("@par_telefonszam", telefonszam.Substring(0, Math.Min(telefonszam.Length, 250))));
                pl.Add(_dataProvider.CreateDataParameter("@par_sms_uzenet", smsUzenet.Substring(0, Math.Min(smsUzenet.Length, 250))));
                pl.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));

                string sql = string.Format("INSERT INTO fogadott_sms(eszkoz_id, telefonszam, sms_uzenet, datum_ido) VALUES (@par_eszkoz_id, @par_telefonszam, " +
                " @par_sms_uzenet, @par_datum_ido)");

                _dataProvider.ExecuteCommand(sql, pl);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FogadottSMSRegisztracio", "Hiba a FogadottSMS regisztrációjakor", pl);
            }
        }
    }
}
