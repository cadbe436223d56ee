using System;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Each property mirrors the database column named in the comment above it, so types must stay
    /// compatible with that column.
    /// </summary>
    public interface IDBBizonylat
    {
        //   `id`  INTEGER NOT NULL PRIMARY KEY,
        uint Id { get; set; }
        //   `sorszam`     INTEGER NOT NULL,
        int Sorszam { get; set; }
        //    `ceg_id`  INTEGER NOT NULL,
        DBCeg Ceg { get; }
        //    `bizonylat_tipus` INTEGER NOT NULL,
        BizonylatTipus BizonylatTipus { get; }
        //     `egyed_id1`  INTEGER NOT NULL,
        int EgyedId1 { get; }
        //   `egyed_id2`  INTEGER NOT NULL,
        int EgyedId2 { get; }
        //  `datum_ido_kezdet` DATETIME,
        DateTime DatumIdoKezdet { get; }
        // `datum_ido_vege`    DATETIME,
        DateTime DatumIdoVeg { get; }
        //     `verzio` INTEGER NOT NULL DEFAULT 1,
        int Verzio { get; }
        //     `datum_ido` DATETIME NOT NULL
        DateTime DatumIdo { get; }
        /// <summary>
        /// Serialises the record to an XML string.
        /// </summary>
        string SaveToXml();
    }
}
