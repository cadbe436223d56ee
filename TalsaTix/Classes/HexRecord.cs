/*
 * Represents one line of the Intel HEX text format and converts it both ways. A line holds a
 * colon, then hex pairs for the length, the 16-bit address, the record type, the data bytes and
 * the checksum. ConvertOneLine reads these pairs one by one with NexByte and compares the stored
 * checksum with the Checksum property, which is recomputed from the parsed fields. ToString writes
 * the same fields back in the same order.
 */
using System;
using System.Linq;
using System.Text;

namespace TalsaTix.Classes
{
    public class HexRecord
    {
        #region #### CONSTRUKTOROK ############################################

        /// <summary>
        /// Empty record of type EndOfFile with address 0 and no data bytes.
        /// </summary>
        public HexRecord()
        {
            Address = 0;
            Data = new byte[] { };
            Type = RecordTypeField.EndOfFile;
        }

        public HexRecord(string HexLine)
        {
            ConvertOneLine(HexLine);
        }

        public HexRecord(int Address, byte[] Data)
        {
            this.Address = Address;
            Type = RecordTypeField.Data;
            this.Data = Data;
        }

        #endregion #################################################### KONSTRUKTOR #
        #region #### GET/SET-PROPERTIES #######################################
        public int Address { get; set; }

        public RecordTypeField Type { get; set; }

        public byte[] Data { get; set; }

        #endregion #################################################################
        #region #### CALCULATIONS #############################################
        /// <summary>
        /// The data count is cast to a byte because the format stores it in a single hex pair.
        /// </summary>
        public byte Length
        {
            get { return (byte)Data.Length; }
        }

        public byte Checksum
        {
            get
            {
                // Sums the length, the type, both address bytes and every data byte, keeps the low
                // 8 bits and subtracts them from 0x100, so all the fields plus the checksum add up
                // to 0 mod 256. Example: length 1, address 0x0010, type byte 0 and data 0xFF give
                // 1+0+0+16+255=272, then 272&0xFF=16, then 0x100-16=0xF0. A low byte of 0 gives
                // 0x100, which the byte cast turns into 0.
                int ret = Length + (byte)Type;
                ret += Address / 256;
                ret += Address % 256;
                foreach (byte b in Data) ret += b;
                ret &= 0xff;
                ret = 0x100 - ret;
                return (byte)ret;
            }
        }

        #endregion ###################################################################
        #region #### OVERRIDE #################################################
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(":");
            sb.Append(Length.ToString("X2"));
            sb.Append(Address.ToString("X4"));
            sb.Append(((byte)Type).ToString("X2"));
            for (int i = 0; i < Length; i++)
            {
                sb.Append(Data[i].ToString("X2"));
            }
            sb.Append(Checksum.ToString("X2"));
            return sb.ToString();
        }
        #endregion ##############################################################
        #region #### PRIVATE FUNCTION ####################################
        private byte NexByte(string HexLine, ref int Index)
        {
            byte ret = Byte.Parse(HexLine.Substring(Index, 2), System.Globalization.NumberStyles.HexNumber);
            Index += 2;
            return ret;
        }

        private void ConvertOneLine(string HexLine)
        {
            // An empty string fails here with IndexOutOfRangeException. A line shorter than its
            // declared length fails in Substring, and a non-hex digit fails in Byte.Parse.
            if (HexLine[0] != ':') throw new Exception("Invalid first record in " + HexLine);
            //Length[.Address][.2BaiteRecordType]Data(.Address(.2BaiteRecordType).Data)[.Checksum]
            int Index = 1;
            int l = NexByte(HexLine, ref Index);
            // The two NexByte calls run left to right, so the first pair read is the high address
            // byte and the second is the low byte.
            Address = (NexByte(HexLine, ref Index) << 8) + NexByte(HexLine, ref Index);
            Type = (RecordTypeField)NexByte(HexLine, ref Index);
            Data = new byte[l];
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = NexByte(HexLine, ref Index);
            }
            // Any characters after the checksum pair are never read.
            int CS = NexByte(HexLine, ref Index);
            if (CS != this.Checksum) throw new Exception("Invalid Checksum in " + HexLine);
        }

        #endregion ######################################################################################
    }
}
