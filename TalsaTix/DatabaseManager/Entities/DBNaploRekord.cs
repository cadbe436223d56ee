/*
 * Maps a log record row from a DataRow into properties, describes the columns the grid shows, and
 * returns the record's values as strings for the ICSV interface. The row constructor calls the
 * setters in a fixed order and then leaves the log type to an overridable hook, so a derived class
 * fills LogTipus and LogTipusString. GetLogTipusok turns a code-to-name table into a name-to-code
 * table.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Database;
using System.Data;
using System.Windows.Controls;
using TalsaTix.Devices;
using TalsaTix.Interfaces;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
  public class DBNaploRekord : EntityBase, ICSV
  {
    /// <summary>
    /// Equals the number of entries ListColumnHeaderItem adds.
    /// </summary>
    public const int ColumnCount = 8;

    public DBNaploRekord()
    {
      Eszkoz = new DBDevice();
      // ReadIndex stays -1 unless a row supplies READ_INDEX.
      ReadIndex = -1;
      AdatString = "";
      LogTipusString = "";
    }

    /// <summary>
    /// SetIsAdatStatuszFromRow is not called here, so IsAdatStatusz stays false unless the caller
    /// reads ADAT_STATUSZ. SetLogTipusFromRow is virtual and runs inside this base constructor,
    /// before a derived constructor's body, so an override must not depend on fields that body
    /// sets.
    /// </summary>
    public DBNaploRekord(DataRow dr)
      : this()
    {
      SetIdFromRow(dr);
      SetEszkozFromRow(dr);
      SetSorszamFromRow(dr);
      SetDatumIdoFromRow(dr);
      SetReadIndexFromRow(dr);
      SetNaploFileIdFromRow(dr);
      SetAdatStringFromRow(dr);
      SetLogTipusFromRow(dr);
    }                               

    /// <summary>
    /// Inverts a code-to-name table into name-to-code and widens the byte key to int, so {3:
    /// "Start"} becomes {"Start": 3}. If two codes share the same name, Dictionary.Add throws
    /// ArgumentException.
    /// </summary>
    public static Dictionary<string, int> GetLogTipusok(Dictionary<byte, string> d)
    {
      Dictionary<string, int> logTipusok = new Dictionary<string, int>();
      foreach (KeyValuePair<byte, string> kvp in d)
      {
        logTipusok.Add(kvp.Value, kvp.Key);
      }

      return logTipusok;
    }

    /// <summary>
    /// A naplótétel sorszáma.
    /// </summary>
    public long Id
    { get; set; }

    /// <summary>
    /// A naplóteétel kiváltója.
    /// </summary>
    public DBDevice Eszkoz
    { get; set; }

    /// <summary>
    /// A naplóteétel sorszáma.
    /// </summary>
    public uint Sorszam
    { get; set; }

    /// <summary>
    /// A naplóteétel esemény ideje.
    /// </summary>
    public DateTime DatumIdo
    { get; set; }

    /// <summary>
    /// A naplóteétel esemény ideje.
    /// </summary>
    public string DatumIdoString
    { get { return this.DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }

    /// <summary>
    /// A naplóteétel eseménye.
    /// </summary>
    public string LogTipusString
    { get; set; }

    /// <summary>
    /// A naplóteétel eseménye.
    /// </summary>
    public int LogTipus
    { get; set; }

    /// <summary>
    /// A naplóteétel adat sztringje.
    /// </summary>
    public string AdatString
    { get; set; }

    /// <summary>
    /// A naplóteétel statusz adat sztringje.
    /// </summary>
    public bool IsAdatStatusz
    { get; set; }

    /// <summary>
    /// A naplóteétel forrás file-ja az adatbázisban.
    /// </summary>
    public uint NaploFileId
    { get; set; }


    /// <summary>
    /// A naplóteétel Id-ja a file-ban, az read parancs 
    /// válaszában meglévő időre totkítós.
    /// </summary>
    public int ReadIndex
    { get; set; }

    /// <summary>
    /// A naplóteétel file-jának sorszáma
    /// </summary>
    public object FileSorszam { get; set; }

    /// <summary>
    /// A napló rekord id-ja a file-ban.
    /// </summary>
    public object Index { get; set; }

    /// <summary>
    /// A parancs rekord Id-ja.
    /// </summary>
    public object ParancsRekordId { get; set; }

    public void SetIdFromRow(System.Data.DataRow dr)
      {
      this.Id = Int64.Parse(dr["ID"].ToString());
      }

    public void SetEszkozFromRow(DataRow dr)
      {
      // Eszkoz is not null here because the default constructor creates it. A missing or
      // non-numeric ESZKOZ_ID makes uint.Parse throw.
      this.Eszkoz.Id = uint.Parse(dr["ESZKOZ_ID"].ToString());
      this.Eszkoz.Nev = TalsaTix.Database.DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
      }

    public void SetSorszamFromRow(DataRow dr)
    {
      this.Sorszam = uint.Parse(dr["SORSZAM"].ToString());
    }

    public void SetDatumIdoFromRow(System.Data.DataRow dr)
    {
      this.DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
    }

    public void SetIsAdatStatuszFromRow(System.Data.DataRow dr)
    {
      // Any positive ADAT_STATUSZ gives true, and 0 or a negative value gives false: 2 is true and
      // -1 is false.
      this.IsAdatStatusz = int.Parse(dr["ADAT_STATUSZ"].ToString()) > 0 ? true : false;
    }

    public void SetReadIndexFromRow(System.Data.DataRow dr)
    {
      this.ReadIndex = int.Parse(dr["READ_INDEX"].ToString());
    }

    public void SetNaploFileIdFromRow(DataRow dr)
          {
      this.NaploFileId = TalsaTix.Database.DataRowValue.GetRowValue(dr, "NAPLO_FILE_ID", (uint)0);
    }

    public void SetAdatStringFromRow(DataRow dr)
    {
      this.AdatString = TalsaTix.Database.DataRowValue.GetRowValue(dr, "ADAT_STRING", "");
    }

    /// <summary>
    /// Does nothing in this class, so LogTipus keeps 0 and LogTipusString keeps the empty string
    /// set by the default constructor.
    /// </summary>
    public virtual void SetLogTipusFromRow(DataRow dr)
    {
    }

    /// <summary>
    /// Builds the header table keyed by each item's Nev, so an item whose Nev repeats an existing
    /// key makes Add throw. eszkozTipus, 0 by default, goes to Parser.GetEszkozLogTipusok to supply
    /// the choices of the log type column.
    /// </summary>
    public static Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem(int eszkozTipus = 0)
    {
      Dictionary<string, ColumnHeaderItem> d = new Dictionary<string, ColumnHeaderItem>();
      ColumnHeaderItem c = new ColumnHeaderItem("Id", "ID", "Id") { IsChartable = false, IsOnGrid = false };
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("Eszköz", "ESZKOZ_ID", "Eszkoz.Nev", ColumnHeaderItemType.IRekord) { IsChartable = false };
      // SelectionMode.Multiple lets several devices be chosen at once in this column's combo box.
      c.MultiSelectComboBox.SelectionMode = SelectionMode.Multiple;
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("Dátum idő", "DATUM_IDO", "DatumIdoString", ColumnHeaderItemType.DateTime) { IsChartable = false };
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("Sorszám", "", "Sorszam") { IsChartable = false, IsOnGrid = false };
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("Napló file id", "", "NaploFileId") { IsChartable = false, IsOnGrid = false };
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("ReadIndex", "", "ReadIndex") { IsChartable = false, IsOnGrid = false };
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("Adat", "", "AdatString") { IsChartable = false, IsOnGrid = false };
      d.Add(c.Nev, c);
      c = new ColumnHeaderItem("Log tipus", "LOG_TIPUS", "LogTipusString", ColumnHeaderItemType.Enum, Parser.GetEszkozLogTipusok(eszkozTipus)) { IsChartable = false };
      c.MultiSelectComboBox.SelectionMode = SelectionMode.Multiple;
      d.Add(c.Nev, c);
      return d;
    }

    /// <summary>
    /// Returns seven values in the order Id, device name, formatted date, Sorszam, NaploFileId,
    /// ReadIndex, AdatString. A derived class can override it to change or extend the list.
    /// </summary>
    public virtual List<string> ListProperties()
    {
      List<string> s = new List<string>();
      s.Add(this.Id.ToString());
      s.Add(this.Eszkoz.Nev);
      s.Add(this.DatumIdoString);
      s.Add(this.Sorszam.ToString());
      s.Add(this.NaploFileId.ToString());
      s.Add(this.ReadIndex.ToString());
      s.Add(this.AdatString);
      return s;
    }

  }  //public class DBNaploRekord
} //namespace TalsaTix.DatabaseManager.Entities
