/*
 * Two commands upload user content through ServiceClient. SaveSongCommand saves a song, or remixes
 * it when the current user does not own an existing song. It merges the server's reply into the
 * local Song and reports through its callback: whether the song counts as new, whether it was a
 * remix, the reply, and the local id (0 when none). SaveTrackCommand saves a track and copies the
 * server's id, creation data and url onto the local track. Each command drops its callback after
 * running, so a second Execute reports nothing.
 */
using System.Threading.Tasks;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Commands
{
    public class SaveSongCommand : BaseUICommand
    {
        private SongSavedHandler SongSaved;
        private Song _song;
        private bool _asNew;
        public SaveSongCommand(Song song, SongSavedHandler songSaved = null, bool asNew = false)
        {
            _song = song;
            SongSaved = songSaved;
            _asNew = asNew;
        }

        public override async Task Execute()
        {
            Zendelix.Dto.SongDto song = null;
            bool wasNew = _song.Id == null;
            bool isRemix = false;

            // An existing song owned by someone else goes to the server as a remix, which always
            // counts as new; a song with no creator is checked with a null owner id.
            if (!UserHelper.IsCurrentUserOwner(_song.CreatedBy != null ? _song.CreatedBy.Id : null) && !_song.IsNew)
            {
                song = await Container.Instance.Resolve<ServiceClient>().RemixSong(_song);
                wasNew = true;
                isRemix = true;
            }
            else
            {
                song = await Container.Instance.Resolve<ServiceClient>().SaveSong(_song, _asNew);
            }

            if (song != null)
            {
                Analytics.TrackEvent(this, "Song Saved" + (isRemix ? ": Remix" : ""));
                _song.Merge(song);
                // The callback runs only when the server returned a song; e.g. an existing song
                // saved with asNew true is reported as new.
                SongSaved?.Invoke(wasNew || _asNew, isRemix, song, _song.LocalId != null ? _song.LocalId.Value : 0);
            }

            // Cleared even when the save returned null, so the handler runs at most once.
            SongSaved = null;
        }
    }

    public class SaveTrackCommand : BaseUICommand
    {
        private TrackSavedHandler TrackSaved;
        private Track _track;
        private bool _asNew;

        public SaveTrackCommand(Track track, TrackSavedHandler trackSaved = null, bool asNew = false)
        {
            _track = track;
            TrackSaved = trackSaved;
            _asNew = asNew;
        }

        public override async Task Execute()
        {
            Track track = null;
            bool wasNew = _track.Id == null;

            track = await Resolve<ServiceClient>().SaveTrack(_track, _asNew);

            if (track != null)
            {
                Analytics.TrackEvent(this, "Track Saved " + _track.Type.ToString());
                // Only these four server fields are copied onto the local track; the callback
                // receives the server's own object.
                _track.Id = track.Id;
                _track.CreatedAt = track.CreatedAt;
                _track.CreatedBy = track.CreatedBy;
                _track.Url = track.Url;
                TrackSaved?.Invoke(wasNew || _asNew, track, _track.LocalId != null ? _track.LocalId.Value : 0);
            }

            TrackSaved = null;
        }
    }
}
