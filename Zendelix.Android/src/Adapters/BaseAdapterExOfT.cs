/*
 * Base list adapter that keeps its rows in a List<T> and holds its Activity only through a weak
 * reference, exposing positional Count, indexer and item ids. Subclasses register their per-row
 * holder objects in WrapperList so Dispose can release them along with the item and wrapper lists.
 * UpdateCollection appends each page of items and sets HasNoMoreData once a page holds fewer than
 * 25 entries, which on-demand loading code can check. Resolve and GetString route to the shared
 * container for services and localized text.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Zendelix.Helpers;
using Zendelix.Services;

namespace Zendelix.Adapters
{
	public abstract class BaseAdapterEx<T> : BaseAdapter<T>, IOnDemandDataLoad
	{
		protected WeakReference<Activity> _wContext = null;
		protected Zendelix.Helpers.HiddenReference<List<T>> _items = new Helpers.HiddenReference<List<T>>();
		protected Zendelix.Helpers.HiddenReference<List<Java.Lang.Object>> _wrapperList = new Helpers.HiddenReference<List<Java.Lang.Object>>();
		protected List<Java.Lang.Object> WrapperList { get { return _wrapperList.Value; } }

		/// <summary>
		/// Yields null once the Activity has been collected or Dispose has cleared the target, so
		/// callers that dereference Context need the Activity to still be alive.
		/// </summary>
		protected Activity Context {
			get {
				Activity context;
				_wContext.TryGetTarget(out context);
				return context;
			}
		}

		public List<T> Items {
			get { return _items.Value; }
			// Assigning a new list triggers a full refresh; changing the returned list in place
			// does not.
			set {
				_items.Value = value;
				NotifyDataSetChanged ();
			}
		}

		public virtual bool HasItems
		{
			get { return ((Items != null) && (Items.Count > 0)); }
		}

		protected bool _hasNoMoreData = false;
		public bool HasNoMoreData { get { return _hasNoMoreData; } set { _hasNoMoreData = value; } }

		public BaseAdapterEx(Activity context) : base() {
			_wContext = new WeakReference<Activity> (context);
			_items.Value = new List<T>();
			_wrapperList.Value = new List<Java.Lang.Object>();
		}

		public BaseAdapterEx(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer) {
		}

		/// <summary>
		/// Example: a page of 10 items sets HasNoMoreData and is appended; an empty page sets the
		/// flag and skips the refresh. The flag is never reset here.
		/// </summary>
		public virtual void UpdateCollection(List<T> newItems)
		{
			if(newItems.Count < 25)
				_hasNoMoreData = true;
			
			if (newItems.Count > 0) {
				Items.AddRange (newItems);
				NotifyDataSetChanged ();
			}
		}

		/// <summary>
		/// Each registered wrapper is disposed before the list is cleared; afterwards _items and
		/// _wrapperList are null, so Count and the indexer can no longer be used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				foreach (var wrapper in WrapperList) {
					wrapper.Dispose ();
				}
				WrapperList.Clear ();
				_wrapperList.Dispose ();
				_wrapperList = null;
				_items.Dispose ();
				_items = null;
				_wContext.SetTarget (null);
				_wContext = null;
			}

			base.Dispose(disposing);
		}

		public U Resolve<U>() {
			return Container.Instance.Resolve<U>();
		}

		public string GetString(string str) {
			return Resolve<ILocalization>().GetString(str);
		}

		/// <summary>
		/// Ids equal positions, so an item's id changes when items are inserted before it.
		/// </summary>
		public override long GetItemId (int position) {
			return position;
		}
		
		public override int Count {
			get { return _items.Value.Count; }
		}
		
		public override T this[int index] {
			get { return _items.Value[index]; }
		}
	}
}
