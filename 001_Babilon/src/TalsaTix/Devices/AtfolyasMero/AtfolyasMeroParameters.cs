/*
 * Defines the flow meter's five configurable parameters, keyed by DBName in DictParameters, and
 * serializes them after a 2-byte version. Both serialize methods walk the parameters by casting 1
 * to 5 to AtfolyasMeroParameterName and using the indexer, so the wire order follows those numbers
 * rather than dictionary order. The copy constructor and Copy store each parameter's Copy() and
 * rebuild ListAzonosErtekuParameterek so its entries are the new dictionary's objects, not the
 * source's.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using TalsaTix.Communications.Device;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class AtfolyasMeroParameters : AParameters
    {
        /// <summary>
        /// GetSizeFromBytes stops summing once this many parameters have been counted.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 6;

        public AtfolyasMeroParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            AParameter p = new ParameterNumber(AtfolyasMeroParameterName.TANKOLAS_HATARIDO.ToString(), (byte)1, "20", ParameterType.Byte,
              "Tankolás határideje [másodperc]", "Tankolás közben ha ennyi ideig nem jön impulzus akkor lezárás", VisualType.NumBox, true, 5, 100);
            // The key is p.DBName, while the indexer looks parameters up by the enum's ToString,
            // so the two must match for the serialize loops to find each entry.
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(AtfolyasMeroParameterName.IMPULZUS_EGYSEG.ToString(), (byte)2, "20", ParameterType.UInt32,
           "Impulzus egység [tizedmilliliter]", "1 impulzus hány tizedmililiter", VisualType.NumBox, true, 6, 100000);
            DictParameters.Add(p.DBName, p);

            //nyelv
            p = new ParameterNumber(AtfolyasMeroParameterName.NYELV.ToString(), (byte)3, "0", ParameterType.Byte,
             "Nyelv", "", VisualType.ComboBox, true, new List<string>() { "Magyar", "Román" });
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(AtfolyasMeroParameterName.IMPULZUS_SZABALYTALAN.ToString(), (byte)4, "10", ParameterType.UInt32,
           "Szabálytalan vételezés vizsgálatának impulzus egysége [darab]", "", VisualType.NumBox, true, 5, 1000);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(AtfolyasMeroParameterName.SZABALYTALAN_TIUMEOUT.ToString(), (byte)5, "10", ParameterType.Byte,
          "Szabálytalan vételezés vizsgálatának időegysége [másodperc] ", "", VisualType.NumBox, true, 5, 100);
            DictParameters.Add(p.DBName, p);
        }

        public AtfolyasMeroParameters(AtfolyasMeroParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in p.DictParameters.Values)
            {
                // Stores each parameter's Copy() rather than the source's object.
                DictParameters.Add(param.DBName, param.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in p.ListAzonosErtekuParameterek)
            {
                // Looks the entry up in the new dictionary by DBName, so the list shares objects
                // with this instance's dictionary; a DBName missing from it throws
                // KeyNotFoundException.
                ListAzonosErtekuParameterek.Add(DictParameters[param.DBName]);
            }
        }

        public AParameter this[AtfolyasMeroParameterName dpn]
        {
            // The getter throws KeyNotFoundException for a name not in DictParameters, while the
            // setter adds or replaces the entry.
            get { return DictParameters[dpn.ToString()]; }
            set { DictParameters[dpn.ToString()] = value; }
        }

        #region IPParameters Members

        public override IParameters Copy()
        {
            // Starts from a default instance, then discards its constructor-built parameters in
            // favour of copies of this one's.
            AtfolyasMeroParameters doktrin = new AtfolyasMeroParameters();
            doktrin.Verzio = Verzio;

            doktrin.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter param in this.DictParameters.Values)
            {
                doktrin.DictParameters.Add(param.DBName, param.Copy());
            }

            doktrin.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter param in ListAzonosErtekuParameterek)
            {
                doktrin.ListAzonosErtekuParameterek.Add(doktrin.DictParameters[param.DBName]);
            }

            return doktrin;
        }

        #endregion

        #region IPacket Members

        public override int GetSize()
        {
            // 2 bytes for the UInt16 Verzio, plus each parameter's GetSize.
            int size = 2;//verzio
            foreach (AParameter param in DictParameters.Values)
            {
                size += param.GetSize();
            }

            return size;
        }

        public override int GetSizeFromBytes()
        {
            // Sums at most MIN_PARAMETER_COUNT parameters in dictionary enumeration order; with
            // the five entries the constructor adds, the loop ends after all five.
            int size = 2; //verzio
            int i = 1;

            foreach (AParameter param in DictParameters.Values)
            {
                size += param.GetSize();
                if (i == MIN_PARAMETER_COUNT)
                {
                    break;
                }
                ++i;
            }
            return size;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Verzio);
                // Parameters are written by number 1 to 5, not in dictionary order, and FromBytes
                // reads them back in the same order.
                for (int i = 1; i <= 5; ++i)
                {
                    AParameter p = this[(AtfolyasMeroParameterName)(byte)i];
                    bw.Write(p.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int len = GetSizeFromBytes();
            // The check uses the parameters' full GetSize values, while the loop below takes each
            // parameter's GetSizeFromBytes bytes.
            if (data.Length < len)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, len));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Verzio = br.ReadUInt16();
                for (int i = 1; i <= 5; ++i)
                {
                    AParameter p = this[(AtfolyasMeroParameterName)(byte)i];
                    // Each parameter gets only as many bytes as its own GetSizeFromBytes asks for,
                    // and the reader moves on by that count; bytes after the fifth parameter are
                    // left unread.
                    p.FromBytes(br.ReadBytes(p.GetSizeFromBytes()));
                }
            }
        }

        #endregion
    }
}
