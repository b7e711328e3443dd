/*
 * Arranges visible children in horizontally centred rows. Each row takes children until the next
 * one would overflow the frame width, with Padding between children and PaddingTop above each row.
 * LayoutSubviewsNeeded is raised before anything is placed, so subscribers can adjust children
 * first.
 */
using System;
using System.Drawing;
using Zendelix.EngineElements;

namespace Zendelix.Views
{
	class FlowLayout : Element
	{
		public float Padding = 5.0f;
		public float PaddingTop = 5.0f;
		public FlowLayout (object context) 
		{
			Context = context;
		}

		#region Events

		public event EventHandler<EventArgs> LayoutSubviewsNeeded;

		protected virtual void OnLayoutSubviewsNeeded(EventArgs e)
		{
			LayoutSubviewsNeeded?.Invoke(this, e);
		}

		#endregion

		public override void LayoutChildren()
		{
			base.LayoutChildren();
			// The event is raised before the size check, so listeners are notified even when the
			// frame is too small to lay out.
			OnLayoutSubviewsNeeded(EventArgs.Empty);
			float w = Frame.Width, yOffset;
			if (Frame.Height < 1 || w < 1)
				return;
			float xOffset = 0;
			yOffset = PaddingTop;

			int i = 0;
			while (i < Children.Length)
			{
				var start = i;
				// The helper advances i past the children that fit in this row and returns the
				// row's width; half of the leftover width centres the row.
				xOffset = (Frame.Width - CalculateMaxItemsPerLine(w, ref i)) / 2.0f;

				for (int j = start; j < i; j++)
				{
					var element = Children[j];

					if (element.Hidden) continue;
					element.AdjustFrame(xOffset, yOffset);

					xOffset += Padding + Children[j].Frame.Width;
				}
				// The row height is taken from the row's first child, even if that child is
				// hidden.
				yOffset += Children[start].Frame.Height + PaddingTop;
			}
		}

		float CalculateMaxItemsPerLine(float maxWidth, ref int index)
		{
			var currWidth = maxWidth;
			var placed = false;

			while (index < Children.Length)
			{
				var element = Children[index];
				if (element.Hidden)
				{
					index++;
					continue;
				}
				currWidth -= element.Frame.Width + Padding;
				// The child that overflows a row already holding a child is given back to the budget
				// and left for the next row.
				if (currWidth < 0 && placed)
				{
					currWidth += element.Frame.Width + Padding;
					break;
				}
				index++;
				placed = true;
			}
			// Used width minus the trailing padding; for example, width 100 with children of 30
			// and 40 and Padding 5 leaves 20, so the result is 75. A lone child wider than the
			// frame is still placed, because placed is false when it is checked.
			return maxWidth - currWidth - Padding;
		}

		public override void Draw(RectangleF rect = new RectangleF())
		{
		}
		public override void Dispose()
		{
			LayoutSubviewsNeeded = null;
			base.Dispose();
		}
	}
}
