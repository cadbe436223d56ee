/*
 * Lists the transaction events for a given set of transactions and lets the user record a new
 * event by hand for one of their cards. The public constructor stores the transactions, fills the
 * person combo with their distinct cards and starts a background query through BeginInvoke on a
 * delegate. The callback returns to the UI thread through the SynchronizationContext captured at
 * construction and replaces Entities with the results. Loaded fills the movement reason combo and
 * the event type selection. Saving validates the inputs, builds the event, calls one of two
 * repository methods depending on the event type and appends the new event to Entities, which
 * export writes out as CSV.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowTranzakcioEsemenyMozgasJogcimmel.xaml
    /// </summary>
    public partial class WindowTranzakcioEsemenyMozgasJogcimmel
    {
        /// <summary>
        /// Used in the progress bar text and in error messages.
        /// </summary>
        private const string UC_NAME = "Tranzakció események";

        /// <summary>
        /// Until the query callback assigns a new collection, Entities returns the one default
        /// collection held in this metadata, and that collection is shared by every instance of
        /// this window.
        /// </summary>
        public static readonly DependencyProperty EntitiesProperty = DependencyProperty.Register(
            "Entities", typeof(ObservableCollection<DBTranzakcioEsemeny>), typeof(WindowTranzakcioEsemenyMozgasJogcimmel), new PropertyMetadata(new ObservableCollection<DBTranzakcioEsemeny>()));

        /// <summary>
        /// Captured in the constructor on the UI thread; the query callback runs on a worker thread
        /// and uses it to get back to the UI.
        /// </summary>
        private readonly SynchronizationContext _context;
        public List<DBTranzakcio> tranzakciok;
        public List<DBKartya> kartyak;

        /// <summary>
        /// Shared by the background query and by manual saving.
        /// </summary>
        protected TranzakcioEsemenyRepository _repo;

        /// <summary>
        /// Only reachable through the public constructor, which chains here first, so the context
        /// and the repository exist before the query starts.
        /// </summary>
        private WindowTranzakcioEsemenyMozgasJogcimmel()
        {
            InitializeComponent();
            _context = SynchronizationContext.Current;

            // Date and time default to the server's clock, which is also the upper limit enforced
            // when saving.
            DateTime now = DateTimeServer.Instance.DTNow;
            dp.SelectedDate = now;
            tp.TimeSpan = now.TimeOfDay;

            // Lets the XAML bind to Entities on this window.
            DataContext = this;

            Loaded += WindowTranzakcioEsemenyMozgasJogcimmel_Loaded;

            _repo = new TranzakcioEsemenyRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        public WindowTranzakcioEsemenyMozgasJogcimmel(List<DBTranzakcio> tranzakcio)
            : this()
        {
            // Must come before the query, because the query reads the tranzakciok field that this
            // call sets.
            SetTranzakciok(tranzakcio);
            TranzakcioEsemenyLekerdezesAsync();
        }



        #region Properties

        public ObservableCollection<DBTranzakcioEsemeny> Entities
        {
            get { return (ObservableCollection<DBTranzakcioEsemeny>) GetValue(EntitiesProperty); }
            set { SetValue(EntitiesProperty, value); }
        }

        #endregion

        #region Events

        private void WindowTranzakcioEsemenyMozgasJogcimmel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes first so the combos are filled only once.
                Loaded -= WindowTranzakcioEsemenyMozgasJogcimmel_Loaded;

                var mozgasJogcimok = DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim();
                var enumerableMozgasJogcimok = new List<DBMozgasJogcim>();
                // Every movement reason except NINCS_JOGCIM, compared by Id, is offered.
                foreach (var mozgasJogcim in mozgasJogcimok.Values)
                {
                    if(mozgasJogcim.Id != DBMozgasJogcim.NINCS_JOGCIM.Id)
                    enumerableMozgasJogcimok.Add(mozgasJogcim);
                }
                cbMozgasJogcim.ItemsSource = enumerableMozgasJogcimok;

                // Subscribed before SelectedIndex is set, so the handler runs for index 0 and
                // collapses the movement reason panel.
                cbEsemenyTipus.SelectionChanged += cbEsemenyTipus_SelectionChanged;
                cbEsemenyTipus.SelectedIndex = 0;

                mddcbSzemely.Sort("VendegEsSzam", ListSortDirection.Ascending);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Mentes_OnClick",
                    string.Format("Hiba a tranzakció esemény ablak megnyitásakor!"));
                Close();
            }
        }

        private void MaxDropDownComboBoxSzemely_DropDownEvent(object sender)
        {
        }

        private void Mentes_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string megjegyzes = tbMegjegyzes.Text.Trim();

                string hiba = null;

                // Only the first failing check is reported; later checks are skipped.
                if (mddcbSzemely.SelectedItem == null)
                    hiba = "Kérem válasszon személyt!";
                else if (cbEsemenyTipus.SelectedItem == null)
                    hiba = "Kérem válasszon esemény tipust!";
                else if (dp.SelectedDate == null)
                    hiba = "Kérem adjon meg dátumot!";
                else if (dp.SelectedDate.Value.Add(tp.TimeSpan) > TalsaTix.Classes.DateTimeServer.Instance.DTNow)
                    hiba = "A dátum nem lehet nagyobb mint a szerver aktuális ideje!";
                else if (string.IsNullOrEmpty(megjegyzes))
                    hiba = "Kérem írjon be megjegyzést!";

                if (!string.IsNullOrEmpty(hiba))
                {
                    TalsaTix.WPF.Windows.MessageBoxWindow.Show(hiba, "Hiányzó adat!", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    // Nothing is built or saved when validation fails.
                    return;
                }

                var item = new DBTranzakcioEsemeny();
                item.BelepesiAzonosito = 1;
                item.Kartya = mddcbSzemely.SelectedItem as DBKartya;
                item.Eszkoz = DBDevice.RENDSZER;
                // Any index other than 0 gives Tipus 4, which later selects the movement reason
                // repository call; the reason panel itself is shown only for index 1.
                if (cbEsemenyTipus.SelectedIndex == 0)
                {
                    item.Tipus = 1;
                    item.Zona = DBZona.BELTER;
                }
                else
                {
                    item.Tipus = 4;
                    item.Zona = DBZona.KULTER;
                }

                // The date picker supplies midnight of the chosen day, and the time picker's
                // offset is then added, so picking 08:30 gives that day at 08:30.
                item.DatumIdo = dp.SelectedDate.Value;
                item.DatumIdo = item.DatumIdo.Add(tp.TimeSpan);
                item.Esemeny.SetEsemenyTipus(200);
                item.Esemeny.Uzenet = "Tranzakció esemény kézi felvétele";
                var hiba1 = item.ToString();
                // Math.Min keeps Substring within range; a 1500-character text is cut to 1000,
                // while a 20-character text stays whole.
                item.Esemeny.Megjegyzes1 = hiba1.Substring(0, Math.Min(hiba1.Length, 1000));
                item.Esemeny.Megjegyzes2 = megjegyzes.Substring(0, Math.Min(megjegyzes.Length, 1000));
                item.Esemeny.DatumIdo = item.DatumIdo;

                if (item.Tipus == 4)
                {
                    // If no reason is selected, MozgasJogcimId keeps whatever value the new item
                    // started with.
                    if (cbMozgasJogcim.SelectedItem != null)
                    {
                        item.MozgasJogcimId = (cbMozgasJogcim.SelectedItem as DBMozgasJogcim).Id;
                    }
                        
                    _repo.TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel(item);
                }
                else
                {
                    _repo.TranzakcioEsemenyKeziRegisztracio(item);
                }

                item.SetImage();
                // The saved event is appended locally rather than re-queried, so it appears in the
                // list straight away and is included in exports.
                Entities.Add(item);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Mentes_OnClick",
                    string.Format("Hiba a tranzakció esemény mentésekor!"));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exports the current contents of Entities, including manually added events.
                Utils.Utils.ExportCVS(DBTranzakcioEsemeny.ListHeader(), Entities);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "export_OnClick",
                    "Az adatok exportálása során hiba merült fel!");
            }
        }

        #region Események lekérdezése

        public void TranzakcioEsemenyLekerdezesAsync()
        {
            // The delegate is passed as the async state so that the callback can retrieve it and
            // call EndInvoke.
            var d = new AsyncTranzakcioEsemenyLekerdezesDelegate(_repo.TranzakcioEsemenyLekerdezesRekordIdAlapjan);
            d.BeginInvoke(tranzakciok, TranzakcioEsemenyLekerdezesCallbackMethod, d);
            // Closed by the callback's finally block, whether the query succeeds or fails.
            Program.ShowProgressBar(string.Format("{0} eseményeinek lekérdezése...", UC_NAME));
        }

        private void TranzakcioEsemenyLekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
            {
                try
                {
                    var obj = (IAsyncResult)o;
                    var delegateObj = (AsyncTranzakcioEsemenyLekerdezesDelegate)obj.AsyncState;
                    // EndInvoke rethrows any exception from the repository query, so query errors
                    // land in the catch below.
                    List<DBTranzakcioEsemeny> list = delegateObj.EndInvoke(obj);

                    foreach (var item in list)
                    {
                        item.SetImage();
                    }

                    // A new collection is assigned instead of filling the old one, so the property
                    // change updates the bindings.
                    Entities = new ObservableCollection<DBTranzakcioEsemeny>(list);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "TranzakcioEsemenyLekerdezesCallbackMethod",
                        string.Format("Hiba a {0} eseményeinek lekérdezésekor!", UC_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            // Send is synchronous, so the worker thread waits until the UI thread has finished the
            // method.
            _context.Send(method, ar);
        }

        /// <summary>
        /// Matches the signature of the repository query so that the query can run through
        /// BeginInvoke.
        /// </summary>
        public delegate List<DBTranzakcioEsemeny> AsyncTranzakcioEsemenyLekerdezesDelegate(List<DBTranzakcio> tranzakciok);

        #endregion

        #endregion

        /// <summary>
        /// Fills the person combo with the cards of the given transactions, without duplicates and
        /// in first-seen order; for card Ids 5, 7, 5 the list is 5 and 7, and nothing is
        /// preselected because there are two cards.
        /// </summary>
        public void SetTranzakciok(List<DBTranzakcio> listTranzakcio) {

            tranzakciok = listTranzakcio;
            mddcbSzemely.Clear();

            List<int> ids = new List<int>();
            kartyak = new List<DBKartya>();
            foreach (var item in listTranzakcio) {
                if (!ids.Contains(item.Kartya.Id)) {
                    kartyak.Add(item.Kartya);
                    ids.Add(item.Kartya.Id);
                }
            }
            mddcbSzemely.ItemsSource = kartyak;
            // A single distinct card is preselected so the user does not have to choose it.
            if (kartyak.Count == 1) mddcbSzemely.SetSelectedItem(kartyak[0]);
            // With no transactions, every card from the provider is offered instead.
            if(listTranzakcio.Count == 0)
                mddcbSzemely.ItemsSource = DBKartyaProvider.Instance.GetOsszesKartya().OC;

        }
     
        private void cbEsemenyTipus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
              
               
                var comboBox = sender as ComboBox;
                // Index 1 is the event type that takes a movement reason, so only then is the
                // reason panel shown.
                if (comboBox.SelectedIndex == 1)
                {
                      spMozgasJogcim.Visibility = Visibility.Visible;
                }
                else
                {
                    spMozgasJogcim.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
               // Errors here are only logged; no message box is shown.
               Program.LogException(ex, "cbEsemenyTipus_SelectionChanged","");
            }
          
          

        }
    }
}
