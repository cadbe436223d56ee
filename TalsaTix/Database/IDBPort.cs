/*
 * Database port contract. It runs SQL commands, plain or with IDbDataParameter lists, inside
 * optional transactions. It reads either one value as a string or whole DataTables, optionally
 * with a CommandType. It builds parameters by name, value, DbType and direction, runs stored
 * procedures that return a string, and executes a batch given as a non-generic IEnumerator. A
 * settable ILogger goes with it.
 */
namespace TalsaTix.Database
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using TalsaTix.Log;

    public interface IDBPort
    {
        ILogger Logger { get; set; }
        bool IsTransactionOpen { get; }
        /// <summary>
        /// isRepeat defaults to false and maxCounter to 10, here and on the parameterized overload
        /// and stored procedure call.
        /// </summary>
        void ExecuteCommand(string SQL, bool isRepeat = false, int maxCounter = 10);
        void ExecuteCommand(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList, bool isRepeat = false, int maxCounter = 10);
        /// <summary>
        /// Write defaults to true when no argument is given.
        /// </summary>
        void BeginTransaction(bool Write = true);
        void Commit();

        void Rollback();
        string ReadOneData(string SQL);
        DataTable ReadDataTable(string SQL);
        DataTable ReadDataTable(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList);
        DataTable ReadDataTable(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList, System.Data.CommandType ct);
        DataTable ReadDataTable(string SQL, CommandType ct);
        IDbDataParameter CreateDataParameter();
        IDbDataParameter CreateDataParameter(string Name, object Data);
        IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType);
        IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType, ParameterDirection direction);

        string ExecuteStoredProcedure(string ProcedureName, IEnumerable<IDbDataParameter> IDbDataParameterList, bool isRepeat = false, int maxCounter = 10);
        void ExecuteCommandList(IEnumerator SQLs);
    }
}
