/*
 * Fixed 10-byte packet of device type (2 bytes), serial number (4) and software version (4).
 * ToBytes and FromBytes use the same field order, so bytes written by one read back unchanged
 * through the other.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices {
    /// <summary>
    /// A hálózat létrehozáskor a hálózati routertől kapható eszköz típus és gyáriszám.
    /// </summary>
    public class RouterUtaniEszkozPacket : IPacket {

        public const int BaseSize = 10;
        private ushort _eszkozTipus;
        private uint _gyariSzam;
        private uint _szoftverVerzio;

        public RouterUtaniEszkozPacket() {
        }


        /// <summary>
        /// Eszköz típusa
        /// </summary>
        public ushort EszkozTipus {
            get { return _eszkozTipus; }
            set { _eszkozTipus = value; }
        }

        /// <summary>
        /// Eszköz gyáriszáma
        /// </summary>
        public uint GyariSzam {
            get { return _gyariSzam; }
            set { _gyariSzam = value; }
        }


        /// <summary>
        /// Szoftver verzió
        /// </summary>
        public uint SzoftverVerzio {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }



        #region IPacket Members
        public int GetSize() {
            return BaseSize;
        }

        public int GetSizeFromBytes() {
            return BaseSize;
        }

        /// <summary>
        /// BinaryWriter writes each field little-endian, in the order type, serial, software
        /// version.
        /// </summary>
        public byte[] ToBytes() {
            using (MemoryStream mem = new MemoryStream(GetSize())) {
                BinaryWriter writer = new BinaryWriter(mem);
                writer.Write(this.EszkozTipus);
                writer.Write(this.GyariSzam);
                writer.Write(this.SzoftverVerzio);
                writer.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data) {
            if (data == null) {
                #region ArgumentNullException - StackTrace : System.Environment.GetStackTrace()
                throw (new System.ArgumentNullException("A 'data' értéke null."));
                #endregion
            }

            // Null input raises ArgumentNullException and anything under 10 bytes raises
            // PacketException. Bytes beyond the tenth are ignored.
            if (data.Length < GetSizeFromBytes()) {
                #region PacketException -  StackTrace : System.Environment.GetStackTrace()
                throw (new PacketException("A 'data' mérete túl kicsi."));
                #endregion
            }

            using (MemoryStream mem = new MemoryStream(data)) {
                BinaryReader reader = new BinaryReader(mem);
                // Reads straight into the backing fields by ref, in the order ToBytes writes them.
                Packets.ReadFromReader(reader, ref this._eszkozTipus);
                Packets.ReadFromReader(reader, ref this._gyariSzam);
                Packets.ReadFromReader(reader, ref this._szoftverVerzio);
            }
        }

        #endregion

    }
}
