/*
 * Offers the choices for a key as a single-choice dialog. ShowItemsList builds each label,
 * optionally prefixed with a root path, and hands the labels, the selected index and the selection
 * callback to the workspace's FormPresenter. A helper works out how many rows a number of items
 * needs for a given number per row.
 */
using System;
using System.Drawing;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;

using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Services;

using DialogClickEventArgs = Zendelix.Services.DialogClickEventArgs;

namespace Zendelix.Renderers
{
    internal class PopoverKeysRenderer : Renderer
    {
        private const float kArrowHeight = 12f;
        private const float kBoxPadding = 5f;
        private const float kBoxSmallPadding = 1f;
        private const float kCPOffset = 1.8f;
        private const float kBoxRadius = 10f;
        private const float kKeyRadius = 5f;
        private const float kArrowCurvature = 6f;
        private const float kArrowHorizontalPadding = 5f;
        private const float kShadowAlpha = 0.4f;
        private const float kShadowBlur = 3f;
        private const float kBoxAlpha = 1f;
        private const float kTopMargin = 50f;
        private const float kHorizontalMargin = 10f;
        private const float kImageTopPadding = 3f;
        private const float kImageBottomPadding = 3f;
        private const float kSideWidth = 20f;
        private PointF arrowPoint;
        private RectangleF boxFrame;
        private bool above;
        private bool leftToRight;
        private bool isSideFlat;

        public PopoverKeysRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public PopoverKeysRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
        }

        public PopoverKeysRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public void ShowSingleItem(string names, RectangleF keyRect, PointF point, Renderer view, int maxLimit)
        {
        }

        /// <summary>
        /// items must not be null, because its length sizes the label array.
        /// </summary>
        public void ShowItemsList(string[] items, int selectedIdx, RectangleF keyRect, string root, PointF point, Renderer view,
                                  int maxLimit, EventHandler<DialogClickEventArgs> selectionChanged = null, Context context = null)
        {
            // show dialog with root folders
            string rootVal = root ?? "";
            var rootsIts = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // With root "Songs" and item "A" the label is "Songs/A". A null or empty root
                // leaves the item unchanged. Labels keep the order of items, so selectedIdx still
                // points at the same entry.
                rootsIts[i] = string.Format("{0}{1}", string.IsNullOrEmpty(rootVal) ? "" : rootVal + "/", items[i]);
            }

            // The presenter comes from the resolved Workspace. selectionChanged and context are
            // passed on unchanged and may be null.
            var formPresenter = this.Resolve<Workspace>().FormPresenter;
            formPresenter.ShowSingleChoiceDialog(rootsIts, selectionChanged, context, null, selectedIdx);
        }

        public void ShowAtPoint(PointF point, Renderer view, Renderer contentView, int maxLimit)
        {
        }

        private void ReorderContentSubviews(ref float xOrigin, float boxWidth, int maxLimit)
        {
        }

        /// <summary>
        /// Rounds the quotient up. For example, 7 items at 3 per row give 2.33, which is truncated
        /// to 2, and the leftover fraction adds a row, giving 3. 6 items give exactly 2, and 0
        /// items give 0.
        /// </summary>
        private int GerRowsCount(int length, int maxItems)
        {
            float val = ((float) length) / maxItems;
            var valInt = (int) val;

            if ((val - valInt) > 0)
            {
                ++valInt;
            }

            return valInt;
        }

        private void SetSizes(out float boxWidth, out float boxHeight, out float contentWidth,
                              out float contentHeight, out float hPadding, out float vPadding)
        {
            boxWidth = 0;
            boxHeight = 0;
            contentWidth = 0;
            contentHeight = 0;
            hPadding = 0;
            vPadding = 0;
        }

        public void HandleItemSelection(PointF point, Element sender)
        {
        }

        public void Dismiss()
        {
        }
    }
}
