/*
 * Turns a content Uri from a picker into a file-system path. On KitKat and later, document Uris
 * are dispatched by provider authority: Drive content is decoded and saved again as a PNG file,
 * external-storage ids are mapped under the primary storage root, download ids are resolved by row
 * id, and media ids are looked up in the matching MediaStore table. Google Photos Uris return
 * their last path segment, and any other Uri is queried for its _data column through
 * GetDataColumn. Null comes back when no branch yields a path.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Environment = Android.OS.Environment;
using Java.IO;
using File = Java.IO.File;
using static Android.Provider.MediaStore.Images;
using System.IO;
using System.Security.Cryptography;
using Android.Util;
namespace Zendelix.Helpers
{
    public static class GalleryHelper
    {
        public static string GetPathToImage(Android.Net.Uri uri, Context context)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && DocumentsContract.IsDocumentUri(context, uri))
            {
                if (IsGoogleDriveDocument(uri))
                {
                    // Drive content is decoded to a bitmap and written as PNG at quality 100 to a
                    // fixed file name; FileMode.Create overwrites the previous copy on each call,
                    // and the returned path points to that copy.
                    using (var istream = context.ContentResolver.OpenInputStream(uri))
                    using (var bitmap = BitmapFactory.DecodeStream(istream))
                    using (var fileDir = CameraHelper.CreateDirectoryForPictures())
                    using (var file = new Java.IO.File(fileDir, "temp_avatar.png"))
                    {
                        using (var fileOutputStream = new System.IO.FileStream(file.Path, FileMode.Create))
                        {
                            bitmap.Compress(Bitmap.CompressFormat.Png, 100, fileOutputStream);
                            fileOutputStream.Close();
                            istream.Close();
                            return file.Path;
                        }
                    }
                }
                else if (IsExternalStorageDocument(uri))
                {

                    // Ids here have the form "volume:relative path"; "primary:DCIM/a.jpg" becomes
                    // the external storage root plus "/DCIM/a.jpg". Other volumes fall through to
                    // the final null.
                    string[] split = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = split[0];

                    if ("primary".Equals(type.ToLower()))
                    {
                        return Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {

                    // The downloads id is parsed as a numeric row id; a "raw:" id carries the path
                    // itself, and any other id resolves to null.
                    string id = DocumentsContract.GetDocumentId(uri);
                    if (id.StartsWith("raw:"))
                    {
                        return id.Substring(4);
                    }
                    long rowId;
                    if (!long.TryParse(id, out rowId))
                    {
                        return null;
                    }
                    Android.Net.Uri contentUri = ContentUris.WithAppendedId
                        (Android.Net.Uri.Parse("content://downloads/public_downloads"), rowId);

                    return GetDataColumn(context, contentUri, null, null);
                }
                else if (IsMediaDocument(uri))
                {

                    // Media ids look like "image:123"; the part after the colon is the row id,
                    // bound to the _id=? selection below.
                    String[] split = DocumentsContract.GetDocumentId(uri).Split(':');
                    string type = split[0];
                    string id = split[1];

                    Android.Net.Uri contentUri = null;

                    if ("image".Equals(type))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    string selection = "_id=?";
                    string[] selectionArgs = new String[] { id };
                    string path = GetDataColumn(context, contentUri, selection, selectionArgs);
                    contentUri.Dispose();
                    return path;
                }
            }
            else if (IsGooglePhotosUri(uri))
            {
                // The segment is returned as it stands, without querying the provider.
                return uri.LastPathSegment;
            }
            else
            {
                return GetDataColumn(context, uri, null, null);
            }
            return null;
        }

        /// <summary>
        /// Projects only the _data column and returns its value from the first row. It returns null
        /// when the query yields no cursor or no rows, and GetColumnIndexOrThrow throws if the
        /// provider has no such column.
        /// </summary>
        public static string GetDataColumn(Context context, Android.Net.Uri uri, string selection,
    string[] selectionArgs)
        {
            string column = "_data";
            String[] projection = {
        column
    };

            using (ICursor cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs,
                        null))
            {
                try
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        int index = cursor.GetColumnIndexOrThrow(column);
                        return cursor.GetString(index);
                    }
                }
                finally
                {
                    // Closes the cursor explicitly; the enclosing using then disposes the wrapper.
                    if (cursor != null)
                    {
                        cursor.Close();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Exact string comparisons on the authority; a Uri with no authority matches none of
        /// these.
        /// </summary>
        public static bool IsGoogleDriveDocument(Android.Net.Uri uri)
        {
            return "com.google.android.apps.docs.storage".Equals(uri.Authority);
        }

        public static bool IsExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }


        public static bool IsDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool IsMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        public static bool IsGooglePhotosUri(Android.Net.Uri uri)
        {
            return "com.google.android.apps.photos.content".Equals(uri.Authority);
        }
    }
}
