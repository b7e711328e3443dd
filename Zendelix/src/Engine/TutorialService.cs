/*
 * Runs a first-time tutorial callback at most once, storing a shown flag in settings and skipping
 * signed-in users.
 */
using System;
using Zendelix.Services;

namespace Zendelix.Engine
{
	public class TutorialService
	{
		private const string SettingsName = "tutorial.shown";

		static ISettingsManager Settings
		{
			get { return Container.Instance.Resolve<ISettingsManager>(); }
		}

		static Profile Profile
		{
			get { return Container.Instance.Resolve<Profile>(); }
		}

		static bool Shown
		{
			// The flag is stored with bool.ToString and read back with bool.Parse; a missing value
			// reads as false.
			get { return bool.Parse(Settings.GetString(SettingsName, "false")); }
			set { Settings.SetString(SettingsName, value.ToString()); }
		}

		public static void ShowDialogIfFirstTime(Action t)
		{
			try
			{
				if (Shown)
				{
					return;
				}

				if (Profile.IsAuthenticated)
				{
					return;
				}

				t();
			}
			finally
			{
				// The flag is set even when the callback throws or the user was signed in, so the
				// tutorial is never offered again after the first call.
				Shown = true;
			}
		}
	}
}
