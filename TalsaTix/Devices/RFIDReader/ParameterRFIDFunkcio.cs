/*
 * Numeric parameter whose value 0–4 travels on the wire as a single byte: 0, 1 and 2 stay as they
 * are, while 3 and 4 become the single-bit values 0x04 and 0x08. ToBytes encodes with this table,
 * FromBytes decodes with its inverse, and Copy clones the parameter with its settings. The size
 * check and the stream capacity both come from the base GetSize.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TalsaTix.Devices.RFIDReader
{
    public class ParameterRFIDFunkcio : ParameterNumber
    {
        public ParameterRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible, minValue, maxValue)
        {
        }

        public ParameterRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible)
        {
        }

        public ParameterRFIDFunkcio(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible, comboboxItems)
        {
        }

        /// <summary>
        /// Felülírt metódus.
        /// </summary>
        /// <returns>an object with current values and class instance</returns>
        public override AParameter Copy()
        {
            // The identity fields go through the combo-box constructor, and the initializer then
            // sets range, converter, group and enabled state, so the clone carries every setting
            // shown here.
            return new ParameterRFIDFunkcio(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
                {
                    MaxValue = MaxValue,
                    MinValue = MinValue,
                    Converter = Converter,
                    ParameterGroup = ParameterGroup,
                    IsEnabled = IsEnabled
                };
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Only the low byte of _value is examined. Any value outside 0–4 leaves tmpVal at
                // 0x00, so it is written the same way as 0.
                byte val = (byte)_value;
                byte tmpVal = 0x00;
                switch (val)
                {
                    case 0x00:
                        tmpVal = 0x00;
                        break;
                    case 0x01:
                        tmpVal = 0x01;
                        break;
                    case 0x02:
                        tmpVal = 0x02;
                        break;
                    // Values 1 to 4 each become one set bit: 3 → 0x04 and 4 → 0x08.
                    case 0x03:
                        tmpVal = 0x04;
                        break;
                    case 0x04:
                        tmpVal = 0x08;
                        break;
                }
                bw.Write(tmpVal);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data.Length < GetSize())
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);
                // Only the first byte is decoded, and any further bytes in data are ignored.
                byte tmpVal = br.ReadByte();
                switch(tmpVal)
                {
                    case 0x00:
                        _value = 0x00;
                        break;
                    case 0x01:
                        _value = 0x01;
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
                    // A byte that is not 0, 1, 2, 4 or 8, such as 0x03 or 0x06, decodes to 0. A
                    // round trip through ToBytes and FromBytes therefore holds only for values
                    // 0–4.
                    default:
                        _value = 0x00;
                        break;
                }
            }
        }
    }
}
