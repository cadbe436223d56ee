/*
 * Holds the parking monitor's part of the status: the merged list of measuring-module statuses and
 * the out-of-service flag, besides the inherited error code. The binary form is the error as a
 * uint, the module count as a uint, each module's bytes, and then the flag; ToBytes writes it and
 * FromBytes reads it back in that order. Both properties raise PropertyChanged only when the value
 * really changes. Refresh copies another instance into this one module by module, and Copy is
 * built on it.
 */
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.ZonaVezerlo;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;


namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    public class ParkolohelyFigyeloStatusBasePacket : AStatusBasePacket
    {
        #region Constructors & Finalizer...

        public ParkolohelyFigyeloStatusBasePacket()
            : base()
        {
            MM = new ObservableCollection<MeroModulStatusPacket>();
        }

        /// <summary>
        /// Rebuilds the packet from the hex text stored in the ADAT_STRING column.
        /// </summary>
        public ParkolohelyFigyeloStatusBasePacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Fields...

        ObservableCollection<MeroModulStatusPacket> _mm;
        bool _isUzemenKivul;
        #endregion

        #region Properties...

        public ObservableCollection<MeroModulStatusPacket> MM
        {
            get { return _mm; }
            set
            {
                // Replacing the collection raises PropertyChanged; FromBytes and the device's
                // status step replace it, while Refresh edits it in place.
                if (_mm != value)
                {
                    _mm = value;
                    OnPropertyChanged("MM");
                }
            }
        }

        public bool IsUzemenKivul
        {
            get { return _isUzemenKivul; }
            set
            {
                if(_isUzemenKivul != value)
                {
                    _isUzemenKivul = value;
                    OnPropertyChanged("IsUzemenKivul");
                }
            }
        }

        #endregion

        #region Overrided methods...

        public override void Refresh(AStatusBasePacket s)
        {
            // Throws InvalidCastException for any other status type. Each module is copied, so
            // this instance shares no module objects with s.
            var sp = (ParkolohelyFigyeloStatusBasePacket)s;

            MM.Clear();
            foreach (var mmStatus in sp.MM)
            {
                MM.Add(mmStatus.Copy());
            }

            Error = sp.Error;
            ErrorString = sp.ErrorString;

            IsUzemenKivul = sp.IsUzemenKivul;
        }

        public override AStatusBasePacket Copy()
        {
            var sp = new ParkolohelyFigyeloStatusBasePacket();
            sp.Refresh(this);
            return sp;
        }

        public override uint GetError()
        {
            return Error;
        }

        /// <summary>
        /// The fixed part is 9 bytes because BinaryWriter writes a bool as one byte. Example: three
        /// modules give GetSize() = 9 + 3 × MeroModulStatusPacket.Size.
        /// </summary>
        public static int MinSize = sizeof(uint) + sizeof(uint);    //errorCode + MM.Count
        public static int Size = MinSize + sizeof(bool);    //+isUzemenKivul

        public virtual void FromDataRow(DataRow dr)
        {

        }

        void _setErrorString()
        {

        }

        public override int GetSize()
        {
            return Size + (MM.Count * MeroModulStatusPacket.Size);
        }

        public override int GetSizeFromBytes()
        {
            // Uses the current MM count, not the count in the data.
            return MinSize + (MM.Count * MeroModulStatusPacket.Size);
        }

        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                bw.Write(Error);
                bw.Write((uint)MM.Count);

                for (int i = 0; i < MM.Count; i++)
                {
                    bw.Write(MM[i].ToBytes());
                }

                bw.Write(IsUzemenKivul);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            var mySize = MinSize;
 
            // Only the fixed 8 bytes are checked before reading; the module and flag reads rely on
            // the Packets helpers.
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < mySize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);

                uint count;
                Packets.ReadFromReader(br, ref _error);
                count = br.ReadUInt32();
                // A new collection rather than Clear, so that listeners on MM see PropertyChanged.
                MM = new ObservableCollection<MeroModulStatusPacket>();
                for (int i = 0; i < count; i++)
                {
                  var item = new MeroModulStatusPacket();
                    Packets.ReadFromReader(br, item);
                    MM.Add(item);
                }
                

                // Read last because the flag follows the module list in the byte layout.
                Packets.ReadFromReaderCheckLength(br, ref _isUzemenKivul);
            }
        }
        #endregion
    }
}
