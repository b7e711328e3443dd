/*
 * Starts the settings activity through the form presenter, passing the constructor flag that says
 * whether it joins the current stack; completes at once.
 */
using System.Threading.Tasks;

using Android.Content;

using Zendelix.Dialogs;

namespace Zendelix.Commands
{
    public class OpenSettingsCommand : BaseUICommand
    {
        bool _isInCurrentStack;

        public OpenSettingsCommand(bool isInCurrentStack = false)
        {
            _isInCurrentStack = isInCurrentStack;
        }

        public override Task Execute()
        {
            Intent intent = new Intent(Context, typeof(SettingsActivity));
            Workspace.FormPresenter.ShowForm(intent, _isInCurrentStack);

            return Task.FromResult(0);
        }
    }
}
