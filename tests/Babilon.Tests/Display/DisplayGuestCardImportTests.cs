/*
 * Imports guest rows with cards through repository calls inside one database transaction, then
 * checks the export and the rollback. For each row, Import registers the guest group the first
 * time its name appears, a property and the group's right on it, the guest with the row's property
 * value, and then the card. A refused card throws, and the catch rolls back the whole run. The
 * test imports two rows, reads them back through the export query, then runs a batch whose second
 * card reuses a number and checks that nothing from that batch stayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The guest/card import (WindowImportVendegKartya.ImportVendegKartya, WPF) makes its repository
    /// calls in one transaction: per row the guest group (once per name), the property and its group
    /// right (once per name), the guest, and the card in card group NORMAL; a refused card ends the
    /// run and rolls it all back. The export (WindowExportVendegKartya) reads KartyaRepository.VendegKartyaAdatokLekerdezes.
    /// </summary>
    public class DisplayGuestCardImportTests
    {
        static void Import(TestDatabase db, RepositoryInfo ri, DBCsatolo csatolo, params (string csoport, string nev, long szam, string tulErtek)[] sorok)
        {
            // Every repository call below runs inside this transaction, so the rollback also
            // undoes the groups, properties and guests registered before a failing card.
            db.DM.BeginTransaction(true);
            try
            {
                // Caches groups by name, so rows that share a group name reuse one registered
                // group and its Id.
                var csoportok = new Dictionary<string, DBVendegCsoport>();
                DBTulajdonsag tul = null;
                foreach (var sor in sorok)
                {
                    if (!csoportok.TryGetValue(sor.csoport, out var vcs))
                    {
                        vcs = new DBVendegCsoport { Nev = sor.csoport, Csatolo = csatolo };
                        var res = new VendegCsoportRepository(ri).VendegCsoportRegisztracio(vcs, new List<DBVendegCsoportTulajdonsag>(), new List<DBTulajdonsag>(), new List<VWJogEszkozCsoportVendegCsoport>(), false);
                        // The group's Id comes from the registration result, and the guest copies
                        // and the right below need it.
                        vcs.Id = (int)res.Id;
                        csoportok.Add(sor.csoport, vcs);
                        // A new group makes the next step register a fresh property with a right
                        // for that group.
                        tul = null;
                    }
                    var vendeg = new DBVendeg { Nev = sor.nev, VendegCsoport = vcs.Copy() };
                    if (tul == null)
                    {
                        tul = new DBTulajdonsag { Nev = "Beosztás" };
                        new TulajdonsagRepository(ri).TulajdonsagRegisztracio(tul);
                        new JogVCSTulRepository(ri).JogVCSTulFrissites(vcs, new Dictionary<int, DBVendegCsoportTulajdonsag>(),
                            new List<DBVendegCsoportTulajdonsag> { new DBVendegCsoportTulajdonsag { Tulajdonsag = tul, Jog = true } });
                    }
                    vendeg.ODTulajdonsag.Add(tul.Id, new DBVendegTulajdonsag { Tulajdonsag = tul, Ertek = sor.tulErtek });
                    vendeg.Id = (int)new VendegRepository(ri).VendegRegisztracio(vendeg).Id;

                    var kartya = new DBKartya { Szam = sor.szam, Vendeg = vendeg, KartyaCsoport = DBKartyaCsoport.NORMAL };
                    var resKartya = new KartyaRepository(ri).KartyaRegisztracio(kartya);
                    // An Error above zero means the card was refused; throwing sends control to
                    // the catch, which rolls back and rethrows.
                    if (resKartya.Error > 0)
                        throw new InvalidOperationException(resKartya.Message);
                }
                db.DM.Commit();
            }
            catch
            {
                db.DM.Rollback();
                throw;
            }
        }

        [Fact]
        public void Guests_with_cards_imported_in_one_transaction_are_exported_and_a_run_with_a_refused_card_leaves_nothing()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                var ri = new RepositoryInfo(db.DM);
                var csatolo = new DBCsatolo { Id = 1 };

                // Both rows share "Iroda", so this gives one group, one property, and two guests
                // with cards 1001 and 1002.
                Import(db, ri, csatolo, ("Iroda", "Kiss Anna", 1001, "titkár"), ("Iroda", "Nagy Béla", 1002, "sofőr"));

                var export = new KartyaRepository(ri).VendegKartyaAdatokLekerdezes();
                Assert.Equal(new[] { "Kiss Anna", "Nagy Béla" }, export.Select(e => e.VendegNev));
                Assert.Equal(new long[] { 1001, 1002 }, export.Select(e => e.Szam));
                Assert.All(export, e => Assert.Equal("Iroda", e.VendegCsoportNev));
                // The guest's Id is read by name through SQL because Import returns no guest
                // objects.
                var anna = new DBVendeg { Id = int.Parse(db.DM.ReadOneData("select id from vendeg where nev = 'Kiss Anna'")) };
                Assert.Equal("titkár", new VendegRepository(ri).VendegTulajdonsagLekerdezes(anna).Values.Single().Ertek);

                // The second row reuses card 1001, so its registration is refused; Kovács Cecil,
                // already registered in this run, must vanish too.
                Assert.Throws<InvalidOperationException>(() =>
                    Import(db, ri, csatolo, ("Raktár", "Kovács Cecil", 1003, "raktáros"), ("Raktár", "Tóth Dóra", 1001, "raktáros")));
                Assert.Equal(2, new KartyaRepository(ri).VendegKartyaAdatokLekerdezes().Count);
                Assert.Equal("0", db.DM.ReadOneData("select count(*) from vendeg where nev = 'Kovács Cecil'"));
            }
        }
    }
}
