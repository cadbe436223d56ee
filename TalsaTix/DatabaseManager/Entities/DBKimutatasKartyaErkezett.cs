/*
 * Represents one card-arrival report row. The DataRow constructor sets Id, card number, card
 * standard and timestamp from fixed columns; all four columns must be present and parseable. The
 * remaining setters fill optional columns (device name and type, guest and guest-group fields)
 * only when a caller's query provides them. Two setters instead decode the card number from a hex
 * packet in ADAT_STRING, one for each reader type.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasKartyaErkezett : EntityBase, IDatumIdo
    {
        #region Constructor

        public DBKimutatasKartyaErkezett()
        {
            // Vendeg is created here so the guest setters can assign its members straight away.
            Vendeg = new DBVendeg();
            // Starts as an empty string, not null, for rows whose query has no ESZKOZ_NEV column.
            EszkozNev = "";
        }

        public DBKimutatasKartyaErkezett(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetKartyaSzamFromRow(dr);
            SetKartyaSzabvanyFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public uint Id { get; set; }
        public int EszkozTipusId { get; set; }
        public string EszkozNev { get; set; }
        public Int64 KartyaSzam { get; set; }
        public Int16 KartyaSzabvany { get; set; }

        public String KartyaSzabvanyString
        {
            // The display name is looked up from the numeric standard through DBKartya.
            get { return DBKartya.GetKartyaSzabvanyNev(KartyaSzabvany); }
        }

        public DBVendeg Vendeg { get; set; }

        public DateTime DatumIdo { get; set; }

        public String DatumIdoString
        {
            // "G" gives the current culture's short date with long time.
            get { return DatumIdo.ToString("G"); }
        }

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetEszkozNevFromRow(DataRow dr)
        {
            EszkozNev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public void SetEszkozTipusIdFromRow(DataRow dr)
        {
            EszkozTipusId = DataRowValue.GetRowValue(dr, "ESZKOZ_TIPUS_ID", 0);
        }

        public void SetKartyaSzamFromRow(DataRow dr)
        {
            KartyaSzam = Int64.Parse(dr["KARTYA_SZAM"].ToString());
        }

        public void SetKartyaSzabvanyFromRow(DataRow dr)
        {
            KartyaSzabvany = Int16.Parse(dr["KARTYA_SZABVANY"].ToString());
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parses the column's text with the current culture's date rules.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetVendegIdFromRow(DataRow dr)
        {
            Vendeg.Id = DataRowValue.GetRowValue(dr, "VENDEG_ID", 0);
        }

        public void SetVendegNevFromRow(DataRow dr)
        {
            // Reads the NEV column, unlike SetVendegFromRow, which reads VENDEG_NEV.
            Vendeg.Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetVendegCsoportIdFromRow(DataRow dr)
        {
            Vendeg.VendegCsoport.Id = DataRowValue.GetRowValue(dr, "VENDEG_CSOPORT_ID", 0);
        }

        public void SetVendegCsoportNevFromRow(DataRow dr)
        {
            Vendeg.VendegCsoport.Nev = DataRowValue.GetRowValue(dr, "VENDEG_CSOPORT_NEV", "");
        }

        public void SetRFIDReaderKartyaSzamFromRow(DataRow dr)
        {
            TalsaTix.Devices.RFIDReader.PacketKartyaSzam packetKartyaSzam = new TalsaTix.Devices.RFIDReader.PacketKartyaSzam();
            // The hex text is turned into bytes and decoded by the RFID reader's packet type; only
            // its card number is kept.
            packetKartyaSzam.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
            KartyaSzam = packetKartyaSzam.KartyaSzam;
        }

        public void SetMultiRFIDReaderKartyaSzamSzabvanyFromRow(DataRow dr)
        {
            TalsaTix.Devices.MultiRFIDReader.PacketKartyaSzam packetKartyaSzam = new TalsaTix.Devices.MultiRFIDReader.PacketKartyaSzam();
            packetKartyaSzam.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
            // The top byte of the 64-bit value carries the card standard. BitConverter uses
            // machine byte order, so on a little-endian machine index 7 is that byte. For example,
            // 0x0312345678ABCDEF gives standard 3.
            UInt64 rowKartyaAzon = packetKartyaSzam.KartyaSzam & 0xFF00000000000000;
            int rowKartyaBajtsorrend = BitConverter.GetBytes(rowKartyaAzon)[7];
            KartyaSzabvany = (Int16)rowKartyaBajtsorrend;
            // When the standard equals the MIFARE type, the low 56 bits are kept as the number;
            // otherwise only the low 32 bits are. In the example above this gives 0x12345678ABCDEF
            // or 0x78ABCDEF.
            if (rowKartyaBajtsorrend == DBKartya.MIFARE.Tipus)
                KartyaSzam = (Int64)packetKartyaSzam.KartyaSzam & 0xFFFFFFFFFFFFFF;
            else
                KartyaSzam = (Int64)packetKartyaSzam.KartyaSzam & 0xFFFFFFFF;
        }

        public void SetVendegFromRow(DataRow dr)
        {
            // Replaces the guest object, dropping any group data already set on the previous one.
            Vendeg = new DBVendeg();
            Vendeg.Id = DataRowValue.GetRowValue(dr, "VENDEG_ID", 0);
            Vendeg.Nev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
        }

        #endregion Methods
    }
}
