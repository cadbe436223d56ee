/*
 * Lets a user place measuring-module items on a background image by drag and drop, and keeps the
 * modules that are not placed in a side panel. InitDataSource fills the wrap panel wpItem with
 * every module, sorted by GyariSzam through ODMeroModul. Init then moves the already placed
 * modules onto the canvas cItem. A left click lifts an item into the overlay canvas cDD. Mouse-up
 * drops it on cItem and records its position, or returns it to wpItem if the drop falls outside.
 * GetAllMeroModul collects the modules from both panels for saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Babilon.Display.Controls;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCEditTabloParkolohelyFigyelo.xaml
    /// </summary>
    public partial class UCEditTabloParkolohelyFigyelo : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Device passed to the public constructor and exposed read-only; nothing else in this
        /// control reads it.
        /// </summary>
        private DBDevice _parkolohelyFigyelo = null;

        public DBDevice ParkolohelyFigyelo
        {
            get { return _parkolohelyFigyelo; }
        }

        /// <summary>
        /// Item being dragged; non-null from a click until the matching mouse-up on cDD.
        /// </summary>
        private UCMeroModulItem _actualUCMeroModulItem = null;
        /// <summary>
        /// Items currently placed on cItem; membership decides whether a click or right-click
        /// treats an item as placed or waiting.
        /// </summary>
        private List<UCMeroModulItem> _listUCMeroModulItem = null;

        private static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(BitmapSource), typeof(UCEditTabloParkolohelyFigyelo), new PropertyMetadata(null));

        /// <summary>
        /// Distinct width/height pairs seen so far, offered in the size combo box;
        /// _checkMeroModulMeret keeps duplicates out.
        /// </summary>
        private ObservableCollection<MeroModulMeret> _ocMeroModulMeret = null;
        public ObservableCollection<MeroModulMeret> OCMeroModulMeret
        {
            get { return _ocMeroModulMeret; }
            set
            {
                if (_ocMeroModulMeret != value)
                {

                    _ocMeroModulMeret = value;
                    OnPropertyChanged("OCMeroModulMeret");
                }
            }
        }
        /// <summary>
        /// Unplaced items keyed by GyariSzam; _sort rebuilds wpItem from its ascending key order,
        /// and Add throws if a GyariSzam is already present.
        /// </summary>
        private SortedDictionary<uint, UCMeroModulItem> _odMeroModul = null;
        public SortedDictionary<uint, UCMeroModulItem> ODMeroModul
        {
            get { return _odMeroModul; }
            set
            {
                if (_odMeroModul != value)
                {

                    _odMeroModul = value;
                    OnPropertyChanged("OCMeroModul");
                }
            }

        }

        /// <summary>
        /// The private constructor builds the collections; the public one chains here so they exist
        /// before the device is stored.
        /// </summary>
        private UCEditTabloParkolohelyFigyelo()
        {
            InitializeComponent();
            Loaded += UCEditTabloParkolohelyFigyelo_Loaded;

            _listUCMeroModulItem = new List<UCMeroModulItem>();

            OCMeroModulMeret = new ObservableCollection<MeroModulMeret>();

            ODMeroModul = new SortedDictionary<uint, UCMeroModulItem>();
        }

        public UCEditTabloParkolohelyFigyelo(DBDevice d):
            this()
        {
            _parkolohelyFigyelo = d;
        }

        private void UCEditTabloParkolohelyFigyelo_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Rebuilds the wrap panel from scratch: old handlers are detached first so discarded items
        /// no longer call back. Each module's current size is recorded into the size list before
        /// _initUCMeroModulItem resets its geometry to the unplaced default. Two modules with the
        /// same GyariSzam make the dictionary Add throw.
        /// </summary>
        public void InitDataSource(List<DBMeroModul> listMeroModuls)
        {
            foreach (UCMeroModulItem ucLI in wpItem.Children)
            {
                ucLI.ClickEvent -= ucLI_ClickEvent;
                ucLI.RightClickEvent -= ucLI_RightClickEvent;
            }
            wpItem.Children.Clear();
            ODMeroModul.Clear();

            for (int i = 0; i < listMeroModuls.Count; i++)
            {
                DBMeroModul item = listMeroModuls[i];
                UCMeroModulItem ucLI = new UCMeroModulItem()
                {
                    DataContext = item,
                    Margin = new Thickness(5)
                };
                ucLI.ClickEvent += new UCMeroModulItem.ClickEventHandler(ucLI_ClickEvent);
                ucLI.RightClickEvent += new UCMeroModulItem.RightClickEventHandler(ucLI_RightClickEvent);

                wpItem.Children.Add(ucLI);
                // Insertion order into wpItem does not matter here, because later _sort calls
                // rebuild it from ODMeroModul.
                ODMeroModul.Add(item.GyariSzam, ucLI);

                MeroModulMeret mmm = new MeroModulMeret()
                {
                    Szelesseg = item.ShapeRectangle.Width,
                    Magassag = item.ShapeRectangle.Height
                };
                _checkMeroModulMeret(mmm);

                _initUCMeroModulItem(ucLI);
            }
        }
        
        /// <summary>
        /// Meant to run after InitDataSource. It places each given module on cItem at its stored
        /// ShapeRectangle position. It then finds the wrap-panel item with the same Id and removes
        /// it with its handlers, so a module never appears in both panels.
        /// </summary>
        public void Init(List<DBMeroModul> listMeroModuls)
        {
            foreach (DBMeroModul item in listMeroModuls)
            {
                UCMeroModulItem ucLI = new UCMeroModulItem()
                {
                    DataContext = item,
                    Margin = new Thickness(5)
                };

                ucLI.SetValue(Canvas.LeftProperty, item.ShapeRectangle.X);
                ucLI.SetValue(Canvas.TopProperty, item.ShapeRectangle.Y);

                ucLI.ClickEvent += new UCMeroModulItem.ClickEventHandler(ucLI_ClickEvent);
                ucLI.RightClickEvent += new UCMeroModulItem.RightClickEventHandler(ucLI_RightClickEvent);

                _listUCMeroModulItem.Add(ucLI);
                cItem.Children.Add(ucLI);

                for (int i = 0; i < wpItem.Children.Count; i++)
                {
                    UCMeroModulItem ucLI2 = wpItem.Children[i] as UCMeroModulItem;
                    DBMeroModul mm = ucLI2.DataContext as DBMeroModul;
                    if (mm.Id == item.Id)
                    {
                        ucLI2.ClickEvent -= ucLI_ClickEvent;
                        ucLI2.RightClickEvent -= ucLI_RightClickEvent;

                        wpItem.Children.Remove(ucLI2);
                        ODMeroModul.Remove(mm.GyariSzam);
                        break;
                    }
                }
            }

            _sort();
        }

        /// <summary>
        /// Right-click on a placed item sends it back to the wrap panel; on an unplaced item it
        /// does nothing.
        /// </summary>
        private void ucLI_RightClickEvent(object sender)
        {
            UCMeroModulItem ucLI = sender as UCMeroModulItem;
            DBMeroModul mm = ucLI.DataContext as DBMeroModul;
            if (_listUCMeroModulItem.Contains(ucLI))
            {
                cItem.Children.Remove(ucLI);
                wpItem.Children.Add(ucLI);
                ODMeroModul.Add(mm.GyariSzam, ucLI);

                _listUCMeroModulItem.Remove(ucLI);

                // _setMeret records the number-box size in the size list, then
                // _initUCMeroModulItem overwrites the geometry with the unplaced default.
                _setMeret(ucLI);
                _initUCMeroModulItem(ucLI);

                _sort();
            }
        }
        /// <summary>
        /// Starts a drag from either panel. A placed item stays in _listUCMeroModulItem so the drop
        /// handler can tell where it came from. A waiting item leaves ODMeroModul too, so a later
        /// drop outside can re-add it without a duplicate key.
        /// </summary>
        private void ucLI_ClickEvent(object sender)
        {
            _actualUCMeroModulItem = sender as UCMeroModulItem;
            if (_listUCMeroModulItem.Contains(_actualUCMeroModulItem))
            {
                cItem.Children.Remove(_actualUCMeroModulItem);
            }
            else
            {
                DBMeroModul mm = _actualUCMeroModulItem.DataContext as DBMeroModul;
                wpItem.Children.Remove(_actualUCMeroModulItem);
                ODMeroModul.Remove(mm.GyariSzam);

                _sort();
            }
            _setMeret(_actualUCMeroModulItem);
            _startDD();
        }

        /// <summary>
        /// Applies the width and height from the number boxes to the module's shape and adds that
        /// pair to the size list if it is new.
        /// </summary>
        private void _setMeret(UCMeroModulItem item)
        {
            double width = nbWidth.Value;
            double height = nbHeight.Value;
            
            var mm = item.DataContext as DBMeroModul;
            mm.ShapeRectangle.Width = width;
            mm.ShapeRectangle.Height = height;

            MeroModulMeret mmm = new MeroModulMeret(width, height);
            _checkMeroModulMeret(mmm);
        }

        /// <summary>
        /// Linear scan with IsEqual; for example, adding 60x40 when 60x40 is already listed leaves
        /// the list unchanged.
        /// </summary>
        private void _checkMeroModulMeret(MeroModulMeret mmm)
        {
            bool exist = false;
            foreach (var item in OCMeroModulMeret)
            {
                if (item.IsEqual(mmm))
                {
                    exist = true;
                    break;
                }
            }
            if (!exist) 
                OCMeroModulMeret.Add(mmm);
        }

        /// <summary>
        /// Mouse capture makes cDD receive the move and mouse-up events even when the pointer
        /// leaves it. ZIndex 1 raises the overlay above the other panels while dragging.
        /// </summary>
        private void _startDD()
        {
            cDD.Children.Add(_actualUCMeroModulItem);
            cDD.CaptureMouse();
            cDD.SetValue(Panel.ZIndexProperty, 1);
        }

        private void cDD_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_actualUCMeroModulItem == null)
                    return;

                bool mouseInCanvas = true;

                // Position is taken relative to cItem with strict bounds, so a drop exactly on the
                // edge, or at a negative offset, counts as outside.
                var mousePosition = e.GetPosition(cItem);
                if (mousePosition.X > 0 && mousePosition.X < cItem.ActualWidth && mousePosition.Y > 0 && mousePosition.Y < cItem.ActualHeight)
                {
                    mouseInCanvas = true;
                }
                else
                {
                    mouseInCanvas = false;
                }

                if (_actualUCMeroModulItem != null)
                {
                    cDD.Children.Remove(_actualUCMeroModulItem);
                    if (mouseInCanvas)
                    {
                        cItem.Children.Add(_actualUCMeroModulItem);

                        // Centres the item on the cursor: for a drop at (400, 300) with a 60x40
                        // item, left = 370 and top = 280. These values are stored in
                        // ShapeRectangle in cItem coordinates.
                        double left = mousePosition.X - _actualUCMeroModulItem.ActualWidth / 2;
                        double top = mousePosition.Y - _actualUCMeroModulItem.ActualHeight / 2;

                        _actualUCMeroModulItem.SetValue(Canvas.LeftProperty, left);
                        ((DBMeroModul)_actualUCMeroModulItem.DataContext).ShapeRectangle.X = left;
                        _actualUCMeroModulItem.SetValue(Canvas.TopProperty, top);
                        ((DBMeroModul)_actualUCMeroModulItem.DataContext).ShapeRectangle.Y = top;

                        if (!_listUCMeroModulItem.Contains(_actualUCMeroModulItem))
                        {
                            _listUCMeroModulItem.Add(_actualUCMeroModulItem);
                        }
                    }
                    else
                    {
                        // A drop outside the canvas returns the item to the wrap panel, resets its
                        // geometry and re-sorts the panel, whichever panel it came from.
                        if (_listUCMeroModulItem.Contains(_actualUCMeroModulItem))
                        {
                            _listUCMeroModulItem.Remove(_actualUCMeroModulItem);
                        }
                        wpItem.Children.Add(_actualUCMeroModulItem);
                        DBMeroModul mm = _actualUCMeroModulItem.DataContext as DBMeroModul;
                        ODMeroModul.Add(mm.GyariSzam, _actualUCMeroModulItem);
                        _initUCMeroModulItem(_actualUCMeroModulItem);
                        _sort();

                    }
                    // Clearing the item, releasing capture and lowering the ZIndex end the drag;
                    // they are skipped if an exception is thrown before this point.
                    _actualUCMeroModulItem = null;

                    cDD.ReleaseMouseCapture();
                    cDD.SetValue(Panel.ZIndexProperty, 0);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "cDD_MouseLeftButtonUp", "Hiba a drag and drop befejezésekor!");
            }

        }

        /// <summary>
        /// Only moves the item while the left button is held. Coordinates are relative to cDD, the
        /// sender, and centred the same way as the drop.
        /// </summary>
        private void cDD_MouseMove(object sender, MouseEventArgs e)
        {
            if (_actualUCMeroModulItem != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    _actualUCMeroModulItem.SetValue(Canvas.LeftProperty, e.GetPosition((Canvas)sender).X - _actualUCMeroModulItem.ActualWidth / 2);
                    _actualUCMeroModulItem.SetValue(Canvas.TopProperty, e.GetPosition((Canvas)sender).Y - _actualUCMeroModulItem.ActualHeight / 2);
                }
            }
        }

        /// <summary>
        /// Unplaced default: position (-100, -100) and size 60x40.
        /// </summary>
        private void _initUCMeroModulItem(UCMeroModulItem mmi)
        {
            DBMeroModul mm = mmi.DataContext as DBMeroModul;
            mm.ShapeRectangle.X = -100;
            mm.ShapeRectangle.Y = -100;
            mm.ShapeRectangle.Width = 60;
            mm.ShapeRectangle.Height = 40;
        }

        /// <summary>
        /// Copies the chosen size into the number boxes; the cast to uint truncates, so 60.7
        /// becomes 60.
        /// </summary>
        private void cbMeretValaszto_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MyComboBox mcb = sender as MyComboBox;
            if (mcb == null)
                return;

            MeroModulMeret mmm = mcb.SelectedItem as MeroModulMeret;
            if (mmm == null)
                return;

            nbWidth.Value = (uint)mmm.Szelesseg;
            nbHeight.Value = (uint)mmm.Magassag;
        }

        /// <summary>
        /// Wrap-panel modules come first, in GyariSzam order, then the placed ones in cItem child
        /// order. An item being dragged sits in cDD and is not included.
        /// </summary>
        public List<DBMeroModul> GetAllMeroModul()
        {
            List<DBMeroModul> ret = new List<DBMeroModul>();
            foreach (UCMeroModulItem ucLI in wpItem.Children)
            {
                ret.Add(ucLI.DataContext as DBMeroModul);
            }
            foreach (UCMeroModulItem ucLI in cItem.Children)
            {
                ret.Add(ucLI.DataContext as DBMeroModul);
            }
            return ret;
        }

        /// <summary>
        /// Clears wpItem and re-adds the ODMeroModul values; an item removed from the dictionary
        /// drops out of the panel here.
        /// </summary>
        private void _sort()
        {
            wpItem.Children.Clear();
            foreach (var item in ODMeroModul.Values)
            {
                wpItem.Children.Add(item);
            }
        }

        Bitmap _bitmap = null;
        /// <summary>
        /// Setting the bitmap also refreshes ImageSource with a PNG-converted BitmapSource; null
        /// clears it.
        /// </summary>
        public Bitmap Bitmap
        {
            get { return _bitmap; }
            set
            {
                _bitmap = value;
                if (_bitmap != null)
                {
                    ImageSource = ImageProcessing.ConvertBitmapToBitmapImage(_bitmap, ImageFormat.Png);
                }
                else
                {
                    ImageSource = null;
                }

            }
        }

        private BitmapSource ImageSource
        {
            get { return (BitmapSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private bool _isBackgroundImageChanged = false;

        /// <summary>
        /// Becomes true only after a background image is loaded through the file dialog, and it is
        /// never reset.
        /// </summary>
        public bool IsBackgroundImageChanged
        {
            get { return _isBackgroundImageChanged; }
        }
        /// <summary>
        /// Loads the chosen file, copies it with ImageProcessing.CopyBitmap, and makes the copy the
        /// background. Any failure is logged and shown to the user.
        /// </summary>
        private void bSetBackgroundImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

                ofd.Filter = ImageProcessing.GetImageFormatsToFilter();
                ofd.DefaultExt = ".BMP";

                System.Windows.Forms.DialogResult dr = ofd.ShowDialog();

                if (dr == System.Windows.Forms.DialogResult.OK)
                {
                    Bitmap bm = new Bitmap(ofd.FileName);
                    Bitmap ret = ImageProcessing.CopyBitmap(bm);

                    SetBackground(ret);
                    _isBackgroundImageChanged = true;

                    Program.Logger.AddLog(TalsaTix.Log.LogLevel.Debug, "Kép megnyitás sikeres");
                }


            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bSetBackgroundImage_Click", "Hiba a háttérkép beállításakor", null);
            }
        }

        /// <summary>
        /// Returns placed modules whose X exceeds the bitmap width or whose Y exceeds its height.
        /// For example, X = 1100 on a 1024-wide image is sent back. Removals are collected first,
        /// because removing from _listUCMeroModulItem while enumerating it throws. A null Bitmap
        /// throws and ends in the message box.
        /// </summary>
        private void bResetMeroModulsPosition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<UCMeroModulItem> listRemove = new List<UCMeroModulItem>();
                foreach (UCMeroModulItem ucLI in _listUCMeroModulItem)
                {
                    DBMeroModul mm = ucLI.DataContext as DBMeroModul;
                    if (mm.ShapeRectangle.X > Bitmap.Width || mm.ShapeRectangle.Y > Bitmap.Height)
                    {
                        _removeUCMeroModulItem(ucLI);
                        listRemove.Add(ucLI);
                    }
                }
                foreach (UCMeroModulItem ucLI in listRemove)
                {
                    _listUCMeroModulItem.Remove(ucLI);
                }

                _sort();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bResetMeroModulsPosition_Click", "Hiba a képen kívüli mérő modulok levételekor", null);
            }
        }
        /// <summary>
        /// Does not touch _listUCMeroModulItem; the caller removes the item from that list.
        /// </summary>
        private void _removeUCMeroModulItem(UCMeroModulItem item)
        {
            _initUCMeroModulItem(item);
            cItem.Children.Remove(item);
            wpItem.Children.Add(item);
            ODMeroModul.Add((item.DataContext as DBMeroModul).GyariSzam, item);
        }

        /// <summary>
        /// Sizes cItem to the image's pixel dimensions so drop coordinates map one-to-one onto the
        /// bitmap.
        /// </summary>
        public void SetBackground(Bitmap bitmap)
        {
            cItem.Width = bitmap.Width;
            cItem.Height = bitmap.Height;

            Bitmap = bitmap;
        }

        /// <summary>
        /// Steps the scale slider down by 0.2 unless it is already at its minimum. The slider
        /// coerces an overshoot, so 0.3 with a minimum of 0.2 ends at 0.2.
        /// </summary>
        private void bZoomOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var slider = sScale;

                var sliderValueActual = slider.Value;

                var sliderMinValue = slider.Minimum;

                if (sliderValueActual == sliderMinValue)
                    return;


                var sliderStep = (0.2);

                slider.Value -= sliderStep;

            }
            catch (Exception ex)
            {
                Program.LogException(ex, "bZoomOut_Click", "Hiba a kicsinyításkor");
            }
        }

        /// <summary>
        /// Mirror of zoom-out: raises the slider by 0.2 unless it is at the maximum, and any
        /// overshoot is coerced to the maximum.
        /// </summary>
        private void bZoomIn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var slider = sScale;

                var sliderValueActual = slider.Value;

                var sliderMaxValue = slider.Maximum;

                if (sliderValueActual == sliderMaxValue)
                    return;


                var sliderStep = (0.2);

                slider.Value += sliderStep;

            }
            catch (Exception ex)
            {
                Program.LogException(ex, "bZoomIn_Click", "Hiba a nagyításkor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
