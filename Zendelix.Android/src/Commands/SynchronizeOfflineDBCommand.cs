/*
 * Uploads content stored offline for one user. It reads songs, then Style tracks, then Drums
 * tracks from LocalStorage and runs a save command for each, one at a time. When a save returns a
 * server result, its callback deletes the local copy by local id. It then broadcasts the
 * serialized result with the new and remix flags and the local id.
 */
namespace Zendelix.Commands
{
    using Activities;
    using Android.Content;
    using Zendelix.Enums;
    using Zendelix.Helpers;
    using Zendelix.Sequencer;
    using Zendelix.Services;
    using System;
    using System.Threading.Tasks;

    public class SynchronizeOfflineDBCommand : BaseUICommand
    {
        private string _userId;

        public SynchronizeOfflineDBCommand(string userId)
        {
            _userId = userId;
        }

        public override async Task Execute()
        {
            // Each save is awaited before the next starts, so uploads go out one by one in this
            // order.
            var unsavedSongs = LocalStorage.Instance.GetSongs(true, _userId);

            foreach (var song in unsavedSongs)
            {
                await Workspace.RunCommand(new SaveSongCommand(song, OnSongSaved));
            }

            var unsavedStyleTracks = LocalStorage.Instance.GetTracks(TrackType.Style, true, _userId);

            foreach (var track in unsavedStyleTracks)
            {
                await Workspace.RunCommand(new SaveTrackCommand(track, OnTrackSaved));
            }

            // Only Style and Drums tracks are read here; other track types are not uploaded by
            // this command.
            var unsavedDrumTracks = LocalStorage.Instance.GetTracks(TrackType.Drums, true, _userId);

            foreach (var track in unsavedDrumTracks)
            {
                await Workspace.RunCommand(new SaveTrackCommand(track, OnTrackSaved));
            }
        }

        private void OnSongSaved(bool wasNew, bool isRemix, Zendelix.Dto.SongDto savedSong, int localId)
        {
            // The save commands call this only when the server returned a result, so a failed
            // upload leaves the local copy in place.
            LocalStorage.Instance.DeleteSong(localId);
            var songSerialized = Container.Instance.Resolve<ISerializer>().ToString(savedSong);

            using (Intent broadcastIntent = new Intent("com.zendelix.NEW_SONG_SAVED"))
            {
                broadcastIntent.PutExtra("wasNew", wasNew);
                broadcastIntent.PutExtra("isRemix", isRemix);
                broadcastIntent.PutExtra("savedSong", songSerialized);
                broadcastIntent.PutExtra("localId", localId);
                Context.SendBroadcast(broadcastIntent);
            }
        }

        private void OnTrackSaved(bool wasNew, Track savedTrack, int localId)
        {
            // The local record is found by the server track's type together with the local id.
            LocalStorage.Instance.DeleteTrack(savedTrack.Type, localId);
            var trackSerialized = Container.Instance.Resolve<ISerializer>().ToString(savedTrack);

            using (Intent broadcastIntent = new Intent("com.zendelix.NEW_TRACK_SAVED"))
            {
                broadcastIntent.PutExtra("wasNew", wasNew);
                broadcastIntent.PutExtra("savedTrack", trackSerialized);
                broadcastIntent.PutExtra("localId", localId);

                Context.SendBroadcast(broadcastIntent);
            }
        }
    }
}
