/*
 * Static helpers for dialogs: a single-choice list, an alert with one OK button, a yes/no
 * confirmation, and a share dialog with four network icons. It can also size an activity's window
 * so it looks like a centred dialog, using the frame that GetDialogFrame computes. GetShareDialog
 * returns its dialog unshown, while AreYouSureDialog shows its own unless showInstantly is false.
 */
using System;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using Zendelix.Services;
using DialogClickEventArgs = Android.Content.DialogClickEventArgs;
using Android.Support.V7.App;
using Zendelix.Dto;
using Zendelix.Extensions;

namespace Zendelix.Helpers
{
    public static class DialogHelper
    {
        public static void ShowSingleChoiseDialog(Context context, IListAdapter adapter, EventHandler<DialogClickEventArgs> selectedHandler, EventHandler dismissHandler, string title = null, int selectedIndex = -1){
            // A selectedIndex of -1 leaves no item checked, and a null title becomes empty. The
            // dismiss handler is attached before Show so it sees every dismissal.
            Android.App.AlertDialog.Builder b = new Android.App.AlertDialog.Builder(context);
            b.SetTitle(title ?? string.Empty);
            b.SetSingleChoiceItems(adapter, selectedIndex, selectedHandler);
            Android.App.AlertDialog d = b.Create();
            d.DismissEvent += dismissHandler;
            d.Show();
        }

        public static void StyleActivityAsDialog(Android.App.Activity activity){
            // The window dims what lies behind it at half strength and takes the frame's width and
            // height; the frame's x and y are not applied.
            activity.Window.SetFlags(Android.Views.WindowManagerFlags.DimBehind, Android.Views.WindowManagerFlags.DimBehind);
            Android.Views.WindowManagerLayoutParams layoutParams = activity.Window.Attributes;
            var rect = GetDialogFrame (activity);
            layoutParams.Height = (int)rect.Height;
            layoutParams.Width = (int)rect.Width;

            
            layoutParams.Alpha = 1;
            layoutParams.DimAmount = 0.5f;

            activity.Window.Attributes = layoutParams;
        }

        public static System.Drawing.RectangleF GetDialogFrame (Android.App.Activity activity){
            Android.Graphics.Point size = new Android.Graphics.Point();
            activity.Window.WindowManager.DefaultDisplay.GetSize(size);
            float width = size.X;
            float height = size.Y;
            // Portrait screens get 80% width by 60% height; all others, including square ones, get
            // 50% by 70%. For example, 1080x1920 gives 864x1152 at (108, 384), and 1920x1080 gives
            // 960x756 at (480, 162).
            if (height > width) {
                height *= 0.6f;
                width *= 0.8f;
            } else {
                height *= 0.7f;
                width *= 0.5f;
            }

            float x = (size.X - width) * 0.5f;
            float y = (size.Y - height) * 0.5f;
            return new System.Drawing.RectangleF(new System.Drawing.PointF(x, y), new System.Drawing.SizeF(width, height));
        }

        public static void ShowAlert(Context context, string title, string message)
        {
            // The OK button's handler is empty, so clicking it only closes the alert.
            new Android.App.AlertDialog.Builder(context).SetTitle(title).SetMessage(message).SetNeutralButton(Android.Resource.String.Ok, delegate(object s, DialogClickEventArgs ev) { }).SetIcon(Android.Resource.Drawable.IcDialogAlert).Show();
        }

        public static Android.App.AlertDialog AreYouSureDialog(Context context, EventHandler<DialogClickEventArgs> handler, EventHandler<DialogClickEventArgs> noHandler = null, int? messageId = null, int? yesBtnId = null, int? noBtnId = null, bool highlightYes=false, bool showInstantly=true) {
            // The message and button labels fall back to are_you_sure, yes and no when no resource
            // id is given. A null noHandler still yields a No button.
            var alert = new Android.App.AlertDialog.Builder(context).SetIcon(Android.Resource.Drawable.IcDialogAlert)
                .SetMessage(messageId ?? Resource.String.are_you_sure)
                .SetPositiveButton(yesBtnId ?? Resource.String.yes, handler)
                .SetNegativeButton(noBtnId ?? Resource.String.no, noHandler)
                .Create();
            // With showInstantly false the dialog is created but not shown, so the caller must
            // call Show.
            if(showInstantly)
                alert.Show();
            return alert;
        }

        public static Android.Support.V7.App.AlertDialog GetShareDialog (Android.App.Activity context, EventHandler<DialogClickEventArgs> shareHandler, EventHandler<DialogClickEventArgs> noHandler = null){
            // Icons are drawn at 1.5 times the button_size dimension, in pixels.
            float imageSize = context.Resources.GetDimension (Resource.Dimension.button_size) * 1.5f;

            var view = context.LayoutInflater.Inflate (Resource.Layout.share_layout, null);
            // The OK button is wired to noHandler, not shareHandler.
            var alert = new Android.Support.V7.App.AlertDialog.Builder (context).SetTitle (Resource.String.share)
                .SetView (view)
                .SetPositiveButton (Resource.String.ok, noHandler).Create();

            // All four icons call ShareClick with the same handler and arguments, so the handler
            // cannot tell which icon was tapped.
            var img = view.FindViewById<ImageView> (Resource.Id.imgFacebook);
            img.Click += (sender, e) => ShareClick (shareHandler);
            img.SetImageDrawable (Graphics.Elements.Facebook (imageSize, context.Resources.GetColor (Resource.Color.facebook)));

            var imgGoogle = view.FindViewById<ImageView> (Resource.Id.imgGoogle);
            imgGoogle.SetImageDrawable (Graphics.Elements.Google (imageSize, context.Resources.GetColor (Resource.Color.google)));
            imgGoogle.Click += (sender, e) =>  ShareClick (shareHandler);

            // This view is looked up by imgTwitter and drawn with the Twitter icon.
            var imgInsta = view.FindViewById<ImageView> (Resource.Id.imgTwitter);
            imgInsta.Click += (sender, e) => ShareClick (shareHandler);
            imgInsta.SetImageDrawable (Graphics.Elements.Twitter (imageSize, context.Resources.GetColor (Resource.Color.twitter)));

            var imgMore = view.FindViewById<ImageButton> (Resource.Id.imgMore);
            imgMore.Click += (sender, e) => ShareClick (shareHandler);
            imgMore.SetImageDrawable (Graphics.Elements.More (imageSize, Android.Graphics.Color.Gray));

            return alert;
        }

        /// <summary>
        /// Does nothing when no share handler was given; otherwise it calls the handler with a null
        /// sender and a which value of 1.
        /// </summary>
        private static void ShareClick (EventHandler<DialogClickEventArgs> shareHandler){
            if (shareHandler != null) {
                shareHandler (null, new DialogClickEventArgs (1));
            }
        }
    }
}
