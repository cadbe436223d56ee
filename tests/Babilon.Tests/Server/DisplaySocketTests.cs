/*
 * Tests the display socket by playing the display over loopback TCP. A SocketLowLevelServer is
 * started on a free port with a DisplayDeviceImplementation. The client frames its requests with
 * SL2DAXEPacketInterpreter and decodes the server's frames out of a RingByteArray. _waitForCommand
 * drains and reads the stream until a frame with one command byte arrives, and _until repeats a
 * step until that happens. The first test wires a constructor-less FormSzerver from
 * FormSzerverJobTests' helpers into the server, while the second passes null for the form. Each
 * test stops the server and joins its thread in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Babilon.Szerver;
using TalsaTix.Collections;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.FormSzerverJobTests;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// Tests sharing this xUnit collection are not run in parallel with each other, which matters
    /// because they set Program's static logger and folders and read ConfigSettings.
    /// </summary>
    [Collection("ConfigSettings")]
    public class DisplaySocketTests
    {
        /// <summary>
        /// Reads frames from the display socket until one whose command byte is the given one
        /// arrives (or the time is up), decoding them as the display does (SL2DAXE).
        /// </summary>
        private static byte[] _waitForCommand(NetworkStream stream, SL2DAXEPacketInterpreter interpreter, RingByteArray buffer, byte command, int timeoutMs)
        {
            // Wall-clock deadline; bytes already buffered are decoded before any new read, so
            // frames left over from an earlier wait are seen first.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            byte[] read = new byte[4096];
            while (DateTime.Now < end)
            {
                bool deleteable;
                byte[] packet;
                // The inner loop keeps going while Decode yields a packet, or while it yields none
                // but flags the buffered bytes as deletable, in which case the read index is
                // stepped past them to resynchronise.
                while ((packet = interpreter.Decode(buffer, out deleteable)) != null || (buffer.DataLength > 0 && deleteable))
                {
                    if (packet == null) { buffer.IncReadIndex(); continue; }
                    // The whole frame is consumed, header and trailer (FrameSize) plus payload.
                    // Frames with other commands are dropped, not kept for later calls.
                    buffer.IncReadIndex(interpreter.FrameSize + packet.Length);
                    if (packet.Length > 0 && packet[0] == command)
                        return packet;
                }
                // The stream is read only when data is waiting, so Read cannot block past the
                // deadline; otherwise the loop sleeps 20 ms.
                if (stream.DataAvailable)
                {
                    int n = stream.Read(read, 0, read.Length);
                    // Only the n bytes actually read are copied, because AddRange takes the whole
                    // array.
                    byte[] chunk = new byte[n];
                    Array.Copy(read, chunk, n);
                    buffer.AddRange(chunk);
                }
                else
                    System.Threading.Thread.Sleep(20);
            }
            // Null means the deadline passed; callers assert on it.
            return null;
        }

        /// <summary>
        /// Runs step (the display's request or the server's own pass) until the display reads a
        /// frame with the given command, at most ten times a second apart.
        /// </summary>
        private static byte[] _until(Action step, NetworkStream stream, SL2DAXEPacketInterpreter interpreter, RingByteArray buffer, DisplayCommand command)
        {
            byte[] answer = null;
            // Up to ten tries, each waiting 1000 ms, so about 10 s at most. The step is repeated
            // because the server may not act on the first request or pass.
            for (int i = 0; i < 10 && answer == null; i++)
            {
                step();
                answer = _waitForCommand(stream, interpreter, buffer, (byte)command, 1000);
            }
            Assert.NotNull(answer);
            return answer;
        }

        /// <summary>
        /// The display socket of a FormSzerver (made as FormSzerverJobTests makes it) keeps a
        /// logged-in display up to date (its device information: DisplayConnectionTests): the
        /// watcher's table versions go out from the queue (50), and while the display asks for
        /// installation (66, answered 67) it gets the installation states of the devices of its
        /// device list (70) and of the channels (71).
        /// </summary>
        [Fact]
        public void DisplaySocketSendsTableVersionsAndInstallationStates()
        {
            Program.Logger = new NullLogger();
            Program.LogFolderPath = _tempFolder("babilon-display-test");
            FormSzerver form = _newForm();
            DBDevice device = new DBDevice { Id = 7, Nev = "Olvaso" };
            // Device 7, online, is the state the display must later read back for its device list.
            form.DictEszkozTelepites.Add(7, new EszkozTelepites(device) { Allapot = EszkozTelepitesAllapot.Online, DTAllapot = DateTime.Now });
            form.DictCsatornaTelepites.Add(5, new CsatornaTelepites(new DBCsatorna { Id = 5, Tipus = CsatornaTipus.TCP_IP, IPCim = "127.0.0.1", IPPort = 9000, SorosPortNev = "" }, CsatornaTelepitesAllapot.TCPPortFigyelve));
            // Binding to port 0 lets the OS pick a free port, which is read and released for the
            // server to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SocketLowLevelServer server = new SocketLowLevelServer(new DisplayDeviceImplementation(new DisplayInterpreterImplementation(), form), IPAddress.Loopback, port, "ServerDisplay", Program.LogFolderPath, 1024 * 1024, 2);
            // The server is stored in the form's field so that the form's own passes send through
            // it.
            _set(form, "_serverDisplay", server);
            server.Start();
            try
            {
                using (TcpClient client = _connect(port))
                {
                    NetworkStream stream = client.GetStream();
                    SL2DAXEPacketInterpreter interpreter = new SL2DAXEPacketInterpreter { DATA_MAXIMUM_SIZE = 12000 };
                    RingByteArray buffer = new RingByteArray(65536);
                    // Wraps a packet payload in an SL2DAXE frame and writes it to the socket.
                    Action<byte[]> send = packet => { byte[] frame = interpreter.Encode(packet); stream.Write(frame, 0, frame.Length); };

                    // Command 18 gives the server this display's device list (only id 7). That
                    // list decides which device installation states are sent later.
                    send(new BasePacketWithData(18, new DisplayPacketListDeviceId(new List<uint> { 7 })).ToBytes());
                    SynchronizedQueue<DisplayBasePacketWithData> queue = (SynchronizedQueue<DisplayBasePacketWithData>)_get(form, "_queueCustomData");
                    DisplayBasePacketWithData tv = new DisplayBasePacketWithData(new DBTablaVerzio());
                    // Queued on each pass, as the watcher queues it every 5 s.
                    tv.FromBytes(_until(() =>
                    {
                        // A fresh packet is queued on every try, because the pass dequeues it even
                        // if the display misses the frame.
                        queue.Enqueue(new DisplayBasePacketWithData((byte)50, new DBTablaVerzio { EszkozVerzio = 42 }));
                        _call(form, "_deviceCustomDataLogic");
                    }, stream, interpreter, buffer, DisplayCommand.TablaVerzio));
                    Assert.Equal(42u, ((DBTablaVerzio)tv.Data).EszkozVerzio);

                    // Installation start request (66); waits for its response (67).
                    _until(() => send(new DisplayBasePacket(DisplayCommand.EszkozTelepitesStartRequest).ToBytes()), stream, interpreter, buffer, DisplayCommand.EszkozTelepitesStartResponse);
                    DisplayBasePacketWithData et = new DisplayBasePacketWithData(new EszkozTelepites());
                    // Nothing to send: the installation states are pushed by the server after the
                    // response, so the step is empty.
                    et.FromBytes(_until(() => { }, stream, interpreter, buffer, DisplayCommand.EszkozTelepitesAszinkronAdat));
                    Assert.Equal(7u, ((EszkozTelepites)et.Data).Eszkoz.Id);
                    Assert.Equal(EszkozTelepitesAllapot.Online, ((EszkozTelepites)et.Data).Allapot);
                    DisplayBasePacketWithData ct = new DisplayBasePacketWithData(new CsatornaTelepites());
                    ct.FromBytes(_until(() => { }, stream, interpreter, buffer, DisplayCommand.CsatornaTelepitesAszinkronAdat));
                    Assert.Equal(CsatornaTelepitesAllapot.TCPPortFigyelve, ((CsatornaTelepites)ct.Data).Allapot);
                }
            }
            finally
            {
                // Stopping and joining lets the socket close before another test binds.
                server.Stop();
                server.Thread.Join(10000);
            }
        }

        private static TcpClient _connect(int port)
        {
            // Connect attempts repeat every 100 ms while the server starts, each with a new client
            // because a failed one is closed. After 10 s the last SocketException is rethrown.
            for (DateTime end = DateTime.Now.AddSeconds(10); ; System.Threading.Thread.Sleep(100))
            {
                TcpClient client = new TcpClient();
                try { client.Connect(IPAddress.Loopback, port); return client; }
                catch (SocketException) { client.Close(); if (DateTime.Now > end) throw; }
            }
        }

        /// <summary>
        /// With no form, the server still answers a database info request from ConfigSettings and
        /// sends the time on its own.
        /// </summary>
        [Fact]
        public void DisplaySocketAnswersDatabaseInfoAndSendsTheTime()
        {
            Program.Logger = new NullLogger();
            // A GUID in "N" format (32 hex digits) keeps each run's log folder separate.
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
                using (TcpClient client = _connect(port))
                {
                    NetworkStream stream = client.GetStream();
                    SL2DAXEPacketInterpreter interpreter = new SL2DAXEPacketInterpreter { DATA_MAXIMUM_SIZE = 12000 };
                    RingByteArray buffer = new RingByteArray(65536);

                    // The request payload is just the command byte, with no data.
                    byte[] request = interpreter.Encode(new byte[] { (byte)DisplayCommand.DatabaseInfoRequest });
                    byte[] answer = _until(() => stream.Write(request, 0, request.Length), stream, interpreter, buffer, DisplayCommand.DatabaseInfoResponse);
                    DisplayPacketDatabaseInfoFull dbInfo = new DisplayPacketDatabaseInfoFull();
                    new DisplayBasePacketWithData(dbInfo).FromBytes(answer);
                    Assert.Equal(ConfigSettings.DisplayDBDatasource, dbInfo.Datasource);
                    Assert.Equal(ConfigSettings.DBDatabase, dbInfo.Database);
                    Assert.Equal(ConfigSettings.DisplayDBPort, dbInfo.DBPort);

                    // No request is sent for the time frame. The same buffer is reused, so a time
                    // frame already read while awaiting the database answer is still decodable
                    // only if it came after that answer.
                    byte[] time = _waitForCommand(stream, interpreter, buffer, (byte)DisplayCommand.OraPontositas, 10000);
                    Assert.NotNull(time);
                    DisplayPacketOraPontositas ora = new DisplayPacketOraPontositas();
                    new DisplayBasePacketWithData(ora).FromBytes(time);
                    // One minute of tolerance allows for the wait and the clock conversion.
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
