using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Babilon.Szerver;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Devices.Patrol;
using TalsaTix.Log;
using Xunit;
using static Babilon.Tests.Server.DeviceJobTests;
using static Babilon.Tests.Server.FormSzerverJobTests;

namespace Babilon.Tests.Server
{
    /// <summary>
    /// A serial channel on a pty. Mono's SerialPort opens a pty only with the modem-line calls
    /// answered (stubs/rfidreader/ptymodem.c preloaded; the test project's runsettings does it).
    /// </summary>
    [Collection("ConfigSettings")]
    public class SerialChannelTests
    {
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);

        /// <summary>A pty: the stream of its master end, and the path of the port end.</summary>
        internal static FileStream _openPty(out string path)
        {
            FileStream master = new FileStream("/dev/ptmx", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            int fd = (int)master.SafeFileHandle.DangerousGetHandle();
            Assert.True(grantpt(fd) == 0 && unlockpt(fd) == 0, "pty");
            path = Marshal.PtrToStringAnsi(ptsname(fd));
            return master;
        }

        /// <summary>
        /// The channel pass starts a serial server for a CSATORNA row of the serial type on the
        /// row's port; its ProjectDevice addresses the device registered on the channel, whose
        /// answers from the far end reach it (the family's Device then reads on); when the row is
        /// deleted the next pass stops the server and closes the port.
        /// </summary>
        [Fact]
        public void SerialChannelFollowsItsCsatornaRow()
        {
            Program.Logger = new NullLogger();
            using (TestDatabase db = new TestDatabase())
            using (FileStream pty = _openPty(out string port))
            {
                db.DM.UpdateDatabase();
                using (TcpChannel channel = new TcpChannel(db, InterpreterTypes.SL2DAXE, port))
                {
                    DBDevice eszkoz = new DBDevice { Nev = "Jaror", GyariSzam = 4242, HardverString = "1_0_0", Csatorna = channel.Csatorna };
                    eszkoz.EszkozTipus.Id = PatrolDeviceType.ID;
                    Assert.Equal(0, new EszkozRepository(new RepositoryInfo(db.DM)).EszkozRegisztracio(eszkoz).Error);
                    TestDatabase.RunSetup(db.Path);

                    Dictionary<int, ILowLevelServer> servers = (Dictionary<int, ILowLevelServer>)_get(channel.Form, "_dictServer");
                    channel.Start();
                    Assert.IsType<SerialLowLevelServer>(servers[channel.Csatorna.Id]);
                    using (SimulatedDevice device = new SimulatedDevice(pty, new SL2DAXEPacketInterpreter(), request => new byte[0]))
                    {
                        // The address (24) answered, the Patrol reads its ID (22).
                        Assert.True(_waitFor(() => { lock (device.Commands) return device.Commands.Contains((byte)CommandCodes.ID_READ); }), "ID read");
                        Assert.Equal(CsatornaTelepitesAllapot.SorosPortMegnyitva, channel.Form.DictCsatornaTelepites[channel.Csatorna.Id].Allapot);

                        Assert.Equal(0, new EszkozRepository(new RepositoryInfo(db.DM)).EszkozTorles(eszkoz).Error);
                        Assert.Equal(0, new CsatornaRepository(new RepositoryInfo(db.DM)).CsatornaTorles(channel.Csatorna).Error);
                        channel.Start();
                        Assert.False(servers.ContainsKey(channel.Csatorna.Id));
                    }
                }
            }
        }
    }
}
