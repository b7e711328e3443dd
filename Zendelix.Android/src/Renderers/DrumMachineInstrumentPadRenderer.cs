/*
 * Renders a drum machine instrument pad as a text label inside a transparent RelativeLayout sized
 * to the renderer's frame. Highlighting sets both a bold typeface and the highlighted text color.
 * It is applied at construction from Element.IsHighlighted and later through SetHiglighted.
 * OnLayout sizes the container from the frame, and Dispose detaches and releases the label before
 * the container.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;
using Android.Views;
using Android.Graphics;
using Zendelix.Enums;

namespace Zendelix.Renderers
{
	internal class DrumMachineInstrumentPadRenderer : Renderer
	{
		public new DrumMachineInstrumentPadElement Element
		{
			get { return (DrumMachineInstrumentPadElement)_element; }
			set { base.Element = value; }
		}

		RelativeLayout container;
		TextView _textLabel;

		public DrumMachineInstrumentPadRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public DrumMachineInstrumentPadRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			// The container is sized from the frame truncated to whole pixels; a 120.7 x 44.5
			// frame gives a 120 x 44 container.
			container = new RelativeLayout(Context);

			using (var p = new RelativeLayout.LayoutParams((int)_frame.Width, (int)_frame.Height))
			{
				container.LayoutParameters = p;
			}

			container.SetBackgroundColor(Android.Graphics.Color.Transparent);

			_textLabel = new TextView(Context);
			_textLabel.Typeface = Element.IsHighlighted ? Android.Graphics.Typeface.DefaultBold : Android.Graphics.Typeface.Default;
			_textLabel.SetBackgroundColor(AndroidColor.Transparent);
			_textLabel.SetTextColor(Element.IsHighlighted ? Element.ipHighlightedTextColor.ToAndroidColor() : Element.ipTextColor.ToAndroidColor());
			// Px units make TitleFontSize an absolute pixel size, with no scaling for density or
			// user font settings.
			_textLabel.SetTextSize(Android.Util.ComplexUnitType.Px, Element.TitleFontSize);

            // Outside Solo mode the label sits at the left edge, so it gets a left inset; DpToPx
            // converts the 10dp to pixels for the screen density.
            if (Element.UIMode != EditorUIMode.Solo)
            {
				_textLabel.SetPadding((int)ScreenHelper.DpToPx(10), 0, 0, 0);
			}

			_textLabel.Text = Element.Text;

			using (var p = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent))
			{
                // Solo mode centers the label both ways; other modes center it only vertically,
                // leaving it left-aligned behind the padding.
                if (Element.UIMode == EditorUIMode.Solo)
                {
					p.AddRule(LayoutRules.CenterInParent);
				}
                else
                {
					p.AddRule(LayoutRules.CenterVertical);
				}
				_textLabel.LayoutParameters = p;
				container.AddView(_textLabel);
			}

			this.AddView(container);
		}

		public DrumMachineInstrumentPadRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// The container is laid out from _frame on every pass rather than from the bounds passed
		/// in, so it always matches the stored frame.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);

			container.Layout(0, 0, (int)_frame.Width, (int)_frame.Height);
		}

		public void SetText(string text)
		{
			_textLabel.Text = text;
		}

		/// <summary>
		/// Applies the same typeface and color pair as the constructor, so both paths look
		/// identical. It must not be called after Dispose has nulled _textLabel.
		/// </summary>
		public void SetHiglighted(bool state)
		{
			_textLabel.Typeface = state ? Android.Graphics.Typeface.DefaultBold : Android.Graphics.Typeface.Default;
			_textLabel.SetTextColor(state ? Element.ipHighlightedTextColor.ToAndroidColor() : Element.ipTextColor.ToAndroidColor());
		}

		/// <summary>
		/// The label is removed from the container before it is disposed, and then this view is
		/// emptied before the container is disposed. Nulling both fields makes a repeated call skip
		/// both blocks.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_textLabel != null)
				{
					if (container != null) container.RemoveAllViews();

					_textLabel.Typeface = null;
					_textLabel.Dispose();
					_textLabel = null;
				}

				if (container != null)
				{
					this.RemoveAllViews();
					container.Dispose();
					container = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
