/*
 * Declares an empty drawing adapter class with only a parameterless constructor.
 */
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Zendelix.Services;

namespace Zendelix.UI
{
    public class DrawAdapter
    {
        public DrawAdapter()
        {
        }
    }
}
