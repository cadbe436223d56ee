/*
 * Numbers how a column value is shown: Text, Image or BoolChar, from 1.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum ColumnHeaderItemVisualType : int
    {
        Text = 1,
        Image = 2,
        BoolChar = 3
    }
}
