/*
 * Draws the Ruller element through a Picture-and-bitmap cache while following a weakly held
 * HVScrollContainer. Only horizontal scroll is followed: the window always starts at the top.
 * Hardware-accelerated views get a window-sized bitmap that is redrawn at each frame from the
 * recorded picture. Software views replay the full picture, and below API 17 the base drawing
 * runs. Scroll events invalidate the view only for hardware drawing with partial drawing on.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;
using Zendelix.Views;
using Android.Graphics;

namespace Zendelix.Renderers
{
    internal class RullerRenderer : Renderer
    {
        /// <summary>
        /// The reference is weak so that the scroll container is not kept alive; the getter yields
        /// null when it is unset or collected.
        /// </summary>
        WeakReference wParentScrollView;
        public HVScrollContainer ParentScrollView
        {
            get
            {
                if (wParentScrollView == null) return null;
                return wParentScrollView.Target as HVScrollContainer;
            }
            // The value must not be null, since the subscription reads it back at once; every
            // assignment subscribes HandleScrollChanged on the new container.
            set
            {
                wParentScrollView = new WeakReference(value);
                ParentScrollView.ScrollChanged += HandleScrollChanged;
            }
        }

        /// <summary>
        /// Forwards to the parent's horizontal offset, truncating on set, so 7.9 becomes 7;
        /// ParentScrollView must be reachable.
        /// </summary>
        public float ScrollX
        {
            get
            {
                return ParentScrollView.ScrollX;
            }
            set
            {
                ParentScrollView.ScrollX = (int)value;
            }
        }

        public float ScrollY
        {
            get
            {
                return ParentScrollView.ScrollY;
            }
            set
            {
                ParentScrollView.ScrollY = (int)value;
            }
        }

        public new Ruller Element
        {
            get { return (Ruller)_element; }
            set { base.Element = value; }
        }

        public RullerRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
        {

        }

        /// <summary>
        /// The adapter starts on the cache canvas; OnDraw swaps in the recording canvas for each
        /// rebuild and clears it afterwards.
        /// </summary>
        public RullerRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
        {
            _cachePaint = new Paint();
            _cacheCanvas = new Canvas();
            _adapter.Context = _cacheCanvas;
            _cachePicture = new Picture();
        }

        private void HandleScrollChanged(int l, int t)
        {
            InvalidateIfNeeded();
        }

        private Canvas _cacheCanvas;
        private Paint _cachePaint;
        private Picture _cachePicture;

        protected override void OnDraw(Canvas canvas)
        {
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.JellyBeanMr1)
            {
                SizeF scrollSize = GetScrollSize();

                if (scrollSize.Width != 0 && scrollSize.Height != 0)
                {
                    // Negative horizontal offsets clamp to 0, and y is fixed at 0, so vertical
                    // scrolling never moves the drawn window.
                    int x = (ParentScrollView.ScrollX >= 0) ? ParentScrollView.ScrollX : 0;
                    int y = 0;

					int width = (x + (int)scrollSize.Width <= Width) ? (int)scrollSize.Width : Width - y; 
					// With y at 0, the height is the scroll height unless that exceeds the view's
					// height. A 400-high scroll area in a 60-high view gives 60 - 0 = 60.
					int height = (y + (int)scrollSize.Height <= Height) ? (int)scrollSize.Height : Height - y;

                    // A rebuild happens only when the view is dirty and has a size; there is no
                    // window-size check before this, so a clean view keeps its existing bitmap.
                    if (_isDirty && Width > 0 && Height > 0)
                    {
                        if (this.IsHardwareAccelerated)
                        {
                            if (_cachedBitmap != null) ImageHelper.DestroyBitmap(ref _cachedBitmap);

                            _cachedBitmap = ImageHelper.CreateBitmap(width, height, Context);
                            _cacheCanvas.SetBitmap(_cachedBitmap);
                        }

                        // The whole view is recorded, not only the window, and the adapter targets
                        // the recording canvas only while Draw runs.
                        using (var recordingCanvas = _cachePicture.BeginRecording(Width, Height))
                        {
                            _adapter.Context = recordingCanvas;
                            _element.Draw(default(RectangleF));
                            _adapter.Context = null;
                            _cachePicture.EndRecording();
                        }

                        // A pending double rebuild keeps the view dirty for one more pass. A
                        // software view with _needsSecondPass invalidates itself to get it. Both
                        // flags then reset.
                        _isDirty = _needsDoubleCacheRebuild;
                        if (_needsSecondPass && !this.IsHardwareAccelerated) this.Invalidate();
                        _needsSecondPass = false;
                        _needsDoubleCacheRebuild = false;
                    }

                    if (this.IsHardwareAccelerated)
                    {
                        if (_cachedBitmap != null)
                        {
							// Save and Restore confine the -x translation to this frame. The white
							// fill erases the previous contents before the picture is replayed,
							// and the bitmap is drawn back at x so it lines up with the scrolled
							// content.
							_cacheCanvas.Save();
							SetCanvasOffet(-x, -y);
							_cacheCanvas.DrawColor(global::Android.Graphics.Color.White);
							_cachePicture.Draw(_cacheCanvas);
							canvas.DrawBitmap(_cachedBitmap, x, y, _cachePaint);
							_cacheCanvas.Restore();
						}
                    }
                    else
                    {
                        // Software canvases replay the full picture with no windowing.
                        canvas.DrawPicture(_cachePicture);
                    }
                }
            }
            else
            {
                base.OnDraw(canvas);
            }
        }

        /// <summary>
        /// Scrolling matters only when the window bitmap is in use, which requires hardware
        /// acceleration plus partial drawing.
        /// </summary>
        void InvalidateIfNeeded()
        {
            if (this.IsHardwareAccelerated && UsePartialDrawing)
            {
                this.Invalidate();
            }
        }

        void SetCanvasOffet(float dx, float dy)
        {
            _cacheCanvas.Translate(dx, dy);
        }

        /// <summary>
        /// Returns the scroll container's visible size; a zero in either dimension stops OnDraw
        /// from drawing.
        /// </summary>
        public SizeF GetScrollSize()
        {
            return new SizeF(ParentScrollView.Width, ParentScrollView.Height);
        }

        /// <summary>
        /// The event is detached first, which requires ParentScrollView to still be reachable at
        /// this point. The cache canvas, paint and picture are then disposed and nulled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ParentScrollView.ScrollChanged -= HandleScrollChanged;

                wParentScrollView = null;

                if (_adapter != null)
                {
                    _adapter.Context = null;
                }

                if (_cacheCanvas != null)
                {
                    _cacheCanvas.Dispose();
                    _cacheCanvas = null;
                }

                if (_cachePaint != null)
                {
                    _cachePaint.Dispose();
                    _cachePaint = null;
                }

                if (_cachePicture != null)
                {
                    _cachePicture.Dispose();
                    _cachePicture = null;
                }
            }

            base.Dispose(disposing);
        }
	}
}
