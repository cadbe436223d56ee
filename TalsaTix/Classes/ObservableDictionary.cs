/*
 * Keeps a Dictionary for lookup by key and an ObservableCollection of the same values in display
 * order for binding. Every mutating method here updates both. Each change to OC raises
 * PropertyChanged for Count through OC_CollectionChanged. Writes made directly through the public
 * Dict skip OC and leave the two out of step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace TalsaTix.Classes
{
    public class ObservableDictionary<TKey, TValue> : INotifyPropertyChanged
    {
        #region #### CONSTRUCTORS ##############################################
        public ObservableDictionary()
        {
            Dict = new Dictionary<TKey, TValue>();
            OC = new ObservableCollection<TValue>();
        }

        public ObservableDictionary(Dictionary<TKey, TValue> d)
            : this()
        {
            // Entries are added in the enumeration order of d.
            foreach (KeyValuePair<TKey, TValue> pair in d)
            {
                Add(pair.Key, pair.Value);
            }
        }
        #endregion ################################################# CONSTRUCTORS #

        #region #### PUBLIC PROPERTIES ##########################################
        public Dictionary<TKey, TValue> Dict { get; private set; }

        private ObservableCollection<TValue> _oc;
        public ObservableCollection<TValue> OC
        {
            get { return _oc; }
            // Moves the CollectionChanged handler from the old collection to the new one, so Count
            // notifications follow the current collection.
            private set
            {
                if (_oc == value)
                    return;
                if (_oc != null)
                    OC.CollectionChanged -= OC_CollectionChanged;
                _oc = value;
                OC.CollectionChanged += OC_CollectionChanged;
                OnPropertyChanged("Values");
                OnPropertyChanged("OC");
            }
        }
        #endregion ############################################# PUBLIC PROPERTIES #

        #region #### READONLY PROPERTIES ######################################
        /// <summary>
        /// Read from OC, the collection that bindings see.
        /// </summary>
        public int Count
        {
            get { return OC.Count; }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get { return Dict.Keys; }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return Dict.Values; }
        }
        #endregion ############################################# PUBLIC PROPERTIES #

        #region #### INDEXER #################################################
        public TValue this[TKey key]
        {
            get
            {
                return Dict[key];
            }
            // The key must already exist, because Dict[key] is read before anything is written.
            // The new value takes the old value's position in OC: with OC [a, b, c] and b's key
            // set to d, the index is 1, b is removed and d is inserted at 1, giving [a, d, c]. If
            // the old value is not in OC, the new one goes in at index 0.
            set
            {
                int i = 0;
                if (OC.Contains(Dict[key]))
                {
                    i = OC.IndexOf(Dict[key]);
                    OC.Remove(Dict[key]);
                }
                Dict[key] = value;
                OC.Insert(i, Dict[key]);
            }
        }
        #endregion ################################################ INDEXER #
        #region #### INotifyPropertyChanged ###################################
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion #########################################################################
        void OC_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Count");
        }

        public void Clear()
        {
            Dict.Clear();
            OC.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return Dict.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            Dict.Add(key, value);
            OC.Add(value);
        }

        /// <summary>
        /// Scans linearly for the first value that is not less than the new one and inserts before
        /// it, so the new item lands ahead of equal values. Example: [1, 3, 5] plus 3 stops at
        /// index 1, giving [1, new 3, 3, 5].
        /// </summary>
        public void AddSorted(TKey key, TValue value, IComparer<TValue> comparer)
        {
            int i = 0;
            while (i < Count && comparer.Compare(OC[i], value) < 0)
                i++;
            Insert(i, key, value);
        }

        /// <summary>
        /// Dict.Add runs first, so a duplicate key throws ArgumentException before OC is changed.
        /// </summary>
        public void Insert(int index, TKey key, TValue value)
        {
            Dict.Add(key, value);
            OC.Insert(index, value);
        }

        public void NotifyCount()
        {
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// An absent key does nothing. OC.Remove drops the first value equal to the stored one.
        /// </summary>
        public void Remove(TKey key)
        {
            if (Dict.ContainsKey(key))
            {
                OC.Remove(Dict[key]);
                Dict.Remove(key);
            }
        }

        ~ObservableDictionary()
        {
            Dict = null;
            _oc = null;
        }
    }
}
