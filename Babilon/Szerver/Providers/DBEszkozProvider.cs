/*
 * Keeps one process-wide, in-memory set of DBDevice entities keyed by Id and merges incoming
 * updates into it. Lists passed to Add go one by one through RefreshEntity, which takes _lock and
 * then removes entities flagged deleted, refreshes stored ones in place and inserts new ones.
 * GetByEszkozTipusGyariSzam searches the same set under that lock. Init empties the set.
 */
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;

namespace Babilon.Szerver.Providers
{
    public class DBEszkozProvider : EntityBase
    {
        private static DBEszkozProvider _instance;
        /// <summary>
        /// The static constructor creates the single instance, and the private constructor keeps
        /// other code from making more.
        /// </summary>
        static DBEszkozProvider()
        {
            _instance = new DBEszkozProvider();
        }

        private object _lock = new object();
        private DBEszkozProvider()
        {
            this._odEntities = new ObservableDictionary<uint, DBDevice>();
        }

        private ObservableDictionary<uint, DBDevice> _odEntities;

        public static DBEszkozProvider Instance
        {
            get { return _instance; }
        }

        public ObservableDictionary<uint, DBDevice> ODEntitites
        {
            get { return _odEntities; }
        }

        public void Init()
        {
            _odEntities.Clear();
        }

        public void Add(List<DBDevice> list)
        {
            foreach (DBDevice device in list)
            {
                RefreshEntity(device);
            }
        }

        /// <summary>
        /// A stored entity is updated through its own Refresh, so references to it held elsewhere
        /// stay current. A deleted entity that is not stored yet is simply dropped.
        /// </summary>
        public void RefreshEntity(DBDevice entity)
        {
            lock (_lock)
            {
                if (_odEntities.ContainsKey(entity.Id))
                {
                    if (entity.IsDeleted)
                        _odEntities.Remove(entity.Id);
                    else
                    {
                        _odEntities[entity.Id].Refresh(entity);
                    }
                }
                else
                {
                    if (!entity.IsDeleted)
                        _odEntities.Add(entity.Id, entity);
                }
            }
        }

        public DBDevice GetByEszkozTipusGyariSzam(int eszkozTipus, uint gyariSzam)
        {
            lock (_lock)
            {
                DBDevice device = null;
                // Zero in either argument means no match. When several devices match, the loop
                // does not stop early, so the last match in enumeration order is returned.
                if (eszkozTipus == 0 || gyariSzam == 0)
                    return null;
                foreach (DBDevice f in _odEntities.Values)
                {
                    if (f.EszkozTipus.Id == eszkozTipus && f.GyariSzam == gyariSzam)
                    {
                        device = f;
                    }
                }
                return device;
            }
        }

    }
}
