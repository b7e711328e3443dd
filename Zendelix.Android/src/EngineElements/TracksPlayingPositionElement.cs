/*
 * An element with no drawing of its own: Draw is empty, and the TracksPlayingPositionRenderer it
 * creates does the visual work.
 */
using System.Drawing;
using Zendelix.Renderers;
namespace Zendelix.EngineElements
{
    class TracksPlayingPositionElement : Element
    {
        public TracksPlayingPositionElement()
        {
        }

        /// <summary>
        /// Hides the base property behind a cast, which throws InvalidCastException if the renderer
        /// is of another type.
        /// </summary>
        public new TracksPlayingPositionRenderer NativeView => (TracksPlayingPositionRenderer)base.NativeView;

        protected override Renderer NewNativeView()
        {
            // The frame is passed only when a size is set.
            if (this.Size != SizeF.Empty)
                return new TracksPlayingPositionRenderer(this.Context, this, this.Frame);
            else
                return new TracksPlayingPositionRenderer(this.Context, this);
        }

        public override void Draw(RectangleF rect = new RectangleF())
        {
        }
    }
}
