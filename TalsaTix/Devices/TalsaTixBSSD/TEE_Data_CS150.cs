/*
 * Top-level data block: a 2-byte version followed by 8 user records, the nested alert block and 8
 * output records, packed into a fixed layout of BaseSize bytes. Update pulls edited values from
 * the visual model into the existing arrays. ToBytes and FromBytes mirror each other field by
 * field, and ToJson dumps the public members through Json.NET.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using Newtonsoft.Json;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class TEE_Data_CS150 : IPacket
    {
        private const int OUTPUT_LENGTH = 8;
        private const int USERS_LENGTH = 8;

        public const int BaseSize = 1207;

        /// <summary>
        /// Starts at 65534 until FromBytes or the Version setter replaces it. It is the first value
        /// both written and read in the byte block.
        /// </summary>
        private UInt16 _verzio = 65534;
        
        public TEE_Data_Users_CS150[] User = new TEE_Data_Users_CS150[USERS_LENGTH];

        public TEE_Data_Alerts_CS150 Alert = new TEE_Data_Alerts_CS150();

        public TEE_Data_Output_CS150[] Output = new TEE_Data_Output_CS150[OUTPUT_LENGTH];

        public TEE_Data_CS150()
        {
            for (int i = 0; i < OUTPUT_LENGTH; i++)
            {
                Output[i] = new TEE_Data_Output_CS150();
            }

            for (int i = 0; i < USERS_LENGTH; i++)
            {
                User[i] = new TEE_Data_Users_CS150();
            }
        }

        public UInt16 Version
        {
            get { return _verzio;}
            set { _verzio = value; }
        }

        public void Update(TEE_Data_CS150_Visual dynamicParamsVisual)
        {
            // The loop bounds come from the visual lists, so a list with more than 8 entries
            // throws IndexOutOfRangeException. ToNormalByteArray receives the existing Name and
            // Numbers arrays, and those fields are not reassigned here.
            for (int i = 0; i < dynamicParamsVisual.Output.Count; i++)
            {
                dynamicParamsVisual.Output[i].Name.ToNormalByteArray(Output[i].Name);
            }

            for (int i = 0; i < dynamicParamsVisual.User.Count; i++)
            {
                dynamicParamsVisual.User[i].Numbers.ToNormalByteArray(User[i].Numbers);
                User[i].Rights = dynamicParamsVisual.User[i].Rights;
            }

            Alert.Update(dynamicParamsVisual.Alert);
        }

        #region IPacket members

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
                BinaryWriter bw = new BinaryWriter(ms);
                // BinaryWriter writes the UInt16 as 2 bytes, low byte first, ahead of the users.
                bw.Write(_verzio);
                
                foreach (var item in User)
                {
                    bw.Write(item.ToBytes());
                }

                bw.Write(Alert.ToBytes());

                foreach (var item in Output)
                {
                    bw.Write(item.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Null input throws ArgumentNullException, and input shorter than BaseSize throws
            // PacketException. Extra trailing bytes are not checked.
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");



            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Reads the version in place through ref, then reads the parts in the same order
                // ToBytes writes them.
                Packets.ReadFromReader(br, ref _verzio);

                foreach (var item in User)
                    Packets.ReadFromReader(br, item);

                Packets.ReadFromReader(br, Alert);

                foreach (var item in Output)
                    Packets.ReadFromReader(br, item);
            }

        }

        public string ToJson()
        {
            // Json.NET picks up public fields and properties, so Version appears in the output but
            // _verzio does not.
            return JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
