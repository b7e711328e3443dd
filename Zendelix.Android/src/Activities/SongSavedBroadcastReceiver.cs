/*
 * Handles a song-saved broadcast for the editor's open song: a newly created, non-remix save is
 * deserialized and merged in, then the local id is cleared.
 */
using Android.App;
using Android.Content;
using Zendelix.Dto;
using Zendelix.Services;

namespace Zendelix.Activities
{
    public class SongSavedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var activity = context as SongEditorActivity;

            var wasNew = intent.GetBooleanExtra("wasNew", false);
            var isRemix = intent.GetBooleanExtra("isRemix", false);
            // Defaults to -1 when the extra is missing.
            var localId = intent.GetIntExtra("localId", -1);

            var song = activity.Song;

            // Broadcasts for other songs, or for a song without a local id, are ignored.
            if (song.LocalId != null && song.LocalId == localId)
            {
                if (wasNew && !isRemix)
                {
                    var serializer = Container.Instance.Resolve<ISerializer>();

                    var savedSongString = intent.GetStringExtra("savedSong");

                    var savedSongDto = serializer.FromString<SongDto>(savedSongString);

                    // Merging first means HandleSongSaved sees the saved data.
                    song.Merge(savedSongDto);

                    activity.HandleSongSaved(wasNew, false, 0);
                }

                // clear out local id if successful or not
                song.LocalId = null;
            }
        }
    }
}
