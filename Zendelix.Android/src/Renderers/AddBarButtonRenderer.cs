/*
 * Draws one tinted add icon as a transparent ImageButton that fills the renderer's frame, and
 * turns a finished touch on it into a call to the element's Pressed callback. The frame
 * constructor builds and subscribes the button, every layout pass stretches it to the frame, and
 * Dispose unsubscribes and releases it.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Zendelix.Controls;
using Zendelix.EngineElements;
using Zendelix.Graphics;
using Zendelix.Helpers;

using Color = Android.Graphics.Color;

namespace Zendelix.Renderers
{
    internal class AddBarButtonRenderer : Renderer
    {
        private ImageButton _addButton;

        public new AddBarButton Element
        {
            get { return (AddBarButton) this._element; }
            set { base.Element = value; }
        }

        public AddBarButtonRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public AddBarButtonRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
            this._addButton = new ImageButton(this.Context);
            this._addButton.SetBackgroundColor(Color.Transparent);
            // The icon is sized at 80% of the frame height, so a 50-unit-high frame asks for a
            // 40-unit drawable, tinted with the element's AddButtonTintColor converted to an
            // Android color.
            this._addButton.SetImageDrawable(Elements.Add(this.Frame.Height * 0.8f, this.Element.AddButtonTintColor.ToAndroidColor()));
            this._addButton.Touch += this.AddbarTouched;

            this.AddView(this._addButton);
        }

        public AddBarButtonRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // The button is placed in this view's own coordinates from 0,0, so it covers the whole
            // frame wherever the renderer sits in its parent.
            this._addButton.Layout(0, 0, (int)this._frame.Width, (int)this._frame.Height);
        }

        private void AddbarTouched(object sender, View.TouchEventArgs e)
        {
            if (this.Element.Pressed != null)
            {
                // Only the Up action fires Pressed, so one tap produces one call. Down and Move
                // pass through without effect, and nothing happens when no callback is set.
                if (e.Event.Action == MotionEventActions.Up) this.Element.Pressed();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The guard lets a second Dispose, or the disposal of an instance made through the
                // Java reference constructor, skip the missing button.
                if (this._addButton != null)
                {
                    this.RemoveAllViews();

                    // The handler is removed before the button is disposed, so the button no
                    // longer calls into this renderer.
                    this._addButton.Touch -= this.AddbarTouched;
                    this._addButton.Dispose();
                    this._addButton = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
