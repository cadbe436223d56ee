/*
 * Maps measuring-module type codes stored as bytes to Hungarian display names; any code other than
 * the two defined constants gets the same name as code zero.
 */
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    public static class DBMeroModulTipus
    {
        public const byte Ismeretlen = 0x00;
        public const byte ParkoloHelyFigyelo = 0x01;

        public static string GetTipusNev(byte value)
        {
            switch (value)
            {
                case DBMeroModulTipus.Ismeretlen: return "Ismeretlen";
                case DBMeroModulTipus.ParkoloHelyFigyelo: return "Parkolóhely figyelő";                
                default:
                    return "Ismeretlen";
            }
        }
    }        
}
