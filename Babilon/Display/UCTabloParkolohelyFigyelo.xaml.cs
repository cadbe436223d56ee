/*
 * Read-only counterpart of the editor control: it only shows a background image. SetBackground
 * sizes the element ic to the bitmap's pixel dimensions and stores a PNG-converted copy in the
 * private ImageSource dependency property.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCTabloParkolohelyFigyelo.xaml
    /// </summary>
    public partial class UCTabloParkolohelyFigyelo : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with a null default, so no image is shown until SetBackground is called.
        /// </summary>
        private static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(BitmapSource), typeof(UCTabloParkolohelyFigyelo), new PropertyMetadata(null));

     
        public UCTabloParkolohelyFigyelo()
        {
            InitializeComponent();
        }

        private void UCTabloParkolohelyFigyelo_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private BitmapSource ImageSource
        {
            get { return (BitmapSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// A null bitmap throws here, because its Width is read before any check.
        /// </summary>
        public void SetBackground(Bitmap bitmap)
        {
            ic.Width = bitmap.Width;
            ic.Height = bitmap.Height;

            ImageSource = ImageProcessing.ConvertBitmapToBitmapImage(bitmap, ImageFormat.Png);
        }
    }
}
