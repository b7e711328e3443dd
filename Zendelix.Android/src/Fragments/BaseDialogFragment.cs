using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

using Zendelix.Services;

namespace Zendelix.Fragments
{
    public class BaseDialogFragment : Android.Support.V4.App.DialogFragment
    {
        protected View _mainContent;
        protected View _loadingLayout;
        protected int _mainContentHeight;
        protected int _mainContentWidth;

        public BaseDialogFragment()
            : base()
        { }

        public BaseDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        { }

        public T Resolve<T>()
        {
            return Container.Instance.Resolve<T>();
        }

        /// <summary>
        /// Directory to find text by key
        /// </summary>
        public string GetString(string key)
        {
            return Resolve<ILocalization>().GetString(key.ToLower());
        }

        /// <summary>
        /// Shows the alert.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        public AlertDialog ShowAlert(string title, string message)
        {
            // An alert is shown only while attached to a live activity. Otherwise null is
            // returned, so callers must handle null.
            if ((Activity != null) && (!Activity.IsFinishing) && (!IsDetached) && (!IsRemoving))
            {
                var aD = new AlertDialog.Builder(Activity)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetNeutralButton(Android.Resource.String.Ok, (s, ev) => { })
                    .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                    .Show();

                return aD;
            }

            return null;
        }

        /// <summary>
        /// Method is responsible for loading layout init and dynamic pull it to childs.
        /// </summary>
        /// <param name="inflater">LayoutInflater.</param>
        /// <param name="mainContainer">ViewGroup mainContainer.</param>
        protected void AddLoadingLayout(LayoutInflater inflater, ViewGroup mainContainer)
        {
            // The container must hold exactly one child, the main content. The loading overlay
            // becomes a second sibling. Any other child count throws.
            if ((mainContainer != null) && (mainContainer.ChildCount == 1))
            {
                // сохраняем указатель на единственный контрол контейнера
                _mainContent = mainContainer.GetChildAt(0);

                _loadingLayout = inflater.Inflate(Resource.Layout.LoadingLayout, null);
                _loadingLayout.Visibility = Android.Views.ViewStates.Gone;

                // добавляем вторым контрол
                mainContainer.AddView(_loadingLayout);

                // подключаем слушателя чтобы контрол загрузки имел тоже рамер что и основной
                mainContainer.ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListener(this));
            }
            else
                throw new Exception("Only one child allowed in main container");
        }

        /// <summary>
        /// Method is responsible for block content return loading layout.
        /// </summary>
        /// <param name="t">Delegate for found/initiailize services etc. function async.</param>
        protected virtual async Task<bool> WithProgress(Func<Task<bool>> t)
        {
            // Requires AddLoadingLayout first. The overlay takes the last recorded content size
            // and replaces the content until t completes or throws.
            if ((_mainContent != null) && (_loadingLayout != null))
            {
                try
                {
                    // The sizes stay 0 until a global layout has measured non-zero content. An
                    // early call gives the overlay a 0x0 size.
                    _loadingLayout.LayoutParameters.Height = _mainContentHeight;
                    _loadingLayout.LayoutParameters.Width = _mainContentWidth;
                    _loadingLayout.Visibility = Android.Views.ViewStates.Visible;
                    _mainContent.Visibility = Android.Views.ViewStates.Gone;

                    return await t();
                }
                finally
                {
                    // вернуть сначала свой контрол (основной, который был)
                    if ((_loadingLayout != null) && (_mainContent != null))
                    {
                        _loadingLayout.Visibility = Android.Views.ViewStates.Gone;
                        _mainContent.Visibility = Android.Views.ViewStates.Visible;
                    }
                }
            }
            else
                throw new Exception("You need to add a loading layout first");
        }

        /// <summary>
        /// This class for listen change loading layout. If loading layout was loaded need initialized var _mainContentHeight with current layout height.
        /// </summary>
        private class LayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            private BaseDialogFragment _mainFragment;

            public LayoutListener(BaseDialogFragment mainFragment)
            {
                _mainFragment = mainFragment;
            }

            /// <summary>
            /// Runs on every layout pass of the container. A zero height keeps the last known size,
            /// so the hidden content, measured as 0, does not wipe it.
            /// </summary>
            public void OnGlobalLayout()
            {
                // запоминаем высоту 
                int height = _mainFragment._mainContent.Height;
                int width = _mainFragment._mainContent.Width;

                if (height != 0)
                    _mainFragment._mainContentHeight = height;

                if (height != 0)
                    _mainFragment._mainContentWidth = width;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (_mainContent != null)
            {
                _mainContent.Dispose();
                _mainContent = null;
            }

            if (_loadingLayout != null)
            {
                _loadingLayout.Dispose();
                _loadingLayout = null;
            }
        }

        public void OpenUrl(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            StartActivity(intent);
        }
    }
}
