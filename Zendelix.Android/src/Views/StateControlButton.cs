/*
 * A control button that shows one of two icons, picked by Switched. Invalidate first points the
 * base GetIcon delegate at the first or the second icon function and then redraws. Drawing, touch
 * feedback and enable changes therefore all use the current icon. Replacing an icon function
 * through its setter takes effect only at the next Invalidate.
 */
using System;

using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;


namespace Zendelix.Views
{
    public abstract class StateControlButton : ControlButton
    {
        public Action FirstStateAction;
        public Action SecondStateAction;

        /// <summary>
        /// Stays false during the base constructor's Invalidate, while the icon fields are still
        /// null. That first draw uses the getFirstIcon passed to the base, which matches the
        /// unswitched state.
        /// </summary>
        private bool _initialized;
        protected GetIconDelegate GetFirstIcon;
        protected GetIconDelegate GetSecondIcon;

        private bool _switched;

        public bool Switched
        {
            get
            {
                return _switched;
            }
            set
            {
                _switched = value;
                Invalidate();
            }
        }

        public GetIconDelegate GetFirstIconFunction
        {
            set
            {
                GetFirstIcon = value;
            }
        }

        public GetIconDelegate GetSecondIconFunction
        {
            set
            {
                GetSecondIcon = value;
            }
        }

        public StateControlButton(Color colorEnabled, Color colorDisabled, Color colorSelected, float size, View view, int id, GetIconDelegate getFirstIcon, GetIconDelegate getSecondIcon)
            :base(colorEnabled, colorDisabled, colorSelected, size, view, id, getFirstIcon)
        {
            GetFirstIcon = getFirstIcon;
            GetSecondIcon = getSecondIcon;
            _initialized = true;
            _switched = false;
        }

        /// <summary>
        /// Overwrites GetIcon on every call once construction is done, so a value assigned to
        /// GetIcon directly lasts only until the next Invalidate.
        /// </summary>
        private void UpdateIcon()
        {
            if (_initialized)
            {
                if (_switched)
                    GetIcon = GetSecondIcon;
                else
                    GetIcon = GetFirstIcon;
            }
        }

        public override void Invalidate()
        {
            UpdateIcon();            
            base.Invalidate();
        }

        public override void Dispose()
        {
            FirstStateAction = null;
            SecondStateAction = null;

            GetFirstIcon = null;
            GetSecondIcon = null;

            base.Dispose();
        }
    }
}
