/*
 * Decodes and encodes a compact device status block in which several bytes pack two values. One
 * holds a 7-bit level with a flag in the top bit, one a 5-bit signal strength with three
 * connection flags, and one a 7-bit acceleration with an interrupt flag. FromBytes unpacks these
 * into separate notifying properties, reads a GPSPacket, a last-movement time and a voltage, and
 * then builds ErrorString from the error bit flags. ToBytes writes the packed bytes back in the
 * same order. The GPS-derived properties read straight through the owned GPSPacket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class DisplayKullancsStatusBasePacket : AStatusBasePacket, IGPS
    {
        #region Constants

        /// <summary>
        /// MinSize counts the five leading single bytes. Size adds eight more for the trailing
        /// last-movement time and voltage. Neither includes the GPS block.
        /// </summary>
        public const int MinSize = 5;
        public const int Size = 13;

        #endregion Constants

        #region Members

        #region ChangeableMembers
        byte _gsmStatusz;
        /// <summary>
        /// These raw packed bytes are public fields so that FromBytes can read into them by ref.
        /// Assigning them does not update the derived properties.
        /// </summary>
        public byte AkkumulatorSzintSzazalekTap, SebessegEsTeruletFigyeles;

        #region Diff

        byte _gyorsulasEsMegszakitas;

        #endregion Diff

        #region Calculated

        byte _akkumulatorSzintSzazalek, _tap, _sebesseg, _gsmTerero, _gsmPowerOn, _gsmConnectionActive, _gprsConnectionActive, _gyorsulas, _gyorsulasMegszakitas;
        /// <summary>
        /// Signal strength that FromBytes scales from the 0..31 range to 0..100.
        /// </summary>
        byte _gsmTereroSzazalek;

        bool _isTeruletFigyeles;

        System.DateTime _dtUtolsoMozgas;
        ushort _elektromosAkkuFeszultseg;

        #endregion Calculated
        #endregion ChangeableMembers

        #endregion Members

        #region Properties

        #region ChangeableProperties

        #region Diff

        public System.Byte GSMStatusz { get { return _gsmStatusz; } set { if (_gsmStatusz != value) { _gsmStatusz = value; OnPropertyChanged("GSMStatusz"); } } }

        public System.Byte GyorsulasEsMegszakitas { get { return _gyorsulasEsMegszakitas; } set { if (_gyorsulasEsMegszakitas != value) { _gyorsulasEsMegszakitas = value; OnPropertyChanged("GyorsulasEsMegszakitas"); } } }
        #endregion Diff

        #region Calculated

        public System.Byte AkkumulatorSzintSzazalek { get { return _akkumulatorSzintSzazalek; } set { if (_akkumulatorSzintSzazalek != value) { _akkumulatorSzintSzazalek = value; OnPropertyChanged("AkkumulatorSzintSzazalek"); } } }

        public System.Byte Tap { get { return _tap; } set { if (_tap != value) { _tap = value; OnPropertyChanged("Tap"); } } }

        public System.Byte Sebesseg { get { return _sebesseg; } set { if (_sebesseg != value) { _sebesseg = value; OnPropertyChanged("Sebesseg"); } } }

        public System.Byte GSMTerero { get { return _gsmTerero; } set { if (_gsmTerero != value) { _gsmTerero = value; OnPropertyChanged("GSMTerero"); } } }

        public System.Byte GSMPowerOn { get { return _gsmPowerOn; } set { if (_gsmPowerOn != value) { _gsmPowerOn = value; OnPropertyChanged("GSMPowerOn"); } } }

        public System.Byte GSMConnectionActive { get { return _gsmConnectionActive; } set { if (_gsmConnectionActive != value) { _gsmConnectionActive = value; OnPropertyChanged("GSMConnectionActive"); } } }

        public System.Byte GPRSConnectionActive { get { return _gprsConnectionActive; } set { if (_gprsConnectionActive != value) { _gprsConnectionActive = value; OnPropertyChanged("GPRSConnectionActive"); } } }

        public System.Byte Gyorsulas { get { return _gyorsulas; } set { if (_gyorsulas != value) { _gyorsulas = value; OnPropertyChanged("Gyorsulas"); } } }

        public System.Byte GyorsulasMegszakitas { get { return _gyorsulasMegszakitas; } set { if (_gyorsulasMegszakitas != value) { _gyorsulasMegszakitas = value; OnPropertyChanged("GyorsulasMegszakitas"); } } }

        public System.Byte GSMTereroSzazalek { get { return _gsmTereroSzazalek; } set { if (_gsmTereroSzazalek != value) { _gsmTereroSzazalek = value; OnPropertyChanged("GSMTereroSzazalek"); } } }

        /// <summary>
        /// Also raises IsTeruletFigyelesString, since that text is derived from this flag.
        /// </summary>
        public System.Boolean IsTeruletFigyeles { get { return _isTeruletFigyeles; } set { if (_isTeruletFigyeles != value) { _isTeruletFigyeles = value; OnPropertyChanged("IsTeruletFigyeles"); OnPropertyChanged("IsTeruletFigyelesString"); } } }

        public String IsTeruletFigyelesString { get { return IsTeruletFigyeles ? "Igen" : "Nem"; } }

        public GPSPacket GPSPacket { get; set; }

        /// <summary>
        /// Also raises DTUtolsoMozgasString, whose text is formatted from this value.
        /// </summary>
        public DateTime DTUtolsoMozgas { get { return _dtUtolsoMozgas; } set { if (_dtUtolsoMozgas != value) { _dtUtolsoMozgas = value; OnPropertyChanged("DTUtolsoMozgas"); OnPropertyChanged("DTUtolsoMozgasString"); } } }

        public string DTUtolsoMozgasString { get { return DTUtolsoMozgas.ToString("yyyy.MM.dd HH:mm:ss"); } }

        public ushort ElektromosAkkuFeszultseg { get { return _elektromosAkkuFeszultseg; } set { if (_elektromosAkkuFeszultseg != value) { _elektromosAkkuFeszultseg = value; OnPropertyChanged("ElektromosAkkuFeszultseg"); } } }

        /// <summary>
        /// These read through GPSPacket without null checks. The constructor always creates one,
        /// and Refresh updates it in place.
        /// </summary>
        public Byte GPSSebessegKMH { get { return GPSPacket.Sebesseg; } }
        public double GPSSzelesseg { get { return GPSPacket.SzelessegDouble; } }
        public double GPSHosszusag { get { return GPSPacket.HosszusagDouble; } }
        public String GPSSzelessegiIrany { get { return GPSPacket.LatitudeTurnString; } }
        public String GPSHosszusagiIrany { get { return GPSPacket.LongitudeTurnString; } }

        public String GPSSzelessegString { get { return GPSSzelesseg.ToString(); } }
        public String GPSHosszusagString { get { return GPSHosszusag.ToString(); } }
        /// <summary>
        /// double.ToString follows the current culture, which may use a comma as the decimal
        /// separator. The JS variants swap it for a dot, so 47,5 becomes 47.5.
        /// </summary>
        public String GPSSzelessegStringJS { get { return GPSSzelessegString.Replace(',', '.'); } }
        public String GPSHosszusagStringJS { get { return GPSHosszusagString.Replace(',', '.'); } }
        #endregion Calculated

        #endregion ChangeableProperties

        #endregion Properties

        #region Constructors

        public DisplayKullancsStatusBasePacket()
        {
            ErrorString = "";
            this.GPSPacket = new GPSPacket();

            DTUtolsoMozgas = new DateTime();
        }

        /// <summary>
        /// Parses the hex text in the ADAT_STRING column of the row. The this() call first creates
        /// the GPSPacket that FromBytes fills.
        /// </summary>
        public DisplayKullancsStatusBasePacket(System.Data.DataRow dr) : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion Constructors

        #region Methods

        #region Overrides

        public override string ToString()
        {
            // Nine semicolon-separated fields, the last being the GPS packet's own CSV text.
            // GSMTerero appears here as the raw 0..31 value, not the percentage.
            return String.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8}",
                this.AkkumulatorSzintSzazalek,
                this.Tap,
                this.GSMTerero,
                this.GSMPowerOn,
                this.GSMConnectionActive,
                this.GPRSConnectionActive,
                this.Sebesseg,
                this.Gyorsulas,
                this.GPSPacket.ToStringCsv());
        }

        public override void Refresh(AStatusBasePacket s)
        {
            // Throws InvalidCastException for any other AStatusBasePacket subtype. Unlike
            // RefreshFromStatusBase, this also copies DTUtolsoMozgas and ElektromosAkkuFeszultseg.
            DisplayKullancsStatusBasePacket d = (DisplayKullancsStatusBasePacket)s;

            this.AkkumulatorSzintSzazalekTap = d.AkkumulatorSzintSzazalekTap;
            this.GSMStatusz = d.GSMStatusz;
            this.SebessegEsTeruletFigyeles = d.SebessegEsTeruletFigyeles;
            this.Sebesseg = d.Sebesseg;
            this.GyorsulasEsMegszakitas = d.GyorsulasEsMegszakitas;
            this.Gyorsulas = d.Gyorsulas;
            this.GyorsulasMegszakitas = d.GyorsulasMegszakitas;
            this.Error = d.Error;
            this.ErrorString = d.ErrorString;
            this.AkkumulatorSzintSzazalek = d.AkkumulatorSzintSzazalek;
            this.Tap = d.Tap;
            this.GSMTerero = d.GSMTerero;
            this.GSMTereroSzazalek = d.GSMTereroSzazalek;
            this.GSMPowerOn = d.GSMPowerOn;
            this.GSMConnectionActive = d.GSMConnectionActive;
            this.GPRSConnectionActive = d.GPRSConnectionActive;
            this.IsTeruletFigyeles = d.IsTeruletFigyeles;
            // The GPS packet is refreshed in place, so the two instances keep separate GPSPacket
            // objects.
            this.GPSPacket.Refresh(d.GPSPacket);
            this.DTUtolsoMozgas = d.DTUtolsoMozgas;
            this.ElektromosAkkuFeszultseg = d.ElektromosAkkuFeszultseg;
        }

        public override AStatusBasePacket Copy()
        {
            DisplayKullancsStatusBasePacket a = new DisplayKullancsStatusBasePacket();
            a.Refresh(this);
            return a;
        }

        #endregion Overrides

        /// <summary>
        /// Copies the same fields as Refresh, but from a KullancsStatusBasePacket. The
        /// last-movement time and the voltage are left out and keep their current values.
        /// </summary>
        public virtual void RefreshFromStatusBase(KullancsStatusBasePacket sbp)
        {
            this.AkkumulatorSzintSzazalekTap = sbp.AkkumulatorSzintSzazalekTap;
            this.GSMStatusz = sbp.GSMStatusz;
            this.SebessegEsTeruletFigyeles = sbp.SebessegEsTeruletFigyeles;
            this.Sebesseg = sbp.Sebesseg;
            this.GyorsulasEsMegszakitas = sbp.GyorsulasEsMegszakitas;
            this.Gyorsulas = sbp.Gyorsulas;
            this.GyorsulasMegszakitas = sbp.GyorsulasMegszakitas;
            this.Error = sbp.Error;
            this.ErrorString = sbp.ErrorString;
            this.AkkumulatorSzintSzazalek = sbp.AkkumulatorSzintSzazalek;
            this.Tap = sbp.Tap;
            this.GSMTerero = sbp.GSMTerero;
            this.GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            this.GSMPowerOn = sbp.GSMPowerOn;
            this.GSMConnectionActive = sbp.GSMConnectionActive;
            this.GPRSConnectionActive = sbp.GPRSConnectionActive;
            this.IsTeruletFigyeles = sbp.IsTeruletFigyeles;
            this.GPSPacket.Refresh(sbp.GPSPacket);
        }

        public virtual void FillDataList(DataList dl)
        {
            // Each slot gets a fixed value: slot 0 the error code, slots 1 to 9 the decoded status
            // fields, and slots 10 to 14 the GPS values. Slots from 15 up are left untouched, and
            // a DataCount below 15 fills only the first slots.
            for (int i = 0; i < dl.DataCount; i++)
            {
                switch (i)
                {
                    case 0: dl.DictDatas[i].Value = this.Error; break;
                    case 1: dl.DictDatas[i].Value = this.AkkumulatorSzintSzazalek; break;
                    case 2: dl.DictDatas[i].Value = this.Tap; break;
                    case 3: dl.DictDatas[i].Value = this.GSMTereroSzazalek; break;
                    case 4: dl.DictDatas[i].Value = this.GSMPowerOn; break;
                    case 5: dl.DictDatas[i].Value = this.GSMConnectionActive; break;
                    case 6: dl.DictDatas[i].Value = this.GPRSConnectionActive; break;
                    case 7: dl.DictDatas[i].Value = this.Sebesseg; break;
                    case 8: dl.DictDatas[i].Value = this.Gyorsulas; break;
                    case 9: dl.DictDatas[i].Value = this.GyorsulasMegszakitas; break;
                    case 10: dl.DictDatas[i].Value = GPSPacket.Statusz; break;
                    case 11: dl.DictDatas[i].Value = GPSPacket.SzelessegDouble; break;
                    case 12: dl.DictDatas[i].Value = GPSPacket.HosszusagDouble; break;
                    case 13: dl.DictDatas[i].Value = GPSPacket.MuholdakSzama; break;
                    case 14: dl.DictDatas[i].Value = GPSPacket.Sebesseg; break;
                }
            }
        }

        /// <summary>
        /// Hibakód lekérése.
        /// </summary>
        /// <returns>A hibakód.</returns>
        public override uint GetError()
        {
            return this.Error;
        }

        void _setErrorString()
        {
            // Each set bit among the low five of _error adds one line. For example, 0x05 gives the
            // I2C and area-leaving messages. Higher bits add nothing.
            StringBuilder sb = new StringBuilder();

            if ((this._error & 0x01) != 0)
                sb.AppendLine("I2C hiba");
            if ((this._error & 0x02) != 0)
                sb.AppendLine("Gombnyomás hiba");
            if ((this._error & 0x04) != 0)
                sb.AppendLine("Terület elhagyása");
            if ((this._error & 0x08) != 0)
                sb.AppendLine("Területfigyelés bekapcsolva és mozog az eszköz");
            if ((this._error & 0x10) != 0)
                sb.AppendLine("Hőmérő hiba");

            ErrorString = sb.ToString();

            // Cuts the last character of the final line ending when any line was added. With no
            // flags set, the string stays empty.
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }


        public override int GetSize()
        {
            // The full size adds the GPS block to Size. GetSizeFromBytes uses MinSize instead, so
            // the trailing time and voltage are not counted in the minimum.
            return Size + GPSPacket.GetSize();
        }

        public override int GetSizeFromBytes()
        {
            return MinSize + GPSPacket.GetSize();
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(this.AkkumulatorSzintSzazalekTap);
                writer.Write(this.GSMStatusz);
                writer.Write(this.SebessegEsTeruletFigyeles);
                writer.Write(this.GyorsulasEsMegszakitas);
                // Only the low eight bits of Error are written, matching the single byte that
                // FromBytes reads back.
                writer.Write((byte)this.Error);
                writer.Write(GPSPacket.ToBytes());
                // The time is written through a new MicroDateTime built from DTUtolsoMozgas, the
                // reverse of the conversion in FromBytes.
                writer.Write(new MicroDateTime(this.DTUtolsoMozgas).ToBytes());
                writer.Write(this.ElektromosAkkuFeszultseg);
                writer.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            // Requires at least 15 bytes, a fixed bound that does not depend on GetSizeFromBytes
            // or the GPS packet's size.
            if (data.Length < DisplayKullancsStatusBasePacket.MinSize + 10)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref AkkumulatorSzintSzazalekTap);

                // The low seven bits are the battery percentage and the top bit is the power flag.
                // For example, 0xD5 gives 85 and Tap 1.
                this.AkkumulatorSzintSzazalek = (byte)(AkkumulatorSzintSzazalekTap & 0x7F);
                this.Tap = ((AkkumulatorSzintSzazalekTap & 0x80) > 0) ? (byte)1 : (byte)0;
                Packets.ReadFromReader(reader, ref _gsmStatusz);

                this.GSMTerero = (byte)(GSMStatusz & 0x1F);
                // Worked example: GSMStatusz 0xF4 gives GSMTerero 20, and 20 * 100 / 31 = 64.5,
                // truncated to 64. Bits 0x20, 0x40 and 0x80 are all set in 0xF4, so the three
                // flags become 1. A raw 31 maps to 100.
                this.GSMTereroSzazalek = (byte)(GSMTerero * 100.0 / 31);
                this.GSMPowerOn = ((GSMStatusz & 0x20) > 0) ? (byte)1 : (byte)0;
                this.GSMConnectionActive = ((GSMStatusz & 0x40) > 0) ? (byte)1 : (byte)0;
                this.GPRSConnectionActive = ((GSMStatusz & 0x80) > 0) ? (byte)1 : (byte)0;

                Packets.ReadFromReader(reader, ref SebessegEsTeruletFigyeles);

                // Same split as the battery byte: a 7-bit speed and a top-bit area-watch flag.
                this.Sebesseg = (byte)(SebessegEsTeruletFigyeles & 0x7F);
                this.IsTeruletFigyeles = ((SebessegEsTeruletFigyeles & 0x80) > 0) ? true : false;
                Packets.ReadFromReader(reader, ref _gyorsulasEsMegszakitas);

                // Both branches yield the low seven bits, so 0x85 gives 5 and GyorsulasMegszakitas
                // 1. Writing _gyorsulas directly raises no Gyorsulas change notification.
                if (this._gyorsulasEsMegszakitas < 0x80)
                    this._gyorsulas = this._gyorsulasEsMegszakitas;
                else
                    this._gyorsulas = (byte)(this._gyorsulasEsMegszakitas - 0x80);
                this.GyorsulasMegszakitas = ((_gyorsulasEsMegszakitas & 0x80) > 0) ? (byte)1 : (byte)0;
                // Stored straight into the base _error field. _setErrorString at the end turns it
                // into text.
                _error = reader.ReadByte();
                
                Packets.ReadFromReader(reader, GPSPacket);

                MicroDateTime microdt = new MicroDateTime();
                // The last-movement time and the voltage are read through the length-checking
                // reader, unlike the fields before them.
                Packets.ReadFromReaderCheckLength(reader, microdt);
                this.DTUtolsoMozgas = microdt.ToDateTime();

                Packets.ReadFromReaderCheckLength(reader, ref _elektromosAkkuFeszultseg);

                _setErrorString();
            }
        }
        #endregion Methods
    }
}
