/*
 * Draws a selection box over the element's whole area, filled with the editor's chord selection
 * color and outlined with a 2 dp stroke.
 */
using System.Drawing;
using Zendelix.Helpers;
using Zendelix.UI;
namespace Zendelix.EngineElements
{
	class SelectionRectangleElement : Element
	{
		public static readonly EngineColor EventSelectionBorderColor = new EngineColor (250, 204, 46, 255);
		// the thickness of the stroke which is drawn around the selection
		float SelectionStrokeWidth => ScreenHelper.DpToPx (2);

		/// <summary>
		/// Leaves Context null.
		/// </summary>
		public SelectionRectangleElement ()
			: this (null)
		{
		}

		public SelectionRectangleElement (object context)
		{
			this.Context = context;
		}

		public override void Draw (RectangleF rect)
		{
			this.adapter.SetFillColor (EditorEngine.ChordSelectionColor, false);
			this.adapter.SetStrokeColor (this.SelectionStrokeWidth, EventSelectionBorderColor);
			// The frame is in local coordinates, with the origin at zero and the element's size,
			// so the element's position does not offset the box.
			this.adapter.DrawFrame (new RectangleF (PointF.Empty, this.Frame.Size), true);
		}
	}
}
