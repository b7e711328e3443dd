/*
 * A selection switch whose state lives in its ScalesModeRenderer. Subscribing to SelectionChanged
 * and reading IsSelected both go straight to the renderer, which is built lazily the first time
 * NativeView is accessed. The element itself paints nothing.
 */
using Zendelix.EngineElements;
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.Renderers;
using Drawing = System.Drawing;

namespace Zendelix.Controls
{
    class ScalesModeSwitch : Element
    {
        public delegate void SelectedChangedHandler(bool isSelected);
        public event SelectedChangedHandler SelectionChanged
        {
            add
            {
                // Touching NativeView here creates the renderer if it does not exist yet. Context
                // and the frame should therefore already be set, as the constructor does.
                NativeView.SelectionChanged += value;
            }
            remove
            {
                NativeView.SelectionChanged -= value;
            }
        }

        public new ScalesModeRenderer NativeView
        {
            get
            {
                return (ScalesModeRenderer)base.NativeView;
            }
        }

        protected override Renderers.Renderer NewNativeView()
        {
            // An empty size means no frame was recorded, so the renderer is built without one.
            if (Size != Drawing.SizeF.Empty)
                return new ScalesModeRenderer(Context, this, Frame);

            return new ScalesModeRenderer(Context, this);
        }

        public bool IsSelected
        {
            get
            {
                return NativeView.GetIsSelected();
            }
        }

        public string Text { get; set; }

        public ScalesModeSwitch(Drawing.RectangleF frame, string text, object context = null)
        {
            Context = context;
            InitWithFrame(frame);
            Text = text;
        }

        public override void Draw(Drawing.RectangleF rect = default(Drawing.RectangleF))
        {
        }
    }
}
