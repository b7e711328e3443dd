/*
 * Fills the rows of a chord lookup list. For each chord held by the chord service, a row shows the
 * chord's name spelled on the chosen root and optional slash root, and the notes that chord
 * contains, with one row marked as checked. GetView recycles row views through an AdapterWrapper
 * kept in the view's Tag. Each new wrapper is also added to the base class's wrapper list.
 */
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Text;
using Java.Lang;
using Zendelix.Services;
using Android.Graphics;

using FontProvider = Zendelix.Helpers.FontProvider;

namespace Zendelix.Adapters
{
    public class AdapterWrapper: global::Java.Lang.Object
	{
		public TextView ChordName { get; set; }

		public CheckedTextView ChordNotes { get; set; }

		/// <summary>
		/// Detaches the shared typeface and disposes each view; the disposing flag is not checked,
		/// so this runs on both kinds of call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (ChordName != null)
			{
				ChordName.Typeface = null;
				ChordName.Dispose ();
				ChordName = null;
			}
			if (ChordNotes != null)
			{
				ChordNotes.Typeface = null;
                ((TextView)ChordNotes).Dispose ();
				ChordNotes = null;
			}
			base.Dispose (disposing);
		}
	}

	internal class ChordsLookupAdapter :
        BaseAdapterEx<ChordDescriptor>
	{
        private ChordService _chordService;
        private Semitone _selectedRoot;
        private Semitone _selectedSlashRoot;
        /// <summary>
        /// Index of the row shown as checked; -1 marks none, since no position equals it.
        /// </summary>
        private int _selectedIdx = -1;

		public ChordsLookupAdapter(
            Activity context,
            Semitone root,
            Semitone slashRoot,
            int idx) : base(context)
		{
			_selectedRoot = root;
            _selectedSlashRoot = slashRoot;
            _selectedIdx = idx;

            _chordService = Container.Instance.Resolve<ChordService>();

            // ToList copies the chords once here, so rows keep the order the service gave at
            // construction.
            this._items.Value = _chordService.Chords.ToList();

		}

        public ChordsLookupAdapter(
            IntPtr javaReference,
            JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (position < 0)
                return null;

            var view = convertView ?? this.Context.LayoutInflater.Inflate(
                   Resource.Layout.chord_lookup_row,
                   parent,
                   false);

            if (view == null)
                return null;

            // A freshly inflated view has no wrapper yet; a recycled one already carries its
            // wrapper with the font set.
            var wrapper = view.Tag as AdapterWrapper;
            if (wrapper == null)
            {
                wrapper = new AdapterWrapper
                {
                    ChordName = view.FindViewById<TextView>(Resource.Id.ChordNameLabel),
                    ChordNotes = view.FindViewById<CheckedTextView>(Resource.Id.Notes)
                };

				Typeface fontLatoBold = FontProvider.Instance.GetTypeface(Enums.TypefaceNames.RobotoCondensed);
				wrapper.ChordName.Typeface = fontLatoBold;
                wrapper.ChordNotes.Typeface = fontLatoBold;
				view.Tag = wrapper;

                this.WrapperList.Add(wrapper);
			}

			ChordDescriptor r = _items.Value[position];

            // A missing slash root adds nothing to the name.
            var s = _selectedSlashRoot != null ?
                _selectedSlashRoot.NameShort :
                "";

            // UserName is split on '|'. The first part is appended to the root and slash root to
            // form the name, and the second part, if any, is passed as the second argument; a name
            // without '|' passes an empty string there.
            var words = r.UserName.Split('|');

            using (var notes = 
                   Helpers.TextHelper.GetAttributedChordString(
                       string.Format("{0}{1}{2}", 
                                     _selectedRoot.NameShort,
                                     s, words[0]),
                       words.Length > 1 ? words[1] : "",
                       AndroidEditorEngine.sfKerning))
            {
                wrapper.ChordName.SetText(notes, TextView.BufferType.Spannable);
            }

            // Note names are computed by the chord service for this chord on the selected root and
            // slash root.
            using (var notes = 
                   Helpers.TextHelper.GetAttributedChordString(
                       _chordService.ToNotesString(r, _selectedRoot, _selectedSlashRoot, null),
                       "", AndroidEditorEngine.sfKerning))
			{
                ((TextView)wrapper.ChordNotes).SetText(notes, TextView.BufferType.Spannable);
			}

            // Set on every bind, so a recycled row that was checked before is unchecked again.
            wrapper.ChordNotes.Checked = position == _selectedIdx;

			return view;
		}
	}
}
