/*
 * Device queries read from the application's configuration and display metrics, a color conversion
 * to EngineColor, and a runtime-permission flow. DoWithPermission drops permissions that are
 * already granted, together with their rationales, and runs the success action at once when none
 * is denied. Otherwise it shows a snackbar rationale where Android asks for one and requests the
 * rest directly. In that path the success action is not run; the outcome arrives through the
 * activity's permission-result callback for requestId.
 */
using System.Drawing;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Zendelix.UI;
using System;
using System.Linq;
using Color = Android.Graphics.Color;
using Math = System.Math;

namespace Zendelix.Helpers
{
    public static class PlatformHelper
    {
        public static bool IsPhone
        {
            get
            {
                // For the max size type Android.Content.PM.ScreenLayout.SizeLarge a device is a tablet
                return ((int)Application.Context.Resources.Configuration.ScreenLayout & (int)ScreenLayout.SizeMask) < 3;
            }
        }

        public static bool IsLandscape
        {
            get { return Application.Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape; }
        }

        public static PointF ScreenSize
        {
            get
            {
                DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
                // Pixel size of the current display metrics, so width and height swap with
                // orientation.
                return new PointF(metrics.WidthPixels, metrics.HeightPixels);
            }
        }

        public static float ScreenWidth
        {
            get { return ScreenSize.X; }
        }

        public static float ScreenHeight
        {
            get { return ScreenSize.Y; }
        }

        public static EngineColor ToEngineColor(this Color color)
        {
            // Android colour channels are 0 to 255 each, passed in R, G, B, A order.
            return new EngineColor(color.R, color.G, color.B, color.A);
        }

        public static async Task DoWithPermission(Activity context, string[] permissions, int requestId, string[] rationales, Func<Task> successAction, View v = null)
        {
            // The two arrays are parallel: rationales[i] belongs to permissions[i].
            if (permissions.Length != rationales.Length)
            {
                throw new ArgumentException("permissions and rationales lengths should match");
            }



            var permissionsList = permissions.ToList();
            var rationalesList = rationales.ToList();
            var requestPermission = false;

            for (var i = 0; i < permissionsList.Count; i++)
            {
                var permission = permissionsList[i];
                var permissionResult = ContextCompat.CheckSelfPermission(context, permission);

                if (permissionResult == Permission.Denied)
                {
                    requestPermission = true;
                }
                else
                {
                    // Removing from both lists at once keeps them aligned; with [A granted, B
                    // denied], A is dropped and i goes back to 0 so B is checked at index 0.
                    permissionsList.Remove(permission);
                    rationalesList.RemoveAt(i);
                    i--; //need to decrement because of index offset overwise a List next item would be skipped
                }

            }

            permissions = permissionsList.ToArray();
            rationales = rationalesList.ToArray();

            if (!requestPermission)
            {
                await successAction();
                return;
            }

            var requestedRational = new bool[permissions.Length];
            for (var i = 0; i < permissions.Length; i++)
            {
                // A rationale is shown only when Android asks for one and its text is not empty;
                // tapping OK requests that single permission.
                if (ActivityCompat.ShouldShowRequestPermissionRationale(context, permissions[i]) &&
                    !string.IsNullOrEmpty(rationales[i]))
                {
                    // Copied into a local because the lambda runs after the loop, when i would
                    // already equal the array length.
                    var permissionToRequest = permissions[i];
                    Snackbar.Make(v, rationales[i], Snackbar.LengthIndefinite).SetAction("OK", a =>
                    {
                        ActivityCompat.RequestPermissions(context, new[] { permissionToRequest }, requestId);
                    }).Show();
                    requestedRational[i] = true;
                }
            }

            // All permissions without a rationale snackbar are requested together in one call.
            var shouldRequest = permissions.Where((p, i) => !requestedRational[i]).ToArray();
            if (shouldRequest.Length > 0)
                ActivityCompat.RequestPermissions(context, shouldRequest, requestId);
        }
    }
}
