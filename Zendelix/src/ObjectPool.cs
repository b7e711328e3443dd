/*
 * Reuses disposable objects through two concurrent collections: free items wait in a bag, and
 * handed-out items are tracked as dictionary keys. GetObject moves an item from the bag into the
 * tracked set, or creates one with the generator when the bag is empty, so the pool has no size
 * limit. ReleaseObject and ReleaseAll run the optional clean function and put items back in the
 * bag. Dispose disposes items in both places and drops the generator, so a later GetObject on an
 * empty bag throws NullReferenceException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Zendelix.Services;

namespace Zendelix
{
    public class ObjectPool<T> : IDisposable where T : IDisposable
    {
        private readonly ConcurrentBag<T> _available = new ConcurrentBag<T>();
        /// <summary>
        /// Used as a set whose bool values are never read; membership depends on T's Equals and
        /// GetHashCode.
        /// </summary>
        private readonly ConcurrentDictionary<T, bool> _inUse = new ConcurrentDictionary<T, bool>();
        private Action<T> _cleanFunction;
        private Func<T> _generator;

        /// <summary>
        /// Both getters return new snapshot lists, so changing a list does not change the pool.
        /// </summary>
        public List<T> GetUsedItems()
        {
            return _inUse.Keys.ToList();
        }

        public List<T> GetAvailableItems()
        {
            return _available.ToList();
        }

        public ObjectPool(Func<T> generator, Action<T> cleanFunction = null)
        {
            _generator = generator;
            _cleanFunction = cleanFunction;
        }

        /// <summary>
        /// Pre-fills the bag with n new items, which count as in use only once taken; an n of zero
        /// or less adds nothing.
        /// </summary>
        public void Generate(int n)
        {
            for (int i = 0; i < n; i++)
            {
                var po = _generator();
                _available.Add(po);
            }
        }

        public T GetObject()
        {
            T po;
            if (_available.TryTake(out po))
            {
                _inUse.TryAdd(po, true);
                return po;
            }
            po = _generator();
            _inUse.TryAdd(po, true);
            return po;
        }

        public void ReleaseObject(T po)
        {
            bool res;
            // Only tracked items are cleaned and returned, so releasing the same item twice, or an
            // item the pool never handed out, only logs an error with the available and in-use
            // counts and does not add a duplicate to the bag.
            if (_inUse.TryRemove(po, out res))
            {
                if (_cleanFunction != null)
                    _cleanFunction(po);
                _available.Add(po);
            }
            else
            {
                Logger.Error("Unknown object to release {0} object. " + _available.Count + "/" +
                             _inUse.Count, typeof(T).Name);
            }
        }

        public void ReleaseAll()
        {
            // Loops until nothing is tracked; if another thread removes the first key before this
            // TryRemove, an error is logged and the loop tries again.
            while (_inUse.Count > 0)
            {
                var po = _inUse.Keys.First();
                bool res;
                if (_inUse.TryRemove(po, out res))
                {
                    if (_cleanFunction != null)
                        _cleanFunction(po);
                    _available.Add(po);
                }
                else
                {
                    Logger.Error("Unknown object to release {0} object. " + _available.Count + "/" +
                                 _inUse.Count, typeof(T).Name);
                }
            }
        }

        public void Dispose()
        {
            // Items are disposed here, not cleaned, including in-use items that callers may still
            // hold.
            while (_available.Count > 0)
            {
                T po;
                if (_available.TryTake(out po))
                    po.Dispose();
            }
            while (_inUse.Count > 0)
            {
                bool res;
                var po = _inUse.Keys.First();
                if (_inUse.TryRemove(po, out res))
                    po.Dispose();
            }
            _cleanFunction = null;
            _generator = null;
        }
    }
}
