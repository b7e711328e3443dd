/*
 * Local counterparts of the save commands. They write a song or track to LocalStorage under the
 * current profile's id and report through the callback with a null server reply. The song command
 * sets the new and remix flags with the same ownership rule as the online save. The track command
 * saves only when Workspace.EnsureUserId(false) succeeds. Each clears its callback afterwards.
 */
using System.Threading.Tasks;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Sequencer;

namespace Zendelix.Commands
{
    public class SaveSongLocalCommand : BaseUICommand
    {
        private SongSavedHandler SongSaved;
        private Song _song;
        private bool _asNew;

        public SaveSongLocalCommand(Song song, SongSavedHandler songSaved = null, bool asNew = false)
        {
            _song = song;
            SongSaved = songSaved;
            _asNew = asNew;
        }

        public override async Task Execute()
        {
            bool wasNew = _song.Id == null;
            bool isRemix = false;

            await LocalStorage.Instance.SaveSong(_song, Profile.Id, _asNew);

            // The remix check only changes the flags handed to the callback; unlike
            // SaveSongCommand, asNew is not folded into wasNew here.
            if (!UserHelper.IsCurrentUserOwner(_song.CreatedBy != null ? _song.CreatedBy.Id : null) && !_song.IsNew)
            {
                wasNew = true;
                isRemix = true;
            }

            SongSaved?.Invoke(wasNew, isRemix, null, _song.LocalId != null ? _song.LocalId.Value : 0);
            SongSaved = null;
        }
    }

    public class SaveTrackLocalCommand : BaseUICommand
    {
        private TrackSavedHandler TrackSaved;
        private Track _track;
        private bool _asNew;

        public SaveTrackLocalCommand(Track track, TrackSavedHandler trackSaved = null, bool asNew = false)
        {
            _track = track;
            TrackSaved = trackSaved;
            _asNew = asNew;
        }

        public override async Task Execute()
        {
            // Without a user id nothing is saved and the callback never fires, yet it is still
            // cleared below.
            if (Workspace.EnsureUserId(false))
            {
                bool wasNew = _track.Id == null;

                await LocalStorage.Instance.SaveTrack(_track, Profile.Id, _asNew);
                TrackSaved?.Invoke(wasNew, null, _track.LocalId != null ? _track.LocalId.Value : 0);
            }
            TrackSaved = null;
        }
    }

}
