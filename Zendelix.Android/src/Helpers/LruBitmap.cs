/*
 * Wraps a Bitmap as a Java object for the LRU cache, reporting its size in kilobytes; a 1000x1000
 * bitmap of 4,000,000 bytes counts 3906. A missing or released bitmap counts 0, and disposing the
 * wrapper also disposes the bitmap.
 */
using Android.Graphics;
using Zendelix.Services;
using System;

namespace Zendelix.Helpers
{
    public class LruBitmap : Java.Lang.Object, ICacheItem
    {
        private Bitmap _bm;

        public Bitmap Bitmap
        {
            get { return _bm; }
        }

        public LruBitmap(IntPtr ptr, Android.Runtime.JniHandleOwnership ownerShip) : base(ptr, ownerShip) { }

        public LruBitmap(Bitmap bm)
        {
            this._bm = bm;
        }

        public int GetSizeOfItem()
        {
            if (_bm != null && _bm.Handle != IntPtr.Zero)
                return _bm.ByteCount / 1024;
            return 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _bm!=null && _bm.Handle != IntPtr.Zero)
            {
                _bm.Dispose();
                _bm = null;
            }
            base.Dispose(disposing);
        }
    }
}
