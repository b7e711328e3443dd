// Stand-in for the Java class library that Mono.Android binds (java.lang, java.io, java.util,
// java.net, java.nio, org.json): plain managed versions of the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of every bound object. Holds a fake JNI handle until disposed.</summary>
    public partial class Object : IJavaObject, IDisposable
    {
        static readonly Dictionary<IntPtr, WeakReference> Peers = new Dictionary<IntPtr, WeakReference>();

        public Object() { SetHandle(JNIEnv.NewHandle(), JniHandleOwnership.DoNotTransfer); }

        public Object(IntPtr handle, JniHandleOwnership transfer) { SetHandle(handle, transfer); }

        public IntPtr Handle { get; private set; }

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;
        protected virtual Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            lock (Peers)
            {
                if (Handle != IntPtr.Zero)
                    Peers.Remove(Handle);
                Handle = value;
                if (value != IntPtr.Zero)
                    Peers[value] = new WeakReference(this);
            }
        }

        /// <summary>
        /// Mono.Android creates a new managed peer for a handle it has not seen, but this stub
        /// returns null when no live peer is registered.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class
        {
            lock (Peers)
                return handle != IntPtr.Zero && Peers.TryGetValue(handle, out var w) ? w.Target as T : null;
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class
            => GetObject<T>(handle, transfer);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            SetHandle(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        }

        /// <summary>
        /// Mono.Android's JavaCast throws InvalidCastException when the cast fails, but this stub
        /// returns null.
        /// </summary>
        public T JavaCast<T>() where T : class => this as T;

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(float value) => new Float(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(((IBoxed)value).Boxed);
        public static explicit operator long(Object value) => Convert.ToInt64(((IBoxed)value).Boxed);
        public static explicit operator bool(Object value) => Convert.ToBoolean(((IBoxed)value).Boxed);
        public static explicit operator double(Object value) => Convert.ToDouble(((IBoxed)value).Boxed);
        public static explicit operator float(Object value) => Convert.ToSingle(((IBoxed)value).Boxed);
    }

    internal partial interface IBoxed { object Boxed { get; } }

    /// <summary>Boxes a managed value the way Java.Lang wrappers do.</summary>
    public partial class Boxed<T> : Object, IBoxed
    {
        public Boxed(T value) { Value = value; }
        public T Value { get; }
        object IBoxed.Boxed => Value;
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed<T> b && Equals(b.Value, Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed partial class String : Boxed<string>, ICharSequence
    {
        public String(string value) : base(value) { }
        public int Length() => Value.Length;
        public override string ToString() => Value;
    }
    public sealed partial class Integer : Boxed<int> { public Integer(int v) : base(v) { } public int IntValue() => Value; }
    public sealed partial class Long : Boxed<long> { public Long(long v) : base(v) { } public long LongValue() => Value; }
    public sealed partial class Boolean : Boxed<bool> { public Boolean(bool v) : base(v) { } public bool BooleanValue() => Value; }
    public sealed partial class Double : Boxed<double> { public Double(double v) : base(v) { } public double DoubleValue() => Value; }
    public sealed partial class Float : Boxed<float> { public Float(float v) : base(v) { } public float FloatValue() => Value; }

    public partial interface ICharSequence : IJavaObject { }

    public partial interface IRunnable : IJavaObject
    {
        void Run();
    }

    /// <summary>Wraps an Action as a Runnable.</summary>
    public sealed partial class Runnable : Object, IRunnable
    {
        readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public void Run() => _action?.Invoke();
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public IntPtr Handle => IntPtr.Zero;
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public partial class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    public static partial class JavaSystem
    {
        /// <summary>Native libraries are resolved by the .NET loader here; nothing to load.</summary>
        public static void LoadLibrary(string libName) { }
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static void Gc() => GC.Collect();

        /// <summary>The status the app exited with, or null while it runs.</summary>
        public static int? ExitStatus { get; private set; }

        /// <summary>The app ends: its activities are finished and the status is kept for the host.</summary>
        public static void Exit(int status)
        {
            ExitStatus = status;
            foreach (var a in Android.App.ActivityManager.BackStack.ToArray()) a.Finish();
        }
    }

    public sealed partial class Runtime : Object
    {
        static readonly Runtime Current = new Runtime();
        public static Runtime GetRuntime() => Current;
        public int AvailableProcessors() => System.Environment.ProcessorCount;
        /// <summary>
        /// Unlike Java, which reports the heap limit of the running VM, this stub always returns a
        /// fixed 256 MiB.
        /// </summary>
        public long MaxMemory() => 256L * 1024 * 1024;
    }
}

namespace Java.IO
{
    using System.IO;

    public partial class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    /// <summary>java.io.File over the managed file system.</summary>
    public partial class File : Java.Lang.Object
    {
        /// <summary>The device's card, /sdcard, is the data folder's sdcard folder.</summary>
        public File(string path) { Path = path == "/sdcard" || path.StartsWith("/sdcard/") ? Android.Content.Context.HostFolder("sdcard").Path + path.Substring(7) : path; }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        /// <summary>
        /// Java's canonical path also resolves symbolic links, but this stub returns the absolute
        /// path unchanged.
        /// </summary>
        public string CanonicalPath => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        public long Length() => System.IO.File.Exists(Path) ? ((new FileInfo(Path).ResolveLinkTarget(true) as FileInfo) ?? new FileInfo(Path)).Length : 0;
        /// <summary>
        /// Java checks read permission here, but this stub only tests whether the path exists;
        /// CanWrite below does the same.
        /// </summary>
        public bool CanRead() => Exists();
        public bool CanWrite() => Exists();
        public bool Mkdirs() { if (Directory.Exists(Path)) return false; Directory.CreateDirectory(Path); return true; }
        public bool Mkdir() => Mkdirs();
        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            // Java's File.delete returns false for a non-empty directory, but the non-recursive
            // Directory.Delete throws an IOException there.
            if (Directory.Exists(Path)) { Directory.Delete(Path); return true; }
            return false;
        }
        public bool CreateNewFile()
        {
            if (Exists()) return false;
            System.IO.File.WriteAllBytes(Path, Array.Empty<byte>());
            return true;
        }
        /// <summary>
        /// Java lists entries in no guaranteed order, but this stub sorts them by full path.
        /// </summary>
        public File[] ListFiles() => Directory.Exists(Path)
            ? Directory.GetFileSystemEntries(Path).OrderBy(p => p).Select(p => new File(p)).ToArray()
            : null;
        public override string ToString() => Path;
    }

    public partial class OutputStream : Java.Lang.Object
    {
        protected Stream Stream;
        public virtual void Write(byte[] buffer, int offset, int count) => Stream.Write(buffer, offset, count);
        public virtual void Write(byte[] buffer) => Stream.Write(buffer, 0, buffer.Length);
        public virtual void Flush() => Stream.Flush();
        public virtual void Close() => Stream?.Dispose();
        protected override void Dispose(bool disposing)
        {
            if (disposing) Stream?.Dispose();
            base.Dispose(disposing);
        }
    }

    public partial class FileOutputStream : OutputStream
    {
        public FileOutputStream(string path, bool append = false)
        {
            Stream = new FileStream(new File(path).Path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }
        public FileOutputStream(File file, bool append = false) : this(file.Path, append) { }
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale: language and country, printed as lang_COUNTRY.</summary>
    public partial class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country)
        {
            Language = language ?? "";
            Country = country ?? "";
        }

        public static Locale Default { get; set; } = FromCulture(System.Globalization.CultureInfo.CurrentCulture);

        static Locale FromCulture(System.Globalization.CultureInfo culture)
        {
            var parts = (string.IsNullOrEmpty(culture.Name) ? "en-US" : culture.Name).Split('-');
            return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
        }

        public string Language { get; }
        public string Country { get; }
        /// <summary>
        /// Java gives a readable language name, such as English, but this stub returns the bare
        /// language code.
        /// </summary>
        public string DisplayLanguage => Language;

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}

namespace Java.Util.Regex
{
    public sealed partial class Pattern : Java.Lang.Object
    {
        public static bool Matches(string regex, string input)
            => System.Text.RegularExpressions.Regex.IsMatch(input ?? "", "^(?:" + regex + ")$");
    }
}

namespace Java.Net
{
    /// <summary>
    /// An IP address. The device's network is this machine, where the app's services are replaced,
    /// so while the device is on line a name stands for this machine; off line no name is found.
    /// </summary>
    public partial class InetAddress : Java.Lang.Object
    {
        readonly System.Net.IPAddress _address;
        InetAddress(System.Net.IPAddress address) { _address = address; }

        public static InetAddress GetByName(string host)
        {
            if (!Android.Net.ConnectivityManager.Online) throw new UnknownHostException(host);
            return new InetAddress(System.Net.IPAddress.TryParse(host, out var address) ? address : System.Net.IPAddress.Loopback);
        }

        public string HostAddress => _address.ToString();
        public override string ToString() => "/" + HostAddress;
    }

    public partial class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException() { }
        public UnknownHostException(string message) : base(message) { }
    }
}

namespace Java.Nio
{
    public partial class Buffer : Java.Lang.Object { }
}

namespace Org.Json
{
    /// <summary>org.json.JSONObject: an ordered name/value map printed as JSON.</summary>
    public partial class JSONObject : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public JSONObject Put(string name, string value) { _values[name] = value; return this; }
        public JSONObject Put(string name, int value) { _values[name] = value; return this; }
        public JSONObject Put(string name, long value) { _values[name] = value; return this; }
        public JSONObject Put(string name, double value) { _values[name] = value; return this; }
        public JSONObject Put(string name, bool value) { _values[name] = value; return this; }
        public object Opt(string name) => _values.TryGetValue(name, out var v) ? v : null;
        public int Length() => _values.Count;

        public override string ToString() => System.Text.Json.JsonSerializer.Serialize(_values);
    }
}
