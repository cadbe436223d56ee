using System;
using System.Linq;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Xunit;
using static Babilon.Tests.Display.DisplayRegistrationTests;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The registration pages DisplayRegistrationTests leaves out: each test saves as the page's
    /// WindowEdit* editor saves and lists as its UCKezeles* page (through its DB*Provider) lists.
    /// </summary>
    public class DisplayDeviceAndPlaceRegistrationTests
    {
        /// <summary>The area editor saves through TeruletRegisztracio; DBTeruletProvider lists it; a second of the same name is refused.</summary>
        [Fact]
        public void Area_is_saved_and_listed_and_a_second_area_of_the_same_name_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new TeruletRepository(ri);
                var terulet = new DBTerulet { Nev = "Raktár", Megjegyzes = "hátsó" };
                Assert.Equal(0, repo.TeruletRegisztracio(terulet).Error);
                Assert.Equal("hátsó", repo.TeruletOsszesLekerdezes()[terulet.Id].Megjegyzes);

                Assert.Equal(1, repo.TeruletRegisztracio(new DBTerulet { Nev = "Raktár" }).Error);
            });
        }

        /// <summary>Checkpoints and a route through them are saved as their editors save them and listed as their pages list them; a second route from the same start is refused.</summary>
        [Fact]
        public void Checkpoints_and_a_route_through_them_are_saved_and_listed_and_a_second_route_from_the_same_start_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var csatoloId = DM.Felhasznalo.ListCsatolo.Values.First().Id;
                var repoPont = new EszkozUtvonalCsomopontRepository(ri);
                var start = new DBEszkozUtvonalCsomopont { Nev = "Kapu", CsatoloId = csatoloId, Szam = 111, Szabvany = 1 };
                var cel = new DBEszkozUtvonalCsomopont { Nev = "Raktár", CsatoloId = csatoloId, Szam = 222, Szabvany = 1 };
                Assert.Equal(0, repoPont.EszkozUtvonalCsomopontRegisztracio(start).Error);
                Assert.Equal(0, repoPont.EszkozUtvonalCsomopontRegisztracio(cel).Error);
                Assert.Equal(222, repoPont.EszkozUtvonalCsomopontOsszesLekerdezes()[cel.Id].Szam);

                var repo = new EszkozUtvonalRepository(ri);
                var utvonal = new DBEszkozUtvonal { Nev = "Kör", CsatoloId = csatoloId, StartUtvonalCsomopontId = start.Id, Hatarido = TimeSpan.FromMinutes(30) };
                start.Sorszam = 1; cel.Sorszam = 2;
                utvonal.OCEszkozUtvonalCsomopont.Add(start.Copy());
                utvonal.OCEszkozUtvonalCsomopont.Add(cel.Copy());
                Assert.Equal(0, repo.EszkozUtvonalRegisztracio(utvonal).Error);

                var lista = repo.EszkozUtvonalOsszesLekerdezes();
                Assert.Equal("Kapu", lista[utvonal.Id].StartUtvonalCsomopontNev);
                Assert.Equal(new[] { "Kapu", "Raktár" }, repo.EszkozUtvonalLekerdezes(lista[utvonal.Id]).OCEszkozUtvonalCsomopont.Select(p => p.Nev));

                Assert.Equal(1, repo.EszkozUtvonalRegisztracio(new DBEszkozUtvonal { Nev = "Másik", CsatoloId = csatoloId, StartUtvonalCsomopontId = start.Id }).Error);
            });
        }

        /// <summary>The vehicle editor saves a new make and type typed in with the vehicle; DBJarmuProvider lists all three; a second vehicle of the same plate is refused.</summary>
        [Fact]
        public void Vehicle_is_saved_with_a_new_make_and_type_and_listed_and_a_second_of_the_same_plate_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new JarmuRepository(ri);
                var jarmu = new DBJarmu { Rendszam = "ABC-123", Ossztomeg = 3500 };
                jarmu.Gyartmany.Nev = "Ikarus";
                jarmu.Tipus.Nev = "260";
                jarmu.Csatolo = DM.Felhasznalo.ListCsatolo.Values.First().Copy();
                Assert.Equal(0, repo.JarmuRegisztracio(jarmu).Error);

                var vissza = repo.JarmuOsszesLekerdezes()[jarmu.Id];
                Assert.Equal("ABC-123", vissza.Rendszam);
                Assert.Equal(3500, vissza.Ossztomeg);
                Assert.Equal("Ikarus", repo.JarmuGyartmanyokOsszesLekerdezes()[jarmu.Gyartmany.Id].Nev);
                Assert.Equal("260", repo.JarmuTipusokOsszesLekerdezes()[jarmu.Tipus.Id].Nev);

                var masodik = new DBJarmu { Rendszam = "ABC-123" };
                masodik.Csatolo = jarmu.Csatolo.Copy();
                Assert.Equal(1, repo.JarmuRegisztracio(masodik).Error);
            });
        }

        /// <summary>A user whose group lacks the vehicle and movement title rights gets the right error (1000, which the editors show) when saving or deleting a vehicle or deleting a title, and nothing changes.</summary>
        [Fact]
        public void User_without_the_right_is_refused_vehicle_edit_and_delete_and_title_delete()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new JarmuRepository(ri);
                var jarmu = new DBJarmu { Rendszam = "XYZ-789", Megjegyzes = "eredeti" };
                jarmu.Csatolo = DM.Felhasznalo.ListCsatolo.Values.First().Copy();
                Assert.Equal(0, repo.JarmuRegisztracio(jarmu).Error);
                var repoJogcim = new MozgasJogcimRepository(ri);
                var jogcim = new DBMozgasJogcim { Nev = "Kiküldetés" };
                Assert.Equal(0, repoJogcim.MozgasJogcimRegisztracio(jogcim).Error);

                var csoport = new DBFelhasznaloCsoport { Nev = "Portás" };
                csoport.Csatolo.Id = jarmu.Csatolo.Id;
                csoport.FunctionList.Add(DBProgramFunkcio.CEG.Id, new DBFelhasznaloCsoportProgramFunkcio { ProgramFunkcio = DBProgramFunkcio.CEG, Jog = true });
                Assert.Equal(0, new FelhasznaloCsoportRepository(ri).FelhasznaloCsoportRegisztracio(csoport).Error);
                var felhasznalo = new DBFelhasznalo { Nev = "portas", Jelszo = "titok" };
                felhasznalo.FelhasznaloCsoport.Id = csoport.Id;
                felhasznalo.ListCsatolo.Add(jarmu.Csatolo.Id, new DBCsatolo { Id = jarmu.Csatolo.Id });
                Assert.Equal(0, new FelhasznaloRepository(ri).FelhasznaloRegisztracio(felhasznalo).Error);
                DM.Felhasznalo = new FelhasznaloRepository(ri).FelhasznaloEllenorzes("portas", "titok");

                var eredeti = repo.JarmuOsszesLekerdezes()[jarmu.Id];
                var modositott = eredeti.Copy();
                modositott.Megjegyzes = "átírva";
                Assert.Equal(1000, repo.JarmuFrissites(eredeti, modositott).Error);
                Assert.Equal(1000, repo.JarmuTorles(eredeti).Error);
                Assert.Equal("eredeti", repo.JarmuOsszesLekerdezes()[jarmu.Id].Megjegyzes);

                Assert.Equal(1000, repoJogcim.MozgasJogcimTorles(jogcim).Error);
                Assert.True(repoJogcim.MozgasJogcimOsszesLekerdezes().ContainsKey(jogcim.Id));
            });
        }

        /// <summary>A connector is saved under the user's connector as WindowEditCsatolo saves it and DBCsatoloProvider lists it.</summary>
        [Fact]
        public void Connector_is_saved_under_a_parent_and_listed()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new CsatoloRepository(ri);
                var apa = DM.Felhasznalo.ListCsatolo.Values.First();
                var csatolo = new DBCsatolo { Nev = "Telephely", ApaId = apa.Id };
                Assert.Equal(0, repo.CsatoloRegisztracio(csatolo, DM.Felhasznalo).Error);

                Assert.Equal(apa.Id, repo.CsatoloLekerdezes()[csatolo.Id].ApaId);
            });
        }

        /// <summary>The own device group editor saves a group with a device for the logged-in user, who gets it with the device at the next login; a second group of the same name is refused.</summary>
        [Fact]
        public void Own_device_group_is_saved_with_a_device_and_read_back_at_login_and_a_second_of_the_same_name_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var eszkoz = new DBDevice { GyariSzam = 7001, Nev = "Portál", EszkozTipus = DBEszkozTipus.INFOPULT, HardverString = DBEszkozTipus.INFOPULT.Hardver };
                Assert.Equal(0, new EszkozRepository(ri).EszkozRegisztracio(eszkoz).Error);

                var repo = new SajatEszkozCsoportRepository(ri);
                var csoport = new DBSajatEszkozCsoport { Nev = "Kedvencek" };
                csoport.ODEszkozok.Add(eszkoz.Id, eszkoz);
                Assert.Equal(0, repo.SajatEszkozCsoportRegisztracio(DM.Felhasznalo, csoport).Error);

                var belepett = new FelhasznaloRepository(ri).FelhasznaloEllenorzes("TalsaTix", "CHANGE_ME");
                Assert.Equal(eszkoz.Id, belepett.ListEszkozCsoport[csoport.Id].ODEszkozok.Values.Single().Id);

                Assert.Equal(1, repo.SajatEszkozCsoportRegisztracio(DM.Felhasznalo, new DBSajatEszkozCsoport { Nev = "Kedvencek" }).Error);
            });
        }

        /// <summary>The gate editor saves through EszkozCsoportRegisztracio and DBEszkozCsoportProvider lists it; deleting it while a device is in it is refused.</summary>
        [Fact]
        public void Gate_is_saved_and_listed_and_deleting_it_with_a_device_in_it_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new EszkozCsoportRepository(ri);
                var kapu = new DBEszkozCsoport { Nev = "Főbejárat", Megjegyzes = "É" };
                Assert.Equal(0, repo.EszkozCsoportRegisztracio(kapu).Error);
                Assert.Equal("Főbejárat", repo.EszkozCsoportOsszesLekerdezes()[kapu.Id].Nev);

                var eszkoz = new DBDevice { GyariSzam = 7002, Nev = "Olvasó", EszkozTipus = DBEszkozTipus.INFOPULT, HardverString = DBEszkozTipus.INFOPULT.Hardver, EszkozCsoportId = kapu.Id };
                Assert.Equal(0, new EszkozRepository(ri).EszkozRegisztracio(eszkoz).Error);
                Assert.Equal(1, repo.EszkozCsoportTorles(kapu).Error);
            });
        }

        /// <summary>The measurement module editor saves a module on a zone controller with the page's limit of 64; DBMeroModulProvider lists it; a second of the same serial is refused.</summary>
        [Fact]
        public void Measurement_module_is_saved_on_a_zone_controller_and_listed_and_a_second_of_the_same_serial_is_refused()
        {
            Bejelentkezve((db, ri) =>
            {
                // Zone controllers are not registered on the device page (EszkozRegisztracio refuses the type).
                db.DM.DBPort.ExecuteCommand("insert into eszkoz (id, gyari_szam, nev, eszkoz_tipus_id) values (9, 8001, 'Zona', " + DBEszkozTipus.ZONA_VEZERLO.Id + ")");
                var vezerlo = new DBDevice { Id = 9, Nev = "Zona", EszkozTipus = DBEszkozTipus.ZONA_VEZERLO };

                var repo = new MeroModulRepository(ri);
                var modul = new DBMeroModul { GyariSzam = 42, Eszkoz = vezerlo.Copy() };
                Assert.Equal(0, repo.MeroModulRegisztracio(modul, 64).Error);
                Assert.Equal(vezerlo.Id, repo.MeroModulOsszesLekerdezes()[modul.Id].Eszkoz.Id);

                Assert.Equal(1, repo.MeroModulRegisztracio(new DBMeroModul { GyariSzam = 42, Eszkoz = vezerlo.Copy() }, 64).Error);
            });
        }

        /// <summary>The measurement module editor saves an edit of a module on a device that holds as many modules as the limit allows.</summary>
        [Fact]
        public void Measurement_module_on_a_device_at_its_limit_is_edited()
        {
            Bejelentkezve((db, ri) =>
            {
                db.DM.DBPort.ExecuteCommand("insert into eszkoz (id, gyari_szam, nev, eszkoz_tipus_id) values (9, 8001, 'Zona', " + DBEszkozTipus.ZONA_VEZERLO.Id + ")");
                var vezerlo = new DBDevice { Id = 9, Nev = "Zona", EszkozTipus = DBEszkozTipus.ZONA_VEZERLO };

                var repo = new MeroModulRepository(ri);
                var modul = new DBMeroModul { GyariSzam = 42, Eszkoz = vezerlo.Copy() };
                Assert.Equal(0, repo.MeroModulRegisztracio(modul, 1).Error);
                var modositott = repo.MeroModulOsszesLekerdezes()[modul.Id].Copy();
                modositott.Megjegyzes = "átírva";
                Assert.Equal(0, repo.MeroModulFrissites(repo.MeroModulOsszesLekerdezes()[modul.Id], modositott, 1).Error);
            });
        }

        /// <summary>The device type editor (edit only) saves a listed type through EszkozTipusFrissites and the page's list shows the change.</summary>
        [Fact]
        public void Device_type_edited_as_its_editor_saves_it_is_listed_with_the_change()
        {
            Bejelentkezve((db, ri) =>
            {
                var repo = new EszkozTipusRepository(ri);
                var tipus = repo.EszkozTipusOsszesLekerdezes().Values.First().Copy();
                tipus.Megjegyzes = "átírva";
                Assert.Equal(0, repo.EszkozTipusFrissites(tipus).Error);
                Assert.Equal("átírva", repo.EszkozTipusOsszesLekerdezes()[tipus.Id].Megjegyzes);
            });
        }
    }
}
