/*
 * Renders a ScaleChordButton as a toolbox button split into two bands: a top band, 40% of the
 * frame height, holds a single-line chord label, and the inherited container sits below it in the
 * other 60%. The constructor builds the label and sizes both bands, and OnLayout places them from
 * the frame. SuperText fills the label from a pipe-separated string and shrinks its font to fit.
 * Update runs the base update, then recolors the label and background from the element's disabled
 * and selected state.
 */
using System;
using System.Drawing;
using Xamarin.Forms.Platform.Android;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using static Zendelix.Views.EditorToolbox;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Zendelix.Views;
using Zendelix.Enums;
using Color = Android.Graphics.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ScaleChordButton), typeof(Zendelix.Renderers.ScaleChordButtonRenderer))]
namespace Zendelix.Renderers
{
	internal class ScaleChordButtonRenderer : ToolboxButtonRenderer
	{
		protected RelativeLayout superContainer;
		protected TextView _superLabel;

		/// <summary>
		/// Starting size for the chord label: 12 sp on phones, 14 sp otherwise. It is returned in
		/// pixels because the label sets its size with the Px unit and AdjustAutoFontSize starts
		/// from this value.
		/// </summary>
		public float SuperFontSize
		{
			get
			{
				return ScreenHelper.SpToPx(PlatformHelper.IsPhone ? 12f : 14f);
			}
		}

		public string SuperText
		{
			set
			{
				if (value != null)
				{
					// Text before the first '|' is the first part and text after it the second
					// part, so "C|m7" gives "C" and "m7". A value without '|' passes an empty
					// second part, and anything after a second '|' is not used.
					string[] array = value.Split('|');
					using (SpannableString chordString = TextHelper.GetAttributedChordString(array[0], array.Length > 1 ? array[1] : "", AndroidEditorEngine.sfKerning))
					{
						_superLabel.SetText(chordString, TextView.BufferType.Spannable);
					}
					// Sizing runs after the text is set, so it measures the new chord string,
					// starting from SuperFontSize within _frame.
					TextHelper.AdjustAutoFontSize(_superLabel, _frame, FontProvider.Instance.GetTypeface(TypefaceNames.RobotoCondensed), SuperFontSize, FontSizeDecrease);
				}
				else
				{
					// Null clears the label and leaves its font size as it was.
					_superLabel.Text = null;
				}
			}
		}

		public new ScaleChordButton Element
		{
			// Casts the base's stored element, so it throws if the renderer holds an element that
			// is not a ScaleChordButton.
			get{ return (ScaleChordButton)_element; }
			set{ base.Element = value; }
		}

		// Constructor
		public ScaleChordButtonRenderer(object context, Zendelix.EngineElements.Element element)
			: this(context, element, RectangleF.Empty)
		{ }

		// Constructor with frame
		public ScaleChordButtonRenderer(object context, Zendelix.EngineElements.Element element, RectangleF frame)
			: base(context, element, frame)
		{
			// The inherited container keeps the lower 60% of the frame: a 50 px high frame gives
			// it 30 px and the top band 20 px.
			using (var containerLayout = new RelativeLayout.LayoutParams((int)_frame.Width, (int)(_frame.Height * 0.6f)))
			{
				container.LayoutParameters = containerLayout;
			}

			superContainer = new RelativeLayout(Context);

			using (var superContainerLayout = new RelativeLayout.LayoutParams((int)_frame.Width, (int)(_frame.Height * 0.4f)))
			{
				superContainer.LayoutParameters = superContainerLayout;
			}

			superContainer.SetBackgroundColor(Color.Transparent);

			_superLabel = new TextView(Context);
			_superLabel.Typeface = FontProvider.Instance.GetTypeface(TypefaceNames.RobotoCondensed);
			_superLabel.SetBackgroundColor(Color.Transparent);
			// Starts in the default color; Update switches it for the disabled or selected state.
			_superLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			_superLabel.SetTextSize(ComplexUnitType.Px, SuperFontSize);
			_superLabel.SetSingleLine(true);

			using (var labelLayout = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent))
			{
				labelLayout.AddRule(LayoutRules.CenterInParent);
				_superLabel.LayoutParameters = labelLayout;
				superContainer.AddView(_superLabel);
			}

			AddView(superContainer);
		}

		// Constructor with javaref
		public ScaleChordButtonRenderer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer) 
		{ }

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);
			// Recomputed from _frame on every layout pass, after the base has laid out. With a 50
			// px frame the label band spans 0–20 and the container 20–50.
			int superHeight = (int)(_frame.Height * 0.4f);
			superContainer.Layout(0, 0, (int)_frame.Width, superHeight);

			container.Layout(0, superHeight, (int)_frame.Width, (int)_frame.Height);
		}

		public override void Update()
		{
			base.Update();

			// Disabled wins over Selected, so a disabled, selected button gets the white
			// background and the disabled text color.
			if (Element.IsDisabled)
			{
				SetBackgroundResource(Resource.Drawable.White);

				// _superLabel is null after Dispose and in renderers made by the Java-reference
				// constructor, which never builds it.
				if (_superLabel != null)
					_superLabel.SetTextColor(Element.DisabledTextColor.ToAndroidColor());
			}
			else if (Element.Selected)
			{
				SetBackgroundResource(RelativeHelper.GetRelativeBackgroundResource(Element.RelativePosition));

				if (_superLabel != null)
					_superLabel.SetTextColor(Element.SelectedColor.ToAndroidColor());
			}
			else
			{
				SetBackgroundResource(RelativeHelper.GetRelativeBackgroundResource(Element.RelativePosition));

				if (_superLabel != null)
					_superLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_superLabel != null)
				{
					// The typeface is detached before the label is disposed. Both fields are then
					// nulled so Update's null checks skip them.
					_superLabel.Typeface = null;
					_superLabel.Dispose();
					_superLabel = null;
				}

				if (superContainer != null)
				{
					superContainer.Dispose();
					superContainer = null;
				}
			}
		
			// Base disposal runs last, after this class's own views are released.
			base.Dispose(disposing);
		}
	}
}
