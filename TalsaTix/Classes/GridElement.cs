namespace TalsaTix.Classes
{
    /// <summary>
    /// Az IGridElement által kiadott elem típusa. Tagjait semmi nem hívja.
    /// </summary>
    public class GridElement
    {
    }
}
