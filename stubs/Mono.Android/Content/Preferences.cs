// Stand-in for Android.Preferences: the default shared preferences of the app, in its data folder.
using Android.Content;

namespace Android.Preferences
{
    public static partial class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => (context ?? Android.App.Application.Context).GetSharedPreferences(Context.HostPackageName + "_preferences", FileCreationMode.Private);
    }
}
