/*
 * Serves files from the app's cache folder to other apps by content URI. GetUri puts the file name
 * in the last path segment, and OpenFile maps that segment back to a cache file and opens it
 * read-only. The query, type, insert, delete and update methods return null or zero.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;

namespace Zendelix
{
    /// <summary>
    /// Shares the files of the app's cache folder (exported MIDI and MP3 files) with the app that
    /// receives a share, read-only, through content://com.zendelix.android.fileprovider/name.
    /// </summary>
    [ContentProvider(new[] { Authority }, Exported = true, GrantUriPermissions = true)]
    public class ContentProvider : Android.Content.ContentProvider
    {
        public const string Authority = "com.zendelix.android.fileprovider";

        public static Android.Net.Uri GetUri(string fileName)
        {
            // The file name is appended without escaping.
            return Android.Net.Uri.Parse("content://" + Authority + "/" + fileName);
        }

        public override ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode)
        {
            // Only the last path segment is used, so the file must sit directly in the cache
            // folder. The mode argument is ignored.
            var file = new Java.IO.File(Context.CacheDir, uri.LastPathSegment);
            if (!file.Exists())
                throw new Java.IO.FileNotFoundException(uri.ToString());
            return ParcelFileDescriptor.Open(file, ParcelFileDescriptor.ParcelFileMode.ReadOnly);
        }

        public override bool OnCreate()
        {
            // Returning true reports the provider as loaded; nothing needs setting up.
            return true;
        }

        public override string GetType(Android.Net.Uri uri)
        {
            return null;
        }

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return null;
        }

        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            return null;
        }

        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            return 0;
        }

        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs)
        {
            return 0;
        }
    }
}
