/*
 * Lists the users who voted for one song. The song id and name come from intent extras, and the
 * title is the votes string, a dash and the name. A FollowersFragment in VotedUsers mode is added
 * to the fragment container.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Fragments;
using Zendelix.Helper;

namespace Zendelix.Activities
{
    [Activity(Name = "com.zendelix.android.VotesListActivity", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class VotesListActivity : BaseBarActivity
    {
        private FollowersFragment _votesList;

        #region OnCreate

        protected override void PostOnCreate(Bundle bundle)
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.activity_votes_list);

            var args = Intent.Extras;
            Title = GetString(Resource.String.votes) + " - " +  Intent.GetStringExtra("name");
            var id = Intent.GetStringExtra("songId");
            // No user id is passed; the song id alone selects whose votes are listed.
            _votesList = new FollowersFragment(null, id, Enums.FollowMode.VotedUsers);

            SupportFragmentManager.BeginTransaction().Add(Resource.Id.fragment_container, _votesList).Commit();
        }
        #endregion
    }
}
