// Stand-in for Android.App: the application object and dialogs. Dialogs that are shown are kept
// in Dialog.Open for the host (or a test) to read and press.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        static Context _context;

        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base() { }

        /// <summary>The application context; a plain one until the host creates the app.</summary>
        public static Context Context
        {
            get => _context ?? (_context = new ContextWrapper());
            set => _context = value;
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        public partial interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            // Only Created, Started, Resumed and Destroyed reach the callback here, and Created
            // always gets a null bundle; unlike Android, Paused, Stopped and SaveInstanceState are
            // never called.
            ActivityManager.Lifecycle += (activity, state) =>
            {
                switch (state)
                {
                    case LifecycleState.Created: callback.OnActivityCreated(activity, null); break;
                    case LifecycleState.Started: callback.OnActivityStarted(activity); break;
                    case LifecycleState.Resumed: callback.OnActivityResumed(activity); break;
                    case LifecycleState.Destroyed: callback.OnActivityDestroyed(activity); break;
                }
            };
        }

        /// <summary>
        /// The body is empty in this stub, so a registered callback keeps firing, unlike Android,
        /// which removes it.
        /// </summary>
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { }
    }

    /// <summary>A dialog window; shown dialogs stay in Open until dismissed.</summary>
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        public static readonly List<Dialog> Open = new List<Dialog>();

        public Dialog(Context context) { Context = context; }
        public Dialog(Context context, int theme) : this(context) { }
        protected Dialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { Context = ActivityManager.Current; }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public string TitleText { get; protected set; }
        public bool Cancelable { get; private set; } = true;
        Window _window;
        public Window Window => _window ?? (_window = new Window(Context));
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public Activity OwnerActivity { get; set; }
        IDialogInterfaceOnDismissListener _dismissListener;
        IDialogInterfaceOnCancelListener _cancelListener;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        public virtual void SetTitle(string title) => TitleText = title;
        public virtual void SetTitle(int resId) => TitleText = Context.GetString(resId);
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// The flag is ignored in this stub; Android would cancel the dialog on a touch outside it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public bool RequestWindowFeature(int featureId) => true;
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

        public void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            // The view is taken from its old parent here, unlike Android, where adding a view that
            // already has a parent throws IllegalStateException.
            if (view.Parent is ViewGroup p) p.RemoveView(view);
            Window.DecorView.AddView(view);
        }

        public void SetContentView(int layoutResID)
        {
            Window.DecorView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.DecorView, true);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            lock (Open) Open.Add(this);
            OnShown();
            var decor = Window.DecorView;
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            decor.Measure(MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, MeasureSpecMode.AtMost));
            decor.Layout(0, 0, decor.MeasuredWidth, decor.MeasuredHeight);
            decor.DispatchAttached(true);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShown() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Open) Open.Remove(this);
            Window.DecorView.DispatchAttached(false);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            // Both dismiss handlers run at once in this stub, inside Dismiss, unlike Android,
            // which posts the dismiss message to run later.
            _dismissListener?.OnDismiss(this);
        }

        public virtual void Cancel()
        {
            if (!IsShowing) return;
            CancelEvent?.Invoke(this, EventArgs.Empty);
            _cancelListener?.OnCancel(this);
            Dismiss();
        }

        /// <summary>The back key on an open dialog.</summary>
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        /// <summary>
        /// Hide dismisses here, removing the dialog from Open and firing the dismiss handlers,
        /// unlike Android, where hide only hides the window and the dialog can be shown again.
        /// </summary>
        public void Hide() => Dismiss();
    }

    /// <summary>An alert: title, message, up to three buttons, or a list of items.</summary>
    public partial class AlertDialog : Dialog
    {
        internal readonly Dictionary<DialogButtonType, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons =
            new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public string[] Items { get; private set; }
        public int CheckedItem { get; private set; } = -1;
        EventHandler<DialogClickEventArgs> _itemHandler;
        bool _itemsDismiss;
        public View CustomView { get; private set; }

        public void SetMessage(string message) => Message = message;
        public void SetView(View view) { CustomView = view; SetContentView(view); }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
            => Buttons[(DialogButtonType)whichButton] = (text, handler);

        /// <summary>The old single-button call: it sets the positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);

        /// <summary>
        /// A new Button holding only the label is made on each call in this stub, unlike Android,
        /// which returns the dialog's own button; changes to it never reach the dialog.
        /// </summary>
        public Android.Widget.Button GetButton(int whichButton)
            => Buttons.TryGetValue((DialogButtonType)whichButton, out var b) ? new Android.Widget.Button(Context) { Text = b.text } : null;

        /// <summary>Button labels, positive first.</summary>
        public IEnumerable<string> ButtonTexts => new[] { DialogButtonType.Positive, DialogButtonType.Neutral, DialogButtonType.Negative }
            .Where(Buttons.ContainsKey).Select(b => Buttons[b].text);

        /// <summary>Presses the button with this label, as a user would; true when there is one.</summary>
        public bool Press(string text)
        {
            foreach (var b in Buttons.ToList())
                if (string.Equals(b.Value.text, text, StringComparison.OrdinalIgnoreCase))
                {
                    b.Value.handler?.Invoke(this, new DialogClickEventArgs((int)b.Key));
                    Dismiss();
                    return true;
                }
            return false;
        }

        /// <summary>Taps list item N.</summary>
        public void ChooseItem(int index)
        {
            CheckedItem = index;
            _itemHandler?.Invoke(this, new DialogClickEventArgs(index));
            if (_itemsDismiss) Dismiss();
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly List<Action<AlertDialog>> _steps = new List<Action<AlertDialog>>();
            bool _cancelable = true;

            public Builder(Context context) { _context = context; }
            public Builder(Context context, int theme) : this(context) { }

            public Context Context => _context;

            Builder Step(Action<AlertDialog> step) { _steps.Add(step); return this; }

            public Builder SetTitle(string title) => Step(d => d.TitleText = title);
            public Builder SetTitle(int resId) => Step(d => d.TitleText = _context.GetString(resId));
            public Builder SetMessage(string message) => Step(d => d.Message = message);
            public Builder SetMessage(int resId) => Step(d => d.Message = _context.GetString(resId));
            /// <summary>
            /// The icon is ignored in this stub, unlike Android, which shows it beside the title;
            /// SetCustomTitle below is ignored the same way.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetView(View view) => Step(d => d.SetView(view));
            public Builder SetView(int layoutResId) => Step(d => d.SetView(LayoutInflater.From(_context).Inflate(layoutResId, null)));
            public Builder SetCustomTitle(View view) => this;
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => Step(d => d.SetOnDismissListener(listener));
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => Step(d => d.SetOnCancelListener(listener));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons[DialogButtonType.Positive] = (text, handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons[DialogButtonType.Negative] = (text, handler));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons[DialogButtonType.Neutral] = (text, handler));
            public Builder SetPositiveButton(int resId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetString(resId), handler);
            public Builder SetNegativeButton(int resId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetString(resId), handler);
            public Builder SetNeutralButton(int resId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_context.GetString(resId), handler);
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
                => Step(d => { d.Items = items; d._itemHandler = handler; d._itemsDismiss = true; });
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(_context.Resources.GetStringArray(itemsId), handler);
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
                => Step(d => { d.Items = items; d.CheckedItem = checkedItem; d._itemHandler = handler; });
            /// <summary>The items are the texts of the adapter's items.</summary>
            public Builder SetSingleChoiceItems(Android.Widget.IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
                => SetSingleChoiceItems(Enumerable.Range(0, adapter.Count).Select(i => adapter.GetItem(i)?.ToString()).ToArray(), checkedItem, handler);

            protected virtual AlertDialog NewDialog(Context context) => new AlertDialog(context);

            public AlertDialog Create()
            {
                var dialog = NewDialog(_context);
                foreach (var step in _steps) step(dialog);
                dialog.SetCancelable(_cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style is ignored in this stub; Android would switch between the spinner and the
        /// horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public int Progress { get; set; }
        public int Max { get; set; }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var dialog = Show(context, title, message, indeterminate);
            dialog.SetCancelable(cancelable);
            return dialog;
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }
}
