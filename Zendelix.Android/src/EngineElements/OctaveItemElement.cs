/*
 * Holds a text and a line height for an element that does no drawing itself: Draw is empty, so the
 * OctaveItemRenderer it creates has to draw it.
 */
using System.Drawing;
using Zendelix.Renderers;
using Zendelix.Helpers;
using Zendelix.UI;
namespace Zendelix.EngineElements
{
	class OctaveItemElement : Element
	{
		protected string _text;
		protected float _lineHeight;


		public string Text => this._text;

		public float LineHeight
		{
			get => this._lineHeight;
			set => this._lineHeight = value;
		}

		/// <summary>
		/// Title font size in pixels: 12 sp on phones and 18 sp otherwise, converted by
		/// ScreenHelper.SpToPx.
		/// </summary>
		public float TitleFontSize => PlatformHelper.IsPhone ? ScreenHelper.SpToPx (12) : ScreenHelper.SpToPx (18);

		public new OctaveItemRenderer NativeView => (OctaveItemRenderer)base.NativeView;

		protected override Renderer NewNativeView ()
		{
			// The renderer gets the frame only once a size is set; with an empty size it is built
			// from the context and the element alone.
			if (this.Size != SizeF.Empty)
				return new OctaveItemRenderer (this.Context, this, this.Frame);
			else
				return new OctaveItemRenderer (this.Context, this);
		}

		protected EngineColor oiBackgroundColor = new EngineColor (0xf4, 0xf3, 0xee, 0xff);
		public EngineColor oiBorderColor = new EngineColor (0xde, 0xdd, 0xd9, 0xff);
		public readonly EngineColor oiTextColor = new EngineColor (0x7f, 0x7c, 0x83, 0xff);

		public OctaveItemElement (RectangleF frame) : base ()
		{
			this.InitWithFrame (frame);
		}

		public override void Draw (RectangleF rect = new RectangleF ())
		{
		}
	}
}
