using TalsaTix.Classes;
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Eszkoz nyugtazas
    /// </summary>
    [Serializable()]
    public class TalsaTixBSSDAcknowledgePacket : EntityBase, ILog
    {
        #region Fields

        /// <summary>
        /// Static and writable; it sets the minimum accepted length for all instances.
        /// </summary>
        public static int MinSize = 11;
        /// <summary>
        /// Max méret = Min méret
        /// 11 byte
        /// </summary>
        public static int Size = 11;
        /// <summary>
        /// The first byte of the packet.
        /// </summary>
        public byte Interface;
        
        public ushort AlertInput;           /// < Ez megegyezik az unackitlanokkal, mivel, amit mi kiolvasunk az a mcu-bol csak metszet
        public ushort AlertDsTemp;
        public byte AlertShtHum;
        public byte AlertShtTemp;
        /*1b*/ public byte AlertDoor;          // Ajtó nyitás
        /*1b*/ public byte AlertPing;           // Ha nincs adat a TCP/IP szerverről
        /*1b*/ public byte AlertChargeError;           // Váltó áram lehúz, és kevesebb jön be az akkura mint ki megy!
        /*1b*/ public byte AlertPowerError;          // Van áram be, de kevesebb a bejövõ áram, mint várt
        #endregion Fields

        #region Constructors

        public TalsaTixBSSDAcknowledgePacket()
        {

        }

        #endregion Constructors

        #region Properties
        public byte[] Adat { get; set; }
        #endregion Properties

        public string ToStringAll()
        {
            return "TODO";
        }

        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        /// <summary>
        /// Read only; serialising throws.
        /// </summary>
        public virtual byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            int len = this.GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < len)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The fields are read in declared order, 11 bytes in all; each of the four flags
                // is one full byte here, unlike the packed bits of the status packet.
                Packets.ReadFromReader(br, ref this.Interface);
                Packets.ReadFromReader(br, ref this.AlertInput);
                Packets.ReadFromReader(br, ref this.AlertDsTemp);
                Packets.ReadFromReader(br, ref this.AlertShtHum);
                Packets.ReadFromReader(br, ref this.AlertShtTemp);
                Packets.ReadFromReader(br, ref this.AlertDoor);
                Packets.ReadFromReader(br, ref this.AlertPing);
                Packets.ReadFromReader(br, ref this.AlertChargeError);
                Packets.ReadFromReader(br, ref this.AlertPowerError);
            }

            this.Adat = data;
        }
    }
}
