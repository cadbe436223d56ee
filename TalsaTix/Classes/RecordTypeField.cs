/*
 * Numbers six record kinds, from Data at 0 up to StartLinearAddress at 5.
 */
namespace TalsaTix.Classes
{
    public enum RecordTypeField : int
    {
        Data = 0,
        EndOfFile = 1,
        ExtendedSegmentAddress = 2,
        StartSegmentAddress = 3,
        ExtendedLinearAddress = 4,
        StartLinearAddress = 5,
    }
}
