using System.Globalization;
using System.Threading;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The display's login (WindowLogin.check): the user the registration page saved
    /// (WindowEditFelhasznalo, FelhasznaloRegisztracio) is checked by FelhasznaloEllenorzes.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void Registered_user_logs_in_with_the_right_password_and_not_with_a_wrong_one()
        {
            using (var db = new TestDatabase())
            {
                db.DM.UpdateDatabase();
                var ri = new RepositoryInfo(db.DM);
                var felhasznalo = new DBFelhasznalo { Nev = "Kovács Anna", Jelszo = "titok1" };
                felhasznalo.FelhasznaloCsoport = new FelhasznaloCsoportRepository(ri).FelhasznaloCsoportLekerdezes(2).Copy();
                Assert.Equal(0, new FelhasznaloRepository(ri).FelhasznaloRegisztracio(felhasznalo).Error);

                // Mono's hu-HU collation (unlike Windows) finds "cs"/"sz" unequal to "CS"/"SZ" when
                // case is ignored, so DataRow["felhasznalo_csoport_id"] would miss Firebird's
                // FELHASZNALO_CSOPORT_ID column; the check is read in the invariant culture here.
                CultureInfo eredeti = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                try
                {
                    DBFelhasznalo belepett = new FelhasznaloRepository(new RepositoryInfo(db.DM)).FelhasznaloEllenorzes("kovács anna", "titok1");
                    Assert.NotNull(belepett);
                    Assert.Equal(felhasznalo.Id, belepett.Id);
                    Assert.Equal(2, belepett.FelhasznaloCsoport.Id);

                    Assert.Null(new FelhasznaloRepository(new RepositoryInfo(db.DM)).FelhasznaloEllenorzes("Kovács Anna", "titok2"));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = eredeti;
                }
            }
        }
    }
}
