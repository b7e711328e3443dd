/*
 * A focusable, clickable linear layout that holds at most one child view. The child is set in code
 * through CustomView or inflated from a layout named by the layoutName XML attribute. Only the
 * constructors that receive an attribute set can inflate; the others leave the layout empty.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Zendelix.Views
{
    public class CustomViewButton : LinearLayout
    {
        private View _customView;

        public View CustomView
        {
            get
            {
                return _customView;
            }
            set
            {
                _customView = value;
                // Any previous children are removed first, so assigning null leaves the layout
                // empty.
                RemoveAllViews();
                if (_customView != null)
                    AddView(_customView);
            }
        }

        private void Init(IAttributeSet atr = null)
        {
            Focusable = true;
            Clickable = true;

            if (atr != null)
            {
                string layoutName = string.Empty;
                using (var a = Context.Theme.ObtainStyledAttributes(atr, Resource.Styleable.CustomViewButton, defStyleAttr: 0, defStyleRes: 0))
                {
                    // A missing attribute yields null, which is mapped to an empty string so that
                    // GetIdentifier still gets a string.
                    layoutName = a.GetString(Resource.Styleable.CustomViewButton_layoutName) ?? string.Empty;
                }

                // Resolves the layout by name at run time. GetIdentifier returns 0 when no layout
                // has that name, an empty name included, and then nothing is inflated.
                int id = Resources.GetIdentifier(layoutName, "layout", Context.PackageName);

                if (id != 0)
                {
                    CustomView = View.Inflate(Context, id, null);
                }
            }
        }

        public CustomViewButton(Context context)
            : base(context)
        {
            Init();
        }
        public CustomViewButton(Context context, IAttributeSet atr)
            : base(context, atr)
        {
            Init(atr);
        }

        public CustomViewButton(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public CustomViewButton(Context context, IAttributeSet atr, int defStyle)
            : base(context, atr, defStyle)
        {
            Init(atr);
        }
    }
}
