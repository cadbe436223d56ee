/*
 * Holds a device's named parameters keyed by DBName and converts the whole set to and from a byte
 * packet. The dictionary owns the parameter objects, while ListAzonosErtekuParameterek holds
 * references to entries of that same dictionary, so both copy paths rebuild the dictionary first
 * and then point the list into the new one. Serialization writes a version header followed by each
 * parameter's bytes in dictionary enumeration order. FromBytes reads back in that same order, so a
 * receiving instance must already contain the same parameters, added the same way, before it is
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace TalsaTix.Devices.ALLEDEXUvegvizsgalo {
    public class ALLEDEXUvegvizsgaloParameters : AParameters
    {
        private const int MIN_PARAMETER_COUNT = 1;

        public ALLEDEXUvegvizsgaloParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
        }

        public ALLEDEXUvegvizsgaloParameters(ALLEDEXUvegvizsgaloParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter water in p.DictParameters.Values)
            {
                // Each parameter is copied under its own DBName, so two source entries sharing a
                // DBName would make Add throw.
                DictParameters.Add(water.DBName, water.Copy());
            }
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter dpn in p.ListAzonosErtekuParameterek)
            {
                // List entries are looked up by DBName in the new dictionary rather than copied,
                // so the copy's list refers to the copy's own parameters; a list entry whose
                // DBName is missing from the dictionary makes the lookup throw.
                ListAzonosErtekuParameterek.Add(DictParameters[dpn.DBName]);
            }
        }
        /// <summary>
        /// Produces the same deep copy as the copy constructor, rebuilding the dictionary before
        /// the list so the list lookups find the new objects.
        /// </summary>
        public override IParameters Copy()
        {
            ALLEDEXUvegvizsgaloParameters bmip = new ALLEDEXUvegvizsgaloParameters();
            bmip.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter water in DictParameters.Values)
            {
                bmip.DictParameters.Add(water.DBName, water.Copy() );
            }
            bmip.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter wat in ListAzonosErtekuParameterek)
            {
                bmip.ListAzonosErtekuParameterek.Add(bmip.DictParameters[wat.DBName]);
            }
            return bmip;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter p in DictParameters.Values)
            {
                sb.Append( string.Format("P: {0} ", p.ToString() ) );
            }
            return sb.ToString();
        }

        /// <summary>
        /// The key is the enum member's name, so this only finds parameters whose DBName equals
        /// that name; the setter adds the key if absent and replaces it otherwise.
        /// </summary>
        public AParameter this[ALLEDEXUvegvizsgaloParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()] ; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        public override int GetSize()
        {
            // The 2 bytes cover the version header, matching the ReadUInt16 in FromBytes; for
            // example, three parameters of 4 bytes each give 2 + 12 = 14.
            int result = 2;
            foreach (AParameter p in DictParameters.Values)
            {
                result += p.GetSize();
            }
            return result;

        }
        public override int GetSizeFromBytes()
        {
            int result = 2;
            // The counter starts at MIN_PARAMETER_COUNT and the loop stops once it passes
            // DictParameters.Count, limiting the sum to one size per entry.
            int i = MIN_PARAMETER_COUNT;
            foreach (AParameter p in DictParameters.Values)
            {
                if (i > DictParameters.Count)
                {
                    break;
                }
                result += p.GetSize();
                i++;
            }
            return result;
        }

        
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);
                foreach (AParameter p in DictParameters.Values)
                {
                    bw.Write(p.ToBytes());
                }
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Rejects data shorter than the expected header plus parameter bytes before anything
            // is read.
            int dataLength = GetSizeFromBytes();
            if (data.Length < dataLength)
            {
                throw new Exception("A csomag mérete túl kicsi.");
            }
            using (Stream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);
                Verzio = br.ReadUInt16();

                int i = MIN_PARAMETER_COUNT;
                foreach (AParameter p in DictParameters.Values)
                {
                    if (i > DictParameters.Count)
                    {
                        break;
                    }
                    // Each parameter consumes exactly its own GetSizeFromBytes bytes, so the
                    // reader advances in step with the order ToBytes wrote them.
                    p.FromBytes(br.ReadBytes(p.GetSizeFromBytes()));
                    i++;
                }
            }
        }

    }
}
