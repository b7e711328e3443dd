/*
 * Keeps one IObjectCache per cached item type and creates each one lazily through the
 * ICacheProvider passed to Init. Init must run before the first GetInstance, because creating a
 * cache calls CacheProvider. The add and get wrappers route each call to the cache for T. CleanUp
 * cleans up and disposes every cache and then empties the map, so a later call creates a fresh
 * cache.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Helpers
{
    public class CacheFactory
    {
        private static Dictionary<Type, IObjectCache> _instances = new Dictionary<Type, IObjectCache>();

        private static ICacheProvider _cacheProvider;

        public static ICacheProvider CacheProvider
        {
            get
            {
                return _cacheProvider;
            }
        }

        public static void Init(ICacheProvider cacheProvider)
        {
            _cacheProvider = cacheProvider;
        }

        public static IObjectCache GetInstance<T>() where T : ICacheItem
        {
            // The first request for a type creates its cache, sized by GetMaxCacheSize<T>(). Later
            // requests for the same type reuse that instance.
            if (!_instances.ContainsKey(typeof(T)))
            {
                _instances.Add(typeof(T), CacheProvider.GetMemoryCacheInstance(CacheProvider.GetMaxCacheSize<T>()));

            }

            return _instances[typeof(T)];
        }

        public static bool AddItemToMemoryCache<T>(string key, T item, bool forceAdd = false) where T : Java.Lang.Object, ICacheItem
        {
            return GetInstance<T>().AddItemToMemoryCache(key, item, forceAdd);
        }

        public static T GetItemFromMemCache<T>(string key) where T : Java.Lang.Object, ICacheItem
        {
            return GetInstance<T>().GetItemFromMemCache<T>(key);
        }

        public static void CleanUp()
        {
            if (_instances != null)
            {
                // Each cache is cleaned up before it is disposed. The map is cleared only after
                // the loop, since clearing it during enumeration would throw.
                foreach (KeyValuePair<Type, IObjectCache> pair in _instances)
                {
                    pair.Value.CleanUp();
                    pair.Value.Dispose();
                }

                _instances.Clear();
            }
        }
    }
}
