// Stand-in for the framework's own resources (Android.Resource): ids of the system drawables,
// layouts and strings that the app names.
namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
            public const int IcMenuShare = 17301586;
        }
    }
}
