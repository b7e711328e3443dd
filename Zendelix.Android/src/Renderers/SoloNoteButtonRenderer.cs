/*
 * Renders a solo note button whose background and title color follow the element's disabled,
 * selected or normal state. The constructor sets no background. The first Update applies one,
 * using the note-length drawables for the selected and normal states.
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
	internal class SoloNoteButtonRenderer : ToolboxButtonRenderer
	{
		public SoloNoteButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		/// <summary>
		/// No background is set here, so the button shows the base default until Update runs.
		/// </summary>
		public SoloNoteButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			
		}

		public SoloNoteButtonRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Disabled beats Selected; each branch colors _titleLabel only when it exists.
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
				this.SetBackgroundResource(Resource.Drawable._0_Solo_Note_Length_copy);

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.SelectedColor.ToAndroidColor());
			}
			else
			{
				this.SetBackgroundResource(Resource.Drawable._0_Solo_Note_Length);
				
				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}
	}
}
