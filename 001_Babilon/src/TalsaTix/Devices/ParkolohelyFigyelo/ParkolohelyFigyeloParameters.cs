/*
 * Defines the fixed parameter set of a ParkolohelyFigyelo device. It holds a TOTEM_OSZLOP_ID,
 * twelve ZONA_VEZERLO ids, a TERULET_ID and an UZEMEN_KIVUL flag, all UInt32 ParameterNumber
 * entries defaulting to "0". Parameters live in a dictionary keyed by DBName and are reached
 * through an enum indexer. The typed getters cast entries to ParameterNumber and read them as
 * uint. GetAllZonaVezerloId walks the twelve zone slots in order and keeps only ids that pass the
 * range check. Copy clones every parameter and Verzio. On the wire only Verzio is written and
 * read, though the size methods count parameters.
 */
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    public class ParkolohelyFigyeloParameters : AParameters
    {

        /// <summary>
        /// GetSizeFromBytes adds a parameter before testing this value, so 1 means exactly the
        /// first parameter is counted.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 1;

        public ParkolohelyFigyeloParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            // Each entry's DBName is the enum member name, which is what the indexer later looks
            // up. The second argument runs from 1 through 15 in insertion order.
            AParameter p = new ParameterNumber(ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID.ToString(), 1, "0",
                ParameterType.UInt32, "Totem oszlop id", "", VisualType.NumBox);
            // Dictionary.Add throws ArgumentException on a duplicate DBName, so each enum member
            // can be registered only once.
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1.ToString(), 2, "0",
                ParameterType.UInt32, "Zóna vezérlő 1 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_2.ToString(), 3, "0",
                ParameterType.UInt32, "Zóna vezérlő 2 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_3.ToString(), 4, "0",
                ParameterType.UInt32, "Zóna vezérlő 3 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_4.ToString(), 5, "0",
                ParameterType.UInt32, "Zóna vezérlő 4 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_5.ToString(), 6, "0",
                ParameterType.UInt32, "Zóna vezérlő 5 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_6.ToString(), 7, "0",
                ParameterType.UInt32, "Zóna vezérlő 6 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_7.ToString(), 8, "0",
                ParameterType.UInt32, "Zóna vezérlő 7 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_8.ToString(), 9, "0",
                ParameterType.UInt32, "Zóna vezérlő 8 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_9.ToString(), 10, "0",
                ParameterType.UInt32, "Zóna vezérlő 9 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_10.ToString(), 11, "0",
                ParameterType.UInt32, "Zóna vezérlő 10 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_11.ToString(), 12, "0",
                ParameterType.UInt32, "Zóna vezérlő 11 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_12.ToString(), 13, "0",
                ParameterType.UInt32, "Zóna vezérlő 12 id", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            p = new ParameterNumber(ParkolohelyFigyeloParameterName.TERULET_ID.ToString(), 14, "0",
                ParameterType.UInt32, "Terület", "", VisualType.NumBox);
            DictParameters.Add(p.DBName, p);

            // Shown as a check box but stored as a UInt32. IsUzemenKivul treats any value above 0
            // as set.
            p = new ParameterNumber(ParkolohelyFigyeloParameterName.UZEMEN_KIVUL.ToString(), 15, "0",
                ParameterType.UInt32, "Üzemen kívül", "", VisualType.CheckBox);
            DictParameters.Add(p.DBName, p);
        }

        /// <summary>
        /// Deep copy: parameters are cloned into a new dictionary and the list is rebuilt from
        /// those clones by DBName. A list entry whose DBName is not a key throws
        /// KeyNotFoundException.
        /// </summary>
        public ParkolohelyFigyeloParameters(ParkolohelyFigyeloParameters p)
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

        /// <summary>
        /// Looks up by enum name. Reading a name not added in the constructor throws
        /// KeyNotFoundException, and assigning replaces or adds an entry.
        /// </summary>
        public AParameter this[ParkolohelyFigyeloParameterName dpn]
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

        public override IParameters Copy()
        {
            // The default constructor fills 15 parameters, which are then replaced by clones of
            // this instance's entries.
            ParkolohelyFigyeloParameters p = new ParkolohelyFigyeloParameters();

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

            // Verzio is carried over so the copy serializes the same version.
            p.Verzio = this.Verzio;

            return p;
        }

        /// <summary>
        /// Works for any parameter name, not only zone slots. It throws InvalidCastException if the
        /// entry is not a ParameterNumber, and the value from GetValue is cast to uint.
        /// </summary>
        public uint GetZonaVezerloId(ParkolohelyFigyeloParameterName pn)
        {
            return (uint)((ParameterNumber)this[pn]).GetValue();
        }

        /// <summary>
        /// The result follows slot order 1 to 12 and keeps duplicate ids. Example: slots 1 to 3
        /// holding 5, 0 and 7, with the rest 0, give [5, 7].
        /// </summary>
        public List<uint> GetAllZonaVezerloId()
        {
            List<uint> result = new List<uint>();

            uint id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_2);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_3);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_4);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_5);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_6);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_7);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_8);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_9);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_10);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_11);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            id = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_12);
            if (_checkIsZonaVezerloIdValid(id))
                result.Add(id);

            return result;
        }

        /// <summary>
        /// Accepts 1 through uint.MaxValue − 1; both 0 and uint.MaxValue are rejected.
        /// </summary>
        private bool _checkIsZonaVezerloIdValid(uint id)
        {
            if ((id > 0) && (id < uint.MaxValue))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Uses the same cast path as GetZonaVezerloId but has no range check, so 0 is returned as
        /// is.
        /// </summary>
        public uint GetTotemOszlopId()
        {
            return (uint)((ParameterNumber)this[ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID]).GetValue();
        }

        public bool IsUzemenKivul
        {
            get
            {
                // Any non-zero value means true; 0 means false.
                return (uint)((ParameterNumber)this[ParkolohelyFigyeloParameterName.UZEMEN_KIVUL]).GetValue() > 0 ? true : false;
            }
        }

        public override int GetSize()
        {
            // Counts 2 bytes for Verzio plus every parameter's size. With the 15 constructor
            // entries, this is the stream capacity ToBytes uses.
            int result = sizeof(ushort);
            foreach (AParameter i in DictParameters.Values)
            {
                result += i.GetSize();
            }
            return result;
        }

        public override int GetSizeFromBytes()
        {
            // Trace: the first parameter's size is added, then n equals MIN_PARAMETER_COUNT and
            // the loop stops. The result is 2 plus the size of the first entry in dictionary
            // enumeration.
            int result = sizeof(ushort);
            int n = 1;
            foreach (AParameter i in DictParameters.Values)
            {
                result += i.GetSize();
                if (n == MIN_PARAMETER_COUNT)
                {
                    break;
                }

                n++;
            }
            return result;
        }

        public override byte[] ToBytes()
        {
            // Only Verzio is written, but the stream capacity is GetSize(). GetBuffer returns the
            // whole array, so the result is GetSize() bytes long with zeros after the version.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Verzio);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            // The minimum includes the first parameter's size even though only the 2-byte version
            // is read below.
            if (data. Length < size)
            {
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csaomg mérete: {0}, min méret: {1}", data.Length, size));
            }

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Parameter values are not read from the array; only Verzio changes.
                Verzio = br.ReadUInt16();
            }
        }

    }
}
