using TalsaTix.Communications;

namespace TalsaTix.Devices
{
	/// <summary>
	/// Absztrakt klassz melynek a lekérdezett állapot packetjek filéssáv osztályai a menetesek .
	/// </summary>
	public abstract partial class AAllapotPacket : IPacket
	{
        /// <summary>
        /// Az állapot csomag statusbyte elemzéséhez szolgáló packetje !!
        /// </summary>
        public AStatusBasePacket StatusBasePacket { get; set; }
	}
}
