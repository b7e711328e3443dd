/*
 * Renders a toolbox button as a transparent ImageButton showing the element's Icon, centered in a
 * transparent RelativeLayout sized to the frame. A click on the ImageButton is handed to
 * Element.ButtonTouched, so the element decides what happens. OnLayout sizes the container from
 * the frame on every pass, and Dispose detaches and releases the container.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;
using Android.Views;

namespace Zendelix.Renderers
{
	internal class ToolboxSimpleButtonRenderer : Renderer
	{
		/// <summary>
		/// Narrows the base element to ToolboxSimpleButton by a cast, so reading it throws
		/// InvalidCastException for any other element type.
		/// </summary>
		internal new Zendelix.Controls.ToolboxSimpleButton Element
		{
			get { return (Zendelix.Controls.ToolboxSimpleButton)_element; }
			set { base.Element = value; }
		}

		RelativeLayout container;
		ImageButton _button;

		public ToolboxSimpleButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public ToolboxSimpleButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundColor(AndroidColor.Transparent);

			container = new RelativeLayout(Context);

			// The frame is truncated to whole pixels, so a 48.6 x 48.6 frame gives a 48 x 48
			// container.
			using (var p = new RelativeLayout.LayoutParams((int)_frame.Width, (int)_frame.Height))
			{
				container.LayoutParameters = p;
			}

			container.SetBackgroundColor(AndroidColor.Transparent);

			_button = new ImageButton(Context);
			_button.SetBackgroundColor(AndroidColor.Transparent);
			_button.SetImageDrawable(Element.Icon);
			_button.Click += ButtonClick;

			// With wrap-content and CenterInParent, the button takes the icon's size and sits in
			// the middle of the container.
			using (var p = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent))
			{
				p.AddRule(LayoutRules.CenterInParent);
				_button.LayoutParameters = p;
				container.AddView(_button);
			}

			this.AddView(container);
		}

		public ToolboxSimpleButtonRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);

			// Lays the container out from the stored frame rather than the l,t,r,b bounds.
			container.Layout(0, 0, (int)_frame.Width, (int)_frame.Height);
		}

		/// <summary>
		/// Element is read at click time, so the touch goes to whichever element is assigned when
		/// the click happens.
		/// </summary>
		private void ButtonClick(object sender, EventArgs e)
		{
			Element.ButtonTouched();
		}

		/// <summary>
		/// The container is removed from this view before it is disposed; nulling the field makes a
		/// repeated call skip the block.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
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
