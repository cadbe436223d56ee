/*
 * Drives an SMS sending device over the low-level device framework and records each SMS outcome in
 * the database. Public methods such as GetID, GetStatus, SendSMS and SendCustomData only queue
 * CommunicationPacket requests. DeviceSendedPacketListProcess handles those requests and turns
 * each into a command sent through CallCommand, which retries Communicate until the shared
 * ProjectDataValidator accepts a reply. StartProcess must run first: it creates the device logger
 * the other methods write to, queries the device ID and opens the database connection the SMS
 * branch uses. Every handled request ends with OnAnswerReceived.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.IO.Ports;
using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Szerver
{
    public class SMSSenderProjectDevice : LowLevelDeviceBase
    {
        DM _dm;
        private uint _gyariSzam;
        /// <summary>
        /// Filled with the device's ID reply by _getID during StartProcess.
        /// </summary>
        private SMSSender.PacketID _idPacket;
        ErtesitesRepository _repoErtesites;

        public SMSSenderProjectDevice(ILowLevelInterpreterImplementation interpreterImplementation)
            :base(interpreterImplementation, 1048576)
        {
            // A single validator instance serves all commands; CallCommand sets its OutputPacket
            // before each exchange and reads its ResultPacket afterwards.
            Validator = new ProjectDataValidator();
            Timeout = ConfigSettings.SMSSenderCsomagVarakozasiIdo;
            _idPacket = new SMSSender.PacketID();
            // CallCommand gives up when ErrorCounter exceeds this value, so a command is tried
            // four times. Failures 1, 2 and 3 wait 1, 2 and 3 seconds before the resend, and the
            // fourth failure throws.
            MaxErrorCount = 3;
            // Stamped on every outgoing packet by CallCommand and checked against each reply by
            // ProjectDataValidator.
            DeviceAddress = 0x55;
        }
        public uint GyariSzam
        {
            get
            {
                return _gyariSzam;
            }
            set
            {
                _gyariSzam = value;
            }
        }
        /// <summary>
        /// Sends once, then polls until timeout milliseconds have passed, looking only at packets
        /// received since the previous poll. The first new packet from the same interpreter that
        /// passes the validator is removed from ReceivedPacketList and returned; packets that fail
        /// validation are logged and stay in the list. Returns null on timeout, and throws if
        /// sending fails or the device disconnects before or during the wait.
        /// </summary>
        protected override byte[] Communicate(IInterpreter interpreter, byte[] outputPacket, int timeout, IDataValidator validator)
        {
            if(!IsConnected)
                throw new Exception(string.Format("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));
            if (Send(interpreter, outputPacket)){}
            else
                throw new Exception(string.Format("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));
            DateTime _Timeout = DateTime.Now.AddMilliseconds((double)timeout);
            // Remembering the list length stops the scan from re-checking packets that were
            // already in the list before this send.
            int old_received_count = ReceivedPacketList.Count;

            while (_Timeout > DateTime.Now)
            {
                if (!IsConnected)
                    throw new Exception(string.Format("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));
                Receive();
                for (int i = old_received_count; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket data = ReceivedPacketList[i];
                    if (data.Interpreter == interpreter)
                    {
                        if (validator.Validate(data))
                        {
                            ReceivedPacketList.Remove(data);
                            return data.Packet;
                        }
                        else
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Communication, string.Format("Validalas sikertelen!"));
                    }
                }
                old_received_count = ReceivedPacketList.Count;
                System.Threading.Thread.Sleep(1);
            }
            return null;
        }
        /// <summary>
        /// Returns true on success and otherwise throws, so callers never see false. The packet
        /// gets the next PacketId and the device address and is serialized once; the same bytes,
        /// with the same packet ID, are resent on every retry. The parsed reply comes from
        /// Validator.ResultPacket, which Validate filled when it accepted the packet.
        /// </summary>
        bool CallCommand(IBasePacket outputPacket, IBasePacket resultPacket, int timeout)
        {
            try
            {
                ErrorCounter = 0;
                // Post-increment: this packet takes the current PacketId and the counter moves on,
                // so the validator can tell a reply to this request from a reply to an earlier
                // one.
                outputPacket.PacketID = PacketId++;
                outputPacket.Address = DeviceAddress;
                
                byte[] output = outputPacket.ToBytes();
                // Must be set before Communicate, because Validate compares command, address and
                // ID against these bytes.
                Validator.OutputPacket = output;

                while (true)
                {
                    if (!IsConnected)
                        throw new Exception(string.Format("Az eszköz már nincs csatlakozva!", ErrorCounter));
                    if (Communicate(PacketInterpreter, output, timeout, Validator) != null)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", ByteDump(Validator.ResultPacket)));
                        resultPacket.FromBytes(Validator.ResultPacket);
                        ErrorCounter = 0;
                        return true;
                    }
                    else
                    {
                        ErrorCounter++;
                        if (ErrorCounter > MaxErrorCount)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));
                            throw new Exception(string.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter));
                        }
                        else
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));
                    }
                    // Back-off grows linearly with the failure count: 1000 ms after the first
                    // failure, 2000 ms after the second.
                    System.Threading.Thread.Sleep(ErrorCounter * 1000);
                }
            }
            catch (Exception E)
            {
                DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Error, string.Format("DeviceID: {0}; Hiba a parancs kikuldesekor!", DeviceID));
                DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, string.Format("DeviceID: {0}; HIBA: {1}; HELYE: {2}", DeviceID, E.Message, E.StackTrace));
                
                // Errors are logged and passed on, so the caller's own catch decides the outcome,
                // e.g. marking an SMS NincsKuldve.
                throw E;
            }
        }

        protected override void StartProcess()
        {
            try
            {
                // The device logger must exist before the ID query runs, since CallCommand and
                // Communicate both log to it.
                DeviceLogger = new TalsaTix.Log.FileLoggerThread(Path.Combine(Program.DeviceLogFolderPath, string.Format("LogDevice_{0}.txt", "SMSSender")), 10485760, 20);
                DeviceLogger.LevelHighLimit = Server.ServerLogger.LevelHighLimit;
                //Egyszer lekérjük az eszközazonosítót.
                _getID(_idPacket);
                // Reached only if the ID query above succeeded, since a failed query throws into
                // the catch below, which disconnects without opening the database.
                _dm = new DM(DeviceLogger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase,ConfigSettings.DBPort);
                if (_dm.ConnectDatabase("BABILON", "<DB_PASSWORD>"))
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Information, string.Format("ADATBAZIS KAPCSOLAT LETREJOTT."));
                    Program.Logger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Information, string.Format("ADATBAZIS KAPCSOLAT LETREJOTT."));
                }
                else
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("NEM SIKERULT CSATLAKOZNI AZ ADATBAZISHOZ! "));
                    Program.Logger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("NEM SIKERULT CSATLAKOZNI AZ ADATBAZISHOZ! "));
                    // Without a database connection the repository is never created, so the device
                    // is disconnected instead of running with _repoErtesites unset.
                    Disconnect();
                    return;
                }
                _repoErtesites = new ErtesitesRepository(new RepositoryInfo(_dm));
            }
            catch (Exception E)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.SOS, "A Project Device hibat eszlelt!");
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, "A Project Device hibat eszlelt!");
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, "DeviceStartProcess >> HIBA: {0}", E.ToString());
                Disconnect();
            }
        }
        protected override void DeviceMainProcess()
        {
            try
            {
            }
            catch (Exception E)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.SOS, string.Format("A Project Device hibat eszlelt!"));
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("A Project Device hibat eszlelt!"));
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("DeviceMainProcess >> HIBA: {0}", E.ToString()));
            }
            Thread.Sleep(100);
        }

        protected override void DeviceSendedPacketListProcess(CommunicationPacket cp)
        {
            try
            {
                // The base handler runs first. Each exchanging branch below then sets the response
                // type, performs the exchange and marks success only when no exception occurred.
                // The finally block reports every request through OnAnswerReceived, including
                // failed ones.
                base.DeviceSendedPacketListProcess(cp);
                switch (cp.RequestPacketType)
                {
                    case PacketType.IDRequestPacket:
                        {
                            cp.ResponsePacketType = PacketType.IDResponsePacket;
                            //IDPacket
                            IDPacket idPacket = new IDPacket();
                            BasePacketWithData resultPacket = new BasePacketWithData(idPacket);
                            // The request object is cast to BasePacket and sent as is; the reply
                            // is parsed into a new IDPacket, not into _idPacket.
                            CallCommand((TalsaTix.Devices.BasePacket)cp.RequestPacket, resultPacket, Timeout);
                            cp.ResponsePacket = resultPacket;
                            cp.IsCommunicationSucces = true;
                        }
                        break;
                    // Status requests perform no exchange here; the caller still gets
                    // OnAnswerReceived from the finally block.
                    case PacketType.StatusRequestPacket:
                        break;
                    case PacketType.SendCustomDataRequestPacket:
                        {
                            cp.ResponsePacketType = PacketType.SendCustomDataResponsePacket;
                            List<byte> resultPacket = new List<byte>();
                            // The request payload is raw bytes and goes through the base class's
                            // byte-array CallCommand overload, with resultPacket as the collecting
                            // list.
                            _sendCustomData((byte[])cp.RequestPacket, resultPacket);
                            cp.ResponsePacket = resultPacket;
                            cp.IsCommunicationSucces = true;
                        }
                        break;
                    case PacketType.SendSMSRequestPacket:
                        {
                            cp.ResponsePacketType = PacketType.SendSMSResponsePacket;
                            DBErtesites ertesites = cp.RequestPacket as DBErtesites;
                            SMSSender.PacketSendSMS psms = new SMSSender.PacketSendSMS(ertesites);
                            BasePacketWithData sendPacket = new BasePacketWithData((byte)SMSSender.SMSSenderCommand.SMSSend,psms);
                            BasePacketWithDataArray resultPacket = new BasePacketWithDataArray();
                            try
                            {
                                CallCommand(sendPacket, resultPacket, Timeout);
                                // The first data byte of the reply decides the stored state: any
                                // value above zero records Elkuldve, and zero records NincsKuldve.
                                // The extra != false leaves the test unchanged.
                                if (resultPacket.Adatok[0] > 0!=false)
                                    _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.Elkuldve);
                                else
                                    _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.NincsKuldve);
                                Program.Logger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, string.Format("SMS elküldve. felhasználó: {0}, telefonszám: {1}, üzenet: {2}", ertesites.Felhasznalo.Nev, ertesites.Felhasznalo.Telefonszam, ertesites.Uzenet));

                                cp.IsCommunicationSucces = true;
                            }
                            catch (Exception E2)
                            {
                                // Any failure in the exchange or in the state update above is
                                // recorded as NincsKuldve and handled here. IsCommunicationSucces
                                // therefore stays unset by this branch, and the outer catch is not
                                // reached.
                                _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.NincsKuldve);
                                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Hiba az SMS küldés parancsban! Hiba: {0}", E2.ToString()));
                            }
                            // Runs after every SMS attempt, whether it succeeded or not, so
                            // consecutive SMS requests on this device are at least four seconds
                            // apart.
                            Thread.Sleep(4000);
                        }
                        break;
                }
            }
            catch (Exception E)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("A Project Device hibat eszlelt!"));
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("DeviceSendedPacketListProcess >> HIBA: {0}; HELYE: {1}", E.Message, E.StackTrace));
            }
            finally
            {
                OnAnswerReceived(cp);
            }
        }
        protected override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            try
            {
                if (rp.Interpreter is SLDAXEPacketInterpreter)
                {
                }
                if (rp.Interpreter is SL2DAXEPacketInterpreter)
                {
                }
                if (rp.Interpreter is AnyPacketInterpreter)
                {
                }

            }
            catch (Exception E)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("A Project Device hibat eszlelt!"));
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("DeviceReceivedPacketListProcess >> HIBA: {0}; HELYE: {1}", E.Message, E.StackTrace));
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("DeviceReceivedPacketListProcess >> PacketWithFrame: {0}", Packets.ByteDump(rp.PacketWithFrame)));
            }
        }

        protected override void EndProcess()
        {
            try
            {
            }
            catch (Exception E)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.SOS, "EndProcess >> A Project Device hibat eszlelt!");
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Error, "EndProcess >> A Project Device hibat eszlelt!");
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), TalsaTix.Log.LogLevel.Debug, "EndProcess >> HIBA: {0}", E.ToString());
            }
        }

        #region SLD AXE
        public void GetID(object sender)
        {
            // Queued through _putPacketIntoQueue; the reply is handled later by the
            // IDRequestPacket branch of DeviceSendedPacketListProcess.
            _putPacketIntoQueue(new CommunicationPacket(sender, new BasePacket((byte)SMSSender.SMSSenderCommand.GetID), PacketType.IDRequestPacket));
        }
        // Send Custom Data RemoteUnit
        public void SendCustomData(object sender, byte[] customData)
        {
            // Adds the request straight to SendedPacketList, without going through
            // _putPacketIntoQueue.
            SendedPacketList.Add(new CommunicationPacket(sender, customData, PacketType.SendCustomDataRequestPacket));
        }
        /// <summary>
        /// Returns false instead of queuing when the device is offline or already has requests
        /// waiting; see _putPacketIntoQueueLimited.
        /// </summary>
        public bool GetStatus(object sender)
        {
            return _putPacketIntoQueueLimited(new CommunicationPacket(sender, new BasePacket((byte)SMSSender.SMSSenderCommand.GetStatus), PacketType.StatusRequestPacket));
        }
        public void SendSMS(object sender, DBErtesites hiba)
        {
            _putPacketIntoQueue(new CommunicationPacket(sender, hiba, PacketType.SendSMSRequestPacket));
        }
        private bool _putPacketIntoQueueLimited(CommunicationPacket cp)
        {
            if (!IsConnected)
                return false;
            if (SendedPacketList == null)
                return false;
            // Accepts the request only when at most one packet is pending: with one queued it is
            // added, with two it is refused.
            if (SendedPacketList.Count > 1)
                return false;
            return _putPacketIntoQueue(cp);
        }
        #endregion SLD AXE
        #region CALL COMMANDS
        // ADDRESS 18
        bool _getID(SMSSender.PacketID idPacket)
        {
            DeviceLogger.AddLog(string.Format("DeviceID:{0}", DeviceID), TalsaTix.Log.LogLevel.Information, string.Format("Eszkoz azonosito lekerdezese."));
            BasePacketWithData resultPacket = new BasePacketWithData(idPacket);
            // The response is parsed into the idPacket passed in, so _idPacket holds the device ID
            // after StartProcess; a failure throws rather than returning false.
            return CallCommand(new BasePacket((byte)SMSSender.SMSSenderCommand.GetID), resultPacket, Timeout);
        }
        private void _sendCustomData(byte[] customData, List<byte> resultPacket)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, string.Format("DeviceID:{0}; Tetszoleges adat kuldese.", DeviceID));
            base.CallCommand(customData, resultPacket, Timeout);
        }
        // ADDRESS 32
        private void _reset()
        {
            // The payload is built from the text RESET, and the reply is parsed into a BasePacket
            // that is then discarded.
            BasePacketWithDataArray sendPacket = new BasePacketWithDataArray((byte)SMSSender.SMSSenderCommand.Reset, Packets.GetBytesFromString("RESET", 6));//PayLoad
            BasePacket resultPacket = new BasePacket();
            CallCommand(sendPacket, resultPacket, Timeout);

        }
        #endregion CALL COMMANDS

        /// <summary>
        /// Matches a reply to the request last stored in OutputPacket and keeps the accepted packet
        /// for CallCommand to read.
        /// </summary>
        public class ProjectDataValidator : IDataValidator
        {
            private byte[] _OutputPacket;
            private byte[] _ResultPacket;
            private byte[] _ResultPacketWithFrame;
            public byte[] OutputPacket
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
            public byte[] ResultPacket
            {
                get
                {
                    return _ResultPacket;
                }
            }
            public byte[] ResultPacketWithFrame
            {
                get
                {
                    return _ResultPacketWithFrame;
                }
            }
            public ProjectDataValidator()
            {
            }
            public ProjectDataValidator(byte[] outputPacket)
            {
                _OutputPacket = outputPacket;
            }
            /// <summary>
            /// A reply is accepted when it has at least three bytes and those bytes are the request
            /// command plus one, the request address and the request packet ID. Example: a request
            /// with command 0x10, address 0x55 and ID 7 matches a reply starting 0x11, 0x55, 0x07.
            /// The subtraction is cast to byte, so a reply command of 0x00 compares as 0xFF.
            /// </summary>
            public bool Validate(ReceivedPacket data)
            {
                if (data.Packet.Length < 3)
                    return false;
                BasePacket output = new BasePacket(_OutputPacket);
                if (output.Command != (byte)(data.Packet[0] - 1))
                    return false;
                if (output.Address != (data.Packet[1]))
                    return false;
                if (output.PacketID != data.Packet[2])
                    return false;
                // Only an accepted packet overwrites the stored result, so ResultPacket keeps the
                // last match across calls.
                _ResultPacket = data.Packet;
                _ResultPacketWithFrame = data.PacketWithFrame;
                return true;
            }

        }
    }
}
