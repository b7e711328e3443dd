/*
 * Opens the song editor activity for a song that is passed in, loaded from local storage by local
 * or server id, imported from text, or newly created. Execute settles the song and whether it is
 * new, then parks it in NavigationRepository under a fresh GUID. The intent carries only that GUID
 * plus flags as extras. With a request code the editor is shown for a result; otherwise it is
 * shown in or out of the current stack.
 */
using Android.Content;
using Android.OS;
using Zendelix.Activities;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zendelix.Commands
{
    public class OpenSongCommand : BaseUICommand
    {
        private string _importedSong;
        private string _id;
        private SubForm _subForm;
        private bool _isInCurrentStack;
        /// <summary>
        /// Set for a passed-in, locally loaded or newly made song and sent as the
        /// verifyBackNavigation extra; it stays false when loading by server id.
        /// </summary>
        private bool _verifyBackNavigation;
        private bool _isDeepLink;

        private Song _song;
        private int? _localId;
        private int? _requestCode;
        private bool _autoPlay;

        private Action _refreshList;

        public OpenSongCommand(string id, SubForm subform = SubForm.Notes, bool isInCurrentStack = true, Song song = null, string importedSong = null, bool isDeepLink = false, int? localId = null, int? requestCode = null, Action refreshList = null, bool autoPlay = false)
        {
            _id = id;
            _subForm = subform;
            _isInCurrentStack = isInCurrentStack;
            _song = song;
            _importedSong = importedSong;
            _isDeepLink = isDeepLink;
            _localId = localId;
            _requestCode = requestCode;
            _refreshList = refreshList;
            _autoPlay = autoPlay;
        }

        public async override Task Execute()
        {
            // The song is new when there is neither an id nor a song, or only a song with no
            // server Id yet. For example, id "abc" means existing, while id null with a song whose
            // Id is null means new.
            var isNewMode = (_id == null && _song == null) || (_id == null && _song != null && _song.Id == null);
            var analyticsPrefix = "Opening " + (isNewMode ? "New Song" : "Existing Song");
            Analytics.TrackEvent(this, analyticsPrefix + ": Start");

            if (_song != null)
            {
                Analytics.ContentView(_song.Name, "song", _song.Id);
            }

            var song = _song;
            if (song == null)
            {
                // A local id takes precedence over the server id; newness is then decided by
                // whether the stored song has a server Id.
                if (_localId.HasValue)
                {
                    song = await DataStorageManager.GetSong(null, _localId.Value);
                    if (song != null)
                    {
                        _verifyBackNavigation = true;
                        isNewMode = song.Id == null;
                    }
                }
                else if (isNewMode)
                {
                    if (!string.IsNullOrEmpty(_importedSong))
                    {
                        // A failed or empty import falls through to CreateSong, so new mode gets a
                        // blank song instead.
                        song = await SongService.Import(_importedSong);
                    }

                    if (song == null)
                    {
                        song = await SongService.CreateSong();
                    }

                    _verifyBackNavigation = true;
                }
                else
                {
                    song = await DataStorageManager.GetSong(_id, null);
                }
            }
            else
            {
                _verifyBackNavigation = true;
            }

            // Reached when a local or server lookup finds nothing; the End analytics event is then
            // not sent.
            if (song == null)
            {
                Logger.Error("Song is null");
                return;
            }

            // The song travels through NavigationRepository rather than the intent; the editor
            // finds it by this GUID, a new one per open, stored under the "song" key.
            var activityGuid = Guid.NewGuid().ToString();
            NavigationRepository.SetOrReplaceObject("song", song, activityGuid);

            var intent = new Intent(Context, typeof(SongEditorActivity));
            intent.PutExtra("activityGuid", activityGuid);
            intent.PutExtra("title", song.Name);
            intent.PutExtra("startWithEditMode", isNewMode);
            // New songs are editable. Existing ones are editable only for the signed-in creator,
            // and a song with no CreatedBy passes a null id and so opens read-only.
            intent.PutExtra("editEnabled", isNewMode || IsCurrentUserOwner(song.CreatedBy?.Id));
            intent.PutExtra("isInfoTabFirst", _subForm == SubForm.Project);
            intent.PutExtra("verifyBackNavigation", _verifyBackNavigation);
            intent.PutExtra("isDeepLink", _isDeepLink);
            intent.PutExtra("autoPlay", _autoPlay);

            if (_requestCode.HasValue)
            {
                Workspace.FormPresenter.ShowFormForResult(intent, _requestCode.Value, null);
            }
            else
            {
                Workspace.FormPresenter.ShowForm(intent, _isInCurrentStack, null);
            }

            Analytics.TrackEvent(this, analyticsPrefix + ": End");
        }
    }
}
