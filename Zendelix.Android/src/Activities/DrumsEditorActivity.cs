/*
 * Drum-track editor screen built on the shared track editor base. The constructor fixes the track
 * type and creation sets the title. The drums editor fragment held by the tab adapter is reloaded
 * on resume, rebound on each section load and zoomed on request. Every access to that fragment
 * first checks that it exists.
 */
using Android.App;
using Android.OS;
using Zendelix.Services;
using Android.Views;
using Android.Content;
using Android.Widget;
using Zendelix.Sequencer;
using FS = Zendelix.Engine.AndroidEx.AndroidSequencer;
using System;
using PatchesActivity = Zendelix.Activities.SelectInstrumentActivity;
using Zendelix.Fragments;

namespace Zendelix.Activities
{
    /// <summary>
    /// Drums editor activity.
	/// </summary>
    [Activity(Name = "com.zendelix.android.DrumsEditorActivity", Theme = "@style/MyTheme")]
    public class DrumsEditorActivity : TrackEditorBaseActivity
    {
        /// <summary>
        /// Reports false until the tab adapter has created the drums fragment, so it can be queried
        /// at any point in the lifecycle.
        /// </summary>
        public bool PianoMode
        {
            get
            {
                if (_tabAdapter.DrumsEditorFragment == null) {
                    return false;
                }
                return _tabAdapter.DrumsEditorFragment.IsPianoRollVisible;
            }
        }

		public DrumsEditorActivity() 
		{
			// Set in the constructor so the type is already in place when the base lifecycle
			// methods run.
			_trackType = TrackType.Drums;
		}

		protected override void PostOnCreate (Bundle bundle)
		{
			base.PostOnCreate (bundle);
			string title = Intent.GetStringExtra ("title");
			// A missing, empty or whitespace-only "title" extra falls back to the string resource
			// looked up by the name "drumset".
			title = string.IsNullOrWhiteSpace (title) ? GetString("drumset") : title; 

			Title = title;
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			if (_tabAdapter != null && _tabAdapter.DrumsEditorFragment != null) {
				// "reload" piano when resume.
				_tabAdapter.DrumsEditorFragment.Reload ();
			}
		}

        public async void ClearSectionEvents()
        {
            var player = Resolve<Player>();

            // The player is stopped, and the stop awaited, before the section's items are cleared;
            // a player already in the Stopping state is awaited too, so it has finished before the
            // list changes.
            if (player.State == PlayerState.Playing || player.State == PlayerState.Stopping) {
                await player.Stop ();
            }
            _section.Items.Clear ();
            // Refreshes the general track editor fragment, not the drums fragment, after the items
            // are cleared.
            _tabAdapter.TrackEditorFragment.Reload ();
        }

        public override void LoadSection(Track track, Section s)
        {
            base.LoadSection(track, s);

			if (_tabAdapter.DrumsEditorFragment != null) {
				// Binds the piano roll after the base call, using the activity's _track and
				// _section fields rather than the arguments.
				_tabAdapter.DrumsEditorFragment.BindPianoRoll (_track, _section);
			}
        }

        public void TogglePianoZoom(bool zoomIn)
        {
            // Does nothing while the drums fragment is absent; otherwise true zooms the piano roll
            // in and false zooms it out.
            if (_tabAdapter.DrumsEditorFragment != null)
            {
                if (zoomIn)
                    _tabAdapter.DrumsEditorFragment.PianoViewRoll.OnPlusTapped();
                else
                    _tabAdapter.DrumsEditorFragment.PianoViewRoll.OnMinusTapped();
            }
        }
    }
}
