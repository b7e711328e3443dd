/*
 * Hosts the Xamarin.Forms SelectDrumset screen in an AppCompat activity. The toolbar layout is
 * assigned before base.OnCreate, and then Forms is initialised. The screen is wrapped in a
 * BaseNavigationPage with an empty cancel handler and loaded. Finally the toolbar becomes the
 * support action bar with an up button.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using Zendelix.Services;
using Zendelix.Dto;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Support.V7.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Zendelix.Base;
using Zendelix.Screens;

namespace Zendelix.Activities
{
    [Activity(Name="com.zendelix.android.SelectDrumsetActivity", Theme="@style/NoActionBarTheme")]
    public class SelectDrumsetActivity : FormsAppCompatActivity
    {
        public const int ResultCode = 9005;


        protected override void OnCreate(Bundle bundle)
        {
            // ToolbarResource must be set before base.OnCreate, which reads it.
            ToolbarResource = Resource.Layout.MyActBarLayout;

            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            var app = new App(null);
            app.MainPage = new BaseNavigationPage(new SelectDrumset ())
            {
                CancelHandler = () => { }
            };
            LoadApplication(app);
            var t = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(t);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

        }
    }
}
