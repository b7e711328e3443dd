/*
 * Edits a song's solo preset. Twelve note buttons sit in a flow layout, and the list shows toggles
 * for octaves 3 to 7. The note header is built before any preset is applied, because
 * ApplySoloPreset looks buttons up in it. The starting state comes from an unsaved snapshot kept
 * across recreation, otherwise from the song's preset, otherwise from a new default preset. Done
 * writes the buttons and toggles into the song's preset and finishes with Ok. CleanActivity
 * releases the views and clears their fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Zendelix.Engine;
using Zendelix.Adapters;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Controls;
using Zendelix.UI;
using Zendelix.EngineElements;
using Zendelix.Views;
using Zendelix.Extensions;
using Zendelix.Graphics;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Zendelix.Activities
{
	[Activity(Theme = "@style/PopupActivityTheme", Name = "com.zendelix.android.SoloSettingsActivity")]
	public class SoloSettingsActivity : BaseDialogBarActivity
	{
		public const int ssRequestCode = 17;
		/// <summary>
		/// Raw pixel padding, not converted from dp like the key sizes.
		/// </summary>
		const float notesPadding = 5;
		EngineColor nBackgroundColor = new EngineColor(244, 243, 238, 255);
		ListView _octavesList;
		LinearLayout _notesContainer;
		FlowLayout _notesLayout;
		Song _song;

		/// <summary>
		/// Key size in pixels, with a larger dp size on non-phone devices.
		/// </summary>
		float KeyWidth
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 29 : 60); }
		}

		float KeyHeight
		{
			get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 37 : 60); }
		}

		protected override void PostOnCreate(Bundle savedInstanceState)
		{
			base.PostOnCreate(savedInstanceState);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SetContentView(Resource.Layout.SoloSettings);
			Title = GetString(Resource.String.solo_settings_title);

			_song = GetObjectOnce<Song>("songForSoloSettings");
			var tempPreset = GetObjectOnce<SoloPreset>("tempSoloPreset");

			_notesContainer = FindViewById<LinearLayout>(Resource.Id.notes_layout);
			_notesContainer.AddView(CreateSoloNotesHeader());

			_octavesList = FindViewById<ListView>(Resource.Id.octaves_list);
			_octavesList.Adapter = new OctavesToggleAdapter(this);

			// Priority order: the snapshot saved in OnSaveInstanceState, then the song's stored
			// preset, then defaults.
			if (tempPreset.IsNot(null))
				ApplySoloPreset(tempPreset);
			else if (_song.SoloPreset.IsNot(null))
				ApplySoloPreset(_song.SoloPreset);
			else
			{
				var octavesToggleAdapter = _octavesList.Adapter as OctavesToggleAdapter;
				octavesToggleAdapter.Items = CreateOctaveToggleList(new SoloPreset());
				(_octavesList.Adapter as OctavesToggleAdapter).NotifyDataSetChanged();
			}
		}

		void ApplySoloPreset(SoloPreset preset)
		{
			foreach (var n in preset.Notes)
			{
				// Each button is matched by its semitone index. A note with no matching button is
				// skipped.
				var btnNote = _notesLayout.Children.Where(s => (s as SoloNoteButton).Note == n.Key).FirstOrDefault() as SoloNoteButton;
				if (btnNote.IsNot(null))
					btnNote.Selected = n.Value;
			}

			var octavesVM = CreateOctaveToggleList(preset);
			var octavesToggleAdapter = _octavesList.Adapter as OctavesToggleAdapter;
			octavesToggleAdapter.Items = octavesVM;
			(_octavesList.Adapter as OctavesToggleAdapter).NotifyDataSetChanged();
		}

		List<OctaveToggleItem> CreateOctaveToggleList(SoloPreset preset)
		{
			var list = new List<OctaveToggleItem>();
			// Only octaves 3 to 7 inclusive are offered. preset.Octaves must hold an entry for
			// each of these keys, since it is indexed directly.
			foreach (var ins in OctavesHelper.Octaves.Where(i => i.Key >= 3 && i.Key <= 7).ToDictionary(k => k.Key, v => v.Value))
			{
				var item = new OctaveToggleItem(ins.Key, ins.Value, preset.Octaves[ins.Key]);
				list.Add(item);
			}

			return list;
		}

		ViewGroup CreateSoloNotesHeader()
		{
			_notesLayout = new FlowLayout(this)
			{
				Padding = notesPadding,
				PaddingTop = notesPadding,
				BackgroundColor = nBackgroundColor
			};

			// Indices 0 to 11 give one button per semitone, named with sharps. Every button starts
			// selected, so notes a preset does not mention stay on.
			for (int i = 0; i <= 11; i++)
			{
				var semitone = Semitone.ParseNote(i, AccidentalType.Sharp);

				var soloNoteButton = new SoloNoteButton(new RectangleF(0, 0, KeyWidth, KeyHeight), semitone.NameShort, i, this)
				{
					Selected = true
				};

				_notesLayout.AddSubview(soloNoteButton);
			}

			// Posted so the container's width is known after layout. The height fits two rows of
			// keys plus three paddings. For example, with a 74 px key the height is 148 + 15 =
			// 163.
			_notesContainer.Post(delegate
			{
				_notesLayout.Frame = new RectangleF(0, notesPadding, _notesContainer.Width, KeyHeight * 2 + notesPadding * 3);
			});

			return _notesLayout.NativeView;
		}

		void OnNoteTriggered(bool state, int note)
		{
		}

		void OnOctaveValueChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A missing preset is created first, then filled in place, so the song keeps the same
		/// preset object afterwards.
		/// </summary>
		void SaveSoloSettings()
		{
			if (_song.SoloPreset.Is(null))
				_song.SoloPreset = new SoloPreset();

			SaveStateToPreset(_song.SoloPreset);

			SetResult(Result.Ok);
			Finish();
		}

		SoloPreset SaveStateToPreset(SoloPreset preset)
		{
			// Every child of the notes layout is expected to be a SoloNoteButton.
			foreach (SoloNoteButton c in _notesLayout.Children)
				preset.Notes[c.Note] = c.Selected;

			foreach (var i in (_octavesList.Adapter as OctavesToggleAdapter).Items)
				preset.Octaves[i.Idx] = i.Toggle;

			return preset;
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			SetOrReplaceObject("songForSoloSettings", _song);
			// The snapshot goes into a fresh preset, so unsaved edits survive recreation without
			// changing the song's own preset. It is read back as "tempSoloPreset".
			SetOrReplaceObject("tempSoloPreset", SaveStateToPreset(new SoloPreset()));
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.check_cancel, menu);
			menu.FindItem(Resource.Id.action_done).SetIcon(Elements.Check(50));
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// Only the done action stays visible from the shared check/cancel menu.
			using (var doneItem = menu.FindItem(Resource.Id.menu_cancel))
				doneItem.SetVisible(false);

			return base.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case (Resource.Id.action_done):
					SaveSoloSettings();
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		protected override void CleanActivity()
		{
			if (_octavesList.IsNot(null))
			{
				// The adapter is disposed and detached before the list itself. Nulling the fields
				// makes later calls skip these blocks.
				_octavesList.Adapter.Dispose();
				_octavesList.Adapter = null;
				_octavesList.Dispose();
				_octavesList = null;
			}

			if (_notesLayout.IsNot(null))
			{
				_notesLayout.Dispose();
				_notesLayout = null;
			}

			if (_notesContainer.IsNot(null))
			{
				_notesContainer.Dispose();
				_notesContainer = null;
			}

			base.CleanActivity();
		}
	}
}
