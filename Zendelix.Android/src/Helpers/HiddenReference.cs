/*
 * Keeps a value in a static dictionary keyed by a per-instance integer id, so the object itself
 * holds only the id, and every access locks the shared table. Reading Value before it is set, or
 * after Dispose (which the finalizer also runs), throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Helpers
{
    public class HiddenReference<T> : IDisposable
    {
        private static Dictionary<int, T> table = new Dictionary<int, T>();
        private static int idgen = 0;
        private int id;

        public HiddenReference()
        {
            lock (table)
            {
                id = idgen++;
            }
        }

        ~HiddenReference()
        {
            Dispose();
        }

        public T Value
        {
            get
            {
                lock (table)
                {
                    return table[id];
                }
            }
            set
            {
                lock (table)
                {
                    table[id] = value;
                }
            }
        }

        public void Dispose()
        {
            lock (table)
            {
                if (table.ContainsKey(id))
                {
                    table.Remove(id);
                }
            }
        }
    }
}
