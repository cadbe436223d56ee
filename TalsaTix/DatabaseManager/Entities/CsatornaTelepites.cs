/*
 * Holds the status of one channel, identified by CsatornaId, both for display and for transfer as
 * a fixed-size packet. Each settable property stores its value and calls OnPropertyChanged with
 * its own name only when the value changes. Allapot, DTAllapot and Megjegyzes also keep
 * AllapotString, DTAllapotString and IsMegjegyzes in step. State changes come in through
 * AllapotValtozas, Refresh or FromBytes. ToBytes and FromBytes share one field order, so a change
 * to one must be mirrored in the other.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using System;
    using System.IO;

    using TalsaTix.Classes;
    using TalsaTix.Communications;
    using TalsaTix.Devices;

    public class CsatornaTelepites : EntityBase, IPacket
    {
        private int _csatornaId;
        private DBCsatorna _csatorna;
        private CsatornaTelepitesAllapot _allapot;
        private string _allapotString;
        private DateTime _dtAllapot;
        private string _dtAllapotString;
        private KommunikacioStatisztika _kommunikacioStatisztika;
        private string _megjegyzes;
        private bool _isMegjegyzes;

        /// <summary>
        /// Allapot and Csatorna are not set here, so AllapotString stays null until Allapot is
        /// first assigned. Setting Megjegyzes to "" makes IsMegjegyzes false.
        /// </summary>
        public CsatornaTelepites() {
            DTAllapot = DateTime.Now;
            KommunikacioStatisztika = new KommunikacioStatisztika();
            Megjegyzes = "";
        }

        /// <summary>
        /// Only the Id is read from csatorna, so csatorna must not be null. The Csatorna property
        /// stays null, so Csatorna must be set before Refresh is called on this object.
        /// </summary>
        public CsatornaTelepites(DBCsatorna csatorna) : this() {
            CsatornaId = csatorna.Id;
            Allapot = CsatornaTelepitesAllapot.Ismeretlen;
        }

        public CsatornaTelepites(DBCsatorna csatorna, CsatornaTelepitesAllapot allapot) : this() {
            CsatornaId = csatorna.Id;
            Allapot = allapot;
        }

        /// <summary>
        /// Maps a state to its display text; a value missing from the switch gets the same text as
        /// Ismeretlen.
        /// </summary>
        public static string GetAllapotString(CsatornaTelepitesAllapot allapot) {
            switch (allapot) {
                case CsatornaTelepitesAllapot.Ismeretlen: return "Ismeretlen";
                case CsatornaTelepitesAllapot.SorosPortNincsMegnyitva: return "Soros port megnyitása sikertelen!";
                case CsatornaTelepitesAllapot.SorosPortMegnyitva: return "Soros port megnyitva";
                case CsatornaTelepitesAllapot.TCPPortNincsFigyelve: return "TCP Port figyelése sikertelen!";
                case CsatornaTelepitesAllapot.TCPPortFigyelve: return "TCP Port figyelve";
                default: return "Ismeretlen";
            }
        }

        public int CsatornaId {
            get => _csatornaId;
            set {
                if (_csatornaId == value) {
                    return;
                }

                _csatornaId = value;
                OnPropertyChanged("CsatornaId");
            }
        }

        public DBCsatorna Csatorna {
            get => _csatorna;
            set {
                if (_csatorna == value) {
                    return;
                }

                _csatorna = value;
                OnPropertyChanged("Csatorna");
            }
        }

        public CsatornaTelepitesAllapot Allapot {
            get => _allapot;
            set {
                // AllapotString is recomputed before the equality check, so assigning the current
                // state still fills in the text. One case is a first assignment of the enum's
                // default value after the parameterless constructor.
                AllapotString = GetAllapotString(value);
                if (_allapot == value) {
                    return;
                }

                _allapot = value;
                OnPropertyChanged("Allapot");
            }
        }

        public string AllapotString {
            get => _allapotString;
            set {
                if (_allapotString == value) {
                    return;
                }

                _allapotString = value;
                OnPropertyChanged("AllapotString");
            }
        }

        public DateTime DTAllapot {
            get => _dtAllapot;
            set {
                // DateTime.MinValue shows as an empty string, and any other time uses the pattern
                // yyyy.MM.dd HH:mm:ss. As with Allapot, the text is refreshed even when the time
                // itself does not change.
                if (value != DateTime.MinValue) {
                    DTAllapotString = value.ToString("yyyy.MM.dd HH:mm:ss");
                } else {
                    DTAllapotString = "";
                }

                if (_dtAllapot == value) {
                    return;
                }

                _dtAllapot = value;
                OnPropertyChanged("DTAllapot");
            }
        }

        public string DTAllapotString {
            get => _dtAllapotString;
            set {
                if (_dtAllapotString == value) {
                    return;
                }

                _dtAllapotString = value;
                OnPropertyChanged("DTAllapotString");
            }
        }

        public KommunikacioStatisztika KommunikacioStatisztika {
            get => _kommunikacioStatisztika;
            set {
                if (_kommunikacioStatisztika == value) {
                    return;
                }

                _kommunikacioStatisztika = value;
                OnPropertyChanged("KommunikacioStatisztika");
            }
        }

        public string Megjegyzes {
            get => _megjegyzes;
            set {
                // IsMegjegyzes tracks whether the note has text: null and "" both give false.
                if (string.IsNullOrEmpty(value)) {
                    IsMegjegyzes = false;
                } else {
                    IsMegjegyzes = true;
                }

                if (_megjegyzes == value) {
                    return;
                }

                _megjegyzes = value;
                OnPropertyChanged("Megjegyzes");
            }
        }

        public bool IsMegjegyzes {
            get => _isMegjegyzes;
            set {
                if (_isMegjegyzes == value) {
                    return;
                }

                _isMegjegyzes = value;
                OnPropertyChanged("IsMegjegyzes");
            }
        }

        /// <summary>
        /// Derives the note from the current state; a state missing from the switch leaves
        /// Megjegyzes as it was.
        /// </summary>
        public void RefreshMegjegyzes() {
            switch (Allapot) {
                case CsatornaTelepitesAllapot.Ismeretlen:
                case CsatornaTelepitesAllapot.SorosPortMegnyitva:
                case CsatornaTelepitesAllapot.TCPPortFigyelve:
                    Megjegyzes = "";
                    break;
                case CsatornaTelepitesAllapot.SorosPortNincsMegnyitva:
                    Megjegyzes = "COM port ellenőrzése, illetve másik program fogja-e";
                    break;
                case CsatornaTelepitesAllapot.TCPPortNincsFigyelve:
                    Megjegyzes = "TCP port ellenőrzése, illetve másik program fogja-e";
                    break;
            }
        }

        /// <summary>
        /// Records a state change and stamps it with the local current time.
        /// </summary>
        public void AllapotValtozas(CsatornaTelepitesAllapot allapot) {
            Allapot = allapot;
            DTAllapot = DateTime.Now;
        }

        /// <summary>
        /// Csatorna and KommunikacioStatisztika are updated in place through their own Refresh, so
        /// both must already be non-null here. Megjegyzes is not copied.
        /// </summary>
        public void Refresh(CsatornaTelepites cs) {
            CsatornaId = cs.CsatornaId;
            Csatorna.Refresh(cs.Csatorna);
            Allapot = cs.Allapot;
            DTAllapot = cs.DTAllapot;
            KommunikacioStatisztika.Refresh(cs.KommunikacioStatisztika);
        }

        public CsatornaTelepites Copy() {
            // The parameterless constructor leaves Csatorna null, so the copy is given its own
            // DBCsatorna, which Refresh fills from this object's Csatorna.
            var cs = new CsatornaTelepites();
            cs.Csatorna = new DBCsatorna();
            cs.Refresh(this);
            return cs;
        }

        #region IPacket

        public int GetSize() { return SIZE; }

        public int GetSizeFromBytes() { return SIZE; }

        public byte[] ToBytes() {
            // GetBuffer returns the stream's internal array. Its length is the initial capacity
            // SIZE as long as everything written fits into it.
            using (var ms = new MemoryStream(GetSize())) {
                var writer = new BinaryWriter(ms);
                // Layout: CsatornaId as four little-endian bytes, Allapot as one byte, then the
                // MicroDateTime bytes of DTAllapot, then the statistics bytes. FromBytes reads
                // them back in the same order.
                writer.Write(CsatornaId);
                writer.Write((byte)Allapot);
                writer.Write(new MicroDateTime(DTAllapot).ToBytes());
                writer.Write(KommunikacioStatisztika.ToBytes());
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data) {
            if (data == null) {
                throw new ArgumentNullException("A 'data' értéke null.");
            }

            // Only a minimum length is checked, so longer arrays pass.
            if (data.Length < GetSizeFromBytes()) {
                throw new ArgumentException("A 'data' mérete túl kicsi.");
            }

            using (var ms = new MemoryStream(data)) {
                var reader = new BinaryReader(ms);
                // Reads straight into the backing field, so the CsatornaId setter and its
                // notification do not run. Allapot and DTAllapot below go through their setters,
                // which refresh their text forms.
                Packets.ReadFromReader(reader, ref _csatornaId);
                byte a = 0;
                Packets.ReadFromReader(reader, ref a);
                Allapot = (CsatornaTelepitesAllapot)a;
                var dtAllapot = new MicroDateTime();
                Packets.ReadFromReader(reader, (IPacket)dtAllapot);
                DTAllapot = dtAllapot.ToDateTime();
                Packets.ReadFromReader(reader, (IPacket)KommunikacioStatisztika);
                // Runs after Allapot is decoded, so the note matches the received state.
                RefreshMegjegyzes();
            }
        }

        /// <summary>
        /// Fixed packet length, returned by both size methods and used by the length check in
        /// FromBytes.
        /// </summary>
        public const int SIZE = 23;

        #endregion
    }
}
