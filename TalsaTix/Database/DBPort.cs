/*
 * Runs SQL text, stored procedures and statement lists on one IDbConnection, logging each
 * statement and its parameters to an optional logger. Every call builds its command through
 * CreateCommand. After BeginTransaction the command joins DBTrans, and the connection stays open
 * until Commit or Rollback. Otherwise CreateCommand opens the connection and starts a transaction
 * for that call alone; the method commits or rolls it back itself, and its finally block closes
 * the connection. DBTrans is the only state kept between calls, so an instance holds at most one
 * explicit transaction. Parameter factories and cell readers complete the set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Text;

namespace TalsaTix.Database
{
    /// <summary>
    /// BeginTransaction throws this when a transaction is already open or cannot be started. The
    /// Exception constructor keeps a wrapped exception as the inner one.
    /// </summary>
    public class DBPortException : Exception
    {
        public DBPortException()
            : base()
        { }

        public DBPortException(string message)
            : base(message)
        { }

        public DBPortException(Exception ex)
            : base(ex.Message, ex)
        { }
    }

    public class DBPort : IDBPort
    {
        #region Properties
        /// <summary>
        /// DataBase connection objektum.
        /// </summary>
        protected IDbConnection DBConn;

        private Log.ILogger _logger;
        /// <summary>
        /// Log objektum
        /// </summary>
        public Log.ILogger Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }
        #endregion

        #region Protected Public
        /// <summary>
        /// Holds the transaction begun by BeginTransaction; null means each call runs in its own
        /// short transaction. Only BeginTransaction sets it, and Commit, Rollback and a failed
        /// BeginTransaction clear it.
        /// </summary>
        protected IDbTransaction DBTrans;
        #endregion

        #region Private
        /// <summary>
        /// Logs at Sql level and does nothing when no logger is set.
        /// </summary>
        private void _addLog(string Text)
        {
            if (Logger != null)
                Logger.AddLog(Log.LogLevel.Sql, Text);
        }

        private void _addLogParameters(IEnumerable<IDbDataParameter> IDbDataParameterList)
        {
            if (Logger != null && IDbDataParameterList != null)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in IDbDataParameterList)
                    {
                        sb.AppendFormat("{0} {1}={2}({3});", item.Direction, item.ParameterName, item.Value, item.DbType);
                    }
                    string s = sb.ToString();
                    if (!string.IsNullOrEmpty(s))
                        Logger.AddLog(Log.LogLevel.Sql, s);
                }
                catch (Exception ex)
                {
                    if (Logger != null)
                        Logger.AddLog(Log.LogLevel.ErrorForDeveloper, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Both branches begin a ReadCommitted transaction, so Write does not change the isolation
        /// level.
        /// </summary>
        private IDbTransaction OpenTransaction(bool Write = true)
        {
            if (Write)
                return DBConn.BeginTransaction(IsolationLevel.ReadCommitted);
            else
                return DBConn.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Outside BeginTransaction, the transaction started here is attached only to the command
        /// and never stored in DBTrans. IsTransactionOpen therefore stays false, and the calling
        /// method must finish the transaction through cmd.Transaction and then close the
        /// connection. The SQL is logged first, so it appears in the log even if opening the
        /// connection fails.
        /// </summary>
        private IDbCommand CreateCommand(string SQL, CommandType cmdType, bool Write)
        {
            _addLog(SQL);
            IDbTransaction dbtrans;
            if (IsTransactionOpen)
                dbtrans = DBTrans;
            else
            {
                DBConn.Open();
                dbtrans = OpenTransaction(Write);
            }

            IDbCommand cmd = DBConn.CreateCommand();
            cmd.Transaction = dbtrans;
            cmd.CommandText = SQL;
            cmd.CommandType = cmdType;
            return cmd;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// A DataBase kontrol konstruktora.
        /// </summary>
        /// <param name="DBConnection">Az adatbázishoz kapcsolódó objektum</param>
        public DBPort(IDbConnection DBConnection)
        {
            // The connection is only stored here; it is opened per call or by BeginTransaction.
            // DBTrans starts as null, so calls begin in per-call mode.
            DBConn = DBConnection;
            DBTrans = null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Jelzi, hogy tranzakció nyitva van.
        /// </summary>
        public bool IsTransactionOpen { get { return DBTrans != null; } }

        /// <summary>
        /// Az adatbázis-kezelő tranzakciót start-ol, ha még nincs nyitott tranzakció. A Connection-t automatikusan megnyitja.
        /// </summary>
        public void BeginTransaction(bool Write = true)
        {
            // Only one explicit transaction per instance is allowed, and a nested request is
            // refused with DBPortException.
            if (IsTransactionOpen)
                throw new DBPortException("Nem lehet tranzakciót nyitni, mert már van nyitott tranzakció!");
            try
            {
                DBConn.Open();
                DBTrans = OpenTransaction(Write);
            }
            catch(Exception ex)
            {
                // A failed open or begin closes the connection and leaves DBTrans null, which
                // returns the instance to per-call transactions. The original exception's text
                // becomes the message.
                DBConn.Close();
                DBTrans = null;
                throw new DBPortException(ex.ToString());
            }
        }

        /// <summary>
        /// Az adatbázis-kezelővel érvényesítik a legutóbbi beginTransaction metódus hívása és ezen metódus hívása  között   adatbázison  végrehajtott  valamennyi  módosítást.
        /// </summary>
        public void Commit()
        {
            // With no transaction open, Commit does nothing.
            if (!IsTransactionOpen)
                return;
            try
            {
                _addLog("COMMIT");
                DBTrans.Commit();
            }
            finally
            {
                // Clearing DBTrans and closing in finally return the instance to per-call mode
                // even when the commit throws.
                DBTrans = null;
                DBConn.Close();
            }
        }

        /// <summary>
        /// Visszagörgeti az utolsó megerősített változtatásokat a DBconnection-n.
        /// </summary>
        public void Rollback()
        {
            // Like Commit, this does nothing with no transaction open. The finally block clears
            // DBTrans and closes the connection even if the rollback fails.
            if (!IsTransactionOpen)
                return;
            try
            {
                _addLog("ROLLBACK");
                DBTrans.Rollback();
            }

            finally
            {
                DBTrans = null;
                DBConn.Close();
            }
        }

        /// <summary>
        /// Visszaad egy elemet az aktuális DBConnectiontől.
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <returns>Visszaadja az első oszlop első érékét</returns>
        public string ReadOneData(string SQL)
        {
            return ReadOneData(SQL, null);
        }

        /// <summary>
        /// Visszaad egy elemet az aktuális DBConnectiontől.
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <param name="IDbDataParameterList">paraméterek</param>
        /// <returns>Visszaadja az első oszlop első érékét</returns>
        public string ReadOneData(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList)
        {
            // Returns the first column of the first row as text. It gives an empty string when the
            // query yields no row or no column, and a DBNull value also becomes an empty string
            // through ToString.
            string s = "";
            try
            {
                IDbCommand cmd = CreateCommand(SQL, CommandType.Text, false);

                if (IDbDataParameterList != null)
                    foreach (var item in IDbDataParameterList)
                    {
                        cmd.Parameters.Add(item);
                    }
                // Parameters are logged after they are added and before execution, so the log
                // shows their input values.
                _addLogParameters(IDbDataParameterList);
                IDataReader DR = cmd.ExecuteReader();
                try
                {
                    if (DR.Read())
                    {
                        if (DR.FieldCount != 0)
                            s = DR.GetValue(0).ToString();
                    }
                }
                finally
                {
                    // Closing the reader and committing happen in finally, so the per-call
                    // transaction is committed even when reading throws. Inside an explicit
                    // transaction nothing is committed here.
                    DR.Close();
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
            }
            finally
            {
                // Closing only outside an explicit transaction keeps the connection open for later
                // calls in that transaction.
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
            if (s == null)
                s = "";
            return s;
        }

        /// <summary>
        /// Visszaad egy html table-t.
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <returns>Visszaadja az a table html formáztban</returns>
        public string ReadHTMLTable(string SQL)
        {
            string str = "";
            try
            {

                IDbCommand cmd = CreateCommand(SQL, CommandType.Text, false);
                IDataReader SR = cmd.ExecuteReader();
                try
                {
                    // Writes a header row of column names, then one row per record, with each
                    // value as ToString text. For example, columns A and B with one record 1, 2
                    // give
                    // <table><tr><td>A</td><td>B</td></tr><tr><td>1</td><td>2</td></tr></table>.
                    // Item(string, X, Y) reads this form back.
                    string s1 = "<table><tr>";
                    for (int i = 0; i < SR.FieldCount; i++)
                        s1 = s1 + "<td>" + SR.GetName(i) + "</td>";
                    s1 += "</tr>";
                    while (SR.Read())
                    {
                        s1 += "<tr>";
                        for (int i = 0; i < SR.FieldCount; i++)
                            s1 = s1 + "<td>" + SR.GetValue(i).ToString() + "</td>";
                        s1 += "</tr>";
                    }
                    s1 += "</table>";
                    str = s1;
                }
                finally
                {
                    SR.Close();
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
            return str;
        }

        /// <summary>
        /// Visszaad egy adatot az aktuális DBConnectiontől.
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <returns>Visszaadja az SQL által kiolvasott rekordokat</returns>
        public DataTable ReadDataTable(string SQL)
        {
            return ReadDataTable(SQL, null);
        }

        /// <summary>
        /// Visszaad egy adatot az aktuális DBConnectiontől.
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <param name="IDbDataParameterList">paraméterek</param>
        /// <returns>Visszaadja az SQL által kiolvasott rekordokat</returns>
        public DataTable ReadDataTable(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList)
        {
            string s = "Empty command!";
            // Column names are looked up without case, in the table's Locale; under Mono the hu-HU
            // collation makes "sz" and "SZ" differ, so dr["eszkoz_id"] would miss ESZKOZ_ID.
            DataTable Table = new DataTable() { Locale = System.Globalization.CultureInfo.InvariantCulture };
            try
            {
                IDbCommand cmd = CreateCommand(SQL, CommandType.Text, false);
                if (IDbDataParameterList != null)
                    foreach (var item in IDbDataParameterList)
                    {
                        cmd.Parameters.Add(item);
                    }
                _addLogParameters(IDbDataParameterList);
                IDataReader DR = cmd.ExecuteReader();
                try
                {
                    // Columns are added from the reader's names and field types before Load fills
                    // the rows, so an empty result still yields a table with its columns.
                    for (int j = 0; j < DR.FieldCount; j++)
                        Table.Columns.Add(new DataColumn(DR.GetName(j), DR.GetFieldType(j)));
                    Table.Load(DR);
                    s = "";
                }
                finally
                {
                    if (DR != null)
                        DR.Close();
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
            if (s.Length > 0)
            {
                return new DataTable();
            }
            else
                return Table;
        }

        /// <summary>
        /// Visszaad egy adatot az aktuális DBConnectiontól
        /// a CommonData lekérdezésre szolgáló metódusa
        /// </summary>
        /// <param name="SQL">A lekérdezés azonosítója</param>
        /// <param name="IDbDataParameterList">név-érték peáros paraméterek</param>
        /// <returns>Visszaadja az SQL által kiolvasott rekordokat</returns>
        public DataTable ReadDataTable(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList, CommandType ct)
        {
            string s = "Empty command!";
            DataTable Table = new DataTable() { Locale = System.Globalization.CultureInfo.InvariantCulture };
            try
            {
                // Unlike the two-argument overload, this one passes the caller's CommandType, so
                // SQL may name a stored procedure.
                IDbCommand cmd = CreateCommand(SQL, ct, true);
                if (IDbDataParameterList != null)
                    foreach (var item in IDbDataParameterList)
                    {
                        cmd.Parameters.Add(item);
                    }
                _addLogParameters(IDbDataParameterList);
                IDataReader DR = cmd.ExecuteReader();
                try
                {
                    for (int j = 0; j < DR.FieldCount; j++)
                        Table.Columns.Add(new DataColumn(DR.GetName(j), DR.GetFieldType(j)));
                    Table.Load(DR);
                    s = "";
                }
                finally
                {
                    DR.Close();
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
            if (s.Length > 0)
            {
                return new DataTable();
            }
            else
                return Table;
        }

        /// <summary>
        /// Visszaad egy adatot az aktuális DBConnectiontól
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <param name="ct">a command típusa</param>
        /// <returns>Visszaadja az SQL által kiolvasott rekordokat</returns>
        public DataTable ReadDataTable(string SQL, CommandType ct)
        {
            string s = "Empty command!";
            DataTable Table = new DataTable() { Locale = System.Globalization.CultureInfo.InvariantCulture };
            try
            {
                // Works like the parameterised overload but adds no parameters; CommandType
                // chooses between text and a stored procedure.
                IDbCommand cmd = CreateCommand(SQL, ct, true);

                IDataReader DR = cmd.ExecuteReader();
                try
                {

                    for (int j = 0; j < DR.FieldCount; j++)
                        Table.Columns.Add(new DataColumn(DR.GetName(j), DR.GetFieldType(j)));
                    Table.Load(DR);
                    s = "";
                }
                finally
                {
                    DR.Close();
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
            if (s.Length > 0)
            {
                return new DataTable();
            }
            else
                return Table;
        }

        /// <summary>
        ///  Visszaad egy sémát. Az oszlopneveket és típusokat.
        /// </summary>
        /// <param name="SQL">Az SQL utasítás</param>
        /// <returns>visszaadja a tiszta DataTable sémáját az adataxcess-ból kiolvasott namespaceExtension.SchemaTable-t</returns>
        public DataTable ReadSchemaTable(string SQL)
        {
            string s = "Empty command!";
            DataTable Table = new DataTable() { Locale = System.Globalization.CultureInfo.InvariantCulture };
            try
            {
                IDbCommand cmd = CreateCommand(SQL, CommandType.Text, false);

                IDataReader DR = cmd.ExecuteReader();
                try
                {
                    // GetSchemaTable replaces the empty table. The result has one row per result
                    // column describing its name and type, rather than any data.
                    Table = DR.GetSchemaTable();
                    s = "";
                }
                finally
                {
                    DR.Close();
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
            if (s.Length > 0)
            {
                return new DataTable();
            }
            else
                return Table;
        }

        /// <summary>
        /// Lefuttat egy parancsot az aktuális DBConnectionön, az eredménytáblázat visszaadása nélkül ( Insert, Update, Delete )
        /// </summary>
        /// <param name="SQL">az SQL parancs</param>
        /// <param name="isRepeat">ismételhető a parancs lefuttatása</param>
        public void ExecuteCommand(string SQL, bool isRepeat = false, int maxCounter = 10)
        {
            try
            {
                // With isRepeat, each failure increments counter and sleeps counter * 20 ms before
                // retrying the same command. With the default maxCounter of 10 that allows up to
                // 11 attempts and 20+40+...+200 = 1100 ms of waiting. The eleventh failure rolls
                // back the per-call transaction and rethrows.
                int counter = 0;
                IDbCommand cmd = CreateCommand(SQL, CommandType.Text, true);
                while (true)
                {
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // The commit sits inside the try, so a failed commit is retried as well.
                        if (!IsTransactionOpen)
                            cmd.Transaction.Commit();
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (isRepeat)
                        {
                            counter++;
                            if (counter > maxCounter)
                            {
                                if (!IsTransactionOpen)
                                    cmd.Transaction.Rollback();
                                throw ex;
                            }
                            Thread.Sleep(counter * 20);
                        }
                        else
                        {
                            // Without isRepeat, the first failure ends the call. Inside an
                            // explicit transaction nothing is rolled back here, and the caller
                            // decides what happens.
                            if (!IsTransactionOpen)
                                cmd.Transaction.Rollback();
                            throw ex;
                        }
                    }
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
        }

        /// <summary>
        /// Lefuttat egy parancsot az aktuális DBConnectionön, az eredménytáblázat visszaadása nélkül ( Insert, Update, Delete )
        /// </summary>
        /// <param name="SQL">az SQL parancs</param>
        /// <param name="IDbDataParameterList">paraméterek</param>
        /// <param name="isRepeat">ismételhető a parancs lefuttatása</param>
        public void ExecuteCommand(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList, bool isRepeat = false, int maxCounter = 10)
        {
            try
            {
                int counter = 0;
                IDbCommand cmd = CreateCommand(SQL, CommandType.Text, true);
                // This list is enumerated with no null check, so callers must pass a list, even an
                // empty one.
                foreach (var item in IDbDataParameterList)
                {
                    cmd.Parameters.Add(item);
                }
                _addLogParameters(IDbDataParameterList);
                while (true)
                {
                    try
                    {
                        // Prepare runs before every attempt, on the same command and the same
                        // parameter objects.
                        cmd.Prepare();
                        cmd.ExecuteNonQuery();
                        if (!IsTransactionOpen)
                            cmd.Transaction.Commit();
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (isRepeat)
                        {
                            counter++;
                            if (counter > maxCounter)
                            {
                                if (!IsTransactionOpen)
                                    cmd.Transaction.Rollback();
                                throw ex;
                            }
                            Thread.Sleep(counter * 20);
                        }
                        else
                        {
                            if (!IsTransactionOpen)
                                cmd.Transaction.Rollback();
                            throw ex;
                        }
                    }
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
        }

        ///<summary>
        ///Létrehoz egy Paraméter objektumot
        ///a CommonData Insert, Update mûveletéhez szükséges adatsorokhoz
        ///</summary>
        ///<returns>object</returns>
        public IDbDataParameter CreateDataParameter()
        {
            // A command is created only to obtain a parameter object of the connection's provider
            // type; the command itself is not used afterwards.
            IDbCommand cmd = DBConn.CreateCommand();
            return cmd.CreateParameter();
        }

        /// <summary>
        /// Defaults to DbType.String and Input direction; the other overloads let the caller choose
        /// the type, size or direction.
        /// </summary>
        public IDbDataParameter CreateDataParameter(string Name, object Data)
        {
            IDbCommand cmd = DBConn.CreateCommand();
            IDbDataParameter p = cmd.CreateParameter();
            p.DbType = DbType.String;
            p.Direction = ParameterDirection.Input;
            p.ParameterName = Name;
            p.Value = Data;
            return p;
        }

        public IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType)
        {
            IDbCommand cmd = DBConn.CreateCommand();
            IDbDataParameter p = cmd.CreateParameter();
            p.DbType = dbType;
            p.Direction = ParameterDirection.Input;
            p.ParameterName = Name;
            p.Value = Data;
            return p;
        }

        public IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType, int size)
        {
            IDbCommand cmd = DBConn.CreateCommand();
            IDbDataParameter p = cmd.CreateParameter();
            p.DbType = dbType;
            p.Direction = ParameterDirection.Input;
            p.ParameterName = Name;
            p.Value = Data;
            p.Size = size;
            return p;
        }

        /// <summary>
        /// Because the parameter object itself is added to the command, a procedure's output or
        /// return value can be read from this same object after ExecuteStoredProcedure.
        /// </summary>
        public IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType, ParameterDirection direction)
        {
            IDbCommand cmd = DBConn.CreateCommand();
            IDbDataParameter p = cmd.CreateParameter();
            p.DbType = dbType;
            p.Direction = direction;
            p.ParameterName = Name;
            p.Value = Data;
            return p;
        }

        /// <summary>
        /// SQL parancs végrehajtása Stored procedure
        /// végén in és out paramterek beállítás
        /// </summary>
        /// <param name="ProcedureName">Stored procedure név</param>
        /// <param name="IDbDataParameterList">Paraméterek</param>
        /// <param name="isRepeat">ismételhető a program meghívása</param>
        /// <param name="maxCounter">Hibaérték</param>
        /// <returns>logBuilder</returns>
        public string ExecuteStoredProcedure(string ProcedureName, IEnumerable<IDbDataParameter> IDbDataParameterList, bool isRepeat = false, int maxCounter = 10)
        {
            string logBuilder = "";
            try
            {
                int counter = 0;
                IDbCommand cmd = CreateCommand(ProcedureName, CommandType.StoredProcedure, true);
                // The returned text is built before execution, so it shows input values, for
                // example "Stored procedure: P Param: Input @a=5(Int32);". Values the procedure
                // sets are not in it.
                logBuilder = "Stored procedure: " + ProcedureName + " Param:";
                foreach (var item in IDbDataParameterList)
                {
                    cmd.Parameters.Add(item);
                    logBuilder += string.Format(" {0} {1}={2}({3});", item.Direction, item.ParameterName, item.Value, item.DbType);
                }
                // The parameters reach both the returned text and the logger.
                _addLogParameters(IDbDataParameterList);
                while (true)
                {
                    try
                    {
                        // Prepare, execute and commit retry with the same counter * 20 ms wait and
                        // maxCounter limit as ExecuteCommand.
                        cmd.Prepare();
                        cmd.ExecuteNonQuery();
                        if (!IsTransactionOpen)
                            cmd.Transaction.Commit();
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (isRepeat)
                        {
                            counter++;
                            if (counter > maxCounter)
                            {
                                if (!IsTransactionOpen)
                                    cmd.Transaction.Rollback();
                                throw ex;
                            }
                            Thread.Sleep(counter * 20);
                        }
                        else
                        {
                            if (!IsTransactionOpen)
                                cmd.Transaction.Rollback();
                            throw ex;
                        }
                    }
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }

            return logBuilder;
        }

        /// <summary>
        /// Több SQL utasítás végrehajtására
        /// ha ez adott hibára fut, rollbackol vissza
        /// és továbbdobja a kivételt
        /// Foreach iterátort vár, pl. ArrayList, TList
        /// </summary>
        /// <param name="SQLs">Az SQL parancsok objektum.</param>
        public void ExecuteCommandList(System.Collections.IEnumerator SQLs)
        {
            try
            {
                // One command and one transaction serve every statement. Outside an explicit
                // transaction they all commit together at the end, or roll back together on the
                // first failure. The empty text is what gets logged; the individual statements are
                // never passed to _addLog.
                IDbCommand cmd = CreateCommand("", CommandType.Text, true);
                try
                {
                    // Reset is called first, so the enumerator must support it; enumerators
                    // produced by yield iterators throw NotSupportedException here.
                    SQLs.Reset();
                    while (SQLs.MoveNext())
                    {
                        // The ToString text of each element is executed as one statement.
                        cmd.CommandText = SQLs.Current.ToString();
                        cmd.ExecuteNonQuery();
                    }
                    if (!IsTransactionOpen)
                        cmd.Transaction.Commit();
                }
                catch (Exception e)
                {
                    if (!IsTransactionOpen)
                        cmd.Transaction.Rollback();
                    throw e;
                }
            }
            finally
            {
                if (!IsTransactionOpen)
                    DBConn.Close();
            }
        }

        ///<summary>
        ///Az adatok kiolvasására szolgáló metódus
        ///Megadott sor-oszlopban található élemet adja vissza.
        ///</summary>
        ///<param name="Table">DataTable objektum</param>
        ///<param name="X">Oszlop</param>
        ///<param name="Y">Sor</param>
        ///<returns>Az adott elem</returns>
        public object Item(DataTable Table, int X, int Y)
        {
            // Y indexes rows and X columns, and either one out of range throws.
            DataRow row = Table.Rows[Y];
            return row.ItemArray[X];
        }

        public object Item(DataTable Table, string Field, int Y)
        {
            // The column is looked up by name, so a missing column throws.
            DataRow row = Table.Rows[Y];
            return row[Field];
        }

        ///<summary>
        ///A renderekkel kapott datatable typéju stringek beolvasására szolgál
        ///Pointert nem adok vissza, mivel a HTML-úvolvassuk, majd visszaadjuk a string átvágott értékét
        ///</summary>
        ///<param name="Table">HTML formájú string típusú tábla</param>
        ///<param name="X">Oszlop</param>
        ///<param name="Y">Sor</param>
        ///<returns>Az adott elem</returns>
        public string Item(string Table, int X, int Y)
        {
            // Y = 0 is the header row written by ReadHTMLTable, and Y = 1 is the first record. The
            // first loop cuts the text after each <tr> it passes, and the second after each <td>.
            // When a marker is missing, IndexOf gives -1 and pos becomes 3, so the text is cut to
            // empty. Example: for the table shown at ReadHTMLTable, X = 1 and Y = 1 leave
            // "2</td></tr></table>", so the result is "2".
            int i = 0;
            for (; i <= Y; i++)
            {
                int pos = Table.IndexOf("<tr>") + 4;
                if (pos == 3)
                    pos = Table.Length;
                Table = Table.Substring(pos);
            }
            for (i = 0; i <= X; i++)
            {
                int pos = Table.IndexOf("<td>") + 4;
                if (pos == 3)
                    pos = Table.Length;
                Table = Table.Substring(pos);
            }
            // If no closing </td> is left the cell does not exist, and the result is an empty
            // string.
            if (Table.IndexOf("</td>") == -1)
                return "";
            else
                return Table.Substring(0, Table.IndexOf("</td>"));
        }
        #endregion
    }
}
