/*
 * Status packet with a 12-byte prefix (Length, CiklusIdo, DatumIdo) followed by the bytes of a
 * nested display status packet. FromBytes reads the prefix, hands every remaining byte to the
 * nested packet, then recomputes DTDatumIdo. Refresh and Copy move values between two instances,
 * including the nested status. The property setters raise change notifications only when the value
 * actually differs.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class SMSKuldoAllapotPacket : AAllapotPacket
    {
        /// <summary>
        /// Length (2) + CiklusIdo (4) = 6 bytes, which leaves 6 of the 12 for DatumIdo.
        /// </summary>
        public const Int32 BaseSize = 12;

        private UInt16 _length;
        private UInt32 _ciklusIdo;
        private MicroDateTime _datumIdo;        // Az utolsó esemény ideje, ez lehet Millenium.

        /// <summary>
        /// Length starts at BaseSize, and DTDatumIdo is derived from a default MicroDateTime, so
        /// both are set before any parse.
        /// </summary>
        public SMSKuldoAllapotPacket()
        {
            StatusBasePacket = new SMSKuldoDisplayStatusBasePacket();
            _datumIdo = new MicroDateTime();
            DTDatumIdo = _datumIdo.ToDateTime();

            _length = BaseSize;
        }

        #region Properties

        public UInt16 Length
        {
            get
            {
                return _length;
            }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                }
            }
        }

        public UInt32 CiklusIdo
        {
            get
            {
                return _ciklusIdo;
            }
            set
            {
                if (_ciklusIdo != value)
                {
                    _ciklusIdo = value;
                    OnPropertyChanged("CiklusIdo");
                }
            }
        }

        public MicroDateTime DatumIdo
        {
            get
            {
                return _datumIdo;
            }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        #endregion

        #region AAllapotPacket Members

        public override void Refresh(AAllapotPacket status)
        {
            // A direct cast, so passing a different AAllapotPacket subtype throws
            // InvalidCastException.
            SMSKuldoAllapotPacket sStatus = (SMSKuldoAllapotPacket)status;

            // Each assignment goes through a setter, so a change notification fires for every
            // value that differs from the current one.
            this.Length = sStatus.Length;
            this.DatumIdo = sStatus.DatumIdo.Copy();
            this.DTDatumIdo = sStatus.DTDatumIdo;
            this.CiklusIdo = sStatus.CiklusIdo;

            this.StatusBasePacket.Refresh(sStatus.StatusBasePacket);
        }

        /// <summary>
        /// Státusz refresh státuszból, mert ha valamilyen csomagból jön frissítés, akkor az csak a státuszt tartalmazza, de a csomag állapotát is frissíteni kell.
        /// </summary>
        /// <param name="sp"></param>
        public void RefreshFromStatus(StatusPacket sp)
        {
            (this.StatusBasePacket as SMSKuldoDisplayStatusBasePacket).RefreshFromStatus(sp);
        }

        /// <summary>
        /// The copy is made through Refresh, so it gets new values and its own DatumIdo instance.
        /// </summary>
        public override AAllapotPacket Copy()
        {
            SMSKuldoAllapotPacket acas = new SMSKuldoAllapotPacket();
            acas.Refresh(this);
            return acas;
        }

        #endregion

        #region IPacket Members

        /// <summary>
        /// Example: a nested status of 20 bytes gives a total of 32.
        /// </summary>
        public override System.Int32 GetSize()
        {
            Int32 statusLength = this.StatusBasePacket.GetSize();
            return statusLength + BaseSize;
        }

        public override System.Int32 GetSizeFromBytes()
        {
            Int32 statusLength = this.StatusBasePacket.GetSizeFromBytes();
            return statusLength + BaseSize;
        }

        public override System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(this.Length);
                bw.Write(this.CiklusIdo);
                bw.Write(this.DatumIdo.ToBytes());
                bw.Write(this.StatusBasePacket.ToBytes());

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public override void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            // The minimum length depends on the nested packet's own GetSizeFromBytes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException(String.Format("A 'data' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}", data.Length, GetSizeFromBytes()));

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                // These reads assign the fields directly by ref and bypass the setters, so no
                // change notifications fire during parsing.
                Packets.ReadFromReader(br, ref _length);
                Packets.ReadFromReader(br, ref _ciklusIdo);
                // DatumIdo is filled in place, so it must not be null when parsing starts.
                Packets.ReadFromReader(br, _datumIdo);

                // Everything after the 12-byte prefix goes to the nested packet; for example, a
                // 40-byte input hands it 28 bytes.
                this.StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));

                // DTDatumIdo is a separate value rather than a view of DatumIdo, so it has to be
                // re-derived after the read.
                DTDatumIdo = _datumIdo.ToDateTime();
            }
        }

        #endregion
    }
}
