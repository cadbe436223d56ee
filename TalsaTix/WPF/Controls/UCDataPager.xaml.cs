/*
 * Pager control that splits ItemsCount items into pages of ItemPerSeat items and keeps the current
 * 1-based page in Index. Changing ItemsCount or ItemPerSeat recomputes MaxPages, whose callback
 * refills the page-number combo box cbSeat and returns to page 1 if Index is now out of range.
 * Every change of Index raises the bubbling IndexChanged event, which consumers use to reload
 * their data. A page-size combo box sets the items per page, including a show-all entry that puts
 * every item on one page, capped by MaxItemCount.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalsaTix.WPF.Controls
{
    public partial class UCDataPager : UserControl
    {
        /// <summary>
        /// Registered with the plain EventHandler type; handlers receive RoutedEventArgs as the
        /// argument.
        /// </summary>
        public static readonly RoutedEvent IndexChangedEventHandler = EventManager.RegisterRoutedEvent("IndexChanged", RoutingStrategy.Bubble, typeof(EventHandler), typeof(UCDataPager));

        public event EventHandler IndexChanged
        {
            add { this.AddHandler(IndexChangedEventHandler, value); }
            remove { this.RemoveHandler(IndexChangedEventHandler, value); }
        }

        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(UCDataPager), new PropertyMetadata(1, index_OnPropertyChanged));
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            private set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when Index actually changes, so assigning its current value raises
        /// no event.
        /// </summary>
        private static void index_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDataPager ucPager = d as UCDataPager;
            ucPager.RaiseEvent(new RoutedEventArgs(IndexChangedEventHandler));
        }

        public static readonly DependencyProperty MaxPagesProperty = DependencyProperty.Register("MaxPages", typeof(int), typeof(UCDataPager), new PropertyMetadata(5, maxPages_OnPropertyChanged));
        public int MaxPages
        {
            get { return (int)GetValue(MaxPagesProperty); }
            private set { SetValue(MaxPagesProperty, value); }
        }

        private static void maxPages_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDataPager ucPager = (UCDataPager)d;
            int newVal = (int)e.NewValue;
            ucPager.cbSeat.Items.Clear();
            for (int i = 0; i < newVal; i++)
            {
                ucPager.cbSeat.Items.Add(i + 1);
            }
            // Selecting the item that matches Index also fires cbSeat_SelectionChanged, which
            // writes the same value back to Index.
            ucPager.cbSeat.SelectedItem = ucPager.Index;

            // Reducing the page count below the current page, for example Index 5 with 3 pages,
            // jumps back to page 1.
            if (ucPager.Index > newVal)
                ucPager.GoFirstPage();
        }

        public static readonly DependencyProperty ItemPerSeatProperty = DependencyProperty.Register("ItemPerSeat", typeof(int), typeof(UCDataPager), new PropertyMetadata(1000, itemPerSeat_OnPropertyChanged));
        public int ItemPerSeat
        {
            get { return (int)GetValue(ItemPerSeatProperty); }
            set { SetValue(ItemPerSeatProperty, value); }
        }

        private static void itemPerSeat_OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDataPager ucPager = (UCDataPager)d;
            int newVal = (int)e.NewValue;
            int itemsCount = ucPager.ItemsCount;
            ucPager.MaxPages = calculateMaxPages(itemsCount, newVal);
        }

        public static readonly DependencyProperty ItemsCountProperty = DependencyProperty.Register("ItemsCount", typeof(int), typeof(UCDataPager), new PropertyMetadata(100, itemsCount_onPropertyChanged));
        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }

        private static void itemsCount_onPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCDataPager ucPager = (UCDataPager)d;
            int newVal = (int)e.NewValue;
            // In show-all mode the page size follows the item count, so everything stays on one
            // page. That assignment already recomputes MaxPages through its own callback.
            if (ucPager.IsShowAll)
                 ucPager.ItemPerSeat = newVal;
            int itemPerSeat = ucPager.ItemPerSeat;
            ucPager.MaxPages = calculateMaxPages(newVal, itemPerSeat);
        }

        public static readonly DependencyProperty LabelsForegroundProperty = DependencyProperty.Register("LabelsForeground", typeof(Brush), typeof(UCDataPager), new PropertyMetadata(Brushes.Black));
        public Brush LabelsForeground
        {
            get { return (Brush)GetValue(LabelsForegroundProperty); }
            set { SetValue(LabelsForegroundProperty, value); }
        }
        
        /// <summary>
        /// Set only by the page-size combo box when its show-all entry is chosen.
        /// </summary>
        public bool IsShowAll
        {
            get;
            private set;
        }

        public int MaxItemCount
        {
            get;
            set;
        }

        public UCDataPager()
            : base()
        {
            InitializeComponent();
            // Upper limit for the show-all entry; a larger ItemsCount is refused there.
            MaxItemCount = 10000000;
        }

        public void GoFirstPage()
        {
            Index = 1;
        }

        public void GoPreviewPage()
        {
            // Previous and next stop at the ends of the range 1..MaxPages.
            if (Index > 1)
                Index--;
        }

        public void GoNextPage()
        {
            if (Index < MaxPages)
                Index++;
        }

        public void GoLastPage()
        {
            Index = MaxPages;
        }

        private void backBack_OnClick(object sender, RoutedEventArgs e)
        {
            GoFirstPage();
        }

        private void back_OnClick(object sender, RoutedEventArgs e)
        {
            GoPreviewPage();
        }

        private void next_OnClick(object sender, RoutedEventArgs e)
        {
            GoNextPage();
        }

        private void nextNext_OnClick(object sender, RoutedEventArgs e)
        {
            GoLastPage();
        }     

        /// <summary>
        /// Ceiling division with a minimum of one page. For 2500 items at 1000 per page, the count
        /// goes 1500, 500, -500, giving 3. Zero items still give 1 page, because the loop body runs
        /// once.
        /// </summary>
        private static int calculateMaxPages(int itemsCount, int itemPerSeat)
        {
            int n = 0;
            do
            {
                n++;
                itemsCount -= itemPerSeat;
            } while (itemsCount > 0);
            return n;
        }

        private void ItemPerSeatCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (cb.SelectedIndex > -1)
            {
                int oldIndex = Index;
                // The page-size entries are ComboBoxItems whose Content is either a number or the
                // show-all text "Mind".
                ComboBoxItem cbi = (ComboBoxItem)cb.SelectedItem;
                String tag = cbi.Content.ToString();
                if (tag == "Mind")
                {
                    if (ItemsCount > MaxItemCount)
                    {
                        MessageBox.Show(String.Format("Maximálisan megjeleníthető elemek száma: {0}", MaxItemCount), "Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Warning);
                        // The handler is detached while the previous selection is restored, so the
                        // revert does not re-enter this method.
                        cb.SelectionChanged -= ItemPerSeatCB_SelectionChanged;
                        cb.SelectedItem = e.RemovedItems[0];
                        cb.SelectionChanged += ItemPerSeatCB_SelectionChanged;
                        return;
                    }
                    ItemPerSeat = ItemsCount;
                    IsShowAll = true;
                }
                else
                {
                    IsShowAll = false;
                    int t;
                    // Content that is not a number falls back to 1000 items per page.
                    if (int.TryParse(tag, out t))
                        ItemPerSeat = int.Parse(tag);
                    else
                        ItemPerSeat = 1000;
                }


                // If oldIndex was beyond the new MaxPages, the MaxPages callback has already moved
                // to page 1. Otherwise the pager returns to page 1 here. When it is already on
                // page 1 no property change happens, so the event is raised by hand to make
                // listeners reload with the new page size.
                if (oldIndex <= MaxPages)
                {
                    if (Index != 1)
                        GoFirstPage();
                    else
                        RaiseEvent(new RoutedEventArgs(IndexChangedEventHandler));
                }
            }
        }

        private void cbSeat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // SelectedValue is null while cbSeat is cleared and refilled, so those selection
            // changes leave Index alone.
            if(comboBox.SelectedValue!=null)
                Index = int.Parse(comboBox.SelectedValue.ToString());
        }   
    }
}
