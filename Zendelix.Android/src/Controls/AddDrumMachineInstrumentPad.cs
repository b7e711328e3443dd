/*
 * A drum-machine pad that only reports taps. It reuses the pad base with its background colour,
 * keeps the label in the field, and invokes the supplied callback whenever a touch ends or is
 * cancelled.
 */
using System;
using Renderer = Zendelix.Renderers.Renderer;
using Drawing = System.Drawing;
using Zendelix.EngineElements;
using Zendelix.Helpers;

namespace Zendelix.Controls
{
    class AddDrumMachineInstrumentPad : DrumMachineInstrumentPadElement
    {
        private Action _tapped;

        public AddDrumMachineInstrumentPad(string text, Action tapped,Drawing.RectangleF frame)
                : base(frame)
        {
            BackgroundColor = ipBackgroundColor;
            _tapped = tapped;
            // Assigned to the field rather than to Text, so the renderer is not created here;
            // Text's setter would push the label to NativeView.
            _text = text;
        }

        public override void OnTouchesBegan(Drawing.PointF position)
        {
            base.OnTouchesBegan(position);
        }

        public override void OnTouchesEnded(Drawing.PointF position)
        {
            _tapped?.Invoke();
        }

        public override void OnTouchesCanceled(Drawing.PointF position)
        {
            _tapped?.Invoke();
        }
    }
}
