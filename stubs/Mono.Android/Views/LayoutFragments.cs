// Stand-in for the <fragment> tag of Android's layout inflater: the named fragment is made, added
// with the tag's id to the fragment manager of the fragment (or activity) inflating the layout, and
// its view takes the tag's place.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Support.V4.App;
using Android.Util;

namespace Android.Views
{
    public partial class LayoutInflater
    {
        /// <summary>The fragment whose view this inflater builds; its child manager takes layout fragments.</summary>
        internal Fragment Owner { get; set; }

        void AddFragment(ViewGroup parent, XElement e)
        {
            var name = XmlResources.Attr(e, "name") ?? (string)e.Attribute("class");
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(t => t != null); } })
                .FirstOrDefault(t => typeof(Fragment).IsAssignableFrom(t) && string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new InflateException("Binary XML file: Error inflating class fragment " + name);
            var fragment = (Fragment)Activator.CreateInstance(type);
            var manager = Owner?.ChildFragmentManager ?? ((FragmentActivity)_context).SupportFragmentManager;
            var id = XmlResources.IdOf(XmlResources.Attr(e, "id"));
            manager.Add(fragment, XmlResources.Attr(e, "tag"), id);
            if (fragment.View == null) fragment.MoveTo(Android.App.LifecycleState.Created, null);
            if (fragment.View == null) return;
            fragment.View.Id = id;
            parent.AddView(fragment.View, parent.GenerateLayoutParams(new XmlAttributeSet(e)));
        }
    }
}
