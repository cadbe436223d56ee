/*
 * Abstract base for the repositories. It holds one IRepositoryInfo given at construction, and its
 * protected properties read the data provider, the log and the current user from it on every
 * access. Derived classes use _exceptionHandling to log a failure and get a DBException to
 * rethrow. Two helpers build SQL WHERE fragments, with the values formatted straight into the
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using Microsoft.Win32;

namespace TalsaTix.DatabaseManager
{
    public abstract class ARepository
    {
        /// <summary>
        /// Maximam ennyi eredmény hozható vissza a sima kereső lekérdezésekben
        /// </summary>
        protected const int SELECT_MAX_COUNT = 100000;

        /// <summary>
        /// The single source of the data provider, log and user. A derived repository can pass it
        /// on to another repository so that both work through the same provider.
        /// </summary>
        protected IRepositoryInfo _ri;

        public ARepository(IRepositoryInfo ri)
        {
            _ri = ri;
        }

        /// <summary>
        /// Külsről hivatkozások elől elrejtensi
        /// </summary>
        protected IDataProvider _dataProvider
        {
            get
            {
                return _ri.DataProvider;
            }
        }

        protected ILog2 _log
        {
            get
            {
                return _ri.Log;
            }
        }

        protected DBFelhasznalo _felhasznalo
        {
            get
            {
                return _ri.Felhasznalo;
            }
        }

        /// <summary>
        /// Logs the exception with the function name and message, then returns a new DBException
        /// without throwing it. Callers write throw _exceptionHandling(...) to rethrow, or call it
        /// alone to log and carry on.
        /// </summary>
        protected DBException _exceptionHandling(Exception ex, string function = "", string message = "", List<System.Data.IDbDataParameter> parameters = null)
        {
            _log.Exception(ex, function, message);
            return new DBException(ex);
        }

        /// <summary>
        /// Például logoláshoz szükséges a stringek csak limitált hosszúságúak lehetnek.
        /// </summary>
        /// <param name="message">eredeti string</param>
        /// <param name="length">vágási posíció max karakter</param>
        /// <returns>levágott karaktersorozat</returns>
        public string CutString(string message, int length)
        {
            // Math.Min keeps the end inside the string, so a length beyond the message returns the
            // whole of it. For example, "abcdef" with 4 gives "abcd", and with 10 gives "abcdef".
            return message.Substring(0, Math.Min(message.Length, length));
        }

        /// <summary>
        /// Builds an inclusive range test on table.column, with the filter's start and end values
        /// placed in quotes as literals.
        /// </summary>
        protected string _createDTWhereClause(FilterDateTime filter, string oszlopNev = "datum_ido", string table = "t1")
        {
            var sb = new StringBuilder();

            sb.Append(string.Format(" ({0}.{1} >= '{2}' and ", table, oszlopNev, filter.MettolDatumIdo));
            sb.Append(string.Format(" {0}.{1} <= '{2}') ", table, oszlopNev, filter.MeddigDatumIdo));
            return sb.ToString();
        }

        protected string _createEntityListWhereClause(System.Collections.IList list, string oszlopNev, string table = "t1")
        {
            // An empty list gives an empty string rather than an IN clause with no values in it.
            if (list.Count == 0)
                return "";

            var sb = new StringBuilder();

            sb.Append(string.Format(" ( {0}.{1} in ( ", table, oszlopNev));

            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(string.Format(" {0} ", list[i]));

                // A comma follows every element except the last. For example, [3, 7] with column x
                // gives " ( t1.x in (  3 , 7  )) ".
                if (i != list.Count - 1)
                    sb.Append(",");
            }

            sb.Append(" )) ");

            return sb.ToString();
        }
    }
}
