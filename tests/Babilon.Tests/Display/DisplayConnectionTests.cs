using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Babilon.Display;
using TalsaTix.Communications;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Display
{
    /// <summary>
    /// The display's connection as MainWindow makes it (SocketClientLowLevelServer with the display's
    /// DisplayDeviceImplementation and DisplayProjectDevice) to the server's display socket: after the
    /// version check it asks for the database info and keeps what the server sends in DataSources.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DisplayConnectionTests
    {
        private static bool _waitFor(Func<bool> condition, int timeoutMs)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(50))
                if (condition()) return true;
            return condition();
        }

        [Fact]
        public void Display_asks_the_server_and_receives_the_database_info()
        {
            Babilon.Szerver.Program.Logger = new NullLogger();
            // The display's Program is internal; its logger is set as its start sets it.
            typeof(DataSources).Assembly.GetType("Babilon.Display.Program").GetField("Logger").SetValue(null, new NullLogger());
            string logFolder = Path.Combine(Path.GetTempPath(), "babilon-display-conn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(logFolder);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            DataSources.Instance = new DataSources();

            var server = new SocketLowLevelServer(new Babilon.Szerver.DisplayDeviceImplementation(new Babilon.Szerver.DisplayInterpreterImplementation(), null), IPAddress.Loopback, port, "ServerDisplay", logFolder, 1024 * 1024, 2);
            server.Start();
            SocketClientLowLevelServer client = null;
            try
            {
                // The client gives up when the server is not listening yet; it is started again, as
                // the display starts it again when it stopped.
                for (DateTime end = DateTime.Now.AddSeconds(10); client == null || (client.Thread.Join(1000) && DateTime.Now < end); )
                {
                    client = new SocketClientLowLevelServer(new Elvelor.Display.DisplayDeviceImplementation(new Elvelor.Display.DisplayInterpreterImplementation(), new SynchronizationContext()), IPAddress.Loopback, port, "Server", logFolder, 1024 * 1024, 2);
                    client.Start();
                }
                Assert.True(_waitFor(() => DataSources.Instance.DBDatabase != null, 20000));
                Assert.Equal(Babilon.Szerver.ConfigSettings.DisplayDBDatasource, DataSources.Instance.DBDatasource);
                Assert.Equal(Babilon.Szerver.ConfigSettings.DBDatabase, DataSources.Instance.DBDatabase);
                Assert.Equal(Babilon.Szerver.ConfigSettings.DisplayDBPort, DataSources.Instance.DBPort);
                Assert.Equal("BABILON", DataSources.Instance.DBUsername);
            }
            finally
            {
                client.Stop();
                server.Stop();
                client.Thread.Join(10000);
                server.Thread.Join(10000);
            }
        }
    }
}
