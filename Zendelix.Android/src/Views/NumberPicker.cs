/*
 * A +/- number picker built as a RelativeLayout holding a value TextView and two buttons. They are
 * laid out in a row (text, minus, plus) or a column (minus at the top, text, plus at the bottom).
 * The value is kept between the min and max values: setValue clamps it and can notify a listener,
 * while increment and decrement move it by one and notify only on change. A tap steps once. A long
 * press starts a Handler-driven repeat whose delay shrinks by the acceleration down to a floor,
 * and releasing the button ends it.
 */
using Java.Lang;

namespace Zendelix.Views
{
	using Android.Content;
	using Android.Content.Res;
	using Android.OS;
	using Android.Util;
	using Android.Views;
	using Android.Widget;
	using System;

	public class NumberPicker : RelativeLayout
	{
		/// <summary>
		/// When true, setValue logs every call with the new value and the bounds.
		/// </summary>
		static bool debug = false;

		// Default Values
		static int DEF_MINVAL = 0;
		static int DEF_MAXVAL = 100;
		static int DEF_TXTSIZE = 15;
		static int DEF_REPINT = 200;
		/// <summary>
		/// Floor for the repeat delay in milliseconds, so acceleration can never drive the delay to
		/// zero or below.
		/// </summary>
		static int MIN_REPINT = 5;   // very fast

		Button mBtnDec;
		Button mBtnInc;
		TextView mTxtView;

		private int mCurVal = DEF_MINVAL;
		private int mMaxValue = DEF_MAXVAL;
		private int mMinValue = DEF_MINVAL;
		private int mTxtSize = DEF_TXTSIZE;

		/// <summary>
		/// Delay restored when a repeat loop ends; set from the repeatInterval attribute.
		/// </summary>
		private int mRepeatDefInt = DEF_REPINT;
		/// <summary>
		/// Delay used for the next tick; it shrinks while a repeat runs.
		/// </summary>
		private int mRepeatInterval = DEF_REPINT;
		/// <summary>
		/// Amount subtracted from the delay after each tick. It stays 0 unless the
		/// repeatAcceleration attribute sets it, which keeps the delay constant.
		/// </summary>
		private int mRepeatAccel;
		/// <summary>
		/// Direction of the running repeat: positive steps up, negative steps down, 0 stops. Each
		/// tick reads it, so changing it redirects or ends the loop.
		/// </summary>
		private static int mRepeatValue = 0;

		private Handler mRepeatHandler = new Handler();

		/// <summary>
		/// Counter for view ids; each getNextID call returns the current value and advances it by
		/// one.
		/// </summary>
		static int mNextID = 7734;
		static int mIdDec;
		static int mIdInc;
		static int mIdTxt;

		bool mEditLessMode = true;

		NumberPicker.ValueChangeListener mVCListener;
		Android.Content.Res.ColorStateList mForeColor;


		/// <summary>
		/// Receives the picker and its new value after setValue with notify true, or after an
		/// increment or decrement that changed the value.
		/// </summary>
		public interface ValueChangeListener
		{
			void onNumberPickerValueChange(NumberPicker picker, int value);
		}

		public int Current { get; set; }

		private static int getNextID()
		{
			return mNextID++;
		}

		private int dipToPixels(float size)
		{
			// Converts dp to pixels with the display density; the cast truncates, so 40 dp at
			// density 1.5 gives 60 px.
			return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, size, Resources.DisplayMetrics);
		}

		/// <summary>
		/// Current repeat callback. Each tick reposts whatever this field holds, so when
		/// startRepeating replaces it, the replacement is what runs next.
		/// </summary>
		private Java.Lang.Runnable run;

		public NumberPicker(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			// Ids are taken before buildContent so the layout rules can refer to the text and the
			// buttons; each picker built here uses three ids.
			mIdDec = getNextID();
			mIdInc = getNextID();
			mIdTxt = getNextID();
			using (TypedArray a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.NumberPicker, 0, 0))
			{
				mForeColor = a.GetColorStateList(Resource.Styleable.NumberPicker_ForeColor);
				bool vertical = attrs.GetAttributeBooleanValue(null, "vertical", false);
				// Button sizes are given in dp, default to 40 and are converted to pixels. The
				// text-area sizes are raw values that default to WrapContent.
				int pw = dipToPixels(attrs.GetAttributeFloatValue(null, "plusminus_width", 40));
				int ph = dipToPixels(attrs.GetAttributeFloatValue(null, "plusminus_height", 40));
				int tw = attrs.GetAttributeIntValue(null, "textarea_width", ViewGroup.LayoutParams.WrapContent);
				int th = attrs.GetAttributeIntValue(null, "textarea_height", ViewGroup.LayoutParams.WrapContent);

				mTxtSize = attrs.GetAttributeIntValue(null, "textSize", mTxtSize);
				mMinValue = attrs.GetAttributeIntValue(null, "minValue", mMinValue);
				mMaxValue = attrs.GetAttributeIntValue(null, "maxValue", mMaxValue);
				// Falls back to the minimum read just above, so minValue has to be read first.
				mCurVal = attrs.GetAttributeIntValue(null, "defaultValue", mMinValue);
				mRepeatDefInt = attrs.GetAttributeIntValue(null, "repeatInterval", mRepeatDefInt);
				mRepeatAccel = attrs.GetAttributeIntValue(null, "repeatAcceleration", mRepeatAccel);

				// Runs after every attribute is read, since the buttons use mTxtSize and
				// mForeColor and the text shows mCurVal.
				buildContent(context, attrs, vertical, pw, ph, tw, th);
			}
		}

		public NumberPicker(Context context, bool vertical, int btnW, int btnH, int txtW, int txtH)
			: base(context)
		{
			// No attribute set is given here, so text size, range, start value and repeat settings
			// keep their defaults and no fore color is applied.
			buildContent(context, null, vertical, btnW, btnH, txtW, txtH);
		}

		private void buildContent(Context context, IAttributeSet attrs, bool vertical, int btnW, int btnH, int txtW, int txtH)
		{
			mBtnInc = buildIncButton(context, attrs);
			mBtnDec = buildDecButton(context, attrs);
			if (mEditLessMode)
			{
				mTxtView = buildValueText(context, attrs);
			}
			RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(txtW, txtH);
			// Vertical: the text sits between the minus button at the top and the plus button at
			// the bottom, centered horizontally. Horizontal: the text is only centered vertically,
			// and the buttons are placed to its right.
			if (vertical)
			{
				lp.AddRule(LayoutRules.Below, mIdDec);
				lp.AddRule(LayoutRules.Above, mIdInc);
				lp.AddRule(LayoutRules.CenterHorizontal);
			}
			else
			{
				lp.AddRule(LayoutRules.CenterVertical);
			}

			// IsInEditMode is true in the layout designer, where the app's text style and color
			// are skipped.
			if (!IsInEditMode)
			{
				mTxtView.SetTextAppearance(Context, Resource.Style.MetronomeValueText);
				if (mForeColor != null)
				{
					mTxtView.SetTextColor(mForeColor);
				}
			}

			// The text is added first; in a row the minus button goes right of it and the plus
			// button right of the minus.
			this.AddView(mTxtView, lp);

			lp = new RelativeLayout.LayoutParams(btnW, btnH);
			if (vertical)
			{
				lp.AddRule(LayoutRules.AlignParentTop);
				lp.AddRule(LayoutRules.CenterHorizontal);
			}
			else
			{
				lp.AddRule(LayoutRules.RightOf, mIdTxt);
				lp.AddRule(LayoutRules.CenterVertical);
			}

			this.AddView(mBtnDec, lp);

			lp = new RelativeLayout.LayoutParams(btnW, btnH);
			if (vertical)
			{
				lp.AddRule(LayoutRules.AlignParentBottom);
				lp.AddRule(LayoutRules.CenterHorizontal);
				lp.AddRule(LayoutRules.AlignLeft, mIdInc);
				lp.AddRule(LayoutRules.AlignRight, mIdInc);
			}
			else
			{
				lp.AddRule(LayoutRules.RightOf, mIdDec);
				lp.AddRule(LayoutRules.CenterVertical);
			}

			this.AddView(mBtnInc, lp);
		}

		private Button buildIncButton(Context context, IAttributeSet attrs)
		{
			Button b = new Button(context, attrs);
			b.TextSize = mTxtSize;
			if (mForeColor != null)
			{
				b.SetTextColor(mForeColor);
			}
			b.Text = "+";
			b.Id = mIdInc;
			b.Click += new EventHandler((object sender, EventArgs e) => 
				{
					increment();
				});

			// The shared touch listener ends any repeat on release and returns false, so Click and
			// LongClick still fire.
			b.SetOnTouchListener(new OnTouchListener(this));

			// A long press starts repeating upward; releasing the button stops it through the
			// touch listener.
			b.LongClick += new EventHandler<View.LongClickEventArgs>((object sender, View.LongClickEventArgs e) => 
				{
					startRepeating(1);
				});
			return b;
		}

		private TextView buildValueText(Context context, IAttributeSet attrs)
		{
			// Shows the value held at construction; later changes arrive through setValue,
			// increment, decrement or setText.
			TextView t = new TextView(context, attrs)
			{
				Id = mIdTxt,
				Gravity = GravityFlags.CenterHorizontal,
				Text = this.mCurVal.ToString ()
			};
			return t;

		}


		private class OnTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			NumberPicker context;
			public OnTouchListener(NumberPicker context)
			{
				this.context = context;
			}

			public bool OnTouch(View v, MotionEvent e)
			{
				// Only the release acts, by setting the repeat direction to 0; returning false
				// leaves the event to the button.
				if (e.Action == MotionEventActions.Up)
				{
					context.startRepeating(0);
				}

				return false;
			}
		}

		private Button buildDecButton(Context context, IAttributeSet attrs)
		{
			Button b = new Button(context, attrs);
			b.TextSize = mTxtSize;
			if (mForeColor != null)
			{
				b.SetTextColor(mForeColor);
			}
			b.Text = "-";
			b.Id = mIdDec;
			b.Click += new EventHandler((object sender, EventArgs e) => 
				{
					decrement();
				});

			b.SetOnTouchListener(new OnTouchListener(this));

			b.LongClick += new EventHandler<View.LongClickEventArgs>((object sender, View.LongClickEventArgs e) => 
				{
					startRepeating(-1);
				});
			return b;
		}

		public void setMaxValue(int maxValue)
		{
			mMaxValue = maxValue;
			// Re-applies the current value through setValue, which clamps it to the new bound and
			// notifies the listener even when the value stays the same.
			setValue(getValue());
		}

		public void setMinValue(int minValue)
		{
			mMinValue = minValue;
			setValue(getValue());
		}

		/// <summary>
		/// custom call to set value without triggering the change listener
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="newVal">New value.</param>
		/// <param name="notify">If set to <c>true</c> notify.</param>
		public int setValue(int newVal, bool notify = true)
		{
			// Max is checked before min, so if min exceeds max the result is min. With min 0 and
			// max 100, 150 gives 100, -5 gives 0 and 42 stays 42.
			if (newVal > mMaxValue)
			{
				newVal = mMaxValue;
			}
			if (newVal < mMinValue)
			{
				newVal = mMinValue;
			}
			mCurVal = newVal;
			// The display is refreshed on every call, even when the clamped value did not change.
			mTxtView.Text = mCurVal.ToString();
			mTxtView.Invalidate();
			// The listener fires only when one is set and notify is true; the clamped value is
			// returned in both cases.
			if (mVCListener != null & notify)
			{
				mVCListener.onNumberPickerValueChange(this, mCurVal);
			}

			if (debug)
				Android.Util.Log.Debug ("Metronome", "NumberPicker.setValue: val=" + newVal.ToString() + ", min=" + mMinValue.ToString() + ", max=" + mMaxValue.ToString());
			return mCurVal;
		}

		/// <summary>
		/// Set the text of the number view
		/// By-passes the reading of the actual value, so will appear out of sync if it is wrong.
		/// </summary>
		public void setText(string text)
		{
			mTxtView.Text = text;
		}

		/// <summary>
		/// Setup a repeating run
		/// </summary>
		/// <param name="inc">Positive to increment, negative to decrement, zero to stop.</param>
		private void startRepeating(int inc)
		{
			// Stores the direction and replaces the runnable. With 0, the new runnable only
			// restores the default delay when it runs.
			mRepeatValue = inc;

			run = new Java.Lang.Runnable (delegate {
				
				if (mRepeatValue > 0)
				{
					increment();
				}
				else if (mRepeatValue < 0)
				{
					decrement();
				}

				if (mRepeatValue != 0)
				{
					// Reposts with the current delay, then shortens the next one. With the default
					// 200 ms and an acceleration of 20, the delays are 200 (first post), 200, 180,
					// 160, and so on until MIN_REPINT of 5.
					mRepeatHandler.PostDelayed(run, mRepeatInterval);
					mRepeatInterval -= mRepeatAccel;
					if (mRepeatInterval < MIN_REPINT)
					{
						mRepeatInterval = MIN_REPINT;
					}
				}
				else
				{
					// Once the loop ends, the delay goes back to the starting value for the next
					// long press.
					mRepeatInterval = mRepeatDefInt;
				}
			});
			
			// The first tick waits a full interval; if the button is released before then, that
			// tick sees direction 0 and steps no further.
			mRepeatHandler.PostDelayed (run, mRepeatInterval);
		}

		public int getMaxValue()
		{
			return mMaxValue;
		}

		public int getMinValue()
		{
			return mMinValue;
		}

		public int getValue()
		{
			return mCurVal;
		}


		/// <summary>
		/// Increments the value stored in the number holder and updates the display
		/// </summary>
		public void increment()
		{
			int curVal = mCurVal;

			// Steps by one and stops at the maximum; at the bound the value is unchanged and
			// nothing is notified.
			mCurVal = Math.Min(mMaxValue, mCurVal + 1);

			if (mCurVal != curVal)
			{
				// Only the text is updated here, without the Invalidate call that setValue makes.
				mTxtView.Text = mCurVal.ToString();
				if (mVCListener != null)
				{
					mVCListener.onNumberPickerValueChange(this, mCurVal);
				}
			}
		}

		/// <summary>
		/// Decrements the value stored in the number holder and updates the display.
		/// </summary>
		public void decrement()
		{
			int curVal = mCurVal;

			// Mirrors increment, stopping at the minimum instead.
			mCurVal = Math.Max(mMinValue, mCurVal - 1);

			if (mCurVal != curVal)
			{
				mTxtView.Text = mCurVal.ToString();
				if (mVCListener != null)
				{
					mVCListener.onNumberPickerValueChange(this, mCurVal);
				}
			}
		}

		public void setOnValueChangeListener(ValueChangeListener listener)
		{
			// Only one listener is kept; setting another replaces it.
			mVCListener = listener;
		}

		public void removeOnValueChangeListener()
		{
			mVCListener = null;
		}
	}
}
