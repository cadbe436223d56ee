/*
 * Toggle button that takes its look from the resource keyed MyPopUpToggleButtonStyle; FindResource
 * throws if no resource with that key can be found.
 */
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyPopUpToggleButton : MyToggleButton
    {
        public MyPopUpToggleButton()
            : base()
        {
            this.Style = (Style)this.FindResource("MyPopUpToggleButtonStyle");
        }
    }
}
