/*
 * Parse-only record of the dosing device's full status reply. FromBytes fills the measurement,
 * fueling and injector fields from a byte buffer and keeps that buffer in Adat, while ToBytes
 * throws NotSupportedException. Properties are plain accessors without change notifications.
 * AdagoloDisplayStatusBasePacket.RefreshFromFullStatusPacket copies most of them into its
 * notifying counterparts.
 */
using System;
using System.IO;

namespace TalsaTix.Devices.Adagolo
{
    using Communications;
    using Classes;

    public class AdagoloFullStatusPacket: EntityBase, ILog, IPacket
    {
        /// <summary>
        /// Size is the full layout: eight UInt16 fields (16 bytes), Vin (2) and five single bytes
        /// make 23. MinSize leaves out the two trailing bytes, InjectorInUse and InjectorError, so
        /// a 21-byte buffer passes the length check.
        /// </summary>
        public static int MinSize = 21;
        public static int Size = 23;

        // 01 02
        private UInt16 _mmLiter1Analog;
        // 01 02
        private UInt16 _mmLiter1Konvertalt;
        // 02 04
        private UInt16 _mmInput;
        // 02 04 Frekvencia
        private UInt16 _mmFreq;

        // 01 02
        private UInt16 _fuelStart;
        // 01 02
        private UInt16 _fuelStop;
        // 02 04
        private UInt16 _fuelLiter;
        // 02 04 Mért bedugódások L * 10 számból
        private UInt16 _injected;

        // 01,   00,     10,   20,      31,      32,30000,    33,60000,        40,average 
        // finish, empty, start, startup, step0, step1, step2, step3
        private byte _fueling;
        // 48
        private byte _fuelError;

        // 02 04
        private UInt16 _vin;

        // 8 bit
        private byte _input;
        // 1B 27
        private byte _injectorInUse;
        // 1D 29
        private byte _injectorError;

        /// <summary>
        /// Holds the array passed to the last completed FromBytes, as the same reference rather
        /// than a copy.
        /// </summary>
        public byte[] Adat { get; set; }
        
        public UInt16 MMLiter1Analog { get { return _mmLiter1Analog; } set { _mmLiter1Analog = value; } }

        public UInt16 MMLiter1Konvertalt { get { return _mmLiter1Konvertalt; } set { _mmLiter1Konvertalt = value; } }

        public UInt16 MMInput { get { return _mmInput; } set { _mmInput = value; } }

        public UInt16 MMFreq { get { return _mmFreq; } set { _mmFreq = value; } }

        public UInt16 FuelStart { get { return _fuelStart; } set { _fuelStart = value; } }

        public UInt16 FuelStop { get { return _fuelStop; } set { _fuelStop = value; } }

        public UInt16 FuelLiter { get { return _fuelLiter; } set { _fuelLiter = value; } }

        public UInt16 Injected { get { return _injected; } set { _injected = value; } }

        public byte Fueling { get { return _fueling; } set { _fueling = value; } }

        public byte FuelError { get { return _fuelError; } set { _fuelError = value; } }

        public UInt16 Vin { get { return _vin; } set { _vin = value; } }

        public byte Input { get { return _input; } set { _input = value; } }

        public byte InjectorInUse { get { return _injectorInUse; } set { _injectorInUse = value; } }

        public byte InjectorError { get { return _injectorError; } set { _injectorError = value; } }

        public AdagoloFullStatusPacket()
        {
        }

        #region IPacket Members

        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual byte[] ToBytes()
        {
            // This packet offers parsing only; serializing it always throws.
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            Int32 sizeFromBytes = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < sizeFromBytes)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Fields are read in wire order straight into the backing fields.
                Packets.ReadFromReader(br, ref _mmLiter1Analog);
                Packets.ReadFromReader(br, ref _mmLiter1Konvertalt);
                Packets.ReadFromReader(br, ref _mmInput);
                Packets.ReadFromReader(br, ref _mmFreq);
                Packets.ReadFromReader(br, ref _fuelStart);
                Packets.ReadFromReader(br, ref _fuelStop);
                Packets.ReadFromReader(br, ref _fuelLiter);
                Packets.ReadFromReader(br, ref _injected);
                Packets.ReadFromReader(br, ref _fueling);
                Packets.ReadFromReader(br, ref _fuelError);
                Packets.ReadFromReader(br, ref _vin);
                Packets.ReadFromReader(br, ref _input);
                // The last two fields, which MinSize does not cover, are read with
                // ReadFromReaderCheckLength instead of ReadFromReader.
                Packets.ReadFromReaderCheckLength(br, ref _injectorInUse);
                Packets.ReadFromReaderCheckLength(br, ref _injectorError);                
            }
                        
            // Set only after every read has returned, so an exception while parsing leaves Adat at
            // its previous value.
            Adat = data;
        }

        #endregion
        
    }
}
