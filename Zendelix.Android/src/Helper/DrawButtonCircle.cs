/*
 * A circular button for one string and fret that changes colour on touch and raises Pressed with
 * its string and fret when a touch ends. In Closed mode it draws an "x" and shows a pressed colour
 * only while held. In other modes each completed touch toggles IsSelected, whose setter recolours
 * the circle. Colour changes go through SetButtonState, which redraws.
 */
using System;
using Zendelix.Views;
using Zendelix.UI;
using Zendelix.Renderers;
using Renderer = Zendelix.Renderers.Renderer;
using Drawing = System.Drawing;
using Zendelix.EngineElements;
using Zendelix.Graphics;
using Zendelix.Helpers;


namespace Zendelix.Helper
{
    class DrawButtonCircle : Element
    {
        public delegate void DrawButtonCirclePressedEventHandler(object sender, DrawButtonCircleEventArgs e);
        public event DrawButtonCirclePressedEventHandler Pressed;

        public int InstrumentString { get { return _instrumentString; } set { _instrumentString = value;} }
        public int InstrumentFret { get { return _instrumentFret; } set { _instrumentFret = value;} }

        public StringMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                // Mode changes refresh the renderer, since Draw shows the x only in Closed mode.
                NativeView.Refresh();
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                SetButtonState(_isSelected);
            }
        }

        public new DrawButtonCircleRenderer NativeView
        {
            get
            {
                return (DrawButtonCircleRenderer)base.NativeView;
            }
        }

        /// <summary>
        /// Static and writable, so these colours are shared by all instances; changing one affects
        /// every button.
        /// </summary>
        internal static EngineColor ColorSelectedButton = new EngineColor(209, 88, 68, 255);
        internal static EngineColor ColorFill = new EngineColor(222, 222, 222, 255);
        internal static EngineColor ColorStroke = new EngineColor(102, 102, 102, 255);
        internal static EngineColor ColorPath = new EngineColor(208, 34, 158, 255);

        StringMode _mode;
        bool _isSelected;
        /// <summary>
        /// Set by OnTouchesBegan and cleared after handling, so an end or cancel without a matching
        /// start is ignored.
        /// </summary>
        bool _touchStarted;

        /// <summary>
        /// -1 until assigned, and Pressed reports whatever is set.
        /// </summary>
        int _instrumentString = -1;
        int _instrumentFret = -1;

        protected override Renderers.Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new DrawButtonCircleRenderer(Context, this, Frame);
            
            return new DrawButtonCircleRenderer(Context, this);
        }

        public DrawButtonCircle(StringMode mode)
        {
            _mode = mode;
            BackgroundColor = EngineColors.Clear;

            ColorText = ColorPath;
            ColorCircle = ColorFill;
            Text = string.Empty;
        }
           
        public string Text { get; set; }
        public EngineColor ColorText { get; set; }
        public EngineColor ColorCircle { get; set; }

        public override void Draw(Drawing.RectangleF rect)
        {
            // Other modes draw nothing through the adapter here.
            if (_mode == StringMode.Closed)
            {
                adapter.SetFillColor(ColorText, false);
                adapter.DrawText(Bounds, "x", true, true);
            }
        }

        public override void OnTouchesBegan(Drawing.PointF position)
        {
            _touchStarted = true;

            if (_mode == StringMode.Closed)
            {
                SetButtonState(true);
            }
        }

        public override void OnTouchesEnded(Drawing.PointF position)
        {
            HandleTapEnd();
        }

        public override void OnTouchesCanceled(Drawing.PointF position)
        {
            HandleTapEnd();
        }

        private void HandleTapEnd()
        {
			// Stops a second end or cancel for the same touch from firing Pressed twice.
			if (!_touchStarted)
				return;

			if (_mode == StringMode.Closed)
            {
                SetButtonState(false);
            }
            else
            {
                // Toggling through the property recolours the button via SetButtonState.
                IsSelected = !IsSelected;
            }

            if (Pressed != null)
            {
                Pressed(this, new DrawButtonCircleEventArgs(InstrumentString, InstrumentFret));
            }

			_touchStarted = false;
        }

        public void SetButtonState(bool pressed)
        {
            ColorText = ColorPath;
            // Text colour is reset each time; only the circle colour reflects the pressed state.
            ColorCircle = pressed ? ColorSelectedButton : ColorFill;

            Redraw();
        }

        public override void Dispose()
        {
            // Handlers are dropped before the renderer is released.
            Pressed = null;
            base.Dispose();
        }
    }

    public class DrawButtonCircleEventArgs : EventArgs
    {
        /// <summary>
        /// Copied from the button's InstrumentString and InstrumentFret, so -1 means the button had
        /// none set.
        /// </summary>
        public int String { get; set; }
        public int Fret { get; set; }

        public DrawButtonCircleEventArgs(int str, int fret)
        {
            String = str;
            Fret = fret;
        }
    }
}
