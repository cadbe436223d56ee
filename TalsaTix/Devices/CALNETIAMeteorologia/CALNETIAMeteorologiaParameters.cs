/*
 * Holds the meteorological device's parameters in a dictionary keyed by each parameter's DBName,
 * plus a list of parameters that share a value; the list holds the same objects as the dictionary.
 * The default constructor leaves both collections empty. The copy constructor and Copy deep-copy
 * each parameter and rebuild the shared list from those copies by name. Serialization writes
 * Verzio followed by the bytes of every parameter, while FromBytes reads back only Verzio.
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
        #region vars
        /// <summary>
        /// With a value of 1, the loop in GetSizeFromBytes breaks before adding any parameter size.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 1;

        #endregion vars

        #region Constructors
        /// <summary>
        /// Construtor
        /// </summary>
        public CALNETIAMeteorologiaParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();

            DictParameters = new Dictionary<string, AParameter>();
        }
        /// <summary>
        /// COnstructor
        /// </summary>
        /// <param name="p"></param>
        public CALNETIAMeteorologiaParameters(
            CALNETIAMeteorologiaParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var dp in p.DictParameters.Values)
            {
                // Dictionary.Add throws ArgumentException if two parameters share a DBName.
                DictParameters.Add(dp.DBName, dp.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            // List entries are looked up by DBName in the new dictionary, so they refer to the
            // copies and not the originals; a name missing from the dictionary throws
            // KeyNotFoundException.
            foreach (var lp in p.ListAzonosErtekuParameterek)
                ListAzonosErtekuParameterek.Add(DictParameters[lp.DBName]);
        }

        #endregion Constructors

        #region Methods

        public override IParameters Copy()
        {
            CALNETIAMeteorologiaParameters p = new CALNETIAMeteorologiaParameters();
            p.DictParameters = new Dictionary<string, AParameter>();
            foreach (var dp in DictParameters.Values)
            {
                p.DictParameters.Add(dp.DBName, dp.Copy());
            }

            p.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (var lp in ListAzonosErtekuParameterek)
                p.ListAzonosErtekuParameterek.Add(p.DictParameters[lp.DBName]);

            return p;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (AParameter p in DictParameters.Values)
            {
                sb.Append(String.Format("P: {0} ", p.ToString()));
            }

            return sb.ToString();
        }

        /// <param name="dpn">a dtetektor paraméter neve alapján lekéri vagy beállítja az értéket</param>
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
            // Two bytes for the Verzio header, plus the size of each parameter.
            int size = 2;
            foreach (var item in DictParameters.Values)
            {
                size += item.GetSize();
            }

            return size;
        }
        public override int GetSizeFromBytes()
        {
            // indx starts at 1 and equals MIN_PARAMETER_COUNT on the first iteration, so the loop
            // exits at once and the result is always 2.
            int size = 2;
            int indx = 1;
            foreach (var item in this.DictParameters.Values)
            {
                if (indx == MIN_PARAMETER_COUNT)
                {
                    break;
                }

                size += item.GetSize();

                indx += 1;
            }
            return size;
        }
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Verzio comes first, followed by the parameters in the dictionary's enumeration
                // order.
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
            // The minimum is 2 bytes, which is just enough for the leading UInt16 read into
            // Verzio; the rest of data is not read.
            int minSize = GetSizeFromBytes();
            if (data.Length < minSize)
                throw new Exception("A csomag mérete túl kicsi.");

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Verzio = br.ReadUInt16();
            }
        }

        #endregion Methods


    }
}
