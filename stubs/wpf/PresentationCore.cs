// Stand-in for WPF's PresentationCore (System.Windows.Media) under Mono: only the members the
// server's running path loads (MeroModulStatusPacket keeps a Brush and picks one of Brushes) and the
// report queries the tests run (the corrected work time colours its items).
namespace System.Windows.Media
{
    public abstract class Brush
    {
        // The corrected work time gives each of its items a copy (SavVendegTranzakciok).
        public Brush Clone()
        {
            return (Brush)MemberwiseClone();
        }
    }

    // A movement reason's colour (ImageProcessing.CreateBrushFromARGB).
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(string name)
        {
            Name = name;
        }

        public SolidColorBrush(Color color)
            : this(string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B))
        {
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class Brushes
    {
        public static SolidColorBrush Gray { get; } = new SolidColorBrush("Gray");
        public static SolidColorBrush Orange { get; } = new SolidColorBrush("Orange");
        public static SolidColorBrush DarkOrange { get; } = new SolidColorBrush("DarkOrange");
        public static SolidColorBrush Green { get; } = new SolidColorBrush("Green");
        public static SolidColorBrush DarkGreen { get; } = new SolidColorBrush("DarkGreen");
        public static SolidColorBrush Red { get; } = new SolidColorBrush("Red");
        // The corrected work time's items (SavItemVendegTranzakciok) colour themselves.
        public static SolidColorBrush White { get; } = new SolidColorBrush("White");
        public static SolidColorBrush Black { get; } = new SolidColorBrush("Black");
    }
}

// DBVendeg keeps the guest's attachment as a BitmapSource field; the type only has to load.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : System.Windows.Media.ImageSource
    {
    }

    // The type of DBTranzakcioEsemeny.TipusImage, loaded with that entity by the display's
    // transaction and work-time reports (the image itself is set only under WPF, by SetImage).
    public sealed class BitmapImage : BitmapSource
    {
    }
}
