namespace TalsaTix.Communications
{
    using TalsaTix.Log;

    /// <summary>
    /// Eszköz csomag eventjeit tárolő osztály
    /// </summary>
    public class LowLevelDevicePacketEventArgs : LowLevelDeviceEventArgs
    {
        /// <summary>
        /// The arrays are stored as passed, not copied, so a handler that changes one of them
        /// changes what later handlers of the same event see.
        /// </summary>
        private byte[] _Packet;
        private byte[] _PacketWithFrame;
        private IInterpreter _Interpreter;

        /// <summary>
        /// A csomag
        /// </summary>
        public byte[] Packet
        {
            get { return _Packet; }
        }
        
        /// <summary>
        /// A keretezett csomag
        /// </summary>
        public byte[] PacketWithFrame
        {
            get { return _PacketWithFrame; }
        }

        /// <summary>
        /// Értelmező
        /// </summary>
        public IInterpreter Interpreter
        {
            get { return _Interpreter; }
        }        

        /// <summary>
        /// Initializes a new instance of the <see cref="LowLevelDevicePacketEventArgs" /> class.
        /// </summary>
        /// <param name="device">
        /// Az eszköz.
        /// </param>
        /// <param name="interpreter">
        /// Az interpreter .
        /// </param>
        /// <param name="packet">
        /// A csomag.
        /// </param>
        public LowLevelDevicePacketEventArgs(ILowLevelDevice device, IInterpreter interpreter, byte[] packet, byte[] packetWithFrame)
            : base(device)
        {
            // None of the four arguments is checked; a null here reaches the handlers unchanged.
            _Interpreter = interpreter;
            _Packet = packet;
            _PacketWithFrame = packetWithFrame;
        }
    }
}
