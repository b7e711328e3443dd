/*
 * Renders an octave item as a centered text label inside a transparent RelativeLayout. The
 * container is half the frame's width and the element's LineHeight high. The label uses the
 * default typeface, oiTextColor, and TitleFontSize in pixels with no padding. OnLayout re-applies
 * the same container size on each pass, and Dispose detaches and releases the label before the
 * container.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;
using Zendelix.Controls;
using Android.Views;
using Android.Graphics;
using Zendelix.Enums;

namespace Zendelix.Renderers
{
	internal class OctaveItemRenderer : Renderer
	{
		public new OctaveItem Element
		{
			get { return (OctaveItem)_element; }
			set { base.Element = value; }
		}

		RelativeLayout container;
		TextView _textLabel;

		public OctaveItemRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public OctaveItemRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			container = new RelativeLayout(Context);

			// The width is half the frame, truncated: a 301-pixel frame gives (int)150.5 = 150.
			// LineHeight is truncated to int the same way.
			using (var p = new RelativeLayout.LayoutParams((int)(_frame.Width / 2f), (int)Element.LineHeight))
			{
				container.LayoutParameters = p;
			}

			container.SetBackgroundColor(Android.Graphics.Color.Transparent);

			_textLabel = new TextView(Context);
			_textLabel.Typeface = Android.Graphics.Typeface.Default;
			_textLabel.SetBackgroundColor(AndroidColor.Transparent);
			_textLabel.SetTextColor(Element.oiTextColor.ToAndroidColor());
			_textLabel.SetTextSize(Android.Util.ComplexUnitType.Px, Element.TitleFontSize);
			_textLabel.SetPadding(0, 0, 0, 0);
			_textLabel.Text = Element.Text;

			using (var p = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent))
			{
				// Centering in the parent places the label in the middle of the half-width cell,
				// whatever its text length.
				p.AddRule(LayoutRules.CenterInParent);
				_textLabel.LayoutParameters = p;
				container.AddView(_textLabel);
			}

			this.AddView(container);
		}

		public OctaveItemRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Repeats the constructor's half-width and LineHeight, so the container keeps that size
		/// regardless of the bounds passed in.
		/// </summary>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);

			container.Layout(0, 0, (int)(_frame.Width / 2f), (int)Element.LineHeight);
		}

		/// <summary>
		/// Teardown runs in reverse order of construction: the label comes out of the container
		/// first, then the container out of this view. Nulling the fields makes a second call a
		/// no-op.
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
