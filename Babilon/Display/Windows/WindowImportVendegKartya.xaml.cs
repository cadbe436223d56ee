/*
 * Imports a grid of guest-card rows into the database on a background thread while a progress bar
 * is shown. The click handler collects the grid rows and passes them to ImportAsync, together with
 * the property names in ListTulajdonsag and the user's first csatolo. ImportAsync starts
 * ImportVendegKartya through a delegate's BeginInvoke. ImportVendegKartya registers groups,
 * properties, guests and cards inside one transaction and rolls back on any error; after Commit it
 * sends a cache refresh to the UI context captured in the constructor. ImportCallbackMethod then
 * ends the call on that same context, shows any error and closes the progress bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using Babilon.Display.Regisztracio;
using Babilon.Display.Windows;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Forms;
using TalsaTix.Interfaces;
using System.Windows;
using Elvelor.Display.Regisztracio;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowImportVendegKartya.xaml
    /// </summary>
    public partial class WindowImportVendegKartya : MyWindow, INotifyPropertyChanged
    {

        #region Változók

        /// <summary>
        /// Property names, one per value column, in the same order as each row's ListTulajdonsag
        /// values. ImportVendegKartya looks up the name for value j at index j, so this list needs
        /// at least as many entries as any row has values. It starts empty here and the worker
        /// receives a reference to this same list.
        /// </summary>
        public List<string> ListTulajdonsag;

        /// <summary>
        /// Captured on the thread that creates the window, so the worker can run the cache refresh
        /// and the callback's error handling back on that thread through Send.
        /// </summary>
        private SynchronizationContext _context;

        #endregion

        public WindowImportVendegKartya()
        {
            // xaml file betöltése
            InitializeComponent();

            // UI szál referencia lekérése
            _context = SynchronizationContext.Current;

            ListTulajdonsag = new List<string>();
        }

        #region Property

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; when there are no subscribers nothing
        /// happens.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when the grid is empty. Each grid entry is cast with as, so an entry that
        /// is not a DBImportVendegKartya enters the list as null. OC[0] throws when the user has no
        /// csatolo. That failure, and any other failure before the worker starts, is logged and
        /// shown here; failures inside the import surface later in ImportCallbackMethod.
        /// </summary>
        private void extraButton1_OnClick(object sender)
        {
            try
            {
                if (ucImportVendegKartya.ucGV.OCEntities.Count == 0)
                    return;

                List<DBImportVendegKartya> list = new List<DBImportVendegKartya>();

                foreach (ICSV csv in ucImportVendegKartya.ucGV.OCEntities)
                {
                    list.Add(csv as DBImportVendegKartya);
                }

                ImportAsync(list, ListTulajdonsag, DataSources.Instance.Felhasznalo.ListCsatolo.OC[0]);

                // The count shown is the number of grid rows handed to the import.
                MessageBoxWindow.Show(String.Format("{0} db személy adat importálva!", ucImportVendegKartya.ucGV.OCEntities.Count), "Információ", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (MyException ex)
            {
                Program.LogExceptionAndMessageBox(ex, "extraButton1_OnClick", ex.Message);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "extraButton1_OnClick", "Hiba az adatok importálásakor! ");
            }
        }

        /// <summary>
        /// Passes the delegate itself as the async state so ImportCallbackMethod can cast it back
        /// and call EndInvoke on the same instance. BeginInvoke queues ImportVendegKartya on a
        /// thread-pool thread and returns at once, so the progress bar opens while the worker runs.
        /// </summary>
        private void ImportAsync(List<DBImportVendegKartya> list, List<string> tulajdonsag, DBCsatolo csatolo)
        {
            AsyncImportDelegate del = new AsyncImportDelegate(ImportVendegKartya);
            AsyncCallback callback = new AsyncCallback(ImportCallbackMethod);
            del.BeginInvoke(list, tulajdonsag, csatolo, callback, del);

            Program.ShowProgressBar(String.Format("Adatok importálása..."), 0, true, this, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread when ImportVendegKartya finishes. EndInvoke rethrows any
        /// exception the import threw. A MyException from a failed group or card registration
        /// therefore reaches the user with its own text, while other exceptions get the generic
        /// message. The finally closes the progress bar whether the import succeeded or failed.
        /// </summary>
        private void ImportCallbackMethod(IAsyncResult ar)
        {
            Action del = () =>
            {
                try
                {
                    IAsyncResult result = ar;
                    AsyncImportDelegate invokeDelegate = (AsyncImportDelegate)result.AsyncState;
                    invokeDelegate.EndInvoke(ar);
                }
                catch (MyException ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "ImportCallbackMethod", ex.Message);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "ImportCallbackMethod", "Hiba az adatok importálásakor! ");
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker until the lambda has run on the captured context, so logging,
            // the message box and closing the progress bar all happen there.
            _context.Send(new SendOrPostCallback(o =>
            {
                del();

            }), ar);
        }

        /// <summary>
        /// Signature mirrors ImportVendegKartya so that method can be run through BeginInvoke and
        /// EndInvoke.
        /// </summary>
        public delegate void AsyncImportDelegate(List<DBImportVendegKartya> list, List<string> tulajdonsag, DBCsatolo csatolo);

        /// <summary>
        /// Vendég kártya importálás
        /// </summary>
        /// <param name="list">vendégkartyák listája</param>
        /// <param name="tulajdonsag">tulajdonság nevek listája</param>
        public void ImportVendegKartya(List<DBImportVendegKartya> list, List<string> tulajdonsag, DBCsatolo csatolo)
        {
            try
            {
                Program.LogInformation("Vendégek kártya adatok importálása.");

                // Holds the groups created during this run; incoming group names are matched only
                // against these, not against groups already in the database.
                ObservableCollection<DBVendegCsoport> listVCS = new ObservableCollection<DBVendegCsoport>();
                // Holds the properties registered during this run, keyed by name. It starts empty,
                // so the first occurrence of each property name in the import registers a new
                // DBTulajdonsag.
                Dictionary<string, DBTulajdonsag> dictTul = new Dictionary<string, DBTulajdonsag>();
                // Maps each group id created here to the property names already granted to it, so
                // each grant through JogVCSTulFrissites happens once per group.
                Dictionary<int, List<string>> dictTulajdonsagok = new Dictionary<int, List<string>>();

                List<DBVendeg> listVendeg = new List<DBVendeg>();
                List<DBKartya> listKartya = new List<DBKartya>();

                // Everything from here to Commit shares one transaction, and the catch rolls it
                // back, so a failure on any row discards every row of the import.
                DataSources.Instance.DataManager.BeginTransaction(true);

                int i = 0;

                VendegCsoportRepository vcsRep = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
                VendegRepository vRep = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
                KartyaRepository kaRep = new KartyaRepository(DataSources.Instance.CreateRepositoryInfo());
                JogVCSTulRepository jogTulRep = new JogVCSTulRepository(DataSources.Instance.CreateRepositoryInfo());
                TulajdonsagRepository tulRep = new TulajdonsagRepository(DataSources.Instance.CreateRepositoryInfo());

                foreach (DBImportVendegKartya item in list)
                {
                    DBVendegCsoport dbvcstmp = new DBVendegCsoport();
                    dbvcstmp.Nev = item.VendegCsoportNev;

                    bool isvan = false;
                    // Case-insensitive, trimmed comparison: a row with " VIP " reuses a group
                    // registered earlier in this run as "vip". Once listVCS is non-empty, a row
                    // with a null group name throws a NullReferenceException here.
                    foreach (var vcs in listVCS)
                    {
                        if (vcs.Nev.ToLower().Trim() == dbvcstmp.Nev.ToLower().Trim())
                        {
                            dbvcstmp = vcs;
                            isvan = true;
                            break;
                        }
                    }

                    if (!isvan)
                    {
                        dbvcstmp.Csatolo = csatolo;

                        // A new group gets the passed csatolo and is registered with its current
                        // property list. Its Id comes from the response, and it starts with an
                        // empty grant list in dictTulajdonsagok.
                        EntityDBOperationResponse resVcs = vcsRep.VendegCsoportRegisztracio(dbvcstmp, new List<DBVendegCsoportTulajdonsag>(dbvcstmp.TulajdonsagList.Values),
                            new List<DBTulajdonsag>(), new List<VWJogEszkozCsoportVendegCsoport>(), false);

                        if (resVcs.Error > 0)
                            throw new MyException(String.Format("A {0} személy csoportot nem sikerült az adatbázisba importálni!\n{1}", dbvcstmp.Nev, resVcs.Message));

                        dbvcstmp.Id = (int)resVcs.Id;
                        listVCS.Add(dbvcstmp);

                        dictTulajdonsagok.Add(dbvcstmp.Id, new List<string>());
                    }

                    DBVendeg vendeg = new DBVendeg();
                    vendeg.Nev = item.VendegNev;
                    vendeg.VendegCsoport = dbvcstmp.Copy();

                    // j walks item.ListTulajdonsag and tulajdonsag in step, so value j belongs to
                    // property name tulajdonsag[j]. Empty values are skipped but still advance j,
                    // which keeps the columns aligned; for example, values ["", "12"] with names
                    // ["A", "B"] give the guest only B = 12.
                    int j = 0;
                    foreach (var tul in item.ListTulajdonsag)
                    {
                        if (!String.IsNullOrEmpty(tul))
                        {
                            DBVendegTulajdonsag vtul = new DBVendegTulajdonsag();
                            vtul.Ertek = tul;

                            // For a known property, the value is attached under that property's
                            // Id, and the group is granted the property the first time this group
                            // meets that name.
                            if (dictTul.ContainsKey(tulajdonsag[j]))
                            {
                                var temptul = dictTul[tulajdonsag[j]];
                                vtul.Tulajdonsag = temptul;

                                vendeg.ODTulajdonsag.Add(temptul.Id, vtul);

                                if (!dictTulajdonsagok[dbvcstmp.Id].Contains(tulajdonsag[j]))
                                {
                                    DBVendegCsoportTulajdonsag vcstul = new DBVendegCsoportTulajdonsag();
                                    vcstul.Tulajdonsag = temptul;
                                    vcstul.Jog = true;

                                    jogTulRep.JogVCSTulFrissites(dbvcstmp, new Dictionary<int, DBVendegCsoportTulajdonsag>(), new List<DBVendegCsoportTulajdonsag>() { vcstul });
                                    dictTulajdonsagok[dbvcstmp.Id].Add(tulajdonsag[j]);
                                }

                            }
                            else
                            {
                                // For an unknown property, it is registered, granted to the
                                // current group, recorded in both lookup tables and attached to
                                // the guest under tuls.Id, so later rows reuse it instead of
                                // registering it again.
                                DBTulajdonsag tuls = new DBTulajdonsag();
                                tuls.Nev = tulajdonsag[j];

                                // mentjük a tulajdonság
                                tulRep.TulajdonsagRegisztracio(tuls);

                                DBVendegCsoportTulajdonsag vcstul = new DBVendegCsoportTulajdonsag();
                                vcstul.Tulajdonsag = tuls;
                                vcstul.Jog = true;

                                jogTulRep.JogVCSTulFrissites(dbvcstmp, new Dictionary<int, DBVendegCsoportTulajdonsag>(), new List<DBVendegCsoportTulajdonsag>() { vcstul });
                                dictTulajdonsagok[dbvcstmp.Id].Add(tulajdonsag[j]);
                                dictTul.Add(tuls.Nev, tuls);

                                vtul.Tulajdonsag = tuls;

                                vendeg.ODTulajdonsag.Add(tuls.Id, vtul);
                            }

                        }

                        j++;
                    }

                    // mentjük a vendéget
                    EntityDBOperationResponse resVendeg = vRep.VendegRegisztracio(vendeg);
                    // The saved guest is kept in listVendeg for the cache refresh after Commit;
                    // the card below points to this same object.
                    vendeg.Id = (int)resVendeg.Id;
                    listVendeg.Add(vendeg);

                    // mentjük a kártyát
                    DBKartya kartya = new DBKartya();
                    kartya.Szam = item.Szam;
                    kartya.Szabvany = item.Szabvany;
                    kartya.Vendeg = vendeg;
                    kartya.KartyaCsoport = DBKartyaCsoport.NORMAL;

                    var resKartya = kaRep.KartyaRegisztracio(kartya);

                    // The Id is copied before the error check. On Error > 0 the MyException aborts
                    // the whole import, and its message names the card number.
                    kartya.Id = (int)resKartya.Id;
                    if (resKartya.Error > 0)
                        throw new MyException(String.Format("A {0} számú kártyát nem sikerült az adatbázisba importálni!\n{1}", kartya.Szam, resKartya.Message));

                    listKartya.Add(kartya);

                    i++;

                    // Percentage of rows done, truncated: row 3 of 8 gives 3 / 8 * 100 = 37.5,
                    // shown as 37.
                    Program.SetProgressBarValue((int)((double)i / list.Count * 100));
                }

                // Reached only after every row has been saved without an exception.
                DataSources.Instance.DataManager.Commit();

                // Runs after Commit on the captured context and refreshes, in its provider, each
                // group, guest and card created in this run, so the caches only receive committed
                // rows.
                SendOrPostCallback refreshEntitiesContext = delegate(object o)
                {
                    foreach (var vcs in listVCS)
                    {
                        TalsaTix.DatabaseManager.Entities.DBVendegCsoportProvider.Instance.RefreshEntity(vcs);
                    }

                    foreach (var vendeg in listVendeg)
                    {
                        TalsaTix.DatabaseManager.Entities.DBVendegProvider.Instance.RefreshEntity(vendeg);
                    }

                    foreach (var kartya in listKartya)
                    {
                        TalsaTix.DatabaseManager.Entities.DBKartyaProvider.Instance.RefreshEntity(kartya);
                    }
                };

                _context.Send(refreshEntitiesContext, null);
            }
            catch (Exception ex)
            {
                // Rolls back the whole transaction, logs, and rethrows so that EndInvoke in
                // ImportCallbackMethod sees the exception.
                DataSources.Instance.DataManager.Rollback();
                Program.LogException(ex, "ImportVendegKartya", "Hiba az importáláskor");

                throw ex;
            }
        }
    }
}
