/*
 * Abstract base that pairs chord-editor elements with a ChordsEditorRenderer. It offers
 * OnParentScrolled, a no-op hook that subclasses override when the containing view scrolls,
 * passing the isAutoScroll flag through.
 */
using Zendelix.Enums;
using Zendelix.Renderers;
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.UI;
using Drawing = System.Drawing;

namespace Zendelix.EngineElements
{
    abstract class ChordsEditorElement : Element
    {
        internal new ChordsEditorRenderer NativeView
        {
            get
            {
                return (ChordsEditorRenderer)base.NativeView;
            }
        }

        protected override Renderers.Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new ChordsEditorRenderer(Context, this, Frame);

            return new ChordsEditorRenderer(Context, this);
        }

        public virtual void OnParentScrolled(bool isAutoScroll)
        {
        }
    }
}
