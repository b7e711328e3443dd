/*
 * Shows octave items as a list of names with on/off switches and writes each switch change back
 * into the bound item. GetView reuses convertView and keeps an OctavesToggleAdapterWrapper in the
 * view's Tag, so child lookups run once per inflated view. Each bind attaches a fresh
 * OctaveToggleListener, which remembers the row position and holds the adapter only weakly.
 */
using Android.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using Java.Lang;
using System;
using Android.App;

namespace Zendelix.Adapters
{
    /// <summary>
    /// Holds a row's name label and switch. Dispose detaches the switch listener before disposing
    /// the switch.
    /// </summary>
    internal class OctavesToggleAdapterWrapper : Java.Lang.Object
    {
        public TextView Name { get; set; }
        public SwitchCompat Toggle { get; set; }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Name.Dispose();
                Name = null;
                Toggle.SetOnCheckedChangeListener(null);
                Toggle.Dispose();
                Toggle = null;
            }

            base.Dispose(disposing);
        }
    }

    internal class OctavesToggleAdapter : BaseAdapterEx<OctaveToggleItem>
    {
        public OctavesToggleAdapter(Activity context) : base(context) { }
        public OctavesToggleAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A negative position yields no view.
            if (position < 0) { return null; }
            var view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.ListItem_OctavesToggle, parent, false);
            if (view == null) { return null; }
            // A recycled view already carries its wrapper; a newly inflated one has none yet.
            var wrapper = view.Tag as OctavesToggleAdapterWrapper;

            if (wrapper == null)
            {
                wrapper = new OctavesToggleAdapterWrapper
                {
                    Name = view.FindViewById<TextView>(Resource.Id.octaveItemName),
                    Toggle = view.FindViewById<SwitchCompat>(Resource.Id.octaveItemToggle)
                };
                view.Tag = wrapper;
                WrapperList.Add(wrapper);
            }

            var item = this[position];

            wrapper.Name.Text = item.Name;
            wrapper.Toggle.SetOnCheckedChangeListener(null);
            wrapper.Toggle.Checked = item.Toggle;
            // A new listener is set on every bind because a recycled switch moves to another
            // position. The previous listener is cleared before Checked and the new one set after,
            // so that assigning the bound value does not call the previous row's listener.
            wrapper.Toggle.SetOnCheckedChangeListener(new OctaveToggleListener(this, position));
            return view;
        }
    }

    internal class OctaveToggleListener : Java.Lang.Object, Android.Widget.CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// The reference is weak so that the listener held by a switch does not keep the adapter
        /// alive. Target becomes null once the adapter is collected.
        /// </summary>
        private WeakReference wAdapter;

        private OctavesToggleAdapter Adapter
        {
            get
            {
                if (wAdapter == null) { return null; }
                else { return wAdapter.Target as OctavesToggleAdapter; }
            }
        }

        private int _position;

        internal OctaveToggleListener(OctavesToggleAdapter adapter, int position)
        {
            wAdapter = new WeakReference(adapter);
            _position = position;
        }

        /// <summary>
        /// Writes into the item at the position captured at bind time. Toggling the switch bound to
        /// row 3 sets Items[3].Toggle.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            Adapter.Items[_position].Toggle = isChecked;
        }
    }
    
    public class OctaveToggleItem
    {
        public int Idx { get; set; }
        public string Name { get; set; }
        public bool Toggle { get; set; }

        /// <summary>
        /// Items start switched on unless toggle is passed as false.
        /// </summary>
        public OctaveToggleItem(int idx, string name, bool toggle = true)
        {
            Idx = idx;
            Name = name;
            Toggle = toggle;
        }
    }
}
