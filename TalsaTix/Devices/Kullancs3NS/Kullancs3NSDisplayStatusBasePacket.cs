/*
 * Holds the display-side device status: connection and upload flags, GSM signal and battery
 * levels, a GPS fix with speed and satellite count, an error code, an odometer reading and a
 * driver name. Values arrive either from a Kullancs3NSFullStatusPacket through
 * RefreshFromFullStatusPacket or from a byte image through FromBytes. Both paths then turn signed
 * coordinates into magnitudes with direction letters and rebuild the derived strings. Refresh and
 * Copy move the already derived values between instances unchanged, and ToBytes writes a fixed
 * little-endian block followed by a length-prefixed code page 1250 name.
 */
namespace TalsaTix.Devices.Kullancs3NS {
  using Communications;
  using static Communications.Packets;
  using System;
  using System.IO;
  using System.Text;

  public class Kullancs3NSDisplayStatusBasePacket :AStatusBasePacket, IGPS {
    /// <summary>
    /// Both constants count only the fixed block; GetSize adds the name's length byte and its
    /// characters on top of Size.
    /// </summary>
    public static int MinSize = 33;
    public static int Size = 33;

    #region Változók
    bool _isTap;
    bool _isGSMTap;
    bool _isGSMKapcsolat;
    bool _isGPRSKapcsolat;
    bool _isGPSValos;
    string _isGPSValosString;
    byte _gsmTereroSzazalek;
    byte _akkuSzintSzazalek;
    byte _gpsSebessegKMH;
    byte _gpsMuholdakSzama;
    double _gpsSzelesseg;
    double _gpsHosszusag;
    string _gpsSzelessegiIrany;
    string _gpsHosszusagiIrany;
    uint _kilometerora;
    double _kilometeroraKM;
    string _sofor;
    #endregion Változók

    #region Konstruktor
    /// <summary>
    /// Sofor starts as an empty string so that GetSize, which reads Sofor.Length, works before any
    /// name is set. The constructor that takes a full status packet chains here for the same
    /// reason.
    /// </summary>
    public Kullancs3NSDisplayStatusBasePacket() {
      Sofor = "";
    }
    #endregion Konstruktor

    #region Tulajdonságok

    /// <summary>
    /// Azt jelzi, hogy a tachó robot az elfogadási módban van, azaz órakezelés van folyamatban és
    /// bármilyen napló létrehozása esetén bekapcsolásra kerül.
    /// </summary>
    public bool IsTap {
      get { return _isTap; }
      set {
        if (_isTap != value) {
          _isTap = value;
          OnPropertyChanged("IsTap");
        }
      }
    }
    /// <summary>
    /// Azt jelzi, hogy a GSM-es adatfeltöltés folyamatban van, csak futó feltöltés esetén igaz.
    /// </summary>
    public bool IsGSMTap {
      get { return _isGSMTap; }
      set {
        if (_isGSMTap != value) {
          _isGSMTap = value;
          OnPropertyChanged("IsGSMTap");
        }
      }
    }

    /// <summary>
    /// A mobil hálózattal megfelelő kapcsolatban van.
    /// </summary>
    public bool IsGSMKapcsolat {
      get { return _isGSMKapcsolat; }
      set {
        if (_isGSMKapcsolat != value) {
          _isGSMKapcsolat = value;
          OnPropertyChanged("IsGSMKapcsolat");
        }
      }
    }

    /// <summary>
    /// Tachó GPRS szerverével megfelelő kapcsolatban van.
    /// </summary>
    public bool IsGPRSKapcsolat {
      get { return _isGPRSKapcsolat; }
      set {
        if (_isGPRSKapcsolat != value) {
          _isGPRSKapcsolat = value;
          OnPropertyChanged("IsGPRSKapcsolat");
        }
      }
    }

    /// <summary>
    /// Igaz ha a legutobbi GPS ertek valid
    /// </summary>
    public bool IsGPSValos {
      get { return _isGPSValos; }
      set {
        if (_isGPSValos != value) {
          _isGPSValos = value;
          OnPropertyChanged("IsGPSValos");
        }
      }
    }
    /// <summary>
    /// Igaz ha a legutobbi GPS ertek valid, string ertekkel.
    /// </summary>
    public string IsGPSValosString {
      get { return _isGPSValosString; }
      set {
        if (_isGPSValosString != value) {
          _isGPSValosString = value;
          OnPropertyChanged("IsGPSValosString");
        }
      }
    }

    /// <summary>
    /// GSM jelerősség.
    /// </summary>
    public byte GSMTereroSzazalek {
      get { return _gsmTereroSzazalek; }
      set {
        if (_gsmTereroSzazalek != value) {
          _gsmTereroSzazalek = value;
          OnPropertyChanged("GSMTereroSzazalek");
        }
      }
    }
    /// <summary>
    /// Akkumulátor szint százalékban.
    /// </summary>
    public byte AkkuSzintSzazalek {
      get { return _akkuSzintSzazalek; }
      set {
        if (_akkuSzintSzazalek != value) {
          _akkuSzintSzazalek = value;
          OnPropertyChanged("AkkuSzintSzazalek");
        }
      }
    }
    /// <summary>
    /// GPS sebesség kmh-ban.
    /// </summary>
    public byte GPSSebessegKMH {
      get { return _gpsSebessegKMH; }
      set {
        if (_gpsSebessegKMH != value) {
          _gpsSebessegKMH = value;
          OnPropertyChanged("GPSSebessegKMH");
        }
      }
    }
    /// <summary>
    /// GPS műholdak száma
    /// </summary>
    public byte GPSMuholdakSzama {
      get { return _gpsMuholdakSzama; }
      set {
        if (_gpsMuholdakSzama != value) {
          _gpsMuholdakSzama = value;
          OnPropertyChanged("GPSMuholdakSzama");
        }
      }
    }
    /// <summary>
    /// A GPS jelez szelessege.
    /// </summary>
    public double GPSSzelesseg {
      get { return _gpsSzelesseg; }
      set {
        if (_gpsSzelesseg != value) {
          _gpsSzelesseg = value;
          OnPropertyChanged("GPSSzelesseg");
        }
      }
    }
    /// <summary>
    /// A GPS jelez hosszusaga.
    /// </summary>
    public double GPSHosszusag {
      get { return _gpsHosszusag; }
      set {
        if (_gpsHosszusag != value) {
          _gpsHosszusag = value;
          OnPropertyChanged("GPSHosszusag");
        }
      }
    }
    /// <summary>
    /// GPS szelesseg iranya
    /// </summary>
    public string GPSSzelessegiIrany {
      get { return _gpsSzelessegiIrany; }
      set {
        if (_gpsSzelessegiIrany != value) {
          _gpsSzelessegiIrany = value;
          OnPropertyChanged("GPSSzelessegiIrany");
        }
      }
    }
    /// <summary>
    /// GPS hosszusag iranya
    /// </summary>
    public string GPSHosszusagiIrany {
      get { return _gpsHosszusagiIrany; }
      set {
        if (_gpsHosszusagiIrany != value) {
          _gpsHosszusagiIrany = value;
          OnPropertyChanged("GPSHosszusagiIrany");
        }
      }
    }

    /// <summary>
    /// Visszaadja a Szeleséget double-ból string-be konvertálva
    /// </summary>
    public string GPSSzelessegString {
      // double.ToString uses the current culture, so with a comma decimal separator 47.5 becomes
      // "47,5".
      get { return GPSSzelesseg.ToString(); }
    }

    /// <summary>
    /// Visszaadja a hosszúságot double-ból string-be konvertálva
    /// </summary>
    public string GPSHosszusagString {
      get { return GPSHosszusag.ToString(); }
    }

    /// <summary>
    /// Stringgé alakított szélesség koordináta.
    /// </summary>
    public string GPSSzelessegStringJS {
      // Forces a dot decimal separator whatever the culture: "47,5" becomes "47.5", and a value
      // that already uses a dot is unchanged.
      get { return GPSSzelessegString.Replace(",", "."); }
    }

    /// <summary>
    /// Stringgé alakított hosszúság koordináta.
    /// </summary>
    public string GPSHosszusagStringJS {
      get { return GPSHosszusagString.Replace(",", "."); }
    }

    /// <summary>
    /// Tachó által kimért kilometeróra.
    /// </summary>
    public uint Kilometerora {
      get { return _kilometerora; }
      set {
        if (_kilometerora != value) {
          _kilometerora = value;
          OnPropertyChanged("Kilometerora");
        }
      }
    }

    /// <summary>
    /// Tachó által kimért kilometeróra kilométerben.
    /// </summary>
    public double KilometeroraKM {
      get { return _kilometeroraKM; }
      set {
        if (_kilometeroraKM != value) {
          _kilometeroraKM = value;
          OnPropertyChanged("KilometeroraKM");
        }
      }
    }
    /// <summary>
    /// Sofőr neve
    /// </summary>
    public string Sofor {
      get { return _sofor; }
      set {
        if (_sofor != value) {
          _sofor = value;
          OnPropertyChanged("Sofor");
        }
      }
    }
    #endregion Tulajdonságok

    #region Konstruktorok
    public Kullancs3NSDisplayStatusBasePacket(Kullancs3NSFullStatusPacket pfsp)
      : this() {
      RefreshFromFullStatusPacket(pfsp);
    }
    #endregion

    /// <summary>
    /// Splits each signed coordinate into a non-negative magnitude and a direction letter; for
    /// example a latitude of -47.5 becomes 47.5 with D, and a longitude of 19.0 stays as it is with
    /// K. The method looks only at the current sign, so on values that are already non-negative it
    /// gives É and K. The direction strings are not part of the byte image, and FromBytes relies on
    /// this method to set them again.
    /// </summary>
    private void _refreshGPS() {
      GPSSzelessegiIrany = "É";
      if (GPSSzelesseg < 0) {
        GPSSzelesseg = GPSSzelesseg * -1;
        GPSSzelessegiIrany = "D";
      }

      GPSHosszusagiIrany = "K";
      if (GPSHosszusag < 0) {
        GPSHosszusag = GPSHosszusag * -1;
        GPSHosszusagiIrany = "Ny";
      }
      IsGPSValosString = IsGPSValos ? "Érvényes" : "Érvénytelen";
    }

    /// <summary>
    /// Copies every property, including the already derived direction strings, validity text and
    /// ErrorString, without calling _refreshGPS, so the coordinates are taken exactly as stored.
    /// Throws InvalidCastException for any other AStatusBasePacket type.
    /// </summary>
    public override void Refresh(AStatusBasePacket s) {
      Kullancs3NSDisplayStatusBasePacket t = (Kullancs3NSDisplayStatusBasePacket)s;
      IsTap = t.IsTap;
      IsGSMTap = t.IsGSMTap;
      IsGSMKapcsolat = t.IsGSMKapcsolat;
      IsGPRSKapcsolat = t.IsGPRSKapcsolat;
      IsGPSValos = t.IsGPSValos;
      IsGPSValosString = t.IsGPSValosString;
      GSMTereroSzazalek = t.GSMTereroSzazalek;
      AkkuSzintSzazalek = t.AkkuSzintSzazalek;
      GPSSebessegKMH = t.GPSSebessegKMH;
      GPSSzelesseg = t.GPSSzelesseg;
      GPSHosszusag = t.GPSHosszusag;
      GPSSzelessegiIrany = t.GPSSzelessegiIrany;
      GPSHosszusagiIrany = t.GPSHosszusagiIrany;
      GPSMuholdakSzama = t.GPSMuholdakSzama;
      Error = t.Error;
      ErrorString = t.ErrorString;
      Kilometerora = t.Kilometerora;
      KilometeroraKM = t.KilometeroraKM;
      Sofor = t.Sofor;
    }

    public override AStatusBasePacket Copy() {
      Kullancs3NSDisplayStatusBasePacket newSBP = new Kullancs3NSDisplayStatusBasePacket();
      newSBP.Refresh(this);
      return newSBP;
    }

    /// <summary>
    /// Kilometerora, KilometeroraKM and Sofor are not assigned here and keep their values. The two
    /// derivation steps run last because they read the GPS values just set, so an override that
    /// skips this base call also skips them.
    /// </summary>
    public virtual void RefreshFromFullStatusPacket(Kullancs3NSFullStatusPacket sbp) {
      IsTap = sbp.IsTap;
      IsGSMTap = sbp.IsGSMTap;
      IsGSMKapcsolat = sbp.IsGSMKapcsolat;
      IsGPRSKapcsolat = sbp.IsGPRSKapcsolat;
      IsGPSValos = sbp.IsGPSValos;
      GSMTereroSzazalek = sbp.GSMTereroSzazalek;
      AkkuSzintSzazalek = sbp.AkkuSzintSzazalek;
      GPSSebessegKMH = sbp.GPSSebessegKMH;
      GPSSzelesseg = sbp.GPSSzelessegDouble;
      GPSHosszusag = sbp.GPSHosszusagDouble;
      GPSMuholdakSzama = sbp.GPSMuholdakSzama;
      _refreshGPS();
      _setErrorString();
    }

    public override uint GetError() {
      return Error;
    }

    /// <summary>
    /// ErrorString is rebuilt on each call, so a value copied in by Refresh is replaced when the
    /// packet is refreshed from a full status packet or parsed again.
    /// </summary>
    private void _setErrorString() {
      StringBuilder sb = new StringBuilder();
      ErrorString = sb.ToString();
      if (ErrorString.Length > 0)
        ErrorString = ErrorString.Remove(ErrorString.Length - 1); // a , eltavolítjuk
    }

    /// <summary>
    /// Counts the fixed block, one length byte and one byte per name character; a 10-character name
    /// gives 33 + 10 + 1 = 44. One byte per character holds because the name is written in the
    /// single-byte code page 1250.
    /// </summary>
    public override int GetSize() {
      return Size + Sofor.Length + 1;
    }

    /// <summary>
    /// Only the fixed block is required here, because the name is variable and its length byte
    /// tells FromBytes how much more to read.
    /// </summary>
    public override int GetSizeFromBytes() {
      return MinSize;
    }

    /// <summary>
    /// Writes, in order: five one-byte bools, the GSM, battery and speed bytes, latitude and
    /// longitude as 8-byte doubles, the satellite count, Error, the 4-byte odometer, and then the
    /// name. The direction strings, IsGPSValosString, ErrorString and KilometeroraKM are not
    /// written, because the reader derives them again.
    /// </summary>
    public override byte[] ToBytes() {
      using (MemoryStream ms = new MemoryStream(GetSize())) {
        BinaryWriter writer = new BinaryWriter(ms);
        writer.Write(IsTap);
        writer.Write(IsGSMTap);
        writer.Write(IsGSMKapcsolat);
        writer.Write(IsGPRSKapcsolat);
        writer.Write(IsGPSValos);

        writer.Write(GSMTereroSzazalek);
        writer.Write(AkkuSzintSzazalek);
        writer.Write(GPSSebessegKMH);
        writer.Write(GPSSzelesseg);
        writer.Write(GPSHosszusag);
        writer.Write(GPSMuholdakSzama);
        writer.Write(Error);
        writer.Write(Kilometerora);
        // The name is prefixed with a single length byte, so it must stay within 255 characters. A
        // null name and an empty name both produce a lone 0 byte.
        if (!String.IsNullOrEmpty(Sofor)) {
          writer.Write((byte)Sofor.Length);
          writer.Write(Encoding.GetEncoding(1250).GetBytes(Sofor));
        } else
          writer.Write((byte)0);
        writer.Flush();
        return ms.GetBuffer();
      }
    }


    /// <summary>
    /// Reads in exactly the ToBytes order, straight into the backing fields, so these reads raise
    /// no PropertyChanged. Only Sofor and the values set by the derivation steps at the end go
    /// through the setters.
    /// </summary>
    public override void FromBytes(byte[] data) {
      var size = GetSizeFromBytes();
      if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
      if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
      using (MemoryStream ms = new MemoryStream(data)) {
        BinaryReader reader = new BinaryReader(ms);
        Packets.ReadFromReader(reader, ref _isTap);
        Packets.ReadFromReader(reader, ref _isGSMTap);
        Packets.ReadFromReader(reader, ref _isGSMKapcsolat);
        Packets.ReadFromReader(reader, ref _isGPRSKapcsolat);
        Packets.ReadFromReader(reader, ref _isGPSValos);

        Packets.ReadFromReader(reader, ref _gsmTereroSzazalek);
        Packets.ReadFromReader(reader, ref _akkuSzintSzazalek);
        Packets.ReadFromReader(reader, ref _gpsSebessegKMH);
        Packets.ReadFromReader(reader, ref _gpsSzelesseg);
        Packets.ReadFromReader(reader, ref _gpsHosszusag);
        Packets.ReadFromReader(reader, ref _gpsMuholdakSzama);
        Packets.ReadFromReader(reader, ref _error);
        // The odometer and the name length are read with ReadFromReaderCheckLength, unlike the
        // fields before them. As GetSize shows, the name length byte lies past the Size bytes that
        // the MinSize check covers.
        Packets.ReadFromReaderCheckLength(reader, ref _kilometerora);
        byte soforHossz = 0;
        Packets.ReadFromReaderCheckLength(reader, ref soforHossz);
        // When the length is 0, Sofor keeps its previous value and is not cleared.
        if (soforHossz > 0) {
          var soforTomb = reader.ReadBytes(soforHossz);
          Sofor = Encoding.GetEncoding(1250).GetString(soforTomb);
        }

        _refreshGPS();
        _setErrorString();
        // The raw odometer value is 1000 times the kilometre figure, so 123456 becomes 123.456.
        KilometeroraKM = (double)(Kilometerora / 1000.0);
      }
    }
  }
}
