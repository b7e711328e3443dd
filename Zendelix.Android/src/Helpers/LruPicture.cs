/*
 * Wraps a Picture for the LRU cache; each entry counts as 1 whatever it holds, so this type's
 * capacity is an item count. Disposing the wrapper also disposes the picture.
 */
using Android.Graphics;
using Zendelix.Services;
using System;

namespace Zendelix.Helpers
{
    public class LruPicture : Java.Lang.Object, ICacheItem
    {
        private Picture _p;

        public Picture Picture
        {
            get { return _p; }
        }

        public LruPicture(IntPtr ptr, Android.Runtime.JniHandleOwnership ownerShip) : base(ptr, ownerShip) { }

        public LruPicture(Picture p)
        {
            _p = p;
        }

        public int GetSizeOfItem()
        {
            return 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _p != null && _p.Handle != IntPtr.Zero)
            {
                _p.Dispose();
                _p = null;
            }
            base.Dispose(disposing);
        }
    }
}
