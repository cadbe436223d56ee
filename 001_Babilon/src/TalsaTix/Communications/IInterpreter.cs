using TalsaTix.Collections;

namespace TalsaTix.Communications
{
    /// <summary>
    /// A Dekóder/Kódoló interfésze. Ez szabályozza, hogyan kell nyers adatra API
    /// csatlakozási pontot kialakítani.<br />
    /// </summary>
    public interface IInterpreter
    {
        /// <summary>
        /// Nyers adat -> Hálózati keretbe foglalt adat.
        /// </summary>
        byte[] Encode(byte[] data, int offset, int count);

        /// <summary>
        /// Nyers adat -> Hálózati keretbe foglalt adat.
        /// </summary>
        byte[] Encode(byte[] data);

        /// <summary>
        /// Hálózati keretbe foglalt adat -> Nyers adat.
        /// </summary>
        byte[] Decode(RingByteArray buffer, out bool byteIsDeleteableByInterpreter);

        /// <summary>
        /// Hálózati keretbe foglalt adat -> Nyers adat.
        /// </summary>
        byte[] DecodeAll(RingByteArray buffer);

        /// <summary>
        /// Ez az esemény akkor hívódik meg, amikor megtörtént a dekódolás.
        /// </summary>
        event DataInterpretedEventHandler DataInterpretedEvent;

        /// <summary>
        /// Név.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Keret mérete.
        /// </summary>
        int FrameSize { get; }
    }
}
