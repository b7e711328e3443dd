/*
 * Renders a toolbox button whose background and title color track the element's disabled, selected
 * or normal state. The constructor sets the normal drawable once, and Update replaces both
 * drawable and text color from the current state on each call.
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
	internal class DetailsButtonRenderer : ToolboxButtonRenderer
	{
		public DetailsButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public DetailsButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_2);
		}

		/// <summary>
		/// Runtime peer constructor for an existing Java object; no background is applied here.
		/// </summary>
		public DetailsButtonRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Disabled takes priority over Selected; _titleLabel may be null, so each branch colors it
		/// only when present.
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
				this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_2);

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}
	}
}
