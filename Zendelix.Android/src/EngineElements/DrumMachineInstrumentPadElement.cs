/*
 * Base pad for the drum-machine editor. It keeps the label, UI mode and highlight flag, defines
 * the pad colours and title font size, and forwards label and highlight changes to a
 * DrumMachineInstrumentPadRenderer. The constructor only records the frame; the renderer is built
 * the first time NativeView is touched, using that frame. Draw is empty.
 */
using Zendelix.Enums;
using Zendelix.UI;
using Zendelix.Helpers;
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.Renderers;
using Drawing = System.Drawing;

namespace Zendelix.EngineElements
{
    class DrumMachineInstrumentPadElement : Element
    {
        protected string _text;
        protected EditorUIMode _uiMode;
        protected bool _isHighlighted;

        protected EngineColor ipBackgroundColor = new EngineColor(244, 243, 238, 255);
        protected EngineColor ipBorderColor = new EngineColor(222, 221, 217, 255);
        protected EngineColor ipHighlightedBorderColor = new EngineColor(60, 60, 60, 255);

        public readonly EngineColor ipTextColor = new EngineColor(127, 124, 131, 255);
        public readonly EngineColor ipHighlightedTextColor = new EngineColor(60, 60, 60, 255);

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // The assignment expression stores the value and passes it on in one step, keeping
                // field and renderer in step. Reading NativeView here creates the renderer if it
                // does not exist yet.
                NativeView.SetText(_text = value);
            }
        }

        public EditorUIMode UIMode
        {
            get
            {
                return _uiMode;
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                NativeView.SetHiglighted(_isHighlighted = value);
            }
        }

        public float TitleFontSize
        {
            get
            {
                // Scaled from sp to pixels: 9 sp on phones, 14 sp otherwise.
                return ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 9f : 14f);
            }
        }

        public new DrumMachineInstrumentPadRenderer NativeView
        {
            get
            {
                return (DrumMachineInstrumentPadRenderer)base.NativeView;
            }
        }

        protected override Renderers.Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new DrumMachineInstrumentPadRenderer(Context, this, Frame);

            return new DrumMachineInstrumentPadRenderer(Context, this);
        }

        public DrumMachineInstrumentPadElement(Drawing.RectangleF frame)
        {
            InitWithFrame(frame);
        }

        public override void Draw(Drawing.RectangleF rect = new Drawing.RectangleF())
        {
        }
    }
}
