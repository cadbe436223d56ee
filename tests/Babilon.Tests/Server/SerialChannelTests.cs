using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Babilon.Szerver;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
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
        static FileStream _openPty(out string path)
        {
            FileStream master = new FileStream("/dev/ptmx", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            int fd = (int)master.SafeFileHandle.DangerousGetHandle();
            Assert.True(grantpt(fd) == 0 && unlockpt(fd) == 0, "pty");
            path = Marshal.PtrToStringAnsi(ptsname(fd));
            return master;
        }

        /// <summary>
        /// The channel pass starts a serial server for a CSATORNA row of the serial type on the
        /// row's port (its ProjectDevice opens it); a frame written by the far end reaches the
        /// channel (counted as a good packet); when the row is deleted the next pass stops it.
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
                    Dictionary<int, ILowLevelServer> servers = (Dictionary<int, ILowLevelServer>)_get(channel.Form, "_dictServer");
                    channel.Start();
                    Assert.IsType<SerialLowLevelServer>(servers[channel.Csatorna.Id]);
                    CsatornaTelepites telepites = channel.Form.DictCsatornaTelepites[channel.Csatorna.Id];
                    Assert.True(_waitFor(() => telepites.Allapot == CsatornaTelepitesAllapot.SorosPortMegnyitva), "opened");

                    byte[] frame = new SL2DAXEPacketInterpreter().Encode(new byte[] { 0x11, 0x20, 0x01 });
                    pty.Write(frame, 0, frame.Length);
                    pty.Flush();
                    Assert.True(_waitFor(() => telepites.KommunikacioStatisztika.FogadottJoCsomagok > 0), "received");

                    Assert.Equal(0, new CsatornaRepository(new RepositoryInfo(db.DM)).CsatornaTorles(channel.Csatorna).Error);
                    channel.Start();
                    Assert.False(servers.ContainsKey(channel.Csatorna.Id));
                }
            }
        }
    }
}
