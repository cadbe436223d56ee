/*
 * Holds a ParkolohelyFigyelo status: an error value, a list of MeroModulStatusPacket entries and
 * an IsUzemenKivul flag. ToBytes writes the error, a uint module count, each module's bytes and
 * the flag as one byte. FromBytes reads in the same order and replaces MM with a new collection.
 * Refresh and Copy instead rebuild the existing MM in place from module copies. An instance can
 * also be built from a DataRow whose ADAT_STRING column holds the bytes as hex text.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.ParkolohelyFigyelo
{

    public class ParkolohelyFigyeloStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// MinSize is what FromBytes requires before any modules, and Size adds 1 for the bool
        /// flag. Both size methods add 12 bytes for each module on top.
        /// </summary>
        public static int MinSize = 8;
        public static int Size = 9;


        public ObservableCollection<MeroModulStatusPacket> MM { get { return _mm; } set { if (_mm != value) { _mm = value; OnPropertyChanged("MM"); } } }


        public bool IsUzemenKivul { get { return _isUzemenKivul; } set { if (_isUzemenKivul != value) { _isUzemenKivul = value; OnPropertyChanged("IsUzemenKivul"); } } }

        private ObservableCollection<MeroModulStatusPacket> _mm;
        private bool _isUzemenKivul;

        public ParkolohelyFigyeloStatusBasePacket()
        {
            MM = new ObservableCollection<MeroModulStatusPacket>();
        }

        public ParkolohelyFigyeloStatusBasePacket(DataRow dr) : this()
        {
            // The this() call creates MM first, so FromBytes runs on an initialized instance. A
            // missing ADAT_STRING column makes the DataRow indexer throw.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public override void Refresh(AStatusBasePacket s)
        {
            // Throws InvalidCastException if given another AStatusBasePacket subtype.
            ParkolohelyFigyeloStatusBasePacket p = (ParkolohelyFigyeloStatusBasePacket)s;

            // Clearing and refilling keeps the same collection instance. This raises
            // CollectionChanged for each change rather than an MM property change.
            MM.Clear();
            foreach (MeroModulStatusPacket mm in p.MM)
            {
                MM.Add(mm.Copy());
            }

            Error = p.Error;
            ErrorString = p.ErrorString;
            IsUzemenKivul = p.IsUzemenKivul;
        }

        public override AStatusBasePacket Copy()
        {
            ParkolohelyFigyeloStatusBasePacket p = new ParkolohelyFigyeloStatusBasePacket();
            p.Refresh(this);
            return p;
        }


        public override uint GetError()
        {
            return Error;
        }

        public virtual void FromDataRow(DataRow dr)
        {
        }

        private void _setErrorString()
        {
        }


        public override int GetSize()
        {
            // Example: two modules give 9 + 2 × 12 = 33 bytes.
            return Size + MM.Count * 12;
        }

        public override int GetSizeFromBytes()
        {
            // Uses the current MM count, so before FromBytes runs it reflects whatever the
            // instance held previously.
            return MinSize + MM.Count * 12;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Error);

                // The count is written as uint to match the ReadUInt32 in FromBytes.
                bw.Write((uint)MM.Count);
                for (int i = 0; i < MM.Count; i++)
                {
                    bw.Write(MM[i].ToBytes());
                }

                // BinaryWriter writes a bool as one byte, which is the extra byte Size has over
                // MinSize.
                bw.Write(IsUzemenKivul);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int size = MinSize;

            if (data == null)
            {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            // Only the fixed minimum is checked here; module and flag bytes are read from whatever
            // follows.
            if (data.Length < size)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // _error is filled directly through ref, so the Error setter is not used.
                Packets.ReadFromReader(br, ref this._error);

                uint mmdb = br.ReadUInt32();
                // A fresh collection replaces MM through its setter, raising an MM property
                // change.
                MM = new ObservableCollection<MeroModulStatusPacket>();
                for (int i = 0; i < (double)mmdb; i++)
                {
                    MeroModulStatusPacket meroModulStatusPacket = new MeroModulStatusPacket();
                    Packets.ReadFromReader(br, meroModulStatusPacket);
                    MM.Add(meroModulStatusPacket);
                }

                Packets.ReadFromReaderCheckLength(br, ref _isUzemenKivul);
            }
        }

    }

}
