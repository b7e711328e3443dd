/*
 * Shows the login screen as a popup fragment tagged "login" through the form presenter, then
 * completes at once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Fragments;
using System.Threading.Tasks;

namespace Zendelix.Commands
{
    public class OpenLoginCommand : BaseUICommand
    {
        /// <summary>
        /// Handed unchanged to the LoginFragment constructor; defaults to false.
        /// </summary>
        private bool _tryInstantLogin;

        public OpenLoginCommand(bool tryInstantLogin = false)
        {
            _tryInstantLogin = tryInstantLogin;
        }

        public override Task Execute()
        {
            var loginFragment = new LoginFragment(_tryInstantLogin);
            Workspace.FormPresenter.ShowPopup(loginFragment, "login", Context);

            return Task.FromResult(0);
        }
    }
}
