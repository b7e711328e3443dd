// Stand-in for Android's content resolver and providers (media store, documents, system
// settings): content URIs map to files and rows kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Android.Net;

namespace Android.Content
{
    public partial class Context
    {
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Android.Content.Res.AssetManager Assets => Resources.Assets;
        public virtual Android.Content.Res.Resources.Theme Theme => Resources.NewTheme();
        /// <summary>
        /// The theme id is ignored, and Theme builds a new theme on each read, unlike Android,
        /// where SetTheme changes the context's one theme.
        /// </summary>
        public virtual void SetTheme(int resid) { }
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes);
        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => Theme.ObtainStyledAttributes(attrs);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);
        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id);
        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => Android.App.ActivityManager.PermissionOf(permission);
        /// <summary>
        /// Always returns Granted, even for permissions listed in ActivityManager.NotGranted,
        /// unlike CheckSelfPermission above and Android, which report those as denied.
        /// </summary>
        public virtual Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) => Android.Content.PM.Permission.Granted;
        public virtual string PackageCodePath => System.Reflection.Assembly.GetEntryAssembly()?.Location;
        public virtual Java.IO.File GetFileStreamPath(string name) => new Java.IO.File(FilesDir, name);
        public virtual Stream OpenFileOutput(string name, FileCreationMode mode) => new FileStream(Path.Combine(FilesDir.Path, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);
        public virtual Stream OpenFileInput(string name) => File.OpenRead(Path.Combine(FilesDir.Path, name));
    }

    public partial class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void Put(string key, string value) => _values[key] = value;
        public void Put(string key, int value) => _values[key] = value;
        public void Put(string key, long value) => _values[key] = value;
        public void Put(string key, bool value) => _values[key] = value;
        public void Put(string key, double value) => _values[key] = value;
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public ICollection<string> KeySet() => _values.Keys;
        public override string ToString() => string.Join(" ", _values.Select(v => v.Key + "=" + v.Value));
    }

    public static partial class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
        /// <summary>
        /// A last segment that is not a number gives -1 here, unlike Android, which throws
        /// NumberFormatException.
        /// </summary>
        public static long ParseId(Android.Net.Uri contentUri) => long.TryParse(contentUri.LastPathSegment, out var id) ? id : -1;
    }

    /// <summary>
    /// Resolves content: and file: URIs. Rows inserted into a table (the media store) are kept
    /// with their values, so the app can query them; a content URI of a file opens that file.
    /// </summary>
    public partial class ContentResolver : Java.Lang.Object
    {
        public static ContentResolver Instance { get; } = new ContentResolver();

        /// <summary>Files that content URIs stand for (the host sets them when it answers a picker).</summary>
        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>();

        /// <summary>Rows inserted into each table URI.</summary>
        public static readonly Dictionary<string, List<ContentValues>> Tables = new Dictionary<string, List<ContentValues>>();

        static string PathOf(Android.Net.Uri uri)
        {
            if (uri == null) return null;
            lock (Files) if (Files.TryGetValue(uri.ToString(), out var path)) return path;
            return uri.Scheme == "file" ? uri.Path : ProviderPath(uri);
        }

        /// <summary>A content URI of one of the app's own providers: the file its OpenFile hands out.</summary>
        static string ProviderPath(Android.Net.Uri uri)
        {
            if (uri.Scheme != "content") return null;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException) { return Type.EmptyTypes; } })
                .FirstOrDefault(t => !t.IsAbstract && t.IsSubclassOf(typeof(ContentProvider))
                    && (((ContentProviderAttribute)Attribute.GetCustomAttribute(t, typeof(ContentProviderAttribute)))?.Authorities.Contains(uri.Authority) ?? false));
            return type == null ? null : ((ContentProvider)Activator.CreateInstance(type)).OpenFile(uri, "r")?.Path;
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = PathOf(uri) ?? throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return File.OpenRead(path);
        }

        public Stream OpenOutputStream(Android.Net.Uri uri)
        {
            var path = PathOf(uri) ?? throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return File.Create(path);
        }

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            lock (Tables)
            {
                if (!Tables.TryGetValue(url.ToString(), out var rows)) Tables[url.ToString()] = rows = new List<ContentValues>();
                rows.Add(values);
                return ContentUris.WithAppendedId(url, rows.Count);
            }
        }

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            lock (Tables)
            {
                if (!Tables.TryGetValue(url.ToString(), out var rows)) return 0;
                var n = rows.Count;
                // Only a null where clears the table. Any other selection deletes nothing and
                // returns 0, whereas a real provider deletes the rows it matches.
                if (where == null) rows.Clear();
                return n - rows.Count;
            }
        }

        /// <summary>A file URI gives one row with its path and name; a table gives its inserted rows.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = PathOf(uri);
            if (path != null)
                return new ListCursor(new[] { Android.Provider.MediaStore.MediaColumns.Data, Android.Provider.MediaStore.IMediaColumns.DisplayName },
                    new List<object[]> { new object[] { path, Path.GetFileName(path) } });
            // Selection, selection arguments and sort order are ignored, so every inserted row
            // comes back in insertion order. A table with no inserted rows gives null.
            lock (Tables)
            {
                if (!Tables.TryGetValue(uri.ToString(), out var rows)) return null;
                var columns = projection ?? rows.SelectMany(r => r.KeySet()).Distinct().ToArray();
                return new ListCursor(columns, rows.Select(r => columns.Select(r.Get).ToArray()).ToList());
            }
        }

        /// <summary>
        /// Always returns null, unlike Android, which returns the MIME type that the URI's provider
        /// reports.
        /// </summary>
        public string GetType(Android.Net.Uri uri) => null;
        public void NotifyChange(Android.Net.Uri uri, Android.Database.ContentObserver observer) { }
    }

    public abstract partial class ContentProvider : Java.Lang.Object
    {
        public Context Context => Android.App.Application.Context;
        public abstract bool OnCreate();
        public abstract ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
        public abstract string GetType(Android.Net.Uri uri);
        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);
        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);
        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
        /// <summary>
        /// Returns null when not overridden, unlike Android, whose default throws
        /// FileNotFoundException. ProviderPath then yields null, so OpenInputStream and
        /// OpenOutputStream throw their own FileNotFoundException.
        /// </summary>
        public virtual Android.OS.ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode) => null;
    }
}

namespace Android.OS
{
    public partial class ParcelFileDescriptor : Java.Lang.Object
    {
        [Flags]
        public enum ParcelFileMode { ReadOnly = 268435456, WriteOnly = 536870912, ReadWrite = 805306368, Create = 134217728, Truncate = 67108864 }
        ParcelFileDescriptor(string path) { Path = path; }
        public string Path { get; }
        /// <summary>
        /// The mode is ignored and no file is opened or checked, so a missing file raises no
        /// FileNotFoundException as it would on Android. Close has nothing to release.
        /// </summary>
        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) => new ParcelFileDescriptor(file.Path);
        public void Close() { }
    }
}

namespace Java.IO
{
    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Database
{
    public partial interface ICursor : Android.Runtime.IJavaObject
    {
        int Count { get; }
        int Position { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
        bool IsClosed { get; }
    }

    public abstract partial class ContentObserver : Java.Lang.Object { }

    sealed partial class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<object[]> _rows;
        public ListCursor(string[] columns, List<object[]> rows) { _columns = columns; _rows = rows; }
        public int Count => _rows.Count;
        public int Position { get; private set; } = -1;
        public bool MoveToFirst() { Position = 0; return _rows.Count > 0; }
        public bool MoveToNext() { Position++; return Position < _rows.Count; }
        public bool MoveToPosition(int position) { Position = position; return position >= 0 && position < _rows.Count; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);
        public int GetColumnIndexOrThrow(string columnName) { var i = GetColumnIndex(columnName); if (i < 0) throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist"); return i; }
        object Cell(int column) => _rows[Position][column];
        public string GetString(int columnIndex) => Cell(columnIndex)?.ToString();
        public int GetInt(int columnIndex) => Convert.ToInt32(Cell(columnIndex));
        public long GetLong(int columnIndex) => Convert.ToInt64(Cell(columnIndex));
        public bool IsNull(int columnIndex) => Cell(columnIndex) == null;
        public void Close() => IsClosed = true;
        public bool IsClosed { get; private set; }
    }
}

namespace Android.Provider
{
    public static partial class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public partial interface IMediaColumns
        {
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
            public const string Title = "title";
            public const string MimeType = "mime_type";
            public const string Size = "_size";
        }

        public static partial class MediaColumns
        {
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
        }

        public static partial class Images
        {
            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
                public static Android.Graphics.Bitmap GetBitmap(Android.Content.ContentResolver cr, Android.Net.Uri url)
                {
                    using (var s = cr.OpenInputStream(url)) return Android.Graphics.BitmapFactory.DecodeStream(s);
                }
            }
        }

        public static partial class Video
        {
            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }

        public static partial class Audio
        {
            public partial interface IAudioColumns
            {
                public const string Artist = "artist";
                public const string IsRingtone = "is_ringtone";
                public const string IsNotification = "is_notification";
                public const string IsAlarm = "is_alarm";
                public const string IsMusic = "is_music";
            }

            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/audio/media");
                public static Android.Net.Uri GetContentUriForPath(string path) => ExternalContentUri;
            }
        }
    }

    public static partial class DocumentsContract
    {
        public static bool IsDocumentUri(Android.Content.Context context, Android.Net.Uri uri) => uri?.Authority?.Contains("documents") == true;
        public static string GetDocumentId(Android.Net.Uri documentUri) => documentUri.LastPathSegment;
    }

    public static partial class Settings
    {
        public const string ActionManageWriteSettings = "android.settings.action.MANAGE_WRITE_SETTINGS";

        public static partial class System
        {
            public static bool CanWrite(Android.Content.Context context) => Android.App.ActivityManager.PermissionOf(Android.Manifest.Permission.WriteSettings) == Android.Content.PM.Permission.Granted;
            public static Android.Net.Uri DefaultRingtoneUri { get; set; }
        }

        public static partial class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Returns the same fixed string for every setting name, unlike Android, which looks
            /// the name up and returns null for an unknown one.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => "zendelix-host";
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public partial class RingtoneManager : Java.Lang.Object
    {
        /// <summary>The default ringtones of the stand-in device, by type.</summary>
        public static readonly Dictionary<RingtoneType, Android.Net.Uri> Defaults = new Dictionary<RingtoneType, Android.Net.Uri>();

        public static void SetActualDefaultRingtoneUri(Android.Content.Context context, RingtoneType type, Android.Net.Uri ringtoneUri)
        {
            lock (Defaults) Defaults[type] = ringtoneUri;
        }

        public static Android.Net.Uri GetActualDefaultRingtoneUri(Android.Content.Context context, RingtoneType type)
        {
            lock (Defaults) return Defaults.TryGetValue(type, out var uri) ? uri : null;
        }
    }
}

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string WriteSettings = "android.permission.WRITE_SETTINGS";
            public const string GetAccounts = "android.permission.GET_ACCOUNTS";
            public const string WakeLock = "android.permission.WAKE_LOCK";
        }
    }
}
