/*
 * Keeps the parameter set of a CALNETIAMeteorologia device. Parameters sit in a dictionary keyed
 * by each parameter's DBName, and a separate list points into that dictionary. Copying clones
 * every parameter and rebuilds the list from the clones by DBName, so list entries refer to the
 * cloned objects rather than the source's. ToBytes writes Verzio followed by each parameter's
 * bytes in dictionary order, while FromBytes reads back only Verzio. The default constructor
 * starts with no parameters, so sizes and output hold just the version until entries are added
 * through the indexer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{

    public class CALNETIAMeteorologiaParameters : AParameters
    {
        /// <summary>
        /// Because n starts at 1, this value makes GetSizeFromBytes stop before adding any
        /// parameter.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 1;

        public CALNETIAMeteorologiaParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
        }

        /// <summary>
        /// Every DBName in the source list must be a key in the source dictionary; otherwise the
        /// lookup on the new dictionary throws KeyNotFoundException.
        /// </summary>
        public CALNETIAMeteorologiaParameters(CALNETIAMeteorologiaParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter value in p.DictParameters.Values)
            {
                DictParameters.Add(value.DBName, value.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter _AzonosErtekuParameter in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add(DictParameters[_AzonosErtekuParameter.DBName]);
            }
        }

        public override IParameters Copy()
        {
            // The default constructor already allocates both collections; they are replaced here
            // with filled ones.
            CALNETIAMeteorologiaParameters p = new CALNETIAMeteorologiaParameters();

            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter item in this.DictParameters.Values)
            {
                p.DictParameters.Add(item.DBName, item.Copy());
            }

            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter item in this.ListAzonosErtekuParameterek)
            {
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[item.DBName]);
            }

            return p;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter val in DictParameters.Values)
            {
                // Produces "P: <param> " for each entry, for example "P: a P: b " for two
                // parameters, ending with a trailing space.
                sb.Append(string.Format("P: {0} ", val.ToString()));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Keys are the enum member's ToString(). Reading a missing name throws
        /// KeyNotFoundException, while assigning adds or replaces the entry.
        /// </summary>
        public AParameter this[CALNETIAMeteorologiaParameterName dpn]
        {
            get
            {
                return DictParameters[dpn.ToString()];
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }

        public override int GetSize()
        {
            // Starts with 2 bytes for Verzio, which FromBytes reads as a UInt16, then adds each
            // parameter's own size.
            int result = sizeof(ushort);
            foreach (AParameter i in DictParameters.Values)
            {
                result += i.GetSize();
            }
            return result;
        }

        public override int GetSizeFromBytes()
        {
            // Trace: on the first pass n is 1 and equals MIN_PARAMETER_COUNT, so the loop breaks
            // at once and the result is 2.
            int result = sizeof(ushort);
            int n = 1;
            foreach (AParameter i in DictParameters.Values)
            {
                if (n == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                result += i.GetSize();
                n++;
            }
            return result;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);
                foreach (AParameter i in DictParameters.Values)
                {
                    bw.Write(i.ToBytes());
                }
                bw.Flush();

                // The output length is the stream capacity, GetSize(), provided the parameters
                // write no more than their reported sizes.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            // Example: any array of 2 or more bytes passes, since the minimum is 2.
            if (data.Length < size)
            {
                throw new Exception("A csomag mérete túl kicsi.");
            }

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Only the version is read; the parameter values are left untouched by the rest of
                // the array.
                Verzio = br.ReadUInt16();
            }
        }
    }
}
