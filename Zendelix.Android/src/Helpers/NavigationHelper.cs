/*
 * Starts the app's screens with their arguments. ShowTrack stores the track and its parent song in
 * NavigationRepository under a fresh GUID, passes that GUID as "activityGuid" along with the
 * editor flags, and starts the editor chosen by track type for a result. ShowEvents starts the
 * events list for a user id. WithProgress runs an async operation behind a modal loading dialog
 * that is dismissed even when the operation throws.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Widget;
using Zendelix.Activities;
using Zendelix.Dialogs;
using Zendelix.Helper;
using Zendelix.Fragments;
using Zendelix.Sequencer;

namespace Zendelix.Helpers
{
    public static class NavigationHelper
    {
        public static void ShowTrack(FragmentActivity activity, Track track, Song song = null, bool editMode = false, bool isNew = false, bool canSave = true, bool isInSong = false, bool isInfoTabFirst = false, bool verifyBackNavigation = false, int requestCode = -1)
        {
            Analytics.TrackEvent(activity, "Show Track");
            Intent intent = null;
            // Both stored objects share this key, so the started activity can fetch them with the
            // "activityGuid" extra.
            string sessionGuid = Guid.NewGuid().ToString();
            NavigationRepository.SetOrReplaceObject("track", track, sessionGuid);
            NavigationRepository.SetOrReplaceObject("parentSong", song, sessionGuid);
            
            // Styles open the styles editor with editorType 1; Drums and Harmony both open
            // DrumsEditorActivity and differ only by editorType 2 and 3.
            switch (track.Type)
            {
                case TrackType.Styles:
                    intent = new Intent(activity, typeof(StylesEditorActivity));
                    intent.PutExtra("editorType", 1);
                    break;
                case TrackType.Drums:
                    intent = new Intent(activity, typeof(DrumsEditorActivity));
                    intent.PutExtra("editorType", 2);
                    break;
                case TrackType.Harmony:
                    intent = new Intent(activity, typeof(DrumsEditorActivity));
                    intent.PutExtra("editorType", 3);
                    break;
                default:
                    break;
            }

            intent.PutExtra("activityGuid", sessionGuid);
            intent.PutExtra("title", track.Name);
            intent.PutExtra("startWithEditMode", editMode);
            // Editing is enabled for a new track or when the current user created it; a track
            // without CreatedBy passes a null id, which counts as not the owner.
            intent.PutExtra("editEnabled", isNew || UserHelper.IsCurrentUserOwner(track.CreatedBy?.Id));
            intent.PutExtra("canSave", canSave);
            intent.PutExtra("isInSong", isInSong);
            intent.PutExtra("isInfoTabFirst", isInfoTabFirst);
            intent.PutExtra("verifyBackNavigation", verifyBackNavigation);
            intent.AddFlags(ActivityFlags.BroughtToFront);

            // With the default requestCode of -1 Android delivers no result, so the call behaves
            // like a plain start.
            activity.StartActivityForResult(intent, requestCode);
            intent.Dispose();
        }

        public static void ShowEvents(Activity activity, string userId)
        {
            Analytics.TrackEvent(activity, "Show Events");
            Intent intent = new Intent(activity, typeof(EventsListDialogActivity));
            string sessionGuid = Guid.NewGuid().ToString();
            intent.PutExtra("activityGuid", sessionGuid);
            intent.PutExtra("eventsUserId", userId);
            activity.StartActivity(intent);
            intent.Dispose();
        }

        public static async Task WithProgress(Func<Task> t, Context context, bool showProgress=true)
        {
            if (showProgress)
            {
                // Indeterminate dialog with an empty title, shown on the given context.
                ProgressDialog loadingDialog = ProgressDialog.Show(context, "", "Loading...", true);
                try
                {
                    await t();
                }
                finally
                {
                    loadingDialog.Dismiss();
                    loadingDialog.Dispose();
                }
            }
            else
            {
                await t();
            }
        }
    }
}
