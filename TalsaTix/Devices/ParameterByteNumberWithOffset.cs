/*
 * A one-byte parameter shown as a combo box, whose stored value and transmitted byte differ by
 * Offset. ToBytes adds the offset and FromBytes subtracts it, so a value of 5 with Offset 10
 * travels as 15 and reads back as 5. Copy carries Offset along with the range, converter, group
 * and enabled state.
 */
namespace TalsaTix.Devices
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using TalsaTix;
    using TalsaTix.Xml;

    public class ParameterByteNumberWithOffset : ParameterNumber
    {
        public ParameterByteNumberWithOffset(string name, byte index, string value, string labelName, string tooltip,
            bool IsVisible,  List<String> comboboxItems)
            : base(name, index, value, ParameterType.Byte, labelName, tooltip, VisualType.ComboBox, IsVisible, comboboxItems)
        {
        }

        public int Offset { get; set; }

        public override AParameter Copy()
        {
            return new ParameterByteNumberWithOffset(DBName, Index, Value, LabelName, ToolTip, IsVisible, ComboBoxItems)
            {
                MaxValue = MaxValue,
                MinValue = MinValue,
                Converter = Converter,
                ParameterGroup = ParameterGroup,
                IsEnabled = IsEnabled,
                Offset = Offset
            };
        }

        public override byte[] ToBytes()
        {
            // GetBuffer returns the stream's whole internal buffer, which was created with
            // capacity GetSize(), rather than only the byte written.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                byte b = (byte)_value;
                // In the default unchecked context a sum above 255 wraps modulo 256.
                byte newb = (byte)(b + Offset);
                bw.Write(newb);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data.Length < GetSize())
                throw (new Exception("A csomag mérete túl kicsi."));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                byte b = br.ReadByte();
                // Only the first byte is read, and the result can be negative: byte 3 with Offset
                // 10 gives -7.
                _value = b - Offset;
            }
        }
    }

    
}
