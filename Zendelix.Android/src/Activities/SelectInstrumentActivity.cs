/*
 * Shows the Xamarin.Forms instrument picker in an AppCompat activity and returns the choice to the
 * caller. The picker starts on the instrument passed in the selectedInstrument extra. Picking an
 * instrument sends it back under the same key with Result.Ok and closes the activity. The rest of
 * the setup runs in the same order as the drum set picker: toolbar layout, Forms init, navigation
 * page, then the toolbar as action bar.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Zendelix.Sequencer;
using Zendelix.Enums;
using Zendelix.Helpers;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Support.V7.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Zendelix.Base;

namespace Zendelix.Activities
{
    [Activity(Name="com.zendelix.android.SelectInstrumentActivity", Theme="@style/NoActionBarTheme")]
	public class SelectInstrumentActivity : FormsAppCompatActivity
    {
        public const int RequestCode = 9006;
        public const string SelectedInstrumentProperty = "selectedInstrument";


        protected override void OnCreate(Bundle bundle)
        {
            ToolbarResource = Resource.Layout.MyActBarLayout;

            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            var selectInstrument = new Screens.SelectInstrument();
            // The extra is read as a short, and AcousticGuitar is used when it is absent.
            selectInstrument.SelectedInstrument = Intent.GetShortExtra(SelectInstrumentActivity.SelectedInstrumentProperty, (short)Instrument.AcousticGuitar);
            
            // The result reuses SelectedInstrumentProperty as its key, so the caller reads the
            // answer under the same name it sent.
            selectInstrument.ItemSelected +=
                (object sender, EventArgs e) => 
                {
                    var intent = new Android.Content.Intent();
                    intent.PutExtra(SelectInstrumentActivity.SelectedInstrumentProperty, selectInstrument.SelectedInstrument);
                    SetResult(Result.Ok, intent);
					this.Finish();
                };

            var app = new App(null);
            app.MainPage = new BaseNavigationPage(selectInstrument)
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
