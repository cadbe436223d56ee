/*
 * Parses a fixed 17-byte measurement packet into typed fields and exposes them as change-notifying
 * properties. FromBytes is the only way data gets in: it checks the length, reads ten fields in a
 * fixed order straight into the backing fields, derives the two converted values and keeps the raw
 * array in Adat. Because the raw fields are written by reference, their setters and notifications
 * are bypassed during parsing; only the converted setters can notify. ToBytes is not supported.
 */
using System;
using System.IO;
using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.Classes;
using TalsaTix.Devices.Kullancs3;

namespace TalsaTix.Devices.Kullancs3
{
    public class Kullancs3Measure128Packet : EntityBase, ILog, IPacket
    {

        public Kullancs3Measure128Packet() 
        {
        }

        /// <summary>
        /// Shared by all instances; FromBytes rejects shorter input through GetSizeFromBytes. The
        /// ten fields read in FromBytes add up to this: 1 + 2 + 1 + 6 × 2 + 1 = 17 bytes.
        /// </summary>
        public static int MinSize  = 17;
        public static int Size	= 17;


        private byte _gSzenzor;
        /// <summary>
        /// Every property here raises OnPropertyChanged with its own name only when the new value
        /// differs, so assigning an equal value is silent.
        /// </summary>
        public byte GSzenzor{
        	get{ return this._gSzenzor; }
        	set{ 
        		if (this._gSzenzor != value) {
        			this._gSzenzor = value ;
        			OnPropertyChanged("GSzenzor");
        		}
        	}
        }

        private short _w1Homerseklet;
        public short W1Homerseklet{
        	get{ return this._w1Homerseklet; }
        	set{ 
        		if (this._w1Homerseklet != value) {
        			this._w1Homerseklet = value ;
        			OnPropertyChanged("W1Homerseklet");
        		}
        	}
        }

        private sbyte _at30Homerseklet;
        public sbyte At30Homerseklet{
        	get{ return this._at30Homerseklet; }
        	set{ 
        		if (this._at30Homerseklet != value) {
        			this._at30Homerseklet = value ;
        			OnPropertyChanged("At30Homerseklet");
        		}
        	}
        }

        private ushort _szintjel1;
        public ushort Szintjel1{
        	get{ return this._szintjel1; }
        	set{ 
        		if (this._szintjel1 != value) {
        			this._szintjel1 = value ;
        			OnPropertyChanged("Szintjel1");
        		}
        	}
        }

        private ushort _analogMultiIn0;
        public ushort AnalogMultiIn0{
        	get{ return this._analogMultiIn0; }
        	set{ 
        		if (this._analogMultiIn0 != value) {
        			this._analogMultiIn0 = value ;
        			OnPropertyChanged("AnalogMultiIn0");
        		}
        	}
        }

        private ushort _analogMultiIn1;
        public ushort AnalogMultiIn1{
        	get{ return this._analogMultiIn1; }
        	set{ 
        		if (this._analogMultiIn1 != value) {
        			this._analogMultiIn1 = value ;
        			OnPropertyChanged("AnalogMultiIn1");
        		}
        	}
        }

        private ushort _analogFeny;
        public ushort AnalogFeny{
        	get{ return this._analogFeny; }
        	set{ 
        		if (this._analogFeny != value) {
        			this._analogFeny = value ;
        			OnPropertyChanged("AnalogFeny");
        		}
        	}
        }

        private ushort _frekvenciaMultiIn0;
        public ushort FrekvenciaMultiIn0{
        	get{ return this._frekvenciaMultiIn0; }
        	set{ 
        		if (this._frekvenciaMultiIn0 != value) {
        			this._frekvenciaMultiIn0 = value ;
        			OnPropertyChanged("FrekvenciaMultiIn0");
        		}
        	}
        }

        private ushort _frekvenciaMultiIn1;
        public ushort FrekvenciaMultiIn1{
        	get{ return this._frekvenciaMultiIn1; }
        	set{ 
        		if (this._frekvenciaMultiIn1 != value) {
        			this._frekvenciaMultiIn1 = value ;
        			OnPropertyChanged("FrekvenciaMultiIn1");
        		}
        	}
        }

        private byte _multiIn;
        public byte MultiIn{
        	get{ return this._multiIn; }
        	set{ 
        		if (this._multiIn != value) {
        			this._multiIn = value ;
        			OnPropertyChanged("MultiIn");
        		}
        	}
        }

        /// <summary>
        /// Holds the array passed to FromBytes, including any bytes past the 17 that are read; it
        /// is assigned only after parsing succeeds.
        /// </summary>
        public byte[] Adat {get; set;}
        
        private short _w1HomersekletKonvertalt;
        public short W1HomersekletKonvertalt{
        	get{ return this._w1HomersekletKonvertalt; }
        	set{ 
        		if (this._w1HomersekletKonvertalt != value) {
        			this._w1HomersekletKonvertalt = value ;
        			OnPropertyChanged("W1HomersekletKonvertalt");
        		}
        	}
        }

        private int _szintjel1Konvertalt;
        public int Szintjel1Konvertalt{
        	get{ return this._szintjel1Konvertalt; }
        	set{ 
        		if (this._szintjel1Konvertalt != value) {
        			this._szintjel1Konvertalt = value ;
        			OnPropertyChanged("Szintjel1Konvertalt");
        		}
        	}
        }
               
        /// <summary>
        /// Integer division by 16 truncates toward zero: 400 gives 25, -23 gives -1. A short
        /// divided by 16 always fits back into a short, so the cast cannot overflow.
        /// </summary>
        private void _convertW1Homerseklet() {
        	this.W1HomersekletKonvertalt = (short)(this.W1Homerseklet / 16);
        }
        /// <summary>
        /// Int arithmetic, so the result may be negative or exceed the ushort range: 6000 gives
        /// 2000, 0 gives -10000, 65535 gives 121070.
        /// </summary>
        private void _convertSzintjel1() {
        	this.Szintjel1Konvertalt = this.Szintjel1 * 2 - 10000;
        }

        #region IPacket implementation

        public virtual int GetSize ()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes ()
        {
            return MinSize;
        }

        /// <summary>
        /// Any call throws NotSupportedException, so this packet can only be filled through
        /// FromBytes.
        /// </summary>
        public virtual byte[] ToBytes ()
        {
            throw new NotSupportedException ();
        }

        public virtual void FromBytes (byte[] data)
        {
        	// Taken from the virtual GetSizeFromBytes, so a subclass can change the accepted
        	// minimum length.
        	int minSize = GetSizeFromBytes ();

        	if (data == null) throw new ArgumentNullException("A 'data' értéke null.");  
        	if (data.Length < minSize) throw new PacketException("A 'data' mérete túl kicsi.");  
        	using (MemoryStream stream = new MemoryStream(data)) {
				BinaryReader reader = new BinaryReader(stream);

	                // Read order is the wire layout and follows the declaration order; moving one
	                // line shifts every field after it.
	                Packets.ReadFromReader(reader, ref this._gSzenzor); 
	                Packets.ReadFromReader(reader, ref this._w1Homerseklet); 
	                Packets.ReadFromReader(reader, ref this._at30Homerseklet); 
	                Packets.ReadFromReader(reader, ref this._szintjel1); 
	                Packets.ReadFromReader(reader, ref this._analogMultiIn0); 
	                Packets.ReadFromReader(reader, ref this._analogMultiIn1); 
	                Packets.ReadFromReader(reader, ref this._analogFeny); 
	                Packets.ReadFromReader(reader, ref this._frekvenciaMultiIn0); 
	                Packets.ReadFromReader(reader, ref this._frekvenciaMultiIn1); 
	                Packets.ReadFromReader(reader, ref this._multiIn); 


				// Runs after all raw reads because both conversions use the freshly parsed
				// W1Homerseklet and Szintjel1.
				this._convertW1Homerseklet();
				this._convertSzintjel1();

        	}
        	this.Adat = data;
        }
        #endregion
        
    }
}
