/*
 * Opens a track in its editor activity. The constructor keeps the open options; when it gets no
 * track but a default type, it builds a blank track in 4/4 at tempo 120 with one one-bar section.
 * Execute picks where the track comes from: local storage by local id, the constructor's track
 * when there is no id, or the server by id. It stores the track and a parent song in
 * NavigationRepository under a fresh GUID, and sends that GUID in the intent as activityGuid. The
 * track type picks the activity and editorType, and a request code opens the editor for a result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix;
using Zendelix.Activities;
using Zendelix.Dto;
using Zendelix.Enums;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Sequencer;
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands
{
    public class OpenTrackCommand : BaseUICommand
    {
        private string _importedSong;
        private string _id;
        private SubForm _subForm;
        private Track _track;
        private Song _parentSong;
        private int? _localId;
        private int? _requestCode;
        private TrackType _trackType;
        private bool _isInCurrentStack;
        private bool _verifyBackNavigation;
        private bool _startWithEditMode;
        private bool _isDeepLink;
        private Action _refreshList;

        /// <summary>
        /// A null id means a new track; a localId, when given, is used in Execute ahead of the id.
        /// </summary>
        public OpenTrackCommand(string id, SubForm subform = SubForm.None, bool isInCurrentStack = true, Track track = null,
            Song parentSong = null, bool startWithEditMode = false, TrackType? defaultType = null, 
            bool isDeepLink = false, int? localId = null, int? requestCode = null, Action refreshList = null)
        {
            _id = id;
            _subForm = subform;
            _isInCurrentStack = isInCurrentStack;
            _track = track;
            // A blank track is built only when the caller passed none; a passed track keeps its
            // own type even if defaultType differs.
            if (_track == null && defaultType != null)
            {
                _track = new Track(defaultType.Value, 4, 4);
                _track.Tempo = 120;
                _track.Sections.Add(new Section { Bars = 1 });
            }
            _parentSong = parentSong;
            _startWithEditMode = startWithEditMode;
            // Without a default type, the local-storage lookup in Execute uses Style.
            _trackType = defaultType == null ? TrackType.Style : defaultType.Value;
            _isDeepLink = isDeepLink;
            _localId = localId;
            _requestCode = requestCode;
            _refreshList = refreshList;
        }

        public override async Task Execute()
        {
            // A new track skips the ownership check: it is always editable and savable.
            bool isNewMode = _id == null;
            Track track = _track;

            // Labels the Start and End analytics events; e.g. a new Drums track gives "Opening New
            // TrackDrums".
            string analyticsPrefix = "Opening " + (isNewMode ? "New Track" : "Existing Song") + (_track != null ? _track.Type.ToString() : "");

            if (_track != null)
            {
                Analytics.ContentView(_track.Name, "track." + _track.Type.ToString().ToLowerInvariant(), _track.Id);
            }

            Analytics.TrackEvent(this, analyticsPrefix + ": Start");

            // A local id wins over the server id: the track is read from local storage with the
            // type chosen in the constructor, replacing any track passed in.
            if (_localId != null)
            {
                track = await DataStorageManager.GetTrack(null, _localId.Value, _trackType);
            }
            else if (isNewMode)
            {
                // A new track comes from the constructor, so only the back-navigation check is
                // switched on here.
                _verifyBackNavigation = true;
            }
            else
            {

                track = await DataStorageManager.GetTrack(_id);
            }
            
            // Covers a failed load, and also a new track opened with neither a track nor a default
            // type; nothing opens then.
            if (track == null)
            {
                Logger.Error("Track is null");
                return;
            }

            // Ownership is checked against the creator's id, which is null when the track has no
            // CreatedBy.
            var canSave = isNewMode ? true : IsCurrentUserOwner(track.CreatedBy != null ? track.CreatedBy.Id : null);
            string guidString = Guid.NewGuid().ToString();
            // The track and the parent song are keyed by the same GUID that goes into the intent
            // as activityGuid.
            NavigationRepository.SetOrReplaceObject("track", track, guidString, true);
            // A melody is edited over a song's chords: without a parent song it gets one made around
            // it, as the home list's preview does.
            NavigationRepository.SetOrReplaceObject("parentSong", _parentSong ?? (track.Type == TrackType.Solo ? Resolve<SongService>().GenerateSongForTrack(track, Fragments.StylesEditorFragment.UserEventChord) : null), guidString, true);
            Intent trackIntent;

            // Drums, CustomDrums and Solo open the same activity, told apart only by editorType 2
            // versus 3.
            switch (track.Type)
            {
                case TrackType.Style:
                    trackIntent = new Intent(Context, typeof(StylesEditorActivity));
                    trackIntent.PutExtra("editorType", 1);
                    break;
                case TrackType.Drums:
                    trackIntent = new Intent(Context, typeof(DrumsEditorActivity));
                    trackIntent.PutExtra("editorType", 2);
                    break;

                case TrackType.CustomDrums:
                case TrackType.Solo:
                    trackIntent = new Intent(Context, typeof(DrumsEditorActivity));
                    trackIntent.PutExtra("editorType", 3);
                    break;
                default:
                    throw new ArgumentException("Invalid type: " + track.Type.ToString());
            }

            trackIntent.PutExtra("activityGuid", guidString);
            trackIntent.PutExtra("title", track.Name);
            trackIntent.PutExtra("startWithEditMode", _startWithEditMode);
            // Since canSave is already true for a new track, editing is enabled exactly when
            // saving is allowed.
            trackIntent.PutExtra("editEnabled", isNewMode ? true : canSave);
            trackIntent.PutExtra("canSave", canSave);
            trackIntent.PutExtra("isInSong", false);
            trackIntent.PutExtra("isInfoTabFirst", _subForm == SubForm.Info);
            trackIntent.PutExtra("verifyBackNavigation", _verifyBackNavigation);
            trackIntent.PutExtra("isDeepLink", _isDeepLink);

            // With a request code the editor opens for a result, and the stack flag is not used.
            if (_requestCode != null)
            {
                Workspace.FormPresenter.ShowFormForResult(trackIntent, _requestCode.Value);
            }
            else
            {
                Workspace.FormPresenter.ShowForm(trackIntent, _isInCurrentStack);
            }

            Analytics.TrackEvent(this, analyticsPrefix + ": End");
        }
    }
}
