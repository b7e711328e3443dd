// Stand-in for Android.Views' inflaters: layouts and menus are read from the app's XML files under
// its Resources folder; views are made by class name through their (Context, IAttributeSet)
// constructor, as Android's inflater does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public partial interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        Drawable Icon { get; }
        View ActionView { get; }
        ISubMenu SubMenu { get; }
        bool HasSubMenu { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool isChecked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    public partial interface ISubMenu : IMenu { IMenuItem Item { get; } }

    public partial interface IMenu : Android.Runtime.IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        ISubMenu AddSubMenu(string title);
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void Clear();
        bool HasVisibleItems { get; }
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
        void Close();
    }

    [Flags]
    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    /// <summary>A menu kept as a list of items, for the host to show and press.</summary>
    public partial class Menu : Java.Lang.Object, ISubMenu
    {
        readonly Context _context;
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        internal Menu(Context context, MenuItem owner = null) { _context = context; Item = owner; }

        public IMenuItem Item { get; }
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id)
        {
            foreach (var i in Items)
            {
                if (i.ItemId == id) return i;
                var inner = i.SubMenuImpl?.FindItem(id);
                if (inner != null) return inner;
            }
            return null;
        }
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int titleRes) => Add(0, 0, 0, _context.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, _context.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(_context, itemId, groupId, order) { Title = title };
            // Items stay in the order they were added, whatever their order value; Android's menu
            // places each item by its order.
            Items.Add(item);
            return item;
        }
        public ISubMenu AddSubMenu(string title)
        {
            var item = (MenuItem)Add(title);
            item.SubMenuImpl = new Menu(_context, item);
            return item.SubMenuImpl;
        }
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
        public void RemoveGroup(int groupId) => Items.RemoveAll(i => i.GroupId == groupId);
        public void Clear() => Items.Clear();
        public bool HasVisibleItems => Items.Any(i => i.IsVisible);
        public void SetGroupVisible(int group, bool visible) { foreach (var i in Items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
        public void SetGroupEnabled(int group, bool enabled) { foreach (var i in Items.Where(i => i.GroupId == group)) i.SetEnabled(enabled); }
        /// <summary>
        /// Does nothing here; Android's close dismisses the menu if it is showing.
        /// </summary>
        public void Close() { }
    }

    public partial class MenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Context _context;
        internal MenuItem(Context context, int id, int group, int order) { _context = context; ItemId = id; GroupId = group; Order = order; }

        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string Title { get; set; }
        public string TitleFormatted => Title;
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public Drawable Icon { get; private set; }
        public View ActionView { get; private set; }
        public ShowAsAction ShowAsActionFlags { get; private set; }
        internal Menu SubMenuImpl { get; set; }
        public ISubMenu SubMenu => SubMenuImpl;
        public bool HasSubMenu => SubMenuImpl != null;

        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(int title) { Title = _context.GetString(title); return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : _context.Resources.GetDrawable(iconRes); return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public IMenuItem SetActionView(int resId) { ActionView = LayoutInflater.From(_context).Inflate(resId, null); return this; }
        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsActionFlags = actionEnum; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsActionFlags = actionEnum;
        public override string ToString() => Title;
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;
        public MenuInflater(Context context) { _context = context; }

        /// <summary>Adds the items of menu/NAME.xml (items, groups and sub-menus) to the menu.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = XmlResources.Load(menuRes, "menu");
            Fill((Menu)menu, doc.Root, 0);
        }

        void Fill(Menu menu, XElement parent, int group)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "group")
                {
                    // Only the group's id is read; Android's inflater also takes a group's
                    // checkableBehavior, visible, enabled and orderInCategory.
                    Fill(menu, e, XmlResources.IdOf(XmlResources.Attr(e, "id")));
                    continue;
                }
                if (e.Name.LocalName != "item") continue;
                var item = (MenuItem)menu.Add(group, XmlResources.IdOf(XmlResources.Attr(e, "id")),
                    int.TryParse(XmlResources.Attr(e, "orderInCategory"), out var order) ? order : 0,
                    XmlResources.Text(_context, XmlResources.Attr(e, "title")));
                var icon = XmlResources.Attr(e, "icon");
                if (icon != null && icon.StartsWith("@")) item.SetIcon(XmlResources.RefId(icon));
                item.SetVisible(XmlResources.Attr(e, "visible") != "false");
                item.SetEnabled(XmlResources.Attr(e, "enabled") != "false");
                item.SetCheckable(XmlResources.Attr(e, "checkable") == "true");
                item.SetChecked(XmlResources.Attr(e, "checked") == "true");
                var show = XmlResources.Attr(e, "showAsAction") ?? "";
                // Only always and ifRoom are read. withText and collapseActionView, which
                // Android's inflater also takes, are dropped, as are actionLayout and
                // actionViewClass.
                item.SetShowAsAction((show.Contains("always") ? ShowAsAction.Always : 0) | (show.Contains("ifRoom") ? ShowAsAction.IfRoom : 0));
                var sub = e.Elements().FirstOrDefault(x => x.Name.LocalName == "menu");
                if (sub != null)
                {
                    item.SubMenuImpl = new Menu(_context, item);
                    Fill(item.SubMenuImpl, sub, 0);
                }
            }
        }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;
        internal LayoutInflater(Context context) { _context = context; }

        public Context Context => _context;

        /// <summary>
        /// A new inflater is made on each call here; Android returns the context's inflater
        /// service.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the views of layout/NAME.xml; with attachToRoot they are added to root.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // Any framework layout id gives one bare TextView with id text1, where Android
            // inflates that layout's own file with its styles and views.
            if (resource >= 0x01000000 && resource < 0x02000000)
            {
                // The framework's one-line list item layouts: a text view with id text1.
                var item = new Android.Widget.TextView(_context) { Id = Android.Resource.Id.Text1 };
                if (root != null && attachToRoot) { root.AddView(item); return root; }
                return item;
            }
            var doc = XmlResources.Load(resource, "layout");
            var top = doc.Root;
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(root, top);
                return root;
            }
            var view = Create(top, root);
            var lp = root != null ? root.GenerateLayoutParams(view.Attributes) : null;
            if (view is ViewGroup group) AddChildren(group, top);
            view.PerformFinishInflate();
            if (root != null && attachToRoot) { root.AddView(view, lp); return root; }
            if (lp != null) view.LayoutParameters = lp;
            return view;
        }

        void AddChildren(ViewGroup parent, XElement element)
        {
            foreach (var e in element.Elements())
            {
                if (e.Name.LocalName == "include")
                {
                    var layout = XmlResources.Attr(e, "layout", null);
                    // An included layout whose root is merge throws here, since it is inflated
                    // unattached. The include tag's layout_width and layout_height are not applied
                    // either. Android handles both.
                    var included = Inflate(XmlResources.RefId(layout), parent, false);
                    var id = XmlResources.Attr(e, "id");
                    if (id != null) included.Id = XmlResources.IdOf(id);
                    parent.AddView(included);
                    continue;
                }
                // Skipped here, where Android makes the enclosing view request focus.
                if (e.Name.LocalName == "requestFocus") continue;
                if (e.Name.LocalName == "fragment") { AddFragment(parent, e); continue; }
                var child = Create(e, parent);
                var lp = parent.GenerateLayoutParams(child.Attributes);
                if (child is ViewGroup group) AddChildren(group, e);
                child.PerformFinishInflate();
                parent.AddView(child, lp);
            }
        }

        View Create(XElement element, ViewGroup parent)
        {
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = ViewTypes.Find(name) ?? throw new Android.Views.InflateException("Binary XML file: Error inflating class " + name);
            var attrs = new XmlAttributeSet(element);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
                ?? throw new Android.Views.InflateException(type.FullName + " has no (Context, IAttributeSet) constructor");
            try
            {
                var view = (View)ctor.Invoke(new object[] { _context, attrs });
                // A bound Java view's constructor reads the attributes on the Java side: they are read here.
                if (view.Attributes == null) ViewAttributes.Apply(view, attrs);
                view.Attributes = attrs;
                return view;
            }
            catch (TargetInvocationException e)
            {
                throw new Android.Views.InflateException("Binary XML file: Error inflating class " + name, e.InnerException);
            }
        }
    }

    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message) { Inner = inner; }
        public Exception Inner { get; }
        public override string ToString() => base.ToString() + (Inner != null ? " ---> " + Inner : "");
    }

    /// <summary>Finds view classes by the names that layout XML uses.</summary>
    static partial class ViewTypes
    {
        static readonly Dictionary<string, Type> Cache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] Prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        public static Type Find(string name, Type baseType = null)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue(name, out var t)) return t;
                baseType = baseType ?? typeof(View);
                var candidates = name.Contains('.') ? new[] { name } : Prefixes.Select(p => p + name).ToArray();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => baseType.IsAssignableFrom(x)
                        && candidates.Any(c => string.Equals(x.FullName?.Replace('+', '.'), c, StringComparison.OrdinalIgnoreCase)));
                    if (t != null) break;
                }
                if (t != null) Cache[name] = t;
                return t;
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>The attributes of one element of a layout file.</summary>
    sealed partial class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<XAttribute> _attrs;
        public XmlAttributeSet(XElement element) { _attrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }
        public int AttributeCount => _attrs.Count;
        public string GetAttributeName(int index) => _attrs[index].Name.LocalName;
        public string GetAttributeValue(int index) => _attrs[index].Value;
        public string GetAttributeValue(string namespaceUri, string name)
            => _attrs.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
        public string this[string name] => _attrs.FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue)
            => int.TryParse(GetAttributeValue(namespaceUri, attribute), out var v) ? v : defaultValue;
        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue)
            => bool.TryParse(GetAttributeValue(namespaceUri, attribute), out var v) ? v : defaultValue;
        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var v = GetAttributeValue(namespaceUri, attribute);
            return v != null && v.StartsWith("@") ? XmlResources.RefId(v) : defaultValue;
        }
    }

    /// <summary>Reading values out of resource XML: references, dimensions, colours.</summary>
    static partial class XmlResources
    {
        public static XDocument Load(int id, string type)
        {
            var res = Android.Content.Res.Resources.System;
            var name = res.GetResourceEntryName(id);
            var path = Path.Combine(Android.Content.Res.Resources.ResourceFolder, type, name + ".xml");
            if (!File.Exists(path))
                path = Path.Combine(Android.Content.Res.Resources.ResourceFolder, type, name + ".axml");
            if (!File.Exists(path))
                throw new Android.Content.Res.Resources.NotFoundException("File res/" + type + "/" + name + ".xml not found");
            return XDocument.Load(path);
        }

        public static string Attr(XElement e, string name, string ns = "android")
            => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        public static int IdOf(string reference)
        {
            if (string.IsNullOrEmpty(reference)) return 0;
            var name = reference.Substring(reference.IndexOf('/') + 1);
            return Android.Content.Res.Resources.System.GetIdentifier(name, "id", null);
        }

        public static int RefId(string reference)
        {
            if (string.IsNullOrEmpty(reference) || !reference.StartsWith("@")) return 0;
            var parts = reference.TrimStart('@', '+').Split('/');
            var type = parts[0].Contains(':') ? parts[0].Split(':')[1] : parts[0];
            if (parts[0].StartsWith("android:")) return AndroidIds.Of(type, parts[1]);
            return Android.Content.Res.Resources.System.GetIdentifier(parts[1], type, null);
        }

        public static string Text(Context context, string value)
        {
            if (value == null) return null;
            if (value.StartsWith("@string/") || value.StartsWith("@android:string/"))
            {
                var id = RefId(value);
                return id == 0 ? value : context.Resources.GetString(id);
            }
            return value;
        }
    }

    static partial class AndroidIds
    {
        public static int Of(string type, string name)
        {
            var cls = typeof(Android.Resource).GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase));
            var field = cls?.GetFields().FirstOrDefault(f => string.Equals(f.Name.Replace("_", ""), name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
            return field == null ? 0 : (int)field.GetValue(null);
        }
    }

    /// <summary>Typed reads of the android: attributes of a layout element.</summary>
    public static partial class AttributeValues
    {
        static string Raw(IAttributeSet attrs, string name) => attrs?.GetAttributeValue(null, name);

        public static string String(Context c, IAttributeSet attrs, string name) => XmlResources.Text(c, Raw(attrs, name));

        public static bool Bool(IAttributeSet attrs, string name, bool defaultValue)
        {
            var v = Raw(attrs, name);
            return v == null ? defaultValue : v == "true";
        }

        public static float Float(IAttributeSet attrs, string name, float defaultValue)
            => float.TryParse(Raw(attrs, name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static int Int(IAttributeSet attrs, string name, int defaultValue)
        {
            var v = Raw(attrs, name);
            if (v == null) return defaultValue;
            if (v.StartsWith("@integer/")) return Android.Content.Res.Resources.System.GetInteger(XmlResources.RefId(v));
            return int.TryParse(v, out var i) ? i : defaultValue;
        }

        public static int Reference(IAttributeSet attrs, string name) => XmlResources.RefId(Raw(attrs, name));

        /// <summary>A size in pixels: px, dp, dip, sp, match_parent, wrap_content or @dimen/.</summary>
        public static int Dimension(Context c, IAttributeSet attrs, string name, int defaultValue)
        {
            var v = Raw(attrs, name);
            // The cast truncates: 0.3dp at density 2 is 0.6 and gives 0, where Android's
            // getDimensionPixelSize rounds and gives at least 1 for a nonzero size.
            return v == null ? defaultValue : (int)ParseDimension(v);
        }

        public static float ParseDimension(string v)
        {
            switch (v)
            {
                case "match_parent":
                case "fill_parent": return -1;
                case "wrap_content": return -2;
            }
            if (v.StartsWith("@dimen/"))
                return Android.Content.Res.Resources.System.GetDimension(XmlResources.RefId(v));
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            // Only dip, dp, sp, px and pt are known. Sizes in in or mm, which Android accepts,
            // fall through to the plain parse and give 0.
            var units = new[] { ("dip", metrics.Density), ("dp", metrics.Density), ("sp", metrics.ScaledDensity), ("px", 1f), ("pt", metrics.Xdpi / 72f) };
            foreach (var (unit, factor) in units)
                if (v.EndsWith(unit))
                    return float.Parse(v.Substring(0, v.Length - unit.Length), System.Globalization.CultureInfo.InvariantCulture) * factor;
            return float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : 0;
        }
    }
}
