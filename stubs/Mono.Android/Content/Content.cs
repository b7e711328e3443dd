// Stand-in for Android.Content: contexts over a data folder of this machine, intents, shared
// preferences kept in a file, broadcast receivers and the dialog interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string AudioService = "audio";
        public const string WindowService = "window";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string TelephonyService = "phone";
        public const string NotificationService = "notification";
        public const string ClipboardService = "clipboard";
        public const string SearchService = "search";
        public const string VibratorService = "vibrator";

        /// <summary>The device's storage for this app: one folder on this machine (the host or a test sets it).</summary>
        public static string DataFolder { get; set; } =
            System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "zendelix-host");

        public static Java.IO.File HostFolder(string relative)
        {
            var path = System.IO.Path.Combine(DataFolder, relative);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public static string HostPackageName { get; set; } = "com.zendelix.android";

        public virtual string PackageName => HostPackageName;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Java.IO.File FilesDir => HostFolder("files");
        public virtual Java.IO.File CacheDir => HostFolder("cache");
        public virtual Java.IO.File ExternalCacheDir => HostFolder("external/cache");
        public virtual Java.IO.File GetExternalFilesDir(string type) => HostFolder("external/files" + (string.IsNullOrEmpty(type) ? "" : "/" + type));
        public virtual Java.IO.File[] GetExternalFilesDirs(string type) => new[] { GetExternalFilesDir(type) };
        public virtual Java.IO.File[] GetExternalCacheDirs() => new[] { ExternalCacheDir };
        public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => HostFolder("app_" + name);

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual PM.PackageManager PackageManager => PM.PackageManager.Instance;

        public virtual string GetString(int resId) => Resources.GetString(resId);
        public virtual string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        static readonly Dictionary<string, object> Services = new Dictionary<string, object>();

        /// <summary>
        /// Only the connectivity, audio and input method services are built, by
        /// CreateSystemService. Any other name, such as WindowService or ClipboardService, gives
        /// null in this stub, unlike Android, which returns the service's manager. Built services
        /// are cached in one static table, so every context shares the same instance.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (Services)
            {
                if (!Services.TryGetValue(name, out var service))
                {
                    service = CreateSystemService(name);
                    if (service != null)
                        Services[name] = service;
                }
                return service as Java.Lang.Object;
            }
        }

        internal virtual object CreateSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case AudioService: return new Android.Media.AudioManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
            }
            return null;
        }

        /// <summary>
        /// The mode argument is ignored. The file is written as JSON despite its .xml name, unlike
        /// Android, which stores shared preferences as XML.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
            => SharedPreferences.Open(System.IO.Path.Combine(HostFolder("shared_prefs").Path, name + ".xml"));

        public virtual void StartActivity(Intent intent) => Android.App.ActivityManager.StartActivity(this, intent, -1);

        public virtual void SendBroadcast(Intent intent) => BroadcastReceiver.Dispatch(this, intent);

        /// <summary>
        /// Always returns null, unlike Android, which returns the current sticky broadcast matching
        /// the filter when there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            BroadcastReceiver.Register(this, receiver, filter);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => BroadcastReceiver.Unregister(receiver);
    }

    public enum FileCreationMode { Private = 0, Append = 32768, WorldReadable = 1, WorldWriteable = 2 }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public Context BaseContext { get; protected set; }
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoAnimation = 0x10000, NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000,
        ClearTask = 0x8000, NoHistory = 0x40000000, ReorderToFront = 0x20000, GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2, ExcludeFromRecents = 0x800000, MultipleTask = 0x8000000,
        BroughtToFront = 0x400000
    }

    /// <summary>An intent: action, data, component class and extras.</summary>
    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSearch = "android.intent.action.SEARCH";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        /// <summary>
        /// Package is not copied here, unlike Android's copy constructor, which keeps it.
        /// </summary>
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Component = other.Component; Flags = other.Flags;
            Type = other.Type; Extras = new Bundle(other.Extras);
            Categories.AddRange(other.Categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public System.Type Component { get; set; }
        public string Package { get; set; }
        public Bundle Extras { get; private set; } = new Bundle();
        public List<string> Categories { get; } = new List<string>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetClass(Context context, System.Type type) { Component = type; return this; }

        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, short value) { Extras.PutShort(name, value); return this; }
        public Intent PutExtra(string name, long value) { Extras.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { Extras.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { Extras.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Extras.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Extras.PutAll(extras); return this; }
        public Intent ReplaceExtras(Bundle extras) { Extras = new Bundle(extras); return this; }
        public Intent RemoveExtra(string name) { Extras.Remove(name); return this; }

        public string GetStringExtra(string name) => Extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public short GetShortExtra(string name, short defaultValue) => Extras.GetShort(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Extras.GetDouble(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => Extras.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => Extras.GetBundle(name);
        public T GetParcelableExtra<T>(string name) where T : class => Extras.GetParcelable<T>(name);
        public IParcelable GetParcelableExtra(string name) => Extras.GetParcelable(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.PutParcelable(ExtraIntent, new ParcelableIntent(target));
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>The intent a chooser carries.</summary>
        public Intent ChosenIntent => (Extras.GetParcelable(ExtraIntent) as ParcelableIntent)?.Intent;

        sealed partial class ParcelableIntent : Java.Lang.Object, IParcelable
        {
            public ParcelableIntent(Intent intent) { Intent = intent; }
            public Intent Intent { get; }
            public override string ToString() => Intent.ToString();
        }

        /// <summary>
        /// Lists every extra with its value, unlike Android's ToString, which only notes that
        /// extras are present.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Component != null) parts.Add("cmp=" + Component.Name);
            if (Package != null) parts.Add("pkg=" + Package);
            foreach (var key in Extras.KeySet())
            {
                var value = Extras.Get(key);
                parts.Add(key + "=" + (value is string[] arr ? string.Join(",", arr) : value?.ToString()));
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public List<string> Actions { get; } = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
        public bool HasAction(string action) => Actions.Contains(action);
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        static readonly List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> Registered =
            new List<(Context, BroadcastReceiver, IntentFilter)>();

        public abstract void OnReceive(Context context, Intent intent);

        internal static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Registered) Registered.Add((context, receiver, filter));
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (Registered)
            {
                if (Registered.RemoveAll(r => r.receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers a broadcast to the receivers whose filter takes its action, on the main looper.</summary>
        public static void Dispatch(Context sender, Intent intent)
        {
            List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> targets;
            // Receivers match on action alone. The intent's categories and data are not checked
            // against the filter, unlike Android's filter matching.
            lock (Registered)
                targets = Registered.Where(r => r.filter.HasAction(intent.Action)).ToList();
            foreach (var target in targets)
                Looper.MainLooper.Enqueue(() => target.receiver.OnReceive(target.context, intent));
        }
    }

    public partial interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public partial interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public partial interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject { void OnCancel(IDialogInterface dialog); }
    public partial interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public partial interface IDialogInterfaceOnShowListener : Android.Runtime.IJavaObject { void OnShow(IDialogInterface dialog); }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public partial interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        bool Contains(string key);
        IDictionary<string, object> All { get; }
        ISharedPreferencesEditor Edit();
    }

    public partial interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences persisted as one JSON file; one instance per file in the process.</summary>
    sealed partial class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();
        readonly string _path;
        readonly Dictionary<string, object> _values;

        SharedPreferences(string path)
        {
            _path = path;
            _values = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(path));
                foreach (var p in doc.RootElement.EnumerateObject())
                    _values[p.Name] = p.Value.ValueKind switch
                    {
                        System.Text.Json.JsonValueKind.String => p.Value.GetString(),
                        System.Text.Json.JsonValueKind.True => true,
                        System.Text.Json.JsonValueKind.False => false,
                        System.Text.Json.JsonValueKind.Number when p.Value.TryGetInt64(out var l) => l,
                        System.Text.Json.JsonValueKind.Number => (object)p.Value.GetDouble(),
                        _ => null
                    };
            }
        }

        public static SharedPreferences Open(string path)
        {
            lock (Open_)
            {
                if (!Open_.TryGetValue(path, out var prefs) || !File.Exists(path) && prefs._values.Count > 0)
                    Open_[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        T Read<T>(string key, T defValue, Func<object, T> convert)
        {
            lock (_values)
                return _values.TryGetValue(key, out var v) && v != null ? convert(v) : defValue;
        }

        /// <summary>
        /// A stored value of another type makes GetString and GetBoolean return defValue, and makes
        /// GetInt, GetLong and GetFloat go through Convert, unlike Android, which throws
        /// ClassCastException. Because PutInt stores a long and PutFloat stores a double, GetLong
        /// on an int works here.
        /// </summary>
        public string GetString(string key, string defValue) => Read(key, defValue, v => v as string ?? defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue, v => Convert.ToInt32(v));
        public long GetLong(string key, long defValue) => Read(key, defValue, v => Convert.ToInt64(v));
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue, v => v is bool b ? b : defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue, v => Convert.ToSingle(v));
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public IDictionary<string, object> All { get { lock (_values) return new Dictionary<string, object>(_values); } }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Apply(Dictionary<string, object> changes, bool clear)
        {
            lock (_values)
            {
                if (clear) _values.Clear();
                foreach (var kv in changes)
                {
                    if (kv.Value == null) _values.Remove(kv.Key);
                    else _values[kv.Key] = kv.Value;
                }
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_path));
                File.WriteAllText(_path, System.Text.Json.JsonSerializer.Serialize(_values));
            }
        }

        sealed partial class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _owner;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            bool _clear;
            public Editor(SharedPreferences owner) { _owner = owner; }
            ISharedPreferencesEditor Put(string key, object value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, (long)value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, (double)value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { _clear = true; return this; }
            /// <summary>
            /// Applies the changes and writes the file at once, then always returns true, so Apply
            /// is synchronous too. The editor keeps its changes and its clear flag, so a second
            /// commit repeats them, unlike Android, which writes Apply in the background and
            /// empties the editor after each commit.
            /// </summary>
            public bool Commit() { _owner.Apply(_changes, _clear); return true; }
            public void Apply() => Commit();
        }
    }
}

namespace Java.Lang
{
    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }
}
