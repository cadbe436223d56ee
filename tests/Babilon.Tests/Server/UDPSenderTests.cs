/*
 * Checks that the server's UDP announcement both reaches a UDPListener, carrying this machine's IP
 * and name, and arrives at the configured address and port. Each test stops the sender in a
 * finally block, so a failed wait does not leave it running.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Server
{
    public class UDPSenderTests
    {
        [Fact]
        public void ListenerFindsTheServerAnnouncement()
        {
            Program.Logger = new NullLogger();
            DisplayPacketServerInfo found = null;
            ManualResetEventSlim foundEvent = new ManualResetEventSlim();
            UDPListener listener = new UDPListener(ConfigSettings.UDPPort, new NullLogger());
            // The handler stores the info before setting the event, so once Wait returns true,
            // found is filled.
            listener.ServerFoundEvent += (s, dpsi) => { found = dpsi; foundEvent.Set(); };
            listener.Start();
            UDPSender sender = new UDPSender();
            sender.Start();
            try
            {
                // Waits at most 10000 ms; false fails the test.
                Assert.True(foundEvent.Wait(10000));
            }
            finally
            {
                sender.Stop();
                listener.Stop();
            }
            Assert.Equal(Program.GetLocalIP(), found.ServerIP);
            Assert.Equal(Program.MachineName, found.ComputerName);
        }

        /// <summary>
        /// The announcement goes to UDPIPAddress (127.0.0.1 here): a socket bound to that address
        /// alone gets it, which a broadcast would not reach.
        /// </summary>
        [Fact]
        public void AnnouncementGoesToTheConfiguredAddress()
        {
            Program.Logger = new NullLogger();
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Parse(ConfigSettings.UDPIPAddress), ConfigSettings.UDPPort)))
            {
                // After 10000 ms without data, Receive throws a SocketException instead of
                // blocking forever.
                client.Client.ReceiveTimeout = 10000;
                UDPSender sender = new UDPSender();
                sender.Start();
                IPEndPoint from = null;
                // Any non-empty payload passes; its content is not checked here.
                try { Assert.NotEmpty(client.Receive(ref from)); }
                finally { sender.Stop(); }
            }
        }
    }
}
