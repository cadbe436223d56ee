using TalsaTix.Communications;

namespace TalsaTix.Devices
{
	/// <summary>
	/// Absztrakt klassz melynek a lekérdezett állapot stuktúrák alapstruktúáját adja. 
	/// Ebből származik a lekérdezett állapot packetek. Pl.: AllapotPacketSengento
	/// Alapból tartalmaz egy error leteszteléséhez szolgáló mezőt.
	/// </summary>
	public abstract partial class AStatusBasePacket : IPacket
	{
		// Lekérdezés után meghívandó függvény.
		public abstract void Refresh(AStatusBasePacket ap);

		// Clone-oló függvény. A lekérdezésnél szükséges !
		public abstract AStatusBasePacket Copy( );
	}

}
