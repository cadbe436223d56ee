/*
 * States of a route node touch, numbered 1 to 4.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum ErintettUtvonalCsomopontAllapotTipus
    {
        Erintve = 1,
        Idotullepes = 2,
        NincsErintve = 3,
        RosszSorszam = 4,
    }
}
