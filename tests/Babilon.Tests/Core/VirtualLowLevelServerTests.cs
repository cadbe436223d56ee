/*
 * Drives a VirtualLowLevelServer end to end. A device implementation builds TestDevice objects
 * with both interpreters, and the server connects one through a VirtualLowLevelLayer. Bytes placed
 * in that layer's ring buffer come back as PacketReceived events of the server. OnVirtualDevice
 * handles start, wait and teardown, so each test works only with the device and the list of
 * received packets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TalsaTix.Communications;
using Xunit;

namespace Babilon.Tests.Core
{
    public class VirtualLowLevelServerTests
    {
        class Interpreters : ILowLevelInterpreterImplementation
        {
            public IInterpreter[] CreateInterpreters()
            {
                return new IInterpreter[] { new SLDAXEPacketInterpreter(), new SL2DAXEPacketInterpreter() };
            }
        }

        class TestDevice : LowLevelDevice
        {
            /// <summary>
            /// CreateInterpreters returns SLDAXE first and SL2DAXE second, and the tests index
            /// device.Interpreters in that order.
            /// </summary>
            public TestDevice() : base(new Interpreters()) { }
        }

        class Devices : ILowLevelDeviceImplementation
        {
            public ILowLevelDevice CreateDevice() { return new TestDevice(); }
        }

        /// <summary>
        /// Starts a virtual server, waits for its device and hands it over with the packets the
        /// server reports.
        /// </summary>
        static void OnVirtualDevice(Action<TestDevice, List<LowLevelDevicePacketEventArgs>> test)
        {
            string dir = Path.Combine(Path.GetTempPath(), "core-virt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A fresh temp folder per run keeps the server's files apart from other tests; it is
            // deleted afterwards.
            VirtualLowLevelServer server = new VirtualLowLevelServer(new Devices(), "virtualis", dir);
            ManualResetEvent connected = new ManualResetEvent(false);
            ILowLevelDevice device = null;
            List<LowLevelDevicePacketEventArgs> received = new List<LowLevelDevicePacketEventArgs>();
            // Both handlers are attached before Start, so neither the connection nor any packet is
            // missed; the connected event releases the wait below.
            server.DeviceConnected += (s, e) => { device = e.Device; connected.Set(); };
            server.PacketReceived += (s, e) => received.Add(e);
            server.Start();
            try
            {
                // Waits at most five seconds for the device, so a missing connection fails the
                // test instead of hanging it.
                Assert.True(connected.WaitOne(5000));
                Assert.IsType<VirtualLowLevelLayer>(device.LowLevelLayer);
                test((TestDevice)device, received);
            }
            finally
            {
                server.Stop();
                // The server thread stops its file logger before it ends.
                Assert.True(server.Thread.Join(5000));
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Packet_passes_through_the_virtual_server_and_layer()
        {
            OnVirtualDevice((device, received) =>
            {
                // Sending through the virtual layer succeeds without a peer.
                byte[] payload = { 1, 2, 3, 0xFE };
                Assert.True(device.Send(device.PacketInterpreter, payload));

                // Bytes arriving in the layer's ring buffer come out as a packet of the server.
                byte[] frame = new SL2DAXEPacketInterpreter().Encode(payload);
                device.LowLevelLayer.RingByteArray.AddRange(frame);
                bool deleteable;
                IInterpreter sl2 = device.Interpreters[1];
                // Decoding through the device's SL2DAXE interpreter raises the packet event
                // synchronously. By the next line, received holds exactly that packet and the
                // device has emptied the buffer.
                Assert.Equal(payload, sl2.Decode(device.LowLevelLayer.RingByteArray, out deleteable));

                Assert.Single(received);
                Assert.Same(sl2, received[0].Interpreter);
                Assert.Equal(payload, received[0].Packet);
                Assert.Equal(0, device.LowLevelLayer.RingByteArray.DataLength);
            });
        }

        [Fact]
        public void Bytes_skipped_before_a_frame_go_to_the_any_interpreter_first()
        {
            OnVirtualDevice((device, received) =>
            {
                TalsaTix.Collections.RingByteArray buffer = device.LowLevelLayer.RingByteArray;
                byte[] payload = { 7, 8 };
                buffer.AddRange(new byte[] { (byte)'O', (byte)'K' });
                buffer.AddRange(new SLDAXEPacketInterpreter().Encode(payload));
                // The layer's receive loop steps over bytes that cannot start a frame.
                buffer.IncReadIndex();
                buffer.IncReadIndex();

                bool deleteable;
                // The two skipped bytes are reported first, as a packet of AnyPacketInterpreter,
                // and the frame's payload second; both the data and the skipped-data counts then
                // return to zero.
                Assert.Equal(payload, device.Interpreters[0].Decode(buffer, out deleteable));

                Assert.Equal(2, received.Count);
                Assert.IsType<AnyPacketInterpreter>(received[0].Interpreter);
                Assert.Equal(new byte[] { (byte)'O', (byte)'K' }, received[0].Packet);
                Assert.Equal(payload, received[1].Packet);
                Assert.Equal(0, buffer.DataLength);
                Assert.Equal(0, buffer.AnyDataLength);
            });
        }
    }
}
