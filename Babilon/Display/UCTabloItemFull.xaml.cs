/*
 * Larger variant of the tablo item control, carrying its own ActWidth and ActHeight dependency
 * properties with 0.0 defaults, plus a one-way value converter that doubles a double. The
 * converter can be used in bindings to scale a size by two.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using TalsaTix.Classes;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCTabloItemFull.xaml
    /// </summary>
    public partial class UCTabloItemFull : UserControl
    {
        /// <summary>
        /// These registrations belong to UCTabloItemFull and are separate from the identically
        /// named properties of UCTabloItem.
        /// </summary>
        public static readonly DependencyProperty ActWidthProperty = DependencyProperty.Register("ActWidth", typeof(double), typeof(UCTabloItemFull), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ActHeightProperty= DependencyProperty.Register("ActHeight", typeof(double), typeof(UCTabloItemFull), new PropertyMetadata(0.0));
        public UCTabloItemFull()
        {
            InitializeComponent();
        }

        public double ActWidth
        {
            get
            {
                return (double)GetValue(ActWidthProperty);
            }
            set
            {
                SetValue(ActWidthProperty, value);
            }
        }



        public double ActHeight
        {
            get
            {
                return (double)GetValue(ActHeightProperty);
            }
            set
            {
                SetValue(ActHeightProperty, value);
            }
        }
    }
   

    public class ConverterUCTabloItemFullSize : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes the value as a double, so a null or differently typed value throws; for
            // example 120.0 becomes 240.0.
            return (double)value * 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way use is supported; a binding that writes back through this converter
            // throws.
            throw new NotSupportedException();
        }
    }
}
