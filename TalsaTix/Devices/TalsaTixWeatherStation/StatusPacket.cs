/*
 * Holds a parameter version and two file indexes, and converts them to and from a 10-byte layout.
 * BinaryWriter writes that layout little-endian, and FromBytes reads it back in the same order.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.Database;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	public class StatusPacket : IPacket
	{
		/// <summary>
		/// 2 bytes for ParamsVersion plus 4 each for WriteFileIndex and ReadFileIndex: 2 + 4 + 4 =
		/// 10.
		/// </summary>
		public const int Size = 10;

		public StatusPacket()
		{
		}

		#region Properties

		ushort _paramsVersion;
		public ushort ParamsVersion
		{
			get { return _paramsVersion; }
			set { _paramsVersion = value; }
		}

		uint _writeFileIndex;
		/// <summary>
		/// Ide írjuk bele a FirstFileIndex++
		/// </summary>
		public uint WriteFileIndex
		{
			get { return _writeFileIndex; }
			set { _writeFileIndex = value; }
		}

		uint _readFileIndex;
		/// <summary>
		/// Ezt az indexet kell elolvasnunk a fileból Beolvasás után FirstFileIndex++ 
		/// </summary>
		public uint ReadFileIndex
		{
			get { return _readFileIndex; }
			set { _readFileIndex = value; }
		}

		#endregion

		#region IPacket Members

		public int GetSize()
		{
			return Size;
		}

		public int GetSizeFromBytes()
		{
			return Size;
		}

		public byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream( GetSize() ))
			{
				BinaryWriter bw = new BinaryWriter( ms );
				// The write order is the wire layout: version at bytes 0-1, write index at 2-5 and
				// read index at 6-9; FromBytes must read in the same order.
				bw.Write( ParamsVersion );
				bw.Write( WriteFileIndex );
				bw.Write( ReadFileIndex );

				bw.Flush();
				return ms.GetBuffer();
			}
		}

		public void FromBytes( byte[] data )
		{
			int size = GetSizeFromBytes();
			if (data == null)
				throw new ArgumentNullException( "A 'data' értéke null." );

			// Input longer than 10 bytes passes this check.
			if (data.Length < size)
				throw new PacketException( "A 'data' mérete túl kicsi." );

			using (MemoryStream ms = new MemoryStream( data ))
			{
				BinaryReader br = new BinaryReader( ms );
				Packets.ReadFromReader( br, ref _paramsVersion );
				Packets.ReadFromReader( br, ref _writeFileIndex );
				Packets.ReadFromReader( br, ref _readFileIndex );
			}
		}

		#endregion
	}
}
