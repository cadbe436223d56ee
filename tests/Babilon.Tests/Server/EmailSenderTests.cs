using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Babilon.Szerver;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Server
{
    public class EmailSenderTests
    {
        /// <summary>
        /// A notification queued as FormSzerver queues the HIBALISTA rows without a sent e-mail
        /// goes out through the SMTP server named in the program settings (here a listener on
        /// 127.0.0.1). The sender connects to the database of the settings (db/setup.sh's).
        /// </summary>
        [Fact]
        public void NotificationEmailGoesToTheUsersAddress()
        {
            Program.Logger = new NullLogger();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            EmailSender sender = new EmailSender();
            try
            {
                DBProgramBeallitas beallitas = new DBProgramBeallitas();
                beallitas[DBProgramBeallitasNev.SMTP_SZERVER_CIM].Value = "127.0.0.1";
                beallitas[DBProgramBeallitasNev.SMTP_SZERVER_PORT].Value = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                beallitas[DBProgramBeallitasNev.SZERVER_EMAIL_CIM].Value = "szerver@localhost";
                sender.DBProgramBeallitas = beallitas;
                sender.Start();

                Task<string> mail = Task.Run(() => ProgramTests._receiveOneMail(listener));
                sender.AddHiba(new DBErtesites { Felhasznalo = new DBFelhasznalo { Email = "felhasznalo@localhost" }, Uzenet = "Eszkoz offline" });
                Assert.True(mail.Wait(20000));
                Assert.Contains("RCPT TO:<felhasznalo@localhost>", mail.Result);
                Assert.Contains("Eszkoz offline", mail.Result);
            }
            finally
            {
                sender.Stop();
                listener.Stop();
            }
        }
    }
}
