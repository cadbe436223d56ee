/*
 * Reads table version data through the sp_get_verziok stored procedure and hands the whole result
 * table to DBTablaVerzio.
 */
using System;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager
{
    public class TablaVerzioRepository : ARepository
    {
        public TablaVerzioRepository(IRepositoryInfo ri)
            : base(ri)
        { }

        /// <summary>
        /// Takes no parameters and opens no transaction; any failure is wrapped by
        /// _exceptionHandling and rethrown.
        /// </summary>
        public DBTablaVerzio TablaVerziokLekerdezes()
        {            
            try
            {                
                DataTable dt = this._dataProvider.ReadDataTable("sp_get_verziok", CommandType.StoredProcedure);
                return new DBTablaVerzio(dt);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "TablaVerziokLekerdezes", "Hiba a tábla verziók lekérdezésekor");
            }
        }
    }
}
