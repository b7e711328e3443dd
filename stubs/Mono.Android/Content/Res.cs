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

    public partial class Configuration : Java.Lang.Object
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

        /// <summary>
        /// The body is empty, so neither the configuration nor the metrics change here, unlike
        /// Android, which applies both to these resources.
        /// </summary>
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

        static int _assembliesSeen;

        /// <summary>Reads the ids of the app's Resource class; until that is loaded, again whenever more assemblies are.</summary>
        static void LoadIds()
        {
            if (_ids != null && (ResourceClass != null || AppDomain.CurrentDomain.GetAssemblies().Length == _assembliesSeen)) return;
            _assembliesSeen = AppDomain.CurrentDomain.GetAssemblies().Length;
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
            // defPackage is ignored and the name must be a bare entry name, unlike Android, which
            // searches the given package and also accepts "package:type/name" in the name.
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

        public string GetString(int id) => FrameworkStrings.TryGetValue(id, out var s) ? s : Unescape(Resolve(ValueOf(id, "string")));

        static readonly Dictionary<int, string> FrameworkStrings = new Dictionary<int, string>
        {
            { Android.Resource.String.Ok, "OK" }, { Android.Resource.String.Cancel, "Cancel" },
            { Android.Resource.String.Yes, "Yes" }, { Android.Resource.String.No, "No" }
        };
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

        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public partial class Resources
    {
        static float Number(string text) => float.Parse(text, global::System.Globalization.CultureInfo.InvariantCulture);

        public Android.Graphics.Color GetColor(int id) => Android.Graphics.ColorParser.Parse(null, Resolve(ValueOf(id, "color")).Trim());
        /// <summary>
        /// The theme is ignored here, unlike Android, which uses it to resolve theme attribute
        /// references in the color.
        /// </summary>
        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
        /// <summary>
        /// This always gives a one-color list, unlike Android, which reads a color selector XML
        /// into its states and colors.
        /// </summary>
        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));
        public float GetDimension(int id) => Android.Util.AttributeValues.ParseDimension(Resolve(ValueOf(id, "dimen")).Trim());
        /// <summary>
        /// Here the value is only rounded, unlike Android, which also makes any non-zero size at
        /// least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        /// <summary>
        /// pb is never used and a "%p" suffix is not understood here, unlike Android, which scales
        /// "%p" values by the parent base.
        /// </summary>
        public float GetFraction(int id, int b, int pb) => Number(Resolve(ValueOf(id, "fraction")).TrimEnd('%')) / 100f * b;
        public int[] GetIntArray(int id) => ValueOf(id, "array").Elements("item").Select(i => int.Parse(Resolve(i))).ToArray();
        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>A drawable of the app's drawable folders: a picture file, or a shape, selector or layer list.</summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            LoadIds();
            // An unknown id gives a transparent drawable here, unlike Android, which throws
            // Resources.NotFoundException.
            if (!_names.TryGetValue(id, out var n)) return new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            if (n.type == "color") return new Android.Graphics.Drawables.ColorDrawable(GetColor(id));
            var folder = new DirectoryInfo(ResourceFolder);
            var file = folder.Exists ? folder.GetDirectories("drawable*").Concat(folder.GetDirectories("mipmap*"))
                .SelectMany(d => d.GetFiles(n.name + ".*")).FirstOrDefault() : null;
            if (file == null) return new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            if (file.Extension != ".xml")
            {
                var bytes = File.ReadAllBytes(file.FullName);
                return new Android.Graphics.Drawables.BitmapDrawable(this, Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
            }
            var root = XDocument.Load(file.FullName).Root;
            switch (root.Name.LocalName)
            {
                case "selector":
                    var list = new Android.Graphics.Drawables.StateListDrawable();
                    foreach (var item in root.Elements())
                    {
                        var states = item.Attributes().Where(a => a.Name.LocalName.StartsWith("state_"))
                            .Select(a => (a.Value == "true" ? 1 : -1) * Android.Util.AndroidIds.Of("attribute", a.Name.LocalName)).ToArray();
                        var d = item.Attributes().FirstOrDefault(a => a.Name.LocalName == "drawable")?.Value;
                        list.AddState(states, d == null ? null : GetDrawable(Android.Util.XmlResources.RefId(d)));
                    }
                    return list;
                case "layer-list":
                    return new Android.Graphics.Drawables.LayerDrawable(root.Elements().Select(i => i.Attributes().FirstOrDefault(a => a.Name.LocalName == "drawable")?.Value)
                        .Select(d => d == null ? new Android.Graphics.Drawables.ColorDrawable() : GetDrawable(Android.Util.XmlResources.RefId(d))).ToArray());
                default:
                    // Any other root, shape included, gives an empty GradientDrawable here, unlike
                    // Android, which inflates the element and its attributes.
                    return new Android.Graphics.Drawables.GradientDrawable();
            }
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        public Theme NewTheme() => new Theme(this);

        public partial class Theme : Java.Lang.Object
        {
            readonly Resources _resources;
            internal Theme(Resources resources) { _resources = resources; }
            public Resources Resources => _resources;
            /// <summary>
            /// The body is empty, so the style is never applied to the theme, unlike Android.
            /// </summary>
            public void ApplyStyle(int resId, bool force) { }
            /// <summary>
            /// defStyleAttr, defStyleRes and the theme are ignored here, so only attributes written
            /// on the element are found, unlike Android, which falls back to styles and the theme.
            /// </summary>
            public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(_resources, set, attrs);
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(_resources, null, attrs);
            /// <summary>
            /// This always returns false and leaves outValue untouched, unlike Android, which fills
            /// it and returns true when the theme defines the attribute.
            /// </summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs) => false;
        }

        internal string AttrName(int attrId)
        {
            LoadIds();
            return _names.TryGetValue(attrId, out var n) ? n.name : null;
        }
    }

    public partial class AssetManager : Java.Lang.Object
    {
        /// <summary>Files of the app's Assets folder beside its Resources folder.</summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Path.GetDirectoryName(Resources.ResourceFolder.TrimEnd('/', '\\')), "Assets", fileName));
        public string[] List(string path)
        {
            var dir = Path.Combine(Path.GetDirectoryName(Resources.ResourceFolder.TrimEnd('/', '\\')), "Assets", path);
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).ToArray() : new string[0];
        }
    }

    /// <summary>The values of a styleable's attributes on one layout element.</summary>
    public partial class TypedArray : Java.Lang.Object
    {
        readonly Resources _resources;
        readonly Android.Util.IAttributeSet _set;
        readonly int[] _attrs;

        internal TypedArray(Resources resources, Android.Util.IAttributeSet set, int[] attrs) { _resources = resources; _set = set; _attrs = attrs ?? new int[0]; }

        string Raw(int index)
        {
            if (_set == null || index < 0 || index >= _attrs.Length) return null;
            var name = _resources.AttrName(_attrs[index]);
            return name == null ? null : _set.GetAttributeValue(null, name);
        }

        public int Length() => _attrs.Length;
        /// <summary>
        /// Every requested attribute is counted here, unlike Android, which counts only the indices
        /// that hold a value.
        /// </summary>
        public int IndexCount => _attrs.Count((a) => true);
        public bool HasValue(int index) => Raw(index) != null;
        public string GetString(int index) { var v = Raw(index); return v == null ? null : Android.Util.XmlResources.Text(Android.App.Application.Context, v); }
        public string GetText(int index) => GetString(index);
        public bool GetBoolean(int index, bool defValue) { var v = Raw(index); return v == null ? defValue : v == "true"; }
        public int GetInt(int index, int defValue) => int.TryParse(Raw(index), out var v) ? v : defValue;
        public int GetInteger(int index, int defValue)
        {
            var v = Raw(index);
            if (v != null && v.StartsWith("@integer/")) return _resources.GetInteger(Android.Util.XmlResources.RefId(v));
            return int.TryParse(v, out var i) ? i : defValue;
        }
        public float GetFloat(int index, float defValue) => float.TryParse(Raw(index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defValue;
        public float GetDimension(int index, float defValue) { var v = Raw(index); return v == null ? defValue : Android.Util.AttributeValues.ParseDimension(v); }
        public int GetDimensionPixelSize(int index, int defValue) => (int)Math.Round(GetDimension(index, defValue));
        public int GetDimensionPixelOffset(int index, int defValue) => (int)GetDimension(index, defValue);
        public int GetLayoutDimension(int index, int defValue) => (int)GetDimension(index, defValue);
        public int GetResourceId(int index, int defValue) { var v = Raw(index); return v != null && v.StartsWith("@") ? Android.Util.XmlResources.RefId(v) : defValue; }
        public Android.Graphics.Color GetColor(int index, Android.Graphics.Color defValue) { var v = Raw(index); return v == null ? defValue : Android.Graphics.ColorParser.Parse(null, v); }
        public Android.Graphics.Color GetColor(int index, int defValue) => GetColor(index, new Android.Graphics.Color(defValue));
        public ColorStateList GetColorStateList(int index) { var v = Raw(index); return v == null ? null : ColorStateList.ValueOf(Android.Graphics.ColorParser.Parse(null, v)); }
        public Android.Graphics.Drawables.Drawable GetDrawable(int index) { var id = GetResourceId(index, 0); return id == 0 ? null : _resources.GetDrawable(id); }
        public void Recycle() { }
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
        public int DefaultColor => Colors.Length > 0 ? Colors[Colors.Length - 1] : 0;
        public bool IsStateful => Colors.Length > 1;
        public int GetColorForState(int[] stateSet, Android.Graphics.Color defaultColor)
        {
            for (var i = 0; i < States.Length; i++)
                if (States[i].All(s => s < 0 ? !stateSet.Contains(-s) : stateSet.Contains(s))) return Colors[i];
            return defaultColor;
        }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    /// <summary>Marks the app's generated Resource class (what the Android build makes from Resources/).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ResourceClassAttribute : Attribute { }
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
    public enum PackageInfoFlags { Activities = 1, MetaData = 128, Signatures = 64, MatchDefaultOnly = 65536 }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public partial class ResolveInfo : Java.Lang.Object { }

    public partial class PackageManager : Java.Lang.Object
    {
        public static PackageManager Instance { get; } = new PackageManager();

        /// <summary>The app's version as the manifest gives it (the host may set it).</summary>
        public static string HostVersionName { get; set; } = "1.0";
        public static int HostVersionCode { get; set; } = 1;

        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message) { }
        }

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // The flags are ignored, and only the host package is known.
            if (packageName != Context.HostPackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = HostVersionName, VersionCode = HostVersionCode };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        /// <summary>Other apps: none is installed on the stand-in device.</summary>
        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => new List<ResolveInfo>();
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => QueryIntentActivities(intent, (int)flags);

        /// <summary>
        /// This always returns null, even for the host package, unlike Android, which gives its
        /// launcher intent.
        /// </summary>
        public virtual Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
