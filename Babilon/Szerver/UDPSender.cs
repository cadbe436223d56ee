using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using Babilon.Szerver.Properties;

namespace Babilon.Szerver
{
    /// <summary>
    /// Sends one prebuilt server-info datagram to UDPIPAddress every _adatFrissitesIdokoz ms from a background
    /// thread until IsActive is cleared.
    /// </summary>
    public class UDPSender
    {
        // Port deklarásiója
        /// <summary>Az UDPSender üzenetének portja.</summary>
        private static int Port = ConfigSettings.UDPPort;
        /// <summary>
        /// The address from UDPIPAddress; a broadcast address needs the Broadcast socket option set in
        /// _threadProcess.
        /// </summary>
        private static string IPaddress = ConfigSettings.UDPIPAddress;
        private Thread _thread = null;
        SLDAXEPacketInterpreter _interpreter;
        private int _adatFrissitesIdokoz = 2000;
        /// <summary>
        /// Starts at the construction time, so the first datagram goes out on the first loop pass.
        /// </summary>
        private DateTime _adatFrissitesDT = DateTime.Now;

        private object _lockIsActive = new object();
        private bool _isActive = false;

        /// <summary>
        /// UDP sender constructor
        /// </summary>
        public UDPSender()
        {
            this._interpreter = new SLDAXEPacketInterpreter();
            this._thread = new Thread(_threadProcess);
            this._thread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("hu-HU");
            // A background thread does not keep the process alive when the application exits.
            this._thread.IsBackground = true;
            this._thread.Name = "UDPServerThread";
        }

        /// <summary>
        /// Aktív-e a szerver szál?
        /// </summary>
        public bool IsActive
        {
            get { lock (_lockIsActive) { return _isActive; } }
            set { lock (_lockIsActive) { _isActive = value; } }
        }

        /// <summary>
        /// Szerver elindítása
        /// </summary>
        public void Start()
        {
            // The flag is set before the thread starts so the loop condition is already true on
            // its first check.
            this.IsActive = true;
            // Thread.Start throws on a second call, so an instance can be started only once, even
            // after Stop.
            this._thread.Start();
        }

        /// <summary>
        /// Szerver leállítása
        /// </summary>
        public void Stop()
        {
            // Only clears the flag and does not wait; the loop sees it within about 1 ms and the
            // thread ends.
            this.IsActive = false;
        }

        private void _threadProcess()
        {
            // Try-Catch blokk az egész szálra
            try
            {
                // 1. Socket létrehozása
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // 1.2 Socket beállítások
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                // 1. IP address létrehozása
                IPAddress ip = IPAddress.Parse(IPaddress);
                // 2. IPEndpoint létrehozása
                IPEndPoint ep = new IPEndPoint(ip, Port);

                // The packet is encoded once, so later changes to the machine name or local IP are
                // not broadcast by this instance.
                DisplayPacketServerInfo serverInfoPacket = new DisplayPacketServerInfo("BABILON.SZERVER", Program.MachineName, "");
                serverInfoPacket.ServerIP = Program.GetLocalIP();
                byte[] serverInfoBytes = _interpreter.Encode(serverInfoPacket.ToBytes());

                // Szerver szál
                while (IsActive)
                {
                    try
                    {
                        // Időzítés ideje, ha eltelt
                        if (_adatFrissitesDT < DateTime.Now)
                        {
                            // Adatküldés a megfelelő időközönként
                            try
                            {
                                // 4. Üzenet küldése
                                socket.SendTo(serverInfoBytes, ep);
                            }
                            catch (Exception ex)
                            {
                                Program.LogException(ex, "UDPServer", "Hiba az adat kiküldésekor!");
                                Thread.Sleep(100);
                            }

                            // The next deadline counts from after the send, including a failed
                            // one, so the period is 2000 ms plus send time.
                            _adatFrissitesDT = DateTime.Now.AddMilliseconds(_adatFrissitesIdokoz);
                        }

                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "UDPServer", "Hiba az UDP szerver szál futásakor!");
                        Thread.Sleep(1000);
                    }
                    // Keeps the loop from spinning while waiting for the deadline.
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                // A failure while creating the socket or the packet ends the thread for good.
                Program.LogException(ex, "UDPServer", "Hiba az UDP szerver szál futásakor!");
            }
        }
    }
}
