/*
 * A WPF dialog that creates or edits a DBJarmu: the constructor flag picks registration or update,
 * and a DialogResult of true tells the opener that a save or a deletion succeeded. On Loaded it
 * fills the combo boxes from the providers. When editing, it also loads the device link and the
 * DBVendeg assignments into OriginalEntity on a worker thread, copies them into Entity and
 * preselects the matching items. The two list boxes move DBVendeg items between OsszesVendeg and
 * Entity.ODVendeg. Saving validates the input, writes the combo selections into Entity and runs
 * JarmuRegisztracio or JarmuFrissites through delegate BeginInvoke, with callbacks marshalled back
 * through the SynchronizationContext captured in the constructor; the outcome lands in _r. A
 * separate button queues a KILOMETERORA_KORREKCIO command for the selected device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using Babilon.Display.Windows;

namespace Babilon.Display.Regisztracio
{
    /// <summary>
    /// Interaction logic for WindowEditJarmu.xaml
    /// </summary>
    public partial class WindowEditJarmu : MyScaleWindow
    {
        /// <summary>
        /// Used in the message texts and as the source of every Program.Logger.AddLog call in this
        /// window.
        /// </summary>
        private const string WINDOW_NAME = "Jármű";
        /// <summary>
        /// Registered so that XAML can bind to Entity. The default is null, so the opener must set
        /// Entity before Loaded fires, because save_OnClick always dereferences it and onLoaded
        /// does so when editing.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(DBJarmu), typeof(WindowEditJarmu), new PropertyMetadata(null));
        /// <summary>
        /// Set once by the public constructor. It selects update or registration in save_OnClick
        /// and the extra loading in onLoaded.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Holds the last repository response. MentesCallbackMethod, FrissitesCallbackMethod and
        /// delete_OnClick write it, and the code right after each of them reads it; Error &gt; 0 is
        /// treated as failure.
        /// </summary>
        private EntityDBOperationResponse _r;
        /// <summary>
        /// Captured in the constructor, so the window must be created on the UI thread. The async
        /// callbacks and _lekerdezes use it to run code back on that thread.
        /// </summary>
        private SynchronizationContext _context;
        private JarmuRepository _repoJarmu;
        private ParancsRepository _repoParancs;

        /// <summary>
        /// Shared setup for both modes. It is private, so every instance goes through the public
        /// constructor, which sets _isEditing.
        /// </summary>
        private WindowEditJarmu() : base()
        {
            DesiredWidth = 753;
            DesiredHeight = 557;
            InitSize();
            _context = SynchronizationContext.Current;
            Loaded += onLoaded;
            // A placeholder that keeps OriginalEntity non-null. When editing, OriginalEntity is
            // the record that _lekerdezes fills and that is passed to JarmuFrissites alongside
            // Entity.
            OriginalEntity = new DBJarmu();
            // A new collection filled with the provider's items, so moving DBVendeg items between
            // the list boxes removes them from this copy and not from the provider's collection.
            OsszesVendeg = new ObservableCollection<DBVendeg>();
            foreach (DBVendeg item in DBVendegProvider.Instance.GetOsszesVendeg().OC)
            {
                OsszesVendeg.Add(item);
            }
            // _r starts in the state SetCommunicationError gives it, and keeps that state until a
            // save or update callback assigns a response.
            _r = new EntityDBOperationResponse();
            _r.SetCommunicationError();
            _repoJarmu = new JarmuRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoParancs = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// isEditing true opens an existing record for update; false opens a blank one for
        /// registration. The title follows the mode.
        /// </summary>
        public WindowEditJarmu(bool isEditing)
            : this()
        {
            _isEditing = isEditing;
            InitializeComponent();
            if (IsEditing)
                Title = "Jármű adatainak szerkesztése";
            else
                Title = "Új jármű felvétele";
        }

        public DBJarmu Entity
        {
            get { return (DBJarmu)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public DBJarmu OriginalEntity
        {
            get;
            set;
        }

        /// <summary>
        /// The left-hand pool. onLoaded removes the items already in Entity.ODVendeg, and the move
        /// handlers transfer items between the two collections.
        /// </summary>
        public ObservableCollection<DBVendeg> OsszesVendeg
        {
            get;
            private set;
        }

        public bool IsEditing
        {
            get { return _isEditing; }
        }

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing first makes this handler run only once.
            Loaded -= onLoaded;
            try
            {
                cbCsatolo.ItemsSource = DataSources.Instance.Felhasznalo.ListCsatolo.OC;
                // When exactly one csatolo exists, it is preselected and its label and combo are
                // hidden. save_OnClick then skips the selection check, because that check tests
                // Visibility.
                if (DataSources.Instance.Felhasznalo.ListCsatolo.Count == 1)
                {
                    cbCsatolo.SelectedItem = DataSources.Instance.Felhasznalo.ListCsatolo.OC[0];
                    lCsatolo.Visibility = Visibility.Collapsed;
                    cbCsatolo.Visibility = Visibility.Collapsed;
                }
                ObservableCollection<DBCeg> osszesCeg = DBCegProvider.Instance.GetOsszesCeg().OC;
                cbCeg.ItemsSource = osszesCeg;
                // The same rule applies to companies. Ceg is not validated in save_OnClick, so
                // with nothing selected Entity.Ceg stays unchanged.
                if (osszesCeg.Count == 1)
                {
                    cbCeg.SelectedItem = osszesCeg[0];
                    lCeg.Visibility = Visibility.Collapsed;
                    cbCeg.Visibility = Visibility.Collapsed;
                }
                // Fills mddcbEszkoz now so that the device matching below finds items; the same
                // method runs again each time the drop-down opens.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                cbGyartmany.ItemsSource = DBJarmuProvider.Instance.GetOsszesJarmuGyartmany().OC;
                cbTipus.ItemsSource = DBJarmuProvider.Instance.GetOsszesJarmuTipus().OC;
                if (_isEditing)
                {
                    // The stored value is in thousandths of the displayed number: 123456 shows as
                    // "123.456", and 5000 shows as "5" because "0.###" drops trailing zeros.
                    nbRogzitettKilometerora.Text = (Entity.RogzitettKilometerora / 1000.0).ToString("0.###");
                    nbUzemanyagNorma.Text = Entity.GetUzemanyagNormaString;
                    // Resets the device link and the assignments on both records before the query,
                    // so no earlier values carry over.
                    OriginalEntity.EszkozId = 0;
                    OriginalEntity.EszkozRelDatumIdo = DateTime.MinValue;
                    Entity.EszkozId = 0;
                    Entity.EszkozRelDatumIdo = DateTime.MinValue;
                    OriginalEntity.ODVendeg.Clear();
                    Entity.ODVendeg.Clear();
                    LekerdezesAsync(OriginalEntity);
                    // These copies read what _lekerdezes wrote into OriginalEntity on a worker
                    // thread, so they carry the loaded values only if that query has finished by
                    // the time LekerdezesAsync returns.
                    Entity.EszkozId = OriginalEntity.EszkozId;
                    Entity.EszkozRelDatumIdo = OriginalEntity.EszkozRelDatumIdo;
                    foreach (DBVendeg item in OriginalEntity.ODVendeg.Values)
                    {
                        // New DBVendeg objects holding only Id and Nev keep Entity's assignments
                        // separate from OriginalEntity's. Edits made in the list boxes therefore
                        // leave the original set unchanged for JarmuFrissites.
                        Entity.ODVendeg.Add(item.Id, new DBVendeg { Id = item.Id, Nev = item.Nev });
                    }
                    // Matches by Id because the record's objects are not the instances in
                    // ItemsSource. With no match, for example EszkozId 0, nothing is selected.
                    foreach (DBDevice item in mddcbEszkoz.ItemsSource)
                    {
                        if (item.Id == Entity.EszkozId)
                        {
                            mddcbEszkoz.SelectedItem = item;
                            break;
                        }
                    }
                    // The same Id matching is used for make, type, company and csatolo. These
                    // loops dereference Gyartmany, Tipus, Ceg and Csatolo, so the record must
                    // carry non-null objects for each of them.
                    foreach (DBJarmuGyartmany item in cbGyartmany.ItemsSource)
                    {
                        if (item.Id == Entity.Gyartmany.Id)
                        {
                            cbGyartmany.SelectedItem = item;
                            break;
                        }
                    }
                    foreach (DBJarmuTipus item in cbTipus.ItemsSource)
                    {
                        if (item.Id == Entity.Tipus.Id)
                        {
                            cbTipus.SelectedItem = item;
                            break;
                        }
                    }
                    foreach (DBCeg item in cbCeg.ItemsSource)
                    {
                        if (item.Id == Entity.Ceg.Id)
                        {
                            cbCeg.SelectedItem = item;
                            break;
                        }
                    }
                    foreach (DBCsatolo item in cbCsatolo.ItemsSource)
                    {
                        if (item.Id == Entity.Csatolo.Id)
                        {
                            cbCsatolo.SelectedItem = item;
                            break;
                        }
                    }
                    // Takes the already assigned DBVendeg out of the left pool. Remove uses the
                    // collection's equality and does nothing for an item it does not find.
                    foreach (DBVendeg item in DBVendegProvider.Instance.GetOsszesVendeg().OC)
                    {
                        if (Entity.ODVendeg.ContainsKey(item.Id))
                        {
                            OsszesVendeg.Remove(item);
                        }
                    }
                }
                else
                {
                    tbRogzitettKilometeroraDT.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged and shown, and the window closes without a
                // DialogResult.
                Program.LogExceptionAndMessageBox(ex, "onLoaded", string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }
        /// <summary>
        /// Validation is a chain in which the first failing rule sets hiba; the repository is
        /// called only if hiba stays null.
        /// </summary>
        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string hiba = null;
                if (string.IsNullOrEmpty(Entity.Rendszam))
                    hiba = "Kérem adjon meg rendszámot!";
                else if ((cbTipus.SelectedItem != null || !string.IsNullOrEmpty(cbTipus.Text.Trim())) && string.IsNullOrEmpty(cbGyartmany.Text.Trim()))
                    hiba = "Kérem válasszon gyártmányt!";
                else if (cbCsatolo.Visibility == Visibility.Visible && cbCsatolo.SelectedItem == null)
                    hiba = "Kérem válasszon logikai egységet!";
                else if (!string.IsNullOrEmpty(nbRogzitettKilometerora.Text))
                {
                    double km = 0;
                    // Replace turns a dot into a comma before TryParse, which uses the current
                    // culture. With a comma decimal separator, "123.456" parses as 123.456 and is
                    // stored as 123456.
                    if (!double.TryParse(nbRogzitettKilometerora.Text.Replace('.', ','), out km))
                        hiba = "A rögzített kilómérerórának számnak kell lennie!";
                    else if ((km * 1000) >= 2000000000)
                        hiba = "A rögzített kilóméreróra nem lehet nagyobb mint 2.000.000!";
                    else
                    {
                        // The cast truncates toward zero, so digits after the third decimal are
                        // dropped: 1.2345 becomes 1234.
                        Entity.RogzitettKilometerora = (Int32)(km * 1000);
                    }
                }
                // Runs only if no earlier rule failed, so at most one message is shown.
                if (!string.IsNullOrEmpty(nbUzemanyagNorma.Text) && string.IsNullOrEmpty(hiba))
                {
                    double km = 0;
                    if (!double.TryParse(nbUzemanyagNorma.Text.Replace('.', ','), out km))
                        hiba = "Az üzemanyagnormának számnak kell lennie!";
                    else if ((km * 10) >= 10000000)
                        hiba = "Az üzemanyagnorma nem lehet nagyobb mint 1.000.000!";
                    else
                    {
                        Entity.UzemanyagNorma = (Int32)(km * 10);
                    }
                }
                if (!string.IsNullOrEmpty(hiba))
                {
                    MessageBoxWindow.Show(hiba, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // With no device selected, EszkozId keeps the value from onLoaded, which is 0
                    // for a new record.
                    if (mddcbEszkoz.SelectedItem != null)
                    {
                        Entity.EszkozId = ((DBDevice)mddcbEszkoz.SelectedItem).Id;
                    }
                    // A picked make is copied into Entity. Typed text matching no item is written
                    // into the existing Gyartmany object with Id 0; Tipus below follows the same
                    // rule.
                    if (cbGyartmany.SelectedItem != null)
                        Entity.Gyartmany = (((DBJarmuGyartmany)cbGyartmany.SelectedItem).Copy());
                    else if (!string.IsNullOrEmpty(cbGyartmany.Text.Trim()))
                    {
                        Entity.Gyartmany.Id = 0;
                        Entity.Gyartmany.Nev = cbGyartmany.Text.Trim();
                    }
                    if (cbTipus.SelectedItem != null)
                        Entity.Tipus = (((DBJarmuTipus)cbTipus.SelectedItem).Copy());
                    else if (!string.IsNullOrEmpty(cbTipus.Text.Trim()))
                    {
                        Entity.Tipus.Id = 0;
                        Entity.Tipus.Nev = cbTipus.Text.Trim();

                    }

                    DBCeg cbSelectedCeg = cbCeg.SelectedItem as DBCeg;
                    if (cbSelectedCeg != null)
                        Entity.Ceg = cbSelectedCeg.Copy();

                    // No null check is needed here: the combo is either visible and checked by
                    // validation, or hidden with its single item preselected.
                    Entity.Csatolo = (((DBCsatolo)cbCsatolo.SelectedItem).Copy());
                    if (IsEditing)
                    {
                        try
                        {
                            // FrissitesAsync returns after starting the worker, and
                            // FrissitesCallbackMethod sets _r. The check below reads the new
                            // response only if that callback has already run.
                            FrissitesAsync(OriginalEntity, Entity);
                            if (_r.Error > 0)
                            {
                                MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                                // Leaving DialogResult unset keeps the window open so the user can
                                // correct the data.
                                e.Handled = false;
                            }
                            else
                            {
                                Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, string.Format("{0} mentése: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
                                // Setting DialogResult closes the dialog and returns true from
                                // ShowDialog.
                                DialogResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Handled = false;
                            Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                        }
                    }
                    else
                    {
                        try
                        {
                            // Same pattern as the update branch: _r is filled by
                            // MentesCallbackMethod.
                            MentesAsync(Entity);
                            if (_r.Error > 0)
                            {
                                MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                                e.Handled = false;
                            }
                            else
                            {
                                // On success the repository returns the new key in _r.Id. It is
                                // copied into Entity so the opener receives the record with its
                                // Id.
                                Entity.Id = (int)_r.Id;
                                Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, string.Format("{0} felvétele: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
                                DialogResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Handled = false;
                            Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void delete_OnClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxWindow.Show(string.Format("Biztos törölni szeretné a járművet?"), Program.ProgramName + " - Törlés megerősítés", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // Deletion runs synchronously on the UI thread, unlike save and update.
                    _r = _repoJarmu.JarmuTorles(Entity);
                    if (_r.Error > 0)
                    {
                        MessageBoxWindow.Show(_r.Message, Program.ProgramName + " - Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Handled = false;
                    }
                    else
                    {
                        // Save and delete both close with DialogResult true; IsDeleted lets the
                        // opener tell a deletion from a save.
                        Entity.IsDeleted = true;
                        Program.Logger.AddLog(WINDOW_NAME, LogLevel.Information, string.Format("{0} törlése: {1}; FelhasznaloID: {2}", WINDOW_NAME, Entity.ToStringAll(), DataSources.Instance.Felhasznalo.Id));
                        DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    e.Handled = false;
                    Program.LogExceptionAndMessageBox(ex, "delete_OnClick", string.Format("Hiba a {0} törlésekor!", WINDOW_NAME));
                }
            }
        }

        /// <summary>
        /// Sends the entered value to the selected device as a command, separately from saving the
        /// form. The number checks repeat those in save_OnClick.
        /// </summary>
        private void bKorrekcio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DBDevice dbd = mddcbEszkoz.SelectedItem as DBDevice;
                if (dbd != null)
                {
                    if (!string.IsNullOrEmpty(nbRogzitettKilometerora.Text))
                    {
                        double km = 0;
                        if (!double.TryParse(nbRogzitettKilometerora.Text.Replace('.', ','), out km))
                            Program.ShowWarningMessageBox("A rögzített kilómérerórának számnak kell lennie!", "Figyelmeztetés");
                        else if ((km * 1000) >= 2000000000)
                            Program.ShowWarningMessageBox("A rögzített kilóméreróra nem lehet nagyobb mint 2.000.000!", "Figyelmeztetés");
                        else
                        {
                            Int32 kmn = (Int32)(km * 1000);
                            // BitConverter writes the four bytes in the platform's byte order. On
                            // a little-endian machine, 12.5 entered becomes 12500, giving the
                            // bytes D4 30 00 00, which Packets turns into the hex payload.
                            string hex = Packets.GetHexStringFromByteArray(BitConverter.GetBytes(kmn));
                            // The inserted command record is kept in
                            // DataSources.Instance.DBParancsAct before the status window starts.
                            DataSources.Instance.DBParancsAct = _repoParancs.InsertParancs(dbd, TalsaTix.Devices.Command.KILOMETERORA_KORREKCIO, hex, 0);

                            WindowDeviceCommandStatus ws = new WindowDeviceCommandStatus();
                            // The status window follows the device information entry keyed by
                            // dbd.Id; ShowDialog blocks until the user closes it.
                            ws.uccs.DeviceInformation = DataSources.Instance.ListAllDeviceInformation[dbd.Id];
                            ws.StartCommandStatus(string.Format("{0} - Kilóméteróra korrekció", dbd.Nev), false);
                            ws.ShowDialog();
                        }
                    }
                    else
                    {
                        Program.ShowWarningMessageBox("Nem adott meg kilóméteróra állást!", "Figyelmeztetés");
                    }
                }
                else
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bKorrekcio_Click", string.Format("Hiba a korrekció gomb megnyomásakor!"));
            }
        }

        /// <summary>
        /// Reloads and sorts the device list by Nev each time. sender is unused, which is why
        /// onLoaded can call this method with null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            mddcbEszkoz.ItemsSource = DataSources.Instance.GetIJarmuSajatEszkozok();
            mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        private void MaxDropDownComboBoxEszkoz_SelectionChangedEvent(object sender, object item)
        {
            try
            {
                DBDevice dbd = item as DBDevice;
                if (dbd != null)
                {

                    // Clearing the old binding first detaches the box from the previously selected
                    // device before it is bound to the new one.
                    System.Windows.Data.BindingOperations.ClearBinding(tbSzamoltKilometerora, TextBox.TextProperty);
                    Binding b = new Binding("AllapotPacket.StatusBasePacket.KilometeroraKM");
                    b.Source = DataSources.Instance.ListAllDeviceInformation[dbd.Id];
                    // OneWay, because the value comes from the device's status packet and the box
                    // only displays it.
                    b.Mode = BindingMode.OneWay;
                    tbSzamoltKilometerora.SetBinding(TextBox.TextProperty, b);


                    System.Windows.Data.BindingOperations.ClearBinding(tbSzamoltKilometeroraDT, TextBox.TextProperty);
                    Binding b2 = new Binding("AllapotPacket.DTDatumIdoString");
                    b2.Source = DataSources.Instance.ListAllDeviceInformation[dbd.Id];
                    tbSzamoltKilometeroraDT.SetBinding(TextBox.TextProperty, b2);
                }
                else
                {
                    // Assigning Text locally replaces the OneWay binding, so the box stops
                    // following the last device.
                    tbSzamoltKilometerora.Text = "";
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "cbEszkoz_SelectionChanged", string.Format("Hiba az eszköz választásakor!"));
            }

        }
        private void cbEszkoz_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "cbEszkoz_SelectionChanged", string.Format("Hiba az eszköz választásakor!"));
            }
        }

        private void moveToRight_OnClick(object sender, RoutedEventArgs e)
        {
            // Copies the selection into a list, so that the second loop, which changes
            // OsszesVendeg and ODVendeg, does not run while SelectedItems is being enumerated.
            List<DBVendeg> vendeg = new List<DBVendeg>();
            foreach (DBVendeg item in listBox1.SelectedItems)
            {
                vendeg.Add(item);
            }
            foreach (DBVendeg item in vendeg)
            {
                Entity.ODVendeg.Add(item.Id, item);
                OsszesVendeg.Remove(item);
            }
        }

        private void moveToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            // Mirror of moveToRight_OnClick, with the selection again copied before the
            // collections change.
            List<DBVendeg> vendeg = new List<DBVendeg>();
            foreach (DBVendeg item in listBox2.SelectedItems)
            {
                vendeg.Add(item);
            }
            foreach (DBVendeg item in vendeg)
            {
                Entity.ODVendeg.Remove(item.Id);
                OsszesVendeg.Add(item);
            }
        }

        private void moveAllToRight_OnClick(object sender, RoutedEventArgs e)
        {
            // Adds every item before Clear, because clearing first would leave nothing to move.
            foreach (DBVendeg item in listBox1.Items)
            {
                Entity.ODVendeg.Add(item.Id, item);
            }
            OsszesVendeg.Clear();
        }

        private void moveAllToLeft_OnClick(object sender, RoutedEventArgs e)
        {
            // Mirror of moveAllToRight_OnClick: items go back to the pool, then ODVendeg is
            // emptied.
            foreach (DBVendeg item in listBox2.Items)
            {
                OsszesVendeg.Add(item);
            }
            Entity.ODVendeg.Clear();
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops the bubbling SelectionChanged from reaching
            // enclosing elements, whose own SelectionChanged handlers would otherwise react to
            // list box clicks.
            e.Handled = true;
        }

        #region [async]
        public delegate void AsyncLekerdezesDelegate(DBJarmu rekord);

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread. The delegate itself is passed as
        /// the state, so the callback can call EndInvoke on it. The progress bar is shown after the
        /// worker has started.
        /// </summary>
        private void LekerdezesAsync(DBJarmu rekord)
        {
            AsyncLekerdezesDelegate worker = new AsyncLekerdezesDelegate(_lekerdezes);
            AsyncCallback cb = new AsyncCallback(LekerdezesCallbackMethod);
            worker.BeginInvoke(rekord, cb, worker);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread. Send runs the block on the UI thread and waits for it.
        /// EndInvoke rethrows any exception from _lekerdezes, which is logged, and the progress bar
        /// is closed in every case.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate
            {
                try
                {
                    AsyncResult asynchResult = (AsyncResult)ar;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)asynchResult.AsyncState;
                    del.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally { Program.CloseProgressBar(); }
            };
            _context.Send(callback, ar);
        }
        /// <summary>
        /// Fills jarmu in place on the worker thread. The device fields are set directly, while the
        /// DBVendeg dictionary is assigned through Send, so the collection is replaced on the UI
        /// thread that owns the window.
        /// </summary>
        private void _lekerdezes(DBJarmu jarmu)
        {
            DBJarmu j = _repoJarmu.JarmuEszkozLekerdezes(jarmu);
            jarmu.EszkozId = j.EszkozId;
            jarmu.EszkozRelDatumIdo = j.EszkozRelDatumIdo;
            ObservableDictionary<int, DBVendeg> od = _repoJarmu.JarmuSzemelyLekerdezes(jarmu);
            SendOrPostCallback method2 = delegate(object o)
            {
                jarmu.ODVendeg = od;
            };
            _context.Send(method2, null);
        }



        public delegate EntityDBOperationResponse AsyncMentesDelegate(DBJarmu rekord);

        /// <summary>
        /// The repository's JarmuRegisztracio is the worker; its response comes back through
        /// MentesCallbackMethod into _r.
        /// </summary>
        private void MentesAsync(DBJarmu rekord)
        {
            AsyncMentesDelegate worker = new AsyncMentesDelegate(_repoJarmu.JarmuRegisztracio);
            AsyncCallback cb = new AsyncCallback(MentesCallbackMethod);
            worker.BeginInvoke(rekord, cb, worker);
            Program.ShowProgressBar(string.Format("{0} mentése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// If EndInvoke throws, the exception is only logged and _r keeps its earlier value, which
        /// save_OnClick then reads.
        /// </summary>
        private void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate
            {
                try
                {
                    AsyncResult asynchResult = (AsyncResult)ar;
                    AsyncMentesDelegate del = (AsyncMentesDelegate)asynchResult.AsyncState;
                    _r = del.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "cbEszkoz_SelectionChanged", string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }



        public delegate EntityDBOperationResponse AsyncFrissitesDelegate(DBJarmu originalRekord, DBJarmu rekord);

        /// <summary>
        /// Passes both the original and the edited record to JarmuFrissites;
        /// FrissitesCallbackMethod stores the outcome in _r, on the same pattern as
        /// MentesCallbackMethod.
        /// </summary>
        private void FrissitesAsync(DBJarmu originalRekord, DBJarmu rekord)
        {
            AsyncFrissitesDelegate worker = new AsyncFrissitesDelegate(_repoJarmu.JarmuFrissites);
            AsyncCallback cb = new AsyncCallback(FrissitesCallbackMethod);
            worker.BeginInvoke(originalRekord, rekord, cb, worker);
            Program.ShowProgressBar(string.Format("{0} frissítése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        private void FrissitesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate
            {
                try
                {
                    AsyncResult asynchResult = (AsyncResult)ar;
                    AsyncFrissitesDelegate del = (AsyncFrissitesDelegate)asynchResult.AsyncState;
                    _r = del.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "cbEszkoz_SelectionChanged", string.Format("Hiba a {0} frissítésekor!", WINDOW_NAME));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }
        #endregion [async]

        /// <summary>
        /// Selecting a tree item selects the matching tab, so the tree acts as navigation for the
        /// tabs.
        /// </summary>
        private void tviAltalanos_Selected(object sender, RoutedEventArgs e)
        {
            tiAltalanos.IsSelected = true;
        }

        private void tviSzemely_Selected(object sender, RoutedEventArgs e)
        {
            tiSzemely.IsSelected = true;
        }

    }
}
