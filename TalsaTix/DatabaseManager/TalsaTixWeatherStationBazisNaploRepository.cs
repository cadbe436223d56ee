/*
 * Inserts log records carrying status, error, alarm, GSM, GPS and LoRa radio readings into a
 * per-device Firebird table and returns the new row id. NaploRegisztracio binds the entity's
 * fields as named parameters and appends an Int64 return-value parameter last. It then runs an
 * INSERT ... RETURNING id through the inherited _dataProvider and parses that last parameter into
 * entity.Id and the response. Failures are passed with the parameter list to _exceptionHandling,
 * and the exception it returns is thrown.
 */
using FirebirdSql.Data.FirebirdClient;

using System;
using System.Data;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;

namespace TalsaTix.DatabaseManager
{
    public class TalsaTixWeatherStationBazisNaploRepository : ARepository
    {
        public TalsaTixWeatherStationBazisNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Writes one log row for device eszkozId. entity.Id is overwritten with the new id, which
        /// is also returned in the response.
        /// </summary>
        public EntityDBOperationResponse NaploRegisztracio(uint eszkozId, TalsaTixWeatherStationBazisDBNaploRekord entity)
        {
            // Kept outside the try so the catch can pass it to _exceptionHandling.
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                _log.Debug("NaploRegisztracio");
                // Uses the same ESZKOZ_NAPLO_ prefix as the BSSD repository, e.g. eszkozId 5 gives
                // ESZKOZ_NAPLO_5. The device's table must therefore have the columns listed in the
                // insert below.
                string tablename = string.Format("ESZKOZ_NAPLO_{0}", eszkozId);

                parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_statusz_bitek", entity.Allapot));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_hiba_byte", entity.Hiba));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_riasztas_bitek", entity.Riasztas));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gsm_statusz", entity.GSMStatusz));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gsm_terero", entity.GSMTerero));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gps_sebesseg", entity.GPSSebesseg));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gps_muholdak_szama", entity.GPSMuholdakSzama));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gps_szelesseg", entity.GPSSzelesseg));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gps_hosszusag", entity.GPSHosszusag));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_lora_pktrssi", entity.LoraPktRssi));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_lora_currentrssi", entity.LoraCurrentRssi));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_lora_snr", entity.LoraSnr));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_beaconlost", entity.BeaconLost));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_radio_on_time", entity.RadioOnTime));
                
                // Must remain the last entry, because the id is read from index Count - 1 after
                // the insert.
                parameterList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                string sql = string.Format("INSERT INTO {0} (datum_ido, log_tipus, statusz_bitek, hiba_byte, riasztas_bitek, gsm_statusz, gsm_terero, gps_sebesseg," +
                                                        " gps_muholdak_szama, gps_szelesseg, gps_hosszusag, lora_pktrssi, lora_currentrssi, lora_snr, beaconlost, radio_on_time)" +
                                                        " VALUES (@par_datum_ido, @par_log_tipus, @par_statusz_bitek, @par_hiba_byte, @par_riasztas_bitek, @par_gsm_statusz, @par_gsm_terero, @par_gps_sebesseg," +
                                                        " @par_gps_muholdak_szama, @par_gps_szelesseg, @par_gps_hosszusag, @par_lora_pktrssi, @par_lora_currentrssi, @par_lora_snr, @par_beaconlost," +
                                                        " @par_radio_on_time) returning id"
                                                        , tablename);
                _dataProvider.ExecuteCommand(sql, parameterList);
                // A missing returned id, or one outside 0..4294967295, makes this conversion
                // throw, and the catch wraps it like any database error.
                entity.Id = uint.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                response.Id = entity.Id;
                return response;
            }
            catch (Exception ex) { throw _exceptionHandling(ex, "NaploRegisztracio", "Hiba a napló regisztrációjakor", parameterList); }
        }
    }
}
