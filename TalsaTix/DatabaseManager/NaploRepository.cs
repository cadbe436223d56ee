/*
 * Stores and reads per-device log data through the data provider inherited from ARepository. Log
 * file rows go into a separate table for each device, named ESZKOZ_NAPLO_FILE_ followed by the
 * device id. Log records go into tables or SQL text chosen by the caller, and per-device counters
 * and last ids live in one eszkoz_seged row per device. The methods that use the per-device file
 * tables begin and commit a transaction only when none is open yet, so a caller can wrap several
 * of them in its own transaction; every other method runs its command without touching
 * transactions. Sequence number ranges are registered in naplo_file_lyuk in chunks and read back
 * in batches of 60, while paged readers and trimming helpers work on naplo_file, naplo_file_2 and
 * naplo_rekord_kullancs2 by ascending id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using System.Text;


namespace TalsaTix.DatabaseManager
{
	/// <summary>
	/// Repository with no fields of its own; each public method builds its SQL, runs it through
	/// _dataProvider and turns the result into entities or plain values.
	/// </summary>
	public class NaploRepository : ARepository
	{
        #region ctor

        /// <summary>
        /// Passes the repository info to ARepository, which supplies the _dataProvider, _log and
        /// _exceptionHandling members that every method here uses.
        /// </summary>
        public NaploRepository( IRepositoryInfo ri ) : base( ri ) { }

        #endregion // ctor

        /// <summary>
        /// Napló file regisztrálása
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public EntityDBOperationResponse NaploFileRegisztracio( DBNaploFile3 entity )
        {
            // Created before the try so that the catch can pass whatever parameters were added so
            // far to _exceptionHandling.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // Records whether a caller's transaction was already open. Only when none was open
            // does this method begin, commit or roll back, so a surrounding transaction stays
            // under its caller's control.
            bool transactionOpen = false;
            var function = "NaploFileRegisztracio";
            try
            {
                var response = new EntityDBOperationResponse();
                transactionOpen = _dataProvider.IsTransactionOpen;
                if( !transactionOpen )
                    _dataProvider.BeginTransaction( true );
                // Each device has its own log file table; for EszkozId 12 the insert targets
                // ESZKOZ_NAPLO_FILE_12.
                var tableName = string.Format( "ESZKOZ_NAPLO_FILE_{0}", entity.EszkozId );
                _log.Debug( "{0}: tábla:{1}; naploFile: {2}", function, tableName, entity.ToStringAll() );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_sorszam", entity.Sorszam ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_olvasasi_index", entity.OlvasasiIndex ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_file_datum_ido", entity.FileDatumIdo ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_bejegyzesek_szama", entity.BejegyzesekSzama ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_bejegyzesek_hossza", entity.BejegyzesekHossza ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_szoftver_verzio", entity.SzoftverVerzio ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_crc_add", entity.CRCAdd ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_crc_xor", entity.CRCXor ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_serult", entity.Serult ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_irasi_index", entity.IrasiIndex ) );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_adat", entity.Adat, DbType.Binary ) );
                // The stored datum_ido is the server clock taken from DateTimeServer, not a value
                // carried by the entity.
                parameters.Add( _dataProvider.CreateDataParameter( "@par_datum_ido", DateTimeServer.Instance.DTNow ) );
                // Return-value parameter that receives the generated id. It must stay the last
                // parameter added, because the id is read back by its position after execution.
                parameters.Add( _dataProvider.CreateDataParameter( "@id", 0, DbType.Int32, ParameterDirection.ReturnValue ) );
                // RETURNING id hands the new id back through the @id parameter; the column list
                // and the VALUES list must keep the same order.
                string query = string.Format("INSERT INTO {0} " +
                                             "(sorszam, olvasasi_index, file_datum_ido, bejegyzesek_szama, bejegyzesek_hossza, szoftver_verzio, crc_add, crc_xor, serult, irasi_index, adat, datum_ido) " +
                                             "VALUES (@par_sorszam, @PAR_OLVASASI_INDEX, @PAR_FILE_DATUM_IDO, @par_bejegyzesek_szama, @PAR_BEJEGYZESEK_HOSSZA, @PAR_SZOFTVER_VERZIO, @PAR_CRC_ADD, @PAR_CRC_XOR, @PAR_SERULT, @par_irasi_index, @par_adat, @par_datum_ido) returning id", tableName );

                _dataProvider.ExecuteCommand( query, parameters );
                // Reads the last parameter, @id. If it holds nothing parseable, int.Parse throws,
                // the catch rolls back an own transaction, and entity.Id keeps its old value.
                entity.Id = int.Parse( parameters[parameters.Count - 1].Value.ToString() );
                response.Id = entity.Id;
                // Commits only a transaction this method began; inside a caller's transaction the
                // insert is committed only when the caller commits.
                if( !transactionOpen )
                    _dataProvider.Commit();
                return response;
            }
            catch( Exception ex )
            {
                // Rolls back only an own transaction; an open transaction of the caller is left
                // for the caller to undo.
                if( !transactionOpen )
                    _dataProvider.Rollback();
                throw _exceptionHandling( ex, "NaploFileRegisztracio", "", parameters );
            }
        }

        /// <summary>
        /// Returns the highest sorszam in the device's log file table, reading it with its own
        /// transaction when none is open.
        /// </summary>
        public uint NaploFileMaxSorszamLekerdezes( uint eszkozId )
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool transactionOpen = false;
            var function = "NaploFileMaxSorszamLekerdezes";
            try
            {
                uint response = 0;
                transactionOpen = _dataProvider.IsTransactionOpen;
                if( !transactionOpen )
                    _dataProvider.BeginTransaction( true );
                var tableName = string.Format( "ESZKOZ_NAPLO_FILE_{0}", eszkozId );
                _log.Debug( "{0}: tábla:{1}; ", function, tableName );

                var query = string.Format( "SELECT MAX(SORSZAM) FROM {0}", tableName );
                var read = _dataProvider.ReadOneData( query );
                // MAX over an empty table yields no value. The empty check together with TryParse
                // leaves response at 0 in that case, and also when the value does not fit a uint,
                // such as a negative number.
                if( !string.IsNullOrEmpty( read ) )
                    uint.TryParse( read, out response );

                if( !transactionOpen )
                    _dataProvider.Commit();
                return response;
            }
            catch( Exception ex )
            {
                if( !transactionOpen )
                    _dataProvider.Rollback();
                throw _exceptionHandling( ex, "NaploFileMaxSorszamLekerdezes", "", parameters );
            }
        }

        /// <summary>
        /// Reports whether the device's log file table already holds a row with the given sorszam,
        /// by asking for at most one matching id.
        /// </summary>
        public bool NaploFileLetezik( uint eszkozId, long sorszam )
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool transactionOpen = false;
            var function = "NaploFileLetezik";
            try
            {
                bool response = false;
                transactionOpen = _dataProvider.IsTransactionOpen;
                if( !transactionOpen )
                    _dataProvider.BeginTransaction( true );
                var tableName = string.Format( "ESZKOZ_NAPLO_FILE_{0}", eszkozId );
                _log.Debug( "{0}: tábla:{1}; sorszam: {2}", function, tableName, sorszam );
                parameters.Add( _dataProvider.CreateDataParameter( "@par_sorszam", sorszam ) );
                // FIRST 1 stops at the first match, so duplicated sequence numbers still give a
                // single value; any non-empty id means true.
                var query = string.Format( "SELECT FIRST 1 ID FROM {0} WHERE sorszam = @par_sorszam", tableName);
                var read = _dataProvider.ReadOneData( query, parameters );
                if( !string.IsNullOrEmpty( read ) )
                    response = true;

                if( !transactionOpen )
                    _dataProvider.Commit();
                return response;
            }
            catch( Exception ex )
            {
                if( !transactionOpen )
                    _dataProvider.Rollback();
                throw _exceptionHandling( ex, "NaploFileLetezik", "", parameters );
            }
        }

        /// <summary>
        /// Napló rekord beszúrása az eszközök napló rekord tábláiba 
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="sql"></param>
        public void InsertNaploRekord( uint eszkozId, string sql )
        {
            // eszkozId is only logged. The caller's SQL text runs as given, with no parameters and
            // no transaction handling in this method.
            try
            {
                _log.Debug( "NaploRekord beszúrása;  eszkoz_id: {0}", eszkozId );
                _dataProvider.ExecuteCommand( sql );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "InsertNaploRekord", string.Format( "SQL: {0}", sql ), null );
            }
        }


        /// <summary>
        /// Napló rekord beszúrása az eszközök napló rekord tábláiba. id-t ad vissza
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="sql"></param>
        public long InsertNaploRekord( uint eszkozId, string sql, List< IDbDataParameter > parameters )
        {
            // The caller must put a return-value parameter last in parameters, as
            // NaploFileRegisztracio does with @id; its value after execution is parsed as the new
            // record id.
            try
            {
                _log.Debug( "NaploRekord beszúrása;  eszkoz_id: {0}", eszkozId );
                _dataProvider.ExecuteCommand( sql, parameters );
                return long.Parse( parameters[ parameters.Count - 1 ].Value.ToString() );
            }
            catch( Exception ex )
            {
                // Reports the failure once with the SQL text as detail, then again with the
                // parameters; only the exception returned by the second call is thrown.
                _exceptionHandling( ex, "InsertNaploRekord", string.Format( "SQL: {0}", sql ), null );
                throw _exceptionHandling( ex, "InsertNaploRekord", "Hiba a napló rekord beszúrásakor", parameters );
            }
        }

        /// <summary>
        /// Returns true when eszkoz_seged already yields a value for the device. Otherwise it
        /// inserts a row for the device and returns false. The Frissites methods below only update
        /// eszkoz_seged, so their changes reach a device only once its row exists.
        /// </summary>
        public bool UtolsoNaploRekordEllenorzesSegedTablabol( uint eszkozId )
        {
            try
            {
                var query = string.Format( "select t1.utolso_naplo_rekord_id from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId );
                var read = _dataProvider.ReadOneData( query );
                if( string.IsNullOrEmpty( read ) )
                {
                    // Both last-id columns start at 0; no other columns are set here.
                    query = string.Format( "insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) values({0}, 0, 0)", eszkozId );
                    _dataProvider.ExecuteCommand( query );
                    return false;
                }
                else
                {
                    return true;
                }                
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "UtolsoNaploRekordEllenorzesSegedTablabol", "Hiba az eszköz utolsó napló rekordjának ellenorzésekor", null );
            }
        }

        /// <summary>
        /// Utolsó napló file id-jának lekérdezése :
        /// az SP_S_UTOLSO_NAPLO_FILE eljárás visszatérése sikeres alapesetben:
        ///   id - napló file azonosítója 
        /// sikertelen alapesetben:
        ///   0   
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <returns></returns>
        public DBNaploFile UtolsoNaploFileLekerdezes( uint eszkozId )
        {
            // Declared outside the try so that the stored procedure's parameters reach
            // _exceptionHandling on failure.
            var parameters = new List<IDbDataParameter>();
            try
            {
                parameters.Add( _dataProvider.CreateDataParameter( "@par_eszkoz_id", eszkozId ) );
                var query = _dataProvider.ReadDataTable( "SP_S_UTOLSO_NAPLO_FILE", parameters, CommandType.StoredProcedure );
                // Only a result of exactly one row is converted. Zero rows, or several, both
                // produce a DBNaploFile from the parameterless constructor.
                if( query.Rows.Count == 1 )
                {
                    return new DBNaploFile( query.Rows[0] );
                }
                return new DBNaploFile();
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "UtolsoNaploFileLekerdezes", "Hiba az eszköz utolsó napló file-jának lekérdezésekor", parameters );
            }
        }

        /// <summary>
        /// Finds the newest file in two steps: first MAX(sorszam), then the row with that number;
        /// the adat column is not selected. For an empty table TryParse fails and sorszam stays 0,
        /// the second query finds nothing, and an empty DBNaploFile3 is returned.
        /// </summary>
        public DBNaploFile3 UtolsoEszkozNaploFileLekerdezes( int eszkozId )
        {
            bool transactionOpen = false;
            // Labels the log lines and the error detail as UtolsoNaploFileLekerdezes, while the
            // name passed to _exceptionHandling is UtolsoEszkozNaploFileLekerdezes.
            var function = "UtolsoNaploFileLekerdezes";
            try
            {
                transactionOpen = _dataProvider.IsTransactionOpen;
                if( !transactionOpen )
                    _dataProvider.BeginTransaction( true );
                var tableName = string.Format( "ESZKOZ_NAPLO_FILE_{0}", eszkozId );
                _log.Debug( "{0}: tábla:{1}; ", function, tableName );

                var query = string.Format( "select max(t1.sorszam) from {0} t1", tableName );
                var read = _dataProvider.ReadOneData( query );

                var response = new DBNaploFile3();
                uint sorszam = 0;
                uint.TryParse( read, out sorszam );
                query = string.Format( "SELECT t1.id, t1.sorszam, t1.olvasasi_index, t1.file_datum_ido, t1.bejegyzesek_szama, t1.bejegyzesek_hossza, t1.szoftver_verzio, " +
                                       " t1.crc_add, t1.crc_xor, t1.serult, t1.irasi_index, t1.datum_ido FROM {0} t1 where (t1.sorszam = {1})", tableName, sorszam );
                var read2 = _dataProvider.ReadDataTable( query );
                // If several rows share the highest sorszam, only the first row returned is used.
                if( read2.Rows.Count > 0 )
                {
                    response = new DBNaploFile3( read2.Rows[0] );
                    _log.Debug( "Utolsó napló file: eszközId: {0}; naplo_file: {1}", eszkozId, response.ToStringAll() );
                }
                else
                {
                    _log.Debug( "Nincs Utolsó napló file: eszközId: {0}", eszkozId );
                }
                if( !transactionOpen )
                    _dataProvider.Commit();
                return response;
            }
            catch( Exception ex )
            {
                if( !transactionOpen )
                    _dataProvider.Rollback();
                throw _exceptionHandling( ex, "UtolsoEszkozNaploFileLekerdezes", string.Format( "Hiba az {0} eljárásban!", function ), null );
            }
        }

        /// <summary>
        /// Eszköz segéd adatainak lekérdezése:
        /// Ha a lekérdezés eredménye nem üres halmaz, akkor visszaadja a lekérdezésben kiválasztott mezőket tartalmazó DBEszkozSeged példányt.
        /// Ha a lekérdezés eredménye üres halmaz, akkor visszaadja a paraméterben megadott azonosítójú eszközhöz tartozó üres DBEszkozSeged példányt.
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <returns></returns>
        public DBEszkozSeged EszkozSegedLekerdezes( uint eszkozId )
        {
            try
            {
                var query = string.Format( "select t1.id, t1.file_sorszam, t1.rekord_sorszam, t1.olvasasi_index from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId );
                var read = _dataProvider.ReadDataTable( query );
                // Only a single matching row is converted. With no row, or more than one for the
                // device, the parameterless constructor is used, so the device id is not carried
                // into the result.
                if( read.Rows.Count == 1 )
                    return new DBEszkozSeged( read.Rows[0] );
                return new DBEszkozSeged();
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "EszkozSegedLekerdezes", "Hiba az EszkozSeged lekérdezésekor", null);
            }
        }

        public void EszkozUtolsoNaploFileIdFrissites( uint eszkozId, uint fileId )
        {
            try
            {
                // Plain UPDATE on the device's eszkoz_seged row; without such a row it affects
                // nothing. UtolsoNaploRekordEllenorzesSegedTablabol is the method here that
                // creates that row.
                var query = string.Format( "update eszkoz_seged t1 set t1.utolso_naplo_file_id = {0} where t1.eszkoz_id = {1}", fileId, eszkozId );
                _dataProvider.ExecuteCommand( query );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "EszkozUtolsoNaploFileIdFrissites", "Hiba az eszköz utolsó napló file id-jának frissítésekor", null );
            }
        }

        public void EszkozUtolsoFileSorszamFrissites( uint eszkozId, uint fileSorszam )
        {
            try
            {
                // Sets only file_sorszam; EszkozUtolsoFileSorszamOlvasasiIndexFrissites sets it
                // together with olvasasi_index.
                var query = string.Format( "update eszkoz_seged t1 set t1.file_sorszam = {0} where t1.eszkoz_id = {1}", fileSorszam, eszkozId );
                _dataProvider.ExecuteCommand( query );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "EszkozUtolsoFileSorszamFrissites", "Hiba az eszköz file sorszámának frissítésekor", null );
            }
        }

        public void EszkozUtolsoRekordSorszamFrissites( uint eszkozId, uint rekordSorszam )
        {
            try
            {
                // Sets rekord_sorszam, one of the columns EszkozSegedLekerdezes reads back, and
                // only on the given device's row.
                var query = string.Format( "update eszkoz_seged t1 set t1.rekord_sorszam = {0} where t1.eszkoz_id = {1}", rekordSorszam, eszkozId );
                _dataProvider.ExecuteCommand( query );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "EszkozUtolsoRekordSorszamFrissites", "Hiba az eszköz rekord sorszámának frissítésekor", null );
            }
        }



        /// <summary>
        /// Az eszköz file sorszámának és az olvasási indexének frissítése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="fileSorszam"></param>
        /// <param name="olvasasiIndex"></param>
        public void EszkozUtolsoFileSorszamOlvasasiIndexFrissites(uint eszkozId, uint fileSorszam, long olvasasiIndex)
        {
            try
            {
                // Writes both columns in a single UPDATE, so they change together instead of in
                // two separate commands.
                var query = string.Format("update eszkoz_seged t1 set t1.file_sorszam = {0}, t1.olvasasi_index = {1} where t1.eszkoz_id = {2}", fileSorszam, olvasasiIndex, eszkozId);
                _dataProvider.ExecuteCommand(query);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozUtolsoFileSorszamOlvasasiIndexFrissites", "Hiba az eszköz file sorszámának és olvasási indexének frissítésekor", null);
            }
        }

        /// <summary>
        /// Az eszköz olvasási indexének frissítése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="olvasasiIndex"></param>
        public void EszkozUtolsoOlvasasiIndexFrissites(uint eszkozId, long olvasasiIndex)
        {
            try
            {
                // Changes only olvasasi_index on the device's row and keeps file_sorszam as it is.
                var query = string.Format("update eszkoz_seged t1 set t1.olvasasi_index = {0} where t1.eszkoz_id = {1}", olvasasiIndex, eszkozId);
                _dataProvider.ExecuteCommand(query);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozUtolsoOlvasasiIndexFrissites", "Hiba az eszköz olvasási indexének frissítésekor", null);
            }
        }

        /// <summary>
        /// Utolsó napló rekord id-jának frissítése az "eszkoz_seged" táblában
        /// </summary>
        public void EszkozUtolsoNaploRekordIdFrissites( uint eszkozId, long rekordId )
        {
            try
            {
                // rekordId is a long, the same type the parameterised InsertNaploRekord overload
                // returns, so that id can be stored here directly.
                var query = string.Format( "update eszkoz_seged t1 set t1.utolso_naplo_rekord_id = {0} where t1.eszkoz_id = {1}", rekordId, eszkozId );
                _dataProvider.ExecuteCommand( query );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "EszkozUtolsoNaploRekordIdFrissites", "Hiba az eszköz utolsó napló file id-jának frissítésekor", null );
            }
        }


        #region napló file lyuk

        /// <summary>
        /// Napló file lyuk regisztrálása 
        /// </summary>
        public void NaploFileLyukRegisztracio( uint eszkozId, uint fileSorszamKezd, uint fileSorszamVeg )
        {
            // Declared outside the loop and replaced for each chunk, so the catch reports the
            // parameters of the chunk that failed.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                _log.Debug( "Napló file lyuk regisztráció;  eszkoz_id: {0}, kezdő sorszám: {1}, vég sorszám: {2}", eszkozId, fileSorszamKezd, fileSorszamVeg );
                // Splits the range into chunks of at most 100 and calls SP_I_NAPLO_FILE_LYUK once
                // per chunk, each starting where the previous one stopped. For example, kezd 10
                // and veg 250 give the calls (10,110), (110,210) and (210,250). When kezd is not
                // below veg, no call is made. The stop value in the initialiser is overwritten
                // before its first use.
                for( uint start = fileSorszamKezd, stop = fileSorszamVeg; start < fileSorszamVeg; start = stop )
                {
                    stop = start + 100;
                    if( stop > fileSorszamVeg )
                        stop = fileSorszamVeg;

                    _log.Debug( "Napló file lyuk regisztráció;  eszkoz_id: {0}, start: {1}, veg: {2}", eszkozId, start, stop );
                    parameters = new List<IDbDataParameter>();
                    parameters.Add( _dataProvider.CreateDataParameter( "@par_eszkoz_id", eszkozId ) );
                    parameters.Add( _dataProvider.CreateDataParameter( "@par_file_sorszam_kezd", start ) );
                    parameters.Add( _dataProvider.CreateDataParameter( "@par_file_sorszam_veg", stop ) );
                    _dataProvider.ExecuteStoredProcedure( "SP_I_NAPLO_FILE_LYUK", parameters );
                }
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploFileLyukRegisztracio", "Hiba a NaploFileLyukRegisztracio eljárásban", parameters );
            }
        }

        /// <summary>
        /// Napló file lyuk regisztráció lekérdezése.
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <returns></returns>
        public List<DBNaploFileLyuk> NaploFileLyukLekerdezes( uint eszkozId )
        {
            try
            {
                var response = new List<DBNaploFileLyuk>();
                // Returns at most 60 rows in id order, each holding only id and file_sorszam.
                // There is no offset, so later rows come back only after earlier ones are removed
                // with NaploFileLyukTorles.
                var query = string.Format("select first 60 t1.id, t1.file_sorszam from naplo_file_lyuk t1 where t1.eszkoz_id = {0} order by t1.id", eszkozId );
                var read = _dataProvider.ReadDataTable( query );
                foreach( DataRow row in read.Rows )
                {
                    response.Add( new DBNaploFileLyuk( row ) );
                }
                return response;
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploFileLyukLekerdezes", "Hiba a NaploFileLyukRegisztracio eljárásban", null );
            }
        }

        public void NaploFileLyukTorles( DBNaploFileLyuk naploFileLyuk )
        {
            try
            {
                // Deletes a single row by its Id; no other field of naploFileLyuk is used.
                var query = string.Format( "delete from naplo_file_lyuk t1 where t1.id = {0}", naploFileLyuk.Id );
                _dataProvider.ExecuteCommand( query );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploFileLyukTorles", "Hiba a NaploFileLyukTorles eljárásban", null );
            }
        }

        public void EszkozOsszesNaploFileLyukTorles( uint eszkozId )
        {
            try
            {
                _log.Info("EszkozOsszesNaploFileLyukTorles;  eszköz: {0}",
                         eszkozId);
                // Removes every row of the device in one statement, whatever file_sorszam the rows
                // hold.
                var query = string.Format( "delete from naplo_file_lyuk t1 where t1.eszkoz_id = {0}", eszkozId );
                _dataProvider.ExecuteCommand( query );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "EszkozOsszesNaploFileLyukTorles", "",
                    null );
            }
        }
        #endregion // Napló file lyuk

        /// <summary>
        /// Az összes eszköz utolsó állapotának lekérdezése
        /// </summary>
        public Dictionary< uint, AAllapotPacket > UtolsoAllapotLekerdezes()
        {
            try
            {
                var response = new Dictionary< uint, AAllapotPacket >();
                _log.Debug( "Összes eszköz állapot lekérdezése" );
                // The INNER JOIN keeps only devices that have an eszkoz_seged row, and the filter
                // keeps only rows whose s and d are both 0.
                var query = string.Format( "SELECT t1.id, t1.eszkoz_tipus_id, t2.allapot FROM eszkoz t1 INNER JOIN eszkoz_seged t2 ON (t1.id = t2.eszkoz_id) WHERE (t1.s = 0 and t1.d = 0)" );
                var read = _dataProvider.ReadDataTable( query );
                foreach( DataRow row in read.Rows )
                {
                    uint id = 0;
                    // Per-row try block: a failure on one device is reported through
                    // _exceptionHandling but not thrown. That device is left out of the result and
                    // the remaining rows are still read.
                    try
                    {
                        // id is assigned first so that the error message can name the device; if
                        // this parse fails, the message shows 0.
                        id = uint.Parse( row[ "id" ].ToString() );
                        var eszkoz_tipus_id = int.Parse( row[ "eszkoz_tipus_id" ].ToString() );
                        // The packet type is chosen from eszkoz_tipus_id before the null check, so
                        // a row without allapot is skipped only after its packet has been created.
                        AAllapotPacket packet = Parser.GetEszkozAllapotPacket( eszkoz_tipus_id );
                        if( row[ "allapot" ] is DBNull )
                            continue;
                        // The column is cast straight to byte[]; any other stored type makes the
                        // cast throw, which the per-row catch handles.
                        byte[] allapot = ( byte[] )row[ "allapot" ];
                        packet.FromBytes( allapot );
                        // Dictionary.Add throws on a duplicate id. A second row for the same
                        // device is therefore reported and skipped, and the first packet stays.
                        response.Add( id, packet );
                    }
                    catch( Exception ex )
                    {
                        _exceptionHandling( ex, "UtolsoAllapotLekerdezes", string.Format( "Hiba az eszköz utolsó állapotának lekérdezésekor. Id: {0}", id ), null );
                    }
                }
                // Devices with a NULL allapot or a failing row are missing from the dictionary, so
                // a lookup by device id can miss.
                return response;
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "UtolsoAllapotLekerdezes", "Hiba az eszközök utolsó állapotának lekérdezésekor", null );
            }
        }




        /// <summary>
        /// Napló file-ok lekérdezése adott id-tól.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="darab"></param>
        /// <returns></returns>
        public List< DBNaploFile > NaploFileLekerdezesIdtol( uint id, List<uint> listEszkozId, int darab = 100 )
        {
            try
            {
                var response = new List<DBNaploFile>();
                // An empty device list returns an empty list without querying, because the OR
                // filter built below needs at least one device.
                if( listEszkozId.Count == 0 )
                    return response;

                // Paging query: at most darab rows whose serult is 0 and whose id is above the
                // given id. Passing the highest id of one page as id reads the next page.
                var query = string.Format(
                        "select first {0} t1.id, t1.adat_string, t1.eszkoz_id from naplo_file t1 " +
                        "  where (t1.serult = 0) and (t1.id > {1})", darab, id);


                var sb1 = new StringBuilder();
                sb1.Append( string.Format( " and (" ) );
                // Builds the device filter from OR terms. For id 500, devices 3 and 7 and darab
                // 100, the query ends in "(t1.id > 500) and ( t1.eszkoz_id = 3  or  t1.eszkoz_id =
                // 7 ) order by t1.id", and the first 100 rows are taken after ordering.
                for (int index = 0; index < listEszkozId.Count; index++)
                {
                    sb1.Append( string.Format( " t1.eszkoz_id = {0} ", listEszkozId[ index ] ) );
                    if (index < listEszkozId.Count - 1)
                        sb1.Append(" or ");
                }
                // Ordering by id makes each page hold the lowest matching ids above the start, so
                // consecutive pages follow each other without gaps.
                sb1.Append( string.Format( " ) order by t1.id" ) );
                query += sb1.ToString();

                var read = _dataProvider.ReadDataTable( query );
                foreach( DataRow row in read.Rows )
                {
                    var item = new DBNaploFile();
                    item.SetIdFromRow( row );
                    item.SetEszkozFromRow( row );
                    item.SetAdatStringFromRow( row );
                    // Runs after SetAdatStringFromRow, so the adat string read from the row is
                    // already set on the item.
                    item.CreateAdatFromAdatString();
                    response.Add( item );
                }
                return response;
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploFileLekerdezesIdtol", "Hiba az fileok lekérdezésekor", null );
            }
        }



        /// <summary>
        /// Napló file-ok lekérdezése adott id-tól.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="darab"></param>
        /// <returns></returns>
        public List<DBNaploFile> NaploFileLekerdezesIdtolSzoftverrel(uint id, List<uint> listEszkozId, int darab = 100)
        {
            try
            {
                var response = new List<DBNaploFile>();
                if (listEszkozId.Count == 0)
                    return response;

                // Same paging as NaploFileLekerdezesIdtol, joined with eszkoz to add gyari_szam
                // and the device's szoftver, aliased eszkoz_szoftver for SetEszkozSzoftverFromRow.
                var query = string.Format(
                        "select first {0} t1.id, t1.adat_string, t1.eszkoz_id, t2.gyari_szam, t2.szoftver as eszkoz_szoftver from naplo_file t1 " +
                        "inner join eszkoz t2 on (t1.eszkoz_id = t2.id) " +
                        "  where (t1.serult = 0) and (t1.id > {1})", darab, id);


                // Device filter built the same way as in NaploFileLekerdezesIdtol; the empty-list
                // return above keeps the group from being empty.
                var sb1 = new StringBuilder();
                sb1.Append(string.Format(" and ("));
                for (int index = 0; index < listEszkozId.Count; index++)
                {
                    sb1.Append(string.Format(" t1.eszkoz_id = {0} ", listEszkozId[index]));
                    if (index < listEszkozId.Count - 1)
                        sb1.Append(" or ");
                }
                sb1.Append(string.Format(" ) order by t1.id"));
                query += sb1.ToString();

                var read = _dataProvider.ReadDataTable(query);
                foreach (DataRow row in read.Rows)
                {
                    var item = new DBNaploFile();
                    item.SetIdFromRow(row);
                    item.SetEszkozFromRow(row);
                    item.SetEszkozSzoftverFromRow(row);
                    item.SetAdatStringFromRow(row);
                    // Writes gyari_szam through item.Eszkoz rather than onto the item itself.
                    item.Eszkoz.SetGyariSzamFromRow(row);
                    item.CreateAdatFromAdatString();
                    response.Add(item);
                }
                return response;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "NaploFileLekerdezesIdtolSzoftverrel", "Hiba az fileok lekérdezésekor", null);
            }
        }



        public List<DBNaploFile2> NaploFile2LekerdezesIdtol(uint id, List<uint> listEszkozId, int darab = 100)
        {
            try
            {
                var response = new List<DBNaploFile2>();
                if (listEszkozId.Count == 0)
                    return response;

                // Reads naplo_file_2 with the same paging and device filter. Here the per-file
                // szoftver_verzio is aliased eszkoz_szoftver, so SetEszkozSzoftverFromRow finds it
                // under the same name as in the joined query above.
                var query = string.Format(
                        "select first {0} t1.id, t1.eszkoz_id,  t1.szoftver_verzio as eszkoz_szoftver, t1.adat from naplo_file_2 t1 " +
                        "  where (t1.serult = 0) and (t1.id > {1}) ", darab, id);

                var sb1 = new StringBuilder();
                sb1.Append(string.Format(" and ("));
                for (int index = 0; index < listEszkozId.Count; index++)
                {
                    sb1.Append(string.Format(" t1.eszkoz_id = {0} ", listEszkozId[index]));
                    if (index < listEszkozId.Count - 1)
                        sb1.Append(" or ");
                }
                sb1.Append(string.Format(" ) order by t1.id"));
                query += sb1.ToString();

                var read = _dataProvider.ReadDataTable(query);
                foreach (DataRow row in read.Rows)
                {
                    var item = new DBNaploFile2();
                    item.SetIdFromRow(row);
                    item.SetEszkozFromRow(row);
                    item.SetEszkozSzoftverFromRow(row);
                    item.SetAdatStringFromRow(row);
                    response.Add(item);
                }
                return response;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "NaploFile2LekerdezesIdtol", "Hiba az fileok lekérdezésekor", null);
            }
        }

        /// <summary>
        /// NaploRekord beszúrása a fő napló rekord táblába.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        public void InsertNaploRekordTeruletelhagyas( string tableName, DateTime dt )
        {
            try
            {
                _log.Debug( "InsertNaploRekordTeruletelhagyas beszúrása;  tábla: {0}", tableName );
                // Writes only DATUM_IDO and LOG_TIPUS. The time is bound as a parameter, while the
                // log type is the enum's integer value written into the SQL text.
                var parameters = new List<IDbDataParameter>();
                parameters.Add( _dataProvider.CreateDataParameter( "@par_datum_ido", dt ) );
                // tableName is inserted into the statement as given, so the caller decides which
                // record table receives the row.
                var query = string.Format( "insert into {0}(DATUM_IDO, LOG_TIPUS) VALUES (@par_datum_ido, {1})",
                                           tableName, (int)NaploState.NaploRekordLogtipusKod.Teruletelhagyas );
                _dataProvider.ExecuteCommand( query, parameters );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "InsertNaploRekordTeruletelhagyas", "", null );
            }
        }

        /// <summary>
        /// NaploRekord beszúrása a fő napló rekord táblába.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        public void InsertNaploRekordTeruletreVisszateres( string tableName, DateTime dt )
        {
            try
            {
                _log.Debug( "InsertNaploRekordTeruletreVisszateres beszúrása;  tábla: {0}", tableName);
                var parameters = new List<IDbDataParameter>();
                parameters.Add( _dataProvider.CreateDataParameter( "@par_datum_ido", dt ) );
                // Same insert as InsertNaploRekordTeruletelhagyas, differing only in the LOG_TIPUS
                // value.
                var query = string.Format( "insert into {0}(DATUM_IDO, LOG_TIPUS) VALUES (@par_datum_ido, {1})",
                                           tableName, (int)NaploState.NaploRekordLogtipusKod.TeruletreVisszateres );
                _dataProvider.ExecuteCommand( query, parameters );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "InsertNaploRekordTeruletreVisszateres", "", null );
            }
        }

        /// <summary>
        /// NaploRekord beszúrása a fő napló rekord táblába.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        /// <param name="kartyaSzam"></param>
        /// <param name="kartyaSzabvany"></param>
        public void InsertNaploRekordKartyaAzonositas( string tableName, DateTime dt, long kartyaSzam, short kartyaSzabvany )
        {
            try
            {
                _log.Debug("InsertNaploRekordKartyaAzonositas beszúrása;  tábla: {0}, kártyaszám: {1}, kártyaszabvány: {2}",
                           tableName, kartyaSzam, kartyaSzabvany);
                var parameters = new List<IDbDataParameter>();
                parameters.Add( _dataProvider.CreateDataParameter( "@par_datum_ido", dt ) );
                // kartyaSzam and kartyaSzabvany are formatted into the SQL as numbers next to the
                // log type; only the date is a parameter.
                var query = string.Format( "insert into {0}(DATUM_IDO, LOG_TIPUS, KARTYA_SZAM, KARTYA_SZABVANY) VALUES (@par_datum_ido, {1}, {2}, {3})",
                                           tableName, (int)NaploState.NaploRekordLogtipusKod.KartyaAzonositas, kartyaSzam, kartyaSzabvany );
                _dataProvider.ExecuteCommand( query, parameters );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "InsertNaploRekordKartyaAzonositas", "", null );
            }
        }

        /// <summary>
        /// NaploRekord beszúrása a fő napló rekord táblába.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        /// <param name="kartyaSzam"></param>
        /// <param name="kartyaSzabvany"></param>
        public void InsertNaploRekordUtvonalCsomopontAzonositas( string tableName, DateTime dt, long kartyaSzam, short kartyaSzabvany )
        {
            try
            {
                _log.Debug("InsertNaploRekordUtvonalCsomopontAzonositas beszúrása;  tábla: {0}, kártyaszám: {1}, kártyaszabvány: {2}",
                           tableName, kartyaSzam, kartyaSzabvany);
                var parameters = new List<IDbDataParameter>();
                parameters.Add( _dataProvider.CreateDataParameter( "@par_datum_ido", dt ) );
                // Identical to InsertNaploRekordKartyaAzonositas except for the LOG_TIPUS value.
                var query = string.Format( "insert into {0}(DATUM_IDO, LOG_TIPUS, KARTYA_SZAM, KARTYA_SZABVANY) VALUES (@par_datum_ido, {1}, {2}, {3})",
                                           tableName, (int)NaploState.NaploRekordLogtipusKod.UtvonalCsomopontAzonositas, kartyaSzam, kartyaSzabvany );
                _dataProvider.ExecuteCommand( query, parameters );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "InsertNaploRekordUtvonalCsomopontAzonositas", "", null );
            }
        }

        /// <summary>
        /// NaploRekord beszúrása a fő napló rekord táblába.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dt"></param>
        /// <param name="kartyaSzam"></param>
        /// <param name="kartyaSzabvany"></param>
        public void InsertNaploRekordUtvonalStart( string tableName, DateTime dt, long kartyaSzam, short kartyaSzabvany )
        {
            try
            {
                _log.Debug("InsertNaploRekordUtvonalStart beszúrása;  tábla: {0}, kártyaszám: {1}, kártyaszabvány: {2}",
                           tableName, kartyaSzam, kartyaSzabvany);
                var parameters = new List<IDbDataParameter>();
                parameters.Add( _dataProvider.CreateDataParameter( "@par_datum_ido", dt ) );
                // Same column set as the card insert, with the UtvonalStart log type.
                var query = string.Format( "insert into {0}(DATUM_IDO, LOG_TIPUS, KARTYA_SZAM, KARTYA_SZABVANY) VALUES (@par_datum_ido, {1}, {2}, {3})",
                                           tableName, (int)NaploState.NaploRekordLogtipusKod.UtvonalStart, kartyaSzam, kartyaSzabvany );
                _dataProvider.ExecuteCommand( query, parameters );
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "InsertNaploRekordUtvonalStart", "", null );
            }
        }

        public long NaploFileCount()
        {
            try
            {
                _log.Debug( "NaploFileCount");
                // Returns max id minus min id, not a row count: ids 100 to 150 give 50, and gaps
                // between ids are still counted. If either read comes back empty, as MIN or MAX
                // may on an empty table, long.Parse throws and the error goes through
                // _exceptionHandling.
                var query = string.Format( "select min(t2.id) from naplo_file t2" );
                var read = _dataProvider.ReadOneData( query );

                long min = long.Parse( read );
                query = string.Format( "select max(t2.id) from naplo_file t2" );
                read = _dataProvider.ReadOneData( query );

                long max = long.Parse( read );

                _log.Info( "NaploFileCount;  min: {0}; max: {1}", min, max);

                return max - min;
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploFileCount", "" , null);
            }
        }

        public void NaploFileTorles( long count )
        {
            try
            {
                // Trims naplo_file from its low end. For example, with min 1000 and count 500, at
                // most the 500 rows with ids 1000 to 1499 are deleted.
                var query = string.Format( "select min(t1.id) from naplo_file t1" );
                var read = _dataProvider.ReadOneData( query );
                long min = long.Parse( read );
                _log.Info( "NaploFileTorles;  min: {0}; darab: {1}", min, count );

                // local_count is computed only for the log line, to show how many rows the delete
                // condition covers before it runs.
                query = string.Format("select count(t1.id) from naplo_file t1  WHERE t1.id < {0} ", min + count);
                read = _dataProvider.ReadOneData(query);
                long local_count = long.Parse(read);
                _log.Info("NaploFileTorles; count(t1.id) WHERE t1.id < {0}: {1}; ", min + count, local_count);

                // ORDER BY with ROWS limits the delete to the count lowest ids. Because ids are
                // also capped below min plus count, gaps in the ids mean fewer than count rows may
                // be removed.
                query = string.Format( "DELETE FROM naplo_file t1 WHERE t1.id < {0} ORDER BY t1.id ASC ROWS {1}", min + count, count);
                _dataProvider.ExecuteCommand( query );

                // Re-reads the minimum only for logging. If the delete removed every row and the
                // read comes back empty, long.Parse throws after the delete has already been
                // executed.
                query = string.Format("select min(t1.id) from naplo_file t1");
                read = _dataProvider.ReadOneData(query);
                min = long.Parse(read);

                _log.Info("NaploFileTorles; Új min: {0}", min);
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploFileTorles", "", null );
            }
        }


        public long NaploRekordKullancs2Count()
        {
            try
            {
                _log.Info( "NaploRekordKullancs2Count" );
                // Same max-minus-min measure as NaploFileCount, applied to naplo_rekord_kullancs2,
                // with each bound logged.
                var query = string.Format( "select min(t1.id) from naplo_rekord_kullancs2 t1");
                var read = _dataProvider.ReadOneData( query );

                long min = long.Parse( read );
                _log.Info("NaploRekordKullancs2Count - MIN: {0}", min);

                query = string.Format( "select max(t1.id) from naplo_rekord_kullancs2 t1" );
                read = _dataProvider.ReadOneData( query );

                long max = long.Parse( read );
                _log.Info("NaploRekordKullancs2Count - MAX: {0}", max);

                return max - min;
            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploRekordKullancs2Count", "", null );
            }
        }

        public void NaploRekordKullancs2Torles( long count )
        {
            try
            {
                // Same trimming as NaploFileTorles, applied to naplo_rekord_kullancs2: at most
                // count rows with ids below min plus count, lowest ids first.
                var query = string.Format( "select min(t1.id) from naplo_rekord_kullancs2 t1" );
                var read = _dataProvider.ReadOneData( query );

                long min = long.Parse( read );
                _log.Info( "NaploRekordKullancs2Torles; min: {0}; darab: {1}", min, count );

                // This count only feeds the log line that follows.
                query = string.Format("select count(t1.id) from naplo_rekord_kullancs2 t1  WHERE t1.id < {0}", min + count);
                read = _dataProvider.ReadOneData(query);
                long local_count = long.Parse(read);
                _log.Info("NaploRekordKullancs2Torles; count(t1.id) WHERE t1.id < {0}: {1}; ", min + count, local_count);

                query = string.Format( "DELETE FROM naplo_rekord_kullancs2 t1 WHERE t1.id < {0} ORDER BY t1.id ASC ROWS {1} ", min + count, count );
                _dataProvider.ExecuteCommand( query );

                // Logs the new lowest id; if the table has been emptied, this parse can throw
                // after the delete has run.
                query = string.Format( "select min(t1.id) from naplo_rekord_kullancs2 t1" );
                read = _dataProvider.ReadOneData( query );
                min = long.Parse( read );

                _log.Info("NaploRekordKullancs2Torles; Új min: {0}", min);

            }
            catch( Exception ex )
            {
                throw _exceptionHandling( ex, "NaploRekordKullancs2Torles", "", null );
            }
        }
    }
}
