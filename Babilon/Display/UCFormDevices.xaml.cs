/*
 * Hosts a strip of clickable group borders (spEszkozCsoportok) that drives a tab control
 * (tcDevices) whose tabs hold DeviceInformation collections. Own device groups get a tab through
 * AddUCDeviceInfoItemSajat and a strip entry through AddDeviceBorder, each tracked by group Id in
 * its own dictionary and taken out by the matching Remove method. Clicking a border restores the
 * colours of the previous selection, highlights the new one and maps its position in the strip to
 * a tab index. The two combo boxes re-sort every tab's collection whenever either selection
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

using Babilon.Display.Controls;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCFormDevices.xaml
    /// </summary>
    public partial class UCFormDevices : TalsaTix.WPF.Controls.UCForm
    {
        /// <summary>
        /// One tab per own group Id, kept so the tab can be found again when that group is removed.
        /// </summary>
        Dictionary<int, TabItem> _listTabItem;
        /// <summary>
        /// Each own group adds two items to spEszkozCsoportok, an image and then a border; both are
        /// kept by Id so RemoveDeviceBorder can take both out and detach the click handler.
        /// </summary>
        Dictionary<int, UIElement> _dictSajatImage;
        Dictionary<int, MyBorder> _dictSajatBorder;
        /// <summary>
        /// Border currently drawn as selected, null until the first click; the click handler uses
        /// it to restore that border's normal look.
        /// </summary>
        Border _selectedBorder;

        public UCFormDevices() : base() 
        {
            InitializeComponent();
            _listTabItem = new Dictionary<int, TabItem>();
            _dictSajatBorder = new Dictionary<int, MyBorder>();
            _dictSajatImage = new Dictionary<int, System.Windows.UIElement>();
            this.Loaded += UCFormDevices_Loaded;
        }

        #region Rendezés

        void UCFormDevices_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, so unsubscribing
            // makes the hookup and the first sort run once; hooking the combo boxes here keeps
            // selection changes made before the first load from triggering a sort.
            this.Loaded -= UCFormDevices_Loaded;

            cbSort.SelectionChanged += cbSort_SelectionChanged;
            cbDirection.SelectionChanged += cbDirection_SelectionChanged;
            _sortAll();
        }
        #endregion

        #region UCDeviceInfoItem
        public UCDeviceInfoSajat AddUCDeviceInfoItemSajat(DBSajatEszkozCsoport eszkozCsoport)
        {
            TabItem temp = new TabItem();
            // Collapsing hides the tab header, so this tab is reached only by setting
            // tcDevices.SelectedIndex from the border strip.
            temp.Visibility = Visibility.Collapsed;
            temp.Header = eszkozCsoport.Nev;
            UCDeviceInfoSajat tempUC = new UCDeviceInfoSajat(eszkozCsoport) { Margin = new Thickness(2) };
            temp.Content = tempUC;
            // The tab is added to tcDevices before the dictionary entry, so a duplicate Id throws
            // ArgumentException with the new tab already in the control.
            tcDevices.Items.Add(temp);
            _listTabItem.Add(eszkozCsoport.Id, temp);
            return tempUC;
        }

        public void RemoveUCDeviceInfoItemSajat(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                // An Id with no tab makes the indexer throw KeyNotFoundException, which is logged
                // and leaves both collections unchanged.
                tcDevices.Items.Remove(_listTabItem[eszkozCsoport.Id]);
                _listTabItem.Remove(eszkozCsoport.Id);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCFormDevices", "RemoveUCDeviceInfoItemSajat");
            }
        }

        public void RemoveUCDeviceInfoItemSajat(DBFelhasznalo felhasznalo)
        {
            try
            {
                // Each call below catches its own errors, so a group without a tab is logged and
                // the loop goes on with the rest.
                foreach (DBSajatEszkozCsoport value in felhasznalo.ListEszkozCsoport.Values)
                { RemoveUCDeviceInfoItemSajat(value); }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCFormDevices", "RemoveUCDeviceInfoItemSajat");
            }
        }

        #endregion

        #region UI Events

        public void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border b = sender as Border;
                if (b == null) return;

                // Resets the previous border to the unselected look: grey outline, white text and
                // a background chosen by its Tag, which for own groups is bound to the group name.
                if (_selectedBorder != null)
                {
                    _selectedBorder.BorderBrush = Brushes.DarkGray;
                    _selectedBorder.Background = this.FindResource("DeviceGroupBrush") as Brush;

                    // The casts need every border child to be a MyStackPanel holding only MyLabel
                    // items, as AddDeviceBorder builds them; any other content throws
                    // InvalidCastException, which is caught and logged.
                    foreach (UIElement item in ((MyStackPanel)_selectedBorder.Child).Children)
                    {
                        ((MyLabel)item).Foreground = Brushes.White;
                    }
                    // Only borders whose Tag is "Offline", "Online" or "Hibát jelez" get a status
                    // colour; any other Tag keeps the DeviceGroupBrush set above.
                    if (_selectedBorder.Tag.ToString() == "Offline")
                    {
                        _selectedBorder.Background = this.FindResource("GreyBrush") as Brush;
                    }
                    else if (_selectedBorder.Tag.ToString() == "Online")
                    {
                        _selectedBorder.Background = this.FindResource("GreenBrush") as Brush;
                    }
                    else if (_selectedBorder.Tag.ToString() == "Hibát jelez")
                    {
                        _selectedBorder.Background = this.FindResource("RedBrush") as Brush;
                    }
                }

                b.BorderBrush = Brushes.White;

                foreach (UIElement item in ((MyStackPanel)b.Child).Children)
                {
                    ((MyLabel)item).Foreground = Brushes.Black;
                }

                b.Background = this.FindResource("TabItemHeaderSelectedBrush") as Brush;
                _selectedBorder = b;

                // Integer division turns the border's position into a tab index because each group
                // takes two items, image then border, as AddDeviceBorder adds them: with items
                // image, border, image, border, the second border sits at index 3 and 3 / 2
                // selects tab 1.
                tcDevices.SelectedIndex = spEszkozCsoportok.Items.IndexOf(b) / 2;

                // The Tag text becomes part of the form title; for own groups this is the group
                // name.
                Title = String.Format("Eszközök - {0}", b.Tag as String);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "border_PreviewMouseLeftButtonDown", "Hiba az eszköz csoport kattintás eseményben");
            }
        }

        void bScrollLeft_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls the group strip left by 160 device-independent units per click; the right
            // button adds the same amount.
            svEszkozCsoportok.ScrollToHorizontalOffset(svEszkozCsoportok.HorizontalOffset - 160);
        }

        void bScrollRight_Click(object sender, RoutedEventArgs e)
        {
            svEszkozCsoportok.ScrollToHorizontalOffset(svEszkozCsoportok.HorizontalOffset + 160);
        }

        void bCollapseHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gHeader.Visibility == Visibility.Visible)
                {
                    HideEszkozCsoportokMenu();
                }
                else
                {
                    ShowEszkozCsoportokMenu();
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "bCollapseHeader_Click", "Hiba a fejléc sor megjelenítő gomb eseményében");
            }
        }

        public void ShowEszkozCsoportokMenu()
        {
            gHeader.Visibility = Visibility.Visible;
            bShowHideHeader.ToolTip = "Eszköz csoportok menü elrejtése";
            bShowHideHeader.Template = (ControlTemplate)this.FindResource("HideMenuTemplate");
            DBFelhasznaloBeallitasok.SettingsUI.IsEszkozCsoportokMenuOpened = true;
        }

        public void HideEszkozCsoportokMenu()
        {
            gHeader.Visibility = Visibility.Collapsed;
            bShowHideHeader.ToolTip = "Eszköz csoportok menü megjelenítése";
            bShowHideHeader.Template = (ControlTemplate)this.FindResource("ShowMenuTemplate");
            DBFelhasznaloBeallitasok.SettingsUI.IsEszkozCsoportokMenuOpened = false;
        }

        #endregion

        #region Rendezés

        void _sortAll()
        {
            try
            {
                // minden saját és alapértelmezett TabItem content UcDeviceInfoItem rendezése
                foreach (TabItem f in tcDevices.Items)
                {
                    // Tabs whose content is not an IDeviceInfoControl are skipped.
                    if (f.Content is IDeviceInfoControl)
                        _sort((f.Content as IDeviceInfoControl).ODDeviceInformation.OC);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_sortAll", "Hiba a rendezés során!");
            }
        }

        void _sort(System.Collections.ObjectModel.ObservableCollection<DeviceInformation> oc)
        {
            try
            {
                // GetDefaultView returns the one default view for the collection, so the sort
                // applies to every control bound to that collection without a view of its own.
                ICollectionView view = CollectionViewSource.GetDefaultView(oc);
                // Existing descriptions are cleared so a single key sorts; without this each
                // change would add another, secondary key.
                if (view.SortDescriptions.Count > 0)
                {
                    view.SortDescriptions.Clear();
                }
                string sortBy = "";
                // Index 0 sorts by DBDevice.GyariSzam and any other index, including -1 when
                // nothing is selected, by DBDevice.Nev; the dotted path reads through each item's
                // DBDevice property. Direction works the same way: index 0 is ascending, anything
                // else descending.
                if (cbSort.SelectedIndex == 0)
                    sortBy = "DBDevice.GyariSzam";
                else
                    sortBy = "DBDevice.Nev";

                if (cbDirection.SelectedIndex == 0)
                    view.SortDescriptions.Add(new SortDescription(sortBy, ListSortDirection.Ascending));
                else
                    view.SortDescriptions.Add(new SortDescription(sortBy, ListSortDirection.Descending));
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_sort", "Hiba a rendezés során!");
            }
        }

        void cbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _sortAll();
        }

        void cbDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _sortAll();
        }

        public void MIDevices_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            string name = mi.Name;
            // Maps each menu item's name to one of the fixed group borders and reuses the click
            // handler, passing null event arguments, which that handler never reads; an unmatched
            // name does nothing.
            switch (name)
            {
                case "miDevicesAll":
                    {
                        border_PreviewMouseLeftButtonDown(bOsszes, null); break;
                    }
                case "miDevicesOnline":
                    {
                        border_PreviewMouseLeftButtonDown(bOnline, null); break;
                    }
                case "miDevicesOffline":
                    {
                        border_PreviewMouseLeftButtonDown(bOffline, null); break;
                    }
                case "miDevicesError":
                    {
                        border_PreviewMouseLeftButtonDown(bError, null); break;
                    }
                case "miDevicesDataGrid":
                    {
                        border_PreviewMouseLeftButtonDown(bDataGrid, null); break;
                    }
                case "miDevicesMap":
                    {
                        border_PreviewMouseLeftButtonDown(bMap, null); break;
                    }
            }
        }

        public void MIDevicesSajat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                // The menu item's Tag must hold the group Id as a boxed int; another type or an Id
                // without a border throws, and the exception is logged.
                int id = (int)mi.Tag;
                border_PreviewMouseLeftButtonDown(_dictSajatBorder[id], null);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "miDevicesSajat_Click", "Hiba a saját eszköz csoport kiválasztásakor!");
            }
        }
        #endregion

        public void AddDeviceBorder(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                // The image goes in first and the border right after it, giving the image-border
                // pairs that the click handler's index division depends on.
                MyImage image = new MyImage();
                spEszkozCsoportok.Items.Add(image);
                _dictSajatImage.Add(eszkozCsoport.Id, image);

                MyBorder border = new MyBorder();
                border.PreviewMouseLeftButtonDown += border_PreviewMouseLeftButtonDown;
                border.Background = this.FindResource("DeviceGroupBrush") as LinearGradientBrush;

                // One binding to the group's Nev feeds both the border Tag, read by the click
                // handler for colour and title, and the label text.
                Binding binding = new Binding("Nev");
                binding.Source = eszkozCsoport;
                border.SetBinding(FrameworkElement.TagProperty, binding);

                MyStackPanel stackPanel = new MyStackPanel();

                MyLabel label = new MyLabel();
                label.SetBinding(ContentControl.ContentProperty, binding);

                stackPanel.Children.Add(label);
                border.Child = stackPanel;
                spEszkozCsoportok.Items.Add(border);
                _dictSajatBorder.Add(eszkozCsoport.Id, border);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCFormDevices", string.Format("AddDeviceBorder >> HIBA:{0}", ex.ToString()));
            }
        }

        public void RemoveDeviceBorder(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                // Image and border are removed, and the handler detached, in that order; an Id
                // missing from _dictSajatImage throws at this first lookup before anything is
                // removed, and the exception is logged.
                spEszkozCsoportok.Items.Remove(_dictSajatImage[eszkozCsoport.Id]);
                _dictSajatImage.Remove(eszkozCsoport.Id);
                _dictSajatBorder[eszkozCsoport.Id].PreviewMouseLeftButtonDown -= border_PreviewMouseLeftButtonDown;
                spEszkozCsoportok.Items.Remove(_dictSajatBorder[eszkozCsoport.Id]);
                _dictSajatBorder.Remove(eszkozCsoport.Id);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "MainWindow", string.Format("RemoveDeviceBorder >> HIBA:{0}", ex.ToString()));
            }
        }
    }
}
