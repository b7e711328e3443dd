/*
 * A RelativeLayout whose layout pass, after the normal one, either hands the bounds to a
 * LayoutChildren handler or places each Renderer child at its own Frame.
 */
using System;
using System.Drawing;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Zendelix.Renderers;

namespace Zendelix.Views
{
	public class RelativeLayoutEx : RelativeLayout
	{
		public delegate void OnLayoutHandler(bool changed, int l, int t, int r, int b);
		public event OnLayoutHandler LayoutChildren;

		public RelativeLayoutEx(Context context)
			: base(context)
		{
			Initialize();
		}

		public RelativeLayoutEx(Context context, IAttributeSet attrs)
			: base(context,attrs)
		{
			Initialize();
		}

		public RelativeLayoutEx(Context context, IAttributeSet attrs, int defStyle) 
			: base(context, attrs, defStyle)
		{
			Initialize();
		}

		public RelativeLayoutEx(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Initialize();
		}

		private void Initialize()
		{ }

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);

			// A subscribed handler replaces the Frame placement entirely, so children stay where
			// the base layout put them unless the handler moves them.
			if (LayoutChildren != null)
			{
				LayoutChildren(changed, l, t, r, b);
			}
			else
			{
				for (int i = 0; i < ChildCount; i++)
				{
					View view = GetChildAt(i);

					// Children that are not a Renderer keep the position the base layout gave
					// them.
					if (view is Renderer)
					{
						Renderer renderer = view as Renderer;

						RectangleF vuFrame = renderer.Frame;
						view.Layout((int)vuFrame.MinX(), (int)vuFrame.MinY(), (int)vuFrame.MaxX(), (int)vuFrame.MaxY());
					}
				}
			}
		}
	}
}
