/*
 * Holds fixed limits for the device's bus address, module count and display size, plus the colours
 * and font used for its display.
 */
using System.Drawing;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ZonaVezerloDevice
    {
        public const byte BASE_ADDRESS = 255; //Busz cím: 0x00-0xff
        public const byte MM_MAX_COUNT = 64; //Max modulszám: 1-64

        public const int DISPLAY_WIDTH = 200; //Pixel
        public const int DISPLAY_HEIGHT = 60; //Pixel

        private static Color DISPLAY_BACKGROUND_COLOR = Color.Black;
        private static Brush DISPLAY_BACKGROUND_BRUSH = Brushes.Black;
        /// <summary>
        /// Created once, when the type is initialized.
        /// </summary>
        private static Font DISPLAY_FONT = new Font(new FontFamily("Courier New"), 10);
        private static Brush DISPLAY_FOREGROUND_BRUSH = Brushes.Yellow;
    }
}
