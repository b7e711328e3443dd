/*
 * Opens the items list screen rooted at a given song. It passes the song id as rootSongId and a
 * fresh GUID as activityGuid, so every launch carries a distinct identifier. Nothing is awaited,
 * so the method completes synchronously.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Zendelix.Activities;
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands.Songs
{
	public class OpenRemixesCommand : BaseUICommand
	{
		private string _songId;

		public OpenRemixesCommand(string songId)
		{
			_songId = songId;
		}

		public override async Task Execute()
		{
            using (var bundle = new Bundle())
            {
                bundle.PutString("rootSongId", _songId);
                string guid = Guid.NewGuid().ToString();

                using (var intent = new Intent(Context, typeof(ItemsListActivity)))
                {
                    intent.PutExtra("activityGuid", guid);
                    intent.PutExtras(bundle);
                    Context.StartActivity(intent);
                }
            }
		}
	}
}
