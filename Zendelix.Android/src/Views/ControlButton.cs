/*
 * Drives an existing ImageButton, found by id inside a given view, whose icon is drawn by a
 * delegate that takes a size and a color. Invalidate redraws the icon with the enabled or disabled
 * color, and the Enabled and Visible setters call it after updating the button. A touch handler,
 * active only while enabled, swaps in the selected color on press and restores the enabled color
 * on release or cancel. It runs Action only on release. Subclasses hook in by overriding
 * Invalidate and BeforeAction.
 */
using System;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Zendelix.Views
{
    public abstract class ControlButton : IControlButton, IDisposable
    {
        private ImageButton _btn;
        private bool _enabled;
        private bool _visible;

        /// <summary>
        /// Returns an icon of the given size tinted with the given color; every call in this code
        /// passes a color.
        /// </summary>
        public delegate Drawable GetIconDelegate(float size, Color? color = null);

        public GetIconDelegate GetIcon { get; set; }
        public Color ColorDisabled { get; set; }
        public Color ColorEnabled { get; set; }
        public Color ColorSelected { get; set; }
        public float Size { get; set; }
        public Action Action;

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                _btn.Enabled = _enabled;
                Invalidate();
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                if (_visible)
                {
                    _btn.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible hides the button but keeps its space in the layout, unlike Gone.
                    _btn.Visibility = ViewStates.Invisible;
                }
                Invalidate();
            }
        }

        public ControlButton(Color colorEnabled, Color colorDisabled, Color colorSelected, float size, View view, int id, GetIconDelegate getIcon)
        {
            GetIcon = getIcon;
            ColorDisabled = colorDisabled;
            ColorEnabled = colorEnabled;
            ColorSelected = colorSelected;
            Size = size;
            // The fields are set directly because the setters would touch _btn, which has not been
            // looked up yet.
            _enabled = _visible = true;

            _btn = view.FindViewById<ImageButton>(id);

            _btn.Touch += (object sender, View.TouchEventArgs e) =>
            {
                // While disabled, every touch is ignored: no icon swap, no BeforeAction and no
                // Action.
                if (_enabled)
                {
                    bool doAction = false;
                    switch (e.Event.Action)
                    {
                        case MotionEventActions.Down:
                            using (var drawable = GetIcon(Size, ColorSelected))
                            {
                                _btn.SetImageDrawable(drawable);
                            }
                            break;
                        case MotionEventActions.Up:
                        // Cancel restores the icon too, but only Up runs Action, so a gesture
                        // cancelled by the parent does not run it.
                        case MotionEventActions.Cancel:
                            using (var drawable = GetIcon(Size, ColorEnabled))
                            {
                                _btn.SetImageDrawable(drawable);
                            }
                            doAction = e.Event.Action == MotionEventActions.Up;
                            break;
                    }

                    // Runs for every touch event that gets here, including moves and presses, with
                    // doAction true only on Up.
                    BeforeAction(doAction);

                    if (doAction && Action != null)
                    {
                        Action();
                    }
                }               
            };

            // This virtual call runs subclass overrides before their own constructor bodies, so
            // those overrides must cope with their fields still unset.
            Invalidate();
        }

        protected virtual void BeforeAction(bool doAction)
        {

        }

        public virtual void Invalidate()
        {
            using (var drawable = GetIcon(Size, _enabled ? ColorEnabled : ColorDisabled))
            {
                _btn.SetImageDrawable(drawable);
            }
        }

        public virtual void Dispose()
        {
            Action = null;
            if (_btn != null)
            {
                _btn.Dispose();
                _btn = null;
            }
        }
    }
}
