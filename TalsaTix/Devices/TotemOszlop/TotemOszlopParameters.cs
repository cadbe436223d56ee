/*
 * Holds the device's configurable parameters keyed by database name and turns them into a byte
 * block: a 2-byte version followed by each parameter's own bytes, in the order the dictionary
 * enumerates its values. The parameterless constructor registers two Byte parameters,
 * MODULOK_SZAMA_X and MODULOK_SZAMA_Y. The copy constructor and Copy both deep-copy every
 * parameter. They also rebuild ListAzonosErtekuParameterek so it points at the copies rather than
 * at the source objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TotemOszlop
{
    public class TotemOszlopParameters : AParameters
    {
        private const int MIN_PARAMETER_COUNT = 3;


        public TotemOszlopParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            AParameter p = new ParameterNumber(TotemOszlopParameterName.MODULOK_SZAMA_X.ToString(), 1, "2", ParameterType.Byte, "Modulok száma vízszintesen [db]", "", VisualType.NumBox, true, 1, 5);
            // Add throws ArgumentException if a DBName is already present, so each parameter name
            // must be unique.
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(TotemOszlopParameterName.MODULOK_SZAMA_Y.ToString(), 2, "1", ParameterType.Byte, "Modulok száma függőlegesen [db]", "", VisualType.NumBox, true, 1, 5);
            DictParameters.Add(p.DBName, p);
        }

        public TotemOszlopParameters(TotemOszlopParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var temp in p.DictParameters.Values)
            {
                DictParameters.Add(temp.DBName, temp.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in p.ListAzonosErtekuParameterek)
            {
                // Each list entry is looked up by DBName in the new dictionary, so an entry with
                // no matching parameter throws KeyNotFoundException.
                ListAzonosErtekuParameterek.Add(DictParameters[item.DBName]);
            }
        }

        public AParameter this[TotemOszlopParameterName dpn]
        {
            // The getter throws KeyNotFoundException for an unregistered name; the setter adds or
            // replaces the entry under that name.
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        public override IParameters Copy()
        {
            // The new instance's default parameters are discarded and replaced by copies of this
            // instance's parameters.
            TotemOszlopParameters ret = new TotemOszlopParameters();
            ret.DictParameters = new Dictionary<string, AParameter>();
            foreach (var temp in DictParameters.Values)
            {
                ret.DictParameters.Add(temp.DBName, temp.Copy());
            }

            ret.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var item in ListAzonosErtekuParameterek)
            {
                ret.ListAzonosErtekuParameterek.Add(ret.DictParameters[item.DBName]);
            }

            return ret;
        }

        public override int GetSize()
        {
            // Starts at 2 for the Verzio field; e.g. if each of the two registered parameters
            // reports 1 byte, the total is 2 + 1 + 1 = 4.
            var size = 2;
            foreach (var temp in DictParameters.Values)
            {
                size += temp.GetSize();
            }
            return size;
        }

        public override int GetSizeFromBytes()
        {
            var size = 2;
            int i = 1;
            foreach (var temp in DictParameters.Values)
            {
                size += temp.GetSize();

                // Counts at most MIN_PARAMETER_COUNT parameters; with the two registered by the
                // constructor, the loop ends before i reaches 3, so both are counted.
                if (i == MIN_PARAMETER_COUNT)
                    break;
                i++;
            }
            return size;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                // Verzio goes first, matching the ReadUInt16 in FromBytes.
                writer.Write(this.Verzio);
                foreach (var temp in DictParameters.Values)
                {
                    writer.Write(temp.ToBytes());
                }

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            var size = GetSizeFromBytes();
            // data is used without a null check, so null input throws NullReferenceException here.
            if (data.Length < size)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csaomg mérete: {0}, min méret: {1}", data.Length, size));

            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                this.Verzio = reader.ReadUInt16();

                int i = 1;
                foreach (var temp in DictParameters.Values)
                {
                    // The check comes before the read, so at most MIN_PARAMETER_COUNT - 1
                    // parameters, here 2, are decoded; any later ones keep their current values.
                    if (i == MIN_PARAMETER_COUNT)
                        break;
                    temp.FromBytes(reader.ReadBytes(temp.GetSizeFromBytes()));
                    i++;
                }
            }
        }
    }
}
