/*
 * Maps the numeric area-type codes to display names; any unknown code gets the same name as code
 * 0.
 */
namespace TalsaTix.DatabaseManager.Entities
{
	public static class DBTeruletTipus
	{
		public const byte Ismeretlen	= 0;
		public const byte Parkolo		= 1;

		public static string GetTipusNev(byte value)
		{
			switch (value) {
				case Ismeretlen: return "Ismeretlen";
				case Parkolo: return "Parkoló";
				default: return "Ismeretlen";
			}
		}
	}
}
