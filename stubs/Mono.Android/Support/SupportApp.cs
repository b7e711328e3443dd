// Stand-in for the Android Support libraries' app parts (v4 fragments and FragmentActivity, v7
// AppCompat AlertDialog): fragments are kept by their manager; dialogs behave as Android.App's.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Support.V4.App
{
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public string Tag { get; internal set; }
        public bool IsAdded => Manager != null;
        internal FragmentManager Manager { get; set; }
        public FragmentManager FragmentManager => Manager;
    }

    public partial class DialogFragment : Fragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void Show(FragmentManager manager, string tag) => manager.Add(this, tag);
        public virtual void Dismiss() => Manager?.Remove(this);
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _fragments = new List<Fragment>();

        public FragmentManager(FragmentActivity activity) { Activity = activity; }

        internal FragmentActivity Activity { get; }

        public IList<Fragment> Fragments => _fragments.ToList();

        internal virtual void Add(Fragment fragment, string tag)
        {
            fragment.Activity = Activity;
            fragment.Tag = tag;
            fragment.Manager = this;
            _fragments.Add(fragment);
        }

        internal virtual void Remove(Fragment fragment)
        {
            _fragments.Remove(fragment);
            fragment.Manager = null;
        }

        public Fragment FindFragmentByTag(string tag) => _fragments.LastOrDefault(f => f.Tag == tag);
    }

    public partial class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }
        protected FragmentActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public FragmentManager SupportFragmentManager { get; }
    }
}

namespace Android.Support.V7.App
{
    public partial class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }

        public new partial class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int theme) : base(context) { }

            protected override Android.App.AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public new Builder SetTitle(string title) { base.SetTitle(title); return this; }
            public new Builder SetTitle(int resId) { base.SetTitle(resId); return this; }
            public new Builder SetMessage(string message) { base.SetMessage(message); return this; }
            public new Builder SetMessage(int resId) { base.SetMessage(resId); return this; }
            public new Builder SetIcon(int iconId) { base.SetIcon(iconId); return this; }
            public new Builder SetIcon(Android.Graphics.Drawables.Drawable icon) { base.SetIcon(icon); return this; }
            public new Builder SetCancelable(bool cancelable) { base.SetCancelable(cancelable); return this; }
            public new Builder SetView(Android.Views.View view) { base.SetView(view); return this; }
            public new Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetPositiveButton(text, handler); return this; }
            public new Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetNegativeButton(text, handler); return this; }
            public new Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { base.SetNeutralButton(text, handler); return this; }
            public new Builder SetPositiveButton(int resId, EventHandler<DialogClickEventArgs> handler) { base.SetPositiveButton(resId, handler); return this; }
            public new Builder SetNegativeButton(int resId, EventHandler<DialogClickEventArgs> handler) { base.SetNegativeButton(resId, handler); return this; }
            public new Builder SetNeutralButton(int resId, EventHandler<DialogClickEventArgs> handler) { base.SetNeutralButton(resId, handler); return this; }
            public new Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { base.SetItems(items, handler); return this; }
            public new Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { base.SetSingleChoiceItems(items, checkedItem, handler); return this; }
            public new AlertDialog Create() => (AlertDialog)base.Create();
            public new AlertDialog Show() => (AlertDialog)base.Show();
        }
    }
}
