/*
 * Shows the camera picture taken from the nearest enclosing UCKameraKepViewer. A left click opens
 * an unscaled copy of that picture in a separate window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// The camera picture of UCKameraKepViewer (its KameraKep); a click opens it full size in a
    /// window owned by Owner.
    /// </summary>
    public class UCImageItem : UserControl
    {
        private Image _image;

        public Window Owner { get; set; }

        public UCImageItem()
        {
            _image = new Image() { Stretch = Stretch.Uniform };
            // The binding walks up the tree to the first UCKameraKepViewer ancestor and reads its
            // KameraKep. Outside such a viewer, Source stays null.
            _image.SetBinding(Image.SourceProperty, new Binding("KameraKep")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UCKameraKepViewer), 1)
            });
            Content = _image;
            MouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                // A click does nothing until a picture has arrived.
                if (_image.Source == null) return;
                // Every click opens a further window. Stretch.None together with SizeToContent
                // shows the picture at its own pixel size rather than fitted.
                new Window()
                {
                    Owner = Owner,
                    Title = "Kamera kép",
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Content = new Image() { Source = _image.Source, Stretch = Stretch.None },
                }.Show();
            };
        }
    }
}
