/*
 * Adds a work cycle and synchronous commands to LowLevelDevice. Public calls such as
 * SendDataNoWait or AddSaxeInterpreter only queue a packet or a message. MainProcess later drains
 * the sent-packet, received-packet and message lists in that order, hands each entry to an
 * overridable Device...Process hook, then polls for input and disconnects on device timeout.
 * CallCommand instead sends a request and blocks, retrying Communicate with a growing pause until
 * the shared Validator accepts a reply or the error limit is passed. The nested DataValidator
 * accepts a reply when its first three bytes match the request.
 */
using System;
using System.Collections.Generic;

namespace TalsaTix.Communications
{
    public class LowLevelDeviceBase : LowLevelDevice
    {
        /// <summary>
        /// Number of failed attempts tolerated before CallCommand gives up. Because the check runs
        /// before the counter is raised, the default 5 allows 7 calls to Communicate, with pauses
        /// of 1+2+...+6 = 21 seconds between them.
        /// </summary>
        private int _maxErrorCount;
        private int _errorCounter;
        /// <summary>
        /// Defaults to 1000 and can be changed only through the protected setter; CallCommand takes
        /// its own timeout argument rather than reading this value.
        /// </summary>
        private int _timeout;
        /// <summary>
        /// Shared by both CallCommand overloads: each call stores its request here and reads the
        /// matched reply back, so two calls running at once would overwrite each other's request.
        /// </summary>
        private IDataValidator _validator;

        /// <summary>
        /// Sets the defaults: a fresh DataValidator, a timeout of 1000 and a retry limit of 5.
        /// </summary>
        public LowLevelDeviceBase(ILowLevelInterpreterImplementation interpreterImplementation, int maxStackSize = 1048576)
            : base(interpreterImplementation, maxStackSize)
        {
            _validator = new DataValidator();
            _timeout = 1000;
            _maxErrorCount = 5;
        }

        public int MaxErrorCount
        {
            get { return _maxErrorCount; }
            set { _maxErrorCount = value; }
        }

        protected int ErrorCounter
        {
            get { return _errorCounter; }
            set { _errorCounter = value; }
        }

        public int Timeout
        {
            get { return _timeout; }
            protected set { _timeout = value; }
        }

        protected IDataValidator Validator
        {
            get { return _validator; }
            set { _validator = value; }
        }

        public override void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer)
        {
            base.Init(server, lowLevelLayer);

            // The retry counter starts again from zero for each newly initialised connection.
            _errorCounter = 0;
        }

        public void SendDataNoWait(byte[] data)
        {
            // The packet is only queued. It is sent on the next MainProcess cycle through
            // DeviceSendedPacketListProcess, and nothing waits for or checks a reply.
            SendedPacketList.Add(new CommunicationPacket(data, PacketType.SendDataNoWaitRequestPacket));
        }

        /// <summary>
        /// Returns true when a reply is accepted and otherwise throws, so it never returns false.
        /// Every exception, including the disconnect and retry-limit ones, is logged under the name
        /// CallCommand and rethrown.
        /// </summary>
        protected bool CallCommand(IPacket outputPacket, IPacket resultPacket, int timeout)
        {
            bool commRet;
            byte[] outputPacket_bytes;

            try
            {
                ErrorCounter = 0;
                outputPacket_bytes = outputPacket.ToBytes();
                // Bytes 1 and 2 are overwritten with the device address and a fresh packet id
                // (PacketId is post-incremented). So ToBytes must yield at least three bytes, and
                // the device must echo both values, because DataValidator compares exactly these
                // positions.
                outputPacket_bytes[1] = DeviceAddress;
                outputPacket_bytes[2] = PacketId++;

                // The validator must know the request before Communicate runs, since Validate
                // compares incoming packets against OutputPacket.
                _validator.OutputPacket = outputPacket_bytes;

                while (true)
                {
                    // Checked on every attempt, so a lost connection ends the retry loop at once
                    // with an exception instead of waiting out the back-off.
                    if (!IsConnected)
                        throw new CommunicationException(string.Format("Az eszköz már nincs csatlakozva"));

                    var resultInterpreter = Communicate(PacketInterpreter, outputPacket_bytes, timeout, Validator);
                    // A non-null result is taken as success; the reply is read from
                    // Validator.ResultPacket, which Validate sets only on a match.
                    if (resultInterpreter != null)
                    {
                        DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", ByteDump(Validator.ResultPacket)));
                        resultPacket.FromBytes(_validator.ResultPacket);
                        ErrorCounter = 0;
                        commRet = true;
                        break;
                    }
                    else
                    {
                        // Trace with the default limit 5: failures leave ErrorCounter at 1 to 6,
                        // and the seventh failure sees 6 > 5 and throws.
                        if (ErrorCounter > _maxErrorCount)
                        {
                            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));
                            throw new CommunicationException(string.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter));
                        }
                        DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));
                        ErrorCounter++;

                        // Linear back-off: the pause after the n-th failure is n seconds.
                        System.Threading.Thread.Sleep(ErrorCounter * 1000);
                    }
                }

            }
            catch (Exception ex)
            {
                LogException(ex, "CallCommand", "Hiba a parancs kikuldesekor!");
                throw ex;
            }

            return commRet;
        }

        /// <summary>
        /// Unlike the IPacket overload, this one sends the bytes as given, with no address or
        /// packet id written into them. The caller must already have set bytes 1 and 2 to values
        /// the reply will echo. The accepted reply is appended to resultPacket without clearing it
        /// first.
        /// </summary>
        protected bool CallCommand(byte[] outputPacket_bytes, List<byte> resultPacket, int timeout)
        {
            bool commRet;

            try
            {
                ErrorCounter = 0;

                Validator.OutputPacket = outputPacket_bytes;

                while (true)
                {
                    if (!IsConnected)
                        throw new CommunicationException(string.Format("Az eszköz már nincs csatlakozva"));

                    var result = Communicate(PacketInterpreter, outputPacket_bytes, timeout, Validator);
                    if (result != null)
                    {
                        DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", ByteDump(Validator.ResultPacket)));
                        resultPacket.AddRange(Validator.ResultPacket);
                        ErrorCounter = 0;
                        commRet = true;
                        break;
                    }
                    else
                    {
                        if (ErrorCounter > _maxErrorCount)
                        {
                            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));
                            throw new CommunicationException(string.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter));
                        }

                        DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Error, string.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));
                        ErrorCounter++;

                        System.Threading.Thread.Sleep(ErrorCounter * 1000);
                    }
                }

            }
            catch (Exception ex)
            {
                LogException(ex, "CallCommand", "Hiba a parancs kikuldesekor!");
                throw ex;
            }

            return commRet;
        }

        /// <summary>
        /// Override hook that runs first in every MainProcess cycle, before any queue is drained.
        /// </summary>
        protected virtual void DeviceMainProcess()
        {
        }

        protected virtual void DeviceSendedPacketListProcess(CommunicationPacket cp)
        {
            // The base handles only SendDataNoWaitRequestPacket; other types are removed from the
            // queue unprocessed unless a subclass overrides this method.
            switch (cp.RequestPacketType)
            {
                case PacketType.SendDataNoWaitRequestPacket:
                    SendDataNoWaitProtected((byte[])cp.RequestPacket);
                    break;
                default:
                    break;
            }
        }

        protected virtual void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
        }

        protected virtual void DeviceMessagePacketListProcess(MessagePacket mp)
        {
            // The strings must match those queued by the public Add, Remove and
            // SetPacketInterpreterTo methods. An unknown request is removed from the queue without
            // OnMessageExecuted being called.
            switch (mp.RequestMessage)
            {
                case "AddSaxeInterpreter":
                    AddSaxeInterpreter(mp);
                    break;
                case "RemoveSaxeInterpreter":
                    RemoveSaxeInterpreter(mp);
                    break;
                case "SetPacketInterpreterToSaxeInterpreter":
                    SetPacketInterpreterToSaxeInterpreter(mp);
                    break;
                case "AddS2axeInterpreter":
                    AddS2axeInterpreter(mp);
                    break;
                case "RemoveS2axeInterpreter":
                    RemoveS2axeInterpreter(mp);
                    break;
                case "SetPacketInterpreterToS2axeInterpreter":
                    SetPacketInterpreterToS2axeInterpreter(mp);
                    break;
            }
        }

        protected override void MainProcess()
        {
            int recordCount;

            DeviceMainProcess();

            // The count is taken once, so packets queued while this loop runs wait for the next
            // cycle. The head is always processed and then removed, which keeps first-in,
            // first-out order.
            recordCount = SendedPacketList.Count;

            for (int i = 0; i < recordCount; i++)
            {
                // On disconnect the remaining requests are discarded rather than kept for a later
                // connection.
                if (!IsConnected)
                {
                    SendedPacketList.Clear();
                    break;
                }

                // Stops early if the list shrank below the snapshot count while the loop ran.
                if (SendedPacketList.Count == 0)
                {
                    break;
                }

                var cp = SendedPacketList[0];
                DeviceSendedPacketListProcess(cp);

                SendedPacketList.Remove(cp);
            }

            recordCount = ReceivedPacketList.Count;

            for (int i = 0; i < recordCount; i++)
            {
                if (!IsConnected)
                {
                    ReceivedPacketList.Clear();
                    break;
                }

                if (ReceivedPacketList.Count == 0)
                {
                    break;
                }

                ReceivedPacket rp = ReceivedPacketList[0];
                DeviceReceivedPacketListProcess(rp);

                ReceivedPacketList.Remove(rp);

                Receive();
            }

            // Unlike the two loops above, this one takes no snapshot and runs until the list is
            // empty, including messages queued during the loop.
            while (MessagePacketList.Count > 0)
            {
                if (!IsConnected)
                {
                    MessagePacketList.Clear();
                    break;
                }

                MessagePacket mp = MessagePacketList[0];
                DeviceMessagePacketListProcess(mp);

                MessagePacketList.Remove(mp);

                System.Threading.Thread.Sleep(1);
            }

            Receive();

            if (IsDeviceTimeout)
            {
                // If the last packet came at time t and DeviceTimeout is 5000, the device is
                // disconnected on the first cycle after t plus 5 seconds.
                if (LastReceivedPacketTime.AddMilliseconds(DeviceTimeout) < DateTime.Now)
                {
                    DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Information, string.Format("Lejárt az eszköz timeoutja, ezért le lesz csatlakoztatva! Timeout: {0}", DeviceTimeout));
                    Disconnect();
                }
            }

            System.Threading.Thread.Sleep(1);
        }

        /// <summary>
        /// Fire-and-forget send: after a fixed 100 ms pause Receive is called once, but no reply is
        /// awaited or validated.
        /// </summary>
        protected void SendDataNoWaitProtected(byte[] data)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Aszinkron adat kuldese."));

            Send(data);
            System.Threading.Thread.Sleep(100);
            Receive();
        }

        /// <summary>
        /// Same as the overload above, but sends through the given interpreter.
        /// </summary>
        protected void SendDataNoWaitProtected(IInterpreter interpreter, byte[] data)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Aszinkron adat kuldese."));

            Send(interpreter, data);
            System.Threading.Thread.Sleep(100);
            Receive();
        }

        protected bool _putPacketIntoQueue(CommunicationPacket cp)
        {
            // Unlike SendDataNoWait, this refuses to queue when disconnected or when the list is
            // missing, and reports that through the return value.
            if (!IsConnected)
                return false;

            if (SendedPacketList == null)
                return false;

            SendedPacketList.Add(cp);

            return true;
        }

        public void AddSaxeInterpreter(object sender)
        {
            // Only queues the request. The interpreter is added when MainProcess reaches the
            // message, and the outcome is reported through OnMessageExecuted.
            MessagePacketList.Add(new MessagePacket(sender, "AddSaxeInterpreter"));
        }

        protected void AddSaxeInterpreter(MessagePacket mp)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Saxe ertelmezo hozzaadasa."));

            // Interpreters are found by Name, so the duplicate check relies on the new
            // interpreter's Name being exactly Saxe.
            bool foundInterpreter = false;
            foreach (var interpreter in Interpreters)
            {
                if (interpreter.Name == "Saxe")
                {
                    foundInterpreter = true;
                    break;
                }
            }

            if (foundInterpreter)
            {
                mp.ResponseMessage = "Már van Saxe értelmező!";
                mp.IsSuccess = false;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Saxe ertelmezo hozzaadasa sikertelen. Mar van Saxe ertelmezo"));
            }
            else
            {
                IInterpreter saxeInterpreter = new SLDAXEPacketInterpreter();
                saxeInterpreter.DataInterpretedEvent += new DataInterpretedEventHandler(interpreter_DataInterpretedEvent);
                Interpreters.Add(saxeInterpreter);
                // The interpreter goes into both the device's list and the low-level layer's list,
                // which ReceiveCore walks when decoding; its event is wired to this device.
                LowLevelLayer.Interpreters.Add(saxeInterpreter);

                mp.ResponseMessage = "Saxe értelmező hozzáadva!";
                mp.IsSuccess = true;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Saxe ertelmezo hozzaadasa sikeres."));
            }

            // Called on success and on failure, so the requester always receives the result.
            OnMessageExecuted(mp);
        }

        public void AddS2axeInterpreter(object sender)
        {
            MessagePacketList.Add(new MessagePacket(sender, "AddS2axeInterpreter"));
        }

        /// <summary>
        /// Same steps as the Saxe version, keyed on the name S2axe and creating an
        /// SL2DAXEPacketInterpreter.
        /// </summary>
        protected void AddS2axeInterpreter(MessagePacket mp)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("S2axe ertelmezo hozzaadasa."));

            bool foundInterpreter = false;
            foreach (var interpreter in Interpreters)
            {
                if (interpreter.Name == "S2axe")
                {
                    foundInterpreter = true;
                    break;
                }
            }

            if (foundInterpreter)
            {
                mp.ResponseMessage = "Már van S2axe értelmező!";
                mp.IsSuccess = false;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("S2axe ertelmezo hozzaadasa sikertelen. Mar van S2axe ertelmezo"));
            }
            else
            {
                IInterpreter saxeInterpreter = new SL2DAXEPacketInterpreter();
                saxeInterpreter.DataInterpretedEvent += new DataInterpretedEventHandler(interpreter_DataInterpretedEvent);
                Interpreters.Add(saxeInterpreter);
                LowLevelLayer.Interpreters.Add(saxeInterpreter);

                mp.ResponseMessage = "S2axe értelmező hozzáadva!";
                mp.IsSuccess = true;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("S2axe ertelmezo hozzaadasa sikeres."));
            }

            OnMessageExecuted(mp);
        }

        public void RemoveSaxeInterpreter(object sender)
        {
            MessagePacketList.Add(new MessagePacket(sender, "RemoveSaxeInterpreter"));
        }

        protected void RemoveSaxeInterpreter(MessagePacket mp)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Saxe ertelmezo eltavolitasa."));

            IInterpreter foundInterpreter = null;
            foreach (var interpreter in Interpreters)
            {
                if (interpreter.Name == "Saxe")
                {
                    foundInterpreter = interpreter;
                    break;
                }
            }

            if (foundInterpreter != null)
            {
                // Unsubscribing with a new delegate instance works because delegates are compared
                // by target and method.
                foundInterpreter.DataInterpretedEvent -= new DataInterpretedEventHandler(interpreter_DataInterpretedEvent);
                Interpreters.Remove(foundInterpreter);
                LowLevelLayer.Interpreters.Remove(foundInterpreter);
                // If the removed interpreter was the active one, the first remaining interpreter
                // takes over, or null if none is left.
                if (PacketInterpreter == foundInterpreter)
                    PacketInterpreter = Interpreters.Count > 0 ? Interpreters[0] : null;

                mp.ResponseMessage = "Saxe értelmező eltávolítva!";
                mp.IsSuccess = true;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Saxe ertelmezo eltavolitasa sikeres."));
            }
            else
            {
                mp.ResponseMessage = "Nincs Saxe értelmező!";
                mp.IsSuccess = false;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Saxe ertelmezo eltavolitasa sikertelen. Nincs Saxe ertelmezo"));
            }

            OnMessageExecuted(mp);
        }

        public void RemoveS2axeInterpreter(object sender)
        {
            MessagePacketList.Add(new MessagePacket(sender, "RemoveS2axeInterpreter"));
        }

        /// <summary>
        /// Mirrors RemoveSaxeInterpreter for the name S2axe.
        /// </summary>
        protected void RemoveS2axeInterpreter(MessagePacket mp)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("S2axe ertelmezo eltavolitasa."));

            IInterpreter foundInterpreter = null;
            foreach (var interpreter in Interpreters)
            {
                if (interpreter.Name == "S2axe")
                {
                    foundInterpreter = interpreter;
                    break;
                }
            }

            if (foundInterpreter != null)
            {
                foundInterpreter.DataInterpretedEvent -= new DataInterpretedEventHandler(interpreter_DataInterpretedEvent);
                Interpreters.Remove(foundInterpreter);
                LowLevelLayer.Interpreters.Remove(foundInterpreter);
                if (PacketInterpreter == foundInterpreter)
                    PacketInterpreter = Interpreters.Count > 0 ? Interpreters[0] : null;

                mp.ResponseMessage = "S2axe értelmező eltávolítva!";
                mp.IsSuccess = true;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("S2axe ertelmezo eltavolitasa sikeres."));
            }
            else
            {
                mp.ResponseMessage = "Nincs S2axe értelmező!";
                mp.IsSuccess = false;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("S2axe ertelmezo eltavolitasa sikertelen. Nincs S2axe ertelmezo"));
            }

            OnMessageExecuted(mp);
        }

        public void SetPacketInterpreterToSaxeInterpreter(object sender)
        {
            MessagePacketList.Add(new MessagePacket(sender, "SetPacketInterpreterToSaxeInterpreter"));
        }

        protected void SetPacketInterpreterToSaxeInterpreter(MessagePacket mp)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Ertelmezo beallitasa Saxe ertelmezore."));

            bool foundInterpreter = false;
            // The first interpreter named Saxe becomes the active one. If none exists,
            // PacketInterpreter keeps its previous value and the response asks for
            // AddSaxeInterpreter first.
            foreach (var interpreter in Interpreters)
            {
                if (interpreter.Name == "Saxe")
                {
                    PacketInterpreter = interpreter;
                    foundInterpreter = true;
                    break;
                }
            }

            if (foundInterpreter)
            {
                mp.ResponseMessage = "A csomagértelmező beállítva Saxe értelmezőre!";
                mp.IsSuccess = true;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Ertelmezo beallitasa Saxe ertelmezore sikeres."));
            }
            else
            {
                mp.ResponseMessage = "Nincs Saxe értelmező! Előszőr hozzá kell adni az értelmezők listájához (AddSaxeInterpreter)";
                mp.IsSuccess = false;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Ertelmezo beallitasa Saxe ertelmezore sikertelen. Nincs Saxe ertelmezo."));
            }

            OnMessageExecuted(mp);
        }

        public void SetPacketInterpreterToS2axeInterpreter(object sender)
        {
            MessagePacketList.Add(new MessagePacket(sender, "SetPacketInterpreterToS2axeInterpreter"));
        }

        /// <summary>
        /// Mirrors the Saxe version for the name S2axe.
        /// </summary>
        protected void SetPacketInterpreterToS2axeInterpreter(MessagePacket mp)
        {
            DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Ertelmezo beallitasa S2axe ertelmezore."));

            bool foundInterpreter = false;
            foreach (var interpreter in Interpreters)
            {
                if (interpreter.Name == "S2axe")
                {
                    PacketInterpreter = interpreter;
                    foundInterpreter = true;
                    break;
                }
            }

            if (foundInterpreter)
            {
                mp.ResponseMessage = "A csomagértelmező beállítva S2axe értelmezőre!";
                mp.IsSuccess = true;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Ertelmezo beallitasa S2axe ertelmezore sikeres."));
            }
            else
            {
                mp.ResponseMessage = "Nincs S2axe értelmező! Előszőr hozzá kell adni az értelmezők listájához (AddS2axeInterpreter)";
                mp.IsSuccess = false;
                DeviceLogger.AddLog(string.Format("{0}", DeviceID), TalsaTix.Log.LogLevel.Debug, string.Format("Ertelmezo beallitasa S2axe ertelmezore sikertelen. Nincs S2axe ertelmezo."));
            }

            OnMessageExecuted(mp);
        }

        /// <summary>
        /// Matches a reply to the request held in OutputPacket and keeps the last accepted reply
        /// with and without its frame.
        /// </summary>
        public class DataValidator : IDataValidator
        {
            private byte[] _outputPacket;

            private byte[] _resultPacket;

            private byte[] _resultPacketWithFrame;

            public DataValidator()
            {
            }

            public DataValidator(byte[] outputPacket)
            {
                _outputPacket = outputPacket;
            }

            public byte[] OutputPacket
            {
                get { return _outputPacket; }
                set { _outputPacket = value; }
            }

            public byte[] ResultPacket
            {
                get { return _resultPacket; }
            }

            public byte[] ResultPacketWithFrame
            {
                get { return _resultPacketWithFrame; }
            }

            /// <summary>
            /// Accepts a packet when it has at least three bytes, its first byte is the request's
            /// first byte plus one, and bytes 1 and 2 equal the request's. For example, request 10
            /// 05 07 is matched by a reply starting 11 05 07. The byte cast wraps, so a request
            /// starting FF is matched by a reply starting 00. OutputPacket must be set first, and
            /// ResultPacket keeps the previous match when a packet is rejected.
            /// </summary>
            public bool Validate(ReceivedPacket data)
            {
                if (data.Packet.Length < 3)
                    return false;

                if (_outputPacket[0] != (byte)(data.Packet[0] - 1))
                    return false;

                if (_outputPacket[1] != data.Packet[1])
                    return false;

                if (_outputPacket[2] != data.Packet[2])
                    return false;

                _resultPacket = data.Packet;

                _resultPacketWithFrame = data.PacketWithFrame;

                return true;
            }
        }
    }
}
