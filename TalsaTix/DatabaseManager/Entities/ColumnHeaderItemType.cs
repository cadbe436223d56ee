/*
 * Numbers the value types a column header item can hold, starting at 1, so 0 matches none.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Oszlopfejlécekben változó típusok gyűjteménye.
    /// </summary>
    public enum ColumnHeaderItemType : int
    {
        Number = 1,
        String = 2,
        DateTime = 3,
        Enum = 4,
        IRekord = 5,
        Bool = 6,
        MaxDropDownCombobox = 7
    }
}
