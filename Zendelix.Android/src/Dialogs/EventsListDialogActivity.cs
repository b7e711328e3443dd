/*
 * Hosts an EventsListFragment in a full-screen activity for the user id taken from the intent
 * extra eventsUserId. PostOnCreate adds the fragment. On back press it is removed in its own
 * transaction before the base back handling runs, and CleanActivity disposes it.
 */
using System.Collections.Generic;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Zendelix.Adapters;
using Zendelix.Engine.Services;
using Zendelix.Fragments;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using Android.Graphics;
using Java.Lang;
using Zendelix.Sequencer;
using static Zendelix.Services.GuitarChordsService;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Zendelix.Dialogs
{
    [Activity(Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EventsListDialogActivity : BaseBarActivity
    {
        private EventsListFragment _eventsFrag;

        protected override void PostOnCreate(Bundle savedInstanceState)
        {
            base.PostOnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.events_frag_dialog_container);

            // Android returns null when the caller set no such extra, and that value goes to the
            // fragment unchanged.
            string eventsUserId = Intent.GetStringExtra("eventsUserId");
            _eventsFrag = new EventsListFragment(eventsUserId);
            SupportFragmentManager.BeginTransaction()
                .Add(Resource.Id.zendelix_main_events_frag_container, _eventsFrag)
                .Commit();
        }

        public override void OnBackPressed()
        {
            // The removal is committed first, and then base back handling runs with the fragment
            // gone.
            SupportFragmentManager.BeginTransaction().Remove(_eventsFrag).Commit();
            base.OnBackPressed();
        }

        protected override void CleanActivity()
        {
            // The null check and the reset below let CleanActivity run more than once without
            // disposing twice.
            if (_eventsFrag != null)
            {
                _eventsFrag.Dispose();
                _eventsFrag = null;
            }

            base.CleanActivity();
        }
    }
}
