/*
 * Builds Google Mobile Ads AdView banners. One method creates a view with a size and unit id,
 * another loads a plain ad request into it, and Create chains both to make a medium-rectangle ad
 * added to a parent layout.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using Android.Views.Animations;
using Java.Lang;
using Java.Util;
using Zendelix.Helpers;

namespace Zendelix.Helpers
{
    public static class AdWrapper
    {
        public const string ListAdId = "YOUR_LIST_AD_UNIT_ID";
        public const string BannerId = "YOUR_BANNER_AD_UNIT_ID";

        public static AdView ConstructStandardBanner (Context con, string unitID, AdSize size = null){
            AdView ad = new AdView (con);
            // A null size falls back to a smart banner.
            ad.AdSize = size ?? AdSize.SmartBanner;
            ad.AdUnitId = unitID;
            return ad;
        }

        public static AdView CustomBuild(this AdView ad)
        {
            // The request carries no extra options; loading starts before the view is returned.
            var adRequestBuilder = new AdRequest.Builder();

            ad.LoadAd(adRequestBuilder.Build());
            return ad;
        }

        public static AdView Create(Context con, ViewGroup parent, string unitID)
        {
            var ad = ConstructStandardBanner(con, unitID, AdSize.MediumRectangle);
            // The view is added to the parent before the ad request is made.
            parent.AddView(ad);

            ad.CustomBuild();
            return ad;
        }
    }
}
