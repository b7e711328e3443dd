/*
 * A control button with two color pairs, each an enabled and a selected color, and a Pressed flag
 * that chooses between them. Every Invalidate first copies the chosen pair into the base colors,
 * so both the redraw and later touch feedback use it. Both pairs share the same disabled color.
 */
using Android.Views;
using Android.Graphics;

namespace Zendelix.Views
{
    public abstract class FixedControlButton : ControlButton
    {
        public Color FirstColorEnabled 
        {
            get;
            set;
        }

        public Color FirstColorSelected
        {
            get;
            set;
        }

        public Color SecondColorEnabled
        {
            get;
            set;
        }

        public Color SecondColorSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Hides the base property with a write-only one. Writes go to the base property, which
        /// drawing and touch handling read.
        /// </summary>
        public new Color ColorEnabled
        {
            set
            {
                base.ColorEnabled = value;
            }
        }

        public new Color ColorSelected
        {
            set
            {
                base.ColorSelected = value;
            }
        }

        /// <summary>
        /// Stays false while the base constructor calls Invalidate, so UpdateColors skips that
        /// first call. The base has already received the first pair by then, so the first draw
        /// matches an unpressed button.
        /// </summary>
        private bool _initialized;
        private bool _pressed;
        public bool Pressed
        {
            get
            {
                return _pressed;
            }
            set
            {
                _pressed = value;
                Invalidate();
            }
        }

        public FixedControlButton(Color colorEnabled1, Color colorEnabled2, Color colorDisabled, Color colorSelected1, Color colorSelected2, float size, View view, int id, GetIconDelegate getIcon)
            : base(colorEnabled1, colorDisabled, colorSelected1, size, view, id, getIcon)
        {
            FirstColorEnabled = colorEnabled1;
            FirstColorSelected = colorSelected1;
            SecondColorEnabled = colorEnabled2;
            SecondColorSelected = colorSelected2;
            _initialized = true;
            _pressed = false;
        }

        /// <summary>
        /// Reads the four public color properties at call time, so changes to them show at the next
        /// Invalidate.
        /// </summary>
        private void UpdateColors()
        {
            if (_initialized)
            {
                if (_pressed)
                {
                    ColorEnabled = SecondColorEnabled;
                    ColorSelected = SecondColorSelected;
                }
                else
                {
                    ColorEnabled = FirstColorEnabled;
                    ColorSelected = FirstColorSelected;
                }
            }
        }

        public override void Invalidate()
        {
            UpdateColors();
            base.Invalidate();
        }
    }
}
