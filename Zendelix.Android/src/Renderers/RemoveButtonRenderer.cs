/*
 * Renders a toolbox button whose background drawable and title color follow the element's
 * disabled, selected or normal state. The constructor sets the normal background, and Update
 * recomputes both drawable and color on each call.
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
	internal class RemoveButtonRenderer : ToolboxButtonRenderer
	{
		public RemoveButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public RemoveButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_5);
		}

		/// <summary>
		/// Runtime peer constructor for an existing Java object; it skips the background setup.
		/// </summary>
		public RemoveButtonRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Disabled is checked before Selected, so the disabled look wins when both hold; a null
		/// _titleLabel is skipped in every branch.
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
				this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_5);
				
				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}
	}
}
