/*
 * One entry of the card index table that PacketIndexTabla sends to the reader: a single 16-bit
 * card id, written little-endian as 2 bytes. It can only be serialised; FromBytes throws
 * NotSupportedException.
 */
using System;
using System.IO;

namespace TalsaTix.Devices.MultiRFIDReader
{
    public class PacketIndexTablaElement : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// PacketIndexTabla multiplies this by its entry count. For example, its maximum of 110
        /// entries adds 220 bytes after its 9-byte base.
        /// </summary>
        public const int BASE_SIZE = 2;

		#region Private fields

        private UInt16 _kartyaId;

		#endregion

        #region Constructors

        /// <summary>
        /// Leaves the id at zero. PacketIndexTabla creates such an instance only to ask for the
        /// entry size.
        /// </summary>
        public PacketIndexTablaElement()
        { 
        }

        public PacketIndexTablaElement(UInt16 kartyaId)
		{
             this._kartyaId = kartyaId;
        }

        #endregion
        #region Properties

        public UInt16 KartyaId
        {
            get { return _kartyaId; }
        }

        #endregion

        #region Implementation of IPacket

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public Int32 GetSize()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public Int32 GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
        /// </summary>
        /// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
        public Byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter bWriter = new BinaryWriter(memStream);

                bWriter.Write(_kartyaId);

                bWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();   
        }
        #endregion

    }
}
