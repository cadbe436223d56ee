/*
 * Combines a StatusPacket and a full status packet into one byte stream. ToBytes writes the status
 * bytes and then the full status bytes. FromBytes splits incoming data at StatusPacket.Size, gives
 * the first part to the status packet and passes everything after it to the full status packet.
 */
using System;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	public class StatusExtendedPacket : IPacket
	{
		/// <summary>
		/// Static and computed once from the sizes of both parts; with StatusPacket.Size of 10, the
		/// full status part starts at byte 10.
		/// </summary>
		public static int Size = StatusPacket.Size + TalsaTixWeatherStationFullStatusPacket.Size;

		StatusPacket _statusPacket;
		public StatusPacket StatusPacket { get { return _statusPacket; } set { this._statusPacket = value; } }

		TalsaTixWeatherStationFullStatusPacket _TalsaTixWeatherStationFullStatusPacket;
		public TalsaTixWeatherStationFullStatusPacket TalsaTixWeatherStationFullStatusPacket { get { return _TalsaTixWeatherStationFullStatusPacket; } set { this._TalsaTixWeatherStationFullStatusPacket = value; } }

		public StatusExtendedPacket()
		{
			this.StatusPacket = new StatusPacket();
			this.TalsaTixWeatherStationFullStatusPacket = new TalsaTixWeatherStationFullStatusPacket();
		}

		#region IPacket Members

		public int GetSize()
		{
			return StatusExtendedPacket.Size;
		}

		public int GetSizeFromBytes()
		{
			return StatusExtendedPacket.Size;
		}

		public byte[] ToBytes()
		{
			using(System.IO.MemoryStream ms = new System.IO.MemoryStream(this.GetSize()))
			{
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

				bw.Write(this.StatusPacket.ToBytes());
				bw.Write(this.TalsaTixWeatherStationFullStatusPacket.ToBytes());

				bw.Flush();
				return ms.GetBuffer();
			}
		}

		public void FromBytes( byte[] data )
		{
			int size = this.GetSizeFromBytes();
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using(System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
			{
				System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

				this._statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
				// Takes all remaining bytes rather than a fixed count, so any bytes beyond the
				// expected size are handed to the full status packet.
				this._TalsaTixWeatherStationFullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
			}
		}

		#endregion
	}
}
