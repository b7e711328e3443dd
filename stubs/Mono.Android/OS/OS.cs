// Stand-in for Android.OS: build info, bundles, storage, and the main looper that runs posted
// work (Handler.Post, RunOnUiThread, await continuations) on the thread that pumps it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1, Cupcake = 3, Donut = 4, Eclair = 5, Froyo = 8, Gingerbread = 9, Honeycomb = 11,
        IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, KitKat = 19,
        Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29
    }

    public static partial class Build
    {
        public static string Model { get; set; } = "Stand-in";
        public static string Manufacturer { get; set; } = "Zendelix host";
        public static string Brand => Manufacturer;

        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
            public static string Sdk => ((int)SdkInt).ToString();
            /// <summary>
            /// Release stays "9" whatever SdkInt is set to, so the two can disagree, while Sdk
            /// follows SdkInt.
            /// </summary>
            public static string Release => "9";
        }
    }

    /// <summary>A string-keyed bag of values, as Android's Bundle.</summary>
    public partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) PutAll(other); }

        public bool IsEmpty => _values.Count == 0;
        public int Size() => _values.Count;
        public ICollection<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Remove(string key) => _values.Remove(key);
        public void Clear() => _values.Clear();
        public void PutAll(Bundle other) { foreach (var kv in other._values) _values[kv.Key] = kv.Value; }
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;

        T Read<T>(string key, T defaultValue) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutShort(string key, short value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutBundle(string key, Bundle value) => _values[key] = value;
        public void PutStringArray(string key, string[] value) => _values[key] = value;
        public void PutIntArray(string key, int[] value) => _values[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => _values[key] = value;
        public void PutIntegerArrayList(string key, IList<Java.Lang.Integer> value) => _values[key] = value;
        public void PutSerializable(string key, object value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public short GetShort(string key, short defaultValue) => Read(key, defaultValue);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);
        public double GetDouble(string key) => Read(key, 0d);
        public double GetDouble(string key, double defaultValue) => Read(key, defaultValue);
        public float GetFloat(string key) => Read(key, 0f);
        public float GetFloat(string key, float defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public IList<Java.Lang.Integer> GetIntegerArrayList(string key) => Read<IList<Java.Lang.Integer>>(key, null);
        public object GetSerializable(string key) => Get(key);
        public T GetParcelable<T>(string key) where T : class => Get(key) as T;
        public IParcelable GetParcelable(string key) => Get(key) as IParcelable;
    }

    public partial interface IParcelable : Android.Runtime.IJavaObject { }

    public static partial class Environment
    {
        public const string MediaMounted = "mounted";
        public static string DirectoryMusic = "Music";
        public static string DirectoryPictures = "Pictures";
        public static string DirectoryDownloads = "Download";
        public static string DirectoryRingtones = "Ringtones";

        public static string ExternalStorageState => MediaMounted;
        public static bool IsExternalStorageRemovable => false;
        public static Java.IO.File DataDirectory => new Java.IO.File("data");
        public static Java.IO.File ExternalStorageDirectory => Content.Context.HostFolder("sdcard");
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => Content.Context.HostFolder("sdcard/" + type);
    }

    /// <summary>File-system statistics of the volume that holds the path.</summary>
    public partial class StatFs : Java.Lang.Object
    {
        readonly System.IO.DriveInfo _drive;
        public StatFs(string path)
        {
            var full = System.IO.Path.GetFullPath(path);
            System.IO.DriveInfo best = null;
            foreach (var d in System.IO.DriveInfo.GetDrives())
            {
                try
                {
                    if (full.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal) && d.IsReady &&
                        (best == null || d.RootDirectory.FullName.Length > best.RootDirectory.FullName.Length))
                        best = d;
                }
                catch (Exception) { }
            }
            // Android's StatFs throws IllegalArgumentException when the path cannot be read. Here
            // a path that matches no ready drive falls back to "/".
            _drive = best ?? new System.IO.DriveInfo("/");
        }

        /// <summary>
        /// The block size is fixed at 4096 rather than taken from the file system, so block counts
        /// are free bytes divided by 4096: 10,000,000 bytes free gives 2441 blocks.
        /// </summary>
        public int BlockSize => 4096;
        public long BlockSizeLong => BlockSize;
        public long AvailableBlocksLong => _drive.AvailableFreeSpace / BlockSize;
        public int AvailableBlocks => (int)Math.Min(int.MaxValue, AvailableBlocksLong);
    }

    public static partial class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>
        /// Both clocks here count the same milliseconds since this class was first used. On Android
        /// they count from boot, and only elapsedRealtime includes deep sleep.
        /// </summary>
        public static long UptimeMillis() => Clock.ElapsedMilliseconds;
        public static long ElapsedRealtime() => Clock.ElapsedMilliseconds;
        public static void Sleep(long ms) => Thread.Sleep((int)ms);
    }

    /// <summary>
    /// A message queue bound to one thread. The main looper belongs to the thread that pumps it
    /// (the host, or a test); work posted from any thread runs there, in order, when due.
    /// </summary>
    public sealed partial class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();

        readonly List<(long due, long seq, Action action, object token)> _queue = new List<(long, long, Action, object)>();
        long _seq;
        readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public Thread Thread { get; private set; }

        public static Looper MyLooper() => MainLooper.Thread == Thread.CurrentThread ? MainLooper : null;

        /// <summary>Makes the calling thread the main thread, with a synchronization context that posts here.</summary>
        public void Attach()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
        }

        internal void Enqueue(Action action, long delayMs = 0, object token = null)
        {
            lock (_queue)
                _queue.Add((SystemClock.UptimeMillis() + Math.Max(0, delayMs), _seq++, action, token));
            _signal.Set();
        }

        internal void RemoveToken(object token)
        {
            lock (_queue)
                _queue.RemoveAll(e => ReferenceEquals(e.token, token));
        }

        /// <summary>Runs every message that is due now; returns how many ran.</summary>
        public int RunPending()
        {
            var ran = 0;
            while (true)
            {
                Action next = null;
                lock (_queue)
                {
                    var now = SystemClock.UptimeMillis();
                    var best = -1;
                    // Among due messages, the one posted first runs, whereas Android orders them
                    // by due time. Suppose A is posted with a 100 ms delay, B is posted 50 ms
                    // later with none, and the queue is pumped at 120 ms: A runs, then B.
                    for (var i = 0; i < _queue.Count; i++)
                        if (_queue[i].due <= now && (best < 0 || _queue[i].seq < _queue[best].seq))
                            best = i;
                    if (best >= 0)
                    {
                        next = _queue[best].action;
                        _queue.RemoveAt(best);
                    }
                }
                if (next == null)
                    return ran;
                next();
                ran++;
            }
        }

        /// <summary>Pumps until the condition holds or the time is up; returns the condition.</summary>
        public bool RunUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = SystemClock.UptimeMillis() + timeoutMs;
            while (true)
            {
                RunPending();
                if (condition())
                    return true;
                var left = end - SystemClock.UptimeMillis();
                if (left <= 0)
                    return false;
                _signal.WaitOne((int)Math.Min(left, 10));
            }
        }

        /// <summary>Pumps for the given time.</summary>
        public void RunFor(int ms) => RunUntil(() => false, ms);

        public bool IsCurrentThread => Thread == Thread.CurrentThread;
    }

    sealed partial class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;
        public LooperSynchronizationContext(Looper looper) { _looper = looper; }
        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                _looper.Enqueue(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    public partial class Handler : Java.Lang.Object
    {
        readonly Looper _looper;
        /// <summary>
        /// Off the attached thread this falls back to the main looper, where Android's Handler()
        /// throws RuntimeException on a thread without a looper.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper; }
        public Looper Looper => _looper;

        public bool Post(Action action) { _looper.Enqueue(action, 0, this); return true; }
        public bool Post(Java.Lang.IRunnable runnable) { _looper.Enqueue(runnable.Run, 0, this); return true; }
        public bool PostDelayed(Action action, long delayMillis) { _looper.Enqueue(action, delayMillis, this); return true; }
        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) { _looper.Enqueue(runnable.Run, delayMillis, this); return true; }
        /// <summary>
        /// The token is ignored, so every message this handler posted is removed. Android removes
        /// only messages with that token, unless the token is null.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => _looper.RemoveToken(this);
    }
}
