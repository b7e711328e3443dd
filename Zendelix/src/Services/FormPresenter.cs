/*
 * Shows Android UI for callers: confirmation dialogs, a loading dialog around asynchronous work,
 * choice lists, activity launches, toasts and dialog fragments. Each method takes an optional
 * Context and falls back to _workspace.Context when none is given, so the workspace must hold a
 * usable context first. Button labels and options are shown as passed in, while WithProgress and
 * ShowToast look up their text through _localization.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using Zendelix.Engine;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;

namespace Zendelix.Services
{
    public class FormPresenter : IFormPresenter
    {
        private ILocalization _localization;
        private Workspace _workspace;

        public FormPresenter(Workspace workspace, ILocalization localization)
        {
            _localization = localization;
            _workspace = workspace;
        }
        
        /// <summary>
        /// Reports the tapped button as an index: 1 for the positive secondButton, 0 for
        /// buttonCancel. A non-empty thirdButton throws NotSupportedException before any dialog is
        /// built. This overload uses the platform AlertDialog, while the overload taking Context
        /// first uses the support-library one.
        /// </summary>
        public virtual void ShowYesNoDialog(string title, string question, string buttonCancel, string secondButton, string thirdButton,
            Action<int> buttonTapped, Context context = null)
        {
            if (!string.IsNullOrEmpty(thirdButton))
                throw new NotSupportedException();
            new global::Android.App.AlertDialog.Builder(context ?? _workspace.Context)
                .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                .SetMessage(question)
                .SetPositiveButton(secondButton, (o, e) => { buttonTapped(1); })
                .SetNegativeButton(buttonCancel, (o, e) => { buttonTapped(0); })
                .Show();
        }

        /// <summary>
        /// Shows an indeterminate loading dialog, then awaits the task. A failure is logged and
        /// rethrown unchanged. The finally block dismisses and disposes the dialog on both success
        /// and failure, so it does not outlive t.
        /// </summary>
        public virtual async System.Threading.Tasks.Task WithProgress(Func<System.Threading.Tasks.Task> t, Context context = null, int delay = 300)
        {
            var loadingDialog = ProgressDialog.Show(context ?? _workspace.Context, "", _localization.GetString("loading")  , true);

            try
            {
                await t();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }
            finally
            {
                loadingDialog.Dismiss();
                loadingDialog.Dispose();
            }
        }
        public virtual void ShowSingleChoiceDialog(string[] options, EventHandler<DialogClickEventArgs> selectedHandler, Context context = null, string title = null, int selectedIndex = -1)
        {
            // Rewraps each click so selectedHandler receives a new args object carrying only
            // e.Which, the index of the tapped option.
            EventHandler <Android.Content.DialogClickEventArgs> handlerTranslation =
                (o, e) => selectedHandler(o, new DialogClickEventArgs(e.Which));

            var builder = new global::Android.App.AlertDialog.Builder(context ?? _workspace.Context);

            // A selectedIndex above -1 shows a radio list with that item checked; -1 or lower
            // shows a plain item list. A null title becomes an empty string in both branches.
            if (selectedIndex > -1)
            {
                builder.SetTitle(title ?? string.Empty)
                    .SetSingleChoiceItems(options, selectedIndex, handlerTranslation);
            }
            else
            {
                builder.SetTitle(title ?? string.Empty)
                    .SetItems(options, handlerTranslation);
            }
            builder.Create().Show();
        }

        /// <summary>
        /// NoAnimation is added to whatever flags the intent already has. The intent is disposed in
        /// the finally block even if StartActivity throws, so callers must not reuse it afterwards.
        /// </summary>
        public virtual void ShowForm(Intent intent, bool isInCurrentStack, Context context = null)
        {
            if (context == null)
                context = _workspace.Context;

            try
            {
                intent.AddFlags(ActivityFlags.NoAnimation);
                context.StartActivity(intent);
            }
            finally
            {
                intent.Dispose();
            }
        }

        /// <summary>
        /// The context, given or taken from the workspace, must be an Activity, or the cast throws
        /// InvalidCastException. The result comes back with requestCode to that activity's
        /// OnActivityResult, and the intent is disposed afterwards as in ShowForm.
        /// </summary>
        public virtual void ShowFormForResult(Intent intent, int requestCode, Context context = null)
        {
            if (context == null)
                context = this._workspace.Context;

            try
            {
                intent.AddFlags(ActivityFlags.NoAnimation);
                ((Activity) context).StartActivityForResult(intent, requestCode);
            }
            finally
            {
                intent.Dispose();
            }
        }

        /// <summary>
        /// stringId is a localization key, not display text; it is resolved through _localization
        /// before the toast is shown.
        /// </summary>
        public virtual void ShowToast(string stringId, int duration, Context context = null)
        {
            if (context == null)
                context = _workspace.Context;
            Toast.MakeText(context, _localization.GetString(stringId), ToastLength.Long).Show();
        }


        public virtual void ShowYesNoDialog(Context context, string title, string question, string buttonCancel, string secondButton, string thirdButton,
            Action<int> buttonTapped)
        {
            if (!string.IsNullOrEmpty(thirdButton))
                throw new NotSupportedException();
            new global::Android.Support.V7.App.AlertDialog.Builder(context ?? _workspace.Context)
                .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                .SetMessage(question)
                .SetPositiveButton(secondButton, (o, e) => { buttonTapped(1); })
                .SetNegativeButton(buttonCancel, (o, e) => { buttonTapped(0); })
                .Show();
        }

        /// <summary>
        /// The context must be a FragmentActivity, otherwise NotImplementedException is thrown.
        /// When the fragment implements IReactivateable and an attached fragment of the same
        /// runtime type or a subtype exists, that one gets OnReactivated and the new fragment is
        /// disposed, so no second copy appears. Otherwise the fragment is shown with container as
        /// its tag.
        /// </summary>
        public virtual void ShowPopup(global::Android.Support.V4.App.DialogFragment fragment, string container, Context context)
        {
            if (context == null)
                context = _workspace.Context;

            var fragmentManager = context as FragmentActivity;
            if (fragmentManager != null)
            {
                if (fragment is IReactivateable && fragmentManager.SupportFragmentManager.Fragments != null)
                {
                    var fragmentType = fragment.GetType();
                    var existant =
                        fragmentManager.SupportFragmentManager.Fragments.Where(f => fragmentType.IsInstanceOfType(f))
                            .FirstOrDefault() as IReactivateable;
                    if (existant != null)
                    {
                        existant.OnReactivated();
                        fragment.Dispose();
                    }
                    else
                    {
                        fragment.Show(fragmentManager.SupportFragmentManager, container);
                    }
                }
                else
                {
                    fragment.Show(fragmentManager.SupportFragmentManager, container);
                }
            }
            else
                throw new NotImplementedException();
        }
    }
}
