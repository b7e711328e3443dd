/*
 * A base fragment giving subclasses service lookup from the shared Container, localized strings,
 * an owner check against the workspace profile, URL opening and an error alert. _isDisposed
 * becomes true on OnDestroy or Dispose, whichever runs first, and is never reset.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Content;
using Android.Net;
using Android.Text;

using Zendelix.Services;
using Zendelix.Helpers;
using Xamarin.Facebook;

namespace Zendelix
{
	public class BaseFragment : Android.Support.V4.App.Fragment
	{
		protected bool _isDisposed;

		public BaseFragment()
		{
		}

		public BaseFragment(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		internal Workspace Workspace
		{
			get { return Resolve<Workspace>(); }
		}

		internal virtual ILocalization Localization
		{
			get { return Resolve<ILocalization>(); }
		}

		internal Settings Settings
		{
			get { return Resolve<Settings>(); }
		}

		internal ServiceClient ServiceClient
		{
			get { return Resolve<ServiceClient>(); }
		}

		internal Player Player
		{
			get { return Resolve<Player>(); }
		}

		/// <summary>
		/// Returns false when the workspace has no profile or userId is null; otherwise it is an
		/// exact, case-sensitive comparison with the profile id.
		/// </summary>
		public bool IsCurrentUserOwner(string userId)
		{
			if (Workspace.Profile == null || userId == null)
				return false;

			return Workspace.Profile.Id == userId;
		}

		public T Resolve<T>()
		{
			return Container.Instance.Resolve<T>();
		}

		public string GetString(string key)
		{
			return Resolve<ILocalization>().GetString(key.ToLower());
		}

		/// <summary>
		/// Parses url as an Android Uri and starts a view intent for it from this fragment.
		/// </summary>
		public void OpenUrl(string url)
		{
			var urlIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
			StartActivity(urlIntent);
		}

		/// <summary>
		/// Shows a dialog titled "Error" only while the fragment is attached to an activity that
		/// isn't finishing, and returns that dialog. Otherwise nothing is shown and null is
		/// returned. The OK handler is empty, so tapping it just dismisses.
		/// </summary>
		public AlertDialog ShowAlert(string message)
		{
			if (Activity != null && !Activity.IsFinishing)
			{
				return new AlertDialog.Builder(Activity)
					.SetTitle("Error")
					.SetMessage(message)
					.SetNeutralButton(Android.Resource.String.Ok, (s, ev) => { })
					.SetIcon(Android.Resource.Drawable.IcDialogAlert)
					.Show();
			}

			return null;
		}

		public override void OnDestroy()
		{
			_isDisposed = true;

			base.OnDestroy();
		}

		protected override void Dispose(bool disposing)
		{
			_isDisposed = true;
			base.Dispose(disposing);
		}
	}
}
