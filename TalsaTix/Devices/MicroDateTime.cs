/*
 * Holds a timestamp as six bytes (year, month, day, hour, minute, second) and keeps the year as an
 * offset from 2000 so it fits in one byte. It converts to and from DateTime and serialises through
 * ToBytes and FromBytes, which use the same field order. Fields are not range-checked when set, so
 * an invalid date only shows up when ToDateTime runs.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices
{
	public class MicroDateTime : IPacket
	{
		public const int SIZE = 6;

		byte _Year;
		byte _Month;
		byte _Day;
		byte _Hour;
		byte _Minute;
		byte _Second;

		public MicroDateTime()
		{
		}
		public MicroDateTime(DateTime dt) : this(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second)
		{
		}
		/// <summary>
		/// Years from 2000 on are stored minus 2000, so 2023 becomes 23. All values are narrowed by
		/// an unchecked cast, so the year 2256 wraps to 0.
		/// </summary>
		public MicroDateTime(int year, int month, int day, int hour, int minute, int second)
		{
			if (year < 2000)
			{
				_Year = (byte)year;
			}
			else
			{
				_Year = (byte)(year - 2000);
			}
			this._Month = (byte)month;
			this._Day = (byte)day;
			this._Hour = (byte)hour;
			this._Minute = (byte)minute;
			this._Second = (byte)second;
		}
		public MicroDateTime(byte year, byte month, byte day, byte hour, byte minute, byte second)
		{
			this._Year = year;
			this._Month = month;
			this._Day = day;
			this._Hour = hour;
			this._Minute = minute;
			this._Second = second;
		}
		/// <summary>
		/// Every field of this instance is 0, which ToDateTime reports as DateTime.MinValue.
		/// </summary>
		public static MicroDateTime MinValue
		{
			get
			{
				return new MicroDateTime();
			}
		}
		public int Year
		{
			get
			{
				return _Year + 2000;
			}
			set
			{
				// The year is stored as value minus 2000, so 2000 becomes byte 0.
				if (value < 2000) throw new PacketException("Az év minimum értéke 2000.");
				_Year = (byte)(value - 2000);
			}
		}
		public byte Month
		{
			get
			{
				return this._Month;
			}
			set
			{
				this._Month = value;
			}
		}
		public byte Day
		{
			get
			{
				return this._Day;
			}
			set
			{
				this._Day = value;
			}
		}
		public byte Hour
		{
			get
			{
				return this._Hour;
			}
			set
			{
				this._Hour = value;
			}
		}
		public byte Minute
		{
			get
			{
				return this._Minute;
			}
			set
			{
				this._Minute = value;
			}
		}
		public byte Second
		{
			get
			{
				return this._Second;
			}
			set
			{
				this._Second = value;
			}
		}

		public static MicroDateTime FromDateTime(DateTime value)
		{
			if (value.Year < 2000) throw new PacketException("A paraméterben megadott \"value\" év értéke 2000 felett kell hogy legyen.");

			return new MicroDateTime(value.Year, (int)(byte)value.Month, (int)(byte)value.Day, (int)(byte)value.Hour, (int)(byte)value.Minute, (int)(byte)value.Second);
		}
		public DateTime ToDateTime()
		{
			try
			{
				// A stored year byte of 0, as in MinValue or the year 2000, returns
				// DateTime.MinValue. Any date that DateTime rejects, such as month 0 or April 31,
				// also ends there through the catch.
				if (_Year <= 0) return DateTime.MinValue;

				return new DateTime(Year, Month, Day, Hour, Minute, Second);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}
		public MicroDateTime Copy()
		{
			return new MicroDateTime(_Year, _Month, _Day, _Hour, _Minute, this.Second);
		}
		public int GetSize()
		{
			return 6;
		}
		public int GetSizeFromBytes()
		{
			return 6;
		}
		public byte[] ToBytes()
		{
			// The stream starts with capacity six and exactly six bytes are written, so GetBuffer
			// returns a six-byte array in the order FromBytes reads back.
			using (MemoryStream msmemoryStream = new MemoryStream(GetSize()))
			{
				BinaryWriter bwbinaryWriter = new BinaryWriter(msmemoryStream);

				bwbinaryWriter.Write(this._Year);
				bwbinaryWriter.Write(this._Month);
				bwbinaryWriter.Write(this._Day);
				bwbinaryWriter.Write(this._Hour);
				bwbinaryWriter.Write(this._Minute);
				bwbinaryWriter.Write(this._Second);

				bwbinaryWriter.Flush();
				return msmemoryStream.GetBuffer();
			}
		}
		public void FromBytes(byte[] data)
		{
			if (data == null) throw new ArgumentNullException("A 'data' erteke null.");
			// Bytes after the first six are ignored.
			if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' merete tul kicsi.");

			using (MemoryStream msmemoryStream = new MemoryStream(data))
			{
				BinaryReader brbinaryReader = new BinaryReader(msmemoryStream);
				this._Year = brbinaryReader.ReadByte();
				this._Month = brbinaryReader.ReadByte();
				this._Day = brbinaryReader.ReadByte();
				this._Hour = brbinaryReader.ReadByte();
				this._Minute = brbinaryReader.ReadByte();
				this._Second = brbinaryReader.ReadByte();
			}
		}
		public bool IsEqual(MicroDateTime microdatetime2)
		{
			// Two values are equal only when all six parts match. Year compares the stored byte
			// plus 2000.
			if (this.Year != microdatetime2.Year || this.Month != microdatetime2.Month || this.Day != microdatetime2.Day
				|| this.Hour != microdatetime2.Hour || this.Minute != microdatetime2.Minute || this.Second != microdatetime2.Second)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}


}
