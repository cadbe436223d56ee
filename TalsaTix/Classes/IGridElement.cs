/*
 * Contract for objects that expose a GridElement through a read-only property.
 */
using System.Windows;

namespace TalsaTix.Classes
{
    public interface IGridElement
    {
        GridElement GridElement { get; }
    }

}
