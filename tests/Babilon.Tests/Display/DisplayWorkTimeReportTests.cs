/*
 * Builds a fresh database for each test and fills it with two person groups and their cards. It
 * then writes entry and exit rows straight into tranzakcio_esemeny through Esemeny and checks what
 * three readers make of them: the work-time repository, the transaction repository and the
 * SP_S_TRANZAKCIO procedure. Adatok must run first in each test, because the event rows point at
 * the card and person ids it inserts. As the assertions read them, type 1 rows are entries and
 * type 4 rows are exits. Each exit carries the same belepesi_azonosito value as its entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The person reports: work time (UCKimutatasVendegMunkaido: VendegKimutatasRepository, which sums
    /// TranzakcioRepository's visits) and the stored procedure SP_S_TRANZAKCIO that pairs a card's
    /// entry and exit events, on rows made for them.
    /// </summary>
    public class DisplayWorkTimeReportTests
    {
        /// <summary>
        /// Gives Anna (21) and Béla (22) of group 11 the cards 101 and 102. Cecil (23) sits in
        /// group 12 and has no card, so a query for group 11 must leave him out.
        /// </summary>
        static void Adatok(TestDatabase db)
        {
            // Runs before the inserts, which need the tables this call brings up to date.
            db.DM.UpdateDatabase();
            // These plain statements go through DBPort, because they have no parameters to bind.
            foreach (var sql in new[]
            {
                "insert into vendeg_csoport (id, nev, megjegyzes, csatolo_id, d, s) values (11, 'Iroda', '', 1, 0, 0)",
                "insert into vendeg_csoport (id, nev, megjegyzes, csatolo_id, d, s) values (12, 'Raktár', '', 1, 0, 0)",
                "insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, d, s) values (21, 11, 'Anna', '', 0, 0)",
                "insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, d, s) values (22, 11, 'Béla', '', 0, 0)",
                "insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, d, s) values (23, 12, 'Cecil', '', 0, 0)",
                "insert into kartya_csoport (id, kartya_tipus_id, nev, megjegyzes, dij, nyitas, zaras, d, s) values (31, 1, 'K', '', 0, 0, 24, 0, 0)",
                "insert into kartya (id, szam, szabvany, vendeg_id, kartya_csoport_id, megjegyzes, d, s) values (101, 1001, 0, 21, 31, '', 0, 0)",
                "insert into kartya (id, szam, szabvany, vendeg_id, kartya_csoport_id, megjegyzes, d, s) values (102, 1002, 0, 22, 31, '', 0, 0)",
            })
                db.DM.DBPort.ExecuteCommand(sql);
        }

        /// <summary>
        /// Inserts one event with bound parameters. The device and zone ids are fixed at 0, so only
        /// the card, person, visit id, type and time vary between calls.
        /// </summary>
        static void Esemeny(TestDatabase db, int id, int kartya, int vendeg, int azonosito, int tipus, DateTime mikor)
        {
            db.DM.ExecuteCommand("insert into tranzakcio_esemeny (id, eszkoz_id, kartya_id, vendeg_id, belepesi_azonosito, tipus, zona_id, datum_ido) values (@id, 0, @k, @v, @a, @t, 0, @d)",
                new List<IDbDataParameter> { db.DM.CreateDataParameter("@id", id), db.DM.CreateDataParameter("@k", kartya), db.DM.CreateDataParameter("@v", vendeg),
                    db.DM.CreateDataParameter("@a", azonosito), db.DM.CreateDataParameter("@t", tipus), db.DM.CreateDataParameter("@d", mikor) });
        }

        /// <summary>
        /// One visit crosses midnight and one entry is repeated, so the sum has to handle both
        /// cases.
        /// </summary>
        [Fact]
        public void Work_time_sums_the_visits_of_each_person_of_the_chosen_groups_over_the_days_they_touch()
        {
            using (var db = new TestDatabase())
            {
                Adatok(db);
                var nap = new DateTime(2026, 3, 2);
                // Anna: day 1 from the repeated entry (the later of the two within 30 s is kept) to 16:00, then 22:00-02:00 over midnight.
                Esemeny(db, 1, 101, 21, 5, 1, nap.AddHours(8));
                // This second entry comes 10 s after the first; it is the one kept, which is why
                // the expected total loses 10 s.
                Esemeny(db, 2, 101, 21, 5, 1, nap.AddHours(8).AddSeconds(10));
                Esemeny(db, 3, 101, 21, 5, 4, nap.AddHours(16));
                // The second visit uses a new visit id, 6, so it is not joined to the first.
                Esemeny(db, 4, 101, 21, 6, 1, nap.AddDays(1).AddHours(22));
                // This exit falls on the third day at 02:00, so the visit touches the second and
                // third days.
                Esemeny(db, 5, 101, 21, 6, 4, nap.AddDays(2).AddHours(2));
                // Béla: one visit of 1 h.
                Esemeny(db, 6, 102, 22, 7, 1, nap.AddHours(9));
                Esemeny(db, 7, 102, 22, 7, 4, nap.AddHours(10));

                var repo = new VendegKimutatasRepository(new RepositoryInfo(db.DM));
                // The range runs three days from the base day's midnight, so it also covers the
                // exit at 02:00 on the third day.
                var fdt = new FilterDateTime(nap, nap.AddDays(3));
                List<DBVendeg> vendegek = repo.VendegIdLekerdezesVendegCsoportokhoz(new List<DBVendegCsoport> { new DBVendegCsoport { Id = 11 } });
                // Only Anna and Béla come back; Cecil's group 12 was not asked for.
                Assert.Equal(new[] { 21, 22 }, vendegek.Select(v => v.Id).OrderBy(i => i));

                // The visits come from TranzakcioRepository and are summed into hours and days
                // here.
                DBMunkaido anna = repo.MunkaidoLekerdezesVendegId(fdt, vendegek.Single(v => v.Id == 21));
                Assert.Equal(2, anna.ListTranzakcio.Count);
                // Worked: 08:00:10 to 16:00 is 8 h less 10 s, plus 22:00 to 02:00 is 4 h, so 12 h
                // less 10 s. The compare uses 6 decimal places.
                Assert.Equal((TimeSpan.FromHours(12) - TimeSpan.FromSeconds(10)).TotalHours, anna.LedolgozottOrakSzama, 6);
                // Anna's visits touch days 1, 2 and 3, so the day count is 3.
                Assert.Equal(3, anna.LedolgozottNapokSzama);

                DBMunkaido bela = repo.MunkaidoLekerdezesVendegId(fdt, vendegek.Single(v => v.Id == 22));
                // Béla's only visit runs from 09:00 to 10:00, so the total is 1.0 h.
                Assert.Equal(1.0, bela.LedolgozottOrakSzama, 6);
            }
        }

        /// <summary>
        /// Checks that an exit before the range does not start a visit or add a day to the count.
        /// </summary>
        [Fact]
        public void Work_time_counts_no_visit_or_day_for_a_plain_exit_before_the_range()
        {
            using (var db = new TestDatabase())
            {
                Adatok(db);
                var nap = new DateTime(2026, 3, 2);
                // Anna left the day before the range; in the range she stays 8 hours.
                Esemeny(db, 1, 101, 21, 5, 1, nap.AddHours(-16));
                // Both this exit and its entry lie before the range opens at the base day's
                // midnight.
                Esemeny(db, 2, 101, 21, 5, 4, nap.AddHours(-8));
                Esemeny(db, 3, 101, 21, 6, 1, nap.AddHours(8));
                Esemeny(db, 4, 101, 21, 6, 4, nap.AddHours(16));

                // The range is one day long, and the person is looked up by id alone.
                DBMunkaido anna = new VendegKimutatasRepository(new RepositoryInfo(db.DM)).MunkaidoLekerdezesVendegId(new FilterDateTime(nap, nap.AddDays(1)), new DBVendeg { Id = 21 });
                // The one visit found is the one that starts at 08:00 inside the range.
                Assert.Equal(nap.AddHours(8), anna.ListTranzakcio.Single().KezdoDatumIdo);
                // Only the base day is counted.
                Assert.Equal(1, anna.LedolgozottNapokSzama);

                // The same with movement reasons: the exit has no reason, so it starts no reason period.
                anna = new VendegKimutatasRepository(new RepositoryInfo(db.DM)).MunkaidoLekerdezesVendegIdMozgasJogcimmel(new FilterDateTime(nap, nap.AddDays(1)), new DBVendeg { Id = 21 });
                // The reason-aware query must give the same single visit and day.
                Assert.Equal(nap.AddHours(8), anna.ListTranzakcio.Single().KezdoDatumIdo);
                Assert.Equal(1, anna.LedolgozottNapokSzama);
            }
        }

        /// <summary>
        /// Only the exit of a visit carries the reason looked for, and only the chosen person's
        /// visits may be listed.
        /// </summary>
        [Fact]
        public void Movements_with_reason_give_each_visit_its_exit_reason_for_the_chosen_person_only()
        {
            using (var db = new TestDatabase())
            {
                Adatok(db);
                // Inserts reason 5, named 'Orvos', so that the exit row 2 can point at it.
                db.DM.DBPort.ExecuteCommand("insert into mozgas_jogcim (id, nev, szin, datum_ido, d, s) values (5, 'Orvos', 255, current_timestamp, 0, 0)");
                var nap = new DateTime(2026, 3, 2);
                Esemeny(db, 1, 101, 21, 5, 1, nap.AddHours(8));
                Esemeny(db, 2, 101, 21, 5, 4, nap.AddHours(12));
                Esemeny(db, 3, 101, 21, 6, 1, nap.AddHours(13));
                Esemeny(db, 4, 101, 21, 6, 4, nap.AddHours(17));
                // Béla's lone entry lies in the range but belongs to another person; the person
                // filter must drop it.
                Esemeny(db, 5, 102, 22, 7, 1, nap.AddHours(9));
                // Anna's first exit, at 12:00, gets reason 5.
                db.DM.DBPort.ExecuteCommand("update tranzakcio_esemeny set mozgas_jogcim_id = 5 where id = 2");
                // Anna's second exit gets reason id 0. The assertion expects that id to come back
                // as that of DBMozgasJogcim.KILEPES.
                db.DM.DBPort.ExecuteCommand("update tranzakcio_esemeny set mozgas_jogcim_id = 0 where id = 4");

                // Asks for person 21 only, within the base day.
                var lista = new TranzakcioRepository(new RepositoryInfo(db.DM)).TranzakcioLekerdezesVendeghezMozgasJogcimmel(new FilterDateTime(nap, nap.AddDays(1)), 21);
                // Two rows come back, both Anna's: 08:00–12:00 and 13:00–17:00.
                Assert.Equal(2, lista.Count);
                Assert.Equal("Orvos", lista[0].KilepesMozgasJogcimNev);
                // 08:00 to 12:00 gives 4 h.
                Assert.Equal(TimeSpan.FromHours(4), lista[0].Idotartam);
                Assert.Equal(DBMozgasJogcim.KILEPES.Id, lista[1].KilepesMozgasJogcimId);
            }
        }

        /// <summary>
        /// The procedure should pair the events by card and keep only the pairs inside the range.
        /// </summary>
        [Fact]
        public void Stored_transaction_procedure_pairs_a_cards_entry_and_exit_within_the_range()
        {
            using (var db = new TestDatabase())
            {
                Adatok(db);
                var nap = new DateTime(2026, 3, 2);
                // Visit on day 1, from 08:00 to 16:00.
                Esemeny(db, 1, 101, 21, 5, 1, nap.AddHours(8));
                Esemeny(db, 2, 101, 21, 5, 4, nap.AddHours(16));
                // A visit the next day, which falls after the range's 23:00 end.
                Esemeny(db, 3, 101, 21, 6, 1, nap.AddDays(1).AddHours(8));
                Esemeny(db, 4, 101, 21, 6, 4, nap.AddDays(1).AddHours(9));
                // Béla's entry is on card 102, so a query for card 101 must not return it.
                Esemeny(db, 5, 102, 22, 7, 1, nap.AddHours(9));

                // Runs as a stored procedure with the card and a range from the base day's
                // midnight to 23:00.
                DataTable dt = db.DM.ReadDataTable("SP_S_TRANZAKCIO", new List<IDbDataParameter>
                {
                    db.DM.CreateDataParameter("@PAR_KARTYA_ID", 101),
                    db.DM.CreateDataParameter("@PAR_DATUM_IDO_KEZD", nap),
                    db.DM.CreateDataParameter("@PAR_DATUM_IDO_VEG", nap.AddHours(23)),
                }, CommandType.StoredProcedure);

                // One row only: the next-day visit is out of range and card 102 is not asked for.
                Assert.Single(dt.Rows);
                // 8 h is 28 800 s. Convert.ToInt64 reads the column whatever integer type it comes
                // back as.
                Assert.Equal(8 * 3600L, Convert.ToInt64(dt.Rows[0]["IDOTARTAM"]));
                Assert.Equal(nap.AddHours(8), (DateTime)dt.Rows[0]["BELEPES_DATUM_IDO"]);
                Assert.Equal(nap.AddHours(16), (DateTime)dt.Rows[0]["KILEPES_DATUM_IDO"]);
            }
        }
    }
}
