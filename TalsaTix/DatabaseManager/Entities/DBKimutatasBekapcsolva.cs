/*
 * Holds one power-on interval as switch-on and switch-off times with their display strings; the
 * DataRow constructor reads nothing from the row, so callers set both times.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using System;
    using System.Data;

    public class DBKimutatasBekapcsolva : EntityBase
    {
        public DBKimutatasBekapcsolva()
        { }
        public DBKimutatasBekapcsolva(DataRow dr)
            : this()
        { }

        public DateTime DatumIdoBekapcsolas { get; set; }
        public string DatumIdoBekapcsolasString
        {
            get { return DatumIdoBekapcsolas.ToString("G"); }
        }
        public DateTime DatumIdoKikapcsolas { get; set; }
        public string DatumIdoKikapcsolasString
        {
            get { return DatumIdoKikapcsolas.ToString("G"); }
        }
    }
}
