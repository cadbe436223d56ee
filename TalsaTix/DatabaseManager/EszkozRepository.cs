/*
 * Keeps device rows in the eszkoz table of a Firebird database and builds the per-device log
 * tables some device types need, covering registration, update, soft deletion, lookups and
 * single-column updates driven by device packets. Registration enters through EszkozRegisztracio
 * or EszkozBeleptetoRegisztracio, which pick a type-specific wrapper by the entity's type id. Each
 * wrapper calls EszkozRegisztracioBase for the shared row, command, helper row, default settings,
 * user link and event, and only when that returns Error = 0 adds its port setting, log tables or
 * caller settings. Updates follow the same shape through EszkozFrissitesBase. Methods that open a
 * transaction do so only when none is open, and only then commit or roll back, so a wrapper, the
 * base method and the table builders share one transaction; most reads and the single-column
 * updates open none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.Kullancs3;

namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// Declares no fields of its own. Every method works through members inherited from
    /// ARepository: _dataProvider, _log, _ri, _felhasznalo, _exceptionHandling and CutString. The
    /// helper repositories it creates for settings, commands, events and program settings are all
    /// built from the same _ri, so their work lands on the same data provider settings as this
    /// class.
    /// </summary>
    public class EszkozRepository : ARepository
    {
        /// <summary>
        /// Passes the repository info to ARepository unchanged; nothing else is prepared here, so
        /// an instance holds no per-call state and can be created for a single operation.
        /// </summary>
        public EszkozRepository(IRepositoryInfo ri) : base(ri) { }

        #region Private Meth

        /// <summary>
        /// Creates the per-device log-file table, its generator, indexes, ID trigger and grant, all
        /// in one command batch. A second call for the same id fails because the objects already
        /// exist.
        /// </summary>
        public void ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS(int eszkozId)
        {
            // Used only as the label in the two log lines; the rethrow in the catch passes the
            // method name as a separate literal.
            string funcname = "ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS";
            try
            {
                _log.Info("{0}; eszközId: {1}", funcname, eszkozId);
                // The commands run in list order, and that order matters: the generator has to
                // exist before the trigger that calls GEN_ID on it, and the table has to exist
                // before its constraints, indexes, trigger and grant refer to it.
                List<string> listCommand = new List<string>();
                // The generator starts at 0, so the first row inserted without an ID gets 1.
                listCommand.Add(String.Format("CREATE GENERATOR GEN_ESZKOZ_NAPLO_FILE_{0}_ID", eszkozId));
                // Running only this command again would reset the counter and let new IDs repeat
                // old ones; within this method that cannot happen, because CREATE GENERATOR above
                // already fails for an id whose generator exists.
                listCommand.Add(String.Format("SET GENERATOR GEN_ESZKOZ_NAPLO_FILE_{0}_ID TO 0", eszkozId));
                // Every object name carries the device id as a suffix. For eszkozId 42 the batch
                // creates GEN_ESZKOZ_NAPLO_FILE_42_ID, table ESZKOZ_NAPLO_FILE_42, constraints PK_
                // and UNQ_ESZKOZ_NAPLO_FILE_42, indexes ESZKOZ_NAPLO_FILE_42_IDX1 to _IDX4 and
                // trigger ESZKOZ_NAPLO_FILE_42_BI. No foreign key ties the table to eszkoz, so
                // soft-deleting the device leaves this table and its rows in place.
                listCommand.Add(String.Format(@"CREATE TABLE ESZKOZ_NAPLO_FILE_{0} (
                ID                      UINT32 NOT NULL,                
                SORSZAM                 UINT32 NOT NULL, 
                OLVASASI_INDEX          UINT32 NOT NULL, 
                FILE_DATUM_IDO          DATETIME NOT NULL,         
                BEJEGYZESEK_SZAMA       BYTE NOT NULL,
                BEJEGYZESEK_HOSSZA      INT32 NOT NULL,
                SZOFTVER_VERZIO         BYTE NOT NULL,       
                CRC_ADD                 BYTE NOT NULL,
                CRC_XOR                 BYTE NOT NULL,            
                SERULT                  SMALLINT NOT NULL,                
                ADAT                    BLOB_32,
                IRASI_INDEX             UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                FELDOLGOZVA             BYTE,
                FELDOLGOZAS_DATUM_IDO   DATETIME        
                );", eszkozId));
                // ID is the primary key that the trigger fills on insert; SORSZAM gets its own
                // separate unique constraint in the next command.
                listCommand.Add(String.Format(@"ALTER TABLE ESZKOZ_NAPLO_FILE_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_FILE_{0} PRIMARY KEY (ID);", eszkozId));
                // SORSZAM is unique per device, so inserting the same file sequence number twice
                // fails.
                listCommand.Add(String.Format(@"ALTER TABLE ESZKOZ_NAPLO_FILE_{0} ADD CONSTRAINT UNQ_ESZKOZ_NAPLO_FILE_{0} UNIQUE (SORSZAM);", eszkozId));
                // Two ascending indexes, one per time column, so range filters on either DATUM_IDO
                // or FILE_DATUM_IDO can use an index.
                listCommand.Add(String.Format(@"CREATE ASCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX1 ON ESZKOZ_NAPLO_FILE_{0} (DATUM_IDO);", eszkozId));
                listCommand.Add(String.Format(@"CREATE ASCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX2 ON ESZKOZ_NAPLO_FILE_{0} (FILE_DATUM_IDO);", eszkozId));
                // Firebird walks an index in one direction only, so these descending indexes on ID
                // and SORSZAM are what serve MAX() and ORDER BY ... DESC on those columns; the
                // primary key's ascending index does not serve them.
                listCommand.Add(String.Format(@"CREATE DESCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX3 ON ESZKOZ_NAPLO_FILE_{0} (ID);", eszkozId));
                listCommand.Add(String.Format(@"CREATE DESCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX4 ON ESZKOZ_NAPLO_FILE_{0} (SORSZAM);", eszkozId));
                // The trigger assigns an ID only when the insert leaves ID NULL. An insert that
                // supplies its own ID keeps that value and does not advance the generator.
                listCommand.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_FILE_{0}_BI FOR ESZKOZ_NAPLO_FILE_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_FILE_{0}_ID,1);                 
                END", eszkozId));
                // Grants every right on the new table, with grant option, to the database user
                // named in the command; every table-creating batch in this class ends with the
                // same kind of grant.
                listCommand.Add(String.Format(@"GRANT ALL ON ESZKOZ_NAPLO_FILE_{0} TO BABILON WITH GRANT OPTION", eszkozId));
                // The list is handed over as an enumerator, so ExecuteCommandList consumes the
                // commands once, in the order they were added above.
                _dataProvider.ExecuteCommandList(listCommand.GetEnumerator());
                _log.Info("{0} sikeres", funcname);
            }
            catch (Exception ex)
            {
                // The exception is wrapped and rethrown, so a calling registration wrapper reaches
                // its own catch and rolls back there if it opened the transaction.
                throw _exceptionHandling(ex, "ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS", "Hiba a NAPLO_FILE_2 tábla létrehozásakor", null);
            }
        }



        /// <summary>
        /// Builds ESZKOZ_NAPLO_{id} with the fixed ID, DATUM_IDO and LOG_TIPUS columns, followed by
        /// one column per list item in list order. The list may be empty, which still gives a valid
        /// table with the three fixed columns.
        /// </summary>
        private void ESZKOZ_NAPLO_TABLA_LETREHOZAS(IList<DBEszkozNaploAdat> listAdat, uint eszkozId)
        {
            try
            {
                // Logged at Debug level on entry; the success line at the end is logged at Info.
                _log.Debug("ESZKOZ_NAPLO_TABLA_LETREHOZAS eszkozId: {0}", eszkozId);

                List<string> listCommand = new List<string>();
                // This is the only generator made for the NAPLO, SPEC and MERES tables of a
                // device: the SPEC and MERES triggers also call GEN_ESZKOZ_NAPLO_{id}_ID. This
                // method therefore has to run before either of the other two for the same device,
                // and every wrapper in this class calls it first.
                listCommand.Add(String.Format("CREATE GENERATOR GEN_ESZKOZ_NAPLO_{0}_ID", eszkozId));
                listCommand.Add(String.Format("SET GENERATOR GEN_ESZKOZ_NAPLO_{0}_ID TO 0", eszkozId));

                // The CREATE TABLE text is assembled in a StringBuilder so the column list can
                // follow listAdat; AppendLine adds line breaks, which Firebird treats as ordinary
                // whitespace.
                StringBuilder sB = new StringBuilder();
                // ID is INT32 here, while the FILE table uses UINT32 for its ID.
                sB.AppendLine(String.Format("CREATE TABLE ESZKOZ_NAPLO_{0} (ID INT32 NOT NULL, DATUM_IDO DATETIME NOT NULL, LOG_TIPUS BYTE NOT NULL", eszkozId));
                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    // Each item adds a separator line and a column line. For eszkozId 7 and two
                    // items A INT32 and B BYTE the text is the fixed part for ESZKOZ_NAPLO_7, then
                    // ", " and "A INT32", then ", " and "B BYTE", then ");", each on its own line.
                    // Columns follow list order, and the callers pass the Values of a
                    // DBEszkozTipus collection, so that collection's order decides the column
                    // order.
                    sB.AppendLine(String.Format(", "));
                    // The column name and the type name are inserted as raw SQL text. They must be
                    // valid Firebird identifiers and type names.
                    sB.AppendLine(String.Format("{0} {1}", item.OszlopNev, item.OszlopTipus.Nev));
                }
                // Closes the column list; the whole CREATE TABLE goes into the batch as a single
                // command.
                sB.AppendLine(String.Format(");"));
                listCommand.Add(sB.ToString());

                // Unlike the FILE table, the NAPLO table gets no unique constraint besides its
                // primary key.
                listCommand.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_{0} PRIMARY KEY (ID)", eszkozId));
                // One composite index on DATUM_IDO then LOG_TIPUS; it can serve filters on time
                // alone or on time and type together, but not on type alone.
                listCommand.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_{0}_IDX1 ON ESZKOZ_NAPLO_{0} (DATUM_IDO,LOG_TIPUS);", eszkozId));
                // Same rule as the FILE trigger: an ID is drawn from the generator only when the
                // insert leaves ID NULL.
                listCommand.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_{0}_BI FOR ESZKOZ_NAPLO_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_{0}_ID,1);                 
                END", eszkozId));
                listCommand.Add(String.Format(@"GRANT ALL ON ESZKOZ_NAPLO_{0} TO BABILON WITH GRANT OPTION", eszkozId));
                // Runs the generator, table, key, index, trigger and grant commands in that order.
                _dataProvider.ExecuteCommandList(listCommand.GetEnumerator());
                _log.Info("ESZKOZ_NAPLO_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Wrapped and rethrown; the wrappers do not catch it locally, so the
                // registration's own catch decides on rollback.
                throw _exceptionHandling(ex, "ESZKOZ_NAPLO_TABLA_LETREHOZAS", "Hiba az ESZKOZ_NAPLO_TABLA_LETREHOZAS eljárásban", null);
            }
        }

        /// <summary>
        /// Unlike the NAPLO table, an empty list creates no SPEC table and no generator at all.
        /// </summary>
        private void ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(IList<DBEszkozNaploAdat> listAdat, uint eszkozId)
        {
            try
            {
                _log.Debug("ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS eszkozId: {0}", eszkozId);


                if (listAdat.Count == 0)
                {
                    _log.Debug("Nincs spec adat, ezért nem kell spec táblát létrehozni! eszkozId: {0}", eszkozId);
                    return;
                }


                // No generator command is added here; the SPEC table relies on the NAPLO table's
                // generator, as the trigger below shows.
                List<string> listCommand = new List<string>();
                StringBuilder sB = new StringBuilder();
                // The three fixed columns have the same names and types as in the NAPLO table.
                sB.AppendLine(String.Format("CREATE TABLE ESZKOZ_NAPLO_SPEC_{0} (ID INT32 NOT NULL, DATUM_IDO DATETIME NOT NULL, LOG_TIPUS BYTE NOT NULL", eszkozId));
                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    sB.AppendLine(String.Format(", "));
                    // Same column text as in the NAPLO table: each item's name and type name, in
                    // list order.
                    sB.AppendLine(String.Format("{0} {1}", item.OszlopNev, item.OszlopTipus.Nev));
                }
                sB.AppendLine(String.Format(");"));
                listCommand.Add(sB.ToString());

                // Key and composite index follow the NAPLO table's pattern, with SPEC in every
                // object name.
                listCommand.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_SPEC_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_SPEC_{0} PRIMARY KEY (ID)", eszkozId));
                listCommand.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_SPEC_{0}_IDX1 ON ESZKOZ_NAPLO_SPEC_{0} (DATUM_IDO,LOG_TIPUS);", eszkozId));
                // This trigger draws from GEN_ESZKOZ_NAPLO_{id}_ID, the NAPLO table's generator.
                // The CREATE TRIGGER fails if that generator does not exist yet, and NAPLO and
                // SPEC inserts share one ID sequence, so an ID handed out in one table is not
                // handed out again in the other.
                listCommand.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_SPEC_{0}_BI FOR ESZKOZ_NAPLO_SPEC_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_{0}_ID,1);                 
                END", eszkozId));
                listCommand.Add(String.Format(@"GRANT ALL ON ESZKOZ_NAPLO_SPEC_{0} TO BABILON WITH GRANT OPTION", eszkozId));
                // Runs the table, key, index, trigger and grant commands in that order.
                _dataProvider.ExecuteCommandList(listCommand.GetEnumerator());
                _log.Info("ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                // Wrapped and rethrown so the caller's catch handles rollback.
                throw _exceptionHandling(ex, "ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS", "Hiba az ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS eljárásban", null);
            }
        }

        /// <summary>
        /// Adds one column per item to an existing SPEC table. An item whose column already exists
        /// makes the ALTER fail, so callers pass only missing columns.
        /// </summary>
        private void ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS(IList<DBEszkozNaploAdat> listAdat, uint eszkozId)
        {
            try
            {
                _log.Debug("ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS eszkozId: {0}", eszkozId);


                if (listAdat.Count == 0)
                {
                    _log.Debug("Nincs spec adat, ezért nem kell spec táblát módosítani! eszkozId: {0}", eszkozId);
                    return;
                }


                // One ALTER TABLE per item rather than one combined statement; all of them run as
                // one list.
                List<string> listCommand = new List<string>();

                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    // For eszkozId 9 and an item named X with type name BYTE the command is "ALTER
                    // TABLE ESZKOZ_NAPLO_SPEC_9 ADD X BYTE;". Each new column is appended after
                    // the existing ones.
                    listCommand.Add(string.Format("ALTER TABLE ESZKOZ_NAPLO_SPEC_{0} ADD {1} {2};", eszkozId, item.OszlopNev, item.OszlopTipus.Nev));
                }

                // If one ALTER in the list fails, the exception reaches the catch below and is
                // rethrown, so the caller's transaction decides what happens to the ALTERs that
                // already ran.
                _dataProvider.ExecuteCommandList(listCommand.GetEnumerator());
                _log.Info("ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS sikeres");
            }
            catch (Exception ex)
            {
                // Wrapped and rethrown with no parameters.
                throw _exceptionHandling(ex, "ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS", "Hiba az ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS eljárásban", null);
            }
        }


        /// <summary>
        /// An empty list creates no MERES table. Later updates detect this and create it then.
        /// </summary>
        private void ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(IList<DBEszkozNaploAdat> listAdat, uint eszkozId)
        {
            try
            {
                _log.Debug("ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS eszkozId: {0}", eszkozId);

                if (listAdat.Count == 0)
                {
                    _log.Debug("Nincs mérési adat, ezért nem kell mérési táblát létrehozni! eszkozId: {0}", eszkozId);
                    return;
                }

                // Built the same way as the NAPLO and SPEC tables, with MERES in every object
                // name.
                List<string> listCommand = new List<string>();
                StringBuilder sB = new StringBuilder();
                // Same three fixed columns as the NAPLO and SPEC tables.
                sB.AppendLine(String.Format("CREATE TABLE ESZKOZ_NAPLO_MERES_{0} (ID INT32 NOT NULL, DATUM_IDO DATETIME NOT NULL, LOG_TIPUS BYTE NOT NULL", eszkozId));
                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    sB.AppendLine(String.Format(", "));
                    sB.AppendLine(String.Format("{0} {1}", item.OszlopNev, item.OszlopTipus.Nev));
                }
                sB.AppendLine(String.Format(");"));
                listCommand.Add(sB.ToString());

                listCommand.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_MERES_{0} PRIMARY KEY (ID)", eszkozId));
                listCommand.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_MERES_{0}_IDX1 ON ESZKOZ_NAPLO_MERES_{0} (DATUM_IDO,LOG_TIPUS);", eszkozId));
                // Like the SPEC trigger, this one draws IDs from the NAPLO table's generator, so
                // the NAPLO table must already have been created for this device. When
                // EszkozKullancs3Frissites creates the MERES table later, that generator dates
                // from the device's registration.
                listCommand.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_MERES_{0}_BI FOR ESZKOZ_NAPLO_MERES_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_{0}_ID,1);                 
                END", eszkozId));
                listCommand.Add(String.Format(@"GRANT ALL ON ESZKOZ_NAPLO_MERES_{0} TO BABILON WITH GRANT OPTION", eszkozId));
                // Runs the table, key, index, trigger and grant commands in that order.
                _dataProvider.ExecuteCommandList(listCommand.GetEnumerator());
                _log.Info("ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS", "Hiba az ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS eljárásban", null);
            }
        }

        /// <summary>
        /// Adds only the listed columns. An empty list returns without touching the table.
        /// </summary>
        private void ESZKOZ_NAPLO_MERES_TABLA_MODOSITAS(IList<DBEszkozNaploAdat> listAdat, uint eszkozId)
        {
            try
            {
                _log.Debug("ESZKOZ_NAPLO_MERES_TABLA_MODOSITAS eszkozId: {0}", eszkozId);

                if (listAdat.Count == 0)
                {
                    _log.Debug("Nincs mérési adat, ezért nem kell mérési táblát módosítani! eszkozId: {0}", eszkozId);
                    return;
                }

                // Callers pass only columns the existing table lacks; EszkozKullancs3Frissites
                // builds that list by comparing the template with rdb$relation_fields.
                List<string> listCommand = new List<string>();
                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    // Same command shape as the SPEC version. For eszkozId 9 and item Y FLOAT:
                    // "ALTER TABLE ESZKOZ_NAPLO_MERES_9 ADD Y FLOAT;".
                    listCommand.Add(string.Format("ALTER TABLE ESZKOZ_NAPLO_MERES_{0} ADD {1} {2};", eszkozId, item.OszlopNev, item.OszlopTipus.Nev));
                }
                // All ALTERs run as one list inside the caller's transaction.
                _dataProvider.ExecuteCommandList(listCommand.GetEnumerator());
                _log.Info("ESZKOZ_NAPLO_MERES_TABLA_MODOSITAS sikeres");
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "ESZKOZ_NAPLO_MERES_TABLA_MODOSITAS", "Hiba az ESZKOZ_NAPLO_MERES_TABLA_MODOSITAS eljárásban", null);
            }
        }





        /// <summary>
        /// Writes an eszkoz row that keeps the caller's Id, IsDeleted and IsSystem values. It does
        /// no duplicate check and opens no transaction, and it writes none of the command, helper
        /// row, settings, user link or event that EszkozRegisztracioBase adds.
        /// </summary>
        private void EszkozRegisztracioRendszer(DBDevice entity)
        {
            // Declared before the try so the catch can hand the collected parameters to
            // _exceptionHandling for logging.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("Eszköz Regisztracio;  eszkoz: {0}", entity.Nev);
                // The id column is supplied explicitly here, unlike in EszkozRegisztracioBase,
                // where the insert returns the id.
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                parameters.Add(_dataProvider.CreateDataParameter("@par_gyari_szam", entity.GyariSzam));
                parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", entity.HardverString));
                // EszkozTipus is dereferenced without a null check, as are Csatorna below, so the
                // entity must carry both objects.
                parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_tipus_id", entity.EszkozTipus.Id));
                // Text fields are cut to 250, 1000 and 32 characters. For example, a 300-character
                // name is stored as its first 250 characters. A null Nev, Megjegyzes or
                // Telefonszam throws here.
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", entity.Telefonszam.Substring(0, Math.Min(entity.Telefonszam.Length, 32))));
                // A channel id of 0 means "none" and is stored as NULL instead of 0. The same
                // applies to ApaId below.
                if (entity.Csatorna.Id == 0)
                    parameters.Add(_dataProvider.CreateDataParameter("@par_csatorna_id", DBNull.Value));
                else
                    parameters.Add(_dataProvider.CreateDataParameter("@par_csatorna_id", entity.Csatorna.Id));
                if (entity.ApaId == 0)
                    parameters.Add(_dataProvider.CreateDataParameter("@par_apa_id", DBNull.Value));
                else
                    parameters.Add(_dataProvider.CreateDataParameter("@par_apa_id", entity.ApaId));
                // The row time comes from DateTimeServer.Instance.DTNow, the same source the base
                // registration uses.
                parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow));
                // Unlike EszkozRegisztracioBase, this insert keeps the caller's id and its deleted
                // and system flags. Software, build, the packet counters and the manufacturing
                // time start from literals.
                parameters.Add(_dataProvider.CreateDataParameter("@par_d", entity.IsDeleted ? 1 : 0));
                parameters.Add(_dataProvider.CreateDataParameter("@par_s", entity.IsSystem ? 1 : 0));
                // string.Format gets no arguments here and the text has no braces, so it is used
                // as written.
                string commandString = string.Format("insert into eszkoz " +
                                                        "(id, gyari_szam, hardver, szoftver, build, gyartasi_ido, eszkoz_tipus_id," +
                                                         "nev, megjegyzes, " +
                                                         " csatorna_id, apa_id, ujraindulasok_szama, kuldott_csomagok, fogadott_csomagok, " +
                                                         "datum_ido, d, s) " +
                                                " values (@par_id, @par_gyari_szam, @par_hardver, 0, 0, '2000.01.01. 01:01', @par_eszkoz_tipus_id, " +
                                                         " @par_nev, @par_megjegyzes, " +
                                                         "@par_csatorna_id, @par_apa_id, 0, 0, 0, " +
                                                         "@par_datum_ido, @par_d, @par_s)");
                // Runs the insert on the current connection; whether it is committed depends on
                // the caller's transaction, since this method opens none.
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozRegisztracioRendszer", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Copies the channel's external port into the device's GSM_PORT setting. It joins the
        /// caller's transaction when there is one.
        /// </summary>
        private void EszkozPortBeallitasModositas(DBDevice entity)
        {
            // Never filled, so the catch logs no parameters.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                
                // Records whether a transaction was already open, so that only a transaction this
                // method opened is committed or rolled back below.
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);

                _log.Info("EszkozPortBeallitasModositas;  eszkoz: {0} Név: {1}", entity.Id, entity.Nev);
                // When Csatorna.Id is 0 this query finds no row, so the port becomes 0.
                string query = String.Format("SELECT t1.kulso_port FROM csatorna t1 WHERE t1.id = {0}", entity.Csatorna.Id);
                // ReadOneData returns a single value as text; here that is the channel's
                // kulso_port.
                string s = _dataProvider.ReadOneData(query);
                int port = 0;
                // No channel row, an empty value, or text that does not parse leaves port at 0,
                // and 0 is then stored as GSM_PORT.
                if (!String.IsNullOrEmpty(s))
                    int.TryParse(s, out port);

                // The port is stored as a UInt16 number setting named GSM_PORT. For a channel
                // whose kulso_port is 8001, s is "8001", port becomes 8001 and the stored value is
                // "8001".
                AParameter par = new ParameterNumber("GSM_PORT", 2, port.ToString(), ParameterType.UInt16, "Külső port", "", VisualType.TextBox, false);
                // A separate BeallitasokRepository built from the same _ri writes the one setting
                // for this device id.
                BeallitasokRepository rep = new BeallitasokRepository(_ri); 
                rep.BeallitasSet(entity.Id, par);

                // Commits only if this method opened the transaction; inside a registration
                // wrapper the wrapper commits instead.
                if (!tranOpen) _dataProvider.Commit();
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                // Rolls back first when it owns the transaction, then rethrows with a
                // port-specific message.
                throw _exceptionHandling(ex, "EszkozPortBeallitasModositas", "Hiba az eszköz port beállításakor!", parameters);
            }
        }


        /// <summary>
        /// The common registration path. It inserts the device row, queues the "device added"
        /// command, creates the helper row and the default settings, links the current user and
        /// logs the event. Type-specific wrappers add their tables and settings only when this
        /// returns Error = 0.
        /// </summary>
        private EntityDBOperationResponse EszkozRegisztracioBase(DBDevice entity)
        {
            // Label for the entry log line and the error handler.
            string funcname = "EszkozRegisztracioBase";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                // Filled either with the duplicate error or with the new id and the success
                // message.
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                // Nested-transaction rule used throughout this class. A transaction is opened here
                // only if the caller has none. Only the opener commits or rolls back. When a
                // registration wrapper calls this method, all inserts, settings and per-device
                // tables go through the wrapper's single transaction.
                tranOpen = _dataProvider.IsTransactionOpen;
                // Called from a wrapper this finds the wrapper's transaction open, so this method
                // neither commits nor rolls back.
                if (!tranOpen) _dataProvider.BeginTransaction(true);

                // ToStringAll gives the full entity text; the same text, cut to 1000 characters,
                // becomes the event description at the end.
                _log.Info("{0}: {1}", funcname, entity.ToStringAll());
                if (EszkozLetezik(entity))
                {
                    // A duplicate is reported through Error = 1 and not through an exception. The
                    // transaction still commits, but nothing has been written.
                    eResp.Error = 1;
                    eResp.Message = "Ilyen típusú és gyári számú eszköz már szerepel az adatbázisban!";
                }
                else
                {
                    // The serial number is written as given; EszkozLetezik above checked it
                    // together with the type id.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_gyari_szam", entity.GyariSzam));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", entity.HardverString));
                    // Software and build come from the entity, unlike EszkozRegisztracioRendszer,
                    // which writes 0 for both.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_szoftver", entity.Szoftver));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_build", entity.Build));
                    // The manufacturing time starts as a fixed date. EszkozGyartasiIdoFrissites
                    // overwrites it once the device reports its own value.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_gyartasi_ido", new DateTime(2000, 1, 1), DbType.DateTime));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_tipus_id", entity.EszkozTipus.Id));
                    // The same truncation applies as in EszkozRegisztracioBase's sibling methods:
                    // name 250, note 1000, phone 32 characters.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", entity.Telefonszam.Substring(0, Math.Min(entity.Telefonszam.Length, 32))));
                    // The zone id is written as it is; unlike the channel and parent ids below, a
                    // zone id of 0 is not turned into NULL.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_zona_id", entity.Zona.Id));
                    // The channel and parent ids follow the same rule: 0 is stored as NULL.
                    if (entity.Csatorna.Id == 0)
                        parameters.Add(_dataProvider.CreateDataParameter("@par_csatorna_id", DBNull.Value));
                    else
                        parameters.Add(_dataProvider.CreateDataParameter("@par_csatorna_id", entity.Csatorna.Id));
                    if (entity.ApaId == 0)
                        parameters.Add(_dataProvider.CreateDataParameter("@par_apa_id", DBNull.Value));
                    else
                        parameters.Add(_dataProvider.CreateDataParameter("@par_apa_id", entity.ApaId));
                    // The restart and packet counters start from the entity's values; the counter
                    // methods at the end of this class replace them later.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_ujraindulasok_szama", entity.UjraindulasokSzama));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_kuldott_csomagok", entity.KuldottCsomagok));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_fogadott_csomagok", entity.FogadottCsomagok));
                    // Typed DbType.DateTime explicitly, like the manufacturing time above.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_datum_ido", DateTimeServer.Instance.DTNow, DbType.DateTime));

                    // New rows are always inserted as not deleted and not system, whatever the
                    // entity says.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_s", 0));


                    // The device group id is written as it is, with no 0-to-NULL rule.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.EszkozCsoportId));
                    // ReturnValue parameter that receives the id produced by the "returning id"
                    // clause of the insert below.
                    parameters.Add(_dataProvider.CreateDataParameter("@id", 0, DbType.Int32, ParameterDirection.ReturnValue));

                    // RETURNING id makes the insert hand back the id the database assigned; no id
                    // is taken from the entity for this insert.
                    string commandString = string.Format("INSERT INTO eszkoz" +
                                                                "(gyari_szam, hardver, szoftver, build, gyartasi_ido, eszkoz_tipus_id, nev, megjegyzes," +
                                                                "telefonszam, zona_id, csatorna_id,  apa_id, ujraindulasok_szama, kuldott_csomagok, fogadott_csomagok, " +
                                                                "datum_ido, d, s, eszkoz_csoport_id) " +
                                                            " VALUES(@par_gyari_szam, @par_hardver, @par_szoftver, @par_build, @par_gyartasi_ido, @par_eszkoz_tipus_id, @par_nev, @par_megjegyzes, @par_telefonszam, " +
                                                                " @par_zona_id, @par_csatorna_id, @par_apa_id, @par_ujraindulasok_szama, @par_kuldott_csomagok, @par_fogadott_csomagok, " +
                                                                " @par_datum_ido, @par_d, @par_s, @par_eszkoz_csoport_id) returning id");
                    // ExecuteCommand fills the ReturnValue parameter with the RETURNING value.
                    _dataProvider.ExecuteCommand(commandString, parameters);
                    // The RETURNING id value is read from the last parameter. "@id" must stay the
                    // last one added to the list.
                    entity.Id = uint.Parse(parameters[parameters.Count-1].Value.ToString());
                    // The entity object itself is changed, so wrappers that read entity.Id after
                    // this call see the new id; every later step in this method also keys on it.
                    eResp.Id = entity.Id;

                    // The command row is inserted with an empty text and 0 as the last argument.
                    ParancsRepository parR = new ParancsRepository(_ri);
                    parR.InsertParancs(entity, (int)ParancsTipus.PARANCS_TIPUS_ESZKOZ_HOZZA_ADAS, "", 0);

                    // Every device gets one eszkoz_seged row here. EszkozAllapotFrissites and
                    // EszkozAllapotLekerdezes only update or read that row, so they find nothing
                    // for a device registered without it.
                    string seged = string.Format("insert into eszkoz_seged(eszkoz_id, utolso_naplo_file_id, utolso_naplo_rekord_id) " + 
                                                    "values({0}, 0, 0)", entity.Id);
                    // The helper row starts with utolso_naplo_file_id and utolso_naplo_rekord_id
                    // at 0; no allapot value is written.
                    _dataProvider.ExecuteCommand(seged);

                    // A null result means the type has no default device parameters, so none are
                    // written.
                    IParameters parameters2 = Parser.GetEszkozParameters(entity.EszkozTipus.Id);
                    if (parameters2 != null)
                    {
                        BeallitasokRepository brep = new BeallitasokRepository(_ri);
                        // BeallitasokSetAll writes the type's default device parameter set for the
                        // new id.
                        brep.BeallitasokSetAll(entity.Id, parameters2);
                    }

                    // The PC-side parameter set is built from the type id cast to EszkozTipus and
                    // written through BeallitasokPCSetAll for the new device.
                    ParametersPC parametersPC = new ParametersPC((EszkozTipus)entity.EszkozTipus.Id);
                    if (parametersPC != null)
                    {
                        BeallitasokPCRepository brep = new BeallitasokPCRepository(_ri);
                        brep.BeallitasokPCSetAll(entity.Id, parametersPC);
                    }

                    // A separate list keeps the insert's parameters intact, so the catch still
                    // logs those if the stored procedure fails.
                    List<IDbDataParameter> spParameters = new List<IDbDataParameter>();
                    // _felhasznalo is the user this repository acts for; the link is written with
                    // d = 0.
                    spParameters.Add(_dataProvider.CreateDataParameter("@par_felhasznalo_id", _felhasznalo.Id));
                    spParameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Id));
                    spParameters.Add(_dataProvider.CreateDataParameter("@par_d", 0));
                    // Links the newly created device to the user performing the registration.
                    _dataProvider.ExecuteStoredProcedure("SP_U_REL_ESZKOZ_FELHASZNALO", spParameters);

                    eResp.Message = "Eszköz felvétele sikeres!";
                    // The event is written inside the same transaction as the device row, so it
                    // disappears with the row on rollback.
                    EsemenyRepository eR = new EsemenyRepository(_ri);
                    // The logged description is cut to 1000 characters.
                    eR.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozFelvetel, "", entity.Id,
                        CutString(entity.ToStringAll(), 1000), "", 0));
                }
                // Commits in both the success case and the duplicate case when this method opened
                // the transaction; the duplicate case has written nothing.
                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                // On any exception the opener rolls back, which removes the device row, command,
                // helper row, settings and user link together when this method owns the
                // transaction.
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRegisztracioBase", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        #endregion


        #region Get/Set Meth
        /// <summary>
        /// Registers a device that needs no settings from the caller: it picks the wrapper by the
        /// entity's type id and returns that wrapper's response. Readers and terminals with caller
        /// settings go through EszkozBeleptetoRegisztracio; EszkozParkolohelyFigyeloRegisztracio
        /// and EszkozKullancs3Regisztracio are called directly.
        /// </summary>
        public EntityDBOperationResponse EszkozRegisztracio(DBDevice entity) 
        {
            // Never filled; the catch passes it empty.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                // Replaced by the wrapper's response in every case except default.
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                // Opened here when none exists, so the wrapper, EszkozRegisztracioBase and every
                // table and setting call join one transaction.
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);
                _log.Info("Eszköz Regisztracio;  eszkoz: {0}", entity.Nev);
                // Unknown types fall to the default branch. It returns Error = 1 without throwing,
                // so nothing is written and the commit is empty.
                switch ((EszkozTipus)entity.EszkozTipus.Id)
                {
                    // Each case hands the entity to its wrapper; with this method holding the
                    // transaction, an exception anywhere in the wrapper undoes the base insert as
                    // well.
                    case EszkozTipus.EQBALL_KULLANCS_20:
                        eResp = EszkozKullancsRegisztracio(entity);
                        break;
                    // The after-RS variant follows the same steps as the Kullancs 2.0 case: base
                    // record, then GSM_PORT.
                    case EszkozTipus.EQBALL_KULLANCS20_RS_UTAN:
                        eResp = EszkozKullancs2Regisztracio(entity);
                        break;
                    // KULLANCS3NS uses fixed column lists from DBEszkozTipus.KULLANCS3NS; the
                    // template-based EszkozKullancs3Regisztracio is not reached from this switch.
                    case EszkozTipus.KULLANCS3NS:
                        eResp = EszkozKullancs3NSRegisztracio(entity);
                        break;
                    // Patrol and Infopult get NAPLO and SPEC tables but no port setting.
                    case EszkozTipus.KULLANC_PATROL:
                        eResp = EszkozPatrolRegisztracio(entity);
                        break;
                    case EszkozTipus.INFOPULT:
                        eResp = EszkozInfopultRegisztracio(entity);
                        break;
                    // RTK_SENTINTEL_REMOTE_CAN also gets a DISPLAY_PORT one above the highest
                    // stored value.
                    case EszkozTipus.RTK_SENTINTEL_REMOTE_CAN:
                        eResp = EszkozRTKSentinelRemoteCanRegisztracio(entity);
                        break;
                    // WEATHERSTATION uses the DBEszkozTipus.WEATHER_STATION entry and creates
                    // FILE, NAPLO, SPEC and MERES tables.
                    case EszkozTipus.WEATHERSTATION:
                        eResp = EszkozWeatherStationRegisztracio(entity);
                        break;
                    // The five TALSATIX_WEATHER_STATION cases each set the port and then create
                    // FILE, NAPLO, SPEC and MERES tables, each from its own DBEszkozTipus entry.
                    case EszkozTipus.TALSATIX_WEATHER_STATION:
                        eResp = EszkozTalsaTixWeatherStationRegisztracio(entity);
                        break;
                    case EszkozTipus.TALSATIX_WEATHER_STATION_KIS_NODE:
                        eResp = EszkozTalsaTixWeatherStationKisNodeRegisztracio(entity);
                        break;
                    case EszkozTipus.TALSATIX_WEATHER_STATION_NAGY_NODE:
                        eResp = EszkozTalsaTixWeatherStationNagyNodeRegisztracio(entity);
                        break;
                    case EszkozTipus.TALSATIX_WEATHER_STATION_BAZIS:
                        eResp = EszkozTalsaTixWeatherStationBazisRegisztracio(entity);
                        break;
                    case EszkozTipus.TALSATIX_WEATHER_STATION_RTK_BAZIS:
                        eResp = EszkozTalsaTixWeatherStationRTKBazisRegisztracio(entity);
                        break;
                    // GSM_ATJELZO looks up its column lists through DBEszkozTipus.DictTipus by the
                    // entity's type id.
                    case EszkozTipus.GSM_ATJELZO:
                        eResp = GSMAtjelzoRegisztracio(entity);
                        break;
                    // ADAGOLO and CALNETIA_METEOROLOGIA get only the base record.
                    case EszkozTipus.ADAGOLO:
                        eResp = AdagoloRegisztracio(entity);
                        break;
                    case EszkozTipus.CALNETIA_METEOROLOGIA:
                        eResp = CALNETIAMeteorologiaRegisztracio(entity);
                        break;

                    // These types only get the common base record here, with no log tables.
                    // EszkozBeleptetoRegisztracio routes some of the same type ids to their own
                    // handlers.
                    case EszkozTipus.RFID_READER4125KHZ:
                    case EszkozTipus.RFID_READER4125KHZ_MIFARE:
                    case EszkozTipus.RFID_READER4125KHZTIRIS:
                        eResp = EszkozRegisztracioBase(entity);
                        break;
                    case EszkozTipus.KULLANC_ECHO:
                        eResp = EszkozEKullancsRegisztracio(entity);
                        break;
                    // BSSD_CHS creates FILE, NAPLO and SPEC tables but no MERES table.
                    case EszkozTipus.BSSD_CHS:
                        eResp = EszkozTalsaTixBSSDRegisztracio(entity);
                        break;
                    // Error = 1 with a generic message; EszkozRegisztracioBase is not called, so
                    // no row, command or event is written.
                    default:
                        eResp.Error = 1;
                        eResp.Message = "Hiba az eszköz regisztrációjakor!";
                        break;
                }
                // Commits only when this method opened the transaction.
                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                // Rolls back only its own transaction; an outer caller's transaction is left to
                // that caller.
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Registers access-control readers and terminals. lp holds the settings the caller has
        /// filled in; each wrapper writes them with BeallitasokSet after the base record and any
        /// log tables, and group rights follow if the program settings ask for them.
        /// </summary>
        public EntityDBOperationResponse EszkozBeleptetoRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                // Opened when none exists, so the wrapper's work and the rights procedure below
                // commit or roll back together.
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);

                _log.Info("Eszköz beléptető Regisztracio;  eszkoz: {0}", entity.Nev);
                switch ((EszkozTipus)entity.EszkozTipus.Id)
                {

                    // RFID_READER and MULTI_RFID_READER get the lp settings only, with no log
                    // tables.
                    case EszkozTipus.RFID_READER:
                        eResp = EszkozRFIDReaderRegisztracio(entity, lp);
                        break;
                    case EszkozTipus.MULTI_RFID_READER:
                        eResp = EszkozMultiRFIDReaderRegisztracio(entity, lp);
                        break;
                    // RFID_TERMINAL_4125 uses the DBEszkozTipus.RFID_TERMINAL column lists.
                    case EszkozTipus.RFID_TERMINAL_4125:
                        eResp = EszkozRFIDTerminalRegisztracio(entity, lp);
                        break;
                    case EszkozTipus.RFID_READER4:
                        eResp = EszkozRFIDReader4Regisztracio(entity, lp);
                        break;
                    // Through this method the two types also listed in EszkozRegisztracio get
                    // NAPLO and SPEC tables and the lp settings, which the EszkozRegisztracio path
                    // does not create.
                    case EszkozTipus.RFID_READER4125KHZ_MIFARE:
                        eResp = EszkozRFIDReader4125KhzMifareRegisztracio(entity, lp);
                        break;
                    case EszkozTipus.RFID_READER4TIRIS:
                        eResp = EszkozRFIDReader4TirisRegisztracio(entity, lp);
                        break;
                    case EszkozTipus.RFID_READER4125KHZTIRIS:
                        eResp = EszkozRFIDReader4125KhzTirisRegisztracio(entity, lp);
                        break;
                    case EszkozTipus.RFID_READER4125KHZ_MIFARE_TIRIS:
                        eResp = EszkozRFIDReader4125KhzMifareTirisRegisztracio(entity, lp);
                        break;
                    case EszkozTipus.RFID_READER4MIFARE:
                        eResp = EszkozRFIDReader4MifareRegisztracio(entity, lp);
                        break;
                    // The work-time terminal gets NAPLO and SPEC tables from
                    // DBEszkozTipus.MUNKAIDO_TERMINAL.
                    case EszkozTipus.RFID_TERMINAL_MUNKAIDO:
                        eResp = EszkozMunkaidoTerminalRegisztracio(entity, lp);
                        break;
                    // All six PIN variants share one wrapper and therefore the
                    // RFID_READER4PIN_125KHZ column lists.
                    case EszkozTipus.RFID_READER4PIN_125KHZ:
                    case EszkozTipus.RFID_READER4PIN_125KHZ_8PIN:
                    case EszkozTipus.RFID_READER4PIN_125KHZ_16PIN:
                    case EszkozTipus.RFID_READER4PIN_125KHZMIFARE_8PIN:
                    case EszkozTipus.RFID_READER4PIN_125KHZMIFARE_16PIN:
                    case EszkozTipus.RFID_READER4PIN_13MHZ_8PIN:
                        eResp = EszkozRFIDReader4PinRegisztracio(entity, lp);
                        break;
                    // Unknown types return Error = 1 without writing anything.
                    default:
                        eResp.Error = 1;
                        eResp.Message = "Hiba az eszköz regisztrációjakor!";
                        break;
                }
                // Group-based access rights are applied only after a successful registration, and
                // only if the program setting enables them.
                if (!eResp.IsError)
                {
                    // The program settings are read inside the same transaction as the new device.
                    DBProgramBeallitas pb = new ProgramBeallitasokRepository(_ri).ProgramBeallitasokLekerdezes();
                    _log.Debug("Csoportonkénti jog állítás: {0}", pb.IsCsoportonkentiJogAllitas);
                    if (pb.IsCsoportonkentiJogAllitas)
                    {
                        // The list was empty until here; the device id is the one
                        // EszkozRegisztracioBase set on the entity.
                        parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Id));
                        parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.EszkozCsoportId));
                        // The stored procedure receives the new device's id and its group id.
                        _dataProvider.ExecuteStoredProcedure("SP_U_JOG_ESZKOZ_KARTYA_ECS", parameters);
                    }
                }
                
                

                // Commits the registration and the rights update together when this method opened
                // the transaction.
                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                // Passes null instead of the parameter list to the error handler.
                throw _exceptionHandling(ex, "EszkozBeleptetoRegisztracio", "Hiba az eszköz regisztrációjakor", null);
            }
        }

        /// <summary>
        /// Kullancs 2.0 registration: base record, then the GSM_PORT setting from the device's
        /// channel; no log tables.
        /// </summary>
        private EntityDBOperationResponse EszkozKullancsRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz Kullancs Regisztracio;  eszkoz: {0}", entity.Nev);

                // The base call finds this method's or an outer transaction open, so its own
                // commit and rollback do nothing here.
                eResp = EszkozRegisztracioBase(entity);

                // Port setup runs only after a successful base insert, so a duplicate leaves
                // nothing behind.
                if (eResp.Error == 0)
                {
                    // Runs after the base insert because it needs entity.Id, which that insert
                    // set.
                    EszkozPortBeallitasModositas(entity);
                }

                // Commits the base record and the port setting together when this method opened
                // the transaction.
                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancsRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Echo variant: the same steps as EszkozKullancsRegisztracio, base record then GSM_PORT.
        /// </summary>
        private EntityDBOperationResponse EszkozEKullancsRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz eKullancs Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    EszkozPortBeallitasModositas(entity);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancsRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// BSSD_CHS registration: base record, GSM_PORT, then FILE, NAPLO and SPEC tables.
        /// </summary>
        private EntityDBOperationResponse EszkozTalsaTixBSSDRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz TalsaTix BSSD Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    // The port is written before any table is created.
                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    // NAPLO is created before SPEC because the SPEC trigger uses the generator
                    // that NAPLO's batch creates; the FILE table has its own generator and does
                    // not depend on either.
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_BSSD.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_BSSD.ListNaploAdatSpec.Values.ToList(), entity.Id);

                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancsRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// After-RS Kullancs 2.0: base record then GSM_PORT, the same as
        /// EszkozKullancsRegisztracio.
        /// </summary>
        private EntityDBOperationResponse EszkozKullancs2Regisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz Kullancs2 Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    EszkozPortBeallitasModositas(entity);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancs2Regisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }


        /// <summary>
        /// KULLANCS3NS: base record, GSM_PORT, then NAPLO and SPEC tables from
        /// DBEszkozTipus.KULLANCS3NS; no FILE or MERES table and no template.
        /// </summary>
        private EntityDBOperationResponse EszkozKullancs3NSRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz Kullancs3NS Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.KULLANCS3NS.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.KULLANCS3NS.ListNaploAdatSpec.Values.ToList(), entity.Id);

                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancs3NSRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Patrol registration: base record plus NAPLO and SPEC tables; no port setting.
        /// </summary>
        private EntityDBOperationResponse EszkozPatrolRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz Patrol Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.PATROL.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.PATROL.ListNaploAdatSpec.Values.ToList(), entity.Id);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozPatrolRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Infopult registration: base record plus NAPLO and SPEC tables from
        /// DBEszkozTipus.INFOPULT; no port setting.
        /// </summary>
        private EntityDBOperationResponse EszkozInfopultRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz Infopult Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.INFOPULT.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.INFOPULT.ListNaploAdatSpec.Values.ToList(), entity.Id);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozInfopultRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Public, so a plain RFID reader can also be registered directly: base record, then the lp
        /// settings, with no log tables.
        /// </summary>
        public EntityDBOperationResponse EszkozRFIDReaderRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFIDReader Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    // The caller's lp settings are written after the type defaults that the base
                    // registration stored, so lp is applied last.
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReaderRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps as EszkozRFIDReaderRegisztracio, for MULTI_RFID_READER.
        /// </summary>
        public EntityDBOperationResponse EszkozMultiRFIDReaderRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz MultiRFIDReader Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozMultiRFIDReaderRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }



        /// <summary>
        /// RFID terminal: base record, NAPLO and SPEC tables from DBEszkozTipus.RFID_TERMINAL, then
        /// the lp settings.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDTerminalRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Terminal Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_TERMINAL.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_TERMINAL.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    // Settings are written only after the tables, so a table failure stops before
                    // any lp value is stored.
                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDTerminalRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Work-time terminal: the same steps as the RFID terminal, with the MUNKAIDO_TERMINAL
        /// column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozMunkaidoTerminalRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz Munkaidő Terminal Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.MUNKAIDO_TERMINAL.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.MUNKAIDO_TERMINAL.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozMunkaidoTerminalRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// RFID_READER4: base record, NAPLO and SPEC tables from its DBEszkozTipus entry, then lp.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4Regisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4 Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4Regisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the RFID_READER4_125KHZ_MIFARE column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4125KhzMifareRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4 125Khz Mifare Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_125KHZ_MIFARE.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_125KHZ_MIFARE.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4125KhzMifareRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the RFID_READER4_TIRIS column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4TirisRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4 Tiris Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_TIRIS.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_TIRIS.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4TirisRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the RFID_READER4_125KHZ_TIRIS column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4125KhzTirisRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4 125 Khz Tiris Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_125KHZ_TIRIS.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_125KHZ_TIRIS.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4125KhzTirisRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the RFID_READER4_125KHZ_MIFARE_TIRIS column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4125KhzMifareTirisRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4 125 Khz Mifare Tiris Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_125KHZ_MIFARE_TIRIS.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4_125KHZ_MIFARE_TIRIS.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4125KhzMifareTirisRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the RFID_READER4MIFARE column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4MifareRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4Mifare Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4MIFARE.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4MIFARE.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4MifareRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Shared by the six PIN reader types; each of them gets the RFID_READER4PIN_125KHZ column
        /// lists, whatever its own type id.
        /// </summary>
        private EntityDBOperationResponse EszkozRFIDReader4PinRegisztracio(DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RFID Reader4Pin Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4PIN_125KHZ.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RFID_READER4PIN_125KHZ.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRFIDReader4MifareRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Registers a parking-spot monitor: base record, then the TOTEM_OSZLOP_ID and TERULET_ID
        /// settings from the arguments, then lp. It is not a case in either registration switch, so
        /// callers call it directly.
        /// </summary>
        public EntityDBOperationResponse EszkozParkolohelyFigyeloRegisztracio(DBDevice entity, long totemOszlopId, long teruletId,  List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("EszkozParkolohelyFigyeloRegisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    // A fresh parameter set supplies the two parameter objects; only their Value
                    // is changed before each one is written alone.
                    TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameters param = new TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameters();
                    // Each parameter is written on its own before lp. Because lp is written last,
                    // its values win for any parameter it also contains.
                    param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID].Value = totemOszlopId.ToString();
                    // For totemOszlopId 15 the TOTEM_OSZLOP_ID setting is stored as "15".
                    er.BeallitasokSet(entity.Id, new List<AParameter>() { param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID] });
                    param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TERULET_ID].Value = teruletId.ToString();
                    // teruletId is stored the same way, as its decimal text, under TERULET_ID.
                    er.BeallitasokSet(entity.Id, new List<AParameter>() { param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TERULET_ID] });
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozParkolohelyFigyeloRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Registers a Kullancs3 from a template: base record, NAPLO table from
        /// DBEszkozTipus.KULLANCS3, the template's device and PC settings, SPEC and MERES tables
        /// from the template's column lists, an initial state packet, and finally GSM_PORT.
        /// </summary>
        public EntityDBOperationResponse EszkozKullancs3Regisztracio(DBDevice entity, uint templateId)
        {

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("EszkozKullancs3Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.KULLANCS3.ListNaploAdat.Values.ToList(), entity.Id);

                    // The dictionary indexer throws for an unknown templateId. The catch below
                    // then rolls back the whole registration, including the base insert.
                    Kullancs3Template template = Kullancs3Template.DictKullancs3Template[templateId];
                    // The template's parameter sets are written after the type defaults that
                    // EszkozRegisztracioBase stored a moment earlier.
                    BeallitasokRepository brep = new BeallitasokRepository(_ri);
                    brep.BeallitasokSetAll(entity.Id, template.Parameters);
                    BeallitasokPCRepository brepPC = new BeallitasokPCRepository(_ri);
                    brepPC.BeallitasokPCSetAll(entity.Id, template.ParametersPC);
                    // The SPEC and MERES column lists come from the template, not from
                    // DBEszkozTipus, so two Kullancs3 devices with different templates get
                    // different columns.
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(template.ListEszkozNaploAdatSpec, entity.Id);
                    // MERES comes after NAPLO, whose generator its trigger uses.
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(template.ListEszkozNaploAdatMeres, entity.Id);


                    // The packet is built with its default contents and only the template field
                    // set.
                    Kullancs3AllapotPacket packet = new Kullancs3AllapotPacket();
                    (packet.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Template = (ushort)template.Id;

                    // Runs after EszkozRegisztracioBase, which inserts the eszkoz_seged row this
                    // update targets. It sets the initial state packet carrying the chosen
                    // template id.
                    EszkozAllapotFrissites(entity.Id, packet.ToBytes());


                    // The port setting comes last; a failure here still rolls back everything
                    // above when this method owns the transaction.
                    EszkozPortBeallitasModositas(entity);

                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancs3Regisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }
        
        

        /// <summary>
        /// RTK remote CAN registration: base record, GSM_PORT, NAPLO and SPEC tables, then a
        /// DISPLAY_PORT one above the highest stored one.
        /// </summary>
        private EntityDBOperationResponse EszkozRTKSentinelRemoteCanRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz RTKSentinelRemoteCan Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    // The port setting is written before the log tables.
                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.RTK_SENTINTEL_REMOTE_CAN.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.RTK_SENTINTEL_REMOTE_CAN.ListNaploAdatSpec.Values.ToList(), entity.Id);

                    // This reads the values of all devices, which can include this device's own
                    // DISPLAY_PORT if the base registration already wrote one.
                    string query = string.Format("select t1.ertek from beallitas_pc t1 where t1.nev = 'DISPLAY_PORT'");
                    // Reads every stored DISPLAY_PORT value from beallitas_pc, across all devices
                    // and including deleted ones.
                    DataTable table = _dataProvider.ReadDataTable(query);
                    // The new DISPLAY_PORT is one above the highest one stored for any device. For
                    // example, stored values 5000 and 5003 give 5004. Values that do not parse
                    // count as 0.
                    int max = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        int tmp = 0;
                        string s = row["ertek"].ToString();
                        int.TryParse(s, out tmp);
                        if (tmp > max) max = tmp;
                    }

                    // If no positive DISPLAY_PORT exists, nothing is written here. The device then
                    // keeps whatever value the defaults written during the base registration gave
                    // it.
                    if (max > 0)
                    {
                        // A fresh PC parameter set for the type supplies the DISPLAY_PORT
                        // parameter; only that one parameter is written.
                        ParametersPC parameters2 = new ParametersPC(EszkozTipus.RTK_SENTINTEL_REMOTE_CAN);
                        parameters2[ParameterNamePC.DISPLAY_PORT].Value = (max + 1).ToString();
                        BeallitasokPCRepository brep = new BeallitasokPCRepository(_ri);
                        // The value written is max + 1 as text, so for a highest value of 5003 the
                        // device gets "5004".
                        brep.BeallitasokPCSet(entity.Id, new List<AParameter>() { parameters2[ParameterNamePC.DISPLAY_PORT] });
                    }
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozRTKSentinelRemoteCanRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Weather station registration: base record, GSM_PORT, then FILE, NAPLO, SPEC and MERES
        /// tables from DBEszkozTipus.WEATHER_STATION.
        /// </summary>
        private EntityDBOperationResponse EszkozWeatherStationRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz WeatherStation Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    // NAPLO follows FILE; SPEC and MERES come after NAPLO because their triggers
                    // use its generator.
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.WEATHER_STATION.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.WEATHER_STATION.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    // A MERES table is made only if the type has measurement columns.
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(DBEszkozTipus.WEATHER_STATION.ListNaploAdatMeres.Values.ToList(), entity.Id);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozWeatherStationRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the TALSATIX_WEATHER_STATION column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozTalsaTixWeatherStationRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz TalsaTixWeatherStation Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatMeres.Values.ToList(), entity.Id);
                    
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTalsaTixWeatherStationRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the TALSATIX_WEATHER_STATION_BAZIS column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozTalsaTixWeatherStationBazisRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz EszkozTalsaTixWeatherStationBazis Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_BAZIS.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_BAZIS.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_BAZIS.ListNaploAdatMeres.Values.ToList(), entity.Id);
                    
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTalsaTixWeatherStationBazisRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the TALSATIX_WEATHER_STATION_RTK_BAZIS column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozTalsaTixWeatherStationRTKBazisRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz EszkozTalsaTixWeatherStationRTKBazisRegisztracio Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_RTK_BAZIS.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_RTK_BAZIS.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_RTK_BAZIS.ListNaploAdatMeres.Values.ToList(), entity.Id);
                    
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTalsaTixWeatherStationRTKBazisRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the TALSATIX_WEATHER_STATION_KIS_NODE column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozTalsaTixWeatherStationKisNodeRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz EszkozTalsaTixWeatherStationKisNodeRegisztracio Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_KIS_NODE.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_KIS_NODE.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_KIS_NODE.ListNaploAdatMeres.Values.ToList(), entity.Id);
                    
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTalsaTixWeatherStationKisNodeRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// The same steps with the TALSATIX_WEATHER_STATION_NAGY_NODE column lists.
        /// </summary>
        private EntityDBOperationResponse EszkozTalsaTixWeatherStationNagyNodeRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz EszkozTalsaTixWeatherStationNagyNodeRegisztracio Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_NAGY_NODE.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_NAGY_NODE.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION_NAGY_NODE.ListNaploAdatMeres.Values.ToList(), entity.Id);

                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTalsaTixWeatherStationNagyNodeRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// Soil scanner registration: base record, GSM_PORT, then FILE, NAPLO and SPEC tables, with
        /// no MERES table.
        /// </summary>
        private EntityDBOperationResponse EszkozTalajScannerRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("Eszköz EszkozTalajScannerRegisztracio Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {

                    EszkozPortBeallitasModositas(entity);

                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    // This registration uses the TALSATIX_WEATHER_STATION column lists for its log
                    // tables.
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.TALSATIX_WEATHER_STATION.ListNaploAdatSpec.Values.ToList(), entity.Id);
                    
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTalajScannerRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// GSM_ATJELZO registration: base record, then FILE, NAPLO and SPEC tables chosen by the
        /// entity's own type id; no port setting.
        /// </summary>
        public EntityDBOperationResponse GSMAtjelzoRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                // Logged at Debug level, while most registrations log at Info.
                _log.Debug("Eszköz Teszt Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                    //Naplo tábla létrehozás, file tábla létrehozás
                    ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS((int)entity.Id);
                    // The type entry is looked up by id. A type missing from DictTipus throws,
                    // which rolls back the registration.
                    ESZKOZ_NAPLO_TABLA_LETREHOZAS(DBEszkozTipus.DictTipus[entity.EszkozTipus.Id].ListNaploAdat.Values.ToList(), entity.Id);
                    ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS(DBEszkozTipus.DictTipus[entity.EszkozTipus.Id].ListNaploAdatSpec.Values.ToList(), entity.Id);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "GSMAtjelzoRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// ADAGOLO registration writes only the base record; the success branch below adds nothing.
        /// </summary>
        public EntityDBOperationResponse AdagoloRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Debug("Eszköz Adagoló Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "AdagoloRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }

        /// <summary>
        /// CALNETIA_METEOROLOGIA registration writes only the base record.
        /// </summary>
        public EntityDBOperationResponse CALNETIAMeteorologiaRegisztracio(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();

                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Debug("Eszköz CALNETIAMeteorologia Regisztracio;  eszkoz: {0}", entity.Nev);

                eResp = EszkozRegisztracioBase(entity);

                if (eResp.Error == 0)
                {
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                // This type gets only the base record, with no log tables or extra settings.
                throw _exceptionHandling(ex, "CALNETIAMeteorologiaRegisztracio", "Hiba az eszköz regisztrációjakor", parameters);
            }
        }
        


        /// <summary>
        /// Shared update path: it refuses a type and serial number clash, otherwise updates the
        /// editable columns of the eszkoz row and logs an event with before and after snapshots.
        /// Type, hardware, software, build, counters and flags are not touched.
        /// </summary>
        private EntityDBOperationResponse EszkozFrissitesBase(DBDevice originalEntity, DBDevice entity)
        {
            string funcname = "EszkozFrissitesBase";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                // The id is set before the duplicate check, so even an Error = 1 response names
                // the device.
                eResp.Id = entity.Id;
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);



                _log.Info("{0}: {1}", funcname, entity.ToStringAll());
                // The same duplicate check as in registration applies to the new serial number. On
                // a clash the row is left untouched and Error = 1 is returned, with no exception.
                if (EszkozLetezik(entity))
                {
                    eResp.Error = 1;
                    eResp.Message = "Ilyen típusú és gyári számú eszköz már szerepel az adatbázisban!";
                }
                else
                {
                    // The WHERE clause below uses this id.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_gyari_szam", entity.GyariSzam));
                    // The same truncation limits as on insert: 250, 1000 and 32 characters.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_nev", entity.Nev.Substring(0, Math.Min(entity.Nev.Length, 250))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_megjegyzes", entity.Megjegyzes.Substring(0, Math.Min(entity.Megjegyzes.Length, 1000))));
                    parameters.Add(_dataProvider.CreateDataParameter("@par_telefonszam", entity.Telefonszam.Substring(0, Math.Min(entity.Telefonszam.Length, 32))));
                    // The zone id keeps the insert's rule: 0 is written as 0, not NULL.
                    parameters.Add(_dataProvider.CreateDataParameter("@par_zona_id", entity.Zona.Id));
                    // The channel and parent ids follow the same rule as in registration: 0 is
                    // stored as NULL.
                    if (entity.Csatorna.Id == 0)
                        parameters.Add(_dataProvider.CreateDataParameter("@par_csatorna_id", DBNull.Value));
                    else
                        parameters.Add(_dataProvider.CreateDataParameter("@par_csatorna_id", entity.Csatorna.Id));
                    if (entity.ApaId == 0)
                        parameters.Add(_dataProvider.CreateDataParameter("@par_apa_id", DBNull.Value));
                    else
                        parameters.Add(_dataProvider.CreateDataParameter("@par_apa_id", entity.ApaId));

                    parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.EszkozCsoportId));

                    // An Id that matches no row updates zero rows, and the method still returns
                    // the success message and writes the event.
                    string commandString = string.Format("UPDATE eszkoz t1 " +
                                                            " SET t1.gyari_szam = @par_gyari_szam, " +
                                                            " t1.nev = @par_nev, " +
                                                            " t1.megjegyzes = @par_megjegyzes, " +
                                                            " t1.telefonszam = @par_telefonszam, " +
                                                            " t1.zona_id = @par_zona_id, " +
                                                            " t1.csatorna_id = @par_csatorna_id, " +
                                                            " t1.apa_id = @par_apa_id, " +
                                                            " t1.eszkoz_csoport_id = @par_eszkoz_csoport_id " +
                                                         " WHERE t1.id = @par_id");
                    _dataProvider.ExecuteCommand(commandString, parameters);
                    eResp.Message = "Eszköz frissítése sikeres!";
                    EsemenyRepository eR = new EsemenyRepository(_ri);
                    // Both before and after snapshots are stored, each cut to 1000 characters.
                    eR.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozFrissites, "", entity.Id,
                                                            CutString(originalEntity.ToStringAll(), 1000), CutString(entity.ToStringAll(), 1000), 0));
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                // Passes an empty user message to the error handler.
                throw _exceptionHandling(ex, funcname, "", parameters);
            }
        }

        /// <summary>
        /// Eszköz létezés vizsgálat: gyári szám és típus alapján
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool EszkozLetezik(DBDevice entity)
        {
            string funcname = "EszkozLetezik";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                tranOpen = _dataProvider.IsTransactionOpen;
                // Even this read-only check joins or opens a transaction; as with the writers,
                // only the opener commits.
                if (!tranOpen) _dataProvider.BeginTransaction(true);
                bool isOk = false;

                _log.Debug("{0}: {1}", funcname, entity.ToStringAll());
                // Only serial number and type id are compared; hardware, name and the other
                // columns play no part.
                parameters.Add(_dataProvider.CreateDataParameter("@par_gyari_szam", entity.GyariSzam));
                parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_tipus_id", entity.EszkozTipus.Id));
                // The device's own row is excluded. An update that keeps its own type and serial
                // number is therefore not reported as a duplicate. Soft-deleted rows (d = 1) are
                // ignored, so a deleted device's serial number can be registered again.
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                string commandString = string.Format("SELECT t1.id FROM eszkoz t1 WHERE " +
                    "((t1.gyari_szam = @par_gyari_szam) AND (t1.eszkoz_tipus_id = @par_eszkoz_tipus_id) AND (t1.d = 0) AND (t1.id <> @par_id))");
                // Returns the id of a matching row as text, or empty when none matches.
                string s = _dataProvider.ReadOneData(commandString, parameters);
                // Any non-empty first column means another live device has the same type and
                // serial number.
                if (!String.IsNullOrEmpty(s)) isOk = true;

                if (!tranOpen) _dataProvider.Commit();
                return isOk;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozLetezik", "Hiba az EszkozLetezik eljárásban", parameters);
            }
        }

        /// <summary>
        /// Public update for devices with no extra settings; it wraps EszkozFrissitesBase in a
        /// transaction of its own when none is open.
        /// </summary>
        public EntityDBOperationResponse EszkozFrissites(DBDevice originalEntity, DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                // Replaced by the base method's response below, which carries the same id.
                eResp.Id = entity.Id;
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);

                _log.Info("Eszköz Frissites; id: {0}", entity.Id);

                eResp = EszkozFrissitesBase(originalEntity, entity);

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozFrissites", "Hiba az eszköz frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Updates an access-control device: base update, then the lp settings, then group rights
        /// if the group changed and the program settings ask for it.
        /// </summary>
        public EntityDBOperationResponse EszkozBeleptetoFrissites(DBDevice originalEntity, DBDevice entity, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                eResp.Id = entity.Id;
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);

                _log.Info("Eszköz Frissites; id: {0}", entity.Id);
                eResp = EszkozFrissitesBase(originalEntity, entity);

                if (eResp.Error == 0)
                {
                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    // lp is written on every successful update, even when the group is unchanged.
                    er.BeallitasokSet(entity.Id, lp);

                    // Rights are recalculated only when the device group actually changed.
                    if (originalEntity.EszkozCsoportId != entity.EszkozCsoportId)
                    {
                        // Read only when the group changed, inside the same transaction.
                        DBProgramBeallitas pb = new ProgramBeallitasokRepository(_ri).ProgramBeallitasokLekerdezes();
                        _log.Debug("Csoportonkénti jog állítás: {0}", pb.IsCsoportonkentiJogAllitas);
                        if (pb.IsCsoportonkentiJogAllitas)
                        {
                            // The same stored procedure and arguments as at registration.
                            parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", entity.Id));
                            parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_csoport_id", entity.EszkozCsoportId));
                            _dataProvider.ExecuteStoredProcedure("SP_U_JOG_ESZKOZ_KARTYA_ECS", parameters);
                        }
                    }
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozBeleptetoFrissites", "Hiba az eszköz frissítésekor", parameters);
            }
        }



        /// <summary>
        /// Update counterpart of EszkozParkolohelyFigyeloRegisztracio: base update, then
        /// TOTEM_OSZLOP_ID, TERULET_ID and lp, in that order.
        /// </summary>
        public EntityDBOperationResponse EszkozParkolohelyFigyeloFrissites(DBDevice originalEntity, DBDevice entity, long totemOszlopId, long teruletId, List<AParameter> lp)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                eResp.Id = entity.Id;
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("EszkozParkolohelyFigyeloFrissites; id: {0}", entity.Id);

                eResp = EszkozFrissitesBase(originalEntity, entity);

                if (eResp.Error == 0)
                {
                    BeallitasokRepository er = new BeallitasokRepository(_ri);
                    TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameters param = new TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameters();
                    // The same write order applies as in registration: lp last, so it overrides
                    // the two id parameters.
                    param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID].Value = totemOszlopId.ToString();
                    er.BeallitasokSet(entity.Id, new List<AParameter>() { param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID] });
                    param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TERULET_ID].Value = teruletId.ToString();
                    er.BeallitasokSet(entity.Id, new List<AParameter>() { param[TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.TERULET_ID] });
                    er.BeallitasokSet(entity.Id, lp);
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozParkolohelyFigyeloFrissites", "Hiba az eszköz frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Returns whether a relation of that exact name exists. Firebird compares CHAR values
        /// ignoring trailing blanks, so the padded RDB$RELATION_NAME matches an unpadded argument,
        /// but case must match, and unquoted names are stored in upper case.
        /// </summary>
        private bool _isTableExists(string tableName)
        {
            bool ret = false;
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // A null name is sent as empty, which matches no relation, so false is returned.
            parameters.Add(_dataProvider.CreateDataParameter("@par_table_name", tableName ?? String.Empty));
            // The name goes as a parameter, not into the query text.
            string commandString = "SELECT RDB$RELATION_NAME FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = @par_table_name";
            string s = _dataProvider.ReadOneData(commandString, parameters);
            if (!String.IsNullOrEmpty(s)) ret = true;
            return ret;
        }

        /// <summary>
        /// Updates a Kullancs3 and moves it to a template: base update, the template's settings,
        /// then the SPEC and MERES tables get the template's missing columns, or the MERES table is
        /// created if it is absent.
        /// </summary>
        public EntityDBOperationResponse EszkozKullancs3Frissites(DBDevice originalEntity, DBDevice entity, uint originalTemplateId, uint templateId)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                eResp.Id = entity.Id;
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);


                _log.Info("EszkozKullancs3Frissites; id: {0}", entity.Id);

                eResp = EszkozFrissitesBase(originalEntity, entity);

                if (eResp.Error == 0)
                {
                    // Both template ids must exist in the dictionary, otherwise the indexer throws
                    // and the update is rolled back. The original template is looked up but only
                    // the new one drives the changes.
                    Kullancs3Template originalTemplate = Kullancs3Template.DictKullancs3Template[originalTemplateId];
                    Kullancs3Template template = Kullancs3Template.DictKullancs3Template[templateId];
                    BeallitasokRepository brep = new BeallitasokRepository(_ri);
                    // The new template's device and PC parameter sets are written in full, as at
                    // registration.
                    brep.BeallitasokSetAll(entity.Id, template.Parameters);

                    BeallitasokPCRepository brepPC = new BeallitasokPCRepository(_ri);
                    brepPC.BeallitasokPCSetAll(entity.Id, template.ParametersPC);

                    // Collects SPEC columns the table lacks. For a table with ID, DATUM_IDO,
                    // LOG_TIPUS and TEMP and a template listing TEMP and HUM, newList ends up
                    // holding only HUM.
                    List<DBEszkozNaploAdat> newList = new List<DBEszkozNaploAdat>();
                    
                    // The relation name is upper case because Firebird stores unquoted identifiers
                    // in upper case.
                    string commandString = string.Format("SELECT rdb$field_name FROM rdb$relation_fields WHERE rdb$relation_name='ESZKOZ_NAPLO_SPEC_{0}'", entity.Id);
                    // One row per column of the device's SPEC table.
                    DataTable t = _dataProvider.ReadDataTable(commandString);
                    List<string> db = new List<string>();
                    foreach (DataRow row in t.Rows)
                    {
                        string oszlopNev = row[0].ToString();
                        // Firebird pads rdb$field_name to a fixed CHAR length, so names are
                        // trimmed before comparison. The match is case-sensitive, so OszlopNev
                        // must be written as stored (upper case) to be recognised.
                        db.Add(oszlopNev.Trim());
                    }
                    // Only columns missing from the table are added. Columns already present, or
                    // removed from the template, are left unchanged, because nothing is ever
                    // dropped.
                    foreach (DBEszkozNaploAdat item in template.ListEszkozNaploAdatSpec)
                    {
                        bool ok = false;
                        // A plain list lookup; the three fixed columns are in db too, so a
                        // template item named like one of them counts as present.
                        if (db.Contains(item.OszlopNev)) ok = true;
                        if (!ok) newList.Add(item);
                    }
                    // An empty newList returns early in ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS, so
                    // keeping the same template alters nothing.
                    ESZKOZ_NAPLO_SPEC_TABLA_MODOSITAS(newList, entity.Id);


                    bool meresTableExists = false;
                    // The same existence test as _isTableExists, written inline with the id in the
                    // query text.
                    commandString = string.Format("SELECT RDB$RELATION_NAME FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = 'ESZKOZ_NAPLO_MERES_{0}'", entity.Id);
                    // An empty result means the table does not exist.
                    string s = _dataProvider.ReadOneData(commandString);
                    if (!String.IsNullOrEmpty(s)) meresTableExists = true;

                    // A device may have no MERES table, because creation skips it when the
                    // template had no measurement columns. In that case the table is created with
                    // the full template instead of being altered.
                    if (meresTableExists)
                    {
                        // One row per column of the device's MERES table.
                        commandString = string.Format("SELECT rdb$field_name FROM rdb$relation_fields WHERE rdb$relation_name='ESZKOZ_NAPLO_MERES_{0}'", entity.Id);
                        DataTable t2 = _dataProvider.ReadDataTable(commandString);
                        List<string> db2 = new List<string>();
                        foreach (DataRow row in t2.Rows)
                        {
                            string oszlopNev = row[0].ToString();
                            // Trimmed for the same reason as the SPEC column names.
                            db2.Add(oszlopNev.Trim());
                        }

                        List<DBEszkozNaploAdat> newList2 = new List<DBEszkozNaploAdat>();
                        // The same missing-column filter as for SPEC, applied to the template's
                        // measurement list.
                        foreach (DBEszkozNaploAdat item in template.ListEszkozNaploAdatMeres)
                        {
                            bool ok = false;
                            if (db2.Contains(item.OszlopNev)) ok = true;
                            if (!ok) newList2.Add(item);
                        }
                        // Adds only the missing measurement columns; an empty list alters nothing.
                        ESZKOZ_NAPLO_MERES_TABLA_MODOSITAS(newList2, entity.Id);
                    }
                    else
                    {
                        // Created with the template's full measurement list; if that list is empty
                        // too, still no table is made.
                        ESZKOZ_NAPLO_MERES_TABLA_LETREHOZAS(template.ListEszkozNaploAdatMeres, entity.Id);

                    }
                    
                }

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozKullancs3Frissites", "Hiba az eszköz frissítésekor", parameters);
            }
        }

        

        /// <summary>
        /// Soft-deletes the device and logs an event; its log tables, settings and helper row stay
        /// in place.
        /// </summary>
        public EntityDBOperationResponse EszkozTorles(DBDevice entity)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            bool tranOpen = false;
            try
            {
                EntityDBOperationResponse eResp = new EntityDBOperationResponse();
                eResp.Id = entity.Id;
                tranOpen = _dataProvider.IsTransactionOpen;
                if (!tranOpen) _dataProvider.BeginTransaction(true);

                _log.Info("Eszköz Törlés; eszkoz_id: {0}", entity.Id);
                // The id goes as a parameter.
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", entity.Id));
                // This is a soft delete. The row stays with d = 1, and every lookup here filters
                // on d = 0, while EszkozLekerdezesVerzio still returns it.
                string commandString = string.Format("update eszkoz t1 set t1.d = 1 where t1.id = @par_id");
                _dataProvider.ExecuteCommand(commandString, parameters);

                // The event carries the device's description, cut to 1000 characters, as its first
                // text.
                EsemenyRepository eR = new EsemenyRepository(_ri);
                eR.EsemenyRegisztracio(new DBEsemeny(EsemenyTipus.EszkozTorles, "", entity.Id,
                                                        CutString(entity.ToStringAll(), 1000), "", 0));

                if (!tranOpen) _dataProvider.Commit();
                return eResp;
            }
            catch (Exception ex)
            {
                if (!tranOpen) _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozTorles", "Hiba az eszköz törlésekor", parameters);
            }
        }


        /// <summary>
        /// Loads one active, non-system device by id, or null.
        /// </summary>
        public DBDevice EszkozLekerdezes(uint eszkozId)
        {
            try
            {
                DBDevice dbEszkoz = null;
                _log.Info("EszkozLekerdezes.");

                // The inner join on eszkoz_tipus drops a device whose type row is missing; the
                // left join on zona keeps a device without a zone, with NULL in zona_nev.
                string commandString = string.Format(" select t1.id, t1.gyari_szam, t1.hardver, t1.szoftver, " +
                                                        "t1.build, t1.gyartasi_ido, t1.nev, t1.eszkoz_tipus_id, t3.nev as eszkoz_tipus_nev, " +
                                                        "t1.megjegyzes, t1.telefonszam, t1.zona_id, " +
                                                        "t1.ujraindulasok_szama, t1.kuldott_csomagok, t1.fogadott_csomagok, t1.datum_ido, t1.csatorna_id, " +
                                                        "t1.apa_id, t1.xml, t1.eszkoz_csoport_id, " +
                                                        "t2.nev as zona_nev from eszkoz t1 " +
                                                        "left join zona t2 on (t1.zona_id = t2.id) " +
                                                        "inner join eszkoz_tipus t3 on (t1.eszkoz_tipus_id = t3.id) " +
                                                        "where ((t1.d = 0) and (t1.s = 0) and (t1.id = {0}))", eszkozId);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                // Exactly one row is required. None gives null, which also happens for deleted and
                // system devices because of the d and s filters.
                if (table.Rows.Count == 1)
                {
                    DataRow row = table.Rows[0];
                    // The DBDevice constructor reads the row, and each Set...FromRow call after it
                    // fills one more group of fields from the same row.
                    dbEszkoz = new DBDevice(row);
                    dbEszkoz.SetUjraindulasokSzamaFromRow(row);
                    dbEszkoz.SetKuldottCsomagokFromRow(row);
                    dbEszkoz.SetFogadottCsomagokFromRow(row);
                    dbEszkoz.SetHardverFromRow(row);
                    dbEszkoz.SetSzoftverFromRow(row);
                    dbEszkoz.SetBuildFromRow(row);
                    dbEszkoz.SetGyartasiIdoFromRow(row);
                    dbEszkoz.SetZonaFromRow(row);
                    dbEszkoz.SetXmlFromRow(row);
                }
                return dbEszkoz;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozLekerdezes", "Hiba az Eszköz lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Reads the serial number of any row with the given id; deleted and system rows count too,
        /// as there is no d or s filter.
        /// </summary>
        public uint EszkozGyariSzamLekerdezes(uint eszkozId)
        {
            try
            {
                uint gyariszam = 0;
                _log.Info("EszkozGyariSzamLekerdezes id: {0}", eszkozId);
                string commandString = string.Format(" select t1.gyari_szam from eszkoz t1 where t1.id = {0}", eszkozId);
                string s = _dataProvider.ReadOneData(commandString);
                // A missing row or a value that does not parse gives 0.
                uint.TryParse(s, out gyariszam);
                return gyariszam;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozGyariSzamLekerdezes", "Hiba az Eszköz GyariSzam Lekerdezesekor", null);
            }
        }

        /// <summary>
        /// Finds a device by the serial number and hardware string of an ID packet, limited to a
        /// fixed set of type ids. darab holds the row count when the result is not exactly one: no
        /// match gives null and 0, two matches give null and 2, one match gives the device and 0.
        /// </summary>
        public DBDevice EszkozLekerdezes(IDPacket idPacket, out int darab)
        {
            try
            {
                DBDevice dbEszkoz = null;
                darab = 0;
                _log.Info("Eszkoz lekérdezése;  gyári_szám: {0}", idPacket.GyariSzam);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // A null hardware string is sent as an empty string, which matches only rows whose
                // hardver is empty.
                parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", idPacket.HardwareString ?? String.Empty));
                // The serial number is written into the text and the hardware goes as a parameter;
                // the IN list holds eight type ids, three of them written as literals.
                string commandString = string.Format(" select t1.id, t1.gyari_szam, t1.hardver, t1.szoftver, " +
                                                        "t1.build, t1.gyartasi_ido, t1.nev, t1.eszkoz_tipus_id, t3.nev as eszkoz_tipus_nev, " +
                                                        "t1.megjegyzes, t1.telefonszam, t1.zona_id, " +
                                                        "t1.ujraindulasok_szama, t1.kuldott_csomagok, t1.fogadott_csomagok, t1.datum_ido, t1.csatorna_id, " +
                                                        "t1.apa_id, t1.xml, t1.eszkoz_csoport_id, " +
                                                        "t2.nev as zona_nev from eszkoz t1 " +
                                                        "left join zona t2 on (t1.zona_id = t2.id) " +
                                                        "inner join eszkoz_tipus t3 on (t1.eszkoz_tipus_id = t3.id) " +
                                                        "where ((t1.d = 0) and (t1.s = 0) and (t1.gyari_szam = {0}) and (t1.hardver = @par_hardver)" +
                                                        " and t1.eszkoz_tipus_id IN ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}))",
                                                        idPacket.GyariSzam,
                                                        (int)EszkozTipus.RFID_READER,
                                                        (int)EszkozTipus.EQBALL_KULLANCS_20,
                                                        (int)EszkozTipus.EQBALL_KULLANCS20_RS_UTAN,
                                                        5,
                                                        7,
                                                        8,
                                                        (int)EszkozTipus.MULTI_RFID_READER,
                                                        (int)EszkozTipus.KULLANC_ECHO);
                // Passes the parameter list with CommandType.Text.
                DataTable table = _dataProvider.ReadDataTable(commandString, parameters, CommandType.Text);

                // Only an exact single match is loaded, with the same setters as
                // EszkozLekerdezes(uint).
                if (table.Rows.Count == 1)
                {
                    DataRow row = table.Rows[0];
                    dbEszkoz = new DBDevice(row);
                    dbEszkoz.SetUjraindulasokSzamaFromRow(row);
                    dbEszkoz.SetKuldottCsomagokFromRow(row);
                    dbEszkoz.SetFogadottCsomagokFromRow(row);
                    dbEszkoz.SetHardverFromRow(row);
                    dbEszkoz.SetSzoftverFromRow(row);
                    dbEszkoz.SetBuildFromRow(row);
                    dbEszkoz.SetGyartasiIdoFromRow(row);
                    dbEszkoz.SetZonaFromRow(row);
                    dbEszkoz.SetXmlFromRow(row);
                }
                else darab = table.Rows.Count;
                return dbEszkoz;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozLekerdezes", "Hiba az eszköz lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Finds an active, non-system device by serial number and type id from the newer ID
        /// packet. Unlike the IDPacket overload, hardware is not compared, and zero or several
        /// matches both give null, with no count.
        /// </summary>
        public DBDevice EszkozLekerdezesNew(IDPacketNew idPacket)
        {
            try
            {
                DBDevice dbEszkoz = null;
                _log.Info("Eszkoz lekérdezése;  gyári_szám: {0}", idPacket.GyariSzam);

                string commandString = string.Format(" select t1.id, t1.gyari_szam, t1.hardver, t1.szoftver, " +
                                                        "t1.build, t1.gyartasi_ido, t1.nev, t1.eszkoz_tipus_id, t3.nev as eszkoz_tipus_nev, " +
                                                        "t1.megjegyzes, t1.telefonszam, t1.zona_id, " +
                                                        "t1.ujraindulasok_szama, t1.kuldott_csomagok, t1.fogadott_csomagok, t1.datum_ido, t1.csatorna_id, " +
                                                        "t1.apa_id, t1.xml, " +
                                                        "t1.eszkoz_csoport_id, " +
                                                        "t2.nev as zona_nev from eszkoz t1 " +
                                                        "left join zona t2 on (t1.zona_id = t2.id) " +
                                                        "inner join eszkoz_tipus t3 on (t1.eszkoz_tipus_id = t3.id) " +
                                                        "where ((t1.d = 0) and (t1.s = 0) and (t1.gyari_szam = {0}) and (t1.eszkoz_tipus_id = {1}))",
                                                        idPacket.GyariSzam, idPacket.EszkozTipus);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                if (table.Rows.Count == 1)
                {
                    DataRow row = table.Rows[0];
                    dbEszkoz = new DBDevice(row);
                    dbEszkoz.SetUjraindulasokSzamaFromRow(row);
                    dbEszkoz.SetKuldottCsomagokFromRow(row);
                    dbEszkoz.SetFogadottCsomagokFromRow(row);
                    dbEszkoz.SetHardverFromRow(row);
                    dbEszkoz.SetSzoftverFromRow(row);
                    dbEszkoz.SetBuildFromRow(row);
                    dbEszkoz.SetGyartasiIdoFromRow(row);
                    dbEszkoz.SetZonaFromRow(row);
                    dbEszkoz.SetXmlFromRow(row);
                }
                return dbEszkoz;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozLekerdezesNew", "Hiba az eszköz lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the device's zone, or null. Because of the inner join, a device without a zone,
        /// or with a zone id that has no zona row, gives null; deleted devices are not filtered
        /// out.
        /// </summary>
        public DBZona EszkozZonaLekerdezes(uint eszkozId)
        {
            try
            {
                _log.Info("Eszkoz lekérdezése;  eszkoz_id: {0}", eszkozId);
                string commandString = string.Format("select  t2.id, t2.nev, t2.megjegyzes, t2.kapacitas " +
                                                        " from eszkoz t1 inner join zona t2 on (t1.zona_id = t2.id) " +
                                                        " where t1.id = {0}", eszkozId);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                if (table.Rows.Count == 1)
                    return new DBZona(table.Rows[0]);

                return null;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozZonaLekerdezes", "Hiba az eszköz lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Returns the row holding the XML column, or null when the id matches no row; the caller
        /// reads the value from the row.
        /// </summary>
        public DataRow EszkozXmlLekerdezes(uint eszkozId)
        {
            try
            {
                _log.Info("Eszkoz XML lekérdezése;  eszkoz_id: {0}", eszkozId);
                string commandString = string.Format("select  t1.XML from eszkoz t1 where t1.id = {0}", eszkozId);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                if (table.Rows.Count == 1)
                    return table.Rows[0];

                return null;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozXmlLekerdezes", "Hiba az eszköz lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Reads the helper row's state blob for one device.
        /// </summary>
        public string EszkozAllapotLekerdezes(uint eszkozId)
        {
            try
            {
                // The state is returned as a hex string. No row, or a NULL state, gives "".
                string commandString = string.Format("select t1.allapot from eszkoz_seged t1 where t1.eszkoz_id = {0}", eszkozId);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                if (table.Rows.Count == 1)
                {
                    // The value is cast to byte[], so the column must come back as binary; the hex
                    // string is built from those bytes.
                    if (!(table.Rows[0][0] is System.DBNull))
                        return Communications.Packets.GetHexStringFromByteArray((byte[])table.Rows[0][0]);
                    else
                        return "";
                }
                return "";
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozAllapotLekerdezes", "Hiba az eszköz állapotának lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Loads every active, non-system device, keyed by id.
        /// </summary>
        public ObservableDictionary<uint, DBDevice> EszkozOsszesLekerdezes()
        {
            try
            {
                ObservableDictionary<uint, DBDevice> dbEszkozok = new ObservableDictionary<uint,DBDevice>();
                _log.Info("Eszközök lekérdezése.");
                // The query text needs no formatting and is used as written.
                string commandString = " select t1.id, t1.gyari_szam, t1.hardver, t1.szoftver, " +
                                                        "t1.build, t1.gyartasi_ido, t1.nev, t1.eszkoz_tipus_id, t3.nev as eszkoz_tipus_nev, " +
                                                        "t1.megjegyzes, t1.telefonszam, t1.zona_id, " +
                                                        "t1.ujraindulasok_szama, t1.kuldott_csomagok, t1.fogadott_csomagok, t1.datum_ido, t1.csatorna_id, " +
                                                        "t1.apa_id, t1.xml, t1.eszkoz_csoport_id, " +
                                                        "t2.nev as zona_nev from eszkoz t1 " +
                                                        "left join zona t2 on (t1.zona_id = t2.id) " +
                                                        "inner join eszkoz_tipus t3 on (t1.eszkoz_tipus_id = t3.id) " +
                                                        "where ((t1.d = 0) and (t1.s = 0)) order by t1.id asc ";
                DataTable table = _dataProvider.ReadDataTable(commandString);

                foreach (DataRow row in table.Rows)
                {
                    DBDevice obj = new DBDevice(row);
                    obj.SetUjraindulasokSzamaFromRow(row);
                    obj.SetKuldottCsomagokFromRow(row);
                    obj.SetFogadottCsomagokFromRow(row);
                    obj.SetHardverFromRow(row);
                    obj.SetSzoftverFromRow(row);
                    obj.SetBuildFromRow(row);
                    obj.SetGyartasiIdoFromRow(row);
                    obj.SetZonaFromRow(row);
                    obj.SetXmlFromRow(row);
                    // Ids are unique row keys, so Add does not meet duplicates. Rows come in id
                    // order.
                    dbEszkozok.Add(obj.Id, obj);
                }
                _log.Info("Eszközök lekérdezése kész. Count: {0}", dbEszkozok.Count);
                return dbEszkozok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozOsszesLekerdezes", "Hiba az eszközök lekérdezésekor", null);
            }
        }

        /// <summary>
        /// The same as EszkozOsszesLekerdezes, limited to one device group.
        /// </summary>
        public ObservableDictionary<uint, DBDevice> EszkozLekerdezesEszkozCsoporthoz(int eszkozCsoportId)
        {
            string funcName = "EszkozLekerdezesEszkozCsoporthoz";
            try
            {
                ObservableDictionary<uint, DBDevice> dbEszkozok = new ObservableDictionary<uint, DBDevice>();
                _log.Info(funcName);
                string commandString = string.Format(" select t1.id, t1.gyari_szam, t1.hardver, t1.szoftver, " +
                                                        "t1.build, t1.gyartasi_ido, t1.nev, t1.eszkoz_tipus_id, t3.nev as eszkoz_tipus_nev, " +
                                                        "t1.megjegyzes, t1.telefonszam, t1.zona_id, " +
                                                        "t1.ujraindulasok_szama, t1.kuldott_csomagok, t1.fogadott_csomagok, t1.datum_ido, t1.csatorna_id, " +
                                                        "t1.apa_id, t1.xml, t1.eszkoz_csoport_id, " +
                                                        "t2.nev as zona_nev from eszkoz t1 " +
                                                        "left join zona t2 on (t1.zona_id = t2.id) " +
                                                        "inner join eszkoz_tipus t3 on (t1.eszkoz_tipus_id = t3.id) " +
                                                        "where ((t1.d = 0) AND (t1.s = 0) AND (t1.eszkoz_csoport_id = {0})) order by t1.id asc ", eszkozCsoportId);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                foreach (DataRow row in table.Rows)
                {
                    DBDevice obj = new DBDevice(row);
                    obj.SetUjraindulasokSzamaFromRow(row);
                    obj.SetKuldottCsomagokFromRow(row);
                    obj.SetFogadottCsomagokFromRow(row);
                    obj.SetHardverFromRow(row);
                    obj.SetSzoftverFromRow(row);
                    obj.SetBuildFromRow(row);
                    obj.SetGyartasiIdoFromRow(row);
                    obj.SetZonaFromRow(row);
                    obj.SetXmlFromRow(row);
                    // Each row is a distinct eszkoz id, so Add meets no duplicate key here either.
                    dbEszkozok.Add(obj.Id, obj);
                }
                _log.Info("Eszközök lekérdezése kész. Count: {0}", dbEszkozok.Count);
                return dbEszkozok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozLekerdezesEszkozCsoporthoz", "Hiba az eszközök lekérdezésekor", null);
            }
        }


        /// <summary>
        /// Returns every device row whose verzio is above the given value, in ascending verzio
        /// order. For verzio 120 and rows at 118, 121 and 125, the result holds the 121 row and
        /// then the 125 row.
        /// </summary>
        public List<DBDevice> EszkozLekerdezesVerzio(uint verzio)
        {
            try
            {
                List<DBDevice> dbEszkozok = new List<DBDevice>();
                _log.Info(String.Format("Eszközök lekérdezése. verzio: {0}", verzio));
                // No d or s filter is applied. Deleted and system rows are returned too, with
                // their flags, so a client syncing by verzio sees deletions.
                string commandString = string.Format(" select t1.id, t1.gyari_szam, t1.hardver, t1.szoftver, " +
                                                        "t1.build, t1.gyartasi_ido, t1.nev, t1.eszkoz_tipus_id, t3.nev as eszkoz_tipus_nev, " +
                                                        "t1.megjegyzes, t1.telefonszam, t1.zona_id, " +
                                                        "t1.ujraindulasok_szama, t1.kuldott_csomagok, t1.fogadott_csomagok, t1.datum_ido, t1.csatorna_id, t1.verzio, " +
                                                        "t1.apa_id, t1.xml, t1.d, t1.s, " +
                                                        "t1.eszkoz_csoport_id, " +
                                                        "t2.nev as zona_nev from eszkoz t1 " +
                                                        "left join zona t2 on (t1.zona_id = t2.id) " +
                                                        "inner join eszkoz_tipus t3 on (t1.eszkoz_tipus_id = t3.id) " +
                                                        "where (t1.verzio > {0}) order by t1.verzio asc ", verzio);
                DataTable table = _dataProvider.ReadDataTable(commandString);

                foreach (DataRow row in table.Rows)
                {
                    DBDevice obj = new DBDevice(row);
                    obj.SetUjraindulasokSzamaFromRow(row);
                    obj.SetKuldottCsomagokFromRow(row);
                    obj.SetFogadottCsomagokFromRow(row);
                    obj.SetHardverFromRow(row);
                    obj.SetSzoftverFromRow(row);
                    obj.SetBuildFromRow(row);
                    obj.SetGyartasiIdoFromRow(row);
                    // Unlike the other loaders, this one also fills the deleted and system flags,
                    // datum_ido and verzio.
                    obj.SetIsDeletedFromRow(row);
                    obj.SetIsSystemFromRow(row);
                    obj.SetZonaFromRow(row);
                    obj.SetXmlFromRow(row);
                    obj.SetDatumIdoFromRow(row);
                    obj.SetVerzioFromRow(row);

                    // A List keeps the verzio order from the query.
                    dbEszkozok.Add(obj);
                }
                return dbEszkozok;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozLekerdezesVerzio", "Hiba az eszközök lekérdezésekor", null);
            }
        }
        
        /// <summary>
        /// Asks the SP_GET_ESZKOZ_GYEREK stored procedure for the child device ids of the given
        /// device and returns them in the order the procedure yields them.
        /// </summary>
        public List<uint> EszkozGyerekLekerdezes(uint eszkozId)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                List<uint> eszkozIdk = new List<uint>();
                _log.Info("Eszköz gyerekek lekérdezése.");
                parameters.Add(_dataProvider.CreateDataParameter("@par_eszkoz_id", eszkozId));
                // Read as a stored procedure call, not as a text query.
                DataTable table = _dataProvider.ReadDataTable("SP_GET_ESZKOZ_GYEREK", parameters, CommandType.StoredProcedure);
                foreach (DataRow row in table.Rows)
                {

                    // A NULL ID from the procedure makes uint.Parse throw.
                    eszkozIdk.Add(uint.Parse(row["ID"].ToString()));
                }
                return eszkozIdk;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozGyerekLekerdezes", "Hiba az eszköz alá tartozó eszközök lekérdezésekor", null);
            }
        }

        /// <summary>
        /// Loads the full child devices of a device, keyed by id.
        /// </summary>
        public Dictionary<uint, DBDevice> EszkozGyerekTeljesLekerdezes(uint eszkozId)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                // Unlike the other methods, this one always opens and commits its own transaction,
                // regardless of any outer one.
                _dataProvider.BeginTransaction(true);
                List<uint> eszkozIdk = EszkozGyerekLekerdezes(eszkozId);
                Dictionary<uint, DBDevice> ret = new Dictionary<uint, DBDevice>();
                // Each id is loaded with EszkozLekerdezes; Dictionary.Add throws if the procedure
                // yields the same id twice, and the catch then rolls back and rethrows.
                for (int i = 0; i < eszkozIdk.Count; i++)
                {
                    DBDevice dbEszk = EszkozLekerdezes(eszkozIdk[i]);
                    // Children that are deleted or system devices come back null from
                    // EszkozLekerdezes and are skipped.
                    if (dbEszk != null)
                        ret.Add(dbEszk.Id, dbEszk);
                }
                _dataProvider.Commit();
                return ret;
            }
            catch (Exception ex)
            {
                // Rolls back unconditionally, matching the unconditional BeginTransaction above.
                _dataProvider.Rollback();
                throw _exceptionHandling(ex, "EszkozGyerekTeljesLekerdezes", "Hiba az eszköz csoporthoz tartozó eszközök lekérdezésekor", parameters);
            }
        }


        /// <summary>
        /// Brings the stored software, build and manufacturing time in line with an ID packet. Each
        /// part is written only when it differs from dbDevice, so a device reporting the same
        /// values causes no update.
        /// </summary>
        public void EszkozAdatainakFrissitese(DBDevice dbDevice, IDPacket idPacket)
        {
            try
            {
                _log.Info("Eszköz adatainak frissítése;  eszkoz_id: {0}", idPacket.GyariSzam);

                // The database is updated before the in-memory object. If the update throws,
                // dbDevice keeps its old values.
                if (idPacket.SoftwareVersion != dbDevice.Szoftver || idPacket.Build != dbDevice.Build)
                {
                    EszkozSzoftverFrissites(dbDevice, idPacket);
                    dbDevice.Szoftver = idPacket.SoftwareVersion;
                    dbDevice.Build = idPacket.Build;
                }
                // The comparison uses DateTime values. The stored value is rebuilt from UDatumIdo
                // so that both stay consistent.
                if (idPacket.DatumIdo != dbDevice.DTGyartasiIdo)
                {
                    EszkozGyartasiIdoFrissites(dbDevice, idPacket);
                    dbDevice.GyartasiIdo = idPacket.UDatumIdo;
                    dbDevice.DTGyartasiIdo = dbDevice.GyartasiIdo.ToDateTime();
                }
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozAdatainakFrissitese", "Hiba az eszköz ellenőrzésekor", null);
            }
        }

        /// <summary>
        /// IDPacketNew overload: the same two checks, with SzoftverVerzio in place of
        /// SoftwareVersion.
        /// </summary>
        public void EszkozAdatainakFrissitese(DBDevice dbDevice, IDPacketNew idPacket)
        {
            try
            {
                _log.Info("Eszköz adatainak frissítése;  eszkoz_id: {0}", idPacket.GyariSzam);

                // The same database-first order applies as in the IDPacket overload.
                if (idPacket.SzoftverVerzio != dbDevice.Szoftver || idPacket.Build != dbDevice.Build)
                {
                    EszkozSzoftverFrissites(dbDevice, idPacket);
                    dbDevice.Szoftver = idPacket.SzoftverVerzio;
                    dbDevice.Build = idPacket.Build;
                }
                if (idPacket.DatumIdo != dbDevice.DTGyartasiIdo)
                {
                    EszkozGyartasiIdoFrissites(dbDevice, idPacket);
                    dbDevice.GyartasiIdo = idPacket.UDatumIdo;
                    dbDevice.DTGyartasiIdo = dbDevice.GyartasiIdo.ToDateTime();
                }
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozAdatainakFrissitese", "Hiba az eszköz ellenőrzésekor", null);
            }
        }


        /// <summary>
        /// Writes the packet's software version and build to the row with dbDevice's id.
        /// </summary>
        public void EszkozSzoftverFrissites(DBDevice dbDevice, IDPacket idPacket)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("EszkozSzoftverFrissites;  eszkoz_id: {0}", idPacket.GyariSzam);
                // SoftwareVersion is converted with ToString, so the column receives its text
                // form.
                parameters.Add(_dataProvider.CreateDataParameter("@par_szoftver", idPacket.SoftwareVersion.ToString()));
                parameters.Add(_dataProvider.CreateDataParameter("@par_build", idPacket.Build));
                // The id is written into the text; the two values go as parameters.
                string commandString = string.Format("update eszkoz t1 set t1.szoftver = @par_szoftver, t1.build = @par_build where t1.id = {0}",
                                                        dbDevice.Id);
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozSzoftverFrissites", "Hiba az eszköz szoftververziójának frissítésekor", null);
            }
        }

        /// <summary>
        /// Writes only the software version, as a quoted literal; build stays as it is. For
        /// szoftverVerzio 12 the column gets "12".
        /// </summary>
        public void EszkozSzoftverFrissites(DBDevice dbDevice, byte szoftverVerzio)
        {
            try
            {
                _log.Info("EszkozSzoftverFrissites;  eszkoz_id: {0}", dbDevice.Id);
                string commandString = string.Format("update eszkoz t1 set t1.szoftver = '{0}' where t1.id = {1}",
                                                        szoftverVerzio, dbDevice.Id);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozSzoftverFrissites", "Hiba az eszköz szoftververziójának frissítésekor", null);
            }
        }

        /// <summary>
        /// Writes the packet's manufacturing time. The DateTime from ToDateTime goes into the text
        /// through string.Format, which uses the current culture's default format, so the database
        /// has to accept that text as a date.
        /// </summary>
        public void EszkozGyartasiIdoFrissites(DBDevice dbDevice, IDPacket idPacket)
        {
            try
            {
                _log.Info("EszkozGyartasiIdoFrissites;  eszkoz_id: {0}", idPacket.GyariSzam);
                string commandString = string.Format("update eszkoz t1 set t1.gyartasi_ido = '{0}' where t1.id = {1}",
                                                        idPacket.UDatumIdo.ToDateTime(), dbDevice.Id);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozGyartasiIdoFrissites", "Hiba az eszköz gyártási dátumának frissítésekor", null);
            }
        }

        /// <summary>
        /// IDPacketNew version of the software and build update.
        /// </summary>
        public void EszkozSzoftverFrissites(DBDevice dbDevice, IDPacketNew idPacket)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("EszkozSzoftverFrissites;  eszkoz_id: {0}", idPacket.GyariSzam);
                parameters.Add(_dataProvider.CreateDataParameter("@par_szoftver", idPacket.SzoftverVerzio.ToString()));
                parameters.Add(_dataProvider.CreateDataParameter("@par_build", idPacket.Build));
                string commandString = string.Format("update eszkoz t1 set t1.szoftver = @par_szoftver, t1.build = @par_build where t1.id = {0}",
                                                        dbDevice.Id);
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozSzoftverFrissites", "Hiba az eszköz szoftververziójának frissítésekor", null);
            }
        }

        /// <summary>
        /// IDPacketNew version of the manufacturing time update, with the same culture-dependent
        /// date text.
        /// </summary>
        public void EszkozGyartasiIdoFrissites(DBDevice dbDevice, IDPacketNew idPacket)
        {
            try
            {
                _log.Info("EszkozGyartasiIdoFrissites;  eszkoz_id: {0}", idPacket.GyariSzam);
                string commandString = string.Format("update eszkoz t1 set t1.gyartasi_ido = '{0}' where t1.id = {1}",
                                                        idPacket.UDatumIdo.ToDateTime(), dbDevice.Id);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozGyartasiIdoFrissites", "Hiba az eszköz gyártási dátumának frissítésekor", null);
            }
        }

        /// <summary>
        /// Writes the packet's hardware string; null is written as an empty string.
        /// </summary>
        public void EszkozHardverFrissites(DBDevice dbDevice, IDPacket idPacket)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("EszkozHardverFrissites;  eszkoz_id: {0}", idPacket.GyariSzam);
                parameters.Add(_dataProvider.CreateDataParameter("@par_hardver", idPacket.HardwareString ?? String.Empty));
                string commandString = string.Format("update eszkoz t1 set t1.Hardver = @par_hardver where t1.id = {0}",
                                                        dbDevice.Id);
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozHardverFrissites", "Hiba az eszköz hardver verziójának frissítésekor", null);
            }
        }

        /// <summary>
        /// Replaces the device's XML with the given text; both values go as parameters.
        /// </summary>
        public void EszkozXmlFrissites(uint eszkozId, string xmlString)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("EszkozXmlFrissites;  eszkoz_id: {0}", eszkozId);
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", eszkozId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_xml", xmlString));
                string commandString = string.Format("update eszkoz t1 set t1.XML = @par_xml where t1.id = @par_id");
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozXmlFrissites", "Hiba az eszköz xml-jének frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Stores the state bytes in the helper row. With no eszkoz_seged row for the id, the
        /// update matches no row and the state is not stored.
        /// </summary>
        public void EszkozAllapotFrissites(uint eszkozId, byte[] allapot)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                parameters.Add(_dataProvider.CreateDataParameter("@par_id", eszkozId));
                parameters.Add(_dataProvider.CreateDataParameter("@par_allapot", allapot));
                string commandString = string.Format("update eszkoz_seged t1 set t1.allapot = @par_allapot where t1.eszkoz_id = @par_id");
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozAllapotFrissites", "Hiba az eszköz állapotának frissítésekor", parameters);
            }
        }

        /// <summary>
        /// Renames a device; a null name is written as an empty string, and no length cut is
        /// applied here.
        /// </summary>
        public void EszkozNevFrissites(uint eszkozId, string name)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            try
            {
                _log.Info("EszkozNevFrissites;  eszkoz_id: {0}, Nev: {1}", eszkozId, name);
                parameters.Add(_dataProvider.CreateDataParameter("@par_nev", name ?? String.Empty));
                string commandString = string.Format("update eszkoz t1 set t1.nev = @par_nev where t1.id = {0}",
                                                        eszkozId);
                _dataProvider.ExecuteCommand(commandString, parameters);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozNevFrissites", "Hiba az eszköz nevének frissítésekor", null);
            }
        }

        /// <summary>
        /// Sets the restart counter of one device to 0.
        /// </summary>
        public void EszkozUjraindulasokSzamanakNullazasa(uint eszkozId)
        {
            try
            {
                _log.Info("EszkozUjraindulasokSzamanakNullazasa;  eszkoz_id: {0}", eszkozId);
                string commandString = string.Format("update eszkoz t1 set t1.ujraindulasok_szama = 0 where t1.id = {0}", eszkozId);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozUjraindulasokSzamanakNullazasa", "Hiba az eszköz újraindulásainak nullázásakor", null);
            }
        }

        public void OsszesEszkozUjraindulasokSzamanakNullazasa()
        {
            try
            {
                _log.Info("OsszesEszkozUjraindulasokSzamanakNullazasa");
                // Resets the counter for every row, including deleted and system devices.
                string commandString = string.Format("update eszkoz t1 set t1.ujraindulasok_szama = 0");
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "OsszesEszkozUjraindulasokSzamanakNullazasa", "Hiba az összes eszköz újraindulásainak nullázásakor", null);
            }
        }

        public void OsszesEszkozKuldottFogadottCsomagokNullazasa()
        {
            try
            {
                // Resets both packet counters for every row, including deleted and system devices.
                string commandString = string.Format("update eszkoz set kuldott_csomagok = 0, fogadott_csomagok = 0");
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "OsszesEszkozKuldottFogadottCsomagokNullazasa", "Hiba az összes eszköz küldött, fogadott csomagjainak nullázásakor", null);
            }
        }

        /// <summary>
        /// Zeroes both packet counters of one device.
        /// </summary>
        public void EszkozKuldottFogadottCsomagokNullazasa(uint eszkozId)
        {
            try
            {
                string commandString = string.Format("update eszkoz set kuldott_csomagok = 0, fogadott_csomagok = 0 where id={0}", eszkozId);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozKuldottFogadottCsomagokNullazasa", "Hiba az eszköz küldött, fogadott csomagjainak nullázásakor", null);
            }
        }

        /// <summary>
        /// Sets the sent-packet counter to the given value, replacing the stored number. For ertek
        /// 5000 and eszkozId 3 the command is "update eszkoz set kuldott_csomagok = 5000 where
        /// id=3".
        /// </summary>
        public void KuldottCsomagokFrissites(uint eszkozId, uint ertek)
        {
            try
            {
                string commandString = string.Format("update eszkoz set kuldott_csomagok = {0} where id={1}", ertek, eszkozId);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "KuldottCsomagokFrissites", "Hiba az eszköz küldött csomagjainak frissítésekor", null);
            }
        }

        /// <summary>
        /// Sets the received-packet counter to the given value, replacing the stored one.
        /// </summary>
        public void FogadottCsomagokFrissites(uint eszkozId, uint ertek)
        {
            try
            {
                string commandString = string.Format("update eszkoz set fogadott_csomagok = {0} where id={1}", ertek, eszkozId);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "FogadottCsomagokFrissites", "Hiba az eszköz fogadott csomagjainak frissítésekor", null);
            }
        }

        /// <summary>
        /// Sets the restart counter to the given value, replacing the stored one.
        /// </summary>
        public void UpdateUjraindulasokSzama(uint eszkozId, uint ertek)
        {
            try
            {
                _log.Debug("Eszkoz ujraindulasainak frissítése. eszkoz_id: {0}, érték: {1}.", eszkozId, ertek);
                string commandString = string.Format("update eszkoz t1 set t1.ujraindulasok_szama = {0} where t1.id = {1}",
                                                      ertek, eszkozId);
                _dataProvider.ExecuteCommand(commandString);
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "UpdateUjraindulasokSzama", "Hiba az eszköz újraindulásainak frissítésekor", null);
            }
        }

        /// <summary>
        /// Returns the highest serial number among non-deleted devices of a type; system devices
        /// count as well. For stored serials 100, 104 and 102 it returns 104.
        /// </summary>
        public uint MaxGyariSzamLekerdezesEszkozTipushoz(int eszkozTipus)
        {
            try
            {
                string commandString = string.Format(" select max(t1.gyari_szam) from eszkoz t1 " +
                                                        "where ((t1.d = 0) and (t1.eszkoz_tipus_id = {0}))", eszkozTipus);
                string s = _dataProvider.ReadOneData(commandString);
                // MAX over no rows returns NULL, which arrives as empty and gives 0.
                if (!String.IsNullOrEmpty(s)) return uint.Parse(s);
                return 0;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "MaxGyariSzamLekerdezesEszkozTipushoz", "Hiba a MaxGyariSzamLekerdezesEszkozTipushoz eljárásban", null);
            }
        }

        /// <summary>
        /// Counts non-deleted devices of a type, system devices included.
        /// </summary>
        public int EszkozTipusDarabLekerdezes(int eszkozTipus)
        {
            try
            {
                string commandString = string.Format(" select count(t1.id) from eszkoz t1 " +
                                                        "where ((t1.d = 0) and (t1.eszkoz_tipus_id = {0}))", eszkozTipus);
                string s = _dataProvider.ReadOneData(commandString);
                // COUNT always returns a row, so the 0 fallback only covers an empty read.
                if (!String.IsNullOrEmpty(s)) return int.Parse(s);
                return 0;
            }
            catch (Exception ex)
            {
                throw _exceptionHandling(ex, "EszkozTipusDarabLekerdezes", "Hiba az EszkozTipusDarabLekerdezes eljárásban", null);
            }
        }
        #endregion
    }
}
