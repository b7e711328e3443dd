/*
 * Declares a disposable keyed cache of Java objects with add, typed lookup and cleanup; adding
 * takes an optional force flag.
 */
using System;
namespace Zendelix.Helpers
{
	public interface IObjectCache : IDisposable
    {
        bool AddItemToMemoryCache<T>(string key, T item, bool forceAdd = false) where T : Java.Lang.Object;
        T GetItemFromMemCache<T>(string key) where T : Java.Lang.Object;
		void CleanUp();
    }
}
