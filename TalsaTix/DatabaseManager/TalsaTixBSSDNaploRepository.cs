/*
 * Writes device log records into per-device Firebird tables and hands back the new row id. Each
 * method builds a table name from the device id, fills a parameter list from the entity's
 * properties, appends an Int64 return-value parameter last, and runs a parameterised INSERT ...
 * RETURNING id through the inherited _dataProvider. The id is then parsed from that last
 * parameter, written back onto the entity and copied into the response. Any exception, including a
 * failed parse, goes with the parameter list to _exceptionHandling, and the exception it returns
 * is thrown.
 */
using FirebirdSql.Data.FirebirdClient;

using System;
using System.Data;
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixBSSD;


namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Handles two kinds of per-device log table: ESZKOZ_NAPLO_ tables for regular records and
    /// ESZKOZ_NAPLO_SPEC_ tables for spec records. Both are reached through the ARepository base
    /// members _dataProvider, _log and _exceptionHandling.
    /// </summary>
    public class TalsaTixBSSDNaploRepository : ARepository
    {
        /// <summary>
        /// Holds no state of its own; ri goes straight to the ARepository constructor.
        /// </summary>
        public TalsaTixBSSDNaploRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        /// <summary>
        /// Inserts one regular log row for device eszkozId and returns its new id. As a side
        /// effect, entity.Id is overwritten with the same value, so a caller holding the entity
        /// sees the stored id without reading the response.
        /// </summary>
        public EntityDBOperationResponse NaploRegisztracio(uint eszkozId, TalsaTixBSSDDBNaploRekord entity)
        {
            // Created before the try so the catch can hand the parameters to _exceptionHandling.
            // If a failure happens midway, that list holds only the parameters added up to that
            // point.
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                _log.Debug("NaploRegisztracio");
                // The table is chosen per device by suffixing the id, e.g. eszkozId 17 gives
                // ESZKOZ_NAPLO_17. The name is formatted into the SQL text because a table name
                // cannot be bound as a parameter. Since eszkozId is a uint, only decimal digits
                // are appended.
                string tablename = string.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                // Each @par_ name below must match a placeholder in the VALUES clause exactly,
                // spelling included. Adding a field means adding it to this list, the column list
                // and the VALUES list together, with the column and its placeholder at the same
                // position in their lists.
                parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_input_riaszras", entity.AlertInput));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_riasztas", entity.AlertDsTemp));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sht_paratartalom_riasztas", entity.AlertShtHum));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sht_homerseklet_riasztas", entity.AlertShtTemp));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ajto_nyitas_riasztas", entity.AlertDoor));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ping_riasztas", entity.AlertPing));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_charge_error_riasztas", entity.AlertChargeError));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_power_error_riasztas", entity.AlertPowerError));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_hiba", entity.ErrorDs));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_hiba", entity.ErrorOrno));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_rtc_hiba", entity.ErrorRtc));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_eeprom_hiba", entity.ErrorEeprom));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_flash_hiba", entity.ErrorFlash));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sts_hiba", entity.ErrorSts));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sht_hiba", entity.ErrorSht));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_tavolsagmero_hiba", entity.ErrorDistance));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_input_allapot_bitek", entity.StateInput));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_output_allapot_bitek", entity.StateOutput));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sht_enabled", entity.StateShtEnabled));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_enabled", entity.StateDsEnabled));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_modulok_meglete", entity.StateOrwe514ActiveModules));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_input_riasztas", entity.UnacknowledgedAlertInput));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_ds_homerseklet_riasztas", entity.UnacknowledgedAlertDsTemp));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_sht_paratartalom_riasztas", entity.UnacknowledgedAlertShtHum));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_sht_homerseklet_riasztas", entity.UnacknowledgedAlertShtTemp));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_ajto_nyitas_riasztas", entity.UnacknowledgedAlertDoor));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_ping_riasztas", entity.UnacknowledgedAlertPing));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_charge_riasztas", entity.UnacknowledgedAlertChargeError));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_una_power_riasztas", entity.UnacknowledgedAlertPowerError));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_lan_tcp_allapot_bitek", entity.Ch0Status));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_lan_udp_allapot_bitek", entity.Ch1Status));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_lan_uhttpd_allapot_bitek", entity.Ch2Status));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gsm_terero", entity.GsmSignal));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_gsm_statusz", entity.GsmReady));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ajto_tavolsag", entity.Distance));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_tapfeszultseg", entity.Vin));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_akku_szint_szazalek", entity.Battery));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_mcu_homerseklet", entity.McuTemp));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sts_szenzor_homerseklet", entity.Sts));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sht_homerseklet", entity.ShtTemp));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_sht_paratartalom", entity.ShtHum));
                // DsTemp1 to DsTemp8 fill ds_homerseklet_1 to ds_homerseklet_8 one to one by
                // number; the eight orno_aramerosseg parameters below pair with OrnoActivePower1
                // to 8 the same way.
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_1", entity.DsTemp1));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_2", entity.DsTemp2));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_3", entity.DsTemp3));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_4", entity.DsTemp4));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_5", entity.DsTemp5));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_6", entity.DsTemp6));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_7", entity.DsTemp7));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_ds_homerseklet_8", entity.DsTemp8));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_1", entity.OrnoActivePower1));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_2", entity.OrnoActivePower2));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_3", entity.OrnoActivePower3));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_4", entity.OrnoActivePower4));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_5", entity.OrnoActivePower5));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_6", entity.OrnoActivePower6));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_7", entity.OrnoActivePower7));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_orno_aramerosseg_8", entity.OrnoActivePower8));
                // Must stay the last parameter added, because the id is read back by index Count -
                // 1 after the insert; any parameter appended after this one would be parsed as the
                // id instead. It is typed Int64 with ReturnValue direction, starts at 0, and is
                // expected to receive the value from the statement's RETURNING id.
                parameterList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                // The RETURNING id clause gives back the id column of the inserted row, so no
                // separate query is needed to learn it. The column list and the VALUES list follow
                // the same order.
                string sql = string.Format("INSERT INTO {0} (datum_ido, log_tipus," +
                                                        " input_riaszras, ds_homerseklet_riasztas, sht_paratartalom_riasztas, sht_homerseklet_riasztas, ajto_nyitas_riasztas, ping_riasztas, charge_error_riasztas, power_error_riasztas," +
                                                        " ds_homerseklet_hiba, orno_hiba, rtc_hiba, eeprom_hiba, flash_hiba, sts_hiba, sht_hiba, tavolsagmero_hiba," +
                                                        " input_allapot_bitek, output_allapot_bitek, sht_enabled, ds_enabled, orno_modulok_meglete," +
                                                        " una_input_riasztas, una_ds_homerseklet_riasztas, una_sht_paratartalom_riasztas, una_sht_homerseklet_riasztas, una_ajto_nyitas_riasztas, una_ping_riasztas, una_charge_riasztas, una_power_riasztas," +
                                                        " lan_tcp_allapot_bitek, lan_udp_allapot_bitek, lan_uhttpd_allapot_bitek, gsm_terero, gsm_statusz," +
                                                        " ajto_tavolsag, tapfeszultseg, akku_szint_szazalek, mcu_homerseklet, sts_szenzor_homerseklet, sht_homerseklet, sht_paratartalom, ds_homerseklet_1, ds_homerseklet_2, ds_homerseklet_3, ds_homerseklet_4, ds_homerseklet_5, ds_homerseklet_6, ds_homerseklet_7, ds_homerseklet_8, orno_aramerosseg_1, orno_aramerosseg_2, orno_aramerosseg_3, orno_aramerosseg_4, orno_aramerosseg_5, orno_aramerosseg_6, orno_aramerosseg_7, orno_aramerosseg_8)" +
                                                        " VALUES (@par_datum_ido, @par_log_tipus," +
                                                        " @par_input_riaszras, @par_ds_homerseklet_riasztas, @par_sht_paratartalom_riasztas, @par_sht_homerseklet_riasztas, @par_ajto_nyitas_riasztas, @par_ping_riasztas, @par_charge_error_riasztas, @par_power_error_riasztas," +
                                                        " @par_ds_homerseklet_hiba, @par_orno_hiba, @par_rtc_hiba, @par_eeprom_hiba, @par_flash_hiba, @par_sts_hiba, @par_sht_hiba, @par_tavolsagmero_hiba," +
                                                        " @par_input_allapot_bitek, @par_output_allapot_bitek, @par_sht_enabled, @par_ds_enabled, @par_orno_modulok_meglete," +
                                                        " @par_una_input_riasztas, @par_una_ds_homerseklet_riasztas, @par_una_sht_paratartalom_riasztas, @par_una_sht_homerseklet_riasztas, @par_una_ajto_nyitas_riasztas, @par_una_ping_riasztas, @par_una_charge_riasztas, @par_una_power_riasztas," +
                                                        " @par_lan_tcp_allapot_bitek, @par_lan_udp_allapot_bitek, @par_lan_uhttpd_allapot_bitek, @par_gsm_terero, @par_gsm_statusz," +
                                                        " @par_ajto_tavolsag, @par_tapfeszultseg, @par_akku_szint_szazalek, @par_mcu_homerseklet, @par_sts_szenzor_homerseklet, @par_sht_homerseklet, @par_sht_paratartalom, @par_ds_homerseklet_1, @par_ds_homerseklet_2, @par_ds_homerseklet_3, @par_ds_homerseklet_4, @par_ds_homerseklet_5, @par_ds_homerseklet_6, @par_ds_homerseklet_7, @par_ds_homerseklet_8, @par_orno_aramerosseg_1, @par_orno_aramerosseg_2, @par_orno_aramerosseg_3, @par_orno_aramerosseg_4, @par_orno_aramerosseg_5, @par_orno_aramerosseg_6, @par_orno_aramerosseg_7, @par_orno_aramerosseg_8)" +
                                                        " returning id"
                                                        , tablename);
                // Runs the insert; a database error surfaces as an exception in the catch, so the
                // id handling below runs only after a successful insert.
                _dataProvider.ExecuteCommand(sql, parameterList);
                // Converts the returned id through its string form, e.g. a returned Int64 value
                // 1234 becomes "1234" and then 1234u. A missing value, or one outside
                // 0..4294967295, makes this line throw, and that exception is handled by the catch
                // like a database error.
                entity.Id = uint.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                // Only Id is set on the response here.
                response.Id = entity.Id;
                return response;
            }
            catch (Exception ex) { throw _exceptionHandling(ex, "NaploRegisztracio", "Hiba a napló regisztrációjakor", parameterList); }
        }

        /// <summary>
        /// BSSD spec log regisztrálása.
        /// </summary>
        public EntityDBOperationResponse NaploSpecRegisztracio(uint eszkozId, DBNaploRekordSpec entity)
        {
            // Declared outside the try for the same reason as in NaploRegisztracio: the catch
            // passes it to _exceptionHandling.
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                _log.Debug("NaploSpecRegisztracio");
                // Spec records go to their own per-device table, e.g. eszkozId 17 gives
                // ESZKOZ_NAPLO_SPEC_17. That table receives a timestamp, a log type and a single
                // string column.
                string tablename = string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);

                parameterList.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                parameterList.Add(_dataProvider.CreateDataParameter("@par_adat_string", entity.AdatString));

                // Again appended last, because the id is read from index Count - 1 after the
                // insert.
                parameterList.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                string sql = string.Format("INSERT INTO {0} (datum_ido, log_tipus, adat_string) VALUES (@par_datum_ido, @par_log_tipus, @par_adat_string) returning id", tablename);
                _dataProvider.ExecuteCommand(sql, parameterList);
                // Same conversion as the regular insert. The returned value goes through its
                // string form into a uint, and a missing or out-of-range value throws into the
                // catch.
                entity.Id = uint.Parse(parameterList[parameterList.Count - 1].Value.ToString());
                response.Id = entity.Id;
                return response;
            }
            catch (Exception ex) { throw _exceptionHandling(ex, "NaploRegisztracio", "Hiba a spec napló regisztrációjakor", parameterList); }
        }
    }
}
