/*
 * Fills a fresh database for each test with persons, cards, devices, their per-device log tables
 * and linked rows. It then calls the repository queries behind the display's reports and checks
 * each result against a hand-made expectation. Most rows are written twice: once at Be, inside the
 * one-day range Fdt, and once at Ki, two days later. A .Single() or a count therefore shows the
 * range filter at work, and the device list or a join drops the rest. Queries that read the
 * logged-in user's visible devices run inside Lathato, which swaps the static DM.Felhasznalo lists
 * for the call and puts them back afterwards. Each test calls UpdateDatabase and then Szemelyek
 * before its other inserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The queries the display's report controls (UCKimutatas*) run, through the same repository
    /// members, on rows made for them: for each report two items, of which the filter (time range,
    /// device list or a join) keeps one.
    /// </summary>
    public class ReportQueryTests
    {
        /// <summary>
        /// Base day for all rows; Fdt spans it from midnight to the next midnight.
        /// </summary>
        static readonly DateTime Nap = new DateTime(2026, 3, 2);
        static readonly FilterDateTime Fdt = new FilterDateTime(Nap, Nap.AddDays(1));
        /// <summary>
        /// Be (08:00 on the base day) lies inside Fdt. Ki (08:00 two days later) lies outside it,
        /// so it supplies the row each filter must drop.
        /// </summary>
        static readonly DateTime Be = Nap.AddHours(8), Ki = Nap.AddDays(2).AddHours(8);

        static void Sql(TestDatabase db, string sql, params object[] ertekek)
        {
            // Runs through DM with the parameters bound, unlike the plain DBPort calls.
            db.DM.ExecuteCommand(sql, ertekek.Select((e, i) => db.DM.CreateDataParameter("@p" + i, e)).ToList());
        }

        /// <summary>Runs the queries as the logged-in user who sees the given devices, as the display's login sets it.</summary>
        static void Lathato(IEnumerable<DBDevice> eszkozok, Action a)
        {
            // Keeps the current static device and connector lists, which the finally block puts
            // back.
            var regi = DM.Felhasznalo.ODEszkozok;
            var regiCsatolo = DM.Felhasznalo.ListCsatolo;
            // Keys the given devices by Id, so the queries see exactly these devices as visible.
            DM.Felhasznalo.ODEszkozok = new ObservableDictionary<uint, DBDevice>(eszkozok.ToDictionary(e => e.Id));
            // Connector 1 matches the csatolo_id of group 11 and of route 1.
            DM.Felhasznalo.ListCsatolo = new ObservableDictionary<short, DBCsatolo>(new Dictionary<short, DBCsatolo> { { 1, new DBCsatolo { Id = 1 } } });
            // The restore sits in finally, so a failing assertion inside a() still leaves the
            // global lists as they were for later tests.
            try { a(); }
            finally { DM.Felhasznalo.ODEszkozok = regi; DM.Felhasznalo.ListCsatolo = regiCsatolo; }
        }

        /// <summary>
        /// Inserts user 41, zone 1, group 11, persons 21 and 22, and cards 101 (number 1001) and
        /// 102 (number 1002). The tests refer to all of these by id and card number.
        /// </summary>
        static void Szemelyek(TestDatabase db)
        {
            foreach (var sql in new[]
            {
                "insert into felhasznalo (id, nev) values (41, 'Anna')",
                "insert into zona (id, nev, megjegyzes, kapacitas, datum_ido, d, s) values (1, 'Bejárat', '', 10, current_timestamp, 0, 0)",
                "insert into vendeg_csoport (id, nev, megjegyzes, csatolo_id, d, s) values (11, 'Iroda', '', 1, 0, 0)",
                "insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, d, s) values (21, 11, 'Anna', '', 0, 0)",
                "insert into vendeg (id, vendeg_csoport_id, nev, megjegyzes, d, s) values (22, 11, 'Béla', '', 0, 0)",
                "insert into kartya_csoport (id, kartya_tipus_id, nev, megjegyzes, dij, nyitas, zaras, d, s) values (31, 1, 'K', '', 0, 0, 24, 0, 0)",
                "insert into kartya (id, szam, szabvany, vendeg_id, kartya_csoport_id, megjegyzes, d, s) values (101, 1001, 0, 21, 31, '', 0, 0)",
                "insert into kartya (id, szam, szabvany, vendeg_id, kartya_csoport_id, megjegyzes, d, s) values (102, 1002, 0, 22, 31, '', 0, 0)",
            })
                db.DM.DBPort.ExecuteCommand(sql);
        }

        /// <summary>A Patrol registered as the device editor registers it, with its log tables.</summary>
        static DBDevice Patrol(RepositoryInfo ri)
        {
            // The serial number and hardware string are enough for registration to go through.
            var patrol = new DBDevice { Nev = "Patrol", GyariSzam = 4242, HardverString = "1_0_0" };
            patrol.EszkozTipus.Id = PatrolDeviceType.ID;
            // Error 0 means registration succeeded. It also sets patrol.Id, which the tests use to
            // name the eszkoz_naplo_{id} tables.
            Assert.Equal(0, new EszkozRepository(ri).EszkozRegisztracio(patrol).Error);
            return patrol;
        }

        /// <summary>
        /// Each report should list only the chosen device's rows that fall within the range.
        /// </summary>
        [Fact]
        public void Device_and_developer_reports_list_the_rows_of_the_chosen_device_within_the_range()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                Szemelyek(db);
                var ri = new RepositoryInfo(db.DM);
                var patrol = Patrol(ri);
                // The Kullancs is built in memory with a fixed id of 900, and the next line
                // inserts its row, because its log table is shared and keyed by eszkoz_id.
                var kullancs = new DBDevice { Id = 900, EszkozTipus = new DBEszkozTipus { Id = KullancsDeviceType.ID } };
                Sql(db, "insert into eszkoz (id, nev, eszkoz_tipus_id) values (900, 'Kullancs', @p0)", KullancsDeviceType.ID);
                uint p = patrol.Id;

                // Writes each kind of row at Be and at Ki, so every query below must return only
                // the Be row.
                foreach (var t in new[] { Be, Ki })
                {
                    // Status 0x17: power, GSM on, GPS valid.
                    Sql(db, $"insert into eszkoz_naplo_{p} (datum_ido, log_tipus, statusz_bitek, gsm_terero, akku_szint_szazalek, gps_sebesseg, gps_szelesseg, gps_hosszusag) values (@p0, 0, 23, 80, 55, 42, 47.5, 19.0)", t);
                    // Card number 1001 is Anna's card 101, so the card report can show her name.
                    Sql(db, $"insert into eszkoz_naplo_spec_{p} (datum_ido, log_tipus, kartya_szam, kartya_szabvany) values (@p0, @p1, 1001, 0)", t, (int)TalsaTix.Enums.EszkozLogTipus.KARTYA_ERKEZETT);
                    // The same read is logged as a route-node touch of node 7001.
                    Sql(db, $"insert into eszkoz_naplo_spec_{p} (datum_ido, log_tipus, kartya_szam, kartya_szabvany) values (@p0, @p1, 7001, 0)", t, (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTVE);
                    Sql(db, "insert into naplo_rekord_kullancs (id, eszkoz_id, datum_ido, log_tipus, homerseklet) values (gen_id(gen_naplo_rekord_kullancs_id, 1), 900, @p0, @p1, 21)", t, (int)TalsaTix.Enums.EszkozLogTipus.GPS_MERES);
                    // Each connection lasts one hour from its time.
                    Sql(db, "insert into csatlakozas (id, eszkoz_id, csatlakozas_datum_ido, lecsatlakozas_datum_ido) values (gen_id(gen_csatlakozas_id, 1), @p0, @p1, @p2)", p, t, t.AddHours(1));
                    Sql(db, "insert into ertesites (id, eszkoz_id, tipus, uzenet, verzio, ertesites_datum_ido, datum_ido, d) values (gen_id(gen_ertesites_id, 1), @p0, 0, 'Táp', 0, @p1, @p1, 0)", p, t);
                    Sql(db, "insert into parancs (id, eszkoz_id, felhasznalo_id, kod, datum_ido) values (gen_id(gen_parancs_id, 1), @p0, 41, 5, @p1)", p, t);
                    Sql(db, "insert into naplo_file (id, eszkoz_id, sorszam, datum_ido, fogadas_datum_ido, bejegyzesek_szama, adat_string, read_index, serult) values (gen_id(gen_naplo_file_id, 1), @p0, 1, @p1, @p1, 0, '', 0, 0)", p, t);
                    Sql(db, "insert into esemeny (id, felhasznalo_id, eszkoz_id, tipus, uzenet, datum_ido) values (gen_id(gen_esemeny_id, 1), 41, @p0, 1, 'Parancs', @p1)", p, t);
                    Sql(db, "insert into tranzakcio_esemeny (id, eszkoz_id, kartya_id, vendeg_id, belepesi_azonosito, tipus, zona_id, datum_ido) values (gen_id(gen_tranzakcio_esemeny_id, 1), @p0, 101, 21, 1, 1, 1, @p1)", p, t);
                }
                // A card that no one owns and a checkpoint's card read as a card: only the first is unknown.
                Sql(db, $"insert into eszkoz_naplo_spec_{p} (datum_ido, log_tipus, kartya_szam, kartya_szabvany) values (@p0, @p1, 5555, 0)", Be, (int)TalsaTix.Enums.EszkozLogTipus.KARTYA_ERKEZETT);
                // Number 7001 is registered as route node 'Kapu' on the next line, so this card
                // read is not counted as unknown.
                Sql(db, $"insert into eszkoz_naplo_spec_{p} (datum_ido, log_tipus, kartya_szam, kartya_szabvany) values (@p0, @p1, 7001, 0)", Be, (int)TalsaTix.Enums.EszkozLogTipus.KARTYA_ERKEZETT);
                Sql(db, "insert into utvonal_csomopont_2 (id, nev, szam, szabvany, verzio, datum_ido, d) values (1, 'Kapu', 7001, 0, 0, @p0, 0)", Nap);
                // A second log-file row at Be, in the other log-file table, which the file report
                // must count alongside the first.
                Sql(db, "insert into naplo_file_2 (id, eszkoz_id, sorszam, olvasasi_index, datum_ido, bejegyzesek_szama, bejegyzesek_hossza, szoftver_verzio, crc_add, crc_xor, serult, fogadas_datum_ido, adat) values (1, @p0, 2, 0, @p1, 0, 0, 0, 0, 0, 0, @p1, @p2)", p, Be, new byte[] { 1 });
                // Two gaps, one for the Patrol and one for the Kullancs; a query limited to the
                // Patrol must return only the first.
                Sql(db, "insert into naplo_file_lyuk (id, eszkoz_id, file_sorszam) values (1, @p0, 3)", p);
                Sql(db, "insert into naplo_file_lyuk (id, eszkoz_id, file_sorszam) values (2, 900, 4)");
                // The walked route (Kapu, then Hátsó) the next day: Anna's card starts it, then Béla's.
                Sql(db, "insert into utvonal_csomopont_2 (id, nev, szam, szabvany, verzio, datum_ido, d) values (2, 'Hátsó', 7002, 0, 0, @p0, 0)", Nap);
                // Route 1 starts at node 1 and has a one-hour limit. Its nodes are 'Kapu' (7001)
                // and then 'Hátsó' (7002), in that order.
                Sql(db, "insert into utvonal_2 (id, nev, csatolo_id, start_utvonal_csomopont_id, hatarido, verzio, datum_ido, d) values (1, 'Kör', 1, 1, '01:00:00', 0, @p0, 0)", Nap);
                Sql(db, "insert into rel_utvonal_ucs_2 (id, utvonal_id, utvonal_csomopont_id, kezdo_datum_ido, sorszam) values (1, 1, 1, @p0, 1)", Nap);
                Sql(db, "insert into rel_utvonal_ucs_2 (id, utvonal_id, utvonal_csomopont_id, kezdo_datum_ido, sorszam) values (2, 1, 2, @p0, 2)", Nap);
                // 10:00 the next day, outside Fdt, so these route rows do not reach the
                // range-bound reports above.
                var masnap = Nap.AddDays(1).AddHours(10);
                int indul = (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_INDUL, erintve = (int)TalsaTix.Enums.EszkozLogTipus.UTVONAL_CSOMOPONT_ERINTVE;
                // Minutes after 10:00. At 0, Anna's card starts the route and touches 7001 and
                // 7002; at 3, Béla's card does the same.
                foreach (var (perc, tipus, szam) in new[] { (0, indul, 1001), (1, erintve, 7001), (2, erintve, 7002), (3, indul, 1002), (4, erintve, 7001), (5, erintve, 7002) })
                    Sql(db, $"insert into eszkoz_naplo_spec_{p} (datum_ido, log_tipus, kartya_szam, kartya_szabvany) values (@p0, @p1, @p2, 0)", masnap.AddMinutes(perc), tipus, szam);
                // The triggers gave every card a right (0) on each device: Anna's card may pass the Patrol, the Kullancs's rights are deleted.
                Sql(db, "update jog_eszkoz_kartya set jog = 1 where eszkoz_id = @p0 and kartya_id = 101", p);
                // Marks every right on the Kullancs as deleted, so only the Patrol's rights
                // remain.
                Sql(db, "update jog_eszkoz_kartya set d = 1 where eszkoz_id = 900");

                // Both devices are made visible, because the queries limit their rows to the
                // user's devices.
                Lathato(new[] { patrol, kullancs }, () =>
                {
                    var r = new EszkozKimutatasRepository(ri);
                    int pt = PatrolDeviceType.ID;
                    Assert.True(r.EszkozKimutatasTap(p, pt, Fdt).Single().IsTap);
                    Assert.Equal(55, r.EszkozKimutatasAkku(p, pt, Fdt).Single().AkkuSzintSzazalek);
                    Assert.True(r.EszkozKimutatasGSMTerero(p, pt, Fdt).Single().IsGSMBekapcsolva);
                    Assert.Equal("42 km/h", r.EszkozKimutatasGPSSebesseg(p, pt, Fdt).Single().GPSSebessegKMH);
                    Assert.Equal(47.5, r.EszkozKimutatasUtvonal(p, pt, Fdt).Single().GPSSzelesseg);
                    Assert.True(r.EszkozKimutatasEgyszerusitettUtvonal(p, pt, Fdt).Single().IsGPSValos);
                    // The Kullancs's temperature row comes from the shared naplo_rekord_kullancs
                    // table, read by id 900 and the Kullancs type.
                    Assert.Equal(21, r.EszkozKimutatasHomerseklet(900, KullancsDeviceType.ID, Fdt).Single().Homerseklet);
                    Assert.Equal("Anna", r.EszkozKimutatasKartyaErkezett(p, pt, Fdt).Single().Vendeg.Nev);
                    // Of the two card reads at Be that match no card, only 5555 is expected, since
                    // 7001 is a known route node.
                    Assert.Single(r.EszkozKimutatasIsmeretlenKartyaErkezett(p, pt, Fdt));
                    Assert.Single(r.EszkozKimutatasIsmeretlenUtvonalCsomopont(p, pt, Fdt));
                    Assert.Equal("Kapu", r.EszkozKimutatasUtvonalCsomopont(p, pt, Fdt).Single().UtvonalCsomopontNev);
                    Assert.Single(r.EszkozKimutatasCsatlakozas(p, Fdt));
                    // The summary takes both devices, but only the Patrol has connections, and one
                    // of them is in range.
                    Assert.Single(r.EszkozKimutatasOsszesitettCsatlakozas(new List<uint> { p, 900 }, Fdt));
                    Assert.Single(r.EszkozKimutatasErtesites(p, Fdt));
                    Assert.Single(r.EszkozKimutatasParancs(new List<uint> { p }, new List<int> { 41 }, Fdt));
                    // Two files: the naplo_file row at Be and the naplo_file_2 row at Be. The row
                    // at Ki is dropped.
                    Assert.Equal(2, r.EszkozKimutatasNaploFile(new List<uint> { p }, Fdt, "DATUM_IDO").Count);
                    // The Kullancs's gap is dropped because the device list holds only the Patrol.
                    Assert.Single(r.EszkozKimutatasNaploFileLyuk(new List<uint> { p }));
                    // Each card number is expected once; the Kullancs's rights are deleted.
                    Assert.Equal(new long[] { 1001, 1002 }, new DBKimutatasKartyaEszkozJogRepository(ri).KartyaEszkozJogOsszesLekerdezes().Select(j => j.KartyaSzam));
                    // Only Anna's right on the Patrol was raised to 1, and the lookup is expected
                    // to return her alone.
                    Assert.Equal("Anna", new JogEszkozKartyaRepository(ri).GetByEszkozId(p).Single().VendegNev);
                    Assert.Single(new TranzakcioEsemenyRepository(ri).TranzakcioEsemenyLekerdezesEszkozhoz(p, Fdt));
                    Assert.Single(new EsemenyRepository(ri).EsemenyLekerdezes(Fdt, new List<int> { 41 }));
                    // A one-hour range from 10:00 the next day, limited to person 21 and route 1.
                    // Béla's run of the route is dropped by the person list.
                    var bejart = r.EszkozKimutatasBejartUtvonalSzemelyhez(p, pt, new FilterDateTime(masnap, masnap.AddHours(1)), new List<int> { 21 }, new List<int> { 1 });
                    Assert.Equal("Anna", bejart.Single().VendegNev);
                    // Anna touched both nodes in order within two minutes, well inside the route's
                    // one-hour limit.
                    Assert.True(bejart[0].IsTeljesitve);
                });
            }
        }

        /// <summary>
        /// The person and vehicle reports should list only the chosen person's and vehicle's rows
        /// that fall within the range.
        /// </summary>
        [Fact]
        public void Person_and_vehicle_reports_list_the_chosen_persons_and_vehicles_rows_within_the_range()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                Szemelyek(db);
                var ri = new RepositoryInfo(db.DM);
                // Sets up device 0, which the transaction rows point at, and property 2, which is
                // marked deleted. It also adds a whole-day work-time template for group 11, marks
                // the base day as a workday in the calendar, and adds a company with one vehicle.
                foreach (var sql in new[]
                {
                    "insert into zona (id, nev, megjegyzes, kapacitas, datum_ido, d, s) values (2, 'Raktár', '', 10, current_timestamp, 0, 0)",
                    "insert into eszkoz (id, nev) values (0, 'nincs')",
                    "insert into tulajdonsag (id, nev, megjegyzes, d, s) values (1, 'Beosztás', '', 0, 0)",
                    "insert into tulajdonsag (id, nev, megjegyzes, d, s) values (2, 'Régi', '', 1, 0)",
                    "insert into jog_vcs_tul (vendeg_csoport_id, tulajdonsag_id, jog, datum_ido, d) values (11, 1, 1, current_timestamp, 0)",
                    "insert into jog_vcs_tul (vendeg_csoport_id, tulajdonsag_id, jog, datum_ido, d) values (11, 2, 1, current_timestamp, 0)",
                    "execute procedure sp_u_rel_vendeg_tulajdonsag (21, 1, 'Mérnök', 0)",
                    "execute procedure sp_u_rel_vendeg_tulajdonsag (21, 2, 'Régi', 0)",
                    "insert into munkaido_sablon (id, nev, megjegyzes, kezdet, veg, verzio, datum_ido, d) values (1, 'Egész nap', '', '00:00', '00:00', 0, current_timestamp, 0)",
                    "insert into rel_vend_csop_munk_sab (id, vendeg_csoport_id, munkaido_sablon_id, kezdo_datum_ido) values (1, 11, 1, '2026-01-01')",
                    "update kalendar set munkanap = 1 where datum = '2026-03-02'",
                    "insert into cim (id, iranyitoszam, varos, utca_hazszam) values (5, 1111, 'Budapest', 'Fő utca 1')",
                    "insert into ceg (id, nev, teljes_nev, megjegyzes, cim_id, cegjegyzekszam, adoszam, verzio, datum_ido, d) values (5, 'Fuvar', 'Fuvar Kft', '', 5, '', '', 0, current_timestamp, 0)",
                    "insert into jarmu (id, ossztomeg, sajat_tomeg, uzemanyag_norma, rogzitett_kilometerora, rogzitett_kilometerora_dt, rendszam, verzio, datum_ido, d, ceg_id) values (1, 0, 0, 0, 0, current_timestamp, 'ABC-123', 0, current_timestamp, 0, 5)",
                })
                    db.DM.DBPort.ExecuteCommand(sql);
                // Anna: 8 hours in the range, one visit after it; Béla enters the other zone.
                foreach (var (t, tipus, kartya, vendeg, zona) in new[] { (Be, 1, 101, 21, 1), (Be.AddHours(8), 4, 101, 21, 1), (Ki, 1, 101, 21, 1), (Ki.AddHours(1), 4, 101, 21, 1), (Be, 1, 102, 22, 2) })
                    Sql(db, "insert into tranzakcio_esemeny (id, eszkoz_id, kartya_id, vendeg_id, belepesi_azonosito, tipus, zona_id, datum_ido) values (gen_id(gen_tranzakcio_esemeny_id, 1), 0, @p0, @p1, @p2, @p3, @p4, @p5)", kartya, vendeg, t.Day, tipus, zona, t);
                // Anna drives vehicle 1, on which the Patrol sits; the later links are outside the range.
                var patrol = Patrol(ri);
                // The Patrol's id names its per-device log tables below.
                uint p = patrol.Id;
                // The first link starts at Be and has no end. The second runs from Ki to Ki plus 1
                // h, after the range.
                foreach (var (kezd, veg) in new[] { (Be, (DateTime?)null), (Ki, Ki.AddHours(1)) })
                {
                    // A null end is written as DBNull.Value, since a null parameter value would
                    // not bind as SQL NULL.
                    Sql(db, "insert into rel_vendeg_jarmu (id, vendeg_id, jarmu_id, kezdo_datum_ido, veg_datum_ido) values (gen_id(gen_rel_vendeg_jarmu_id, 1), 21, 1, @p0, @p1)", kezd, (object)veg ?? DBNull.Value);
                    Sql(db, "insert into rel_eszkoz_jarmu (id, eszkoz_id, jarmu_id, kezdo_datum_ido, veg_datum_ido) values (gen_id(gen_rel_eszkoz_jarmu_id, 1), @p0, 1, @p1, @p2)", p, kezd, (object)veg ?? DBNull.Value);
                    // A trip: Anna's card, then two powered GPS fixes (status: power, GPS valid) 1 km apart on the odometer, at 60 km/h.
                    Sql(db, $"insert into eszkoz_naplo_spec_{p} (datum_ido, log_tipus, kartya_szam, kartya_szabvany) values (@p0, @p1, 1001, 0)", kezd.AddMinutes(-1), (int)TalsaTix.Enums.EszkozLogTipus.KARTYA_ERKEZETT);
                    Sql(db, $"insert into eszkoz_naplo_{p} (datum_ido, log_tipus, statusz_bitek, gps_szelesseg, gps_hosszusag, kilometerora, gps_sebesseg) values (@p0, 0, 3, 47.50, 19.0, 1000, 60)", kezd);
                    // Odometer 1000 to 2000 gives the 1000 difference asserted below.
                    Sql(db, $"insert into eszkoz_naplo_{p} (datum_ido, log_tipus, statusz_bitek, gps_szelesseg, gps_hosszusag, kilometerora, gps_sebesseg) values (@p0, 0, 3, 47.51, 19.0, 2000, 60)", kezd.AddMinutes(1));
                }
                // The trip sheet's query reads only the START_FINISH_1 and EPCONTROL layouts (Enums: codes no device type of this code has);
                // the Patrol's log has the START_FINISH_1 layout.
                Sql(db, "insert into eszkoz_tipus (id, nev) values (@p0, 'Start-Finish')", (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1);
                // Switches the registered Patrol to that type after registration.
                Sql(db, "update eszkoz set eszkoz_tipus_id = @p0 where id = @p1", (int)TalsaTix.Enums.EszkozTipusKod.START_FINISH_1, p);

                var anna = new DBVendeg { Id = 21, Nev = "Anna", VendegCsoport = new DBVendegCsoport { Id = 11, Nev = "Iroda" } };
                // Anna's visit from 08:00 to 16:00 gives 8 h. Her visit at Ki lies outside the
                // range.
                Assert.Equal(TimeSpan.FromHours(8), new TranzakcioRepository(ri).TranzakcioLekerdezesVendeghez(Fdt, 21).Single().Idotartam);
                var esemenyek = new TranzakcioEsemenyRepository(ri).TranzakcioEsemenyLekerdezesVendeghez(Fdt, anna);
                // Anna's entry and exit in the range; Béla's row is another person's.
                Assert.Equal(2, esemenyek.Count);
                // WindowTranzakcioEsemenyMozgasJogcimmel's CSV export of these rows, written where the save dialog would write it.
                string csv = System.IO.Path.GetTempFileName();
                try
                {
                    Babilon.Display.Utils.Utils.WriteCSV(csv, Babilon.Display.Utils.Utils.CreateCSV(DBTranzakcioEsemeny.ListHeader(), esemenyek));
                    // Reads the file back with code page 1250.
                    string[] sorok = System.IO.File.ReadAllLines(csv, System.Text.Encoding.GetEncoding(1250));
                    // One header line plus Anna's two events.
                    Assert.Equal(3, sorok.Length);
                    Assert.Equal("Személy;Esemény tipus;Eszköz név;Zóna név;Megjegyzés;Felhasználó név;Dátum idő", sorok[0]);
                    Assert.StartsWith("Anna;", sorok[1]);
                    // The empty fields are the remark and the user name. Zone 1's name comes
                    // before them, and the entry's time ends the line.
                    Assert.EndsWith(";Bejárat;;;2026.03.02 08:00:00", sorok[1]);
                }
                finally { System.IO.File.Delete(csv); }
                // Only property 1 comes back for group 11; property 2 is marked deleted.
                Assert.Equal(new[] { 1 }, new VendegCsoportRepository(ri).VendegCsoportTulajdonsagLekerdezes(anna.VendegCsoport).Keys);
                // Anna holds values for both properties, but only the one for live property 1 is
                // returned.
                Assert.Equal("Mérnök", new VendegRepository(ri).VendegTulajdonsagLekerdezes(anna).Single().Value.Ertek);
                // Béla entered zone 2, so only Anna is listed for zone 1.
                Assert.Equal("Anna", new VendegKimutatasRepository(ri).VendegTartozkodasiHelyLekerdezes(new List<int> { 1 }).Single().Nev);

                // UCKimutatasVendegKorrigaltMunkaido: the group's template and the calendar, then the corrected sum.
                var sablon = new MunkaidoSablonRepository(ri).MunkaidoSablonLekerdezes(new RelVendegCsoportMunkaidoSablonRepository(ri).VendegCsoportMunkaidoSablonIdLekerdezes(11));
                var kalendar = new KalendarRepository(ri).KalendarLekerdezes(Fdt.MettolDatum, Fdt.MeddigDatum);
                // The corrected sum for the 08:00 to 16:00 visit stays at 8 h.
                Assert.Equal(TimeSpan.FromHours(8), new VendegKimutatasRepository(ri).KorrigaltMunkaidoLekerdezesVendegIdMozgasJogcimmel(Fdt, anna, sablon, kalendar).KorrigaltMunkaido);

                // Only the open-ended link from Be overlaps the base day.
                Assert.Equal(1, new VendegRepository(ri).VendegJarmuLekerdezesIdoszak(anna, Nap, Nap.AddDays(1)).Single().JarmuId);
                var jarmu = new DBJarmu { Id = 1 };
                // JarmuCegLekerdezes looks up the company by this id, 5.
                jarmu.Ceg.Id = 5;
                // The Patrol sat on vehicle 1 from Be with no end, so it is the one device in the
                // range.
                Assert.Equal(p, new JarmuRepository(ri).JarmuEszkozLekerdezesIdoszak(jarmu, Nap, Nap.AddDays(1)).Single().EszkozId);
                Assert.Equal("Fuvar", new JarmuRepository(ri).JarmuCegLekerdezes(jarmu).Nev);
                // EgyszerusitettMenetlevelKeszito (trip sheet, operating statistics, monthly leader report) with its power threshold of 120 s.
                Lathato(new[] { patrol }, () =>
                {
                    // Uses a power threshold of 120 s and the base day only; the trip at Ki lies
                    // outside, so a single trip remains.
                    var ut = new EszkozKimutatasRepository(ri).EszkozKimutatasEgyszerusitettMenetlevel(p, Fdt, 120).Single();
                    // The driver comes from card 1001 read one minute before the trip.
                    Assert.Equal("Anna", ut.Sofor.Nev);
                    Assert.Equal(1000, ut.KilometeroraVegMeter - ut.KilometeroraKezdetMeter);
                    // The last fix was logged at 60 km/h.
                    Assert.Equal("60 km/h", ut.ListItem.Last().GPSSebessegKMH);
                });
            }
        }

        /// <summary>The monthly driver report (UCKimutatasVendegKullancs3NSHavi) finds a vehicle, and the vehicle's device, whose period spans the whole range.</summary>
        [Fact]
        public void Vehicle_and_device_periods_spanning_the_range_are_listed()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                Szemelyek(db);
                var ri = new RepositoryInfo(db.DM);
                db.DM.DBPort.ExecuteCommand("insert into jarmu (id, ossztomeg, sajat_tomeg, uzemanyag_norma, rogzitett_kilometerora, rogzitett_kilometerora_dt, rendszam, verzio, datum_ido, d) values (1, 0, 0, 0, 0, current_timestamp, 'ABC-123', 0, current_timestamp, 0)");
                db.DM.DBPort.ExecuteCommand("insert into eszkoz (id, nev) values (900, 'Kullancs')");
                // From the day before to two days after, so the period covers the whole base day.
                Sql(db, "insert into rel_vendeg_jarmu (id, vendeg_id, jarmu_id, kezdo_datum_ido, veg_datum_ido) values (gen_id(gen_rel_vendeg_jarmu_id, 1), 21, 1, @p0, @p1)", Nap.AddDays(-1), Nap.AddDays(2));
                // The device link has the same span, on the Kullancs with id 900.
                Sql(db, "insert into rel_eszkoz_jarmu (id, eszkoz_id, jarmu_id, kezdo_datum_ido, veg_datum_ido) values (gen_id(gen_rel_eszkoz_jarmu_id, 1), 900, 1, @p0, @p1)", Nap.AddDays(-1), Nap.AddDays(2));

                Assert.Equal(1, new VendegRepository(ri).VendegJarmuLekerdezesIdoszak(new DBVendeg { Id = 21 }, Nap, Nap.AddDays(1)).Single().JarmuId);
                // EszkozId is compared as uint, hence 900u.
                Assert.Equal(900u, new JarmuRepository(ri).JarmuEszkozLekerdezesIdoszak(new DBJarmu { Id = 1 }, Nap, Nap.AddDays(1)).Single().EszkozId);
            }
        }
    }
}
