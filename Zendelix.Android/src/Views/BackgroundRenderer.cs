/*
 * Gives a view a two-state rounded background. A StateListDrawable shows one GradientDrawable
 * while the view is pressed and another in the focused or default state, and the constructor
 * installs it as the view's background. The color, border and corner setters store the value in a
 * field and push it to both GradientDrawables at once, so later changes show on the existing
 * background without rebuilding it. The pressed color is derived from the normal color whenever
 * BackgroundColor is set, so callers set only one color. After Dispose the drawable fields are
 * null, and the setters then update only the fields.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Zendelix.Helpers;

using Color = Android.Graphics.Color;

namespace Zendelix.Views
{
    public class BackgroundRenderer<T>: IDisposable 
        where T : View
    {
        private T _mainView;
        private StateListDrawable _stateListDrawable;
        private GradientDrawable _stateDrawableActive;
        private GradientDrawable _stateDrawableNeutral;

        /// <summary>
        /// Initial pressed color; assigning BackgroundColor replaces it with a darkened copy of the
        /// normal color.
        /// </summary>
        private Color _stateColorActive = Color.LightGray;
        private Color _stateColorNeutral = Color.White;
        private Color _colorBounds = Color.LightGray;
        /// <summary>
        /// Holds the width handed to SetStroke, which the BoundsStrokeWidth setter supplies already
        /// converted to whole pixels.
        /// </summary>
        private int _boundsStrokeWidth_dp;
        private float _cornerRadius;

        /// <summary>
        /// A negative width (the default -1) keeps the current width and a null color keeps the
        /// current color, so either can be changed alone; zero is accepted as a width. Both
        /// drawables always get the same stroke.
        /// </summary>
        public void SetBoundsStroke(int width = -1, Color? color = null)
        {
            if (width >= 0) _boundsStrokeWidth_dp = width;
            if (color != null) _colorBounds = color.Value;

            if (_stateDrawableActive != null)
                _stateDrawableActive.SetStroke(_boundsStrokeWidth_dp, _colorBounds);
            if (_stateDrawableNeutral != null)
                _stateDrawableNeutral.SetStroke(_boundsStrokeWidth_dp, _colorBounds);
        }

        public void SetCornerRadius(float radius)
        {
            _cornerRadius = radius;

            if (_stateDrawableActive != null)
                _stateDrawableActive.SetCornerRadius(_cornerRadius);
            if (_stateDrawableNeutral != null)
                _stateDrawableNeutral.SetCornerRadius(_cornerRadius);
        }

        /// <summary>
        /// Takes dp and truncates the DpToPx result to whole pixels, so 2.6 px becomes 2.
        /// </summary>
        public float BoundsStrokeWidth
        {
            set
            {
                int sw = (int)ScreenHelper.DpToPx(value);
                SetBoundsStroke(sw);
            }
        }

        public Color BackgroundColor
        {
            // Returns the normal color; the derived pressed color is not exposed.
            get => _stateColorNeutral;
            set
            {
                // The pressed color is each RGB channel scaled by 0.8 with alpha kept, so white
                // (255,255,255,255) gives (204,204,204,255). The product never exceeds 255, so the
                // byte cast cannot wrap.
                float colorMult = 0.8f;
                _stateColorNeutral = value;
                _stateColorActive = new Color((byte)(_stateColorNeutral.R * colorMult), (byte)(_stateColorNeutral.G * colorMult),
                    (byte)(_stateColorNeutral.B * colorMult), _stateColorNeutral.A);

                if (_stateDrawableActive != null)
                    _stateDrawableActive.SetColor(_stateColorActive.ToArgb());

                if (_stateDrawableNeutral != null)
                    _stateDrawableNeutral.SetColor(_stateColorNeutral.ToArgb());
            }
        }

        public Color BoundsStrokeColor
        {
            get => _colorBounds;
            set
            {
                SetBoundsStroke(color: value);
            }
        }

        public float CornerRadius
        {
            get
            {
                return _cornerRadius;
            }
            set
            {
                SetCornerRadius(value);
            }
        }

        public T MainView
        {
            get
            {
                return _mainView;
            }
        }

        public BackgroundRenderer(T mainView)
        {
            _mainView = mainView;

            // The drawables are built before the background is installed and before the stroke and
            // corner setters run, so those setters find them non-null and apply their values.
            _stateDrawableActive = new GradientDrawable();
            _stateDrawableNeutral = new GradientDrawable();
            _stateDrawableActive.SetColor(_stateColorActive.ToArgb());
            _stateDrawableNeutral.SetColor(_stateColorNeutral.ToArgb());
            _stateListDrawable = new StateListDrawable();
            // StateListDrawable uses the first entry that matches, so pressed is checked before
            // focused. The empty state set matches every state and must stay last.
            _stateListDrawable.AddState(new int[] { Android.Resource.Attribute.StatePressed }, _stateDrawableActive);
            _stateListDrawable.AddState(new int[] { Android.Resource.Attribute.StateFocused }, _stateDrawableNeutral);
            _stateListDrawable.AddState(new int[] { }, _stateDrawableNeutral);

            _mainView.SetBackgroundSafe(_stateListDrawable);
            
            // Default border of 1 dp and corner radius of 3 dp, both applied in pixels.
            BoundsStrokeWidth = 1;
            CornerRadius = ScreenHelper.DpToPx(3);
        }

        public void Dispose()
        {
            _mainView = null;

            if (_stateListDrawable != null)
            {
                _stateListDrawable.Dispose();
                _stateListDrawable = null;
            }

            if (_stateDrawableActive != null)
            {
                _stateDrawableActive.Dispose();
                _stateDrawableActive = null;
            }

            if (_stateDrawableNeutral != null)
            {
                _stateDrawableNeutral.Dispose();
                _stateDrawableNeutral = null;
            }
        }
    }
}
