/*
 * Holds one device status reading: four counters and a timestamp form a header, followed by a
 * nested Kullancs2StatusBasePacket. Instances are built empty, from a StatusPacket, from a log
 * entry or from a database row. They serialize to a byte layout with the header first and the
 * nested packet filling the rest, and parse back from it. Refresh and Copy move values between
 * instances, and setters notify only when a value changes.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using Newtonsoft.Json;

namespace TalsaTix.Devices.Kullancs2
{
	public class Kullancs2AllapotPacket : AAllapotPacket
	{
		/// <summary>
		/// Fixed header length ahead of the nested status bytes; FromBytes hands everything past it
		/// to the status packet, so a 43-byte input, the accepted minimum of 16 + 27, leaves
		/// exactly 27 bytes.
		/// </summary>
		public const int BaseSize = 16;
		private ushort _readIndex;

		public Kullancs2AllapotPacket()
		{
			StatusBasePacket = new Kullancs2StatusBasePacket();
			_datumIdo = new MicroDateTime();
			DTDatumIdo = _datumIdo.ToDateTime();
		}
		/// <summary>
		/// Shares the given packet's status object instead of copying it, so changes through either
		/// holder are seen by both.
		/// </summary>
		public Kullancs2AllapotPacket(StatusPacket sp)
		{
			_datumIdo = new MicroDateTime();
			DTDatumIdo = _datumIdo.ToDateTime();
			this.StatusBasePacket = sp.StatusBasePacket;
		}
		/// <summary>
		/// The as cast leaves StatusBasePacket null when the log entry holds another type.
		/// </summary>
		public Kullancs2AllapotPacket(BaseLogPacket baseLogPacket)
		{
			DTDatumIdo = baseLogPacket.DTDatumIdo;
			DatumIdo = new MicroDateTime(this.DTDatumIdo);

			StatusBasePacket = (baseLogPacket.ILog as Kullancs2StatusBasePacket);
		}
		/// <summary>
		/// DateTime.Parse reads datum_ido under the current culture; the status part is rebuilt
		/// from the same row.
		/// </summary>
		public Kullancs2AllapotPacket(DataRow dr)
		{
			DTDatumIdo = DateTime.Parse(dr["datum_ido"].ToString());
			DatumIdo = new MicroDateTime(DTDatumIdo);
			StatusBasePacket = new Kullancs2StatusBasePacket(dr);
		}

		public ushort ReadIndex
		{
			get
			{
				return _readIndex;
			}
			set
			{
				if (_readIndex != value)
				{
					this._readIndex = value;
					OnPropertyChanged("ReadIndex");
				}
			}
		}

		private ushort _writeIndex;
		public ushort WriteIndex
		{
			get
			{
				return _writeIndex;
			}
			set
			{
				if (_writeIndex != value)
				{
					this._writeIndex = value;
					OnPropertyChanged("WriteIndex");
				}
			}
		}
		private ushort _szinkronizalatlanNaplokSzama;
		public ushort SzinkronizalatlanNaplokSzama
		{
			get
			{
				return _szinkronizalatlanNaplokSzama;
			}
			set
			{
				if (_szinkronizalatlanNaplokSzama != value)
				{
					this._szinkronizalatlanNaplokSzama = value;
					OnPropertyChanged("SzinkronizalatlanNaplokSzama");
				}
			}
		}

		private uint _ciklusIdo;
		public uint CiklusIdo
		{
			get
			{
				return this._ciklusIdo;
			}
			set
			{
				if (this._ciklusIdo != value)
				{
					this._ciklusIdo = value;
					OnPropertyChanged("CiklusIdo");
				}
			}
		}

		private MicroDateTime _datumIdo;
		public MicroDateTime DatumIdo
		{
			get
			{
				return this._datumIdo;
			}
			set
			{
				if (this._datumIdo != value)
				{
					this._datumIdo = value;
					OnPropertyChanged("DatumIdo");
				}
			}
		}

		/// <summary>
		/// Throws NullReferenceException when the argument is not a Kullancs2AllapotPacket, since
		/// the as cast yields null. The date is copied so the packets do not share it, while the
		/// status object is updated in place.
		/// </summary>
		public override void Refresh(AAllapotPacket aallapotpacket)
		{
			Kullancs2AllapotPacket allapotpacket = (aallapotpacket as Kullancs2AllapotPacket);
			this.DatumIdo = allapotpacket.DatumIdo.Copy();
			this.DTDatumIdo = allapotpacket.DTDatumIdo;
			this.ReadIndex = allapotpacket.ReadIndex;
			this.WriteIndex = allapotpacket.WriteIndex;
			this.SzinkronizalatlanNaplokSzama = allapotpacket.SzinkronizalatlanNaplokSzama;
			CiklusIdo = allapotpacket.CiklusIdo;
			this.StatusBasePacket.Refresh(allapotpacket.StatusBasePacket);
		}

		public override AAllapotPacket Copy()
		{
			Kullancs2AllapotPacket p = new Kullancs2AllapotPacket();
			// The date is rebuilt from DTDatumIdo rather than taken from _datumIdo, and DTDatumIdo
			// is derived back from it so both agree in the copy.
			p.DatumIdo = new MicroDateTime(this.DTDatumIdo);
			p.DTDatumIdo = p.DatumIdo.ToDateTime();
			p.ReadIndex = this.ReadIndex;
			p.WriteIndex = this.WriteIndex;
			p.SzinkronizalatlanNaplokSzama = this.SzinkronizalatlanNaplokSzama;
			p.CiklusIdo = this.CiklusIdo;
			p.StatusBasePacket = this.StatusBasePacket.Copy();

			return p;
		}
		public override int GetSize()
		{
			return StatusBasePacket.GetSize() + BaseSize;
		}

		public override int GetSizeFromBytes()
		{
			return StatusBasePacket.GetSizeFromBytes() + BaseSize;
		}

		/// <summary>
		/// Header order must match FromBytes. GetBuffer returns the stream's whole internal array,
		/// sized by the GetSize capacity unless writing outgrew it.
		/// </summary>
		public override byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(this.GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write(this.ReadIndex);
				bw.Write(this.WriteIndex);
				bw.Write(this.SzinkronizalatlanNaplokSzama);
				bw.Write(this.CiklusIdo);
				bw.Write(this.DatumIdo.ToBytes());
				bw.Write(StatusBasePacket.ToBytes());
				bw.Flush();
				return ms.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException(
					string.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length,
						GetSizeFromBytes()));

			using (MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);
				// Reads go into backing fields, so no PropertyChanged fires for these values;
				// DTDatumIdo is set from the parsed date afterwards.
				Packets.ReadFromReader(br, ref this._readIndex);
				Packets.ReadFromReader(br, ref this._writeIndex);
				Packets.ReadFromReader(br, ref this._szinkronizalatlanNaplokSzama);
				Packets.ReadFromReader(br, ref this._ciklusIdo);
				Packets.ReadFromReader(br, this._datumIdo);
				StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));
				DTDatumIdo = _datumIdo.ToDateTime();
			}
		}
	}
}
