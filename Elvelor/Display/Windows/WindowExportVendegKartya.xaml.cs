/*
 * Loads guest card data on a background thread and shows it in a grid that can be exported. After
 * the window's first Loaded event sets the grid columns, the query runs through the delegate's
 * BeginInvoke while a progress bar is shown. The completion callback is marshalled back through
 * the SynchronizationContext captured in the constructor, where the grid's collection is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Elvelor.Display.Regisztracio;
using TalsaTix.DatabaseManager.Entities;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Babilon.Display;
using TalsaTix.DatabaseManager;
using TalsaTix.Interfaces;

namespace Elvelor.Display.Windows
{
    public partial class WindowExportVendegKartya : TalsaTix.WPF.Controls.MyWindow, INotifyPropertyChanged
    {
        
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public delegate List<DBImportVendegKartya> AsyncImportDelegate();
        /// <summary>
        /// Lets the background completion callback run its grid update on the thread that created
        /// the window.
        /// </summary>
        private SynchronizationContext _context;

        public WindowExportVendegKartya()
        {
            InitializeComponent();
            // Read in the constructor because it runs on the UI thread, the thread that Send later
            // targets.
            _context = SynchronizationContext.Current;
            this.Loaded += WindowExportVendegKartya_Loaded;
        }

        void WindowExportVendegKartya_Loaded(object sender, RoutedEventArgs e)
        {
            ucExportVendegKartya.ucGV.ListColumnHeaderItem = DictColumnHeaderItem.DBImportVendegKartyaListColumnHeaderItemForExport();
            // Unsubscribing makes the column setup and query run only on the first Loaded event.
            this.Loaded -= WindowExportVendegKartya_Loaded;
            LekerdezesAsync();
        }

        private void extraButton1_OnClick(object sender)
        {
            try
            {
                // Exports a list copy of whatever rows the grid currently holds.
                ucExportVendegKartya.ucGV.Export(ucExportVendegKartya.ucGV.OCEntities.ToList());
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "extraButton1_OnClick", "Hiba az adatok exportálásakor! ", null);
            }
        }


        private void LekerdezesAsync()
        {
            KartyaRepository repo = new KartyaRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncImportDelegate d = repo.VendegKartyaAdatokLekerdezes;
            // The delegate is passed as the async state so the callback can recover it and call
            // EndInvoke.
            IAsyncResult ar = d.BeginInvoke(LekerdezesCallbackMethod, d);
            Program.ShowProgressBar(String.Format("Személy adatok betöltése..."), 100, false, this, "Kérem várjon");

        }


        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback =
              delegate(object o)
              {
                  try
                  {
                      IAsyncResult res = (IAsyncResult)o;
                      AsyncImportDelegate d = (AsyncImportDelegate)res.AsyncState;
                      // EndInvoke rethrows any exception raised by the query, so it lands in the
                      // catch below.
                      ucExportVendegKartya.ucGV.OCEntities = new ObservableCollection<ICSV>(d.EndInvoke(res));
                  }
                  catch (Exception ex)
                  {
                      Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", "Hiba az adatok lekérdezésekor! ", null);
                  }
                  finally
                  {
                      // Closes the progress bar opened in LekerdezesAsync whether the query
                      // succeeded or failed.
                      Program.CloseProgressBar();
                  }

              };
            // Send blocks the worker thread until the UI thread has run the callback.
            _context.Send(callback, ar);

        }

    }
}
