/*
 * Stores and reads one weather station's log data in three tables named after the device id: a
 * status log (ESZKOZ_NAPLO_n), a measurement log (ESZKOZ_NAPLO_MERES_n) and a free-text spec log
 * (ESZKOZ_NAPLO_SPEC_n). Each insert method binds the record's fields as named parameters and
 * appends a ReturnValue parameter last. It then runs an INSERT ... returning id through
 * _dataProvider and copies the parsed id into both the entity and the response. Each query method
 * reads a half-open time range, optionally filtered by log type, and builds one record object per
 * returned row. The developer report calls all three queries and merges their results into one
 * list sorted by IDBLogComparer, and every failure is routed through _exceptionHandling and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.Interfaces;
using DBNaploRekord = TalsaTix.Devices.TalsaTixWeatherStationCommon.DBNaploRekord;


namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// TalsaTixWeatherStation CommonNaplo adatkezelő repository
    /// </summary>
    public class TalsaTixWeatherStationCommonNaploRepository : ARepository
    {
        /// <summary>
        /// The repository info is passed to ARepository unchanged. This class declares no fields of
        /// its own, so _log, _dataProvider and _exceptionHandling all come from the base.
        /// </summary>
        public TalsaTixWeatherStationCommonNaploRepository(IRepositoryInfo ri) : base(ri)
        {
        }
        #region Interface metodusok

        //*****************************************************************
        // Beszúrás
        ////

        /// <summary>
        /// Napló adat beszúrás
        /// IN: napló rekord obj
        /// OUT: a beszúrt rekord azonosítója
        /// </summary>
        public EntityDBOperationResponse NaploRegisztracio(UInt32 eszkozId, DBNaploRekord entity)
        {
            // The parameter list is declared outside the try so that the catch can pass the values
            // that were bound to the error handler.
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            // Parameter creation, SQL execution and id parsing all sit inside this try, so a
            // failure in any of them reaches the same handler and produces the same error text.
            try
            {
                // The response carries only the new id here.
                EntityDBOperationResponse result = new EntityDBOperationResponse();
                // The table name is built with string.Format because a table name cannot be bound
                // as a parameter. eszkozId is a UInt32, so only its decimal digits are appended;
                // device 5 writes ESZKOZ_NAPLO_5.
                _log.Debug("NaploRegisztracio");
                // create query
                string naploTabla = string.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                // Each value is referenced in the SQL below by this exact name, so renaming a
                // parameter here requires the same change in the VALUES list.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                // The entity and column names differ here: Allapot goes to statusz_bitek, Hiba to
                // hiba_byte and Riasztas to riasztas_bitek.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_statusz_bitek", entity.Allapot));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_hiba_byte", entity.Hiba));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_riasztas_bitek", entity.Riasztas));
                // The three Lora values map one to one onto the lora_ columns of the same name.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_lora_pktrssi", entity.LoraPktRssi));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_lora_currentrssi", entity.LoraCurrentRssi));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_lora_snr", entity.LoraSnr));

                // BeaconLost and RadioOnTime close the data parameters, matching the last two
                // columns of the INSERT.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_beaconlost", entity.BeaconLost));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_radio_on_time", entity.RadioOnTime));
                // The ReturnValue parameter must stay the last one added: the id is read back from
                // sqlParameters[Count - 1] after execution, so adding a parameter after it would
                // parse the wrong value.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                // The INSERT pairs columns with values by position, not by name, so the ten
                // columns and the ten placeholders must stay in the same order. Together with @id,
                // the list holds eleven parameters. The id read below relies on the provider
                // placing the value from "returning id" into the ReturnValue parameter.
                string sql = string.Format(
					"INSERT INTO {0} (datum_ido, log_tipus, statusz_bitek, hiba_byte, riasztas_bitek, " +
					" lora_pktrssi, lora_currentrssi, lora_snr, beaconlost, radio_on_time) " +
					" VALUES (@par_datum_ido, @par_log_tipus, @par_statusz_bitek, @par_hiba_byte, @par_riasztas_bitek, " +
					" @par_lora_pktrssi, @par_lora_currentrssi, @par_lora_snr, @par_beaconlost, " +
					" @par_radio_on_time) returning id", naploTabla);
                // The command both inserts the row and fills the ReturnValue parameter. No rows
                // are read back as a table.
                _dataProvider.ExecuteCommand(sql, sqlParameters);
                // The returned id arrives as Int64 and is converted through its string form; a
                // value above UInt32.MaxValue or a null makes Parse throw, which the catch below
                // turns into a registration error.
                entity.Id = UInt32.Parse(sqlParameters[sqlParameters.Count - 1].Value.ToString());
                // The entity is updated in place, so the caller's DBNaploRekord object and the
                // response hold the same id afterwards.
                result.Id = entity.Id;
                return result;
            }
            catch (Exception ex)
            {
                // sqlParameters holds whatever was added before the failure, so the handler sees
                // the parameters bound so far. The value returned by _exceptionHandling is thrown,
                // so on error the method never returns a response.
                throw _exceptionHandling(ex, "NaploRegisztracio", "Hiba a napló regisztrációjakor", sqlParameters);
            }
        }

        /// <summary>
        /// Writes the same status-log table as NaploRegisztracio, but also stores the four GPS
        /// columns. The log entry and the error text reuse the NaploRegisztracio name.
        /// </summary>
        public EntityDBOperationResponse NodeNaploRegisztracio(UInt32 eszkozId, DBNaploRekordNode entity)
        {
            // The parameter list is built the same way as in NaploRegisztracio, so the error
            // handler can receive it.
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            // As in NaploRegisztracio, every step from parameter creation to id parsing is covered
            // by one handler.
            try
            {
                // The response carries only the new id.
                EntityDBOperationResponse result = new EntityDBOperationResponse();
                _log.Debug("NaploRegisztracio");
                // create query
                string naploTabla = string.Format("ESZKOZ_NAPLO_{0}", eszkozId);
                // The five common status fields use the same entity-to-column mapping as
                // NaploRegisztracio.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_statusz_bitek", entity.Allapot));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_hiba_byte", entity.Hiba));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_riasztas_bitek", entity.Riasztas));
                
                // The four GPS values sit between the alarm bits and the Lora values. This matches
                // where the gps_ columns appear in the INSERT below.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_gps_sebesseg", entity.GPSSebesseg));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_gps_muholdak_szama", entity.GPSMuholdakSzama));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_gps_szelesseg", entity.GPSSzelesseg));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_gps_hosszusag", entity.GPSHosszusag));
                
                // From here on, the Lora and radio values match the ones in NaploRegisztracio.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_lora_pktrssi", entity.LoraPktRssi));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_lora_currentrssi", entity.LoraCurrentRssi));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_lora_snr", entity.LoraSnr));

                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_beaconlost", entity.BeaconLost));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_radio_on_time", entity.RadioOnTime));
                // Must remain the last parameter, because the generated id is read from the end of
                // the list.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                // There are fourteen columns, paired by position with fourteen placeholders.
                // Adding @id gives fifteen parameters in total. Any new field needs a parameter, a
                // column and a placeholder at matching positions.
                string sql = string.Format(
					"INSERT INTO {0} (datum_ido, log_tipus, statusz_bitek, hiba_byte, riasztas_bitek, " +
					" gps_sebesseg, gps_muholdak_szama, gps_szelesseg, gps_hosszusag, " +
					" lora_pktrssi, lora_currentrssi, lora_snr, beaconlost, radio_on_time) " +
					" VALUES (@par_datum_ido, @par_log_tipus, @par_statusz_bitek, @par_hiba_byte, @par_riasztas_bitek, " +
					" @par_gps_sebesseg, @par_gps_muholdak_szama, @par_gps_szelesseg, @par_gps_hosszusag, " +
					" @par_lora_pktrssi, @par_lora_currentrssi, @par_lora_snr, @par_beaconlost, " +
					" @par_radio_on_time) returning id", naploTabla);
                // This writes to the same ESZKOZ_NAPLO_n table as NaploRegisztracio, so that table
                // must have the gps_ columns for this insert to succeed.
                _dataProvider.ExecuteCommand(sql, sqlParameters);
                // Same read-back as in NaploRegisztracio: the last parameter holds the id from
                // "returning id".
                entity.Id = UInt32.Parse(sqlParameters[sqlParameters.Count - 1].Value.ToString());
                // The entity and the response receive the same id.
                result.Id = entity.Id;
                return result;
            }
            catch (Exception ex)
            {
                // The handler receives the parameters created before the failure, so the logged
                // values may be incomplete.
                throw _exceptionHandling(ex, "NaploRegisztracio", "Hiba a napló regisztrációjakor", sqlParameters);
            }
        }

        /// <summary>
        /// Mérés adat beszúrás
        /// IN: mérés rekord obj
        /// OUT: a beszúrt rekord azonosítója
        /// </summary>
        public EntityDBOperationResponse MeresRegisztracio(UInt32 eszkozId, DBNaploMeresRekord entity)
        {
            // Declared outside the try so the catch can pass the bound values to the error
            // handler.
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            // One handler covers parameter creation, the insert and the id parsing.
            try
            {
                EntityDBOperationResponse result = new EntityDBOperationResponse();
                // Rows go to ESZKOZ_NAPLO_MERES_n. Only datum_ido and log_tipus are shared with
                // the status log table.
                _log.Debug("MeresRegisztracio");

                // create query
                string naploTabla = string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId);
                // Time and log type come first, in the same order as the first two columns of the
                // INSERT.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));

                // Data1 to Data5 map to m_cr1000_data_1 to m_cr1000_data_5. Data35 is added
                // separately after the RTime values.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_data_1", entity.Data1));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_data_2", entity.Data2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_data_3", entity.Data3));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_data_4", entity.Data4));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_data_5", entity.Data5));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_battv", entity.BattV));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_ptemp_c", entity.PTemp_C));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_airtc", entity.AirTC));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rh", entity.RH));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_slrw", entity.SlrW));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_slrkj", entity.Slrkj));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_t107_c", entity.T107_C));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_lwmw", entity.LWmW));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_lwmdry", entity.LWMDry));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_lwmcon", entity.LWMCon));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_lwmwet", entity.LWMWet));
                // The VW and PA_uS values alternate by index (VW_1, PA_uS_1, VW_2 ...), and the
                // column list keeps the same interleaving.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_vw_1", entity.VW_1));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_pa_us_1", entity.PA_uS_1));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_vw_2", entity.VW_2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_pa_us_2", entity.PA_uS_2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_vw_3", entity.VW_3));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_pa_us_3", entity.PA_uS_3));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_ws_ms", entity.WS_ms));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_winddir", entity.WindDir));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rain_mm", entity.Rain_mm));
                // The nine RTime values are stored in index order, in the matching
                // m_cr1000_rtime_1..9 columns.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_1", entity.RTime_1));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_2", entity.RTime_2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_3", entity.RTime_3));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_4", entity.RTime_4));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_5", entity.RTime_5));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_6", entity.RTime_6));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_7", entity.RTime_7));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_8", entity.RTime_8));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rtime_9", entity.RTime_9));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_data_35", entity.Data35));
                // The sensor status and error values are stored in the same row as the readings,
                // under the m_szenzor_ columns rather than m_cr1000_.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_szenzor_allapot", entity.SzenzorAllapot));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_szenzor_hiba", entity.SzenzorHiba));

                // This second block adds the AirTC2, RH2 and Frost readings and a second pair of
                // sensor status and error values.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_airtc2", entity.AirTC2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_rh2", entity.RH2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_frost", entity.Frost));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_szenzor_allapot_2", entity.SzenzorAllapot2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_szenzor_hiba_2", entity.SzenzorHiba2));

                // The last block of readings. It must stay right before @id, because the id is
                // read from the final position.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_t107_c_2", entity.T107_C_2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_t107_c_3", entity.T107_C_3));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_wec_1", entity.WEC_1));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_wec_2", entity.WEC_2));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_wp_1", entity.WP_1));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_m_cr1000_wp_2", entity.WP_2));

                // Added after every data parameter because the id is read from the last position
                // of the list.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                // There are fifty columns, paired by position with fifty placeholders, and
                // fifty-one parameters including @id. Inserting a new measurement in the middle of
                // either list without the matching change in the other would shift every later
                // value into the wrong column.
                string sql = string.Format(
					"INSERT INTO {0} (datum_ido, log_tipus, m_cr1000_data_1, m_cr1000_data_2, m_cr1000_data_3, " +
					"m_cr1000_data_4, m_cr1000_data_5, m_cr1000_battv, " +
					" m_cr1000_ptemp_c, m_cr1000_airtc, m_cr1000_rh, m_cr1000_slrw, m_cr1000_slrkj, m_cr1000_t107_c, m_cr1000_lwmw, m_cr1000_lwmdry, " +
					" m_cr1000_lwmcon, m_cr1000_lwmwet, m_cr1000_vw_1, m_cr1000_pa_us_1, m_cr1000_vw_2, m_cr1000_pa_us_2, m_cr1000_vw_3, " +
					" m_cr1000_pa_us_3, m_cr1000_ws_ms, m_cr1000_winddir, m_cr1000_rain_mm, " +
					" m_cr1000_rtime_1, m_cr1000_rtime_2, m_cr1000_rtime_3, m_cr1000_rtime_4, m_cr1000_rtime_5, m_cr1000_rtime_6, m_cr1000_rtime_7, " +
					" m_cr1000_rtime_8, m_cr1000_rtime_9, " +
					" m_cr1000_data_35, m_szenzor_allapot, m_szenzor_hiba, " +
					" m_cr1000_airtc2, m_cr1000_rh2, m_cr1000_frost, m_szenzor_allapot_2, m_szenzor_hiba_2, " +
					" m_cr1000_t107_c_2, m_cr1000_t107_c_3, m_cr1000_wec_1, m_cr1000_wec_2, m_cr1000_wp_1, m_cr1000_wp_2) " +
					" VALUES (@par_datum_ido, @par_log_tipus, @par_m_cr1000_data_1, @par_m_cr1000_data_2, @par_m_cr1000_data_3, " +
					" @par_m_cr1000_data_4, @par_m_cr1000_data_5, @par_m_cr1000_battv, " +
					" @par_m_cr1000_ptemp_c, @par_m_cr1000_airtc, @par_m_cr1000_rh, @par_m_cr1000_slrw, @par_m_cr1000_slrkj, @par_m_cr1000_t107_c, " +
					" @par_m_cr1000_lwmw, @par_m_cr1000_lwmdry, @par_m_cr1000_lwmcon, @par_m_cr1000_lwmwet, @par_m_cr1000_vw_1, " +
					" @par_m_cr1000_pa_us_1, @par_m_cr1000_vw_2, @par_m_cr1000_pa_us_2, @par_m_cr1000_vw_3, @par_m_cr1000_pa_us_3, " +
					" @par_m_cr1000_ws_ms, @par_m_cr1000_winddir, @par_m_cr1000_rain_mm, @par_m_cr1000_rtime_1, @par_m_cr1000_rtime_2, " +
					" @par_m_cr1000_rtime_3, @par_m_cr1000_rtime_4, @par_m_cr1000_rtime_5, @par_m_cr1000_rtime_6, @par_m_cr1000_rtime_7, " +
					" @par_m_cr1000_rtime_8, @par_m_cr1000_rtime_9, @par_m_cr1000_data_35, " +
					" @par_m_szenzor_allapot, @par_m_szenzor_hiba, " +
					" @par_m_cr1000_airtc2, @par_m_cr1000_rh2, @par_m_cr1000_frost, @par_m_szenzor_allapot_2, @par_m_szenzor_hiba_2, " +
					" @par_m_cr1000_t107_c_2, @par_m_cr1000_t107_c_3, @par_m_cr1000_wec_1, @par_m_cr1000_wec_2, @par_m_cr1000_wp_1, @par_m_cr1000_wp_2) returning id", naploTabla);
                // The single command inserts the row and returns its id.
                _dataProvider.ExecuteCommand(sql, sqlParameters);
                // The Int64 id is parsed into a UInt32, so an id above 4294967295 or a null value
                // throws, and the catch reports it as a measurement registration error.
                entity.Id = UInt32.Parse(sqlParameters[sqlParameters.Count - 1].Value.ToString());
                // The entity and the response carry the same id.
                result.Id = entity.Id;
                return result;
            }
            catch (Exception ex)
            {
                // The error text names the measurement registration and includes the parameters
                // bound up to the failure.
                throw _exceptionHandling(ex, "MeresRegisztracio", "Hiba a mérés regisztrációjakor", sqlParameters);
            }
        }

        /// <summary>
        /// Stores a free-text record in the per-device spec table, for example ESZKOZ_NAPLO_SPEC_17
        /// for device 17.
        /// </summary>
        public EntityDBOperationResponse NaploSpecRegisztracio(UInt32 eszkozId, DBNaploRekordSpec entity)
        {
            // Declared before the try so the catch can pass the bound values to the error handler.
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            try
            {
                // The response carries only the new id.
                EntityDBOperationResponse result = new EntityDBOperationResponse();
                _log.Debug("NaploSpecRegisztracio");

                // create query
                string naploTabla = string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId);
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", entity.DatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_log_tipus", entity.LogTipus));
                // AdatString is bound as a parameter, so its text is stored as data whatever
                // characters it contains.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_adat_string", entity.AdatString));
                // With three data parameters, @id is the fourth and last, which is the position
                // the read-back below expects.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int64, ParameterDirection.ReturnValue));
                // This table has three data columns, listed in the same order as their
                // placeholders.
                string sql = string.Format(
                    "INSERT INTO {0} (datum_ido, log_tipus, adat_string) " +
                    " VALUES (@par_datum_ido, @par_log_tipus, @par_adat_string) returning id", naploTabla);
                // Runs the insert; the generated id lands in the ReturnValue parameter.
                _dataProvider.ExecuteCommand(sql, sqlParameters);
                // Same conversion as the other inserts: a null or out-of-range id throws and goes
                // to the catch.
                entity.Id = UInt32.Parse(sqlParameters[sqlParameters.Count - 1].Value.ToString());
                result.Id = entity.Id;
                return result;
            }
            catch (Exception ex)
            {
                // The failure is reported with the spec log error text and the parameters bound so
                // far.
                throw _exceptionHandling(ex, "NaploSpecRegisztracio", "Hiba a spec napló regisztrációjakor", sqlParameters);
            }
        }

        //*****************************************************************
        //Lekérdezés
        ////

        /// <summary>
        /// Napló adatok lekérdezése
        /// IN: eszkozId
        /// IN: datum tartomány
        /// IN: listLogTipus, ha üres lista, akkor minden napló típust lekérdez
        /// OUT: Naplo rekordok
        /// </summary>
        public List<T> NaploLekerdezes<T>(UInt32 eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo, List<int> listLogTipus)
            where T : DBNaploRekord
        {
            // The same name is used for the debug log and for the error handler, so both identify
            // this query.
            string fuggveny = "NaploLekerdezes";
            // Only the two date parameters go in this list. The catch passes null instead, so the
            // bound dates are not handed to the handler.
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            try
            {
                int startIdo = Environment.TickCount;
                List<T> result = new List<T>();
                // The debug entry records only the device id, not the range or the type filter.
                _log.Debug(string.Format("{0} eszközId: {1}", fuggveny, eszkozId));
                // create query
                string logTipusWhereClause = "";
                // An empty list leaves the query without a type filter, so every log type is
                // returned.
                if (listLogTipus.Count > 0)
                    logTipusWhereClause = string.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                // Both range bounds are bound as parameters. Only the table name and the type
                // condition are put directly into the SQL text.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));
                var sql = new StringBuilder();
                // t1.* returns every column of the table, so each record constructor receives the
                // full row.
                sql.Append(string.Format("SELECT t1.* "));
                // The range is half-open, start inclusive and end exclusive. For example 00:00 to
                // 00:00 of the next day covers exactly one day, and consecutive ranges never
                // return a row twice. Rows come back ordered by timestamp.
                sql.Append(string.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido {1} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_{0}", eszkozId), logTipusWhereClause));
                // All matching rows are loaded into one DataTable before any record is built, so a
                // wide range holds the whole result in memory at once.
                DataTable dataTable = _dataProvider.ReadDataTable(sql.ToString(), sqlParameters);
                foreach (DataRow row in dataTable.Rows)
                {
                    // Activator.CreateInstance looks for a public constructor of T that accepts a
                    // DataRow. If T has none, it throws MissingMethodException, and if the
                    // constructor itself throws, the error arrives wrapped in
                    // TargetInvocationException; the catch handles both. The generic parameter
                    // lets the caller pick which DBNaploRekord type each row becomes.
                    T enItem = (T)Activator.CreateInstance(typeof(T), new object[] { row });
                    result.Add(enItem);
                }
                // An empty range or no matching type returns an empty list, not null.
                return result;
            }
            catch (Exception ex)
            {
                // The handler receives an empty message text and no parameters.
                throw _exceptionHandling(ex, fuggveny, "", null);
            }
        }

        /// <summary>
        /// Unlike the other two queries, listLogTipus here is optional, and both null and an empty
        /// list mean no type filter.
        /// </summary>
        public List<DBNaploMeresRekord> MeresLekerdezes(UInt32 eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo,
            List<int> listLogTipus = null)
        {
            // This name is used for both the debug log and the error handler.
            string fuggveny = "MeresLekerdezes";
            // Holds only the two range bounds, which are not passed to the handler on failure.
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            try
            {
                int startIdo = Environment.TickCount;
                List<DBNaploMeresRekord> result = new List<DBNaploMeresRekord>();
                _log.Debug(string.Format("{0} eszközId: {1}", fuggveny, eszkozId));
                // create query
                string logTipusWhereClause = "";
                // The null check makes the default argument usable. The other two queries call
                // Count directly and do not have this check.
                if (listLogTipus != null && listLogTipus.Count > 0)
                    logTipusWhereClause = string.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                // The range bounds are bound as parameters, exactly as in NaploLekerdezes.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));
                var sql = new StringBuilder();
                sql.Append(string.Format("SELECT t1.* "));
                // Uses the same half-open range and ordering as the status-log query, but reads
                // the per-device measurement table.
                sql.Append(string.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido {1} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_MERES_{0}", eszkozId), logTipusWhereClause));
                // The whole result is read into memory before conversion.
                DataTable dataTable = _dataProvider.ReadDataTable(sql.ToString(), sqlParameters);
                foreach (DataRow row in dataTable.Rows)
                {
                    // The record type is fixed here, so each row is passed straight to the
                    // DBNaploMeresRekord constructor without Activator.
                    DBNaploMeresRekord enItem = new DBNaploMeresRekord(row);
                    result.Add(enItem);
                }
                // An empty result is returned as an empty list.
                return result;
            }
            catch (Exception ex)
            {
                // Errors are reported with an empty message and no parameters, as in the other
                // queries.
                throw _exceptionHandling(ex, fuggveny, "", null);
            }
        }

        /// <summary>
        /// Spec. Napló adatok lekérdezése
        /// IN: eszkozId
        /// IN: datum tartomány
        /// IN: listLogTipus, ha üres lista, akkor minden napló típust lekérdez
        /// OUT: Naplo rekordok
        /// </summary>
        public List<DBNaploRekordSpec> NaploSpecLekerdezes(UInt32 eszkozId, DateTime kezdoDatumIdo, DateTime vegDatumIdo, List<int> listLogTipus)
        {
            // This name is used for both the debug log and the error handler.
            string fuggveny = "NaploSpecLekerdezes";
            List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
            try
            {
                int startIdo = Environment.TickCount;
                List<DBNaploRekordSpec> result = new List<DBNaploRekordSpec>();
                _log.Debug(string.Format("{0} eszközId: {1}", fuggveny, eszkozId));
                // create query
                string logTipusWhereClause = "";
                // Here a null list throws, so callers must pass an empty list to get every type.
                if (listLogTipus.Count > 0)
                    logTipusWhereClause = string.Format(" and {0}", _createEntityListWhereClause(listLogTipus, "log_tipus", "t1"));

                // The range bounds are bound as parameters. The spec table name is built from the
                // device id, as in the inserts.
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_kezdo_datum_ido", kezdoDatumIdo));
                sqlParameters.Add(_dataProvider.CreateDataParameter("@par_veg_datum_ido", vegDatumIdo));
                var sql = new StringBuilder();
                sql.Append(string.Format("SELECT t1.* "));
                // Uses the same half-open range and datum_ido ordering as the other two queries,
                // applied to the spec table.
                sql.Append(string.Format(" FROM {0} t1 WHERE t1.datum_ido >= @par_kezdo_datum_ido AND t1.datum_ido < @par_veg_datum_ido {1} ORDER BY t1.datum_ido", string.Format("ESZKOZ_NAPLO_SPEC_{0}", eszkozId), logTipusWhereClause));
                // All matching rows are loaded before conversion.
                DataTable dataTable = _dataProvider.ReadDataTable(sql.ToString(), sqlParameters);
                foreach (DataRow row in dataTable.Rows)
                {
                    // Each row becomes a DBNaploRekordSpec through its DataRow constructor.
                    DBNaploRekordSpec enItem = new DBNaploRekordSpec(row);
                    result.Add(enItem);
                }
                // An empty result is returned as an empty list.
                return result;
            }
            catch (Exception ex)
            {
                // Errors are reported with an empty message and no parameters.
                throw _exceptionHandling(ex, fuggveny, "", null);
            }
        }
        #endregion
        /// <summary>
        /// Eszköz kimutatás előállítása fejlesztőinek
        /// IN: eszkozId
        /// IN: datum tartomány
        /// IN: listLogTipus, ha üres lista, akkor minden napló típust lekérdez
        /// OUT: időrendbe rendezett napló, mérés és spec. napló rekordok
        /// </summary>
        public List<ANaploRekord> EszkozKimutatasTalsaTixWeatherStationCommonFejlesztoiNaplo<T>(UInt32 eszkozId, FilterDateTime filter, 
            List<int> listLogTipus)
            where T : DBNaploRekord
        {
            // Names this report in the debug log and in the error handler.
            string fuggveny = "EszkozKimutatasTalsaTixWeatherStationCommonFejlesztoiNaplo";
            try
            {
                // The start tick is kept so that the time for all three queries plus the sort can
                // be logged at the end.
                int startIdo = Environment.TickCount;
                // A single list of ANaploRekord can hold status, measurement and spec records
                // together, because each of the three result types can be added to it.
                List<ANaploRekord> result = new List<ANaploRekord>();
                // Only the device id is logged, not the filter or the type list.
                _log.Debug(string.Format(@"{0}. eszközId:{1}", fuggveny, eszkozId));

                // Each source query is already sorted, but the combined list is not until the sort
                // below.
                result.AddRange(NaploLekerdezes<T>(eszkozId, filter.MettolDatumIdo, filter.MeddigDatumIdo, listLogTipus).ToList());
                // The same time window and the same log type list filter all three tables.
                // MettolDatumIdo is the inclusive start and MeddigDatumIdo the exclusive end.
                result.AddRange(MeresLekerdezes(eszkozId, filter.MettolDatumIdo, filter.MeddigDatumIdo, listLogTipus).ToList());
                // A null listLogTipus would already fail in NaploLekerdezes, so this report needs
                // a list even though MeresLekerdezes alone accepts null. An empty list returns
                // every log type from every table.
                result.AddRange(NaploSpecLekerdezes(eszkozId, filter.MettolDatumIdo, filter.MeddigDatumIdo, listLogTipus).ToList());

                // This sort produces the overall time order across the three record kinds. The
                // order of equal timestamps depends on IDBLogComparer.
                result.Sort(new IDBLogComparer());
                // Environment.TickCount counts milliseconds, so both lines log the elapsed time of
                // the three queries and the sort.
                _log.Info("TÁBLA LEKÉRDEZÉS END - IDO: " + (Environment.TickCount - startIdo));
                _log.Info("Ido: " + (Environment.TickCount - startIdo));
                // The caller receives one list mixing the three record types in the order set by
                // the sort.
                return result;
            }
            catch (Exception ex)
            {
                // If any of the three queries fails, no partial report is returned. That exception
                // has already passed through _exceptionHandling inside the query and passes
                // through it again here.
                throw _exceptionHandling(ex, fuggveny, "", null);
            }
        }
    }
}
