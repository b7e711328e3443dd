/*
 * An edit text whose background is a layered drawable from resources. Layers 1 and 2 are resized
 * on every size change to form a bottom strip and a right strip. WithShadow, read from the
 * withShadow XML attribute, makes the strips 5 dp thick or zero. OnSizeChanged is the only place
 * it is read, so a change takes effect at the next size change.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.Helpers;

namespace Zendelix.Views
{
    public class EditTextEx : EditText
    {
        private LayerDrawable _layerDrawable;

        public bool WithShadow
        {
            get;
            set;
        }

        private void Init(IAttributeSet atr = null)
        {
            // The as cast gives null if the resource is not a LayerDrawable, and OnSizeChanged
            // checks for that.
            _layerDrawable = Resources.GetDrawable(Resource.Drawable.Av_bg_input_shadow) as LayerDrawable;
            this.SetBackgroundSafe(_layerDrawable);
            if (atr != null)
            {
                using (var a = Context.Theme.ObtainStyledAttributes(atr, Resource.Styleable.EditTextEx, defStyleAttr: 0, defStyleRes: 0))
                {
                    WithShadow = a.GetBoolean(Resource.Styleable.EditTextEx_withShadow, false);
                }
            }        
        }

        public EditTextEx(Context context)
            : base(context)
        {
            Init();
        }

        public EditTextEx(Context context, IAttributeSet atr)
            : base(context, atr)
        {
            Init(atr);
        }

        public EditTextEx(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public EditTextEx(Context context, IAttributeSet atr, int defStyle)
            : base(context, atr, defStyle)
        {
            Init(atr);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            int xp = (int)ScreenHelper.DpToPx(1);
            int yp = (int)ScreenHelper.DpToPx(4);
            // SetPadding takes left, top, right and bottom, so the 4 dp value goes to the sides
            // and the 1 dp value to the top and bottom.
            this.SetPadding(yp, xp, yp, xp);

            int inset = WithShadow ? (int)ScreenHelper.DpToPx(5) : 0;
            
            if (_layerDrawable != null)
            {
                // Insets count from the left, top, right and bottom edges. With h = 100 px and a
                // 10 px inset, layer 1 starts 90 px down and covers the bottom 10 px, and layer 2
                // likewise covers the right 10 px. With no shadow the inset is 0 and both layers
                // shrink to nothing. The drawable must have at least three layers.
                _layerDrawable.SetLayerInset(1, 0, h - inset, 0, 0);
                _layerDrawable.SetLayerInset(2, w - inset, 0, 0, 0);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the background from the view before the drawable is disposed.
                this.SetBackgroundSafe(null);
                if (_layerDrawable != null)
                {
                    _layerDrawable.Dispose();
                    _layerDrawable = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
