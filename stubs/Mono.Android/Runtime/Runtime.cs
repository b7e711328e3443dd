// Stand-in for Mono.Android's Android.Runtime and Java.Interop plumbing: there is no Java VM here,
// so JNI calls do nothing and return defaults, but for the values that setters store and getters
// read back; objects get a fake handle so bound code runs.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public partial struct JValue
    {
        public static JValue Zero = new JValue();
        readonly object _value;
        public JValue(bool value) { _value = value; }
        public JValue(sbyte value) { _value = value; }
        public JValue(char value) { _value = value; }
        public JValue(short value) { _value = value; }
        public JValue(int value) { _value = value; }
        public JValue(long value) { _value = value; }
        public JValue(float value) { _value = value; }
        public JValue(double value) { _value = value; }
        public JValue(IntPtr value) { _value = value; }
        public JValue(IJavaObject value) { _value = value; }
        public object Value => _value;
    }

    public static partial class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate itself, while Mono.Android wraps it so that an exception thrown
        /// back toward Java is caught and passed to AndroidEnvironment.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
        internal static void Raise(Exception e) => UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(e));
    }

    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    /// <summary>No VM: every call does nothing and returns the type's default.</summary>
    public static partial class JNIEnv
    {
        static long _nextHandle = 0x10000;
        internal static IntPtr NewHandle() => new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle));

        // A Java object keeps what its setters were given: setX(v) is what its isX() then answers.
        static readonly List<string> Methods = new List<string>();
        static readonly Dictionary<(IntPtr, string), object> Properties = new Dictionary<(IntPtr, string), object>();
        static string MethodName(IntPtr method, string prefix)
        {
            lock (Methods) { var i = (int)method - 1; return i >= 0 && i < Methods.Count && Methods[i].StartsWith(prefix) ? Methods[i].Substring(prefix.Length) : null; }
        }
        static void Set(IntPtr obj, IntPtr method, JValue[] args)
        {
            if (args.Length == 1 && MethodName(method, "set") is string property) lock (Properties) Properties[(obj, property)] = args[0].Value;
        }
        /// <summary>The value the object's setter of that property was last given, else the default (for the host to read the Java side).</summary>
        public static T Property<T>(IntPtr obj, string property)
        {
            lock (Properties) return property != null && Properties.TryGetValue((obj, property), out var v) && v is T t ? t : default;
        }

        public static IntPtr Handle => IntPtr.Zero;
        /// <summary>
        /// Looks nothing up: the handle is always zero, while the real call returns a class
        /// reference and throws when the class does not exist.
        /// </summary>
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr FindClass(string name, ref IntPtr cache) => cache;
        public static IntPtr FindClass(Type type) => IntPtr.Zero;
        /// <summary>
        /// Hands out the 1-based index of the name in Methods and ignores class and signature, so
        /// methods of one name in different classes share an ID; the real call asks the VM for that
        /// class's own method.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr kls, string name, string sig) { lock (Methods) { var i = Methods.IndexOf(name); if (i < 0) { Methods.Add(name); i = Methods.Count - 1; } return new IntPtr(i + 1); } }
        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string sig) => IntPtr.Zero;
        public static IntPtr GetFieldID(IntPtr kls, string name, string sig) => IntPtr.Zero;
        public static IntPtr StartCreateInstance(Type type, string sig, params JValue[] args) => NewHandle();
        public static IntPtr StartCreateInstance(string jniClassName, string sig, params JValue[] args) => NewHandle();
        public static IntPtr StartCreateInstance(IntPtr kls, IntPtr ctor, params JValue[] args) => NewHandle();
        public static void FinishCreateInstance(IntPtr instance, string sig, params JValue[] args) { }
        public static void FinishCreateInstance(IntPtr instance, IntPtr kls, IntPtr ctor, params JValue[] args) { }
        /// <summary>
        /// Replaces the dots of the .NET name, so Android.App.Activity becomes
        /// Android/App/Activity, while the real call takes the Java name from the type's Register
        /// attribute.
        /// </summary>
        public static string GetJniName(Type type) => type.FullName?.Replace('.', '/');
        public static bool IsInstanceOf(IntPtr obj, IntPtr kls) => false;
        public static IntPtr GetObjectClass(IntPtr obj) => IntPtr.Zero;
        public static string GetClassNameFromInstance(IntPtr obj) => null;
        /// <summary>
        /// Gives back the same handle, where JNI makes a new global reference.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr obj) => obj;
        public static void DeleteGlobalRef(IntPtr obj) { }
        public static void DeleteLocalRef(IntPtr obj) { }
        public static IntPtr ToLocalJniHandle(IJavaObject value) => value?.Handle ?? IntPtr.Zero;
        public static void SetField(IntPtr obj, IntPtr field, long value) { }
        public static void SetField(IntPtr obj, IntPtr field, int value) { }
        public static void SetField(IntPtr obj, IntPtr field, bool value) { }
        public static void SetField(IntPtr obj, IntPtr field, float value) { }
        public static void SetField(IntPtr obj, IntPtr field, IntPtr value) { }
        public static long GetLongField(IntPtr obj, IntPtr field) => 0;
        public static void CallVoidMethod(IntPtr obj, IntPtr method, params JValue[] args) => Set(obj, method, args);
        public static void CallNonvirtualVoidMethod(IntPtr obj, IntPtr kls, IntPtr method, params JValue[] args) => Set(obj, method, args);
        public static bool CallBooleanMethod(IntPtr obj, IntPtr method, params JValue[] args) => args.Length == 0 && Property<bool>(obj, MethodName(method, "is"));
        public static bool CallNonvirtualBooleanMethod(IntPtr obj, IntPtr kls, IntPtr method, params JValue[] args) => CallBooleanMethod(obj, method, args);
        public static int CallIntMethod(IntPtr obj, IntPtr method, params JValue[] args) => 0;
        public static int CallNonvirtualIntMethod(IntPtr obj, IntPtr kls, IntPtr method, params JValue[] args) => 0;
        public static long CallLongMethod(IntPtr obj, IntPtr method, params JValue[] args) => 0;
        public static long CallNonvirtualLongMethod(IntPtr obj, IntPtr kls, IntPtr method, params JValue[] args) => 0;
        public static float CallFloatMethod(IntPtr obj, IntPtr method, params JValue[] args) => 0;
        public static float CallNonvirtualFloatMethod(IntPtr obj, IntPtr kls, IntPtr method, params JValue[] args) => 0;
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method, params JValue[] args) => IntPtr.Zero;
        public static IntPtr CallNonvirtualObjectMethod(IntPtr obj, IntPtr kls, IntPtr method, params JValue[] args) => IntPtr.Zero;
    }
}

namespace Java.Interop
{
    using Android.Runtime;

    /// <summary>Event to listener plumbing of generated bindings, as the runtime does it.</summary>
    public static partial class EventHelper
    {
        public static void AddEventHandler<TInterface, TImplementor>(ref WeakReference implementor,
            Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = null;
            if (implementor == null || (impl = implementor.Target as TImplementor) == null)
            {
                impl = creator();
                implementor = new WeakReference(impl, true);
                setListener(impl);
                if (setListener.Target != null) Set.GetOrCreateValue(setListener.Target)[typeof(TInterface)] = impl;
            }
            add(impl);
        }

        /// <summary>The listeners that Java-side objects were given, kept alive with their object as the Java peer keeps them.</summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, System.Collections.Generic.Dictionary<Type, object>> Set
            = new System.Runtime.CompilerServices.ConditionalWeakTable<object, System.Collections.Generic.Dictionary<Type, object>>();

        /// <summary>The listener of that kind an object's events set, for the host to call where Java code would.</summary>
        public static T Listener<T>(object target) where T : class
            => Set.TryGetValue(target, out var listeners) && listeners.TryGetValue(typeof(T), out var l) ? (T)l : null;

        public static void RemoveEventHandler<TInterface, TImplementor>(ref WeakReference implementor,
            Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
            where TImplementor : Java.Lang.Object, TInterface
        {
            var impl = implementor?.Target as TImplementor;
            if (impl == null)
                return;
            remove(impl);
            if (empty(impl))
            {
                unsetListener(impl);
                if (unsetListener.Target != null && Set.TryGetValue(unsetListener.Target, out var listeners)) listeners.Remove(typeof(TInterface));
                implementor = null;
            }
        }
    }

    public static partial class JavaObjectExtensions
    {
        /// <summary>
        /// A plain C# cast that gives null on a mismatch, while the real JavaCast checks the Java
        /// type and throws InvalidCastException when the object is not an instance.
        /// </summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class => instance as T;
    }
}
