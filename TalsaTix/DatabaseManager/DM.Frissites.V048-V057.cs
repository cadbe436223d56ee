/*
 * Schema upgrade steps for the DM data manager. Each public method creates or changes one database
 * object: a trigger, a view, a column and its data, stored procedures, or tables. Each then
 * records its AdatbazisAzonosito value through AdatbazisVerzioRegisztacio. Every method follows
 * the same sequence: a debug log, _beginTransaction(true), the statements run through _DBPort,
 * version registration, _commit and an information log. Any exception rolls back, is logged
 * through LogException and is rethrown wrapped in DBException. The view reads the per-guest helper
 * rows that the TRANZAKCIO_ESEMENY_AI trigger keeps current, and the CSATORNA column must exist
 * before the data fill and the two CSATORNA procedures write to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalsaTix.Log;
using TalsaTix.Database;


namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        /// <summary>
        /// Adds an after-insert trigger on TRANZAKCIO_ESEMENY that copies the newest event of each
        /// guest into that guest's VENDEG_TR_SEGED row. The row tracks the latest event of any
        /// kind, the latest event with tipus 1 and the latest with tipus 4, each as a timestamp
        /// plus an event id.
        /// </summary>
        public void TRANZAKCIO_ESEMENY_AI_TRIGGER_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "TRANZAKCIO_ESEMENY_AI trigger létrehozása");
                // The transaction is opened before any statement runs. A failure in the DDL or in
                // the version registration then reaches the catch block, which rolls everything
                // back together.
                _beginTransaction(true);                

                List<string> command_list = new List<string>();

                // The guest's helper row is read once into variables, and each of the three slots
                // is updated separately. Comparisons use >=, so an event with the same timestamp
                // as the stored one replaces it: if the stored last event is at 10:00, a new 10:00
                // event overwrites it and a 09:59 event is skipped. If the guest has no helper
                // row, VAR_ID stays null, every update matches no row and nothing is recorded.
                command_list.Add(
                    @"CREATE TRIGGER TRANZAKCIO_ESEMENY_AI FOR TRANZAKCIO_ESEMENY
                ACTIVE AFTER INSERT POSITION 0
                AS
                DECLARE VARIABLE VAR_ID INTEGER;
                DECLARE VARIABLE VAR_UTOLSO_BELEPES_DT TIMESTAMP;
                DECLARE VARIABLE VAR_UTOLSO_BELEPES_ID INTEGER;
                DECLARE VARIABLE VAR_UTOLSO_TR_E_DT TIMESTAMP;
                DECLARE VARIABLE VAR_UTOLSO_TR_E_ID INTEGER;
                DECLARE VARIABLE VAR_UTOLSO_KILEPES_DT TIMESTAMP;
                DECLARE VARIABLE VAR_UTOLSO_KILEPES_ID INTEGER;
                BEGIN
                    select t1.id, t1.utolso_belepes_datum_ido, t1.utolso_belepes_tr_e_id,
                           t1.utolso_tr_e_datum_ido, t1.utolso_tr_e_id,
                           t1.utolso_kilepes_datum_ido, t1.utolso_kilepes_tr_e_id
                    from VENDEG_TR_SEGED t1 where t1.vendeg_id = new.vendeg_id into :VAR_ID, :VAR_UTOLSO_BELEPES_DT,
                    :VAR_UTOLSO_BELEPES_ID, :VAR_UTOLSO_TR_E_DT, :VAR_UTOLSO_TR_E_ID,
                    :VAR_UTOLSO_KILEPES_DT, :VAR_UTOLSO_KILEPES_ID;

                    if (:VAR_UTOLSO_TR_E_DT is null or new.datum_ido >= :VAR_UTOLSO_TR_E_DT) then
                    begin
                         update VENDEG_TR_SEGED t1 set t1.utolso_tr_e_datum_ido = new.datum_ido,
                            t1.utolso_tr_e_id = new.id where t1.id = :VAR_ID;
                    end
                    if (new.tipus = 1) then
                    begin
                        if (:VAR_UTOLSO_BELEPES_DT is null or new.datum_ido >= :VAR_UTOLSO_BELEPES_DT) then
                        begin
                            update VENDEG_TR_SEGED t1 set t1.utolso_belepes_datum_ido = new.datum_ido,
                            t1.utolso_belepes_tr_e_id = new.id where t1.id = :VAR_ID;
                        end
                    end

                    if (new.tipus = 4) then
                    begin
                        if (:VAR_UTOLSO_KILEPES_DT is null or new.datum_ido >= :VAR_UTOLSO_KILEPES_DT) then
                        begin
                            update VENDEG_TR_SEGED t1 set t1.utolso_kilepes_datum_ido = new.datum_ido,
                            t1.utolso_kilepes_tr_e_id = new.id where t1.id = :VAR_ID;
                        end
                    end

                END"
                );
                // The trigger body is a single statement, but it goes through ExecuteCommandList,
                // the same path the multi-statement steps use.
                _DBPort.ExecuteCommandList(command_list.GetEnumerator());

                // Registration happens before _commit. If it throws, the new trigger is rolled
                // back with it rather than left unregistered.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.TRANZAKCIO_ESEMENY_AI_TRIGGER_LETREHOZAS); //TRANZAKCIO_ESEMENY_AI_TRIGGER_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> TRANZAKCIO_ESEMENY_AI_TRIGGER_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                // Rollback comes first, so the transaction is closed before logging and
                // rethrowing; callers then see only the wrapping DBException.
                _rollback();
                LogException(e, "TRANZAKCIO_ESEMENY_AI_TRIGGER_LETREHOZAS", "Hiba TRANZAKCIO_ESEMENY_AI trigger létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Creates a view listing, for each guest that has a helper row, the guest name, the last
        /// event time and id, and the zone of that event. Guests whose d or s flag is nonzero are
        /// excluded.
        /// </summary>
        public void VW_VENDEG_TARTOZKODASI_HELY_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "VW_VENDEG_TARTOZKODASI_HELY nézet létrehozása");
                _beginTransaction(true);

                // The inner join drops helper rows with no matching guest. The left joins keep a
                // guest whose last event id is null or whose zone is missing, with ZONA_ID and
                // ZONA_NEV returned as null. The format string has no placeholders, so
                // String.Format returns the text as written.
                string sqlstr = String.Format(@"  CREATE VIEW VW_VENDEG_TARTOZKODASI_HELY(
    ID,
    VENDEG_NEV,
    UTOLSO_TR_E_DATUM_IDO,
    UTOLSO_TR_E_ID,
    ZONA_ID,
    ZONA_NEV)
AS
select t1.vendeg_id as id, t2.nev as vendeg_nev, t1.UTOLSO_TR_E_DATUM_IDO, t1.UTOLSO_TR_E_ID, t3.zona_id, t4.nev as zona_nev from VENDEG_TR_SEGED t1
inner join vendeg t2 on ( t2.id = t1.vendeg_id )
left join tranzakcio_esemeny t3 on (t3.id = t1.UTOLSO_TR_E_ID)
left join zona t4 on (t3.zona_id = t4.id)
where ((t2.d = 0) and (t2.s = 0));");

                _DBPort.ExecuteCommand(sqlstr, false, 10);
                
                // The grant runs as a separate statement after the view exists, inside the same
                // transaction, so a failed grant also rolls back the view.
                string sqlgrantstr = String.Format("GRANT ALL ON VW_VENDEG_TARTOZKODASI_HELY TO BABILON WITH GRANT OPTION");
                _DBPort.ExecuteCommand(sqlgrantstr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.VW_VENDEG_TARTOZKODASI_HELY_LETREHOZAS); //VW_VENDEG_TARTOZKODASI_HELY_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> VW_VENDEG_TARTOZKODASI_HELY létrehozás sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "VW_VENDEG_TARTOZKODASI_HELY_LETREHOZAS", "Hiba az VW_VENDEG_TARTOZKODASI_HELY nézet létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Adds the KOMMUNIKACIOS_HATARIDO column to CSATORNA using the Int32 domain. Existing rows
        /// get null in it until CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES fills them, so
        /// that step has to run after this one.
        /// </summary>
        public void CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CSATORNA tábla frissítése KOMMUNIKACIOS_HATARIDO oszloppal");
                _beginTransaction(true);

                string sqlstr = String.Format("alter table CSATORNA add KOMMUNIKACIOS_HATARIDO Int32");
                _DBPort.ExecuteCommand(sqlstr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS); //CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS", "Hiba az CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_OSZLOP_LETREHOZAS eljárásban");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Fills KOMMUNIKACIOS_HATARIDO for every existing channel row from its tipus, building one
        /// update statement per row and running them all in one batch.
        /// </summary>
        public void CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO adat frissítése");
                _beginTransaction(true);

                // There is no filter on d, so channels flagged as deleted are updated too.
                string sqlstr = String.Format("select t1.id, t1.tipus from csatorna t1");
                DataTable dt = _DBPort.ReadDataTable(sqlstr);
                List<string> cmdList = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    // Values are parsed from their string form. A null id or tipus becomes an
                    // empty string, Int32.Parse throws, and the whole step rolls back.
                    int id = Int32.Parse(row["id"].ToString());
                    int tipus = Int32.Parse(row["tipus"].ToString());

                    // Every tipus other than 1 keeps this default of 8000; only tipus 1 is
                    // switched to STRING_1000.
                    int kommHatar = 1000 * 8;
                    switch (tipus)
                    {
                        case 1: // serial port
                            kommHatar = STRING_1000;
                            break;

                        default:
                            break;
                    }

                    // The numbers are placed into the SQL text directly. For example, a tipus 2
                    // row with id 5 yields "update csatorna t1 set t1.kommunikacios_hatarido =
                    // 8000 where t1.id = 5". An empty CSATORNA table gives an empty list.
                    cmdList.Add(String.Format("update csatorna t1 set t1.kommunikacios_hatarido = {0} where t1.id = {1}", kommHatar, id));
                }

                _DBPort.ExecuteCommandList(cmdList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES); //CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES", "Hiba az CSATORNA_TABLA_KOMMUNIKACIOS_HATARIDO_ADAT_FRISSITES eljárásban");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Creates SP_I_CSATORNA_2, which inserts a channel including the new
        /// KOMMUNIKACIOS_HATARIDO value. It returns ERROR 1 when a matching serial port name
        /// exists, ERROR 2 when a matching IP address and port exist, and otherwise ERROR 0 with
        /// the new ID.
        /// </summary>
        public void SP_I_CSATORNA_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_CSATORNA_2 tárolt eljárás létrehozása");
                _beginTransaction(true);

                // Both duplicate checks look only at rows with d = 0. The serial-name check tests
                // existing tipus 1 rows whatever PAR_TIPUS is, so any new channel whose serial
                // name equals an active serial channel's name gets error 1. A null name or address
                // never matches, because equality with null is not true. On either error, ID stays
                // 0 and nothing is inserted. Otherwise the ID comes from gen_csatorna_id and the
                // row is stored with d and s set to 0.
                string sqlstr = String.Format(@"CREATE PROCEDURE SP_I_CSATORNA_2 (
    PAR_TIPUS INTEGER,
    PAR_SOROS_PORT_NEV VARCHAR(32),
    PAR_SOROS_PORT_SEBESSEG INTEGER,
    PAR_IP_CIM VARCHAR(32),
    PAR_IP_PORT INTEGER,
    PAR_ERTELMEZO_TIPUS INTEGER,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_KOMMUNIKACIOS_HATARIDO INTEGER
)
RETURNS (
    ERROR INTEGER,
    ID INTEGER)
AS
DECLARE VARIABLE VAR_CSATORNA_ID INTEGER;
begin
     ID = 0;
     ERROR = 0;
     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = 1) and (t1.soros_port_nev = :par_soros_port_nev)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end

     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = 2) and (t1.ip_cim = :par_ip_cim) and (t1.ip_port = :par_ip_port)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 2;
        suspend;
        exit;
     end

  ID =  gen_id(gen_csatorna_id,1);
  insert into csatorna (id, tipus, soros_port_nev, soros_port_sebesseg, ip_cim, ip_port, ertelmezo_tipus, datum_ido, d, s, kommunikacios_hatarido)
  values (:ID, :par_tipus, :par_soros_port_nev, :par_soros_port_sebesseg, :par_ip_cim, :par_ip_port, :par_ertelmezo_tipus, :par_datum_ido, 0, 0, :PAR_KOMMUNIKACIOS_HATARIDO);
  suspend;
END");
                // The procedure must exist before the grant below, so the two statements run in
                // this order inside one transaction.
                _DBPort.ExecuteCommand(sqlstr, false, 10);

                string sqlgrstr = String.Format("GRANT EXECUTE ON PROCEDURE SP_I_CSATORNA_2 TO BABILON");
                _DBPort.ExecuteCommand(sqlgrstr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_CSATORNA_2_LETREHOZAS); //SP_I_CSATORNA_2_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_CSATORNA_2_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "SP_I_CSATORNA_2_LETREHOZAS", "Hiba az SP_I_CSATORNA_2 tárolt eljárás létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Creates SP_U_CSATORNA_2, which rewrites an existing channel's connection fields and
        /// KOMMUNIKACIOS_HATARIDO by PAR_ID, after a duplicate check that skips the row being
        /// edited.
        /// </summary>
        public void SP_U_CSATORNA_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_CSATORNA_2 tárolt eljárás létrehozása");
                _beginTransaction(true);

                // PAR_TIPUS only selects which duplicate check runs: 1 checks the serial name, 2
                // checks the IP address and port, and any other value skips both. The update does
                // not set tipus, so the stored type stays as it was. The t1.id <> :par_id
                // condition lets a channel keep its own name or address. An id that matches no row
                // still returns ERROR 0.
                string sqlstr = String.Format(@"CREATE PROCEDURE SP_U_CSATORNA_2 (
    PAR_ID INTEGER,
    PAR_TIPUS INTEGER,
    PAR_SOROS_PORT_NEV VARCHAR(32),
    PAR_SOROS_PORT_SEBESSEG INTEGER,
    PAR_IP_CIM VARCHAR(32),
    PAR_IP_PORT INTEGER,
    PAR_ERTELMEZO_TIPUS INTEGER,
    PAR_DATUM_IDO TIMESTAMP,
    PAR_KOMMUNIKACIOS_HATARIDO INTEGER
)
RETURNS (
    ERROR INTEGER)
AS
DECLARE VARIABLE VAR_CSATORNA_ID INTEGER;
begin
     ERROR = 0;
     if (:par_tipus = 1) then
     begin
     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = :par_tipus) and (t1.soros_port_nev = :par_soros_port_nev) and (t1.id <> :par_id)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 1;
        suspend;
        exit;
     end
     end

     if (:par_tipus = 2) then
     begin
     select first 1 t1.id from csatorna t1
     where ((t1.d = 0) and (t1.tipus = :par_tipus) and (t1.ip_cim = :par_ip_cim) and (t1.ip_port = :par_ip_port) and (t1.id <> :par_id)) into :VAR_CSATORNA_ID;
     if (:VAR_CSATORNA_ID is not null) then
     begin
        error = 2;
        suspend;
        exit;
     end
     end

  update csatorna t1 set t1.soros_port_nev = :par_soros_port_nev, t1.soros_port_sebesseg = :par_soros_port_sebesseg, t1.ip_cim = :par_ip_cim,
   t1.ip_port = :par_ip_port, t1.ertelmezo_tipus = :par_ertelmezo_tipus, t1.datum_ido = :par_datum_ido, t1.kommunikacios_hatarido = :PAR_KOMMUNIKACIOS_HATARIDO where t1.id = :par_id;
  error = 0;
  suspend;
END");
                _DBPort.ExecuteCommand(sqlstr, false, 10);

                string sqlgrstr = String.Format("GRANT EXECUTE ON PROCEDURE SP_U_CSATORNA_2 TO BABILON");
                _DBPort.ExecuteCommand(sqlgrstr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_CSATORNA_2_LETREHOZAS); //SP_U_CSATORNA_2_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_CSATORNA_2_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "SP_U_CSATORNA_2_LETREHOZAS", "Hiba az SP_U_CSATORNA_2 tárolt eljárás létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Creates the NR_ATFOLYAS_MERO table with its id generator, primary key, foreign key to
        /// ESZKOZ, id-filling trigger, two indexes and grant, all in one transaction.
        /// </summary>
        public void NR_ATFOLYAS_MERO_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_ATFOLYAS_MERO tábla létrehozása");
                _beginTransaction(true);

                List<string> command_list = new List<string>();

                // The generator is created and set to 0 before the trigger that calls it, so the
                // first row that arrives without an ID gets 1.
                command_list.Add("CREATE GENERATOR GEN_NR_ATFOLYAS_MERO_ID");
                command_list.Add("SET GENERATOR GEN_NR_ATFOLYAS_MERO_ID TO 0");
                // Columns use the database's named domains. Only NAPLO_FILE_ID, ADAT_STRING, ADAT1
                // and ADAT2 may be null.
                command_list.Add(@"CREATE TABLE NR_ATFOLYAS_MERO (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                SORSZAM                 UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                LOG_TIPUS               INT32 NOT NULL,
                SECOFFSET               INT32 NOT NULL,
                READ_INDEX              UINT32 NOT NULL,
                NAPLO_FILE_ID           UINT32,
                ADAT_STRING             STRING_8192,
                ADAT1                   UINT32,
                ADAT2                   UINT32
                );");
                // Constraints are added after the table exists, in separate statements. This list
                // runs in order, and later entries depend on earlier ones.
                command_list.Add("ALTER TABLE NR_ATFOLYAS_MERO ADD CONSTRAINT PK_NR_ATFOLYAS_MERO PRIMARY KEY (ID)");
                // Deleting an ESZKOZ row sets ESZKOZ_ID in referencing rows to the column default,
                // and a changed ESZKOZ id is carried into this table.
                command_list.Add("ALTER TABLE NR_ATFOLYAS_MERO ADD CONSTRAINT FK_NR_ATFOLYAS_MERO FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // An ID is drawn from the generator only when the insert leaves ID null. A caller
                // that supplies its own ID bypasses the generator, which does not advance.
                command_list.Add(@"CREATE TRIGGER NR_ATFOLYAS_MERO_BI FOR NR_ATFOLYAS_MERO
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_NR_ATFOLYAS_MERO_ID,1);               
                END");
                // One index orders rows by time alone; the second covers lookups by device, then
                // time, then LOG_TIPUS.
                command_list.Add(String.Format(@"CREATE ASCENDING INDEX NR_ATFOLYAS_MERO_IDX1 ON NR_ATFOLYAS_MERO (DATUM_IDO);"));
                command_list.Add(String.Format(@"CREATE ASCENDING INDEX NR_ATFOLYAS_MERO_IDX2 ON NR_ATFOLYAS_MERO (ESZKOZ_ID, DATUM_IDO, LOG_TIPUS);"));
                command_list.Add(@"GRANT ALL ON NR_ATFOLYAS_MERO TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(command_list.GetEnumerator());
                
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_ATFOLYAS_MERO_TABLA_LETREHOZAS); //NR_ATFOLYAS_MERO_TABLA_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_ATFOLYAS_MERO_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NR_ATFOLYAS_MERO_TABLA_LETREHOZAS", "Hiba az NR_ATFOLYAS_MERO_TABLA_LETREHOZAS tábla létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Creates the ATFOLYAS_MERO_TANKOLAS table, following the same sequence as
        /// NR_ATFOLYAS_MERO: generator, table, primary key, foreign key to ESZKOZ, id-filling
        /// trigger, index and grant.
        /// </summary>
        public void ATFOLYAS_MERO_TANKOLAS_TABLA_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ATFOLYAS_MERO_TANKOLAS tábla létrehozása");
                _beginTransaction(true);

                List<string> command_list = new List<string>();

                command_list.Add("CREATE GENERATOR GEN_ATFOLYAS_MERO_TANKOLAS_ID");
                command_list.Add("SET GENERATOR GEN_ATFOLYAS_MERO_TANKOLAS_ID TO 0");
                // Every column is NOT NULL, so an insert must supply all of them except ID, which
                // the trigger fills when it is null.
                command_list.Add(@"CREATE TABLE ATFOLYAS_MERO_TANKOLAS (
                ID                      UINT32 NOT NULL,
                ESZKOZ_ID               UINT32 NOT NULL,   
                SORSZAM                 UINT32 NOT NULL,
                DATUM_IDO               DATETIME NOT NULL,
                JARMU_KOD               UINT32 NOT NULL,
                KIADO_KOD               UINT32 NOT NULL,
                VETELEZO_KOD            UINT32 NOT NULL,
                KIADOTT_IMPULZUS        UINT32 NOT NULL,
                OSSZ_KIADOTT_IMPULZUS   UINT32 NOT NULL,
                KIADOTT_UZEMANYAG       UINT32 NOT NULL,
                HOMERSEKLET             UINT32 NOT NULL,
                IDOTARTAM               UINT32 NOT NULL,
                KEZDO_NR_ID             UINT32 NOT NULL,
                VEG_NR_ID               UINT32 NOT NULL
                );");
                command_list.Add("ALTER TABLE ATFOLYAS_MERO_TANKOLAS ADD CONSTRAINT PK_ATFOLYAS_MERO_TANKOLAS PRIMARY KEY (ID)");
                command_list.Add("ALTER TABLE ATFOLYAS_MERO_TANKOLAS ADD CONSTRAINT FK_ATFOLYAS_MERO_TANKOLAS FOREIGN KEY (ESZKOZ_ID) REFERENCES ESZKOZ (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                // Same rule as the other table: the generator is used only when ID is null, and
                // since it starts at 0 the first generated ID is 1.
                command_list.Add(@"CREATE TRIGGER ATFOLYAS_MERO_TANKOLAS_BI FOR ATFOLYAS_MERO_TANKOLAS
                ACTIVE BEFORE INSERT POSITION 0
                AS
                BEGIN
                IF (NEW.ID IS NULL) THEN
                    NEW.ID = GEN_ID(GEN_ATFOLYAS_MERO_TANKOLAS_ID,1);               
                END");
                // The index is descending on ID first, then ESZKOZ_ID.
                command_list.Add(String.Format(@"CREATE DESCENDING INDEX ATFOLYAS_MERO_TANKOLAS_IDX1 ON ATFOLYAS_MERO_TANKOLAS (ID, ESZKOZ_ID);"));
                command_list.Add(@"GRANT ALL ON ATFOLYAS_MERO_TANKOLAS TO BABILON WITH GRANT OPTION");

                _DBPort.ExecuteCommandList(command_list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ATFOLYAS_MERO_TANKOLAS_TABLA_LETREHOZAS); //ATFOLYAS_MERO_TANKOLAS_TABLA_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ATFOLYAS_MERO_TANKOLAS_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "ATFOLYAS_MERO_TANKOLAS_TABLA_LETREHOZAS", "Hiba az ATFOLYAS_MERO_TANKOLAS tábla létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Creates SP_U_ESZKOZ_2, which overwrites the name, note, phone number, zone, channel and
        /// parent of one ESZKOZ row by PAR_ID, and always returns ERROR 0.
        /// </summary>
        public void SP_U_ESZKOZ_2_LETREHOZAS()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_U_ESZKOZ_2 tárolt eljárás létrehozása");
                _beginTransaction(true);

                // The update fires the ESZKOZ_BU before-update trigger, which changes channel
                // versions and, when PAR_CSATORNA_ID is not null, clears the apa_id written here.
                // An id with no row updates nothing and still returns 0.
                string sqlstr = String.Format(@"CREATE PROCEDURE SP_U_ESZKOZ_2 (
    PAR_ID BIGINT,
    PAR_NEV VARCHAR(250),
    PAR_MEGJEGYZES VARCHAR(1000),
    PAR_TELEFONSZAM VARCHAR(32),
    PAR_ZONA_ID INTEGER,
    PAR_CSATORNA_ID INTEGER,
    PAR_APA_ID BIGINT)
RETURNS (
    ERROR INTEGER)
AS
DECLARE VARIABLE VAR_ESZKOZ_ID INTEGER;
begin
    error = 0;
    
  update eszkoz t1 set t1.nev = :par_nev, t1.megjegyzes = :par_megjegyzes, t1.telefonszam = :par_telefonszam,
  t1.zona_id = :par_zona_id, t1.csatorna_id = :par_csatorna_id,
  t1.apa_id = :par_apa_id where t1.id = :par_id;
  error = 0;
  suspend;
END");
                _DBPort.ExecuteCommand(sqlstr, false, 10);

                string sqlgrstr = String.Format("GRANT EXECUTE ON PROCEDURE SP_U_ESZKOZ_2 TO BABILON");
                _DBPort.ExecuteCommand(sqlgrstr, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_U_ESZKOZ_2_LETREHOZAS); //SP_U_ESZKOZ_2_LETREHOZAS
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_U_ESZKOZ_2_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "SP_U_ESZKOZ_2_LETREHOZAS", "Hiba az SP_U_ESZKOZ_2 tárolt eljárás létrehozásakor");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

        /// <summary>
        /// Replaces the body of the existing ESZKOZ_BU trigger; ALTER TRIGGER requires the trigger
        /// to exist already.
        /// </summary>
        public void ESZKOZ_BU_TRIGGER_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_BU_TRIGGER frissítés");
                _beginTransaction(true);

                List<string> command_list = new List<string>();

                // If the update leaves verzio unchanged, a fresh value from gen_eszkoz_verzio is
                // assigned. The trigger then gives a new gen_csatorna_verzio value to every
                // channel affected by the change. A non-null csatorna_id clears apa_id, so a
                // device has either a channel or a parent. Channels reached through a parent are
                // resolved with sp_get_csatorna_id_from_eszkoz. For example, moving a device from
                // channel 5 to channel 7 draws two generator values: channel 7 gets the first and
                // channel 5 the second. An unchanged channel is bumped only when d changes.
                command_list.Add(@"ALTER TRIGGER ESZKOZ_BU
ACTIVE BEFORE UPDATE POSITION 0
AS
DECLARE VARIABLE VAR_CSATORNA_VERZIO INTEGER;
DECLARE VARIABLE VAR_CSATORNA_ID INTEGER;
DECLARE VARIABLE VAR_REGI_CSATORNA_ID INTEGER;
begin
    if (old.verzio = new.verzio) then
        new.verzio = gen_id(gen_eszkoz_verzio,1);

    if (new.csatorna_id is not null) then
    begin
        new.apa_id = null;
            if (old.csatorna_id is not null) then
            begin
                if (old.csatorna_id <> new.csatorna_id) then
                begin
                    VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                    update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = new.csatorna_id;

                    VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                    update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = old.csatorna_id;
                end
                else
                begin
                    if (old.d <> new.d) then
                    begin
                        VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                        update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = new.csatorna_id;
                    end
                end
            end
            else
            begin
                execute procedure sp_get_csatorna_id_from_eszkoz(old.apa_id) returning_values :VAR_CSATORNA_ID;
                if (:var_csatorna_id is not null) then
                begin
                    VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                    update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = :var_csatorna_id;
                end
                if (:var_csatorna_id is null or :var_csatorna_id <> new.csatorna_id) then
                begin
                    VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                    update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = new.csatorna_id;
                end
            end
    end
    else
    begin
        if (old.d <> new.d) then
        begin
             execute procedure sp_get_csatorna_id_from_eszkoz(new.apa_id) returning_values :VAR_CSATORNA_ID;
             if (:var_csatorna_id is not null) then
             begin
                 VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                 update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = :var_csatorna_id;
             end
        end

        if (old.csatorna_id is null) then
        begin
            if ((new.apa_id is null) or (old.apa_id is null) or (new.apa_id <> old.apa_id)) then
            begin
                 execute procedure sp_get_csatorna_id_from_eszkoz(old.apa_id) returning_values :VAR_REGI_CSATORNA_ID;
                 if (:VAR_REGI_CSATORNA_ID is not null) then
                 begin
                    VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                    update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = :VAR_REGI_CSATORNA_ID;
                 end
                execute procedure sp_get_csatorna_id_from_eszkoz(new.apa_id) returning_values :VAR_CSATORNA_ID;
                if (:var_csatorna_id is not null) then
                begin
                    VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                    update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = :var_csatorna_id;
                end
            end
        end
        else
        begin
            VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
            update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = old.csatorna_id;

            execute procedure sp_get_csatorna_id_from_eszkoz(new.apa_id) returning_values :VAR_CSATORNA_ID;
            if (:var_csatorna_id is not null) then
            begin
                VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = :var_csatorna_id;
            end
        end       
    end
END");

                // The single ALTER statement runs through the list path and inside the transaction
                // opened above, so a failure leaves the previous trigger body in place after
                // rollback.
                _DBPort.ExecuteCommandList(command_list.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_BU_TRIGGER_FRISSITES); //ESZKOZ_BU_TRIGGER_FRISSITES
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_BU_TRIGGER_FRISSITES sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "ESZKOZ_BU_TRIGGER_FRISSITES", "Hiba ESZKOZ_BU trigger frissítés");
                throw new TalsaTix.DatabaseManager.DBException(e);
            }
        }

    }    
}
