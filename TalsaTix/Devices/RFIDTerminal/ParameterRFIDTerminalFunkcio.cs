/*
 * A numeric device parameter whose value, an index from 0 to 4, is sent as a single-bit code and
 * mapped back when read. ToBytes turns index 0, 1, 2, 3, 4 into code 0, 1, 2, 4, 8, and FromBytes
 * reverses that mapping. The constructors only pass their arguments on to ParameterNumber.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class ParameterRFIDTerminalFunkcio: ParameterNumber
    {

        public ParameterRFIDTerminalFunkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible,
            long minValue, long maxValue)
			: base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
		{
		}

        public ParameterRFIDTerminalFunkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
		{
		}

        public ParameterRFIDTerminalFunkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible,
            List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
		{
		}


        /// <summary>
        /// Builds a new instance through the combobox constructor. It then copies the range,
        /// converter, group and enabled state, so the copy keeps the same settings.
        /// </summary>
        public override AParameter Copy()
        {
            return new ParameterRFIDTerminalFunkcio(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
            {
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
                Converter = this.Converter,
                ParameterGroup = this.ParameterGroup,
                IsEnabled = this.IsEnabled
            };
        }

		public override byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(ms);
                // The current value is used as the index. For example, index 3 becomes code 0x04
                // and index 4 becomes 0x08. Any index above 4 keeps the default code 0.
                ushort index = (ushort)_value;
                byte kod = 0x00;
                switch (index)
                {
                    case 0x00:
                        kod = 0x00;
                        break;
                    case 0x01:
                        kod = 0x01;
                        break;
                    case 0x02:
                        kod = 0x02;
                        break;
                    case 0x03:
                        kod = 0x04;
                        break;
                    case 0x04:
                        kod = 0x08;
                        break;
                }


                // Only this single code byte is written.
                writer.Write(kod);
				writer.Flush();
				return ms.GetBuffer();
			}
		}

       

        public override void FromBytes(byte[] data)
        {
            // The input length is checked against GetSize() before anything is read.
            if(data.Length < GetSize()) throw new Exception("A csomag mérete túl kicsi.");
            using(Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                // The code is read as a 16-bit little-endian value, so the first two bytes of data
                // are consumed.
                ushort kod = reader.ReadUInt16();
                // This reverses the ToBytes mapping: code 0x04 gives index 3 and 0x08 gives index
                // 4. Any other code, such as 0x03 or 0x10, falls back to index 0.
                switch (kod)
			    {
                    case 0x00: _value = 0x00;
                        break;
                    case 0x01: _value = 0x01;
                        break;
                    case 0x02:
                        _value = 0x02;
                        break;
                    case 0x04:
                        _value = 0x03;
                        break;
                    case 0x08:
                        _value = 0x04;
                        break;
                    default:
                        _value = 0x00;
                        break;
			    }

            }
        }

    }
}
