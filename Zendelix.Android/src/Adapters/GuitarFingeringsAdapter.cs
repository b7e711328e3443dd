/*
 * Supplies list item views that each draw one guitar fingering of a given chord, with the entry at
 * SelectedIdx shown on a highlighted background. The constructor stores the chord and the
 * fingering list, and takes the initial selection from the chord service's default for the chord's
 * formula. GetView reuses convertView when given, keeps the fingering view in a wrapper stored in
 * the view's Tag, and swaps the background only when the row's highlight state must change.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Zendelix.Extensions;
using static Zendelix.Services.GuitarChordsService;
using Zendelix.Views;
using Zendelix.Sequencer;

namespace Zendelix.Adapters
{
    /// <summary>
    /// IsSelected records which background the view currently has, so GetView can tell whether a
    /// recycled view needs its background changed.
    /// </summary>
    class GuitarFingeringsAdapterWrapper : Java.Lang.Object
    {
        public bool IsSelected { get; set; }
        public int Position { get; set; }
        public GuitarFingeringView Fingering { get; set; }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(Fingering != null)
                {
                    Fingering.Dispose();
                    Fingering = null;
                }
            }
            base.Dispose(disposing);
        }

    }

    public class GuitarFingeringsAdapter : BaseAdapterEx<GuitarChordDescriptor>
    {
        EventChord _chord;
        int _selectedIdx;

        /// <summary>
        /// Setting this does not refresh visible rows; they change on their next GetView call.
        /// </summary>
        public int SelectedIdx { get { return _selectedIdx; } set { _selectedIdx = value; } }

        public GuitarFingeringsAdapter(Activity context, EventChord chord, List<GuitarChordDescriptor> items) : base(context)
        {
            _chord = chord;
            _items.Value = items;
            _selectedIdx = this.Resolve<Services.GuitarChordsService>().GetDefaultChord(chord.Formula);
        }

        public GuitarFingeringsAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < 0) return null;
            View view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.guitarfingering, parent, false);
            GuitarFingeringsAdapterWrapper wrapper = view.Tag as GuitarFingeringsAdapterWrapper;
            if (wrapper == null)
            {
                wrapper = new GuitarFingeringsAdapterWrapper()
                {
                    Fingering = view.FindViewById<GuitarFingeringView>(Resource.Id.fingeringView)
                };
                view.Tag = wrapper;
                WrapperList.Add(wrapper);
            }
            if (view == null) return null;
            wrapper.Position = position;
            var desc = this[position];
            // Backgrounds change only on a transition: a recycled view highlighted earlier that
            // now shows position 5 while the selection is 2 gets list_selector back, and a view
            // already in the right state is left untouched.
            if (position == _selectedIdx && wrapper.IsSelected == false)
            {
                view.SetBackgroundColor(Context.Resources.GetColor(Resource.Color.platinum));
                wrapper.IsSelected = true;
            }
            else if (position != _selectedIdx && wrapper.IsSelected == true)
            {
                view.SetBackgroundSafe(Context.Resources.GetDrawable(Resource.Drawable.list_selector));
                wrapper.IsSelected = false;
            }
            // The descriptor is set and the view invalidated so it redraws with the new fingering.
            wrapper.Fingering.SetChord(desc, _chord);
            wrapper.Fingering.Invalidate();
            return view;
        }
    }
}
