/*
 * Message direction: 1 sent, 2 received; an unset 0 matches no member.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum SMSIrany
    {
        Kuldott = 1,
        Fogadott = 2,
    }
}
