/*
 * Holds one entry that links a device to a yes/no right under a row id, and raises property-change
 * notifications when Id, Eszkoz or Jog is assigned a different value. The DataRow constructor
 * reads the columns ID, ESZKOZ_ID, ESZKOZ_NEV and JOG, and Copy builds a duplicate field by field.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
   public class DBEszkozKartya : EntityBase
   {
      private int _id;
      public int Id
      {
         get
         {
            return _id;
         }

         set
         {
            // Assigning the current id again returns early, so no PropertyChanged event fires.
            if (value == _id)
            {
               return;
            }

            _id = value;
            this.OnPropertyChanged("Id");
         }
      }

      private DBDevice _eszkoz;
      public DBDevice Eszkoz
      {
         get
         {
            return _eszkoz;
         }
         set
         {
            // Edits made to Eszkoz.Id or Eszkoz.Nev through the getter bypass this setter and
            // raise no Eszkoz notification.
            if (_eszkoz != value)
            {
               _eszkoz = value;
               OnPropertyChanged("Eszkoz");
            }
         }
      }

      private bool _jog;
      public bool Jog
      {
         get
         {
            return _jog;
         }
         set
         {
            if (_jog != value)
            {
               _jog = value;
               OnPropertyChanged("Jog");
            }
         }
      }

      public DBEszkozKartya()
      {
         Id = 0;
         // A device is created here so the row setters can write Eszkoz.Id and Eszkoz.Nev
         // directly.
         Eszkoz = new DBDevice();
      }

      /// <summary>
      /// Chains to the parameterless constructor first, so Eszkoz exists before the device setters
      /// below write into it.
      /// </summary>
      public DBEszkozKartya(DataRow dr)
         : this()
      {
         SetIdFromRow(dr);
         SetEszkozIdFromRow(dr);
         SetEszkozNevFromRow(dr);
         SetJogFromRow(dr);
      }

      public void SetIdFromRow(DataRow dr)
      {
         // Parses the column's text form, so a missing or non-numeric ID throws rather than
         // defaulting.
         Id = int.Parse(dr["ID"].ToString());
      }

      public void SetEszkozIdFromRow(DataRow dr)
      {
         // uint.Parse throws for a negative or non-numeric ESZKOZ_ID.
         Eszkoz.Id = uint.Parse(dr["ESZKOZ_ID"].ToString());
      }

      public void SetEszkozNevFromRow(DataRow dr)
      {
         Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
      }

      public void SetJogFromRow(DataRow dr)
      {
         // Any JOG value above 0 counts as true. For example, 2 gives true, while 0 and -1 give
         // false.
         Jog = (DataRowValue.GetRowValue(dr, "JOG", 0) > 0 ? 1 : 0) != 0;
      }

      public override string ToString()
      {
         return Id.ToString();
      }

      public string ToStringAll()
      {
         // Jog is printed as 1 or 0 rather than True or False.
         return string.Format("ID: {0}; Eszköz: {1}; Jog: {2}; ", Id, Eszkoz.Nev, Jog ? 1 : 0);
      }

      public DBEszkozKartya Copy()
      {
         DBEszkozKartya eszkozPeldanyKartya = new DBEszkozKartya();

         eszkozPeldanyKartya.Id = Id;
         // Uses Eszkoz.Copy instead of assigning the original's device reference.
         eszkozPeldanyKartya.Eszkoz = Eszkoz.Copy();
         eszkozPeldanyKartya.Jog = Jog;

         return eszkozPeldanyKartya;
      }
   }
}
