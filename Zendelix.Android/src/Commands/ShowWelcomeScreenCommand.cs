/*
 * Hands TutorialService.ShowDialogIfFirstTime a callback that opens the content page activity.
 * Execute returns a completed task at once, without waiting for that callback.
 */
using System.Threading.Tasks;

using Android.Content;

using Zendelix.Engine;

namespace Zendelix.Commands
{
    public class ShowWelcomeScreenCommand : BaseUICommand
    {
        public ShowWelcomeScreenCommand()
        {

        }

        public override Task Execute()
        {
            TutorialService.ShowDialogIfFirstTime(() =>
            {
                Intent intent = new Intent(Context, typeof(ContentPageActivity));
                Workspace.FormPresenter.ShowForm(intent, false, Context);
            });

            return Task.FromResult(0);
        }
    }
}
