/*
 * Base for transport layers that buffer incoming bytes in a ring buffer and cut frames out of it.
 * A subclass's ReceiveData appends whatever the transport has ready and then calls ReceiveCore.
 * ReceiveCore skips to 0x02 start bytes and lets the frame interpreters decode there. It drops a
 * start byte that no interpreter can use or that stays undecoded too long, and finally passes the
 * data to any AnyPacketInterpreter. SendData and Dispose(bool) are left to the transport.
 */
using System;
using System.Collections.Generic;
using Log = TalsaTix.Log;
using Collections = TalsaTix.Collections;

namespace TalsaTix.Communications
{
    public abstract class LowLevelLayer : IDisposable
    {
        /// <summary>
        /// 524288 bytes. It is read when a layer is constructed, so changing it affects only layers
        /// built afterwards.
        /// </summary>
        public static int BUFFER_SIZE = 1024 * 512;

        private string _name;
        private List<IInterpreter> _interpreters;
        private Log.ILogger _logger;

        private bool _byteIsMarked;
        private Collections.RingByteArray _ringByteArray;

        /// <summary>
        /// PacketTime and PacketTimeOut are each guarded by their own lock object, so they can be
        /// read and set from different threads.
        /// </summary>
        private object _lockPacketTimeOut;
        private int _packetTimeOut;
        private object _lockPacketTime;
        private DateTime _packetTime;

        #region [Constructors and destructors]
        protected LowLevelLayer()
        {
            _lockPacketTime = new object();
            _lockPacketTimeOut = new object();

            _ringByteArray = new Collections.RingByteArray(BUFFER_SIZE);

            // DateTime.MaxValue means no start byte is currently being timed.
            _packetTime = DateTime.MaxValue;
            _packetTimeOut = 2000;
        }
        #endregion

        #region [Properties]

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Not created here; it must be assigned before ReceiveCore runs.
        /// </summary>
        public List<IInterpreter> Interpreters
        {
            get { return _interpreters; }
            set { _interpreters = value; }
        }

        public Log.ILogger Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }

        protected bool ByteIsMarked
        {
            get { return _byteIsMarked; }
            set { _byteIsMarked = value; }
        }

        public Collections.RingByteArray RingByteArray
        {
            get { return _ringByteArray; }
            protected set { _ringByteArray = value; }
        }

        public int PacketTimeOut
        {
            get { lock (_lockPacketTimeOut) { return _packetTimeOut; } }
            set { lock (_lockPacketTimeOut) { _packetTimeOut = value; } }
        }

        protected DateTime PacketTime
        {
            get { lock (_lockPacketTime) { return _packetTime; } }
            set { lock (_lockPacketTime) { _packetTime = value; } }
        }

        #endregion

        #region [Publicok]
        /// <summary>
        /// Direkt adat es packet kuldes
        /// </summary>
        /// <param name="data"></param>
        public abstract void SendData(byte[] data);

        /// <summary>
        /// Recive network data buffer...
        /// </summary>
        public abstract void ReceiveData();
        #endregion

        #region [IDisposebol szarmazo]

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public abstract void Dispose(bool disposing);

        #endregion

        #region [Receive core function]
        protected void ReceiveCore()
        {
            // allocs
            bool byteIsDeleteableByInterpreter;
            bool allIsDeleteableByInterpreter = true;

            if ((RingByteArray.DataLength) > 0)
            {
                for (int i = 0, n = RingByteArray.DataLength; i < n; i++)
                {
                    // Only a 0x02 byte can start a frame; any other byte at the read index is
                    // discarded.
                    if (RingByteArray.DataBuffer[RingByteArray.DataBufferIndex] == 0x02)
                    {
                        // The first time a start byte is seen, it gets PacketTimeOut milliseconds
                        // (2000 by default) to become a complete frame. A later call that finds
                        // the same marked byte past that deadline drops it and resumes scanning.
                        if (!ByteIsMarked)
                        {
                            PacketTime = DateTime.Now.AddMilliseconds(PacketTimeOut);
                            ByteIsMarked = true;
                        }
                        else
                        {
                            if (PacketTime < DateTime.Now)
                            {
                                ByteIsMarked = false;
                                PacketTime = DateTime.MaxValue;
                                RingByteArray.IncReadIndex();
                                continue;
                            }
                        }

                        foreach (IInterpreter interpreter in Interpreters)
                        {
                            if (!(interpreter is AnyPacketInterpreter))
                            {
                                // The first successful decode ends this call, leaving the
                                // remaining bytes and the AnyPacketInterpreter step for the next
                                // call.
                                if (interpreter.Decode(RingByteArray, out byteIsDeleteableByInterpreter) != null)
                                {
                                    ByteIsMarked = false;
                                    PacketTime = DateTime.MaxValue;
                                    return;
                                }

                                allIsDeleteableByInterpreter &= byteIsDeleteableByInterpreter;
                            }
                        }

                        // The start byte is skipped only if every frame interpreter said it may
                        // be. Otherwise the scan stops and waits for more data, with the byte
                        // still marked.
                        if (allIsDeleteableByInterpreter)
                        {
                            RingByteArray.IncReadIndex();
                            if (ByteIsMarked)
                            {
                                ByteIsMarked = false;
                                PacketTime = DateTime.MaxValue;
                            }
                        }
                        else
                            break;
                    }
                    else
                        RingByteArray.IncReadIndex();
                }

                // AnyPacketInterpreter instances see the data via DecodeAll, then
                // LastDataBufferIndex is moved to the read index so their next pass starts from
                // here.
                if (RingByteArray.AnyDataLength != 0)
                {
                    foreach (IInterpreter interpreter in Interpreters)
                    {
                        if (interpreter is AnyPacketInterpreter)
                        {
                            interpreter.DecodeAll(RingByteArray);
                        }
                    }

                    RingByteArray.LastDataBufferIndex = RingByteArray.DataBufferIndex;
                }
            }
        }
        #endregion
    }
}
