using System;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices
{
	/// <summary>
	///  Absztrakt klassz melynek a lekérdezett állapot packetjek filéssáv osztályai a menetesek .
	/// </summary>
	public abstract partial class AAllapotPacket : EntityBase, IPacket
	{
		protected DateTime _dtDatumIdo;
		protected string _dtDatumIdoString;

		public AAllapotPacket()
		{
			// MinValue marks a packet that has not been measured yet; the elapsed-time text then
			// shows the infinity mark.
			_dtDatumIdo = DateTime.MinValue;
			// Kept empty rather than null so the display binding has text before the first
			// measurement.
			_dtDatumIdoString = "";
		}

        /// <summary>
        /// Állapot lekérdezés eredménye..
        /// </summary>
		public abstract void Refresh( AAllapotPacket ap );

        public abstract AAllapotPacket Copy();

		public abstract int GetSize( );		// A class méretét adja
		public abstract int GetSizeFromBytes( );   // Az elemekből felépítve mutatja a méretet
		public abstract byte[] ToBytes( );	// Az osztály contentjét byte[] formájában adja vissza
	        public abstract void FromBytes( byte[] data );	    // Behelyettesíti a content-be a paraméterben jövő adatokat
	}

}
