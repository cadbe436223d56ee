/*
 * WPF control exposing two double dependency properties, ActWidth and ActHeight, each defaulting
 * to 0.0, for its XAML or a parent to bind to. The CLR properties only wrap GetValue and SetValue,
 * so binding, styling and animation go through the dependency property system rather than a
 * backing field.
 */
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using TalsaTix.Classes;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCTabloItem.xaml
    /// </summary>
    public partial class UCTabloItem : UserControl
    {
        /// <summary>
        /// Owned by UCTabloItem; the registered name must match the wrapper property name for XAML
        /// bindings to find it.
        /// </summary>
        public static readonly DependencyProperty ActWidthProperty = DependencyProperty.Register("ActWidth", typeof(double), typeof(UCTabloItem), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ActHeightProperty = DependencyProperty.Register("ActHeight", typeof(double), typeof(UCTabloItem), new PropertyMetadata(0.0));
        public UCTabloItem()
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
   
}
