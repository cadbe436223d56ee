    /*
     * Builds and parses the reset command: a six-byte marker from "RESET" followed by a four-byte
     * little-endian record id, ten bytes in all. There is no parameterless constructor, so a
     * record id must be supplied even when the instance is only used for reading.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class ResetPacket : IPacket
        {
            #region MetaData

            public const int BaseSize = 10;

            #endregion

            #region Constructor

            public ResetPacket(uint rekordID)
            {
                RecordId = rekordID;
                ResetString = "RESET";
                // ResetString keeps the text the marker was made from. FromBytes replaces Reset
                // but never updates ResetString.
                Reset = Packets.GetBytesFromString(ResetString, 6);
            }

            #endregion

            #region Fields

            private byte[] _reset;
            private string _resetString;
            private uint _recordId;

            #endregion

            #region Properties

            public byte[] Reset
            {
                get { return _reset; }
                set { _reset = value; }
            }

            public string ResetString
            {
                get { return _resetString; }
                set { _resetString = value; }
            }

            public uint RecordId
            {
                get { return _recordId; }
                set { _recordId = value; }
            }

            #endregion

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
                    BinaryWriter wr = new BinaryWriter(ms);

                    wr.Write(Reset);

                    wr.Write(RecordId);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    // Reads into the Reset array by ref before the record id, matching the order
                    // ToBytes writes them.
                    Packets.ReadFromReader(rd, ref _reset);
                    Packets.ReadFromReader(rd, ref _recordId);
                }
            }

            #endregion
        }
        
    }
