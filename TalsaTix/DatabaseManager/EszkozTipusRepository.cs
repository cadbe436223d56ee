/*
 * Stores and reads device type rows in the eszkoz_tipus table through the data provider inherited
 * from ARepository. Registration inserts a complete row whose id the caller supplies. The three
 * update methods rewrite either several columns or a single one. Each method declares its
 * parameter list before the try block, so the catch can pass the parameters built so far to
 * _exceptionHandling together with the method name and a message. The bulk query turns every row
 * whose s column is 0 into a DBEszkozTipus keyed by id. The XML query returns one type's stored
 * data list, or a default chosen by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Devices;
using System.Windows.Threading;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager
{
    public class EszkozTipusRepository : ARepository
    {
        public EszkozTipusRepository(IRepositoryInfo ri) : base(ri) { }

        /// <summary>
        /// Inserts one device type row and returns a response carrying the id that the entity
        /// already had; the database does not generate it here.
        /// </summary>
        public EntityDBOperationResponse EszkozTipusRegisztracio(DBEszkozTipus entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
           
            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;

                _log.Info("Eszköz Tipus Regisztráció: {0}", entity.Nev);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                // Text columns are clipped to fixed maximum lengths: 250 for nev, 32 for hardver
                // and 1000 for megjegyzes. For example, a 300-character name is stored as its
                // first 250 characters, and a 10-character name stays as it is. A null string
                // throws at this point, and the catch turns that into the handled exception.
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", entity.Hardver.Substring(0, Math.Min(entity.Hardver.Length, 32))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                // The entity serialises itself to XML, and the outer XML text goes into the xml
                // column; EszkozTipusXmlLekerdezes later reads it back.
                parameters.Add(_dataProvider.CreateDataParameter("@par_xml", entity.SaveToXml().OuterXml));
                // The timestamp is taken from DateTimeServer.Instance.DTNow and written only at
                // registration; none of the update methods here change datum_ido.
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // Flags are stored as 1 or 0. The s flag written here decides whether
                // EszkozTipusOsszesLekerdezes returns the row later.
                parameters.Add(_dataProvider.CreateDataParameter("@par_aktiv", (entity.IsActive) ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@par_d", (entity.IsDeleted) ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@par_s", (entity.IsSystem) ? 1 : 0));

                string cmd = String.Format(@"insert into eszkoz_tipus(id, nev, hardver, megjegyzes, xml, datum_ido, aktiv, d, s) " +
                                           @" values(@par_id, @par_nev, @par_hardver, @par_megjegyzes, @par_xml, @par_datum_ido, @par_aktiv, @par_d, @par_s)");

                _dataProvider.ExecuteCommand(cmd, parameters);

                return response;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozTipusRegisztracio", "Hiba az eszköz tipus regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Rewrites name, comment, hardware, XML and the deleted flag of an existing row, matched
        /// by id. The aktiv, s and datum_ido columns keep their stored values, and no length
        /// clipping is applied on this path.
        /// </summary>
        public EntityDBOperationResponse EszkozTipusFrissites(DBEszkozTipus entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                EntityDBOperationResponse response = new EntityDBOperationResponse();
                response.Id = entity.Id;

                _log.Info("Eszköz Tipus Frissítés;  eszkoz: {0}", entity.Nev);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev));
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));
                parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", entity.Hardver));
                parameters.Add(_dataProvider.CreateDataParameter("@par_xml", entity.SaveToXml().OuterXml));
                parameters.Add(_dataProvider.CreateDataParameter("@par_d", (entity.IsDeleted) ? 1 : 0));

                string cmd = string.Format(@"update eszkoz_tipus t1 set t1.nev = @par_nev, t1.megjegyzes = @par_megjegyzes, t1.hardver = @par_hardver, " +
                                           @" t1.xml = @par_xml, t1.d = @par_d where t1.id = @par_id ");

                _dataProvider.ExecuteCommand(cmd, parameters);

                return response;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozTipusFrissites", "Hiba az eszköz tipus frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Updates only the megjegyzes column of the row with the entity's id and returns nothing.
        /// The entity's other properties are used only for the log line.
        /// </summary>
        public void EszkozTipusMegjegyzesFrissites(DBEszkozTipus entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                _log.Info("Eszköz Tipus megjegyzés frissítés;  eszkoz: {0}", entity.Nev);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes));

                string cmd = string.Format(@"update eszkoz_tipus t1 set t1.megjegyzes = @par_megjegyzes " +
                                            @" where t1.id = @par_id ");

                _dataProvider.ExecuteCommand(cmd, parameters);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozTipusMegjegyzesFrissites", "Hiba az eszköz tipus megjegyzésének frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Same shape as the comment update, but it writes only the hardver column.
        /// </summary>
        public void EszkozTipusHardverFrissites(DBEszkozTipus entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            try
            {
                _log.Info("Eszköz Tipus hardver frissítés;  eszkoz: {0}", entity.Nev);

                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", entity.Hardver));

                string cmd = string.Format(@"update eszkoz_tipus t1 set t1.hardver = @par_hardver " +
                                            @" where t1.id = @par_id ");

                _dataProvider.ExecuteCommand(cmd, parameters);
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozTipusHardverFrissites", "Hiba az eszköz tipus hardver frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Loads every device type whose s column is 0, in ascending id order. Rows with d set are
        /// still included, and each DBEszkozTipus is built from its row by the entity's own
        /// constructor.
        /// </summary>
        public ObservableDictionary<Int32, DBEszkozTipus> EszkozTipusOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<Int32, DBEszkozTipus> ret = new ObservableDictionary<Int32, DBEszkozTipus>();

                _log.Info("Eszköz tipusok lekérdezése.");

                string cmd = string.Format(@"select t1.id, t1.nev, t1.megjegyzes, t1.hardver, t1.xml, t1.aktiv, " +
                                           @" t1.d from eszkoz_tipus t1 where (t1.s = 0) order by t1.id asc");

                DataTable dataTable = _dataProvider.ReadDataTable(cmd);

                foreach (DataRow row in dataTable.Rows)
                {
                    var ca = new DBEszkozTipus(row);
                    ret.Add(ca.Id, ca);
                }

                return ret;
            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozTipusOsszesLekerdezes", "Hiba az eszköz tipusok lekérdezésekor");
            }
        }
        
        /// <summary>
        /// Returns the data list stored in the XML column of one device type. If the column cannot
        /// supply a non-empty list, it falls back to a built-in default for that id.
        /// </summary>
        public DataList EszkozTipusXmlLekerdezes(Int32 id)
        {
            try
            {
                _log.Info("Eszköz tipus xml lekérdezése.");

                string cmd = string.Format(@"select t1.xml from eszkoz_tipus t1 where (t1.id = {0})", id);

                XmlExtendedDocument doc = new XmlExtendedDocument(false);
                DataTable dataTable = _dataProvider.ReadDataTable(cmd);

                // The stored XML is used only when exactly one row matches; zero rows go straight
                // to the id-based fallback below.
                if (dataTable.Rows.Count == 1)
                {
                    if (!string.IsNullOrEmpty(dataTable.Rows[0]["XML"].ToString()))
                    {
                        doc.LoadXml(dataTable.Rows[0]["XML"].ToString());
                        // The list is read from the XML element of the loaded document; it is the
                        // same column that SaveToXml fills at registration and update.
                        XmlExtendedElement element = doc.SelectSingleNode("XML") as XmlExtendedElement;
                        DataList ret2 = new DataList(element);
                        // A parsed list with no data items is treated like a missing one and also
                        // falls through to the defaults.
                        if (ret2.DataCount > 0)
                            return ret2;
                    }
                }

                // Fallback by id: ids 2 and 145 get the Kullancs log type defaults, id 4 gets the
                // Kullancs2 defaults, and any other id gets an empty DataList.
                switch (id)
                {
                    case 2: 
                    case 145: 
                        {
                            return Devices.Kullancs.KullancsLogType.GetDefaultDataList();
                        }
                    case 4:
                        {
                            return Devices.Kullancs2.Kullancs2LogType.GetDefaultDataList();
                        }
                    default: return new DataList(); 
                }

            }
            catch (Exception e)
            {
                throw _exceptionHandling(e, "EszkozTipusXmlLekerdezes", "Hiba az eszköz tipusok xml lekérdezésekor");
            }
        }
    }
}
