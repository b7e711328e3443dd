/*
 * Shows strings through the stock ArrayAdapter row layout with smaller text.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content;
using Zendelix.Services;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Java.Lang;

namespace Zendelix.Adapters
{
    public class ScalesModeAdapter : ArrayAdapter<string>
    {
        public ScalesModeAdapter(Context context, int textViewResourceId, string[] objects) : base(context, textViewResourceId, objects)
        {
        }

        /// <summary>
        /// The base row is cast to TextView, so the given resource must produce one; its size is
        /// then set to 10 scaled pixels.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var v = base.GetView(position, convertView, parent) as TextView;
            v.TextSize = 10;
            return v;
        }
    }
}
