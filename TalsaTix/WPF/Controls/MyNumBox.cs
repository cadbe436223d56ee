/*
 * Subclass of NumBox with no added behavior; its constructor only calls the base constructor.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyNumBox : NumBox
    {
        public MyNumBox()
            : base()
        {
        }
    }
}
