/*
 * Welcome page that loads a remote page into a full-size web view and shows a centered spinner
 * above it until navigation completes. It raises Dismissed when the OK toolbar item is tapped.
 */
using System;
using Zendelix.Controls;
using Zendelix.EngineElements;
using Zendelix.Helper;
using Xamarin.Forms;

namespace Zendelix
{
    public class Welcome : BaseContentPage
    {
		public event EventHandler<EventArgs> Dismissed;

		/// <summary>
		/// Raises Dismissed only if there is a subscriber; the page does not close itself.
		/// </summary>
		public void Dismiss()
		{
			if (Dismissed != null)
			{
				Dismissed(this, EventArgs.Empty);
			}
		}

		public Welcome()
		{
			Analytics.TrackEvent(this, "Welcome Shown");

			Title = GetString("welcome");

			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star)
					}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					}
				}
			};

			grid.VerticalOptions = LayoutOptions.FillAndExpand;
			grid.HorizontalOptions = LayoutOptions.FillAndExpand;

			grid.Padding = new Thickness(0, 0, 0, 0);

			// The platform name goes into the query string along with the app version.
			var operatingSystem = Device.OnPlatform(
				iOS: "ios",
				Android: "android",
				WinPhone: "windowsphone");

			var activity = new ActivityIndicator
			{
				IsRunning = true
			};

			

			var web = new WebView
			{
				Source = new UrlWebViewSource
				{
					Url = "https://www.app-welcome.example/mobile/welcome" +
					"?utm_source=app-" + operatingSystem + "&" +
					"utm_medium=popup&" + "utm_campaign=welcome-screen" + "&" + "v=" + Workspace.AppVersion
				},
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			grid.Children.Add(web, 0, 0);

			// Hides the spinner once the web view reports navigation.
			web.Navigated += (sender, e) =>
			{
				grid.IsVisible = true;
				activity.IsVisible = false;
			};

			ToolbarItems.Add(new ToolbarItem(GetString("ok"), null, Dismiss));

			var masterLayout = new AbsoluteLayout();

			masterLayout.Children.Add(grid,
				new Rectangle(0, 0, 1, 1),
				AbsoluteLayoutFlags.All);

			// The spinner is centered by proportional position at its natural size, layered above
			// the grid that fills the whole layout.
			masterLayout.Children.Add(activity, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

			Content = masterLayout;
		}
    }
}
