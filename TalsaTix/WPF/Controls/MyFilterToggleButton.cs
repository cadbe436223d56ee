/*
 * Toggle button whose icon shows a filtered flag kept in its own field, separate from the toggle's
 * checked state. The constructor builds one stretched Image, makes it the button's content and
 * calls _changeImage, so the unfiltered icon is shown from the start. After that, setting
 * IsFiltered only replaces that Image's Source with either the filter or the filtered picture.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TalsaTix.WPF.Controls
{
    public class MyFilterToggleButton : MyToggleButton
    {
        /// <summary>
        /// The one Image used as the content; only its Source changes afterwards.
        /// </summary>
        private Image _image;
        private bool _isFiltered;

        public MyFilterToggleButton()
            : base()
        {
            _image = new Image()
            {
                Stretch = System.Windows.Media.Stretch.Fill
            };

            this.Content = _image;
            this.Margin = new Thickness(3, 0, 3, 0);
            this.Width = 32;
            this.Height = 32;
            this.ToolTip = "Szűrés";

            // The flag is set before _changeImage runs, because _changeImage reads it through
            // IsFiltered.
            _isFiltered = false;
            _changeImage();
        }

        public bool IsFiltered
        {
            get
            {
                return _isFiltered;
            }
            set
            {
                // Assigning the value it already holds does nothing, so a new BitmapImage is built
                // only when the flag really changes.
                if (value != _isFiltered)
                {
                    this._isFiltered = value;
                    _changeImage();
                }
            }
        }

        /// <summary>
        /// Chooses the picture from IsFiltered and builds a new BitmapImage on every call.
        /// </summary>
        private void _changeImage()
        {
            if (IsFiltered)
                this._image.Source = new BitmapImage(new Uri("pack://application:,,,/Babilon.Display;component/Images/UCKezeles/Filtered.png"));
            else
                this._image.Source = new BitmapImage(new Uri("pack://application:,,,/Babilon.Display;component/Images/UCKezeles/Filter.png"));
        }
    }
}
