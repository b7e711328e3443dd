// Stand-in for Android.Content.Res and Android.Content.PM: resources are looked up in the app's
// generated Resource class and read from its Resources/values XML files; the package manager
// knows this one app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    [Flags]
    public enum ScreenLayout { SizeMask = 15, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4 }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public int ScreenWidthDp { get; set; } = 411;
        public int ScreenHeightDp { get; set; } = 731;
        public float FontScale { get; set; } = 1f;
    }

    /// <summary>
    /// The app's resources: ids come from the generated Resource class, values from the XML files
    /// under the Resources folder beside the app (copied there by the build).
    /// </summary>
    public partial class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        /// <summary>The app's generated Resource class; found among the loaded assemblies when not set.</summary>
        public static Type ResourceClass { get; set; }

        /// <summary>The folder that holds the app's values/, layout/, menu/ ... folders.</summary>
        public static string ResourceFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) { }

        static Type FindResourceClass()
        {
            if (ResourceClass != null)
                return ResourceClass;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => t.Name == "Resource" && t.GetCustomAttribute<ResourceClassAttribute>() != null);
                if (found != null)
                    return ResourceClass = found;
            }
            return null;
        }

        static Dictionary<(string type, string name), int> _ids;
        static Dictionary<int, (string type, string name)> _names;

        static void LoadIds()
        {
            if (_ids != null) return;
            var ids = new Dictionary<(string, string), int>();
            var names = new Dictionary<int, (string, string)>();
            var cls = FindResourceClass();
            if (cls != null)
                foreach (var nested in cls.GetNestedTypes())
                {
                    var type = nested.Name.ToLowerInvariant() switch { "dimension" => "dimen", "attribute" => "attr", var n => n };
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var id = (int)f.GetValue(null);
                        ids[(type, f.Name)] = id;
                        if (type != "styleable")
                            names[id] = (type, f.Name);
                    }
                }
            _names = names;
            _ids = ids;
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            LoadIds();
            return _ids.TryGetValue((defType, name), out var id) ? id : 0;
        }

        public string GetResourceEntryName(int id)
        {
            LoadIds();
            if (!_names.TryGetValue(id, out var n))
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return n.name;
        }

        public string GetResourceTypeName(int id)
        {
            LoadIds();
            return _names.TryGetValue(id, out var n) ? n.type : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        static Dictionary<(string type, string name), XElement> _values;

        /// <summary>The value elements of values/*.xml, by type and name.</summary>
        internal static XElement Value(string type, string name)
        {
            if (_values == null)
            {
                var values = new Dictionary<(string, string), XElement>();
                var folder = Path.Combine(ResourceFolder, "values");
                if (Directory.Exists(folder))
                    foreach (var file in Directory.GetFiles(folder, "*.xml"))
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            var t = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                            if (t == "string-array" || t == "integer-array") t = "array";
                            var n = (string)e.Attribute("name");
                            if (t != null && n != null)
                                values[(t, n)] = e;
                        }
                _values = values;
            }
            return _values.TryGetValue((type, name), out var v) ? v : null;
        }

        internal XElement ValueOf(int id, string expectedType)
        {
            LoadIds();
            if (!_names.TryGetValue(id, out var n))
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            var e = Value(n.type, n.name) ?? Value(expectedType, n.name);
            if (e == null)
                throw new NotFoundException("Resource " + n.type + "/" + n.name + " has no value");
            return e;
        }

        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Trim('"');

        public string GetString(int id) => Unescape(Resolve(ValueOf(id, "string")));
        public string GetString(int id, params Java.Lang.Object[] args)
            => Android.Util.JavaFormat.Format(GetString(id), args.Select(a => (object)a?.ToString()).ToArray());
        public string[] GetStringArray(int id) => ValueOf(id, "array").Elements("item").Select(i => Unescape(Resolve(i))).ToArray();
        public int GetInteger(int id) => int.Parse(Resolve(ValueOf(id, "integer")));
        public bool GetBoolean(int id) => bool.Parse(Resolve(ValueOf(id, "bool")));

        /// <summary>Follows @type/name references to the final text.</summary>
        internal static string Resolve(XElement e)
        {
            var text = e.Value;
            for (var i = 0; i < 8 && text.StartsWith("@") && text.Contains('/'); i++)
            {
                var parts = text.Substring(1).Split('/');
                var target = Value(parts[0], parts[1]);
                if (target == null) break;
                text = target.Value;
            }
            return text;
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>Marks the app's generated Resource class (what the Android build makes from Resources/).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ResourceClassAttribute : Attribute { }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenSize = 0x400, KeyboardHidden = 0x20, Keyboard = 0x10, Locale = 4,
        ScreenLayout = 0x100, UiMode = 0x200, SmallestScreenSize = 0x800
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Sensor = 4, Nosensor = 5, FullSensor = 10 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128, Signatures = 64 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object { }

    public class PackageManager : Java.Lang.Object
    {
        public static PackageManager Instance { get; } = new PackageManager();

        /// <summary>The app's version as the manifest gives it (the host may set it).</summary>
        public static string HostVersionName { get; set; } = "1.0";
        public static int HostVersionCode { get; set; } = 1;

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message) { }
        }

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Context.HostPackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = HostVersionName, VersionCode = HostVersionCode };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        /// <summary>Other apps: none is installed on the stand-in device.</summary>
        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => new List<ResolveInfo>();
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, (int)flags);

        public virtual Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
