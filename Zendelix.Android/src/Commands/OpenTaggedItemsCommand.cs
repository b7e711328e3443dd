/*
 * Opens the items list activity for a tag query. The query text and whether the search is for
 * songs travel as intent extras, together with a fresh activityGuid for each launch.
 */
using Android.Content;
using Android.OS;
using Zendelix.Activities;
using Zendelix.Helpers;
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;

namespace Zendelix.Commands
{
    public class OpenTaggedItemsCommand : BaseUICommand
    {
        string _query;
        bool _isSong;

        public OpenTaggedItemsCommand(string query, bool isSong)
        {
            _query = query;
            _isSong = isSong;
        }

        public override async Task Execute()
        {
            using (Bundle iparams = new Bundle())
            {
                iparams.PutString("query", _query);
                // A new GUID per launch gives each opened list its own activityGuid extra.
                string guidString = Guid.NewGuid().ToString();

                using (Intent browseIntent = new Intent(Context, typeof(ItemsListActivity)))
                {
                    // The bundle is only copied into the intent by PutExtras below, so every entry
                    // must be put before that call.
                    iparams.PutBoolean("isSongSearch", _isSong);
                    browseIntent.PutExtra("activityGuid", guidString);

                    browseIntent.PutExtras(iparams);
                    Context.StartActivity(browseIntent);
                }
            }
        }
    }
}
