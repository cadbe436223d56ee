/*
 * Holds the alert sub-records and converts them to and from a flat block of BaseSize bytes. The
 * constructor creates every element, and Update copies values in from the matching visual model.
 * ToBytes and FromBytes walk the parts in one fixed order: 16 inputs, the door, 2 SHT humidity, 2
 * SHT temperature, 16 DS temperature, then ping, charge and power. Nothing in the block marks
 * where one part ends, so both methods must keep that order identical.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class TEE_Data_Alerts_CS150 : IPacket
    {
        private const int INTPUT_LENGTH = 16;
        private const int SHT_HUMIDITY_LENGTH = 2;
        private const int SHT_TEMP_LENGTH = 2;
        private const int DS_TEMP_LENGTH = 16;

        /// <summary>
        /// Fixed byte count for the whole block. It serves as the output buffer capacity and as the
        /// minimum input length, so it must change together with any change in the size or count of
        /// the sub-records.
        /// </summary>
        public const int BaseSize = 933;

        public TEE_Data_AlertInput_CS150[] Input = new TEE_Data_AlertInput_CS150[INTPUT_LENGTH];

        public TEE_Data_AlertDoor_CS150 Door = new TEE_Data_AlertDoor_CS150();

        public TEE_Data_AlertHumidity_CS150[] ShtHumidity = new TEE_Data_AlertHumidity_CS150[SHT_HUMIDITY_LENGTH];

        public TEE_Data_AlertTemp_CS150[] ShtTemp = new TEE_Data_AlertTemp_CS150[SHT_TEMP_LENGTH];

        public TEE_Data_AlertTemp_CS150[] DsTemp = new TEE_Data_AlertTemp_CS150[DS_TEMP_LENGTH];

        public TEE_Data_AlertPing_CS150 Ping = new TEE_Data_AlertPing_CS150();

        public TEE_Data_AlertCharge_CS150 Charge = new TEE_Data_AlertCharge_CS150();

        public TEE_Data_AlertPower_CS150 Power = new TEE_Data_AlertPower_CS150();

        public TEE_Data_Alerts_CS150()
        {
            // One loop fills both Input and DsTemp, which works only because both lengths are 16.
            // The literal 2 in the second loop likewise matches both SHT lengths.
            for (int i = 0; i < INTPUT_LENGTH; i++)
            {
                Input[i] = new TEE_Data_AlertInput_CS150();
                DsTemp[i] = new TEE_Data_AlertTemp_CS150();
            }

            for (int i = 0; i < 2; i++)
            {
                ShtHumidity[i] = new TEE_Data_AlertHumidity_CS150();
                ShtTemp[i] = new TEE_Data_AlertTemp_CS150();
            }
        }

        /// <summary>
        /// Each visual array is indexed by the length of this object's array, so it must have at
        /// least as many entries or the call throws IndexOutOfRangeException. Elements are updated
        /// in place; no array slot is reassigned.
        /// </summary>
        public void Update(TEE_Data_Alerts_CS150_Visual dynamicParamsAlertVisual)
        {
            for (int i = 0; i < this.Input.Length; i++)
            {
                this.Input[i].Update(dynamicParamsAlertVisual.Input[i]);
            }

            for (int i = 0; i < this.ShtHumidity.Length; i++)
            {
                this.ShtHumidity[i].Update(dynamicParamsAlertVisual.ShtHumidity[i]);
            }

            for (int i = 0; i < this.ShtTemp.Length; i++)
            {
                this.ShtTemp[i].Update(dynamicParamsAlertVisual.ShtTemp[i]);
            }

            for (int i = 0; i < this.DsTemp.Length; i++)
            {
                this.DsTemp[i].Update(dynamicParamsAlertVisual.DsTemp[i]);
            }

            this.Door.Update(dynamicParamsAlertVisual.Door);
            this.Ping.Update(dynamicParamsAlertVisual.Ping);
            this.Charge.Update(dynamicParamsAlertVisual.Charge);
            this.Power.Update(dynamicParamsAlertVisual.Power);
        }

        #region IPacket members

        /// <summary>
        /// The size does not depend on content, so both size methods return the same constant.
        /// </summary>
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
            // The stream starts with a capacity of BaseSize. Each part appends its own ToBytes
            // output in the order FromBytes reads it back.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                foreach (var item in Input)
                {
                    bw.Write(item.ToBytes());
                }

                bw.Write(Door.ToBytes());

                foreach (var item in ShtHumidity)
                {
                    bw.Write(item.ToBytes());
                }

                foreach (var item in ShtTemp)
                {
                    bw.Write(item.ToBytes());
                }

                foreach (var item in DsTemp)
                {
                    bw.Write(item.ToBytes());
                }

                bw.Write(Ping.ToBytes());
                bw.Write(Charge.ToBytes());
                bw.Write(Power.ToBytes());

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // A null array throws ArgumentNullException, and one shorter than BaseSize throws
            // PacketException, before anything is read. Longer input is accepted.
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");



            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Each part is read into the existing element object, in exactly the order ToBytes
                // writes them.
                foreach (var item in Input)
                {
                    Packets.ReadFromReader(br, item);
                }

                Packets.ReadFromReader(br, Door);

                foreach (var item in ShtHumidity)
                {
                    Packets.ReadFromReader(br, item);
                }

                foreach (var item in ShtTemp)
                {
                    Packets.ReadFromReader(br, item);
                }

                foreach (var item in DsTemp)
                {
                    Packets.ReadFromReader(br, item);
                }

                Packets.ReadFromReader(br, Ping);
                Packets.ReadFromReader(br, Charge);
                Packets.ReadFromReader(br, Power);
            }

        }

        #endregion

    }
}
