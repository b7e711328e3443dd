/*
 * Finishes itself in PostOnCreate, so it passes through creation without setting any content view.
 */
using Android.App;
using Android.Content;


namespace Zendelix.Activities
{
    [Activity(Label = "Zendelix", Theme = "@style/MyTheme")]
	public class BringToFront : BaseBarActivity
	{
        protected override void PostOnCreate(Android.OS.Bundle savedInstanceState)
        {
            Finish();
        }
	}
}
