/*
 * Runs one communication line as a device thread: on start it identifies the unit on a TCP_IP
 * _csatorna, connects to the database, loads the DBDevice records served here plus those of
 * DBCsatorna.BARMELY, gives each a bus address from a pool and starts an IDevice for it. Requests
 * from other threads are queued as CommunicationPacket objects and handled one at a time in
 * DeviceSendedPacketListProcess, mostly by setting flags on running children or reconciling
 * DictEszkozok with DictFuggoEszkozok. Each DeviceMainProcess pass runs the connected children,
 * moves disconnected ones back to the pending set and retries addressing pending ones on a timer.
 * Commands follow the path CallCommand, then Communicate, then Send; the reply is taken from
 * ReceivedPacketList with ProjectDataValidator. Unsolicited packets are passed to the child whose
 * Cim equals the packet's second byte.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using System.Linq;
using System.IO;
using TalsaTix.Devices;
using TalsaTix.Classes;
using TalsaTix.Communications;
using System.Runtime.Serialization.Json;
using System.Collections;
using TalsaTix.Log;

namespace Babilon.Szerver
{
    public class ProjectDevice : LowLevelDeviceBase
    {
        //Nagyon nagyon nagyon nagyon nagyon fontos: minden itt a gépben szereplő beállítás, ha VÉGLEGES módon korrektül beállításra került
        //a fejlesztő PC-n, akkor mindenhol ezt a változót ugyanerre kell beállítani! Minden okozati kapcsolat nélküli beállítási hiba ezzel elkerülhető!
        //Mint ilyen XXXXXXXX (Ez kell hogy a Telepítés Szerver DE Szerver alkalmazásban ugyanúgy szerepeljen, ellenkező esetben a buta beállítás nem fog rendesen működni.)
        public const Int32 BEALLITAS_VERZIO_SMS = 65534;
        public const Int32 DINAMIKUS_BEALLITAS_VERZIO_SMS = 65534;

        /// <summary>
        /// Created in StartProcess, which builds all four repositories from it; EndProcess sets it
        /// to null. Each main-loop pass points its DatabaseLogger at the current DeviceLogger.
        /// </summary>
        public DM _dm;
        /// <summary>
        /// _setAddress reports every addressing state change through this form's
        /// AddEszkozTelepites; EndProcess sets it to null.
        /// </summary>
        public FormSzerver _form;

        protected DBCsatorna _csatorna;
        /// <summary>
        /// Filled in Init from Server.DeviceCollection and used once, in StartProcess, to find
        /// another ProjectDevice already holding the same EszkozRekordId; it is cleared after the
        /// first such match.
        /// </summary>
        protected List<ILowLevelDevice> _listDevices;

        /// <summary>
        /// Guards _eszkozRekordId, because StartProcess on other ProjectDevice threads reads
        /// EszkozRekordId while checking for a duplicate connection.
        /// </summary>
        protected object _lockEszkozRekordId = new object();
        public uint _eszkozRekordId;
        /// <summary>
        /// Reads and writes go through _lockEszkozRekordId, so a reader on another thread sees
        /// either the old record id or the new one.
        /// </summary>
        public uint EszkozRekordId
        {
            get
            {
                uint ret = 0;
                lock (_lockEszkozRekordId)
                {
                    ret = _eszkozRekordId;
                }
                return ret;
            }
            set
            {
                lock (_lockEszkozRekordId)
                {
                    _eszkozRekordId = value;
                }
            }
        }

        /// <summary>
        /// Guards _gyariSzam, which StartProcess sets from the ID reply and then also uses as
        /// DeviceID text.
        /// </summary>
        protected object _lockGyariSzam = new object();
        protected uint _gyariSzam;
        public uint GyariSzam
        {
            get
            {
                uint ret = 0;
                lock (_lockGyariSzam)
                {
                    ret = _gyariSzam;
                }
                return ret;
            }
            set
            {
                lock (_lockGyariSzam)
                {
                    _gyariSzam = value;
                }
            }
        }

        /// <summary>
        /// Reply buffers for the two ID request formats; _getIDNew fills whichever one answered,
        /// and StartProcess passes it to the repository lookup.
        /// </summary>
        protected IDPacket _idPacket;
        protected IDPacketNew _idPacketNew;
        /// <summary>
        /// Earliest time _fuggoEszkozCimzese may run again; MinValue lets the first main-loop pass
        /// try pending devices at once.
        /// </summary>
        protected DateTime _dtFuggoEszkozCimzeseLogic;

        /// <summary>
        /// Loaded from the database in StartProcess and refreshed in place when a
        /// TablaVerzioFrissitesRequesPacket carries a different value.
        /// </summary>
        public DBTablaVerzio TablaVerzio { get; protected set; }

        /// <summary>
        /// Pool of free bus addresses. Assignment dequeues one; a failed addressing, a disconnect
        /// or removal from the device list enqueues it again. Dequeue on an empty Queue throws
        /// InvalidOperationException.
        /// </summary>
        public Queue<Byte> _kioszthatoCimek;

        public DBCsatorna Csatorna { get { return _csatorna; } }
        /// <summary>
        /// Record id to running IDevice; only devices whose address was set successfully and that
        /// were created by ParserServer are kept here.
        /// </summary>
        public Dictionary<UInt32, IDevice> DictEszkozok { get; protected set; }
        /// <summary>
        /// Record id to a copy of a DBDevice still waiting for an address; _fuggoEszkozCimzese
        /// moves entries from here to DictEszkozok.
        /// </summary>
        public Dictionary<UInt32, DBDevice> DictFuggoEszkozok { get; protected set; }

        /// <summary>
        /// Ids found disconnected during one DeviceMainProcess pass; they are removed from
        /// DictEszkozok only after that pass has stopped enumerating the dictionary.
        /// </summary>
        protected List<UInt32> _disconnectedDevices;

        protected CsatornaTelepites _csatornaTelepites;
        protected KommunikacioStatisztika _kommunikacioStatisztika;

        protected CsatornaRepository _repoCsatorna;
        protected EszkozRepository _repoEszkoz;
        protected ParancsRepository _repoParancs;
        protected TablaVerzioRepository _repoTablaVerzio;

        /// <summary>
        /// Sets up state only; no database access or bus traffic happens until StartProcess.
        /// </summary>
        public ProjectDevice(ILowLevelInterpreterImplementation interpreterImplementation, FormSzerver form, DBCsatorna csatorna)
            : base(interpreterImplementation, 1048576)
        {
            _form = form;

            _csatorna = csatorna;
            _csatornaTelepites = csatorna.CsatornaTelepites;
            _kommunikacioStatisztika = _csatornaTelepites.KommunikacioStatisztika;
            // A SorosPort csatorna is reported as opened at once; a TCP_IP one gets no state
            // change here.
            if (csatorna.Tipus == CsatornaTipus.SorosPort)
            {
                _csatornaTelepites.AllapotValtozas(CsatornaTelepitesAllapot.SorosPortMegnyitva);
            }

            this.Validator = new ProjectDataValidator();
            this.Timeout = csatorna.KommunikaciosHatarido;
            this.DictEszkozok = new Dictionary<UInt32, IDevice>();
            this.DictFuggoEszkozok = new Dictionary<UInt32, DBDevice>();
            this._idPacket = new IDPacket();
            this._idPacketNew = new IDPacketNew();

            // With 1, CallCommand tries twice: after the first timeout ErrorCounter is 1, which is
            // not greater than 1, so it sleeps 1000 ms and resends; after the second it is 2 and
            // the call throws.
            this.MaxErrorCount = 1;

            // CallCommand stamps this address on each outgoing packet unless the DBParancs has its
            // own Cim above 0.
            this.DeviceAddress = 255;
            this._dtFuggoEszkozCimzeseLogic = DateTime.MinValue;

            this.TablaVerzio = new DBTablaVerzio();

            this._kioszthatoCimek = new Queue<byte>();
            // Fills the pool with 32 to 254, 223 addresses in all; the condition b < 255 stops
            // before 255, so 255 is never handed to a device and the byte counter never wraps.
            for (byte b = 32; b < 255; b++)
            {
                this._kioszthatoCimek.Enqueue(b);
            }

            this._disconnectedDevices = new List<UInt32>();
            this._listDevices = new List<ILowLevelDevice>();
        }

        /// <summary>
        /// Overrides the base send by routing to the overload with no DBDevice, so only the
        /// channel-wide sent counter is raised.
        /// </summary>
        public override bool Send(IInterpreter interpreter, Byte[] packet)
        {
            return Send(interpreter, packet, null);
        }

        /// <summary>
        /// Frames the packet with the interpreter's Encode and sends the framed bytes, while the
        /// log shows the unframed packet. Both counters are raised even when the send returns
        /// false.
        /// </summary>
        public bool Send(IInterpreter interpreter, Byte[] packet, DBDevice dbDevice = null)
        {
            bool ret = Send(interpreter.Encode(packet));
            DeviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Communication, String.Format("Kimeno: {0}", ByteDump(packet)));
            if (dbDevice != null) dbDevice.KuldottCsomagok++;
            _kommunikacioStatisztika.IncKuldottCsomagok();
            return ret;
        }

        /// <summary>
        /// Base-class request and reply: sends, then polls until the timeout for the first new
        /// packet from the same interpreter that the validator accepts, removes it from the list
        /// and returns its payload. Returns null on timeout; unlike the public overload it throws
        /// when Receive returns false.
        /// </summary>
        protected override Byte[] Communicate(IInterpreter interpreter, Byte[] outputPacket, Int32 timeout, IDataValidator validator)
        {
            if (!IsConnected)
                throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");

            if (!Send(interpreter, outputPacket))
                throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");

            // A timeout of 500 makes the loop run until 500 ms after the send.
            DateTime dtT = DateTime.Now.AddMilliseconds(timeout);

            // Packets already buffered before the send are skipped, so an older packet is not
            // taken as this request's answer.
            Int32 kezdoindex = ReceivedPacketList.Count;
            while (dtT > DateTime.Now)
            {
                if (!Receive())
                    throw new Exception("Csomag fogadasa sikertelen! Az eszkoz mar nincs csatlakozva!");

                for (Int32 i = kezdoindex; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket rp = ReceivedPacketList[i];
                    if (rp.Interpreter == interpreter)
                    {
                        if (validator.Validate(rp))
                        {
                            // Only the accepted packet leaves the list; rejected ones stay for the
                            // asynchronous handling in DeviceReceivedPacketListProcess.
                            ReceivedPacketList.Remove(rp);
                            _kommunikacioStatisztika.IncFogadottJoCsomagok();
                            return rp.Packet;
                        }
                    }
                }

                // The next pass scans only packets appended since this one.
                kezdoindex = ReceivedPacketList.Count;

                Thread.Sleep(1);
            }

            return null;
        }

        /// <summary>
        /// The overload CallCommand uses. Compared with the override it raises the DBDevice
        /// counters, records state 1 on the DBParancs once the packet is out, checks IsConnected on
        /// every pass, ignores the return value of Receive and logs each packet from the right
        /// interpreter that fails validation.
        /// </summary>
        public Byte[] Communicate(IInterpreter interpreter, Byte[] outputPacket, Int32 timeout, IDataValidator validator, DBDevice dbDevice = null, DBParancs parancs = null)
        {
            if (!IsConnected)
                throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

            if (!Send(interpreter, outputPacket, dbDevice))
                throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

            // _repoParancs exists only after StartProcess has built the repositories, so a
            // DBParancs can be passed only from then on.
            if (parancs != null) _repoParancs.ParancsAllapot(parancs, 1);

            DateTime dtT = DateTime.Now.AddMilliseconds(timeout);

            Int32 kezdoindex = ReceivedPacketList.Count;
            while (dtT > DateTime.Now)
            {
                if (!IsConnected)
                    throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

                Receive();

                for (Int32 i = kezdoindex; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket rp = ReceivedPacketList[i];

                    if (rp.Interpreter == interpreter)
                    {
                        if (validator.Validate(rp))
                        {
                            // The per-device received counter rises only for a validated answer,
                            // not for the packets that were rejected.
                            if (dbDevice != null) dbDevice.FogadottCsomagok++;
                            _kommunikacioStatisztika.IncFogadottJoCsomagok();

                            ReceivedPacketList.Remove(rp);
                            return rp.Packet;
                        }

                        DeviceLogger.AddLog(DeviceID, LogLevel.Communication, String.Format("Validalas sikertelen!"));
                    }
                }

                kezdoindex = ReceivedPacketList.Count;

                Thread.Sleep(1);
            }
            return null;
        }

        /// <summary>
        /// Sends one command and fills resultPacket from the reply. It returns true or throws; it
        /// never returns false. Failed attempts are retried up to MaxErrorCount + 1 tries in total,
        /// and every exception is logged here and thrown again to the caller.
        /// </summary>
        public bool CallCommand(IBasePacket outputPacket, IBasePacket resultPacket, Int32 timeout, DBDevice dbDevice, DBParancs parancs = null)
        {
            try
            {
                // The retry count starts fresh for every command.
                ErrorCounter = 0;

                //Mindig adunk uniq id-et a csomagnak
                outputPacket.PacketID = PacketId++;
                // The PacketID set above and this address are what ProjectDataValidator later
                // expects in bytes 2 and 1 of the reply. A DBParancs with Cim above 0 sends the
                // command to that address instead.
                outputPacket.Address = DeviceAddress;

                //Paranccsal kapcsolatban allo csomag.
                if (parancs != null && parancs.Cim > 0) outputPacket.Address = (byte)parancs.Cim;

                byte[] outputbyteArray = outputPacket.ToBytes();
                // The shared Validator keeps this request for all retries; because a retry resends
                // the same bytes with the same PacketID, a late answer to an earlier try is also
                // accepted.
                Validator.OutputPacket = outputbyteArray;

                while (true)
                {
                    if (!IsConnected)
                        throw new CommunicationException(String.Format("Az eszköz már nincs csatlakozva!"));

                    // A null return means the timeout passed with no matching reply; an exception
                    // from Communicate leaves the loop through the catch.
                    if (Communicate(PacketInterpreter, outputbyteArray, timeout, Validator, dbDevice, parancs) != null)
                    {
                        DeviceLogger.AddLog(DeviceID, LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", ByteDump(Validator.ResultPacket)));
                        // Validator.ResultPacket holds the payload of the packet Communicate just
                        // accepted.
                        resultPacket.FromBytes(Validator.ResultPacket);
                        ErrorCounter = 0;
                        // The reply is kept on the DBParancs as a hex string.
                        if (parancs != null) parancs.Valasz = Packets.GetHexStringFromByteArray(Validator.ResultPacket);
                        break;
                    }
                    else
                    {
                        ErrorCounter++;
                        if (ErrorCounter > MaxErrorCount)
                        {
                            DeviceLogger.AddLog(DeviceID, LogLevel.Error, String.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));
                            throw new CommunicationException(String.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter));
                        }

                        DeviceLogger.AddLog(DeviceID, LogLevel.Error, String.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));
                        // Waits longer after each miss: 1000 ms after the first, 2000 ms after the
                        // second, and so on while MaxErrorCount allows further tries.
                        Thread.Sleep(ErrorCounter * 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging happens here; callers such as _setAddress and StartProcess decide what
                // the failure means.
                LogException(ex, "CallCommand", "Hiba a parancs kikuldesekor!");
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Sends the new-format and then the old-format ID request back to back and waits for
        /// whichever answer validates first. isNew is true only when the new-format validator
        /// accepted the packet; null is returned on timeout.
        /// </summary>
        public Byte[] IDCommunicate(IInterpreter interpreter, Byte[] newID, Byte[] oldID, Int32 timeout, IDataValidator newValidator, IDataValidator oldValidator, out bool isNew)
        {
            isNew = false;

            if (!IsConnected)
                throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

            if (!Send(interpreter, newID))
                throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

            if (!Send(interpreter, oldID))
                throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

            DateTime dtT = DateTime.Now.AddMilliseconds(timeout);

            Int32 kezdoindex = ReceivedPacketList.Count;
            while (dtT > DateTime.Now)
            {
                if (!IsConnected)
                    throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

                Receive();

                for (Int32 i = kezdoindex; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket rp = ReceivedPacketList[i];

                    if (rp.Interpreter == interpreter)
                    {
                        // Each packet is tested against the new format first. The two requests
                        // differ in command code and PacketID, so each validator accepts only the
                        // answer to its own request.
                        if (newValidator.Validate(rp))
                        {
                            ReceivedPacketList.Remove(rp);
                            isNew = true;

                            _kommunikacioStatisztika.IncFogadottJoCsomagok();
                            return rp.Packet;
                        }

                        if (oldValidator.Validate(rp))
                        {
                            ReceivedPacketList.Remove(rp);

                            _kommunikacioStatisztika.IncFogadottJoCsomagok();
                            return rp.Packet;
                        }

                        DeviceLogger.AddLog(DeviceID, LogLevel.Communication, String.Format("Validalas sikertelen!"));
                    }
                }

                kezdoindex = ReceivedPacketList.Count;

                Thread.Sleep(1);
            }
            return null;
        }

        /// <summary>
        /// ID variant of CallCommand with the same retry and backoff, but with two fresh validators
        /// instead of the shared Validator. Only the result packet matching isNew is filled; the
        /// other keeps its constructed content.
        /// </summary>
        public bool IDCallCommand(IBasePacket oldIDPacket, IBasePacket newIDPacket, IBasePacket oldResultPacket, IBasePacket newResultPacket, Int32 timeout, out bool isNew)
        {
            try
            {
                ErrorCounter = 0;

                //Mindig adunk uniq id-et a csomagnak
                newIDPacket.PacketID = PacketId++;
                // The new-format request takes its PacketID first and the old-format one the next;
                // both go to the current DeviceAddress.
                newIDPacket.Address = DeviceAddress;
                oldIDPacket.PacketID = PacketId++;
                oldIDPacket.Address = DeviceAddress;

                byte[] outputNewbyteArray = newIDPacket.ToBytes();
                byte[] outputOldbyteArray = oldIDPacket.ToBytes();

                ProjectDataValidator newValidator = new ProjectDataValidator();
                newValidator.OutputPacket = outputNewbyteArray;

                ProjectDataValidator oldValidator = new ProjectDataValidator();
                oldValidator.OutputPacket = outputOldbyteArray;

                while (true)
                {
                    if (!IsConnected)
                        throw new CommunicationException(String.Format("Az eszköz már nincs csatlakozva!"));

                    // isNew comes straight from IDCommunicate and decides below which validator's
                    // ResultPacket is parsed.
                    if (IDCommunicate(PacketInterpreter, outputNewbyteArray, outputOldbyteArray, timeout, newValidator, oldValidator, out isNew) != null)
                    {
                        if (isNew)
                        {
                            DeviceLogger.AddLog(DeviceID, LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", ByteDump(newValidator.ResultPacket)));
                            newResultPacket.FromBytes(newValidator.ResultPacket);
                        }
                        else
                        {
                            DeviceLogger.AddLog(DeviceID, LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", ByteDump(oldValidator.ResultPacket)));
                            oldResultPacket.FromBytes(oldValidator.ResultPacket);
                        }

                        ErrorCounter = 0;
                        break;
                    }
                    else
                    {
                        ErrorCounter++;
                        if (ErrorCounter > MaxErrorCount)
                        {
                            DeviceLogger.AddLog(DeviceID, LogLevel.Error, String.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));
                            throw new CommunicationException(String.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter));
                        }

                        DeviceLogger.AddLog(DeviceID, LogLevel.Error, String.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));
                        Thread.Sleep(ErrorCounter * 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the same log label as CallCommand.
                LogException(ex, "CallCommand", "Hiba a parancs kikuldesekor!");
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Resynchronises the bus: sends a fixed NOP and a RESET addressed to 255, then for up to
        /// 2000 ms keeps sending a single unframed 0xC5 byte until a one-byte 0xAC packet arrives.
        /// On success an ID request with a 100 ms timeout must also answer. Returns false when no
        /// 0xAC arrives in time; a failed ID request throws from CallCommand.
        /// </summary>
        public bool ByteSyncLogic()
        {
            byte[] NOP = new Byte[3] { 0xFF, 0xFF, 0X60 };

            Send(PacketInterpreter, NOP);
            // The last byte is the low 8 bits of DateTime.Now.Ticks, so it differs between calls.
            byte[] cByteArr = new byte[13] { Command.RESET, 0xFF, 0X00, (Byte)'R', (Byte)'E', (Byte)'S', (Byte)'E', (Byte)'T', 0X00, 0x00, 0x00, 0x00, (Byte)DateTime.Now.Ticks };
            Send(PacketInterpreter, cByteArr);
            Byte[] CheckTime = new byte[1] { 0xC5 };
            DateTime CheckTimeEnd = DateTime.Now.AddMilliseconds(2000);
            Int32 kezdoindex = ReceivedPacketList.Count;
            bool IsSuccess = false;
            while (CheckTimeEnd > DateTime.Now && !IsSuccess)
            {
                // Goes through the raw Send overload, so this byte is neither framed by an
                // interpreter nor counted in the statistics.
                Send(CheckTime);
                Thread.Sleep(10);
                if (!Receive())
                    throw new Exception("Csomag fogadasa sikertelen! Az eszkoz mar nincs csatlakozva!");

                for (Int32 i = kezdoindex; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket rp = ReceivedPacketList[i];
                    // The one-byte reply is not a framed packet, so only the interpreter named
                    // "Any" yields it.
                    if (rp.Interpreter.Name == "Any")
                    {
                        if (rp.Packet.Length == 1)
                        {
                            if (rp.Packet[0] == 0xAC)
                            {
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Megjött a 0xAC válasz"));
                                IsSuccess = true;
                            }
                        }
                    }
                }

                kezdoindex = ReceivedPacketList.Count;

                Thread.Sleep(1);
            }

            if (IsSuccess)
            {
                // The ID request is sent to 255; the finally block puts back the previous address
                // even if _getID throws.
                byte savedAddress = DeviceAddress;
                DeviceAddress = 255;
                try
                {
                    IDPacket Idpacket = new IDPacket();
                    IsSuccess = _getID(Idpacket, 100);
                }
                finally
                {
                    DeviceAddress = savedAddress;
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// Resets the unit at deviceAddress, waits 500 ms, then for 2000 ms resends a
        /// SET_ADDRESS_ESZKOZ_TIPUSSAL packet to 255 every 150 ms, carrying deviceAddress,
        /// eszkozTipus and gyariSzam. Success is a reply whose first byte is the request's first
        /// byte plus 1 and whose second byte matches. Errors are logged and give false.
        /// </summary>
        public bool _AddrSyncLogic(byte deviceAddress, UInt16 eszkozTipus, UInt32 gyariSzam)
        {
            byte[] NOP = new Byte[3] { 0xFF, 0xFF, 0X60 };

            Send(PacketInterpreter, NOP);

            bool IsSuccess = false;
            // From here on DeviceAddress is deviceAddress, and that is the value the finally block
            // restores, not the one in place before the call.
            DeviceAddress = deviceAddress;
            byte[] cByteArr = new byte[13] { Command.RESET, DeviceAddress, 0X00, (Byte)'R', (Byte)'E', (Byte)'S', (Byte)'E', (Byte)'T', 0X00, 0x00, 0x00, 0x00, (Byte)DateTime.Now.Ticks };
            Send(PacketInterpreter, cByteArr);
            System.Threading.Thread.Sleep(500);
            byte originaladdress = DeviceAddress;

            try
            {
                DeviceAddress = 255;

                // The packet is built for address 255 while the address to assign travels in its
                // data as originaladdress.
                BasePacketWithData pcAddress = new BasePacketWithData(Command.SET_ADDRESS_ESZKOZ_TIPUSSAL, (byte)255, new PacketDeviceAddressEszkozTipus(originaladdress, (ushort)eszkozTipus, gyariSzam));

                byte[] raddr = pcAddress.ToBytes();
                DateTime TimeOutTime = DateTime.Now.AddMilliseconds(2000);
                DateTime wTime = DateTime.MinValue;

                int kezdoindex = ReceivedPacketList.Count;
                // The loop condition checks only the deadline, so the method returns only after
                // the full 2000 ms window, even when a match came early.
                while (TimeOutTime > DateTime.Now)
                {
                    // wTime starts at MinValue, so the first send happens on the first pass; later
                    // ones follow 150 ms apart.
                    if (wTime < DateTime.Now)
                    {
                        Send(PacketInterpreter, pcAddress.ToBytes());
                        wTime = DateTime.Now.AddMilliseconds(150);
                    }

                    if (!IsConnected)
                        throw new CommunicationException(String.Format("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));

                    Receive();

                    for (int i = kezdoindex; i < ReceivedPacketList.Count; i++)
                    {
                        ReceivedPacket rp = ReceivedPacketList[i];
                        if (rp.Interpreter == PacketInterpreter)
                        {
                            // Reply byte 0 is widened to int before subtracting 1, so a reply
                            // starting with 0 gives -1 and never matches.
                            if ((raddr[0] == rp.Packet[0] - 1) && ((raddr[1] == rp.Packet[1])))
                            {
                                ReceivedPacketList.Remove(rp);
                                IsSuccess = true;
                                // Leaves only the scan of this pass; IsSuccess stays true for the
                                // rest of the window.
                                break;
                            }
                        }
                    }

                    kezdoindex = ReceivedPacketList.Count;

                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_AddrSyncLogic", "");
            }
            finally
            {
                DeviceAddress = originaladdress;
            }

            return IsSuccess;
        }

        /// <summary>
        /// Runs before StartProcess. Each entry of Server.DeviceCollection is cast to ProjectDevice
        /// by the foreach, so an entry of another type throws InvalidCastException. The layer's
        /// PacketTimeOut is set to 10000.
        /// </summary>
        public override void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer)
        {
            base.Init(server, lowLevelLayer);

            foreach (ProjectDevice device in Server.DeviceCollection)
            {
                this._listDevices.Add(device);
            }

            LowLevelLayer.PacketTimeOut = 10000;
        }

        /// <summary>
        /// Starts the line. On a TCP_IP csatorna it identifies the unit and finds its record;
        /// otherwise it takes every record of the csatorna. Records of DBCsatorna.BARMELY are added
        /// too, each record is addressed and created, and the children start only at the end. Any
        /// failure that reaches the outer catch is logged and disconnects the line.
        /// </summary>
        protected override void StartProcess()
        {
            try
            {
                bool IsNew = false;

                if (_csatorna.Tipus == CsatornaTipus.TCP_IP)
                {
                    // ID requests on TCP_IP go to address 1; once the unit is known, DeviceAddress
                    // goes back to 255.
                    DeviceAddress = 1;
                    // The return value is not used: a failed ID exchange throws from IDCallCommand
                    // into the outer catch.
                    _getIDNew(_idPacket, _idPacketNew, out IsNew);
                    //Csak a régi id packettel nem csatlakozott még senki
                    if(IsNew) GyariSzam = _idPacketNew.GyariSzam; else GyariSzam = _idPacket.GyariSzam;
                    // A GyariSzam of 0 in the reply gets no further handling: after 2000 ms the
                    // line is disconnected.
                    if (GyariSzam == 0)
                    {
                        Program.Logger.AddLog(GyariSzam.ToString(), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                        DeviceLogger.AddLog(GyariSzam.ToString(), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                        Thread.Sleep(2000);
                        Disconnect();
                        return;
                    }
                    DeviceAddress = 255;
                    // On TCP_IP the DeviceID is the GyariSzam as text; other types of csatorna use
                    // the csatorna's ToString below.
                    DeviceID = String.Format("{0}", GyariSzam.ToString());
                }


                // Each ProjectDevice opens its own database connection; if it fails, the line
                // waits 1000 ms and disconnects.
                _dm = new DM(DeviceLogger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DBPort);
                if (_dm.ConnectDatabase("<DB_USER>", "<DB_PASSWORD>"))
                    DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("ADATBAZIS KAPCSOLAT LETREJOTT."));
                else
                {
                    DeviceLogger.AddLog(DeviceID, LogLevel.Error, String.Format("NEM SIKERULT CSATLAKOZNI AZ ADATBAZISHOZ! "));
                    Program.Logger.AddLog(DeviceID, LogLevel.Error, String.Format("NEM SIKERULT CSATLAKOZNI AZ ADATBAZISHOZ! "));
                    Thread.Sleep(1000);
                    Disconnect();
                    return;
                }


                IRepositoryInfo repoInfo = new RepositoryInfo(_dm);
                _repoCsatorna = new CsatornaRepository(repoInfo);
                _repoEszkoz = new EszkozRepository(repoInfo);
                _repoParancs = new ParancsRepository(repoInfo);
                _repoTablaVerzio = new TablaVerzioRepository(repoInfo);

                TablaVerzio = _repoTablaVerzio.TablaVerziokLekerdezes();

                Dictionary<UInt32, DBDevice> dictDevices = new Dictionary<UInt32, DBDevice>();

                //Megnézzük, hogy melyik eszközök csatlakoztak a csatornára
                //Kapcsolatot építünk ki velük
                //Amépíthetünk azok belépnek az eszközök listájába

                if (_csatorna.Tipus == CsatornaTipus.TCP_IP)
                {
                    DBDevice device;
                    Int32 connectedDeviceCnt = 0;
                    // The old-format lookup reports through connectedDeviceCnt how many records
                    // matched; the new-format one leaves it at 0, so a null result then always
                    // logs the not-found message.
                    if (IsNew) device = _repoEszkoz.EszkozLekerdezesNew(_idPacketNew); else device = _repoEszkoz.EszkozLekerdezes(_idPacket, out connectedDeviceCnt);
                    if (device == null)
                    {
                        string T = "";
                        if (IsNew) T = _idPacketNew.ToString(); else T = _idPacket.ToString();

                        // More than one match means the same ID appears in several records; either
                        // way no record is used and the line disconnects after 2000 ms.
                        if (connectedDeviceCnt > 1)
                        {
                            String terror = String.Format("Az eszköz {0}-szor szerepel az adatbázisban! Azonosító: {1}", connectedDeviceCnt, T);
                            DeviceLogger.AddLog(DeviceID, LogLevel.Error, terror);
                            Program.Logger.AddLog(DeviceID, LogLevel.Error, terror);
                        }
                        else
                        {
                            DeviceLogger.AddLog(DeviceID, LogLevel.Error, String.Format("Az eszköz nem szerepel az adatbázisban! Azonosító: {0}", T));
                            Program.Logger.AddLog(DeviceID, LogLevel.Error, String.Format("Az eszköz nem szerepel az adatbázisban! Azonosító: {0}", T));
                        }
                        Thread.Sleep(2000);
                        Disconnect();
                        return;
                    }

                    // Stored under the lock so other ProjectDevice threads can compare against it
                    // in their own duplicate check.
                    EszkozRekordId = device.Id;

                    //Beállított Id-jű eszköz ellenőrzése
                    foreach (var item in _listDevices)
                    {
                        // If another ProjectDevice already serves this record, that one is
                        // disconnected and its thread joined before this line goes on, so the unit
                        // is driven from one thread only. Clearing the list requires the break,
                        // because a List cannot change while it is being enumerated.
                        if (((ProjectDevice)item).EszkozRekordId == EszkozRekordId)
                        {
                            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Az eszköz újra csatlakozott ezért a régi szálat meg kell szüntetni! Eszköz Id: {0}, Gyári szám: {1}", EszkozRekordId, GyariSzam));
                            ((ProjectDevice)item).Disconnect();
                            item.Thread.Join();
                            _listDevices.Clear();
                            break;
                        }
                    }

                    // The record is read again after any older thread for it has stopped.
                    if (IsNew) device = _repoEszkoz.EszkozLekerdezesNew(_idPacketNew); else device = _repoEszkoz.EszkozLekerdezes(_idPacket, out connectedDeviceCnt);
                    // The layer's Name is stored as the connection IP of the root record.
                    device.EszkozTelepites.CsatlakozasiIPCim = LowLevelLayer.Name;
                    DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("CSATLAKOZASI IP: {0}", device.EszkozTelepites.CsatlakozasiIPCim));
                    // The root record comes first and then its whole child tree; Dictionary.Add
                    // throws on a repeated id, which ends startup through the outer catch.
                    dictDevices.Add(device.Id, device);

                    foreach (DBDevice item in _repoEszkoz.EszkozGyerekTeljesLekerdezes(EszkozRekordId).Values)
                    {
                        dictDevices.Add(item.Id, item);
                    }
                }
                else
                {
                    // Non-TCP_IP lines take every record assigned to this csatorna and use the
                    // csatorna's text as DeviceID.
                    dictDevices = _repoCsatorna.EszkozLekerdezesCsatornahoz(_csatorna);
                    DeviceID = _csatorna.ToString();
                }

                // Records on DBCsatorna.BARMELY are addressed on this line as well as on their
                // own.
                Dictionary<UInt32, DBDevice> dictDevicesBarmely = _repoCsatorna.EszkozLekerdezesCsatornahoz(DBCsatorna.BARMELY);

                foreach (DBDevice dBDevice in dictDevices.Values)
                {
                    // Dequeue sits outside the inner try, so an empty pool throws into the outer
                    // catch and disconnects the line. Inside, a failed address set, creation or
                    // registration puts the address back and leaves a copy in DictFuggoEszkozok
                    // for later retries.
                    dBDevice.Cim = this._kioszthatoCimek.Dequeue();
                    try
                    {
                        this._setAddress(dBDevice);
                        IDevice device = ParserServer.GetEszkoz(dBDevice);
                        device.Init(this);
                        // If the id is already in DictEszkozok, Add throws and the record becomes
                        // pending with its address returned to the pool.
                        DictEszkozok.Add(dBDevice.Id, device);
                    }
                    catch (Exception ex)
                    {
                        this._kioszthatoCimek.Enqueue(dBDevice.Cim);
                        LogException(ex, "Cím kiosztás", String.Format("Cím kiosztása sikertelen. Gyári szám: {0}; Cím: {1}", dBDevice.GyariSzam, dBDevice.Cim));
                        if (!DictFuggoEszkozok.ContainsKey(dBDevice.Id)) DictFuggoEszkozok.Add(dBDevice.Id, dBDevice.Copy());
                    }
                }

                foreach (DBDevice dBDevice in dictDevicesBarmely.Values)
                {
                    // Same handling as the loop above, applied to the DBCsatorna.BARMELY records.
                    dBDevice.Cim = this._kioszthatoCimek.Dequeue();
                    try
                    {
                        this._setAddress(dBDevice);
                        IDevice device = ParserServer.GetEszkoz(dBDevice);
                        device.Init(this);
                        DictEszkozok.Add(dBDevice.Id, device);
                    }
                    catch (Exception ex)
                    {
                        this._kioszthatoCimek.Enqueue(dBDevice.Cim);
                        LogException(ex, "Cím kiosztás", String.Format("Cím kiosztása sikertelen. Gyári szám: {0}; Cím: {1}", dBDevice.GyariSzam, dBDevice.Cim));
                        if (!DictFuggoEszkozok.ContainsKey(dBDevice.Id)) DictFuggoEszkozok.Add(dBDevice.Id, dBDevice.Copy());
                    }
                }

                // Children start only after every record has been tried, so no child runs while
                // the others are still being addressed.
                foreach (uint id in DictEszkozok.Keys)
                {
                    DictEszkozok[id].StartProcessBase();
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "DeviceStartProcess", "A Project Device hibat eszlelt!");
                Disconnect();
            }
        }

        /// <summary>
        /// One pass of the main loop: drives each connected child, retires disconnected ones, then
        /// tries the pending ones. Errors are logged and the pass ends; the 100 ms sleep paces
        /// successive passes.
        /// </summary>
        protected override void DeviceMainProcess()
        {
            try
            {
                _disconnectedDevices.Clear();
                foreach (uint id in DictEszkozok.Keys)
                {
                    if (DictEszkozok[id].IsConnected)
                        DictEszkozok[id].MainProcess();
                    else
                    {
                        // A disconnected child gives back its address, is ended and returns to
                        // DictFuggoEszkozok as a copy of its record. If that id is already
                        // pending, Add throws and the catch below ends the pass.
                        _kioszthatoCimek.Enqueue(DictEszkozok[id].DBDevice.Cim);
                        DictEszkozok[id].EndProcessBase();
                        DictFuggoEszkozok.Add(id, DictEszkozok[id].DBDevice.Copy());
                        _disconnectedDevices.Add(id);
                        String TS = String.Format("ESZKOZ LECSATLAKOZOTT; GYÁRI SZÁM: {0}, Név: {1}", DictEszkozok[id].DBDevice.GyariSzam, DictEszkozok[id].DBDevice.Nev);
                        Program.Logger.AddLog(LogLevel.Information, TS);
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, TS);
                    }
                }

                // Removal waits until enumeration of DictEszkozok.Keys is over, because changing a
                // Dictionary during enumeration throws.
                foreach (uint id in _disconnectedDevices)
                {
                    if (DictEszkozok.ContainsKey(id))
                        DictEszkozok.Remove(id);
                }

                // The logger is reset to the server logger on every pass, and the database logger
                // follows it.
                DeviceLogger = Server.ServerLogger;
                _dm.DatabaseLogger = DeviceLogger;

                // Runs at most as often as _dtFuggoEszkozCimzeseLogic allows.
                _fuggoEszkozCimzese();
            }
            catch (Exception ex)
            {
                LogException(ex, "Main Process", "A Project Device hibat eszlelt!");
            }

            Thread.Sleep(100);
        }

        /// <summary>
        /// Handles one queued request on the device thread. Most cases only set a flag on the
        /// running child for each listed id; the list-refresh cases reconcile DictEszkozok and
        /// DictFuggoEszkozok with the database. OnAnswerReceived is called in the finally block, so
        /// the requester hears back even when the case throws.
        /// </summary>
        protected override void DeviceSendedPacketListProcess(CommunicationPacket cp)
        {
            try
            {
                base.DeviceSendedPacketListProcess(cp);

                switch (cp.RequestPacketType)
                {

                    case PacketType.IDRequestPacket:
                        cp.ResponsePacketType = PacketType.IDResponsePacket;
                        IDPacket idRequestPacket = new IDPacket();
                        BasePacketWithData bp = new BasePacketWithData(idRequestPacket);
                        // The request is the BasePacket(18) queued by GetID, and the reply is
                        // parsed into a fresh IDPacket.
                        CallCommand((BasePacket)cp.RequestPacket, bp, this.Timeout);
                        cp.ResponsePacket = bp;
                        cp.IsCommunicationSucces = true;
                        break;
                    // A status request sets neither a response nor IsCommunicationSucces here.
                    case PacketType.StatusRequestPacket:
                        break;
                    case PacketType.SendCustomDataRequestPacket:
                        cp.ResponsePacketType = PacketType.SendCustomDataResponsePacket;
                        List<byte> list = new List<byte>();
                        // The reply bytes are collected into list, which becomes the response.
                        _sendCustomData((byte[])cp.RequestPacket, list);
                        cp.ResponsePacket = list;
                        cp.IsCommunicationSucces = true;
                        break;
                    // Only ids running in DictEszkozok get the flag; pending or unknown ids are
                    // passed over. The next two cases follow the same rule with their own flags.
                    case PacketType.BeallitasFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Beallitas frissites"));
                        cp.ResponsePacketType = PacketType.BeallitasFrissitesResponsePacket;
                        List<uint> beallitasFrissitesEszkozIdlist = (List<uint>)cp.RequestPacket;
                        foreach (uint eszkozId in beallitasFrissitesEszkozIdlist)
                        {
                            if (DictEszkozok.ContainsKey(eszkozId))
                            {
                                DictEszkozok[eszkozId].IsUjBeallitas = true;
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Új beállítás változó beállítva. Eszköz Id:{0}", eszkozId));
                            }
                        }
                        cp.IsCommunicationSucces = true;
                        break;

                    case PacketType.BeallitasPCFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Beallitas PC frissites"));
                        cp.ResponsePacketType = PacketType.BeallitasPCFrissitesResponsePacket;
                        List<uint> BeallitasPCFrissitesEszkozIdlist = (List<uint>)cp.RequestPacket;
                        foreach (uint eszkozId in BeallitasPCFrissitesEszkozIdlist)
                        {
                            if (DictEszkozok.ContainsKey(eszkozId))
                            {
                                DictEszkozok[eszkozId].IsUjBeallitasPC = true;
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Új PC beállítás változó beállítva. Eszköz Id:{0}", eszkozId));
                            }
                        }
                        cp.IsCommunicationSucces = true;
                        break;

                    case PacketType.BeallitasDinamikusFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Beallitas dinamikus frissites"));
                        cp.ResponsePacketType = PacketType.BeallitasDinamikusFrissitesResponsePacket;
                        List<uint> beallitasDinamikusFrissitesEszkozIdlist = (List<uint>)cp.RequestPacket;
                        foreach (uint eszkozId in beallitasDinamikusFrissitesEszkozIdlist)
                        {
                            if (DictEszkozok.ContainsKey(eszkozId))
                            {
                                DictEszkozok[eszkozId].IsUjDinamikusBeallitas = true;
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Új dinamikus beállítás változó beállítva. Eszköz Id:{0}", eszkozId));
                            }
                        }
                        cp.IsCommunicationSucces = true;
                        break;

                    // A running child is flagged as refreshed; a pending one has its stored copy
                    // replaced by a copy of the new record; ids in neither dictionary are ignored.
                    case PacketType.EszkozFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Eszköz frissites"));
                        cp.ResponsePacketType = PacketType.EszkozFrissitesResponsePacket;
                        List<DBDevice> eszkozFrissitesDevicelist = (List<DBDevice>)cp.RequestPacket;
                        foreach (DBDevice device in eszkozFrissitesDevicelist)
                        {
                            if (DictEszkozok.ContainsKey(device.Id))
                            {
                                DictEszkozok[device.Id].IsDBDeviceRefreshed = true;
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszköz frissítés változó beállítva. Eszköz Id:{0}", device.Id));
                            }
                            else
                            {
                                if (DictFuggoEszkozok.ContainsKey(device.Id))
                                {
                                    DictFuggoEszkozok[device.Id] = device.Copy();
                                }
                            }
                        }
                        cp.IsCommunicationSucces = true;
                        break;
                    case PacketType.ParancsFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Parancs frissites"));
                        cp.ResponsePacketType = PacketType.ParancsFrissitesResponsePacket;
                        List<uint> eszkozIdList = (List<uint>)cp.RequestPacket;
                        foreach (uint eszkozId in eszkozIdList)
                        {
                            if (DictEszkozok.ContainsKey(eszkozId))
                            {
                                DictEszkozok[eszkozId].IsUjParancs = true;
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Új parancs változó beállítva. Eszköz Id:{0}", eszkozId));
                            }
                        }
                        cp.IsCommunicationSucces = true;
                        break;
                    // The child is found through the Eszkoz of each DBStruktura rather than
                    // through a list of ids.
                    case PacketType.StrukturaFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Struktúra frissites"));
                        cp.ResponsePacketType = PacketType.StrukturaFrissitesResponsePacket;
                        List<DBStruktura> structList = (List<DBStruktura>)cp.RequestPacket;
                        foreach (DBStruktura dBStruktura in structList)
                        {
                            if (DictEszkozok.ContainsKey(dBStruktura.Eszkoz.Id))
                            {
                                DictEszkozok[dBStruktura.Eszkoz.Id].IsUjStruktura = true;
                                DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Új struktúra változó beállítva. Eszköz Id:{0}", dBStruktura.Eszkoz.Id));
                            }
                        }
                        cp.IsCommunicationSucces = true;
                        break;
                    // Reconciles with the database. Ids in the current set (root plus child tree
                    // on TCP_IP, otherwise the csatorna's records) that are neither running nor
                    // pending become pending; running or pending ids found neither there nor on
                    // DBCsatorna.BARMELY are dropped. Example: running {5, 7}, pending {9},
                    // database {5, 9, 11}, BARMELY empty: 11 becomes pending, 7 is ended and gives
                    // back its address, 5 and 9 stay.
                    case PacketType.DeviceListRefreshRequestPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("PD DeviceSendedPacketListProcess >> Eszköz lista frissites"));
                        cp.ResponsePacketType = PacketType.DeviceListRefreshResponsePacket;
                        Dictionary<UInt32, DBDevice> devicesDictEszkoz = new Dictionary<UInt32, DBDevice>();

                        if (_csatorna.Tipus == CsatornaTipus.TCP_IP)
                        {
                            DBDevice rootDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                            devicesDictEszkoz = _repoEszkoz.EszkozGyerekTeljesLekerdezes(EszkozRekordId);
                            // On TCP_IP the root record is added when the child tree does not
                            // contain it.
                            if (!devicesDictEszkoz.ContainsKey(rootDevice.Id)) devicesDictEszkoz.Add(rootDevice.Id, rootDevice);
                        }
                        else
                            devicesDictEszkoz = _repoCsatorna.EszkozLekerdezesCsatornahoz(_csatorna);

                        Dictionary<UInt32, DBDevice> devicesDictBarmely = _repoCsatorna.EszkozLekerdezesCsatornahoz(DBCsatorna.BARMELY);

                        foreach (UInt32 id in devicesDictEszkoz.Keys)
                        {
                            if (!DictEszkozok.ContainsKey(id) && !DictFuggoEszkozok.ContainsKey(id))
                            {
                                DictFuggoEszkozok.Add(id, devicesDictEszkoz[id].Copy());
                                DeviceLogger.AddLog(DeviceID, LogLevel.Debug, String.Format("Függő eszközökhöz adva, eszközId: {0}", id));
                            }
                        }

                        // Ids to drop are collected first and removed in a second loop, because a
                        // Dictionary cannot change while it is being enumerated.
                        List<UInt32> EszkozIdList = new List<uint>();

                        foreach (UInt32 id in DictEszkozok.Keys)
                        {
                            if (!devicesDictEszkoz.ContainsKey(id) && !devicesDictBarmely.ContainsKey(id))
                            {
                                EszkozIdList.Add(id);
                            }
                        }

                        foreach (UInt32 id in EszkozIdList)
                        {
                            // A dropped child returns its address to the pool and is ended before
                            // it leaves the dictionary.
                            _kioszthatoCimek.Enqueue(DictEszkozok[id].DBDevice.Cim);
                            DictEszkozok[id].EndProcessBase();
                            DictEszkozok.Remove(id);
                            DeviceLogger.AddLog(DeviceID, LogLevel.Debug, String.Format("Eszköz listából kivéve, eszközId: {0}", id));
                        }

                        EszkozIdList.Clear();
                        foreach (UInt32 id in DictFuggoEszkozok.Keys)
                        {
                            if (!devicesDictEszkoz.ContainsKey(id) && !devicesDictBarmely.ContainsKey(id))
                            {
                                EszkozIdList.Add(id);
                                DeviceLogger.AddLog(DeviceID, LogLevel.Debug, String.Format("Függő eszközökből kivéve, eszközId: {0}", id));
                            }
                        }

                        foreach (UInt32 id in EszkozIdList)
                        {
                            DictFuggoEszkozok.Remove(id);
                        }
                        EszkozIdList.Clear();

                        cp.IsCommunicationSucces = true;

                        break;
                    // Adds the records handed in to the pending set when they are neither running
                    // nor pending, then drops pending ids found neither among those records nor in
                    // this line's own set. Running children are left untouched.
                    case PacketType.NewDeviceRequestPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format(" DeviceSendedPacketListProcess >> Új eszköz frissites"));
                        cp.ResponsePacketType = PacketType.NewDeviceResponsePacket;
                        Dictionary<UInt32, DBDevice> devicesDictNewEszkoz = (Dictionary<UInt32, DBDevice>)cp.RequestPacket;

                        Dictionary<UInt32, DBDevice> devicesDictBarmelyEszkoz = new Dictionary<UInt32, DBDevice>();

                        if (_csatorna.Tipus == CsatornaTipus.TCP_IP)
                        {
                            DBDevice rootDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                            devicesDictBarmelyEszkoz = _repoEszkoz.EszkozGyerekTeljesLekerdezes(EszkozRekordId);
                            if (!devicesDictBarmelyEszkoz.ContainsKey(rootDevice.Id)) devicesDictBarmelyEszkoz.Add(rootDevice.Id, rootDevice);
                        }
                        else
                            devicesDictBarmelyEszkoz = _repoCsatorna.EszkozLekerdezesCsatornahoz(_csatorna);

                        // Only ids in neither dictionary are added, so a record that is already
                        // running or pending keeps its existing entry.
                        foreach (UInt32 id in devicesDictNewEszkoz.Keys)
                        {
                            if (!DictEszkozok.ContainsKey(id) && !DictFuggoEszkozok.ContainsKey(id))
                            {
                                DictFuggoEszkozok.Add(id, devicesDictNewEszkoz[id].Copy());
                                DeviceLogger.AddLog(DeviceID, LogLevel.Debug, String.Format("Függő eszközökhöz adva, eszközId: {0}", id));
                            }
                        }

                        List<UInt32> EszkozIdListBarmely = new List<uint>();

                        foreach (UInt32 id in DictFuggoEszkozok.Keys)
                        {
                            if (!devicesDictNewEszkoz.ContainsKey(id) && !devicesDictBarmelyEszkoz.ContainsKey(id))
                            {
                                EszkozIdListBarmely.Add(id);
                                DeviceLogger.AddLog(DeviceID, LogLevel.Debug, String.Format("Függő eszközökből kivéve, eszközId: {0}", id));
                            }
                        }

                        foreach (UInt32 id in EszkozIdListBarmely)
                        {
                            DictFuggoEszkozok.Remove(id);
                        }
                        EszkozIdListBarmely.Clear();

                        cp.IsCommunicationSucces = true;

                        break;
                    // The stored table versions are refreshed only when they differ; this case
                    // does not set IsCommunicationSucces.
                    case PacketType.TablaVerzioFrissitesRequesPacket:
                        DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("DeviceSendedPacketListProcess >> Tábla verzió frissites"));
                        cp.ResponsePacketType = PacketType.TablaVerzioFrissitesResponsePacket;
                        DBTablaVerzio tv = (DBTablaVerzio)cp.RequestPacket;
                        if(!TablaVerzio.Equals(tv)) TablaVerzio.Refresh(tv);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "DeviceSendedPacketListProcess", "A Project Device hibat eszlelt!");
            }
            finally
            {
                OnAnswerReceived(cp);
            }
        }

        /// <summary>
        /// Counts every asynchronous packet by the interpreter that parsed it, then hands each
        /// framed packet to the first child whose Cim equals the packet's second byte. Packets from
        /// AnyPacketInterpreter, packets shorter than 2 bytes and packets with no matching Cim are
        /// not passed on.
        /// </summary>
        protected override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            try
            {
                if (rp.Interpreter is SLDAXEPacketInterpreter)
                {
                    _kommunikacioStatisztika.IncFogadottJoCsomagok();
                }
                else if (rp.Interpreter is SL2DAXEPacketInterpreter)
                {
                    _kommunikacioStatisztika.IncFogadottJoCsomagok();
                }
                else if (rp.Interpreter is AnyPacketInterpreter)
                {
                    _kommunikacioStatisztika.IncFogadottRosszCsomagok();
                }

                if (!(rp.Interpreter is AnyPacketInterpreter))
                {
                    if (rp.Packet.Length > 1)
                    {
                        // Byte 1 is the address, the same position ProjectDataValidator checks.
                        Byte address = rp.Packet[1];

                        foreach (IDevice device in DictEszkozok.Values)
                        {
                            if (device.DBDevice.Cim == address)
                            {
                                device.DeviceReceivedPacketListProcessBase(rp);
                                return;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                LogException(ex, "DeviceReceivedPacketListProcess", String.Format("Hiba az aszinkron csomag feldolgozásakor >> PacketWithFrame: {0}", Packets.ByteDump(rp.PacketWithFrame)));
            }
        }

        /// <summary>
        /// Ends every child and then drops the shared state. If one child throws, the rest of the
        /// loop is skipped and the error is logged with the server logger. The fields set to null
        /// here are not usable afterwards.
        /// </summary>
        protected override void EndProcess()
        {
            try
            {
                foreach (uint id in DictEszkozok.Keys)
                {
                    DictEszkozok[id].EndProcessBase();
                }
            }
            catch (Exception ex)
            {
                DeviceLogger = Server.ServerLogger;
                LogException(ex, "EndProcess", "Hiba az end processben!");
            }

            _dm = null;
            _listDevices = null;
            _form = null;
            this._kioszthatoCimek.Clear();
            this._kioszthatoCimek = null;
            DictEszkozok.Clear();
            DictEszkozok = null;
            DictFuggoEszkozok.Clear();
            DictFuggoEszkozok = null;
            _disconnectedDevices.Clear();
            _disconnectedDevices = null;
        }

        /// <summary>
        /// Tries to address every pending record once per run. Each success is created, registered,
        /// removed from the pending set and started; each failure returns its address. The next run
        /// is 1 minute later while any child is running, otherwise 1 second later.
        /// </summary>
        protected virtual void _fuggoEszkozCimzese()
        {
            if (_dtFuggoEszkozCimzeseLogic < DateTime.Now)
            {
                //Maximalizáljuk a paraméterezhető címek számát 1-re, mert mo csak egyenként adjunk
                //A parancs műveletedigi hibákat enged az eszközre való küldéskor, ezért nem lehet több próbálkozás esetében
                this.DeviceAddress = 255;
                this.MaxErrorCount = 1;


                List<UInt32> idList = new List<UInt32>();

                foreach (DBDevice device in DictFuggoEszkozok.Values)
                {
                    // Dequeue is outside the inner try; an empty pool throws into the catch of
                    // DeviceMainProcess and ends that pass.
                    device.Cim = this._kioszthatoCimek.Dequeue();
                    try
                    {
                        this._setAddress(device);
                        // The id is recorded as soon as addressing succeeds, so it leaves the
                        // pending set even if creating or registering the child then throws.
                        idList.Add(device.Id);
                        IDevice newDevice = ParserServer.GetEszkoz(device);
                        newDevice.Init(this);
                        DictEszkozok.Add(device.Id, newDevice);
                    }
                    catch (Exception ex)
                    {
                        this._kioszthatoCimek.Enqueue(device.Cim);
                        LogException(ex, "Cím kiosztás", String.Format("Cím kiosztása sikertelen. Gyári szám: {0}; Cím: {1}", device.GyariSzam, device.Cim));
                        if (!DictFuggoEszkozok.ContainsKey(device.Id)) DictFuggoEszkozok.Add(device.Id, device.Copy());
                    }
                }

                // Pending entries are removed only after the loop over DictFuggoEszkozok.Values
                // has ended, since the dictionary cannot change during enumeration.
                foreach (UInt32 id in idList)
                {
                    DictFuggoEszkozok.Remove(id);
                    if (DictEszkozok.ContainsKey(id)) DictEszkozok[id].StartProcessBase();
                }

                // Example: with three children running the next try is one minute away; with none
                // running it is one second away.
                if (DictEszkozok.Count > 0)
                    _dtFuggoEszkozCimzeseLogic = DateTime.Now.AddMinutes(1);
                else
                    _dtFuggoEszkozCimzeseLogic = DateTime.Now.AddSeconds(1);
            }
        }

        /// <summary>
        /// Removes every buffered packet whose first byte equals command. It walks a copy of
        /// ReceivedPacketList so removals do not disturb the enumeration, and it skips empty
        /// packets.
        /// </summary>
        public void _clearReceivedPacketList(Byte command)
        {
            if (ReceivedPacketList.Count > 0)
            {
                ReceivedPacket[] array = new ReceivedPacket[ReceivedPacketList.Count];
                ReceivedPacketList.CopyTo(array, 0);

                foreach (ReceivedPacket rp in array)
                {
                    if (rp.Packet.Length > 0)
                    {
                        if (rp.Packet[0] == command)
                        {
                            ReceivedPacketList.Remove(rp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The request queue methods below only enqueue; DeviceSendedPacketListProcess carries out
        /// the work later on the device thread.
        /// </summary>
        public void CsatornaEszkozokFrissites()
        {
            _putPacketIntoQueue(new CommunicationPacket(null, null, PacketType.DeviceListRefreshRequestPacket));
        }

        /// <summary>
        /// The dictionary handed in is used by the NewDeviceRequestPacket case as the set of
        /// records to add.
        /// </summary>
        public void BarmelyCsatornaEszkozokFrissites(Dictionary<UInt32, DBDevice> devices)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, devices, PacketType.NewDeviceRequestPacket));
        }

        public void TablaVerzioFrissites(DBTablaVerzio tv)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, tv, PacketType.TablaVerzioFrissitesRequesPacket));
        }

        public void BeallitasFrissites(List<uint> listEszkozId)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, listEszkozId, PacketType.BeallitasFrissitesRequesPacket));
        }

        public void BeallitasPCFrissites(List<uint> listEszkozId)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, listEszkozId, PacketType.BeallitasPCFrissitesRequesPacket));
        }

        public void BeallitasDinamikusFrissites(List<uint> listEszkozId)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, listEszkozId, PacketType.BeallitasDinamikusFrissitesRequesPacket));
        }

        public void EszkozFrissites(List<DBDevice> listEszkoz)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, listEszkoz, PacketType.EszkozFrissitesRequesPacket));
        }

        public void ParancsFrissites(List<uint> listEszkozId)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, listEszkozId, PacketType.ParancsFrissitesRequesPacket));
        }

        public void StrukturaFrissites(List<DBStruktura> listStruktura)
        {
            _putPacketIntoQueue(new CommunicationPacket(null, listStruktura, PacketType.StrukturaFrissitesRequesPacket));
        }

        /// <summary>
        /// Queues the same BasePacket(18) ID request that _getID sends directly.
        /// </summary>
        public void GetID(Object sender)
        {
            _putPacketIntoQueue(new CommunicationPacket(sender, new BasePacket(18), PacketType.IDRequestPacket));
        }

        /// <summary>
        /// Adds straight to SendedPacketList instead of going through _putPacketIntoQueue.
        /// </summary>
        public void SendCustomData(Object sender, Byte[] customData)
        {
            SendedPacketList.Add(new CommunicationPacket(sender, customData, PacketType.SendCustomDataRequestPacket));
        }

        /// <summary>
        /// Returns false when the request is refused by _putPacketIntoQueueLimited.
        /// </summary>
        public bool GetStatus(Object sender)
        {
            return _putPacketIntoQueueLimited(new CommunicationPacket(sender, new BasePacket(Command.STATUS), PacketType.StatusRequestPacket));
        }

        /// <summary>
        /// NEM BÍZZA RÁ SENKI. NEM SZABAD HASZNÁLNI!!
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool SetFirmwareVersion(byte version)
        {
            return _putPacketIntoQueueLimited(new CommunicationPacket(null, version, PacketType.FirmwareVersionRequestPacket));
        }

        /// <summary>
        /// Refuses when disconnected, when there is no SendedPacketList, or when more than 100
        /// requests wait; with 101 waiting the request is dropped.
        /// </summary>
        private bool _putPacketIntoQueueLimited(CommunicationPacket cp)
        {
            if (!IsConnected) return false;
            if (SendedPacketList == null) return false;
            if (SendedPacketList.Count > 100) return false;//MAX_COMMUNICATION_PACKET_COUNT
            return _putPacketIntoQueue(cp);
        }

        /// <summary>
        /// Sets the bus address of one record and reports each state change to _form. A type id
        /// equal to ZonaVezerloDeviceType.ID, or above 9 and not KullancsDeviceType.ID_RS485, gets
        /// SET_ADDRESS_ESZKOZ_TIPUSSAL; any other non-virtual type gets plain SET_ADDRESS. For
        /// example, id 12 that is neither of those takes the first path, and id 5 that is not the
        /// ZonaVezerlo id takes the second. Failures mark CimzesSikertelen and are thrown again.
        /// </summary>
        public bool _setAddress(DBDevice device)
        {
            device.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.CimzesFolyamatban);
            _form.AddEszkozTelepites(device.EszkozTelepites);
            bool ret = false;
            try
            {
                // A virtual device (ParkolohelyFigyelo) is on no bus: it has no address to set and
                // no command to answer, so it is taken as addressed.
                if (Parser.CheckIsVirtualDevice(device.EszkozTipus.Id))
                    ret = true;
                else if ((device.EszkozTipus.Id == ZonaVezerloDeviceType.ID) || (device.EszkozTipus.Id > 9) && (device.EszkozTipus.Id != KullancsDeviceType.ID_RS485))
                {
                    DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszkoz cím beállítása. CS: {0}; Hardver: {1}; Gyári szám: {2};  CíM : {3}", device.EszkozTipus, device.HardverString, device.GyariSzam, device.Cim));
                    BasePacket responsePacket = new BasePacket();

                    // The packet is built from the whole record, so device.Cim must already hold
                    // the dequeued address.
                    ret = CallCommand(new BasePacketWithData(Command.SET_ADDRESS_ESZKOZ_TIPUSSAL, new PacketDeviceAddressEszkozTipus(device)), responsePacket, Timeout);
                }
                else
                {
                    DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszkoz cím beállítása. Hardver: {0}; Gyári szám: {1};  CíM : {2}", device.HardverString, device.GyariSzam, device.Cim));
                    BasePacket responsePacket = new BasePacket();

                    ret = CallCommand(new BasePacketWithData(Command.SET_ADDRESS, new PacketDeviceAddress(device)), responsePacket, Timeout);
                }
            }
            catch (Exception ex)
            {
                device.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.CimzesSikertelen);
                _form.AddEszkozTelepites(device.EszkozTelepites);
                throw ex;
            }
            device.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.CimzesSikeres);
            _form.AddEszkozTelepites(device.EszkozTelepites);
            return ret;
        }

        /// <summary>
        /// ID request with the line's Timeout; the reply is parsed into idPacket.
        /// </summary>
        public bool _getID(IDPacket idPacket)
        {
            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszkoz azonosito lekerdezese."));
            BasePacketWithData responsePacket = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(18), responsePacket, Timeout);
        }

        /// <summary>
        /// Same request with a caller-chosen timeout; ByteSyncLogic passes 100.
        /// </summary>
        private bool _getID(IDPacket idPacket, int timeout)
        {
            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszkoz azonosito lekerdezese."));
            BasePacketWithData responsePacket = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(18), responsePacket, timeout);
        }

        /// <summary>
        /// Sends the BasePacket(22) and BasePacket(18) ID requests together; isNew shows which
        /// reply was parsed.
        /// </summary>
        private bool _getIDNew(IDPacket idPacket, IDPacketNew idPacketNew, out bool isNew)
        {
            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszkoz azonosito lekerdezese (Új)."));
            BasePacketWithData responsePacket = new BasePacketWithData(idPacket);
            BasePacketWithData responsePacketNew = new BasePacketWithData(idPacketNew);
            return IDCallCommand(new BasePacket(18), new BasePacket(22), responsePacket, responsePacketNew, Timeout, out isNew);
        }

        /// <summary>
        /// Sends BasePacket(22) when BootLoaderHelper reads a version above 0 from the file name,
        /// otherwise BasePacket(18).
        /// </summary>
        public bool _getIDHybrid(IDPacketHybrid idPacket, FileInfo fi)
        {
            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Eszkoz azonosito lekerdezese."));
            BasePacketWithData responsePacket = new BasePacketWithData(idPacket);
            if (BootLoaderHelper.GetProjectVersionFromFileName(fi) > 0) return CallCommand(new BasePacket(22), responsePacket, Timeout);
            else return CallCommand(new BasePacket(18), responsePacket, Timeout);
        }

        protected void _sendCustomData(Byte[] customData, List<Byte> resultPacket)
        {
            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Tetszoleges adat kuldese."));
            CallCommand(customData, resultPacket, Timeout);
        }

        /// <summary>
        /// Sends PING with one data byte; the response packet is prepared to hold one byte.
        /// </summary>
        private bool _ping()
        {
            DeviceLogger.AddLog(DeviceID, LogLevel.Information, String.Format("Ping"));
            BasePacketWithDataArray pingPacket = new BasePacketWithDataArray(Command.PING, new byte[1] { 0xAF });
            BasePacketWithDataArray pongPacket = new BasePacketWithDataArray();
            pongPacket.Adatok = new byte[1];
            return CallCommand(pingPacket, pongPacket, Timeout);
        }

        /// <summary>
        /// Accepts a reply of at least 3 bytes whose byte 0 is the request's command plus 1 and
        /// whose bytes 1 and 2 equal the request's address and PacketID. Example: request command
        /// 18, address 255, PacketID 7 is matched by a reply beginning 19, 255, 7.
        /// </summary>
        public class ProjectDataValidator : IDataValidator
        {
            private Byte[] _OutputPacket;
            public Byte[] OutputPacket
            {
                get
                {
                    return _OutputPacket;
                }
                set
                {
                    _OutputPacket = value;
                }
            }

            private Byte[] _ResultPacket;
            public Byte[] ResultPacket
            {
                get
                {
                    return _ResultPacket;
                }
            }

            private Byte[] _ResultPacketWithFrame;
            public Byte[] ResultPacketWithFrame
            {
                get
                {
                    return _ResultPacketWithFrame;
                }
            }

            public ProjectDataValidator()
            {
            }

            /// <summary>
            /// Same as setting OutputPacket after the parameterless constructor.
            /// </summary>
            public ProjectDataValidator(Byte[] outputPacket)
            {
                this._OutputPacket = outputPacket;
            }

            /// <summary>
            /// OutputPacket must be set before the first call; it is parsed again on every call.
            /// </summary>
            public bool Validate(ReceivedPacket data)
            {
                if (data.Packet.Length < 3)
                {
                    return false;
                }

                BasePacket op = new BasePacket(_OutputPacket);
                // The subtraction is cast back to byte, so a reply byte of 0 compares as 255.
                if (op.Command != (Byte)(data.Packet[0] - 1))
                {
                    return false;
                }

                if (op.Address != data.Packet[1])
                {
                    return false;
                }

                if (op.PacketID != data.Packet[2])
                {
                    return false;
                }

                // The results change only on a match; after a rejection they still hold the
                // previously accepted packet.
                _ResultPacket = data.Packet;
                _ResultPacketWithFrame = data.PacketWithFrame;
                return true;
            }
        }
    }
}
