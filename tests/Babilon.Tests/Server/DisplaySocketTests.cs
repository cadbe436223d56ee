using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Babilon.Szerver;
using TalsaTix.Collections;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Server
{
    [Collection("ConfigSettings")]
    public class DisplaySocketTests
    {
        /// <summary>
        /// Reads frames from the display socket until one whose command byte is the given one
        /// arrives (or the time is up), decoding them as the display does (SL2DAXE).
        /// </summary>
        private static byte[] _waitForCommand(NetworkStream stream, SL2DAXEPacketInterpreter interpreter, RingByteArray buffer, byte command, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            byte[] read = new byte[4096];
            while (DateTime.Now < end)
            {
                bool deleteable;
                byte[] packet;
                while ((packet = interpreter.Decode(buffer, out deleteable)) != null || (buffer.DataLength > 0 && deleteable))
                {
                    if (packet == null) { buffer.IncReadIndex(); continue; }
                    buffer.IncReadIndex(interpreter.FrameSize + packet.Length);
                    if (packet.Length > 0 && packet[0] == command)
                        return packet;
                }
                if (stream.DataAvailable)
                {
                    int n = stream.Read(read, 0, read.Length);
                    byte[] chunk = new byte[n];
                    Array.Copy(read, chunk, n);
                    buffer.AddRange(chunk);
                }
                else
                    System.Threading.Thread.Sleep(20);
            }
            return null;
        }

        [Fact]
        public void DisplaySocketAnswersDatabaseInfoAndSendsTheTime()
        {
            Program.Logger = new NullLogger();
            string logFolder = Path.Combine(Path.GetTempPath(), "babilon-display-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(logFolder);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            SocketLowLevelServer server = new SocketLowLevelServer(new DisplayDeviceImplementation(new DisplayInterpreterImplementation(), null), IPAddress.Loopback, port, "ServerDisplay", logFolder, 1024 * 1024, 2);
            server.Start();
            try
            {
                TcpClient client = null;
                for (DateTime end = DateTime.Now.AddSeconds(10); client == null; System.Threading.Thread.Sleep(100))
                {
                    try { client = new TcpClient(); client.Connect(IPAddress.Loopback, port); }
                    catch (SocketException) { client.Close(); client = null; if (DateTime.Now > end) throw; }
                }
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    SL2DAXEPacketInterpreter interpreter = new SL2DAXEPacketInterpreter { DATA_MAXIMUM_SIZE = 12000 };
                    RingByteArray buffer = new RingByteArray(65536);

                    byte[] request = interpreter.Encode(new byte[] { (byte)DisplayCommand.DatabaseInfoRequest });
                    byte[] answer = null;
                    for (int i = 0; i < 10 && answer == null; i++)
                    {
                        stream.Write(request, 0, request.Length);
                        answer = _waitForCommand(stream, interpreter, buffer, (byte)DisplayCommand.DatabaseInfoResponse, 1000);
                    }
                    Assert.NotNull(answer);
                    DisplayPacketDatabaseInfoFull dbInfo = new DisplayPacketDatabaseInfoFull();
                    new DisplayBasePacketWithData(dbInfo).FromBytes(answer);
                    Assert.Equal(ConfigSettings.DisplayDBDatasource, dbInfo.Datasource);
                    Assert.Equal(ConfigSettings.DBDatabase, dbInfo.Database);
                    Assert.Equal(ConfigSettings.DisplayDBPort, dbInfo.DBPort);

                    byte[] time = _waitForCommand(stream, interpreter, buffer, (byte)DisplayCommand.OraPontositas, 10000);
                    Assert.NotNull(time);
                    DisplayPacketOraPontositas ora = new DisplayPacketOraPontositas();
                    new DisplayBasePacketWithData(ora).FromBytes(time);
                    Assert.True(Math.Abs((ora.DatumIdo.ToDateTime() - DateTime.Now).TotalMinutes) < 1);
                }
            }
            finally
            {
                server.Stop();
                server.Thread.Join(10000);
            }
        }
    }
}
