/*
 * Builds its three buttons in code and lays them out in a horizontal row. Each button's Click is
 * raised again as this control's own event, with the control as sender, so a handler sees which
 * list's buttons were pressed, not the inner button.
 */
using System.Windows;
using System.Windows.Controls;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// The new / edit / delete buttons of a list; the owner hides the ones it does not offer.
    /// </summary>
    public class UCKezelesButtons : UserControl
    {
        /// <summary>
        /// These are public fields, so the owner can hide a button through its Visibility directly.
        /// </summary>
        public MyNewButton bNew;
        public MyEditButton bEdit;
        public MyButton bDelete;

        public event RoutedEventHandler NewClick;
        public event RoutedEventHandler EditClick;
        public event RoutedEventHandler DeleteClick;

        public UCKezelesButtons()
        {
            bNew = new MyNewButton() { ToolTip = "Új" };
            bEdit = new MyEditButton() { ToolTip = "Szerkesztés" };
            bDelete = new MyButton() { Content = "Törlés" };
            // The null check skips the event when no handler is attached, so a button nobody
            // listens to does nothing on click.
            bNew.Click += delegate (object sender, RoutedEventArgs e) { if (NewClick != null) NewClick(this, e); };
            bEdit.Click += delegate (object sender, RoutedEventArgs e) { if (EditClick != null) EditClick(this, e); };
            bDelete.Click += delegate (object sender, RoutedEventArgs e) { if (DeleteClick != null) DeleteClick(this, e); };

            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(bNew);
            sp.Children.Add(bEdit);
            sp.Children.Add(bDelete);
            Content = sp;
        }
    }
}
