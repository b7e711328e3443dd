/*
 * Shows a splash page with a centred logo, a progress bar along the bottom and a headphones hint
 * above the bar, then animates the logo until loading ends. OnAppearing loops a rotate-and-shrink
 * animation while isLoaded is false, checking the flag after each half. It then plays a closing
 * animation and calls Workspace.OnInitiated. Player_InitProgress maps player start-up progress
 * onto the bar, and ShowError shows alerts on the main thread.
 */
using Android.Content;
using Zendelix.Dto;
using Zendelix.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Zendelix.Helper;

namespace Zendelix.Screens
{
	public class Loading : BaseContentPage
	{
		public Loading()
		{
			var layout = new RelativeLayout() { BackgroundColor = Color.FromRgb(62, 60, 70), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 8, 0, 8) };

			_logo = new Image() { Source = ImageSource.FromFile("Logo.png"), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };

			// The position constraints read the logo's measured size, which is not known until
			// layout, so each size change forces the layout to recompute them.
			_logo.SizeChanged += (sender, e) => layout.ForceLayout();

			// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order;
			// here only iOS gets nonzero offsets.
			layout.Children.Add(_logo, Constraint.RelativeToParent(t => (t.Width - _logo.Width) / 2), Constraint.RelativeToParent(t => (t.Height - _logo.Height) / 2 - Device.OnPlatform(30, 0, 0)));

			// progressStart is a field initializer, so it already holds 0.1 when the constructor
			// body runs.
			_progressBar = new ProgressBar() { Progress = progressStart };

			layout.Children.Add(_progressBar, Constraint.RelativeToParent(t => Device.OnPlatform((int)40, 0, 0)), Constraint.RelativeToParent(t => t.Height - _progressBar.Height - Device.OnPlatform((int)40, 0, 0)), Constraint.RelativeToParent(t => t.Width - Device.OnPlatform((int)80, 0, 0)));

			var label = new Label() { Text = GetString("best_with_headphones"), TextColor = Color.White, FontSize = Device.OnPlatform(12, 0, 0) };

			// The label tracks the bar's Y position and sits 30 units above the bar on iOS.
			layout.Children.Add(label, Constraint.RelativeToParent(t => (t.Width - label.Width) / 2), Constraint.RelativeToParent(t => _progressBar.Y - Device.OnPlatform((int)30, 0, 0)));

			Content = layout;
			InitWorkspace();
		}

		private void ShowError(string titleStringId, Action okPressed = null)
		{
			Workspace.BeginInvokeOnMainThread(async () =>
			{
				if (okPressed != null)
				{
					// okPressed runs only when the user picks OK; choosing cancel just closes the
					// alert.
					if (await DisplayAlert(GetString("error"), GetString(titleStringId), GetString("ok"), GetString("cancel")))
					{
						Analytics.TrackEvent("Loading", "Error: No Network - Retry");
						okPressed();
					}
				}
				else
				{
					await DisplayAlert(GetString("error"), GetString(titleStringId), GetString("cancel"));
				}
			});
		}

		private void InitWorkspace()
		{
            Analytics.TrackEvent("Loading", "InitWorkspace");
		}

		private void Player_InitProgress(object sender, PlayerInitProgressEventArgs e)
		{
			Workspace.BeginInvokeOnMainThread(() =>
			{
				// Maps progress into the range 0.1 to 0.9. For example, 5 of 10 gives 0.1 + 0.8 ×
				// 0.5 = 0.5.
				_progressBar.Progress = progressStart + 0.8 * ((float)e.Current / (float)e.Total);
			});
		}
		private float progressStart = 0.1f;

		private ProgressBar _progressBar;
		private Image _logo;
		private bool isLoaded = false;

		protected override async void OnAppearing()
		{
			Analytics.TrackView("Loading");
			base.OnAppearing();

			int angle = 180;
			while (!isLoaded)
			{
				// Each loop turns to ±180 degrees while shrinking to 0.7, then returns to 0
				// degrees and full size. Flipping the angle alternates the spin direction.
				await Task.WhenAll(_logo.RotateTo(angle, 600, Easing.CubicInOut), _logo.ScaleTo(0.7, 600, Easing.CubicInOut));

				if (isLoaded)
					break;

				await Task.WhenAll(_logo.RotateTo(0, 600, Easing.CubicInOut), _logo.ScaleTo(1, 600, Easing.CubicInOut));

				angle = -angle;
			}

			// The closing animation shrinks the logo to 0.6, then springs it upright at 1.4 scale
			// before handing over to the workspace.
			await _logo.ScaleTo(0.6, 300, Easing.CubicInOut);
			await Task.WhenAll(_logo.RotateTo(0, 500, Easing.SpringOut), _logo.ScaleTo(1.4, 500, Easing.SpringOut));

			Workspace.OnInitiated();

			Analytics.TrackEvent("Loading", "Initiated");
		}
	}
}
