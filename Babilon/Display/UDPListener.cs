/*
 * Listens on the configured UDP port on a background thread for server announcements and raises
 * ServerFoundEvent for each valid one. Received datagrams are appended to a ring buffer that the
 * SLDAXEPacketInterpreter decodes. For each packet the interpreter reports, the handler moves the
 * buffer past that framed packet and parses it as DisplayPacketServerInfo. The event is raised
 * only when the server name is BABILON.SZERVER and an IP is present. Start launches the thread,
 * and Stop clears IsActive and closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TalsaTix;
using TalsaTix.Communications;
using System.Linq;
using System.Collections.Generic;
using TalsaTix.Log;
using TalsaTix.Collections;
using TalsaTix.DatabaseManager.Entities;
using System.Globalization;

namespace Babilon.Display
{
    public class UDPListener
    {
        #region Private
        UdpClient listener;
        /// <summary>
        /// Read from ConfigSettings once, when the type is initialized, so later configuration
        /// changes are not picked up.
        /// </summary>
        private static int listenPort = ConfigSettings.UDPPort;
        private SynchronizationContext _context;
        private Thread _thread;

        private object _lockIsActive;
        private bool _isActive;

        private SLDAXEPacketInterpreter _interpreter;

        private TalsaTix.Collections.RingByteArray _buffer;

        #endregion

        #region Konstruktor, Property-k
        public UDPListener()
        {
            _context = SynchronizationContext.Current;
            _lockIsActive = new object();

            _interpreter = new SLDAXEPacketInterpreter();
            _interpreter.DataInterpretedEvent += _interpreter_DataInterpretedEvent;
            _buffer = new RingByteArray(1000);
        }

        public bool IsActive
        {
            get { lock (_lockIsActive) { return _isActive; } }
            set { lock (_lockIsActive) { _isActive = value; } }
        }

        #endregion

        #region Eventek
        public event ServerFoundEventHandler ServerFoundEvent;
        #endregion

        #region Public fuggvenyek
        public void Start()
        {
            _thread = new System.Threading.Thread(_threadProcess);
            // The thread runs with Hungarian culture, which affects any culture-sensitive
            // formatting or parsing done on it.
            _thread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("hu-HU");
            _thread.IsBackground = true;
            _thread.Name = "UDPListenerThread";

            IsActive = true;
            _thread.Start();
        }
        #endregion

        #region Eventek Raise-olasa
        private void RaiseServerFoundEvent(object sender, DisplayPacketServerInfo dpsi)
        {
            // Handlers run synchronously on the calling thread, not through _context.
            if (ServerFoundEvent != null) ServerFoundEvent(sender, dpsi);
        }
        #endregion

        #region Public fuggvenyek
        /// <summary>
        /// Receive blocks, so clearing IsActive alone would not end the loop. Closing the client
        /// makes the pending Receive throw; the inner catch logs that and sleeps one second, and
        /// the loop then sees IsActive as false and exits.
        /// </summary>
        public void Stop()
        {
            try
            {
                IsActive = false;
                if(listener != null)
                    listener.Close();
            }
            catch (Exception e)
            {
                Program.LogException(e, "UDPListener", "Hiba az UDPListener leállításakor!");
            }
        }
        #endregion

        #region Private fuggvenyek
        private void _interpreter_DataInterpretedEvent(object sender, byte[] packet, byte[] packetWithFrame)
        {
            try
            {
                Program.Logger.AddLog(LogLevel.Debug, string.Format("_interpreter_DataInterpretedEvent >> {0}", packet.ByteDumpWithoutAppendLine(" ")));

                // Advancing by the framed length rather than the payload length also consumes the
                // frame's own bytes, so the next decode starts after this packet.
                _buffer.IncReadIndex(packetWithFrame.Length);
                _buffer.LastDataBufferIndex = _buffer.DataBufferIndex;

                DisplayPacketServerInfo dpsi = new DisplayPacketServerInfo();
                dpsi.FromBytes(packet);
                if (dpsi.ServerName == "BABILON.SZERVER" && !string.IsNullOrEmpty(dpsi.ServerIP))
                {
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("UDPListener >> server azonosítva. számítógépnév: {0}, szerver program név: {1}, ip: {2}",dpsi.ComputerName, dpsi.ServerName, dpsi.ServerIP));
                    RaiseServerFoundEvent(this, dpsi);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UDPListener", "Hiba a bejövő bytok feldolgozásakor!");
            }
        }

        private void _threadProcess()
        {
            try
            {
                listener = new UdpClient(listenPort);
                // Receive overwrites groupEP with each sender's endpoint; IPAddress.Any only
                // supplies the starting value.
                IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, listenPort);
                Program.Logger.AddLog(LogLevel.Debug, string.Format("_initUDPListener >> UDP figyelő elindítva, Port: {0}, IPEndPoint: {1}", listenPort, groupEP.ToString()));
                while (IsActive)
                {
                    try
                    {
                        byte[] bytes = listener.Receive(ref groupEP);
                        Program.Logger.AddLog(LogLevel.Debug, string.Format("_initUDPListener >> fogadott byto-ok: {0}", bytes.ByteDumpWithoutAppendLine(" ")));

                        _buffer.AddRange(bytes);
                        _interpreter.DecodeBuffer(_buffer);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "UDPListener", "Hiba a bejövő bytok feldolgozásakor!");
                        // The one-second pause keeps a repeating error from spinning the loop.
                        Thread.Sleep(1000);
                    }
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UDPListener", "Hiba az udp figyelő futásakor!");
            }
            if (listener != null) listener.Close();
        }
        #endregion

        #region Evenet
        public delegate void ServerFoundEventHandler(object sender, DisplayPacketServerInfo dpsi);
        #endregion
    }
}
