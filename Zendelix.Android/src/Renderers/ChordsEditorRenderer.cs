/*
 * Renders the chord editor element by recording its drawing into a Picture and replaying that
 * cache on each frame, tied to an enclosing ScrollViewEx whose scroll offset decides which part is
 * shown. When the view is dirty, OnDraw records the element again through the shared adapter. With
 * hardware acceleration it then replays the picture into a screen-height bitmap shifted by the
 * scroll offset; otherwise it draws the picture straight onto the canvas. Scroll events from the
 * attached scroll view trigger redraws for the hardware partial-drawing path, and the scroll
 * helpers read or move that same view.
 */
using System;
using System.Drawing;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

using Zendelix.EngineElements;
using Zendelix.Helpers;

using Color = Android.Graphics.Color;
using PointF = System.Drawing.PointF;

namespace Zendelix.Renderers
{
    internal class ChordsEditorRenderer : Renderer
    {
        /// <summary>
        /// The scroll view is held weakly so this renderer does not keep it alive. The getter
        /// yields null when no view was set or the view has been collected.
        /// </summary>
        WeakReference wParentScrollView;
        public Views.ScrollViewEx ParentScrollView
        {
            get
            {
                return this.wParentScrollView != null
                       ? this.wParentScrollView.Target as Views.ScrollViewEx
                       : null;
            }

            // Each assignment subscribes both scroll events on the new view, and those events
            // drive InvalidateIfNeeded while the user scrolls.
            set
            {
                this.wParentScrollView = new WeakReference(value);
                this.ParentScrollView.OnScrollChangedTriggered += this.HandleOnScrollChangedTriggered;
                this.ParentScrollView.OnScrollStoppedTriggered += this.HandleOnScrollStoppedTriggered;
            }
        }
        /// <summary>
        /// In the hardware path this canvas is bound to _cachedBitmap and translated by the scroll
        /// offset while the recorded picture is replayed into it.
        /// </summary>
        private Canvas _cacheCanvas;
        private Paint _cachePaint;
        /// <summary>
        /// Holds the recording of the element's full drawing. It is rebuilt only when the view is
        /// dirty and replayed on every frame.
        /// </summary>
        private Picture _cachePicture;

        public ChordsEditorRenderer(object context, Element element)
            : this(context, element, RectangleF.Empty)
        { }
        public ChordsEditorRenderer(object context, Element element, RectangleF frame)
            : base(context, element, frame)
        {
            this._cachePaint = new Paint();
            this._cacheCanvas = new Canvas();
            // The adapter draws into whatever canvas is current. OnDraw swaps in the recording
            // canvas and clears it again afterwards.
            this._adapter.Context = this._cacheCanvas;

            this._cachePicture = new Picture();
        }

        public ChordsEditorRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        protected override void OnDraw(Canvas canvas)
        {
            var scrollSize = this.GetScrollSize();
            // This check also covers the case where no scroll view is attached, because
            // GetScrollSize then returns an empty size. So the ParentScrollView reads below run
            // only with a scroll view present.
            if (scrollSize.Width == 0 || scrollSize.Height == 0)
            {
                return;
            }

            // значения нужны для частичной отрисовки и определения точно центра трека, иначе он прыгает.
            int containerYOffset = this.ParentScrollView.ScrollY >= 0 ? this.ParentScrollView.ScrollY : 0;
            int screenHeight = (int)PlatformHelper.ScreenHeight;

            // Rebuilding needs a laid-out view. With a Width or Height of 0 the dirty flag stays
            // set, so a later draw tries again.
            if (this._isDirty && this.Width > 0 && this.Height > 0)
            {
                if (this.IsHardwareAccelerated)
                {
                    if (this._cachedBitmap != null)
                    {
                        ImageHelper.DestroyBitmap(ref this._cachedBitmap);
                    }

                    // во избежание Java.Lang.RuntimeException - Canvas: trying to draw too large(82299072bytes) bitmap
                    // новая высота ограничивается высотой экрана.
                    this._cachedBitmap = ImageHelper.CreateBitmap((int)scrollSize.Width, screenHeight, base.Context);
                    this._cacheCanvas.SetBitmap(this._cachedBitmap);
                }

                // The picture is recorded at the view's full size, not at the bitmap's screen
                // height, and the element's Draw receives a zero rectangle.
                using (Canvas c = this._cachePicture.BeginRecording(this.Width, this.Height))
                {
                    this._adapter.Context = c;
                    this._element.Draw(new RectangleF(0.0f, 0.0f, 0.0f, 0.0f));
                    this._adapter.Context = null;
                    this._cachePicture.EndRecording();
                }

                // The view stays dirty for one more draw when a second cache rebuild was
                // requested; otherwise the flag is cleared.
                this._isDirty = this._needsDoubleCacheRebuild;

                // The software path has no bitmap step, so a requested second pass is scheduled by
                // invalidating. Both request flags are then reset for the next rebuild.
                if (this._needsSecondPass && !this.IsHardwareAccelerated)
                {
                    this.Invalidate();
                }

                this._needsSecondPass = false;
                this._needsDoubleCacheRebuild = false;
            }

            // Example: with ScrollY at 300, the cache canvas is shifted up by 300, so content row
            // 300 lands on bitmap row 0. The bitmap is then drawn at y 300, the top of the visible
            // window, and only one screen height of content is shown.
            if (this.IsHardwareAccelerated)
            {
                if (this._cachedBitmap != null)
                {
                    // Сохраняем состояние
                    this._cacheCanvas.Save();

                    // Смещаем координатную основу холста по вертикали.
                    this.SetCanvasVerticalOffet(-containerYOffset);

                    // Затираем битмап, иначе появля.тся множественные иображения одного кеша.
                    this._cacheCanvas.DrawColor(Color.White);

                    // "Рисуем" из априори перемещеннной координатной основы холста.
                    this._cachePicture.Draw(this._cacheCanvas);

                    // В итоге происходит частичное наложение кеша, с задержкой в масштабе фрейма.
                    // i.e инвалидация не происходит при каждом скроле.
                    canvas.DrawBitmap(_cachedBitmap, 0.0f, containerYOffset, this._cachePaint);

                    // Возвращаем состояние холста.
                    this._cacheCanvas.Restore();
                }
            }
            else
            {
                // Without hardware acceleration the whole recording is drawn at its own origin,
                // and the scroll view moves it.
                canvas.DrawPicture(this._cachePicture);
            }
        }

        /// <summary>
        /// Returns false when the touch falls inside the frame of an AddBarButton child, so that
        /// button receives the event; any other touch is taken by this renderer. Coordinates come
        /// from the event and are relative to this view.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            var pos = new PointF(ev.GetX(), ev.GetY());
            var addButtons = this.Children.Where(
                c => c is Zendelix.Controls.AddBarButton && ((Zendelix.Controls.AddBarButton) c).Frame.Contains(pos));
            var hasAddButton = addButtons.Any();

            return !hasAddButton;
        }

        /// <summary>
        /// Only the hardware path redraws a screen-height window tied to the scroll offset, so
        /// scroll events redraw only when partial drawing is on.
        /// </summary>
        private void InvalidateIfNeeded()
        {
            if (this.IsHardwareAccelerated && this.UsePartialDrawing)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Translations add up on the canvas, which is why OnDraw wraps this call in Save and
        /// Restore.
        /// </summary>
        private void SetCanvasVerticalOffet(float dy)
        {
            this._cacheCanvas.Translate(0.0f, dy);
        }

        private void HandleOnScrollChangedTriggered(int l, int t, int oldl, int oldt)
        {
            this.InvalidateIfNeeded();
        }

        private void HandleOnScrollStoppedTriggered()
        {
            this.InvalidateIfNeeded();
        }

        public void ToggleScroll(bool toggle)
        {}

        /// <summary>
        /// Runs on the main thread. A null argument keeps that axis where it is, so
        /// SetScrollOffset(y: 120) keeps ScrollX and scrolls to 120, with values truncated to int.
        /// Nothing happens when no scroll view is attached or its Java peer has been released.
        /// </summary>
        public void SetScrollOffset(float? x = null, float? y = null)
        {
            this.Element.RunOnMainTread(() =>
                                        {
                                            if (this.ParentScrollView != null &&
                                                this.ParentScrollView.Handle != IntPtr.Zero)
                                            {
                                                this.ParentScrollView.ScrollTo(
                                                    x == null ? this.ParentScrollView.ScrollX : (int)x.Value,
                                                    y == null ? this.ParentScrollView.ScrollY : (int)y.Value);
                                            }
                                        });
        }

        /// <summary>
        /// Returns the current scroll position, or PointF.Empty when no live scroll view is
        /// attached.
        /// </summary>
        public PointF GetScrollOffset()
        {
            if (this.ParentScrollView != null && this.ParentScrollView.Handle != IntPtr.Zero)
            {
                return new PointF(this.ParentScrollView.ScrollX, this.ParentScrollView.ScrollY);
            }

            return PointF.Empty;
        }

        /// <summary>
        /// Measures the scroll view's first child, which is the scrolled content. The result is
        /// empty when there is no scroll view or no child.
        /// </summary>
        public SizeF GetScrollContentSize()
        {
            if (this.ParentScrollView != null && this.ParentScrollView.Handle != IntPtr.Zero)
            {
                var c = this.ParentScrollView.GetChildAt(0);
                if (c != null)
                {
                    return new SizeF(c.Width, c.Height);
                }
            }

            return SizeF.Empty;
        }

        [Obsolete("Not used in Android")]
        public void SetScrollContentSize(SizeF size)
        {}

        /// <summary>
        /// Prefers the scroll view's own Frame when it is not empty, and otherwise falls back to
        /// its Android Width and Height.
        /// </summary>
        public SizeF GetScrollSize()
        {
            if (this.ParentScrollView != null && this.ParentScrollView.Handle != IntPtr.Zero)
            {
                if (this.ParentScrollView.Frame != RectangleF.Empty)
                {
                    return this.ParentScrollView.Frame.Size;
                }

                return new SizeF(this.ParentScrollView.Width, this.ParentScrollView.Height);
            }

            return SizeF.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes only from a scroll view that is still reachable and has a live Java
                // peer. The weak reference is then dropped, so later reads of ParentScrollView
                // return null.
                if (this.ParentScrollView != null && this.ParentScrollView.Handle != IntPtr.Zero)
                {
                    this.ParentScrollView.OnScrollChangedTriggered -= this.HandleOnScrollChangedTriggered;
                    this.ParentScrollView.OnScrollStoppedTriggered -= this.HandleOnScrollStoppedTriggered;
                }

                this.wParentScrollView = null;
                if (this._adapter != null)
                {
                    // Detaches the adapter so it no longer points at the cache canvas that is
                    // disposed just below.
                    this._adapter.Context = null;
                }

                if (this._cacheCanvas != null)
                {
                    this._cacheCanvas.Dispose();
                    this._cacheCanvas = null;
                }

                if (this._cachePaint != null)
                {
                    this._cachePaint.Dispose();
                    this._cachePaint = null;
                }

                if (this._cachePicture != null)
                {
                    this._cachePicture.Dispose();
                    this._cachePicture = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
