/*
 * Horizontally scrolling piano keyboard of 52 white and 36 black key views placed in one
 * container. OnLayout sizes white keys so that KeysOnScreen of them fill the width and lays out
 * the container, whose LayoutChildren event runs PositionChildren with those sizes. Notes map to
 * key views through _noteMap, which PlayNote, StopNote and ShowChord use to light keys, while
 * touches are hit-tested here against the visible keys in scrolled coordinates. The scroll
 * position is kept as a fraction of the container width so it survives relayout.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Zendelix.Views.PianoRoll
{
	public class PianoView : Android.Widget.HorizontalScrollView
	{
        private const int _numberOfWhiteKeys = 52;

		public float WhiteBlackWidthRatio
		{
			get
			{
				return _whiteBlackWidthRatio;
			}
			set
			{
				// Equal values return early, so setting the same value again requests no layout or
				// image reload.
				if (_whiteBlackWidthRatio == value)
				{
					return;
				}

				_whiteBlackWidthRatio = value;

				RequestLayout();
			}
		}

		public float WhiteBlackHeightRatio
		{
			get
			{
				return _whiteBlackHeightRatio;
			}
			set
			{
				if (_whiteBlackHeightRatio == value)
				{
					return;
				}

				_whiteBlackHeightRatio = value;

				RequestLayout();
			}
		}

		public int BlackPianoKeyImage
		{
			get
			{
				return _blackPianoKeyImage;
			}
			set
			{
				if (_blackPianoKeyImage == value)
				{
					return;
				}

				_blackPianoKeyImage = value;

                ChangePianoKeyImages();
			}
		}

		public int BlackPianoKeyImagePressed
		{
			get
			{
				return _blackPianoKeyImagePressed;
			}
			set
			{
				if (_blackPianoKeyImagePressed == value)
				{
					return;
				}

				_blackPianoKeyImagePressed = value;

				ChangePianoKeyImages();
			}
		}

		public int WhitePianoKeyImage
		{
			get
			{
				return _whitePianoKeyImage;
			}
			set
			{
				if (_whitePianoKeyImage == value)
				{
					return;
				}

				_whitePianoKeyImage = value;

                ChangePianoKeyImages();
			}
		}

		public int WhitePianoKeyImagePressed
		{
			get
			{
				return _whitePianoKeyImagePressed;
			}
			set
			{
				if (_whitePianoKeyImagePressed == value)
				{
					return;
				}

				_whitePianoKeyImagePressed = value;

                ChangePianoKeyImages();
			}
		}

		public int KeysOnScreen
		{
			get
			{
				return _keysOnScreen;
			}
			set
			{
				if (_keysOnScreen == value)
				{
					return;
				}

				_keysOnScreen = value;

				RequestLayout();
			}
		}

		/// <summary>
		/// Read only by OnInterceptTouchEvent; changing it requests no layout.
		/// </summary>
		public bool ScrollEnabled
		{
			get
			{
				return _scrollEnabled;
			}
			set
			{
				_scrollEnabled = value;
			}
		}

        #region Inner fields

        public NoteStateObservable NoteStateObserver { get; private set; }

        public int WhiteKeyWidth
        {
            get;
            private set;
        }

        public int HorizontalPadding
        {
            get;
            private set;
        }

        public int KeysContainerWidth
        {
            get;
            private set;
        }

        private float _whiteBlackWidthRatio = 0.39130434f;
        private float _whiteBlackHeightRatio = 0.5862069f;

        /// <summary>
        /// Drawable resource ids passed to Resources.GetDrawable when keys are created or their
        /// images change.
        /// </summary>
        private int _blackPianoKeyImage = 2131165284;
        private int _blackPianoKeyImagePressed = 2131165286;
        private int _whitePianoKeyImage = 2131165657;
        private int _whitePianoKeyImagePressed = 2131165659;

        private int _keysOnScreen = 7;
        private bool _scrollEnabled;

        /// <summary>
        /// _blackKeys is indexed by white key position: the black key at index i sits on the
        /// boundary left of white key i, and slots with no black key stay null.
        /// </summary>
        private PianoKeyView[] _whiteKeys;
        private PianoKeyView[] _blackKeys;
        #endregion

        private Dictionary<int, PianoKeyView> _noteMap = new Dictionary<int, PianoKeyView>();

        #region Constructors

        public PianoView(Android.Content.Context context) : base(context)
		{
			Initialize();
		}

		public PianoView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public PianoView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		public PianoView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Initialize();
		}

		#endregion

		private void Initialize()
		{
			Clickable = true;
			this.SetBackgroundColor(Android.Graphics.Color.Transparent);
			VerticalScrollBarEnabled = false;
			HorizontalScrollBarEnabled = false;
			SetPadding(0, 0, 0, 0);

            NoteStateObserver = new NoteStateObservable();

            _keysContainer = new RelativeLayoutEx(Context);
            _keysContainer.LayoutChildren += PositionChildren;

            // Width wraps the content and height matches this view; the container is this scroll
            // view's only child, which SetPianoFramePosition reads at index 0.
            using (var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent))
            {
                _keysContainer.LayoutParameters = layoutParams;
                AddView(_keysContainer);
            }

            InitializePianoKeys();
        }

        private void InitializePianoKeys()
        {
            _whiteKeys = new PianoKeyView[_numberOfWhiteKeys];
            _blackKeys = new PianoKeyView[_numberOfWhiteKeys];

            for (int i = 0; i < _numberOfWhiteKeys; i++)
            {
                var note = PianoKeyNoteHelper.GetWhiteNoteId(i);

                var key = CreatePianoKey(note, i, true, WhitePianoKeyImage, WhitePianoKeyImagePressed);
                _whiteKeys[i] = key;
                // Add throws on a duplicate id, so every white and black note id from the helper
                // must differ.
                _noteMap.Add(note, key);
                _keysContainer.AddView(key);
            }

            // Positions where (i - 2) % 7 is 0 or 3 have no black key; i = 1 gives -1 in C#, which
            // is kept, so this loop creates 36 black keys.
            for (int i = 1; i < _numberOfWhiteKeys; i++)
            {
                var innerInd = (i - 2) % 7;
                if (innerInd == 0 || innerInd == 3) continue;

                var note = PianoKeyNoteHelper.GetBlackNoteId(i);

                var key = CreatePianoKey(note, i, false, BlackPianoKeyImage, BlackPianoKeyImagePressed);
                _blackKeys[i] = key;
                _noteMap.Add(note, key);
                _keysContainer.AddView(key);
            }
        }

        private PianoKeyView CreatePianoKey(int note, int idx, bool isWhite, int normalImage, int pressedImage)
        {
            return new PianoKeyView(note, idx, isWhite, this, Context)
            {
                NormalStateImage = Resources.GetDrawable(normalImage),
                PressedStateImage = Resources.GetDrawable(pressedImage),
                NoteState = NoteStateObserver
            };
        }

        private void ChangePianoKeyImages()
        {
            foreach (var key in _whiteKeys)
            {
                key.NormalStateImage = Resources.GetDrawable(WhitePianoKeyImage);
                key.PressedStateImage = Resources.GetDrawable(WhitePianoKeyImagePressed);
            }

            foreach (var key in _blackKeys)
            {
                // Null slots are positions with no black key.
                if (key == null) continue;

                key.NormalStateImage = Resources.GetDrawable(BlackPianoKeyImage);
                key.PressedStateImage = Resources.GetDrawable(BlackPianoKeyImagePressed);
            }

            Invalidate();
        }

		public void ShowAllKeys()
		{
			KeysOnScreen = _numberOfWhiteKeys;
		}

		#region Layout

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
            // Integer division truncates: a 1000 px view with 52 keys on screen gives 19 px keys,
            // padding (1000 - 988) / 2 = 6 and a 1000 px container; 7 keys on a 700 px view give
            // 100 px keys, padding clamped to 0 and a 5200 px container.
            WhiteKeyWidth = (int)((float)Width / (float)KeysOnScreen);

            HorizontalPadding = Math.Max(0, ((Width - WhiteKeyWidth * _numberOfWhiteKeys)) / 2);

            KeysContainerWidth = HorizontalPadding * 2 + _numberOfWhiteKeys * WhiteKeyWidth;

            _keysContainer.Layout(0, 0, KeysContainerWidth, Height);

            // Reapplies the stored fraction so the scroll offset follows the new container width.
            SetPianoFramePosition(_frameStart);
        }

        private RelativeLayoutEx _keysContainer;

        void PositionChildren(bool changed, int left, int top, int right, int bottom)
        {
            int h = Height;

            var blackWidth = (WhiteKeyWidth * _whiteBlackWidthRatio);
            var blackHeight = h * _whiteBlackHeightRatio;
            for (int i = 0; i < _numberOfWhiteKeys; i++)
            {
                var currentStart = HorizontalPadding + i * WhiteKeyWidth;
                _whiteKeys[i].Layout(currentStart, 0, currentStart + WhiteKeyWidth, h);
            }

            for (int i = 1; i < _numberOfWhiteKeys; i++)
            {
                var innerInd = (i - 2) % 7;
                if (innerInd == 0 || innerInd == 3) continue;

                // The shift is the share of the black key left of the boundary: 0.5 centres it,
                // 0.66666667 puts two thirds of it left; for i = 1, innerInd -1 becomes 6 in
                // GetBlackKeyShift and gives 0.33333334.
                var currentStart = HorizontalPadding + i * WhiteKeyWidth - blackWidth * GetBlackKeyShift(innerInd);
                _blackKeys[i].Layout((int)currentStart, 0, (int)(currentStart + blackWidth), (int)blackHeight);
            }
        }

        private float GetBlackKeyShift(int innerInd)
        {
            if (innerInd < 0) innerInd += 7;

            switch (innerInd)
            {
                case 1:
                case 4:
                    return 0.66666667f;
                case 2:
                case 6:
                    return 0.33333334f;
                case 5:
                    return 0.5f;
                default:
                    return 0.5f;
            }
        }

        #endregion

		public void PlayNote(int note, int velocity, bool silence = false)
		{
			PianoKeyView key;
			// Notes without a key in the map are ignored.
			if (_noteMap.TryGetValue(note, out key))
			{
                key.Activate(velocity);
			}
		}

		public void StopNote(int note)
		{
			PianoKeyView key;
			if (_noteMap.TryGetValue(note, out key))
			{
				key.Deactivate();
			}
		}


		#region Touch

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			// While scrolling is disabled touches are never intercepted, so they reach the key
			// views first.
			return _scrollEnabled && base.OnInterceptTouchEvent(ev);
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// Every event is consumed and handed to key hit-testing; the scroll view's own touch
			// handling is not called here.
			UpdateTouches(e);
			return true;
		}

		private void UpdateTouches(MotionEvent e)
		{
			// Only keys in the visible range are tested: ScrollX 250 with 100 px keys in a 700 px
			// view gives leftIdx 2 and rightIdx min(52, 2 + 8) = 10.
			var leftIdx = ScrollX / WhiteKeyWidth;

			var keysOnScreen = Width / WhiteKeyWidth + 1;
			var rightIdx = Math.Min(_numberOfWhiteKeys, leftIdx + keysOnScreen);

			// The black key on the left boundary of the first visible white key is handled here,
			// because the loop only visits the black key to the right of each white key.
			var firstBlack = _blackKeys[leftIdx];
			if (firstBlack != null)
			{
				HandleTouches(firstBlack, e);
			}
			for (int i = leftIdx; i < rightIdx; i++)
			{
				// Keeps i + 1 inside the 52-slot array.
				if (i < 51)
				{
					var black = _blackKeys[i + 1];
					if (black != null)
					{
						HandleTouches(black, e);
					}
				}

				HandleTouches(_whiteKeys[i], e);
			}
		}

		private void HandleTouches(PianoKeyView key, MotionEvent e)
		{
			bool isTouched = false;

			// A key counts as touched if any pointer falls on it; ScrollX is added so points match
			// the container coordinates of the key frames.
			for (int i = 0; i < e.PointerCount; i++)
			{
				var pointerIdx = e.FindPointerIndex(e.GetPointerId(i));
				var x = e.GetX(pointerIdx);
				var y = e.GetY(pointerIdx);

				var point = new System.Drawing.PointF(ScrollX + x, y);
				if (key.HandleTouch(e, point))
				{
					isTouched = true;
				}
			}

			if (!isTouched)
			{
				// Keys that no pointer touches are deactivated.
				key.Deactivate();
			}
		}

		/// <summary>
		/// Checks the two black keys flanking white key whiteIdx: the one on its left boundary and
		/// the one on its right.
		/// </summary>
		public bool IsAnyBlackPressed(int whiteIdx, System.Drawing.PointF pos)
		{
			var pressed = _blackKeys[whiteIdx];
			if (pressed != null && pressed.CheckTouchInside(pos))
			{
				return true;
			}

			if (whiteIdx < _blackKeys.Length - 1)
			{
				var pressedRight = _blackKeys[whiteIdx + 1];
				if (pressedRight != null && pressedRight.CheckTouchInside(pos))
				{
					return true;
				}
			}

			return false;

		}
		#endregion

        #region Frame

        private float _frameStart;
        public void SetPianoFramePosition(float frameStart)
        {
            _frameStart = frameStart;

            var child = GetChildAt(0);
            if (child != null)
            {
                // frameStart is a fraction of the container width, so 0.25 of a 5200 px container
                // scrolls to 1300.
                var frameStartPos = child.Width * frameStart;
                ScrollX = (int)frameStartPos;
            }
        }

        #endregion

        public bool Hidden
        {
            get { return Visibility != ViewStates.Visible; }
            // Hiding uses Invisible, so the view keeps its layout space.
            set { Visibility = value ? ViewStates.Invisible : ViewStates.Visible; }
        }

        /// <summary>
        /// Lights only the keys of the chord's notes, in the octave the player sounds chords in,
        /// and scrolls the lowest of them to the left edge.
        /// </summary>
        public void ShowChord(Zendelix.Sequencer.EventChord chord)
        {
            DeactivateAllKeys();

            // Formula entries are added to the default octave's base note; Formula must not be
            // empty, since Min below throws on an empty sequence.
            var notes = chord.Formula.Select(n => Zendelix.Services.Sf2ChannelWorker.DefaultOctave * 12 + n).ToArray();
            foreach (var note in notes)
            {
                PlayNote(note, 100);
            }

            var whiteIdx = 0;
            // Stops at the last white key whose note is not above the lowest chord note, then
            // scrolls by that key's share of the 52 white keys.
            while (whiteIdx < _numberOfWhiteKeys - 1 && PianoKeyNoteHelper.GetWhiteNoteId(whiteIdx + 1) <= notes.Min())
            {
                whiteIdx++;
            }
            SetPianoFramePosition((float)whiteIdx / _numberOfWhiteKeys);
        }

        private void DeactivateAllKeys()
		{
			for (var i = 0; i < _numberOfWhiteKeys; i++)
			{
				_whiteKeys[i].Deactivate();
				_blackKeys[i]?.Deactivate();
			}
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (_keysContainer != null)
                {
                    _keysContainer.LayoutChildren -= PositionChildren;
                    _keysContainer.Dispose();
                    _keysContainer = null;
                }

                if (_whiteKeys != null)
                {
                    foreach (var whiteKey in _whiteKeys)
                    {
                        if (whiteKey != null)
                        {
                            whiteKey.Dispose();

                        }
                    }

                    _whiteKeys = null;
                }

                if (_blackKeys != null)
                {
                    foreach (var blackKey in _blackKeys)
                    {
                        if (blackKey != null)
                        {
                            blackKey.Dispose();
                        }
                    }

                    _blackKeys = null;
                }

                if (_noteMap != null)
                {
                    // Keys not yet disposed are removed from their parent before disposal. By this
                    // point the container has already been disposed above.
                    foreach (var key in _noteMap.Values)
                    {
                        // Keys already disposed through the arrays above have a zero handle and
                        // are skipped.
                        if (key.Handle == IntPtr.Zero) continue;

                        (key.Parent as ViewGroup)?.RemoveView(key);

                        key.Dispose();
                    }

                    _noteMap = null;
                }
            }
        }
    }
}
