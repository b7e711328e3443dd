/*
 * An image button that toggles a selected state on each click and shows that state through its
 * background color. Init, reached from every constructor, sets the default colors, creates a
 * BackgroundRenderer for this view with zero border width, paints the background and subscribes to
 * Click. Each change to either color or to IsSelected repaints through Update, which picks the
 * active color when selected and the normal color otherwise. A click flips IsSelected first and
 * then raises ButtonClicked with the new state.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using Zendelix.Helpers;
using Zendelix.UI;

namespace Zendelix.Views
{
    public class CircleButton : ImageButton
    {
        private BackgroundRenderer<CircleButton> _buttonRenderer;
        
        /// <summary>
        /// Default unselected and selected colors, copied into the live fields by Init.
        /// </summary>
        private EngineColor cbActiveBackgroundColor = new EngineColor(92, 194, 118, 255);
        private EngineColor cbBackgroundColor = new EngineColor(223, 222, 218, 255);
        private EngineColor _backgroundColor;
        private EngineColor _activebackgroundColor;
        private bool _isSelected;

        public delegate void SwitchButtonEventHandler(object sender, bool state);
        public event SwitchButtonEventHandler ButtonClicked;

        public BackgroundRenderer<CircleButton> ButtonRenderer
        {
            get
            {
                return _buttonRenderer;
            }
        }

        public EngineColor BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                Update();
            }
        }

        public EngineColor ActiveBackgroundColor
        {
            get
            {
                return _activebackgroundColor;
            }
            set
            {
                _activebackgroundColor = value;
                Update();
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
                Update();
            }
        }

        public CircleButton(Context context)
            : base(context)
        {
            Init();
        }
        public CircleButton(Context context, IAttributeSet atr)
            : base(context, atr)
        {
            Init();
        }

        public CircleButton(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public CircleButton(Context context, IAttributeSet atr, int defStyle)
            : base(context, atr, defStyle)
        {
            Init();
        }

        private void Init()
        {
            // The colors are assigned before the renderer exists, and the renderer is created
            // before Update, because Update reads both.
            _backgroundColor = cbBackgroundColor;
            _activebackgroundColor = cbActiveBackgroundColor;
            _buttonRenderer = new BackgroundRenderer<CircleButton>(this);
            // Width 0 replaces the renderer's 1 dp default stroke width and keeps its border
            // color.
            _buttonRenderer.SetBoundsStroke(0);       
            Update();
            Click += ButtonClick;
        }

        private void ButtonClick(object sender, System.EventArgs e)
        {
            // The toggle goes through the property, so the background is repainted before
            // listeners run, and a listener reading IsSelected sees the same value it receives.
            IsSelected = !IsSelected;
            if (ButtonClicked != null)
                ButtonClicked(this, IsSelected);
        }

        private void Update()
        {
            _buttonRenderer.BackgroundColor = IsSelected ? _activebackgroundColor.ToAndroidColor() : _backgroundColor.ToAndroidColor();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                ButtonClicked = null;

                Click -= ButtonClick;

                // Runs only when disposing is true; on the finalizer path the renderer and the
                // handlers are left as they are.
                _buttonRenderer.Dispose();
                _buttonRenderer = null;
            }

            base.Dispose(disposing);
        }
    }
}
