/*
 * Renders the tracks' playing-position marker as a view whose only behavior is setting its
 * background once at construction. The TracksPlayingPosition drawable is applied through
 * SetBackgroundSafe, and nothing updates it afterwards.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;
using Android.Views;

namespace Zendelix.Renderers
{
	internal class TracksPlayingPositionRenderer : Renderer
	{
		public TracksPlayingPositionRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public TracksPlayingPositionRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundSafe(Resource.Drawable.TracksPlayingPosition);
		}

		public TracksPlayingPositionRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}
}
