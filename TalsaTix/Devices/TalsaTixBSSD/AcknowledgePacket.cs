/*
 * Turns numbered alert codes into bit flags spread over four fields, then packs those fields into
 * a fixed 10-byte packet or reads them back. SetParameterFromAlert only ever sets bits, so a
 * caller can raise several alerts on one instance before calling ToBytes. FromBytes decodes the
 * same field order that ToBytes writes and keeps the raw input in Adat.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	public class AcknowledgePacket : IPacket, ISpecPacket, ILog
	{
		/// <summary>
		/// Fixed length that FromBytes checks against and that ToBytes uses as the buffer capacity.
		/// The five fields fill only 7 of these bytes (2+2+1+1+1), so the last 3 stay zero.
		/// </summary>
		public const int BaseSize = 10;
		private ushort _input;
		private ushort _dsTemp;
		private byte _shtHum;
		private byte _shtTemp;
		private byte _other;

		public AcknowledgePacket()
		{
		}

		public ushort Input
		{ 
			get { return _input; } 
			set { _input = value; } 
		}

		public ushort DsTemp
		{ 
			get { return _dsTemp; } 
			set { _dsTemp = value; } 
		}

		public byte ShtHum
		{ 
			get { return _shtHum; } 
			set { _shtHum = value; } 
		}

		public byte ShtTemp
		{ 
			get { return _shtTemp; } 
			set { _shtTemp = value; } 
		}

		public byte Other
		{ 
			get { return _other; } 
			set { _other = value; } 
		}

		public byte[] Adat { get; set; }

		/// <summary>
		/// Each recognised code ORs exactly one bit into one field, so repeated calls add up and
		/// nothing here clears a bit. Codes outside 791–830 change nothing. The bit is the code's
		/// offset within its block: for example, 795 is 4 past 791 and sets Input bit 4 (0x10).
		/// </summary>
		public void SetParameterFromAlert(int tipus)
		{
			switch (tipus)
			{
				case 791:
					Input |= 0x1;
					break;

				case 792:
					Input |= 0x2;
					break;

				case 793:
					Input |= 0x4;
					break;

				case 794:
					Input |= 0x8;
					break;

				case 795:
					Input |= 0x10;
					break;

				case 796:
					Input |= 0x20;
					break;

				case 797:
					Input |= 0x40;
					break;

				case 798:
					Input |= 0x80;
					break;

				case 799:
					Input |= 0x100;
					break;

				case 800:
					Input |= 0x200;
					break;

				case 801:
					Input |= 0x400;
					break;

				case 802:
					Input |= 0x800;
					break;

				case 803:
					Input |= 0x1000;
					break;

				case 804:
					Input |= 0x2000;
					break;

				case 805:
					Input |= 0x4000;
					break;

				case 806:
					Input |= 0x8000;
					break;

				// Codes 807–822 follow the same pattern in the second 16-bit field: for example,
				// 809 is 2 past 807 and sets 0x4.
				case 807:
					DsTemp |= 0x1;
					break;

				case 808:
					DsTemp |= 0x2;
					break;

				case 809:
					DsTemp |= 0x4;
					break;

				case 810:
					DsTemp |= 0x8;
					break;

				case 811:
					DsTemp |= 0x10;
					break;

				case 812:
					DsTemp |= 0x20;
					break;

				case 813:
					DsTemp |= 0x40;
					break;

				case 814:
					DsTemp |= 0x80;
					break;

				case 815:
					DsTemp |= 0x100;
					break;

				case 816:
					DsTemp |= 0x200;
					break;

				case 817:
					DsTemp |= 0x400;
					break;

				case 818:
					DsTemp |= 0x800;
					break;

				case 819:
					DsTemp |= 0x1000;
					break;

				case 820:
					DsTemp |= 0x2000;
					break;

				case 821:
					DsTemp |= 0x4000;
					break;

				case 822:
					DsTemp |= 0x8000;
					break;

                // The byte-sized fields use only their low bits: two for ShtHum and ShtTemp, four
                // for Other.
                case 823:
                    ShtHum |= 0x1;
                    break;
                case 824:
                    ShtHum |= 0x2;
                    break;

                case 825:
                    ShtTemp |= 0x1;
                    break;
                case 826:
                    ShtTemp |= 0x2;
                    break;
                case 827:
                    Other |= 0x1;
                    break;

                case 828:
                    Other |= 0x2;
                    break;

                case 829:
                    Other |= 0x4;
                    break;

                case 830:
                    Other |= 0x8;
                    break;

            }
        }


        #region IPacket memberek
        public int GetSize()
		{
			return BaseSize;
		}

		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

		/// <summary>
		/// Writes the fields in the order FromBytes reads them. GetBuffer returns the stream's
		/// whole backing array, which was allocated with BaseSize capacity, so the result is 10
		/// bytes with trailing zeros rather than just the 7 bytes written.
		/// </summary>
		public byte[] ToBytes()
		{
			using (MemoryStream stream = new MemoryStream(this.GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(Input);
				writer.Write(DsTemp);
				writer.Write(ShtHum);
				writer.Write(ShtTemp);
				writer.Write(Other);
				
				writer.Flush();

				return stream.GetBuffer();
			}
		}

		/// <summary>
		/// Requires at least BaseSize bytes even though only the first 7 are decoded. Bytes past
		/// those are ignored by the reads, but the whole array is stored in Adat as the same
		/// reference the caller passed.
		/// </summary>
		public void FromBytes(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < GetSizeFromBytes())
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream stream = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(stream);
				Packets.ReadFromReader(reader, ref this._input);
				Packets.ReadFromReader(reader, ref this._dsTemp);
				Packets.ReadFromReader(reader, ref this._shtHum);
				Packets.ReadFromReader(reader, ref this._shtTemp);
				Packets.ReadFromReader(reader, ref this._other);		
			}
			this.Adat = data;
		}

		#endregion
	}
}
