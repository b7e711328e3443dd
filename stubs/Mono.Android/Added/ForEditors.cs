// Stand-in: members of Android.Util.IAttributeSet and Android.App.AlertDialog that the app's
// views and editors use (attribute values read from the layout XML; the list of an alert).
using System.Globalization;

namespace Android.Util
{
    public partial interface IAttributeSet
    {
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue)
            => bool.TryParse(GetAttributeValue(namespaceUri, attribute), out var value) ? value : defaultValue;

        float GetAttributeFloatValue(string namespaceUri, string attribute, float defaultValue)
            => float.TryParse(GetAttributeValue(namespaceUri, attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue)
            => int.TryParse(GetAttributeValue(namespaceUri, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
    }
}

namespace Android.App
{
    public partial class AlertDialog
    {
        Android.Widget.ListView _listView;

        /// <summary>The list view that shows the dialog's items.</summary>
        public Android.Widget.ListView ListView => _listView ?? (_listView = new Android.Widget.ListView(Context));
    }
}
