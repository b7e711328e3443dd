/*
 * Wraps a single-line text field for short lyrics inside a RelativeLayout container sized to the
 * frame. The field takes at most 30 characters and offers a Done key, and this renderer listens
 * for that key to hide the soft keyboard. Text and Hint read and write the field directly, so they
 * work only between construction and Dispose.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Views;

namespace Zendelix.Renderers
{
    internal class LyricsInputRenderer : Renderer, TextView.IOnEditorActionListener
    {
        #region child views

        public RelativeLayout container;
        private EditText _textInput;

        #endregion

        public new ToolboxInput Element
        {
            get { return (ToolboxInput)this._element; }
            set { base.Element = value; }
        }

        public string Text
        {
            get { return this._textInput.Text; }
            set { this._textInput.Text = value; }
        }

        public string Hint
        {
            get { return this._textInput.Hint; }
            set { this._textInput.Hint = value; }
        }

        public LyricsInputRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public LyricsInputRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
            this.container = new RelativeLayout(this.Context);
            // Sized from the frame passed to the constructor. With the two-argument constructor
            // that frame is empty, so the container starts at 0 by 0.
            var containerLayoutParams = new RelativeLayout.LayoutParams((int)this._frame.Width, (int)this._frame.Height);
            this.container.LayoutParameters = containerLayoutParams;

            this._textInput = new EditText(this.Context);
            this._textInput.SetBackgroundColor(Android.Graphics.Color.Transparent);
            this._textInput.SetTextColor(Android.Graphics.Color.Black);
            // The size is converted to pixels here and set with the Px unit, so the converted
            // value is used as it is.
            this._textInput.SetTextSize(ComplexUnitType.Px, ScreenHelper.SpToPx(20));
            this._textInput.SetPadding(10, 0, 0, 0);
            this._textInput.SetSingleLine();
            // The length filter caps what the user enters at 30 characters.
            this._textInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(30) });
            this._textInput.ImeOptions = ImeAction.Done;
            // Registers this renderer so that OnEditorAction receives the Done action.
            this._textInput.SetOnEditorActionListener(this);

            // Stretches the field across the container's width and centers it vertically.
            var titleLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            titleLayoutParams.AddRule(LayoutRules.AlignParentLeft);
            titleLayoutParams.AddRule(LayoutRules.CenterVertical);
            this._textInput.LayoutParameters = titleLayoutParams;

            this.container.AddView(this._textInput);

            this.AddView(container);
        }

        public LyricsInputRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            this.container.Layout(0, 0, (int)this._frame.Width, (int)this._frame.Height);
        }

        /// <summary>
        /// Returning true for Done marks the action as consumed, so no default handling follows.
        /// Any other action returns false and keeps its default behavior.
        /// </summary>
        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            var isHandled = false;

            if (actionId == ImeAction.Done)
            {
                this.DismissKeyboard();

                isHandled = true;
            }

            return isHandled;
        }

        public void DismissKeyboard()
        {
            // Hides the soft keyboard of the text field's window, so the field must still exist
            // when this is called.
            var manager = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
            manager.HideSoftInputFromWindow(this._textInput.WindowToken, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release.
                this.container.RemoveAllViews();

                // Children are detached from the container before the field is disposed. The
                // container is detached from this view before it is disposed.
                this._textInput.Dispose();
                this._textInput = null;

                this.RemoveAllViews();

                this.container.Dispose();
                this.container = null;
            }

            base.Dispose(disposing);
        }
    }
}
