/*
 * Per-device display control whose handlers act on the device held in _deviceInformation: they
 * open settings, command, name, command-list and report windows for it, or record relay and OC
 * commands through ParancsRepository. Every window is owned by the application's main window, and
 * all but the name editor are kept off the taskbar and opened modeless with Show. Report handlers
 * pick the view with an EszkozKimutatasTipus value. The sender-only handlers also hook the
 * window's Loaded event, so a time-range method (today, yesterday, this week, last week) runs once
 * the window has loaded. Each click handler catches its own exceptions and reports them through
 * Program.LogExceptionAndMessageBox.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Babilon.Display
{
    /// <summary>
    ///  Marker: Eszköz elem control. 
    /// </summary>
    public class DeviceInfoItem2 : UserControl
    {
        #region Field

        /// <summary>
        /// The device every handler hands to the windows it opens and to the command inserts. It is
        /// protected, so derived classes can read or assign it, and no shown member assigns it. A
        /// handler that reads DBDevice from it throws while it is null, and its catch block logs
        /// that failure.
        /// </summary>
        protected DeviceInformation _deviceInformation;

        #endregion

        #region Constractor

        /// <summary>
        /// Parameterless constructor with no body. The DeviceInformation overload chains to it
        /// before setting DataContext, so any setup added here runs first for both overloads.
        /// </summary>
        public DeviceInfoItem2()
        {
        }

        /// <summary>
        /// The device info becomes the DataContext for the XAML bindings only; _deviceInformation,
        /// which the handlers pass on, is a separate field.
        /// </summary>
        public DeviceInfoItem2(DeviceInformation di)
            : this()
        {
            DataContext = di;
        }

        #endregion


        #region Control event function

        /// <summary>
        /// Opens the device settings window without a startup location, so the window decides where
        /// it appears. Each click builds a new window, so repeated clicks stack several settings
        /// windows for the same device.
        /// </summary>
        protected void bBeallitasok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Eszköz beállítások ablak megnyitása
                Windows.WindowDeviceSettings newWindows = new Windows.WindowDeviceSettings(_deviceInformation);
                // Owning the window keeps it above the main window and lets WPF close and minimize
                // it together with the main window.
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                // Show returns at once and does not wait for the window to close, so this handler
                // finishes while the settings window stays open.
                newWindows.Show();
            }
            catch (Exception ex)
            {
                // The window constructor and Show both run inside the try, so a failure in either
                // is logged with this method name and the Hungarian message shown to the user.
                Program.LogExceptionAndMessageBox(ex, "bBeallitasok_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the switch and relay command window for the device, centred over the main window.
        /// </summary>
        protected void bParancs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Eszköz funkciók (switch/relé) ablak megnyitása
                Windows.WindowDeviceCommand newWindows = new Windows.WindowDeviceCommand(_deviceInformation);
                newWindows.Owner = Application.Current.MainWindow;
                // CenterOwner positions against Owner, which is why Owner is assigned first.
                // Without an owner the window would not be centred on anything.
                newWindows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bParancs_Click", "Hiba az eszköz funkciók ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// PreviewMouseLeftButtonDown is a tunnelling event, so this fires before child elements
        /// see the press. e.Handled is left unset, so the press keeps routing afterwards. The
        /// handler is virtual, so a derived control can replace the connection report with its own
        /// view.
        /// </summary>
        protected virtual void bCsatlakozas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Csatlakozas);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bCsatlakozas_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the log (Naplo) report, then closes the popup that hosted the button, if the class
        /// supplies one.
        /// </summary>
        protected virtual void bNaplo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Naplo);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();

                // The popup is closed only after the window opened. If the constructor or Show
                // throws, control jumps to the catch and the popup stays open. In this class
                // GetPopupSmart returns null, so the step does nothing unless a derived class
                // overrides it.
                Popup p = GetPopupSmart();
                if (p != null)
                    p.IsOpen = false;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bNaplo_Click", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }


        /// <summary>
        /// Same flow as bNaplo_Click but with the Meres report type. It also closes the popup
        /// afterwards, which the sensor-area handlers further down do not do.
        /// </summary>
        protected virtual void bMeres_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Meres);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();

                Popup p = GetPopupSmart();
                if (p != null)
                    p.IsOpen = false;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMeres_Click", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }


        /// <summary>
        /// Opens the command-list window only when the device has recorded commands. For example,
        /// if DictParancsList holds three entries under DBDevice.Id 7, the window opens with those
        /// three. If the id is absent or its list is empty, nothing happens and no message is
        /// shown.
        /// </summary>
        protected void lParancsCount_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The key check comes before the indexer so that a device with no entry skips the
                // window quietly, without throwing and reaching the error box.
                if (DataSources.Instance.DictParancsList.ContainsKey(_deviceInformation.DBDevice.Id))
                {
                    // An existing but empty list is treated the same as no entry, so the user
                    // never sees an empty command window.
                    if (DataSources.Instance.DictParancsList[_deviceInformation.DBDevice.Id].Count > 0)
                    {
                        //Eszköz parancsok kimutatás ablak megnyitása
                        Windows.WindowDeviceCommandList newWindows = new Windows.WindowDeviceCommandList(_deviceInformation, DataSources.Instance.DictParancsList[_deviceInformation.DBDevice.Id]);
                        newWindows.Owner = Application.Current.MainWindow;
                        newWindows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        newWindows.ShowInTaskbar = false;
                        newWindows.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "lParancsCount_PreviewMouseLeftButtonDown", "Hiba az eszköz parancsok ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the name editor as the only modal window in this class, centred over the main
        /// window. ShowInTaskbar is not set, so the editor keeps the window's own taskbar setting.
        /// </summary>
        protected void lNev_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Eszköz név módosító ablak megnyitása
                Windows.WindowDeviceEditName newWindows = new Windows.WindowDeviceEditName(_deviceInformation);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks this handler until the editor closes, and the main window
                // takes no input meanwhile. Any code added after this line runs only once editing
                // is finished.
                newWindows.ShowDialog();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "lNev_PreviewMouseLeftButtonDown", "Hiba az eszköz név módosító ablak megnyitásakor!");
            }
        }


        /// <summary>
        /// Opens the map (Terkep) report from the GPS image. bHolVan_Click opens the same report
        /// type but also closes the popup, while this handler leaves any popup alone.
        /// </summary>
        protected virtual void GPSImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Terkep);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GPSImage_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the GPS speed report. It is virtual, so a derived control can redirect the click
        /// to its own view.
        /// </summary>
        protected virtual void GPSSebesseg_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.GPSSebesseg);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GPSSebesseg_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the battery (Akku) report when the battery percentage element is pressed.
        /// </summary>
        protected virtual void AkkuSzintSzazalek_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Akku);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "AkkuSzintSzazalek_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the power-supply (Tap) report with no preset range. The bTap* methods below open
        /// the same type with a preset range.
        /// </summary>
        protected virtual void Tap_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Tap);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Tap_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the GSM (GSMTerero) report from its indicator element.
        /// </summary>
        protected virtual void GSMTerero_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.GSMTerero);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GSMTerero_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the temperature (Homerseklet) report from its stack panel.
        /// </summary>
        protected virtual void spHomerseklet_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Homerseklet);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "spHomerseklet_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the Szintjel1 report. Like the other sensor handlers, it does not touch the popup.
        /// </summary>
        protected virtual void spSzintjel1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Szintjel1);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "spSzintjel1_PreviewMouseLeftButtonDown", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }


        /// <summary>
        /// Records a relay-on command for the device. It stores the result in the shared
        /// DataSources.Instance.DBParancsAct and then confirms to the user.
        /// </summary>
        protected virtual void bReleBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new repository is built per click from CreateRepositoryInfo. The command code
                // selects both the stored command and its default parameter string from
                // Command.DictParancs. The InsertParancs result replaces DBParancsAct, so after
                // several clicks only the last command remains there.
                DataSources.Instance.DBParancsAct = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, Command.RELE_BE, Command.DictParancs[Command.RELE_BE].ParameterekString);
                // The confirmation appears only if the lookup and the insert both returned without
                // throwing. Any exception skips it and goes to the catch instead.
                Program.ShowInformationMessageBox("Relé be parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleBe_Click", "Hiba a Relé be parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Same insert flow as bReleBe_Click, using the RELE_KI code and its parameter string.
        /// </summary>
        protected virtual void bReleKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.DBParancsAct = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, Command.RELE_KI, Command.DictParancs[Command.RELE_KI].ParameterekString);
                Program.ShowInformationMessageBox("Relé ki parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bReleKi_Click", "Hiba a Relé ki parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Same insert flow, using the OC_BE code. The catch message names the OC output instead of
        /// the relay.
        /// </summary>
        protected virtual void bOCBe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.DBParancsAct = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, Command.OC_BE, Command.DictParancs[Command.OC_BE].ParameterekString);
                Program.ShowInformationMessageBox("OC be parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOCBe_Click", "Hiba az OC be parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Same insert flow, using the OC_KI code. Like the other three command handlers, it
        /// overwrites DBParancsAct.
        /// </summary>
        protected virtual void bOCKi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.DBParancsAct = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo()).InsertParancs(_deviceInformation.DBDevice, Command.OC_KI, Command.DictParancs[Command.OC_KI].ParameterekString);
                Program.ShowInformationMessageBox("OC ki parancs kiadva!");
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOCKi_Click", "Hiba az OC ki parancs kiadásakor!");
            }
        }

        /// <summary>
        /// Opens the map report from a popup menu item, then closes that popup if a derived class
        /// supplies one. Unlike the other map handlers, this one is not virtual.
        /// </summary>
        protected void bHolVan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Terkep);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Show();

                Popup p = GetPopupSmart();
                if (p != null)
                    p.IsOpen = false;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bHolVan_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }


        /// <summary>
        /// Takes only a sender, so it cannot be attached as a RoutedEventHandler directly and must
        /// be called from other code. It opens the MerreJart report preset to today.
        /// </summary>
        protected void bMerreJartMa_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.MerreJart);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                // The Loaded handler is attached before Show, because Show can raise Loaded, and a
                // handler attached afterwards could miss the event.
                newWindows.Loaded += wdnMa_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMerreJartMa_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Runs after the window has loaded and applies today's range to it. The cast always
        /// succeeds, because this handler is attached only to WindowEszkozKimutatas instances in
        /// this class.
        /// </summary>
        void wdnMa_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            // Detaching first makes the range method run once per window. Without it, a later
            // Loaded raise, for example after the window is re-parented, would reset the range
            // again.
            w.Loaded -= wdnMa_Loaded;

            // This runs in a later event, after the click handler's try/catch has finished. An
            // exception here is not logged by LogExceptionAndMessageBox.
            w.MerreJartMa();
        }

        /// <summary>
        /// Same as bMerreJartMa_Click, but the hooked Loaded handler applies yesterday's range.
        /// </summary>
        protected void bMerreJartTegnap_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.MerreJart);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnTegnap_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMerreJartTegnap_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Detaches itself, then asks the window for yesterday's route, once per window.
        /// </summary>
        void wdnTegnap_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnTegnap_Loaded;

            w.MerreJartTegnap();
        }

        /// <summary>
        /// MerreJart report preset to the current week through its one-shot Loaded handler.
        /// </summary>
        protected void bMerreJartAHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.MerreJart);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnMerreJartAHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMerreJartAHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Applies the current-week range once the window has loaded, after detaching so it cannot
        /// repeat.
        /// </summary>
        void wdnMerreJartAHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnMerreJartAHeten_Loaded;

            w.MerreJartAHeten();
        }
        /// <summary>
        /// MerreJart report preset to the previous week.
        /// </summary>
        protected void bMerreJartMultHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.MerreJart);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnMerreJartMultHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMerreJartMultHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that applies the previous-week range to the route report.
        /// </summary>
        void wdnMerreJartMultHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnMerreJartMultHeten_Loaded;

            w.MerreJartMultHeten();
        }


        /// <summary>
        /// Opens the Tap report, the same type as Tap_PreviewMouseLeftButtonDown, but preset to
        /// today through a Loaded hook.
        /// </summary>
        protected void bTapMa_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Tap);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnTapMa_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bTapMa_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Applies today's power-supply range once the window has loaded, then never again for that
        /// window.
        /// </summary>
        void wdnTapMa_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnTapMa_Loaded;

            w.TapMa();
        }
        /// <summary>
        /// Tap report preset to yesterday.
        /// </summary>
        protected void bTapTegnap_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Tap);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnTapTegnap_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bTapTegnap_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Detaches, then calls TapTegnap on the loaded window.
        /// </summary>
        void wdnTapTegnap_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnTapTegnap_Loaded;

            w.TapTegnap();
        }
        /// <summary>
        /// Tap report preset to the current week.
        /// </summary>
        protected void bTapAHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Tap);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnTapAHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bTapAHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot Loaded handler that calls TapAHeten.
        /// </summary>
        void wdnTapAHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnTapAHeten_Loaded;

            w.TapAHeten();
        }
        /// <summary>
        /// Tap report preset to the previous week.
        /// </summary>
        protected void bTapMultHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Tap);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnTapMultHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bTapMultHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot Loaded handler that calls TapMultHeten.
        /// </summary>
        void wdnTapMultHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnTapMultHeten_Loaded;

            w.TapMultHeten();
        }


        /// <summary>
        /// Opens the Mozgas (movement) report preset to today. The four Mikor Mozgott methods
        /// differ only in which Loaded handler they attach.
        /// </summary>
        protected void bMikorMozgottMa_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Mozgas);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnMikorMozgottMa_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMikorMozgottMa_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Calls MozgasMa after unsubscribing, so the preset is applied once.
        /// </summary>
        void wdnMikorMozgottMa_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnMikorMozgottMa_Loaded;

            w.MozgasMa();
        }
        /// <summary>
        /// Movement report preset to yesterday.
        /// </summary>
        protected void bMikorMozgottTegnap_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Mozgas);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnMikorMozgottTegnap_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMikorMozgottTegnap_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that calls MozgasTegnap.
        /// </summary>
        void wdnMikorMozgottTegnap_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnMikorMozgottTegnap_Loaded;

            w.MozgasTegnap();
        }
        /// <summary>
        /// Movement report preset to the current week.
        /// </summary>
        protected void bMikorMozgottAHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Mozgas);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnMikorMozgottAHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMikorMozgottAHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that calls MozgasAHeten.
        /// </summary>
        void wdnMikorMozgottAHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnMikorMozgottAHeten_Loaded;

            w.MozgasAHeten();
        }
        /// <summary>
        /// Movement report preset to the previous week.
        /// </summary>
        protected void bMikorMozgottMultHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Mozgas);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnMikorMozgottMultHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bMikorMozgottMultHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that calls MozgasMultHeten.
        /// </summary>
        void wdnMikorMozgottMultHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnMikorMozgottMultHeten_Loaded;

            w.MozgasMultHeten();
        }


        /// <summary>
        /// Opens the Bekapcsolva report preset to today. Like the other sender-only methods, it
        /// never closes a popup.
        /// </summary>
        protected void bBekapcsolvaMa_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Bekapcsolva);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnBekapcsolvaMa_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBekapcsolvaMa_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// Calls BekapcsolvaMa after detaching itself.
        /// </summary>
        void wdnBekapcsolvaMa_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnBekapcsolvaMa_Loaded;

            w.BekapcsolvaMa();
        }
        /// <summary>
        /// Bekapcsolva report preset to yesterday.
        /// </summary>
        protected void bBekapcsolvaTegnap_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Bekapcsolva);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnBekapcsolvaTegnap_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBekapcsolvaTegnap_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that calls BekapcsolvaTegnap.
        /// </summary>
        void wdnBekapcsolvaTegnap_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnBekapcsolvaTegnap_Loaded;

            w.BekapcsolvaTegnap();
        }
        /// <summary>
        /// Bekapcsolva report preset to the current week.
        /// </summary>
        protected void bBekapcsolvaAHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Bekapcsolva);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnBekapcsolvaAHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBekapcsolvaAHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that calls BekapcsolvaAHeten.
        /// </summary>
        void wdnBekapcsolvaAHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnBekapcsolvaAHeten_Loaded;

            w.BekapcsolvaAHeten();
        }
        /// <summary>
        /// Bekapcsolva report preset to the previous week.
        /// </summary>
        protected void bBekapcsolvaMultHeten_Click(object sender)
        {
            try
            {
                //Kimutatások ablak megnyitása
                Windows.WindowEszkozKimutatas newWindows = new Windows.WindowEszkozKimutatas(_deviceInformation, Windows.EszkozKimutatasTipus.Bekapcsolva);
                newWindows.Owner = Application.Current.MainWindow;
                newWindows.ShowInTaskbar = false;
                newWindows.Loaded += wdnBekapcsolvaMultHeten_Loaded;
                newWindows.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBekapcsolvaMultHeten_Click", "Hiba a kimutatás ablak megnyitásakor!");
            }
        }
        /// <summary>
        /// One-shot handler that calls BekapcsolvaMultHeten.
        /// </summary>
        void wdnBekapcsolvaMultHeten_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var w = sender as Windows.WindowEszkozKimutatas;
            w.Loaded -= wdnBekapcsolvaMultHeten_Loaded;

            w.BekapcsolvaMultHeten();
        }

        /// <summary>
        /// Hook for derived controls to return the popup that hosts their buttons. bNaplo_Click,
        /// bMeres_Click and bHolVan_Click close whatever it returns. The base returns null, and
        /// each caller checks for null before closing.
        /// </summary>
        protected virtual Popup GetPopupSmart()
        {
            return null;
        }

        #endregion
    }
}
