/*
 * Turns a numeric error code into a message, with JogError as the only known code.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public static class EntityDBOperationResponseError
    {
        public const int JogError = 1000;

        public static string GetJogErrorString()
        {
            return GetErrorString(JogError);
        }

        public static string GetErrorString(int error)
        {
            switch (error)
            {
                case EntityDBOperationResponseError.JogError:
                    return "Nincs jog!";
            }
            
            // Any code other than JogError falls through to the generic message.
            return "Ismeretlen hiba!";
        }
    }
}
