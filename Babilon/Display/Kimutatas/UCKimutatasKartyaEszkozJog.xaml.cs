/*
 * A WPF control that lists every card–device right row and filters the list on the client side by
 * four text boxes. refresh_OnClick starts LekerdezesAsync, which runs _lekerdezes on a thread-pool
 * thread and shows a progress bar. LekerdezesCallbackMethod passes the result back to the UI
 * thread through the captured context, where _updateEntities replaces OCEntities and applies the
 * filter again. The filter is a delegate on the collection's default view. _filter builds it again
 * on each text change and each reload, and the toggle button shows and hides the popup that holds
 * the text boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using Babilon.Display.Utils;
using TalsaTix.WPF.Controls;
using System.Collections.ObjectModel;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// UCKimutatasKartyaEszkozJog.xaml interakciós logikája
    /// </summary>
    public partial class UCKimutatasKartyaEszkozJog : UserControl, IDisposable
    {
        /// <summary>
        /// Taken from SynchronizationContext.Current in the constructor, so construction must
        /// happen on the UI thread for the Send in the callback to reach it.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Used only in progress and error messages.
        /// </summary>
        protected string _ucName = "";
        /// <summary>
        /// The default collection is one instance shared by all controls of this type until a query
        /// result is assigned to OCEntities.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasKartyaEszkozJog>), typeof(UCKimutatasKartyaEszkozJog), new PropertyMetadata(new ObservableCollection<DBKimutatasKartyaEszkozJog>()));

        public UCKimutatasKartyaEszkozJog()
        {
            this.InitializeComponent();
            this._ucName = "Kártya Eszköz jog";
            _context = SynchronizationContext.Current;
        }

        public ObservableCollection<DBKimutatasKartyaEszkozJog> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasKartyaEszkozJog>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Only drops the rows; the filter texts are kept.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        /// <summary>
        /// No input is needed: the query always loads all rows.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                LekerdezesAsync();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void _updateEntities(List<DBKimutatasKartyaEszkozJog> entities)
        {
            // A new collection gets a new default view, so the filter from the text boxes is
            // applied again to it.
            OCEntities = new ObservableCollection<DBKimutatasKartyaEszkozJog>(entities);
            _filter();
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tab = sender as TabControl;
            if (tab == null) return;
            foreach (MyImageTabItem ti in tab.Items)
                _changeTabItemIcon(ti);
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #region Lekerdezes

        /// <summary>
        /// Parameterless, matching _lekerdezes, so BeginInvoke and EndInvoke run it asynchronously
        /// with a typed result.
        /// </summary>
        private delegate List<DBKimutatasKartyaEszkozJog> AsyncLekerdezesDelegate();

        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate dlgt = new AsyncLekerdezesDelegate(_lekerdezes);
            // The delegate is the async state, so the callback can call EndInvoke on it.
            dlgt.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), dlgt);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread and blocks in Send until the UI thread has stored the rows.
        /// Errors rethrown by EndInvoke are reported, and the progress bar is closed in every case.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback PostOp = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;

                    List<DBKimutatasKartyaEszkozJog> retEntity = del.EndInvoke(result);

                    _updateEntities(retEntity);
                }
                catch (Exception exc)
                {
                    Program.LogExceptionAndMessageBox(exc, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            _context.Send(PostOp, ar);
        }

        /// <summary>
        /// Copies the repository's full result into a new list; no filtering happens on the server
        /// side.
        /// </summary>
        private List<DBKimutatasKartyaEszkozJog> _lekerdezes()
        {
            List<DBKimutatasKartyaEszkozJog> retValue = new List<DBKimutatasKartyaEszkozJog>();
            DBKimutatasKartyaEszkozJogRepository dbKimutatasKartyaEszkozJogRepository = new DBKimutatasKartyaEszkozJogRepository(DataSources.Instance.CreateRepositoryInfo());
            retValue.AddRange(dbKimutatasKartyaEszkozJogRepository.KartyaEszkozJogOsszesLekerdezes());

            return retValue;
        }
        #endregion Lekerdezes

        #region Filter

        /// <summary>
        /// The four texts are lowercased once and captured by the filter delegate, so the delegate
        /// must be built again whenever a text changes or the collection is replaced.
        /// </summary>
        private void _filter()
        {
            try
            {
                string tGyariSzam = tbGyariSzam.Text.ToLower();
                string tEszkozNev = tbEszkozNev.Text.ToLower();
                string tVendegNev = tbVendegNev.Text.ToLower();
                string tKartyaSzam = tbKartyaSzam.Text.ToLower();

                // The toggle is marked as filtered when any of the four texts is non-empty.
                if (!(string.IsNullOrEmpty(tGyariSzam) && string.IsNullOrEmpty(tEszkozNev) && string.IsNullOrEmpty(tVendegNev)) || !string.IsNullOrEmpty(tKartyaSzam)) tbFilter.IsFiltered = true;
                else tbFilter.IsFiltered = false;

                // The filter is set on the default view of the collection currently bound; it is
                // set again whenever a reload replaces the collection.
                ICollectionView dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(OCEntities);

                // Every field is a prefix match. An empty text matches every row, because
                // StartsWith with an empty string is true. Example: an EszkozNev of "Gate A" with
                // the text "ga" passes, while "ate" does not. A row is kept only if all four
                // fields match.
                dataView.Filter = delegate(object item)
                {
                    DBKimutatasKartyaEszkozJog row = (DBKimutatasKartyaEszkozJog)item;
                    bool retVal = true;
                    string tagItem = row.EszkozGyariSzam.ToString().ToLower();
                    if (tagItem.StartsWith(tGyariSzam, StringComparison.InvariantCulture)) retVal = true;
                    else retVal = false;
                    if (retVal)
                    {
                        tagItem = row.EszkozNev.ToLower();
                        if (tagItem.StartsWith(tEszkozNev, StringComparison.InvariantCulture)) retVal = true;
                        else retVal = false;
                    }
                    if (retVal)
                    {
                        tagItem = row.VendegNev.ToLower();
                        if (tagItem.StartsWith(tVendegNev, StringComparison.InvariantCulture)) retVal = true;
                        else retVal = false;
                    }
                    if (retVal)
                    {
                        // The card number string is compared without lowercasing, unlike the other
                        // three fields.
                        tagItem = row.KartyaSzam.ToString();
                        if (tagItem.StartsWith(tKartyaSzam, StringComparison.InvariantCulture)) retVal = true;
                        else retVal = false;
                    }
                    return retVal;
                };
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_filter", "Hiba a szűréskor! ");
            }
        }

        /// <summary>
        /// Unchecks the toggle when the popup closes and the pointer is not over the toggle, so the
        /// toggle stays in step with the popup.
        /// </summary>
        private void popUpFilter_Closed(object sender, EventArgs e)
        {
            if (!tbFilter.IsMouseOver)
                tbFilter.IsChecked = false;
        }

        /// <summary>
        /// The popup is opened and closed only through the toggle's checked state.
        /// </summary>
        private void tbFilter_Checked(object sender, RoutedEventArgs e)
        {
            popUpFilter.IsOpen = true;
        }

        private void tbFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            popUpFilter.IsOpen = false;
        }

        /// <summary>
        /// Each keystroke in any of the filter boxes rebuilds the filter on the current view.
        /// </summary>
        private void textBoxFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            _filter();
        }
        #endregion Filter

    }
}
