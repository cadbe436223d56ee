/*
 * Represents a database column type as an id and name pair. Ten predefined instances sit on static
 * fields, and the static constructor fills them before any of them is read.
 */
namespace TalsaTix.DatabaseManager.Entities
{
   using Classes;

   public class AdatbazisTipus : EntityBase
   {
      public static AdatbazisTipus CHAR;
      public static AdatbazisTipus STRING_32;
      public static AdatbazisTipus STRING_250;
      public static AdatbazisTipus BYTE;
      public static AdatbazisTipus UINT16;
      public static AdatbazisTipus INT32;
      public static AdatbazisTipus UINT32;
      public static AdatbazisTipus DOUBLE_PRECISION;
      public static AdatbazisTipus DATETIME;
      public static AdatbazisTipus D_FLOAT;

      /// <summary>
      /// Runs once, before first use of the type, so the predefined fields are not null when read.
      /// Ids run 1 to 10 in declaration order.
      /// </summary>
      static AdatbazisTipus()
      {
         AdatbazisTipus.CHAR = new AdatbazisTipus(1, "CHAR");
         AdatbazisTipus.STRING_32 = new AdatbazisTipus(2, "STRING_32");
         AdatbazisTipus.STRING_250 = new AdatbazisTipus(3, "STRING_250");
         AdatbazisTipus.BYTE = new AdatbazisTipus(4, "BYTE");
         AdatbazisTipus.UINT16 = new AdatbazisTipus(5, "UINT16");
         AdatbazisTipus.INT32 = new AdatbazisTipus(6, "INT32");
         AdatbazisTipus.UINT32 = new AdatbazisTipus(7, "UINT32");
         // The stored name contains a space, unlike the field name, so matching Nev against field
         // names fails for this entry.
         AdatbazisTipus.DOUBLE_PRECISION = new AdatbazisTipus(8, "DOUBLE PRECISION");
         AdatbazisTipus.DATETIME = new AdatbazisTipus(9, "DATETIME");
         AdatbazisTipus.D_FLOAT = new AdatbazisTipus(10, "D_FLOAT");
      }

      /// <summary>
      /// Id 0 and an empty name match none of the predefined instances, whose ids start at 1.
      /// </summary>
      public AdatbazisTipus()
      {
         this.Id = 0;
         this.Nev = "";
      }

      public AdatbazisTipus(int id, string nev)
      {
         this.Id = id;
         this.Nev = nev;
      }

      public int Id { get; set; }

      public string Nev { get; set; }
   }


}
