/*
 * Tests the schema upgrade, several repositories, DBPort transactions and DataTable serialization.
 * Every test except the serialization one opens a TestDatabase in a using block, so each gets its
 * own database, disposed when the block ends. Some tests run UpdateDatabase first so that the
 * tables and rows they use exist, then work through repositories or raw SQL on db.DM.DBPort and
 * read the results back. The tests run in sequence and share static state such as DM.Felhasznalo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.Database;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Xunit;

namespace Babilon.Tests.Database
{
    public class DatabaseTests
    {
        [Fact]
        public void UpdateDatabase_registers_every_step_and_a_second_run_changes_nothing()
        {
            using (var db = new TestDatabase())
            {
                // The first run must record every member of UpdateVerzio in the version list.
                db.DM.UpdateDatabase();
                List<int> verziok = db.DM.AdatbazisVerzioLekerdezes();
                foreach (int v in Enum.GetValues(typeof(UpdateVerzio)))
                    Assert.Contains(v, verziok);

                // A second run must return the same versions; both lists are sorted, so a
                // reordered list passes but an added or duplicated version fails the comparison.
                db.DM.UpdateDatabase();
                Assert.Equal(verziok.OrderBy(v => v), db.DM.AdatbazisVerzioLekerdezes().OrderBy(v => v));
            }
        }

        /// <summary>Step 45 back-fills the guest of transaction events from their card; an event whose card has no guest must not stop the upgrade.</summary>
        [Fact]
        public void Step_45_is_registered_when_an_events_card_has_no_guest()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                // Deleting version 45 makes the next UpdateDatabase run step 45 again, over the
                // card and event inserted below.
                db.DM.DBPort.ExecuteCommand("delete from adatbazis_verzio where azonosito = 45");
                // Card 501 has no guest and event 601 points to it without a guest of its own,
                // which is the case the step must get past.
                db.DM.DBPort.ExecuteCommand("insert into kartya (id, szam, szabvany, vendeg_id) values (501, '501', 0, null)");
                db.DM.DBPort.ExecuteCommand("insert into tranzakcio_esemeny (id, kartya_id, vendeg_id) values (601, 501, null)");

                db.DM.UpdateDatabase();
                Assert.Contains(45, db.DM.AdatbazisVerzioLekerdezes());
            }
        }

        [Fact]
        public void VendegCsoport_insert_list_update_and_soft_delete()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                // DM.Felhasznalo is static and outlives each test, so the key is added only once;
                // a second Add would throw on the duplicate key.
                if (!DM.Felhasznalo.ListCsatolo.ContainsKey(1)) DM.Felhasznalo.ListCsatolo.Add(1, new DBCsatolo()); // a new group belongs to unit 1 (DBCsatolo default)
                var repo = new VendegCsoportRepository(new RepositoryInfo(db.DM));
                var nincs = new List<DBVendegCsoportTulajdonsag>();
                var torolt = new List<DBTulajdonsag>();

                var csoport = new DBVendegCsoport { Nev = "Úszók", Megjegyzes = "első" };
                // Registration is expected to fill in csoport.Id; the empty lists, null and false
                // add no properties or extra work.
                repo.VendegCsoportRegisztracio(csoport, nincs, torolt, null, false);
                Assert.True(csoport.Id > 0);
                Assert.Equal("Úszók", repo.VendegCsoportOsszesLekerdezes()[csoport.Id].Nev);

                var uj = new DBVendegCsoport { Id = csoport.Id, Nev = "Úszók 2", Megjegyzes = "második" };
                repo.VendegCsoportFrissites(csoport, uj, nincs, torolt, null, false);
                Assert.Equal("Úszók 2", repo.VendegCsoportOsszesLekerdezes()[csoport.Id].Nev);

                // Deletion is soft: it reports error 0, the group leaves the query result, but the
                // row stays with column d set to "1".
                Assert.Equal(0, repo.VendegCsoportTorles(uj).Error);
                Assert.False(repo.VendegCsoportOsszesLekerdezes().ContainsKey(csoport.Id));
                Assert.Equal("1", db.DM.DBPort.ReadOneData("select t1.d from vendeg_csoport t1 where t1.id = " + csoport.Id));
            }
        }

        [Fact]
        public void EszkozRepository_creates_the_log_file_table_and_a_log_file_is_stored_and_read_back()
        {
            using (var db = new TestDatabase())
            {
                const int eszkozId = 7;
                var ri = new RepositoryInfo(db.DM);
                // No UpdateDatabase here; the log file table for device 7 is created directly by
                // the repository.
                new EszkozRepository(ri).ESZKOZ_NAPLO_FILE_TABLA_LETREHOZAS(eszkozId);

                var naplo = new NaploRepository(ri);
                var file = new DBNaploFile3(eszkozId, 12, 3456, 20, 16, 5, 0x11, 0x22, new DateTime(2024, 5, 6, 7, 8, 9), 1, 3476, new byte[] { 1, 2, 3 });
                naplo.NaploFileRegisztracio(file);

                // Reading the latest file for device 7 must return the stored one, with the
                // unsigned indexes 3456 and 3476 and the timestamp unchanged.
                DBNaploFile3 vissza = naplo.UtolsoEszkozNaploFileLekerdezes(eszkozId);
                Assert.Equal(file.Id, vissza.Id);
                Assert.Equal(12, vissza.Sorszam);
                Assert.Equal(3456u, vissza.OlvasasiIndex);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), vissza.FileDatumIdo);
                Assert.Equal(1, vissza.Serult);
                Assert.Equal(3476u, vissza.IrasiIndex);
            }
        }

        /// <summary>A guest inside, as the card board lists them, is inside since the entry stored in the row, not since the list was loaded.</summary>
        [Fact]
        public void Bentlevo_entry_time_is_the_stored_entry()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                foreach (var sql in new[]
                {
                    "insert into zona (id, nev, megjegyzes, kapacitas, datum_ido, d, s) values (1, 'Bejárat', '', 10, current_timestamp, 0, 0)",
                    "insert into vendeg_csoport (id, nev, megjegyzes, csatolo_id, d, s) values (11, 'Iroda', '', 1, 0, 0)",
                    "insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, d, s) values (21, 11, 'Anna', '', 0, 0)",
                    "insert into kartya (id, szam, szabvany, vendeg_id, megjegyzes, d, s) values (101, 1001, 0, 21, '', 0, 0)",
                })
                    db.DM.DBPort.ExecuteCommand(sql);
                var repo = new BentlevoRepository(new RepositoryInfo(db.DM));
                repo.BentlevoTablaEpites(2);
                // The entry is 16 hours before today's midnight, so at 10:00 the stay is 26 hours;
                // the elapsed time is counted up to now and can never be under 16 hours.
                var belepes = DateTime.Today.AddHours(-16);
                repo.VendegBelepes(101, 1, new DBZona { Id = 1 }, belepes);

                // Exactly one listed row must be inside; Single throws on none or more.
                DBBentlevo bent = repo.BentlevoLekerdezes(0).Single(b => b.IsBent);
                Assert.Equal(belepes, bent.BelepesDatumIdo);
                Assert.True(bent.BenttartozkodasiIdo >= TimeSpan.FromHours(16));
            }
        }

        [Fact]
        public void A_rolled_back_DBPort_transaction_leaves_nothing_behind()
        {
            using (var db = new TestDatabase())
            {
                var port = db.DM.DBPort;
                port.BeginTransaction(true);
                port.ExecuteCommand("insert into zona (nev, kapacitas) values (@nev, @kapacitas)",
                    new List<IDbDataParameter> { port.CreateDataParameter("@nev", "Raktár"), port.CreateDataParameter("@kapacitas", 5) });
                // The count comes from the same port while the transaction is still open, so it
                // sees the uncommitted insert. The count of 1 also relies on zona being empty at
                // the start.
                Assert.Equal("1", port.ReadOneData("select count(*) from zona"));
                port.Rollback();

                // After Rollback the port must report no open transaction and the inserted row
                // must be gone.
                Assert.False(port.IsTransactionOpen);
                Assert.Equal("0", port.ReadOneData("select count(*) from zona"));
            }
        }

        [Fact]
        public void A_serialized_table_with_a_multi_line_note_reads_back_the_same_rows()
        {
            var dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("MEGJEGYZES", typeof(string));
            // The embedded line break checks that serialization keeps a multi-line value in one
            // row rather than splitting it into two.
            dt.Rows.Add(1, "Első sor\nmásodik sor");
            dt.Rows.Add(2, "Egy sor");

            DataTable vissza = DataRowValue.DeserializeDataTable(DataRowValue.SerializeDataTable(dt));

            Assert.Equal(2, vissza.Rows.Count);
            Assert.Equal("Első sor\nmásodik sor", vissza.Rows[0]["MEGJEGYZES"]);
        }
    }
}
