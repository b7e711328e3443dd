/*
 * A list container with no drawing of its own. The constructors set the context and optionally
 * record a frame before any renderer exists, so the renderer later built from NativeView uses
 * both.
 */
using System;
using Renderer = Zendelix.Renderers.Renderer;
using Drawing = System.Drawing;

namespace Zendelix.EngineElements
{
    class VerticalListElement : Element
    {
        public VerticalListElement()
        {
        }

        public VerticalListElement(Object context)
        {
            Context = context;
        }

        public VerticalListElement(Object context, Drawing.RectangleF frame)
        {
            Context = context;
            InitWithFrame(frame);
        }

        public override void Draw(Drawing.RectangleF rect = new Drawing.RectangleF())
        {
        }
    }
}
