/*
 * Finds or creates the app's folder for photos in shared storage, and checks whether any installed
 * activity can take a picture.
 */
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;

namespace Zendelix.Helpers
{
    public static class CameraHelper
    {
        /// <summary>
        /// The app's folder in the shared Pictures directory, created when missing.
        /// </summary>
        public static Java.IO.File CreateDirectoryForPictures()
        {
            var dir = new Java.IO.File(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), "Zendelix");
            if (!dir.Exists())
                dir.Mkdirs();
            return dir;
        }

        public static bool IsThereAnAppToTakePictures(Context context)
        {
            using (var intent = new Intent(MediaStore.ActionImageCapture))
            {
                // MatchDefaultOnly counts only activities that accept the default category, the
                // ones an implicit start would reach; the intent is disposed once the count has
                // been read.
                return context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly).Count > 0;
            }
        }
    }
}
