/*
 * Converts the synchronisation setting between its stored number and the one-byte code the
 * terminal uses, on top of ParameterNumber. The constructors hand all their arguments to the base
 * class. Copy rebuilds an equal parameter. ToBytes and FromBytes translate through matching
 * tables, so a stored 3 travels as code 6 and comes back as 3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Synchronisation setting. The stored values 0 to 3 map to device codes 0, 1, 2 and 6.
    /// </summary>
    public class ParameterRFIDTerminalSzinkronizalas: ParameterNumber
    {

        public ParameterRFIDTerminalSzinkronizalas(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible,
            long minValue, long maxValue)
			: base(name, index, value, pt, labelName, tooltip, dt, IsVisible, minValue, maxValue)
		{
		}

        public ParameterRFIDTerminalSzinkronizalas(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible)
		{
		}

        public ParameterRFIDTerminalSzinkronizalas(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool IsVisible,
            List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, IsVisible, comboboxItems)
		{
		}


        public override AParameter Copy()
        {
            // The copy is built with the combobox constructor. Range, converter, group and enabled
            // flag are then set from this instance, so only these and the constructor arguments
            // carry over.
            return new ParameterRFIDTerminalSzinkronizalas(DBName, Index, Value, ParameterType, LabelName, ToolTip, VisualType, IsVisible, ComboBoxItems)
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
			// The returned array is the stream's internal buffer, so its length is the capacity
			// from GetSize(), not just the one byte written.
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(ms);
                // Cast to byte before switching, so for example 259 becomes 3 and is written as 6.
                // Other values not in the table are written as 0.
                byte index = (byte)_value;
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
                        kod = 0x06;
                        break;
                }


                // Exactly one byte is written, and FromBytes reads exactly one byte, so the two
                // widths agree.
                writer.Write(kod);
				writer.Flush();
				return ms.GetBuffer();
			}
		}

       

        /// <summary>
        /// Requires data to be non-null and at least GetSize() bytes long. A single code byte is
        /// decoded, and codes 3 to 5 or above 6 become 0.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            // The length check uses GetSize(), but only the first byte is read. Any bytes after it
            // are ignored.
            if(data.Length < GetSize()) throw new Exception("A csomag mérete túl kicsi.");
            using(Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                byte kod = reader.ReadByte();
                switch (kod)
			    {
                    case 0x00: _value = 0x00;
                        break;
                    case 0x01: _value = 0x01;
                        break;
                    case 0x02:
                        _value = 0x02;
                        break;
                    // This case is the inverse of ToBytes case 3. It is the only code whose stored
                    // value differs from the code.
                    case 0x06:
                        _value = 0x03;
                        break;
                    default:
                        _value = 0x00;
                        break;
			    }

            }
        }

    }
}
