/*
 * Holds a row id, a DBDevice and a file sequence number read from a DataRow. The row constructor
 * fills only Id and Sorszam, so the device setters must be called separately when the query
 * returns ESZKOZ_ID or ESZKOZ_NEV.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
  public class DBNaploFileLyuk : EntityBase
  {
    public DBNaploFileLyuk()
    {
      Eszkoz = new DBDevice();
    }

    public DBNaploFileLyuk(DataRow dr)
           : this()
    {
      SetIdFromRow(dr);
      SetSorszamFromRow(dr);
    }

    public uint Id
    { get; set; }


    public DBDevice Eszkoz { get; set; }

    public uint Sorszam
    { get; set; }

    public void SetIdFromRow(System.Data.DataRow dr)
    {
      this.Id = uint.Parse(dr["ID"].ToString());
    }

    public void SetEszkozFromRow(DataRow dr)
    {
      this.Eszkoz.Id = uint.Parse(dr["ESZKOZ_ID"].ToString());
            }

    public void SetEszkozNevFromRow(DataRow dr)
            {
      this.Eszkoz.Nev = TalsaTix.Database.DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
    }

    public void SetSorszamFromRow(System.Data.DataRow dr)
    {
      // Reads the FILE_SORSZAM column, not SORSZAM; an empty or DBNull value turns into an empty
      // string, and uint.Parse throws on it.
      this.Sorszam = uint.Parse(dr["FILE_SORSZAM"].ToString());
    }
  } //public class DBNaploFileLyuk
} //namespace TalsaTix.DatabaseManager.Entities
