using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

using PointF = System.Drawing.PointF;

namespace Zendelix.Views.PianoRoll
{
    /// <summary>
    /// One key of the PianoView. It shows its pressed image while its note sounds, and while a
    /// finger holds it, it tells NoteState of the note's start and stop.
    /// </summary>
    public class PianoKeyView : View
    {
        const int TouchVelocity = 100;

        readonly int _note;
        readonly int _idx;
        readonly bool _isWhite;
        readonly PianoView _piano;
        Drawable _normalStateImage;
        Drawable _pressedStateImage;
        bool _isActive;
        bool _isTouched;

        public PianoKeyView(int note, int idx, bool isWhite, PianoView piano, Context context) : base(context)
        {
            _note = note;
            _idx = idx;
            _isWhite = isWhite;
            _piano = piano;
        }

        public Drawable NormalStateImage
        {
            set
            {
                _normalStateImage = value;
                if (!_isActive)
                    this.SetBackgroundSafe(value);
            }
        }

        public Drawable PressedStateImage
        {
            set
            {
                _pressedStateImage = value;
                if (_isActive)
                    this.SetBackgroundSafe(value);
            }
        }

        public NoteStateObservable NoteState { private get; set; }

        public void Activate(int velocity)
        {
            _isActive = true;
            this.SetBackgroundSafe(_pressedStateImage);
        }

        /// <summary>
        /// Shows the normal image; a key held by a finger also stops its note.
        /// </summary>
        public void Deactivate()
        {
            if (_isTouched)
            {
                _isTouched = false;
                NoteState?.NoteOff(_note);
            }

            if (_isActive)
            {
                _isActive = false;
                this.SetBackgroundSafe(_normalStateImage);
            }
        }

        /// <summary>
        /// point is in the coordinates of the keys' container, where the key was laid out.
        /// </summary>
        public bool CheckTouchInside(PointF point)
        {
            return point.X >= Left && point.X < Right && point.Y >= Top && point.Y < Bottom;
        }

        /// <summary>
        /// True while a finger of the gesture is on this key; a white key leaves the part covered
        /// by a black key to that key. The first touch starts the note.
        /// </summary>
        public bool HandleTouch(MotionEvent e, PointF point)
        {
            if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel)
                return false;
            if (!CheckTouchInside(point) || (_isWhite && _piano.IsAnyBlackPressed(_idx, point)))
                return false;

            if (!_isTouched)
            {
                _isTouched = true;
                Activate(TouchVelocity);
                NoteState?.NoteOn(_note, TouchVelocity);
            }

            return true;
        }
    }
}
