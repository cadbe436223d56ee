/*
 * Defines this device type's parameter set: fifteen numeric parameters keyed by DBName, numbered 1
 * to 15 and defaulting to "0". Typed accessors read the TOTEM_OSZLOP_ID value, the usable
 * ZONA_VEZERLO ids and the UZEMEN_KIVUL flag through the enum indexer, casting each entry to
 * ParameterNumber. Copy and the copy constructor deep-copy every parameter and rebuild the
 * shared-value list from those copies. The byte form carries only Verzio, although GetSize and
 * GetSizeFromBytes also count parameter sizes.
 */
using TalsaTix.Communications;
using System;
using System.Collections.Generic;
using System.IO;

namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    public class ParkolohelyFigyeloParameters : AParameters
    {
        private const int MIN_PARAMETER_COUNT = 1;

        public ParkolohelyFigyeloParameters()
        {
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();


            // Each entry is a UInt32 ParameterNumber with a sequential number from 1 to 15 and a
            // default of "0"; a repeated DBName would make Dictionary.Add throw ArgumentException.
            AParameter param = new ParameterNumber(ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID.ToString(), 1, "0", ParameterType.UInt32, "Totem oszlop id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1.ToString(), 2, "0", ParameterType.UInt32, "Zóna vezérlő 1 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_2.ToString(), 3, "0", ParameterType.UInt32, "Zóna vezérlő 2 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_3.ToString(), 4, "0", ParameterType.UInt32, "Zóna vezérlő 3 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_4.ToString(), 5, "0", ParameterType.UInt32, "Zóna vezérlő 4 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_5.ToString(), 6, "0", ParameterType.UInt32, "Zóna vezérlő 5 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_6.ToString(), 7, "0", ParameterType.UInt32, "Zóna vezérlő 6 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_7.ToString(), 8, "0", ParameterType.UInt32, "Zóna vezérlő 7 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_8.ToString(), 9, "0", ParameterType.UInt32, "Zóna vezérlő 8 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_9.ToString(), 10, "0", ParameterType.UInt32, "Zóna vezérlő 9 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_10.ToString(), 11, "0", ParameterType.UInt32, "Zóna vezérlő 10 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_11.ToString(), 12, "0", ParameterType.UInt32, "Zóna vezérlő 11 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_12.ToString(), 13, "0", ParameterType.UInt32, "Zóna vezérlő 12 id", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            param = new ParameterNumber(ParkolohelyFigyeloParameterName.TERULET_ID.ToString(), 14, "0", ParameterType.UInt32, "Terület", "", VisualType.NumBox, true);
            DictParameters.Add(param.DBName, param);

            // Shown as a check box but stored as UInt32; IsUzemenKivul treats any value above 0 as
            // true.
            param = new ParameterNumber(ParkolohelyFigyeloParameterName.UZEMEN_KIVUL.ToString(), 15, "0", ParameterType.UInt32, "Üzemen kívül", "", VisualType.CheckBox, true);
            DictParameters.Add(param.DBName, param);
        }

        public ParkolohelyFigyeloParameters(
            ParkolohelyFigyeloParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (var dp in p.DictParameters.Values)
            {
                // The copy constructor does not set Verzio, unlike Copy below.
                DictParameters.Add(dp.DBName, dp.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            // Shared-list entries point at the copied parameters, found by DBName.
            foreach (var lp in p.ListAzonosErtekuParameterek)
                ListAzonosErtekuParameterek.Add(DictParameters[lp.DBName]);
        }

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

        /// <summary>
        /// The new object first builds its fifteen defaults, and these are then discarded when the
        /// dictionary is replaced by copies of this instance's parameters. Verzio is carried over.
        /// </summary>
        public override IParameters Copy()
        {
            ParkolohelyFigyeloParameters p = new ParkolohelyFigyeloParameters();
            p.Verzio = this.Verzio;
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

        /// <summary>
        /// Throws InvalidCastException if the entry is not a ParameterNumber; the value from
        /// GetValue is cast to uint.
        /// </summary>
        public uint GetZonaVezerloId(ParkolohelyFigyeloParameterName pn)
        {
            return (uint)((ParameterNumber)this[pn]).GetValue();
        }

        /// <summary>
        /// Checks ZONA_VEZERLO_1 through ZONA_VEZERLO_12 in order and keeps only valid ids; for
        /// example, values 5, 0 and 7 in the first three slots with the rest 0 give [5, 7].
        /// Duplicate ids are not removed.
        /// </summary>
        public List<uint> GetAllZonaVezerloId()
        {
            List<uint> lst = new List<uint>();
            uint brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_1);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_2);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_3);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_4);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_5);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_6);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_7);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_8);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_9);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_10);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_11);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);
            brr = GetZonaVezerloId(ParkolohelyFigyeloParameterName.ZONA_VEZERLO_12);
            if (_checkIsZonaVezerloIdValid(brr))
                lst.Add(brr);

            return lst;
        }

        private bool _checkIsZonaVezerloIdValid(uint id)
        {
            // Accepts 1 through uint.MaxValue - 1, so both the default 0 and 4294967295 are
            // rejected.
            if (id > 0 && id < uint.MaxValue)
                return true;
            else
                return false;
        }

        public uint GetTotemOszlopId()
        {
            return (uint)((ParameterNumber)this[ParkolohelyFigyeloParameterName.TOTEM_OSZLOP_ID]).GetValue();
        }

        public bool IsUzemenKivul
        {
            get
            {
                return (((uint)((ParameterNumber)this[ParkolohelyFigyeloParameterName.UZEMEN_KIVUL]).GetValue()) > 0) ? true : false;
            }
        }
        public override int GetSize()
        {
            // Two bytes for Verzio, plus every parameter's size, even though ToBytes writes only
            // Verzio.
            int size = 2;
            foreach (var item in DictParameters.Values)
            {
                size += item.GetSize();
            }

            return size;
        }

        public override int GetSizeFromBytes()
        {
            // The size of the first enumerated parameter is added before the MIN_PARAMETER_COUNT
            // check breaks the loop, so the result is 2 plus that one parameter's size.
            int size = 2;
            int indx = 1;
            foreach (var item in this.DictParameters.Values)
            {
                size += item.GetSize();

                if (indx == MIN_PARAMETER_COUNT)
                {
                    break;
                }

                indx += 1;
            }
            return size;
        }
        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Only Verzio is written. GetBuffer returns the whole buffer allocated with
                // GetSize capacity, so the array is GetSize bytes long and the bytes after Verzio
                // stay zero.
                bw.Write(Verzio);

                bw.Flush();

                return ms.GetBuffer();
            }
        }
        public override void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            // The input must hold at least 2 bytes plus the first parameter's size, but only the
            // leading UInt16 is read, into Verzio.
            if (data.Length < minSize)
                throw new PacketException(String.Format("A csomag mérete túl kicsi. csaomg mérete: {0}, min méret: {1}",
                    data.Length, minSize));

            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Verzio = br.ReadUInt16();
            }
        }
    }


}
