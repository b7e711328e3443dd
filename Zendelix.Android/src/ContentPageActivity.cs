/*
 * Starts Xamarin.Forms in this activity and shows the welcome page inside a navigation page. When
 * the page raises Dismissed, the activity finishes.
 */
using System;
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Zendelix.Base;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Zendelix
{
    /// <summary>
    /// Hosts the Xamarin.Forms welcome page shown on the first run; its OK item closes the screen.
    /// </summary>
    [Activity(Theme = "@style/NoActionBarTheme")]
    public class ContentPageActivity : FormsAppCompatActivity
    {
        Welcome _page;

        protected override void OnCreate(Bundle bundle)
        {
            // This must be set before base.OnCreate so the Forms activity uses this toolbar
            // layout.
            ToolbarResource = Resource.Layout.MyActBarLayout;

            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            _page = new Welcome();
            _page.Dismissed += PageDismissed;
            LoadApplication(new App(new BaseNavigationPage(_page)));
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
        }

        void PageDismissed(object sender, EventArgs e)
        {
            Finish();
        }

        protected override void OnDestroy()
        {
            // Unhooking stops the page from holding a reference to the destroyed activity.
            _page.Dismissed -= PageDismissed;
            base.OnDestroy();
        }
    }
}
