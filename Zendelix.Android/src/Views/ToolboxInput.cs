/*
 * Element backed by a LyricsInputRenderer: Text and Hint read and write the native view, and
 * keyboard changes reported through KeyboardToggled are recorded and passed on to
 * KeyboardStateChanged. Draw paints nothing, leaving rendering to the native view.
 */
using System;
using System.Drawing;

using Android.Graphics;

using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Renderers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;

namespace Zendelix.Views
{
    class ToolboxInput : Element
    {
        public const uint maxChars = 30;
        public string Text { get => NativeView.Text; set => NativeView.Text = value; }
        public string Hint { get => NativeView.Hint; set => NativeView.Hint = value; }

        public Action<bool> KeyboardStateChanged { get; set; }
        public bool IsKeyboardActive { get; set; }

        public new LyricsInputRenderer NativeView => (LyricsInputRenderer)base.NativeView;

        protected override Renderer NewNativeView()
        {
            if (Size != SizeF.Empty)
            {
                return new LyricsInputRenderer(Context, this, Frame);
            }
            return new LyricsInputRenderer(Context, this);
        }

        public ToolboxInput(RectangleF frame, string hint, object context)
        {
            Context = context;
            InitWithFrame(frame);

            // Set after InitWithFrame, since the Hint setter writes to NativeView.
            Hint = hint;
        }

        public void KeyboardToggled(bool isActive)
        {
            // The flag is updated before the callback runs, so a handler sees the new state.
            IsKeyboardActive = isActive;
            if (KeyboardStateChanged != null)
            {
                KeyboardStateChanged(isActive);
            }
        }

        public void DismissKeyboard()
        {
            NativeView.DismissKeyboard();
        }

        public override void Draw(RectangleF rect = default(RectangleF))
        {

        }

        public override void Dispose()
        {
            // The callback is dropped before base disposal, so the subscriber is no longer
            // referenced.
            KeyboardStateChanged = null;
            base.Dispose();
        }
    }
}
