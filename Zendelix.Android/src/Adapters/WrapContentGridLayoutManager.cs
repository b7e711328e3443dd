/*
 * A GridLayoutManager that, when the height spec is not exact, measures its own height as the sum
 * of the tallest child in each grid row, so the RecyclerView can wrap its content.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Zendelix.Adapters {
	public class WrapContentGridLayoutManager : GridLayoutManager {

		public WrapContentGridLayoutManager(Context context, int cnt) : base(context, cnt) {
		}

		/// <summary>
		/// Example: 5 items in 2 columns with heights 10, 30, 20, 20 and 15 form rows whose tallest
		/// children are 30, 20 and 15, giving a height of 65.
		/// </summary>
		public override void OnMeasure (RecyclerView.Recycler recycler, RecyclerView.State state, int widthSpec, int heightSpec) {
			var measureMode = View.MeasureSpec.GetMode (heightSpec);
			var widthSize = View.MeasureSpec.GetSize (widthSpec);
			var heightSize = View.MeasureSpec.GetSize (heightSpec);
			int height = 0;

			if (measureMode != MeasureSpecMode.Exactly) {
				// Used as the number of items per row when grouping children.
				var colCnt = GetColumnCountForAccessibility (recycler, state);
				int maxH = 0;

				for (int i = 0; i < ItemCount; ++i) {
					int h = 0;
					View view = null;

					// A position whose view cannot be obtained counts as height 0.
					try {
						view = recycler.GetViewForPosition (i);
					}
					catch(Java.Lang.Exception)
					{
					}

					if (view != null) {
						var lp = view.LayoutParameters;
						int childWidthSpec = ViewGroup.GetChildMeasureSpec (widthSpec, PaddingLeft + PaddingRight, lp.Width);
						int childHeightSpec = ViewGroup.GetChildMeasureSpec (heightSpec, PaddingTop + PaddingBottom, lp.Height);
						view.Measure (childWidthSpec, childHeightSpec);
						h = view.MeasuredHeight;
						// The measured view goes back to the recycler for reuse during layout.
						recycler.RecycleView (view);
					}

					if (h > maxH) {
						maxH = h;
					}

					// A row ends at its last column or at the last item, so a partial final row is
					// still counted.
					if (i % colCnt == colCnt - 1 || i == ItemCount - 1) {
						height += maxH;
						maxH = 0;
					}
				}
			} else {
				// An exact height spec is used as given.
				height = heightSize;
			}

			SetMeasuredDimension (widthSize, height);
		}
	}
}
