/*
 * Checks that the display's error report can be mailed and then removed. Reflection sets the
 * internal Program's logger and reads its report path, the SMTP port setting is pointed at a
 * loopback listener, and SendHibaEmail is invoked while a background task receives the mail.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Babilon.Display;
using Babilon.Tests.Server;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Display
{
    public class DisplayProgramTests
    {
        [Fact]
        public void Error_report_file_can_be_written_and_deleted_after_it_is_mailed()
        {
            // The display's Program is internal; its logger is set as its start sets it.
            Type program = typeof(DataSources).Assembly.GetType("Babilon.Display.Program");
            program.GetField("Logger").SetValue(null, new NullLogger());
            string path = (string)program.GetField("HibajelentesFilePath").GetValue(null);
            File.WriteAllText(path, "Teszt hiba");
            PropertyInfo port = typeof(ConfigSettings).GetProperty("SMTPSzerverPort");
            int oldPort = ConfigSettings.SMTPSzerverPort;
            // Port 0 lets the system pick a free loopback port, which is read back from
            // LocalEndpoint for the SMTP setting.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                port.SetValue(null, ((IPEndPoint)listener.LocalEndpoint).Port);
                Task<string> mail = Task.Run(() => ProgramTests._receiveOneMail(listener));
                Assert.True((bool)program.GetMethod("SendHibaEmail").Invoke(null, new object[] { "Teszt" }));
                // Waits at most 10 seconds, so reading Result afterwards cannot block when no mail
                // arrives.
                Assert.True(mail.Wait(10000));
                Assert.Contains("Hibajelentes.txt", mail.Result);

                File.WriteAllText(path, "");
                File.Delete(path);
            }
            finally
            {
                // The SMTP port is a static setting shared by other tests, so it is restored even
                // when an assertion fails.
                port.SetValue(null, oldPort);
                listener.Stop();
            }
        }
    }
}
