/*
 * Custom renderer for every Xamarin.Forms WebView on Android. Once both a native control and a new
 * element exist, it enables JavaScript, removes the minimum font size, and sets view port and
 * layer options that depend on the Android version.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRender))]
namespace Zendelix.Droid
{
    public class WebViewRender : WebViewRenderer
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Runs only when the native view exists and an element is being attached, not when the
            // element is being detached.
            if (Control != null && e.NewElement != null)
            {
                SetupControlSettings();
            }
        }

        private void SetupControlSettings()
        {
            Control.Settings.JavaScriptEnabled = true;

            Control.Settings.MinimumFontSize = 0;

            if ((int)Android.OS.Build.VERSION.SdkInt < (int)Android.OS.BuildVersionCodes.Lollipop)
            {
                Control.Settings.UseWideViewPort = true;
            }

            if ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.KitKat)
            {
                Control.SetLayerType(Android.Views.LayerType.Software, null);
            }
        }

    }
}
