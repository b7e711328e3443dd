/*
 * Email sign-up dialog. The Join button checks the email, username and password fields in order,
 * and the first failure shows an alert that refocuses that field when dismissed. Once all checks
 * pass, it calls ServiceClient.Signup under a progress indicator. A non-null result saves the
 * username and password under RegisterData.Key, shows a completion alert if the fragment is still
 * attached, and closes the dialog. Dispose unhooks the click handlers before disposing the views.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Auth;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;

namespace Zendelix.Fragments
{
    /// <summary>
    /// Credentials kept in settings after a successful signup, stored under Key.
    /// </summary>
    public class RegisterData
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public static readonly string Key = "temp_auth";
    }

    public class RegisterEmailFragment : BaseDialogFragment
    {
        private EditTextEx _editEmail;
        private EditTextEx _editUsername;
        private EditTextEx _editPassword;

        private TermsOfUseTextView _txtThermsOfService;
        private Button _btnJoin;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.SetTitle(GetString(Resource.String.register));
            Dialog.SetCancelable(true);
            Dialog.SetCanceledOnTouchOutside(true);

            var view = inflater.Inflate(Resource.Layout.email_register, container);

            AddLoadingLayout(inflater, view as ViewGroup);

            _txtThermsOfService = view.FindViewById<TermsOfUseTextView>(Resource.Id.r_email_thermsofuse);
            _txtThermsOfService.ButtonClicked += ThermsOfServiceClick;

            _btnJoin = view.FindViewById<Button>(Resource.Id.r_email_join);
            // Styles the Join button with a medium-blue fill and no border stroke; the renderer is
            // disposed when the block ends.
            using (var rAppHelp = new BackgroundRenderer<Button>(_btnJoin))
            {
                rAppHelp.BackgroundColor = Resources.GetColor(Resource.Color.btn_mediumblue);
                rAppHelp.BoundsStrokeWidth = 0;
            }
            _btnJoin.Click += DoRegistration;

            _editEmail = view.FindViewById<EditTextEx>(Resource.Id.r_email_email);
            _editUsername = view.FindViewById<EditTextEx>(Resource.Id.r_email_username);
            _editPassword = view.FindViewById<EditTextEx>(Resource.Id.r_email_password);

            return view;
        }

        public void ThermsOfServiceClick(object sender)
        {
            // Opens the terms-of-use web page.
            OpenUrl("https://www.musicapp.example/pages/terms-of-use");
        }

        /// <summary>
        /// Runs as an async void Click handler. Checks stop at the first failure so only one alert
        /// shows; all alerts share the emailIsInvalid title and differ in message, and an empty
        /// password gets a different message from one failing ValidatePassword.
        /// </summary>
        private async void DoRegistration(object sender, EventArgs eargs)
        {
            if (string.IsNullOrWhiteSpace(_editEmail.Text) || !ValidationHelper.ValidateEmail(_editEmail.Text))
            {
                ShowAlert(GetString(Resource.String.emailIsInvalid), GetString(Resource.String.emailIsIncorrect)).DismissEvent += (object s, EventArgs e) => _editEmail.RequestFocus();
                return;
            }
            else if (string.IsNullOrWhiteSpace(_editUsername.Text) || !ValidationHelper.ValidateUsername(_editUsername.Text))
            {
                ShowAlert(GetString(Resource.String.emailIsInvalid), GetString(Resource.String.usernameFormatIncorrect)).DismissEvent += (object s, EventArgs e) => _editUsername.RequestFocus();
                return;
            }
            else if (string.IsNullOrWhiteSpace(_editPassword.Text))
            {
                ShowAlert(GetString(Resource.String.emailIsInvalid), GetString(Resource.String.passwordIsIncorrect)).DismissEvent += (object s, EventArgs e) => _editPassword.RequestFocus();
                return;
            }
            else if (!ValidationHelper.ValidatePassword(_editPassword.Text))
            {
                ShowAlert(GetString(Resource.String.emailIsInvalid), GetString(Resource.String.passwordRequirments)).DismissEvent += (object s, EventArgs e) => _editPassword.RequestFocus();
                return;
            }

            // Clear focus from all three fields once validation passes.
            _editEmail.ClearFocus();
            _editUsername.ClearFocus();
            _editPassword.ClearFocus();


            // Read the texts before awaiting, so the request sends exactly the values that were
            // validated.
            var email = _editEmail.Text;
            var username = _editUsername.Text;
            var password = _editPassword.Text;

            await WithProgress(async () =>
            {
                // A null result counts as failure: nothing is stored and the dialog stays open.
                if (await Container.Instance.Resolve<ServiceClient>().Signup(email, username, password) != null)
                {
                    // Store the information temporarily
                    this.Resolve<ISettingsManager>().SetObject(RegisterData.Key, new RegisterData()
                    {
                        Username = username,
                        Password = password
                    });

                    // The await can finish after the fragment has left its activity, so the alert
                    // is shown only while it is still attached and not being removed.
                    if (Activity != null && !Activity.IsFinishing && !IsDetached && !IsRemoving)
                    {
                        ShowAlert(GetString(Resource.String.registrationCompleted),
                                  GetString(Resource.String.registrationCompletedMessage));
                    }

                    // Allowing state loss lets the dismiss go through even if the activity saved
                    // its state during the await.
                    DismissAllowingStateLoss();
                }
                return true;
            });
        }

        /// <summary>
        /// Unhook the handlers before disposing, so the views no longer call back into this
        /// fragment.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_editEmail != null)
                {
                    _editEmail.Dispose();
                    _editEmail = null;
                }

                if (_editUsername != null)
                {
                    _editUsername.Dispose();
                    _editUsername = null;
                }

                if (_editPassword != null)
                {
                    _editPassword.Dispose();
                    _editPassword = null;
                }

                if (_txtThermsOfService != null)
                {
                    _txtThermsOfService.ButtonClicked -= ThermsOfServiceClick;
                    _txtThermsOfService.Dispose();
                    _txtThermsOfService = null;
                }

                if (_btnJoin != null)
                {
                    _btnJoin.Click -= DoRegistration;
                    _btnJoin.Dispose();
                    _btnJoin = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
