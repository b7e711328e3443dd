/*
 * Adapters for the editor screens. TrackEditorBaseAdapter and SongEditorBaseAdapter are fixed
 * two-page FragmentPagerAdapters: they create their editor page (page 0) and info page (page 1) in
 * the constructor, always return those same instances from GetItem, and dispose them when the
 * adapter is disposed. SectionsEditorAdapter drives a drag-sortable list of the sections of the
 * activity's track. It reads the track, the current section and song mode through a weak reference
 * to SectionsEditorActivity. It wires drop, click and long-click handlers onto the
 * DragSortListView and opens a support action mode to change a section's type or delete it. Every
 * edit writes straight into Track.Sections and then calls NotifyDataSetChanged so the rows redraw.
 */
using System;
using System.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Android.Support.V7.App;

using Zendelix.Fragments;
using Zendelix.Activities;
using Zendelix.Sequencer;
using Zendelix.Enums;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Views;
using Java.Lang;
using Com.Selvanor.Android.Dslv;

using Android.Support.V7.Widget;

namespace Zendelix.Adapters
{
	/// <summary>
	/// Picks the page-0 editor from the UI mode: Style gets a StylesEditorFragment, and every other
	/// mode gets a DrumsEditorFragment.
	/// </summary>
	public class TrackEditorBaseAdapter : FragmentPagerAdapter
	{
		private Track _track;
		private EditorUIMode _editorType;
		private TrackEditorBaseFragment _trackEditorFragment;
		private InfoFragment _infoFragment;

		public TrackEditorBaseFragment TrackEditorFragment
		{
			get
			{
				return _trackEditorFragment;
			}
		}

		/// <summary>
		/// These casts return the editor only when it has the matching type; in Style mode
		/// DrumsEditorFragment is null, and StylesEditorFragment is null in every other mode.
		/// </summary>
		public DrumsEditorFragment DrumsEditorFragment
		{
			get
			{
				return _trackEditorFragment as DrumsEditorFragment;
			}
		}

		public StylesEditorFragment StylesEditorFragment
		{
			get
			{
				return _trackEditorFragment as StylesEditorFragment;
			}
		}

		public InfoFragment InfoFragment
		{
			get
			{
				return _infoFragment;
			}
		}

		public TrackEditorBaseAdapter(FragmentManager fm, EditorUIMode editorType, Track track) : base(fm)
		{
			_track = track;

			_editorType = editorType;

			if (_editorType == EditorUIMode.Style)
			{
				_trackEditorFragment = new StylesEditorFragment();
			}
			else
			{
				_trackEditorFragment = new DrumsEditorFragment();
			}

			_infoFragment = new InfoFragment(_track);
		}

		/// <summary>
		/// This constructor leaves all fields unset, which is why Dispose checks each one for null.
		/// </summary>
		public TrackEditorBaseAdapter(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		#region Base

		/// <summary>
		/// The fields are nulled after disposal, so a second call skips them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_trackEditorFragment != null)
				{
					_trackEditorFragment.Dispose();
					_trackEditorFragment = null;
				}

				if (_infoFragment != null)
				{
					_infoFragment.Dispose();
					_infoFragment = null;
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region TabSelected

		public override int Count
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// Position 0 is the editor and any other position is the info page; the _editorType test
		/// picks the cast that matches the fragment built in the constructor.
		/// </summary>
		public override Fragment GetItem(int position)
		{
			if (position == 0)
			{
				if (_editorType == EditorUIMode.Style)
				{
					return StylesEditorFragment;
				}

				return DrumsEditorFragment;
			}

			return InfoFragment;
		}

		#endregion
	}

	/// <summary>
	/// Same two-page layout as TrackEditorBaseAdapter, with a single song editor type.
	/// </summary>
	public class SongEditorBaseAdapter : FragmentPagerAdapter
	{
		private Song _song;
		private SongEditorFragment _editorFragment;
		private InfoFragment _infoFragment;

		public SongEditorFragment EditorFragment
		{
			get
			{
				return _editorFragment;
			}
		}

		public InfoFragment InfoFragment
		{
			get
			{
				return _infoFragment;
			}
		}

		public SongEditorBaseAdapter(FragmentManager fm, Song song) : base(fm)
		{
			_song = song;

			_editorFragment = new SongEditorFragment(_song);
			_infoFragment = new InfoFragment(_song);
		}

		public SongEditorBaseAdapter(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		#region Base

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_editorFragment != null)
				{
					_editorFragment.Dispose();
					_editorFragment = null;
				}

				if (_infoFragment != null)
				{
					_infoFragment.Dispose();
					_infoFragment = null;
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region TabSelected

		public override int Count
		{
			get
			{
				return 2;
			}
		}

		public override Fragment GetItem(int position)
		{
			if (position == 0)
			{
				return EditorFragment;
			}

			return InfoFragment;
		}

		#endregion
	}

	/// <summary>
	/// Cached in a section row's Tag so that its child views are looked up once.
	/// </summary>
	class SectionsListAdapterWrapper : Java.Lang.Object
	{
		public TextView Name
		{
			get;
			set;
		}
		public Zendelix.Views.NumberPicker Bars
		{
			get;
			set;
		}
		public ImageView DragHandler
		{
			get;
			set;
		}
	}

	class SectionsEditorAdapter : BaseAdapter, global::Android.Support.V7.View.ActionMode.ICallback
	{
		#region Private Variables

		private int _baseSectionIndex = -1;
		/// <summary>
		/// -1 means no selection; a long click sets it, and the action mode menu uses it.
		/// </summary>
		private int _selectedIndex = -1;

		#endregion

		#region Properties

		/// <summary>
		/// Only a weak reference is held, so the adapter does not keep the activity alive. Track,
		/// CurrSection and SongMode dereference Context directly, so they need the activity to
		/// still be alive.
		/// </summary>
		private WeakReference wContext;
		public SectionsEditorActivity Context
		{
			get
			{
				if (wContext == null) return null;
				return wContext.Target as SectionsEditorActivity;
			}
		}

		private Zendelix.Services.ILocalization _localization;

		private readonly DragSortListView _listView;
		public DragSortListView ListView
		{
			get
			{
				return _listView;
			}
		}

		private readonly DragSortController _controller;

		public Track Track
		{
			get
			{
				return Context.Track;
			}
		}

		public Section CurrSection
		{
			get
			{
				return Context.CurrentSection;
			}
		}

		public bool SongMode
		{
			get
			{
				return Context.SongMode;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				_selectedIndex = value;
			}
		}

		private bool _isInEditMode;
		#endregion

		/// <summary>
		/// The weak reference is set first because SongMode, read further down, goes through
		/// Context. The controller starts a drag only from the view with id handle, allows
		/// reordering and has removal turned off. Dragging is enabled only in song mode.
		/// </summary>
		public SectionsEditorAdapter(AppCompatActivity context, DragSortListView listView) : base()
		{
			wContext = new WeakReference(context);
			_localization = Services.Container.Instance.Resolve<Services.ILocalization>();

			_listView = listView;

			_controller = new DragSortController(_listView);
			_controller.SetDragHandleId(Resource.Id.handle);
			_controller.RemoveEnabled = false;
			_controller.SortEnabled = true;
			_controller.DragInitMode = DragSortController.OnDrag;
			_controller.RemoveMode = DragSortController.FlingRemove;

			_listView.SetFloatViewManager(_controller);
			_listView.SetOnTouchListener(_controller);
			_listView.DragEnabled = SongMode;
			_listView.Drop += OnDrop;
			_listView.Remove += OnRemove;
			_listView.ItemClick += OnItemClick;
			_listView.ItemLongClick += OnItemLongClick;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (position < 0)
			{
				return null;
			}

			var view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.SectionsItem, parent, false);

			if (view == null)
			{
				return null;
			}

			// Rows map one-to-one onto Track.Sections by position.
			var section = Track.Sections.ElementAt(position);
			var wrapper = view.Tag as SectionsListAdapterWrapper;

			if (wrapper == null)
			{
				wrapper = new SectionsListAdapterWrapper
				{
					Name = view.FindViewById<TextView>(Resource.Id.name),
					Bars = view.FindViewById<Zendelix.Views.NumberPicker>(Resource.Id.bars),
					DragHandler = view.FindViewById<ImageView>(Resource.Id.handle)
				};

				if (wrapper.Bars != null)
				{
					// Bar counts are limited to the range 1 to 100.
					wrapper.Bars.setMinValue(1);
					wrapper.Bars.setMaxValue(100);
				}

				wrapper.DragHandler.SetBackgroundSafe(Elements.Move());

				// This visibility is set once per row view, when its wrapper is created, from the
				// song mode at that time.
				wrapper.DragHandler.Visibility = SongMode ? ViewStates.Visible : ViewStates.Gone;

				view.Tag = wrapper;
			}

			// The label is a localization key built from the section type, for example
			// "section_Intro".
			wrapper.Name.Text = _localization.GetString("section_" + section.Type.ToString());
			wrapper.Bars.setValue(section.Bars, notify: false);

			// A new listener is attached on every bind because a recycled row can move to another
			// position; the listener captures this row's current position.
			wrapper.Bars.setOnValueChangeListener(new NumberChangedListener(this, position));

			return view;
		}

		/// <summary>
		/// P0 is the source index and P1 the target index; dropping a row where it started changes
		/// nothing.
		/// </summary>
		private void OnDrop(object sender, DragSortListView.DropEventArgs a)
		{
			var from = a.P0;
			var to = a.P1;

			if (from != to)
			{
				Track.Move(from, to);
				NotifyDataSetChanged();
			}
		}

		private void OnRemove(object sender, DragSortListView.RemoveEventArgs a)
		{
			var index = a.P0;
			Track.RemoveItem(index);
			NotifyDataSetChanged();
		}

		/// <summary>
		/// While the action mode is open, any tap checks the long-pressed row again so the
		/// highlight stays on it. Otherwise the tap is unchecked, and outside song mode it loads
		/// the tapped section in the editor.
		/// </summary>
		public void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (_isInEditMode)
			{
				ListView.SetItemChecked(SelectedIndex, true);
			}
			else
			{
				ListView.SetItemChecked(e.Position, false);

				if (!SongMode)
				{
					Context.LoadSection(e.Position);
				}
			}
		}

		/// <summary>
		/// An Intro section can be selected only if there is more than one Intro. With one Intro,
		/// the long press is ignored; with two, either one can be changed or deleted. Dragging is
		/// turned off while the action mode is open.
		/// </summary>
		public void OnItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			if (Track.Sections[e.Position].Type == SectionType.Intro)
			{
				if (Track.Sections.Count(s => s.Type == SectionType.Intro) < 2)
				{
					return;
				}
			}

			SelectedIndex = e.Position;
			Context.StartSupportActionMode(this);
			ListView.DragEnabled = false;
		}

		public bool OnCreateActionMode(global::Android.Support.V7.View.ActionMode mode, IMenu menu)
		{
			// The icons are set by menu position, so item 0 must stay edit and item 1 must stay
			// delete in the menu resource.
			mode.MenuInflater.Inflate(Resource.Menu.SectionsListActionMenu, menu);

			using (var menuItem = menu.GetItem(0)){
				menuItem.SetIcon(Elements.EditText(ScreenHelper.DpToPx(20)));
			}

			using (var menuItem = menu.GetItem(1))
			{
				menuItem.SetIcon(Elements.RemoveBin(ScreenHelper.DpToPx(20)));
			}

			_isInEditMode = true;
			ListView.SetItemChecked(SelectedIndex, true);

			return true;
		}

		/// <summary>
		/// Returning false reports that the menu was not changed.
		/// </summary>
		public bool OnPrepareActionMode(global::Android.Support.V7.View.ActionMode mode, IMenu menu)
		{
			return false;
		}

		public bool OnActionItemClicked(global::Android.Support.V7.View.ActionMode mode, IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_item_edit:
					// The dialog lists the section types allowed for the current mode, localized
					// the same way as the rows, with the section's current type preselected. The
					// action mode is finished before a choice is made. OnDestroyActionMode does
					// not reset _selectedIndex, so the callback still changes the long-pressed
					// section.
					var types = Section.GetSectionTypes(Context.SongMode);

					var typesList = new System.Collections.Generic.List<SectionType>();

					foreach (SectionType t in types)
					{
						typesList.Add(t);
					}

					var localization = Services.Container.Instance.Resolve<Services.ILocalization>();

					var workspace = Services.Container.Instance.Resolve<Services.Workspace>();
					workspace.FormPresenter.ShowSingleChoiceDialog(
						typesList.Select(t => localization.GetString("section_" + t.ToString())).ToArray(),
						(s, e) =>
						{
							Track.Sections[_selectedIndex].Type = typesList[e.Index];
							NotifyDataSetChanged();
						}, (Context),
						title: "Section type",
						selectedIndex: typesList.IndexOf(Track.Sections[_selectedIndex].Type));

					mode.Finish();
					return true;
				case Resource.Id.menu_item_delete:
					// This is checked before removal because the index no longer refers to the
					// section afterwards. When the loaded section is deleted and others remain,
					// the editor moves to the first section.
					bool changeSection = false;

					if (CurrSection == Track.Sections[_selectedIndex] && Track.Sections.Count > 1)
					{
						changeSection = true;
					}

					Track.Sections.RemoveAt(_selectedIndex);
					NotifyDataSetChanged();

					if (changeSection)
					{
						Context.LoadSection(0);
					}

					mode.Finish();
					return true;
			}

			return false;
		}

		public void OnDestroyActionMode(global::Android.Support.V7.View.ActionMode mode)
		{
			ListView.SetItemChecked(-1, true); // Unselect
			_isInEditMode = false;
			// Dragging is restored only in song mode, which matches the constructor's setting.
			ListView.DragEnabled = SongMode;
		}

		#region Adapter

		/// <summary>
		/// The item and its id are both just the position; callers look up the section in
		/// Track.Sections themselves.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override int Count
		{
			get
			{
				return Track.Sections.Count;
			}
		}

		private class NumberChangedListener : Java.Lang.Object, Zendelix.Views.NumberPicker.ValueChangeListener
		{
			private SectionsEditorAdapter _adapter;
			private int _position;
			public NumberChangedListener(SectionsEditorAdapter adapter, int position)
			{
				_adapter = adapter;
				_position = position;
			}

			public void onNumberPickerValueChange(Zendelix.Views.NumberPicker picker, int curVal)
			{
				// Writes the picker's new value straight into the section at the position captured
				// when the row was bound.
				_adapter.Track.Sections.ElementAt(_position).Bars = curVal;
			}
		}

		#endregion
	}

	/// <summary>
	/// A plain ViewHolder that only holds the item view.
	/// </summary>
	class AdListAdapterWrapper : RecyclerView.ViewHolder
	{
		public AdListAdapterWrapper(View view) : base (view)
		{

		}
	}
}
