using System;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// The two thumb values of UCDoubleSlider when the user moves one of them.
    /// </summary>
    public class DoubleSliderEventArgs : EventArgs
    {
        public DoubleSliderEventArgs(long leftIndex, long rightIndex)
        {
            LeftIndex = leftIndex;
            RightIndex = rightIndex;
        }

        public long LeftIndex { get; private set; }
        public long RightIndex { get; private set; }
    }
}
