/*
 * Interpreter contract with a Name and a FrameSize. Encode works on a whole array or a slice of
 * one. Decode and DecodeAll take packets from a RingByteArray, and Decode also reports
 * byteIsDeleteableByInterpreter. Subscribers to DataInterpretedEvent receive the results.
 */
namespace TalsaTix.Communications
{
    using TalsaTix.Collections;

    public interface IInterpreter
    {
        #region properties

        string Name { get; }

        int FrameSize { get; }


        #endregion properties

        #region methods

        byte[] Encode(byte[] data, int offset, int count);

        byte[] Encode(byte[] data);

        byte[] Decode(RingByteArray buffer, out bool byteIsDeleteableByInterpreter);

        byte[] DecodeAll(RingByteArray buffer);
        #endregion methods

        #region Events
        event DataInterpretedEventHandler DataInterpretedEvent;
        #endregion Events
    }
}
