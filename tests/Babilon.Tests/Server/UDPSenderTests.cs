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
            listener.ServerFoundEvent += (s, dpsi) => { found = dpsi; foundEvent.Set(); };
            listener.Start();
            UDPSender sender = new UDPSender();
            sender.Start();
            try
            {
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
    }
}
