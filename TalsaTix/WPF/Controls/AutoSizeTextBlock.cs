/*
 * Shrinks a wrapping TextBlock's font until its text fits a fixed box. Setting ActWidth, ActHeight
 * or MyText stores the value and reruns _fit, which measures the text with FormattedText in the
 * block's own typeface. MinFontSize and MaxFontSize do not refit on their own, so set them before
 * the other three.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Text block that fits its text into ActWidth x ActHeight: the font size is lowered from
    /// MaxFontSize step by step until the text fits, but not below MinFontSize.
    /// </summary>
    public class AutoSizeTextBlock : TextBlock
    {
        private double _actWidth;
        private double _actHeight;

        public AutoSizeTextBlock()
            : base()
        {
            MinFontSize = 6.0;
            MaxFontSize = 16.0;
            TextWrapping = TextWrapping.Wrap;
            VerticalAlignment = VerticalAlignment.Center;
        }

        public double MinFontSize { get; set; }
        public double MaxFontSize { get; set; }

        public bool IsHorizontalAlignCenter
        {
            get { return TextAlignment == TextAlignment.Center; }
            set { TextAlignment = value ? TextAlignment.Center : TextAlignment.Left; }
        }

        public double ActWidth
        {
            get { return _actWidth; }
            set { _actWidth = value; Width = value; _fit(); }
        }

        public double ActHeight
        {
            get { return _actHeight; }
            set { _actHeight = value; Height = value; _fit(); }
        }

        public string MyText
        {
            get { return Text; }
            set { Text = value; _fit(); }
        }

        private void _fit()
        {
            // Nothing is fitted until both sizes are positive and there is text, so the first
            // setters on a new control leave FontSize as it is.
            if (_actWidth <= 0 || _actHeight <= 0 || string.IsNullOrEmpty(Text)) return;
            double size = MaxFontSize;
            while (size > MinFontSize)
            {
                FormattedText ft = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), size, Brushes.Black);
                // The wrap width leaves out the horizontal padding, and Max keeps it at least 1
                // when the padding is as wide as the box.
                ft.MaxTextWidth = System.Math.Max(1, _actWidth - Padding.Left - Padding.Right);
                if (ft.Height <= _actHeight - Padding.Top - Padding.Bottom) break;
                // With the defaults, a text that never fits steps 16, 15.5 and so on down to 6 and
                // stops, because 6 is never measured, so the text may still overflow.
                size -= 0.5;
            }
            FontSize = size;
        }
    }
}
