/*
 * A general element with no drawing of its own. It is built empty, with a recorded frame, or
 * around an existing renderer, which is then used instead of creating a new one.
 */
using Zendelix.Renderers;
using Renderer = Zendelix.Renderers.Renderer;

using Drawing = System.Drawing;

namespace Zendelix.EngineElements
{
    class ElementWrapper : Element
    {
        public ElementWrapper()
        { 
        }

        public ElementWrapper(Drawing.RectangleF frame)
        {
            InitWithFrame(frame);
        }

        public ElementWrapper(Renderer view)
        {
            SetNativeView(view);
        }

        public override void Draw(Drawing.RectangleF rect = new Drawing.RectangleF())
        {
        }
    }
}
