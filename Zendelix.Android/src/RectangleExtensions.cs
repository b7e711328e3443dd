/*
 * Extension helpers that give a RectangleF its edge and midpoint coordinates and convert it to
 * Android's RectF.
 */
using Android.Graphics;

using Zendelix.UI;
using Zendelix.Helpers;
using System.Drawing;

namespace Zendelix
{
	public static class RectangleExtensions
	{
		public static float MaxX (this RectangleF rect)
		{
			return rect.X + rect.Width;
		}

		public static float MaxY (this RectangleF rect)
		{
			return rect.Y + rect.Height;
		}

		public static float MinX (this RectangleF rect)
		{
			return rect.X;
		}

		public static float MinY (this RectangleF rect)
		{
			return rect.Y;
		}

		public static float MidX (this RectangleF rect)
		{
			return rect.X + rect.Width / 2;
		}

		public static float MidY (this RectangleF rect)
		{
			return rect.Y + rect.Height / 2;
		}

		/// <summary>
		/// Allocates a new RectF on every call; the editor engine wraps the result in using blocks.
		/// </summary>
		public static RectF ToAndroidRectF (this RectangleF rect)
		{
			return new RectF (rect.Left, rect.Top, rect.Right, rect.Bottom);
		}
	}
}
