/*
 * Shows the current plan and its expiry, and lists purchasable products from
 * AbstractPaymentService. The payment service is initialized with this activity, then products
 * load under a progress indicator. The loaded list goes both to the list adapter and to _list,
 * which item clicks index by position. A click buys that product and then refreshes the plan text,
 * and activity results are forwarded to the payment service. Load and purchase failures show an
 * alert and are reported to Analytics.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Zendelix.Engine;
using Zendelix.Adapters;
using Zendelix.Graphics;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using Android.Content.PM;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zendelix.Engine.Services;

namespace Zendelix.Dialogs
{
    [Activity(Name = "com.zendelix.android.SubscriptionDialogActivity", 
              Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SubscriptionDialogActivity : BaseBarActivity
    {
        private ListView _productsList;
        private TextView _currPlan;
        private TextView _expDate;
        private Button _whyProBtn;
        private Button _exploreOffersBtn;
        /// <summary>
        /// This holds the same products as the adapter's items, in the same order, and stays null
        /// until a load succeeds.
        /// </summary>
        private IList<Product> _list;

        protected override void PostOnCreate(Bundle savedInstanceState)
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.subscription_home);
            // The window gets a white background whatever the theme sets.
            Window.DecorView.SetBackgroundColor(Color.White);
            Title = GetString(Resource.String.manage_subscription_title);

            _currPlan = FindViewById<TextView>(Resource.Id.zendelix_manage_subscription_curr_plan);
            _expDate = FindViewById<TextView>(Resource.Id.zendelix_manage_subscription_exp_date);
            // The plan text is filled from the current subscription state before any products
            // load.
            UpdateExpiration();

            _productsList = FindViewById<ListView>(Resource.Id.zendelix_manage_subscription_products);
            _productsList.Adapter = new SubscriptionProductsAdapter(this);
            _productsList.ItemClick += ProductsListItemClick;

            var iconSize = Resources.GetDimension(Resource.Dimension.app_icon_size);
            _whyProBtn = FindViewById<Button>(Resource.Id.zendelix_manage_subscription_why_upgrade);

            // The renderer is given the button and has its BackgroundColor and BoundsStrokeColor
            // set before it is disposed at the end of the block.
            using (var whyRenderer = new BackgroundRenderer<Button>(_whyProBtn))
            {
                _whyProBtn.Text = GetString(Resource.String.why_upgrade_to_pro).ToUpper();
                _whyProBtn.SetTextColor(Color.White);
                // The question-mark icon is drawn in code, white and at the app icon size, in the
                // left drawable slot.
                _whyProBtn.SetCompoundDrawablesWithIntrinsicBounds(Elements.QuestionMark(iconSize, Color.White), null, null, null);
                whyRenderer.BackgroundColor = Resources.GetColor(Resource.Color.color_2);
                whyRenderer.BoundsStrokeColor = Resources.GetColor(Resource.Color.menu_app_bg1);
            }
            _whyProBtn.Click += WhyProClick;

            var budget = FindViewById<TextView>(Resource.Id.zendelix_manage_subscription_tapjoy_budgets_h);
            budget.Text = budget.Text.ToUpper();
            
            // Init runs before the product load and any purchase use the same service.
            Resolve<AbstractPaymentService>().Init(this);
            
            // This call is not awaited, so PostOnCreate returns while products load and the
            // adapter is updated when they arrive.
            Workspace.FormPresenter.WithProgress(async () =>
                                                 {
                                                     try
                                                     {
                                                         IList<Product> list = await Resolve<AbstractPaymentService>().GetAvailableProducts();
                                                         // A null list leaves the adapter and _list
                                                         // untouched, and no alert is shown.
                                                         if (list == null)
                                                         {
                                                             return;
                                                         }

                                                         var adapter = (SubscriptionProductsAdapter)_productsList.Adapter;
                                                         // ToList gives the adapter its own copy, while _list
                                                         // keeps the service's list, so both hold the same
                                                         // items in the same order.
                                                         adapter.Items = list.ToList();
                                                         adapter.NotifyDataSetChanged();
                                                         this._list = list;
                                                     }
                                                     catch (Exception e)
                                                     {
                                                         // Any failure during the load shows an alert and is
                                                         // tracked under the tag Products.List.
                                                         Workspace.ShowAlert(GetString("unexpected_error_title"), GetString("cant_retrieve_products"), null, this);
                                                         Analytics.TrackException("Products.List", e, false);
                                                     }
                                                 }, this);

        }

        /// <summary>
        /// Repeats the product load from PostOnCreate as a method that can be awaited.
        /// </summary>
        private async Task UpdateProducts()
        {
            try
            {
                IList<Product> list = await Resolve<AbstractPaymentService>().GetAvailableProducts();
                if (list == null)
                {
                    return;
                }

                var adapter = (SubscriptionProductsAdapter)_productsList.Adapter;
                adapter.Items = list.ToList();
                adapter.NotifyDataSetChanged();
                this._list = list;
            }
            catch (Exception e)
            {
                Workspace.ShowAlert(GetString("unexpected_error_title"), GetString("cant_retrieve_products"), null, this);
                Analytics.TrackException("Products.List", e, false);
            }
        }

        private void UpdateExpiration()
        {
            // HasSubscription is a static on BaseBarActivity, so the label reflects state shared
            // across activities.
            string plan = BaseBarActivity.HasSubscription ? GetString("pro_plan") : GetString("free_plan");    
            _currPlan.Text = plan;
            // The expiry text is built from the workspace profile with the localization service.
            _expDate.Text = StringHelper.FormateExpiration(Resolve<ILocalization>(), Workspace.Profile);
        }

        private void WhyProClick(object sender, EventArgs e)
        {
            Analytics.TrackEvent(this, "Show Why Pro");
            Workspace.OpenUrl(this, "http://blog.example/faq/general/why-upgrade-to-pro/?utm_source=app-android&utm_medium=subscription&utm_campaign=app");
        }

        /// <summary>
        /// The currency arguments are ignored, and the refresh is posted to the UI thread because
        /// it updates views.
        /// </summary>
        private void TapjoyCurrencySpent(string currencyName, int balance, int amountSpent)
        {
            RunOnUiThread(() =>
                          {
                              UpdateExpiration();
                          });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Purchase flows return through this activity's result, so every result goes on to the
            // payment service after the base handling.
            Resolve<AbstractPaymentService>().HandleActivityResult(requestCode, resultCode, data);
        }

        protected override void CleanActivity()
        {
            if (_productsList != null)
            {
                if (_productsList.Adapter != null)
                {
                    _productsList.Adapter.Dispose();
                    _productsList.Adapter = null;
                }

                // Handlers are detached before disposal, so the views no longer reference this
                // activity.
                _productsList.ItemClick -= ProductsListItemClick;

                _productsList.Dispose();
                _productsList = null;
            }

            if (_currPlan != null)
            {
                _currPlan.Dispose();
                _currPlan = null;
            }

            if (_expDate != null)
            {
                _expDate.Dispose();
                _expDate = null;
            }

            if (_whyProBtn != null)
            {
                _whyProBtn.Click -= WhyProClick;

                _whyProBtn.Dispose();
                _whyProBtn = null;
            }

            base.CleanActivity();
        }

        private void ProductsListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position indexes _list, which holds the products in the same order as the
            // adapter.
            var product = _list[e.Position];

            Workspace.FormPresenter.WithProgress(async () =>
                                                 {
                                                     try
                                                     {
                                                         await Resolve<AbstractPaymentService>().Buy(product);
                                                         // The plan and expiry are refreshed only after Buy
                                                         // completes without throwing.
                                                         UpdateExpiration();
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         Workspace.ShowAlert(GetString("unexpected_error_title"), GetString("cant_retrieve_products"), null, this);
                                                         // Purchase failures are tracked under
                                                         // Products.BuyHandler.Buy.
                                                         Analytics.TrackException("Products.BuyHandler.Buy", ex, false);
                                                     }
                                                 }, this);
        }
    }
}
