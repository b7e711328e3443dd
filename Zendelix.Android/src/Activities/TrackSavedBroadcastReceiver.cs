/*
 * Handles a track-saved broadcast inside a TrackEditorBaseActivity. When the broadcast's localId
 * matches the open track, a first save copies the server-assigned identity fields onto it, and the
 * local id is then cleared so later broadcasts no longer match.
 */
using Zendelix.Sequencer;
using Android.Content;
using Zendelix.Services;

namespace Zendelix.Activities
{
	public class TrackSavedBroadcastReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			var thisActivity = context as TrackEditorBaseActivity;
			var wasNew = intent.GetBooleanExtra("wasNew", false);
			// -1 is used when the extra is absent.
			var localId = intent.GetIntExtra("localId", -1);
			var currentTrack = thisActivity.Track;

			if (currentTrack.LocalId.IsNot(null) && currentTrack.LocalId == localId)
			{
				if (wasNew)
				{
					var serializer = Container.Instance.Resolve<ISerializer>();
					var savedTrackString = intent.GetStringExtra("savedTrack");
					var savedTrack = serializer.FromString<Track>(savedTrackString);

					// Only the identity and origin fields are copied, so other edits to the open
					// track are kept.
					currentTrack.Id = savedTrack.Id;
					currentTrack.CreatedAt = savedTrack.CreatedAt;
					currentTrack.CreatedBy = savedTrack.CreatedBy;
					currentTrack.Url = savedTrack.Url;

					thisActivity.HandleTrackSaved(true);
				}

				// Cleared whether or not the track was new, so a repeat broadcast for the same id
				// is ignored.
				currentTrack.LocalId = null;
			}
		}
	}
}
