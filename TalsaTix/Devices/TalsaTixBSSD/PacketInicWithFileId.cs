/*
 * Builds an outgoing request packet that holds an "INIC" tag, a record id and a file index. SIZE
 * of 13 matches a 5-byte tag plus two 32-bit values. The packet is send-only, and decoding it
 * throws.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	public class PacketInicWithFileId : IPacket
	{
		public const int SIZE = 13;
		private byte[] _inic;
		private uint _recordId;
		private uint _fileIndex;

        public PacketInicWithFileId(uint fileIndex, uint recordId)
		{
			_inic = Packets.GetBytesFromString("INIC", 5);
			_fileIndex = fileIndex;
            RecordId = recordId;
		}

		public byte[] Inic
		{ 
			get { return _inic; } 
			set { _inic = value; } 
		}

        public uint RecordId
		{ 
			get { return _recordId; } 
			set { _recordId = value; } 
		}

		public uint FileIndex
		{ 
			get { return _fileIndex; } 
			set { _fileIndex = value; } 
		}

		#region IPacket members
		
		public int GetSize()
		{
			return SIZE;
		}

		public int GetSizeFromBytes()
		{
			return SIZE;
		}

		/// <summary>
		/// The record id is written before the file index, which is the reverse of the
		/// constructor's argument order. If Inic is replaced with an array of a different length,
		/// the output no longer matches SIZE.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(_inic);
				writer.Write(_recordId);
				writer.Write(_fileIndex);
				writer.Flush();

				return stream.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			// The packet is outgoing only, so any attempt to parse one throws.
			throw new NotSupportedException();
		}
		
		#endregion
	}
}
