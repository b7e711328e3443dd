/*
 * A fixed-size add button element that keeps a press callback and leaves all drawing to an
 * AddBarButtonRenderer, since its own Draw is empty.
 */
using System;
using System.Drawing;
using Zendelix.Renderers;

namespace Zendelix.Controls
{
	internal class AddBarButton : EngineElements.Element
	{
		public const float AddWidth = 40;
		public const float AddHeight = 40;

		public new AddBarButtonRenderer NativeView 
		{ 
			get { return (AddBarButtonRenderer)base.NativeView; }
		}

		public Action Pressed { get; set; }

		protected override Renderer NewNativeView ()
		{
			// The renderer gets the current Frame only once a size has been set; otherwise it is
			// built without one.
			if (this.Size != SizeF.Empty) 
			{
				return new AddBarButtonRenderer(Context, this, this.Frame);
			}
			return new AddBarButtonRenderer(Context, this);
		}

		public UI.EngineColor AddButtonTintColor = new UI.EngineColor(210,88,67,255);

		public AddBarButton (RectangleF frame, Action pressed, object context)
		{
			Context = context;
			InitWithFrame (frame);
			Pressed = pressed;
			Tag = -10;
		}

		public override void Draw(RectangleF rect = default(RectangleF))
		{}

		public override void Dispose ()
		{
			// Clearing Pressed before base disposal stops the element from holding on to the
			// callback.
			Pressed = null;
			base.Dispose();
		}
	}
}
