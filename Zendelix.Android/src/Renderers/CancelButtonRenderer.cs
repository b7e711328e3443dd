/*
 * Renders a toolbox button whose background drawable and title color follow the element's state.
 * The constructor applies the normal background up front, and Update re-picks drawable and text
 * color from the disabled, selected or normal state each time it is called.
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
	internal class CancelButtonRenderer : ToolboxButtonRenderer
	{
		public CancelButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public CancelButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_4);
		}

		/// <summary>
		/// Runtime peer constructor for an existing Java object; it applies no background of its
		/// own.
		/// </summary>
		public CancelButtonRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Disabled is tested before Selected, so a button that is both shows the disabled look;
		/// the title label can be null, so every branch checks it before coloring.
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
				this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy_4);
				
				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}
	}
}
