/*
 * Builds the Infopult device's parameter set, keyed by the name of each InfopultParameterName
 * value, and serialises it to and from a byte packet. The default constructor creates thirteen
 * parameters with defaults, ranges and display groups. Copy and the copy constructor deep-copy
 * each parameter and repoint ListAzonosErtekuParameterek at the copies. ToBytes and FromBytes walk
 * enum values 1 to MIN_PARAMETER_COUNT through the indexer, after a two-byte version, so those
 * enum values must each name a parameter created here.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using System.IO;
using System.Windows;



namespace TalsaTix.Devices.Infopult
{
    public class InfopultParameters : AParameters
    {
        public InfopultParameters()
        {
            // The default set starts with no parameters in ListAzonosErtekuParameterek.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();

            // The arguments give key, packet id, default text, wire type, label, tooltip, control,
            // a flag and, for numbers, the allowed minimum and maximum; here 1 to 250, default 10.
            AParameter ap = new ParameterNumber(InfopultParameterName.LOG_MAX_COUNT.ToString(), (byte)InfopultParameterName.LOG_MAX_COUNT, "10", ParameterType.Byte
                             , "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            ap.ParameterGroup = 6;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), (byte)InfopultParameterName.LOG_CLOSE_PERIOD_TIME, "600", ParameterType.UInt16
                             , "Log file lezárásának időlimitje [másodperc]", "Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            ap.ParameterGroup = 6;
            DictParameters.Add(ap.DBName, ap);

            // Unlike the close period, this range starts at 0.
            ap = new ParameterNumber(InfopultParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(), (byte)InfopultParameterName.LOG_STATUSZ_PERIOD_TIME, "600", ParameterType.UInt16
                , "Státusz mentésének periódusideje [másodperc]", "Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            ap.ParameterGroup = 6;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.CMD_ALERT_TIME.ToString(), (byte)InfopultParameterName.CMD_ALERT_TIME, "3000", ParameterType.UInt16
                , "LED világítás ideje [millisecundum]", " Ennyi ideig világít a LED ha van kommunikáció", VisualType.NumBox, true, 100, 10000);
            ap.ParameterGroup = 7;
            DictParameters.Add(ap.DBName, ap);

            // A checkbox stored as a Byte, default "0".
            ap = new ParameterNumber(InfopultParameterName.STATE_SAVE.ToString(), (byte)InfopultParameterName.STATE_SAVE, "0", ParameterType.Byte
                , "Kikapcsolás esetén visszatöltse-e az előző állapotot", "", VisualType.CheckBox, true);
            ap.ParameterGroup = 7; 
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.CARD_KEEP_TIME.ToString(), (byte)InfopultParameterName.CARD_KEEP_TIME, "3000", ParameterType.UInt16
                , "Kártya megtartási idő [millisecundum]", "", VisualType.NumBox, true, 1000, 5000);
            ap.ParameterGroup = 7;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.ZUMMER_TIME.ToString(), (byte)InfopultParameterName.ZUMMER_TIME, "250", ParameterType.UInt16
                , "Hangjelzés időtartama [millisecundum]", "", VisualType.NumBox, true, 50, 1000);
            ap.ParameterGroup = 7;
            DictParameters.Add(ap.DBName, ap);

            // Byte-array parameters take a byte length, 1 here and 4 for KEPERNYO; both are
            // disabled for editing.
            ap = new ParameterByteArray(InfopultParameterName.TEMPLATE.ToString(), (byte)InfopultParameterName.TEMPLATE, "FF", "Template HEX", "", VisualType.TextBox, true, 1);
            ap.IsEnabled = false;
            ap.ParameterGroup = 8;
            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterByteArray(InfopultParameterName.KEPERNYO.ToString(), (byte)InfopultParameterName.KEPERNYO, "FFFFFFFF", "Képernyő", "", VisualType.TextBox, true, 4);
            ap.IsEnabled = false;
            ap.ParameterGroup = 8;
            DictParameters.Add(ap.DBName, ap);

            // The default equals UInt32.MaxValue, the top of the allowed 1 to UInt32.MaxValue
            // range; the MM_ID parameters get no ParameterGroup.
            ap = new ParameterNumber(InfopultParameterName.MM_ID_0.ToString(), (byte)InfopultParameterName.MM_ID_0, "4294967295", ParameterType.UInt32
                           , "Mérő modul 1 gyári száma", "Mérő modul 1 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);

            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.MM_ID_1.ToString(), (byte)InfopultParameterName.MM_ID_1, "4294967295", ParameterType.UInt32
                            , "Mérő modul 2 gyári száma", "Mérő modul 2 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);

            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.MM_ID_2.ToString(), (byte)InfopultParameterName.MM_ID_2, "4294967295", ParameterType.UInt32
                , "Mérő modul 3 gyári száma", "Mérő modul 3 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);

            DictParameters.Add(ap.DBName, ap);

            ap = new ParameterNumber(InfopultParameterName.MM_ID_3.ToString(), (byte)InfopultParameterName.MM_ID_3, "4294967295", ParameterType.UInt32
                , "Mérő modul 4 gyári száma", "Mérő modul 4 gyári száma", VisualType.NumBox, true, 1, UInt32.MaxValue);

            DictParameters.Add(ap.DBName, ap);
        }

        public InfopultParameters(InfopultParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            // Each parameter is copied, so editing this instance leaves p unchanged; Verzio is not
            // carried over here, whereas Copy carries it.
            foreach (AParameter ap in p.DictParameters.Values)
            {
                DictParameters.Add(ap.DBName, ap.Copy());
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                // List entries are resolved by DBName to the new copies, so the list and
                // dictionary share instances; a DBName missing from the dictionary throws
                // KeyNotFoundException.
                ListAzonosErtekuParameterek.Add(DictParameters[ap.DBName]);
            }
        }

        /// <summary>
        /// Number of parameters written and read, equal to the thirteen the default constructor
        /// creates.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 13;

        /// <summary>
        /// The key is the enum name, so the getter throws KeyNotFoundException for an absent
        /// parameter; the setter adds or replaces only the dictionary entry and leaves
        /// ListAzonosErtekuParameterek holding whatever instance it had.
        /// </summary>
        public AParameter this[InfopultParameterName dpn]
        {
            get { return DictParameters[dpn.ToString()]; }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }

        public override IParameters Copy()
        {
            // The defaults built by this constructor are replaced below by copies of this
            // instance's parameters.
            InfopultParameters ecop = new InfopultParameters();
            ecop.Verzio = this.Verzio;

            ecop.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in DictParameters.Values)
            {
                ecop.DictParameters.Add(ap.DBName, ap.Copy());
            }

            ecop.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter ap in this.ListAzonosErtekuParameterek)
            {
                ecop.ListAzonosErtekuParameterek.Add(ecop.DictParameters[ap.DBName]);
            }

            return ecop;
        }

        public override int GetSize()
        {
            // The 2 bytes are the version, read back as UInt16 in FromBytes.
            int size = 2;
            foreach (AParameter param in DictParameters.Values)
            {
                size += param.GetSize();
            }
            return size;
        }

        public override int GetSizeFromBytes()
        {
            // Sums the version plus the first MIN_PARAMETER_COUNT parameters in dictionary
            // enumeration order; with exactly thirteen parameters it equals GetSize.
            int size = 2;
            int index = 1;
            foreach (AParameter param in DictParameters.Values)
            {
                size += param.GetSize();
                if (index == MIN_PARAMETER_COUNT)
                    break;
                index += 1;
            }
            return size;
        }


        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Version first, then parameters in enum value order 1 to 13, not dictionary
                // order.
                bw.Write(Verzio);
                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    // Relies on enum values 1 to 13 each having a parameter; a gap throws
                    // KeyNotFoundException.
                    AParameter param = this[(InfopultParameterName)((byte)i)];
                    bw.Write(param.ToBytes());
                }
                bw.Flush();
                // Returns the stream's underlying buffer rather than a trimmed copy.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // A packet one byte shorter than the version plus all parameter sizes throws here,
            // before any field changes; extra trailing bytes are ignored.
            int size = GetSizeFromBytes();
            if (data.Length < size)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, size));

            using (Stream s = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(s);
                // BinaryReader reads little-endian, so bytes 01 00 give Verzio 1.
                Verzio = br.ReadUInt16();

                for (int i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter param = this[(InfopultParameterName)((byte)i)];
                    // Each parameter consumes exactly its own GetSize bytes, so the read order
                    // must match the write order in ToBytes.
                    param.FromBytes(br.ReadBytes(param.GetSize()));
                }
            }
        }
    }
}
