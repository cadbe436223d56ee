using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Babilon.Szerver;
using Xunit;

namespace Babilon.Tests.Server
{
    public class FormSzerverTests
    {
        /// <summary>
        /// The server starts as Program.Main starts it, against the database of the settings
        /// (db/setup.sh's): it connects, runs its upgrade, reads the devices and channels and opens
        /// the display socket. Needs a display (xvfb-run).
        /// </summary>
        [Fact]
        public void ServerStartsAndOpensTheDisplaySocket()
        {
            FormSzerver form = null;
            Exception error = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    foreach (string path in new string[] { Program.LogFolderPath, Program.DeviceLogFolderPath, Program.FirmwareFolderPath, Program.BootLoaderFolderPath, Program.DisplayFolderPath, Program.SettingsFolderPath })
                        Directory.CreateDirectory(path);
                    form = new FormSzerver();
                    Application.Run(form);
                }
                catch (Exception ex) { error = ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();

            bool listening = false;
            for (DateTime end = DateTime.Now.AddSeconds(90); !listening && DateTime.Now < end && ui.IsAlive; Thread.Sleep(500))
            {
                try { using (TcpClient client = new TcpClient()) { client.Connect(IPAddress.Loopback, ConfigSettings.DisplayTcpPort); listening = true; } }
                catch (SocketException) { }
            }

            // The form is asked to close as its Kilépés menu closes it; under Mono its FormClosed
            // was not seen within a minute here (open point), so the test does not wait for it.
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new Action(form.Close));
            Assert.Null(error);
            Assert.True(listening);
        }
    }
}
