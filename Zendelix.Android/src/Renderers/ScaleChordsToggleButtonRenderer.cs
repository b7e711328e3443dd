/*
 * Renders a toolbox toggle button whose look follows the element's disabled, selected or normal
 * state. The constructor sets the normal background, and Update swaps the background drawable and
 * title color from the current state on each call.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;

namespace Zendelix.Renderers
{
	internal class ScaleChordsToggleButtonRenderer : ToolboxButtonRenderer
	{
		public ScaleChordsToggleButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public ScaleChordsToggleButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_3);
		}

		/// <summary>
		/// Runtime peer constructor for an existing Java object; no background is applied here.
		/// </summary>
		public ScaleChordsToggleButtonRenderer (System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// The disabled check comes first, so it overrides Selected; a null _titleLabel is skipped
		/// in each branch.
		/// </summary>
		public override void Update()
		{
			if (Element.IsDisabled)
			{
				this.SetBackgroundResource(Resource.Drawable._1_All_Reusable_Buttons_Blank);

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DisabledTextColor.ToAndroidColor());
			}
			else if (Element.Selected)
			{
				this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy);

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.SelectedColor.ToAndroidColor());
			}
			else
			{
				this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_3);

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}
	}
}
