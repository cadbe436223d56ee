/*
 * Holds one decoded result: the interpreter that produced it, the payload bytes, and the same data
 * as it arrived, including frame bytes. The interpreter is fixed at construction, while both byte
 * arrays can be replaced afterwards. The arrays are stored as given, not copied.
 */
namespace TalsaTix.Communications
{
    public class ReceivedPacket
    {
        private IInterpreter _interpreter;
        private byte[] _packet;
        private byte[] _packetWithFrame;


        public ReceivedPacket(IInterpreter interpreter,
                              byte[] packet,
                              byte[] packetWithFrame)
        {
            _interpreter = interpreter;
            _packet = packet;
            _packetWithFrame = packetWithFrame;
        }

        public IInterpreter Interpreter
        {
            get
            {
                return _interpreter;
            }
        }

        public byte[] Packet
        {
            get
            {
                return _packet;
            }
            set
            {
                _packet = value;
            }
        }

        public byte[] PacketWithFrame
        {
            get
            {
                return _packetWithFrame;
            }
            set
            {
                _packetWithFrame = value;
            }
        }

    }

}
