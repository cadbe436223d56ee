/*
 * Derives from Border and adds no members; the constructor only calls base.
 */
using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    public class MyBorder : Border
    {
        public MyBorder()
            : base()
        {
        }
    }
}
