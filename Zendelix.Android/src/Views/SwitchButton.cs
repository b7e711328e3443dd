/*
 * A button with a normal look and an active look, toggled by each click. Init, called by every
 * constructor, creates a BackgroundRenderer for this view, applies the normal look and subscribes
 * to Click. Update sets the text, text color, left icon, background color and border color for the
 * current state, reading the colors from resources each time. Only the IsActive setter and Init
 * call it, so texts or icons assigned without a state change show only after the next toggle or
 * IsActive assignment.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Zendelix.Views
{
    public class SwitchButton : Button
    {
        public delegate void SwitchButtonEventHandler(object sender, bool state);
        public event SwitchButtonEventHandler ButtonClicked;

        private BackgroundRenderer<SwitchButton> _buttonRenderer;
        private bool _isActive;

        /// <summary>
        /// Dispose disposes both icons, so this view owns whatever drawables are assigned here.
        /// </summary>
        public Drawable NormalIcon
        {
            get;
            set;
        }
        public Drawable ActivatedIcon
        {
            get;
            set;
        }

        public string NormalText
        {
            get;
            set;
        }
        public string ActivatedText
        {
            get;
            set;
        }
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                Update();
            }
        }


        public SwitchButton(Context context)
            : base(context)
        {
            Init();
        }
        public SwitchButton(Context context, IAttributeSet atr)
            : base(context, atr)
        {
            Init();
        }

        public SwitchButton(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public SwitchButton(Context context, IAttributeSet atr, int defStyle)
            : base(context, atr, defStyle)
        {
            Init();
        }

        private  void Init()
        {            
            _buttonRenderer = new BackgroundRenderer<SwitchButton>(this);
            // Runs while the texts and icons are still unset, so the button starts with no text
            // and no icon.
            Update();
            Click += ButtonClick;
        }

        private void ButtonClick(object sender, System.EventArgs e)
        {
            // The state flips and the view repaints before ButtonClicked runs with the new state.
            IsActive = !IsActive;
            if (ButtonClicked != null)
                ButtonClicked(this, IsActive);
        }

        private void Update()
        {
            float dp16 = Context.Resources.GetDimension(Resource.Dimension.dp16);
            if (IsActive)
            {
                Text = ActivatedText;
                SetTextColor(Color.White);
                // The icon goes in the left slot at its intrinsic size, and the other three slots
                // are cleared.
                SetCompoundDrawablesWithIntrinsicBounds(ActivatedIcon, null, null, null);
                // Setting BackgroundColor also derives the pressed color at 80% of each channel.
                // The border color changes but keeps the renderer's current width.
                _buttonRenderer.BackgroundColor = Context.Resources.GetColor(Resource.Color.push_button_activated_background);
                _buttonRenderer.BoundsStrokeColor = Context.Resources.GetColor(Resource.Color.push_button_activated_bounds_stroke);
            }
            else
            {
                Text = NormalText;
                SetTextColor(Color.Black);
                SetCompoundDrawablesWithIntrinsicBounds(NormalIcon, null, null, null);
                _buttonRenderer.BackgroundColor = Context.Resources.GetColor(Resource.Color.push_button_normal_background);
                _buttonRenderer.BoundsStrokeColor = Context.Resources.GetColor(Resource.Color.push_button_normal_bounds_stroke);
            }
        }

        protected override void Dispose(bool disposing)
        {            
            if (disposing)
            {
                if (NormalIcon != null)
                {
                    NormalIcon.Dispose();
                    NormalIcon = null;
                }
                
                if (ActivatedIcon != null)
                {
                    ActivatedIcon.Dispose();
                    ActivatedIcon = null;
                }                

                ButtonClicked = null;
                 
                _buttonRenderer.Dispose();
                _buttonRenderer = null;

                Click -= ButtonClick;
            }

            base.Dispose(disposing);
        }        
    }
}
