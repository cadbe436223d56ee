/*
 * Passes bytes through without any framing. Encoding returns the payload unchanged. Decoding
 * drains everything currently in the ring buffer into one array, raises the base class's
 * interpreted event with that array as both payload and framed packet, and returns it. Decode and
 * DecodeAll behave the same way, and both return null when the buffer holds no data.
 */
using System;
using TalsaTix.Collections;
namespace TalsaTix.Communications
{
    public class AnyPacketInterpreter : Interpreter
    {
        public const string NAME = "Any";

        private string _name;
        private int _frameSize;

        public AnyPacketInterpreter()
            : base()
        {
            _name = NAME;

            // A frame size of zero means no header or trailer bytes surround a payload.
            _frameSize = 0;
        }

        public override string Name
        {
            get
            {
                return _name;
            }
        }

        public override int FrameSize
        {
            get
            {
                return _frameSize;
            }
        }

        public override byte[] Encode(byte[] data, int offset, int count)
        {
            byte[] buff = new byte[count];
            Buffer.BlockCopy(data, offset, buff, 0, count);
            return buff;
        }

        /// <summary>
        /// Returns the caller's array itself. The offset overload above allocates a new array of
        /// count bytes instead.
        /// </summary>
        public override byte[] Encode(byte[] data)
        {
            return data;
        }



        public override byte[] Decode(RingByteArray buffer, out bool byteIsDeleteableByInterpreter)
        {
            // This is set before the length check, so it is true even when null is returned.
            byteIsDeleteableByInterpreter = true;

            if (buffer.AnyDataLength > 0)
            {
                byte[] packWithF = new byte[buffer.AnyDataLength];

                for (int i = 0; i < packWithF.Length; i++)
                {
                    // Each byte is read at LastDataBufferIndex, and IncLastReadIndex then advances
                    // that index. The loop therefore consumes exactly the length taken at entry:
                    // with 5 pending bytes there are 5 reads and 5 increments.
                    packWithF[i] = buffer[buffer.LastDataBufferIndex];
                    buffer.IncLastReadIndex();
                }
                if (packWithF.Length != 0)
                    RaiseDataInterpretedEvent(this, packWithF, packWithF);

                return packWithF;

            }

            return null;
        }

        public override byte[] DecodeAll(RingByteArray buffer)
        {
            if (buffer.AnyDataLength > 0)
            {
                byte[] packWithF = new byte[buffer.AnyDataLength];

                for (int i = 0; i < packWithF.Length; i++)
                {
                    packWithF[i] = buffer[buffer.LastDataBufferIndex];
                    buffer.IncLastReadIndex();
                }
                if (packWithF.Length != 0)
                    RaiseDataInterpretedEvent(this, packWithF, packWithF);

                return packWithF;
            }

            return null;
        }


    }
}
