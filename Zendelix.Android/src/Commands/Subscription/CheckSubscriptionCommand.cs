/*
 * Runs the given action at once, only when the profile is authenticated and holds a subscription.
 * Otherwise it shows a dialog that either opens the subscription options or cancels.
 */
using Android.Content;
using Android.Support.V7.App;
using Zendelix.Engine;
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands.Subscription
{
	public class CheckSubscriptionCommand : BaseUICommand
	{
		private Action _success;

		public CheckSubscriptionCommand(Action success)
		{
			_success = success;
		}

		public override Task Execute()
		{
            if (Profile.HasSubscription() && Profile.IsAuthenticated)
            {
                _success();
                return Task.FromResult(0);
            }

            Helper.Analytics.TrackEvent(ParentForm, "Full Version Popup");
            var alert = new AlertDialog.Builder(Context);

			alert.SetPositiveButton(Resource.String.see_options, async (sender, args) =>
			{
				await RunCommand(new ShowSubscriptionCommand(), true);
			});

			alert.SetNegativeButton(Resource.String.cancel, (sender, args) =>
			{
				
			});

			alert.SetTitle(Resource.String.full_version_title);
			alert.SetMessage(Resource.String.short_full_version_description);

			var dlg = alert.Create();
			dlg.Show();

			// Completes immediately in both branches. The action is never run from the dialog,
			// even if the user then subscribes, so the original command has to be run again.
			return Task.FromResult(0);
		}
	}
}
