/*
 * Keeps one process-wide, observable cache of VendegCsoport rows keyed by Id, filled by repository
 * queries that run on a thread-pool thread through delegate BeginInvoke. Each query's callback
 * marshals back through the SynchronizationContext captured at construction and merges the results
 * into ODVendegCsoport there, between ShowProgressBar and CloseProgressBar, so both delegates must
 * be set before any load starts. _isOsszesLekerdezve gates single-row updates in RefreshEntity and
 * the property-change handling; it is set as soon as a full load starts, not when it ends.
 * Per-group properties and work-time template ids are loaded the same way but written onto the
 * passed entity.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using Babilon.Display;
using FirebirdSql.Data;
using FirebirdSql.Data.FirebirdClient;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A VendegCsoport tábla tárolója
    /// </summary>
    public class DBVendegCsoportProvider : EntityBase
    {
        /// <summary>
        /// Statikus változó az Instance singleton implementációjához
        /// </summary>
        private static DBVendegCsoportProvider _instance;

        /// <summary>
        /// Aktuális szál kontextusa
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Betöltött VendegCsoport tábla sorainak tárolója
        /// </summary>
        private ObservableDictionary<int, DBVendegCsoport> _odVendegCsoport;

        /// <summary>
        /// Le lettek-e kérdezve az összes adat
        /// </summary>
        private bool _isOsszesLekerdezve;

        /// <summary>
        /// Folyamatjelző megjelenítése
        /// </summary>
        public ShowProgressBarDelegate ShowProgressBar;

        /// <summary>
        /// Folyamatjelző bezárása
        /// </summary>
        public CloseProgressBarDelegate CloseProgressBar;

        /// <summary>
        /// Statikus konstruktor, beállítja az _instance-t
        /// </summary>
        static DBVendegCsoportProvider()
        {
            // Runs once, on first access to the type, so the constructor captures the
            // synchronization context of whichever thread touches the class first; that first
            // access needs to be on the GUI thread for the callbacks to land there.
            _instance = new DBVendegCsoportProvider();
        }

        /// <summary>
        /// Privát konstruktor, csak a statikus konstruktor hozza létre az osztályt
        /// </summary>
        private DBVendegCsoportProvider()
        {
            _context = SynchronizationContext.Current;

            _odVendegCsoport = new ObservableDictionary<int, DBVendegCsoport>();

            // Subscribing here also forces DBTulajdonsagProvider.Instance into existence; the
            // handler keeps the cached groups' property lists in step with that provider.
            DBTulajdonsagProvider.Instance.ChangedEvent += new DBTulajdonsagProvider.ChangedEventHandler(Instance_ChangedEvent);
        }

        /// <summary>
        /// A singleton implementáció egyetlen statikus objektuma
        /// </summary>
        public static DBVendegCsoportProvider Instance { get { return _instance; } }

        /// <summary>
        /// Betöltött VendegCsoport táblasorok tárolója ObservableCollection típusban
        /// </summary>
        public ObservableDictionary<int, DBVendegCsoport> ODVendegCsoport { get { return _odVendegCsoport; } }

        /// <summary>
        /// Összes VendegCsoport táblasor lekérdezése
        /// </summary>
        /// <returns></returns>
        public ObservableDictionary<int, DBVendegCsoport> GetOsszesVendegCsoport()
        {
            try
            {
                // When a load has already started or finished, the same live dictionary is handed
                // back without querying again.
                if (_isOsszesLekerdezve) return ODVendegCsoport;

                // Returns before the data arrives; on a first load callers get the still-empty
                // dictionary, which is filled later on the GUI thread, so they should bind to it
                // rather than read it once.
                _refreshAsync();
                // The flag is set only after the start succeeds, so a start-up exception leaves it
                // false and the next call tries again; a failed query resets it in
                // RefreshCallbackMethod.
                _isOsszesLekerdezve = true;
                return ODVendegCsoport;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "GetOsszesVendegCsoport", "Hiba a Személy csoportok lekérdezésekor");
                return ODVendegCsoport;
            }
        }

        /// <summary>
        /// Összes DBVendegCsoport lekérdezése
        /// </summary>
        public void RefreshOsszesVendegCsoport()
        {
            try
            {
                // Unlike GetOsszesVendegCsoport, this always starts a new query and merges the
                // result into the existing entries.
                _refreshAsync();
                _isOsszesLekerdezve = true;
            }
            catch (Exception ex) { Program.LogExceptionAndMessageBox(ex, "RefreshOsszesVendegCsoport", "Hiba a Személy csoportok lekérdezésekor"); }
        }

        /// <summary>
        /// Alapállapotba hozza az osztályt, mintha most lenne példányosítva
        /// A bejelentkezés kiiktatása miatt alkalmazuk
        /// </summary>
        public void Init()
        {
            // Emptying the dictionary makes the next load take the fast path in
            // RefreshCallbackMethod, adding rows in sorted order instead of merging.
            _odVendegCsoport.Clear();
            _isOsszesLekerdezve = false;
        }

        /// <summary>
        /// EGY táblasor frissítése
        /// </summary>
        /// <param name="entity"></param>
        public void RefreshEntity(DBVendegCsoport entity)
        {
            // Row changes are applied only once a full load has started; before that the
            // dictionary is left alone, and the coming load brings the row anyway.
            if (_isOsszesLekerdezve)
            {
                if (_odVendegCsoport.ContainsKey(entity.Id))
                {
                    // A row that is present and deleted is removed; one that is present and alive
                    // has its cached instance updated in place, so bound views keep the same
                    // object; one that is absent and deleted is ignored.
                    if (entity.IsDeleted) _odVendegCsoport.Remove(entity.Id);
                    else
                    {
                        _odVendegCsoport[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    // This uses Add, not AddSorted, so a new row is not placed in INevComparer
                    // order the way full loads place rows.
                    if (!entity.IsDeleted) _odVendegCsoport.Add(entity.Id, entity);
                }
            }
            // This runs even when no full load has happened, forwarding each of the entity's
            // properties to DBTulajdonsagProvider.
            foreach (DBVendegCsoportTulajdonsag vct in entity.TulajdonsagList.Values)
            {
                DBTulajdonsagProvider.Instance.RefreshEntity(vct.Tulajdonsag);
            }
        }
        /// <summary>
        /// EGY DBVendegCsoport tulajdonságainak frissítése
        /// </summary>
        /// <param name="entity"></param>
        public void RefreshTulajdonsag(DBVendegCsoport entity) 
        {
            try
            {
                // The try only covers starting the query; failures inside the query are caught and
                // logged in TulajdonsagLekerdezesCallbackMethod.
                LekerdezesVendegCsoportTulajdonsagAsync(entity);
            }
            catch (Exception ex) { Program.LogExceptionAndMessageBox(ex, "RefreshTulajdonsag", "Hiba a Személy csoport tulajdonságok lekérdezésekor"); }
        }

        public void RefreshMunkaidoSablon(DBVendegCsoport entity)
        {
            try
            {
                // Same pattern: the result is written to entity.MunkaidoSablonId, and errors
                // surface in MunkaidoSablonLekerdezesCallbackMethod.
                LekerdezesVendegCsoportMunkaidoSablonAsync(entity);
            }
            catch (Exception ex) { Program.LogExceptionAndMessageBox(ex, "RefreshMunkaidoSablon", "Hiba a Személy csoport munkaidő sablon lekérdezésekor"); }
        }

        /// <summary>
        /// Handles DBTulajdonsagProvider.ChangedEvent by pruning and refreshing the property lists
        /// of the cached groups; the sender must be that provider, since ODTulajdonsag is read from
        /// the cast result.
        /// </summary>
        private void Instance_ChangedEvent(object sender)
        {
            DBTulajdonsagProvider tulajdonsagProvider = sender as DBTulajdonsagProvider;
            if (_isOsszesLekerdezve)
            {
                foreach (DBVendegCsoport csoport in _odVendegCsoport.Values)
                    {
                        // Keys are copied first because removing from TulajdonsagList while
                        // enumerating its own Keys would throw. Example: a group holding property
                        // ids 3 and 7, while the provider holds only 3, loses 7 and has 3
                        // refreshed from the provider's entry.
                        List<int> tcsList = new List<int>(csoport.TulajdonsagList.Keys);
                        foreach (int tcsId in tcsList)
                        {
                            if (!tulajdonsagProvider.ODTulajdonsag.ContainsKey(tcsId))
                                csoport.TulajdonsagList.Remove(tcsId);
                            else
                            {
                                csoport.TulajdonsagList[tcsId].Tulajdonsag.Refresh(tulajdonsagProvider.ODTulajdonsag[tcsId]);
                            }
                        }
                    }
            }
        }

        #region Frissítő-rutinok
        /// <summary>
        /// These delegate types exist for BeginInvoke and EndInvoke, which run the target method on
        /// a thread-pool thread.
        /// </summary>
        public delegate ObservableDictionary<int, DBVendegCsoport> AsyncLekerdezesDelegate();
        public delegate void AsyncTulajdonsagLekerdezesDelegate(DBVendegCsoport entity);
        public delegate void AsyncMunkaidoSablonLekerdezesDelegate(DBVendegCsoport entity);

        /// <summary>
        /// Aszinkron lekérdezés indítása
        /// </summary>
        private void _refreshAsync()
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            // The delegate itself is passed as the state so the callback can call EndInvoke on the
            // same instance, which collects the result or rethrows the query's exception.
            del.BeginInvoke(new AsyncCallback(RefreshCallbackMethod), del);
            // The bar is shown on the calling thread after the query starts; when that is the GUI
            // thread of a WinForms or WPF context, the callback's Send runs only once that thread
            // is back in its message loop, so the bar opens before CloseProgressBar.
            ShowProgressBar("Személy csoportok lekérdezése...", 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Async callback metódus
        /// </summary>
        /// <param name="ar"></param>
        private void RefreshCallbackMethod(IAsyncResult ar)
        {
            // this is to execute on the GUI thread
            SendOrPostCallback sendOrPostCallBack_delegate = delegate(object o)
            {
                try
                {
                    IAsyncResult __ar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate _del = (AsyncLekerdezesDelegate)__ar.AsyncState;
                    // EndInvoke rethrows any exception from _lekerdezes, which the catch below
                    // turns into a reset flag and a message box.
                    ObservableDictionary<int, DBVendegCsoport> list = _del.EndInvoke(__ar);
                    List<DBVendegCsoport> sortedList = new List<DBVendegCsoport>(list.Values);
                    INevComparer nevComparer = new INevComparer();
                    // Sorting once with INevComparer gives the order used both for the plain adds
                    // and for the AddSorted insertions below.
                    sortedList.Sort(nevComparer);
                    // With an empty cache (a first load or a load after Init), all rows are added
                    // in sorted order; otherwise the result is merged, so existing objects and
                    // bindings survive.
                    if (ODVendegCsoport.Count == 0)
                    {
                        foreach (DBVendegCsoport ent in sortedList)
                        {
                            ODVendegCsoport.Add(ent.Id, ent);
                        }
                    }
                    else
                    {
                        foreach (DBVendegCsoport ent in sortedList)
                        {
                            if (ODVendegCsoport.ContainsKey(ent.Id)) ODVendegCsoport[ent.Id].Refresh(ent);
                            else ODVendegCsoport.AddSorted(ent.Id, ent, nevComparer);
                        }
                        // Stale keys are collected first because removing while enumerating Values
                        // would throw. Example: cache 1, 2, 5 and result 2, 5, 9 refreshes 2 and
                        // 5, inserts 9 in order, then removes 1.
                        List<int> removeKeys = new List<int>();
                        foreach (DBVendegCsoport ent in ODVendegCsoport.Values)
                        {
                            if (!list.ContainsKey(ent.Id)) removeKeys.Add(ent.Id);
                        }
                        foreach (int id in removeKeys)
                        {
                            ODVendegCsoport.Remove(id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the flag lets the next GetOsszesVendegCsoport call start a new
                    // load.
                    _isOsszesLekerdezve = false;
                    Program.LogExceptionAndMessageBox(ex, "RefreshCallbackMethod", "Hiba a Személy csoportok lekérdezésekor");
                }
                finally
                {
                    // Runs on both success and failure, pairing each ShowProgressBar from
                    // _refreshAsync.
                    CloseProgressBar();
                }
            };
            // Send blocks this worker thread until the context's thread has run the merge, so the
            // dictionary is changed only on that thread.
            _context.Send(sendOrPostCallBack_delegate, ar);
        }

        /// <summary>
        /// Adatok lekérdezése a VendegCsoport táblából
        /// </summary>
        /// <returns></returns>
        private ObservableDictionary<int, DBVendegCsoport> _lekerdezes()
        {
            ObservableDictionary<int, DBVendegCsoport> list = new ObservableDictionary<int, DBVendegCsoport>();
            int t = Environment.TickCount;
            // Each call builds a new repository from fresh
            // DataSources.Instance.CreateRepositoryInfo output, and the query runs on the
            // thread-pool thread.
            VendegCsoportRepository repository = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
            list = repository.VendegCsoportOsszesLekerdezes();
            return list;
        }
        /// <summary>
        /// Tulajdonságok aszinkron lekérdezésének indítása
        /// </summary>
        private void LekerdezesVendegCsoportTulajdonsagAsync(DBVendegCsoport entity)
        {
            AsyncTulajdonsagLekerdezesDelegate del = _lekerdezesTulajdonsag;
            // Same BeginInvoke pattern as _refreshAsync, with the entity passed to the query and
            // the delegate passed as state.
            del.BeginInvoke(entity, new AsyncCallback(TulajdonsagLekerdezesCallbackMethod), del);
            ShowProgressBar("Személy csoport tulajdonságok lekérdezése...", 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Async callback metódus
        /// </summary>
        /// <param name="ar"></param>
        private void TulajdonsagLekerdezesCallbackMethod(IAsyncResult ar)
        {
            // this is to execute on the GUI thread
            SendOrPostCallback sendOrPostCallBack_delegate = delegate(object o)
            {
                try
                {
                    IAsyncResult __ar = (IAsyncResult)o;
                    AsyncTulajdonsagLekerdezesDelegate _del = (AsyncTulajdonsagLekerdezesDelegate)__ar.AsyncState;
                    // There is no result to merge; EndInvoke is called to surface the query's
                    // exception and complete the call.
                    _del.EndInvoke(__ar);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "TulajdonsagLekerdezesCallbackMethod", "Hiba a Személy csoport tulajdonságok lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            _context.Send(sendOrPostCallBack_delegate, ar);
        }
        /// <summary>
        /// Adatok lekérdezése a VendegCsoportTulajdonsag táblából
        /// </summary>
        /// <returns></returns>
        private void _lekerdezesTulajdonsag(DBVendegCsoport entity)
        {
            int t = Environment.TickCount;
            VendegCsoportRepository repository = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
            Dictionary<int, DBVendegCsoportTulajdonsag> list = repository.VendegCsoportTulajdonsagLekerdezes(entity);
            // The list is assigned on the worker thread, before the callback runs on the GUI
            // thread.
            entity.TulajdonsagList = list;
        }
        /// <summary>
        /// Munkaidő sablon aszinkron lekérdezésének indítása
        /// </summary>
        private void LekerdezesVendegCsoportMunkaidoSablonAsync(DBVendegCsoport entity)
        {
            AsyncMunkaidoSablonLekerdezesDelegate del = _lekerdezesMunkaidoSablon;
            del.BeginInvoke(entity, new AsyncCallback(MunkaidoSablonLekerdezesCallbackMethod), del);
            ShowProgressBar("Személy csoport munkaidő sablon lekérdezése...", 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Async callback metódus
        /// </summary>
        /// <param name="ar"></param>
        private void MunkaidoSablonLekerdezesCallbackMethod(IAsyncResult ar)
        {
            // this is to execute on the GUI thread
            SendOrPostCallback sendOrPostCallBack_delegate = delegate(object o)
            {
                try
                {
                    IAsyncResult __ar = (IAsyncResult)o;
                    AsyncMunkaidoSablonLekerdezesDelegate _del = (AsyncMunkaidoSablonLekerdezesDelegate)__ar.AsyncState;
                    // As for properties, only errors are handled here, and _isOsszesLekerdezve is
                    // not touched.
                    _del.EndInvoke(__ar);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "MunkaidoSablonLekerdezesCallbackMethod", "Hiba a Személy csoport munkaidő sablon lekérdezésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            _context.Send(sendOrPostCallBack_delegate, ar);
        }

        /// <summary>
        /// Adatok lekérdezése a VendegCsoportMunkaidoSablon táblából
        /// </summary>
        /// <returns></returns>
        private void _lekerdezesMunkaidoSablon(DBVendegCsoport entity)
        {
            int t = Environment.TickCount;
            RelVendegCsoportMunkaidoSablonRepository repository = new RelVendegCsoportMunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
            // Looks up the template id by the group's Id and stores it on the passed entity from
            // the worker thread.
            entity.MunkaidoSablonId = repository.VendegCsoportMunkaidoSablonIdLekerdezes(entity.Id);
        }
        #endregion
    }
}
