/*
 * Wraps a BitmapDrawable for the LRU cache, counting 1 while the drawable's handle is live and 0
 * otherwise, so this type's capacity is an item count. Disposing the wrapper also disposes the
 * drawable.
 */
using Android.Graphics.Drawables;
using Zendelix.Services;
using System;

namespace Zendelix.Helpers
{
    public class LruBitmapDrawable : Java.Lang.Object, ICacheItem
    {
        private BitmapDrawable _bm;

        public BitmapDrawable BitmapDrawable
        {
            get { return _bm; }
        }

        public LruBitmapDrawable(IntPtr ptr, Android.Runtime.JniHandleOwnership ownerShip) : base(ptr, ownerShip) { }

        public LruBitmapDrawable(BitmapDrawable bm)
        {
            this._bm = bm;
        }

        public int GetSizeOfItem()
        {
            if (_bm != null && _bm.Handle != IntPtr.Zero)
                return 1;
            return 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _bm != null && _bm.Handle != IntPtr.Zero)
            {
                _bm.Dispose();
                _bm = null;
            }
            base.Dispose(disposing);
        }
    }
}
