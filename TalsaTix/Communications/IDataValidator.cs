/*
 * Validator contract: Validate checks a ReceivedPacket and returns a bool, beside a settable
 * OutputPacket and a read-only ResultPacket.
 */
namespace TalsaTix.Communications
{
    public interface IDataValidator
    {
        #region properties

        byte[] OutputPacket { get; set; }

        byte[] ResultPacket { get; }

        #endregion properties

        #region methods

        bool Validate(ReceivedPacket data);

        #endregion methods
    }
}
