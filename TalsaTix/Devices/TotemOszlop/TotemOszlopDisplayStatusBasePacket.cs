/*
 * Represents the status block embedded in the state snapshot: an error code, software byte,
 * free-places count and out-of-service flag, serialized in that order. Refresh copies all of these
 * from another block. RefreshFromStatusResponse and RefreshFromStatusRequest copy only the fields
 * that each of those packets carries, so a block can be assembled from a response and a request.
 * Setters raise change notifications only on a real change.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;

namespace TalsaTix.Devices.TotemOszlop
{
    public class TotemOszlopDisplayStatusBasePacket : AStatusBasePacket
    {
        public static int MinSize = 8;
        /// <summary>
        /// Size and MinSize are equal, so reading needs the whole block: Error, then 1 byte for
        /// Szoftver, 2 for SzabadHelyekSzama and 1 for the bool.
        /// </summary>
        public static int Size = 8;

        private byte _szoftver;
        private ushort _szabadHelyekSzama;
        private bool _isUzemenKivul;
        
        public byte Szoftver { get { return _szoftver; } set { if (_szoftver != value) { _szoftver = value; OnPropertyChanged("Szoftver"); } } }
        public ushort SzabadHelyekSzama { get { return _szabadHelyekSzama; } set { if (_szabadHelyekSzama != value) { _szabadHelyekSzama = value; OnPropertyChanged("SzabadHelyekSzama"); } } }
        public bool IsUzemenKivul { get { return _isUzemenKivul; } set { if (_isUzemenKivul != value) { _isUzemenKivul = value; OnPropertyChanged("IsUzemenKivul"); } } }

        public TotemOszlopDisplayStatusBasePacket()
        {
           
        }        

        public override void Refresh(AStatusBasePacket s)
        {
            var sP = (TotemOszlopDisplayStatusBasePacket)s;
            Szoftver = sP.Szoftver;
            SzabadHelyekSzama = sP.SzabadHelyekSzama;
            IsUzemenKivul = sP.IsUzemenKivul;
            // Error and ErrorString come from the base class and are copied without change.
            Error = sP.Error;
            ErrorString = sP.ErrorString;
        }
        public virtual void RefreshFromStatusResponse(StatusResponsePacket sbp)
        {
            Szoftver = sbp.Szoftver;            
        }

        public virtual void RefreshFromStatusRequest(StatusRequestPacket sbp)
        {
            // The int is narrowed to ushort; in an unchecked context a value outside 0..65535
            // wraps, e.g. 70000 becomes 4464 and -1 becomes 65535.
            SzabadHelyekSzama = (ushort)sbp.SzabadHelyekSzama;
            IsUzemenKivul = sbp.IsUzemenKivul;
        }

        public override AStatusBasePacket Copy()
        {
            var sP = new TotemOszlopDisplayStatusBasePacket();
            sP.Refresh(this);
            return sP;
        }

        public override UInt32 GetError()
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
            return Size;
        }

        public override int GetSizeFromBytes()
        {
            return MinSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(Error);
                writer.Write(Szoftver);
                writer.Write(SzabadHelyekSzama);
                // BinaryWriter stores the bool as one byte, 1 for true and 0 for false.
                writer.Write(IsUzemenKivul);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            var size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream m = new System.IO.MemoryStream(data))
            {
                var reader = new BinaryReader(m);
                // The error code is read straight into the base class's _error field, bypassing
                // the Error property.
                Packets.ReadFromReader(reader, ref  _error);
                Packets.ReadFromReader(reader, ref  _szoftver);
                Packets.ReadFromReader(reader, ref  _szabadHelyekSzama);
                Packets.ReadFromReader(reader, ref  _isUzemenKivul);
                this._setErrorString();
            }
        }
    }
}
