/*
 * Checks that Program.SendHibaEmail delivers its error mail to the developer address by running a
 * minimal SMTP responder on the loopback port ConfigSettings.SMTPSzerverPort. The listener starts
 * before the send, the responder runs on a task, and the test inspects the transcript of client
 * lines that the responder returns. Stopping the listener in finally frees the port even when an
 * assertion fails.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Babilon.Szerver;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Server
{
    public class ProgramTests
    {
        /// <summary>
        /// Takes one SMTP session on 127.0.0.1 and returns everything the client wrote.
        /// </summary>
        internal static string _receiveOneMail(TcpListener listener)
        {
            StringBuilder received = new StringBuilder();
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                // A 10000 ms read timeout makes a stalled client end ReadLine with an exception
                // instead of blocking the task forever.
                client.ReceiveTimeout = 10000;
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                // In SMTP the server speaks first, so the 220 greeting must go out before the
                // client sends EHLO or HELO.
                writer.WriteLine("220 localhost");
                bool isData = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    received.AppendLine(line);
                    // Inside DATA every line is recorded but not answered until the lone "."
                    // terminator, which gets 250 and returns to command mode; this is how the body
                    // text "Teszt hiba" reaches the transcript.
                    if (isData)
                    {
                        if (line == ".") { isData = false; writer.WriteLine("250 OK"); }
                    }
                    else if (line.StartsWith("EHLO") || line.StartsWith("HELO")) writer.WriteLine("250 localhost");
                    else if (line.StartsWith("DATA")) { isData = true; writer.WriteLine("354 go on"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 OK");
                }
            }
            return received.ToString();
        }

        [Fact]
        public void HibaEmailGoesToTheDeveloperAddress()
        {
            Program.Logger = new NullLogger();
            TcpListener listener = new TcpListener(IPAddress.Loopback, ConfigSettings.SMTPSzerverPort);
            listener.Start();
            try
            {
                // AcceptTcpClient blocks, so the responder runs on a task that is started before
                // the send.
                Task<string> mail = Task.Run(() => _receiveOneMail(listener));
                Assert.True(Program.SendHibaEmail("Teszt hiba"));
                // Waiting is bounded to 10 s, so mail.Result below is read only after the session
                // has finished.
                Assert.True(mail.Wait(10000));
                Assert.Contains("RCPT TO:<fejleszto@localhost>", mail.Result);
                Assert.Contains("Teszt hiba", mail.Result);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
