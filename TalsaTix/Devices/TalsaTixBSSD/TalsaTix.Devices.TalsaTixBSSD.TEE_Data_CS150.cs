/*
 * Converts CS150 device settings between two forms: fixed-size byte packets (the IPacket classes)
 * and editable objects (the Visual classes on EntityBase) that raise property-change notifications
 * and serialize to JSON. Each packet's Update copies one Visual object into it, turning strings
 * into fixed byte arrays and scaling some numbers. Its ToBytes and FromBytes write and read the
 * same fields in the same order, with multi-byte numbers little-endian as BinaryWriter and
 * BinaryReader use them. In the other direction the Visual Update methods walk their own
 * fixed-length lists by index and read the same index from a source object, so the source lists
 * must be at least as long. Every packet returns the constant BaseSize from both GetSize and
 * GetSizeFromBytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.Classes;
using Newtonsoft.Json;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	/// <summary>
	/// Wire layout is the 13-byte Name and nothing else, which is why BaseSize equals NAME_LENGTH.
	/// </summary>
	public class TEE_Data_Output_CS150 : IPacket
	{
        public const int NAME_LENGTH = 13;
		public const int BaseSize = 13;

		/// <summary>
		/// Starts as 13 zero bytes. The setter accepts an array of any length, and ToBytes writes
		/// whatever array is stored, so the output length depends on it.
		/// </summary>
		private byte[] _name = new byte[NAME_LENGTH];

		public byte[] Name
		{
			get { return _name; }
			set { _name = value; }
		}

		#region IPacket Members

		/// <summary>
		/// Size this packet writes; fixed, because every field has a fixed length.
		/// </summary>
		public int GetSize()
		{
			return BaseSize;
		}

		/// <summary>
		/// Minimum input length FromBytes accepts; the same constant as GetSize, since the layout
		/// has no variable part.
		/// </summary>
		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

		/// <summary>
		/// The stream is created with capacity GetSize(), so its internal array starts exactly
		/// BaseSize long and zero-filled.
		/// </summary>
		public byte[] ToBytes()
		{
			using(MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(ms);
				writer.Write(Name);
				writer.Flush();
				// GetBuffer hands back the stream's whole internal array, not a copy trimmed to
				// the bytes written. With a 13-byte Name that is exactly 13 bytes. A shorter Name
				// leaves zero bytes at the end. A longer one makes the stream grow its array, and
				// the result is then longer than BaseSize.
				return ms.GetBuffer();
			}
		}

		public void FromBytes(byte[] data)
		{
			// The null check comes first so the length check below can read data.Length.
			if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
			// Input shorter than BaseSize is rejected before any read; input longer than BaseSize
			// passes this check and its extra bytes are not looked at here.
			if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
			using(MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(ms);
				// The ref lets the shared helper set the private field directly rather than going
				// through the Name property.
				Packets.ReadFromReader(reader, ref _name);
			}
		}

		#endregion
	}

    /// <summary>
    /// Wire layout: User (1 byte), OutOn (1), SenseTime (2), AlertName (13), for 1+1+2+13 = 17
    /// bytes = BaseSize.
    /// </summary>
    public class TEE_Data_AlertInput_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int BaseSize = 17;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }

        private UInt16 _senseTime;
        public UInt16 SenseTime
        {
            get { return _senseTime; }
            set { _senseTime = value; }
        }

        /// <summary>
        /// Copies one visual input alert into this packet. AlertName is passed as the target array
        /// for the string conversion and is not reassigned here, so the packet keeps the array it
        /// already holds.
        /// </summary>
        public void Update(TEE_Data_AlertInput_CS150_Visual input)
        {
            User        = input.User;
            OutOn       = input.OutOn;            
            SenseTime   = input.SenseTime;
            StringExtensions.ToNormalByteArray(input.AlertName, AlertName);
        }
        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// This write order is the wire order: SenseTime goes before AlertName even though it is
        /// declared after it. FromBytes must read in exactly this sequence.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(SenseTime);
                writer.Write(AlertName);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the fields back in the same order ToBytes writes them; changing either method
        /// alone shifts every later field.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _senseTime);
                Packets.ReadFromReader(reader, ref _alertName);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wire layout: User, OutOn, Type (1 byte each), Threshold_DeltaT (2, signed),
    /// Hysteresis_DeltaT (2, unsigned), AlertName (13), for 3+2+2+13 = 20 bytes = BaseSize.
    /// </summary>
    public class TEE_Data_AlertTemp_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int BaseSize = 20;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte _type;
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Holds the visual threshold multiplied by 10 as a signed whole number, so negative
        /// thresholds fit.
        /// </summary>
        private Int16 _threshold_DeltaT;
        public Int16 Threshold_DeltaT
        {
            get { return _threshold_DeltaT; }
            set { _threshold_DeltaT = value; }
        }
        
        private UInt16 _hysteresis_DeltaT;
        public UInt16 Hysteresis_DeltaT
        {
            get { return _hysteresis_DeltaT; }
            set { _hysteresis_DeltaT = value; }
        }
                
        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }
                
        public void Update(TEE_Data_AlertTemp_CS150_Visual temp)
        {
            User                = temp.User;
            OutOn               = temp.OutOn;
            Type                = temp.Type;
            // Visual value times 10: for example 25.5 becomes 255 and -3.2 becomes -32. Convert
            // throws OverflowException when the product falls outside -32768..32767, that is a
            // visual value outside about -3276.8..3276.7. A fractional product is rounded to the
            // nearest whole number, with ties going to the even one.
            Threshold_DeltaT    = Convert.ToInt16(temp.Threshold_DeltaT * 10);
            // Same times-10 scaling into an unsigned field, for example 0.5 becomes 5. A negative
            // product, or one above 65535 (a visual value above 6553.5), throws OverflowException.
            Hysteresis_DeltaT   = Convert.ToUInt16(temp.Hysteresis_DeltaT * 10);
            StringExtensions.ToNormalByteArray(temp.AlertName, AlertName);
        }

        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(Type);
                // Int16 and UInt16 each take two bytes, low byte first, so the threshold and
                // hysteresis take four bytes between Type and AlertName.
                writer.Write(Threshold_DeltaT);
                writer.Write(Hysteresis_DeltaT);
                writer.Write(AlertName);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                // Reads in the same order as ToBytes. The signed and unsigned two-byte fields are
                // read into their own field types, so their signedness matches what was written.
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _type);
                Packets.ReadFromReader(reader, ref _threshold_DeltaT);
                Packets.ReadFromReader(reader, ref _hysteresis_DeltaT);
                Packets.ReadFromReader(reader, ref _alertName);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wire layout: User, OutOn, Treshold (1 byte each), AlertName (13), for 3+13 = 16 bytes =
    /// BaseSize.
    /// </summary>
    public class TEE_Data_AlertDoor_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int BaseSize = 16;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte _treshold;
        public byte Treshold
        {
            get { return _treshold; }
            set { _treshold = value; }
        }

        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }
        /// <summary>
        /// Copies the door alert from its visual form. All three numeric fields are single bytes
        /// taken over unchanged.
        /// </summary>
        public void Update(TEE_Data_AlertDoor_CS150_Visual door)
        {
            User                = door.User;
            OutOn               = door.OutOn;            
            Treshold            = door.Treshold;
            StringExtensions.ToNormalByteArray(door.AlertName, AlertName);
        }
        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(Treshold);
                writer.Write(AlertName);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _treshold);
                Packets.ReadFromReader(reader, ref _alertName);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wire layout: User, OutOn, Type, Threshold_DeltaH (1 byte each), Hysteresis_DeltaT (2),
    /// AlertName (13), for 4+2+13 = 19 bytes = BaseSize.
    /// </summary>
    public class TEE_Data_AlertHumidity_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int BaseSize = 19;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte _type;
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private byte _threshold_DeltaH;
        public byte Threshold_DeltaH
        {
            get { return _threshold_DeltaH; }
            set { _threshold_DeltaH = value; }
        }

        private UInt16 _hysteresis_DeltaT;
        public UInt16 Hysteresis_DeltaT
        {
            get { return _hysteresis_DeltaT; }
            set { _hysteresis_DeltaT = value; }
        }

        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }
        /// <summary>
        /// Copies the humidity alert from its visual form.
        /// </summary>
        public void Update(TEE_Data_AlertHumidity_CS150_Visual humidity)
        {
            User                = humidity.User;
            OutOn               = humidity.OutOn;            
            Type                = humidity.Type;
            Threshold_DeltaH    = humidity.Threshold_DeltaH;
            // Both threshold and hysteresis are copied unscaled, unlike the temperature packet,
            // which multiplies its values by 10 before storing them.
            Hysteresis_DeltaT   = humidity.Hysteresis_DeltaT;
            StringExtensions.ToNormalByteArray(humidity.AlertName, AlertName);
        }
        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(Type);
                writer.Write(Threshold_DeltaH);
                writer.Write(Hysteresis_DeltaT);
                writer.Write(AlertName);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _type);
                Packets.ReadFromReader(reader, ref _threshold_DeltaH);
                Packets.ReadFromReader(reader, ref _hysteresis_DeltaT);
                Packets.ReadFromReader(reader, ref _alertName);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wire layout: User, OutOn (1 byte each), AlertName (13), then IP_COUNT four-byte addresses:
    /// 1+1+13+50×4 = 215 bytes = BaseSize.
    /// </summary>
    public class TEE_Data_AlertPing_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int IP_COUNT = 50;
        public const int BaseSize = 215;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }

        /// <summary>
        /// Always exactly IP_COUNT entries are sent. Unused slots are cleared to 0 by Update; a new
        /// instance starts them at 0.
        /// </summary>
        private UInt32[] _ip = new uint[IP_COUNT];
        public UInt32[] Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        /// <summary>
        /// Each address string is converted into the matching slot of the fixed 50-entry array. A
        /// visual list longer than 50 throws IndexOutOfRangeException. A shorter list leaves the
        /// later slots cleared to 0.
        /// </summary>
        public void Update(TEE_Data_AlertPing_CS150_Visual ping)
        {
            User                = ping.User;
            OutOn               = ping.OutOn;            
            StringExtensions.ToNormalByteArray(ping.AlertName, AlertName);
            Array.Clear(Ip, 0, Ip.Length);
            for (int i = 0; i < ping.Ip.Count; i++) 
            {
                Ip[i] = StringExtensions.IPAddressStringToUInt32(ping.Ip[i].Ip);
            }
        }
        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Length is 215 only while Ip holds exactly IP_COUNT entries. An array of another length
        /// assigned through the setter changes the output size the same way a wrong-length name
        /// does.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(AlertName);
                // Writes every slot, filled or not, each as four bytes low byte first, so cleared
                // slots go out as four zero bytes.
                foreach (uint u in Ip)
                {
                    writer.Write(u);
                }
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the fixed header fields first and the address block last, mirroring ToBytes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _alertName);
                Packets.ReadFromReader(reader, ref _ip);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wire layout: User, OutOn (1 byte each), AlertName (13), for 15 bytes = BaseSize; this alert
    /// has no settings beyond those three.
    /// </summary>
    public class TEE_Data_AlertCharge_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int BaseSize = 15;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }
        /// <summary>
        /// Copies the charge alert from its visual form: the two bytes directly and the name string
        /// into the existing AlertName array.
        /// </summary>
        public void Update(TEE_Data_AlertCharge_CS150_Visual charge)
        {
            User                = charge.User;
            OutOn               = charge.OutOn;            
            StringExtensions.ToNormalByteArray(charge.AlertName, AlertName);
        }
        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(AlertName);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _alertName);
            }
        }

        #endregion
    }

    /// <summary>
    /// Same shape as the input alert packet: User, OutOn (1 byte each), SenseTime (2), AlertName
    /// (13), for 17 bytes = BaseSize.
    /// </summary>
    public class TEE_Data_AlertPower_CS150 : IPacket
    {
        public const int ALERT_NAME_LENGTH = 13;
        public const int BaseSize = 17;

        private byte _user;
        public byte User
        {
            get { return _user; }
            set { _user = value; }
        }

        private byte _outOn;
        public byte OutOn
        {
            get { return _outOn; }
            set { _outOn = value; }
        }

        private byte[] _alertName = new byte[ALERT_NAME_LENGTH];
        public byte[] AlertName
        {
            get { return _alertName; }
            set { _alertName = value; }
        }      

        private UInt16 _senseTime;
        public UInt16 SenseTime
        {
            get { return _senseTime; }
            set { _senseTime = value; }
        }

        public void Update(TEE_Data_AlertPower_CS150_Visual power)
        {
            User                = power.User;
            OutOn               = power.OutOn;            
            SenseTime           = power.SenseTime;
            StringExtensions.ToNormalByteArray(power.AlertName, AlertName);
        }
        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// SenseTime is written before AlertName, as in the input alert packet, and FromBytes
        /// follows the same order.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(User);
                writer.Write(OutOn);
                writer.Write(SenseTime);
                writer.Write(AlertName);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _user);
                Packets.ReadFromReader(reader, ref _outOn);
                Packets.ReadFromReader(reader, ref _senseTime);
                Packets.ReadFromReader(reader, ref _alertName);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wire layout: Numbers (20 bytes), then Rights (1 byte), for 21 bytes = BaseSize.
    /// </summary>
    public class TEE_Data_Users_CS150 : IPacket
    {
        public const int NUMBERS_LENGTH = 20;
        public const int BaseSize = 21;

        private byte[] _numbers = new byte[NUMBERS_LENGTH];

        public byte[] Numbers
        {
            get { return _numbers; }
            set { _numbers = value; }
        }
        
        public byte _rights;

        public byte Rights
        {
            get { return _rights; }
            set { _rights = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Numbers must hold exactly NUMBERS_LENGTH bytes for Rights to land at offset 20 and the
        /// output to be 21 bytes long.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Numbers);
                writer.Write(Rights);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads Numbers first and Rights last, mirroring ToBytes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _numbers);
                Packets.ReadFromReader(reader, ref _rights);
            }
        }

        #endregion
    }

    /// <summary>
    /// Root of the editable settings: eight outputs, eight users and one group of alert settings.
    /// This is the object serialized by ToJson.
    /// </summary>
    public class TEE_Data_CS150_Visual : EntityBase
    {
        private const int OUTPUT_LENGTH = 8;
        private const int USERS_LENGTH = 8;

        private List<TEE_Data_Output_CS150_Visual>    _output = new List<TEE_Data_Output_CS150_Visual>();
        private List<TEE_Data_User_CS150_Visual>      _user   = new List<TEE_Data_User_CS150_Visual>();
        private TEE_Data_Alerts_CS150_Visual          _alert  = new TEE_Data_Alerts_CS150_Visual();

        /// <summary>
        /// Builds the fixed number of entries up front so that Update, which indexes by position,
        /// has a slot for each output and user.
        /// </summary>
        public TEE_Data_CS150_Visual()
        {
            // Output inicializálása
            for (int i = 0; i < OUTPUT_LENGTH; i++)
            {
                Output.Add(new TEE_Data_Output_CS150_Visual());
            }

            // User inicializálás
            for (int i = 0; i < USERS_LENGTH; i++)
            {
                User.Add(new TEE_Data_User_CS150_Visual());
            }
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing, so the eight-entry default
        /// lists are not built on that path. The object then holds whatever the JSON supplies.
        /// </summary>
        [JsonConstructor]
        public TEE_Data_CS150_Visual(List<TEE_Data_Output_CS150_Visual> o, List<TEE_Data_User_CS150_Visual> u, TEE_Data_Alerts_CS150_Visual a)
        {
            _output = o;
            _user = u;
            _alert = a;
        }

        /// <summary>
        /// The setter compares list references: assigning a different list raises the notification,
        /// while adding, removing or editing items inside the current list raises nothing here.
        /// </summary>
        public List<TEE_Data_Output_CS150_Visual>    Output
        {
            get { return _output; }
            set
            {
                if (_output != value)
                {
                    _output = value;
                    OnPropertyChanged("Output");
                }
            }
        }

        public List<TEE_Data_User_CS150_Visual>       User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    OnPropertyChanged("User");
                }
            }
        }

        public TEE_Data_Alerts_CS150_Visual           Alert
        {
            get { return _alert; }
            set
            {
                if (_alert != value)
                {
                    _alert = value;
                    OnPropertyChanged("Alert");
                }
            }
        }

        /// <summary>
        /// Loops over this object's own list counts and reads the same index from dynamicParams.
        /// With the default eight outputs it reads dynamicParams.Output[0] through [7], so a
        /// shorter source list raises an index error partway through. Output names and user numbers
        /// are turned from bytes into strings, while Rights is copied unchanged.
        /// </summary>
        public void Update(TEE_Data_CS150 dynamicParams)
        {
            for (int i = 0; i < Output.Count; i++)
            {
                Output[i].Name = ByteArrayExtensions.ToNormalString(dynamicParams.Output[i].Name);
            }

            for (int i = 0; i < User.Count; i++)
            {
                User[i].Numbers  = ByteArrayExtensions.ToNormalString(dynamicParams.User[i].Numbers);
                User[i].Rights   = dynamicParams.User[i].Rights;
            }
            
            // Alert settings are refreshed last, through the nested object's own Update.
            Alert.Update(dynamicParams.Alert);
        }   

        /// <summary>
        /// Returns empty text, so nothing is shown where this object is displayed by its ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Serializes with default Newtonsoft.Json settings, so the public Output, User and Alert
        /// properties and their nested objects all go into the text.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Editable form of one output's name. ToString returns a fixed label, so every output shows
    /// the same caption.
    /// </summary>
    public class TEE_Data_Output_CS150_Visual : EntityBase
    {
        private string _name;

        /// <summary>
        /// These System.ComponentModel attributes supply the caption and help text that property
        /// editors show. The stated limit is 0 to 12 characters, while the packet field holds 13
        /// bytes.
        /// </summary>
        [DisplayName("Kimenet neve")]
        [Description("(0-12 karakter)")]
        public string Name
        {
            get { return _name; }
            set
            {
                // Strings compare by value here, so assigning the same text again raises no
                // notification.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public override string ToString()
        {
            return "Kimenet";
        }
    }

    /// <summary>
    /// Editable form of one user: a phone-number string and a single rights byte.
    /// </summary>
    public class TEE_Data_User_CS150_Visual : EntityBase
    {
        private string _numbers;

        /// <summary>
        /// Numbers is held as text here and turned into the packet's 20-byte field elsewhere. The
        /// stated limit is 0 to 12 characters.
        /// </summary>
        [DisplayName("Tel.szám")]
        [Description("(0-12 karakter)")]
        public string Numbers
        {
            get { return _numbers; }
            set
            {
                if (_numbers != value)
                {
                    _numbers = value;
                    OnPropertyChanged("Numbers");
                }
            }
        }

        private byte _rights;

        [DisplayName("Jog")]
        [Description("0: Nincs semmilyen joga, 1: SMS riasztást kap, 2: SMS risztást kap és szöveges parancs kiadási lehetőség, 3: SMS risztást kap, szöveges és SAXE parancs kiadási lehetőség")]
        public byte Rights
        {
            get { return _rights; }
            set
            {
                // Any byte value is accepted; the values listed in the description are not checked
                // by the setter.
                if (_rights != value)
                {
                    _rights = value;
                    OnPropertyChanged("Rights");
                }
            }
        }

        public override string ToString()
        {
            return "Felhasználó";
        }
    }
    
    /// <summary>
    /// Editable alert settings: 16 input alerts, 2 SHT humidity alerts, 2 SHT temperature alerts
    /// and 16 DS temperature alerts, plus one door, ping, charge and power alert each. Both
    /// temperature lists use the same visual type.
    /// </summary>
    public class TEE_Data_Alerts_CS150_Visual : EntityBase
    {
        private const int INPUT_LENGTH = 16;
        private const int SHT_HUMIDITY_LENGTH = 2;
        private const int SHT_TEMP_LENGTH = 2;
        private const int DS_TEMP_LENGTH = 16;
        
        private List<TEE_Data_AlertInput_CS150_Visual>    _input            = new List<TEE_Data_AlertInput_CS150_Visual>();
        private List<TEE_Data_AlertHumidity_CS150_Visual> _shtHumidity      = new List<TEE_Data_AlertHumidity_CS150_Visual>();
        private List<TEE_Data_AlertTemp_CS150_Visual>     _shtTemp          = new List<TEE_Data_AlertTemp_CS150_Visual>();
        private List<TEE_Data_AlertTemp_CS150_Visual>     _dsTemp           = new List<TEE_Data_AlertTemp_CS150_Visual>();
        private TEE_Data_AlertDoor_CS150_Visual           _door             = new TEE_Data_AlertDoor_CS150_Visual();
        private TEE_Data_AlertPing_CS150_Visual           _ping             = new TEE_Data_AlertPing_CS150_Visual();
        private TEE_Data_AlertCharge_CS150_Visual         _charge           = new TEE_Data_AlertCharge_CS150_Visual();
        private TEE_Data_AlertPower_CS150_Visual          _power            = new TEE_Data_AlertPower_CS150_Visual();

        /// <summary>
        /// Fills the four lists to their fixed counts. The four single alerts are already created
        /// by their field initializers.
        /// </summary>
        public TEE_Data_Alerts_CS150_Visual()
        {
             // Input inicializálása
            for (int i = 0; i < INPUT_LENGTH; i++)
            {
                Input.Add(new TEE_Data_AlertInput_CS150_Visual());
            }

            // ShtHumidity inicializálása
            for (int i = 0; i < SHT_HUMIDITY_LENGTH; i++)
            {
                ShtHumidity.Add(new TEE_Data_AlertHumidity_CS150_Visual());
            }

            // ShtTemp inicializálása
            for (int i = 0; i < SHT_TEMP_LENGTH; i++)
            {
                ShtTemp.Add(new TEE_Data_AlertTemp_CS150_Visual());
            }

            // DsTemp inicializálása
            for (int i = 0; i < DS_TEMP_LENGTH; i++)
            {
                DsTemp.Add(new TEE_Data_AlertTemp_CS150_Visual());
            }
        }

        /// <summary>
        /// Used by Newtonsoft.Json when deserializing. The lists and single alerts come from the
        /// JSON rather than from the default counts above.
        /// </summary>
        [JsonConstructor]
        public TEE_Data_Alerts_CS150_Visual(List<TEE_Data_AlertInput_CS150_Visual> i, List<TEE_Data_AlertHumidity_CS150_Visual> shth, List<TEE_Data_AlertTemp_CS150_Visual> shtt, List<TEE_Data_AlertTemp_CS150_Visual> dstemp,
            TEE_Data_AlertDoor_CS150_Visual door, TEE_Data_AlertPing_CS150_Visual ping, TEE_Data_AlertCharge_CS150_Visual charge, TEE_Data_AlertPower_CS150_Visual power)
        {
            _input = i;
            _shtHumidity = shth;
            _shtTemp = shtt;
            _dsTemp = dstemp;
            _door = door;
            _ping = ping;
            _charge = charge;
            _power = power;
        }

        /// <summary>
        /// Like the other list properties, this one notifies only when a different list instance is
        /// assigned.
        /// </summary>
        public List<TEE_Data_AlertInput_CS150_Visual>    Input
        {
            get { return _input; }
            set
            {
                if (_input != value)
                {
                    _input = value;
                    OnPropertyChanged("Input");
                }
            }
        }

        public List<TEE_Data_AlertHumidity_CS150_Visual>     ShtHumidity
        {
            get { return _shtHumidity; }
            set
            {
                if (_shtHumidity != value)
                {
                    _shtHumidity = value;
                    OnPropertyChanged("ShtHumidity");
                }
            }
        }
        
        public List<TEE_Data_AlertTemp_CS150_Visual>     ShtTemp
        {
            get { return _shtTemp; }
            set
            {
                if (_shtTemp != value)
                {
                    _shtTemp = value;
                    OnPropertyChanged("ShtTemp");
                }
            }
        }

        public List<TEE_Data_AlertTemp_CS150_Visual>     DsTemp
        {
            get { return _dsTemp; }
            set
            {
                if (_dsTemp != value)
                {
                    _dsTemp = value;
                    OnPropertyChanged("DsTemp");
                }
            }
        }

        /// <summary>
        /// Only the four single alerts carry a DisplayName; the list properties show under their
        /// property names.
        /// </summary>
        [DisplayName("Ajtó riasztás")]
        public TEE_Data_AlertDoor_CS150_Visual           Door
        {
            get { return _door; }
            set
            {
                if (_door != value)
                {
                    _door = value;
                    OnPropertyChanged("Door");
                }
            }
        }

        [DisplayName("Ping riasztás")]
        public TEE_Data_AlertPing_CS150_Visual           Ping
        {
            get { return _ping; }
            set
            {
                if (_ping != value)
                {
                    _ping = value;
                    OnPropertyChanged("Ping");
                }
            }
        }

        [DisplayName("Töltés riasztás")]
        public TEE_Data_AlertCharge_CS150_Visual           Charge
        {
            get { return _charge; }
            set
            {
                if (_charge != value)
                {
                    _charge = value;
                    OnPropertyChanged("Charge");
                }
            }
        }

        [DisplayName("Külső táp riasztás")]
        public TEE_Data_AlertPower_CS150_Visual            Power
        {
            get { return _power; }
            set
            {
                if (_power != value)
                {
                    _power = value;
                    OnPropertyChanged("Power");
                }
            }
        }
        /// <summary>
        /// Refreshes each list entry through that entry's own Update, reading val's list at the
        /// same index. Every source list must therefore be at least as long as the matching list
        /// here, for example 16 entries for Input and DsTemp. The four single alerts are refreshed
        /// after the lists.
        /// </summary>
        public void Update(TEE_Data_Alerts_CS150 val)
        { 
            for (int i = 0; i < Input.Count; i++)
            {
                Input[i].Update(val.Input[i]);
            }

            for (int i = 0; i < ShtHumidity.Count; i++)
            {
                ShtHumidity[i].Update(val.ShtHumidity[i]);
            }

            for (int i = 0; i < ShtTemp.Count; i++)
            {
                ShtTemp[i].Update(val.ShtTemp[i]);
            }

            for (int i = 0; i < DsTemp.Count; i++)
            {
                DsTemp[i].Update(val.DsTemp[i]);
            }
            Door.Update(val.Door);
            Ping.Update(val.Ping);
            Charge.Update(val.Charge);
            Power.Update(val.Power);
        }

        /// <summary>
        /// Returns empty text, as the root settings class does.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
