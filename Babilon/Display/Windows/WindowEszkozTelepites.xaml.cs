/*
 * Manages a window that lists device installations grouped by channel. Each CsatornaTelepites gets
 * a TabItem in tcDevices with a hidden header and a UCEszkozTelepitesBase as content. It also gets
 * a clickable MyBorder in spEszkozCsoportok that shows its info item. Clicking a border highlights
 * it and selects the tab at the same index, so tabs and borders are added and removed together to
 * keep both lists in step. Dictionaries keyed by CsatornaId track each channel's tab, control,
 * channel object and border, while device installations are kept once per Eszkoz.Id and pushed to
 * every tab. The two combo boxes drive a sort that is applied to each tab's collection view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

using TalsaTix.DatabaseManager.Entities;
using Elvelor.Display;

namespace Babilon.Display.Windows
{
    public partial class WindowEszkozTelepites : TalsaTix.WPF.Controls.MyScaleWindow
    {
        /// <summary>
        /// Tabs keyed by CsatornaId; they share their keys with the content control, channel and
        /// border dictionaries.
        /// </summary>
        private Dictionary<int, TabItem> _listTabItem;
        private Dictionary<int, UCEszkozTelepitesBase> _listUCEszkozTelepites;
        /// <summary>
        /// RefreshUCCsatornaTelepites checks this dictionary's keys to choose between creating a
        /// new channel tab and refreshing the stored channel instance.
        /// </summary>
        private TalsaTix.Classes.ObservableDictionary<int, CsatornaTelepites> ODCsatornaTelepites;
        /// <summary>
        /// Holds one EszkozTelepites per Eszkoz.Id. Later updates are copied into the stored
        /// instance, so every tab keeps a reference to the same object.
        /// </summary>
        private Dictionary<UInt32, EszkozTelepites> _listEszkozTelepites;
        private Dictionary<int, TalsaTix.WPF.Controls.MyBorder> _dictSajatBorder;
        /// <summary>
        /// The currently highlighted border; it stays null until the first selection.
        /// </summary>
        private Border _selectedBorder;

        public WindowEszkozTelepites()
        {
            this.DesiredWidth = 1280.0;
            this.DesiredHeight = 720.0;
            this.InitSize();

            this.InitializeComponent();

            this.Title = "Eszköz telepítés";

            this._listTabItem = new Dictionary<int, TabItem>();
            this._listUCEszkozTelepites = new Dictionary<int, UCEszkozTelepitesBase>();
            this.ODCsatornaTelepites = new TalsaTix.Classes.ObservableDictionary<int, CsatornaTelepites>();
            this._listEszkozTelepites = new Dictionary<uint, EszkozTelepites>();
            this._dictSajatBorder = new Dictionary<int, TalsaTix.WPF.Controls.MyBorder>();

            // The Loaded and Closed handlers each detach themselves, so each runs at most once per
            // window.
            this.Loaded += WindowEszkozTelepites_Loaded;
            this.Closed += WindowEszkozTelepites_Closed;
        }

        void WindowEszkozTelepites_Closed(object sender, EventArgs e)
        {
            this.Closed -= WindowEszkozTelepites_Closed;

            // Detaches the combo box handlers that the Loaded handler attached.
            cbSort.SelectionChanged -= cbSort_SelectionChanged;
            cbDirection.SelectionChanged -= cbDirection_SelectionChanged;
        }

        void WindowEszkozTelepites_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= WindowEszkozTelepites_Loaded;

            DBCsatornaProvider.Instance.GetOsszesCsatorna();

            // The sort handlers are attached only after load, so selection changes raised while
            // the XAML initialises do not trigger sorting. _sortAll then applies the current
            // choices to the tabs already present.
            cbSort.SelectionChanged += cbSort_SelectionChanged;
            cbDirection.SelectionChanged += cbDirection_SelectionChanged;
            this._sortAll();
        }

        /// <summary>
        /// Uses cst.CsatornaId as the key. A new id gets a tab, a sorted content control and a
        /// selection border. A known id does not throw on Add; instead its stored instance is
        /// refreshed from cst.
        /// </summary>
        public void RefreshUCCsatornaTelepites(CsatornaTelepites cst)
        {
            if (!ODCsatornaTelepites.ContainsKey(cst.CsatornaId))
            {
                // tabitem létrehozása
                TabItem tabitem = new TabItem();
                // The tab header is hidden; tabs are switched only through the borders in
                // spEszkozCsoportok, matched by index.
                tabitem.Visibility = System.Windows.Visibility.Hidden;
                tabitem.Background = Brushes.Transparent;
                tabitem.BorderThickness = new Thickness(0.0);

                // tartalom létrehozása
                UCEszkozTelepitesBase uctab = new UCEszkozTelepitesBase(cst) { Margin = new Thickness(2) };

                tabitem.Content = uctab;

                // sorter létrehozása
                this._sort(uctab.ODEszkozTelepites.OC);

                // tabitem hozzáadása
                tcDevices.Items.Add(tabitem);
                _listTabItem.Add(cst.CsatornaId, tabitem);
                _listUCEszkozTelepites.Add(cst.CsatornaId, uctab);
                ODCsatornaTelepites.Add(cst.CsatornaId, cst);

                // border hozzáadása
                this.AddDeviceBorder(cst);

                // Count is 1 only right after the first border is added, so the first channel gets
                // selected automatically. The handler receives null event args, which it never
                // reads.
                if (this._dictSajatBorder.Count == 1)
                    b_PreviewMouseLeftButtonDown(this._dictSajatBorder[cst.CsatornaId], null);
            }
            else
            {
                // ha már létezik csak frissíteni kell
                ODCsatornaTelepites[cst.CsatornaId].Refresh(cst);
            }
        }

        /// <summary>
        /// If the id is unknown, the indexer throws at the first lookup. The exception is logged
        /// and nothing is removed, the border included.
        /// </summary>
        public void RemoveUCCsatornaTelepites(CsatornaTelepites cst)
        {
            try
            {
                this.tcDevices.Items.Remove(_listTabItem[cst.CsatornaId]);
                this._listTabItem.Remove(cst.CsatornaId);
                this._listUCEszkozTelepites.Remove(cst.CsatornaId);
                this.ODCsatornaTelepites.Remove(cst.CsatornaId);

                RemoveDeviceBorder(cst);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCFormDevices", "RemoveUCEszkozTelepites");
            }
        }

        /// <summary>
        /// A second call with the same Eszkoz.Id does not replace the stored object; it refreshes
        /// it from et. Every control then receives the stored object rather than et.
        /// </summary>
        public void RefreshEszkozTelepites(EszkozTelepites et)
        {
            //  ha még nem létezik ez az eszköztelepítés, akkor hozzáadjuk, különben frissítjük
            if (!this._listEszkozTelepites.ContainsKey(et.Eszkoz.Id))
                this._listEszkozTelepites.Add(et.Eszkoz.Id, et);
            else
                this._listEszkozTelepites[et.Eszkoz.Id].Refresh(et);

            // eszköztelepítések referenciáját frissítjük ily szépen
            foreach (UCEszkozTelepitesBase ucet in this._listUCEszkozTelepites.Values)
            {
                // Every tab's control receives the installation, whichever channel it belongs to.
                ucet.RefresEszkozTelepites(this._listEszkozTelepites[et.Eszkoz.Id]);
            }
        }

        #region bordereztaris
        /// <summary>
        /// Creates a transparent border, 5 wide with rounded corners, for cst and registers it
        /// under cst.CsatornaId. Its index in spEszkozCsoportok matches the tab index because
        /// RefreshUCCsatornaTelepites adds the tab and then the border, in the same order.
        /// Exceptions are logged.
        /// </summary>
        public void AddDeviceBorder(CsatornaTelepites cst)
        {
            try
            {
                TalsaTix.WPF.Controls.MyBorder border = new TalsaTix.WPF.Controls.MyBorder()
                {
                    BorderThickness = new Thickness(5),
                    CornerRadius = new CornerRadius(10),
                    BorderBrush = Brushes.Transparent
                };

                // handlerek felkoncolása
                border.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(b_PreviewMouseLeftButtonDown);

                // tag bind
                Binding bind = new Binding();
                // A binding with a Source and no Path yields cst itself, so Tag holds the channel
                // object.
                bind.Source = cst;
                border.SetBinding(FrameworkElement.TagProperty, bind);

                UCCsatornaTelepitesInfoItem uccin = new UCCsatornaTelepitesInfoItem(cst) { Margin = new Thickness(2) };

                // tag bind binding
                uccin.SetBinding(TalsaTix.WPF.Controls.MyScaleUserControl.DataContextProperty, bind);

                border.Child = uccin;

                // hozzáadás
                this.spEszkozCsoportok.Items.Add(border);
                this._dictSajatBorder.Add(cst.CsatornaId, border);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCFormDevices", string.Format("AddDeviceBorder >> HIBA:{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Removes the white highlight from the previous border, paints the clicked one white and
        /// selects the tab at the border's index. For example, clicking the third border selects
        /// tab index 2. A sender that is not a Border is ignored.
        /// </summary>
        private void b_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Border _border = sender as Border;
                if (_border == null)
                    return;

                if (this._selectedBorder != null)
                {
                    this._selectedBorder.BorderBrush = Brushes.Transparent;
                }

                _border.BorderBrush = Brushes.White;
                this._selectedBorder = _border;

                // If the border is not in the list, IndexOf returns -1, which leaves no tab
                // selected.
                tcDevices.SelectedIndex = this.spEszkozCsoportok.Items.IndexOf(_border);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "border_PreviewMouseLeftButtonDown", "Hiba a csatorna választás eseményben");
            }
        }

        /// <summary>
        /// A missing id throws KeyNotFoundException on the first lookup; the exception is logged
        /// and both collections stay unchanged.
        /// </summary>
        public void RemoveDeviceBorder(CsatornaTelepites cst)
        {
            try
            {
                // A new delegate for the same method and target compares equal, so this detaches
                // the handler added in AddDeviceBorder.
                this._dictSajatBorder[cst.CsatornaId].PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(b_PreviewMouseLeftButtonDown);
                this.spEszkozCsoportok.Items.Remove(this._dictSajatBorder[cst.CsatornaId]);
                this._dictSajatBorder.Remove(cst.CsatornaId);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "MainWindow", string.Format("RemoveDeviceBorder >> HIBA:{0}", ex.ToString()));
            }
        }
        #endregion

        #region menüsáv gombok

        private void bScrollLeft_Click(object sender, RoutedEventArgs e)
        {
            // Scrolls the channel strip 160 units per click; ScrollViewer keeps the offset within
            // its scrollable range.
            this.svEszkozCsoportok.ScrollToHorizontalOffset(this.svEszkozCsoportok.HorizontalOffset - 160.0);
        }

        private void bScrollRight_Click(object sender, RoutedEventArgs e)
        {
            this.svEszkozCsoportok.ScrollToHorizontalOffset(this.svEszkozCsoportok.HorizontalOffset + 160.0);
        }

        private void bCollapseHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only Visible counts as shown; any other state leads to the show branch.
                if (this.gHeader.Visibility == System.Windows.Visibility.Visible)
                {
                    this.HideEszkozCsoportokMenu();
                }
                else
                {
                    this.ShowEszkozCsoportokMenu();
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "bCollapseHeader_Click", "Hiba a fejléc sor megjelenítő gomb eseményében");
            }
        }

        public void ShowEszkozCsoportokMenu()
        {
            this.gHeader.Visibility = System.Windows.Visibility.Visible;
            this.bShowHideHeader.ToolTip = "Eszköz csoportok menü elrejtése";
            // The tooltip and button template switch together; FindResource throws if the named
            // template is missing, and the click handler logs that.
            this.bShowHideHeader.Template = (ControlTemplate)this.FindResource("HideMenuTemplate");
        }

        public void HideEszkozCsoportokMenu()
        {
            // Hidden, not Collapsed, so the header keeps its layout space.
            this.gHeader.Visibility = System.Windows.Visibility.Hidden;
            this.bShowHideHeader.ToolTip = "Eszköz csoportok menü megjelenítése";
            this.bShowHideHeader.Template = (ControlTemplate)this.FindResource("ShowMenuTemplate");
        }
        #endregion

        #region rendezés
        /// <summary>
        /// Re-sorts every tab whose content is a UCEszkozTelepitesBase; tabs with any other content
        /// are skipped.
        /// </summary>
        private void _sortAll()
        {
            try
            {
                foreach (TabItem item in this.tcDevices.Items)
                {
                    if (item.Content is UCEszkozTelepitesBase)
                        this._sort((item.Content as UCEszkozTelepitesBase).ODEszkozTelepites.OC);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_sortAll", "Hiba a rendezés során!");
            }
        }

        /// <summary>
        /// Replaces any sort on oc's default collection view with a single SortDescription. The
        /// default view is shared by bindings to the same collection, so the order shows in every
        /// control bound directly to oc.
        /// </summary>
        private void _sort(ObservableCollection<EszkozTelepites> oc)
        {
            try
            {
                // kötéshez
                System.ComponentModel.ICollectionView icv = System.Windows.Data.CollectionViewSource.GetDefaultView(oc);

                if (icv.SortDescriptions.Count > 0)
                {
                    icv.SortDescriptions.Clear();
                }

                string propName = "";

                // Index 0 sorts by Eszkoz.GyariSzam. Any other index, including -1 when nothing is
                // selected, sorts by Eszkoz.Nev.
                if (this.cbSort.SelectedIndex == 0)
                    propName = "Eszkoz.GyariSzam";
                else
                    propName = "Eszkoz.Nev";

                // Index 0 sorts ascending; any other index, -1 included, sorts descending.
                if (this.cbDirection.SelectedIndex == 0)
                    icv.SortDescriptions.Add(new System.ComponentModel.SortDescription(propName, System.ComponentModel.ListSortDirection.Ascending));
                else
                    icv.SortDescriptions.Add(new System.ComponentModel.SortDescription(propName, System.ComponentModel.ListSortDirection.Descending));
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "_sort", "Hiba a rendezés során!");
            }
        }
        #endregion

        /// <summary>
        /// A change in either combo box re-sorts all tabs.
        /// </summary>
        private void cbSort_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this._sortAll();
        }

        private void cbDirection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this._sortAll();
        }


    }
}
