/*
 * Pairs the shared 10-byte status packet with this node's FullStatusPacket as one 28-byte record.
 * The constructor creates both parts, and FromBytes fills those instances in place. ToBytes writes
 * the status part and then the full-status part. FromBytes splits incoming data the same way: the
 * first 10 bytes go to the status packet and the rest to the full-status packet.
 */
using TalsaTix.Communications;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class StatusExtendedPacket : IPacket
    {
        private TalsaTix.Devices.TalsaTixWeatherStationCommon.StatusPacket _statusPacket;
        private FullStatusPacket _fullStatusPacket;

        /// <summary>
        /// 10 status bytes plus 18 full-status bytes make 28.
        /// </summary>
        public static int Size = 10 + FullStatusPacket.Size;

        /// <summary>
        /// FromBytes writes through the backing fields, so whatever instances the properties hold
        /// at that time are the ones filled.
        /// </summary>
        public StatusExtendedPacket()
        {
            this.StatusPacket = new TalsaTix.Devices.TalsaTixWeatherStationCommon.StatusPacket();
            this.FullStatusPacket = new FullStatusPacket();
        }

        public TalsaTix.Devices.TalsaTixWeatherStationCommon.StatusPacket StatusPacket { get => _statusPacket; set => _statusPacket = value; }
        public FullStatusPacket FullStatusPacket { get => _fullStatusPacket; set => _fullStatusPacket = value; }

        public int GetSize()
        {
            return StatusExtendedPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            // The minimum equals the full size, so the full-status part always receives at least
            // its 18 bytes.
            return StatusExtendedPacket.Size;
        }

        public byte[] ToBytes()
        {
                    using (var memoryStream = new MemoryStream(this.GetSize()))
                    {
                        var bw = new BinaryWriter(memoryStream);
                                   
                        // The status part must come first, since FromBytes takes the first 10
                        // bytes as the status packet.
                        bw.Write(this.StatusPacket.ToBytes());
                        bw.Write(this.FullStatusPacket.ToBytes());

                        bw.Flush();
                        return memoryStream.GetBuffer();
                    }
        }

        public void FromBytes(byte[] data)
        {
                    int minSize = GetSizeFromBytes();
                    if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                    if (data.Length < minSize) throw new PacketException("A 'data' mérete túl kicsi.");

                    using (MemoryStream memoryStream = new MemoryStream(data))
                    {
                        BinaryReader bw = new BinaryReader(memoryStream);

                        this._statusPacket.FromBytes(bw.ReadBytes(10));
                        // Passes on all remaining bytes: a 29-byte input gives 19, so the optional
                        // error high byte reaches FullStatusPacket.
                        this._fullStatusPacket.FromBytes(bw.ReadBytes(data.Length-10));
                    }
        }
    }
}
