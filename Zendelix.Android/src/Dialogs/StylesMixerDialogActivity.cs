/*
 * Lists a song's solo track and its accompaniment tracks, and lets the user add a track or pick an
 * existing one. The list is always rebuilt from the song by CreateMixerItemsList, so changes go
 * into the song first and the view is refreshed afterwards. "Add new" creates a solo, style or
 * drumset track, adds it to the song and opens it. "Select existing" starts
 * TrackSelectorDialogActivity with request code 12. While the activity is resumed, the autosave
 * callback writes the whole song under "draft_song".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Content;
using Android.App;
using Android.Runtime;
using Zendelix.Sequencer;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Adapters;
using Zendelix.Graphics;
using Zendelix.Views;
using Zendelix.Helper;
using Zendelix.Dto;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using Android.Media;
using Android.Database;
using Plugin.CurrentActivity;

namespace Zendelix.Dialogs
{
	[Activity(Theme = "@style/MyTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class StylesMixerDialogActivity : BaseBarActivity
	{
		private Button _addNew;
		private Button _addExistingBtn;
		private ListView _stylesList;

		private Song _song;
		public Song Song
		{
			get { return _song; }
		}

		protected override void PostOnCreate (Bundle bundle)
		{
			base.PostOnCreate (bundle);

			SetTitle (Resource.String.styles_section);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);

			SetContentView (Resource.Layout.styles_mixer);

			// The key "song_mixer" is the same one OnSaveInstanceState writes, so a recreated
			// activity gets the song back.
			_song = this.GetObjectOnce<Song>("song_mixer");

			_stylesList = FindViewById<ListView>(Resource.Id.stylesMixerList);
			
			var stylesMixerAdapter = new StylesMixerAdapter (this, _stylesList);
			stylesMixerAdapter.Items = CreateMixerItemsList();
			_stylesList.Adapter = stylesMixerAdapter;

			_addNew = FindViewById<Button>(Resource.Id.addNewButton);
			_addExistingBtn = FindViewById<Button>(Resource.Id.addExistingButton);

			// This dimension is used as the drawing size for the icons on both buttons.
			var btnBorderWidth = this.Resources.GetDimension(Resource.Dimension.default_icon_size);

			// The renderer only lives for this block. Its fill and stroke colors are set before it
			// is disposed.
			using (var rendererAdd = new BackgroundRenderer<Button>(_addNew))
			{
				_addNew.Text = GetString(Resource.String.add_track_new).ToUpper();
				_addNew.SetTextColor(Color.White);
				_addNew.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Add(btnBorderWidth, Color.White), null, null, null);
				rendererAdd.BackgroundColor = (Resources.GetColor(Resource.Color.yellow));
				rendererAdd.BoundsStrokeColor = (Resources.GetColor(Resource.Color.yellow_dark));
			}

			_addNew.Click += AddNew_Clicked;

			using (var rendererExisting = new BackgroundRenderer<Button>(_addExistingBtn))
			{
				_addExistingBtn.Text = GetString(Resource.String.action_select_existing).ToUpper();
				_addExistingBtn.SetTextColor(Color.Black);
				_addExistingBtn.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Ok(btnBorderWidth, Color.Black), null, null, null);
				rendererExisting.BackgroundColor = (Resources.GetColor(Resource.Color.green));
				rendererExisting.BoundsStrokeColor = (Resources.GetColor(Resource.Color.green_dark));
			}

			_addExistingBtn.Click += SelectExistingStyleClick;
		}

		protected override void OnResume()
		{
			base.OnResume ();
			// The saving timer is switched on here and off in OnPause. Together with
			// AutosaveRefreshingFunction, this ties draft saving to the visible period of the
			// activity.
			SwitchSavingTimer (true);
		}

		protected override void OnPause()
		{
			base.OnPause();
			SwitchSavingTimer(false);
		}

		protected override void AutosaveRefreshingFunction(object sender, ElapsedEventArgs e)
		{
			this.Resolve<ISettingsManager>().SetObject("draft_song", _song);
		}

		private async void AddNew_Clicked(object sender, EventArgs e)
		{
			// Playback is stopped and awaited before the choice dialog appears.
			await this.Resolve<Services.Player>().Stop();
			Analytics.TrackEvent (this, "NewStyle.Tapped");
			Workspace.FormPresenter.ShowSingleChoiceDialog(new []{GetString(Resource.String.solo), GetString(Resource.String.style), GetString(Resource.String.drumset)}, (s, args) =>
				{
					Track newTrack = null;

					// Choice index 0 creates a solo track, 1 a style and 2 a drumset. Each new
					// track takes the song's Numerator and Denumerator.
					switch(args.Index)
					{
							case 0:
							{
								Analytics.TrackEvent (this, "NewStyle.Solo.Created");
								newTrack = new Track (TrackType.Solo, _song.Main.Numerator, _song.Main.Denumerator);
								newTrack.Name = GetString (Resource.String.solo);
								break;
							}
							case 1:
							{
								Analytics.TrackEvent (this, "NewStyle.Style.Created");
								newTrack = new Track (TrackType.Style, _song.Main.Numerator, _song.Main.Denumerator);
								newTrack.Name = GetString (Resource.String.style);
								break;
							}
							case 2:
							{
								Analytics.TrackEvent (this, "NewStyle.Drumset.Created");
								newTrack = new Track (TrackType.Drumskit, _song.Main.Numerator, _song.Main.Denumerator);
								newTrack.Name = GetString (Resource.String.drumset);
								break;
							}
					}

					// The new track also gets the song's tempo and a single one-bar section. It is
					// added at index -1 before being opened with ShowTrack.
					newTrack.Tempo = _song.Main.Tempo;
					newTrack.Sections.Add(new Section { Bars = 1});
					AddOrReplaceAccompaniment(newTrack);

					NavigationHelper.ShowTrack (this, newTrack, _song, true, true, false, true, false, false, -1);

				}, this);
		}

		private async void SelectExistingStyleClick(object sender, EventArgs e)
		{
			await this.Resolve<Services.Player>().Stop();

			// The fresh GUID keys the values handed to the selector through NavigationRepository.
			// The selector activity receives this GUID as an extra.
			var activityGuid = Guid.NewGuid().ToString();

			Intent intent = new Intent(this, typeof(TrackSelectorDialogActivity));
			intent.PutExtra("activityGuid", activityGuid);

			// The selector is given rowIdx -1 and the current song.
			NavigationRepository.SetOrReplaceObject("rowIdx", -1, activityGuid, true);
			NavigationRepository.SetOrReplaceObject("songForTrackSelector", _song, activityGuid, true);

			StartActivityForResult (intent, 12);
		}

		protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			// Result code 12 with FirstUser rebuilds the list from the song. Any other result from
			// the selector leaves the list as it is.
			if (requestCode == 12 && resultCode == Result.FirstUser) {

				RefreshAdapterItems ();

			} else if (requestCode == 9006 && data != null) {

				StylesMixerAdapter adapter = _stylesList.Adapter as StylesMixerAdapter;
				// A null data intent, such as after a cancel, leaves the instrument unchanged. If
				// the result has no extra, instrument 0 is used.
				adapter?.InstrumentChanged (data.GetIntExtra ("selectedInstrument", 0));
			}
		}

		/// <summary>
		/// Passes idx through to the song, with -1 as the default, and then rebuilds the list. This
		/// keeps the view in step with the song after each change.
		/// </summary>
		public void AddOrReplaceAccompaniment(Track track, int idx = -1)
		{
			_song.AddOrReplaceAccompaniment (track, idx, true);
			RefreshAdapterItems ();
		}

		public void RefreshAdapterItems()
		{
			// Replaces the adapter's items with a new list built from the song, then notifies the
			// adapter.
			StylesMixerAdapter mixerAdapter = _stylesList.Adapter as StylesMixerAdapter;
			mixerAdapter.Items = CreateMixerItemsList ();
			mixerAdapter.NotifyDataSetChanged ();
		}
			
		/// <summary>
		/// The solo track is always first, followed by the accompaniment in song order. Each item
		/// carries its instrument text, whether it is the player's solo track, whether it is muted,
		/// and whether it is a drumkit.
		/// </summary>
		public List<StylesMixerItem> CreateMixerItemsList()
		{
			var mixerList = new List<StylesMixerItem> ();

			var solo = _song.Solo;
			mixerList.Add(new StylesMixerItem (solo, GetTrackInstruments (solo), _song.PlayerSettings.Solo == solo, _song.PlayerSettings.Muted.Contains (solo), solo.Type == TrackType.Drumskit));

			mixerList.AddRange (_song.Accompaniment.Select(t => new StylesMixerItem(t, GetTrackInstruments(t), _song.PlayerSettings.Solo == t, _song.PlayerSettings.Muted.Contains(t), t.Type == TrackType.Drumskit)));

			return mixerList;	
		}

		private string GetTrackInstruments(Track track)
		{
			var instrSource = this.Resolve<InstrumentsService>();

			var res = string.Empty;

			switch (track.Type)
			{
				case TrackType.Drumskit:
				{
					// Counts, across all sections, the items whose Note matches each Drumskit key.
					// Notes that are not Drumskit keys are not counted.
					var instCounter = new Dictionary <int, int> ();

					foreach (var inst in instrSource.Drumskit)
					{
						foreach (var section in track.Sections)
						{
							var cnt = section.Items.Count (i => i.Note == inst.Key);

							if (cnt > 0)
								if(instCounter.ContainsKey (inst.Key))
									instCounter [inst.Key] += cnt;
								else
									instCounter.Add (inst.Key, cnt);
						}
					}

					var list = instCounter.ToList ();
					// Sorts by count in descending order. For example, counts of 12 and 8 list the
					// first instrument's name before the second. List.Sort is not stable, so ties
					// may appear in any order.
					list.Sort ((firstPair, nextPair) =>
						{
							return nextPair.Value.CompareTo (firstPair.Value);
						}
					);

					foreach(var pair in list)
						res += string.Format("{0}, ", instrSource.Drumskit[pair.Key]);

					// Removes the trailing ", ". A drumkit track with no matching notes gives an
					// empty string.
					if (list.Count > 0)
						res = res.Substring (0, res.Length - 2);

					break;
				}
				case TrackType.Style:
				case TrackType.Solo:
				{
					// For style and solo tracks, the instrument number is used directly as an
					// index into the Instruments list.
					res = instrSource.Instruments [(int)track.Instrument];
					break;
				}
				default:
					// Any other track type throws, which also makes CreateMixerItemsList throw.
					throw new ArgumentException ("Invalid track type: " + track.Type);
			}

			return res;
		}

		/// <summary>
		/// Only the song is kept for recreation. The list itself is rebuilt from the song.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			SetOrReplaceObject ("song_mixer", _song, true);
		}

		/// <summary>
		/// The adapter is disposed before the list, and click handlers are removed before each
		/// button is disposed.
		/// </summary>
		protected override void CleanActivity ()
		{
			if (_stylesList != null) {
				_stylesList.Adapter.Dispose ();
				_stylesList.Adapter = null;

				_stylesList.Dispose ();
				_stylesList = null;
			}

			if(_addNew != null)
			{
				_addNew.Click -= AddNew_Clicked;

				_addNew.Dispose();
				_addNew = null;
			}

			if(_addExistingBtn != null)
			{
				_addExistingBtn.Click -= SelectExistingStyleClick;
				_addExistingBtn.Dispose ();
				_addExistingBtn = null;
			}

			base.CleanActivity ();
		}
	}
}
