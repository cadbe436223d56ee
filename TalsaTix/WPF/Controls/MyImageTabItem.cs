using System.Windows;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Tab whose header is shown full when selected and dimmed otherwise; the owner calls
    /// ChangeImage when the selection changes.
    /// </summary>
    public class MyImageTabItem : MyTabItem
    {
        public MyImageTabItem()
            : base()
        {
        }

        public void ChangeImage()
        {
            if (Header is UIElement)
                (Header as UIElement).Opacity = IsSelected ? 1.0 : 0.5;
            else
                Opacity = IsSelected ? 1.0 : 0.7;
        }
    }
}
