/*
 * Applies three numbered database schema upgrades to a Firebird database, plus the helpers they
 * use. Each public upgrade method follows the same pattern. It opens a transaction, runs DDL text,
 * records its upgrade number through AdatbazisVerzioRegisztacio and commits; on any exception it
 * rolls back, logs and rethrows as DBException. Upgrade 225 creates three per-device log tables
 * (file, log and spec) for every device of one type. Upgrade 226 creates the BEALLITAS_DIN table
 * and its version generator. Upgrade 227 redefines SP_GET_VERZIOK so that it also reports the
 * BEALLITAS_DIN generator, so it has to run after 226.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.Classes;
using FirebirdSql.Data.FirebirdClient;



namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
       #region 225 - BSSD_NAPLO_FILE_TABLA_LETREHOZAS

        /// <summary>
        /// Upgrade 225: for each ESZKOZ row with eszkoz_tipus_id 150, creates
        /// ESZKOZ_NAPLO_FILE_{id}, ESZKOZ_NAPLO_{id} and ESZKOZ_NAPLO_SPEC_{id}. Devices that
        /// already have the file table are skipped, so running it again adds tables only for
        /// devices that lack them.
        /// </summary>
        public void BSSD_NAPLO_FILE_TABLA_LETREHOZAS()
        {
            const String methodName = "BSSD_NAPLO_FILE_TABLA_LETREHOZAS";
            try
            {
                LogDebug(methodName);
                _beginTransaction(true);
                List<string> cls = new List<string>();
               
                // Only devices of type 150 are selected; devices of any other type get no log
                // tables from this upgrade.
                String strSql = String.Format("SELECT t1.id FROM eszkoz t1 WHERE t1.eszkoz_tipus_id = {0}", 150);
                DataTable dtSlaves = ReadDataTable(strSql);
                // listSpec1 becomes the extra columns of ESZKOZ_NAPLO_{id}, in this exact order;
                // listSpec2 becomes the columns of ESZKOZ_NAPLO_SPEC_{id}.
                List<DBEszkozNaploAdat> listSpec1 = new List<DBEszkozNaploAdat>();
                List<DBEszkozNaploAdat> listSpec2 = new List<DBEszkozNaploAdat>();
                listSpec1.Add(DBEszkozNaploAdat.INPUT_RIASZRAS);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.SHT_PARATARTALOM_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.SHT_HOMERSEKLET_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.DOOR_RASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.PING_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.CHARGE_ERROR_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.POWER_ERROR_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.RTC_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.EEPROM_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.FLASH_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.STS_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.SHT_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.TAVOLSAGMERO_HIBA);
                listSpec1.Add(DBEszkozNaploAdat.INPUT_ALLAPOT_BITEK);
                listSpec1.Add(DBEszkozNaploAdat.OUTPUT_ALLAPOT_BITEK);
                listSpec1.Add(DBEszkozNaploAdat.SHT_ENABLED);
                listSpec1.Add(DBEszkozNaploAdat.DS_ENABLED);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_MODULOK_MEGLETE);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_INPUT_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_DS_HOMERSEKLET_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_SHT_PARATARTALOM_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_SHT_HOMERSEKLET_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_DOOR_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_PING_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_CHARGE_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.UNACKNOWLEDGED_POWER_RIASZTAS);
                listSpec1.Add(DBEszkozNaploAdat.LAN_TCP_ALLAPOT_BITEK);
                listSpec1.Add(DBEszkozNaploAdat.LAN_UDP_ALLAPOT_BITEK);
                listSpec1.Add(DBEszkozNaploAdat.LAN_UHTTPD_ALLAPOT_BITEK);
                listSpec1.Add(DBEszkozNaploAdat.GSM_TERERO);
                listSpec1.Add(DBEszkozNaploAdat.GSM_STATUSZ);
                listSpec1.Add(DBEszkozNaploAdat.AJTO_TAVOLSAG);
                listSpec1.Add(DBEszkozNaploAdat.TAPFESZULTSEG);
                listSpec1.Add(DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK);
                listSpec1.Add(DBEszkozNaploAdat.MCU_HOMERSEKLET);
                listSpec1.Add(DBEszkozNaploAdat.STS_SZENZOR_HOMERSEKLET);
                listSpec1.Add(DBEszkozNaploAdat.SHT_HOMERSEKLET);
                listSpec1.Add(DBEszkozNaploAdat.SHT_PARATARTALOM);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_1);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_2);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_3);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_4);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_5);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_6);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_7);
                listSpec1.Add(DBEszkozNaploAdat.DS_HOMERSEKLET_8);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_1);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_2);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_3);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_4);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_5);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_6);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_7);
                listSpec1.Add(DBEszkozNaploAdat.ORNO_ARAMEROSSEG_8);
            
                // With this single entry, listSpec2 is never empty, so the spec table is always
                // created here.
                listSpec2.Add(DBEszkozNaploAdat.ADAT_HEX_STRING_250);
                foreach (DataRow dr in dtSlaves.Rows)
                {
                    // The ID goes through its string form into uint; a null, negative or
                    // non-numeric value throws, and the catch below rolls back the whole upgrade.
                    uint id = uint.Parse(dr["ID"].ToString());
                    //létezik e a tábla
                    String strSql1 = String.Format("select 1 from rdb$relations where rdb$relation_name = 'ESZKOZ_NAPLO_FILE_{0}';", id);
                    // A non-empty result means rdb$relations already lists ESZKOZ_NAPLO_FILE_{id}.
                    // Only the file table is checked, yet the continue skips all three tables for
                    // that device.
                    String res = ReadOneData(strSql1);
                    if (!String.IsNullOrEmpty(res)){ 
                        continue;
                    }
                    // The order matters: the spec table's trigger uses GEN_ESZKOZ_NAPLO_{id}_ID,
                    // which the second helper creates. The helpers rethrow their errors, so a
                    // failure for one device aborts and rolls back the devices before it too.
                    _bssdEszkozNaploFileTablaLetrehozas(id);
                    _bssdEszkozNaploTablaLetrehozas(listSpec1, id);
                    _bssdEszkozNaploSpecTablaLetrehozas(listSpec2, id);
                }
                ExecuteCommandList(cls.GetEnumerator());
                // Registration happens before _commit, so if the version insert throws, control
                // reaches the catch and the created tables are rolled back together with it.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BSSD_NAPLO_FILE_TABLA_LETREHOZAS);
                _commit();
                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres",methodName));
            }
            catch(Exception e)
            {
                // Rollback comes before logging and rethrowing, so no partial schema stays
                // committed; callers receive a DBException wrapping the original error.
                _rollback();
                LogException(e, methodName, "");
                throw new DBException(e);
            }
        }
        #endregion

        #region 226 - BEALLITAS_DINAMIKUS_TABLA_LETREHOZAS
        /// <summary>
        /// Upgrade 226: creates the BEALLITAS_DIN table, which holds per-device named values. Two
        /// generators are created: one for row IDs and one for a version counter that is bumped on
        /// every insert and update.
        /// </summary>
        public void BEALLITAS_DINAMIKUS_TABLA_LETREHOZAS()
        {
            const String methodName = "BEALLITAS_DINAMIKUS_TABLA_LETREHOZAS";
            try
            {
                LogDebug(methodName);
                _beginTransaction(true);
                List<string> cls = new List<string>();
                // GEN_ID(...,1) returns the incremented value, so with these starting values the
                // first row gets ID 101 and VERZIO 1.
                cls.Add("CREATE GENERATOR GEN_BEALLITAS_DIN_ID");
                cls.Add("SET GENERATOR GEN_BEALLITAS_DIN_ID TO 100");
                cls.Add("CREATE GENERATOR GEN_BEALLITAS_DIN_VERZIO");
                cls.Add("SET GENERATOR GEN_BEALLITAS_DIN_VERZIO TO 0");
                // ERTEK is a text blob (SUB_TYPE 1) and may be null; every other column is NOT
                // NULL, and VERZIO is overwritten by the triggers below anyway.
                cls.Add(@"CREATE TABLE BEALLITAS_DIN (
                  ID INTEGER NOT NULL,
	              ESZKOZ_ID BIGINT NOT NULL,
	              NEV VARCHAR(250) NOT NULL,
	              ERTEK BLOB SUB_TYPE 1,	
	              VERZIO BIGINT NOT NULL,
	              DATUM_IDO TIMESTAMP NOT NULL,
	              D SMALLINT NOT NULL,
	              S SMALLINT NOT NULL	    
                );");
                cls.Add(@"ALTER TABLE BEALLITAS_DIN ADD CONSTRAINT PK_BEALLITAS_DIN PRIMARY KEY (ID)");
                // Deleting or renumbering an ESZKOZ row cascades to its BEALLITAS_DIN rows.
                cls.Add(@"ALTER TABLE BEALLITAS_DIN ADD CONSTRAINT FK_BEALLITAS_DIN_ FOREIGN KEY(ESZKOZ_ID) REFERENCES ESZKOZ(ID) ON DELETE CASCADE ON UPDATE CASCADE");
                // Each device can hold a given NEV only once; inserting a duplicate name for the
                // same device fails, so callers must update the existing row instead.
                cls.Add(@"ALTER TABLE BEALLITAS_DIN ADD CONSTRAINT U_BEALLITAS_DIN UNIQUE (ESZKOZ_ID, NEV)");
                // VERZIO is indexed, which supports lookups of rows by their version value.
                cls.Add(@"CREATE INDEX BEALLITAS_DIN_IDX1 ON BEALLITAS_DIN (VERZIO);");
                // On insert, ID is generated only when none is given. VERZIO is always replaced by
                // the next counter value, so a supplied VERZIO is ignored.
                cls.Add(@"CREATE TRIGGER BEALLITAS_DIN_BI FOR BEALLITAS_DIN
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                        IF (NEW.ID IS NULL) THEN
                            NEW.ID = GEN_ID(GEN_BEALLITAS_DIN_ID,1);          
                        new.verzio = gen_id(GEN_BEALLITAS_DIN_VERZIO,1);           
                   END");
                // On update, a new VERZIO is drawn only when the statement left VERZIO unchanged.
                // An update that sets VERZIO explicitly to a different value keeps that value.
                cls.Add(@"CREATE TRIGGER BEALLITAS_DIN_BU FOR BEALLITAS_DIN
                    ACTIVE BEFORE UPDATE POSITION 0
                    AS
                    begin
                        if (old.verzio = new.verzio) then
                            new.verzio = gen_id(GEN_BEALLITAS_DIN_VERZIO,1);
                    END");
                // After each insert, verzio_inc is called with the row's device and
                // 'beallitas_dinamikus'; the after-update trigger below does the same, so either
                // change goes through that procedure.
                cls.Add(@"CREATE TRIGGER BEALLITAS_DIN_AI FOR BEALLITAS_DIN
                    ACTIVE AFTER INSERT POSITION 0
                    AS
                    begin
                       execute procedure verzio_inc(new.eszkoz_id, 'beallitas_dinamikus');
                    END");
                cls.Add(@"CREATE TRIGGER BEALLITAS_DIN_AU FOR BEALLITAS_DIN
                    ACTIVE AFTER UPDATE POSITION 0
                    AS
                    begin                        
                         execute procedure verzio_inc(new.eszkoz_id, 'beallitas_dinamikus');
                    END");
                // BABILON gets full rights on the new table, the same grant the per-device log
                // tables receive.
                cls.Add(@"GRANT ALL ON BEALLITAS_DIN TO BABILON WITH GRANT OPTION");
                ExecuteCommandList(cls.GetEnumerator());
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BEALLITAS_DINAMIKUS_TABLA_LETREHOZAS);
                _commit();
                _logInformation(String.Format("AdatbázisVerzió >> {0} sikeres", methodName));
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, methodName, "");
                throw new DBException(e);
            }
        }
        #endregion

        #region 227 - SP_GET_VERZIOK_FRISSITES_7
        /// <summary>
        /// Upgrade 227: replaces the body of the existing SP_GET_VERZIOK procedure, so the
        /// procedure has to exist already. The procedure returns one row per tracked area.
        /// </summary>
        public void SP_GET_VERZIOK_FRISSITES_7()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_GET_VERZIOK tárolt eljárás frissítése hetedszer");
                _beginTransaction(true);

                // The procedure emits 30 rows with ID 0 to 29, one per suspend, each holding a
                // name and the current value of a generator. gen_id(g,0) reads a generator without
                // changing it. The last row, BEALLITAS_DIN with ID 29, reads the generator created
                // by upgrade 226, so this ALTER fails if 226 has not run. The text contains no
                // braces, so String.Format returns it unchanged.
                string strSql = String.Format(@"ALTER PROCEDURE SP_GET_VERZIOK 
RETURNS (
    ID INTEGER,
    NEV VARCHAR(32),
    ERTEK BIGINT)
AS
begin
     ID = 0;
     NEV = 'CSATORNA';
     ERTEK =  gen_id(gen_csatorna_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'ESZKOZ';
     ERTEK =  gen_id(gen_eszkoz_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'BEALLITAS';
     ERTEK =  gen_id(gen_beallitas_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'FELHASZNALO_CSOPORT';
     ERTEK =  gen_id(gen_felhasznalo_csoport_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'FELHASZNALO';
     ERTEK =  gen_id(gen_felhasznalo_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'PROGRAM_BEALLITAS';
     ERTEK =  gen_id(gen_program_beallitas_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_CSOPORT';
     ERTEK =  gen_id(gen_kartya_csoport_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_CSOPORT_ESZKOZ';
     ERTEK =  gen_id(gen_kartya_csoport_verzio_e,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA';
     ERTEK =  gen_id(gen_kartya_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_ESZKOZ';
     ERTEK =  gen_id(gen_kartya_verzio_eszkoz,0);
     suspend;
     ID = ID +1;

     NEV = 'KARTYA_INDEX_ESZKOZ';
     ERTEK =  gen_id(gen_kartya_index_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'BENTLEVO';
     ERTEK =  gen_id(gen_bentlevo_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'BENTLEVO_ESZKOZ';
     ERTEK =  gen_id(gen_bentlevo_verzio_eszkoz,0);
     suspend;
     ID = ID +1;

     NEV = 'TULAJDONSAG';
     ERTEK =  gen_id(gen_tulajdonsag_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'VENDEG_CSOPORT';
     ERTEK =  gen_id(gen_vendeg_csoport_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'VENDEG';
     ERTEK =  gen_id(gen_vendeg_verzio,0);
     suspend;
     ID = ID +1;

     NEV = 'ZONA';
     ERTEK =  gen_id(gen_zona_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'PARANCS';
     ERTEK =  gen_id(gen_parancs_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'STRUKTURA';
     ERTEK =  gen_id(gen_struktura_verzio,0);
     suspend;
     ID = ID + 1;
     
     NEV = 'HIBALISTA';
     ERTEK =  gen_id(gen_hibalista_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'MERO_MODUL';
     ERTEK =  gen_id(gen_mero_modul_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'BEALLITAS_PC';
     ERTEK =  gen_id(gen_beallitas_pc_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'TERULET';
     ERTEK =  gen_id(gen_terulet_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'ERTESITES';
     ERTEK =  gen_id(gen_ertesites_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'FELHASZNALO_ERTESITES';
     ERTEK =  gen_id(gen_felhasznalo_ertesites_ver,0);
     suspend;
     ID = ID + 1;

     NEV = 'UTVONAL_CSOMOPONT';
     ERTEK =  gen_id(gen_utvonal_csomopont_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'UTVONAL';
     ERTEK =  gen_id(gen_utvonal_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'JARMU';
     ERTEK =  gen_id(gen_jarmu_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'CEG';
     ERTEK =  gen_id(gen_ceg_verzio,0);
     suspend;
     ID = ID + 1;

     NEV = 'BEALLITAS_DIN';
     ERTEK =  gen_id(gen_beallitas_din_verzio,0);
     suspend;
     ID = ID + 1;
END");
                _DBPort.ExecuteCommand(strSql, false, 10);

                // After the procedure is altered, BABILON is granted EXECUTE on it.
                String strSql2 = String.Format("GRANT EXECUTE ON PROCEDURE SP_GET_VERZIOK TO BABILON");
                _DBPort.ExecuteCommand(strSql2, false, 10);

                // As in the other upgrades, the version row is written before _commit, so a
                // failure here is rolled back with the procedure change.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_GET_VERZIOK_FRISSITES_7);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_GET_VERZIOK_FRISSITES_7 sikeres");
            }
            catch (Exception ex)
            {
                _rollback();
                LogException(ex, "SP_GET_VERZIOK_FRISSITES_7", "Hiba az SP_GET_VERZIOK tárolt eljárás frissítésekor");
                throw new DBException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Builds the DDL for ESZKOZ_NAPLO_FILE_{eszkozId}: a generator, the table, its constraints
        /// and indexes, an ID trigger and a grant. The commands run through ExecuteCommandList. The
        /// method does not open or commit a transaction; the caller owns that.
        /// </summary>
        private void _bssdEszkozNaploFileTablaLetrehozas(UInt32 eszkozId)
        {
            const String methodName = "_bssdEszkozNaploFileTablaLetrehozas";
            try
            {
                LogInformation(String.Format("{0}; eszközId: {1}", methodName, eszkozId));
                List<string> cls = new List<string>();
                // The generator is reset to 0, so the first row inserted without an ID gets ID 1.
                cls.Add(String.Format("CREATE GENERATOR GEN_ESZKOZ_NAPLO_FILE_{0}_ID", eszkozId));
                cls.Add(String.Format("SET GENERATOR GEN_ESZKOZ_NAPLO_FILE_{0}_ID TO 0", eszkozId));
                // UINT32, INT32, BYTE, DATETIME and BLOB_32 are not built-in Firebird types, so
                // they have to exist as domains before this statement runs.
                cls.Add(String.Format(@"CREATE TABLE ESZKOZ_NAPLO_FILE_{0} (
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
                cls.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_FILE_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_FILE_{0} PRIMARY KEY (ID);", eszkozId));
                // SORSZAM is unique per device table, so storing the same file sequence number
                // twice for a device fails on insert.
                cls.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_FILE_{0} ADD CONSTRAINT UNQ_ESZKOZ_NAPLO_FILE_{0} UNIQUE (SORSZAM);", eszkozId));
                cls.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX1 ON ESZKOZ_NAPLO_FILE_{0} (DATUM_IDO);", eszkozId));
                cls.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX2 ON ESZKOZ_NAPLO_FILE_{0} (FILE_DATUM_IDO);", eszkozId));
                // The descending indexes on ID and SORSZAM serve ordering from the newest rows,
                // while the ascending ones serve date ranges.
                cls.Add(String.Format("CREATE DESCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX3 ON ESZKOZ_NAPLO_FILE_{0} (ID);", eszkozId));
                cls.Add(String.Format("CREATE DESCENDING INDEX ESZKOZ_NAPLO_FILE_{0}_IDX4 ON ESZKOZ_NAPLO_FILE_{0} (SORSZAM);", eszkozId));
                // The trigger fills ID from the device's own generator only when the insert gives
                // no ID.
                cls.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_FILE_{0}_BI FOR ESZKOZ_NAPLO_FILE_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_FILE_{0}_ID,1);                 
                END", eszkozId));
                cls.Add(String.Format("GRANT ALL ON ESZKOZ_NAPLO_FILE_{0} TO BABILON WITH GRANT OPTION", eszkozId));
                ExecuteCommandList(cls.GetEnumerator());
                LogInformation(String.Format("{0} sikeres", methodName));
                
            }
            catch(Exception ex)
            {
                // Errors go back to the upgrade method, whose catch performs the rollback.
                throw ex;
            }
        }

        /// <summary>
        /// Builds ESZKOZ_NAPLO_{eszkozId} from three fixed columns plus one nullable column per
        /// listAdat entry, then adds a generator, a primary key, an index, an ID trigger and a
        /// grant.
        /// </summary>
        private void _bssdEszkozNaploTablaLetrehozas(IList<DBEszkozNaploAdat> listAdat, UInt32 eszkozId)
        {
            try
            {
                LogDebug(String.Format("ESZKOZ_NAPLO_TABLA_LETREHOZAS eszkozId: {0}", eszkozId));
                List<string> cls = new List<string>();
                cls.Add(String.Format("CREATE GENERATOR GEN_ESZKOZ_NAPLO_{0}_ID", eszkozId));
                cls.Add(String.Format("SET GENERATOR GEN_ESZKOZ_NAPLO_{0}_ID TO 0", eszkozId));

                StringBuilder sb = new StringBuilder();
                // Each entry appends a comma line and then a name and type line. For device 7 with
                // a single entry whose OszlopNev is X and whose OszlopTipus.Nev is T, the
                // statement reads "CREATE TABLE ESZKOZ_NAPLO_7 (ID INT32 NOT NULL, DATUM_IDO
                // DATETIME NOT NULL, LOG_TIPUS BYTE NOT NULL", then ", ", then "X T", then ");".
                // The line breaks between these parts are harmless in SQL.
                sb.AppendLine(String.Format("CREATE TABLE ESZKOZ_NAPLO_{0} (ID INT32 NOT NULL, DATUM_IDO DATETIME NOT NULL, LOG_TIPUS BYTE NOT NULL", eszkozId));
                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    sb.AppendLine(String.Format(", "));
                    sb.AppendLine(String.Format("{0} {1}", item.OszlopNev, item.OszlopTipus.Nev));
                }
                sb.AppendLine(String.Format(");"));
                cls.Add(sb.ToString());
                cls.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_{0} PRIMARY KEY (ID)", eszkozId));
                // The composite index on (DATUM_IDO, LOG_TIPUS) serves queries by time range and
                // log type.
                cls.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_{0}_IDX1 ON ESZKOZ_NAPLO_{0} (DATUM_IDO,LOG_TIPUS);", eszkozId));

                cls.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_{0}_BI FOR ESZKOZ_NAPLO_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_{0}_ID,1);                 
                END", eszkozId));
                cls.Add(String.Format("GRANT ALL ON ESZKOZ_NAPLO_{0} TO BABILON WITH GRANT OPTION", eszkozId));

                ExecuteCommandList(cls.GetEnumerator());
                LogInformation(String.Format("ESZKOZ_NAPLO_TABLA_LETREHOZAS sikeres"));
                
            }
            catch(Exception ex)
            {
                // As in the file-table helper, errors go back to the calling upgrade method, which
                // rolls back.
                throw ex;
            }
        }

        /// <summary>
        /// Builds ESZKOZ_NAPLO_SPEC_{eszkozId} with the same layout rules as the log table. If
        /// listAdat is empty, it creates nothing, not even the grant.
        /// </summary>
        private void _bssdEszkozNaploSpecTablaLetrehozas(IList<DBEszkozNaploAdat> listAdat, UInt32 eszkozId)
        {
            try
            {
                LogDebug(String.Format("ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS eszkozId: {0}", eszkozId));
                if (listAdat.Count == 0)
                {
                    LogDebug(String.Format("Nincs spec adat, ezért nem kell spec táblát létrehozni! eszkozId: {0}", eszkozId));
                    return;
                }

                List<string> cls = new List<string>();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(String.Format("CREATE TABLE ESZKOZ_NAPLO_SPEC_{0} (ID INT32 NOT NULL, DATUM_IDO DATETIME NOT NULL, LOG_TIPUS BYTE NOT NULL", eszkozId));
                foreach (DBEszkozNaploAdat item in listAdat)
                {
                    sb.AppendLine(String.Format(", "));
                    sb.AppendLine(String.Format("{0} {1}", item.OszlopNev, item.OszlopTipus.Nev));
                }
                sb.AppendLine(String.Format(");"));
                cls.Add(sb.ToString());
                cls.Add(String.Format("ALTER TABLE ESZKOZ_NAPLO_SPEC_{0} ADD CONSTRAINT PK_ESZKOZ_NAPLO_SPEC_{0} PRIMARY KEY (ID)", eszkozId));
                cls.Add(String.Format("CREATE ASCENDING INDEX ESZKOZ_NAPLO_SPEC_{0}_IDX1 ON ESZKOZ_NAPLO_SPEC_{0} (DATUM_IDO,LOG_TIPUS);", eszkozId));
                
                // This trigger draws IDs from GEN_ESZKOZ_NAPLO_{id}_ID, the generator created by
                // _bssdEszkozNaploTablaLetrehozas. Creating the trigger fails unless that method
                // ran first for the same device.
                cls.Add(String.Format(@"CREATE TRIGGER ESZKOZ_NAPLO_SPEC_{0}_BI FOR ESZKOZ_NAPLO_SPEC_{0}
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ESZKOZ_NAPLO_{0}_ID,1);                 
                END", eszkozId));
                cls.Add(String.Format("GRANT ALL ON ESZKOZ_NAPLO_SPEC_{0} TO BABILON WITH GRANT OPTION", eszkozId));

                ExecuteCommandList(cls.GetEnumerator());
                
                LogInformation(String.Format("ESZKOZ_NAPLO_SPEC_TABLA_LETREHOZAS sikeres"));
                
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Inserts one adatbazis_verzio row with the given upgrade number and the current server
        /// time. Every upgrade above calls it just before committing, and a failure here is
        /// rethrown as DBException.
        /// </summary>
        public void AdatbazisVerzioRegisztacio(int azonosito)
        {
            List<IDbDataParameter> listParam = new List<IDbDataParameter>();
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "Adatbázis verzió beszúrása. azonosító: {0}", azonosito);
                // The timestamp is taken from DateTimeServer.Instance.DTNow and placed into the
                // SQL text as a quoted literal.
                String strSql = String.Format("insert into adatbazis_verzio(azonosito, datum_ido) values({0}, '{1}')", azonosito, DateTimeServer.Instance.DTNow);
                _DBPort.ExecuteCommand(strSql, false, 10);
            }
            catch (Exception ex)
            {
                // The caller's own catch then wraps this DBException once more and rolls back its
                // transaction.
                LogException(ex, "AdatbazisVerzioRegisztacio", "Hiba az adatbázis verzió regisztrációjakor", listParam);
                throw new DBException(ex);
            }
        }


      
    }
}
