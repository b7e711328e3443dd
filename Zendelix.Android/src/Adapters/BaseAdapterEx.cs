/*
 * Base for list adapters that reaches its activity only through a weak reference and disposes the
 * row wrappers it has collected when it is disposed.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Zendelix.Adapters
{
    public abstract class BaseAdapterEx : BaseAdapter
	{
        protected WeakReference<Activity> _wContext;

        /// <summary>
        /// Returns null once the activity has been collected; there is no strong fallback.
        /// </summary>
        protected Activity Context
        {
            get
            {
                Activity context;
                _wContext.TryGetTarget(out context);
                return context;
            }
        }

		protected List<Java.Lang.Object> wrapperList = new List<Java.Lang.Object>();

		public BaseAdapterEx() : base() {}

        public BaseAdapterEx(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer) { }

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Each wrapper holds Java peers for row views, so disposing it here releases them
				// together with the adapter.
				foreach (Java.Lang.Object wrapper in wrapperList)
					wrapper.Dispose();
				wrapperList = null;
				_wContext.SetTarget(null);
				_wContext = null;
			}
			base.Dispose (disposing);
		}
	}
}
