/*
 * Database access contract. It reads DataTables or single string values, optionally with
 * parameters or a CommandType, and runs plain or parameterized commands and stored procedures that
 * return a string. Begin, Commit and Rollback handle transactions. A factory builds parameters
 * with optional type, size and direction. GetGeneratorValue returns a named generator value as
 * long, and ExecuteCommandList runs batches. Three bool checks take a function number, a device id
 * and a table name.
 */
using System.Collections.Generic;
using System.Data;


namespace TalsaTix.DatabaseManager
{
    public interface IDataProvider
    {
        DataTable ReadDataTable(string sql);
        DataTable ReadDataTable(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList);
        DataTable ReadDataTable(string SQL, IEnumerable<IDbDataParameter> IDbDataParameterList, CommandType ct);
        DataTable ReadDataTable(string SQL, CommandType ct);

        string ReadOneData(string sql);
        string ReadOneData(string sql, IEnumerable<IDbDataParameter> IDbDataParameterList);


        bool IsTransactionOpen { get; }
        /// <summary>
        /// The bool argument defaults to true.
        /// </summary>
        void BeginTransaction(bool b = true);
        void Commit();
        void Rollback();


        void ExecuteCommand(string sql);
        void ExecuteCommand(string sql, bool b);
        void ExecuteCommand(string sql, List<IDbDataParameter> parameters);
        string ExecuteStoredProcedure(string ProcedureName, IEnumerable<IDbDataParameter> IDbDataParameterList);
        string ExecuteStoredProcedure(string ProcedureName, IEnumerable<IDbDataParameter> IDbDataParameterList, bool isRepeat);

        IDbDataParameter CreateDataParameter();
        IDbDataParameter CreateDataParameter(string Name, object Data);
        IDbDataParameter CreateDataParameter(string Name, object Data, System.Data.DbType dbType);
        IDbDataParameter CreateDataParameter(string Name, object Data, DbType dbType, int size);
        IDbDataParameter CreateDataParameter(string Name, object Data, System.Data.DbType dbType, System.Data.ParameterDirection direction);

        long GetGeneratorValue(string generatorName);
        /// <summary>
        /// Takes a non-generic IEnumerator over the commands to run.
        /// </summary>
        void ExecuteCommandList(System.Collections.IEnumerator SQLs);

        bool _checkJog(int funkcio);
        bool _checkEszkozId(uint eszkozId);
        bool _isTableExists(string tableName);
    }
}
