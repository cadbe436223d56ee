/*
 * Holds one MultiRFIDReader log entry. It can be built from a database DataRow, where each
 * Set...FromRow method copies one column into its property, or from a received BaseLogPacket,
 * where the resolved log type decides which inner packet type supplies the card fields. Text
 * helpers format the timestamp, log type and card standard, and CompareTo orders records by
 * timestamp alone.
 */
using System;
using System.Data;
using System.Data.Common;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.MultiRFIDReader
{
  public class MultiRFIDReaderDBNaploRekord: EntityBase, IComparable, IDBLog, IDatumIdo
  {
    public MultiRFIDReaderDBNaploRekord()
    { }

    /// <summary>
    /// Loads every column-backed property; ParancsRekordId, FileSorszam and Index are not read from
    /// the row and keep their default of 0.
    /// </summary>
    public MultiRFIDReaderDBNaploRekord(DataRow dr): this()
    {
      SetIdFromRow(dr);
      SetDatumIdoFromRow(dr);
      SetLogTipusFromRow(dr);
      SetSorszamFromRow(dr);
      SetNaploFileIdFromRow(dr);
      SetReadIndexFromRow(dr);
      SetAdatStringFromRow(dr);

      SetBelepesiAzonositoFromRow(dr);
      SetKartyaIdFromRow(dr);
      SetKartyaSzamFromRow(dr);
      SetKartyaSzabvanyFromRow(dr);
    }

    /// <summary>
    /// AdatString first gets the hex form of the raw ILog payload when there is one, and the switch
    /// below may then replace it or fill further fields.
    /// </summary>
    public MultiRFIDReaderDBNaploRekord(BaseLogPacket blp): this()
    {
      DatumIdo = blp.DTDatumIdo;
      // The device log code goes through LogType.GetEszkozLogTipus with the fixed first argument
      // 9, and its result drives the switch below.
      LogTipus = LogType.GetEszkozLogTipus(9, blp.LogTipus);

      if (((blp.ILog != null) && (blp.ILog.Adat != null)))
        AdatString = Packets.GetHexStringFromByteArray(blp.ILog.Adat);

      // Each case expects ILog to be the packet type it casts to. Log types without a case keep
      // only the timestamp, the type and the hex AdatString.
      switch ((LogType.MultiRFIDReader)LogTipus)
      {
        // For debug entries the readable message replaces the hex dump written above.
        case LogType.MultiRFIDReader.Debug:
          DebugPacket blp9 = blp.ILog as DebugPacket;
          AdatString = blp9.UzenetString;
          break;
        case LogType.MultiRFIDReader.HardReset:
        case LogType.MultiRFIDReader.SoftReset:          
          PacketResetLog blp1 = blp.ILog as PacketResetLog;
          ParancsRekordId = blp1.RekordId;
          break;
        // These five types share one status layout, so only KartyaId and BelepesiAzonosito are
        // taken and KartyaSzam stays 0.
        case LogType.MultiRFIDReader.BelepesMegengedve:
        case LogType.MultiRFIDReader.VendegBelepesKartyanyelvvel:
        case LogType.MultiRFIDReader.VendegBelepesModulkodKule:
        case LogType.MultiRFIDReader.KartyaBeolvasva:
        case LogType.MultiRFIDReader.VendegKilepes:            
          MultiRFIDReaderStatusBasePacket sp = blp.ILog as MultiRFIDReaderStatusBasePacket;
          KartyaId = sp.KartyaId;
          BelepesiAzonosito = sp.BelepesiAzonosito;
          break;
        // Denied and blocked cards supply the card number and its standard instead of a card id.
        case LogType.MultiRFIDReader.BTNBelepesMegtagadva:
        case LogType.MultiRFIDReader.KartyaTiltva:
          PacketKartyaSzam psz = blp.ILog as PacketKartyaSzam;
          KartyaSzam = psz.GetKartyaSzam();
          KartyaSzabvany = psz.GetKartyaSzabvany();
          break;
      }
    }

    public uint Id { get; set; }
    public DateTime DatumIdo { get; set; }
    public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }
    public int LogTipus { get; set; }
    public string LogTipusString { get { return LogType.GetErtesitesTipusNev(LogTipus); } }
    public long Sorszam { get; set; }        
    
    public long NaploFileId{ get; set; }
    public int ReadIndex { get; set; }
    
    public uint BelepesiAzonosito { get; set; }
    public int KartyaId { get; set; }
    public long KartyaSzam { get; set; }
    public Int16 KartyaSzabvany { get; set; }
    /// <summary>
    /// The Int16 is turned into text and parsed back as an int, so the lookup gets the same number.
    /// </summary>
    public string KartyaSzabvanyString { get { return DBKartya.GetKartyaSzabvanyNev(int.Parse(KartyaSzabvany.ToString())); } }
    public uint ParancsRekordId { get; set; }
    public string AdatString { get; set; }

    /// <summary>
    /// Csak a fájl számolásakor használt sorszám, az adatbázisban csak a LogTipus, és a Sorszam (egyedi) mező tárolódik.
    /// </summary>
    public long FileSorszam { get; set; }

    public int Index { get; set; }

    public void SetIdFromRow(DataRow dr)
    {
      Id = DataRowValue.GetRowValue(dr, "ID", 0u);
    }

    public void SetDatumIdoFromRow(DataRow dr)
    {
      // DateTime.Parse reads the cell's text with the current culture. A DBNull cell gives an
      // empty string, and Parse then throws.
      DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
    }

    public void SetLogTipusFromRow(DataRow dr)
    {
		// Parsing the cell text throws FormatException when it is empty or not numeric.
		int t = int.Parse(dr["LOG_TIPUS"].ToString());
      LogTipus = t;
    }

    public void SetSorszamFromRow(DataRow dr)
    {
      Sorszam = DataRowValue.GetRowValue(dr, "SORSZAM", 0L);
    }

    public void SetNaploFileIdFromRow(DataRow dr)
    {
      NaploFileId = DataRowValue.GetRowValue(dr, "NAPLO_FILE_ID", 0L);
    }

    public void SetReadIndexFromRow(DataRow dr)
    {
      ReadIndex = DataRowValue.GetRowValue(dr, "READ_INDEX", 0);
    }

    public void SetBelepesiAzonositoFromRow(DataRow dr)
    {
      BelepesiAzonosito = DataRowValue.GetRowValue(dr, "BELEPESI_AZONOSITO", 0u);
    }

    public void SetKartyaIdFromRow(DataRow dr)
    {
      KartyaId = DataRowValue.GetRowValue(dr, "KARTYA_ID", 0);
    }

    public void SetKartyaSzamFromRow(DataRow dr)
    {
      KartyaSzam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", 0L);
    }

    public void SetKartyaSzabvanyFromRow(DataRow dr)
    {
      KartyaSzabvany = DataRowValue.GetRowValue(dr, "KARTYA_SZABVANY", (Int16)0);
    }

    public void SetAdatStringFromRow(DataRow dr)
    {
      AdatString = dr["ADAT_STRING"].ToString();
    }

    /// <summary>
    /// Orders by DatumIdo only, so records with equal timestamps compare as 0 whatever their
    /// Sorszam. obj must be a MultiRFIDReaderDBNaploRekord.
    /// </summary>
    public int CompareTo(object obj)
    {
      MultiRFIDReaderDBNaploRekord mdb = obj as MultiRFIDReaderDBNaploRekord;
      if (DatumIdo < mdb.DatumIdo) return -1;
      if (DatumIdo == mdb.DatumIdo)   return 0;
      return 1;
    }
  }
}
