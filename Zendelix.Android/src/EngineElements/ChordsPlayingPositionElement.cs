/*
 * Abstract base that only ties an element to a ChordsPlayingPositionRenderer. NativeView returns
 * the renderer typed, and it is created with the frame when a size is already set, otherwise
 * without one.
 */
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.Renderers;


namespace Zendelix.EngineElements
{
    abstract class ChordsPlayingPositionElement : Element
    {
        public new ChordsPlayingPositionRenderer NativeView
        {
            get
            {
                return (ChordsPlayingPositionRenderer)base.NativeView;
            }
        }

        protected override Renderers.Renderer NewNativeView()
        {
            if (Size != System.Drawing.SizeF.Empty)
                return new ChordsPlayingPositionRenderer(Context, this, Frame);

            return new ChordsPlayingPositionRenderer(Context, this);
        }
    }
}
