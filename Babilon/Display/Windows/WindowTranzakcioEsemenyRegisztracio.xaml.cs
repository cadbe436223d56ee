/*
 * A dialog that writes DBTranzakcioEsemeny records entered in its fields, or changes the
 * DBMozgasJogcim of existing records, with one tab per WindowTranzakcioEsemenyRegisztracioTipus
 * mode. The public constructor stores what the caller passes (transaction bounds, record ids,
 * DBMozgasJogcim ids, guest and card), presets the pickers and picks the tab and title. The
 * one-shot Loaded handler then fills the person and DBMozgasJogcim combo boxes and preselects
 * entries matching the stored ids. Each tab's OK handler checks only its own fields and calls the
 * shared repository. DialogResult becomes true only after that call returns; on an exception the
 * handler logs it and the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using TalsaTix;

namespace Babilon.Display.Windows
{
	/// <summary>
	/// Interaction logic for WindowTranzakcioEsemenyRegisztracio.xaml
	/// </summary>
	public partial class WindowTranzakcioEsemenyRegisztracio : MyWindow
	{
        #region Fields

        /// <summary>
        /// Stays -1 if only the private constructor runs, so none of the mode-specific branches in
        /// the Loaded handler match.
        /// </summary>
        private int _tipus = -1;
        private DBVendeg _vendeg;
        private DBKartya _kartya;
        /// <summary>
        /// Passed to the repository by the DBMozgasJogcim change handler; _vegRekordId plays the
        /// same role for the exit change handler.
        /// </summary>
        private int _kezdoRekordId;
        private int _vegRekordId;
        /// <summary>
        /// Together with _vegDatumIdo, bounds the exclusive range that the entry and exit handlers
        /// require for their chosen time. If _vegDatumIdo is left at DateTime.MinValue, every time
        /// fails that check.
        /// </summary>
        private DateTime _kezdoDatumIdo;
        private DateTime _vegDatumIdo;

        /// <summary>
        /// Used only to preselect an item in the change combo boxes during Loaded; the handlers
        /// read the current selection, not these ids.
        /// </summary>
        private int _mozgasJogcimId; 
        private int _kilepesMozgasJogcimId; 

        /// <summary>
        /// Gates the visibility switching in cbEsemenyTipus_SelectionChanged. When false, that
        /// handler leaves the DBMozgasJogcim label and combo box as they are.
        /// </summary>
        public bool IsMozgasJogcim;
        protected TranzakcioEsemenyRepository _repo;

        #endregion

        #region Constructors

        /// <summary>
        /// Kept private so the window is always built through the public constructor, which chains
        /// here first. InitializeComponent must run before any named control is touched.
        /// </summary>
        private WindowTranzakcioEsemenyRegisztracio()
        {
            InitializeComponent();
            IsMozgasJogcim = true;
            this.Loaded += new RoutedEventHandler(WindowTranzakcioEsemenyRegisztracio_Loaded);
        }

        /// <summary>
        /// Modes map to tabs by numeric value, so the tab order in the XAML must match the enum
        /// order.
        /// </summary>
        public WindowTranzakcioEsemenyRegisztracio(DateTime kezdoDatumIdo, DateTime vegDatumIdo, int kezdoRekordId, int vegRekordId, int mozgasJogcimId, int kilepesMozgasJogcimId, DBVendeg vendeg, DBKartya kartya, WindowTranzakcioEsemenyRegisztracioTipus tipus)
            : this()
        {
            _tipus = (int)tipus;
            this.tc.SelectedIndex = (int)tipus;
            _vendeg = vendeg;
            _kartya = kartya;
            _kezdoDatumIdo = kezdoDatumIdo;
            _vegDatumIdo = vegDatumIdo;
            _kezdoRekordId = kezdoRekordId;
            _vegRekordId = vegRekordId;

            _mozgasJogcimId = mozgasJogcimId;
            _kilepesMozgasJogcimId = kilepesMozgasJogcimId;

            this.dpBeleptetes.SelectedDate = _kezdoDatumIdo;
            // Presets one second past the transaction start. A time equal to the start is rejected
            // by the strict range check in bOKBeleptetes_Click and bOKKileptetes_Click, so this
            // default passes it. Example: start 10:00:00 gives a default of 10:00:01.
            this.tpBeleptetes.TimeSpan = _kezdoDatumIdo.TimeOfDay.Add(new TimeSpan(0,0,1));

            this.dpKilepes.SelectedDate = _kezdoDatumIdo;
            this.tpKilepes.TimeSpan = _kezdoDatumIdo.TimeOfDay.Add(new TimeSpan(0,0,1));

            // DateTime.MinValue here means there is no start time to offer. The new-DBMozgasJogcim
            // picker is then left empty, and its handler asks the user for a date.
            if (_kezdoDatumIdo != DateTime.MinValue)
            {
                this.dpUjJogcimFelvetele.SelectedDate = _kezdoDatumIdo;
                this.tpUjJogcimFelvetele.TimeSpan = _kezdoDatumIdo.TimeOfDay.Add(new TimeSpan(0, 0, 1));
            }

            switch (tipus)
            {
                case WindowTranzakcioEsemenyRegisztracioTipus.Altalanos:
                    this.Title = "Esemény felvétele";
                    break;
                case WindowTranzakcioEsemenyRegisztracioTipus.Beleptetes:
                    this.Title = "Beléptetés";
                    break;
                case WindowTranzakcioEsemenyRegisztracioTipus.Kileptetes:
                    this.Title = "Kiléptetés";
                    break;
                case WindowTranzakcioEsemenyRegisztracioTipus.JogcimValtas:
                    this.Title = "Jogcím váltás";
                    break;
                case WindowTranzakcioEsemenyRegisztracioTipus.KilepesJogcimValtas:
                    this.Title = "Kilépési jogcím váltás";
                    break;
                case WindowTranzakcioEsemenyRegisztracioTipus.UjJogcimFelvetele:
                    this.Title = "Új jogcím felvétele";
                    break;
            }

            // The handler is attached before the index is set, so it can react if this assignment
            // changes the selection. _repo is created last, after all control setup.
            cbEsemenyTipus.SelectionChanged += new SelectionChangedEventHandler(cbEsemenyTipus_SelectionChanged);
            cbEsemenyTipus.SelectedIndex = 0;

            _repo = new TranzakcioEsemenyRepository(DataSources.Instance.CreateRepositoryInfo());
        }

        /// <summary>
        /// Index 1 is the choice that the SelectionChanged handler treats as showing the
        /// DBMozgasJogcim picker, and that bOKAltalanos_Click records with Tipus 4 and
        /// DBZona.KULTER.
        /// </summary>
        public void SetEsemenyTipusKilepes()
        {
            cbEsemenyTipus.SelectedIndex = 1;
        }

        #endregion 

        #region Event Handlers

        /// <summary>
        /// Filling and preselection run here rather than in the constructor, and on any exception
        /// the window is closed instead of opening half filled.
        /// </summary>
        private void WindowTranzakcioEsemenyRegisztracio_Loaded(object sender, RoutedEventArgs e)
        {
          
            try
            {
                // Unsubscribing first makes this body run at most once, even if Loaded is raised
                // again.
                this.Loaded -= new RoutedEventHandler(WindowTranzakcioEsemenyRegisztracio_Loaded);
                // Each person combo box gets its own GetOsszesKartya call and is sorted by the
                // VendegEsSzam property.
                mddcbSzemely.ItemsSource = DBKartyaProvider.Instance.GetOsszesKartya().OC;
                mddcbSzemely.Sort("VendegEsSzam", System.ComponentModel.ListSortDirection.Ascending);

                mddcbSzemelyUjJogcimFelvetele.ItemsSource = DBKartyaProvider.Instance.GetOsszesKartya().OC;
                mddcbSzemelyUjJogcimFelvetele.Sort("VendegEsSzam", System.ComponentModel.ListSortDirection.Ascending);

                // In this mode and the new-DBMozgasJogcim mode, the first card whose Vendeg.Id
                // matches the given guest is selected. With a null guest or no match, nothing is
                // selected and that tab's validation asks for a person.
                if (_tipus == (int)WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                {
                    if (_vendeg != null)
                    {
                        foreach (DBKartya kartya in mddcbSzemely.ItemsSource)
                        {
                            if (kartya.Vendeg.Id == _vendeg.Id)
                            {
                                mddcbSzemely.SelectedItem = kartya;
                                break;
                            }
                        }
                    }
                }

               if (_tipus == (int)WindowTranzakcioEsemenyRegisztracioTipus.UjJogcimFelvetele)
                {
                    if (_vendeg != null)
                    {
                        foreach (DBKartya kartya in mddcbSzemelyUjJogcimFelvetele.ItemsSource)
                        {
                            if (kartya.Vendeg.Id == _vendeg.Id)
                            {
                                mddcbSzemelyUjJogcimFelvetele.SelectedItem = kartya;
                                break;
                            }
                        }
                    }
                }

                // The provider's dictionary values are copied into a list, and a copy of
                // DBMozgasJogcim.KILEPES is put first, so that entry is always offered at index 0.
                var mozgasJogcimok = DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim();
                var mozgasJogcimokLista = new List<DBMozgasJogcim>();
                foreach (var item in mozgasJogcimok.Values)
                {
                    mozgasJogcimokLista.Add(item);
                }
                mozgasJogcimokLista.Insert(0, DBMozgasJogcim.KILEPES.Copy());

                // All four combo boxes share this one list instance, but each keeps its own
                // selection.
                cbMozgasJogcim.ItemsSource = mozgasJogcimokLista;
                
                cbMozgasJogcimValtas.ItemsSource = mozgasJogcimokLista;
                cbKilepesMozgasJogcimValtas.ItemsSource = mozgasJogcimokLista;
                cbUjJogcimFelvetele.ItemsSource = mozgasJogcimokLista;

                // Preselects by id. If no item has the id, the combo box stays empty and its OK
                // handler shows a warning.
                if (_tipus == (int)WindowTranzakcioEsemenyRegisztracioTipus.JogcimValtas)
                {
                    foreach (DBMozgasJogcim mj in cbMozgasJogcimValtas.ItemsSource)
                    {
                        if (mj.Id == _mozgasJogcimId)
                        {
                            cbMozgasJogcimValtas.SelectedItem = mj;
                            break;
                        }
                    }
                }

                if (_tipus == (int)WindowTranzakcioEsemenyRegisztracioTipus.KilepesJogcimValtas)
                {
                    foreach (DBMozgasJogcim mj in cbKilepesMozgasJogcimValtas.ItemsSource)
                    {
                        if (mj.Id == _kilepesMozgasJogcimId)
                        {
                            cbKilepesMozgasJogcimValtas.SelectedItem = mj;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowTranzakcioEsemenyRegisztracio_Loaded", string.Format("Hiba a tranzakció esemény ablak megnyitásakor!"));
                this.Close();

            }
        }

        /// <summary>
        /// Shows the DBMozgasJogcim label and combo box only for index 1. Any other index hides
        /// them with Visibility.Hidden, so their layout space is kept.
        /// </summary>
        private void cbEsemenyTipus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox cb = sender as ComboBox;
                if (IsMozgasJogcim)
                {
                    if (cb.SelectedIndex == 1)
                    {
                        lMozgasJogcim.Visibility = Visibility.Visible;
                        cbMozgasJogcim.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lMozgasJogcim.Visibility = Visibility.Hidden;
                        cbMozgasJogcim.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "cbEsemenyTipus_SelectionChanged", "");

            }

        }



        /// <summary>
        /// Checks run in a fixed order and only the first failure is shown, so the user fixes one
        /// field at a time. The comment is trimmed first, so text made only of spaces counts as
        /// missing.
        /// </summary>
        private void bOKAltalanos_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                string megjegyzes = tbMegjegyzesAltalanos.Text.Trim();

                string error = null;
                if (mddcbSzemely.SelectedItem == null)
                    error = "Kérem válasszon személyt!";
                else if (cbEsemenyTipus.SelectedItem == null)
                    error = "Kérem válasszon esemény tipust!";
                else if (!dpAltalanos.SelectedDate.HasValue || tpAltalanos.TimeSpan == null)
                    error = "Kérem adjon meg dátumot!";
                else if (dpAltalanos.SelectedDate.Value.Add(tpAltalanos.TimeSpan) > DateTimeServer.Instance.DTNow)
                    error = "A dátum nem lehet nagyobb mint a szerver aktuális ideje!";
                else if (string.IsNullOrEmpty(megjegyzes))
                    error = "Kérem írjon be megjegyzést!";

                if (!string.IsNullOrEmpty(error))
                {
                    MessageBoxWindow.Show(error, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                DateTime date = dpAltalanos.SelectedDate.Value;
                TimeSpan time = tpAltalanos.TimeSpan;
                // Rebuilds the moment from whole hours, minutes and seconds, so fractions of a
                // second are dropped. Example: a picker value of 14:05:30.750 is stored as
                // 14:05:30.
                DateTime dateTime = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);

                 DBTranzakcioEsemeny esemeny = new DBTranzakcioEsemeny();
            esemeny.BelepesiAzonosito = 1;
            esemeny.Kartya = mddcbSzemely.SelectedItem as DBKartya;
            esemeny.Eszkoz = DBDevice.RENDSZER;

            // Index 0 writes Tipus 1 in DBZona.BELTER. Any other index writes Tipus 4 in
            // DBZona.KULTER, the same pairs that the entry and exit handlers use.
            if (cbEsemenyTipus.SelectedIndex == 0)
            {
                esemeny.Tipus = 1;
                esemeny.Zona = DBZona.BELTER;
            }
            else
            {
                esemeny.Tipus = 4;
                esemeny.Zona = DBZona.KULTER;
            }

                
            esemeny.DatumIdo = dateTime;

            esemeny.Esemeny.SetEsemenyTipus(200);
            esemeny.Esemeny.Uzenet = "Tranzakció esemény kézi felvétele";

            // ToString is taken after card, device, type, zone and time are set, and before
            // MozgasJogcimId. Both note fields are cut to at most 1000 characters.
            string megjegyzes1 = esemeny.ToString();
            esemeny.Esemeny.Megjegyzes1 = megjegyzes1.Substring(0, Math.Min(megjegyzes1.Length, 1000));
            esemeny.Esemeny.Megjegyzes2 = megjegyzes.Substring(0, Math.Min(megjegyzes.Length, 1000));
            esemeny.Esemeny.DatumIdo = esemeny.DatumIdo;

                // Only Tipus 4 events go through the repository method that takes a
                // DBMozgasJogcim. MozgasJogcimId is set only when one is selected, but that method
                // is called either way.
                if (esemeny.Tipus == 4) {


                if (cbMozgasJogcim.SelectedItem != null) {
                    esemeny.MozgasJogcimId = (cbMozgasJogcim.SelectedItem as DBMozgasJogcim).Id;
                }
                _repo.TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel(esemeny);

                } else {

                 _repo.TranzakcioEsemenyKeziRegisztracio(esemeny);
                }

            DialogResult = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba a személy beléptetésekor!");
            }

        }

        /// <summary>
        /// Records a Tipus 1 DBZona.BELTER event for the card given to the constructor, not one
        /// picked in a combo box.
        /// </summary>
        private void bOKBeleptetes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dpBeleptetes.SelectedDate == null || tpBeleptetes.TimeSpan == null)
                {
                    Program.ShowErrorMessageBox("Kérem válasszon dátumot!");
                    return;
                }

                DateTime date = dpBeleptetes.SelectedDate.Value;
                TimeSpan time = tpBeleptetes.TimeSpan;
                DateTime dateTime = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);

                // The range is exclusive at both ends. With a start of 10:00:00 and an end of
                // 12:00:00, 10:00:00 and 12:00:00 are rejected and 10:00:01 is accepted.
                if (dateTime <= _kezdoDatumIdo || dateTime >= _vegDatumIdo)
                {
                    Program.ShowErrorMessageBox("A dátumidőnek a tranzakció kezdő és vég ideje között kell lennie!");
                    return;
                }

                // Not trimmed, unlike the general tab, so a comment of only spaces passes the
                // empty check.
                string megjegyzes = tbMegjegyzesBeleptetes.Text;
                string error = null;

                if (string.IsNullOrEmpty(megjegyzes))
                    error = "Kérem írjon be megjegyzést!";

                if (!string.IsNullOrEmpty(error))
                {
                    MessageBoxWindow.Show(error, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                DBTranzakcioEsemeny esemeny = new DBTranzakcioEsemeny();
                esemeny.BelepesiAzonosito = 1;
                esemeny.Kartya = _kartya;
                esemeny.Eszkoz = DBDevice.RENDSZER;
                esemeny.Tipus = 1;
                esemeny.Zona = DBZona.BELTER;
                esemeny.DatumIdo = dateTime;

                esemeny.Esemeny.SetEsemenyTipus(200);
                esemeny.Esemeny.Uzenet = "Tranzakció esemény kézi felvétele";

                string megjegyzes1 = esemeny.ToString();
                esemeny.Esemeny.Megjegyzes1 = megjegyzes1.Substring(0, Math.Min(megjegyzes1.Length, 1000));
                esemeny.Esemeny.Megjegyzes2 = megjegyzes.Substring(0, Math.Min(megjegyzes.Length, 1000));
                esemeny.Esemeny.DatumIdo = esemeny.DatumIdo;

                _repo.TranzakcioEsemenyKeziRegisztracio(esemeny);

                DialogResult = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba a személy beléptetésekor!");
            }

        }

        /// <summary>
        /// Mirrors bOKBeleptetes_Click with the same date range and comment checks, but writes
        /// Tipus 4 in DBZona.KULTER.
        /// </summary>
        private void bOKKileptetes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dpKilepes.SelectedDate == null || tpKilepes.TimeSpan == null)
                {
                    Program.ShowErrorMessageBox("Kérem válasszon dátumot!");
                    return;
                }

                DateTime date = dpKilepes.SelectedDate.Value;
                TimeSpan time = tpKilepes.TimeSpan;
                DateTime dateTime = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);

                if (dateTime <= _kezdoDatumIdo || dateTime >= _vegDatumIdo)
                {
                    Program.ShowErrorMessageBox("A dátumidőnek a tranzakció kezdő és vég ideje között kell lennie!");
                    return;
                }

                string megjegyzes = tbMegjegyzesKilepes.Text;
                string error = null;

                if (string.IsNullOrEmpty(megjegyzes))
                    error = "Kérem írjon be megjegyzést!";

                if (!string.IsNullOrEmpty(error))
                {
                    MessageBoxWindow.Show(error, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                DBTranzakcioEsemeny esemeny = new DBTranzakcioEsemeny();
                esemeny.BelepesiAzonosito = 1;
                esemeny.Kartya = _kartya;
                esemeny.Eszkoz = DBDevice.RENDSZER;
                esemeny.Tipus = 4;
                esemeny.Zona = DBZona.KULTER;
                esemeny.DatumIdo = dateTime;


                esemeny.Esemeny.SetEsemenyTipus(200);
                esemeny.Esemeny.Uzenet = "Tranzakció esemény kézi felvétele";

                string megjegyzes1 = esemeny.ToString();
                esemeny.Esemeny.Megjegyzes1 = megjegyzes1.Substring(0, Math.Min(megjegyzes1.Length, 1000));
                esemeny.Esemeny.Megjegyzes2 = megjegyzes.Substring(0, Math.Min(megjegyzes.Length, 1000));
                esemeny.Esemeny.DatumIdo = esemeny.DatumIdo;


                _repo.TranzakcioEsemenyKeziRegisztracio(esemeny);

                DialogResult = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba a személy kiléptetésekor!");
            }
        }

        /// <summary>
        /// Changes the DBMozgasJogcim of the start record. It does not compare the choice with the
        /// current one, so picking the same item still calls the repository.
        /// </summary>
        private void bOKJogcimValtas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbMozgasJogcimValtas.SelectedItem != null)
                {
                    short mj = (cbMozgasJogcimValtas.SelectedItem as DBMozgasJogcim).Id;
                   
                    
                    _repo.TranzakcioEsemenyMozgasJogcimValtas(_kezdoRekordId, mj);
                    DialogResult = true;
                }
                else
                {
                    Program.ShowWarningMessageBox("Kéram válasszon jogcímet!", "Figyelmeztetés");
                    return;
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKJogcimValtas_Click", "Hiba a jogcím váltásakor!");
            }
        }

        /// <summary>
        /// Does the same for the end record, using _vegRekordId and the exit combo box.
        /// </summary>
        private void bOKKilepesJogcimValtas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbKilepesMozgasJogcimValtas.SelectedItem != null)
                {
                    short mj = (cbKilepesMozgasJogcimValtas.SelectedItem as DBMozgasJogcim).Id;
                    _repo.TranzakcioEsemenyMozgasJogcimValtas(_vegRekordId, mj);
                    DialogResult = true;
                }
                else
                {
                   Program.ShowWarningMessageBox("Kéram válasszon jogcímet!", "Figyelmeztetés");
                    return;
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKKilepesJogcimValtas_Click", "Hiba a kilépési jogcím váltásakor!");
            }
        }

        /// <summary>
        /// Validates person, date, server time, DBMozgasJogcim and comment in that order, then
        /// writes two events, as the next steps show.
        /// </summary>
        private void bOKUjJogcimFelvetele_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               
                string megjegyzes = tbMegjegyzesUjJogcimFelvetele.Text.Trim();

                string error = null;
                if (mddcbSzemelyUjJogcimFelvetele.SelectedItem == null)
                    error = "Kérem válasszon személyt!";
                else if (!dpUjJogcimFelvetele.SelectedDate.HasValue || tpUjJogcimFelvetele.TimeSpan == null)
                    error = "Kérem adjon meg dátumot!";
                else if (dpUjJogcimFelvetele.SelectedDate.Value.Add(tpUjJogcimFelvetele.TimeSpan) > DateTimeServer.Instance.DTNow)
                    error = "A dátum nem lehet nagyobb mint a szerver aktuális ideje!";
                else if (cbUjJogcimFelvetele.SelectedItem == null)
                    error = "Kérem válasszon jogcímet!";
                else if (string.IsNullOrEmpty(megjegyzes))
                    error = "Kérem írjon be megjegyzést!";

                if (!string.IsNullOrEmpty(error))
                {
                    MessageBoxWindow.Show(error, "Hiányzó adat!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                DateTime date = dpUjJogcimFelvetele.SelectedDate.Value;
                TimeSpan time = tpUjJogcimFelvetele.TimeSpan;
                DateTime dateTime = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);

                DBTranzakcioEsemeny esemeny = new DBTranzakcioEsemeny();
                esemeny.BelepesiAzonosito = 1;
                esemeny.Kartya = mddcbSzemelyUjJogcimFelvetele.SelectedItem as DBKartya;
                esemeny.Eszkoz = DBDevice.RENDSZER;
                esemeny.Tipus = 1;
                esemeny.Zona = DBZona.BELTER;
                esemeny.DatumIdo = dateTime;

                esemeny.Esemeny.SetEsemenyTipus(200);
                esemeny.Esemeny.Uzenet = "Tranzakció esemény kézi felvétele";

                string megjegyzes1 = esemeny.ToString();
                esemeny.Esemeny.Megjegyzes1 = megjegyzes1.Substring(0, Math.Min(megjegyzes1.Length, 1000));
                esemeny.Esemeny.Megjegyzes2 = megjegyzes.Substring(0, Math.Min(megjegyzes.Length, 1000));
                esemeny.Esemeny.DatumIdo = esemeny.DatumIdo;

                // The first event, Tipus 1 in DBZona.BELTER, is written without a DBMozgasJogcim.
                _repo.TranzakcioEsemenyKeziRegisztracio(esemeny);

             //kilépés új jogcímről: 
                 DBTranzakcioEsemeny esemeny2 = new DBTranzakcioEsemeny();
                // The second event is placed one second after the first so the two have distinct,
                // ordered times. It carries the chosen DBMozgasJogcim. The two events are separate
                // repository calls, and the catch below only logs, so nothing here removes the
                // first event if the second call fails.
                esemeny2.BelepesiAzonosito = 1;
                esemeny2.Kartya = mddcbSzemelyUjJogcimFelvetele.SelectedItem as DBKartya;
                esemeny2.Eszkoz = DBDevice.RENDSZER;
                esemeny2.Tipus = 4;
                esemeny2.Zona = DBZona.KULTER;
                esemeny2.DatumIdo = dateTime.AddSeconds(1);
                esemeny2.Esemeny.SetEsemenyTipus(200);
                esemeny2.Esemeny.Uzenet = "Tranzakció esemény kézi felvétele";
                megjegyzes1 = esemeny2.ToString();
            esemeny2.Esemeny.Megjegyzes1 = megjegyzes1.Substring(0, Math.Min(megjegyzes1.Length, 1000));
            esemeny2.Esemeny.Megjegyzes2 = megjegyzes.Substring(0, Math.Min(megjegyzes.Length, 1000));
            esemeny2.Esemeny.DatumIdo = esemeny2.DatumIdo;
            esemeny2.MozgasJogcimId = (cbUjJogcimFelvetele.SelectedItem as DBMozgasJogcim).Id;

            _repo.TranzakcioEsemenyKeziRegisztracioMozgasJogcimmel(esemeny2);
           

                DialogResult = true;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bOKUjJogcimFelvetele_Click", "Hiba az új jogcím felvételekor!");
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so a caller using ShowDialog gets false.
        /// </summary>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

    }
}
