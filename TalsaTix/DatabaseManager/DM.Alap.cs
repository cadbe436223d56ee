/*
 * Acts as the database facade for the rest of the program. It holds a DBPort connection wrapper,
 * either passed in or built by ConnectDatabase (Firebird) or ConnectToAccessDatabase (Jet OLE DB),
 * and forwards queries, commands, stored procedures, parameter creation and transaction control to
 * it. Most wrappers log a failure and rethrow it as DBException. The check methods compare
 * built-in lists of device types, channels and program functions with the database and write the
 * differences through repositories. Permission checks read the static Felhasznalo user shared by
 * every instance, and the logging helpers all write to the injected ILogger, so a logger and a
 * connection must exist before most members are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Firebird = FirebirdSql.Data.FirebirdClient.FbCommand;
using FB = FirebirdSql.Data.FirebirdClient;
using TalsaTix.Database;
using TalsaTix.Log;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Xml.Serialization;
using System.Windows;

using System.Data.SqlClient;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Starts as DM.NAME and becomes the source tag for every entry written through _addLog, so
        /// setting Name changes how those entries are labelled; several calls pass DM.NAME directly
        /// and ignore it.
        /// </summary>
        private string _name = DM.NAME;
        /// <summary>
        /// Reads the static Felhasznalo field, so every DM instance sees the same user and its
        /// rights.
        /// </summary>
        private TalsaTix.DatabaseManager.Entities.DBFelhasznalo _felhasznalo
        {
            get { return Felhasznalo; }
        }

        /// <summary>
        /// Returns the static user object shared by all instances, not a per-instance copy.
        /// </summary>
        public TalsaTix.DatabaseManager.Entities.DBFelhasznalo GetFelhasznalo()
        {
            return Felhasznalo;
        }

        /// <summary>
        /// The setter also hands the logger to an existing port, so both write to the same sink;
        /// when no port exists yet, ConnectDatabase later assigns it to the new port.
        /// </summary>
        public TalsaTix.Log.ILogger DatabaseLogger
        {
            get { return _DatabaseLogger; }
            set
            {
                _DatabaseLogger = value;
                if (_DBPort != null)
                    _DBPort.Logger = value;
            }
        }

        /// <summary>
        /// Runs in one transaction: turns every device type off, turns a fixed set back on, turns
        /// every program function on, then grants right 1 to group 101 for a fixed list of
        /// functions. Statements run in list order, so the global deactivation must come first or
        /// it would undo the reactivations. Any failure rolls back, logs and rethrows as
        /// DBException.
        /// </summary>
        public void InitBeleptetoJog()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "InitBeleptetoJog");
                // The transaction is opened before anything runs, so the whole statement list
                // commits or rolls back as one unit.
                _beginTransaction();

                List<string> sqlList = new List<string>();

                // Clears the flag on all rows; the per-id updates added below then switch only the
                // listed ids back on.
                sqlList.Add(string.Format(@"update eszkoz_tipus t1 set t1.aktiv = 0"));
                List<int> eszkozList = new List<int>();
                eszkozList.Add(1);
                eszkozList.Add(9);
                eszkozList.Add(30);
                eszkozList.Add(34);
                eszkozList.Add(35);
                eszkozList.Add(36);
                eszkozList.Add(37);
                eszkozList.Add(38);
                eszkozList.Add(39);
                eszkozList.Add(88);
                eszkozList.Add(90);
                eszkozList.Add(93);
                eszkozList.Add(92);
                eszkozList.Add(89);
                eszkozList.Add(91);
                eszkozList.Add(63);
                eszkozList.Add(150);

                // One UPDATE per id, so the seventeen ids above produce seventeen statements after
                // the first.
                foreach (int eszkoz in eszkozList)
                {
                    sqlList.Add(string.Format("update eszkoz_tipus t1 set t1.aktiv = 1 where t1.id = {0}", eszkoz));
                }

                // No id filter here, so every program function row becomes active.
                sqlList.Add(string.Format("update program_funkcio t1 set t1.aktiv = 1"));

                List<int> jogList = new List<int>();
                jogList.Add(690);
                jogList.Add(530);
                jogList.Add(290);
                jogList.Add(300);
                jogList.Add(400);
                jogList.Add(6000);
                jogList.Add(220);
                jogList.Add(210);
                jogList.Add(920);
                jogList.Add(921);
                jogList.Add(5000);
                jogList.Add(270);
                jogList.Add(500);
                jogList.Add(570);
                jogList.Add(520);
                jogList.Add(550);
                jogList.Add(710);
                jogList.Add(700);
                jogList.Add(200);
                jogList.Add(310);
                jogList.Add(900);
                jogList.Add(509);
                jogList.Add(510);
                jogList.Add(560);
                jogList.Add(250);
                jogList.Add(240);
                jogList.Add(230);
                jogList.Add(600);
                jogList.Add(280);
                jogList.Add(501);
                jogList.Add(5041);
                jogList.Add(502);
                jogList.Add(4100);
                jogList.Add(4200);
                jogList.Add(360);
                jogList.Add(370);
                jogList.Add(610);
                jogList.Add(620);
                jogList.Add(630);
                jogList.Add(7203);
                jogList.Add(7204);
              
                // Joins the ids with commas and no trailing comma, because a comma is added only
                // while i < Count - 1; for example 690, 530, 290 gives "690,530,290".
                StringBuilder joginString = new StringBuilder();
                for (int i = 0; i < jogList.Count; i++)
                {
                    joginString.Append(jogList[i]);
                    if (i < jogList.Count - 1)
                        joginString.Append(',');
                }

                // Only rows of group 101 whose function id is in the joined list change; rows of
                // other groups and unlisted functions keep their jog value.
                sqlList.Add(string.Format("update jog_fcs_pf t1 set t1.jog = 1 where t1.felhasznalo_csoport_id = 101 and t1.program_funkcio_id in ({0})", joginString.ToString()));
                // The enumerator is handed to the port, which executes the statements in the order
                // they were added.
                _DBPort.ExecuteCommandList(sqlList.GetEnumerator());
         
                _commit();
            }
            catch (Exception ex)
            {
                // If the rollback itself fails, its DBException leaves this catch block, and the
                // logging and rethrow below do not run.
                _rollback();
                LogException(ex, "InitBeleptetoJog", "Hiba az InitBeleptetoJog eljárásban");
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// DatabaseLogger is set while _DBPort is still null, so the setter does not touch the
        /// Logger of the dbport passed here.
        /// </summary>
        public DM(ILogger logger, TalsaTix.Database.DBPort dbport)
        {
            DatabaseLogger = logger;
            _DBPort = dbport;
        }

        /// <summary>
        /// Leaves logger, port and connection details unset; they must be assigned before any
        /// logging or database call.
        /// </summary>
        public DM()
        {
        }

        /// <summary>
        /// Only the logger is set; DataSource, Database and Port must be assigned before
        /// ConnectDatabase is called.
        /// </summary>
        public DM(ILogger logger)
        {
            _DatabaseLogger = logger;
        }

        /// <summary>
        /// Stores the values that ConnectDatabase reads; port stays text here and is parsed only
        /// when connecting.
        /// </summary>
        public DM(ILogger logger, string datasource, string database, string port)
        {
            _DatabaseLogger = logger;
            _DataSource = datasource;
            _Database = database;
            _Port = port;
        }

        /// <summary>
        /// The same logger instance that the ILog2 methods write to.
        /// </summary>
        public ILogger Logger
        {
            get { return _DatabaseLogger; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The getter throws DBPortException when no connection exists. Members that use this
        /// property get that error, while those that use the _DBPort field directly skip the check.
        /// </summary>
        public DBPort DBPort
        {
            get
            {
                if (_DBPort == null)
                    throw new DBPortException("Nincs adatbázis kapcsolat!");
                return _DBPort;
            }
            set
            {
                _DBPort = value;
            }
        }

        public string DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }

        public string Database
        {
            get { return _Database; }
            set { _Database = value; }
        }

        /// <summary>
        /// An empty string leaves the port out of the Firebird connection string; any other value
        /// must parse as an int in ConnectDatabase.
        /// </summary>
        public string Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        /// <summary>
        /// Registers any built-in non-system device type whose Id is missing from the database,
        /// then sends separate note and hardware updates for existing ones whose values differ.
        /// Database rows that have no built-in counterpart are left alone. No transaction is opened
        /// here, so each repository call stands on its own.
        /// </summary>
        public void EszkozTipusEllenorzes()
        {
            try
            {
                List<DBEszkozTipus> list = DBEszkozTipus.GetNemRendszerEszkozTipusok();
                EszkozTipusRepository eszkoztipusRepo = new EszkozTipusRepository(new RepositoryInfo(this));
                ObservableDictionary<int, DBEszkozTipus> oldList = eszkoztipusRepo.EszkozTipusOsszesLekerdezes();

                foreach (var newEsztipus in list)
                {
                    // The lookup uses the dictionary read before this loop, keyed by Id.
                    if (!oldList.ContainsKey(newEsztipus.Id))
                        eszkoztipusRepo.EszkozTipusRegisztracio(newEsztipus);
                }

                // Nested loops match by Id, so a built-in list holding the same Id twice triggers
                // the update checks once for each entry.
                foreach (var oldEsztipus in oldList.Values)
                {
                    foreach (var newEsztipus in list)
                    {
                        if (oldEsztipus.Id == newEsztipus.Id)
                        {
                            // Each differing field gets its own repository call, so a row that
                            // differs in both note and hardware is written twice.
                            if (oldEsztipus.Megjegyzes != newEsztipus.Megjegyzes)
                            {
                                eszkoztipusRepo.EszkozTipusMegjegyzesFrissites(newEsztipus);
                            }
                            if (oldEsztipus.Hardver != newEsztipus.Hardver)
                            {
                                eszkoztipusRepo.EszkozTipusHardverFrissites(newEsztipus);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                LogException(e, "EszkozTipusEllenorzes", "Hiba az eszköz tipusok ellenőrzésekor");
                throw new DBException(e);
            }

        }

        /// <summary>
        /// Only adds system channels whose Id is missing; channels already stored are not compared
        /// or updated.
        /// </summary>
        public void CsatornaEllenorzes()
        {
            try
            {
                List<DBCsatorna> list = DBCsatorna.GetRendszerCsatornak();
                IRepositoryInfo repoInfo = new RepositoryInfo(this);
                CsatornaRepository csatornaRepo = new CsatornaRepository(repoInfo);
                ObservableDictionary<int, DBCsatorna> oldList = csatornaRepo.CsatornaRendszerLekerdezes();

                foreach (var newCsatorna in list)
                {
                    if (!oldList.ContainsKey(newCsatorna.Id))
                        csatornaRepo.CsatornaRegisztracioRendszer(newCsatorna);
                }

       
            }
            catch (Exception e)
            {
                LogException(e, "CsatornaEllenorzes", "Hiba a csatornák ellenőrzésekor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// Registers missing program functions and copies IsActive from stored rows into the
        /// built-in objects. It then sends an update for every stored row whose built-in definition
        /// is not IsEqual to it. Stored rows without a built-in definition are not touched.
        /// </summary>
        public void ProgramFunkcioEllenorzes()
        {
            try
            {
                Dictionary<int, DBProgramFunkcio> list = DBProgramFunkcio.GetProgramFunkciok();
                ProgramFunkcioRepository progfunkRepo = new ProgramFunkcioRepository(new RepositoryInfo(this));
                ObservableDictionary<int, DBProgramFunkcio> oldList = progfunkRepo.ProgramFunkcioOsszesLekerdezes();

                foreach (var newProgfunk in list.Values)
                {
                    if (!oldList.ContainsKey(newProgfunk.Id))
                        progfunkRepo.ProgramFunkcioRegisztracio(newProgfunk);
                    else
                        newProgfunk.IsActive = oldList[newProgfunk.Id].IsActive;
                }

                foreach (var oldProgfunk in oldList.Values)
                {
                    // The ContainsKey check keeps rows that exist only in the database out of the
                    // indexer lookup on the next line.
                    if (list.ContainsKey(oldProgfunk.Id))
                    {
                        if (!oldProgfunk.IsEqual(list[oldProgfunk.Id]))
                        {
                            progfunkRepo.ProgramFunkcioFrissites(list[oldProgfunk.Id]);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                LogException(e, "ProgramFunkcioEllenorzes", "Hiba az program funkciók ellenőrzésekor");
                throw new DBException(e);
            }
        }

        public void HibalistaFuggoEmailAllapotNullazas()
        {
            try
            {
                // Moves only rows whose email state is 1 and whose d column is 0 to state 3; rows
                // in any other state are unchanged.
                string sql = string.Format("update hibalista t1 set t1.email_allapot = {0} where (t1.email_allapot = {1} and t1.d = 0)", 3, 1);
                // Runs as a single statement with no transaction opened by this method.
                _DBPort.ExecuteCommand(sql, false, 10);
            }
            catch (Exception e)
            {
                LogException(e, "HibalistaFuggoEmailAllapotNullazas", "Hiba a függő email állapotú hibák nullázásakor");
                throw new DBException(e);
            }
        }

        public void HibalistaFuggoSMSAllapotNullazas()
        {
            try
            {
                // The same transition as the email variant, applied to the sms_allapot column: 1
                // becomes 3 where d is 0.
                string sql = string.Format("update hibalista t1 set t1.sms_allapot = {0} where (t1.sms_allapot = {1} and t1.d = 0)", 3, 1);
                _DBPort.ExecuteCommand(sql, false, 10);
            }
            catch (Exception e)
            {
                LogException(e, "HibalistaFuggoSMSAllapotNullazas", "Hiba a függő sms állapotú hibák nullázásakor");
                throw new DBException(e);
            }
        }


        /// <summary>
        /// True only when the id is a key in the shared user's ODEszkozok collection.
        /// </summary>
        public bool _checkEszkozId(uint eszkozId)
        {
            return _felhasznalo.ODEszkozok.ContainsKey(eszkozId);
        }

        /// <summary>
        /// These pass-throughs use the _DBPort field, so they do not go through the DBPort
        /// property's DBPortException check.
        /// </summary>
        public void ExecuteCommandList(IEnumerator sql)
        {
            _DBPort.ExecuteCommandList(sql);
        }

        public DataTable ReadDataTable(string sql)
        {
            return _DBPort.ReadDataTable(sql);
        }

        public DataTable ReadDataTable(string sql, IEnumerable<IDbDataParameter> parameters)
        {
            return _DBPort.ReadDataTable(sql, parameters);
        }

        public DataTable ReadDataTable(string sql, IEnumerable<IDbDataParameter> parameters, CommandType ct)
        {
            return _DBPort.ReadDataTable(sql, parameters, ct);
        }

        public DataTable ReadDataTable(string sql, CommandType ct)
        {
            return _DBPort.ReadDataTable(sql, ct);
        }

        public string ReadOneData(string sql)
        {
            return _DBPort.ReadOneData(sql);
        }

        public string ReadOneData(string sql, IEnumerable<IDbDataParameter> parameters)
        {
            return _DBPort.ReadOneData(sql, parameters);
        }

        public bool _isTableExists(string tableName)
        {
            bool result = false;

            // Queries the Firebird system table of relations, with single quotes doubled so the
            // name stays inside the literal; for example O'X becomes 'O''X'. The name is compared
            // as given, with no case change.
            string commandString = string.Format(@"SELECT RDB$RELATION_NAME FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = '{0}'", tableName == null ? null : tableName.Replace("'", "''"));
            string strData = _DBPort.ReadOneData(commandString);

            // Any non-empty result means the table exists; a null or empty result gives false.
            if (!string.IsNullOrEmpty(strData))
                result = true;

            return result;
        }

        /// <summary>
        /// Reads through the DBPort property, so it throws DBPortException when no connection
        /// exists.
        /// </summary>
        public bool IsTransactionOpen {
            get {
                return DBPort.IsTransactionOpen;
            }
        }
        /// <summary>
        /// The flag's meaning belongs to DBPort.BeginTransaction; this wrapper only turns any
        /// failure into DBException.
        /// </summary>
        private void _beginTransaction(bool b=true)
        {
            try
            {
                _DBPort.BeginTransaction(b);
            }
            catch(Exception ex)
            {
                throw new DBException(ex);
            }
        }

        /// <summary>
        /// Returns false when the function id is missing from the shared user's group list,
        /// otherwise that entry's Jog value.
        /// </summary>
        public bool _checkJog(int funkcio)
        {
            bool result = false;

            if (_felhasznalo.FelhasznaloCsoport.FunctionList.ContainsKey(funkcio))
                result = _felhasznalo.FelhasznaloCsoport.FunctionList[funkcio].Jog;

            return result;
        }

        public void BeginTransaction(bool b = true)
        {
            _beginTransaction(b);
        }

        /// <summary>
        /// Public even though it is underscore-named; Commit below is a plain alias for it.
        /// </summary>
        public void _commit()
        {
            try
            {
                _DBPort.Commit();
            }
            catch (Exception ex)
            {
                throw new DBException(ex);
            }
        }

        public void Commit()
        {
            _commit();
        }

        private void _rollback()
        {
            try
            {
                _DBPort.Rollback();
            }
            catch (Exception ex)
            {
                throw new DBException(ex);
            }
        }

        public void Rollback()
        {
            _rollback();
        }


        /// <summary>
        /// These overloads go through the DBPort property, so a missing connection surfaces as
        /// DBPortException rather than a null dereference. Each one passes 10 as the last argument.
        /// </summary>
        public void ExecuteCommand(string sql)
        {
            DBPort.ExecuteCommand(sql, false, 10);
        }

        public void ExecuteCommand(string sql, bool b)
        {
            DBPort.ExecuteCommand(sql, b, 10);
        }

        public void ExecuteCommand(string sql, List<IDbDataParameter> parameters)
        {
            DBPort.ExecuteCommand(sql, parameters, false, 10);
        }

        public string ExecuteStoredProcedure(string ProcedureName, IEnumerable<IDbDataParameter> IDbDataParameterList)
        {
            return DBPort.ExecuteStoredProcedure(ProcedureName, IDbDataParameterList, false, 10);
        }


        public string ExecuteStoredProcedure(string ProcedureName, IEnumerable<IDbDataParameter> IDbDataParameterList, bool isRepeat)
        {
            return DBPort.ExecuteStoredProcedure(ProcedureName, IDbDataParameterList, isRepeat, 10);
        }

        public IDbDataParameter CreateDataParameter()
        {
            return DBPort.CreateDataParameter();
        }

        public IDbDataParameter CreateDataParameter(string Name, object Data)
        {
            return DBPort.CreateDataParameter(Name, Data);
        }

        public IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType)
        {
            return DBPort.CreateDataParameter(Name, Data, dbType);
        }

        public IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType, int size)
        {
            return DBPort.CreateDataParameter(Name, Data, dbType, size);
        }

        public IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType, ParameterDirection direction)
        {
            return DBPort.CreateDataParameter(Name, Data, dbType, direction);
        }

        /// <summary>
        /// Builds an inclusive range test with the default table and column, for example "
        /// (t1.datum_ido &gt;= 'A' and  t1.datum_ido &lt;= 'B') ". Both bounds are inserted as text
        /// between quotes using their default string form.
        /// </summary>
        private string _createDTWhereClause(FilterDateTime filter, string oszlopNev = "datum_ido", string table = "t1")
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(" ({0}.{1} >= '{2}' and ", table, oszlopNev, filter.MettolDatumIdo));
            sb.Append(string.Format(" {0}.{1} <= '{2}') ", table, oszlopNev, filter.MeddigDatumIdo));
            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string for an empty list, so the caller must not join it with "and"
        /// unconditionally. Items are written unquoted, so [3, 5] on column id gives " ( t1.id in (
        /// 3 , 5  )) ", which suits numeric lists.
        /// </summary>
        private string _createEntityListWhereClause(IList list, string oszlopNev, string table = "t1")
        {
            if (list.Count == 0)
                return "";

            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(" ( {0}.{1} in ( ", table, oszlopNev));
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(string.Format(" {0} ", list[i]));
                if (i != list.Count - 1)
                    sb.Append(",");
            } 
            sb.Append(" )) ");
            return sb.ToString();
        }

        /// <summary>
        /// An empty prefix, so ILog2 entries carry no source tag.
        /// </summary>
        private string Prefix
        {
            get { return ""; }
        }

        /// <summary>
        /// These ILog2 methods differ only in the LogLevel they pass; message and args go unchanged
        /// to Logger.AddLog.
        /// </summary>
        public void Info(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Information, message, args);
        }

        public void Debug(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Debug, message, args);
        }

        public void Warning(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Warning, message, args);
        }

        public void Sql(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Sql, message, args);
        }

        /// <summary>
        /// Logs at the same Sql level as Sql; CommunicationDebug likewise shares the Communication
        /// level.
        /// </summary>
        public void SqlDebug(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Sql, message, args);
        }

        public void Error(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Error, message, args);
        }

        public void ErrorForDeveloper(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.ErrorForDeveloper, message, args);
        }

        public void Communication(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Communication, message, args);
        }

        public void CommunicationDebug(string message, params object[] args)
        {
            Logger.AddLog(Prefix, LogLevel.Communication, message, args);
        }

        /// <summary>
        /// Writes the exception text twice, at Error and at ErrorForDeveloper; a null exception
        /// writes nothing.
        /// </summary>
        public void Exception(Exception ex)
        {
            if (ex != null) { Error(ex.ToString()); }
            if (ex != null) { ErrorForDeveloper(ex.ToString()); }
        }

        public void Exception(Exception ex, string function)
        {
            if (ex != null) { Error("{0} - {1}", function, ex.ToString()); }
            if (ex != null) { ErrorForDeveloper("{0} >> HIBA: {1}", function, ex.ToString()); }
        }

        /// <summary>
        /// The Error entry is written even when ex is null; an empty message is replaced by a
        /// default naming the function.
        /// </summary>
        public void Exception(Exception ex, string function, string message)
        {
            if (String.IsNullOrEmpty(message))
                message = string.Format("Hiba a {0} eljárásban!", function);
            Error("{0} - {1}", function, message);
            if (ex != null) { ErrorForDeveloper("{0} >> HIBA: {1}", function, ex.ToString()); }
        }


        /// <summary>
        /// Returns at most length characters, for example "abcdef" with 3 gives "abc", and a
        /// shorter string comes back whole. A negative length makes Substring throw.
        /// </summary>
        public string CutString(string message, int length)
        {
            return message.Substring(0, Math.Min(message.Length, length));
        }

        /// <summary>
        /// Static twin of CutString for callers that have no DM instance.
        /// </summary>
        public static string StaticCutString(string message, int length)
        {
            return message.Substring(0, Math.Min(message.Length, length));
        }

        /// <summary>
        /// Used by the catch blocks above before they rethrow. It writes the message at Error, then
        /// the function name and full exception text at Debug and again at ErrorForDeveloper tagged
        /// DM.NAME.
        /// </summary>
        public void LogException(Exception ex, string function, string message = "")
        {
            if (String.IsNullOrEmpty(message))
                message = string.Format("Hiba a {0} eljárásban!", function);
            LogError(message);
 
            LogDebug(string.Format("{0} >> HIBA: {1}", function, ex.ToString()));
            if (ex != null) 
                _DatabaseLogger.AddLog(DM.NAME,LogLevel.ErrorForDeveloper, string.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }

        /// <summary>
        /// Adds one line per non-null parameter with its DbType and value text, and these lines
        /// appear only in the Debug entry. The ErrorForDeveloper entry here is tagged with Name,
        /// not DM.NAME.
        /// </summary>
        public void LogException(Exception ex, string function, string message, IEnumerable<IDbDataParameter> parameters)
        {
            if (String.IsNullOrEmpty(message))
                message = string.Format("Hiba a {0} eljárásban!", function);

            StringBuilder sb = new StringBuilder();
            foreach(var param in parameters)
            {
                if(param!=null)
                    sb.AppendLine(string.Format("Parameter tipus: {0}, érték: {1}", param.DbType.ToString(), param.Value.ToString()));
            }
            LogError(message);
            LogDebug(string.Format("{0} >> HIBA: {1}; Paraméterek: {2}", function, ex.ToString(), sb.ToString()));
            if (ex != null) 
                _DatabaseLogger.AddLog(Name, LogLevel.ErrorForDeveloper, string.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }

        /// <summary>
        /// Passes an empty message, so the default text naming the function is used.
        /// </summary>
        public void LogException(Exception ex, string function, IEnumerable<IDbDataParameter> parameters)
        {
            LogException(ex, function, "", parameters);
        }

        /// <summary>
        /// Every private and public log helper below ends here, tagging entries with the current
        /// Name.
        /// </summary>
        private void _addLog(LogLevel level, string message)
        {
            _DatabaseLogger.AddLog(Name, level, message);
        }

        private void _addInformationLog(string message)
        {
            _addLog(LogLevel.Information, message);
        }

        private void _addErrorLog(string message)
        {
            _addLog(LogLevel.Error, message);
        }

        private void _addDebugLog(string message)
        {
            _addLog(LogLevel.Debug, message);
        }

        public void LogInformation(string message)
        {
            _addInformationLog(message);
        }

        private void LogError(string message)
        {
            _addErrorLog(message);
        }

        public void LogDebug(string message)
        {
            _addDebugLog(message);
        }

        private void _logInformation(string message)
        {
            _addInformationLog(message);
        }

        private void _logDebug(string message)
        {
            _addDebugLog(message);
        }

        private void _logError(string message)
        {
            _addLog(LogLevel.Error, message);
        }

        public bool ConnectDatabase(string username, string password)
        {
            // Firebird connection string: WIN1250 character set, SQL dialect 3 and a pool of up to
            // 500 connections.
            FB.FbConnectionStringBuilder connStr = new FB.FbConnectionStringBuilder();
            connStr.DataSource = _DataSource;
            connStr.Database = _Database;
            // _Port must not be null; a non-numeric value makes int.Parse throw here, outside the
            // try, so the exception escapes instead of returning false.
            if (_Port.Length > 0)
                connStr.Port = int.Parse(_Port);
            connStr.UserID = username;
            connStr.Password = password;
            connStr.Charset = "WIN1250";
            connStr.Dialect = 3;
            connStr.MaxPoolSize = 500;
            try
            {
                // Logging is skipped when no logger is set, so connecting works without one.
                if(_DatabaseLogger!=null)
                    LogInformation(string.Format("Adatbazis kapcsolodas: Hely: {0}; Adatbazis: {1}; Port: {2}", _DataSource, _Database, _Port));
                _DBPort = new DBPort(new FB.FbConnection(connStr.ToString()));

                // An empty begin and commit forces a real round trip, so bad credentials or an
                // unreachable server fail inside the try and return false.
                _DBPort.BeginTransaction(true);
                _DBPort.Commit();
                // Assigned only after the test transaction succeeds, so a failed attempt never
                // gives the discarded port a logger.
                _DBPort.Logger = DatabaseLogger;
                return true;
            }
            catch (Exception ex)
            {
                if(_DatabaseLogger!=null)
                    LogException(ex, "ConnectDatabase", "");
                // Cleared so the DBPort property reports no connection after a failed attempt.
                _DBPort = null;
                // Every failed attempt waits half a second before returning false, which spaces
                // out attempts made in a loop.
                System.Threading.Thread.Sleep(500);
                return false;
            }
        }

        public bool ConnectToAccessDatabase(string username, string password)
        {
            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
            // Jet 4.0 OLE DB provider; the Database property is used as the file path, and the
            // password goes in as the database password.
            builder["Provider"] = "Microsoft.Jet.OLEDB.4.0";
            builder["Data Source"] = this.Database;
            builder["Jet OLEDB:Database Password"] = password;
            OleDbConnection connStr = new OleDbConnection(builder.ConnectionString);

            try
            {
                // DatabaseLogger is used with no null check here, unlike ConnectDatabase.
                DatabaseLogger.AddLog(LogLevel.Information, string.Format("Adatbazis kapcsolodas: Hely: {0}; Adatbazis: {1}; Port: {2}", _DataSource, _Database, _Port));
                _DBPort = new DBPort(connStr);
                
                // The same empty begin and commit test as the Firebird path.
                _DBPort.BeginTransaction(true);
                _DBPort.Commit();
                _DBPort.Logger = DatabaseLogger;
                return true;
            }
            catch (Exception ex)
            {
                // Only message and stack trace are logged, at Debug level, and there is no pause
                // before returning false.
                DatabaseLogger.AddLog(NAME, LogLevel.Debug, "HIBA: {0}, HELYE: {1}", ex.Message, ex.StackTrace);
                _DBPort = null;
                return false;
            }
        }

        public void AddColumnToTable(string tableName, string columnName, string type)
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, string.Format("Oszlop hozzáadása táblához. Tábla: {0}, Oszlop: {1}, Tipus: {2}", tableName, columnName, type));
                // Table, column and type are inserted as raw text, so the type string must be
                // valid Firebird DDL, for example "INTEGER".
                string sql = string.Format(@"ALTER TABLE {0} ADD {1} {2}; ", tableName, columnName, type);
                _DBPort.ExecuteCommand(sql, false, 10);
            }
            catch (Exception e)
            {
                LogException(e, "AddColumnToTable", "Hiba az oszlop hozzáadasakor a táblához");
                throw new DBException(e);
            }
        }


        public long GetGeneratorValue(string generatorName)
        {
            try
            {
                // gen_id with an increment of 0 reads the generator's current value without
                // advancing it.
                string sql = string.Format(@"select gen_id({0},0) from RDB$DATABASE", generatorName);
                string val = _DBPort.ReadOneData(sql);
                // long.Parse throws for null or non-numeric text, and that exception is logged and
                // wrapped below.
                return long.Parse(val);
            }
            catch (Exception e)
            {
                LogException(e, "GetGeneratorValue", "Hiba a generátor értékének lekérdezésekor");
                throw new DBException(e);
            }
        }

        public void SetGeneratorValue(string generatorName, int val)
        {
            try
            {
                DatabaseLogger.AddLog(NAME, LogLevel.Debug, string.Format("Generátor értékének beállítása. {0}; érték: {1}", generatorName, val));
                // After this runs, the next gen_id(name, 1) returns val + 1.
                string sql = string.Format(@"set generator {0} to {1}", generatorName, val);
                _DBPort.ExecuteCommand(sql, false, 10);
            }
            catch (Exception e)
            {
                LogException(e, "SetGeneratorValue", "Hiba a generátor értékének beállításakor");
                throw new DBException(e);
            }
        }


        public int TablaMeretLekerdezes(string sql)
        {
            try
            {
                // Environment.TickCount gives milliseconds, so the END entry shows elapsed
                // milliseconds.
                int time = Environment.TickCount;
                DatabaseLogger.AddLog(LogLevel.Sql, string.Format("TABLA MÉRET LEKÉRDEZÉS START"));
                string count = _DBPort.ReadOneData(sql);
                DatabaseLogger.AddLog(LogLevel.Sql, string.Format("TABLA MÉRET LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - time)));
                int res = 0;
                // A null or non-integer result yields 0 instead of an error; only database
                // failures reach the catch block.
                if (!int.TryParse(count, out res))
                    return 0;
                return res;
            }
            catch (Exception e)
            {
                LogException(e, "TablaMeretLekerdezes", "Hiba a tábla méretének lekérdezésekor");
                throw new DBException(e);
            }
        }

        public string TablaLekerdezesCount(string sql, int count)
        {
            try
            {
                int time = Environment.TickCount;
                DatabaseLogger.AddLog(LogLevel.Information, string.Format("TÁBLA LEKÉRDEZÉS START"));
                DataTable table = _DBPort.ReadDataTable(sql);
                DatabaseLogger.AddLog(LogLevel.Information, string.Format("TÁBLA LEKÉRDEZÉS END - IDO: {0}", (Environment.TickCount - time)));
                string tableXml = "";
                StringWriter sw = new StringWriter();
                // WriteSchema puts the column definitions into the XML, so a receiver can rebuild
                // a typed DataTable with ReadXml.
                table.WriteXml(sw, XmlWriteMode.WriteSchema);
                tableXml = sw.ToString();
                sw.Close();

                return tableXml;
            }
            catch (Exception e)
            {
                LogException(e, "TablaLekerdezesCount", "Hiba a tábla lekérdezésekor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// Returns the DataTable directly; failures are logged under the name TablaLekerdezes.
        /// </summary>
        public DataTable DataTableLekerdezes(string sql)
        {
            try
            {
               
                return _DBPort.ReadDataTable(sql);
            }
            catch (Exception e)
            {
                LogException(e, "TablaLekerdezes", "Hiba a tábla lekérdezésekor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// Same XML output as TablaLekerdezesCount but without timing entries.
        /// </summary>
        public string TablaLekerdezes(string sql)
        {
            try
            {
                DatabaseLogger.AddLog(LogLevel.Information, string.Format("TABLA LEKERDEZES Start"));
                DataTable table = _DBPort.ReadDataTable(sql);
                string tableXml = "";
                StringWriter sw = new StringWriter();
                table.WriteXml(sw, XmlWriteMode.WriteSchema);
                tableXml = sw.ToString();
                sw.Close();

                return tableXml;
            }
            catch (Exception e)
            {
                LogException(e, "TablaLekerdezes", "Hiba a tábla lekérdezésekor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// Static, so one user object is shared by all DM instances; _felhasznalo, GetFelhasznalo,
        /// _checkJog and _checkEszkozId all read this field.
        /// </summary>
        public static DBFelhasznalo Felhasznalo = new DBFelhasznalo();

        /// <summary>
        /// Static, so a single setting applies to every DM instance.
        /// </summary>
        public static bool IsEsemenyNaplozas = true;

    }
}
