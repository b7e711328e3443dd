/*
 * Supplies in-memory LRU caches built on Android's LruCache. GetMaxCacheSize picks a capacity by
 * item type, and GetMemoryCacheInstance wraps that number in an AndroidObjectCache. The cache
 * measures each entry through ICacheItem.GetSizeOfItem when the value implements it, so capacity
 * and item sizes must use the same unit. Values leaving the cache are disposed in EntryRemoved,
 * and CleanUp empties the whole cache.
 */
using Android.App;
using Android.Support.V4.Util;
using Java.Lang;
using Zendelix.Services;
using System;
using Zendelix.Helper;

namespace Zendelix.Helpers
{
    public class AndroidCacheProvider : ICacheProvider
    {
        public int GetMaxCacheSize<T>()
        {
            // Get max available VM memory, exceeding this amount will throw an
            // OutOfMemory exception. Stored in kilobytes as LruCache takes an
            // int in its constructor.

            // Use 1/8th of the available memory for this memory cache.
            if (typeof(T) == typeof(LruBitmap))
            {
                // MaxMemory is in bytes, so this gives kilobytes to match LruBitmap's size unit; a
                // 256 MB heap gives 262144 KB and a budget of 32768 KB.
                var maxMemory = (int)(Runtime.GetRuntime().MaxMemory() / 1024);
                return maxMemory / 8;
            }
            // LruPicture always reports a size of 1 and a live LruBitmapDrawable reports 1, so
            // these limits are item counts: 40 pictures and 5 drawables.
            if (typeof(T) == typeof(LruPicture))
                return 40;
            if (typeof(T) == typeof(LruBitmapDrawable))
                return 5;
            // Any other item type has no capacity and throws, so a new cached type needs its own
            // branch here.
            throw new ArgumentException($"There is no max size value for type: {typeof(T).ToString()}");
        }

        public IObjectCache GetMemoryCacheInstance(int maxSize)
        {
            return new AndroidObjectCache(maxSize);
        }
    }

    public class AndroidObjectCache : LruCache, IObjectCache
    {
        public AndroidObjectCache(int maxSize) : base(maxSize) { }
        public AndroidObjectCache(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Returns true only when the item was stored: either no item of type T was found under the
        /// key or forceAdd is set. Replacing an entry through Put makes LruCache call EntryRemoved
        /// on the old value, which disposes it.
        /// </summary>
        public bool AddItemToMemoryCache<T>(string key, T item, bool forceAdd = false) where T : Java.Lang.Object
        {
            var memItem = GetItemFromMemCache<T>(key);
            if (memItem == null || forceAdd)
            {
                Put(key, item);
                return true;
            }
            return false;
        }

        public T GetItemFromMemCache<T>(string key) where T : Java.Lang.Object
        {
            // Yields null both for a missing key and for a value that is not a T.
            return Get(key) as T;
        }
        
        /// <summary>
        /// Runs for evictions, explicit removals and replacements alike; the handle check skips
        /// values whose Java peer is already released, so they are not disposed twice.
        /// </summary>
        protected override void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue)
        {
            if (oldValue != null && oldValue.Handle != IntPtr.Zero)
            {
                oldValue.Dispose();//Delete reference  
            }
        }

        protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
        {
            // Values that are not ICacheItem fall back to LruCache's default size of 1 per entry.
            if (value is ICacheItem)
                return ((ICacheItem)value).GetSizeOfItem();
            return base.SizeOf(key, value);
        }

        public void CleanUp()
        {
            // A zero handle means the Java cache has already been released, so EvictAll would
            // fail.
            if (this.Handle == IntPtr.Zero)
                return;//bail, when (and if) app destroys before task completes

            try
            {
                this.EvictAll();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                // Failures during eviction are logged and reported rather than rethrown.
                Analytics.TrackException("CleanUP", ex, false);
            }
        }
    }
}
