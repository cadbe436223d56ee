/*
 * Button, 32 by 32, whose content is one stretched Image. Source, ButtonImageHeight and
 * ButtonImageWidth pass straight through to that Image, so callers set the picture and its size
 * without replacing Content. Unlike the fixed icon buttons, it sets no tooltip.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyImageButton : MyButton
    {
        private Image _image;

        public MyImageButton()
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
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so _image exists before Source is
        /// assigned to it.
        /// </summary>
        public MyImageButton(ImageSource imageSource)
            : this()
        {
            this.Source = imageSource;
        }

        public ImageSource Source
        {
            get
            {
                return this._image.Source;
            }
            set
            {
                this._image.Source = value;
            }
        }

        /// <summary>
        /// Image.Height defaults to NaN in WPF, so this reads NaN until a value is set.
        /// </summary>
        public double ButtonImageHeight
        {
            get { return this._image.Height; }
            set { this._image.Height = value; }
        }

        public double ButtonImageWidth
        {
            get { return this._image.Width; }
            set { this._image.Width = value; }
        }
    };
}
