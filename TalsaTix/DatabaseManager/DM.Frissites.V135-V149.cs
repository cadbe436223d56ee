/*
 * Database upgrade steps for the partial DM class: each public method applies one schema or data
 * change and records its version number. Every method follows the same shape. It opens a
 * transaction with _beginTransaction(true), runs SQL through DBPort or _DBPort, calls
 * AdatbazisVerzioRegisztacio with its AdatbazisAzonosito value and then calls _commit. On any
 * exception it calls _rollback, logs through LogException and rethrows the exception wrapped in
 * DBException. The steps renumber the csatolo tree and seed a root company, user group and user on
 * it, create the BIZONYLAT table, replace a stored procedure and two triggers, add and backfill
 * card columns on nr_multi_rfidreader, and switch naplo indexes on or off. Several steps depend on
 * earlier ones: the CEG, group and user inserts point at csatolo ID 1, which CSATOLO_ID_MODOSITAS
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.MultiRFIDReader;
using TalsaTix.Log;

namespace TalsaTix.DatabaseManager
{
    public partial class DM : IDataProvider, ILog2
    {
        #region AdatbázisVerzió változtatás

        /// <summary>
        /// CSATOLO TABLA MODOSITAS
        /// </summary>
        public void CSATOLO_ID_MODOSITAS()
        {
            // Shifts every csatolo ID and parent ID above zero up by 100, then inserts a new node
            // 1 with parent 0 and moves the former top-level nodes under it. Example: nodes 1 and
            // 2 with parent 0 become 101 and 102 with parent 100, and the last update turns their
            // parent into 1.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CEG tábla inicializálása");
                _beginTransaction(true);

                // Descending order matters. When row id moves to id + 100, any row that already
                // held id + 100 was larger, so it was processed earlier and has already moved
                // further up. The primary key therefore never collides mid-loop. Only rows with an
                // id above zero are read and shifted.
                String SelectCommand = String.Format("select t1.id, t1.apa_id from csatolo t1 where t1.id > 0 order by t1.id desc");
                DataTable csatoloTabla = DBPort.ReadDataTable(SelectCommand);
                // maxValue starts at 100 and keeps the largest shifted ID. With rows 5, 2 and 1
                // the first row read gives 105, and the smaller rows leave it there.
                int maxValue = 100;
                foreach (DataRow row in csatoloTabla.Rows)
                {
                    // int.Parse throws on a null or non-numeric value. That lands in the catch
                    // block, which rolls back every shift done so far.
                    int id = int.Parse(row["id"].ToString());
                    int apaId = int.Parse(row["apa_id"].ToString());
                    //id &  apa_id +100
                    String Command = String.Format("update csatolo t1 set t1.id = t1.id + 100, t1.apa_id = t1.apa_id + 100 where t1.id = {0}", id);
                    if (id + 100 > maxValue)
                        maxValue = id + 100;
                    DBPort.ExecuteCommand(Command, false, 10);
                }
                // The ID generator is moved to the highest new ID so later inserts don't reuse a
                // shifted value. With an empty table it is set to 100.
                SetGeneratorValue("GEN_CSATOLO_ID", maxValue);
                List<String> commandList = new List<string>();
                // The two commands run in order, so root row 1 exists before any row is pointed at
                // it. On the shifted rows, a parent of 100 can only come from an original parent
                // of 0, because every parent on those rows was raised by 100.
                commandList.Add("INSERT INTO CSATOLO(ID,APA_ID,NEV,D) VALUES (1, 0, 'TalsaTix.', 0)");
                commandList.Add(String.Format("update csatolo t1 set t1.apa_id = 1 where t1.apa_id = 100"));
                _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                // Registration is called inside the try and before _commit. If it throws, the same
                // catch block rolls back the changes above.
                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CSATOLO_ID_MODOSITAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CSATOLO_ID_MODOSITAS sikeres");
            }
            catch (Exception e)
            {
                // Rollback comes before logging so nothing from a partial shift remains. The
                // original exception is kept inside the DBException that is thrown.
                _rollback();
                LogException(e, "CSATOLO_ID_MODOSITAS", "Hiba a CSATOLO_ID_MODOSITAS eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// CEG TABLA_INICIALIZALAS MÁSODSZOR
        /// </summary>
        public void CEG_TABLA_INICIALIZALAS_2()
        {
            // Inserts company 1, named DEMO, attached to csatolo node 1 and address 1. The node
            // must already exist, so CSATOLO_ID_MODOSITAS has to run first.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "CEG tábla inicializálása másodszor");
                _beginTransaction(true);

                List<String> commandList = new List<string>();
                // DateTime.Now is formatted with the current culture's default pattern and quoted
                // into the SQL text. The database therefore has to accept that text as a
                // timestamp.
                commandList.Add(String.Format("INSERT INTO CEG(ID,CSATOLO_ID,NEV,TELJES_NEV,MEGJEGYZES,CIM_ID,CEGJEGYZEKSZAM,ADOSZAM,DATUM_IDO,D) " +
                    " VALUES (1, 1, 'DEMO', '', '', 1, '', '','{0}',0)", DateTime.Now));

                _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.CEG_TABLA_INICIALIZALAS_2);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> CEG_TABLA_INICIALIZALAS_2 sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "CEG_TABLA_INICIALIZALAS_2", "Hiba a CEG_TABLA_INICIALIZALAS_2 eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// FELHASZNALO CSOPORT TABLA_INICIALIZALAS
        /// </summary>
        public void FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS()
        {
            // Creates user group 2 under csatolo 1, then grants it every program function except
            // FEJLESZTO.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO_CSOPORT tábla inicializálása");
                _beginTransaction(true);

                List<String> commandList = new List<string>();
                // Group ID 2 and csatolo 1 are fixed values. They match the user that
                // FELHASZNALO_TABLA_INICIALIZALAS creates in group 2 and the root node that
                // CSATOLO_ID_MODOSITAS creates.
                commandList.Add(String.Format("INSERT INTO FELHASZNALO_CSOPORT(id, nev, megjegyzes, csatolo_id, datum_ido, d, s) " +
                    " VALUES (2, 'TalsaTix.', '', 1, '{0}',0, 0)", DateTime.Now));

                // The UPDATE only changes jog_fcs_pf rows that already exist for group 2 when it
                // runs after the INSERT; it adds no rows. Rows for the FEJLESZTO function keep
                // their previous jog value.
                commandList.Add(String.Format("UPDATE jog_fcs_pf t1 SET t1.jog = 1 WHERE t1.felhasznalo_csoport_id = 2 and t1.program_funkcio_id <> {0} ", DBProgramFunkcio.FEJLESZTO.Id));

                _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS", "Hiba a FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// FELHASZNALO TABLA_INICIALIZALAS
        /// </summary>
        public void FELHASZNALO_TABLA_INICIALIZALAS()
        {
            // Registers user 2 in group 2 through FelhasznaloRepository, then links that user to
            // every csatolo node with an ID above zero.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "FELHASZNALO tábla inicializálása");
                _beginTransaction(true);

                List<String> commandList = new List<string>();

                // The user points at group 2, so FELHASZNALO_CSOPORT_TABLA_INICIALIZALAS must have
                // run first. Setting FelhasznaloCsoport.Id requires the new DBFelhasznalo to
                // already hold a group object.
                DBFelhasznalo talsaTixFelhasznalo = new DBFelhasznalo();
                talsaTixFelhasznalo.Id = 2;
                talsaTixFelhasznalo.Nev = "TalsaTix";
                talsaTixFelhasznalo.Jelszo = "CHANGE_ME";
                talsaTixFelhasznalo.IsEmailErtesites = false;
                talsaTixFelhasznalo.IsSMSErtesites = false;
                talsaTixFelhasznalo.FelhasznaloCsoport.Id = 2;

                // The repository gets a RepositoryInfo built on this DM. Its registration call
                // runs before the link inserts below are executed.
                FelhasznaloRepository repo = new FelhasznaloRepository(new RepositoryInfo(this));
                repo.FelhasznaloRegisztracioRendszer(talsaTixFelhasznalo);


                // Node IDs are read after the user is registered. For nodes 1, 101 and 102, three
                // REL_FELHASZNALO_CSATOLO rows are queued. With no nodes the list stays empty and
                // nothing is inserted.
                String SelectCommand = String.Format("select t1.id from csatolo t1 where t1.id > 0 order by t1.id");
                DataTable csatoloTabla = DBPort.ReadDataTable(SelectCommand);
                foreach (DataRow row in csatoloTabla.Rows)
                {
                    int id = int.Parse(row["id"].ToString());
                    commandList.Add(String.Format("INSERT INTO REL_FELHASZNALO_CSATOLO(FELHASZNALO_ID, CSATOLO_ID) " +
                    " VALUES (2, {0})", id));
                }

                _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.FELHASZNALO_TABLA_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> FELHASZNALO_TABLA_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "FELHASZNALO_TABLA_INICIALIZALAS", "Hiba a FELHASZNALO_TABLA_INICIALIZALAS eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// BIZONYLAT TABLA LETREHOZAS
        /// </summary>
        public void BIZONYLAT_TABLA_LETREHOZAS()
        {
            // Creates the BIZONYLAT table with its ID generator, keys, index and insert trigger,
            // then grants access on it.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "BIZONYLAT tábla létrehozása");
                _beginTransaction(true);

                List<String> commandList = new List<string>();


                // The generator is created and set to 0 before the trigger that uses it. The
                // trigger draws the next value only when an insert leaves ID null, so the first
                // such row gets 1 and an explicit ID is kept as given.
                commandList.Add("CREATE GENERATOR GEN_BIZONYLAT_ID");
                commandList.Add("SET GENERATOR GEN_BIZONYLAT_ID TO 0");

                //Tábla
                commandList.Add(
                    @"CREATE TABLE BIZONYLAT (
                   ID                      INT32 NOT NULL,          
                   SORSZAM                 INT32 NOT NULL,
                   CEG_ID                  SMALLINT DEFAULT 0 NOT NULL,
                   TIPUS                   SMALLINT NOT NULL,
                   EGYED_ID_1              INT32,     
                   EGYED_ID_2              INT32,                                                    
                   KEZDO_DATUM_IDO         DATETIME NOT NULL,
                   VEG_DATUM_IDO           DATETIME NOT NULL,
                   VERZIO                  INT32 NOT NULL,               
                   DATUM_IDO               DATETIME NOT NULL,
                   XML                     BLOB_32_STRING NOT NULL
                   );");
                //Primary Key - FK
                commandList.Add("ALTER TABLE BIZONYLAT ADD CONSTRAINT PK_BIZONYLAT PRIMARY KEY (ID)");
                // Deleting a company sets CEG_ID to its default 0, so the foreign key is satisfied
                // only if a CEG row with ID 0 exists. A changed company ID is copied into its
                // documents. The unique constraint that follows lets a SORSZAM repeat only across
                // different companies or types.
                commandList.Add("ALTER TABLE BIZONYLAT ADD CONSTRAINT FK_BIZONYLAT_CEG FOREIGN KEY (CEG_ID) REFERENCES CEG (ID) ON DELETE SET DEFAULT ON UPDATE CASCADE");
                //Unique
                commandList.Add("ALTER TABLE BIZONYLAT ADD CONSTRAINT U_BIZONYLAT UNIQUE (SORSZAM, CEG_ID, TIPUS)");
                //Index
                
                commandList.Add(String.Format(@"CREATE DESCENDING INDEX BIZONYLAT_IDX1 ON BIZONYLAT (CEG_ID,TIPUS,DATUM_IDO);"));
                //Trigger
                commandList.Add(@"CREATE TRIGGER BIZONYLAT_BI FOR BIZONYLAT
                   ACTIVE BEFORE INSERT POSITION 0
                   AS
                   BEGIN
                   IF (NEW.ID IS NULL) THEN
                       NEW.ID = GEN_ID(GEN_BIZONYLAT_ID,1);                    
                   END");

                // Commands run in list order, so the table exists before its constraints, index,
                // trigger and grant refer to it.
                commandList.Add("GRANT ALL ON BIZONYLAT TO BABILON WITH GRANT OPTION");
                _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.BIZONYLAT_TABLA_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> BIZONYLAT_TABLA_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "BIZONYLAT_TABLA_LETREHOZAS", "Hiba a BIZONYLAT_TABLA_LETREHOZAS tábla létrehozásakor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// ERTESITES FRISSITES
        /// </summary>
        public void SP_I_ERTESITES_FRISSITES()
        {
            // Replaces the body of SP_I_ERTESITES. The procedure stores one notification for a
            // device and fans it out into one FELHASZNALO_ERTESITES row per active user linked to
            // that device, returning the new notification ID.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "SP_I_ERTESITES tárolt eljárás frissítése");
                _beginTransaction(true);

                //procedura frissitese                
                String command = String.Format(
                @"ALTER PROCEDURE SP_I_ERTESITES (
    PAR_ESZKOZ_ID INTEGER,
    PAR_TIPUS INTEGER,
    PAR_UZENET VARCHAR(1000),
    PAR_SMS_UZENET VARCHAR(1000),
    PAR_ERTESITES_DATUM_IDO TIMESTAMP,
    PAR_ERT_ALL_NINCS_KULDVE SMALLINT,
    PAR_ERT_ALL_KULDENI_KELL SMALLINT,
    PAR_KULDOTT_SMS_DARAB_NEV VARCHAR(1000),
    PAR_KULDOTT_SMS_HATAR_NEV VARCHAR(1000))
RETURNS (
    ID INTEGER)
AS
DECLARE VARIABLE VAR_FELHASZNALO_ID INTEGER;
DECLARE VARIABLE VAR_FELHASZNALO_EMAIL_ERTESITES SMALLINT;
DECLARE VARIABLE VAR_FELHASZNALO_SMS_ERTESITES SMALLINT;
DECLARE VARIABLE VAR_REL_ID INTEGER;
DECLARE VARIABLE VAR_EMAIL CHAR(1);
DECLARE VARIABLE VAR_SMS CHAR(1);
DECLARE VARIABLE VAR_EMAIL_ERTESITES_ALLAPOT SMALLINT;
DECLARE VARIABLE VAR_SMS_ERTESITES_ALLAPOT SMALLINT;
DECLARE VARIABLE VAR_KULDOTT_SMS_DARAB_ERTEK VARCHAR(1000);
DECLARE VARIABLE VAR_KULDOTT_SMS_HATAR_ERTEK VARCHAR(1000);
DECLARE VARIABLE VAR_FELHASZNALO_ERTESITES_ID INTEGER;
DECLARE VARIABLE VAR_NOW TIMESTAMP;
begin
    select current_timestamp from rdb$database into :var_now;
    ID = gen_id(gen_ertesites_id,1);
    insert into ERTESITES (id, eszkoz_id, tipus, uzenet, sms_uzenet, ertesites_datum_ido, datum_ido, d)
    values (:ID, :par_eszkoz_id, :par_tipus, :par_uzenet, :par_sms_uzenet, :par_ertesites_datum_ido, :var_now, 0);

    for select t1.id, t1.felhasznalo_id, t2.email_ertesites, t2.sms_ertesites from rel_eszkoz_felhasznalo t1
    inner join felhasznalo t2 on (t1.felhasznalo_id = t2.id)
    where ((t1.eszkoz_id = :par_eszkoz_id) and (t1.d = 0) and (t2.d = 0))
    into :var_rel_id, :var_felhasznalo_id, :var_felhasznalo_email_ertesites, :var_felhasznalo_sms_ertesites
    do begin
        VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;
        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_NINCS_KULDVE;
        VAR_EMAIL = 'F';
        VAR_SMS = 'F';
        select t1.email, t1.sms from eszkoz_felh_ert t1
        where ((t1.rel_eszkoz_felhasznalo_id = :var_rel_id) and (t1.ertesites_tipus = :par_tipus)) into :VAR_EMAIL, :VAR_SMS;
        if ((:var_felhasznalo_email_ertesites > 0) and (:VAR_EMAIL = 'T')) THEN
            VAR_EMAIL_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;
        
        if ((:VAR_FELHASZNALO_SMS_ERTESITES > 0) and (:VAR_SMS = 'T')) THEN
             BEGIN
                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV) into :VAR_KULDOTT_SMS_DARAB_ERTEK;
                select t1.ertek from beallitas_pc t1 where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_HATAR_NEV) into :VAR_KULDOTT_SMS_HATAR_ERTEK;
                if (CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) < CAST(:VAR_KULDOTT_SMS_HATAR_ERTEK as INTEGER)) THEN
                    BEGIN
                        VAR_SMS_ERTESITES_ALLAPOT = :PAR_ERT_ALL_KULDENI_KELL;
                        update beallitas_pc t1 set t1.ertek = CAST((CAST(:VAR_KULDOTT_SMS_DARAB_ERTEK as INTEGER) + 1) as VARCHAR(1000))
                        where (t1.eszkoz_id = :PAR_ESZKOZ_ID and t1.nev = :PAR_KULDOTT_SMS_DARAB_NEV);
                    END
             END
        
        VAR_FELHASZNALO_ERTESITES_ID = gen_id(gen_felhasznalo_ertesites_id,1);
        insert into FELHASZNALO_ERTESITES (id, ertesites_id, felhasznalo_id, email_allapot, sms_allapot, d)
        values (:VAR_FELHASZNALO_ERTESITES_ID, :ID, :var_felhasznalo_id, :VAR_EMAIL_ERTESITES_ALLAPOT, :VAR_SMS_ERTESITES_ALLAPOT, 0);
    end
    suspend;
END");


                // Inside the procedure, each user's email and SMS states start at the value passed
                // in PAR_ERT_ALL_NINCS_KULDVE. Email becomes PAR_ERT_ALL_KULDENI_KELL when the
                // user has email notices on and the eszkoz_felh_ert row for this notice type says
                // 'T'. SMS also needs the device's sent counter in beallitas_pc to be below its
                // limit, and then raises the counter by one. Example: counter '4' and limit '5'
                // give a send and store '5'. On the next notice, 5 < 5 is false, so the SMS stays
                // not sent.
                _DBPort.ExecuteCommand(command, false, 10);

                //jogosultsagok
                String gcommand = String.Format(
                    @"GRANT EXECUTE ON PROCEDURE SP_I_ERTESITES TO BABILON");
                // The grant runs right after the ALTER in the same transaction and before the
                // version is registered.
                _DBPort.ExecuteCommand(gcommand, false, 10);


                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.SP_I_ERTESITES_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> SP_I_ERTESITES frissítés sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "SP_I_ERTESITES_FRISSITES", "Hiba az SP_I_ERTESITES tárolt eljárás frissítésekor");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS
        /// </summary>
        public void NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS()
        {
            // Adds kartya_szam and kartya_szabvany columns to the reader log table without a
            // default. NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS then fills them for
            // existing log rows.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_MULTI_RFIDREADER tábla frissítése KARTYA_SZAM és KARTYA_SZABVANY oszloppal");
                _beginTransaction(true);

                List<String> commandList = new List<string>();
                //Oszlop
                commandList.Add(String.Format(@"ALTER TABLE NR_MULTI_RFIDREADER ADD kartya_szam UINT32"));
                commandList.Add(String.Format(@"ALTER TABLE NR_MULTI_RFIDREADER ADD kartya_szabvany BYTE"));

                _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS", "Hiba az NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_LETREHOZAS eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS
        /// </summary>
        public void NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS()
        {
            // Backfills the new card columns by decoding each stored packet. It walks access and
            // failed-entry log rows in ID order, 100 at a time, all inside one transaction.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NR_MULTI_RFIDREADER tábla kartya_szam és kartya_szabvany oszlop inicializálása");
                _beginTransaction(true);

                List<String> commandList = new List<string>();


                String cmd = String.Format("select max(t1.id) from nr_multi_rfidreader t1");
                int maxId = 0;
                
                String retval = DBPort.ReadOneData(cmd);
                // An empty result leaves maxId at 0, and TryParse also yields 0 on non-numeric
                // text.
                if (!String.IsNullOrEmpty(retval))
                {
                    Int32.TryParse(retval, out maxId);
                }

                // lastId is a keyset cursor. Each batch asks for IDs strictly above the last ID of
                // the previous batch, so no row is read twice and no offset is needed.
                int lastId = 0;
                int step = 100;

                while (true)
                {
                    commandList.Clear();
                    
                    // Only rows with the MRFR_LOG_HOZZAFERES or MRFR_LOG_HIBAS_BELEPTETES log type
                    // are read; rows of other types keep empty card columns. Example: a batch
                    // ending at ID 812 makes the next query ask for IDs above 812.
                    cmd = String.Format("select first {0} t1.id, t1.adat_string from nr_multi_rfidreader t1 where ((t1.id > {1}) and t1.log_tipus IN ({2}, {3})) order by t1.id", step, lastId, (byte)MultiRFIDReader.Enums.LogTipus.MRFR_LOG_HOZZAFERES, (byte)MultiRFIDReader.Enums.LogTipus.MRFR_LOG_HIBAS_BELEPTETES);
                    DataTable taskTable = DBPort.ReadDataTable(cmd);

                    // The loop stops only on an empty batch. After a final partial batch of, say,
                    // 37 rows, one more query runs and returns nothing.
                    if (taskTable.Rows.Count == 0)
                        break;

                    //iterate               
                    int end = 0;
                    foreach (DataRow row in taskTable.Rows)
                    {
                        // end finishes as the last row's ID. Because rows come ordered by ID,
                        // lastId grows on every pass and the loop terminates.
                        end = Int32.Parse(row["id"].ToString());
                        String adatString = row["adat_string"].ToString();

                        // adat_string holds hex text, which is turned into bytes and parsed as a
                        // PacketKartyaSzam. If the conversion or parsing throws, the catch block
                        // rolls back the whole backfill, including batches already written.
                        PacketKartyaSzam packet = new PacketKartyaSzam();
                        packet.FromBytes(Packets.GetByteArrayFromHexText(adatString));
                        // The card number comes back as a long and is written as a plain integer
                        // into the UINT32 column; the standard goes into the BYTE column.
                        long kartyaSzam = packet.GetKartyaSzam();
                        byte kartyaSzabvany = packet.GetKartyaSzabvany();

                        // Values are formatted straight into the SQL, one UPDATE per row keyed by
                        // that row's ID.
                        commandList.Add(String.Format("update nr_multi_rfidreader t1 set t1.kartya_szam = {0}, t1.kartya_szabvany = {1} where t1.id = {2}", kartyaSzam, kartyaSzabvany, end));
                    }
                    // Each batch's updates run before lastId moves on. commandList is cleared at
                    // the top of the next pass so the same updates are not sent twice.
                    _DBPort.ExecuteCommandList(commandList.GetEnumerator());

                    lastId = end;
                }

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS", "Hiba az NR_MULTI_RFIDREADER_KARTYA_SZAM_OSZLOP_INICIALIZALAS eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// KARTYA_BU_TRIGGER FRISSITES
        /// </summary>
        public void KARTYA_BU_TRIGGER_FRISSITES()
        {
            // Replaces the card before-update trigger. An update that leaves verzio unchanged gets
            // a new value from gen_kartya_verzio, so any change to a card raises its version
            // unless the caller sets verzio itself. A change of kartya_csoport_id also raises
            // verzio_eszkoz.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "KARTYA_BU_TRIGGER frissítése");
                _beginTransaction(true);

               String command = String.Format(
                @"ALTER TRIGGER KARTYA_BU
ACTIVE BEFORE UPDATE POSITION 0
AS
begin
   if (old.verzio = new.verzio) then
        new.verzio = gen_id(gen_kartya_verzio,1);

   if (old.kartya_csoport_id <> new.kartya_csoport_id)
      then
        begin
            new.verzio_eszkoz = gen_id(gen_kartya_verzio_eszkoz,1);
        end
   if (old.d = 0 and new.d = 1) then
        begin
            update jog_eszkoz_kartya t1 set t1.d = 1, t1.jog = 0 where t1.kartya_id = new.id;           
            update bentlevo t2 set t2.osszeg = 4294967295 where t2.kartya_id = new.id;
        end
    if (old.d = 1 and new.d = 0) then
        begin
            update jog_eszkoz_kartya t1 set t1.d = 0 where t1.kartya_id = new.id;
        end
END");

                // Inside the trigger, soft-deleting a card (d from 0 to 1) marks its
                // jog_eszkoz_kartya rows deleted with jog 0 and sets osszeg on its bentlevo rows
                // to 4294967295. Restoring the card (d from 1 to 0) clears only the deleted flag,
                // so jog stays 0. The <> test on kartya_csoport_id is not true when either value
                // is null, so that case does not raise verzio_eszkoz.
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.KARTYA_BU_TRIGGER_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> KARTYA_BU_TRIGGER frissítés sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "KARTYA_BU_TRIGGER", "Hiba az KARTYA_BU_TRIGGER frissítésekor");
                throw new DBException(e);
            }
        }
        
        /// <summary>
        /// Replaces the device after-insert trigger. For a new device with s = 0, it stores a
        /// firmware row with the device's szoftver value, adds a jog_eszkoz_kartya row with jog 0
        /// for each card in kartya, and raises the version of the device's channel. Rows inserted
        /// with any other s value get none of this.
        /// </summary>
        public void ESZKOZ_AI_TRIGGER_FRISSITES()
        {
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "ESZKOZ_AI_TRIGGER frissítése");
                _beginTransaction(true);

                String command = String.Format(
                @"ALTER TRIGGER ESZKOZ_AI
ACTIVE AFTER INSERT POSITION 0
AS
DECLARE VARIABLE VAR_NOW TIMESTAMP;
DECLARE VARIABLE VAR_BEALLITAS_NEV VARCHAR(250);
DECLARE VARIABLE VAR_BEALLITAS_ERTEK VARCHAR(250);
DECLARE VARIABLE VAR_PARAMETER_INDEX VARCHAR(250);
DECLARE VARIABLE VAR_KARTYA_ID INTEGER;
DECLARE VARIABLE VAR_CSATORNA_VERZIO INTEGER;
DECLARE VARIABLE VAR_CSATORNA_ID INTEGER;
begin
    if (new.s = 0) then
    begin

        select current_timestamp from rdb$database into :var_now;

        insert into firmware (eszkoz_id, firmware_verzio, datum_ido, d)
        values (new.id, new.szoftver, :var_now, 0);

       /* FOR SELECT t1.nev, t1.ertek, t1.parameter_index from beallitas t1
        where t1.s = 1
        into :VAR_BEALLITAS_NEV, :VAR_BEALLITAS_ERTEK, :var_parameter_index
        do begin
          insert into beallitas (eszkoz_id, nev, ertek, parameter_index, d, s)
          values (new.id, :VAR_BEALLITAS_NEV, :VAR_BEALLITAS_ERTEK, :VAR_PARAMETER_INDEX, 0, 0);
        end           */

        for
        select t1.id from kartya t1 into :var_kartya_id
            do begin
                insert into jog_eszkoz_kartya (eszkoz_id, kartya_id, jog, datum_ido, d)
                 values (new.id, :var_kartya_id, 0, :var_now, 0);
            end

        if (new.csatorna_id is not null) then
        begin
            VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
            update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = new.csatorna_id;
        end
        else
        begin
            execute procedure sp_get_csatorna_id_from_eszkoz(new.id) returning_values :VAR_CSATORNA_ID;
            if (:var_csatorna_id is not null) then
            begin
                VAR_CSATORNA_VERZIO = gen_id(gen_csatorna_verzio, 1);
                update csatorna t1 set t1.verzio = :VAR_CSATORNA_VERZIO where t1.id = :var_csatorna_id;
            end
        end

    end
END
");

                // Inside the trigger, the channel comes from new.csatorna_id when that is set,
                // otherwise from sp_get_csatorna_id_from_eszkoz. If neither gives an ID, no
                // csatorna row is touched. Card rights are added for every kartya row, with no
                // filter on d.
                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.ESZKOZ_AI_TRIGGER_FRISSITES);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> ESZKOZ_AI_TRIGGER frissítés sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "ESZKOZ_AI_TRIGGER_FRISSITES", "Hiba az ESZKOZ_AI_TRIGGER frissítésekor");
                throw new DBException(e);
            }
        }
        
        /// <summary>
        /// NAPLO_REKORD_KULLANCS2_IDX2 INACTIVE
        /// </summary>
        public void NAPLO_REKORD_KULLANCS2_IDX2_INACTIVE()
        {
            // Deactivates the index so the database stops maintaining and using it; the index
            // definition stays in place.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS2_IDX2 inaktiválása");
                _beginTransaction(true);

                String command = String.Format(
                             @"alter index NAPLO_REKORD_KULLANCS2_IDX2 inactive");

                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS2_IDX2_INACTIVE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS2_IDX2_INACTIVE sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NAPLO_REKORD_KULLANCS2_IDX2_INACTIVE", "Hiba az NAPLO_REKORD_KULLANCS2_IDX2_INACTIVE eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// NAPLO_REKORD_KULLANCS2_IDX3 INACTIVE
        /// </summary>
        public void NAPLO_REKORD_KULLANCS2_IDX3_INACTIVE()
        {
            // Follows the same pattern as the IDX2 step, for NAPLO_REKORD_KULLANCS2_IDX3. Each
            // index change is registered under its own version value.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS2_IDX3 inaktiválása");
                _beginTransaction(true);

                String command = String.Format(
                             @"alter index NAPLO_REKORD_KULLANCS2_IDX3 inactive");

                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS2_IDX3_INACTIVE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS2_IDX3_INACTIVE sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NAPLO_REKORD_KULLANCS2_IDX3_INACTIVE", "Hiba az NAPLO_REKORD_KULLANCS2_IDX3_INACTIVE eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// NAPLO_REKORD_KULLANCS2_IDX5 INDEX LETREHOZAS
        /// </summary>
        public void NAPLO_REKORD_KULLANCS2_IDX5_LETREHOZAS()
        {
            // Adds a composite index led by ESZKOZ_ID, then DATUM_IDO, then LOG_TIPUS, which
            // lookups by device and time range can use. Building the index reads every row of the
            // table inside this transaction.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS2_IDX5 létrehozása");
                _beginTransaction(true);

                String command = String.Format(
                             @"CREATE ASCENDING INDEX NAPLO_REKORD_KULLANCS2_IDX5 ON NAPLO_REKORD_KULLANCS2(ESZKOZ_ID,DATUM_IDO,LOG_TIPUS)");

                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS2_IDX5_LETREHOZAS);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS2_IDX5_LETREHOZAS sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NAPLO_REKORD_KULLANCS2_IDX5_LETREHOZAS", "Hiba az NAPLO_REKORD_KULLANCS2_IDX5_LETREHOZAS eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// NAPLO_REKORD_KULLANCS_IDX1 INACTIVE
        /// </summary>
        public void NAPLO_REKORD_KULLANCS_IDX1_INACTIVE()
        {
            // Deactivates NAPLO_REKORD_KULLANCS_IDX1, on the table without the 2 suffix, in its
            // own transaction and version step.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS_IDX1 inaktiválása");
                _beginTransaction(true);

                String command = String.Format(
                             @"alter index NAPLO_REKORD_KULLANCS_IDX1 inactive");

                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS_IDX1_INACTIVE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS_IDX1_INACTIVE sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NAPLO_REKORD_KULLANCS_IDX1_INACTIVE", "Hiba a NAPLO_REKORD_KULLANCS_IDX1_INACTIVE eljárásban");
                throw new DBException(e);
            }
        }

        /// <summary>
        /// NAPLO_REKORD_KULLANCS_IDX3 INACTIVE
        /// </summary>
        public void NAPLO_REKORD_KULLANCS_IDX3_INACTIVE()
        {
            // Deactivates NAPLO_REKORD_KULLANCS_IDX3 the same way. A failure here rolls back only
            // this step, since each method commits on its own.
            try
            {
                _DatabaseLogger.AddLog(NAME, LogLevel.Debug, "NAPLO_REKORD_KULLANCS_IDX3 inaktiválása");
                _beginTransaction(true);

                String command = String.Format(
                             @"alter index NAPLO_REKORD_KULLANCS_IDX3 inactive");

                _DBPort.ExecuteCommand(command, false, 10);

                AdatbazisVerzioRegisztacio((int)AdatbazisAzonosito.NAPLO_REKORD_KULLANCS_IDX3_INACTIVE);
                _commit();
                DatabaseLogger.AddLog(LogLevel.Information, "AdatbázisVerzió >> NAPLO_REKORD_KULLANCS_IDX3_INACTIVE sikeres");
            }
            catch (Exception e)
            {
                _rollback();
                LogException(e, "NAPLO_REKORD_KULLANCS_IDX3_INACTIVE", "Hiba az NAPLO_REKORD_KULLANCS_IDX3_INACTIVE eljárásban");
                throw new DBException(e);
            }
        }

        #endregion AdatbázisVerzió változtatás
    }
}
