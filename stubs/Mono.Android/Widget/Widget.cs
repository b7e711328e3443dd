// Stand-in for Android.Widget: lists and adapters, toasts. Toasts that are shown are kept in
// Toast.Shown for the host to print.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        public static readonly List<string> Shown = new List<string>();

        public string Text { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { Text = context.GetString(resId) };

        public void Show() { lock (Shown) Shown.Add(Text); }
    }

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public event EventHandler DataSetChanged;
        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public partial class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class AbsListView : AdapterView
    {
        public AbsListView(Context context) : base(context) { }
        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual IListAdapter Adapter { get; set; }
    }
}
