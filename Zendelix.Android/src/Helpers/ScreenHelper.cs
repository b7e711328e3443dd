/*
 * Display helpers based on the application context: a touch slop scaled once when the type is
 * first used, the device's natural orientation, and dp or sp to pixel conversion using the current
 * display metrics.
 */
using System.Drawing;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.OS;
using Android.Util;

using Java.Interop;

namespace Zendelix.Helpers
{
	public static class ScreenHelper
	{
		/// <summary>
		/// Set once by the static constructor: three times the system's scaled touch slop on API 17
		/// and above, and five times below that. For example, a slop of 8 px gives 24 or 40.
		/// </summary>
		public static float CustomTouchSlop;

		static ScreenHelper()
		{
			using (var configuration = ViewConfiguration.Get(Application.Context))
			{
				if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
				{
					CustomTouchSlop = configuration.ScaledTouchSlop * 3;
				}
				else
				{
					CustomTouchSlop = configuration.ScaledTouchSlop * 5;
				}
			}

		}

		/// <summary>
		/// Compares the current rotation with the current orientation. Landscape at 0° or 180°, or
		/// portrait at 90° or 270°, means the device's natural orientation is landscape. Every
		/// other combination, including orientation values that are neither of these, returns
		/// Portrait.
		/// </summary>
		public static Orientation GetDeviceDefaultOrientation()
		{
			var context = Application.Context;
			var windowManager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			var config = context.Resources.Configuration;
			var rotation = windowManager.DefaultDisplay.Rotation;
			if (((rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180) && config.Orientation == Orientation.Landscape) || ((rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270) && config.Orientation == Orientation.Portrait))
			{
				return Orientation.Landscape;
			}
			else
			{
				return Orientation.Portrait;
			}
		}

		public static float DpToPx(float size)
		{
			// The result depends on screen density; at a density of 2.0, 20 dp gives 40 px.
			return TypedValue.ApplyDimension(ComplexUnitType.Dip, size, Application.Context.Resources.DisplayMetrics);
		}

		public static float SpToPx(float size)
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Sp, size, Application.Context.Resources.DisplayMetrics);
		}

		/// <summary>
		/// Returns a new array of the same length; an empty input gives an empty result.
		/// </summary>
		public static float[] DpArrayToPxArray(float[] dpArray)
		{
			var pxArray = new float[dpArray.Length];

			for (int i = 0; i < dpArray.Length; ++i)
			{
				pxArray[i] = DpToPx(dpArray[i]);
			}

			return pxArray;
		}

		public static float[] SpArrayToPxArray(float[] spArray)
		{
			var pxArray = new float[spArray.Length];

			for (int i = 0; i < spArray.Length; ++i)
			{
				pxArray[i] = SpToPx(spArray[i]);
			}

			return pxArray;
		}

		public static SizeF DpSizeFToPxSizeF(SizeF dpSizeF)
		{
			return new SizeF(DpToPx(dpSizeF.Width), DpToPx(dpSizeF.Height));
		}
	}
}
