/*
 * Declares a provider that gives a maximum cache size per type and creates a memory cache of a
 * given size.
 */
using Android.Graphics;
using Android.Util;

namespace Zendelix.Helpers
{
	public interface ICacheProvider
    {
        int GetMaxCacheSize<T>() ;
        IObjectCache GetMemoryCacheInstance(int maxSize);
    }
}
