/*
 * Lists DBAtfolyasMeroTankolas records of a single device for a chosen date range in a grid, which
 * can be exported to CSV. A refresh click runs the repository query on a thread-pool thread
 * through an asynchronous delegate while a progress bar is shown. When the query finishes, the
 * callback passes the result back to the UI synchronization context captured at construction.
 * There it replaces the bound OCEntities collection, reports any error, and closes the progress
 * bar.
 */
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Babilon.Display.Kimutatas
{
	/// <summary>
	/// Interaction logic for UCKimutatasAtfolyasMeroTankolas.xaml
	/// </summary>
	public partial class UCKimutatasAtfolyasMeroTankolas : UserControl, IDisposable
	{
        #region DependencyProperties

        /// <summary>
        /// The default ObservableCollection in the metadata is a single instance shared by every
        /// control of this type until a query assigns its own collection. A Clear in Init or
        /// Dispose before that empties the shared one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBAtfolyasMeroTankolas>), typeof(UCKimutatasAtfolyasMeroTankolas), new PropertyMetadata(new ObservableCollection<DBAtfolyasMeroTankolas>()));

        #endregion

        /// <summary>
        /// Send later runs its work on whatever context was current when this was captured, so the
        /// control must be constructed on its UI thread.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        protected DBDevice _device = null;

        protected string _ucName = "";

		public UCKimutatasAtfolyasMeroTankolas()
		{
			this.InitializeComponent();
            _ucName = "tankolás";
            _context = SynchronizationContext.Current;
        }

        public UCKimutatasAtfolyasMeroTankolas(DeviceInformation di)
            : this()
        {
            _device = di.DBDevice;
        }

        #region Properties
        public ObservableCollection<DBAtfolyasMeroTankolas> OCEntities
        {
            get { return (ObservableCollection<DBAtfolyasMeroTankolas>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Reads the date filter from the dts control on every access, so the current picker values
        /// are used at query time.
        /// </summary>
        private FilterDateTime FDT
        {
            get
            {
                return this.dts.FilterDateTime;
            }
        }
#endregion

        #region Methods
        /// <summary>
        /// Lekérdezés indítása és paraméterezése
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="filter"></param>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter)
        {
            // A new repository is created per query. BeginInvoke runs
            // EszkozKimutatasAtfolyasMeroTankolas on a thread-pool thread and passes the delegate
            // itself as state, so the callback can call EndInvoke on it.
            var abbi = new AtfolyasMeroTankolasRepository(DataSources.Instance.CreateRepositoryInfo());
            var asyncDelegate = new AsyncLekerdezesDelegate(abbi.EszkozKimutatasAtfolyasMeroTankolas);
            asyncDelegate.BeginInvoke(eszkozId, filter, LekerdezesCallbackMethod, asyncDelegate);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private delegate List<DBAtfolyasMeroTankolas> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter);

        /// <summary>
        /// Lekérdezés lefutása utáni CallBack
        /// </summary>
        /// <param name="ar"></param>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // This callback runs on the thread-pool thread; the lambda holds the work that must
            // touch UI elements.
            SendOrPostCallback update = o =>
            {
                try
                {
                    var res = (IAsyncResult)o;
                    var delegate2 = (AsyncLekerdezesDelegate)res.AsyncState;
                    // EndInvoke returns the query's list, or rethrows the exception the query
                    // threw, which the catch below reports.
                    var l = delegate2.EndInvoke(res);

                    _updateEntities(l);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Runs on success and on error alike, so the progress bar opened in
                    // LekerdezesAsync is always closed.
                    Program.CloseProgressBar();
                }
            };

            // Send is synchronous: the pool thread waits until the UI thread has finished the
            // update.
            _context.Send(update, ar);           
        }

        /// <summary>
        /// Adatokkal tölti fel a datasource-t
        /// </summary>
        /// <param name="entities"></param>
        private void _updateEntities(List<DBAtfolyasMeroTankolas> entities)
        {
            // A new collection is assigned instead of refilling the old one, and the dependency
            // property lets the grid binding pick it up.
            this.OCEntities = new ObservableCollection<DBAtfolyasMeroTankolas>(entities);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Resets the view to an empty list and today's date range without starting a query.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            dts.SelectToday();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();            
        }

        #endregion

        #region Events
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a null _device this throws NullReferenceException, which the catch logs and
                // shows to the user.
                this.LekerdezesAsync(_device.Id, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exports what the grid currently holds, so it reflects the last completed query.
                Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;
            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }
#endregion

		#region Methods
        /// <summary>
        /// Az aktuális fül ikonjainak csere
        /// </summary>
        /// <param name="ti"></param>
        private void _changeTabItemIcon(TabItem ti)
        {
            var tab = ti as MyImageTabItem;
            tab.ChangeImage();
        }
		#endregion

	}
}
