/*
 * Saves entities of the display's registration pages through their repositories and reads them
 * back through the matching list queries, all while logged in as a user from the upgraded test
 * database. Bejelentkezve is the shared harness: every test runs its body inside it, so each gets
 * a fresh database and a set DM.Felhasznalo. Besides round trips, several tests check that a
 * duplicate save is refused and which error code it returns.
 */
using System;
using System.Linq;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The registration pages (UCKezeles* lists, WindowEdit* editors): each editor saves through its
    /// repository's *Regisztracio, and the page's DB*Provider lists through the repository's
    /// *OsszesLekerdezes, both as the logged-in user (WindowLogin's FelhasznaloEllenorzes, which
    /// DataSources.Felhasznalo hands to DM).
    /// </summary>
    public class DisplayRegistrationTests
    {
        /// <summary>
        /// Creates a test database, upgrades it, logs in with the built-in account and stores that
        /// user in the static DM.Felhasznalo before running the test body. The previous user is
        /// restored in finally, so a failing assertion cannot leave the login in place for later
        /// tests; the database is disposed only after that restore.
        /// </summary>
        internal static void Bejelentkezve(Action<TestDatabase, RepositoryInfo> teszt)
        {
            using (var db = new TestDatabase())
            {
                // The login account only exists after the upgrade steps have run, so the upgrade
                // must come before FelhasznaloEllenorzes.
                db.DM.UpdateDatabase();
                var ri = new RepositoryInfo(db.DM);
                var regi = DM.Felhasznalo;
                try
                {
                    DM.Felhasznalo = new FelhasznaloRepository(ri).FelhasznaloEllenorzes("TalsaTix", "CHANGE_ME");
                    // A null here means the login failed, and every save below would then run
                    // without a user.
                    Assert.NotNull(DM.Felhasznalo);
                    teszt(db, ri);
                }
                finally
                {
                    DM.Felhasznalo = regi;
                }
            }
        }

        [Fact]
        public void Company_saved_with_a_new_address_is_listed_for_the_users_connector()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new CegRepository(ri);
                var ceg = new DBCeg { Nev = "Kft", TeljesNev = "Minta Kft", Adoszam = "123" };
                // Borrows the logged-in user's first connector id, because the test expects the
                // company to be listed for that user's connector.
                ceg.Csatolo.Id = DM.Felhasznalo.ListCsatolo.Values.First().Id;
                ceg.Cim.Varos = "Pécs";
                ceg.Cim.UtcaHazszam = "Fő u. 1";
                // Error 0 is success; the save also sets ceg.Id, which is the key used to find the
                // company in the list below.
                Assert.Equal(0, repo.CegRegisztracio(ceg).Error);

                // The list query returns a dictionary keyed by entity id, so lookups by the saved
                // id fail with an exception if the row is not listed.
                var lista = repo.CegOsszesLekerdezes();
                Assert.Equal("Minta Kft", lista[ceg.Id].TeljesNev);
                Assert.Equal("Pécs", lista[ceg.Id].Cim.Varos);
            });
        }

        [Fact]
        public void Zone_is_saved_and_listed_and_a_second_zone_of_the_same_name_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new ZonaRepository(ri);
                var zona = new DBZona { Nev = "Udvar", Kapacitas = 12 };
                Assert.Equal(0, repo.ZonaRegisztracio(zona).Error);
                Assert.Equal(12, repo.ZonaOsszesLekerdezes()[zona.Id].Kapacitas);

                // A second zone named Udvar returns error 1 instead of saving.
                Assert.Equal(1, repo.ZonaRegisztracio(new DBZona { Nev = "Udvar" }).Error);
                // Single checks that the refused save added no row, not just that it reported an
                // error.
                Assert.Single(repo.ZonaOsszesLekerdezes().Values.Where(z => z.Nev == "Udvar"));
            });
        }

        [Fact]
        public void User_group_saved_with_one_right_and_a_user_in_it_log_in_with_that_right_only()
        {
            Bejelentkezve((db, ri) =>
            {
                var csoport = new DBFelhasznaloCsoport { Nev = "Portás" };
                csoport.Csatolo.Id = 1;
                // Only MOZGAS_JOGCIM is granted to the group; every other function is left out of
                // its list.
                csoport.FunctionList.Add(DBProgramFunkcio.MOZGAS_JOGCIM.Id, new DBFelhasznaloCsoportProgramFunkcio { ProgramFunkcio = DBProgramFunkcio.MOZGAS_JOGCIM, Jog = true });
                Assert.Equal(0, new FelhasznaloCsoportRepository(ri).FelhasznaloCsoportRegisztracio(csoport).Error);

                var repo = new FelhasznaloRepository(ri);
                var felhasznalo = new DBFelhasznalo { Nev = "portas", Jelszo = "titok" };
                felhasznalo.FelhasznaloCsoport.Id = csoport.Id;
                felhasznalo.ListCsatolo.Add(1, new DBCsatolo { Id = 1 });
                Assert.Equal(0, repo.FelhasznaloRegisztracio(felhasznalo).Error);
                Assert.Equal("portas", repo.FelhasznaloOsszesLekerdezes()[felhasznalo.Id].Nev);

                // The name is given in capitals while it was saved as "portas", so this expects
                // the login check to ignore case.
                var belepett = repo.FelhasznaloEllenorzes("PORTAS", "titok");
                Assert.Equal(felhasznalo.Id, belepett.Id);
                Assert.True(belepett.FelhasznaloCsoport.FunctionList[DBProgramFunkcio.MOZGAS_JOGCIM.Id].Jog);
                // FEJLESZTO was never added to the group's list, yet the logged-in user's list
                // holds it with Jog false, so the login fills in the functions that were not
                // granted.
                Assert.False(belepett.FelhasznaloCsoport.FunctionList[DBProgramFunkcio.FEJLESZTO.Id].Jog);
                // With the single connector 1, the id list string is just "1".
                Assert.Equal("1", belepett.GetCsatoloIdList());
                // A wrong password yields null rather than an exception.
                Assert.Null(repo.FelhasznaloEllenorzes("portas", "rossz"));

                // A second group and a second user take ids past the upgrade steps' system rows (group 2, user 2).
                var csoport2 = new DBFelhasznaloCsoport { Nev = "Raktáros" };
                csoport2.Csatolo.Id = 1;
                Assert.Equal(0, new FelhasznaloCsoportRepository(ri).FelhasznaloCsoportRegisztracio(csoport2).Error);
                var felhasznalo2 = new DBFelhasznalo { Nev = "raktaros", Jelszo = "titok2" };
                felhasznalo2.FelhasznaloCsoport.Id = csoport2.Id;
                felhasznalo2.ListCsatolo.Add(1, new DBCsatolo { Id = 1 });
                Assert.Equal(0, repo.FelhasznaloRegisztracio(felhasznalo2).Error);
                // Confirms the second user logs in with its own new group, so the new ids do not
                // collide with the system rows.
                Assert.Equal(csoport2.Id, repo.FelhasznaloEllenorzes("raktaros", "titok2").FelhasznaloCsoport.Id);
            });
        }

        [Fact]
        public void Guest_group_guest_card_group_and_card_are_saved_and_listed_and_a_second_card_of_the_same_number_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var csoport = new DBVendegCsoport { Nev = "Dolgozók" };
                csoport.Csatolo.Id = DM.Felhasznalo.ListCsatolo.Values.First().Id;
                var repoCsoport = new VendegCsoportRepository(ri);
                // The group is saved with empty property lists; the null and false arguments are
                // passed as they stand.
                Assert.Equal(0, repoCsoport.VendegCsoportRegisztracio(csoport, new System.Collections.Generic.List<DBVendegCsoportTulajdonsag>(),
                    new System.Collections.Generic.List<DBTulajdonsag>(), null, false).Error);

                var vendeg = new DBVendeg { Nev = "Kiss Anna" };
                vendeg.VendegCsoport.Id = csoport.Id;
                var repoVendeg = new VendegRepository(ri);
                Assert.Equal(0, repoVendeg.VendegRegisztracio(vendeg).Error);

                var kartyaCsoport = new DBKartyaCsoport { Nev = "Belépő", KartyaTipus = DBKartyaTipus.NORMAL };
                var repoKartyaCsoport = new KartyaCsoportRepository(ri);
                Assert.Equal(0, repoKartyaCsoport.KartyaCsoportRegisztracio(kartyaCsoport).Error);

                // Card number 123456 is reused by the second card below, to check the duplicate
                // refusal.
                var kartya = new DBKartya { Szam = 123456 };
                kartya.Vendeg.Id = vendeg.Id;
                kartya.KartyaCsoport.Id = kartyaCsoport.Id;
                var repoKartya = new KartyaRepository(ri);
                Assert.Equal(0, repoKartya.KartyaRegisztracio(kartya).Error);

                Assert.Equal("Dolgozók", repoCsoport.VendegCsoportOsszesLekerdezes()[csoport.Id].Nev);
                Assert.Equal(csoport.Id, repoVendeg.VendegOsszesLekerdezes()[vendeg.Id].VendegCsoport.Id);
                Assert.Equal("Belépő", repoKartyaCsoport.KartyaCsoportOsszesLekerdezes()[kartyaCsoport.Id].Nev);
                // Cards are read through KartyaOsszesSajatLekerdezes, and the test expects the new
                // card to be in that list.
                Assert.Equal(vendeg.Id, repoKartya.KartyaOsszesSajatLekerdezes()[kartya.Id].Vendeg.Id);

                var masodik = new DBKartya { Szam = 123456 };
                masodik.Vendeg.Id = vendeg.Id;
                masodik.KartyaCsoport.Id = kartyaCsoport.Id;
                // A second card with the same number returns error 1.
                Assert.Equal(1, repoKartya.KartyaRegisztracio(masodik).Error);
            });
        }

        [Fact]
        public void Device_saved_as_the_info_desk_editor_saves_it_is_listed_and_a_second_of_the_same_type_and_serial_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new EszkozRepository(ri);
                // WindowEszkozTipusValasztas gives the editor the type and its hardware string.
                var eszkoz = new DBDevice { GyariSzam = 5001, Nev = "Portál", EszkozTipus = DBEszkozTipus.INFOPULT, HardverString = DBEszkozTipus.INFOPULT.Hardver };
                Assert.Equal(0, repo.EszkozRegisztracio(eszkoz).Error);

                var vissza = repo.EszkozOsszesLekerdezes()[eszkoz.Id];
                Assert.Equal("Portál", vissza.Nev);
                Assert.Equal(DBEszkozTipus.INFOPULT.Id, vissza.EszkozTipus.Id);

                // Same type and serial number as the first device, with a different name and no
                // hardware string: still refused with error 1.
                Assert.Equal(1, repo.EszkozRegisztracio(new DBDevice { GyariSzam = 5001, Nev = "Másik", EszkozTipus = DBEszkozTipus.INFOPULT }).Error);
            });
        }

        [Fact]
        public void Work_time_template_is_saved_with_its_movement_reason_and_both_are_read_back_as_its_editor_reads_them()
        {
            Bejelentkezve((db, ri) =>
            {
                var jogcim = new DBMozgasJogcim { Nev = "Túlóra" };
                Assert.Equal(0, new MozgasJogcimRepository(ri).MozgasJogcimRegisztracio(jogcim).Error);

                var sablon = new DBMunkaidoSablon { Nev = "Nappal", Megjegyzes = "", Kezdet = TimeSpan.FromHours(6), Veg = TimeSpan.FromHours(14) };
                // The reason's id is only known after its save above, so it must be registered
                // before it is added under that id.
                sablon.ODMozgasJogcim.Add(jogcim.Id, jogcim);
                Assert.Equal(0, new MunkaidoSablonRepository(ri).MunkaidoSablonRegisztracio(sablon).Error);

                var vissza = new MunkaidoSablonRepository(ri).MunkaidoSablonOsszesLekerdezes()[sablon.Id];
                Assert.Equal(TimeSpan.FromHours(14), vissza.Veg);
                // The template's reasons are read through a separate relation repository by
                // template id; Single proves exactly one link was stored.
                Assert.Equal("Túlóra", new RelMunkaidoSablonMozgasJogcimRepository(ri).MozgasJogcimLekerdezes(sablon.Id).Values.Single().Nev);
            });
        }

        [Fact]
        public void Channel_is_saved_and_listed_and_a_second_channel_on_the_same_ip_and_port_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new CsatornaRepository(ri);
                var csatorna = new DBCsatorna { Tipus = CsatornaTipus.TCP_IP, IPCim = "127.0.0.1", IPPort = 4100 };
                Assert.Equal(0, repo.CsatornaRegisztracio(csatorna).Error);
                Assert.Equal(4100, repo.CsatornaOsszesLekerdezes()[csatorna.Id].IPPort);

                Assert.Equal(2, repo.CsatornaRegisztracio(new DBCsatorna { Tipus = CsatornaTipus.TCP_IP, IPCim = "127.0.0.1", IPPort = 4100 }).Error);
            });
        }

        [Fact]
        public void Movement_reason_is_saved_under_the_users_right_and_listed()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new MozgasJogcimRepository(ri);
                // NapiMunkaido is set to 8 hours to check that a TimeSpan field survives the save
                // and the read back.
                var jogcim = new DBMozgasJogcim { Nev = "Szabadság", NapiMunkaido = TimeSpan.FromHours(8) };
                Assert.Equal(0, repo.MozgasJogcimRegisztracio(jogcim).Error);

                var vissza = repo.MozgasJogcimOsszesLekerdezes()[jogcim.Id];
                Assert.Equal("Szabadság", vissza.Nev);
                Assert.Equal(TimeSpan.FromHours(8), vissza.NapiMunkaido);
            });
        }
    }
}
