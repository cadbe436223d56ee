/*
 * Button that takes its look from the resource keyed MyPopUpButtonStyle; FindResource throws if no
 * resource with that key can be found.
 */
using System.Windows.Controls;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyPopUpButton : MyButton
    {
        public MyPopUpButton()
            : base()
        {
            this.Style = (Style)this.FindResource("MyPopUpButtonStyle");
        }
    }
}
