/*
 * Shows a title-less dialog with the loading_overlay layout, which the user can dismiss with the
 * back key or by tapping outside it.
 */
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Views;
using Zendelix.Graphics;

namespace Zendelix.Fragments
{
    public class LoadingOverlayFragment : BaseDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.SetCancelable(true);
            Dialog.SetCanceledOnTouchOutside(true);
            Dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);

            return inflater.Inflate(Resource.Layout.loading_overlay, container);
        }
    }
}
