/*
 * Opens the subscription dialog activity only after Workspace.EnsureUserId(true) succeeds;
 * otherwise it returns without showing anything.
 */
using System.Threading.Tasks;

using Android.Content;

using Zendelix.Dialogs;

namespace Zendelix.Commands
{
    public class ShowSubscriptionCommand : BaseUICommand
    {
        public ShowSubscriptionCommand()
        {

        }

        public override async Task Execute()
        {
            if (!Workspace.EnsureUserId(true))
            {
                return;
            }

            var subIntent = new Intent(Context, typeof(SubscriptionDialogActivity));
            Workspace.FormPresenter.ShowForm(subIntent, false, Context);
        }
    }
}
