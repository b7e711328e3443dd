/*
 * Registers this renderer for every Xamarin.Forms NavigationPage on Android. It subclasses the
 * AppCompat navigation renderer and passes element changes straight to the base.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms;
using Zendelix.Renderers;

// Custom
using Zendelix.Enums;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(BaseNavigationPageRenderer))]
namespace Zendelix.Renderers
{
	public class BaseNavigationPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer
	{
		public BaseNavigationPageRenderer()
		{ }

		protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
		{
			base.OnElementChanged(e);
		}
	}
}
