using System;
using System.Drawing;
using Android.Graphics;
using Android.Runtime;
using Zendelix.EngineElements;
using Zendelix.Helpers;
using Zendelix.Renderers;

namespace Zendelix.Views
{
    /// <summary>
    /// The view of a guitar chord diagram. In full mode the element draws its chord name in a strip
    /// of TitleHeight above the grid; a selected diagram gets a frame in the selection colour.
    /// </summary>
    internal class GuitarChordFingeringRenderer : Renderer
    {
        public static float TitleHeight
        {
            get { return ScreenHelper.DpToPx(30); }
        }

        public GuitarChordFingeringRenderer(object context, Element element, bool fullMode)
            : this(context, element, RectangleF.Empty, fullMode)
        { }

        public GuitarChordFingeringRenderer(object context, Element element, RectangleF frame, bool fullMode)
            : base(context, element, frame)
        { }

        public GuitarChordFingeringRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        /// <summary>
        /// Lays the diagram out again, after its chord or visibility changed.
        /// </summary>
        public void UpdateLayout()
        {
            RequestLayout();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (!Selected)
                return;

            using (var paint = new Paint())
            {
                paint.SetStyle(Paint.Style.Stroke);
                paint.StrokeWidth = ScreenHelper.DpToPx(2);
                paint.Color = GuitarChordFingering.SelectedColor.ToAndroidColor();
                canvas.DrawRect(0, 0, Width, Height, paint);
            }
        }
    }
}
