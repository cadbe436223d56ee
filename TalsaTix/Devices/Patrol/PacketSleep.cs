/*
 * Represents the SLEEP command as a fixed six-byte packet. The constructor builds the command
 * bytes, and ToBytes writes them unchanged. FromBytes replaces them from incoming data after
 * checking for null and for at least six bytes.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Sleep parancsot tartalmazó csomag.
    /// SLEEP parancs:
    /// 6 karakter.
    /// </summary>
    /// <CreateDate>2013.01.16.</CreateDate>
    /// <LastUpdate>2013.01.16.</LastUpdate>
	public class PacketSleep : IPacket
	{
        /// <summary>
        /// Méret
        /// </summary>
		public const int SIZE = 6;

        #region Fields

		/// <summary>
		/// SLEEP command bytes, 6 long when built by the constructor.
		/// </summary>
		private byte[] _sleep;

        #endregion

		#region Classes

		/// <summary>
        /// Alapértelmezett konstruktor
		/// </summary>
		public PacketSleep ()
		{
            // The five letters of SLEEP plus one more byte give the 6 that SIZE declares.
            this._sleep = Packets.GetBytesFromString("SLEEP", 6);
        }

        #endregion

		#region Properties

        /// <summary>
        /// SLEEP parancs
        /// </summary>
        public byte[] Sleep
		{
            get
            {
                return _sleep;
            }

            set
            {
                _sleep = value;
            }
        }

        #endregion

        #region Packet members

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // The constant 6 is reported even if Sleep is replaced by an array of a different
            // length.
            return PacketSleep.SIZE;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return PacketSleep.SIZE;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // -->
                bw.Write(_sleep);
                // -->

                bw.Flush();
                // Returns the stream's backing array, whose capacity was set to 6.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 6 bytes throws PacketException; null input has already thrown
            // ArgumentNullException.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _sleep);
                // -->
            }
        }

        #endregion
    }
}
