/*
 * Listens on a UDP port on a worker thread for server announcements and reports each recognised
 * server through ServerFoundEvent. Received bytes are added to a ring buffer and passed to the
 * packet interpreter, whose DataInterpretedEvent delivers decoded packets to a handler. The
 * handler consumes the frame from the buffer, deserializes a DisplayPacketServerInfo and filters
 * on server name and IP. DisplayPacketServerInfo stores three length-prefixed strings, and its
 * FromBytes is the decoder the listener relies on.
 */
using System.Threading;
using System;
using System.IO;
using TalsaTix.Collections;
using System.Net.Sockets;
using System.Net;
using TalsaTix.Communications;
using TalsaTix.Log;


namespace TalsaTix.Classes
{
    public class UDPListener : MyThread
    {
        public delegate void ServerFoundEventHandler(object sender, DisplayPacketServerInfo dpsi);
        public event ServerFoundEventHandler ServerFoundEvent;

        private int _listenPort;
        UdpClient listener;
        SLDAXEPacketInterpreter _interpreter;
        /// <summary>
        /// Shared by the receive loop and the interpreter handler: the loop adds bytes on each
        /// receive, and the handler advances the read index by each decoded frame's length.
        /// </summary>
        RingByteArray _buffer;


        #region constructors
        /// <summary>
        /// Konstruktor a megadott porton hallgató objektum létrehozására.
        /// </summary>
        /// <param name="port">a figyelt port</param>
        /// <param name="logger">üzenetek logolásához használt ILogger interface-t megvalósító objektum.</param>
        public UDPListener(int port, ILogger logger) 
            :base("UDPListener", logger)
        {
            this._listenPort = port;

            _interpreter = new SLDAXEPacketInterpreter();
            _interpreter.DataInterpretedEvent += new DataInterpretedEventHandler(_interpreter_DataInterpretedEvent);

            _buffer = new RingByteArray(1000);
        }
        #endregion

        #region methods
        /// <summary>
        /// Event-e küldő függvény.
        /// </summary>
        /// <param name="sender">küldő objektum.</param>
        /// <param name="dpsi">fogadott objektum.</param>
        private void RaiseServerFoundEvent(object sender, DisplayPacketServerInfo dpsi)
        {
            // Subscribers run synchronously on the thread that raised the interpreter event, not
            // on a UI thread.
            if (ServerFoundEvent != null) ServerFoundEvent(sender, dpsi); // aszinkron! Az eseményt figyelőnek feldolgozást is implementálni kell!
        }

        /// <summary>
        /// Az interpreter  osztály DataInterpretedEvent-jét lekezelő metódus.
        /// </summary>
        /// <param name="sender">küldő objektum.</param>
        /// <param name="packet">a fogadott csomag bájtjai.</param>
        private void _interpreter_DataInterpretedEvent(object sender, byte[] packet, byte[] packetWithFrame)
        {
            try
            {
                this.LogDebug("_interpreter_DataInterpretedEvent >> " + Packets.ByteDumpWithoutAppendLine(packet, " "));
                // The frame, framing bytes included, is consumed before parsing, so a packet that
                // then fails to parse is dropped rather than decoded again.
                this._buffer.IncReadIndex(packetWithFrame.Length);
                _buffer.LastDataBufferIndex = _buffer.DataBufferIndex;
                DisplayPacketServerInfo dpsi = new DisplayPacketServerInfo();
                dpsi.FromBytes(packet);
                
                // Only announcements carrying the expected server name and a non-empty IP raise
                // ServerFoundEvent; other packets are consumed and ignored.
                if( dpsi.ServerName == DisplayPacketServerInfo.ServerNameString && !String.IsNullOrEmpty(dpsi.ServerIP))
                {
                    this.LogDebug(String.Format("UDPListener >> server azonosítva. számítógépnév: {0},szerver program név: {1}, ip: {2}", dpsi.ComputerName, dpsi.ServerName, dpsi.ServerIP));
                    this.RaiseServerFoundEvent(this, dpsi);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_interpreter_DataInterpretedEvent", "Hiba a bejövő bytok feldolgozásakor!");
            }
        }
        #endregion


        #region overrided methods
        /// <summary>
        /// A MyThread absztrakt ősosztályból átöröklődő metódus felüldefiniálásával az UDP csomagok fogadását intézi.
        /// </summary> 
        protected override void ThreadProcess()
        {
            try
            {
                // The port is bound on the worker thread. If binding fails, the UdpClient
                // constructor throws, the outer catch logs the error and the thread ends.
                listener = new UdpClient(_listenPort);
                IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, _listenPort);
                this.LogDebug(String.Format("_initUDPListener >> UDP figyelő elindítva, Port: {0}, IPEndPoint: {1}", _listenPort, groupEP.ToString()));

                while (this.IsActive)
                {
                    try
                    {
                        // Receive blocks until a datagram arrives and overwrites groupEP with the
                        // sender's address, so IsActive is checked again only after a datagram or
                        // an error.
                        Byte[] receiveBytes = listener.Receive(ref groupEP);
                        this.LogDebug(String.Format("_initUDPListener >> fogadott byto-ok: {0}", Packets.ByteDumpWithoutAppendLine(receiveBytes, " ")));
                        this._buffer.AddRange(receiveBytes);
                        _interpreter.DecodeBuffer(this._buffer);
                    }
                    catch (Exception ex)
                    {
                        // A failed receive or decode is logged and followed by a one-second pause,
                        // so a persistent error does not spin the loop.
                        this.LogException(ex, "ThreadProcess", "Hiba a bejövő bytok feldolgozásakor!");
                        Thread.Sleep(1000);
                    }
                    Thread.Sleep(1);
                }

            }
            catch (Exception ex)
            {
                this.LogException(ex, "ThreadProcess", "Hiba az udp figyelő futásakor!");

            }

            // The socket is closed here, after the loop ends or after startup fails.
            if (listener != null) listener.Close();

        }
        #endregion
    }
    public class DisplayPacketServerInfo : IPacket
    {
        /// <summary>
        /// The three 4-byte Int32 length prefixes: the smallest possible packet, with all strings
        /// empty.
        /// </summary>
        public const int BASE_SIZE = 12;
        public static string ServerNameString = "BABILON.SZERVER";
        #region constructors
        public DisplayPacketServerInfo()
        {
            ServerName = "";
            ComputerName = "";
            ServerIP = "";
        }

        public DisplayPacketServerInfo(string serverName, string computerName, string serverIP)
        {
            this.ServerName = serverName;
            this.ComputerName = computerName;
            this.ServerIP = serverIP;
        }
        #endregion
        #region properties
        public string ServerName
        {
            get;
            private set;
        }

        public string ComputerName
        {
            get;
            private set;
        }

        public string ServerIP
        {
            get;
            set;
        }
        #endregion
        #region methods
        /// <summary>
        /// A csomag méretét adja vissza byte-okban.
        /// </summary>
        /// <returns>csomag méret byte-okban.</returns>
        public int GetSize()
        {
            // Adds the character counts of the three strings to the prefixes. Example: server name
            // "AB", computer name "PC" and IP "1.2" give 12 + 2 + 2 + 3 = 19.
            return BASE_SIZE + ServerName.Length + ComputerName.Length + ServerIP.Length;
        }

        /// <summary>
        /// a csomagméret lekérdezése byte-okból. Mivel a DisplayPacketSeverInfo csomag pontos mérete csak úgy dönthető el, hogy sorosítjuk
        /// a stringek létrehozásakor, így itt a minimális BASE_SIZE értéket adjuk vissza, (rövid nevekhez, továbbiak beérkezhetnek később.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// Writes ServerName, ComputerName and ServerIP in that order, each as its Length in a
        /// little-endian Int32 followed by the bytes from Packets.GetBytesFromString. The returned
        /// array is the memory stream's internal buffer.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // hossz értékek
                bw.Write(this.ServerName.Length);
                bw.Write(Packets.GetBytesFromString(this.ServerName));
                bw.Write(this.ComputerName.Length);
                bw.Write(Packets.GetBytesFromString(this.ComputerName));
                bw.Write(this.ServerIP.Length);
                bw.Write(Packets.GetBytesFromString(this.ServerIP));
                bw.Flush();
                return ms.GetBuffer();
            }
            
        }

        /// <summary>
        /// Reads the fields in the order ToBytes writes them; each prefix gives the number of bytes
        /// to take for the next string. Input shorter than 12 bytes is rejected at once. A
        /// truncated string yields fewer bytes than its prefix states, and a missing prefix makes
        /// ReadInt32 throw.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if( data == null) throw new System.ArgumentNullException("Az 'adat' értéke null.");
            if (data.Length < this.GetSizeFromBytes()) throw new System.ArgumentException("Az 'adat' értéke kisebb a minimálisnál.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                int length = br.ReadInt32();
                ServerName = Packets.GetStringFromBytes(br.ReadBytes(length), 0);
                length = br.ReadInt32();
                ComputerName = Packets.GetStringFromBytes(br.ReadBytes(length), 0);
                length = br.ReadInt32();
                ServerIP = Packets.GetStringFromBytes(br.ReadBytes(length), 0);

            }
        }
        #endregion

    }
}
