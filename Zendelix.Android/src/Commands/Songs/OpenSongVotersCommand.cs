/*
 * Opens the votes list screen for a song, passing its id and name in a bundle along with a newly
 * generated activityGuid for each launch. The bundle and intent are disposed right after
 * StartActivity, and the method runs synchronously even though it is marked async.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Zendelix.Activities;
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands.Songs
{
    public class OpenSongVotersCommand : BaseUICommand
    {
        private string _id;
        private string _name;

        public OpenSongVotersCommand(string songId, string name)
        {
            _id = songId;
            _name = name;
        }

        public override async Task Execute()
        {
            using (var bundle = new Bundle())
            {
                bundle.PutString("songId", _id);
                bundle.PutString("name", _name);

                string guid = Guid.NewGuid().ToString();

                using (var intent = new Intent(Context, typeof(VotesListActivity)))
                {
                    intent.PutExtra("activityGuid", guid);
                    intent.PutExtras(bundle);
                    Context.StartActivity(intent);
                }
            }
        }
    }
}
