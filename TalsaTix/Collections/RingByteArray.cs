namespace TalsaTix.Collections
{
    /// <summary>
    /// Körpuffer a fogadott bájtoknak. A low level rétegek AddRange-el töltik, az interpreterek a
    /// DataBufferIndex (olvasási index) pozíciótól, abszolút indexszel olvassák, és az Inc-el
    /// lépnek körbe. A LastDataBufferIndex az AnyPacketInterpreter olvasási indexe: az
    /// AnyDataLength a tőle a DataBufferIndex-ig átlépett, csomagként fel nem ismert bájtok száma.
    /// Üres a puffer, ha az írási és az olvasási index egyenlő, ezért legfeljebb Size - 1 bájtot
    /// tart; a hívók AddRange előtt ellenőrzik, hogy az adat befér-e.
    /// </summary>
    public class RingByteArray
    {
        #region Fields
        private byte[] _dataBuffer;
        private int _dataBufferIndex;
        private int _lastDataBufferIndex;
        private int _writeIndex;
        #endregion

        #region Constructors
        public RingByteArray(int size)
        {
            _dataBuffer = new byte[size];
        }
        #endregion

        #region Properties
        /// <summary>
        /// A puffer adott (abszolút) pozíciójú bájtja.
        /// </summary>
        public byte this[int index]
        {
            get { return _dataBuffer[index]; }
        }

        public byte[] DataBuffer
        {
            get { return _dataBuffer; }
        }

        public int Size
        {
            get { return _dataBuffer.Length; }
        }

        /// <summary>
        /// Olvasási index.
        /// </summary>
        public int DataBufferIndex
        {
            get { return _dataBufferIndex; }
        }

        /// <summary>
        /// Az AnyPacketInterpreter olvasási indexe.
        /// </summary>
        public int LastDataBufferIndex
        {
            get { return _lastDataBufferIndex; }
            set { _lastDataBufferIndex = value; }
        }

        /// <summary>
        /// Olvasatlan bájtok száma (az olvasási indextől az írási indexig).
        /// </summary>
        public int DataLength
        {
            get { return (_writeIndex - _dataBufferIndex + Size) % Size; }
        }

        /// <summary>
        /// A LastDataBufferIndex-től a DataBufferIndex-ig átlépett bájtok száma.
        /// </summary>
        public int AnyDataLength
        {
            get { return (_dataBufferIndex - _lastDataBufferIndex + Size) % Size; }
        }
        #endregion

        #region Methods
        public void AddRange(byte[] data)
        {
            foreach (byte b in data)
            {
                _dataBuffer[_writeIndex] = b;
                Inc(this, ref _writeIndex);
            }
        }

        public void IncReadIndex()
        {
            Inc(this, ref _dataBufferIndex);
        }

        public void IncReadIndex(int count)
        {
            _dataBufferIndex = (_dataBufferIndex + count) % Size;
        }

        public void IncLastReadIndex()
        {
            Inc(this, ref _lastDataBufferIndex);
        }

        /// <summary>
        /// Kiüríti a puffert.
        /// </summary>
        public void RemoveAll()
        {
            _dataBufferIndex = 0;
            _lastDataBufferIndex = 0;
            _writeIndex = 0;
        }

        /// <summary>
        /// A puffer egy indexét lépteti eggyel, a végén körbefordulva.
        /// </summary>
        public static void Inc(RingByteArray buffer, ref int index)
        {
            index = (index + 1) % buffer.Size;
        }
        #endregion
    }
}
