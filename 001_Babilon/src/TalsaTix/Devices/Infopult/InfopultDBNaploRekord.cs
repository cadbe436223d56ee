/*
 * Holds one Infopult device log entry for display, built either from a database row or from a log
 * packet received from the device. Both paths set the raw status, error and alarm bit fields and
 * then expand them through the private _refresh helpers into menu numbers and marker characters,
 * so each raw value must be set before its helper runs. Rows that carry card data and a hex
 * ADAT_STRING go through SetEszkozNaploSpecFromRow instead, which decodes that string according to
 * the log type. CompareTo orders entries by timestamp.
 */
using System;
using System.Data;

using TalsaTix.Database;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Interfaces;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Infopult
  {
  public class InfopultDBNaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
    public InfopultDBNaploRekord()
      {
      }

    /// <summary>
    /// Reads the base columns and the analog and speed columns; card columns and ADAT_STRING are
    /// not read here. Each bit field is cast back to short right after it is loaded, so its row
    /// helper must store a boxed short or the unboxing throws.
    /// </summary>
    public InfopultDBNaploRekord(DataRow dr)
      : this()
      {
      SetIdFromRow(dr);
      SetDatumIdoFromRow(dr);
      SetLogTipusFromRow(dr);

      SetAllapotFromRow(dr);
      _refreshStatuszBitek((short)Allapot);

      SetHibaFromRow(dr);
      _refreshError((short)Hiba);

      SetRiasztasFromRow(dr);
      _refreshRiasztas((short)Riasztas);

      SetMMLiter1AnalogFromRow(dr);
      SetMMLiter2AnalogFromRow(dr);
      SetMMLiter1KonvertaltFromRow(dr);
      SetMMLiter2KonvertaltFromRow(dr);

      SetMMLiter3AnalogFromRow(dr);
      SetMMLiter3KonvertaltFromRow(dr);

      SetMMFordulatAnalogFromRow(dr);
      SetMMFordulatKonvertaltFromRow(dr);
      }

    /// <summary>
    /// Maps a device log packet onto the entity. LogTipus is translated to the Infopult-specific
    /// type, and the switch then casts blp.ILog to the payload type that each log type carries. Log
    /// types not listed leave every payload property null.
    /// </summary>
    public InfopultDBNaploRekord(BaseLogPacket blp)
      : this()
      {
      DatumIdo = blp.DTDatumIdo;
      LogTipus = LogType.GetEszkozLogTipus((int)DBEszkozTipus.INFOPULT.Id, blp.LogTipus);

      switch (blp.LogTipus)
        {
        case (short)LogType.DEBUG:
          DebugPacket dp = blp.ILog as DebugPacket;
          AdatString = dp.UzenetString;
          break;

        case (int)LogType.INICIALIZALAS:
        case (int)LogType.PARANCS_HIBA:
        case (int)LogType.VEGREHAJTAS_STOP:
          PacketResetLog packetResetLog = blp.ILog as PacketResetLog;
          ParancsRekordId = packetResetLog.RekordId;
          InicializalasFileSorszam = packetResetLog.InicializalasFileSorszam;
          break;

        case (int)LogType.DATUM_IDO_MODOSITAS:
          PacketDatumIdo packetDatumIdo = blp.ILog as PacketDatumIdo;
          // The payload is the device time before the clock was changed. It is shown in local time
          // with the culture's general ("G") format.
          DateTime idopontositasElotteLocal = packetDatumIdo.DatumIdo.ToDateTime();
          idopontositasElotteLocal = idopontositasElotteLocal.ToLocalTime();
          DatumIdoPontositasString = idopontositasElotteLocal.ToString("G");
          break;

        case (short)LogType.RIASZTAS:
          // Two full-status payload layouts are accepted. Only the second carries the third analog
          // channel and the speed values, so with the first these stay null. Any other payload
          // leaves the alarm entry without values.
          if (blp.ILog is InfopultFullStatusPacket)
            {
            InfopultFullStatusPacket fp = blp.ILog as InfopultFullStatusPacket;
            Riasztas = (short)fp.Riasztas;
            _refreshRiasztas((short)Riasztas);

            Hiba = (short)fp.Error;
            _refreshError((short)Hiba);

            Allapot = fp.Allapot;
            _refreshStatuszBitek((short)Allapot);

            MMLiter1Analog = fp.MMLiter1Analog;
            MMLiter2Analog = fp.MMLiter2Analog;
            MMLiter1Konvertalt = fp.MMLiter1Konvertalt;
            MMLiter2Konvertalt = fp.MMLiter2Konvertalt;

            }
          else if (blp.ILog is InfopultFullStatusPacket2)
            {
            InfopultFullStatusPacket2 fp2 = blp.ILog as InfopultFullStatusPacket2;
            Riasztas = (short)fp2.Riasztas;
            _refreshRiasztas((short)Riasztas);

            Hiba = (short)fp2.Error;
            _refreshError((short)Hiba);

            Allapot = fp2.Allapot;
            _refreshStatuszBitek((short)Allapot);

            MMLiter1Analog = fp2.MMLiter1Analog;
            MMLiter2Analog = fp2.MMLiter2Analog;
            MMLiter1Konvertalt = fp2.MMLiter1Konvertalt;
            MMLiter2Konvertalt = fp2.MMLiter2Konvertalt;

            MMLiter3Analog = fp2.MMLiter3Analog;
            MMLiter3Konvertalt = fp2.MMLiter3Konvertalt;

            MMFordulatAnalog = fp2.MMFordulatAnalog;
            MMFordulatKonvertalt = fp2.MMFordulatKonvertalt;
            }
          break;

        case (short)LogType.KULCS_NYITO_KARTYA_FIGYELO:
        case (short)LogType.KULCS_NYITO_KARTYA_LESZOKEN:
          PacketKartya pk = blp.ILog as PacketKartya;
          KartyaSzam = pk.KartyaSzam;
          KartyaSzabvany = pk.KartyaSzabvany;
          KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(pk.KartyaSzabvany);
          break;

        case (short)LogType.MENU_VALASZTAS:
          PacketMenuSelect pms = blp.ILog as PacketMenuSelect;
          Gomb = pms.Key;
          // The menu byte packs two numbers into its nibbles: 0x21 gives Menu1 = 1 and Menu2 = 2.
          Menu1 = pms.Menu & 0x0F;
          Menu2 = (pms.Menu & 0xF0) >> 4;

          break;
        }
      }

    #region Entitás adattagjai

    public uint Id { get; set; }

    public DateTime DatumIdo { get; set; }

    /// <summary>
    /// Uses a fixed year.month.day pattern, so the text does not depend on the culture.
    /// </summary>
    public string DatumIdoString
      {
      get
        {
        return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss");
        }
      }

    public int LogTipus { get; set; }

    public string LogTipusString
      {
      get
        {
        return LogType.GetErtesitesTipusNev(LogTipus);
        }
      }

    public object Allapot { get; set; }

    /// <summary>
    /// Shows the raw bit field in hex with at least two digits, so 0x0305 gives "305". Returns an
    /// empty string when the value was never set.
    /// </summary>
    public object AllapotHexString
      {
      get
        {
        if (Allapot != null)
          return ((short)Allapot).ToString("X2");
        return "";
        }
      }

    public object Hiba { get; set; }

    public object HibaHexString
      {
      get
        {
        if (Hiba != null)
          return ((short)Hiba).ToString("X2");
        return "";
        }
      }

    public object IsRTCHiba { get; set; }

    public object IsEPROMHiba { get; set; }

    public object IsRS485Hiba { get; set; }

    public object Riasztas { get; set; }

    public object RiasztasHexString
      {
      get
        {
        if (Riasztas != null)
          return ((short)Riasztas).ToString("X2");
        return "";
        }
      }

    public object IsFekRiasztas { get; set; }

    public object Menu1 { get; set; }

    public object Menu2 { get; set; }

    public object Gomb { get; set; }

    public object IsBekapcsolva { get; set; }

    public object IsRele { get; set; }

    public object MMLiter1Analog { get; set; }

    public object MMLiter2Analog { get; set; }

    public object MMLiter1Konvertalt { get; set; }

    public object MMLiter2Konvertalt { get; set; }

    public object MMLiter3Analog { get; set; }

    public object MMLiter3Konvertalt { get; set; }

    public object MMFordulatAnalog { get; set; }

    public object MMFordulatKonvertalt { get; set; }

    public object KartyaSzam { get; set; }

    public object KartyaSzabvany { get; set; }

    public string KartyaSzabvanyString { get; set; }

    public object ParancsRekordId { get; set; }

    public object InicializalasFileSorszam { get; set; }

    public string DatumIdoPontositasString { get; set; }

    public string AdatString { get; set; }

    public object FileSorszam { get; set; }

    public object Index { get; set; }

    #endregion Entitás adattagjai

    #region Metodusok

    /// <summary>
    /// Splits the status word into bits 0-3 for Menu1, bits 4-7 for Menu2, bit 8 for IsBekapcsolva
    /// and bit 9 for IsRele. Each flag is stored as '●' when set and '◌' when clear. For 0x0123
    /// this gives Menu1 = 3, Menu2 = 2, IsBekapcsolva = '●' and IsRele = '◌'.
    /// </summary>
    private void _refreshStatuszBitek(short allapot)
      {
      Menu1 = allapot & 0x0F;
      Menu2 = (allapot & 0xF0) >> 4;
      IsBekapcsolva = ((allapot & 0x0100) > 0 ? '●' : '◌');
      IsRele = ((allapot & 0x0200) > 0 ? '●' : '◌');
      }

    /// <summary>
    /// Bits 0, 1 and 2 of the error byte become the RTC, EPROM and RS485 markers, so 0x05 marks RTC
    /// and RS485 only.
    /// </summary>
    private void _refreshError(short error)
      {
      IsRTCHiba = ((error & 0x01) > 0 ? '●' : '◌');
      IsEPROMHiba = ((error & 0x02) > 0 ? '●' : '◌');
      IsRS485Hiba = ((error & 0x04) > 0 ? '●' : '◌');
      }

    /// <summary>
    /// Only bit 0 of the alarm field is decoded, into IsFekRiasztas.
    /// </summary>
    private void _refreshRiasztas(short riasztas)
      {
      IsFekRiasztas = ((riasztas & 0x01) > 0 ? '●' : '◌');
      }

    #region Adatsor elemek beállítása (GetEszkozNaplo) alapján

    public void SetIdFromRow(DataRow dr)
      {
      Id = DataRowValue.GetRowValue(dr, "ID", (uint)0);
      }

    public void SetDatumIdoFromRow(DataRow dr)
      {
      // Parses the column's string form with the current culture. DATUM_IDO must be present and in
      // a form that culture accepts, otherwise DateTime.Parse throws.
      DateTime dt = DateTime.Parse(dr["DATUM_IDO"].ToString());
      DatumIdo = dt;
      }

    public void SetLogTipusFromRow(DataRow dr)
      {
      // LOG_TIPUS must hold an integer; an empty or non-numeric value makes int.Parse throw.
      int lt = int.Parse(dr["LOG_TIPUS"].ToString());
      LogTipus = lt;
      }

    public void SetAllapotFromRow(DataRow dr)
      {
      Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
      }

    public void SetHibaFromRow(DataRow dr)
      {
      Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
      }

    public void SetRiasztasFromRow(DataRow dr)
      {
      Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (short)0);
      }

    public void SetMMLiter1AnalogFromRow(DataRow dr)
      {
      MMLiter1Analog = DataRowValue.GetObjectRowValue(dr, "ANALOG_1");
      }

    public void SetMMLiter2AnalogFromRow(DataRow dr)
      {
      MMLiter2Analog = DataRowValue.GetObjectRowValue(dr, "ANALOG_2");
      }

    public void SetMMLiter1KonvertaltFromRow(DataRow dr)
      {
      MMLiter1Konvertalt = DataRowValue.GetObjectRowValue(dr, "ANALOG_1_KONVERTALT");
      }

    public void SetMMLiter2KonvertaltFromRow(DataRow dr)
      {
      MMLiter2Konvertalt = DataRowValue.GetObjectRowValue(dr, "ANALOG_2_KONVERTALT");
      }

    public void SetMMLiter3AnalogFromRow(DataRow dr)
      {
      MMLiter3Analog = DataRowValue.GetObjectRowValue(dr, "ANALOG_3");
      }

    public void SetMMLiter3KonvertaltFromRow(DataRow dr)
      {
      MMLiter3Konvertalt = DataRowValue.GetObjectRowValue(dr, "ANALOG_3_KONVERTALT");
      }

    public void SetMMFordulatAnalogFromRow(DataRow dr)
      {
      MMFordulatAnalog = DataRowValue.GetObjectRowValue(dr, "FORDULATSZAM_1");
      }

    public void SetMMFordulatKonvertaltFromRow(DataRow dr)
      {
      MMFordulatKonvertalt = DataRowValue.GetObjectRowValue(dr, "FORDULATSZAM_1_KONVERTALT");
      }

    public void SetKartyaSzamFromRow(DataRow dr)
      {
      KartyaSzam = DataRowValue.GetObjectRowValue(dr, "KARTYA_SZAM");
      }

    public void SetKartyaSzabvanyFromRow(DataRow dr)
      {
      KartyaSzabvany = DataRowValue.GetObjectRowValue(dr, "KARTYA_SZABVANY");
      }

    public void SetAdatStringFromRow(DataRow dr)
      {
      // A database null becomes an empty string here.
      AdatString = dr["ADAT_STRING"].ToString();
      }

    #endregion Adatsor alapján

    #region Adatsor elemek beállítása specifikusok (GetEszkozNaploSpecialis) alapján

    /// <summary>
    /// Fills an entry from a row that has card columns and a hex-encoded ADAT_STRING, then decodes
    /// that string according to the log type. The status, error and alarm fields are not set on
    /// this path.
    /// </summary>
    public void SetEszkozNaploSpecFromRow(DataRow dr)
      {
      SetIdFromRow(dr);
      SetDatumIdoFromRow(dr);
      SetLogTipusFromRow(dr);
      SetKartyaSzamFromRow(dr);
      SetKartyaSzabvanyFromRow(dr);
      SetAdatStringFromRow(dr);
      if (KartyaSzabvany != null)
        KartyaSzabvanyString = DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString()));

      switch (LogTipus)
        {
        case (int)LogType.INICIALIZALAS:
        case (int)LogType.PARANCS_HIBA:
        case (int)LogType.VEGREHAJTAS_STOP:
          // Bytes 0-3 hold ParancsRekordId and bytes 4-7 hold InicializalasFileSorszam, both read
          // in the machine's byte order. The decoded data must be at least 8 bytes long or
          // BitConverter throws.
          byte[] dataBytes = Packets.GetByteArrayFromHexText(AdatString);
          ParancsRekordId = BitConverter.ToUInt32(dataBytes, 0);
          InicializalasFileSorszam = BitConverter.ToUInt32(dataBytes, 4);
          break;

        case (int)LogType.DATUM_IDO_MODOSITAS:
          byte[] dataBytes7 = Packets.GetByteArrayFromHexText(AdatString);
          MicroDateTime idopontositasElote = new MicroDateTime();
          // The bytes are decoded as the device time before the clock was changed, then shown the
          // same way as in the packet constructor.
          idopontositasElote.FromBytes(dataBytes7);
          DateTime idopontositasElotteLocal = idopontositasElote.ToDateTime();
          idopontositasElotteLocal = idopontositasElotteLocal.ToLocalTime();
          DatumIdoPontositasString = idopontositasElotteLocal.ToString("G");
          break;

        case (short)LogType.INFOPULT_MENU:
          byte[] dataBytes528 = Packets.GetByteArrayFromHexText(AdatString);

          // Byte 0 holds the two menu numbers in its low and high nibble, and byte 1 holds the
          // key. A byte 0 of 0x21 gives Menu1 = 1 and Menu2 = 2.
          Menu1 = dataBytes528[0] & 0x0F;
          Menu2 = (dataBytes528[0] & 0xF0) >> 4;
          Gomb = dataBytes528[1];
          break;
        }
      }

    #endregion Adatsor elemek beállítása (GetEszkozNaploSpecial) alapján

    /// <summary>
    /// Sorts by DatumIdo ascending, and equal timestamps compare as 0. obj must be an
    /// InfopultDBNaploRekord.
    /// </summary>
    public int CompareTo(object obj)
      {
      InfopultDBNaploRekord n1 = obj as InfopultDBNaploRekord;
      if (DatumIdo < n1.DatumIdo)
        return -1;
      else if (DatumIdo == n1.DatumIdo)
        return 0;
      else
        return 1;
      }

    #endregion Metodusok
    }
  }
