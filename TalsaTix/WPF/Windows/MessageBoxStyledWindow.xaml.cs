/*
 * Builds a modal message dialog entirely in code. A two-row grid holds an icon-and-text grid on
 * top and a gray button strip below, and the buttons are created for a MessageBoxButton choice.
 * The clicked button is recorded in _MessageBoxResult. Clicks and the optional 15-second countdown
 * both end in Dispose, which closes the window. ShowDialogMessageBoxStyledWindow blocks in
 * ShowDialog and then returns the result. MessageBoxWindow and MessageBoxImageWindow are static
 * entry points that build, position and show the dialog. The Create methods must run in order,
 * because each one adds to a grid made by an earlier one.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Windows.Navigation;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Windows.Controls.Image;

namespace TalsaTix.WPF.Windows
{
    /// <summary>
    /// Interaction logic for MessageBoxStyledWindow.xaml
    /// </summary>
    public partial class MessageBoxStyledWindow : Window, IDisposable
    {

        #region Members
        /// <summary>
        /// Starts as Cancel and stays Cancel if the window is closed without a click, for example
        /// from the title bar. A button click or the end of the countdown overwrites it.
        /// </summary>
        private MessageBoxResult _MessageBoxResult;
        private TextBlock _TBMessage = null;
        /// <summary>
        /// Keeps the plain message so each countdown tick can rebuild the text with a new number in
        /// front of it.
        /// </summary>
        private string _messageBoxText;

        private Grid _ImageAndTextGrid = null;
        private Grid _ButtonsGrid = null;
        #endregion

        /// <summary>
        /// Seconds left before the dialog closes itself. It is set to 15 only when a countdown is
        /// requested.
        /// </summary>
        private int _countDownValue;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and may touch controls directly. It
        /// stays null unless a countdown was requested.
        /// </summary>
        private Timer _timerCountDown;

        #region Construct
        /// <summary>
        /// Shared by every public constructor. It centers the window on the screen by default, and
        /// the Show helpers switch this to CenterOwner when given an owner. It also hooks Closed so
        /// a running timer is stopped however the window closes.
        /// </summary>
        private MessageBoxStyledWindow()
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _MessageBoxResult = MessageBoxResult.Cancel;
            this.Closed += new EventHandler(MessageBoxStyledWindow_Closed);
        }
        /// <summary>
        /// Single-button form. It builds the layout in the required order and places OK in column
        /// 1, the leftmost of the three capped button columns.
        /// </summary>
        public MessageBoxStyledWindow(string messageBoxText)
            : this()
        {

            CreateRows();
            CreateImageAndTextGrid();
            CreatemMessageBoxText(messageBoxText);
            CreateButtonsGrid();
            CreateButton("OK", "OK", 1);

            // Size follows content, so a long message widens the dialog instead of being clipped.
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }
        public MessageBoxStyledWindow(string messageBoxText, string title)
            : this(messageBoxText)
        {
            // Title is the only addition over the text-only constructor it chains to.
            this.Title = title;

        }
        /// <summary>
        /// Buttons fill from the right, and the last one always lands in column 3. With YesNo they
        /// take columns 2 and 3 and column 1 stays empty, while YesNoCancel uses all three. The
        /// rightmost button (OK, Mégse or Nem) ends up with keyboard focus; in the image branches
        /// Focus is called on each button and the last call wins. With isImage the buttons show
        /// pictures resolved against the main window's base URI, but their Name still drives
        /// _Button_Click.
        /// </summary>
        public MessageBoxStyledWindow(string messageBoxText, string title, MessageBoxButton mbb, bool isImage = false)
            : this()
        {
            this.Title = title;

            CreateRows();
            CreateImageAndTextGrid();
            CreatemMessageBoxText(messageBoxText);
            CreateButtonsGrid();
            switch (mbb)
            {
                case MessageBoxButton.OK:
                    if (isImage)
                    {
                        Image img = new Image();
                        img.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/ok.png"));
                        CreateButton("OK", img, 3).Focus();
                    }
                    else
                        CreateButton("OK", "OK", 3).Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    if (isImage)
                    {
                        Image img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/ok.png"));
                        this.CreateButton("OK", img1, 2).Focus();
                        img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/no.png"));
                        this.CreateButton("Mégse", img1, 3).Focus();
                    }
                    else
                    {
                        this.CreateButton("OK", "OK", 2);
                        this.CreateButton("Mégse", "Mégse", 3).Focus();
                    }
                    break;
                case MessageBoxButton.YesNo:
                    if (isImage)
                    {
                        Image img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/ok.png"));
                        this.CreateButton("Igen", img1, 2).Focus();
                        img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/no.png"));
                        this.CreateButton("Nem", img1, 3).Focus();
                    }
                    else
                    {
                        this.CreateButton("Igen", "Igen", 2);
                        this.CreateButton("Nem", "Nem", 3).Focus();
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (isImage)
                    {
                        Image img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/ok.png"));
                        this.CreateButton("Igen", img1, 1).Focus();
                        img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/no.png"));
                        this.CreateButton("Nem", img1, 2).Focus();
                        img1 = new Image();
                        img1.Source = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "/Images/MessageBox/cancel.png"));
                        this.CreateButton("Mégse", img1, 3).Focus();
                    }
                    else
                    {
                        this.CreateButton("Igen", "Igen", 1);
                        this.CreateButton("Nem", "Nem", 2);
                        this.CreateButton("Mégse", "Mégse", 3).Focus();
                    }
                    break;
                // Reached only by values outside the four defined MessageBoxButton members, and
                // then no buttons are added.
                default:
                    break;


            }

            this.SizeToContent = SizeToContent.WidthAndHeight;
        }
        public MessageBoxStyledWindow(string messageBoxText, string title, MessageBoxButton mbb, MessageBoxImage img, bool isCountDown = false, bool isImage = false)
            : this(messageBoxText, title, mbb, isImage)
        {

            // Adds the icon in column 0 of the top grid, which the chained constructor has already
            // created.
            CreateImage(img);
            if (isCountDown)
            {
                // The text is replaced by a countdown prefix plus the message, so the first
                // display shows 15 before the message.
                _countDownValue = 15;
                _TBMessage.Text = string.Format("Az ablak {0} másodperc múlva bezárul!\n{1}", _countDownValue, messageBoxText);

                _timerCountDown = new Timer()
                {
                    Interval = 1 * 1000
                };
                // Ticks every 1000 ms, so the dialog closes about 15 seconds after it is built.
                _timerCountDown.Tick += new EventHandler(_timerCountDown_Tick);
                _timerCountDown.Start();
            }

        }

        /// <summary>
        /// Stops the timer so ticks end once the dialog is gone, whichever way it closed.
        /// </summary>
        void MessageBoxStyledWindow_Closed(object sender, EventArgs e)
        {
           if (_timerCountDown != null)  _timerCountDown.Stop();
        }

        /// <summary>
        /// Runs once a second, and earlier ticks only redraw the text with 14, 13, down to 1. On
        /// the 15th tick the value reaches 0: the handler detaches, stops the timer, sets the
        /// result to No and closes the window. An unanswered countdown dialog therefore reports No.
        /// </summary>
        void _timerCountDown_Tick(object sender, EventArgs e)
        {
            _countDownValue -= 1;

            if (_countDownValue == 0)
            {
                // A new delegate for the same method and instance compares equal, so this removes
                // the handler attached in the constructor.
                _timerCountDown.Tick -= new EventHandler(_timerCountDown_Tick);
                _timerCountDown.Stop();

                _MessageBoxResult = MessageBoxResult.No;
                this.Dispose();

            }
            else
            {
                _TBMessage.Text = string.Format("Az ablak {0} másodperc múlva bezárul!\n{1}", _countDownValue, _messageBoxText);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Maps the clicked button's Name, not its content, to a result, which is why image buttons
        /// report correctly. A name outside the four cases leaves the previous result in place.
        /// Every click closes the dialog.
        /// </summary>
        void _Button_Click(object sender, RoutedEventArgs e)
        {
            switch (((Button)sender).Name)
            {
                case "OK":
                    _MessageBoxResult = MessageBoxResult.OK;
                    break;
                case "Mégse":
                    _MessageBoxResult = MessageBoxResult.Cancel;
                    break;
                case "Igen":
                    _MessageBoxResult = MessageBoxResult.Yes;
                    break;
                case "Nem":
                    _MessageBoxResult = MessageBoxResult.No;
                    break;

            }
            this.Dispose();
        }
        private void CreateRows()
        {
            // Row 0 takes the remaining height for icon and text, and row 1 is a fixed 40-pixel
            // strip for buttons. _MainGrid comes from the XAML, so InitializeComponent must have
            // run first.
            RowDefinition r2 = new RowDefinition();
            r2.Height = new GridLength(40);

            this._MainGrid.RowDefinitions.Add(new RowDefinition());
            this._MainGrid.RowDefinitions.Add(r2);
        }
        /// <summary>
        /// Needs _ImageAndTextGrid to exist. The text goes into that grid's Auto-width column 1, so
        /// the column grows to fit the message.
        /// </summary>
        private void CreatemMessageBoxText(string messageBoxText)
        {
            _messageBoxText = messageBoxText;

            _TBMessage = new TextBlock();
            _TBMessage.Text = messageBoxText;
            _TBMessage.VerticalAlignment = VerticalAlignment.Center;
            _TBMessage.FontFamily = new FontFamily("Calibri");
            _TBMessage.FontSize = 16;
            _TBMessage.Padding = new Thickness(10, 10, 10, 10);
            _ImageAndTextGrid.Children.Add(_TBMessage);

            Grid.SetColumn(_TBMessage, 1);
        }
        private void CreateImageAndTextGrid()
        {
            // Column 0 is star-sized and receives the icon, and column 1 is Auto-sized and
            // receives the text.
            _ImageAndTextGrid = new Grid();

            ColumnDefinition cd2 = new ColumnDefinition();
            cd2.Width = GridLength.Auto;

            _ImageAndTextGrid.ColumnDefinitions.Add(new ColumnDefinition());
            _ImageAndTextGrid.ColumnDefinitions.Add(cd2);

            _MainGrid.Children.Add(_ImageAndTextGrid);
            Grid.SetRow(_ImageAndTextGrid, 0);
        }
        private void CreateButtonsGrid()
        {
            // Column 0 is a star filler that pushes the buttons to the right. Columns 1 to 3 are
            // capped at 70 pixels, which fits a 60-pixel button, and they are the column numbers
            // CreateButton is called with.
            _ButtonsGrid = new Grid();

            _ButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            ColumnDefinition cd2 = new ColumnDefinition();
            cd2.MaxWidth = 70;
            _ButtonsGrid.ColumnDefinitions.Add(cd2);
            cd2 = new ColumnDefinition();
            cd2.MaxWidth = 70;
            _ButtonsGrid.ColumnDefinitions.Add(cd2);
            cd2 = new ColumnDefinition();
            cd2.MaxWidth = 70;
            _ButtonsGrid.ColumnDefinitions.Add(cd2);

            _ButtonsGrid.Background = Brushes.Gray;
            _MainGrid.Children.Add(_ButtonsGrid);
            Grid.SetRow(_ButtonsGrid, 1);
        }
        /// <summary>
        /// Error and Stop share Hand's value, Warning shares Exclamation's and Information shares
        /// Asterisk's, so they reach the same cases.
        /// </summary>
        private void CreateImage(MessageBoxImage img)
        {
            Bitmap bitmap = new Bitmap(1, 1);
            ImageSourceConverter isc = new ImageSourceConverter();

            switch (img)
            {
                case MessageBoxImage.Hand:
                    bitmap = SystemIcons.Error.ToBitmap();
                    break;
                case MessageBoxImage.Exclamation:
                    bitmap = SystemIcons.Exclamation.ToBitmap();
                    break;
                case MessageBoxImage.Question:
                    bitmap = SystemIcons.Question.ToBitmap();
                    break;
                case MessageBoxImage.Asterisk:
                    bitmap = SystemIcons.Information.ToBitmap();
                    break;
                // For None or any unlisted value, the empty 1-by-1 bitmap stays, and a 40-by-40
                // image is still added.
                default:
                    break;
            }

            BitmapImage bitmapimage = ConvertBitmapToBitmapImage(bitmap);

            Image image = new Image();
            image.Source = bitmapimage;
            image.Margin = new Thickness(10, 10, 10, 10);
            image.Width = 40;
            image.Height = 40;
            _ImageAndTextGrid.Children.Add(image);

            Grid.SetColumn(image, 0);

        }
        /// <summary>
        /// Encodes the GDI+ bitmap as PNG into memory for WPF to decode. StreamSource must be set
        /// between BeginInit and EndInit to take effect.
        /// </summary>
        public static BitmapImage ConvertBitmapToBitmapImage(Bitmap b)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            MemoryStream ms = new MemoryStream();
            b.Save(ms, ImageFormat.Png);
            // Save leaves the position at the end, so the stream is rewound and the decoder reads
            // the PNG from its start.
            ms.Seek(0, SeekOrigin.Begin);
            bi.StreamSource = ms;
            bi.EndInit();

            return bi;
        }

        /* Button létrehozása*/
        private Button CreateButton(string name, object content, int column)
        {
            // Name doubles as the result key read in _Button_Click. The column should be 1 to 3 of
            // _ButtonsGrid, which must already exist. The button is returned so callers can give
            // it focus.
            Button b = new Button();
            b.Name = name;
            b.Content = content;
            b.Width = 60;
            b.Height = 30;
            b.Click += new RoutedEventHandler(_Button_Click);
            _ButtonsGrid.Children.Add(b);

            Grid.SetColumn(b, column);
            return b;
        }
        #endregion

        /// <summary>
        /// Blocks until the dialog closes and then reads the result that the click handler or
        /// countdown stored.
        /// </summary>
        public MessageBoxResult ShowDialogMessageBoxStyledWindow()
        {
            this.ShowDialog();
            return _MessageBoxResult;
        }
        /// <summary>
        /// Only closes the window. Both the click handler and the countdown end the dialog here,
        /// and the Show helpers' using blocks call it again after ShowDialog returns.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }
    }

    /// <summary>
    /// Static front ends with text buttons, one per constructor shape. Each builds, positions and
    /// shows one dialog and returns its result.
    /// </summary>
    public sealed class MessageBoxWindow
    {
        public static MessageBoxResult Show(string messageBoxText, Window owner = null)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            using (MessageBoxStyledWindow msg = new MessageBoxStyledWindow(messageBoxText))
            {
                // With an owner, the dialog centers on that window instead of on the screen.
                if (owner != null)
                {
                    msg.Owner = owner;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                // Copies the main window's icon only when a main window exists.
                if (Application.Current.MainWindow != null)
                    msg.Icon = Application.Current.MainWindow.Icon;
                result = msg.ShowDialogMessageBoxStyledWindow();
            }
            return result;
        }

        public static MessageBoxResult Show(string messageBoxText, string title, Window owner = null)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            using (MessageBoxStyledWindow msg = new MessageBoxStyledWindow(messageBoxText, title))
            {
                if (owner != null)
                {
                    msg.Owner = owner;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                if (Application.Current.MainWindow != null)
                    msg.Icon = Application.Current.MainWindow.Icon;
                result = msg.ShowDialogMessageBoxStyledWindow();
            }
            return result;
        }
        public static MessageBoxResult Show(string messageBoxText, string title, MessageBoxButton mbb, Window owner = null)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            using (MessageBoxStyledWindow msg = new MessageBoxStyledWindow(messageBoxText, title, mbb, false))
            {
                if (owner != null)
                {
                    msg.Owner = owner;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                if (Application.Current.MainWindow != null)
                    msg.Icon = Application.Current.MainWindow.Icon;
                result = msg.ShowDialogMessageBoxStyledWindow();
            }
            return result;
        }
        /// <summary>
        /// isImage stays at its default of false here, so buttons show text. MessageBoxImageWindow
        /// is the variant that passes true.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string title, MessageBoxButton mbb, MessageBoxImage mbi, Window owner = null, bool isCountDown = false)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            using (MessageBoxStyledWindow msg = new MessageBoxStyledWindow(messageBoxText, title, mbb, mbi, isCountDown))
            {
                if (owner != null)
                {
                    msg.Owner = owner;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                if (Application.Current.MainWindow != null)
                    msg.Icon = Application.Current.MainWindow.Icon;
                result = msg.ShowDialogMessageBoxStyledWindow();
            }
            return result;
        }
    }


    /// <summary>
    /// Same flow as MessageBoxWindow but with picture buttons loaded from /Images/MessageBox.
    /// </summary>
    public sealed class MessageBoxImageWindow
    {
        public static MessageBoxResult Show(string messageBoxText, string title, MessageBoxButton mbb, Window owner = null)
        {

            MessageBoxResult result = MessageBoxResult.Cancel;
            using (MessageBoxStyledWindow msg = new MessageBoxStyledWindow(messageBoxText, title, mbb, true))
            {
                if (owner != null)
                {
                    msg.Owner = owner;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                if (Application.Current.MainWindow != null)
                    msg.Icon = Application.Current.MainWindow.Icon;
                result = msg.ShowDialogMessageBoxStyledWindow();
            }
            return result;
        }

        public static MessageBoxResult Show(string messageBoxText, string title, MessageBoxButton mbb, MessageBoxImage mbi, Window owner = null, bool isCountDown = false)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            using (MessageBoxStyledWindow msg = new MessageBoxStyledWindow(messageBoxText, title, mbb, mbi, isCountDown, true))
            {
                if (owner != null)
                {
                    msg.Owner = owner;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                if (Application.Current.MainWindow != null)
                    msg.Icon = Application.Current.MainWindow.Icon;
                result = msg.ShowDialogMessageBoxStyledWindow();
            }
            return result;
        }
    }
}
