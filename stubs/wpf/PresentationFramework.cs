// Stand-in for WPF's PresentationFramework under Mono: only the members the server's running path
// loads (ParameterNumber.Converter is an IValueConverter; SettingsWindowForm reads the primary
// screen size from SystemParameters, answered here from Windows Forms).
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
}

namespace System.Windows
{
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth { get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width; } }
        public static double PrimaryScreenHeight { get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height; } }
    }
}

// The display's DataSources keeps windows and controls in fields (DisplayProjectDevice reads it);
// the types only have to load.
namespace System.Windows
{
    public class Window
    {
    }
}

namespace System.Windows.Controls
{
    public class UserControl
    {
    }
}
