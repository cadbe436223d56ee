/*
 * Holds one module's status as a bindable object: it decodes a fixed 12-byte little-endian packet,
 * turns the status byte into light, car, control and error flags, and builds a display colour and
 * message from them. FromBytes writes the raw fields directly and then calls RefreshFromStatus,
 * which derives every flag and then Color and Message. Refresh and Copy take raw values from
 * another instance through the property setters, and they also finish with RefreshFromStatus.
 * ToBytes writes the same six raw fields back in the order FromBytes reads them. Every setter
 * raises a change notification only when the value actually differs.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Fixed 12-byte status packet of a module, in BinaryWriter little-endian order: Id 4, Status
    /// 1, Analog 2, two thresholds 2+2, Szoftver 1. GyariSzam is not part of the bytes.
    /// </summary>
    public class MeroModulStatusPacket : EntityBase, IPacket
    {
        /// <summary>
        /// The byte count is the sum of the field widths: 4 + 1 + 2 + 2 + 2 + 1 = 12. GetSize
        /// returns it, and ToBytes uses it as the stream capacity.
        /// </summary>
        public const int Size = 12;
        /// <summary>
        /// FromBytes uses this, so longer buffers are accepted and only the first 12 bytes are
        /// read.
        /// </summary>
        public const int MinSize = 12;

        /// <summary>
        /// These six fields are the wire fields. FromBytes fills them by ref, bypassing the
        /// setters, and ToBytes writes them in this same order.
        /// </summary>
        private UInt32 _id;
        private Byte _status;
        private UInt16 _analog;
        private UInt16 _zonaVezerloAnalogKuszob;
        private UInt16 _zonaVezerloAnalogKuszobAlso;
        private Byte _szoftver;
        /// <summary>
        /// This field is only changed through its property or through Refresh. FromBytes leaves it
        /// untouched, so a decoded packet keeps its earlier value, or 0 on a new instance.
        /// </summary>
        private UInt32 _gyariSzam;

        /// <summary>
        /// These flags are outputs of RefreshFromStatus. Setting one directly does not change
        /// Status, ToBytes ignores them, and the next RefreshFromStatus overwrites them.
        /// </summary>
        private Boolean _isRedLight;
        private Boolean _isRedFlushing;
        private Boolean _isGreenLight;
        private Boolean _isGreenFlushing;
        private Boolean _isCommunicationError;
        private Boolean _isCar;
        private Boolean _isVezerles1;
        private Boolean _isVezerles2;

        private String _errorString;
        /// <summary>
        /// Color and Message are recomputed together at the end of RefreshFromStatus from the flags
        /// above.
        /// </summary>
        private Brush _color;
        private String _message;


        /// <summary>
        /// Gray with no message until a status is decoded.
        /// </summary>
        public MeroModulStatusPacket()
        {
            // Going through the setters raises change events, because the fields start as null.
            // The Message setter sees null and "" as different values.
            Color = Brushes.Gray;
            Message = "";
        }

        #region Properties

        public UInt32 Id
        {
            get
            {
                return _id;
            }
            set
            {
                // The early return is the shared pattern for every property: an unchanged value
                // raises no event, so Refresh with identical data raises no events for the raw
                // fields.
                if (_id == value) return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public Byte Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        public UInt16 Analog
        {
            get
            {
                return _analog;
            }
            set
            {
                if (_analog == value) return;
                _analog = value;
                OnPropertyChanged("Analog");
            }
        }

        public UInt16 ZonaVezerloAnalogKuszob
        {
            get
            {
                return _zonaVezerloAnalogKuszob;
            }
            set
            {
                if (_zonaVezerloAnalogKuszob == value) return;
                _zonaVezerloAnalogKuszob = value;
                OnPropertyChanged("ZonaVezerloAnalogKuszob");
            }
        }

        public UInt16 ZonaVezerloAnalogKuszobAlso
        {
            get
            {
                return _zonaVezerloAnalogKuszobAlso;
            }
            set
            {
                if (_zonaVezerloAnalogKuszobAlso == value) return;
                _zonaVezerloAnalogKuszobAlso = value;
                OnPropertyChanged("ZonaVezerloAnalogKuszobAlso");
            }
        }

        public Byte Szoftver
        {
            get
            {
                return _szoftver;
            }
            set
            {
                if (_szoftver == value) return;
                _szoftver = value;
                OnPropertyChanged("Szoftver");
            }
        }

        public UInt32 GyariSzam
        {
            get
            {
                return _gyariSzam;
            }
            set
            {
                if (_gyariSzam == value) return;
                _gyariSzam = value;
                OnPropertyChanged("GyariSzam");
            }
        }

        public Boolean IsRedLight
        {
            get
            {
                return _isRedLight;
            }
            set
            {
                if (_isRedLight == value) return;
                _isRedLight = value;
                OnPropertyChanged("IsRedLight");
            }
        }

        public Boolean IsRedFlushing
        {
            get
            {
                return _isRedFlushing;
            }
            set
            {
                if (_isRedFlushing == value) return;
                _isRedFlushing = value;
                OnPropertyChanged("IsRedFlushing");
            }
        }

        public Boolean IsGreenLight
        {
            get
            {
                return _isGreenLight;
            }
            set
            {
                if (_isGreenLight == value) return;
                _isGreenLight = value;
                OnPropertyChanged("IsGreenLight");
            }
        }

        public Boolean IsGreenFlushing
        {
            get
            {
                return _isGreenFlushing;
            }
            set
            {
                if (_isGreenFlushing == value) return;
                _isGreenFlushing = value;
                OnPropertyChanged("IsGreenFlushing");
            }
        }

        public Boolean IsCommunicationError
        {
            get
            {
                return _isCommunicationError;
            }
            set
            {
                if (_isCommunicationError == value) return;
                _isCommunicationError = value;
                OnPropertyChanged("IsCommunicationError");
            }
        }

        public Boolean IsCar
        {
            get
            {
                return _isCar;
            }
            set
            {
                if (_isCar == value) return;
                _isCar = value;
                OnPropertyChanged("IsCar");
            }
        }

        public Boolean IsVezerles1
        {
            get
            {
                return _isVezerles1;
            }
            set
            {
                if (_isVezerles1 == value) return;
                _isVezerles1 = value;
                OnPropertyChanged("IsVezerles1");
            }
        }

        public Boolean IsVezerles2
        {
            get
            {
                return _isVezerles2;
            }
            set
            {
                if (_isVezerles2 == value) return;
                _isVezerles2 = value;
                OnPropertyChanged("IsVezerles2");
            }
        }



        public String ErrorString
        {
            get
            {
                return _errorString;
            }
            set
            {
                if (_errorString == value) return;
                _errorString = value;
                OnPropertyChanged("ErrorString");
            }
        }

        public Brush Color
        {
            get
            {
                return _color;
            }
            set
            {
                // Brushes are compared by reference, so a different Brush object with the same
                // colour still counts as a change.
                if (_color == value) return;
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        public String Message
        {
            get
            {
                return _message;
            }
            set
            {
                // Uses String.Equals so two null values count as equal.
                if (String.Equals(_message,value)) return;
                _message = value;
                OnPropertyChanged("Message");
                
            }
        }

        #endregion Properties

        #region Methods

        public override String ToString()
        {
            // For example, Id 5 with Status 0x24 gives "Id: 5; Státusz: 36; ", because the status
            // byte is printed in decimal.
            return String.Format("Id: {0}; Státusz: {1}; ", Id, Status);
        }

        /// <summary>
        /// Derived flags, colour and message are not copied; RefreshFromStatus rebuilds them from
        /// Status.
        /// </summary>
        public void Refresh(MeroModulStatusPacket mmsp)
        {
            Id = mmsp.Id;
            GyariSzam = mmsp.GyariSzam;
            // Status must be assigned before RefreshFromStatus runs below, because that method
            // reads the _status field.
            Status = mmsp.Status;
            Analog = mmsp.Analog;
            ZonaVezerloAnalogKuszob = mmsp.ZonaVezerloAnalogKuszob;
            ZonaVezerloAnalogKuszobAlso = mmsp.ZonaVezerloAnalogKuszobAlso;
            Szoftver = mmsp.Szoftver;
           
            RefreshFromStatus();

        }

        public MeroModulStatusPacket Copy()
        {
            // The new instance starts gray with an empty message. Refresh then copies the raw
            // values and recomputes the derived state, so ErrorString is not carried over.
            var mmsp = new MeroModulStatusPacket();
            mmsp.Refresh(this);
            return mmsp;
        }

        private void _setErrorString()
        {
        }

        /// <summary>
        /// Bits of Status: 0x01 green on, 0x02 green flashing, 0x04 red on, 0x08 red flashing, 0x10
        /// communication error, 0x20 car, 0x40 and 0x80 Vezerles1/2. For example 0x24 gives red on
        /// plus car.
        /// </summary>
        public void RefreshFromStatus()
        {
            
            // Each bit is tested against the field, not the property. For example, with 0x24, 0x24
            // & 0x04 = 0x04 sets red on, 0x24 & 0x20 = 0x20 sets car, and all other tests give 0.
            IsRedLight = (_status & 0x04) > 0;
            IsRedFlushing = (_status & 0x08) > 0;
            IsGreenLight = (_status & 0x01) > 0;
            IsGreenFlushing = (_status & 0x02) > 0;
            IsCommunicationError = (_status & 0x10) > 0;
            IsCar = (_status & 0x20) > 0;

            // The two control bits set only their own flags. Nothing later in this method adds
            // them to Color or Message.
            IsVezerles1 = (_status & 0x40) > 0;
            IsVezerles2 = (_status & 0x80) > 0;
            // On a communication error the other bits cannot be relied on, so every other flag is
            // cleared and only the error is shown.
            if (IsCommunicationError) 
            {
                IsRedLight = false;
                IsRedFlushing = false;
                IsGreenLight = false;
                IsGreenFlushing = false;
                IsCar = false;
                IsVezerles1 = false;
                IsVezerles2 = false;
                
            }

            // The later checks win for Color, so the order gives the priority: error red, then car
            // gray, then green, then red. Message lists every active state, one per line.
            var sb = new StringBuilder();
            // For example, 0x05 (red and green on) first sets Orange, then Green overrides it. The
            // message then has two lines, the red line first.
            if (IsRedLight)
            {
                Color = Brushes.Orange;
                sb.AppendLine("Piros lámpa világít!");
            }
            if (IsRedFlushing)
            {
                Color = Brushes.DarkOrange;
                sb.AppendLine("Piros lámpa villog!");
            }
            if (IsGreenLight)
            {
                Color = Brushes.Green;
                sb.AppendLine("Zöld lámpa világít!");
            }
            if (IsGreenFlushing)
            {
                Color = Brushes.DarkGreen;
                sb.AppendLine("Zöld lámpa villog!");
            }
            if (IsCar)
            {
                Color = Brushes.Gray;
                sb.AppendLine("Van autó!");
            }
            if (IsCommunicationError)
            {
                Color = Brushes.Red;
                sb.AppendLine("Kommunikációs hiba!");
            }
            // With no bit set the message is empty and Color goes back to gray.
            if (sb.Length == 0) Color = Brushes.Gray;
            // AppendLine ends every line, including the last one, with Environment.NewLine, so a
            // non-empty Message always ends with a line break.
            Message = sb.ToString();
        }

        #endregion Methods

        #region Protokol

        /// <summary>
        /// Because these are virtual, a subclass can change the buffer capacity used by ToBytes and
        /// the minimum length checked by FromBytes separately.
        /// </summary>
        public virtual Int32 GetSize()
        {
            return Size;
        }

        public virtual Int32 GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual Byte[] ToBytes()
        {
            // GetBuffer returns the whole internal array; with capacity 12 and exactly 12 bytes
            // written, its length is 12.
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                // BinaryWriter writes little-endian. For example, Id 1 and Status 0x24 start the
                // buffer as 01 00 00 00 24, followed by Analog's two bytes.
                bw.Write(Id);
                bw.Write(Status);
                bw.Write(Analog);
                bw.Write(ZonaVezerloAnalogKuszob);
                bw.Write(ZonaVezerloAnalogKuszobAlso);
                bw.Write(Szoftver);
                // Flush pushes everything written into the MemoryStream before its buffer is
                // returned.
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public virtual void FromBytes(Byte[] data)
        {
            // The minimum comes from the virtual method rather than the constant, so an override
            // changes the length check.
            var defaultSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Checks the length before reading so a short packet gives a PacketException rather
            // than a stream error partway through.
            if (data.Length < defaultSize) throw new PacketException("A 'data' mérete túl kicsi.");
            // The reader starts at offset 0 and stops after 12 bytes, so any trailing bytes in a
            // longer buffer are ignored.
            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);
                // Writes straight into the fields, so no change events fire for these;
                // RefreshFromStatus then raises events only for the derived flags, Color and
                // Message.
                Packets.ReadFromReader(br, ref _id);
                // These reads must stay in the same order and widths as the writes in ToBytes, or
                // every later field shifts. The field's type decides how many bytes each call
                // consumes.
                Packets.ReadFromReader(br, ref _status);
                Packets.ReadFromReader(br, ref _analog);
                Packets.ReadFromReader(br, ref _zonaVezerloAnalogKuszob);
                Packets.ReadFromReader(br, ref _zonaVezerloAnalogKuszobAlso);
                Packets.ReadFromReader(br, ref _szoftver);
                // Every flag is recomputed here, so flags from a previously decoded packet never
                // survive into the new state.
                RefreshFromStatus();
            }
        }

        #endregion Protokol
    }
}
