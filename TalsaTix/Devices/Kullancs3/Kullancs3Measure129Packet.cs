/*
 * Parses a 4-byte packet holding W1Homerseklet then Szintjel1, and derives the same two converted
 * values as the 17-byte measurement packet. FromBytes checks the length, reads both fields by
 * reference into their backing fields, runs the two conversions and stores the input array in
 * Adat; ToBytes throws.
 */
using System;
using System.IO;
using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.Classes;
using TalsaTix.Devices.Kullancs3;

namespace TalsaTix.Devices.Kullancs3
{
    public class Kullancs3Measure129Packet : EntityBase, ILog, IPacket
    {

        public Kullancs3Measure129Packet() 
        {
        }

        /// <summary>
        /// 2 bytes for the short plus 2 for the ushort read in FromBytes.
        /// </summary>
        public static int MinSize  = 4;
        public static int Size	= 4;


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
        /// Integer division by 16 truncating toward zero: 400 gives 25, -23 gives -1.
        /// </summary>
        private void _convertW1Homerseklet() {
        	this.W1HomersekletKonvertalt = (short)(this.W1Homerseklet / 16);
        }
        /// <summary>
        /// Int arithmetic: 6000 gives 2000, 0 gives -10000, 65535 gives 121070.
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

        public virtual byte[] ToBytes ()
        {
            throw new NotSupportedException ();
        }

        public virtual void FromBytes (byte[] data)
        {
        	int minSize = GetSizeFromBytes ();

        	if (data == null) throw new ArgumentNullException("A 'data' értéke null.");  
        	if (data.Length < minSize) throw new PacketException("A 'data' mérete túl kicsi.");  
        	using (MemoryStream stream = new MemoryStream(data)) {
				BinaryReader reader = new BinaryReader(stream);

	                // Order is the wire layout; reading into backing fields skips the setters, so
	                // only the converted properties can raise change notification here.
	                Packets.ReadFromReader(reader, ref this._w1Homerseklet); 
	                Packets.ReadFromReader(reader, ref this._szintjel1); 


				this._convertW1Homerseklet();
				this._convertSzintjel1();

        	}
        	// Assigned only after a successful parse; trailing bytes beyond the four read are kept
        	// here as well.
        	this.Adat = data;
        }
        #endregion
        
    }
}
