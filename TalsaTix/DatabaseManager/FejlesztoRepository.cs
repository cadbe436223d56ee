/*
 * Passes SQL text supplied by the caller straight to the data provider, with logging and error
 * wrapping. It can run a command, run one with a binary parameter, read one value, or read a table
 * returned as XML. FejlesztoTeszt inserts a sample row into hibalista through FejlesztoTesztBase
 * and returns its new id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public class FejlesztoRepository : ARepository
    {
        public FejlesztoRepository(IRepositoryInfo ri)
            : base(ri)
        {
        }

        public void FejlesztoCommand(string sql)
        {
            try
            {
                _log.Debug("Fejlesztő command;  sql: {0}", sql);
                _dataProvider.ExecuteCommand(sql);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FejlesztoCommand", "Hiba a fejlesztői parancs végrahajtásakor", null);
            }
        }

        public void FejlesztoCommandBlob(string sql, byte[] blob)
        {
            try
            {
                _log.Debug("Fejlesztő command;  sql: {0}", sql);
                List<IDbDataParameter> pars = new List<IDbDataParameter>();
                IDbDataParameter p1 = _dataProvider.CreateDataParameter("@par_blob", blob, DbType.Binary);
                pars.Add(p1);
                _dataProvider.ExecuteCommand(sql, pars);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FejlesztoCommand", "Hiba a fejlesztői parancs végrahajtásakor", null);
            }
        }

        public string FejlesztoCommandOne(string sql)
        {
            try
            {
                _log.Debug("Fejlesztő command;  sql: {0}", sql);
                return _dataProvider.ReadOneData(sql);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FejlesztoCommand", "Hiba a fejlesztői parancs végrahajtásakor", null);
            }
        }

        /// <summary>
        /// The result table is serialized with XmlWriteMode.WriteSchema, so the returned string
        /// carries both the column schema and the rows. An empty result still yields the schema.
        /// </summary>
        public string FejlesztoLekerdezes(string sql)
        {
            try
            {
                _log.Debug("Fejlesztő lekérdezése; sql: {0}", sql);
                DataTable dt = _dataProvider.ReadDataTable(sql);

                string ret = "";
                StringWriter strWriter = new StringWriter();
                dt.WriteXml(strWriter, XmlWriteMode.WriteSchema);
                ret = strWriter.ToString();
                strWriter.Close();

                _log.Debug("Fejlesztő lekérdezése sikeres");

                return ret;
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FejlesztoLekerdezes", "Hiba a fejlesztői lekérdezéskor", null);
            }
        }

        /// <summary>
        /// Expects the last parameter to be the ReturnValue that the SQL fills, as with a RETURNING
        /// clause. That value is parsed as uint, so a negative or missing value throws.
        /// </summary>
        public uint FejlesztoTesztBase(string sql, List<IDbDataParameter> parameters)
        {
            try
            {
                _log.Debug("FejlesztoTeszt;");

                _dataProvider.ExecuteCommand(sql, parameters);
                return uint.Parse(parameters[parameters.Count - 1].Value.ToString());
            }
            catch (Exception exc)
            {
                // The first call's result is discarded; it only passes the SQL text as the
                // message. The second call builds the exception that is thrown, with the parameter
                // list.
                _exceptionHandling(exc, "FejlesztoTeszt", string.Format("SQL: {0}", sql), null);
                throw _exceptionHandling(exc, "FejlesztoTeszt", "Hiba a napló rekord beszúrásakor", parameters);
            }
        }

        public uint FejlesztoTeszt()
        {
            try
            {
                List<IDbDataParameter> pars = new List<IDbDataParameter>()
                {
                    _dataProvider.CreateDataParameter("@par_eszkoz_id", 0),
                    _dataProvider.CreateDataParameter("@par_felhasznalo_id", 0),
                    _dataProvider.CreateDataParameter("@par_tipus", 0),
                    _dataProvider.CreateDataParameter("@par_uzenet", "t"),
                    _dataProvider.CreateDataParameter("@par_email_allapot", 0),
                    _dataProvider.CreateDataParameter("@par_sms_allapot", 0),
                    _dataProvider.CreateDataParameter("@par_d", 0),
                    _dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue)
                };

                string sql = string.Format(@"insert into hibalista (eszkoz_id, felhasznalo_id, tipus, uzenet, email_allapot, sms_allapot, d) " +
                                            " values (@par_eszkoz_id, @par_felhasznalo_id, @par_tipus, @par_uzenet, @par_email_allapot, @par_sms_allapot, @par_d) " +
                                            " returning id");

                return FejlesztoTesztBase(sql, pars);
            }
            catch (Exception exc)
            {
                throw _exceptionHandling(exc, "FejlesztoTeszt", "Hiba a napló rekord beszúrásakor", null);
            }
        }
    }
}
