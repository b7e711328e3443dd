/*
 * Hides the soft keyboard through the window token of the activity's focused view; does nothing
 * when no view has focus.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;

namespace Zendelix.Helpers
{
    public static class KeyboardHelper
    {
        public static void HideKeyboard(Activity context)
        {
            var view = context.CurrentFocus;
            if (view != null)
            {
                var inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
