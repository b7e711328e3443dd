// Stand-in for Android.App: the application object, activities and dialogs. Dialogs that are
// shown are kept in Dialog.Open for the host (or a test) to read and press.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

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
    }

    public enum ToastDuration { }

    /// <summary>A dialog window; shown dialogs stay in Open until dismissed.</summary>
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        public static readonly List<Dialog> Open = new List<Dialog>();

        public Dialog(Context context) { Context = context; }
        public Dialog(Context context, int theme) : this(context) { }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public string TitleText { get; protected set; }
        public bool Cancelable { get; private set; } = true;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        public virtual void SetTitle(string title) => TitleText = title;
        public virtual void SetTitle(int resId) => TitleText = Context.GetString(resId);
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public bool RequestWindowFeature(int featureId) => true;

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            lock (Open) Open.Add(this);
            OnShown();
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShown() { }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Open) Open.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsShowing) return;
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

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
        public Android.Views.View CustomView { get; private set; }

        public void SetMessage(string message) => Message = message;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
            => Buttons[(DialogButtonType)whichButton] = (text, handler);

        /// <summary>Button labels, positive first.</summary>
        public IEnumerable<string> ButtonTexts => new[] { DialogButtonType.Positive, DialogButtonType.Neutral, DialogButtonType.Negative }
            .Where(Buttons.ContainsKey).Select(b => Buttons[b].text);

        /// <summary>Presses the button with this label, as a user would; true when there is one.</summary>
        public bool Press(string text)
        {
            foreach (var b in Buttons)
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
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetView(Android.Views.View view) => Step(d => d.CustomView = view);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons[DialogButtonType.Positive] = (text, handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons[DialogButtonType.Negative] = (text, handler));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.Buttons[DialogButtonType.Neutral] = (text, handler));
            public Builder SetPositiveButton(int resId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetString(resId), handler);
            public Builder SetNegativeButton(int resId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetString(resId), handler);
            public Builder SetNeutralButton(int resId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_context.GetString(resId), handler);
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
                => Step(d => { d.Items = items; d._itemHandler = handler; d._itemsDismiss = true; });
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
                => Step(d => { d.Items = items; d.CheckedItem = checkedItem; d._itemHandler = handler; });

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

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }
}
