/*
 * Shows or hides the effect background behind a drawn button circle according to the element's
 * StringMode. The constructor applies the effect drawable for any mode other than Closed. Refresh
 * re-applies the rule after the mode changes and also handles Closed.
 */
using System.Drawing;
using Android.Graphics;
using Android.Widget;
using Zendelix.EngineElements;
using Zendelix.Helper;

namespace Zendelix.Renderers
{
	internal class DrawButtonCircleRenderer : Renderer
	{
		public new DrawButtonCircle Element
		{
			get { return (DrawButtonCircle)_element; }
			set { base.Element = value; }
		}

		public DrawButtonCircleRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public DrawButtonCircleRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			if (Element.Mode != StringMode.Closed)
			{
				this.SetBackgroundResource(Resource.Drawable._ButtonCurrentEffect);
			}
		}

		public DrawButtonCircleRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Unlike the constructor, the Closed case here explicitly sets a transparent color, so a
		/// circle that had the effect drawable loses it.
		/// </summary>
		public void Refresh()
		{
			if (Element.Mode == StringMode.Closed)
			{
				SetBackgroundColor(Android.Graphics.Color.Transparent);
			}
			else
			{
				this.SetBackgroundResource(Resource.Drawable._ButtonCurrentEffect);
			}
		}
	}
}
