/*
 * Base for packet interpreters. Each subclass supplies a name, a frame size, and the Encode,
 * Decode and DecodeAll logic that works on a ring buffer of received bytes. The base adds the
 * DataInterpretedEvent raiser, a whole-array Encode overload and static helpers that turn
 * InterpreterTypes values into display names.
 */
using System.Collections.Generic;

namespace TalsaTix.Communications
{
    public abstract class Interpreter : IInterpreter
    {
        #region [Események]

        public event DataInterpretedEventHandler DataInterpretedEvent;

        /// <summary>
        /// Outcome codes for decoding one part of a frame. None is zero, and each error case and
        /// the success case DataDecoded has its own distinct value.
        /// </summary>
        protected enum DecodePartFlags
        {
            None = 0, FrameSizeError = 1, FrameStartError = 2, DataLengthError = 3, DataMaxLengthError = 4, CheckError = 5, FrameEndError = 6, DataDecoded = 7
        }
        #endregion

        #region [Abstract, virtual members]

        public abstract string Name { get; }

        public abstract int FrameSize { get; }

        public abstract byte[] Encode(byte[] data, int offset, int count);

        /// <summary>
        /// LowLevelLayer.ReceiveCore treats a non-null result as a decoded packet. It uses the out
        /// flag to decide whether the byte at the read index may be skipped.
        /// </summary>
        public abstract byte[] Decode(TalsaTix.Collections.RingByteArray buffer, out bool byteIsDeleteableByInterpreter);

        public abstract byte[] DecodeAll(TalsaTix.Collections.RingByteArray buffer);

        #endregion

        #region [Constructors, destructor]

        protected Interpreter()
        {
        }
        
        #endregion

        #region [Publicok]

        public void RaiseDataInterpretedEvent(object sender, byte[] packet, byte[] packetWithFrame)
        {
            // The null check avoids a NullReferenceException when nobody has subscribed.
            if (DataInterpretedEvent != null)
                DataInterpretedEvent(sender, packet, packetWithFrame);
        }

        public static string GetInterpreterName(InterpreterTypes it)
        {
            switch (it)
            {
                case InterpreterTypes.SLDAXE: return "Kis csomag értelmező";
                case InterpreterTypes.SL2DAXE: return "Nagy csomag értelmező";
                case InterpreterTypes.ANY: return "Szöveg értelmező";
            }

            // Any value not listed above yields an empty string.
            return "";
        }

        /// <summary>
        /// A rendelkezesre allo ertelmezote neveit adja vissza
        /// </summary>
        /// <returns></returns>
        public static List<string> GetInterpreterTypes()
        {
            List<string> retList = new List<string>();

            // Only the two packet interpreters are listed here; ANY has a name in
            // GetInterpreterName but is not offered.
            retList.Add(GetInterpreterName(InterpreterTypes.SLDAXE));
            retList.Add(GetInterpreterName(InterpreterTypes.SL2DAXE));

            return retList;
        }

        public virtual byte[] Encode(byte[] data)
        {
            // Covers the whole array, so a 10-byte array becomes Encode(data, 0, 10).
            return Encode(data, 0, data.Length);
        }
        #endregion
    }
}
