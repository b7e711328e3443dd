using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Support.V7.Widget;
using Zendelix.Helpers;
using Zendelix.Services;

namespace Zendelix.Adapters
{
    /// <summary>
    /// Base for RecyclerView adapters of paged lists, the twin of BaseAdapterEx&lt;T&gt;. The activity
    /// is held weakly so the adapter does not keep it alive, and Context returns null once it is
    /// collected. Holders that subclasses add to WrapperList are disposed with the adapter.
    /// </summary>
    public abstract class BaseRecyclerViewAdapter<T> : RecyclerView.Adapter, IOnDemandDataLoad
    {
        protected WeakReference<Activity> _wContext = null;
        protected HiddenReference<List<T>> _items = new HiddenReference<List<T>>();
        protected HiddenReference<List<Java.Lang.Object>> _wrapperList = new HiddenReference<List<Java.Lang.Object>>();
        protected List<Java.Lang.Object> WrapperList { get { return _wrapperList.Value; } }

        protected Activity Context
        {
            get
            {
                Activity context;
                _wContext.TryGetTarget(out context);
                return context;
            }
        }

        internal Workspace Workspace
        {
            get { return Resolve<Workspace>(); }
        }

        /// <summary>
        /// Setting the items replaces the whole list and redraws it.
        /// </summary>
        public List<T> Items
        {
            get { return _items.Value; }
            set
            {
                _items.Value = value;
                NotifyDataSetChanged();
            }
        }

        public virtual bool HasItems
        {
            get { return (Items != null) && (Items.Count > 0); }
        }

        protected bool _hasNoMoreData = false;
        public bool HasNoMoreData { get { return _hasNoMoreData; } set { _hasNoMoreData = value; } }

        public BaseRecyclerViewAdapter(Activity context) : base()
        {
            _wContext = new WeakReference<Activity>(context);
            _items.Value = new List<T>();
            _wrapperList.Value = new List<Java.Lang.Object>();
        }

        public BaseRecyclerViewAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Appends the next page. A page with fewer than 25 items is taken as the last one; an
        /// empty page only sets that flag.
        /// </summary>
        public virtual void UpdateCollection(List<T> newItems)
        {
            if (newItems.Count < 25)
                _hasNoMoreData = true;

            if (newItems.Count > 0)
            {
                Items.AddRange(newItems);
                NotifyDataSetChanged();
            }
        }

        public U Resolve<U>()
        {
            return Container.Instance.Resolve<U>();
        }

        public string GetString(string str)
        {
            return Resolve<ILocalization>().GetString(str);
        }

        public override int ItemCount
        {
            get { return _items.Value.Count; }
        }

        public T this[int index]
        {
            get { return _items.Value[index]; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var wrapper in WrapperList)
                {
                    wrapper.Dispose();
                }
                WrapperList.Clear();
                _wrapperList.Dispose();
                _wrapperList = null;
                _items.Dispose();
                _items = null;
                _wContext.SetTarget(null);
                _wContext = null;
            }

            base.Dispose(disposing);
        }
    }
}
