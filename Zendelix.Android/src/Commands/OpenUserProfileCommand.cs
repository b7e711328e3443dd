/*
 * Loads a user from the service, by id or else by user name, and opens the profile activity. The
 * loaded user is stored in NavigationRepository under a fresh GUID. That GUID goes into the intent
 * as activityGuid, along with whether the profile was opened from the menu. If no user comes back,
 * an error is logged and nothing opens.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Activities;
using Zendelix.Dto;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Services;

namespace Zendelix.Commands
{
    public class OpenUserProfileCommand : BaseUICommand
    {
        private string _userName;
        private string _id;
        private bool _isInCurrentStack;
        private bool _fromMenu;

        public OpenUserProfileCommand(string id = null, string userName = null, bool isInCurrentStack = false, bool fromMenu = false)
        {
            _id = id;
            _userName = userName;
            _isInCurrentStack = isInCurrentStack;
            _fromMenu = fromMenu;
        }

        public override async Task Execute()
        {
            UserDto userDto = null;

            // The id takes priority. With both id and user name null, no request is made and the
            // null check below ends the command.
            if (_id != null)
            {
                userDto = await Resolve<ServiceClient>().GetUser(_id);
            }
            else if (_userName != null)
            {
                userDto = await Resolve<ServiceClient>().GetUserByUserName(_userName);
            }

            if (userDto == null)
            {
                Logger.Error("User is null");
                return;
            }

            string guidString = Guid.NewGuid().ToString();
            // Stored before the activity is shown, keyed by the same GUID the intent carries.
            NavigationRepository.SetOrReplaceObject("userForProfile", userDto, guidString, true);
            Intent intent = new Intent(Context, typeof(ProfileActivity));
            intent.PutExtra("fromMenu", _fromMenu);
            intent.PutExtra("activityGuid", guidString);

            Workspace.FormPresenter.ShowForm(intent, _isInCurrentStack);
        }
    }
}
