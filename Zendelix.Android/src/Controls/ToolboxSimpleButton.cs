/*
 * A plain icon button for the toolbox. It holds the normal and pressed drawables and a callback,
 * and ButtonTouched is the single path that runs that callback. Its renderer is created lazily
 * from NativeView, built with the frame when a size was set and without it otherwise.
 */
using System;
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.EngineElements;
using Zendelix.Renderers;
using Drawing = System.Drawing;
using Zendelix.Helpers;
using Android.Graphics.Drawables;

namespace Zendelix.Controls
{
    class ToolboxSimpleButton : Element
    {
        public const float IconSize = 24f;

        public Action ToolboxButtonTouched { get; set; }

        public Drawable Icon { get; set; }
        public Drawable IconPressed { get; set; }

        public new ToolboxSimpleButtonRenderer NativeView
        {
            get
            {
                return (ToolboxSimpleButtonRenderer)base.NativeView;
            }
        }

        protected override Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new ToolboxSimpleButtonRenderer(Context, this, Frame);

            return new ToolboxSimpleButtonRenderer(Context, this);
        }

        public ToolboxSimpleButton(Drawing.RectangleF frame, Drawable icon, Drawable iconPressed, object context = null)
        {
            Context = context;
            InitWithFrame(frame);
            Icon = icon;
            IconPressed = iconPressed;
        }

        public void ButtonTouched()
        {
            // Does nothing when no callback is assigned.
            ToolboxButtonTouched?.Invoke();
        }

        public override void Draw(Drawing.RectangleF rect)
        {
        }

        public override void Dispose()
        {
            // Clearing the callback first keeps the caller's action from being run or held after
            // disposal.
            ToolboxButtonTouched = null;
            base.Dispose();
        }
    }
}
