using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Zendelix.EngineElements;

namespace Zendelix
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Sets the background through the call the running Android version offers: the Background
        /// property from Jelly Bean on, SetBackgroundDrawable before it. Null clears it.
        /// </summary>
        public static void SetBackgroundSafe(this View view, Drawable drawable)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                view.Background = drawable;
            else
                view.SetBackgroundDrawable(drawable);
        }

        public static void SetBackgroundSafe(this View view, int drawableId)
        {
            view.SetBackgroundSafe(ContextCompat.GetDrawable(view.Context, drawableId));
        }

        /// <summary>
        /// Adds the engine element's native view as the last child.
        /// </summary>
        internal static void AddElement(this ViewGroup group, Element element)
        {
            group.AddView(element.NativeView);
        }
    }
}
