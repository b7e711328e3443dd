/*
 * Shows the sections of the track passed in by the caller as a drag-sortable list, and lets the
 * user add sections of a chosen type. Track, song, current section and song mode arrive through
 * GetObjectOnce and are stored again under the same keys in OnSaveInstanceState, so a recreated
 * activity finds them. The autosave timer is switched on in OnResume and off in OnPause. On stop,
 * and before returning a picked section index to the caller, items lying past each section's bar
 * count are trimmed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using Zendelix.Engine;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;
using Zendelix.Adapters;
using Zendelix.Controls;
using Zendelix.UI;
using Zendelix.Views;
using Zendelix.EngineElements;
using Zendelix.Extensions;
using Zendelix.Graphics;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Com.Selvanor.Android.Dslv;

namespace Zendelix.Activities
{
	[Activity(Label = "Sections", Theme = "@style/PopupActivityTheme", Name = "com.zendelix.android.SectionsEditorActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class SectionsEditorActivity : BaseDialogBarActivity
	{
		/// <summary>
		/// Request code the caller can use to match this activity's result.
		/// </summary>
		public const int seRequestCode = 11;
		Track _track;
		Song _song;
		public bool SongMode { get; set; }
		public Track Track { get { return _track; } }
		Section _currentSection;
		public Section CurrentSection { get { return _currentSection; } }
		public DragSortListView _sectionsList;

		protected override void PostOnCreate(Bundle savedInstanceState)
		{
			base.PostOnCreate(savedInstanceState);

			// Prepare window
			SetTitle(Resource.String.sections_edit_title);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			// Set content view
			SetContentView(Resource.Layout.ActivityBaseList);

			// These keys must match the ones written in OnSaveInstanceState so a recreated
			// activity reads the same objects back.
			_track = GetObjectOnce<Track>("trackForSections");
			_song = GetObjectOnce<Song>("songForSections");
			_currentSection = GetObjectOnce<Section>("currentSection");
			SongMode = GetObjectOnce<bool>("songMode");

			// Init view adapter
			_sectionsList = FindViewById<DragSortListView>(Resource.Id.base_list);
			_sectionsList.Adapter = new SectionsEditorAdapter(this, _sectionsList);
		}

		protected override void OnResume()
		{
			base.OnResume();
			SwitchSavingTimer(true);
		}

		protected override void OnPause()
		{
			base.OnPause();
			SwitchSavingTimer(false);
		}

		protected override void AutosaveRefreshingFunction(object sender, ElapsedEventArgs e)
		{
			// A song draft is written when in song mode or when a song was passed in. Otherwise
			// only the track is saved as a draft.
			if (SongMode || _song != null)
				Resolve<ISettingsManager>().SetObject("draft_song", _song);
			else
				Resolve<ISettingsManager>().SetObject("draft_track", _track);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			SetOrReplaceObject("trackForSections", _track);
			SetOrReplaceObject("songForSections", _song);
			SetOrReplaceObject("currentSection", _currentSection);
			SetOrReplaceObject("songMode", SongMode);
		}

		protected override void OnStop()
		{
			ApplySectionChanged();
			base.OnStop();
		}

		public void LoadSection(int idx)
		{
			// The section's localized name comes from the string resource named "section_" plus
			// its type.
			Toast.MakeText(this, string.Format("Section: {0}", GetString("section_" + Track.Sections[idx].Type)), ToastLength.Short).Show();

			// Trims before returning so the caller gets sections without items past their length.
			ApplySectionChanged();

			// The caller reads the chosen section through the "sectionIdx" extra.
			var data = new Intent();
			data.PutExtra("sectionIdx", idx);
			SetResult(Result.Ok, data);
			Finish();
		}

		void ApplySectionChanged()
		{
			// Drops items whose bar is not below the section's length. For example, with Bars = 2,
			// items on bars 0 and 1 stay and an item on bar 2 is removed.
			foreach (var s in _track.Sections)
				s.Items.RemoveAll(e => e.Bar >= s.Bars);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.sections_editor_menu, menu);
			using (var add = menu.FindItem(Resource.Id.menu_add))
				add.SetIcon(Graphics.Elements.Add(ScreenHelper.DpToPx(20)));

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// The menu resource is shared, so the delete, delete-all and export items are hidden
			// here and only adding stays available.
			using (var delete = menu.FindItem(Resource.Id.menu_delete))
				delete.SetVisible(false);

			using (var deleteAll = menu.FindItem(Resource.Id.menu_delete_all))
				deleteAll.SetVisible(false);

			using (var delete = menu.FindItem(Resource.Id.menu_export))
				delete.SetVisible(false);

			return base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Home falls through to base handling. Any other menu item opens the section-type
				// chooser.
				case global::Android.Resource.Id.Home:
					break;
				default:
					var types = Section.GetSectionTypes(SongMode);
					// The types are copied into a list so that e.Index from the dialog maps back
					// to the type at the same position as its label.
					var typesList = new List<SectionType>();
					foreach (SectionType type in types)
						typesList.Add(type);

					var localization = Container.Instance.Resolve<ILocalization>();
					Resolve<Workspace>().FormPresenter.ShowSingleChoiceDialog(typesList.Select(t => localization.GetString("section_" + t)).ToArray(),
						delegate (object s, Services.DialogClickEventArgs e)
						{
							// A new section starts with one bar and goes at the end of the track's
							// list.
							_track.Sections.Add(new Section()
							{
								Bars = 1,
								Type = typesList[e.Index]
							});

							((BaseAdapter)((AdapterView<IListAdapter>)_sectionsList).Adapter).NotifyDataSetChanged();
						}, this, "Section type");
					break;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
